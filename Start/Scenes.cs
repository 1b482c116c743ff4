// The start plays the Unity player's part: it builds the first scene, registers the builders of the
// MainUI and BattleLand scenes (root objects named as the code finds them) and logs in through the
// plugin stand-in. The tests build the client through the same methods.
using System.IO;
using System.Linq;
using System.Reflection;
using KBEngine;
using GameObject = UnityEngine.GameObject;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>Points the stand-ins at the data, builds the first scene and runs its first frame.</summary>
    public static void Start()
    {
        Engine.Reset();
        GameServer.Reset();
        string data = Path.Combine(System.AppContext.BaseDirectory, "Resources");
        if (Directory.Exists(data))
            Resources.Root = data;
        SceneManager.RegisterBuilder("Title", BuildTitle);
        SceneManager.RegisterBuilder("MainUI", BuildMainUI);
        SceneManager.RegisterBuilder("BattleLand", BuildBattleLand);
        SceneManager.LoadScene("Title", LoadSceneMode.Single);
        Engine.Frame();
    }

    /// <summary>Starts the client and logs in with that account; the main UI is open afterwards.</summary>
    public static void Login(string account)
    {
        Start();
        GameServer.Login(account);
        Engine.Run(1f);
    }

    // The first scene: the persistent objects of the client.
    static void BuildTitle()
    {
        GameObject world = new GameObject("World");
        world.AddComponent<World>();
        Persistent<JSonLoader>(world);
        Persistent<DFACheck>(world);
        Persistent<TutorialLevel>(world);
        Persistent<UI_Manager>(world).CurSceneMode = UI_ShowMode.SwitchedScene.A_MainCity;
        Persistent<DnyamicInfoManager>(world);
        LevelUpQuestTips tips = Persistent<LevelUpQuestTips>(world);
        tips.Panel_PlayerExpUpdate.Find("Slider").GetComponent<Slider>().maxValue = 100; // as the exp bar
        foreach (RectTransform panel in new[] { tips.Panel_QuestUpdate, tips.Panel_LevelUp, tips.Panel_UnlockSoldierUpdate, tips.Panel_PlayerExpUpdate })
            panel.gameObject.SetActive(false); // each opens while it plays
        new GameObject("NameListLoder").AddComponent<NameListLoder>();
        UI ui = new GameObject("UI").AddComponent<UI>();
        Child(ui.Panel_GameExit, "Button_Ok").AddComponent<Button>().onClick.AddListener(ui.Click_GameExit); // confirms quitting
        ui.Panel_GameExit.SetActive(false); // the quit confirmation opens only when asked for
        Holds<Button>(ui.Panel_GameExit.transform, "Button_Cancel").onClick.AddListener(() => ui.fn_GameExitShow(false));
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasScaler>();
        LanguageChoice language = canvas.AddComponent<LanguageChoice>();
        // the title's widgets: a language button for each language the code knows; the credits
        // button holds the credits scroller, and the credits panel beside it opens on a click
        foreach (string name in new[] { "cn", "en" })
            Child(ui.Panel_Title, "Button_Language_" + name).AddComponent<Button>().onClick.AddListener(() => language.Click_SwitchLanguages(name));
        ScrollStaff staff = Child(ui.Panel_Title, "Button_Staff").AddComponent<ScrollStaff>();
        staff.gameObject.AddComponent<Button>().onClick.AddListener(staff.Click_OpenStaff);
        staff.Panel_Staff.SetParent(ui.Panel_Title.transform);
        Holds<Button>(staff.Panel_Staff, "Button_Close").onClick.AddListener(staff.Click_CloseStaff);
        staff.Panel_Staff.gameObject.SetActive(false);
    }

    static T Persistent<T>(GameObject world) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(world.transform);
        return go.AddComponent<T>();
    }

    // MainUI: the main camera holds the screen switcher, the map and the sounds; the canvas and the
    // shared resources sit beside it.
    static void BuildMainUI()
    {
        GameObject resources = new GameObject("UIManager");
        GeneralResources general = resources.AddComponent<GeneralResources>();
        // the soldier icons and the preview's prefabs, one a soldier type of the soldier table, by type id
        System.Array.Resize(ref general.SoldierIcon, JSonLoader.self.HeroSoldierList.Count);
        System.Array.Resize(ref general.SoldierPrefabs, general.SoldierIcon.Length);
        for (int i = 0; i < general.SoldierPrefabs.Length; i++)
        {
            general.SoldierIcon[i] = general.SoldierIcon[i] ?? Resources.Load<Sprite>("SoldierIcon" + i);
            general.SoldierPrefabs[i] = Resources.Load<Transform>("SoldierPrefab" + i);
            general.SoldierPrefabs[i].gameObject.AddComponent<SoldierScript>().soldierType = (SoldierScript.SoldierType)i;
        }
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasScaler>();

        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        MainSound sound = cam.AddComponent<MainSound>();
        UI_ShowMode show = cam.AddComponent<UI_ShowMode>();
        cam.AddComponent<RandomMap>();
        show.SoundScript = sound;
        show.CityScript = show.A_MainCity.AddComponent<Drag_City>();
        show.ZJ_Script = show.E_Guide.AddComponent<ZJ_ShareScript>();
        foreach (GameObject part in new[] { show.IF_HeroSetting, show.IF_PlayerInfo, show.IF_MoneyInfo, show.IF_CornerLeft, show.IF_UINameInfo, show.IF_CornerRight })
            part.transform.SetParent(show.IF_Parent.transform); // the info bar holds its six parts
        // the gold-to-copper window (closed once the scene is wired, below)
        show.TransCopperScript = Child(show.G_Shop, "Panel_TransCopper").AddComponent<TransCopper>();
        show.RecordScript = Child(show.BT_BattleList, "List_Record").AddComponent<Record_SetParament>();
        // the record panel's tabs: the battle records, last week's ranking and the month champions,
        // each list scrolling its first child
        RecordLists recordTabs = show.BT_BattleList.AddComponent<RecordLists>();
        Object.Destroy(recordTabs.List_Scrooll_Record.gameObject);
        recordTabs.List_Scrooll_Record = (RectTransform)show.RecordScript.transform;
        Child(recordTabs.List_Scrooll_LastWeek.gameObject, "Content");
        recordTabs.List_Scrooll_LastWeek.gameObject.AddComponent<LastWeekList_SetParament>();
        Child(recordTabs.List_Scrooll_Champion.gameObject, "Content");
        recordTabs.List_Scrooll_Champion.gameObject.AddComponent<ChampionList_SetParament>();
        Eq_SetParament shop = Child(show.G_Shop, "List_Shop").AddComponent<Eq_SetParament>();
        Child(shop.Ref_ItemCell, "Text_Name"); // a shop row's first child names its treasure
        BuyRow(shop, 3);
        // the shop's two tabs: the treasure list above and the top-up list
        G_MainShop tabs = show.G_Shop.AddComponent<G_MainShop>();
        Object.DestroyImmediate(tabs.List_Shop.gameObject);
        tabs.List_Shop = shop.GetComponent<RectTransform>();
        tabs.List_Charge.gameObject.AddComponent<Charge_SetParament>();
        Child(show.Panel_PoetrysScroll, "List_Poetrys").AddComponent<Poetrys_SetParament>();
        // the poetry combine and translate frames sit beside the poetry list
        Poetrys_SetParament poetrys = show.Panel_PoetrysScroll.GetComponentInChildren<Poetrys_SetParament>();
        poetrys.poetryCombineScritp = Child(show.Panel_PoetrysScroll, "Frame_PoetryCombine").AddComponent<PoetryCombine>();
        poetrys.poetryTransScript = Child(show.Panel_PoetrysScroll, "Frame_PoetryTrans").AddComponent<PoetryTrans>();
        show.TouchScript = show.SoldierHierarchy.AddComponent<UI_TouchSoldierAnim>();

        HeroConfig config = show.B_HeroSetting.AddComponent<HeroConfig>();
        config.List_Heros.sizeDelta = new Vector2(600, 600); // a tab's list and the extension's title, as the code's example
        config.TopFrame_Expand.sizeDelta = new Vector2(600, 50);
        // the soldier and treasure lists scroll their first child, as the hero list below
        config.Scrooll_Soldier = (RectTransform)Child(config.List_Soldiers_Main.gameObject, "Scrooll_Parent").transform;
        config.Scrooll_Equip = (RectTransform)Child(config.List_Equips_Main.gameObject, "Scrooll_Parent").transform;
        BuyRow(config.List_Soldiers_Main.gameObject.AddComponent<Soldier_SetParament>(), 2);
        BuyRow(config.List_Equips_Main.gameObject.AddComponent<Equip_SetParament>(), 3);
        // the hero list scrolls its first child; the row templates hold their row parameters and the
        // icons dragged between the lists and a hero's portrait, soldier slots and treasure
        config.Scrooll_Hero = (RectTransform)Child(config.List_Heros_Main.gameObject, "Scrooll_Parent").transform;
        Hero_SetParament heroList = config.List_Heros_Main.gameObject.AddComponent<Hero_SetParament>();
        heroList.HeroPortrait_Parent.Find("Hero_Portrait");
        Transform heroRow = heroList.Ref_ItemCell.transform;
        heroRow.gameObject.AddComponent<Item_Parament>();
        DragIcon(heroRow.Find("Sprite_BG/Sprite_Icon"), Icon_Drag.DragMode.DRAG_HERO, Icon_Drag.DropMode.NONE);
        heroRow.Find("Soldiers_Bottom").gameObject.AddComponent<Button>();
        for (int i = 0; i < 5; i++)
            DragIcon(heroRow.Find("Soldiers_Bottom").GetChild(i), Icon_Drag.DragMode.DRAG_SOLDIERREMOVE, Icon_Drag.DropMode.DROP_SOLDIER);
        DragIcon(heroRow.Find("Equip/Equip_Icon"), Icon_Drag.DragMode.DRAG_EQUIPREMOVE, Icon_Drag.DropMode.DROP_EQUIP);
        Transform soldierRow = config.List_Soldiers_Main.GetComponent<Soldier_SetParament>().Ref_ItemCell.transform;
        DragIcon(soldierRow.Find("Sprite_Icon"), Icon_Drag.DragMode.DRAG_SOLDIER, Icon_Drag.DropMode.NONE);
        Transform equipRow = config.List_Equips_Main.GetComponent<Equip_SetParament>().Ref_ItemCell.transform;
        DragIcon(equipRow.Find("Equip/Sprite_Icon"), Icon_Drag.DragMode.DRAG_EQUIP, Icon_Drag.DropMode.NONE);
        config.transform.Find("PickIcon").gameObject.SetActive(false); // the dragged icon shows only while dragging
        // the encyclopedia's pages (heroes, treasures, strategies), each scrolling its first child
        for (int i = 0; i < 3; i++)
            Child(show.ZJ_Script.ScroollArray[i].gameObject, "Content");
        show.ZJ_Script.ScroollArray[0].gameObject.AddComponent<Book1_Heros>().Ref_ItemCell.AddComponent<ClickHeroIcon>().ZhuJianScript = show.ZJ_Script;
        show.ZJ_Script.ScroollArray[1].gameObject.AddComponent<Book2_Equips>();
        show.ZJ_Script.ScroollArray[2].gameObject.AddComponent<Book3_Base>();
        // the ability panel's three buttons by level on each panel of types 1-6 (the ability table's id
        // 3 × (type − 1) + level), and the dismissal window
        HeroAbility ability = show.Black_Ability.AddComponent<HeroAbility>();
        show.Black_Ability.SetActive(false); // closed before its buttons come, as the scene holds it
        RectTransform[] leveled = { ability.Panel_Equip, ability.Panel_Soldier, ability.Panel_BackSoldier, ability.Panel_CallHelp, ability.Panel_CallHelpPos, ability.Panel_MoraleAttack };
        for (int type = 1; type <= leveled.Length; type++)
            for (int level = 1; level <= 3; level++)
                Child(leveled[type - 1].gameObject, "Ability" + level).AddComponent<Ability_Button>().AbilityID = 3 * (type - 1) + level;
        Child(ability.Panel_SuperStamina.gameObject, "Ability").AddComponent<Ability_Button>().AbilityID = 19;
        Child(ability.Panel_FarMove.gameObject, "Ability").AddComponent<Ability_Button>().AbilityID = 21;
        show.K_HeroData.AddComponent<HeroInfo>();
        show.L_SoldierData.AddComponent<SoldierInfo>();
        DismissHero dismiss = Child(show.B_HeroSetting, "Dismiss").AddComponent<DismissHero>();
        dismiss.DismissList.SetActive(false);
        dismiss.DismissAskWindow.SetActive(false);
        Finding finding = show.D_Home.AddComponent<Finding>();
        // the search's speech bubbles: the game hides a text's frame with it
        finding.Text_Content.transform.SetParent(Child(finding.Plane_Finding, "ContentBottom").transform);
        finding.Text_Tale.transform.SetParent(Child(finding.Plane_Finding, "TaleBottom").transform);
        finding.Plane_Finding.SetActive(false); // the search screen opens on a search
        cam.AddComponent<Sleep>().Button_Sleep.transform.SetParent(show.D_Home.transform); // the rest is awake from the load; its button sits in the home
        show.C_Court.AddComponent<C_CourtMain>();
        // the court's reward, quest and mail frames hold their lists; they and the mail popup sit
        // beside the screens, as the login's notices open them from the main city too
        Transform courtFrames = show.C_Court.GetComponent<C_CourtMain>().ZhengWu_Black;
        courtFrames.SetParent(cam.transform);
        show.C_Court.GetComponent<C_CourtMain>().Black_MailAward.SetParent(cam.transform);
        Child(courtFrames.Find("Frame_LingShang").gameObject, "List_LingShang").AddComponent<ZhengWu1_SetParament>();
        ZhengWu_Main zhengWu = courtFrames.Find("Frame_ZhengWu").gameObject.AddComponent<ZhengWu_Main>();
        Child(zhengWu.List_ZhengWu.gameObject, "List_Quests").AddComponent<ZhengWu2_SetParament>();
        Child(courtFrames.Find("Frame_Mail").gameObject, "List_Mail").AddComponent<Mail_SetParament>();
        show.J_Match.AddComponent<MatchScript>();
        show.J_Match.AddComponent<MatchOpponent>();
        show.J_Match.AddComponent<OneVsOneMain>();
        show.F_Friends.AddComponent<ChallengeFriend>();
        show.F_Friends.AddComponent<SendTalks_Friend>();
        // a friend row is a button (a click selects it and opens the small menu on it); the small
        // menu's ten buttons stack inside it, and it opens only when asked for
        Child(Child(show.F_Friends, "FriendList_Script").AddComponent<Friends_SetParament>().Ref_ItemCell, "F_Friend").AddComponent<Button>();
        SmallMenu menu = Child(canvas, "SmallMenu").AddComponent<SmallMenu>();
        for (int i = 0; i < 10; i++)
            menu.ButtonArray.Add(Child(menu.MenuRect.gameObject, "Button_" + i).GetComponent<RectTransform>());
        menu.MenuRect.gameObject.SetActive(false);
        show.Panel_SelectCountry.AddComponent<Z_SelectCountry>();
        show.N_PlayerData.AddComponent<PlayerInfo>();
        show.O_Setting.AddComponent<O_Setting>();
        show.Panel_Pve.AddComponent<UI_PVE>();
        // the illusory map's HP-fragment bar sits in a group of its own, which the map hides
        cam.GetComponent<RandomMap>().Fragment = Child(Child(show.Panel_RandomMap, "HPFragmentGroup"), "Fragment").AddComponent<Image>();
        // the map's icon table holds 13 sprites, the last the final award box
        System.Array.Resize(ref cam.GetComponent<RandomMap>().Icons, 13);
        cam.GetComponent<RandomMap>().Icons[12] = Resources.Load<Sprite>("Icon_AwardBox");
        // the map's pop-up frames start closed
        cam.GetComponent<RandomMap>().Panel_BattleAward.gameObject.SetActive(false);
        // the battle-affect roulette, its parts in the frame the skim opens; its cancel stops it and
        // closes the frame
        LevelAffect affect = Child(cam, "LevelAffect").AddComponent<LevelAffect>();
        foreach (Component part in new Component[] { affect.Button_Super, affect.ButtonQian, affect.ButtonCancel, affect.Slider_Power, affect.ChouQuText })
            part.transform.SetParent(cam.GetComponent<RandomMap>().Panel_BattleAward);
        affect.ButtonCancel.onClick.AddListener(affect.Click_CancelQian);
        affect.ButtonCancel.onClick.AddListener(() => cam.GetComponent<RandomMap>().Panel_BattleAward.gameObject.SetActive(false));
        show.M_MapExpedition.AddComponent<M_ExpeditionScript>();
        // the expedition map: the centre and the 14 towns of the town table, and the roads between them
        M_ExpeditionScript expedition = show.M_MapExpedition.GetComponent<M_ExpeditionScript>();
        for (int i = 0; i <= 14; i++)
            Child(expedition.TownsParent.gameObject, "Town_" + i).AddComponent<TownInfo>().TownID = i;
        Child(show.M_MapExpedition, "Roads").AddComponent<CreateRoad>().TownsParent = expedition.TownsParent;
        show.M_MapExpedition.AddComponent<MapZoom>().MapRect = expedition.TownsParent;
        expedition.Black_FightList.SetActive(false);
        BuyRow(config.List_Heros.Find("List_Waiting").gameObject.AddComponent<StayHero_SetParament>(), 1);
        BuyRow(config.List_Soldiers.Find("List_Waiting").gameObject.AddComponent<StaySoldier_SetParament>(), 2);
        BuyRow(config.List_Equips.Find("List_Waiting").gameObject.AddComponent<StayEquip_SetParament>(), 3);
        // a map icon is a button choosing its level, battle, box, inn, spring or mystery room (the
        // icons are copies of it); it holds its number badge (child 0), its swords, shown on a battle,
        // and the tutorial tip; a road knows whether it is open
        RandomMap map = cam.GetComponent<RandomMap>();
        Object.Destroy(map.Panel_RandomMap.gameObject); // the map and the screen switcher name one map panel
        map.Panel_RandomMap = (RectTransform)show.Panel_RandomMap.transform;
        Child(Child(map.IconRef.gameObject, "NumBottom"), "Text");
        GameObject swords = Child(map.IconRef.gameObject, "Swords");
        swords.AddComponent<SwordRot>();
        swords.SetActive(false);
        Child(map.IconRef.gameObject, "Icon_TutTips").SetActive(false);
        IconParam icon = map.IconRef.gameObject.AddComponent<IconParam>();
        map.IconRef.gameObject.AddComponent<Button>().onClick.AddListener(icon.Click_IconType);
        Object.Destroy(icon.FeederrRect.gameObject); // a side chain is linked as the map is made
        icon.FeederrRect = null;
        map.RoadRef.gameObject.AddComponent<RoadParam>();
        // the map's frames start closed; their buttons: enter or skim a battle, scout, blow up, use an
        // item, open a box, rest at the inn or the spring, take the award, enter a tutorial level, leave
        foreach (RectTransform frame in new[] { map.Panel_Battle, map.Panel_Box, map.Panel_Inn, map.Panel_HotSpring, map.Panel_Mystery, map.Panel_ItemFrame, map.Panel_Frame_Award, map.Black_TutBattleFrame })
            frame.gameObject.SetActive(false);
        map.Black_EnterExitIllusory.SetActive(false);
        Holds<Button>(map.Panel_Battle, "Frame/Bottom/Button_Attack").onClick.AddListener(() => map.Click_TestEntryBattle(false));
        Holds<Button>(map.Panel_Battle, "Frame/Bottom/Button_AttackSkim").onClick.AddListener(() => map.Click_TestEntryBattle(true));
        Holds<Button>(map.Panel_Battle, "Frame/Bottom/Button_Search").onClick.AddListener(() => map.Click_UseItem((int)RandomMap.ItemType.侦察令));
        Holds<Button>(map.Panel_Battle, "Frame/Bottom/Button_Gunpowder").onClick.AddListener(() => map.Click_UseItem((int)RandomMap.ItemType.火药));
        Holds<Button>(map.Panel_Battle, "Frame/Button_Close").onClick.AddListener(() => map.Panel_Battle.gameObject.SetActive(false));
        for (int i = 0; i < map.ItemIcons.Length; i++)
        {
            int item = i + 1;
            Holds<Button>(map.ItemIcons[i], "").onClick.AddListener(() => map.Click_Items(item));
        }
        Holds<Button>(map.Panel_ItemFrame, "Frame/Bottom/Button_UseDrugs").onClick.AddListener(() => map.Click_UseItem((int)RandomMap.ItemType.灵药));
        Holds<Button>(map.Panel_ItemFrame, "Frame/Bottom/Button_UseBlood").onClick.AddListener(() => map.Click_UseItem((int)RandomMap.ItemType.鸡血));
        Holds<Button>(map.Panel_ItemFrame, "Frame/Bottom/Button_Close").onClick.AddListener(() => map.Panel_ItemFrame.gameObject.SetActive(false));
        Holds<Button>(map.Panel_Box, "Frame/Bottom/Button_Ok").onClick.AddListener(map.Click_reqIllusoryOpenBox);
        Holds<Button>(map.Panel_Inn, "Frame/Bottom/Button_Ok").onClick.AddListener(map.Click_reqUseInn);
        Holds<Button>(map.Panel_HotSpring, "Frame/Bottom/Button_Ok").onClick.AddListener(map.Click_reqUseHotSpring);
        foreach (RectTransform frame in new[] { map.Panel_Box, map.Panel_Inn, map.Panel_HotSpring, map.Panel_Mystery })
            Holds<Button>(frame, "Frame/Bottom/Button_Close").onClick.AddListener(map.Click_CloseAllPanel);
        // the mystery room's wheel: spin, then stop; its component sits on its own object, as the
        // roulette's does, so a closed room doesn't stop it mid-spin; its parts are in the room
        Fan wheel = Child(cam, "Fan").AddComponent<Fan>();
        foreach (Component part in new Component[] { wheel.TransFans, wheel.ButtonRun, wheel.ButtonStop })
            part.transform.SetParent(map.Panel_Mystery);
        wheel.ButtonRun.onClick.AddListener(wheel.Click_StartRotate);
        wheel.ButtonStop.onClick.AddListener(wheel.Click_StopRotate);
        Holds<Button>(map.Panel_Frame_Award, "Frame/Button_Close").onClick.AddListener(map.Click_EndToGetAward);
        Holds<Button>(map.Black_TutBattleFrame, "Frame/Bottom/Button_Enter").onClick.AddListener(map.Click_Entry5TutBattle);
        Holds<Button>(map.Black_TutBattleFrame, "Frame/Bottom/Button_Close").onClick.AddListener(() => map.fn_OpenTutBattleFrame(false));
        Holds<Button>(map.Panel_RandomMap, "Button_Exit").onClick.AddListener(() => map.Black_EnterExitIllusory.SetActive(true));
        Holds<Button>(map.Black_EnterExitIllusory.transform, "Frame/Bottom/Button_Ok").onClick.AddListener(map.Click_reqExitIllusory);
        Holds<Button>(map.Black_EnterExitIllusory.transform, "Frame/Bottom/Button_Close").onClick.AddListener(() => map.Black_EnterExitIllusory.SetActive(false));
        // the PVE panel: the tutorial map, the illusory hall, the expedition and the monster list's
        // toggle; a monster row's texts by key and its gold unlock (its enter button is joined by the
        // panel); the hall's entry frame starts closed, its buttons start or continue a run, refresh
        // a done one or revive
        UI_PVE pve = show.Panel_Pve.GetComponent<UI_PVE>();
        Holds<Button>(show.Panel_Pve.transform, "Button_Tut").onClick.AddListener(() => show.Click_SwitchUIScene(19));
        Holds<Button>(pve.ButtonRect_EntryIllusory, "").onClick.AddListener(pve.Click_OpenIllusoryFrame);
        Holds<Button>(pve.Button_Expedition, "").onClick.AddListener(pve.Click_SwitchExpeditionScene);
        Holds<Button>(show.Panel_Pve.transform, "Button_Soldiers").onClick.AddListener(pve.Click_ExpendSoldiers);
        Holds<Button>(pve.Ref_SoldierItem, "Slider/GoldButton").onClick.AddListener(pve.Click_GoldButton);
        pve.Ref_SoldierItem.Find("EnterButton").gameObject.AddComponent<Button>();
        Object.Destroy(show.Black_EntryIllusory); // the panel and the screen switcher name one entry frame
        show.Black_EntryIllusory = pve.Black_EntryIllusory;
        pve.Black_EntryIllusory.SetActive(false);
        Transform entry = pve.Black_EntryIllusory.transform.Find("Frame/Bottom");
        Holds<Button>(entry, "Button_Close").onClick.AddListener(() => pve.Black_EntryIllusory.SetActive(false));
        Holds<Button>(entry, "Button_New").onClick.AddListener(map.Click_CreateOrLoadMap);
        Holds<Button>(entry, "Button_Continue").onClick.AddListener(map.Click_CreateOrLoadMap);
        Holds<Button>(entry, "Button_Refresh").onClick.AddListener(map.Click_reqIllusoryRefresh);
        Holds<Button>(entry, "Button_Recovery").onClick.AddListener(map.Click_reqIllusoryRecovery);
        // the expedition and illusory maps open when entered; the expedition map's frames start
        // closed: the story (its skip button), the award choice (a toggle and label per award, child 0
        // none, and its confirm button), the state (the flag opens it), the ability panel (a town's
        // attack waits while it is open; its add buttons by ability id, the reset), the recovery, the
        // last award, the tips
        Holds<Button>(expedition.Black_StoryBG.transform, "Frame/Button_Skip").onClick.AddListener(expedition.Click_SkipStory);
        expedition.ItemGroup.SetParent(expedition.Black_ChooseAward.transform);
        for (int i = 0; i < 4; i++)
        {
            int award = i;
            Toggle toggle = Child(expedition.ItemGroup.gameObject, "Child" + i).AddComponent<Toggle>();
            Child(toggle.gameObject, "Label").AddComponent<Text>();
            toggle.onValueChanged.AddListener(on => expedition.Click_ShooseAwardItem(award));
        }
        Holds<Button>(expedition.Black_ChooseAward.transform, "Button_Ok").onClick.AddListener(expedition.Click_reqChooseExpeditionAward);
        expedition.Black_ChooseAward.transform.Find("Button_Ok").GetComponent<Button>().onClick.AddListener(() => expedition.Black_ChooseAward.SetActive(false));
        Holds<Button>(expedition.Black_FightList.transform, "Frame/Bottom/Button_Attack").onClick.AddListener(expedition.Click_reqEnterExpeditionBattle);
        Holds<Button>(expedition.Black_FightList.transform, "Frame/Button_Close").onClick.AddListener(() => expedition.Black_FightList.SetActive(false));
        GameObject abilities = Child(show.M_MapExpedition, "Black_Ability");
        expedition.AbilityBottom.SetParent(abilities.transform);
        expedition.Frames2.SetParent(abilities.transform);
        for (int i = 1; i <= 18; i++)
        {
            int id = i;
            Holds<Button>(expedition.AbilityBottom.GetChild(i).Find("Button_Add"), "").onClick.AddListener(() => expedition.Click_reqAddExpeditionAbility(id));
            Child(expedition.AbilityBottom.GetChild(i).gameObject, "Sprite_Icon").AddComponent<AbilityButton_EX>(); // held, it shows the row's tip
        }
        expedition.AbilityBottom.Find("Image_Level/Slider_Exp").GetComponent<Slider>().maxValue = 100; // as the profile's exp bar
        Holds<Button>(expedition.AbilityBottom, "Button_Reset").onClick.AddListener(expedition.Click_reqResetExpeditionGrowPoint);
        Holds<Button>(abilities.transform, "Button_Close").onClick.AddListener(() => abilities.SetActive(false));
        Holds<Button>(show.M_MapExpedition.transform, "HpGroup/Button_Ability").onClick.AddListener(() => abilities.SetActive(true));
        Holds<Button>(show.M_MapExpedition.transform, "HpGroup/Flag_Country").onClick.AddListener(() => expedition.Black_StateShow.gameObject.SetActive(true));
        Holds<Button>(expedition.Black_StateShow, "Button_Close").onClick.AddListener(() => expedition.Black_StateShow.gameObject.SetActive(false));
        expedition.Black_Recovery.transform.SetParent(show.Panel_Pve.transform); // the recovery opens from the PVE panel
        Holds<Button>(expedition.Black_Recovery.transform, "Frame/Bottom/Button_Ok").onClick.AddListener(expedition.Click_UseRecovery);
        expedition.Black_Recovery.transform.Find("Frame/Bottom/Button_Ok").GetComponent<Button>().onClick.AddListener(() => expedition.Black_Recovery.SetActive(false));
        Holds<Button>(expedition.Black_Recovery.transform, "Frame/Bottom/Button_Close").onClick.AddListener(() => expedition.Black_Recovery.SetActive(false));
        Holds<Button>(expedition.Black_ExpeditionAward, "Frame/Button_Close").onClick.AddListener(expedition.Click_DoneExpedition);
        foreach (GameObject frame in new[] { expedition.Black_StoryBG, expedition.Black_ChooseAward, expedition.Black_Recovery, abilities, show.M_MapExpedition, show.Panel_RandomMap })
            frame.SetActive(false);
        foreach (RectTransform frame in new[] { expedition.Black_StateShow, expedition.Black_ExpeditionAward, expedition.Panel_AbilityTips })
            frame.gameObject.SetActive(false);
        // the activity panel holds its dates and progress and closes on its button, which opens the next
        // queued notice; the icon opens it again; both are closed until there is an activity
        activityPublish activity = Child(canvas, "Panel_Activity").AddComponent<activityPublish>();
        foreach (Component part in new Component[] { activity.Slider_Schedule, activity.Text_Schedule, activity.Text_Time })
            part.transform.SetParent(activity.Panel_Activity);
        Holds<Button>(activity.Panel_Activity, "Button_Close").onClick.AddListener(() => activity.Panel_Activity.gameObject.SetActive(false));
        activity.Panel_Activity.Find("Button_Close").GetComponent<Button>().onClick.AddListener(show.Click_NextTipsInfo);
        activity.ActivityIcon.AddComponent<Button>().onClick.AddListener(() => activity.fn_OpenActivity(activity.CurJsonID));
        activity.Panel_Activity.gameObject.SetActive(false);
        activity.ActivityIcon.SetActive(false);
        Child(canvas, "Panel_HeroPublish").AddComponent<heroPublish>();
        // the buy and use-item dialogs, closed until a buy button or an item opens them
        BuyManager buy = Child(canvas, "BuyManager").AddComponent<BuyManager>();
        buy.Frame_Buy.SetParent(Child(buy.gameObject, "Panel_Buy").transform);
        buy.Toggle_UsePoetry.transform.SetParent(buy.Frame_Buy);
        buy.Frame_Buy.parent.gameObject.SetActive(false);
        buy.Frame_UseItem.gameObject.SetActive(false);
        AwardShow awards = Child(canvas, "AwardShow").AddComponent<AwardShow>();
        // the city-battle betting list scrolls its first child; a row's attack and defence buttons
        // (its children 5 and 6) open the bet window
        GameObject betList = Child(show.P_KeXiangJu, "List_Bets");
        Child(betList, "Content");
        KXJ_SetParament bets = betList.AddComponent<KXJ_SetParament>();
        for (int i = 5; i < 7; i++)
        {
            bets.Ref_ItemCell.transform.GetChild(i).gameObject.AddComponent<Button>().onClick.AddListener(bets.Click_OpenBetWindow);
            bets.Ref_ItemCell.transform.GetChild(i).gameObject.AddComponent<P_ButtonIndex>();
        }
        // the ranking lists of the ladder screen scroll their first child
        MatchScript match = show.J_Match.GetComponent<MatchScript>();
        match.List_HY.Find("List_Scrooll").gameObject.AddComponent<MatchListMonth_SetParament>();
        match.List_DF.Find("List_Scrooll").gameObject.AddComponent<MatchListTop_SetParament>();
        // the match screen's reward table (closed until its button opens it; its close button closes
        // it) with its two frames' row parents
        AwardTable awardTable = Child(show.J_Match, "AwardTable").AddComponent<AwardTable>();
        awardTable.Black_AwardTable.Find("Frame_QunYing/ParentQY");
        awardTable.Black_AwardTable.Find("Frame_DianFeng/ParentDF");
        awardTable.Black_AwardTable.gameObject.SetActive(false);
        Holds<Button>(awardTable.Black_AwardTable, "Button_Close").onClick.AddListener(() => awardTable.Black_AwardTable.gameObject.SetActive(false));
        Child(show.J_Match, "Button_AwardTable").AddComponent<Button>().onClick.AddListener(awardTable.Click_OpenAwardTable);
        // the city-battle bets' table
        bets.List_Base = Resources.Load<TextAsset>("List_CityBattle");
        // the court's donation picker: the amount and the count, each with its slider and two step buttons
        C3_ShanCai shanCai = Child(show.C_Court, "C3_ShanCai").AddComponent<C3_ShanCai>();
        Child(shanCai.gameObject, "Button_AddMoney").AddComponent<Button>().onClick.AddListener(() => shanCai.fn_AddMoney(1));
        Child(shanCai.gameObject, "Button_DecMoney").AddComponent<Button>().onClick.AddListener(() => shanCai.fn_AddMoney(-100));
        Child(shanCai.gameObject, "Button_AddCount").AddComponent<Button>().onClick.AddListener(() => shanCai.fn_AddCount(10));
        Child(shanCai.gameObject, "Button_DecCount").AddComponent<Button>().onClick.AddListener(() => shanCai.fn_AddCount(-10));
        shanCai.Slider_Money.onValueChanged.AddListener(v => shanCai.Drag_Slider_Money());
        shanCai.Slider_Count.onValueChanged.AddListener(v => shanCai.Drag_Slider_Count());
        // the encounter screen's lists (own and enemy towns from their tables, the friends), the contend
        // screen's court list and the achievements on the player's card, each scrolling its first child
        System.Func<GameObject, string, GameObject> tableList = (screen, name) => { GameObject l = Child(screen, name); Child(l, "Content"); return l; };
        tableList(show.H_Encounter, "List_EncSelf").AddComponent<EncSelf_SetParament>().List_Base = Resources.Load<TextAsset>("List_EncSelf");
        tableList(show.H_Encounter, "List_EncOpp").AddComponent<EncOpp_SetParament>().List_Base = Resources.Load<TextAsset>("List_EncOpp");
        tableList(show.H_Encounter, "List_EncFriends").AddComponent<EncFriends_SetParament>();
        tableList(show.I_Contend, "List_Court").AddComponent<Court_SetParament>().List_Base = Resources.Load<TextAsset>("List_Court");
        PlayerInfo card = show.N_PlayerData.GetComponent<PlayerInfo>();
        card.CJScript = tableList(show.N_PlayerData, "List_CJ").AddComponent<CJ_SetParament>();
        card.CJScript.List_Base = Resources.Load<TextAsset>("List_Achievement");
        Wire("MainUI");
        // the hero's and the soldier's info each have a guide button, which opens the encyclopedia over the info
        foreach (ClickScroollGuide guide in new[] { show.K_HeroData.GetComponent<HeroInfo>().GuideButton, show.L_SoldierData.GetComponent<SoldierInfo>().GuideButton })
            guide.gameObject.AddComponent<Button>().onClick.AddListener(guide.Click_OnGuide);
        // each list's row template holds the parameters its rows carry: an item's ids, or a player's
        Row<Item_Parament, Charge_SetParament>();
        Row<Item_Parament, Poetrys_SetParament>();
        Row<Item_Parament, ZhengWu1_SetParament>();
        Row<Item_Parament, ZhengWu2_SetParament>();
        Row<Item_Parament, Mail_SetParament>();
        Row<Item_Parament, Dismiss_SetParament>();
        Row<Button_ParaIDs, LastWeekList_SetParament>();
        Row<Button_ParaIDs, ChampionList_SetParament>();
        Row<Button_ParaIDs, MatchListMonth_SetParament>();
        Row<Button_ParaIDs, MatchListTop_SetParament>();
        Row<Button_ParaIDs, Record_SetParament>();
        Row<Button_ParaIDs, AddFriends_SetParament>();
        // the texts of a row or panel that show a localized key hold its LocalizationText
        Transform equipRowTemplate = config.List_Equips_Main.GetComponent<Equip_SetParament>().Ref_ItemCell.transform;
        Holds<LocalizationText>(equipRowTemplate, "Img_Strength/Text_Str");
        Holds<LocalizationText>(equipRowTemplate, "Text_DayStr");
        Holds<LocalizationText>(config.List_Equips.Find("List_Waiting").GetComponent<StayEquip_SetParament>().Ref_ItemCell.transform, "Text_DayStr");
        Holds<LocalizationText>(shop.Ref_ItemCell.transform, "Img_Strength/Text_Str");
        Holds<LocalizationText>(shop.Ref_ItemCell.transform, "Text_DayStr");
        Holds<LocalizationText>(match.Panel_AddScore.GetChild(0), "");
        Holds<LocalizationText>(show.K_HeroData.GetComponent<HeroInfo>().InfoGroup, "Text_PW_CD");
        Holds<LocalizationText>(pve.Button_Expedition, "Text_New");
        Holds<LocalizationText>(pve.Ref_SoldierItem, "Text");
        Holds<LocalizationText>(pve.Ref_SoldierItem, "TopMask/Text");
        Holds<LocalizationText>(pve.ButtonRect_EntryIllusory, "Text_DayUpdate");
        // the translate frame's rows (the nine other poetry types) and the publish panel's hero
        PoetryTrans trans = poetrys.poetryTransScript;
        for (int i = 0; i < 10; i++)
            Holds<Item_Parament>(trans.TransItem_Scroll.GetChild(i), "");
        Transform publishHeroes = canvas.GetComponentInChildren<heroPublish>().Panel_HeroPublish.Find("Frame/BottomFrame");
        for (int i = 1; i <= 2; i++)
        {
            Holds<Item_Parament>(publishHeroes, "Sprite_BG" + i);
            Holds<BuyButton_OpenWin>(publishHeroes, "Sprite_BG" + i + "/BuyButton");
        }
        Holds<Button_ParaIDs>(show.F_Friends.GetComponentInChildren<Friends_SetParament>().Ref_ItemCell.transform, "F_Friend");
        // The hero screen: each tab's main list sits in the tab's list, where HeroConfig puts it back
        // after the extension, which is closed with its close tabs until a row opens it
        config.List_Heros_Main.SetParent(config.List_Heros, false);
        config.List_Soldiers_Main.SetParent(config.List_Soldiers, false);
        config.List_Equips_Main.SetParent(config.List_Equips, false);
        config.List_Extend.gameObject.SetActive(false);
        config.Label_Soldiers_Close.gameObject.SetActive(false);
        config.Label_Equips_Close.gameObject.SetActive(false);
        config.TouchObstacle.gameObject.SetActive(false);
        // its buttons: the tabs and the extension's close tabs; on a hero row the icon
        // opens its info, the ability marks its ability panel, the soldier slots and the treasure the
        // lists beside it; a soldier row's icon opens its info; a treasure row's star adds it to the
        // favourites
        Holds<Button>(config.Label_Heros, "").onClick.AddListener(() => config.fn_ClickCurrentLabel(1));
        Holds<Button>(config.Label_Soldiers, "").onClick.AddListener(() => config.fn_ClickCurrentLabel(2));
        Holds<Button>(config.Label_Equips, "").onClick.AddListener(() => config.fn_ClickCurrentLabel(3));
        Holds<Button>(config.Label_Soldiers_Close, "").onClick.AddListener(config.IE_fn_CloseExtend);
        Holds<Button>(config.Label_Equips_Close, "").onClick.AddListener(config.IE_fn_CloseExtend);
        Item_Parament heroItem = heroRow.GetComponent<Item_Parament>();
        heroRow.Find("Sprite_BG/Sprite_Icon").GetComponent<Button>().onClick.AddListener(heroItem.Click_OpenHeroInfo);
        Holds<Button>(heroRow, "Abilitys").onClick.AddListener(heroItem.Click_OpenHeroAbility);
        heroRow.Find("Soldiers_Bottom").GetComponent<Button>().onClick.AddListener(() => config.Click_OpenExtend(true));
        heroRow.Find("Equip/Equip_Icon").GetComponent<Button>().onClick.AddListener(() => config.Click_OpenExtend(false));
        soldierRow.Find("Sprite_Icon").GetComponent<Button>().onClick.AddListener(soldierRow.GetComponent<Item_Parament>().Click_OpenSoldierInfo);
        Holds<Button>(equipRow, "btn_Favorite").onClick.AddListener(equipRow.GetComponent<Item_Parament>().Click_AddFavoriteEquip);
        // the favourites bar: a slot for each favourite of the highest player level (30)
        for (int i = 0; i < 30; i++)
            Child(config.List_Equips.Find("SplitLine/Favorites").gameObject, "Slot" + i).AddComponent<Image>();
        // dismissal: a button opens the list, a row asks, the question's confirm dismisses and closes
        Holds<Button>(Child(dismiss.gameObject, "Button_OpenList").transform, "").onClick.AddListener(dismiss.Click_OpenDismissListWindow);
        Holds<Button>(Child(dismiss.DismissList, "Button_Close").transform, "").onClick.AddListener(() => dismiss.DismissList.SetActive(false));
        Transform dismissRow = dismiss.dis_SetPara.Ref_ItemCell.transform;
        Holds<Button>(dismissRow, "").onClick.AddListener(dismissRow.GetComponent<Item_Parament>().Click_OpenAskHeroDismiss);
        Button dismissOk = Holds<Button>(Child(dismiss.DismissAskWindow, "Button_Ok").transform, "");
        dismissOk.onClick.AddListener(dismiss.Click_DismissHero);
        dismissOk.onClick.AddListener(() => dismiss.DismissAskWindow.SetActive(false));
        Holds<Button>(Child(dismiss.DismissAskWindow, "Button_Cancel").transform, "").onClick.AddListener(() => dismiss.DismissAskWindow.SetActive(false));
        // the ability panel: its close and wash buttons, and the confirm and cancel of its two questions
        Holds<Button>(Child(ability.gameObject, "Button_Close").transform, "").onClick.AddListener(ability.Click_CloseAbilityPanel);
        Holds<Button>(Child(ability.gameObject, "Button_Reset").transform, "").onClick.AddListener(ability.Click_OpenResetAbility);
        Holds<Button>(ability.Black_AddAbility.transform, "Frame/Bottom/Button_Ok").onClick.AddListener(ability.Click_EnterAddAbility);
        Holds<Button>(ability.Black_AddAbility.transform, "Frame/Bottom/Button_Cancel").onClick.AddListener(() => ability.Black_AddAbility.SetActive(false));
        Holds<Button>(ability.Black_EnterResetAbility.transform, "Frame/Bottom/Button_Ok").onClick.AddListener(ability.Click_EnterResetAbility);
        Holds<Button>(ability.Black_EnterResetAbility.transform, "Frame/Bottom/Button_Cancel").onClick.AddListener(() => ability.Black_EnterResetAbility.SetActive(false));
        // Friends: the add-by-name and add-by-number buttons beside their boxes, the chat's send
        // button, a request row's accept and refuse, the unfriend question's confirm and cancel
        SendTalks_Friend friends = show.F_Friends.GetComponent<SendTalks_Friend>();
        Holds<Button>(Child(show.F_Friends, "Button_AddByName").transform, "").onClick.AddListener(friends.click_reqAddFriend_byName);
        Holds<Button>(Child(show.F_Friends, "Button_AddByDBID").transform, "").onClick.AddListener(friends.click_reqAddFriend_byID);
        friends.sendButton.onClick.AddListener(friends.click_SendSelfTalk);
        Button_ParaIDs request = friends.AddFriendList_Script.Ref_ItemCell.GetComponent<Button_ParaIDs>();
        Holds<Button>(Child(request.gameObject, "Button_Yes").transform, "").onClick.AddListener(() => request.click_replyAddFriend_Yes(1));
        Holds<Button>(Child(request.gameObject, "Button_No").transform, "").onClick.AddListener(() => request.click_replyAddFriend_Yes(0));
        friends.BreakTip.transform.SetParent(friends.BreakWindow.transform); // the question sits in its window
        Button breakOk = Holds<Button>(Child(friends.BreakWindow, "Button_Ok").transform, "");
        breakOk.onClick.AddListener(menu.Click_BreakFriend);
        breakOk.onClick.AddListener(() => friends.BreakWindow.SetActive(false));
        Holds<Button>(Child(friends.BreakWindow, "Button_Cancel").transform, "").onClick.AddListener(() => friends.BreakWindow.SetActive(false));
        // the small menu's buttons, at the places its modes show (SmallMenu.fn_SetMenuMode): 0 the
        // player's profile, 2 add as friend, 5 watch the battle (modes 1 and 7), and 1 chat, 3
        // challenge, 8 unfriend. Mode 5 is the one that shows a friend's buttons (modes 0 and 4 show
        // only 0 and 2, as mode 1 for a stranger), so a friend row opens it; a ranking row, with the
        // player's battle state, opens mode 7; a hall-of-fame row mode 1.
        menu.ButtonArray[0].gameObject.AddComponent<Button>().onClick.AddListener(menu.Click_ViewPlayerInfo);
        menu.ButtonArray[1].gameObject.AddComponent<Button>().onClick.AddListener(menu.Click_OpenFriendTalk);
        menu.ButtonArray[2].gameObject.AddComponent<Button>().onClick.AddListener(menu.Click_reqAddFriend_byID);
        menu.ButtonArray[3].gameObject.AddComponent<Button>().onClick.AddListener(menu.Click_ChallengeFriend);
        menu.ButtonArray[5].gameObject.AddComponent<Button>().onClick.AddListener(menu.Click_reqBattleWatch);
        menu.ButtonArray[8].gameObject.AddComponent<Button>().onClick.AddListener(menu.Click_OpenBreakWindow);
        friends.FriendList_Script.Ref_ItemCell.transform.Find("F_Friend").GetComponent<Button>().onClick.AddListener(() => menu.Click_OpenMenu(5));
        foreach (CopyItem.Root_SetParament ranking in new CopyItem.Root_SetParament[] { match.List_DF.GetComponentInChildren<MatchListTop_SetParament>(),
            match.List_HY.GetComponentInChildren<MatchListMonth_SetParament>() })
            Holds<Button>(ranking.Ref_ItemCell.transform, "").onClick.AddListener(() => menu.Click_OpenMenu(7));
        Holds<Button>(recordTabs.List_Scrooll_LastWeek.GetComponent<LastWeekList_SetParament>().Ref_ItemCell.transform, "").onClick.AddListener(() => menu.Click_OpenMenu(1));
        Holds<Button>(recordTabs.List_Scrooll_Champion.GetComponent<ChampionList_SetParament>().Ref_ItemCell.transform, "").onClick.AddListener(() => menu.Click_OpenMenu(1));
        // the profile: the player's own card from the info bar, the rename button and the rename
        // panel's confirm and close
        PlayerInfo profile = show.N_PlayerData.GetComponent<PlayerInfo>();
        // (the blank boxes made for the rename and chat fields go: each field names its panel's box, below)
        Object.Destroy(profile.inputField_Rename.gameObject);
        Object.Destroy(friends.InputText.gameObject);
        Holds<Button>(show.IF_PlayerInfo.transform, "").onClick.AddListener(profile.Click_ViewSelfPlayerInfo);
        Holds<Button>(profile.ModifButton.transform, "").onClick.AddListener(profile.Click_OpenModifNamePanel);
        Holds<Button>(Child(profile.Black_ModifName.transform.Find("Frame").gameObject, "Button_Ok").transform, "").onClick.AddListener(profile.Click_ModifName);
        Holds<Button>(Child(profile.Black_ModifName.transform.Find("Frame").gameObject, "Button_Close").transform, "").onClick.AddListener(() => profile.Black_ModifName.SetActive(false));
        // the court: its three frame buttons and the frames' close (which opens the next queued
        // notice); its badge on the court's road sign; a reward row's and a quest row's
        // claim button; a mail row's open button; the mail popup's claim, delete and close
        C_CourtMain court = show.C_Court.GetComponent<C_CourtMain>();
        court.Icon_CourtCorn.transform.SetParent(show.CityScript.ButtonArray[0]);
        Holds<Button>(Child(show.C_Court, "Button_LingShang").transform, "").onClick.AddListener(() => court.Click_OpenFrame(1));
        Holds<Button>(Child(show.C_Court, "Button_ZhengWu").transform, "").onClick.AddListener(() => court.Click_OpenFrame(2));
        Holds<Button>(Child(show.C_Court, "Button_Mail").transform, "").onClick.AddListener(() => court.Click_OpenFrame(3));
        Button closeFrames = Holds<Button>(Child(courtFrames.gameObject, "Button_Close").transform, "");
        closeFrames.onClick.AddListener(court.fn_CloseFrame);
        closeFrames.onClick.AddListener(show.Click_NextTipsInfo);
        Holds<Button>(Child(zhengWu.gameObject, "Label_Quests").transform, "").onClick.AddListener(() => zhengWu.Click_Label(0));
        Transform rewardRow = courtFrames.GetComponentInChildren<ZhengWu1_SetParament>().Ref_ItemCell.transform;
        Holds<Button>(Child(rewardRow.gameObject, "Button_LingQu").transform, "").onClick.AddListener(rewardRow.GetComponent<Item_Parament>().Click_LingShang);
        Transform questRow = courtFrames.GetComponentInChildren<ZhengWu2_SetParament>().Ref_ItemCell.transform;
        Holds<Button>(Child(questRow.gameObject, "Button_LingQu").transform, "").onClick.AddListener(questRow.GetComponent<Item_Parament>().Click_QuestAward);
        Transform mailRow = courtFrames.GetComponentInChildren<Mail_SetParament>().Ref_ItemCell.transform;
        Holds<Button>(Child(mailRow.gameObject, "Button_OpenMail").transform, "").onClick.AddListener(mailRow.GetComponent<Item_Parament>().Click_OpenMail);
        Holds<Button>(court.Black_MailAward, "Frame/Button_Receive").onClick.AddListener(court.Click_ReceiveMail);
        Holds<Button>(court.Black_MailAward, "Frame/Button_Delete").onClick.AddListener(court.Click_DeleteOpendMail);
        Holds<Button>(court.Black_MailAward, "Frame/Button_Close").onClick.AddListener(() => court.Black_MailAward.gameObject.SetActive(false));
        // the main quest line on the canvas: its label opens and shuts, the talk leads to the quest's
        // card, which a tap closes; the ladder award frames close on their buttons
        MainQuest mainQuest = Child(canvas, "MainQuest").AddComponent<MainQuest>();
        mainQuest.Black_MainQuest.gameObject.SetActive(false);
        mainQuest.Black_MiYue.gameObject.SetActive(false);
        Holds<Button>(mainQuest.Rect_Lab, "").onClick.AddListener(mainQuest.Click_OnOffLab);
        Button talkDone = Holds<Button>(mainQuest.Black_MiYue, "");
        talkDone.onClick.AddListener(() => mainQuest.Black_MiYue.gameObject.SetActive(false));
        talkDone.onClick.AddListener(mainQuest.Click_ShowMainQuest);
        Holds<Button>(mainQuest.Black_MainQuest, "").onClick.AddListener(() => mainQuest.Black_MainQuest.gameObject.SetActive(false));
        Holds<Button>(awards.Black_MatchAward_Copper, "Frame/Button_Ok").onClick.AddListener(awards.Click_CloseAndCheckNextAward);
        Holds<Button>(awards.Black_MatchAward_Item, "Frame/Button_Ok").onClick.AddListener(awards.Click_CloseAndCheckNextAward);
        // poetry: a row's combine and translate buttons; each frame's amount slider, steps, confirm and
        // close; the translate frame's list of target types
        Transform poetryRow = poetrys.Ref_ItemCell.transform;
        Holds<Button>(Child(poetryRow.gameObject, "ButtonCombine").transform, "").onClick.AddListener(poetryRow.GetComponent<Item_Parament>().Click_OpenPoetryCombineFrame);
        Holds<Button>(Child(poetryRow.gameObject, "ButtonTrans").transform, "").onClick.AddListener(poetryRow.GetComponent<Item_Parament>().Click_OpenPoetryTransFrame);
        PoetryCombine combine = poetrys.poetryCombineScritp;
        combine.slider.onValueChanged.AddListener(v => combine.Drag_Slider());
        Holds<Button>(Child(combine.gameObject, "Button_Add").transform, "").onClick.AddListener(() => combine.Click_AddMoney(1));
        Holds<Button>(Child(combine.gameObject, "Button_Sub").transform, "").onClick.AddListener(() => combine.Click_AddMoney(-1));
        Holds<Button>(Child(combine.gameObject, "Button_Ok").transform, "").onClick.AddListener(combine.Click_SendOK);
        Holds<Button>(Child(combine.gameObject, "Button_Close").transform, "").onClick.AddListener(() => combine.gameObject.SetActive(false));
        trans.slider.onValueChanged.AddListener(v => trans.Drag_Slider());
        Holds<Button>(Child(trans.gameObject, "Button_Add").transform, "").onClick.AddListener(() => trans.Click_AddMoney(1));
        Holds<Button>(Child(trans.gameObject, "Button_Sub").transform, "").onClick.AddListener(() => trans.Click_AddMoney(-1));
        Holds<Button>(Child(trans.gameObject, "Button_DownList").transform, "").onClick.AddListener(trans.Click_OpenDownList);
        Holds<Button>(Child(trans.gameObject, "Button_Ok").transform, "").onClick.AddListener(trans.Click_SendOK);
        Holds<Button>(Child(trans.gameObject, "Button_Close").transform, "").onClick.AddListener(() => trans.gameObject.SetActive(false));
        for (int i = 1; i < 10; i++)
            Holds<Button>(trans.TransItem_Scroll.GetChild(i), "").onClick.AddListener(trans.TransItem_Scroll.GetChild(i).GetComponent<Item_Parament>().Click_SelectPoetryItem);
        // the ladder screen's ranking tabs and five-win box; the 1v1 screen's ranking list
        Holds<Button>(match.Lab_DF.transform, "").onClick.AddListener(() => match.Click_SwitchList(1));
        Holds<Button>(match.Lab_HY.transform, "").onClick.AddListener(() => match.Click_SwitchList(2));
        Holds<Button>(match.Parent_5WinBox, "5WinAwardBox/Button_5WinAwardBox").onClick.AddListener(match.Click_reqLadderStarRewards);
        show.J_Match.GetComponent<OneVsOneMain>().RankListPanel.transform.Find("List_Scrooll").gameObject.AddComponent<ChallengeRank_SetParament>();
        // the record panel's tabs and the encyclopedia's
        Holds<Button>(recordTabs.Label_Record, "").onClick.AddListener(() => recordTabs.fn_ClickCurrentLabel(1));
        Holds<Button>(recordTabs.Label_LastWeek, "").onClick.AddListener(() => recordTabs.fn_ClickCurrentLabel(2));
        Holds<Button>(recordTabs.Label_Champion, "").onClick.AddListener(() => recordTabs.fn_ClickCurrentLabel(3));
        for (int i = 0; i < 3; i++)
        {
            int page = i + 1;
            Holds<Button>(show.ZJ_Script.LableArray[i], "").onClick.AddListener(() => show.ZJ_Script.fn_MoveZhuJian(page));
        }
        // the betting window holds its texts, arrow and amount slider, with the amount's steps of 10
        // and its close button
        foreach (Component part in new Component[] { bets.Text_Country1, bets.Text_Country2, bets.Text_City, bets.Text_BetMoney, bets.Text_MaxNum, bets.GreenArrow, bets.slider, bets.InputText })
            part.transform.SetParent(bets.BetWindow.transform);
        bets.slider.onValueChanged.AddListener(v => bets.Drag_Slider());
        Holds<Button>(Child(bets.BetWindow, "Button_Add").transform, "").onClick.AddListener(() => bets.Click_AddMoney(1));
        Holds<Button>(Child(bets.BetWindow, "Button_Sub").transform, "").onClick.AddListener(() => bets.Click_AddMoney(-10));
        Holds<Button>(Child(bets.BetWindow, "Button_Close").transform, "").onClick.AddListener(() => bets.BetWindow.SetActive(false));
        show.TransCopperScript.gameObject.SetActive(false);
        canvas.GetComponentInChildren<heroPublish>().Panel_HeroPublish.gameObject.SetActive(false);
        // the settings, the country choice and the tips and help frames open only when asked for
        show.O_Setting.SetActive(false);
        show.Panel_SelectCountry.SetActive(false);
        cam.GetComponent<RandomMap>().Panel_Frame_Tips.gameObject.SetActive(false);
        cam.GetComponent<RandomMap>().Panel_Frame_Help.gameObject.SetActive(false);
        show.SoldierHierarchy.SetActive(false); // the soldier preview shows only while a soldier is viewed
        // the challenge, unfriend, rename and mail popups open only when asked for; the exp bar holds 100
        show.F_Friends.GetComponent<ChallengeFriend>().EnterPanel.gameObject.SetActive(false);
        show.J_Match.GetComponent<OneVsOneMain>().EnterPanel.gameObject.SetActive(false);
        // the 1v1 screen: the create button's label holds the entry cost; the new-challenge frame (four
        // slogan toggles) opens when asked for; a challenge row's button challenges or watches its player
        OneVsOneMain oneVsOne = show.J_Match.GetComponent<OneVsOneMain>();
        oneVsOne.Button_Create.transform.Find("Text_Num").GetComponent<Text>().text = "100";
        for (int i = 0; i < 4; i++)
        {
            int slogan = i;
            Toggle toggle = Child(oneVsOne.Black_OpenCreate1V1.transform.Find("Frame/BottomFrame/Slogans").gameObject, "Slogan" + i).AddComponent<Toggle>();
            toggle.transform.Find("Label");
            toggle.onValueChanged.AddListener(on => oneVsOne.Click_SelectSlogans(slogan));
        }
        oneVsOne.Black_OpenCreate1V1.SetActive(false);
        // each tab's parts sit in its panel: the ladder's score, rank, rewards and lists, the 1v1's own
        foreach (Component part in new Component[] { match.Parent_CopperAward, match.Parent_5WinBox, match.WeekIconsParent, match.MonthIconsParent,
            match.Text_ScoreWeek, match.Text_ScoreMoon, match.Text_WorldRank_Week, match.Text_WorldRank_Moon, match.Text_ComboWin,
            match.Text_ComboWinMax, match.Rank5Icon_Group, match.Slider_LevelScore, match.Text_CurAndMax_QY, match.Lab_HY, match.Lab_DF, match.List_HY, match.List_DF })
            part.transform.SetParent(match.Panel_QY);
        foreach (Component part in new Component[] { oneVsOne.Main1V1Panel, oneVsOne.ClgListPanel.transform, oneVsOne.RankListPanel.transform,
            oneVsOne.Lab_Clg, oneVsOne.Lab_Rnk, oneVsOne.Button_Create.transform, oneVsOne.Button_Cancel.transform })
            part.transform.SetParent(match.Panel_1V1);
        // the match screen's buttons: the ladder and 1v1 tabs, start and cancel a ladder match, the 1v1
        // challenge's create, confirm and withdraw, the answers to a challenge, and the watch wait's cancel
        MatchOpponent matching = show.J_Match.GetComponent<MatchOpponent>();
        match.LabButton_QY.onClick.AddListener(() => match.Click_SwitchPanel(1));
        match.LabButton_1V1.onClick.AddListener(() => match.Click_SwitchPanel(2));
        Holds<Button>(match.StartButton.transform, "").onClick.AddListener(matching.Click_StartMatch);
        matching.Btn_Cancel.transform.SetParent(matching.Black_MatchOpp.transform);
        matching.Btn_Cancel.onClick.AddListener(matching.Click_CancelMatch);
        // the rules frame opens on its button (and at a rule hour), closes on its own, and starts closed
        match.ButtonRuler.AddComponent<Button>().onClick.AddListener(() => match.Black_Frame_Ruler.SetActive(true));
        Child(match.Black_Frame_Ruler, "Button_Close").AddComponent<Button>().onClick.AddListener(() => match.Black_Frame_Ruler.SetActive(false));
        match.Black_Frame_Ruler.SetActive(false);
        Holds<Button>(oneVsOne.Lab_Clg.transform, "").onClick.AddListener(() => oneVsOne.Click_SwitchList(1));
        Holds<Button>(oneVsOne.Lab_Rnk.transform, "").onClick.AddListener(() => oneVsOne.Click_SwitchList(2));
        Holds<Button>(oneVsOne.Button_Create.transform, "").onClick.AddListener(oneVsOne.Click_CreateChallenge_Frame);
        Holds<Button>(oneVsOne.Black_OpenCreate1V1.transform, "Frame/Button_Ok").onClick.AddListener(oneVsOne.Click_CreateChallenge);
        Holds<Button>(oneVsOne.Black_OpenCreate1V1.transform, "Frame/Button_Close").onClick.AddListener(() => oneVsOne.Black_OpenCreate1V1.SetActive(false));
        Holds<Button>(oneVsOne.Button_Cancel.transform, "").onClick.AddListener(oneVsOne.Click_RemovelChallenge);
        Holds<Button>(oneVsOne.EnterPanel, "Frame/Bottom_Red/Button_Ok").onClick.AddListener(oneVsOne.Click_AcceptChallenge);
        Holds<Button>(oneVsOne.EnterPanel, "Frame/Bottom_Red/Button_Not").onClick.AddListener(oneVsOne.Click_ReqNot);
        Holds<Button>(oneVsOne.EnterPanel, "Frame/Bottom_Red/Button_Cancel").onClick.AddListener(oneVsOne.Click_ReqCancel);
        Holds<Button>(oneVsOne.EnterPanel, "Frame/Bottom_Red/Button_Close").onClick.AddListener(oneVsOne.Click_OkAndClose);
        Holds<Button>(show.Black_WaitWatch.transform, "Button_Cancel").onClick.AddListener(show.Click_CancelWatchBattle);
        GameObject clgRow = oneVsOne.ClgListPanel.transform.Find("List_Scrooll").gameObject.AddComponent<Challenge_SetParament>().Ref_ItemCell;
        clgRow.transform.Find("Image_Center/Button_Clg").gameObject.AddComponent<Button>().onClick.AddListener(clgRow.AddComponent<Button_ParaIDs>().Click_Req1V1Challenge);
        show.F_Friends.GetComponent<SendTalks_Friend>().BreakWindow.SetActive(false);
        show.N_PlayerData.GetComponent<PlayerInfo>().Black_ModifName.SetActive(false);
        show.N_PlayerData.transform.Find("Bottom/Slider_Exp").GetComponent<Slider>().maxValue = 100;
        show.C_Court.GetComponent<C_CourtMain>().Black_MailAward.gameObject.SetActive(false);
        courtFrames.gameObject.SetActive(false); // the court's frames open on its buttons
        show.E_Guide.SetActive(false); // the encyclopedia and the poetry frames open only when asked for
        poetrys.poetryCombineScritp.gameObject.SetActive(false);
        poetrys.poetryTransScript.gameObject.SetActive(false);
        awards.Black_MatchAward_Copper.gameObject.SetActive(false); // a ladder award opens when one arrives
        awards.Black_MatchAward_Item.gameObject.SetActive(false);
        bets.BetWindow.SetActive(false);
        // every screen but the main city, and every popup and overlay, is closed at start; the shop
        // and the poetry scroll stay open, as UI_ShowMode.Start finds their lists among active children;
        // so does the PVE panel beside the main city, which the game only ever reopens
        foreach (GameObject screen in new[] { show.B_HeroSetting, show.C_Court, show.D_Home, show.F_Friends,
            show.H_Encounter, show.I_Contend, show.J_Match, show.K_HeroData, show.L_SoldierData, show.N_PlayerData,
            show.Q_EquipData, show.P_KeXiangJu, show.M_Map, show.Panel_RandomMap, show.M_MapExpedition,
            show.Black_EntryIllusory, show.Black_WaitWatch, show.Panel_GoBack_Tut, show.GuideFrame,
            show.TextFrame_Ask, show.TextFrame_AskOk, show.HandRect.gameObject, show.BT_GoBack, ability.Black_AddAbility,
            ability.Black_EnterResetAbility, show.J_Match.GetComponent<MatchOpponent>().Black_MatchOpp, match.Panel_AddScore.gameObject })
            screen.SetActive(false);
        show.UI_BlackFade.alpha = 0; // the fade is clear and closed until a switch fades
        show.UI_BlackFade.gameObject.SetActive(false);
        // the dismissal question's texts sit in its window, the no-one tip in the list
        dismiss.Text_Content.transform.SetParent(dismiss.DismissAskWindow.transform);
        dismiss.Text_MoneyNum.transform.SetParent(dismiss.DismissAskWindow.transform);
        dismiss.Sprite_BG.SetParent(dismiss.DismissAskWindow.transform);
        dismiss.Text_NoBodyTips.transform.SetParent(dismiss.DismissList.transform);
        dismiss.dis_SetPara.transform.SetParent(dismiss.DismissList.transform);
        // references the scene gives: the guide's buy frame is the buy dialog's panel; one box each for
        // the rename and the friend chat
        show.Frame_Buy = buy.Frame_Buy.parent.gameObject;
        PlayerInfo info = show.N_PlayerData.GetComponent<PlayerInfo>();
        info.inputField_Rename = info.Black_ModifName.transform.Find("Frame/Input_FindbyName/InputField").GetComponent<InputField>();
        SendTalks_Friend talks = show.F_Friends.GetComponent<SendTalks_Friend>();
        talks.InputText = talks.inputTalk;
        // the chat's lines scroll in a view of their own, as the lists do
        GameObject talksView = Child(show.F_Friends, "TalksView");
        talksView.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 600);
        talks.TalksScrooll_Parent.SetParent(talksView.transform);
        talksView.AddComponent<ScrollRect>().content = talks.TalksScrooll_Parent;
        talks.Ref_TalkItem_me.gameObject.SetActive(false); // the bubble templates start closed, as the row templates do
        talks.Ref_TalkItem_opp.gameObject.SetActive(false);
        System.Array.Resize(ref general.EquipIcon, 42); // a treasure icon for each row of the treasure table
        // The main city: each road sign enters its scene (the last the settings), the bottom button
        // shows or hides the signs, the back button goes back, the lock over the arena is not open
        // yet; the side list slides in from the right, the message bar expands on a tap
        Drag_City city = show.CityScript;
        for (int i = 0; i < city.ButtonArray.Length; i++)
        {
            int sign = i;
            city.ButtonArray[i].gameObject.AddComponent<Button>().onClick.AddListener(() => city.fn_ClickMainButton(sign));
        }
        Text signsText = show.BT_MainButtonShow.transform.Find("Text").GetComponent<Text>();
        signsText.text = "隐藏路标"; // the signs start shown (Drag_City.Button_OnOff), as a tap's label then says
        show.BT_MainButtonShow.AddComponent<Button>().onClick.AddListener(() => city.fn_ShowAllButtons(signsText));
        show.BT_GoBack.AddComponent<Button>().onClick.AddListener(show.fn_GoBack_Tut);
        city.ArenaLock.AddComponent<Button>().onClick.AddListener(show.Click_NoAction);
        show.IF_HeroSetting.AddComponent<Button>().onClick.AddListener(() => show.Click_SwitchUIScene(7));
        show.BT_Friend.AddComponent<Button>().onClick.AddListener(() => show.Click_SwitchUIScene(9));
        // the main city's encyclopedia and encounter buttons
        Child(show.A_MainCity, "Button_Guide").AddComponent<Button>().onClick.AddListener(() => show.Click_SwitchUIScene(8));
        Child(show.A_MainCity, "Button_Encounter").AddComponent<Button>().onClick.AddListener(() => show.Click_SwitchUIScene(10));
        Button_ExpandList expand = Child(show.A_MainCity, "Button_ExpandList").AddComponent<Button_ExpandList>();
        expand.SoundScript = sound;
        expand.ChallengeButton.gameObject.AddComponent<Button>().onClick.AddListener(() => show.fn_GoBack_PVE()); // back to the city with the PVE panel
        foreach (Transform t in new Transform[] { expand.ListFrame, expand.CourtButtons, expand.Shelter_Rect.transform })
            t.SetParent(show.A_MainCity.transform);
        expand.ListFrame.anchoredPosition = new Vector2(720, 0);
        expand.ListFrame.gameObject.SetActive(false);
        expand.Shelter_Rect.SetActive(false);
        Child(show.A_MainCity, "MessageBar").AddComponent<MessageBar>().AllMessage.SetActive(false);
        // the tutorial's leave question: leave goes back, cancel returns to the tutorial map
        Holds<Button>(show.Panel_GoBack_Tut.transform, "Button_OK").onClick.AddListener(show.fn_GoBack);
        Button_GoBack stay = Holds<Button_GoBack>(show.Panel_GoBack_Tut.transform, "Button_Cancel");
        Object.DestroyImmediate(stay.CurPanel);
        Object.DestroyImmediate(stay.NewPanel);
        stay.CurPanel = show.Panel_GoBack_Tut;
        stay.NewPanel = show.Panel_RandomMap;
        // the tips and help frames close with their button; closing a tip opens the next queued notice
        Button closeTips = Holds<Button>(map.Panel_Frame_Tips, "Frame/Button_Close");
        closeTips.onClick.AddListener(map.Click_CloseAllPanel);
        closeTips.onClick.AddListener(show.Click_NextTipsInfo);
        Holds<Button>(map.Panel_Frame_Help, "Frame/Button_Close").onClick.AddListener(map.Click_CloseAllPanel);
        // each screen's help button opens its help page
        MatchScript matchScreen = show.J_Match.GetComponent<MatchScript>();
        Holds<Button>(show.D_Home.transform, "Button_Help").onClick.AddListener(show.Click_OpenHelp_Find);
        Holds<Button>(matchScreen.Panel_QY, "Button_Help").onClick.AddListener(show.Click_OpenHelp_Match);
        Holds<Button>(matchScreen.Panel_1V1, "Button_Help").onClick.AddListener(show.Click_OpenHelp_1V1);
        Holds<Button>(show.M_MapExpedition.transform, "Button_Help").onClick.AddListener(show.Click_OpenHelp_Expedition);
        Holds<Button>(show.Panel_Pve.transform, "Button_Help").onClick.AddListener(show.Click_OpenHelp_PVE);
        Holds<Button>(show.Panel_Pve.transform, "Button_Soldiers/Button_Help").onClick.AddListener(show.Click_OpenHelp_UnlockSoldier);
        Holds<Button>(show.N_PlayerData.transform, "Button_Help").onClick.AddListener(show.Click_OpenHelp_PlayerLevel);
        Holds<Button>(show.K_HeroData.transform, "Button_Help").onClick.AddListener(show.Click_OpenHelp_LevelUp);
        // the country choice: the ask frame's button opens it, a state's button picks it, enter sends it
        Holds<Button>(show.TextFrame_Ask.transform, "Button_OK").onClick.AddListener(show.Click_AskSelectState);
        Z_SelectCountry countries = show.Panel_SelectCountry.GetComponent<Z_SelectCountry>();
        for (int state = 1; state <= 7; state++)
        {
            int picked = state;
            GameObject flag = Child(countries.SelectCountryParent.gameObject, "Country" + state);
            flag.AddComponent<Image>();
            flag.AddComponent<Button>().onClick.AddListener(() => countries.Click_SelectCountry(picked));
        }
        countries.EnterButton.onClick.AddListener(countries.Click_Enter);
        // home: a search by hero or treasure, copper or gold; a tap on the waiting picture skips the
        // music; the search screen holds the door's and the box's groups (each picture with its open
        // button) and the result's view and close buttons; the rest button, the music panel, the plaque
        for (int mode = 1; mode <= 4; mode++)
        {
            int visit = mode;
            RectTransform panel = mode <= 2 ? finding.Panel_FindHero : finding.Panel_FindEquip;
            Holds<Button>(panel, mode % 2 == 1 ? "Button_Copper" : "Button_Gold").onClick.AddListener(() => finding.Click_Finding(visit));
        }
        finding.Toggle_Quickly.onValueChanged.AddListener(v => finding.Click_ToggleQuicklyFind());
        foreach (Component part in new Component[] { finding.Frame_Finding.transform, finding.IconsShowBottom, finding.Text_MoreFind.transform,
            finding.Img_Finding.transform, finding.DoorUIGroup.transform, finding.BoxUIGroup.transform, finding.LastButtons.transform,
            finding.LastResult.transform, finding.Text_Title, finding.Text_MaxFindRange })
            part.transform.SetParent(finding.Plane_Finding.transform);
        finding.DoorScript.transform.SetParent(finding.DoorUIGroup.transform);
        finding.BoxScript.transform.SetParent(finding.BoxUIGroup.transform);
        finding.DoorHierarchy.SetActive(false); // the door and box show, and are filmed, only in a search
        finding.BoxHierarchy.SetActive(false);
        finding.RenderCamera.SetActive(false);
        finding.Img_Finding.AddComponent<Button>().onClick.AddListener(finding.Click_WaitingEnd);
        Holds<Button>(finding.DoorUIGroup.transform, "Button_Open").onClick.AddListener(finding.DoorScript.Click_Button_KnockDoor);
        Holds<Button>(finding.BoxUIGroup.transform, "Button_Open").onClick.AddListener(finding.BoxScript.Click_Button_OpenBox);
        Child(finding.LastButtons, "Button_View").AddComponent<Button>().onClick.AddListener(finding.Click_OpenHeroSetting);
        Child(finding.LastButtons, "Button_Close").AddComponent<Button>().onClick.AddListener(finding.Click_Close);
        Sleep rest = cam.GetComponent<Sleep>();
        rest.Button_Sleep.onClick.AddListener(rest.Click_EnterSleep);
        rest.BlackFade.gameObject.SetActive(false);
        rest.Text_Sleep.SetActive(false);
        rest.ADV.SetActive(false);
        finding.Button_BGM.AddComponent<Button>().onClick.AddListener(finding.Click_OpenBGM);
        Holds<Button>(finding.Panel_BGM.transform, "Button_Back").onClick.AddListener(finding.Click_Goback_BGMtoFind);
        finding.Panel_Scroll.SetParent(finding.Panel_BGM.transform);
        // the home's music rows, the fourth the home's own (the music the home opens with)
        AudioClip[] tracks = { sound.BG_City, sound.BG_Court, sound.BG_Shop, sound.BG_Home, sound.BG_Arena, sound.BG_Map, sound.BG_Tut, sound.BG_Encounter };
        for (int i = 0; i < tracks.Length; i++)
        {
            AudioClip track = tracks[i];
            int row = i + 1;
            Button play = Child(finding.Panel_Scroll.gameObject, "Row" + row).AddComponent<Button>();
            play.onClick.AddListener(() => finding.Click_Play_BGM(track));
            play.onClick.AddListener(() => finding.Click_SetCurPlayBGMColor(row));
        }
        finding.Panel_BGM.SetActive(false);
        finding.inputField.onEndEdit.AddListener(v => finding.Click_InputPaiBian());
        // the shop's two tabs, a top-up row's buy button, the buy dialog's copper, gold and cancel
        // buttons and its poetry switch, the use-item dialog's buttons, a treasure row's use button
        tabs.Label_Shop.gameObject.AddComponent<Button>().onClick.AddListener(() => tabs.fn_ClickCurrentLabel(1));
        tabs.Label_Charge.gameObject.AddComponent<Button>().onClick.AddListener(() => tabs.fn_ClickCurrentLabel(2));
        Transform chargeRow = tabs.List_Charge.GetComponent<Charge_SetParament>().Ref_ItemCell.transform;
        Holds<Button>(chargeRow, "BuyButton").onClick.AddListener(chargeRow.GetComponent<Item_Parament>().Click_Charge);
        Holds<Button>(buy.Frame_Buy, "Bottom_Red/Button_Copper").onClick.AddListener(() => buy.click_BuyOK(0));
        Holds<Button>(buy.Frame_Buy, "Bottom_Red/Button_Gold").onClick.AddListener(() => buy.click_BuyOK(1));
        Holds<Button>(buy.Frame_Buy, "Bottom_Red/Button_Cancel").onClick.AddListener(() => buy.Frame_Buy.parent.gameObject.SetActive(false));
        buy.Toggle_UsePoetry.onValueChanged.AddListener(v => buy.Click_ToggleChange_UsePoetry());
        Holds<Button>(buy.Frame_UseItem, "Frame/Bottom/Button_Use").onClick.AddListener(buy.Click_UseItem);
        Holds<Button>(buy.Frame_UseItem, "Frame/Bottom/Button_Cancel").onClick.AddListener(() => buy.Frame_UseItem.gameObject.SetActive(false));
        Holds<Button>(equipRow, "UseButton").onClick.AddListener(equipRow.GetComponent<Item_Parament>().Click_UseItem);
        // the gold-to-copper window: the slider and the step buttons choose the gold, send exchanges it
        TransCopper exchange = show.TransCopperScript;
        exchange.slider.onValueChanged.AddListener(v => exchange.Drag_Slider());
        foreach (int step in new[] { -10, -1, 1, 10 })
            Child(exchange.gameObject, step < 0 ? "Button_Sub" + -step : "Button_Add" + step).AddComponent<Button>().onClick.AddListener(() => exchange.Click_AddMoney(step));
        Child(exchange.gameObject, "Button_Send").AddComponent<Button>().onClick.AddListener(exchange.Click_SendTranslateCopper);
        // the hero publish: its icon opens the panel, a hero's picture its info, the close button closes
        // it and opens the next queued notice
        heroPublish publish = canvas.GetComponentInChildren<heroPublish>();
        publish.HeroPublishIcon.AddComponent<Button>().onClick.AddListener(() => publish.fn_CheckHeroPublish(true));
        for (int i = 1; i <= 2; i++)
            Holds<Button>(publishHeroes, "Sprite_BG" + i).onClick.AddListener(publishHeroes.Find("Sprite_BG" + i).GetComponent<Item_Parament>().Click_OpenPublishHeroInfo);
        Holds<Button>(publish.Panel_HeroPublish, "Frame/Button_Close").onClick.AddListener(() => publish.Panel_HeroPublish.gameObject.SetActive(false));
        publish.Panel_HeroPublish.Find("Frame/Button_Close").GetComponent<Button>().onClick.AddListener(show.Click_NextTipsInfo);
        // the settings: the display toggles and the volume slider store the choice; the feedback box
        // drops what outgrows it and the send button sends it; log out and quit
        O_Setting setting = show.O_Setting.GetComponent<O_Setting>();
        Transform group = show.O_Setting.transform.Find("Frame/Bottom/Group1");
        group.Find("Toggle_ShowGrid").GetComponent<Toggle>().onValueChanged.AddListener(v => setting.Click_ToggleChange_Grid());
        group.Find("Toggle_ShowOutline").GetComponent<Toggle>().onValueChanged.AddListener(v => setting.Click_ToggleChange_Outline());
        group.Find("Toggle_ShowShadow").GetComponent<Toggle>().onValueChanged.AddListener(v => setting.Click_ToggleChange_Shadow());
        group.Find("Toggle_ShowView").GetComponent<Toggle>().onValueChanged.AddListener(v => setting.Click_ToggleChange_View());
        group.Find("Toggle_Shake").GetComponent<Toggle>().onValueChanged.AddListener(v => setting.Click_ToggleUseAttackShake());
        group.Find("Toggle_UseBlackFade").GetComponent<Toggle>().onValueChanged.AddListener(v => setting.Click_ToggleUseBlackFade());
        group.Find("Slider_Volume/Slider").GetComponent<Slider>().onValueChanged.AddListener(v => setting.Drag_SliderVolume());
        setting.InputField_Message.textComponent.rectTransform.sizeDelta = new Vector2(400, 120);
        setting.InputField_Message.onValueChanged.AddListener(v => setting.Input_StringLimit(true));
        Child(show.O_Setting, "Button_Send").AddComponent<Button>().onClick.AddListener(setting.Click_SendMessage);
        Holds<Button>(show.O_Setting.transform, "Frame/Bottom/Button_Logout").onClick.AddListener(setting.Click_GoBackLogin);
        Holds<Button>(show.O_Setting.transform, "Frame/Bottom/Button_Exit").onClick.AddListener(setting.Click_OpenGameExit);
        // each list's view is as tall as in the scene; its ScrollRect drags the list's content (the
        // first child beside the row template), and the list follows the content's moves; the row
        // templates wait, closed, outside the screens, as prefabs do
        Transform templates = new GameObject("Prefabs").transform;
        templates.gameObject.SetActive(false);
        foreach (CopyItem.Root_SetParament list in SceneManager.GetSceneByName("MainUI").GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<CopyItem.Root_SetParament>(true)))
        {
            list.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 800);
            Transform first = list.transform.GetChild(0);
            ScrollRect scroll = list.GetComponent<ScrollRect>();
            scroll.content = (RectTransform)(first == list.Ref_ItemCell.transform ? list.transform.GetChild(1) : first);
            scroll.onValueChanged.AddListener(v => list.fn_ScroollPos());
            list.Ref_ItemCell.transform.SetParent(templates);
        }
    }

    // The references between the game's own components that a scene holds: each empty field of a
    // component type of the game points at the scene's one component of that type, or at a new
    // object named after the field holding one (always so for the widgets a scene holds many of).
    static void Wire(string scene)
    {
        System.Collections.Generic.HashSet<Component> done = new System.Collections.Generic.HashSet<Component>();
        bool more = true;
        while (more)
        {
            more = false;
            foreach (GameObject root in SceneManager.GetSceneByName(scene).GetRootGameObjects())
                foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>())
                {
                    if (!done.Add(c) || c.GetType().Assembly != typeof(World).Assembly)
                        continue;
                    more = true;
                    foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                        if (typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract
                            && f.FieldType.Assembly == typeof(World).Assembly && (Object)f.GetValue(c) == null)
                            f.SetValue(c, (f.FieldType == typeof(LocalizationText) || f.FieldType == typeof(ClickScroollGuide) ? null : Find(scene, f.FieldType))
                                ?? Child(c.gameObject, f.Name).AddComponent(f.FieldType));
                }
        }
    }

    static Component Find(string scene, System.Type type)
    {
        foreach (GameObject root in SceneManager.GetSceneByName(scene).GetRootGameObjects())
            foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>())
                if (c.GetType() == type)
                    return c;
        return null;
    }

    // The row template of the scene's list of type L holds a T.
    static void Row<T, L>() where T : Component where L : CopyItem.Root_SetParament
    {
        ((L)Find("MainUI", typeof(L))).Ref_ItemCell.AddComponent<T>();
    }

    // The object at the path under a parent holds a T, as the scene or prefab has it.
    static T Holds<T>(Transform parent, string path) where T : Component
    {
        return (path.Length == 0 ? parent : parent.Find(path)).gameObject.AddComponent<T>();
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    // An icon of a row template that is dragged or dropped on: a button with its drag and drop modes.
    static void DragIcon(Transform icon, Icon_Drag.DragMode drag, Icon_Drag.DropMode drop)
    {
        icon.gameObject.AddComponent<Button>();
        Icon_Drag d = icon.gameObject.AddComponent<Icon_Drag>();
        d.dragMode = drag;
        d.dropMode = drop;
    }

    // A row template holding its row parameters and a buy button, as the scene's row prefabs do: the
    // rows are copies of it. What the button buys (Item_Parament.contentID): 1 a hero, 2 soldiers, 3 a treasure.
    static void BuyRow(CopyItem.Root_SetParament list, int contentID)
    {
        list.Ref_ItemCell.AddComponent<Item_Parament>().contentID = contentID;
        Child(list.Ref_ItemCell, "BuyButton_Both").AddComponent<BuyButton_OpenWin>();
    }

    // BattleLand: the battle manager, the two players, the map and music, the canvas and the line.
    static void BuildBattleLand()
    {
        GameObject manager = new GameObject("MainManager");
        MainManager main = manager.AddComponent<MainManager>();
        manager.AddComponent<BattleStatistics>();
        manager.AddComponent<IllusoryBattle>();
        manager.AddComponent<ExpeditionBattle>();
        // the illusory and expedition result panels, closed until a battle of theirs ends
        manager.GetComponent<IllusoryBattle>().GameEndIllusory_Black.gameObject.SetActive(false);
        manager.GetComponent<ExpeditionBattle>().GameEndIllusory_Black.name = "GameEndExpedition_Black";
        manager.GetComponent<ExpeditionBattle>().GameEndIllusory_Black.gameObject.SetActive(false);
        // each result panel's six remarks (flawless, last stand, swift, slayer, skill master, near miss)
        foreach (RectTransform panel in new[] { manager.GetComponent<IllusoryBattle>().GameEndIllusory_Black, manager.GetComponent<ExpeditionBattle>().GameEndIllusory_Black })
            for (int i = 0; i < 6; i++)
                Child(panel.Find("StatPanel/Remarks").gameObject, "Remark" + i).AddComponent<CanvasGroup>();
        PlayerScript p1 = new GameObject("Player1").AddComponent<PlayerScript>();
        PlayerScript p2 = new GameObject("Player2").AddComponent<PlayerScript>();
        new GameObject("BG_BGM").AddComponent<BG_BGM>();
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasScaler>();
        GameObject line = new GameObject("BattleLine");
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<ShakeCamera>();
        // the two sides face each other across the one battle line; the title plays over the canvas
        main.Player1 = p1;
        main.Player2 = p2;
        p1.oppScript = p2;
        p2.oppScript = p1;
        main.BattleLine = p1.BattleLine = p2.BattleLine = line.transform;
        main.GR = canvas.AddComponent<GraphicRaycaster>(); // the canvas's UI stops picks on the board
        main.TitleScript = Child(canvas, "BattleTitle").AddComponent<BattleTitle>();
        main.TitleScript.TalkCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.8f), new Keyframe(1, 1));
        main.TitleScript.Img_Offensive = new Sprite[] { new Sprite(), new Sprite() }; // who moves first, who second
        Child(canvas, "TutorialBattle").AddComponent<TutorialBattle>();
        // each tutorial text sits in its frame: the tip, the talk and the result
        TutorialBattle tutorial = canvas.GetComponentInChildren<TutorialBattle>();
        tutorial.Text_Tip.transform.SetParent(tutorial.TipFrame);
        tutorial.Text_Talk.transform.SetParent(tutorial.TalkFrame);
        tutorial.Text_Result.transform.SetParent(tutorial.ResultFrame);
        foreach (PlayerScript p in new[] { p1, p2 }) // each side has its own skill button; a hold on its portrait shows its info
        {
            p.SkillButtonScript = Child(p.gameObject, "SkillButtonScript").AddComponent<Button_Skill>();
            p.Img_HeroPic.gameObject.AddComponent<ShowHeroInfo>().playerScript = p;
            // its call-for-help buttons (call, call to a column, cancel the column) and its reserve button
            Holds<Button>(p.Button_CallForHel_Parent.transform, "Button_CallForHelp").onClick.AddListener(() => p.Click_CallForHelp());
            Holds<Button>(p.Button_CallForHel_Parent.transform, "Button_CallForHelp_Pos").onClick.AddListener(p.Click_CallForHelpPos_On);
            Holds<Button>(p.Button_CallForHel_Parent.transform, "Button_CallForHelp_Cancel").onClick.AddListener(p.Click_CallForHelpPos_Off);
            p.Button_BarrackSpare.AddComponent<Button>().onClick.AddListener(p.Click_UseBarrackSpare);
            p.Button_CallForHel_Parent.SetActive(false); // the game shows its own side's row
        }
        // the prefabs the battle copies wait outside the scene, as assets do: the block, a soldier of
        // each type of the soldier table (its place is its type), the flag, the hole, the two snares
        // and the team link line
        Transform prefabs = Child(manager, "Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        main.BlockRef.SetParent(prefabs);
        main.BlockRef.gameObject.AddComponent<BlockScript>();
        System.Array.Resize(ref main.SoldiersLibrary, JSonLoader.self.HeroSoldierList.Count);
        for (int i = 0; i < main.SoldiersLibrary.Length; i++)
        {
            main.SoldiersLibrary[i] = main.SoldiersLibrary[i] ?? Child(manager, "SoldiersLibrary[" + i + "]").transform;
            SoldierScript soldier = Soldier(main.SoldiersLibrary[i], prefabs, (SoldierScript.SoldierType)i);
            soldier.soldierClass = (SoldierScript.SoldierClass)int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, i + 1, "class").ToString());
        }
        Soldier(main.Flag, prefabs, SoldierScript.SoldierType.FLAG);
        main.Hole.SetParent(prefabs);
        main.Hole.gameObject.AddComponent<FX_Hole>();
        foreach (Transform snare in new[] { main.SnareYin, main.SnareYang })
            snare.SetParent(prefabs);
        main.SnareYin.gameObject.AddComponent<FX_Snare>().snareType = FX_Snare.SnareType.YIN;
        main.SnareYang.gameObject.AddComponent<FX_Snare>().snareType = FX_Snare.SnareType.YANG;
        GameObject link = Child(prefabs.gameObject, "LineRendererPF");
        LineRenderScript linkScript = link.AddComponent<LineRenderScript>();
        // the script's soldiers are set at run time: the prefab holds only its ready-time label
        Object.DestroyImmediate(linkScript.firstSoldier.gameObject);
        Object.DestroyImmediate(linkScript.lastSoldier.gameObject);
        linkScript.firstSoldier = linkScript.lastSoldier = null;
        Child(link, "Text_WT").AddComponent<TextMesh>();
        foreach (PlayerScript p in new[] { p1, p2 })
        {
            Object.Destroy(p.GroupLink.gameObject);
            p.GroupLink = link.transform;
        }
        // the end panels' exit buttons leave the battle; the ladder panel holds its parts, its seven
        // remarks start hidden (the panel shows the earned ones), its add-friend button asks for the opponent
        BattleStatistics statistics = manager.GetComponent<BattleStatistics>();
        foreach (RectTransform part in new[] { statistics.TopPanel, statistics.OppPanel, statistics.StatPanel })
            part.SetParent(main.EndPanel.transform);
        foreach (Transform exit in new[] { statistics.StatPanel.parent, manager.GetComponent<IllusoryBattle>().GameEndIllusory_Black, manager.GetComponent<ExpeditionBattle>().GameEndIllusory_Black })
            exit.Find("ButtonExit").gameObject.AddComponent<Button>().onClick.AddListener(main.fn_ExitBattle);
        for (int i = 0; i < 7; i++)
            Child(statistics.StatPanel.Find("Remarks").gameObject, "Remark" + i).AddComponent<CanvasGroup>();
        statistics.OppPanel.Find("Panel_OppPlayer/Button_Req").gameObject.AddComponent<Button>().onClick.AddListener(statistics.Click_ReqAddFriend);
        Wire("BattleLand");
        main.WinPlayer = null; // the server names the winner
        foreach (PlayerScript p in new[] { p1, p2 })
        {
            p.SoldierLibrary = new Transform[5];
            p.SkillScript = null; // the hero's skill is added when the battle binds the side
            // a side's object holds only its board blocks; its panels, texts and hero sit on the canvas
            Transform parts = Child(canvas, p.name + "_Parts").transform;
            while (p.transform.childCount > 0)
                p.transform.GetChild(0).SetParent(parts);
        }
        // the portrait's talk ring: four phrases and the surrender (5), the two applause buttons of a
        // spectator and the leave button; the ring, the talk bubbles and the surrender window start closed
        HeroTalk talk = p1.TalkScript;
        talk.gameObject.AddComponent<Image>(); // the portrait a tap opens the ring on
        talk.gameObject.AddComponent<Selectable>(); // a tap selects it, as the ring's buttons are, so the ring stays open
        foreach (string text in new[] { "Surrender/Bottom/LabBottom/Text", "Surrender/Bottom/ContentBoard/Text_Content", "Surrender/Button_Ok/Text" })
            talk.SurrenderWindow.transform.Find(text).gameObject.AddComponent<LocalizationText>();
        for (int i = 0; i < talk.TalkArray.Length; i++)
        {
            int id = i + 1;
            talk.TalkArray[i].gameObject.AddComponent<Button>().onClick.AddListener(() => talk.Click_SendTalk(id));
        }
        talk.GuZhang1.gameObject.AddComponent<Button>().onClick.AddListener(() => talk.Click_Applaud(1));
        talk.GuZhang2.gameObject.AddComponent<Button>().onClick.AddListener(() => talk.Click_Applaud(2));
        talk.TalkExit.gameObject.AddComponent<Button>().onClick.AddListener(talk.Click_LeaveNovice);
        foreach (RectTransform closed in new[] { talk.GuZhang1, talk.GuZhang2, talk.TalkExit }.Concat(talk.TalkArray))
            closed.gameObject.SetActive(false);
        foreach (GameObject closed in new[] { talk.SurrenderWindow, talk.TalkFrameSelf, talk.TalkFrameOpp, talk.TalkThinkOpp })
            closed.SetActive(false);
        // a tap on a tutorial tip goes on to the next step
        tutorial.TipFrame.gameObject.AddComponent<Button>().onClick.AddListener(tutorial.Click_NextTip);
    }

    // A soldier prefab of that type: its effects (child 0) and its model (child 1) with the animator
    // and the weapon effects.
    static SoldierScript Soldier(Transform prefab, Transform prefabs, SoldierScript.SoldierType type)
    {
        prefab.SetParent(prefabs);
        Child(prefab.gameObject, "FX");
        GameObject model = Child(prefab.gameObject, "SoldierRef");
        model.AddComponent<Animator>();
        model.AddComponent<WeaponFX>();
        SoldierScript soldier = prefab.gameObject.AddComponent<SoldierScript>();
        soldier.soldierType = type;
        soldier.RunSpeed = 5; // a team attack's blocks a second; the prefab's own value isn't in the files
        return soldier;
    }
}
