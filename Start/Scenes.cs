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
        Persistent<LevelUpQuestTips>(world);
        new GameObject("NameListLoder").AddComponent<NameListLoder>();
        UI ui = new GameObject("UI").AddComponent<UI>();
        ui.Panel_GameExit.SetActive(false); // the quit confirmation opens only when asked for
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<LanguageChoice>();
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
        resources.AddComponent<GeneralResources>();
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<CanvasScaler>();

        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        MainSound sound = cam.AddComponent<MainSound>();
        UI_ShowMode show = cam.AddComponent<UI_ShowMode>();
        cam.AddComponent<RandomMap>();
        show.SoundScript = sound;
        show.CityScript = show.A_MainCity.GetComponent<Drag_City>();
        show.ZJ_Script = show.E_Guide.AddComponent<ZJ_ShareScript>(); // (battle helper)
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
        BuyRow(shop);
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
        show.TouchScript = show.SoldierHierarchy.GetComponent<UI_TouchSoldierAnim>();

        HeroConfig config = show.B_HeroSetting.AddComponent<HeroConfig>();
        BuyRow(config.List_Soldiers_Main.gameObject.AddComponent<Soldier_SetParament>()); // (battle helper)
        BuyRow(config.List_Equips_Main.gameObject.AddComponent<Equip_SetParament>()); // (battle helper)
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
        soldierRow.gameObject.AddComponent<Item_Parament>();
        DragIcon(soldierRow.Find("Sprite_Icon"), Icon_Drag.DragMode.DRAG_SOLDIER, Icon_Drag.DropMode.NONE);
        Transform equipRow = config.List_Equips_Main.GetComponent<Equip_SetParament>().Ref_ItemCell.transform;
        equipRow.gameObject.AddComponent<Item_Parament>();
        DragIcon(equipRow.Find("Equip/Sprite_Icon"), Icon_Drag.DragMode.DRAG_EQUIP, Icon_Drag.DropMode.NONE);
        config.transform.Find("PickIcon").gameObject.SetActive(false); // the dragged icon shows only while dragging
        // the encyclopedia's pages (heroes, treasures, strategies), each scrolling its first child
        for (int i = 0; i < 3; i++)
            Child(show.ZJ_Script.ScroollArray[i].gameObject, "Content");
        show.ZJ_Script.ScroollArray[0].gameObject.AddComponent<Book1_Heros>().Ref_ItemCell.AddComponent<ClickHeroIcon>().ZhuJianScript = show.ZJ_Script;
        show.ZJ_Script.ScroollArray[1].gameObject.AddComponent<Book2_Equips>();
        show.ZJ_Script.ScroollArray[2].gameObject.AddComponent<Book3_Base>();
        // the ability panel's three treasure-strength buttons, by level, and the dismissal window
        HeroAbility ability = show.Black_Ability.AddComponent<HeroAbility>();
        for (int level = 1; level <= 3; level++)
            Child(ability.Panel_Equip.gameObject, "Ability" + level).AddComponent<Ability_Button>().AbilityID = level;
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
        show.D_Home.AddComponent<Sleep>();
        show.C_Court.AddComponent<C_CourtMain>();
        // the court's reward, quest and mail frames hold their lists
        Transform courtFrames = show.C_Court.GetComponent<C_CourtMain>().ZhengWu_Black;
        Child(courtFrames.Find("Frame_LingShang").gameObject, "List_LingShang").AddComponent<ZhengWu1_SetParament>();
        ZhengWu_Main zhengWu = courtFrames.Find("Frame_ZhengWu").gameObject.AddComponent<ZhengWu_Main>();
        Child(zhengWu.List_ZhengWu.gameObject, "List_Quests").AddComponent<ZhengWu2_SetParament>();
        Child(courtFrames.Find("Frame_Mail").gameObject, "List_Mail").AddComponent<Mail_SetParament>();
        show.J_Match.AddComponent<MatchScript>();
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
        Child(cam, "LevelAffect").AddComponent<LevelAffect>(); // the battle-affect roulette
        show.M_MapExpedition.AddComponent<M_ExpeditionScript>();
        // the expedition map: the centre and the 14 towns of the town table, and the roads between them
        M_ExpeditionScript expedition = show.M_MapExpedition.GetComponent<M_ExpeditionScript>();
        for (int i = 0; i <= 14; i++)
            Child(expedition.TownsParent.gameObject, "Town_" + i).AddComponent<TownInfo>().TownID = i;
        Child(show.M_MapExpedition, "Roads").AddComponent<CreateRoad>().TownsParent = expedition.TownsParent;
        show.M_MapExpedition.AddComponent<MapZoom>().MapRect = expedition.TownsParent;
        expedition.Black_FightList.SetActive(false);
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
        ClickCalls(map.Panel_Battle.Find("Frame/Bottom/Button_Attack"), () => map.Click_TestEntryBattle(false));
        ClickCalls(map.Panel_Battle.Find("Frame/Bottom/Button_AttackSkim"), () => map.Click_TestEntryBattle(true));
        ClickCalls(map.Panel_Battle.Find("Frame/Bottom/Button_Search"), () => map.Click_UseItem((int)RandomMap.ItemType.侦察令));
        ClickCalls(map.Panel_Battle.Find("Frame/Bottom/Button_Gunpowder"), () => map.Click_UseItem((int)RandomMap.ItemType.火药));
        ClickCalls(map.Panel_Battle.Find("Frame/Button_Close"), () => map.Panel_Battle.gameObject.SetActive(false));
        for (int i = 0; i < map.ItemIcons.Length; i++)
        {
            int item = i + 1;
            ClickCalls(map.ItemIcons[i], () => map.Click_Items(item));
        }
        ClickCalls(map.Panel_ItemFrame.Find("Frame/Bottom/Button_UseDrugs"), () => map.Click_UseItem((int)RandomMap.ItemType.灵药));
        ClickCalls(map.Panel_ItemFrame.Find("Frame/Bottom/Button_UseBlood"), () => map.Click_UseItem((int)RandomMap.ItemType.鸡血));
        ClickCalls(map.Panel_ItemFrame.Find("Frame/Bottom/Button_Close"), () => map.Panel_ItemFrame.gameObject.SetActive(false));
        ClickCalls(map.Panel_Box.Find("Frame/Bottom/Button_Ok"), map.Click_reqIllusoryOpenBox);
        ClickCalls(map.Panel_Inn.Find("Frame/Bottom/Button_Ok"), map.Click_reqUseInn);
        ClickCalls(map.Panel_HotSpring.Find("Frame/Bottom/Button_Ok"), map.Click_reqUseHotSpring);
        foreach (RectTransform frame in new[] { map.Panel_Box, map.Panel_Inn, map.Panel_HotSpring, map.Panel_Mystery, map.Panel_Frame_Tips })
            ClickCalls(frame.Find("Frame/Bottom/Button_Close"), map.Click_CloseAllPanel);
        ClickCalls(map.Panel_Frame_Award.Find("Frame/Button_Close"), map.Click_EndToGetAward);
        ClickCalls(map.Black_TutBattleFrame.Find("Frame/Bottom/Button_Enter"), map.Click_Entry5TutBattle);
        ClickCalls(map.Black_TutBattleFrame.Find("Frame/Bottom/Button_Close"), () => map.fn_OpenTutBattleFrame(false));
        ClickCalls(map.Panel_RandomMap.Find("Button_Exit"), () => map.Black_EnterExitIllusory.SetActive(true));
        ClickCalls(map.Black_EnterExitIllusory.transform.Find("Frame/Bottom/Button_Ok"), map.Click_reqExitIllusory);
        ClickCalls(map.Black_EnterExitIllusory.transform.Find("Frame/Bottom/Button_Close"), () => map.Black_EnterExitIllusory.SetActive(false));
        // the PVE panel: the tutorial map, the illusory hall, the expedition and the monster list's
        // toggle; a monster row's texts by key and its gold unlock (its enter button is joined by the
        // panel); the hall's entry frame starts closed, its buttons start or continue a run, refresh
        // a done one or revive
        UI_PVE pve = show.Panel_Pve.GetComponent<UI_PVE>();
        ClickCalls(show.Panel_Pve.transform.Find("Button_Tut"), () => show.Click_SwitchUIScene(19));
        ClickCalls(pve.ButtonRect_EntryIllusory, pve.Click_OpenIllusoryFrame);
        ClickCalls(pve.Button_Expedition, pve.Click_SwitchExpeditionScene);
        ClickCalls(show.Panel_Pve.transform.Find("Button_Soldiers"), pve.Click_ExpendSoldiers);
        foreach (string text in new[] { "Text", "TopMask/Text" })
            pve.Ref_SoldierItem.Find(text).gameObject.AddComponent<LocalizationText>();
        ClickCalls(pve.Ref_SoldierItem.Find("Slider/GoldButton"), pve.Click_GoldButton);
        pve.Ref_SoldierItem.Find("EnterButton").gameObject.AddComponent<Button>();
        pve.Button_Expedition.Find("Text_New").gameObject.AddComponent<LocalizationText>();
        pve.ButtonRect_EntryIllusory.Find("Text_DayUpdate").gameObject.AddComponent<LocalizationText>();
        Object.Destroy(show.Black_EntryIllusory); // the panel and the screen switcher name one entry frame
        show.Black_EntryIllusory = pve.Black_EntryIllusory;
        pve.Black_EntryIllusory.SetActive(false);
        Transform entry = pve.Black_EntryIllusory.transform.Find("Frame/Bottom");
        ClickCalls(entry.Find("Button_Close"), () => pve.Black_EntryIllusory.SetActive(false));
        ClickCalls(entry.Find("Button_New"), map.Click_CreateOrLoadMap);
        ClickCalls(entry.Find("Button_Continue"), map.Click_CreateOrLoadMap);
        ClickCalls(entry.Find("Button_Refresh"), map.Click_reqIllusoryRefresh);
        ClickCalls(entry.Find("Button_Recovery"), map.Click_reqIllusoryRecovery);
        // the expedition and illusory maps open when entered; the expedition map's frames start
        // closed: the story (its skip button), the award choice (a toggle and label per award, child 0
        // none, and its confirm button), the state, the ability panel (a town's attack waits while it
        // is open; its add buttons by ability id, the reset), the recovery, the last award, the tips
        ClickCalls(expedition.Black_StoryBG.transform.Find("Frame/Button_Skip"), expedition.Click_SkipStory);
        expedition.ItemGroup.SetParent(expedition.Black_ChooseAward.transform);
        for (int i = 0; i < 4; i++)
        {
            int award = i;
            Toggle toggle = Child(expedition.ItemGroup.gameObject, "Child" + i).AddComponent<Toggle>();
            Child(toggle.gameObject, "Label").AddComponent<Text>();
            toggle.onValueChanged.AddListener(on => expedition.Click_ShooseAwardItem(award));
        }
        ClickCalls(expedition.Black_ChooseAward.transform.Find("Button_Ok"), expedition.Click_reqChooseExpeditionAward);
        expedition.Black_ChooseAward.transform.Find("Button_Ok").GetComponent<Button>().onClick.AddListener(() => expedition.Black_ChooseAward.SetActive(false));
        ClickCalls(expedition.Black_FightList.transform.Find("Frame/Bottom/Button_Attack"), expedition.Click_reqEnterExpeditionBattle);
        ClickCalls(expedition.Black_FightList.transform.Find("Frame/Button_Close"), () => expedition.Black_FightList.SetActive(false));
        GameObject abilities = Child(show.M_MapExpedition, "Black_Ability");
        expedition.AbilityBottom.SetParent(abilities.transform);
        expedition.Frames2.SetParent(abilities.transform);
        for (int i = 1; i <= 18; i++)
        {
            int id = i;
            ClickCalls(expedition.AbilityBottom.GetChild(i).Find("Button_Add"), () => expedition.Click_reqAddExpeditionAbility(id));
        }
        ClickCalls(expedition.AbilityBottom.Find("Button_Reset"), expedition.Click_reqResetExpeditionGrowPoint);
        ClickCalls(abilities.transform.Find("Button_Close"), () => abilities.SetActive(false));
        ClickCalls(show.M_MapExpedition.transform.Find("HpGroup/Button_Ability"), () => abilities.SetActive(true));
        ClickCalls(expedition.Black_Recovery.transform.Find("Frame/Bottom/Button_Ok"), expedition.Click_UseRecovery);
        ClickCalls(expedition.Black_ExpeditionAward.Find("Frame/Button_Close"), expedition.Click_DoneExpedition);
        foreach (GameObject frame in new[] { expedition.Black_StoryBG, expedition.Black_ChooseAward, expedition.Black_Recovery, abilities, show.M_MapExpedition, show.Panel_RandomMap })
            frame.SetActive(false);
        foreach (RectTransform frame in new[] { expedition.Black_StateShow, expedition.Black_ExpeditionAward, expedition.Panel_AbilityTips })
            frame.gameObject.SetActive(false);
        BuyRow(config.List_Heros.Find("List_Waiting").gameObject.AddComponent<StayHero_SetParament>()); // (battle helper)
        BuyRow(config.List_Soldiers.Find("List_Waiting").gameObject.AddComponent<StaySoldier_SetParament>()); // (battle helper)
        BuyRow(config.List_Equips.Find("List_Waiting").gameObject.AddComponent<StayEquip_SetParament>()); // (battle helper)
        Child(canvas, "Panel_Activity").AddComponent<activityPublish>();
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
            bets.Ref_ItemCell.transform.GetChild(i).gameObject.AddComponent<Button>().onClick.AddListener(bets.Click_OpenBetWindow);
        // what a row's buy button buys (its Item_Parament.contentID): 1 a hero, 2 soldiers, 3 a treasure
        shop.Ref_ItemCell.AddComponent<Item_Parament>().contentID = 3; // (battle helper)
        config.List_Soldiers_Main.GetComponent<Soldier_SetParament>().Ref_ItemCell.GetComponent<Item_Parament>().contentID = 2;
        config.List_Equips_Main.GetComponent<Equip_SetParament>().Ref_ItemCell.GetComponent<Item_Parament>().contentID = 3;
        config.List_Heros.Find("List_Waiting").GetComponent<StayHero_SetParament>().Ref_ItemCell.AddComponent<Item_Parament>().contentID = 1; // (battle helper)
        config.List_Soldiers.Find("List_Waiting").GetComponent<StaySoldier_SetParament>().Ref_ItemCell.AddComponent<Item_Parament>().contentID = 2; // (battle helper)
        config.List_Equips.Find("List_Waiting").GetComponent<StayEquip_SetParament>().Ref_ItemCell.AddComponent<Item_Parament>().contentID = 3; // (battle helper)
        // (battle helper) what the battle and map jobs pass through on the general screens: the arena
        // screen's ladder matching, 1v1 list and ranking lists; the treasure, shop, poetry and top-up
        // row templates' keyed texts and row parameters
        show.J_Match.AddComponent<MatchOpponent>();
        show.J_Match.AddComponent<OneVsOneMain>();
        MatchScript match = show.J_Match.GetComponent<MatchScript>();
        Child(match.List_HY.gameObject, "List_Scrooll").AddComponent<MatchListMonth_SetParament>();
        Child(match.List_DF.gameObject, "List_Scrooll").AddComponent<MatchListTop_SetParament>();
        foreach (string text in new[] { "Img_Strength/Text_Str", "Text_DayStr" })
            config.List_Equips_Main.GetComponent<Equip_SetParament>().Ref_ItemCell.transform.Find(text).gameObject.AddComponent<LocalizationText>();
        shop.Ref_ItemCell.transform.Find("Img_Strength/Text_Str").gameObject.AddComponent<LocalizationText>();
        poetrys.Ref_ItemCell.AddComponent<Item_Parament>();
        tabs.List_Charge.GetComponent<Charge_SetParament>().Ref_ItemCell.AddComponent<Item_Parament>();
        Wire("MainUI");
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
            Child(oneVsOne.Black_OpenCreate1V1.transform.Find("Frame/BottomFrame/Slogans").gameObject, "Slogan" + i).AddComponent<Toggle>().transform.Find("Label");
        oneVsOne.Black_OpenCreate1V1.SetActive(false);
        GameObject clgRow = oneVsOne.ClgListPanel.transform.Find("List_Scrooll").gameObject.AddComponent<Challenge_SetParament>().Ref_ItemCell;
        clgRow.transform.Find("Image_Center/Button_Clg").gameObject.AddComponent<Button>().onClick.AddListener(clgRow.AddComponent<Button_ParaIDs>().Click_Req1V1Challenge);
        show.F_Friends.GetComponent<SendTalks_Friend>().BreakWindow.SetActive(false);
        show.N_PlayerData.GetComponent<PlayerInfo>().Black_ModifName.SetActive(false);
        show.N_PlayerData.transform.Find("Bottom/Slider_Exp").GetComponent<Slider>().maxValue = 100;
        show.C_Court.GetComponent<C_CourtMain>().Black_MailAward.gameObject.SetActive(false);
        show.E_Guide.SetActive(false); // the encyclopedia and the poetry frames open only when asked for
        poetrys.poetryCombineScritp.gameObject.SetActive(false);
        poetrys.poetryTransScript.gameObject.SetActive(false);
        awards.Black_MatchAward_Copper.gameObject.SetActive(false); // a ladder award opens when one arrives
        awards.Black_MatchAward_Item.gameObject.SetActive(false);
        bets.BetWindow.SetActive(false);
    }

    // The references between the game's own components that a scene holds: each empty field of a
    // component type of the game points at the scene's one component of that type, or at a new
    // object named after the field holding one.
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
                            f.SetValue(c, Find(scene, f.FieldType) ?? Child(c.gameObject, f.Name).AddComponent(f.FieldType));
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

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    // A button of a scene object that calls that handler.
    static void ClickCalls(Transform button, UnityEngine.Events.UnityAction handler)
    {
        button.gameObject.AddComponent<Button>().onClick.AddListener(handler);
    }

    // An icon of a row template that is dragged or dropped on: a button with its drag and drop modes.
    static void DragIcon(Transform icon, Icon_Drag.DragMode drag, Icon_Drag.DropMode drop)
    {
        icon.gameObject.AddComponent<Button>();
        Icon_Drag d = icon.gameObject.AddComponent<Icon_Drag>();
        d.dragMode = drag;
        d.dropMode = drop;
    }

    // A row template holding a buy button, as the scene's row prefabs do: the rows are copies of it.
    static void BuyRow(CopyItem.Root_SetParament list)
    {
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
        link.AddComponent<LineRenderScript>();
        foreach (PlayerScript p in new[] { p1, p2 })
        {
            Object.Destroy(p.GroupLink.gameObject);
            p.GroupLink = link.transform;
        }
        // the end panels' exit buttons leave the battle; the ladder panel's seven remarks start hidden
        // (the panel shows the earned ones), its add-friend button asks for the opponent
        BattleStatistics statistics = manager.GetComponent<BattleStatistics>();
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
        return soldier;
    }
}
