/*
 * Lays out chat lines by hand inside a scroll content rect. Each line is cloned from a "me" or
 * "opp" template and placed below the earlier ones by a running height. Once the content outgrows
 * its parent, it is enlarged and scrolled to the bottom. fn_Init must run first to read the
 * viewport height, and it then calls the subclass hook other_Init. Batches of lines from
 * Shell_CreateAllTalks are added one per frame by a coroutine. Past MaxTalkCount the oldest line
 * is removed and the rest shift up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using KBEngine;

public class SendTalks_Root : MonoBehaviour
{
    public InputField InputText;
    public RectTransform TalksScrooll_Parent;
    int ParentHeight;
    int CurRectHeight;
    public RectTransform Ref_TalkItem_me;
    public RectTransform Ref_TalkItem_opp;
    public int MaxTalkCount = 30;
    /// <summary>
    /// Vertical gap counted after every line in the running height.
    /// </summary>
    const int CapHeight = 30;
    public int TalkFrameWidth = 500;
    void Awake()
    {
    }
    public void fn_Init()
    {
        ParentHeight = (int)TalksScrooll_Parent.parent.GetComponent<RectTransform>().sizeDelta.y;
        other_Init();
    }

    public virtual void other_Init()
    {

    }



    void Start()
    {

    }



    /// <summary>
    /// Lines waiting to be added, in the order they came.
    /// </summary>
    List<string[]> WaitTalks = new List<string[]>();
    public void Shell_CreateAllTalks(List<string[]> TalksArray)
    {
        // One fill at a time: a running fill goes on with these lines after its own.
        WaitTalks.AddRange(TalksArray);
        // Started and stopped by name so that fn_ClearAllTalk can stop the same coroutine.
        StopCoroutine("IE_AddAllTalks");
        StartCoroutine("IE_AddAllTalks");
    }
    IEnumerator IE_AddAllTalks()
    {
        while (WaitTalks.Count > 0)
        {
            string[] item = WaitTalks[0];
            WaitTalks.RemoveAt(0);
            fn_CheckRemoveFirstTalk();
            fn_NewTalkBar(item[0], item[1]);
            yield return null;
        }
    }

    void fn_CheckRemoveFirstTalk()
    {
        if (TalksScrooll_Parent.childCount >= MaxTalkCount)
        {
            RectTransform FirstTalk = TalksScrooll_Parent.GetChild(0).GetComponent<RectTransform>();
            int removeHeight = (int)FirstTalk.sizeDelta.y;
            DestroyImmediate(FirstTalk.gameObject);
            CurRectHeight -= removeHeight + CapHeight;
            fn_CheckSetScrooll();

            foreach (RectTransform item in TalksScrooll_Parent)
            {
                item.anchoredPosition = new Vector2(item.anchoredPosition.x, item.anchoredPosition.y + removeHeight + 30);
            }
        }
    }
    void fn_NewTalkBar(string playerName, string talk)
    {
        // A line whose name equals the player's avatarName uses the "me" template.
        RectTransform CurTalkItem = Instantiate(playerName == UI.inst.player().avatarName ? Ref_TalkItem_me : Ref_TalkItem_opp).GetComponent<RectTransform>();
        CurTalkItem.sizeDelta = new Vector2(TalkFrameWidth, CurTalkItem.sizeDelta.y);
        Text Text_Content = CurTalkItem.transform.Find("Text_Content").GetComponent<Text>();
        CurTalkItem.transform.Find("TalkTitle/Text_Name").GetComponent<Text>().text = playerName;
        Text_Content.text = talk;
        
        CurTalkItem.gameObject.SetActive(true);
        // Height is the text's preferred height plus 60, and the top sits 15 below the running
        // height. After one earlier line of height 100 the total is 130, so a 40-high text sits at
        // -145 with height 100, and the total becomes 260.
        int contentHeight = (int)Text_Content.preferredHeight + 60;
        int hadTalkHeight = CurRectHeight + 15;
        CurTalkItem.SetParent(TalksScrooll_Parent);
        CurTalkItem.localScale = Vector3.one;
        CurTalkItem.localPosition = Vector3.zero;
        CurTalkItem.anchoredPosition = new Vector2(0, -hadTalkHeight);
        CurTalkItem.sizeDelta = new Vector2(CurTalkItem.sizeDelta.x, contentHeight);

        CurRectHeight += contentHeight + CapHeight;
        fn_CheckSetScrooll();
    }

    void fn_CheckSetScrooll()
    {
        // While the lines fit in the viewport nothing changes. Beyond that, the content takes the
        // full height and is offset so that its bottom stays in view.
        if (CurRectHeight > ParentHeight)
        {
            TalksScrooll_Parent.sizeDelta = new Vector2(TalksScrooll_Parent.sizeDelta.x, CurRectHeight);
            TalksScrooll_Parent.anchoredPosition = new Vector2(TalksScrooll_Parent.anchoredPosition.x, TalksScrooll_Parent.sizeDelta.y - ParentHeight);
        }
    }
    public void fn_ClearAllTalk()
    {
        StopCoroutine("IE_AddAllTalks");
        WaitTalks.Clear();
        CurRectHeight = 0;
        TalksScrooll_Parent.sizeDelta = new Vector2(TalksScrooll_Parent.sizeDelta.x, ParentHeight);
        TalksScrooll_Parent.anchoredPosition = new Vector2(TalksScrooll_Parent.anchoredPosition.x, 0);
        // Destroyed from the end with DestroyImmediate, so indices stay valid while the count
        // drops.
        for (int i = TalksScrooll_Parent.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(TalksScrooll_Parent.GetChild(i).gameObject);
        }
    }

    public virtual void click_SendSelfTalk()
    {

    }
}
