/*
 * Rows from the Book3 table carry an id and a numId. A numId of 0 marks a heading row, and any
 * other value numbers a strategy entry. Headings are drawn as brown title text. Numbered entries
 * show Unknown until the avatar has that strategy, and then show a left and right text split from
 * the localized introduction. fn_Init_GetListData writes a provisional count to Text_Num, which
 * fn_RefurbishShow replaces with owned strategies over non-heading rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Book3_Base : CopyItem.Root_SetParament
{
    public static Book3_Base self;
    public Text Text_Num;

    void Awake()
    {
        fn_SetInitParament();
        fn_RefurbishShow();
    }

    override public List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;
        List<Dictionary<string, int>> newList = new List<Dictionary<string, int>>();
        for (int i = 0; i < JSonLoader.self.Book3_BaseList.Count; i++)
        {
            LitJson.JsonData tempList = JSonLoader.self.Book3_BaseList[i];
            Dictionary<string, int> tempDict = new Dictionary<string, int>();
            tempDict.Add("id", int.Parse(tempList["id"].ToString()));
            tempDict.Add("numId", int.Parse(tempList["numId"].ToString()));
            newList.Add(tempDict);
        }
        // The provisional text shows the row count over itself, e.g. 30 / 30, until
        // fn_RefurbishShow overwrites it.
        Text_Num.text = "基础战法: " + newList.Count + " / " + newList.Count;
        return newList;
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos) return;
        KBEngine.Avatar AvatarScript = UI.inst.player();
        if (AvatarScript == null) return;
        //CurStartPos~CurEndPos
        if (CurItem == null)
            CurItem = fn_GetItemRect(i);
        GameObject BG = CurItem.Find("Sprite_BG").gameObject;
        GameObject Text_Name = CurItem.Find("Text_Title").gameObject;
        GameObject Text_Num = CurItem.Find("Text_Num").gameObject;
        GameObject Left_Text = CurItem.Find("Text_Name").gameObject;
        GameObject Right_Text = CurItem.Find("Text_Introduce").gameObject;

        int ID = DictList[i]["id"];
        int numID = DictList[i]["numId"];
        string Introduce = jsonScript.GetTableInfo(jsonScript.Book3_BaseList, ID, "introduce").ToString();

        // Heading rows hide the background, number and both side texts and show the localized
        // introduction in brown (RGB 0.45, 0.2, 0.1).
        if (numID == 0)
        {
            BG.SetActive(false);
            Text_Name.SetActive(true);
            Text_Num.gameObject.SetActive(false);
            Left_Text.SetActive(false);
            Right_Text.SetActive(false);
            Text_Name.GetComponent<Text>().text = Localization.Get(Introduce);
            Text_Name.GetComponent<Text>().color = new Color(0.45f, 0.2f, 0.1f);
        }
        else
        {
            // Entries are numbered by numId, not by position, so headings take up no numbers.
            fn_SetNum(Text_Num.GetComponent<Text>(), numID);

            // Whether the entry is known is checked by numId, not by id.
            if (!AvatarScript.fn_InStrategy_Hero(numID))
            {
                BG.SetActive(true);
                Text_Name.SetActive(true);
                Text_Num.gameObject.SetActive(true);
                Left_Text.SetActive(false);
                Right_Text.SetActive(false);
                Text_Name.GetComponent<Text>().text = Localization.Get("IDS_BOOKTABLE_Unknown");
                // The text color is set in every branch, so an entry never keeps a heading's
                // brown.
                Text_Name.GetComponent<Text>().color = Color.white;
            }
            else
            {
                BG.SetActive(false);
                Text_Name.SetActive(false);
                Text_Num.gameObject.SetActive(true);
                Left_Text.SetActive(true);
                Right_Text.SetActive(true);

                // The text is split at the full-width colon '：', e.g. "A：B" puts A on the left and
                // B on the right. Unless there is exactly one colon, the right text is left as it
                // was.
                string[] derection = Localization.Get(Introduce).Split('：');
                Left_Text.GetComponent<Text>().text = derection[0];
                if (derection.Length == 2)
                    Right_Text.GetComponent<Text>().text = derection[1];
            }
        }

        if (gameObject.activeSelf)
            ZJ_ShareScript.self.fn_SetScrollArrowShow(Scrooll_ItemParent, 0, 0);
    }

    override public void fn_RefurbishShow()
    {
        KBEngine.Avatar AvatarScript = UI.inst.player();
        // Heading rows are not counted in the total, e.g. 35 rows with 5 numId 0 rows gives 30.
        int totle = DictList.Count;
        foreach (Dictionary<string, int> item in DictList)
        {
            if (item["numId"] == 0)
                totle--;
        }
        // The owned count is the length of the avatar's StrategyList.
        string Haved = " " + AvatarScript.StrategyList.Count + "/" + totle;
        Text_Num.text = Localization.Get("IDS_BOOKTABLE_HaveIntroduce") + Haved;
        // The same count string goes to the shared script under flag 3.
        ZJ_ShareScript.self.fn_ShowText_Flag(3, Haved);
    }

    override public void fn_PlaySound_SetParament()
    {
        SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDa);
    }
}
