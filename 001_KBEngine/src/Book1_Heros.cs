/*
 * Builds one list row per hero table entry and draws each visible scroll item either as an Unknown
 * placeholder or as a hero card with name, introduction, type icon and strength. Awake runs the
 * inherited setup and then the counter refresh. fn_Init_GetListData builds rows holding only an
 * id, fn_SetParament reads row i's id from DictList and looks up everything else in the hero
 * table, and fn_RefurbishShow writes the owned/total count to Text_Num and the shared script.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Book1_Heros : CopyItem.Root_SetParament
{
    /// <summary>
    /// Assigned in fn_Init_GetListData rather than Awake, so it is set only once the list data has
    /// been built.
    /// </summary>
    public static Book1_Heros self;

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
        for (int i = 0; i < JSonLoader.self.HeroSkillList.Count - 1; i++)
        {
            LitJson.JsonData tempList = JSonLoader.self.HeroSkillList[i];
            Dictionary<string, int> tempDict = new Dictionary<string, int>();
            // Ids are JSON values parsed through their string form, so a non-numeric id throws
            // FormatException.
            tempDict.Add("id", int.Parse(tempList["id"].ToString()));
            newList.Add(tempDict);
        }
        return newList;
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        // Rows before CurStartPos are skipped, and nothing is drawn while no player avatar exists.
        if (i < CurStartPos) return;
        KBEngine.Avatar AvatarScript = UI.inst.player();
        if (AvatarScript == null) return;
        //CurStartPos~CurEndPos
        if (CurItem == null)
            CurItem = fn_GetItemRect(i);
        // Each item must have these four named children; a missing one makes Find return null and
        // the .gameObject access throw.
        GameObject Book_BG = CurItem.Find("Sprite_BG").gameObject;
        GameObject Text_Title = CurItem.Find("Text_Title").gameObject;
        GameObject Text_Num = CurItem.Find("Text_Num").gameObject;
        GameObject Text_Introduce = CurItem.Find("Text_Introduce").gameObject;


        int ID = DictList[i]["id"];
        string HeroName = jsonScript.GetTableInfo(jsonScript.HeroSkillList, ID, "heroName").ToString();
        string HeroIntroduce = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, ID, "heroIntroduce").ToString());
        // Only the first line of the localized introduction is shown, e.g. "A\nB" displays as "A".
        HeroIntroduce = HeroIntroduce.Split('\n')[0];
        int HeroType = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, ID, "heroType").ToString());
        int Strength = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, ID, "strength").ToString());

        fn_SetNum(Text_Num.GetComponent<Text>(), ID);

        // State 0 shows the Unknown title and disables clicking. States 1 and 2 show the card with
        // a gray or normal material on the icon.
        int HeroHaved = AvatarScript.fn_GetHeroHaveState(ID);//显示状态
        if (HeroHaved == 0)
        {
            Book_BG.SetActive(true);
            Text_Title.SetActive(true);
            Text_Title.GetComponent<Text>().text = Localization.Get("IDS_BOOKTABLE_Unknown");

            Text_Introduce.SetActive(false);
            Text_Num.SetActive(true);

            CurItem.GetComponent<ClickHeroIcon>().enabled = false;
        }
        else
        {
            Book_BG.SetActive(false);
            Text_Title.SetActive(false);
            Text_Introduce.SetActive(true);
            Text_Num.SetActive(true);

            Text_Introduce.GetComponent<Text>().text = HeroIntroduce;
            Text_Introduce.transform.Find("Text_Name").GetComponent<Text>().text = Localization.Get(HeroName);
            Image StrengthIcon = Text_Introduce.transform.Find("Sprite_Icon").GetComponent<Image>();
            Text StrengthNum = Text_Introduce.transform.Find("Text_StrengthNum").GetComponent<Text>();
            // heroType is 1-based, so type 1 uses HeroType[0].
            Text_Introduce.transform.Find("Icon_HeroType").GetComponent<Image>().sprite = ResScript.HeroType[HeroType - 1];
            // The icon is chosen by row index i, not by ID, so HeroIcon must be in the same order
            // as the list rows.
            StrengthIcon.sprite = ResScript.HeroIcon[i];
            StrengthNum.text = Strength.ToString();
            if (HeroHaved == 1)
                StrengthIcon.material = ResScript.GrayMaterial;
            else if (HeroHaved == 2)
                StrengthIcon.material = ResScript.NormalMaterial;
            CurItem.GetComponent<ClickHeroIcon>().enabled = true;
            // Storing the ID lets a tap on this item open this hero's info.
            CurItem.GetComponent<ClickHeroIcon>().HeroId = ID;
        }
        // Scroll arrows are refreshed only while this book is active.
        if (gameObject.activeSelf)
            ZJ_ShareScript.self.fn_SetScrollArrowShow(Scrooll_ItemParent, 0, 0);
    }

    override public void fn_RefurbishShow()
    {
        KBEngine.Avatar AvatarScript = UI.inst.player();
        if (AvatarScript == null) return;
        // Owned heroes over listed rows, e.g. 12 owned of 40 rows gives " 12/40". The leading
        // space separates it from the localized label.
        string Totle = " " + AvatarScript.List_Hero.Count + "/" + DictList.Count;
        Text_Num.text = Localization.Get("IDS_BOOKTABLE_HaveHero") + Totle;
        // The same count string goes to the shared script under flag 1.
        ZJ_ShareScript.self.fn_ShowText_Flag(1, Totle);
    }

    override public void fn_PlaySound_SetParament()
    {
        SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDa);
    }
}
