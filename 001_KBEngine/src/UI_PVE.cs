/*
 * Drives the PVE menu. fn_Init stores the instance in the static self, builds one soldier item per
 * listed IllusoryJson row plus a look-ahead item, and refreshes the tutorial, soldier and
 * difficulty displays from the player's avatar. The soldier panel's height, whether set directly
 * or animated, decides where the illusory and expedition buttons sit, so each height change is
 * followed by Sub_SetIllRectPos. An item's state comes from comparing its row's MapType with the
 * avatar's current MapType parameter: equal means in progress, present in either soldier list
 * means done, and anything else means locked. Gold unlocks and newly unlocked items trigger a
 * refresh or a full rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using KBEngine;
using GameObject = UnityEngine.GameObject;

public class UI_PVE : MonoBehaviour {
    public static UI_PVE self;
    public GameObject Black_EntryIllusory;              //幻象入口使用的Frame

    //Button----------------------------------------------------------------------------------------------------
    public RectTransform ButtonRect_EntryMatch;         //前往試煉按鈕
    public RectTransform ButtonRect_EntryIllusory;      //前往幻象按鈕
    public RectTransform Button_Expedition;             //征途按鈕


    //----------------------------------------------------------------------------------------------------
    public int SoldierItemMax = 6;                      //怪物(士兵)Scrooll最大可同時顯示個數
    public Sprite[] MaskBars = new Sprite[3];           //戰士Item狀態使用的物件 0:TopMask 1:Done 2:NotLock

    private LocalizationText EntryText_EX;              //征途入口按鈕文字
    //----------------------------------------------------------------------------------------------------
    public RectTransform Ref_SoldierItem;                //參考怪物(士兵)Item
    public RectTransform Scrooll_Parent;                 //怪物(士兵)Scrooll
    private RectTransform Panel_Soldiers;                //怪物(士兵)Scrooll背後的板面
    private Text Text_SoldiersDoneShow;                  //怪物(士兵)任務解鎖進度文字(右下)
    //設置怪物(士兵)任務文字(X/X)的座標
    private int DonePosX = 36;
    private int CurPosX = 12;

    //怪物(士兵)Scrooll是否展開
    public AnimationCurve AnimCurve;
    /// <summary>
    /// Open height of Panel_Soldiers, set in fn_CreateItems to fit at most SoldierItemMax items.
    /// The open/close animation lerps between 0 and this value.
    /// </summary>
    float PanelHeight;
    /// <summary>
    /// Whether the panel counts as open. IE_ExpendSoldiers reads it to pick a direction and flips
    /// it only when the animation ends.
    /// </summary>
    bool isExpend;
    /// <summary>
    /// Set while IE_ExpendSoldiers runs, so extra clicks during the animation are ignored.
    /// </summary>
    bool RunExpend;

    #region 怪物(士兵)Scrooll展開、關閉流程
    //怪物(士兵)Scrooll展開、關閉時，current額外多餘的項目數
    const int extItemNum = 1;
    //怪物(士兵)Item間隔
    const int gap = 10;

    void Start() {
    }

    /// <summary>
    /// Must run before the other methods. It sets self and caches the panel, the progress text and
    /// the expedition label that later calls use, and the items must exist before the info refresh
    /// reads Scrooll_Parent's children.
    /// </summary>
    public void fn_Init() {
        self = this;
        Panel_Soldiers = transform.Find("Panel_Soldiers").GetComponent<RectTransform>();
        Text_SoldiersDoneShow = transform.Find("Button_Soldiers/Text_base").GetComponent<Text>();

        EntryText_EX = Button_Expedition.Find("Text_New").GetComponent<LocalizationText>();

        fn_CreateItems();
        fn_SetTutMenuInfo_PVE();
        fn_SetSoldierMenuInfo_PVE();
    }

    //產生怪物(士兵)對應物件
    void fn_CreateItems() {
        KBEngine.Avatar player = UI.inst.player();
        // The row pitch is one item height plus 10 units of spacing. This local takes the place of
        // the class constant gap inside this method.
        float gap = Ref_SoldierItem.sizeDelta.y + 10;

        // Rows 1 to Count-1 of IllusoryJson are the soldier entries; the loops never read row 0.
        int allCount = JSonLoader.self.IllusoryJson.Count - 1;
        int itemCount = 1;                                  //先計入幻象殿堂    
        bool isDoneFirst = false;
        int MaxMap = player.MapParamArray[(int)TMapParam.MapType];

        // Rows count until the first row matching MaxMap, and after that only rows found in the
        // player's soldier lists; the matching row itself is not counted. Example: 5 rows, row 3
        // matches, and rows 1 and 2 are owned. Rows 1 and 2 add 1 each (itemCount 3), row 3 sets
        // isDoneFirst, and rows 4 and 5 are skipped.
        for(int i = 1; i <= allCount; i++) {
            int mapType = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, i, "MapType").ToString());
            if(player.fn_GetListPosID_Soldier(mapType) > -1 || player.fn_GetListPosID_SoldierStill(mapType) > -1 || !isDoneFirst) {
                if(MaxMap != mapType) {
                    itemCount += 1;
                }
                else {
                    isDoneFirst = true;
                }
            }
        }
            // One look-ahead row is added while rows remain, so the example above becomes 4. When
            // no row matches MaxMap, every row counts, itemCount reaches allCount+1, and the Min
            // term is -1, which leaves exactly allCount.
            itemCount += Mathf.Min(extItemNum, allCount - itemCount);
        Debug.Log("itemCount:" + itemCount + " / allCount:" + allCount + "  MapType:" + MaxMap);

        fn_CopyNewRect(itemCount);
        // The content height is pitch × child count minus the trailing 10 units of spacing. The
        // content is then offset by the difference between the panel height and the content
        // height.
        Scrooll_Parent.sizeDelta = new Vector2(Scrooll_Parent.sizeDelta.x, gap * Scrooll_Parent.childCount - 10);
        Scrooll_Parent.anchoredPosition = new Vector2(0, Panel_Soldiers.sizeDelta.y - Scrooll_Parent.sizeDelta.y);
        // For example, an item height of 100 gives a pitch of 110, so 4 items with SoldierItemMax
        // 6 give 110 × 4 − 10 = 430.
        PanelHeight = gap * Mathf.Min(Scrooll_Parent.childCount, SoldierItemMax) - 10;
        // The panel starts open only while some rows are still unlisted.
        fn_ExpendScrooll(itemCount != allCount);

        fn_SetIllusoryDifficultShow();
    }

    //複製幻象所需的物件
    void fn_CopyNewRect(int count) {
        float gap = Ref_SoldierItem.sizeDelta.y + 10;
        for(int i = 1; i <= count; i++) {
            RectTransform item = Instantiate(Ref_SoldierItem);
            item.name = "SoldierItem_" + i;
            item.SetParent(Scrooll_Parent);
            // Items stack downward by the pitch: item 1 sits at 0, item 2 at -pitch, and so on.
            // Item i shows row i.
            item.anchoredPosition3D = new Vector2(0, -gap * (i - 1));
            item.localScale = Vector3.one;

            //怪物(士兵)圖範本名稱
            string content = JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, i, "Title").ToString();
            item.Find("Text").GetComponent<LocalizationText>().KeyString = content;

            //怪物(士兵)類型
            int MapType = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, i, "MapType").ToString());
            //怪物(士兵)圖示
            item.Find("TypeIcon/Icon").GetComponent<Image>().sprite = GeneralResources.self.SoldierIcon[(MapType - 1)];

            // Every item's enter button opens the same illusory frame, whichever row it shows.
            item.Find("EnterButton").gameObject.GetComponent<Button>().onClick.AddListener(Click_OpenIllusoryFrame);
            item.Find("LockMask").gameObject.SetActive(false);
        }
    }

    //怪物(士兵)Scrooll展開、關閉
    public void fn_ExpendScrooll(bool OnOff) {
        // Sets the open state and the panel height in one step, without animation, then moves the
        // buttons below to match.
        isExpend = OnOff;
        //基本上是動畫流程，除非關閉動畫
        Panel_Soldiers.sizeDelta = new Vector2(Panel_Soldiers.sizeDelta.x, OnOff ? PanelHeight : 0);

        Sub_SetIllRectPos();
    }

    //設置幻象按鈕與征途按鈕座標
    void Sub_SetIllRectPos() {
        // The illusory button sits at the panel's bottom edge and the expedition button directly
        // under it, so both follow the panel's current height.
        float Pos = Panel_Soldiers.anchoredPosition.y - Panel_Soldiers.sizeDelta.y - 0;
        ButtonRect_EntryIllusory.anchoredPosition = new Vector2(0, Pos);
        Button_Expedition.anchoredPosition = new Vector2(0, Pos - ButtonRect_EntryIllusory.sizeDelta.y);
    }
    #endregion

    //設定入門解鎖狀態
    public void fn_SetTutMenuInfo_PVE() {
        transform.Find("Button_Tut/FinishLab").gameObject.SetActive(UI.inst.player().isDoneBaseLevel);
    }

    //設定怪物(士兵)解鎖狀態
    public void fn_SetSoldierMenuInfo_PVE() {
        KBEngine.Avatar player = UI.inst.player();
        Image ButtonImg = ButtonRect_EntryIllusory.GetComponent<Image>();

        int MaxMap = player.MapParamArray[(int)TMapParam.MapType];
        GameObject FinishLab = transform.Find("Button_Soldiers/FinishLab").gameObject;
        int DoneCount = 0;
        // Child i shows row i+1, the same order fn_CopyNewRect uses. Each child is first reset to
        // slider shown and both buttons hidden before its state is chosen.
        for(int i = 0; i < Scrooll_Parent.childCount; i++) {
            int ID = i + 1;
            Transform Child = Scrooll_Parent.GetChild(i);
            Slider Slider = Child.Find("Slider").GetComponent<Slider>();
            GameObject EnterButton = Child.Find("EnterButton").gameObject;
            GameObject Button_Gold = Slider.transform.Find("GoldButton").gameObject;

            Slider.gameObject.SetActive(true);
            EnterButton.SetActive(false);
            Button_Gold.SetActive(false);

            Transform TopMask = Child.Find("TopMask");
            Transform Text = TopMask.Find("Text");

            //怪物(士兵)圖範本名稱
            string content = JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, ID, "Title").ToString();
            //怪物(士兵)類型
            int MapType = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, ID, "MapType").ToString());
            //怪物(士兵)解鎖所需點數
            int necessary = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, ID, "UnlockValue").ToString());
            Slider.maxValue = necessary;
            Slider.transform.Find("Text_Max").GetComponent<Text>().text = necessary.ToString();
            Child.Find("Text").GetComponent<LocalizationText>().KeyString = content;
            //怪物(士兵)圖示
            Child.Find("TypeIcon/Icon").GetComponent<Image>().sprite = GeneralResources.self.SoldierIcon[(MapType - 1)];

            // The row matching the current MapType is the one being unlocked. Its slider shows the
            // avatar's illusoryUnlockValue; a full slider is swapped for the enter button,
            // otherwise the gold button is offered.
            if(MapType == MaxMap) {
                TopMask.GetComponent<Image>().sprite = MaskBars[0];
                Text.gameObject.SetActive(false);
                Text_SoldiersDoneShow.text = i + " / " + Scrooll_Parent.childCount;
                fn_SetCurSliderValue(Slider);

                if(Slider.maxValue == Slider.value) {
                    Slider.gameObject.SetActive(false);
                    EnterButton.SetActive(true);
                }
                else {
                    Button_Gold.SetActive(true);
                }
            }
            else {
                Text.gameObject.SetActive(true);
                // Any other row counts as done when its MapType appears in either of the avatar's
                // soldier lists; otherwise it is marked as not unlocked.
                if(player.fn_GetListPosID_Soldier(MapType) > -1 || player.fn_GetListPosID_SoldierStill(MapType) > -1) {
                    DoneCount++;
                    Slider.gameObject.SetActive(false);
                    TopMask.GetComponent<Image>().sprite = MaskBars[1];
                    Text.GetComponent<LocalizationText>().KeyString = "IDS_TUT_Done";
                    Text.GetComponent<Text>().color = new Color(0.75f, 0.93f, 0.75f);
                }
                else {
                    TopMask.GetComponent<Image>().sprite = MaskBars[2];
                    Text.GetComponent<LocalizationText>().KeyString = "IDS_TUT_NotLock";
                }
            }
        }

        //幻象殿堂
        ButtonImg.raycastTarget = (MaxMap == 0);
        ButtonImg.color = (MaxMap == 0) ? Color.white : Color.gray;
        ButtonRect_EntryIllusory.Find("Text_DayUpdate").GetComponent<LocalizationText>().KeyString = (MaxMap == 0) ? "IDS_TUT_DayUpdate" : "IDS_TUT_NotLock";

        Text_SoldiersDoneShow.text = DoneCount + " / " + Scrooll_Parent.childCount;
        // The in-progress row is never counted as done, so the finish label appears only when no
        // listed row matches MaxMap and every row is owned.
        FinishLab.SetActive((DoneCount == (Scrooll_Parent.childCount)));
    }

    //設置幻象難度星號
    public void fn_SetIllusoryDifficultShow() {
        Text Text_Difficult = ButtonRect_EntryIllusory.Find("Text_Difficult").GetComponent<Text>();
        Sub_SetDifficultShow(Text_Difficult);
        fn_SetDifficultShow_EX();
    }

    //設置星號內容
    public void Sub_SetDifficultShow(Text Text_Difficult) {
        //幻象難度
        KBEngine.Avatar player = UI.inst.player();

        // The label is shown only for a positive level while MaxMap is 0, but its text and stars
        // are filled whenever the level is positive.
        int illusoryLevel = (int)player.getDefinedProperty("illusoryLevel");
        Debug.Log(">>>  illusoryLevel:" + illusoryLevel);

        Text_Difficult.gameObject.SetActive(illusoryLevel > 0 && player.MapParamArray[(int)TMapParam.MapType] == 0);
        if(illusoryLevel > 0) {
            Text_Difficult.text = Sub_GetDifficultText(illusoryLevel);

            //星星
            string content = "<color=#E78D2CFF>";
            Text text_Level = Text_Difficult.transform.Find("Text_DifficultLevel").GetComponent<Text>();
            // Three stars are always written, and the colour tag closes after the level-th star.
            // Level 2 therefore gives two orange stars followed by one in the default colour.
            for(int i = 1; i <= 3; i++) {
                content += "★";
                if(i == illusoryLevel) {
                    content += "</color>";
                }
            }
            text_Level.text = content;
        }
    }

    public string Sub_GetDifficultText(int illusoryLevel) {
        // Levels 1 and 2 have their own keys; any other value, including 3, uses the Difficult3
        // key.
        string IDS = (illusoryLevel == 2) ? "IDS_TUT_Difficult2" : (illusoryLevel == 1) ? "IDS_TUT_Difficult1" : "IDS_TUT_Difficult3";
        return Localization.Get(IDS);
    }

    //設置征途星號
    public void fn_SetDifficultShow_EX() {
        //征途難度
        int Count = (int)UI.inst.player().getDefinedProperty("expeditionWinCount");
        Debug.Log(">>>  expeditionWinCount:" + Count);

        // Expedition stars use the win count capped at 5. Seven wins gives 5 and all five stars
        // orange; with 0 wins no colour tag is opened and all stars are plain.
        int Difficulty = (Count > 5) ? 5 : Count;
        Transform Tr_Difficult = Button_Expedition.transform.Find("Difficult_Bottom");
        //星星
        string content = (Difficulty > 0) ? "<color=#E78D2CFF>" : "";
        Text text_Level = Tr_Difficult.transform.Find("Text_DifficultLevel").GetComponent<Text>();
        for(int i = 1; i <= 5; i++) {
            content += "★";
            if(i == Difficulty) {
                content += "</color>";
            }
        }
        text_Level.text = content;
    }

    //設置怪物(士兵)Scrooll左上進度條顯示
    private void fn_SetCurSliderValue(Slider slider) {
        // Slider clamps the value to its range, and the gold button shows what remains. For
        // example, maxValue 100 and value 60 show 40.
        slider.value = GetUnlockValue();
        slider.transform.Find("Text_Cur").GetComponent<Text>().text = slider.value.ToString();
        slider.transform.Find("GoldButton/Text_Num").GetComponent<Text>().text = (slider.maxValue - slider.value).ToString();
        Debug.Log("UnlockValue:" + slider.value);
    }

    //取得怪物(士兵)解鎖進度目前數值
    private int GetUnlockValue() {
        return (int)UI.inst.player().getDefinedProperty("illusoryUnlockValue");
    }

    /// <summary>
    /// Opens the same frame as Click_OpenIllusoryFrame, but hides the god text instead of filling
    /// it and leaves the stars alone. id is only logged.
    /// </summary>
    public void Click_Enter_GetSoldier(int id) {
        Debug.Log("id:" + id);
        //獲得怪物(士兵)

        Black_EntryIllusory.SetActive(true);
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Dong, true);

        Transform Parent = Black_EntryIllusory.transform.Find("Frame/Bottom");
        Text text_content2 = Black_EntryIllusory.transform.Find("Frame/Text_Content2").GetComponent<Text>();
        // Child 0 of Bottom is left untouched while children from 1 up are hidden. The child at
        // the returned state index is then shown, and the same state picks the second content key.
        for(int i = 1; i < Parent.childCount; i++) {
            Parent.GetChild(i).gameObject.SetActive(false);
        }
        int state = RandomMap.self.GetIllusoryState();
        Parent.GetChild(state).gameObject.SetActive(true);
        text_content2.text = Localization.Get(fn_GetContent2Text(state));

        Text text_Illusory = Black_EntryIllusory.transform.Find("Frame/BottomFrame/LabBottom/Text").GetComponent<Text>();
        Text text_Content = Black_EntryIllusory.transform.Find("Frame/Text_Content").GetComponent<Text>();
        // The first entry is the key for the bottom label and the second is the key for the
        // content text.
        string[] enterTitle = RandomMap.self.GetIllusoryTitle();
        text_Illusory.text = Localization.Get(enterTitle[0]);
        text_Content.text = Localization.Get(enterTitle[1]);
        Black_EntryIllusory.transform.Find("Frame/Text_God").GetComponent<Text>().gameObject.SetActive(false);
    }

    public void Click_OpenIllusoryFrame() {
        Black_EntryIllusory.SetActive(true);
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Dong, true);

        Transform Parent = Black_EntryIllusory.transform.Find("Frame/Bottom");
        Text text_content2 = Black_EntryIllusory.transform.Find("Frame/Text_Content2").GetComponent<Text>();
        for(int i = 1; i < Parent.childCount; i++) {
            Parent.GetChild(i).gameObject.SetActive(false);
        }
        int state = RandomMap.self.GetIllusoryState();
        Parent.GetChild(state).gameObject.SetActive(true);
        text_content2.text = Localization.Get(fn_GetContent2Text(state));

        Text text_Illusory = Black_EntryIllusory.transform.Find("Frame/BottomFrame/LabBottom/Text").GetComponent<Text>();
        Text text_Content = Black_EntryIllusory.transform.Find("Frame/Text_Content").GetComponent<Text>();
        string[] enterTitle = RandomMap.self.GetIllusoryTitle();
        text_Illusory.text = Localization.Get(enterTitle[0]);
        text_Content.text = Localization.Get(enterTitle[1]);
        Black_EntryIllusory.transform.Find("Frame/Text_God").GetComponent<Text>().text = Localization.Get(RandomMap.self.GetIllusoryGod());

        //星星
        Text Text_Difficult = Black_EntryIllusory.transform.Find("Frame/Text_Difficult").GetComponent<Text>();
        Sub_SetDifficultShow(Text_Difficult);
    }

    /// <summary>
    /// States 1 to 4 map to keys; any other state yields an empty string.
    /// </summary>
    string fn_GetContent2Text(int state) {
        string content = "";
        switch(state) {
            case 1: content = "IDS_ILLUSORY_NewChallenge"; break;
            case 2: content = "IDS_ILLUSORY_Continue"; break;
            case 3: content = "IDS_ILLUSORY_GoldRefurbish"; break;
            case 4: content = "IDS_ILLUSORY_LoseRestart"; break;
        }
        return content;
    }

    #region 怪物(士兵)Scrooll展開、關閉流程
    /// <summary>
    /// Ignored while an animation runs, so a click mid-animation cannot start a second coroutine.
    /// </summary>
    public void Click_ExpendSoldiers() {
        if(!RunExpend) {
            StartCoroutine(IE_ExpendSoldiers());
        }
    }

    IEnumerator IE_ExpendSoldiers() {
        RunExpend = true;
        float delay = 0;

        while(delay < 1) {
            // Progress advances at 3 per second, so the animation lasts about a third of a second.
            // The curve is read backward when the panel is closing.
            delay += Time.deltaTime * 3f;
            Panel_Soldiers.sizeDelta = new Vector2(Panel_Soldiers.sizeDelta.x, Mathf.Lerp(0, PanelHeight, AnimCurve.Evaluate(isExpend ? 1 - delay : delay)));

            Sub_SetIllRectPos();//設置幻象按鈕與征途按鈕座標
            yield return null;
        }
        RunExpend = false;
        // isExpend flips only after the loop, so during the animation it still describes the state
        // being left.
        isExpend = !isExpend;
    }
    #endregion

    //點金手解鎖怪物(士兵)
    public void Click_GoldButton() {
        //怪物(士兵)對應ID
        KBEngine.Avatar player = UI.inst.player();
        int MaxMap = player.MapParamArray[(int)TMapParam.MapType];
        // Finds the row matching the current MapType and computes the points still needed. Nothing
        // happens when none remain. The avatar's reqIllusoryUnlockByGold is called only if Gold
        // covers the amount; otherwise a tips frame reports the shortage. For example, needing 100
        // with 60 unlocked requires at least 40 gold.
        for(int i = 0; i < Scrooll_Parent.childCount; i++) {
            int ID = i + 1;
            //怪物(士兵)類型
            int MapType = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, ID, "MapType").ToString());
            if(MapType == MaxMap) {
                //怪物(士兵)解鎖所需點數
                int necessary = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, ID, "UnlockValue").ToString());

                int getValue = necessary - GetUnlockValue();
                if(getValue <= 0) { break; }

                if(player.Gold >= getValue) {
                    player.reqIllusoryUnlockByGold();
                }
                else {
                    RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_DNYINFO_NoMoney"));
                }
                // Only the first matching row is handled.
                break;
            }
        }
    }

    /// <summary>
    /// Plays the gold sound and redraws the item states without rebuilding the items.
    /// </summary>
    public void fn_GoldUnlockSoldier() {
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Gold, true);
        fn_SetSoldierMenuInfo_PVE();
    }

    //點選解鎖怪物(士兵)Item，檢查是否要增加Item
    public void fn_CheckAddSoldierItem() {
        int allCount = JSonLoader.self.IllusoryJson.Count - 1;
        //怪物(士兵)Scrooll裡的item數
        int curCount = Scrooll_Parent.childCount;

        Debug.Log("fn_CheckAddSoldierItem  allCount:" + allCount + "  childCount:" + curCount);
        // When fewer items are shown than rows exist, every item is removed and the list is
        // rebuilt from the avatar. Destroying from the last child down keeps the indices valid,
        // and DestroyImmediate makes childCount drop at once, so fn_CreateItems sees only the new
        // items.
        if((curCount < allCount)) {
            for(int i = Scrooll_Parent.childCount - 1; i >= 0; i--) {
                DestroyImmediate(Scrooll_Parent.GetChild(i).gameObject);
            }
            fn_CreateItems();
        }
        fn_SetSoldierMenuInfo_PVE();
    }

    /// <summary>
    /// Modes 0, 1 and 2 pick the waiting, new-start and continue keys; any other mode leaves the
    /// label unchanged.
    /// </summary>
    public void fn_SetEntryText_EX(int mode) {
        if(mode == 0) {EntryText_EX.KeyString = "IDS_EXPEDITION_WaitNext"; }
        else if(mode == 1) { EntryText_EX.KeyString = "IDS_EXPEDITION_NewStart"; }
        else if(mode == 2) { EntryText_EX.KeyString = "IDS_EXPEDITION_Continue"; }
    }

    public void Click_SwitchExpeditionScene() {
        //征途(試煉)
        KBEngine.Avatar player = UI.inst.player();
        if(player == null) { return; }
        //現在沒有和依莉亞一起征途時，如果最近有獲得祝福且(是沒有生命的死亡狀態)就進入祝福
        Debug.Log("ChooseAwardID_EX:" + player.ChooseAwardID_EX + "  CurAward_EX:" + player.CurAward_EX + "  ExpeditionHp:" + player.getExpeditionHp());
        // Enters the expedition scene when an award choice is pending, or when a current award
        // exists with HP left. With an award but HP at 0, the recovery frame opens instead; with
        // neither, nothing happens.
        if(player.ChooseAwardID_EX.Count > 0 || (player.CurAward_EX > 0 && player.getExpeditionHp() > 0)) {
            UI_ShowMode.self.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.M_Expedition, false);
        }
        else if(player.CurAward_EX > 0 && player.getExpeditionHp() == 0) {
            M_ExpeditionScript.self.fn_OpenRecoveryFrame();
        }
    }

    /// <summary>
    /// Only the illusory button's difficulty text and stars are rebuilt here.
    /// </summary>
    public void OnLocalize() {
        //星星
        Text Text_Difficult = ButtonRect_EntryIllusory.Find("Text_Difficult").GetComponent<Text>();
        Sub_SetDifficultShow(Text_Difficult);
    }

    protected void OnEnable() {
        // Subscribing and calling at once makes the stars current each time the panel is enabled.
        // OnDisable removes the handler, so a disabled panel gets no updates.
        LocalizationManager.OnLocalize += OnLocalize;
        OnLocalize();
    }

    protected void OnDisable() {
        if(LocalizationManager.OnLocalize != null) {
            LocalizationManager.OnLocalize -= OnLocalize;
        }
    }
}
