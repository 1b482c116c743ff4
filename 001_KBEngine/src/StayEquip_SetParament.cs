/*
 * Fills rows for the player's List_Equip_Still items from the HeroEquipList table, using a single
 * display mode. Each row shows the name, introduction, icon, quality frame, badge, stay days, a
 * buy slider and a buy button configured by price. The use button, Text_Naver, lock icon and
 * bound-hero panel are hidden. fn_UpdateItem rebuilds the existing row that matches an item ID, at
 * the index fn_GetListPosID_EquipStill returns. self is set on init to the last initialised
 * instance.
 */
using System.Collections.Generic;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using CopyItem;
using GameObject = UnityEngine.GameObject;

public class StayEquip_SetParament : Root_SetParament {
    public static StayEquip_SetParament self;

    public override List<Dictionary<string, int>> fn_Init_GetListData() {
        self = this;
        return UI.inst.player().List_Equip_Still;
    }
    //-------------------加载条目-------------------
    public override void fn_SetParament(int i, RectTransform CurItem = null) {
        // Indices before CurStartPos return without changing any row; when CurItem is null, the
        // row is fetched by index.
        if (i < CurStartPos) { return; }
        if (CurItem == null) { CurItem = fn_GetItemRect(i); }
        int EquipID = DictList[i]["equipID"];

        //------------------装备介绍-------------------
        CurItem.Find("Text_Name").GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "equipName").ToString());
        CurItem.Find("Text_Introduce").GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "equipIntroduce").ToString());

        Transform EquipPan = CurItem.Find("Equip");
        Image EquipIcon = EquipPan.Find("Sprite_Icon").GetComponent<Image>();
        Image EquipFrame = EquipPan.Find("Sprite_Frame").GetComponent<Image>();

        EquipIcon.sprite = ResScript.EquipIcon[EquipID - 1];
        // The lock icon is hidden in every row of this list.
        EquipPan.Find("Sprite_Lock").gameObject.SetActive(false);

        var useId = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "useId").ToString());
        // The strength panel appears only when the useId text is exactly "1"; for any other useId
        // the panel is hidden and the frame stays at index 0.
        bool useId_H = jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "useId").ToString() == "1";
        int StrengthNum = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "strength").ToString());

        //-----------------装备ICON-------------------
        Transform strength = CurItem.Find("Img_Strength");
        int QualityLevel = 0;
        if (useId_H) {
            strength.gameObject.SetActive(true);
            strength.Find("Text_Str").GetComponent<Text>().text = Localization.Get("IDS_ITEM_Strength");
            strength.Find("Text_Num").GetComponent<Text>().text = StrengthNum.ToString();
            // Strength 1–3 gives frame 0, 4–6 gives 1 and 7–9 gives 2; for example, strength 5
            // gives ceil(1.67) - 1 = 1.
            QualityLevel = Mathf.CeilToInt((float)StrengthNum / 3) - 1;
        }
        else {
            strength.gameObject.SetActive(false);
        }
        EquipFrame.sprite = ResScript.Icon_Frame[QualityLevel];
        //------------- 是否国宝 -------------
        GameObject Img_GuoBao = CurItem.Find("Img_GuoBao").gameObject;
        int CanGuoBao = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "inShop").ToString());
        // inShop 2 shows GuoBao, inShop 0 with strength 9 shows ZhenBao, and any other case hides
        // the badge.
        if (CanGuoBao == 2) {
            Img_GuoBao.SetActive(true);
            Img_GuoBao.transform.GetChild(0).GetComponent<Text>().text = Localization.Get("IDS_ITEM_GuoBao");
        }
        else if (CanGuoBao == 0 && StrengthNum == 9) {
            Img_GuoBao.SetActive(true);
            Img_GuoBao.transform.GetChild(0).GetComponent<Text>().text = Localization.Get("IDS_ITEM_ZhenBao");
        }
        else {
            Img_GuoBao.SetActive(false);
        }

        //----------------剩余天数--------------
        GameObject Text_DayStr = CurItem.Find("Text_DayStr").gameObject;
        // This list uses the IDS_ITEM_StayDays key: a lastDate of zero or more shows the count,
        // and any negative value hides the label.
        Text_DayStr.GetComponent<LocalizationText>().KeyString = "IDS_ITEM_StayDays";
        int DelayTime = DictList[i]["lastDate"];
        if (DelayTime >= 0) {
            Text_DayStr.SetActive(true);
            Text_DayStr.transform.GetChild(0).GetComponent<Text>().text = DelayTime.ToString();
        }
        else {
            Text_DayStr.SetActive(false);
        }
        CurItem.Find("UseButton").gameObject.SetActive(false);
        BuyButton_OpenWin BuyBtn = CurItem.Find("BuyButton_Both").GetComponent<BuyButton_OpenWin>();

        //----------------购买数量----------------
        GameObject Text_Naver = CurItem.Find("Text_Naver").gameObject;
        Slider Slider_buyNum = CurItem.Find("Slider_buyNum").GetComponent<Slider>();
        int buyNum = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, EquipID, "buyNum").ToString());

        Text_Naver.SetActive(false);

        // The slider depends only on useId 1 and a positive table buyNum, not on lastDate. Its
        // maximum is the table limit and its value is the entry's buyNum.
        bool IsBuyEquip = useId == 1 && buyNum > 0;
        Slider_buyNum.gameObject.SetActive(IsBuyEquip);
        if (IsBuyEquip) {
            Slider_buyNum.maxValue = buyNum;
            Slider_buyNum.value = (float)DictList[i]["buyNum"];
            Slider_buyNum.transform.Find("Text_Max").GetComponent<Text>().text = buyNum.ToString();
            Slider_buyNum.transform.Find("Text_Cur").GetComponent<Text>().text = Slider_buyNum.value.ToString();
        }

        //---------------购买按钮控制---------------
        int EquipPrice_Coin = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "copper").ToString());
        int EquipPrice_Ybi = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "gold").ToString());
        // Copper-only prices give COPPER and gold-only prices give GOLD; any other mix, including
        // both zero, gives BOTH with the gold price.
        int BuyStatusBtn = (EquipPrice_Coin > 0 && EquipPrice_Ybi == 0) ? 0 : (EquipPrice_Coin == 0 && EquipPrice_Ybi > 0) ? 1 : 2;
        if (BuyStatusBtn == 0) {
            BuyBtn.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.COPPER, EquipPrice_Coin);
        }
        else if (BuyStatusBtn == 1) {
            BuyBtn.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GOLD, EquipPrice_Ybi);
        }
        else if (BuyStatusBtn == 2) {
            BuyBtn.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.BOTH, EquipPrice_Ybi);
        }


        CurItem.Find("Text_BuyLimit").gameObject.SetActive(false);
        CurItem.Find("Equip_UseHero").gameObject.SetActive(false);

        //---------------------神装收藏---------------------
        int Favorite = DictList[i].ContainsKey("favorite") ? DictList[i]["favorite"] : 0;
        CurItem.GetComponent<Item_Parament>().isFavorite = Favorite == 1;
        Image Img_Favorite = CurItem.Find("btn_Favorite").GetComponent<Image>();
        Img_Favorite.gameObject.SetActive(HeroConfig.self.FavoriteMax > 0 && StrengthNum < 7);
        Img_Favorite.raycastTarget = true;
        Img_Favorite.sprite = Favorite == 1 ? HeroConfig.self.IconFavorite : HeroConfig.self.IconFavoriteGray;

        CurItem.GetComponent<Item_Parament>().ItemID = EquipID;
    }

    public void fn_UpdateItem(int itemID) {
        Avatar Player = UI.inst.player();
        // Only the first child row whose ItemID matches is rebuilt, and nothing happens when no
        // row matches.
        foreach (RectTransform tran in Scrooll_ItemParent) {
            if (tran.GetComponent<Item_Parament>().ItemID == itemID) {
                fn_SetParament(Player.fn_GetListPosID_EquipStill(itemID), tran);
                break;
            }
        }
    }
}
