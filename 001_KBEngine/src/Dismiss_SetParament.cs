/*
 * Builds the hero dismissal list: the init override collects the player's heroes whose recruitDate
 * is above zero. fn_SetParament fills one row from DictList with the hero's name, the first line
 * of the introduction, an icon, a frame and the recruitDate. fn_RemoveItem drops a hero's entry
 * and then calls fn_CheckRemoveOneItem. self points at whichever instance was initialised last.
 */
using System.Collections.Generic;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;

using CopyItem;

public class Dismiss_SetParament : Root_SetParament {
    public static Dismiss_SetParament self;
    public override List<Dictionary<string, int>> fn_Init_GetListData() {
        self = this;
        return fn_GetDismissList();
    }

    //------------获取武将遣散列表-------------
    List<Dictionary<string, int>> fn_GetDismissList() {
        Avatar Player = UI.inst.player();
        List<Dictionary<string, int>> DictHeros = new List<Dictionary<string, int>>();
        foreach (var HEROS_INFO in Player.List_Hero) {
            // Entries with a recruitDate of zero or below are skipped; the entries that are kept
            // are the player's own dictionaries, added by reference.
            if (HEROS_INFO["recruitDate"] > 0) {
                DictHeros.Add(HEROS_INFO);
            }
        }
        return DictHeros;
    }
    public void fn_AddNewDictList(Dictionary<string, int> HEROS_INFO) {
        DictList.Add(HEROS_INFO);
    }
    //--------------加载条目---------------
    public override void fn_SetParament(int i, RectTransform CurItem = null) {
        if (i < CurStartPos) { return; }
        if (CurItem == null) { CurItem = fn_GetItemRect(i); }
        int HeroID = DictList[i]["HeroID"];
        CurItem.GetChild(0).GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroName").ToString());
        Text HeroIntroduceText = CurItem.GetChild(1).GetComponent<Text>();
        string HeroIntroduce = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroIntroduce").ToString());
        //遣散界面只显示第一句武将介绍 所以用换行符做分割

        HeroIntroduceText.text = HeroIntroduce.Split('\n')[0];
        Image _Icon = CurItem.GetChild(2).GetComponent<Image>();
        Image Icon_BG = _Icon.transform.GetChild(0).GetComponent<Image>();
        Image IconImage = _Icon.transform.GetChild(1).GetComponent<Image>();
        int HeroNum = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "strength").ToString());

        // HeroIcon is indexed from zero, so HeroID 1 uses slot 0.
        IconImage.sprite = ResScript.HeroIcon[HeroID - 1];
        // Background colours cycle by row index: with four colours, row 5 gets colour 1.
        _Icon.color = ResScript.Hero_BGColor[i % ResScript.Hero_BGColor.Length];
        // Integer division groups strength in threes: 1–3 gives frame 0, 4–6 gives 1 and 7–9 gives
        // 2.
        Icon_BG.sprite = ResScript.Icon_Frame[(HeroNum - 1) / 3];

        CurItem.Find("Text_Dismiss/Text_Num").GetComponent<Text>().text = DictList[i]["recruitDate"].ToString();

        CurItem.GetComponent<Item_Parament>().ItemID = HeroID;

    }
    public void fn_RemoveItem(int HeroID) {
        foreach (var HEROS_INFO in DictList) {
            if (HEROS_INFO["HeroID"] == HeroID) {
                // The break is required, because removing from DictList inside its own foreach
                // makes the enumerator throw on the next step. Only the first match is removed,
                // and fn_CheckRemoveOneItem runs even when nothing matched.
                DictList.Remove(HEROS_INFO);
                break;
            }
        }
        fn_CheckRemoveOneItem();
    }
}
