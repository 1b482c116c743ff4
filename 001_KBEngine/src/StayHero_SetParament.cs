/*
 * Fills the rows of a second hero list, backed by the player's List_Hero_Still, with each hero's
 * name, first line of introduction, icon, lastDate count, strength and type. Each row also gets a
 * poetry progress text and a gold price. fn_Init_GetListData stores the static self and returns
 * the list that fn_SetParament reads by index. fn_UpdateItem finds a row by its stored ItemID and
 * redraws it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CopyItem;

public class StayHero_SetParament : Root_SetParament
{
    public static StayHero_SetParament self;

    void Start()
    {
    }

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;

        return UI.inst.player().List_Hero_Still;
    }  

    //在不打乱表顺序的情况下 取出本地图片找到对应的英雄图片和技能表id  兼容代码
    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos)
            return;
        
        KBEngine.Avatar player = UI.inst.player();        
        if (CurItem == null)
            CurItem = fn_GetItemRect(i);

        // A null entry logs its index and leaves the row unchanged.
        if(DictList[i] == null) {
            Debug.Log("空：" + i);
            return;
        }

        int HeroID = DictList[i]["HeroID"];

        //1名字
        CurItem.Find("Text_Name").GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroName").ToString());
        //2描述
        Text Text_Act = CurItem.Find("Text_Introduce").GetComponent<Text>();
        string introduce = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroIntroduce").ToString());
        // Only the text before the first newline is shown; without a newline the whole
        // introduction is used.
        Text_Act.text = introduce.Split('\n')[0];

        int HeroListPosID = HeroID;
        //3头像 
        CurItem.Find("Sprite_BG/Sprite_Icon").GetComponent<Image>().sprite = ResScript.HeroIcon[HeroListPosID - 1];
      
        //5天数
        Text Text_DayStr = CurItem.Find("Text_DayStr").GetComponent<Text>();
        Text_DayStr.gameObject.SetActive(true);
        
        // The row's lastDate value is written into the first child text of Text_DayStr.
        int HeroLevel = DictList[i]["lastDate"];
        Text_DayStr.transform.GetChild(0).GetComponent<Text>().text = HeroLevel.ToString();
      
        //6力量
        Image Img_Str = CurItem.Find("Img_Strength").GetComponent<Image>();
        Text Text_Str = Img_Str.transform.Find("Text_Str").GetComponent<Text>();
        Text Text_StrNum = Img_Str.transform.Find("Text_Num").GetComponent<Text>();

        int StrNum = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "strength").ToString());

        Text_Str.text = Localization.Get("IDS_ITEM_Strength");
        Text_StrNum.text = StrNum.ToString();        
       
        //8英雄类型
        Image Img_HeroType = CurItem.Find("Icon_HeroType").GetComponent<Image>();

        int HeroType = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroType").ToString());
        Img_HeroType.sprite = ResScript.HeroType[HeroType - 1];
        
        BuyButton_OpenWin BuyButtonToRefresh = CurItem.Find("BuyButton_Both").GetComponent<BuyButton_OpenWin>();

        int CurGold = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "gold").ToString());
        int Poetry_max = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "poetryMax").ToString());
        int Poetry_class = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "poetryClass").ToString());
        
        //当前古诗数量        
        int curNumPoetry = 0;
        // The player's poetry item matching the hero type and poetry class supplies the count;
        // with no such item the count stays 0.
        Dictionary<string, int> dictPoetry = player.fn_FindPoetryItem(HeroType, Poetry_class);
        if (dictPoetry != null)
            curNumPoetry = dictPoetry["num"];

        Text Text_ProcessBarPoetry = CurItem.Find("Text_Poetry").GetComponent<Text>();
        Text_ProcessBarPoetry.text = UI_ShowMode.self.fn_GetPoetryTypeKeyName(HeroType, Poetry_class);
        // The raw count is shown and may exceed the maximum, for example "(7 / 5)".
        Text_ProcessBarPoetry.transform.Find("Text_Num").GetComponent<Text>().text = "(" + curNumPoetry + " / " + Poetry_max + ")";

        // The count passed to the price calculation is capped, so 7 owned with a maximum of 5
        // counts as 5.
        if (curNumPoetry > Poetry_max) curNumPoetry = Poetry_max;
        int LastGold = BuyManager.self.fn_GetLastGold_SubPoetry(CurGold, Poetry_class, curNumPoetry);
        BuyButtonToRefresh.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GOLD, LastGold);

        CurItem.GetComponent<Item_Parament>().ItemID = HeroID;
    }

    /// <summary>
    /// The argument is compared with each row's ItemID, which fn_SetParament sets to the HeroID.
    /// Only the first matching row is redrawn, and nothing happens without a match.
    /// </summary>
    public void fn_UpdateItem(int EquipID)
    {
        KBEngine.Avatar player = UI.inst.player();

        foreach (RectTransform tr in Scrooll_ItemParent)
        {
            if (tr.GetComponent<Item_Parament>().ItemID == EquipID)
            {
                fn_SetParament(player.fn_GetListPosID_HeroStill(EquipID), tr);
                return;
            }
        }
    }    
}
