/*
 * Lists the equipment table rows whose useId is 1, sorted by showID, and draws each visible item
 * as an Unknown placeholder or an equipment card with name, introduction, icon and strength. Awake
 * runs the inherited setup and then the counter refresh. fn_SetParament reads row i's id from
 * DictList, looks up the remaining fields in the equipment table, and numbers the item by showID.
 * fn_RefurbishShow writes the owned/total count to Text_Num and the shared script.
 */
using KBEngine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameObject = UnityEngine.GameObject;
public class Book2_Equips : CopyItem.Root_SetParament
{
    public static Book2_Equips self;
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
        for (int i = 0; i < JSonLoader.self.HeroEquipList.Count; i++)
        {
            LitJson.JsonData tempList = JSonLoader.self.HeroEquipList[i];
            // Rows with any other useId are left out entirely, so DictList.Count and the total in
            // the counter count only useId 1 rows.
            if (int.Parse(tempList["useId"].ToString()) == 1)
            {
                Dictionary<string, int> tempDict = new Dictionary<string, int>();
                tempDict.Add("id", int.Parse(tempList["id"].ToString()));
                tempDict.Add("showID", int.Parse(tempList["showID"].ToString()));
                newList.Add(tempDict);
            }
        }
        // Items appear in ascending showID order, e.g. showIDs 3, 1, 2 become 1, 2, 3. List.Sort
        // is unstable, so rows with equal showIDs have no fixed order.
        newList.Sort(delegate (Dictionary<string, int> a, Dictionary<string, int> b)
        {
            return a["showID"].CompareTo(b["showID"]);
        });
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
        GameObject BG = CurItem.Find("Sprite_BG").gameObject;
        GameObject Text_Name = CurItem.Find("Text_Title").gameObject;
        GameObject Text_Num = CurItem.Find("Text_Num").gameObject;
        GameObject Text_Introduce = CurItem.Find("Text_Introduce").gameObject;

        int ID = DictList[i]["id"];
        string EquipName = jsonScript.GetTableInfo(jsonScript.HeroEquipList, ID, "equipName").ToString();
        string EquipIntroduce = jsonScript.GetTableInfo(jsonScript.HeroEquipList, ID, "equipIntroduce").ToString();
        int Strength = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, ID, "strength").ToString());

        // The number shown on the item is showID, read again from the table, not the row index or
        // ID.
        int showID = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, ID, "showID").ToString());
        fn_SetNum(Text_Num.GetComponent<Text>(), showID);

        // State 0 shows only the Unknown title. States 1 and 2 show the card with a gray or normal
        // icon material. Unlike the hero book, no click handler is set here.
        int EquipHaved = AvatarScript.fn_GetEquipHaveState(ID);//显示状态
        if (EquipHaved == 0)
        {
            BG.SetActive(true);
            Text_Name.SetActive(true);
            Text_Name.GetComponent<Text>().text = Localization.Get("IDS_BOOKTABLE_Unknown");
            Text_Introduce.SetActive(false);
            Text_Num.SetActive(true);
        }
        else
        {
            BG.SetActive(false);
            Text_Name.SetActive(false);
            Text_Introduce.SetActive(true);
            Text_Num.SetActive(true);
            // Name and introduction are both passed through Localization.Get, so the table holds
            // localization keys rather than display text.
            Text_Introduce.GetComponent<Text>().text = Localization.Get(EquipIntroduce);
            Text_Introduce.transform.Find("Text_Name").GetComponent<Text>().text = Localization.Get(EquipName);
            Image StrengthIcon = Text_Introduce.transform.Find("Sprite_Icon").GetComponent<Image>();
            Text StrengthNum = Text_Introduce.transform.Find("Text_StrengthNum").GetComponent<Text>();
            // Equipment ids are 1-based, so id 5 uses EquipIcon[4]. The icon is indexed by id, not
            // by sorted position.
            StrengthIcon.sprite = ResScript.EquipIcon[ID - 1];
            StrengthNum.text = Strength.ToString();
            if (EquipHaved == 1)
                StrengthIcon.material = ResScript.GrayMaterial;
            else if (EquipHaved == 2)
                StrengthIcon.material = ResScript.NormalMaterial;
        }
        if (gameObject.activeSelf)
            ZJ_ShareScript.self.fn_SetScrollArrowShow(Scrooll_ItemParent, 0, 0);
    }

    override public void fn_RefurbishShow()
    {
        KBEngine.Avatar AvatarScript = UI.inst.player();
        if (AvatarScript == null) return;
        // The owned count comes from fn_GetEquipBuyHaved and the total from the filtered list,
        // e.g. 3 owned of 20 rows gives " 3/20".
        string Totle = " " + AvatarScript.fn_GetEquipBuyHaved() + "/" + DictList.Count;
        Text_Num.text = Localization.Get("IDS_BOOKTABLE_HaveEquip") + Totle;
        // The same count string goes to the shared script under flag 2.
        ZJ_ShareScript.self.fn_ShowText_Flag(2, Totle);
    }

    override public void fn_PlaySound_SetParament()
    {
        SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDa);
    }
}
