/*
 * Runs a shared buy dialog and a separate use-item dialog. fn_OpenBuyWindow fills Frame_Buy from a
 * JSON table row chosen by contentID (1 reads HeroSkillList, 2 HeroSoldierList, 3 HeroEquipList).
 * It then calls fn_SetButtonsAlignMode, which places the copper, gold and cancel buttons and
 * caches both prices. click_BuyOK checks the player's money against those cached prices and sends
 * the matching request on the player object, so it acts on state left by the last open. For
 * heroes, a poetry toggle lowers the gold price through fn_GetLastGold_ByHeroData and
 * fn_GetLastGold_SubPoetry. fn_OpenUseItemEnter stores the UseItemID that Click_UseItem later
 * sends.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuyManager : MonoBehaviour
{
    /// <summary>
    /// Sent to reqRecruitHero; click_BuyOK sets it from Toggle_UsePoetry, the switch that also
    /// decides the displayed price.
    /// </summary>
    public Int32 UsePoetry = 2; //使用诗歌书 1=使用，2=不使用

    /// <summary>
    /// Set in Awake; BuyButton_OpenWin reaches the dialog through it, and a later instance's Awake
    /// replaces an earlier one.
    /// </summary>
    public static BuyManager self;

    public RectTransform Frame_Buy;
    public int BuyContentID; // 1招募/2征兵/3购买
    public int BuyItemID; // 1~nn

    [Header("UseItem")]
    public RectTransform Frame_UseItem;

    public Toggle Toggle_UsePoetry; //诗歌书使用开关
    public int UseItemID; // 32-34

    //private
    private int curCopper;

    /// <summary>
    /// curCopper and curGold are written only by fn_SetButtonsAlignMode, and click_BuyOK compares
    /// the player's money against them.
    /// </summary>
    private int curGold;

    private void Awake()
    {
        self = this;
    }

    public void Click_ToggleChange_UsePoetry()
    {
        // 如果是招募
        if (BuyItemID > 0 && BuyContentID == 1)
        {
            // Rewrites the gold label with the price for the toggle's new state; the guard limits
            // this to a hero window that has set an item id.
            Frame_Buy.Find("Bottom_Red/Button_Gold/Text_Num").GetComponent<Text>().text =
                fn_GetLastGold_ByHeroData().ToString();
        }
    }

    /// <summary>
    /// Starts from the row's gold and subtracts the discount only when the toggle is on and the
    /// player holds a poetry item matching the hero's heroType and poetryClass; otherwise it
    /// returns the full price. Example: gold 500, poetryClass 2 and 3 held gives 500 - 50 * 3 =
    /// 350.
    /// </summary>
    private int fn_GetLastGold_ByHeroData()
    {
        JsonData jsonData = JSonLoader.self.GetTableRow(JSonLoader.self.HeroSkillList, BuyItemID);
        int oldGold = int.Parse(jsonData["gold"].ToString());
        int newGold = oldGold;
        int heroType;
        int poetryClass;
        if (Toggle_UsePoetry.isOn)
        {
            heroType = int.Parse(jsonData["heroType"].ToString());
            poetryClass = int.Parse(jsonData["poetryClass"].ToString());
            Dictionary<string, int> fn_FindPoetryItem = UI.inst.player().fn_FindPoetryItem(heroType, poetryClass);
            if (fn_FindPoetryItem != null)
            {
                newGold = fn_GetLastGold_SubPoetry(oldGold, poetryClass, fn_FindPoetryItem["num"]);
            }
        }

        return newGold;
    }

    public void fn_OpenBuyWindow(BuyButton_OpenWin.BuyButtonMode buyMode, int contentID, int itemID)
    {
        var avatar = UI.inst.player();
        // Guide panels are closed while the new-player guide is unfinished.
        if (!avatar.isDoneNewGuide())
        {
            UI_ShowMode.self.fn_CloseAllGuidePanels();
        }

        MainSound.self.fn_ClickSound();
        // The parent holds the whole dialog, so activating it shows the window; click_BuyOK hides
        // the same parent.
        Frame_Buy.parent.gameObject.SetActive(true);
        BuyContentID = contentID;
        BuyItemID = itemID;
        Text Referrer = Frame_Buy.Find("Bottom/LabBottom/Text").GetComponent<Text>();
        Text Referrer2 = Frame_Buy.Find("Text_Content").GetComponent<Text>();
        Transform parent = Frame_Buy.Find("Text_Strength").GetComponent<Transform>();
        Image Referrer3 = Frame_Buy.Find("Icon_HeroType").GetComponent<Image>();
        RectTransform parent2 = Frame_Buy.Find("LastIcon").GetComponent<RectTransform>();
        // All LastIcon children are hidden first, so only the icon for this content type ends up
        // visible.
        foreach (RectTransform rectTransform in parent2)
        {
            rectTransform.gameObject.SetActive(false);
        }

        switch (contentID)
        {
            case 1:
                Referrer.text = Localization.Get("IDS_INTERNAL_RecruitHero");
                RectTransform component = parent2.Find("Sprite_Hero").GetComponent<RectTransform>();
                component.gameObject.SetActive(true);
                // Icon arrays are indexed from 0 while item ids start at 1.
                component.Find("Sprite_Icon").GetComponent<Image>().sprite =
                    GeneralResources.self.HeroIcon[itemID - 1];
                JsonData tableRow = JSonLoader.self.GetTableRow(JSonLoader.self.HeroSkillList, itemID);
                string text = tableRow["heroName"].ToString();
                int num = int.Parse(tableRow["strength"].ToString());
                parent.GetChild(0).GetComponent<Text>().text = num.ToString();
                Image component2 = parent2.Find("Sprite_Hero/Sprite_Frame").GetComponent<Image>();
                // Frame tier comes from strength as ceil(strength / 3) - 1, clamped to 0..2. So
                // 1-3 gives 0, 4-6 gives 1, 7 or more gives 2, and 0 gives -1, which clamps to 0.
                // The same rule uses class for soldiers and strength for equipment.
                int num2 = Mathf.Clamp(Mathf.CeilToInt(num / 3f) - 1, 0, 2);
                component2.sprite = GeneralResources.self.Icon_Frame[num2];
                Referrer3.gameObject.SetActive(true);
                int num3 = int.Parse(tableRow["heroType"].ToString());
                Referrer3.sprite = GeneralResources.self.HeroType[num3 - 1];
                UI.fn_SetExtText(Referrer2.transform,
                    Localization.Get("IDS_INTERNAL_AskBuyHero").Replace("xxx", Localization.Get(text)), "", "", "", "");
                int num4 = int.Parse(tableRow["poetryMax"].ToString());
                int poetryClass = int.Parse(tableRow["poetryClass"].ToString());
                Dictionary<string, int> myPoetryMap = avatar.fn_FindPoetryItem(num3, poetryClass);
                // Held count of the matching poetry item, or 0 when the player has none.
                int num5 = (myPoetryMap != null) ? myPoetryMap["num"] : 0;
                Text component3 = Toggle_UsePoetry.transform.Find("Label").GetComponent<Text>();
                Text componentTips = Toggle_UsePoetry.transform.Find("Tips").GetComponent<Text>();
                component3.text = UI_ShowMode.self.fn_GetPoetryTypeKeyName(num3, poetryClass) + " (" + num5 + "/" +
                                  num4 + ")";
                // The discount per held item is 10 for class 1, 50 for class 2 and 100 for any
                // other class, the same rule as fn_GetLastGold_SubPoetry; class 1 with 4 held
                // shows 40.
                int decPoetryValue = 1 * (poetryClass == 2 ? 50 : (poetryClass == 1 ? 10 : 100)) * num5;
                componentTips.text = Localization.Get("IDS_BUYWINDOWS_DecTips")
                    .Replace("xxx", decPoetryValue.ToString());
                // The toggle is set before fn_GetLastGold_ByHeroData runs below, because that
                // method reads isOn to decide whether the discount applies.
                Toggle_UsePoetry.isOn = num5 > 0; //预设使用状态=有就使用
                Toggle_UsePoetry.interactable = num5 > 0;
                Toggle_UsePoetry.graphic.enabled = num5 > 0;
                Toggle_UsePoetry.gameObject.SetActive(true);
                fn_SetButtonsAlignMode(buyMode, int.Parse(tableRow["copper"].ToString()),
                    fn_GetLastGold_ByHeroData());
                // The guide is started for heroes and equipment but not for soldiers.
                UI_ShowMode.self.fn_StartNewGuide();
                break;
            case 2:
            {
                Referrer.text = Localization.Get("IDS_INTERNAL_TrainSoldier");
                Image component4 = parent2.Find("Sprite_Soldier").GetComponent<Image>();
                component4.gameObject.SetActive(true);
                component4.sprite = GeneralResources.self.SoldierIcon[itemID - 1];
                JsonData tableRow2 = JSonLoader.self.GetTableRow(JSonLoader.self.HeroSoldierList, itemID);
                string text2 = tableRow2["name"].ToString();
                // Soldiers show no strength; their class picks the frame tier instead.
                parent.gameObject.SetActive(false);
                Image component5 = parent2.Find("Sprite_Soldier/Sprite_Frame").GetComponent<Image>();
                int num8 = int.Parse(tableRow2["class"].ToString());
                int num6 = Mathf.Clamp(Mathf.CeilToInt(num8 / 3f) - 1, 0, 2);
                component5.sprite = GeneralResources.self.Icon_Frame[num6];
                Referrer3.gameObject.SetActive(false);
                UI.fn_SetExtText(Referrer2.transform,
                    Localization.Get("IDS_INTERNAL_AskBuySoldier").Replace("xxx", Localization.Get(text2)), "", "", "",
                    "");
                fn_SetButtonsAlignMode(buyMode, int.Parse(tableRow2["copper"].ToString()),
                    int.Parse(tableRow2["gold"].ToString()));
                Toggle_UsePoetry.gameObject.SetActive(false);
                break;
            }
            case 3:
            {
                JsonData tableRow3 = JSonLoader.self.GetTableRow(JSonLoader.self.HeroEquipList, itemID);
                Referrer.text = Localization.Get("IDS_INTERNAL_BuyEquip");
                Image component6 = parent2.Find("Sprite_Equip/Equip").GetComponent<Image>();
                component6.transform.parent.gameObject.SetActive(true);
                component6.sprite = GeneralResources.self.EquipIcon[itemID - 1];
                string text3 = tableRow3["equipName"].ToString();
                int num9 = int.Parse(tableRow3["strength"].ToString());
                parent.GetChild(0).GetComponent<Text>().text = num9.ToString();
                // Strength text is shown only when it is above 0.
                parent.gameObject.SetActive(num9 > 0);
                Image component7 = parent2.Find("Sprite_Equip/Sprite_Frame").GetComponent<Image>();
                int num10 = Mathf.Clamp(Mathf.CeilToInt(num9 / 3f) - 1, 0, 2);
                component7.sprite = GeneralResources.self.Icon_Frame[num10];
                Referrer3.gameObject.SetActive(false);
                UI.fn_SetExtText(Referrer2.transform,
                    Localization.Get("IDS_INTERNAL_AskBuyEquip").Replace("xxx", Localization.Get(text3)), "", "", "",
                    "");
                fn_SetButtonsAlignMode(buyMode, int.Parse(tableRow3["copper"].ToString()),
                    int.Parse(tableRow3["gold"].ToString()));
                Toggle_UsePoetry.gameObject.SetActive(false);
                UI_ShowMode.self.fn_StartNewGuide();
                break;
            }
        }
    }

    private void fn_SetButtonsAlignMode(BuyButton_OpenWin.BuyButtonMode buyMode, int Copper, int Gold)
    {
        RectTransform component = Frame_Buy.Find("Bottom_Red").GetComponent<RectTransform>();
        RectTransform component2 = component.Find("Button_Copper").GetComponent<RectTransform>();
        RectTransform component3 = component.Find("Button_Gold").GetComponent<RectTransform>();
        RectTransform component4 = component.Find("Button_Cancel").GetComponent<RectTransform>();
        GameObject gameObject = component3.Find("Text_NvStr").gameObject;
        GameObject gameObject2 = component3.Find("Text_DayStr").gameObject;
        // Gold button labels: Text_NvStr shows for heroes and soldiers. For equipment, Text_DayStr
        // shows only if fn_isEquip is true for this item, and otherwise neither label shows.
        if (BuyContentID == 1) //诗人
        {
            gameObject.SetActive(true);
            gameObject2.SetActive(false);
        }
        else if (BuyContentID == 2) //兵
        {
            gameObject.SetActive(true);
            gameObject2.SetActive(false);
        }
        else if (BuyContentID == 3) //装备
        {
            if (UI.inst.player().fn_isEquip(BuyItemID))
            {
                gameObject.SetActive(false);
                gameObject2.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
                gameObject2.SetActive(false);
            }
        }

        // Both prices are written and cached whatever the mode, even for a hidden button.
        component2.Find("Text_Num").GetComponent<Text>().text = Copper.ToString();
        component3.Find("Text_Num").GetComponent<Text>().text = Gold.ToString();
        curCopper = Copper;
        curGold = Gold;
        // A single currency puts its button at -110 and cancel at 110, while BOTH spreads copper,
        // gold and cancel at -170, 0 and 170. Modes with no case leave visibility and positions as
        // they were.
        switch (buyMode)
        {
            case BuyButton_OpenWin.BuyButtonMode.COPPER:
            {
                component2.gameObject.SetActive(true);
                component3.gameObject.SetActive(false);
                component2.anchoredPosition = new Vector2(-110f, 0f);
                component4.anchoredPosition = new Vector2(110f, 0f);
                break;
            }
            case BuyButton_OpenWin.BuyButtonMode.GOLD:
            {
                component2.gameObject.SetActive(false);
                component3.gameObject.SetActive(true);
                component3.anchoredPosition = new Vector2(-110f, 0f);
                component4.anchoredPosition = new Vector2(110f, 0f);
                break;
            }
            case BuyButton_OpenWin.BuyButtonMode.BOTH:
            {
                component2.gameObject.SetActive(true);
                component3.gameObject.SetActive(true);
                component2.anchoredPosition = new Vector2(-170f, 0f);
                component3.anchoredPosition = new Vector2(0f, 0f);
                component4.anchoredPosition = new Vector2(170f, 0f);
                break;
            }
        }
    }

    /// <summary>
    /// 0 pays with copper and 1 with gold; any other value skips both funds checks. The sound plays
    /// and the dialog closes before the check, so a failure leaves it closed with a message.
    /// </summary>
    public void click_BuyOK(int Copper_Gold_0_1)
    {
        var avatar = UI.inst.player();
        MainSound.self.fn_PlayEffectSound(Copper_Gold_0_1 == 0 ? MainSound.self.Sound_Coin : MainSound.self.Sound_Gold,
            true);
        Frame_Buy.parent.gameObject.SetActive(false);
        if (Copper_Gold_0_1 == 0) //用铜币
        {
            if (avatar.Copper < curCopper)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_OPENFRAME_NoCopper"), 3);
                return;
            }
        }
        else if (Copper_Gold_0_1 == 1)
        {
            if (avatar.Gold < curGold)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoMoney"), 3);
                return;
            }
        }

        switch (BuyContentID)
        {
            case 1:
                // Heroes send the poetry choice, 1 to use and 2 not, instead of the currency;
                // soldiers and equipment send Copper_Gold_0_1.
                UsePoetry = Toggle_UsePoetry.isOn ? 1 : 2;
                avatar.reqRecruitHero(BuyItemID, UsePoetry);
                break;
            case 2:
                avatar.reqRecruitBarrack(BuyItemID, Copper_Gold_0_1);
                break;
            case 3:
                avatar.reqRecruitEquip(BuyItemID, Copper_Gold_0_1);
                break;
        }

        UI_ShowMode.self.fn_CloseAllGuidePanels();
    }

    /// 使用道具界面
    public void fn_OpenUseItemEnter(int itemID) //itemID =32-34
    {
        Text componentBotoom = Frame_UseItem.Find("Frame/Bottom/LabBottom/Text").GetComponent<Text>();
        Text componentTips = Frame_UseItem.Find("Frame/Bottom/ContentBoard/Text_Content").GetComponent<Text>();
        // The current hero's name is looked up once and replaces "xxx" in whichever tip is shown.
        string nameString =
            JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, UI.inst.player().CurHeroID_Base, "heroName")
                .ToString();
        // Stored for any id, but the frame opens only for 32, 33 or 34.
        UseItemID = itemID;
        if (itemID == 32)
        {
            componentBotoom.text = Localization.Get("IDS_EQUIPTABLE_Name32");
            UI.fn_SetExtText(componentTips.transform,
                Localization.Get("IDS_USEITEM_RenShen").Replace("xxx", Localization.Get(nameString)), "", "", "", "");
            Frame_UseItem.gameObject.SetActive(true);
        }
        else if (itemID == 33)
        {
            componentBotoom.text = Localization.Get("IDS_EQUIPTABLE_Name33");
            UI.fn_SetExtText(componentTips.transform,
                Localization.Get("IDS_USEITEM_NengLiZhiShu").Replace("xxx", Localization.Get(nameString)), "", "", "",
                "");
            Frame_UseItem.gameObject.SetActive(true);
        }
        else if (itemID == 34)
        {
            componentBotoom.text = Localization.Get("IDS_EQUIPTABLE_Name34");
            UI.fn_SetExtText(componentTips.transform,
                Localization.Get("IDS_USEITEM_JinJiZhiShu").Replace("xxx", Localization.Get(nameString)), "", "", "",
                "");
            Frame_UseItem.gameObject.SetActive(true);
        }
    }

    public void Click_UseItem()
    {
        var curHero = UI.inst.player();
        // The id comes from the last fn_OpenUseItemEnter call.
        curHero.reqUseItem(UseItemID);
        Frame_UseItem.gameObject.SetActive(false);
    }

    //扣掉诗歌换算
    public int fn_GetLastGold_SubPoetry(int Gold, int poetryClass, int poetryNum)
    {
        // There is no lower bound: gold 100 with class 3 and 2 held gives 100 - 200 = -100.
        int subPoetryValue = 1 * (poetryClass == 2 ? 50 : (poetryClass == 1 ? 10 : 100)) * poetryNum;
        return Gold - subPoetryValue;
    }
}
