/*
 * Builds a character trie of banned words from a text asset, one word per line, and uses it to
 * detect and mask those words in player text. fn_Init creates a fresh root and feeds the asset
 * through LoadFromStream into addWord. fn_FilterStr then calls isContain as a quick test and, on a
 * hit, calls filter to rebuild the string with asterisks. Each trie edge is a one-character string
 * key whose value is a two-item list: the child node and a flag marking that the path so far ends
 * a word. Words live in the shared root field, so fn_Init must run before anything is found.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trie node; a null children map means no word continues past this point.
/// </summary>
public class cNode
{
    /// <summary>
    /// Keys are single characters as strings, and each value is a List&lt;object&gt; of [child
    /// cNode, bool end-of-word flag], so a character's end flag lives in its parent's map.
    /// </summary>
    public Dictionary<string, object> children;
}

public class DFACheck : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other components reach the instance as DFACheck.self.
    /// </summary>
    public static DFACheck self;
    public cNode root;

    private string filePath = "FilterLib";

    public void fn_Init()
    {
        // Replacing the root drops any words loaded earlier, so a second fn_Init call starts from
        // an empty trie.
        root = new cNode();

        TextAsset ta   = null;
        ta = AppFacade.Instance.GetManager<ResourceManager>("ResourceManager").LoadAsset<TextAsset>(filePath, filePath + ".txt");
        // With no asset the trie stays empty: isContain returns false and strings pass through
        // unchanged.
        if (ta == null)
            return;
        MemoryStream ms = new MemoryStream(ta.bytes);
        LoadFromStream(ms);
    }

    public string fn_FilterStr(string orgStr,bool showTip=true)
    {
        // Filtering applies only when the language code is "cn"; any other language gets the input
        // back as is.
        if (Localization.language != "cn")
            return orgStr;

        string retStr = orgStr;
        // isContain stops at the first hit, so clean text skips the rebuild in filter.
        if (isContain(orgStr))
        {
            if (DnyamicInfoManager.self && showTip)
                DnyamicInfoManager.self.fn_AddShowDnyInfo("带有敏感词汇!", 3);
            retStr = filter(orgStr);
        }
        return retStr;
    }

    public void LoadFromStream(Stream buff)
    {
        using (StreamReader sr = new StreamReader(buff))
        {
            String line;
            while ((line = sr.ReadLine()) != null)
            {   
                // Lines are trimmed and blank ones skipped, so surrounding spaces never become
                // part of a word.
                line = line.Trim();
                if (line == "")
                {
                    continue;
                }
                addWord(line);
            }
        }
    }

    private void Awake()
    {
        self = this;
    }

    private void Start()
    {
        
    }


    private void addWord(string word)
    {
        // Walks the trie one character at a time, creating missing edges whose end flag is true
        // only for the last character. Adding "ab" and then "abc" builds a, then b (end), then c
        // (end). Adding "ab" after "abc" reuses both edges and just sets b's flag. An empty word
        // leaves the trie unchanged.
        cNode tempNode = root;
        int end_index = word.Length -1;
        for (int i = 0; i < word.Length; i++)
        {
            if (tempNode.children == null)
            {
                tempNode.children = new Dictionary<string, object>();
                if (i != end_index)
                {
                    List<object> item = new List<object>()
                    {
                        new cNode(),
                        false
                    };
                    tempNode.children.Add(word.Substring(i, 1), item);
                }
                else
                {
                    List<object> item = new List<object>()
                    {
                        new cNode(),
                        true
                    };
                    tempNode.children.Add(word.Substring(i, 1), item);
                }
            }
            else if (!tempNode.children.ContainsKey(word.Substring(i, 1)))//表示第i位没有在树中、则加上这一位作为树tempNode的孩子
            {
                if (i != end_index)
                {
                    List<object> item = new List<object>()
                    {
                        new cNode(),
                        false
                    };
                    tempNode.children.Add(word.Substring(i, 1), item);
                }
                else
                {
                    List<object> item = new List<object>()
                    {
                        new cNode(),
                        true
                    };
                    tempNode.children.Add(word.Substring(i, 1), item);
                }
            }
            else if (i == end_index) //表示在该树的孩子中已经有了这一位、且必须这一位是单词的结尾
            {
                List<object> item = (List<object>)tempNode.children[word.Substring(i, 1)];
                // An existing flag is only ever raised, never cleared, so a shorter word still
                // marks its end inside a longer one.
                item[1] = true;
            }

            // Every branch above leaves an entry for this character, so stepping into the child
            // here always finds it.
            tempNode = (cNode)((List<object>)tempNode.children[word.Substring(i, 1)])[0];

        }//最后  树tempNode成为树word.Substring(0, i)这个所有的孩子
    }


    /// <summary>
    /// Tries every start position, walks the trie from it and returns true at the first end flag
    /// reached. With "ab" loaded, "xaby" fails at 'x', then from 'a' reaches 'b', whose flag is
    /// true. Work grows with text length times the longest partial match.
    /// </summary>
    public bool isContain(string sMsg)
    {
        cNode parentNode = root;
        int msgLen = sMsg.Length;

        //外层for代表m字符串的起始位置下标
        for (int i = 0; i < msgLen; i++)
        {
            cNode temp = parentNode;

            //内层for代表循环判断字符串的每个字符
            //从起始位置i（因为第一个字就是起始位置）开始
            for (int j = i; j < msgLen; j++)
            {
                //temp.children == null会因为temp是叶子继而孩子是null-HaveThisKey(temp.children,...)==false-跳出循环了（没有写break）
                if (temp.children != null && temp.children.ContainsKey(sMsg.Substring(j, 1)))
                {
                    //子节点树的根节点的Item2是标志符，标志着是否是单词的结尾（是否可以停止向下继续读取）
                    List<object> item = (List<object>)temp.children[sMsg.Substring(j, 1)];
                    //向下一层读取，开始进入子节点树
                    temp = (cNode)item[0];
                    //发现是敏感词
                    if ((bool)item[1])
                    {
                        return true;
                    }
                }
                else
                {
                    break;
                }
            }
        }
        return false;
    }


    /** 
     * 敏感词过滤
     * 实现思路：
     *   1. 首先以第一个字为根，开始向下读取
     *         每遇到一个字进行判断：
     *         如果是敏感词：用等长的*替换
     *         if (root.Children.ContainsKey(sMsg[0]))
     *              sMsg[0]=*
     *         else
     *              && if root.Children[‘paragon’].end=0;
     *   2. 继续读取第2个字：
     *          if (root.Children.ContainsKey(sMsg[1]))
     *              sMsg[1]=*
     *   3. 当读取到当前字无法在子节点树中找到的时候这一次就完成了替换
     *   4. 继续以下一个字为根进行下一次的替换
     */
    public string filter(string sMsg)
    {
        // Scans left to right. From position j it walks the trie and, at the first end flag, emits
        // asterisks for the matched length and jumps past the match; otherwise it copies the
        // character at j and moves on by one. Because it stops at the first end flag, the shortest
        // word wins: with "ab" and "abc" loaded, "abcd" becomes "**cd".
        List<string> newMsg = new List<string>();
        cNode parentNode = root;
        int msgLen = sMsg.Length;

        int j = 0;
        bool isFind = false;
        while (j < msgLen)
        {
            cNode tempNode = parentNode;
            for (int i = j; i < msgLen; i++)
            {
                //如果能找到，则表示有匹配项
                if (tempNode.children != null && tempNode.children.ContainsKey(sMsg.Substring(i, 1)))
                {
                    List<object> item = (List<object>)tempNode.children[sMsg.Substring(i, 1)];
                    tempNode = (cNode)item[0];

                    if ((bool)item[1])
                    {
                        // Match length is i - j + 1, so a match over positions 2 to 4 gives three
                        // asterisks.
                        newMsg.Add(new string('*', i - j + 1));
                        j = i + 1;
                        isFind = true;
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            if (!isFind)
            {
                newMsg.Add(sMsg.Substring(j, 1));
                j = j + 1;
            }
            else
            {
                // Reset so the next start position begins unmatched.
                isFind = false;
            }
        }
        return String.Join("", newMsg.ToArray());
    }

}
