/*
 * Fills the rows of the equipment list from the player's List_Equip and the HeroEquipList table,
 * and keeps those rows current. fn_SetParament reads a row's DictList entry by index and looks up
 * the name, introduction, strength, useId, shop flag, prices and buy limit by equipID. It then
 * sets labels, the slider, the buy or use button, the badge, the favourite star and dragging for
 * one of two modes: useId 1 rows show strength and a buy button, and useId 0 rows show the owned
 * count and a use button. fn_SetUsedHero_Equip fills in the names of the heroes bound to the item.
 * fn_UpdateItem finds an existing row by its ItemID and reruns fn_SetParament at the index the
 * player reports for that ID.
 */
using System.Collections.Generic;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using CopyItem;
using GameObject = UnityEngine.GameObject;

public class Equip_SetParament : Root_SetParament {
    public static Equip_SetParament self;

    /// <summary>
    /// These are the frame sprites for the bound-hero name tags: NameSpace1 marks the hero in
    /// useCurr and NameSpace2 marks the other hero.
    /// </summary>
    public Sprite NameSpace1;
    public Sprite NameSpace2;
    public override List<Dictionary<string, int>> fn_Init_GetListData() {
        Avatar Player = UI.inst.player();
        self = this;
        return Player.List_Equip;
    }
    //-------------------加载条目-------------------
    public override void fn_SetParament(int i, RectTransform CurItem = null) {
        // Indices before CurStartPos return without changing any row; when CurItem is null, the
        // row is fetched by index through fn_GetItemRect.
        if (i < CurStartPos) { return; }
        if (CurItem == null) { CurItem = fn_GetItemRect(i); }
        int EquipID = DictList[i]["equipID"];

        //------------------装备介绍-------------------
        CurItem.Find("Text_Name").GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "equipName").ToString());
        CurItem.Find("Text_Introduce").GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "equipIntroduce").ToString());

        Transform EquipPan = CurItem.Find("Equip");
        Image EquipIcon = EquipPan.Find("Sprite_Icon").GetComponent<Image>();
        Image EquipFrame = EquipPan.Find("Sprite_Frame").GetComponent<Image>();
        GameObject LockIcon = EquipPan.Find("Sprite_Lock").gameObject;

        // EquipIcon is indexed from zero, so equipID 1 uses slot 0.
        EquipIcon.sprite = ResScript.EquipIcon[EquipID - 1];

        var useId = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "useId").ToString());
        bool useId_H = useId == 1;
        // A useId other than 1 or 0 leaves both flags false, so neither button branch below runs
        // and both buttons keep the state the row had before.
        bool useId_D = useId == 0;

        //-----------------装备ICON-------------------
        Transform strength = CurItem.Find("Img_Strength");
        LocalizationText StrengthText = strength.Find("Text_Str").GetComponent<LocalizationText>();
        StrengthText.KeyString = useId_H ? "IDS_ITEM_Strength" : "IDS_ITEM_Have";
        // The key is changed before OnLocalize is called so that the new label is shown. The
        // number next to it is the table strength for useId 1 and the owned count for any other
        // useId.
        StrengthText.OnLocalize();
        int StrengthNum = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "strength").ToString());
        int HaveNum = DictList[i]["num"];
        int Text_Num = useId_H ? StrengthNum : HaveNum;
        strength.Find("Text_Num").GetComponent<Text>().text = Text_Num.ToString();

        var BuyButton_Both = CurItem.Find("BuyButton_Both").gameObject;
        var UseButton = CurItem.Find("UseButton").gameObject;
        var Img_GuoBao = CurItem.Find("Img_GuoBao").gameObject;

        //------------- 是否国宝 -------------
        int CanGuoBao = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "inShop").ToString());
        // inShop 2 shows the GuoBao badge, inShop 0 with strength 9 shows ZhenBao, and every other
        // case hides the badge, so a reused row loses any old badge.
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
        Text_DayStr.GetComponent<LocalizationText>().KeyString = "IDS_ITEM_DelayTime";
        int DelayTime = DictList[i]["lastDate"];
        // A lastDate of zero or more is shown as a count; any negative value hides the label, and
        // exactly -1 also sets NaverBuy below.
        if (DelayTime >= 0) {
            Text_DayStr.SetActive(true);
            Text_DayStr.transform.GetChild(0).GetComponent<Text>().text = DelayTime.ToString();
        }
        else {
            Text_DayStr.SetActive(false);
        }
        //----------------购买数量----------------
        GameObject Text_Naver = CurItem.Find("Text_Naver").gameObject;
        Slider Slider_buyNum = CurItem.Find("Slider_buyNum").GetComponent<Slider>();
        int buyNum = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, EquipID, "buyNum").ToString());

        bool NaverBuy = DelayTime == -1;
        // Text_Naver appears only for useId 1 rows whose lastDate is -1.
        Text_Naver.SetActive(useId_H && NaverBuy);

        // The slider appears for useId 1 items that have a positive table buyNum and a lastDate
        // other than -1. For example, a table limit of 5 and an entry buyNum of 2 show Text_Cur 2
        // and Text_Max 5.
        bool IsBuyEquip = useId == 1 && buyNum > 0 && !NaverBuy;
        Slider_buyNum.gameObject.SetActive(IsBuyEquip);
        if (IsBuyEquip) {
            Slider_buyNum.maxValue = buyNum;
            Slider_buyNum.value = (float)DictList[i]["buyNum"];
            Slider_buyNum.transform.Find("Text_Max").GetComponent<Text>().text = buyNum.ToString();
            Slider_buyNum.transform.Find("Text_Cur").GetComponent<Text>().text = Slider_buyNum.value.ToString();
        }

        if (useId_H) {
            // The buy button is hidden for NaverBuy rows and for items with strength 7 or above.
            BuyButton_Both.SetActive(!NaverBuy && StrengthNum < 7);
            UseButton.SetActive(false);

            //---------------装备底框---------------
            int QualityLevel = 0;
            if (useId_H) {
                // The frame index is strength divided by three, rounded up, minus one: strength 3
                // gives 0, strength 4 gives 1, and strength 7 gives ceil(2.33) - 1 = 2.
                QualityLevel = Mathf.CeilToInt((float)StrengthNum / 3) - 1;
            }
            EquipFrame.sprite = ResScript.Icon_Frame[QualityLevel];

            //---------------购买按钮控制---------------
            BuyButton_OpenWin Wi = BuyButton_Both.GetComponent<BuyButton_OpenWin>();
            int EquipPrice_Coin = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "copper").ToString());
            int EquipPrice_Ybi = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "gold").ToString());
            // Copper-only prices give COPPER and gold-only prices give GOLD. Any other mix,
            // including both above zero or both zero, gives BOTH and passes the gold price; for
            // example, copper 100 and gold 20 give BOTH with 20.
            int BuyStatusBtn = (EquipPrice_Coin > 0 && EquipPrice_Ybi == 0) ? 0 : (EquipPrice_Coin == 0 && EquipPrice_Ybi > 0) ? 1 : 2;
            if (BuyStatusBtn == 0) {
                Wi.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.COPPER, EquipPrice_Coin);
            }
            else if (BuyStatusBtn == 1) {
                Wi.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GOLD, EquipPrice_Ybi);
            }
            else if (BuyStatusBtn == 2) {
                Wi.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.BOTH, EquipPrice_Ybi);
            }
        }
        else if (useId_D) {
            BuyButton_Both.SetActive(false);
            UseButton.SetActive(true);
            UseButton.GetComponent<Button>().enabled = true;
            //---------------使用按钮控制---------------
            UseButton.GetComponent<Image>().sprite = ResScript.BuyButtons[1];
        }

        CurItem.Find("Text_BuyLimit").gameObject.SetActive(false);
        fn_SetUsedHero_Equip(i, CurItem);
        var UseButton_btn = UseButton.GetComponent<Button>();
        // The use button is interactable only while the owned count is above zero, whichever
        // branch set its visibility.
        UseButton_btn.interactable = HaveNum > 0;
        CurItem.GetComponent<Item_Parament>().isUseItem = useId_D;
        CurItem.GetComponent<Item_Parament>().ItemID = EquipID;

        // An entry without a favorite key counts as 0, which means not a favourite.
        int ThisFavorite = DictList[i].ContainsKey("favorite") ? DictList[i]["favorite"] : 0;
        CurItem.GetComponent<Item_Parament>().isFavorite = ThisFavorite == 1;

        Image Img_Favorite = CurItem.Find("btn_Favorite").GetComponent<Image>();
        // When the extended list is open, the star is hidden, only icons of non-useId-0 items can
        // be dragged, and useId 0 items show a lock. Otherwise dragging is off, and the star shows
        // only for useId 1 items below strength 7 while FavoriteMax is above zero.
        if (HeroConfig.self.ExtendListIsOpen) {
            Img_Favorite.gameObject.SetActive(false);
            EquipIcon.GetComponent<Icon_Drag>().enabled = !useId_D;
            LockIcon.SetActive(useId_D);
            UseButton.GetComponent<Image>().sprite = ResScript.BuyButtons[0];
        }
        else {
            EquipIcon.GetComponent<Icon_Drag>().enabled = false;
            Img_Favorite.raycastTarget = true;
            Img_Favorite.gameObject.SetActive(useId_H && HeroConfig.self.FavoriteMax > 0 && StrengthNum < 7);
            Img_Favorite.sprite = ThisFavorite == 1 ? HeroConfig.self.IconFavorite : HeroConfig.self.IconFavoriteGray;
            LockIcon.SetActive(false);
        }
    }

    public void fn_UpdateItem(int itemID) {
        Avatar Player = UI.inst.player();
        // Enumerating a Transform walks its direct children. Only the first row whose ItemID
        // matches is rebuilt, and nothing happens when no row matches.
        foreach (RectTransform tran in Scrooll_ItemParent) {
            if (tran.GetComponent<Item_Parament>().ItemID == itemID) {
                fn_SetParament(Player.fn_GetListPosID_Equip(itemID), tran);
                break;
            }
        }
    }

    //-------------------刷新展示-------------------
    public override void fn_RefurbishShow() {
        HeroConfig.self.fn_UpdateUIDragOn_Equip();
    }

    //-------------------武将辅助-------------------
    void fn_SetUsedHero_Equip(int i, RectTransform CurItem) {
        Transform Equip_UseHero = CurItem.Find("Equip_UseHero");
        // useRec1 and useRec2 hold hero IDs, where zero or less means the slot is empty; the whole
        // panel is hidden when both slots are empty.
        int Hero1 = DictList[i]["useRec1"];
        int Hero2 = DictList[i]["useRec2"];
        bool NameIsAct = Hero1 > 0 || Hero2 > 0;
        Equip_UseHero.gameObject.SetActive(NameIsAct);
        if (NameIsAct) {
            var Image_Hero1 = Equip_UseHero.Find("Image_Hero1");
            var Image_Hero2 = Equip_UseHero.Find("Image_Hero2");
            Text HeroName1 = Image_Hero1.GetChild(0).GetComponent<Text>();
            Text HeroName2 = Image_Hero2.GetChild(0).GetComponent<Text>();
            int _HeroID = DictList[i]["useCurr"];
            //---------------------组合名称-----------------------
            if (Hero2 > 0) {
                HeroName2.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, Hero2, "heroName").ToString());
                Image_Hero2.GetComponent<Image>().enabled = true;
                // The hero whose ID equals useCurr gets NameSpace1, and the other hero gets
                // NameSpace2.
                Image_Hero2.GetComponent<Image>().sprite = _HeroID == Hero2 ? NameSpace1 : NameSpace2;
            }
            else {
                HeroName2.text = "";
                Image_Hero2.GetComponent<Image>().enabled = false;
            }
            if (Hero1 > 0) {
                HeroName1.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, Hero1, "heroName").ToString());
                Image_Hero1.GetComponent<Image>().enabled = true;
                Image_Hero1.GetComponent<Image>().sprite = _HeroID == Hero1 ? NameSpace1 : NameSpace2;
            }
            else {
                // An empty first slot has its frame image hidden.
                Image_Hero1.GetComponent<Image>().enabled = false;
            }
        }
    }
}
