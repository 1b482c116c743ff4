// The start plays the Unity player's part: it builds the first scene, registers the builders of the
// MainUI and BattleLand scenes (root objects named as the code finds them) and logs in through the
// plugin stand-in. The tests build the client through the same methods.
using System.IO;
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
        Child(ui.Panel_GameExit, "Button_Ok").AddComponent<Button>().onClick.AddListener(ui.Click_GameExit); // confirms quitting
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
        show.ZJ_Script = show.E_Guide.GetComponent<ZJ_ShareScript>();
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
        BuyRow(config.List_Soldiers_Main.GetComponent<Soldier_SetParament>());
        BuyRow(config.List_Equips_Main.GetComponent<Equip_SetParament>());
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
        show.Black_Ability.SetActive(false); // closed until a hero's abilities are opened; its buttons wake then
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
        BuyRow(config.List_Heros.Find("List_Waiting").GetComponent<StayHero_SetParament>());
        BuyRow(config.List_Soldiers.Find("List_Waiting").GetComponent<StaySoldier_SetParament>());
        BuyRow(config.List_Equips.Find("List_Waiting").GetComponent<StayEquip_SetParament>());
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
        shop.Ref_ItemCell.GetComponent<Item_Parament>().contentID = 3;
        config.List_Soldiers_Main.GetComponent<Soldier_SetParament>().Ref_ItemCell.GetComponent<Item_Parament>().contentID = 2;
        config.List_Equips_Main.GetComponent<Equip_SetParament>().Ref_ItemCell.GetComponent<Item_Parament>().contentID = 3;
        config.List_Heros.Find("List_Waiting").GetComponent<StayHero_SetParament>().Ref_ItemCell.GetComponent<Item_Parament>().contentID = 1;
        config.List_Soldiers.Find("List_Waiting").GetComponent<StaySoldier_SetParament>().Ref_ItemCell.GetComponent<Item_Parament>().contentID = 2;
        config.List_Equips.Find("List_Waiting").GetComponent<StayEquip_SetParament>().Ref_ItemCell.GetComponent<Item_Parament>().contentID = 3;
        // the guide's country question opens when a new player must choose a state; its button opens the choice
        show.TextFrame_Ask.SetActive(false);
        Child(show.TextFrame_Ask, "Button_Ask").AddComponent<Button>().onClick.AddListener(show.Click_AskSelectState);
        // a dismissal row is a button that asks about dismissing its hero
        dismiss.dis_SetPara = Child(dismiss.gameObject, "dis_SetPara").AddComponent<Dismiss_SetParament>();
        GameObject dismissRow = dismiss.dis_SetPara.Ref_ItemCell;
        dismissRow.AddComponent<Button>().onClick.AddListener(dismissRow.AddComponent<Item_Parament>().Click_OpenAskHeroDismiss);
        // the match screen's reward table (closed until its button opens it) with its two frames' row parents
        AwardTable awardTable = Child(show.J_Match, "AwardTable").AddComponent<AwardTable>();
        awardTable.Black_AwardTable.Find("Frame_QunYing/ParentQY");
        awardTable.Black_AwardTable.Find("Frame_DianFeng/ParentDF");
        awardTable.Black_AwardTable.gameObject.SetActive(false);
        Child(show.J_Match, "Button_AwardTable").AddComponent<Button>().onClick.AddListener(awardTable.Click_OpenAwardTable);
        // the city-battle bets' table; a row's bet buttons tell which row and side they bet on
        bets.List_Base = Resources.Load<TextAsset>("List_CityBattle");
        for (int i = 5; i < 7; i++)
            bets.Ref_ItemCell.transform.GetChild(i).gameObject.AddComponent<P_ButtonIndex>();
        // the court's donation picker: the amount and the count, each with its two step buttons
        C3_ShanCai shanCai = Child(show.C_Court, "C3_ShanCai").AddComponent<C3_ShanCai>();
        Child(shanCai.gameObject, "Button_AddMoney").AddComponent<Button>().onClick.AddListener(() => shanCai.fn_AddMoney(1));
        Child(shanCai.gameObject, "Button_DecMoney").AddComponent<Button>().onClick.AddListener(() => shanCai.fn_AddMoney(-1));
        Child(shanCai.gameObject, "Button_AddCount").AddComponent<Button>().onClick.AddListener(() => shanCai.fn_AddCount(10));
        Child(shanCai.gameObject, "Button_DecCount").AddComponent<Button>().onClick.AddListener(() => shanCai.fn_AddCount(-10));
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
        foreach (PlayerScript p in new[] { p1, p2 }) // each side has its own skill button
            p.SkillButtonScript = Child(p.gameObject, "SkillButtonScript").AddComponent<Button_Skill>();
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
    }
}
