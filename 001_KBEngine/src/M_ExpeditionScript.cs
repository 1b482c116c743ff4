/*
 * Drives the expedition campaign screen: a map of towns owned by numbered states, the player's
 * ability panel, the award choice and the defender list of a town. fn_Init (logged as step 1)
 * caches UI pieces, spawns a town icon per map slot and five defender rows, then fills state,
 * points, level and experience from the player avatar. Shell_CheckEnterExpedition (step 2) starts
 * IE_CheckAfterAttackTown, and Unity's Start (step 3) paints towns and abilities; both first wait
 * until avatar.TownData_EX has entries. After a battle the check coroutine pans the map, plays
 * smoke and award tips when Save_PassData_EX marks a town as passed, clears that data, then starts
 * an endless flash of the player's towns. Ability rows are children 1..18 of AbilityBottom and
 * towns are children of TownsParent at the index of their town ID, so both hierarchies must line
 * up with the table IDs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using Avatar = KBEngine.Avatar;

public class M_ExpeditionScript : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in fn_Init, so it stays null until fn_Init has run.
    /// </summary>
    public static M_ExpeditionScript self;
    public GameObject Black_StoryBG;
    public GameObject Black_ChooseAward;
    public GameObject Black_Recovery;
    public RectTransform Black_StateShow;
    public RectTransform Panel_AbilityTips;
    public RectTransform AbilityBottom;
    public RectTransform Frames2;
    public RectTransform Black_ExpeditionAward;

    public RectTransform ItemGroup;
    /// <summary>
    /// Indexed in Sub_SetTownValue: 0 for an ordinary town, 1 for a capital, 2 for a stronghold
    /// (isTown 0).
    /// </summary>
    public Sprite[] TownSprites = new Sprite[3];
    /// <summary>
    /// Indexed in Sub_SetTownValue: 0 for awardType 3, 1 for awardType 1, 2 for any other type.
    /// </summary>
    public Sprite[] JudianAwardSprites = new Sprite[3];

    /// <summary>
    /// Its text is parsed back by fn_RefurbishAllAddAbilityButtons as the available points, so
    /// fn_SetGrowPoint must have written it before the buttons are refreshed.
    /// </summary>
    Text Text_AP_Value;
    Text StoryText;

    /// <summary>
    /// Award ID picked in Click_ShooseAwardItem; 0 means nothing picked and makes
    /// Click_reqChooseExpeditionAward do nothing.
    /// </summary>
    int curSelectAward;
    /// <summary>
    /// Town whose defender list was last requested; Click_reqEnterExpeditionBattle sends this ID.
    /// </summary>
    int curOpenTownId;

    [Header("Maps")]
    public RectTransform TownsParent;
    public RectTransform TownRef;
    public RectTransform PlayerIcon;

    GameObject AbilityAddTipPoint;
    Image StateIcon;
    Text ExpeditionHp;
    Text ExpeditionMaxHp;

    /// <summary>
    /// Pixel gap used both when stacking defender rows in fn_CreateItem and when placing the arrow
    /// in fn_OpenTownFrame, so the two stay consistent.
    /// </summary>
    int gap = 4;
    [Header("BattleFrame")]
    public GameObject Black_FightList;
    public RectTransform Scrooll_Main;
    public RectTransform ItemRef;

    [Header("SmokesFX")]
    public RectTransform SmokesParent;
    public RectTransform SmokeRef;

    #region Init
    /// <summary>
    /// Must run before Start and the button handlers, since it sets self and finds the Text and
    /// Image references they use.
    /// </summary>
    public void fn_Init()
    {
        Debug.Log("------------1.fn_Init");
        self = this;

        // Hierarchy paths are fixed strings; if a child is renamed, Find returns null and the
        // GetComponent call throws.
        StoryText = Black_StoryBG.transform.Find("Frame/Text_Content").GetComponent<Text>();
        Text_AP_Value = AbilityBottom.Find("Text_EP/Text_AP_Value").GetComponent<Text>();

        // Town icons and defender rows are built before the player check, so they exist even when
        // no avatar is present yet.
        fn_CreateTownsIcon();
        fn_CreateItem();

        Avatar p = UI.inst.player();
        // Without an avatar the method stops here, leaving StateIcon, the HP texts and the tip dot
        // unassigned.
        if (p == null)
            return;

        fn_ResetAbilityPanel();

        // These lookups have to come before fn_SetState and fn_SetGrowPoint, which write into
        // them.
        StateIcon = transform.Find("HpGroup/Flag_Country").GetComponent<Image>();
        ExpeditionHp = transform.Find("HpGroup/Slider/Text_HP").GetComponent<Text>();
        ExpeditionMaxHp = transform.Find("HpGroup/Slider/Text_MaxHP").GetComponent<Text>();
        AbilityAddTipPoint = transform.Find("HpGroup/Button_Ability/Sprite_CornerIcon").gameObject;
        fn_SetState(p.CurState_EX);
        fn_SetGrowPoint(p);
        fn_SetLevel_EX(p);
        fn_SetExp(p);

        // Entry text code: 0 when no award has been chosen and HP remains, 1 when award choices
        // are waiting, 2 otherwise. For example CurAward_EX 0 with HP 5 gives 0; CurAward_EX 0, HP
        // 0 and three choices gives 1.
        bool newExpedition = p.CurAward_EX == 0 && p.getExpeditionHp() > 0;
        bool roundOver = p.ChooseAwardID_EX.Count > 0;
        Debug.Log("CurAward_EX:" + p.CurAward_EX + "  ChooseAwardID_EX:" + p.ChooseAwardID_EX.Count);
        UI_PVE.self.fn_SetEntryText_EX(newExpedition ? 0 : (roundOver ? 1 : 2));
    }

    public void fn_ResetAbilityPanel()
    {
        // Ability IDs run 1..18 and each matches the AbilityBottom child of the same index; child
        // 0 is not an ability row.
        for (int i = 1; i <= 18; i++)
        {
            fn_SetAbility(i, 0);
        }
    }


    /// <summary>
    /// Runs as a coroutine so it can wait for the town data without blocking the frame.
    /// </summary>
    IEnumerator Start()
    {
        Debug.Log("------------3.Start");
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            yield break;

        // With no state chosen, only the story panel is shown and the map is left unpainted.
        if (avatar.CurState_EX == 0) //如果当前选择势力为0
        {
            //开启新的征战
            fn_StoryOnOff(1);
            yield break;
        }
        Debug.Log("TownData_EX:" + avatar.TownData_EX.Count);
        // Polls once per frame with no time limit until town data has arrived.
        while (avatar.TownData_EX.Count == 0)
        {
            yield return null;
        }

        fn_SetTownsData(avatar.TownData_EX);
        fn_SetExpeditionAbilityData(avatar.AbilityData_EX);
        // Must follow fn_SetExpeditionAbilityData, because it decides from the slider and cost
        // texts that call has just written.
        fn_RefurbishAllAddAbilityButtons();
        fn_SetStateShowPanel(avatar.CurState_EX, avatar.CurAward_EX);
        fn_SetHp(avatar);

        Dictionary<string, int> PassData = avatar.Save_PassData_EX;
        // When LastAward is set, IE_CheckAfterAttackTown shows the final award frame instead, so
        // the passed town is not recoloured here.
        if ( fn_CheckPassData(PassData) && avatar.LastAward == 0) //若战报信息标志击破城池，立刻更新该城池显示
        {
            //在主界面一开始被显示的时候，EXpeditionData还是空的，需要刷新显示
            Debug.Log("orgState:" + PassData["orgState"]);
            // Passing orgState as the colour state and false as isPass: a town (isTown 1) gets the
            // colour of its former owner, a stronghold turns gray.
            Sub_SetTownIcon(TownsParent.GetChild(PassData["townID"]), PassData["orgState"], avatar.CurState_EX, false);
        }
    }

    bool fn_CheckPassData(Dictionary<string, int> PassData)
    {
        // A missing isPass key counts as not passed, so an empty dictionary is safe to test.
        return PassData.ContainsKey("isPass") && PassData["isPass"] == 1;
    }


    /// <summary>
    /// Creates five rows under Scrooll_Main in reverse, so child 0 is the lowest row. With a row
    /// height of 100 and gap 4, child 0 sits at y -404 and child 4 at y -4.
    /// </summary>
    void fn_CreateItem()
    {
        for (int i = 4; i >= 0; i--)
        {
            RectTransform itemImage = Instantiate(ItemRef).GetComponent<RectTransform>();
            itemImage.SetParent(Scrooll_Main);
            itemImage.name = ItemRef.name + "_" + (4 - i);
            itemImage.localPosition = new Vector3(0, -itemImage.sizeDelta.y * i - gap, 0);
            itemImage.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// state indexes FlagSprites directly but State_Color at state - 1, so it must be at least 1
    /// here.
    /// </summary>
    public void fn_SetStateShowPanel(int state, int selAward)
    {
        Image Image_Flag = Black_StateShow.Find("Bottom/Flag").GetComponent<Image>();
        Sprite flag = GeneralResources.self.FlagSprites[state];
        Image_Flag.sprite = flag;
        // Localization keys are built by appending the award number, e.g. award 2 reads
        // IDS_EXPEDITION_Dest2 and IDS_EXPEDITION_DestAward2.
        Black_StateShow.Find("Bottom/Image_Dest/Text").GetComponent<Text>().text = Localization.Get("IDS_EXPEDITION_Dest" + selAward) + "\n" + Localization.Get("IDS_EXPEDITION_DestAward" + selAward);

        Transform States = Black_StateShow.Find("Bottom/States");
        // Walks the first seven state slots; only the slot of the given state gets its colour,
        // keeping the slot's own alpha, while the others keep whatever colour they had.
        for (int i = 0; i < 7; i++)
        {
            Transform State = States.GetChild(i);
            Image icon = State.GetComponent<Image>();
            Color clr = GeneralResources.self.State_Color[state - 1];
            clr.a = icon.color.a;
            if (i == state - 1)
                icon.color = clr;

            Text text = State.Find("Text_Value").GetComponent<Text>();
            // ExclusiveRange is stored as a bracketed list such as "[3,7]"; brackets are stripped
            // and the rest split on commas, giving soldier IDs "3" and "7" whose names are joined,
            // each after a space.
            string[] ss = JSonLoader.self.GetTableInfo(JSonLoader.self.mapStates, (i + 1), "ExclusiveRange").ToString().Replace("[", "").Replace("]", "").Split(',');
            string strVal = "";
            foreach (string s in ss)
            {
                string name = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, int.Parse(s), "name").ToString());
                strVal += " " + name;
            }
            text.text = strVal;
        }

        AbilityBottom.Find("Panel_State/Sprite_Icon").GetComponent<Image>().sprite = flag;
    }

    public void fn_SetState(int state)
    {
        // State 0 only shows flag 0; the exclusive-ability frames are moved for real states only.
        StateIcon.sprite = GeneralResources.self.FlagSprites[state];
        if (state > 0)
            fn_Set2AbilityFrame(state);
    }

    public void fn_SetHp(Avatar avatar)
    {
        ExpeditionHp.text = avatar.getExpeditionHp().ToString();
        // Max HP is 10 plus twice the level of ability 15; level 3 gives 16, no such ability gives
        // 10.
        ExpeditionMaxHp.text = (10 + fn_GetMaxHp(avatar.AbilityData_EX) * 2).ToString();
    }

    public void fn_SetGrowPoint(Avatar avatar)
    {
        Text_AP_Value.text = avatar.getExpeditionGrowPoint().ToString();
        // The corner dot on the ability button shows only while unspent points remain.
        AbilityAddTipPoint.SetActive(avatar.getExpeditionGrowPoint() > 0);
    }

    public void fn_SetLevel_EX(Avatar avatar)
    {
        AbilityBottom.Find("Image_Level/Text_Value").GetComponent<Text>().text = avatar.getExpeditionLevel().ToString();
    }

    public void fn_SetExp(Avatar avatar)
    {
        Slider Slider_Exp = AbilityBottom.Find("Image_Level/Slider_Exp").GetComponent<Slider>();
        Text Text_Exp = Slider_Exp.transform.Find("Text_Cur").GetComponent<Text>();
        // The text shows the slider value after assignment, so it reflects the slider's clamping
        // to its own min and max.
        Slider_Exp.value = (float)avatar.getExpeditionExp();
        Text_Exp.text = Slider_Exp.value.ToString();
    }

    /// <summary>
    /// Moves the i-th child of Frames2 onto the ability row whose ID is the i-th entry of the
    /// state's ExclusiveRange; Frames2 needs at least as many children as the list has entries.
    /// </summary>
    public void fn_Set2AbilityFrame(int state)
    {
        string[] aIDs = JSonLoader.self.GetTableInfo(JSonLoader.self.mapStates, state, "ExclusiveRange").ToString().Replace("[", "").Replace("]", "").Split(',');

        for (int i = 0; i < aIDs.Length; i++)
        {
            Frames2.GetChild(i).GetComponent<RectTransform>().anchoredPosition = AbilityBottom.GetChild(int.Parse(aIDs[i])).GetComponent<RectTransform>().anchoredPosition;
        }

    }

    /// <summary>
    /// Each entry must be a dictionary holding boxed ints under abilityID and abilityLevel; any
    /// other boxed type makes the cast throw.
    /// </summary>
    public void fn_SetExpeditionAbilityData(List<object> listinfos)
    {
        Debug.Log("设置能力数据  listinfos:" + listinfos.Count);
        foreach (Dictionary<string, object> item in listinfos)
        {
            int abilityID = (int)item["abilityID"];
            int abilityLevel = (int)item["abilityLevel"];
            Dictionary<string, int> DataInfo = new Dictionary<string, int>();
            DataInfo.Add("abilityID", abilityID);
            DataInfo.Add("abilityLevel", abilityLevel);
        }

        // Applies each level to its row; abilities absent from the list keep the level 0 set by
        // fn_ResetAbilityPanel.
        foreach (Dictionary<string, object> item in listinfos)
        {
            int abilityID = (int)item["abilityID"];
            int abilityLevel = (int)item["abilityLevel"];
            fn_SetAbility(abilityID, abilityLevel);
        }
    }

    /// <summary>
    /// Returns the level of the first entry with ability ID 15, or 0 when that ability is absent.
    /// </summary>
    public int fn_GetMaxHp(List<object> listinfos)
    {
        foreach (Dictionary<string, object> item in listinfos)
        {
            int aID = (int)item["abilityID"];
            if (aID == 15)
                return (int)item["abilityLevel"];
        }
        return 0;
    }

    /// <summary>
    /// Fills one ability row from the mapAbiliti table: the number of CostPoint entries is the max
    /// level, and the cost shown is the one for the next level.
    /// </summary>
    public void fn_SetAbility(int abilityID, int abilityLevel)
    {
        JsonData Infos = JSonLoader.self.GetTableRow(JSonLoader.self.mapAbiliti, abilityID);

        Transform A = AbilityBottom.GetChild(abilityID);
        Text Text_Name = A.Find("Text_Name").GetComponent<Text>();
        Text Text_Desc = A.Find("Text_UseValue").GetComponent<Text>();
        Slider Slider = A.Find("Slider").GetComponent<Slider>();
        Text Text_Cur = Slider.transform.Find("Text_Cur").GetComponent<Text>();
        Text Text_Max = Slider.transform.Find("Text_Max").GetComponent<Text>();

        // CostPoint is a bracketed list such as "[1,2,4]", split the same way as ExclusiveRange.
        string[] vs = Infos["CostPoint"].ToString().Replace("[", "").Replace("]", "").Split(',');

        Text_Name.text = Localization.Get(Infos["name"].ToString());
        Text_Cur.text = abilityLevel.ToString();
        int max = vs.Length;
        Text_Max.text = max.ToString();
        Slider.maxValue = max;
        Slider.value = abilityLevel;
        // Index equals the current level, so the next level's cost is shown; at max level the last
        // cost is repeated. With "[1,2,4]", level 1 shows 2 and level 3 shows 4; a level above the
        // list length would be out of range.
        Text_Desc.text = vs[abilityLevel == vs.Length ? abilityLevel - 1 : abilityLevel];
    }

    /// <summary>
    /// Decides from the row texts rather than the avatar data: the add button is enabled only when
    /// current level is below max and the shown cost does not exceed the available points.
    /// </summary>
    public void fn_RefurbishAllAddAbilityButtons()
    {
        for (int i = 1; i <= 18; i++)
        {
            Transform A = AbilityBottom.GetChild(i);
            Button Button_Add = A.Find("Button_Add").GetComponent<Button>();
            Text Text_Cur = A.Find("Slider/Text_Cur").GetComponent<Text>();
            Text Text_Max = A.Find("Slider/Text_Max").GetComponent<Text>();
            Text Text_UseValue = A.Find("Text_UseValue").GetComponent<Text>();
            // Example: current 2, max 3, cost 4, points 3 gives a disabled button; with 4 points
            // it is enabled. Any non-numeric text makes int.Parse throw.
            Button_Add.interactable = !(int.Parse(Text_Cur.text) >= int.Parse(Text_Max.text)) &&
                !(int.Parse(Text_UseValue.text) > int.Parse(Text_AP_Value.text));
        }
    }

    #endregion

    #region  Maps


    /// <summary>
    /// Puts one TownRef instance under every town slot; later code treats that instance as child 0,
    /// the town group holding the name text, icon, award icon and frame light.
    /// </summary>
    private void fn_CreateTownsIcon()
    {
        for (int i = 0; i < TownsParent.childCount; i++)
        {
            Transform Town = TownsParent.GetChild(i);
            RectTransform townIcon = Instantiate(TownRef).GetComponent<RectTransform>();
            townIcon.SetParent(Town); //生成的图标自动添加为各个城池格子的子物体
            townIcon.name = ItemRef.name;
            townIcon.localPosition = Vector3.zero;
            townIcon.localScale = Vector3.one;

            // Slot 0 is the battlefield centre: black, no owner state and no table row; every
            // other slot reads row i of mapTownsList.
            if (i == 0)
            {
                fn_SetTownsBaseInfo(Town, 0, Color.black, Localization.Get("IDS_MAPS_TownName00"));
            }
            else
            {
                JsonData Infos = JSonLoader.self.GetTableRow(JSonLoader.self.mapTownsList, i);
                int state = int.Parse(Infos["state"].ToString());
                // The table state must be at least 1 because it indexes State_Color at state - 1.
                fn_SetTownsBaseInfo(Town, state, GeneralResources.self.State_Color[state - 1], Localization.Get(Infos["name"].ToString()));
            }
        }
    }

    void fn_SetTownsBaseInfo(Transform TownTrans, int state, Color color, string townName)
    {
        // The slot image is tinted almost fully transparent (alpha 0.01).
        TownTrans.GetComponent<Image>().color = new Color(0.4f, 0.5f, 0.2f, 0.01f);
        TownTrans.GetComponent<TownInfo>().State = state;
        TownTrans.GetChild(0).Find("Text").GetComponent<Text>().text = townName;
        sub_SetTownColor(TownTrans, color);
    }

    /// <summary>
    /// 原先在父类中，颜色是通过图片设置，改成子物体的组件中进行设置
    /// </summary>
    /// <param name="TownTrans"></param>
    /// <param name="color"></param>
    void sub_SetTownColor(Transform TownTrans, Color color)
    {
        Transform TownGroup = TownTrans.GetChild(0);
        Text Text = TownGroup.Find("Text").GetComponent<Text>();
        Text.color = color;
        Text.GetComponent<Outline>().effectColor = color;
        TownGroup.Find("TownIcon").GetComponent<Image>().color = color;
        // Every channel, alpha included, is scaled by 1.5 and raised by 0.5, so black (0,0,0,1)
        // becomes (0.5,0.5,0.5,2) and the light is always brighter than the town colour.
        fn_GetFrameLight(TownGroup).GetComponent<Image>().color = color * 1.5f + Color.white * 0.5f;
    }

    /// <summary>
    /// 增加能力的点击函数
    /// </summary>
    /// <param name="abilityID"></param>
    public void Click_reqAddExpeditionAbility(int abilityID)
    {
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return;

        // The level change itself happens in the avatar; this handler only forwards the ability
        // ID.
        avatar.reqAddExpeditionAbility(abilityID);
    }

    /// <summary>
    /// Labels ItemGroup children from index 1 onward with ChooseAwardID_EX[i - 1]; child 0 is
    /// skipped, so the list needs at least childCount - 1 entries.
    /// </summary>
    void fn_Set3ItemsText()
    {
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return;

        if (avatar.ChooseAwardID_EX.Count > 0)
        {
            for (int i = 1; i < ItemGroup.childCount; i++)
            {
                Debug.Log(i + "  AwardID:" + avatar.ChooseAwardID_EX[i - 1]);
                ItemGroup.GetChild(i).Find("Label").GetComponent<Text>().text =
                    Localization.Get("IDS_EXPEDITION_Dest" + avatar.ChooseAwardID_EX[i - 1]) + "\n" + Localization.Get("IDS_EXPEDITION_DestAward" + avatar.ChooseAwardID_EX[i - 1]);
            }
        }
    }

    /// <summary>
    /// 故事背景开关，判断新的征战或者特殊任务通关
    /// </summary>
    /// <param name="OnOffID">1：添加新征战  2：判断新的特殊征战</param>
    public void fn_StoryOnOff(int OnOffID, int state = 0)
    {

        Debug.Log("fn_StoryOnOff  OnOffID:" + OnOffID);

        // Any positive ID shows the panel; 0 or less only hides it and leaves the text untouched.
        bool isOn = OnOffID > 0;

        if (isOn)
        {
            if (OnOffID == 1)
            {

                StoryText.text = Localization.Get("IDS_EXPEDITION_StoryBG");
            }

            else if (OnOffID == 2)
            {
                // The xxx placeholder in the text is replaced by the name key of the given state.
                StoryText.text = Localization.Get("IDS_EXPEDITION_StoryBG2").Replace("xxx", Z_SelectCountry.self.fn_GetStateKeyName(state));
            }

            RectTransform Frame = StoryText.rectTransform.parent.GetComponent<RectTransform>();
            // The parent frame is resized to the text's preferred height plus 240 so longer
            // stories still fit.
            Frame.sizeDelta = new Vector2(Frame.sizeDelta.x, StoryText.preferredHeight + 240);
        }
        Black_StoryBG.SetActive(isOn);
    }

    /// <summary>
    /// 故事背景，在开启之时统一开启战场地图
    /// </summary>
    public void Click_SkipStory()
    {
        // Closes the story, then opens the award choice when none has been chosen yet, or
        // otherwise pans the map to the centre of the player's towns.
        fn_StoryOnOff(0);
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return;
        if (avatar.CurAward_EX == 0)
        {
            fn_OpenShooseAward();
        }
        else
        {
            MapZoom.self.fn_AutoMoveToCenter(fn_GetSelfTownsCenter(avatar));
        }
    }

    /// <summary>
    /// Labels the award toggles, preselects the first one (child 1) and shows the choice panel.
    /// </summary>
    void fn_OpenShooseAward()
    {
        fn_Set3ItemsText();
        ItemGroup.GetChild(1).GetComponent<Toggle>().isOn = true;
        Black_ChooseAward.SetActive(true);
    }

    /// <summary>
    /// 选择奖励
    /// </summary>
    /// <param name="id"></param>
    public void Click_ShooseAwardItem(int id)
    {
        //只截获选中状态
        if (!ItemGroup.GetChild(id).GetComponent<Toggle>().isOn)
            return;

        Debug.Log(id);
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return;
        // id 0 is the skipped child; the same i - 1 offset as fn_Set3ItemsText maps a toggle to
        // its award ID.
        if (id <= 0  || avatar.ChooseAwardID_EX.Count == 0)
            return;

        curSelectAward = (int)avatar.ChooseAwardID_EX[id - 1];
        Debug.Log("选择：" + curSelectAward);
    }

    /// <summary>
    /// 向服务器告知选择的奖励
    /// </summary>
    public void Click_reqChooseExpeditionAward()
    {
        Avatar avatar = UI.inst.player();
        // Nothing is sent until an award has been picked.
        if (avatar == null || curSelectAward == 0)
            return;
        avatar.reqChooseExpeditionAward(curSelectAward);
    }

    /// <summary>
    /// Resets the hero counter before the pass so it counts only the heroes in this town list.
    /// </summary>
    public void fn_SetTownsData(List<object> listinfos)
    {
        Debug.Log("设置城池数据");
        if (tempHerosCount > 0)
            tempHerosCount = 0;

        foreach (Dictionary<string, object> item in listinfos)
        {
            Sub_SetTownValue(item);
        }

        Debug.Log("tempHerosCount:" + tempHerosCount);
    }
    /// <summary>
    /// Counts heroes across all towns during fn_SetTownsData; it is only written to the log.
    /// </summary>
    int tempHerosCount;
    /// <summary>
    /// Applies one town entry to its map slot: ownership, colour, roads, icon, power and award
    /// marker.
    /// </summary>
    public void Sub_SetTownValue(Dictionary<string, object> Infos)
    {
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return;

        // townID and the other counters are cast as boxed ints while isTown and isCapital are cast
        // as boxed bytes; a different boxed type throws InvalidCastException.
        int townID = (int)Infos["townID"];
        byte isTown = (byte)Infos["isTown"];
        int state = (int)Infos["state"];
        byte isCapital = (byte)Infos["isCapital"];//是否首都
        int awardType = (int)Infos["awardType"];
        int awardValue = (int)Infos["awardValue"];
        int nextID = (int)Infos["nextID"];
        int townPower = (int)Infos["townPower"];

        List<object> heroInfoList = (List<object>)Infos["heroInfoList"];
        string heroArr = "";
        // This loop only counts heroes and builds a log string; the heroes themselves are shown by
        // fn_OpenTownFrame.
        foreach (Dictionary<string, object> item2 in heroInfoList)
        {
            tempHerosCount++;
            int heroID = (int)item2["heroID"];
            int equipID = (int)item2["equipID"];
            int hp = (int)item2["hp"];
            int forceHpAdd = (int)item2["forceHpAdd"];
            int soldierID1 = (int)item2["soldierID1"];
            int soldierID2 = (int)item2["soldierID2"];
            int soldierID3 = (int)item2["soldierID3"];
            int soldierID4 = (int)item2["soldierID4"];
            int soldier1HpAdd = (int)item2["soldier1HpAdd"];
            int soldier2HpAdd = (int)item2["soldier2HpAdd"];
            int soldier3HpAdd = (int)item2["soldier3HpAdd"];
            int soldier4HpAdd = (int)item2["soldier4HpAdd"];
            int forceAttckLevel = (int)item2["forceAttckLevel"];
            int tryHardHelpLevel = (int)item2["tryHardHelpLevel"];
            heroArr += "\nheroID:" + heroID + "  equipID:" + equipID + "  hp:" + hp + "  forceHpAdd:" + forceHpAdd + "  soldierID1:" + soldierID1 + "  soldierID2:" + soldierID2 + "  soldierID3:" + soldierID3 + "  soldierID4:" + soldierID4 + "  soldier1HpAdd:" + soldier1HpAdd + "  soldier2HpAdd:" + soldier2HpAdd + "  soldier3HpAdd:" + soldier3HpAdd + "  soldier4HpAdd:" + soldier4HpAdd + "  forceAttckLevel:" + forceAttckLevel + "  tryHardHelpLevel:" + tryHardHelpLevel;

        }
        Debug.Log("townID:" + townID + "  state:" + state + "  townPower:" + townPower + "  nextID:" + nextID + "  awardType:" + awardType + "  awardValue:" + awardValue + "  heroArr:" + heroArr);

        // The town ID doubles as the child index under TownsParent.
        Transform Town = TownsParent.GetChild(townID);
        TownInfo TInfo = Town.GetComponent<TownInfo>();

        if (townID != 0) //战场中心不设置
        {
            TInfo.State = state;
            // isTown is stored before Sub_SetTownIcon, which branches on TInfo.isTown.
            TInfo.isTown = isTown;
            Sub_SetTownIcon(Town, state, avatar.CurState_EX, avatar.fn_isPassTown(townID));
            // Roads of the player's own towns are coloured; for an own town (isTown 1), the roads
            // of any adjacent stronghold are coloured too. If town 1 is the player's with
            // neighbours 3 (stronghold) and 4 (town), roads of 1 and 3 get the colour.
            if (state == avatar.CurState_EX)
            {
                foreach (Image road in TInfo.ConnectRoad)
                {
                    Sub_SetRoadColor(road, state);
                }

                if (isTown == 1)
                {
                    foreach (int tID in TInfo.ConnectTowns)
                    {
                        if ((byte)avatar.fn_GetTownInfo(tID)["isTown"] == 0)
                        {
                            foreach (Image road in TownsParent.GetChild(tID).GetComponent<TownInfo>().ConnectRoad)
                            {
                                Sub_SetRoadColor(road, state);
                            }
                        }
                    }

                }
            }
        }

        string townName = Localization.Get(JSonLoader.self.GetTableRow(JSonLoader.self.mapTownsList, townID)["name"].ToString());

        Dictionary<string, int> PassData = avatar.Save_PassData_EX;
        // After a capital has been taken, any other capital still held by the former owner is
        // announced as that state's new capital; the taken town itself is excluded.
        if (fn_CheckPassData(PassData) && PassData["isCapital"] == 1)
        {
            if (isCapital == 1 && state == PassData["orgState"] && townID != PassData["townID"])
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(
                    Localization.Get("IDS_EXPEDITION_ChangeCapital").Replace("xxx", Z_SelectCountry.self.fn_GetStateKeyName(state)).Replace("yyy", townName)
                    , 3);
            }
        }
        //（新）设置城池名字
        string strName = isTown == 1 ? townName : Localization.Get("IDS_MAPS_JuDian");
        // Example: a stronghold gives 2, a town that is a capital gives 1, any other town gives 0.
        int index = isTown == 0 ? 2 : ((isCapital == 1) ? 1 : 0);
        RectTransform TownIcon = Town.GetChild(0).Find("TownIcon").GetComponent<RectTransform>(); //获得显示图标
        TownIcon.GetComponent<Image>().sprite = TownSprites[index];
        //（新）设置兵力
        string strPower = townPower > 0 && state != avatar.CurState_EX ? townPower.ToString() : "";
        TownIcon.GetChild(0).GetComponent<Text>().text = strPower;
        //（新）设置奖励
        RectTransform AwardIcon = Town.GetChild(0).Find("AwardIcon").GetComponent<RectTransform>(); //获得显示图标
        // The award marker appears only for a positive award value.
        AwardIcon.gameObject.SetActive(awardValue > 0);
        if (awardValue > 0)
        {
            // awardType 3 uses sprite 0, awardType 1 sprite 1, anything else sprite 2.
            int AwardIndex = awardType == 3 ? 0 : (awardType == 1 ? 1 : 2);
            AwardIcon.GetComponent<Image>().sprite = JudianAwardSprites[AwardIndex];
            AwardIcon.GetChild(0).GetComponent<Text>().text = awardValue.ToString();
        }

        Town.GetChild(0).Find("Text").GetComponent<Text>().text = strName;
    }

    /// <summary>
    /// 主战场据点颜色
    /// </summary>
    /// <param name="TownTrans"></param>
    /// <param name="state"></param>
    /// <param name="curState"></param>
    /// <param name="isPass"></param>
    void Sub_SetTownIcon(Transform TownTrans, int state, int curState, bool isPass)
    {
        // Towns take their owner's colour; strongholds take the player's colour once passed and
        // are gray until then.
        if (TownTrans.GetComponent<TownInfo>().isTown == 1)
        {
            sub_SetTownColor(TownTrans, GeneralResources.self.State_Color[state - 1]);
        }
        else
        {
            if (isPass)
            {
                sub_SetTownColor(TownTrans, GeneralResources.self.State_Color[curState - 1]);
            }
            else
            {
                sub_SetTownColor(TownTrans, Color.gray);
            }
        }
    }

    /// <summary>
    /// 势力道路颜色
    /// </summary>
    /// <param name="road"></param>
    /// <param name="state"></param>
    void Sub_SetRoadColor(Image road, int state)
    {
        // State colour brightened by 1.4, then alpha fixed at 0.6 whatever the multiplication
        // gave.
        Color clr = GeneralResources.self.State_Color[state - 1] * 1.4f;
        clr.a = 0.6f;
        road.color = clr;
    }

    #endregion

    #region  CheckAfterAttackTown
    /// <summary>
    /// Entry called from outside this class to run the post-battle check as a coroutine.
    /// </summary>
    public void Shell_CheckEnterExpedition()
    {
        Debug.Log("------------2.Shell_CheckEnterExpedition");
        StartCoroutine(IE_CheckAfterAttackTown());
    }

    /// <summary>
    /// After data arrives: shows the final award if one is pending, else, with HP left, pans to the
    /// attacked town or home centre and plays the capture result; with no HP and an award chosen,
    /// ends the expedition.
    /// </summary>
    public IEnumerator IE_CheckAfterAttackTown()
    {
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            yield break;

        // The player marker stays hidden unless an attacked town is known below.
        PlayerIcon.gameObject.SetActive(false);
        fn_ClearFlashShow(avatar.CurState_EX);

        while (avatar.TownData_EX.Count == 0)
        {
            yield return null;
        }

        yield return null;

        Debug.Log("------------4.CheckAfterAttack");

        // A pending final award wins over all other results and is cleared so it is not shown
        // twice.
        if(avatar.LastAward > 0)
        {
            fn_OpenLastAwardFrame(
                Localization.Get("IDS_EXPEDITION_LastUnity").Replace("xxx", Localization.Get("IDS_EXPEDITION_DestAward" + avatar.LastAward)));
            avatar.LastAward = 0;
        }
        else
        {
            Debug.Log("getExpeditionHp: " + avatar.getExpeditionHp());
            if (avatar.getExpeditionHp() > 0)
            {
                Dictionary<string, int> PassData = avatar.Save_PassData_EX;

                // The position is read even for town 0, but the marker is placed only for a real
                // attacked town.
                Vector2 attackTownPos = TownsParent.GetChild(avatar.CurAttackTown).GetComponent<RectTransform>().anchoredPosition;
                if (avatar.CurAttackTown > 0)
                {
                    fn_SetPlayerIconPos(attackTownPos);
                }

                MapZoom.self.fn_AutoMoveToCenter(avatar.CurAttackTown > 0 ? attackTownPos : fn_GetSelfTownsCenter(avatar));
                // Polls each frame until MapZoom.self.TargetX reads 0, then waits 0.3 s before the
                // result plays.
                while (MapZoom.self.TargetX != 0)
                {
                    yield return null;
                }
                yield return new WaitForSeconds(0.3f);

                if (fn_CheckPassData(PassData))
                {
                    MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Gate);
                    int orgState = PassData["orgState"];
                    // Waits for IE_ShowSmoke, which returns after 0.5 s while the puffs keep
                    // drifting.
                    yield return StartCoroutine(IE_ShowSmoke(TownsParent.GetChild(avatar.CurAttackTown).GetComponent<RectTransform>()));

                    int townID = PassData["townID"];
                    // The taken slot is drawn in the player's colour, whether town or passed
                    // stronghold.
                    Sub_SetTownIcon(TownsParent.GetChild(townID), avatar.CurState_EX, avatar.CurState_EX, avatar.fn_isPassTown(townID));

                    int isTown = PassData["isTown"];

                    int awardType = PassData["awardType"];
                    int awardValue = PassData["awardValue"];
                    if (isTown == 1)//击破都城
                    {
                        // Taking a town uses the saved state award: awardSoldierType picks the
                        // message and levelValue is the amount shown.
                        Dictionary<string, int> StateData = avatar.Save_DestStateData_EX;
                        if (StateData.Count > 0)
                        {
                            int awardSoldierType = StateData["awardSoldierType"];
                            int awardSoldierValue = StateData["levelValue"];
                            fn_AwardTips(false, awardSoldierType, awardSoldierValue, orgState);
                        }

                    }
                    else
                    {
                        Debug.Log("据点奖励  awardType:" + awardType + "  awardValue:" + awardValue);
                        if (awardValue > 0) //击破据点
                            fn_AwardTips(true, awardType, awardValue);
                    }
                }
                else
                {
                    // Without a capture, the defender list opens only when neither the state panel
                    // nor the ability panel's parent is visible.
                    if (!Black_StateShow.gameObject.activeSelf && !AbilityBottom.parent.gameObject.activeSelf)
                        fn_OpenAttackPanel(avatar); //对据点直接开打
                }

                // Clearing both saved dictionaries keeps the next visit from replaying this
                // capture.
                avatar.Save_PassData_EX.Clear();
                avatar.Save_DestStateData_EX.Clear();

                fn_FrameLightOnOff(avatar.CurState_EX);
                // StopCoroutine with a string stops coroutines started with that same string, so
                // starting by name here keeps only one flash loop running.
                StopCoroutine("IE_AllTownsFlash");
                StartCoroutine("IE_AllTownsFlash", avatar.CurState_EX);
            }
            else if(avatar.CurAward_EX > 0)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_EXPEDITION_LastLose"));
                Click_DoneExpedition();
            }
        }
    }

    /// <summary>
    /// Frame light is active only on slots whose TownInfo.State equals the given state.
    /// </summary>
    private void fn_FrameLightOnOff(int state)
    {
        foreach(RectTransform itemS in TownsParent)
        {
            RectTransform frameLight = fn_GetFrameLight(itemS.GetChild(0));
            TownInfo tInfo = itemS.GetComponent<TownInfo>();
            frameLight.gameObject.SetActive(tInfo.State == state);
        }
    }

    /// <summary>
    /// 战场界面刷新后清理一下状态
    /// </summary>
    private void fn_ClearFlashShow(int state)
    {
        // Hides every frame light and disables its Image, so nothing flashes until
        // fn_FrameLightOnOff and IE_AllTownsFlash run again.
        foreach (RectTransform itemS in TownsParent)
        {
            Component frameLight = fn_GetFrameLight(itemS.GetChild(0));
            frameLight.gameObject.SetActive(false);
            frameLight.GetComponent<Image>().enabled = false;
        }
    }


    /// <summary>
    /// 战场上各势力不停闪现
    /// </summary>
    /// <returns></returns>
    IEnumerator IE_AllTownsFlash(int state)
    {
        // Never ends on its own: flashes each matching slot 0.1 s apart, then pauses 2 s. Five own
        // towns give a cycle of about 2.5 s.
        while (true)
        {
            foreach (RectTransform itemS in TownsParent)
            {
                if (itemS.GetComponent<TownInfo>().State == state)
                {
                    StartCoroutine(IE_TownFlash(fn_GetFrameLight(itemS.GetChild(0))));
                    yield return new WaitForSeconds(0.1f);
                }
            }

            yield return new WaitForSeconds(2);
        }
    }

    RectTransform fn_GetFrameLight(Transform townGroup)
    {
        return townGroup.Find("FrameLight").GetComponent<RectTransform>();
    }

    /// <summary>
    /// Over about one second the alpha falls as delay squared and the scale grows to 2.2. At delay
    /// 0.5, alpha is 0.25 and scale 1 + 0.75 × 1.2 = 1.9.
    /// </summary>
    IEnumerator IE_TownFlash(RectTransform townFlash)
    {
        Image img = townFlash.GetComponent<Image>();
        img.enabled = true;
        float delay = 1;
        Color clr = img.color;
        while (delay > 0)
        {
            delay -= Time.deltaTime;
            float rate = Mathf.Pow(delay, 2);
            img.color = new Color(clr.r, clr.g, clr.b, rate);
            float scale = (1 - rate) * 1.2f;
            townFlash.localScale = new Vector3(1 + scale, 1 + scale, 1);
            yield return null;
        }

        // The Image is disabled at the end, so the light is hidden between flashes.
        img.enabled = false;
    }

    /// <summary>
    /// 攻打后，将主角图标显示在被攻打的城池上
    /// </summary>
    /// <param name="attackTownPos"></param>
    public void fn_SetPlayerIconPos(Vector2 attackTownPos)
    {
        // Moves the player marker onto the given town position and shows it.
        PlayerIcon.anchoredPosition = attackTownPos;
        PlayerIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// 尝试得到奖励时候的奖励类型提示
    /// </summary>
    ///<param name="JuDian_DestState">true 击破据点 false 击破都城</param>
    /// <param name="destState"></param>
    void fn_AwardTips(bool JuDian_DestState, int awardType, int awardValue, int destState = 0)
    {
        // Stronghold awards: type 1 is experience, 2 is points, 3 is HP; any other type leaves the
        // key empty.
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Awards);

        if (JuDian_DestState) //据点奖励
        {
            string strID = "";
            if (awardType == 1)
                strID = "IDS_EXPEDITION_Exp";
            else if (awardType == 2)
                strID = "IDS_EXPEDITION_Point";
            else if (awardType == 3)
                strID = "IDS_EXPEDITION_HP";
            //某某奖励获得 200 经验
            RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_EXPEDITION_JuDianAward").Replace("xxx", awardValue.ToString()).Replace("yyy", Localization.Get(strID)));
        }
        else //都城兵种
        {
            string destState_str = Z_SelectCountry.self.fn_GetStateKeyName(destState);
            // A positive awardType is a soldier ID named from HeroSoldierList; otherwise a message
            // without a soldier is used.
            if (awardType > 0)
            {
                string soldier = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, awardType, "name").ToString());
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_EXPEDITION_DestroyStateAward").Replace("xxx", destState_str).Replace("yyy", soldier).Replace("zzz", awardValue.ToString()));
            }
            else
            {
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_EXPEDITION_DestroyStateAward2").Replace("xxx", destState_str).Replace("yyy", awardValue.ToString()));
            }


        }
    }

    void fn_OpenAttackPanel(Avatar avatar)
    {
        Debug.Log("CurAttackTown:" + avatar.CurAttackTown + "  State:" + avatar.fn_GetTownParament(avatar.CurAttackTown, "state"));
        // Opens the list only for a real attacked town not owned by the player, then resets
        // CurAttackTown so it does not reopen on the next check.
        if (avatar.CurAttackTown > 0 && (int)avatar.fn_GetTownParament(avatar.CurAttackTown, "state") != avatar.CurState_EX)
        {
            fn_OpenTownFrame(avatar.CurAttackTown);
            avatar.CurAttackTown = 0;
        }

    }

    /// <summary>
    /// Averages the positions of the player's towns (isTown 1); two towns at (100,0) and (300,200)
    /// give (200,100).
    /// </summary>
    Vector2 fn_GetSelfTownsCenter(Avatar avatar)
    {
        Vector2 center;
        center = Vector2.zero;
        int count = 0;
        foreach (RectTransform item in TownsParent)
        {
            TownInfo TInfo = item.GetComponent<TownInfo>();
            if (TInfo.State == avatar.CurState_EX && TInfo.isTown == 1)
            {
                center += item.anchoredPosition;
                count++;
            }
        }
        return center / count;
    }


    #endregion

    #region TownFrame

    public void fn_OpenTownFrame(int townId)
    {
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return;

        // Stored before the own-state check, so it is set even when the list does not open.
        curOpenTownId = townId;
        JSonLoader Loader = JSonLoader.self;
        JsonData Infos = Loader.GetTableRow(Loader.mapTownsList, townId);
        Dictionary<string, object> Townvalues = avatar.fn_GetTownInfo(townId);
        int state = (int)Townvalues["state"];
        // Towns of the player's own state cannot be attacked, so the list is not shown.
        if (avatar.CurState_EX == state)
            return; //同国家战场据点无法攻打

        MainSound.self.fn_ClickSound();
        Black_FightList.transform.Find("Frame/Labels/Title/Text").GetComponent<Text>().text =
            Localization.Get((byte)Townvalues["isTown"] == 1 ? Infos["name"].ToString() : "IDS_MAPS_JuDian");

        List<object> heroInfoList = (List<object>)Townvalues["heroInfoList"];

        RectTransform Arrow = Black_FightList.transform.Find("Frame/Bottom/List_Scrooll/Arrow").GetComponent<RectTransform>();
        int nextId = (int)Townvalues["nextID"];
        // Arrow y is 70 + (h + gap) × (nextId + 5 - count) + h / 2 + gap. With h 100, gap 4, three
        // heroes and nextId 1: 70 + 104 × 3 + 54 = 436.
        Arrow.anchoredPosition = new Vector2(Arrow.anchoredPosition.x, 70 + (ItemRef.sizeDelta.y + gap) * (nextId + 5 - heroInfoList.Count) + (ItemRef.sizeDelta.y / 2 + gap));
        Debug.Log("state:" + state + "  nextID:" + nextId + "  townId:" + townId);

        // Heroes fill the rows from child 5 - count up to child 4; with three heroes rows 2, 3, 4
        // show heroes 0, 1, 2 and rows 0 and 1 are hidden. More than five heroes are not shown.
        for (int i = 4; i >= 0; i--)
        {
            Transform ItemGroup = Scrooll_Main.GetChild(i);
            Transform itemIcon = ItemGroup.Find("Player1/Sprite_BG");
            bool active = (5 - i) <= heroInfoList.Count;
            int curId = i - (5 - heroInfoList.Count);
            ItemGroup.gameObject.SetActive(active);//激活显示英雄数量

            //有多少个英雄显示多少个显示框
            if (active)
            {
                Dictionary<string, object> item2 = (Dictionary<string, object>)heroInfoList[curId];
                int heroID = (int)item2["heroID"];
                int equipID = (int)item2["equipID"];
                int hp = (int)item2["hp"];
                int forceHpAdd = (int)item2["forceHpAdd"];
                int soldierID1 = (int)item2["soldierID1"];
                int soldierID2 = (int)item2["soldierID2"];
                int soldierID3 = (int)item2["soldierID3"];
                int soldierID4 = (int)item2["soldierID4"];
                int soldier1HpAdd = (int)item2["soldier1HpAdd"];
                int soldier2HpAdd = (int)item2["soldier2HpAdd"];
                int soldier3HpAdd = (int)item2["soldier3HpAdd"];
                int soldier4HpAdd = (int)item2["soldier4HpAdd"];


                GameObject Killed = itemIcon.Find("Sprite_Kill").gameObject;
                Image Icon = itemIcon.Find("Sprite_Icon").GetComponent<Image>();
                Text Text_HeroName = itemIcon.Find("Text_HeroName").GetComponent<Text>();
                Text Hero_Hp = itemIcon.Find("Sprite_HP/Text_HP").GetComponent<Text>();

                // Heroes before nextId are marked as killed.
                Killed.SetActive(curId < nextId);
                Text_HeroName.text = Localization.Get(Loader.GetTableInfo(Loader.HeroSkillList, heroID, "heroName").ToString());
                Hero_Hp.text = (hp + forceHpAdd).ToString();
                // Hero 100 borrows icon 71; HeroIcon is indexed from heroID - 1.
                if (heroID == 100) heroID = 71;
                Icon.sprite = GeneralResources.self.HeroIcon[heroID - 1];

                Transform Player = ItemGroup.Find("Player1/Equip");
                Image p_EquipIcon = Player.Find("Equip_Icon").GetComponent<Image>();
                Image Image_Frame = Player.Find("Sprite_Frame").GetComponent<Image>();
                Text p_EquipName = Player.Find("Text_Name").GetComponent<Text>();
                int col = 0;
                string txt = "";
                Sprite spr = GeneralResources.self.Soldier_Slot;
                if (equipID > 0)
                {
                    // Frame index is ceil(strength / 3) - 1, so strength 7 gives 2; without
                    // equipment frame 0, the empty slot sprite and a blank name are used.
                    col = Mathf.CeilToInt(int.Parse(Loader.GetTableInfo(Loader.HeroEquipList, equipID, "strength").ToString()) / 3f) - 1;
                    txt = Localization.Get(Loader.GetTableInfo(Loader.HeroEquipList, equipID, "equipName").ToString());
                    spr = GeneralResources.self.EquipIcon[equipID - 1];
                }
                p_EquipIcon.sprite = spr;
                Image_Frame.sprite = GeneralResources.self.Icon_Frame[col];
                p_EquipName.text = txt;


                Transform ContentGroup = ItemGroup.Find("Player1/Soldiers_Bottom");
                List<int> ids = new List<int>() { soldierID1, soldierID2, soldierID3, soldierID4 };
                List<int> addHps = new List<int>() { soldier1HpAdd, soldier2HpAdd, soldier3HpAdd, soldier4HpAdd };
                // The ids and addHps lists hold four entries, so the soldier group is expected to
                // have at most four children.
                for (int a = 0; a < ContentGroup.childCount; a++)
                {
                    Transform itemS = ContentGroup.GetChild(a);
                    Image Image_Head = itemS.GetComponent<Image>();
                    Image_Head.sprite = ids[a] > 0 ? GeneralResources.self.SoldierIcon[ids[a] - 1] : GeneralResources.self.Soldier_Slot;

                    Text Text_Hp = itemS.Find("Text_AddHP").GetComponent<Text>();
                    // An HP bonus shows as "+N" only when positive, otherwise blank.
                    Text_Hp.text = addHps[a] > 0 ? "+" + addHps[a] : "";
                }
            }
        }

        //只攻打据点时才会打英雄，异域状态，异域兵种不会出现
        Text Text_SpSoldier = Black_FightList.transform.Find("Text_SpSoldier").GetComponent<Text>();
        // Lists the short names of the town state's exclusive soldiers, parsed as in
        // fn_SetStateShowPanel.
        string[] ss = JSonLoader.self.GetTableInfo(Loader.mapStates, state, "ExclusiveRange").ToString().Replace("[", "").Replace("]", "").Split(',');
        string strVal = "";
        foreach (string s in ss)
        {
            string name = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, int.Parse(s), "simName").ToString());
            strVal += " " + name;
        }
        Text_SpSoldier.text = Localization.Get("IDS_EXPEDITION_SpSoldier") + strVal;

        Black_FightList.SetActive(true);
    }

    public void Click_reqEnterExpeditionBattle()
    {
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return;

        // No stamina shows a tip; zero expedition HP only logs and returns.
        if (avatar.Stamina == 0)
        {
            RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoStamina"));
            return;
        }

        if (avatar.getExpeditionHp() == 0)
        {
            Debug.Log("征战血量为0了不能进战场");
            return;
        }

        avatar.reqEnterExpeditionBattle(curOpenTownId);
    }

    /// <summary>
    /// True when any connected slot is a town held by the player, or is not a town and has a
    /// neighbour town held by the player. A connected town held by another state is skipped without
    /// checking its neighbours.
    /// </summary>
    public bool fn_isInStateRange(List<int> ConnectTowns)
    {
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return false;

        foreach (int id in ConnectTowns)
        {
            TownInfo TInfo = TownsParent.GetChild(id).GetComponent<TownInfo>();

            bool isTown = (byte)avatar.fn_GetTownParament(id, "isTown") == 1;
            Debug.Log("townID:" + id + "  isTown:" + isTown.ToString());
            if (isTown)
            {
                if (TInfo.State != avatar.CurState_EX)
                    continue;
                return true;
            }

            foreach (int cID in TInfo.ConnectTowns)
            {
                bool isTown2 = (byte)avatar.fn_GetTownParament(cID, "isTown") == 1;
                TownInfo TInfo2 = TownsParent.GetChild(cID).GetComponent<TownInfo>();
                //当前id不是当前国家占领的才需要查找是不是都城
                if (isTown2 && TInfo2.State == avatar.CurState_EX)
                    return true;
            }
        }

        return false;
    }


    /// <summary>
    /// 攻下据点或者占领都城之后产出烟雾
    /// </summary>
    /// <param name="CurTown"></param>
    /// <returns></returns>
    public IEnumerator IE_ShowSmoke(RectTransform CurTown)
    {
        //初始化烟群
        if (SmokesParent.childCount == 0)
        {
            // The pool of 20 puffs is built once, on the first call, and reused afterwards.
            for (int i = 0; i < 20; i++)
            {
                RectTransform itemS = Instantiate(SmokeRef) as RectTransform;
                itemS.SetParent(SmokesParent);
            }
        }

        // The pool is moved onto the town and every puff reset to its centre with random size,
        // turn and texture.
        SmokesParent.anchoredPosition = CurTown.anchoredPosition;
        foreach (RectTransform item in SmokesParent)
        {
            item.anchoredPosition3D = Vector3.zero; //push back again when ClickTown
            item.localScale = Vector3.one * Random.Range(0.6f, 0.9f);
            // Rotation is a multiple of 10 degrees from 0 to 350; uvRect picks one of the four
            // quarters of the texture, since Random.Range with ints excludes the upper bound.
            item.localEulerAngles = Vector3.forward * Random.Range(0, 36) * 10;
            item.GetComponent<RawImage>().uvRect = new Rect(Random.Range(0, 2) * 0.5f, Random.Range(0, 2) * 0.5f, 0.5f, 0.5f);
            //将所有烟都飘出去
            StartCoroutine(FX_SmokeFly(item, Random.Range(10, 20) * 2, Random.Range(0.7f, 1f)));
        }

        // Returns after 0.5 s; the puffs finish on their own coroutines.
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// delay grows at twice frame time, so a puff lives about live / 2 seconds. Speed scales by (1
    /// - delay / 2) squared, falling to a quarter at delay 1.
    /// </summary>
    public IEnumerator FX_SmokeFly(RectTransform TownIcon, float randSpeed, float live)
    {
        TownIcon.gameObject.SetActive(true);
        float delay = 0;
        while (delay < live)
        {
            delay += Time.deltaTime * 2;
            // Translate uses the puff's own axes by default, so the random rotation from
            // IE_ShowSmoke sends each puff a different way.
            TownIcon.Translate(0, Time.deltaTime * randSpeed * Mathf.Pow(1 - delay * .5f, 2), 0);
            // Grows 1% per frame, so the final size depends on frame rate.
            TownIcon.localScale *= 1.01f;
            yield return null;
        }

        TownIcon.gameObject.SetActive(false);
    }

    #endregion

    #region Other
    void fn_OpenLastAwardFrame(string str)
    {
        // Shows the given text in the final award frame.
        Black_ExpeditionAward.Find("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>().text = str;
        Black_ExpeditionAward.gameObject.SetActive(true);
    }

    public void Click_DoneExpedition()
    {
        // Leaves the expedition for the main city scene.
        UI_ShowMode.self.fn_EnterScene(UI_ShowMode.SwitchedScene.A_MainCity);
    }

    /// <summary>
    /// 当体力为0时，打开恢复体力的面板
    /// </summary>
    public void fn_OpenRecoveryFrame()
    {
        Black_Recovery.SetActive(true);
    }

    /// <summary>
    /// Asks the avatar to restore expedition stamina.
    /// </summary>
    public void Click_UseRecovery()
    {
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return;
        avatar.reqExpeditionRecovery();
    }

    /// <summary>
    /// Tip height is the larger of the text height plus 130 and 200. It sits 158 below posY when
    /// posY is positive, else 158 above: posY 300 gives 142, posY -100 gives 58.
    /// </summary>
    public void fn_OpenAbilityTips(int abilityID, float posY)
    {
        Panel_AbilityTips.gameObject.SetActive(true);
        string strTitle = AbilityBottom.GetChild(abilityID).Find("Text_Name").GetComponent<Text>().text;
        string strCont = Localization.Get("IDS_EXPEDITION_Tips" + abilityID);
        Panel_AbilityTips.Find("Text_Title").GetComponent<Text>().text = strTitle;
        Text Text_Content = Panel_AbilityTips.Find("Text_Content").GetComponent<Text>();
        Text_Content.text = strCont;
        Panel_AbilityTips.sizeDelta = new Vector2(Panel_AbilityTips.sizeDelta.x, Mathf.Max(Text_Content.preferredHeight + 130, 200));
        Panel_AbilityTips.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, posY + (posY > 0 ? -158 : 158));
    }

    public void fn_CloseAbilityTips()
    {
        Panel_AbilityTips.gameObject.SetActive(false);
    }

    /// <summary>
    /// A gold total of at least 20 is required before the reset is requested; otherwise a no-money
    /// message appears.
    /// </summary>
    public void Click_reqResetExpeditionGrowPoint()
    {
        Avatar avatar = UI.inst.player();
        if (avatar == null)
            return;
        if (avatar.Gold >= 20)
        {
            avatar.reqResetExpeditionGrowPoint();
        }
        else
        {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoMoney"));
        }
    }

    #endregion

    #region OnLocalize
    /// <summary>
    /// Renames every slot for the current language: the centre name for slot 0, otherwise the table
    /// name for towns or the stronghold label, chosen by TownInfo.isTown.
    /// </summary>
    private void fn_UpdateTownsName()
    {
        for (int i = 0; i < TownsParent.childCount; i++)
        {
            Transform Town = TownsParent.GetChild(i);
            Text text = Town.Find("M_TownHero/Text").GetComponent<Text>();
            if (i == 0)
            {
                text.text = Localization.Get("IDS_MAPS_TownName00");
            }
            else
            {
                JsonData Infos = JSonLoader.self.GetTableRow(JSonLoader.self.mapTownsList, i);
                text.text = Town.GetComponent<TownInfo>().isTown == 1 ? Localization.Get(Infos["name"].ToString()) : Localization.Get("IDS_MAPS_JuDian");
            }
        }
    }
    public void OnLocalize()
    {
        fn_UpdateTownsName();
    }
    protected void OnEnable()
    {
        // Subscribes to language changes and refreshes the names at once.
        LocalizationManager.OnLocalize += OnLocalize;
        OnLocalize();
    }
    protected void OnDisable()
    {
        // Unsubscribes so a disabled screen no longer receives language updates.
        if (LocalizationManager.OnLocalize != null)
            LocalizationManager.OnLocalize -= OnLocalize;
    }

    #endregion

    private void Update()
    {
        KeyCode keyCode = KeyCode.R;

        // Pressing R asks the player to reset the expedition data.
        if (Input.GetKeyDown(keyCode))
        {
            UI.inst.player().reqResetExpeditionData();
        }

        keyCode = KeyCode.Alpha1;
        // Pressing 1 asks the player to add a grow point.
        if (Input.GetKeyDown(keyCode))
        {
            UI.inst.player().reqAddExpeditionGrowPoint();
        }
    }
}
