/*
 * Keeps one persistent World object that listens to KBEngine events, tracks the two fighting
 * avatars and drives the coroutines that load and set up the BattleLand battle scene.
 * addSpaceGeometryMapping reads the avatar's spaceType and starts one of four paths: the tutorial
 * loader, the virtual boss loader, the regular battle loader, or IE_ResetBattle for a reconnect
 * into a scene that is already loaded. The loaders poll once per frame until the avatars and
 * server battle data exist, then bind scene root objects to the avatars through fn_SetInitScene or
 * fn_InitSetPlayerAvatar. Reconnects finish in fn_ReloginStart, which clears
 * UI.inst.isReloginSetting. onEnterWorld and fn_SetEnterAvatar fill the me and opp fields or
 * switch on watch mode, and onLeaveWorld clears them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class World : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one referenced; because the object
    /// survives scene loads, the reference stays valid after BattleLand is loaded.
    /// </summary>
    public static World self;

    /// <summary>
    /// Set by fn_SetEnterAvatar and cleared by onAvatarEnterWorld and onLeaveWorld; IE_LoadBattle
    /// waits until both me and opp are non-null. The boss and reset coroutines declare locals with
    /// the same names that hide these fields.
    /// </summary>
    public KBEngine.Avatar me;//  -->alvart.playcript
    public KBEngine.Avatar opp;//-->alvart.playcript

    public MainManager mainManager;
    public BG_BGM bg_bgm;

    /// <summary>
    /// mapID and bgmID are only applied to BG_BGM inside fn_SetInitScene, so fn_SetMap_id and
    /// fn_SetBGM_id must be called before that point for a scene to use them.
    /// </summary>
    private int mapID;
    private int bgmID;
    /// <summary>
    /// Cached from the avatar's "spaceType" property; addSpaceGeometryMapping branches on it and
    /// IE_LoadBattle checks it for 3.
    /// </summary>
    private int spaceType;
    /// <summary>
    /// Becomes true when the local player enters without being a fighter; within this class only
    /// fn_ExitBattle sets it back to false.
    /// </summary>
    public bool isWatchMode = false;



    #region AddSpaceGeometryMapping



    void Awake()
    {
        self = this;
        // Keeps this GameObject, and with it the event registrations made in Start, alive when
        // LoadSceneAsync replaces the current scene with BattleLand.
        DontDestroyOnLoad(this.transform.gameObject);

    }


    void Start()
    {
        // The third argument is the name of a method on this object, so each string must match a
        // handler name below or that event is not delivered here.
        KBEngine.Event.registerOut("addSpaceGeometryMapping", this, "addSpaceGeometryMapping");
        KBEngine.Event.registerOut("onEnterWorld", this, "onEnterWorld");
        KBEngine.Event.registerOut("onLeaveWorld", this, "onLeaveWorld");
        KBEngine.Event.registerOut("set_position", this, "set_position");
        KBEngine.Event.registerOut("set_direction", this, "set_direction");

        KBEngine.Event.registerOut("onAvatarEnterWorld", this, "onAvatarEnterWorld");
    }
    #endregion


    #region  BGM回调
    public void fn_SetMap_id(int id)
    {
        mapID = id;
    }
    public void fn_SetBGM_id(int id)
    {
        bgmID = id;
    }
    #endregion




    void OnDestroy()
    {
        // Drops every handler registered for this object so no event reaches the destroyed
        // component.
        KBEngine.Event.deregisterOut(this);
    }

    /// <summary>
    /// Picks the loading path from spaceType. Example: for spaceType 5 with isReloginSetting true
    /// and isLoadedBattle true, IE_ResetBattle runs; if either flag is false, IE_LoadBattle_Boss
    /// runs. On a first load, pending challenge lists are cleared and the 1v1 panel is closed. Any
    /// exception, including a failed cast, is reported through AddTestText_Error and then no loader
    /// starts.
    /// </summary>
    public void addSpaceGeometryMapping(string respath)//场景模型初始化
    {
        try
        {
            KBEngine.Avatar avatar = UI.inst.player();//一类玩家

            if (!avatar.isLoadedBattle)
            {
                avatar.fn_ClearAllChallengeFriends();
                avatar.fn_ClearAllChallenger_1V1();
                OneVsOneMain.self.fn_Close1V1();
            }
            TutorialLevel.self.fn_Set_isEntering(false);

            // The unboxing cast throws if the property is not a boxed int.
            spaceType = (int)avatar.getDefinedProperty("spaceType");
            Debug.Log("收到读取场景信息 addSpaceGeometryMapping  spaceType:" + spaceType + "  avatar.isLoadedBattle:" + avatar.isLoadedBattle + "  isReloginSetting:" + UI.inst.isReloginSetting);


            //** 1:玩家竞技 //2:玩家无尽(未启用) //3:官方无尽(增加) //4:训练场景 //5:BOSS虚拟战==
            if (spaceType == 4)
            {//教学关
                StartCoroutine(IE_LoadTutorialLevel());
            }
            else if (spaceType == 5)
            {//虚拟BOSS
                if (!UI.inst.isReloginSetting || !avatar.isLoadedBattle)
                    StartCoroutine(IE_LoadBattle_Boss());
                else
                    StartCoroutine(IE_ResetBattle());
            }
            else
            {
                if (!avatar.isLoadedBattle)
                {
                    // The string overload is used because StopCoroutine(string) only stops
                    // coroutines started by name; this stops an earlier IE_LoadBattle before a
                    // second one begins.
                    this.StopCoroutine("IE_LoadBattle");
                    this.StartCoroutine("IE_LoadBattle");
                }
                else
                    StartCoroutine(IE_ResetBattle());
            }
        }
        catch (System.Exception E)
        {
            UI.inst.AddTestText_Error(E);
        }
    }




    #region 带载入过渡的战场读取
    /// <summary>
    /// Regular battle loader. For spaceType 3 it first closes the challenge frame, marks the match
    /// as done and fades to black. It then waits for both avatars, loads the scene, binds the
    /// avatars and either resumes a reconnect, plays the fighter intro or sets up spectating.
    /// </summary>
    IEnumerator IE_LoadBattle()//读取战场
    {

        if (spaceType == 3)
        {
            ChallengeFriend.self.CloseFrame();
            MatchOpponent.self.isMatchOK = true;
            SmallMenu.self.fn_SetMenuShow(false);
            yield return StartCoroutine(UI_ShowMode.self.fn_FullScreenBlack(1));
        }



        Debug.Log("isBeforeVS_Disconnected:" + UI.inst.isBeforeVS_Disconnected + "  isMatchOK:" + MatchOpponent.self.isMatchOK + "  isWatchMode:" + isWatchMode);

        //等待完成数据读取
        while (me == null || opp == null ||
            !MatchOpponent.self.isMatchOK ||
            UI.inst.isBeforeVS_Disconnected ||
            (
            !isWatchMode && (!me.fn_HasInit3Soldiers() || !opp.fn_HasInit3Soldiers())
            ))
        {
            yield return null;
        }
        Debug.Log("正式载入场景" + me.getDefinedProperty("spaceType") + "  isLoadedBattle:" + UI.inst.player().isLoadedBattle + "  meName:" + me.avatarName);
        yield return StartCoroutine(IE_LoadBattleScene());

        // The fields are passed by ref, so the scene objects are bound to the current me and opp.
        fn_SetInitScene(ref me, ref opp);
        Debug.Log("战场读取完成:所有基础场景都已建立");

        if (!isWatchMode && UI.inst.isReloginSetting)
        {//重连：按服务器的战斗信息恢复
            yield return StartCoroutine(IE_ResetBattle());
        }
        else if (!isWatchMode)
        {//出阵者
            me.playerScript.fn_SetHeroInfoShow();
            opp.playerScript.fn_SetHeroInfoShow();

            yield return StartCoroutine(BattleTitle.self.fn_PlayTitel_Front(me.Offensive));
            yield return new WaitForSeconds(1);

            // Waits out a reconnect that began during the title animation before asking the server
            // to start.
            while (UI.inst.isReloginSetting)
            { yield return null; }

            // Null-checked because onLeaveWorld can clear me during the waits above.
            if (me != null) me.reqBeReady();
        }
        else
        {//观战者
            UI.inst.isBattleStart = true;
            BattleTitle.self.fn_ShowBlackHide();

            KBEngine.Avatar selfAvt = UI.inst.player();
            selfAvt.reqBattleInfo();
            // && binds tighter than ||, so the condition is (isWatchMode and no battle infos) or a
            // reconnect in progress. Example: watching with 0 infos and no reconnect keeps
            // waiting; 1 info and a reconnect still keeps waiting.
            while (isWatchMode && selfAvt.DB_BATTLE_INFOS.Count == 0 || UI.inst.isReloginSetting)
            {
                yield return null;
            }
            selfAvt.fn_SetBattleInfos();

            me.playerScript.fn_SetHeroInfoShow();
            opp.playerScript.fn_SetHeroInfoShow();

            me.playerScript.fn_SetHeroInfoShow_WatchBattle();

            yield return new  WaitForSeconds(0.5f);
            // Not yielded, so the black-out runs on while this coroutine goes on to mark the
            // battle as loaded.
            StartCoroutine(BattleTitle.self.fn_BlackOut());

        }

        // After this, addSpaceGeometryMapping takes the reset path instead of reloading the scene.
        UI.inst.player().isLoadedBattle = true;



    }




    /// <summary>
    /// Appends a line to the Text on the object named "TextTest"; does nothing if no such object is
    /// found.
    /// </summary>
    public void testTextPrint(string str)
    {
        GameObject gameObject = GameObject.Find("TextTest");
        if (gameObject)
        {
            Text myTex = gameObject.GetComponent<Text>();
            myTex.text = myTex.text + str + "\n";
        }
    }

    #endregion






    #region VirutalBoss
    /// <summary>
    /// Boss loader. If the battle is already loaded, it reuses the scene by resetting waves,
    /// clearing objects and setting HP from the tutorial table. Otherwise it loads the scene and
    /// waits for both sides' soldiers. It works on playerA and playerB instead of the me and opp
    /// fields.
    /// </summary>
    public IEnumerator IE_LoadBattle_Boss()
    {
        KBEngine.Avatar me = UI.inst.playerA();
        Debug.Log("载入Boss场景" + me.getDefinedProperty("spaceType") + "  isLoadedBattle:" + me.isLoadedBattle);

        KBEngine.Avatar opp;
        if (me.isLoadedBattle)
        {
            mainManager.fn_ResetWave();//考虑性能删减后合并
            fn_ClearAll();//考虑性能删减后合并
            fn_SetInitHp_Vir();

            while (me == null || UI.inst.playerB() == null)
            { yield return null; }

            opp = UI.inst.playerB();
        }
        else
        {
            yield return StartCoroutine(IE_LoadBattleScene());
            while (me == null || UI.inst.playerB() == null ||
                (me != null && !me.fn_HasInit3Soldiers()))
            { yield return null; }

            opp = UI.inst.playerB();
            Debug.Log(2 + "  me:" + me.fn_HasInit3Soldiers() + "  opp:" + opp.fn_HasInit3Soldiers());

            while (!me.fn_HasInit3Soldiers() || !opp.fn_HasInit3Soldiers())
            { yield return null; }
        }

        IllusoryBattle.self.fn_ShowBossSkim();//提示面板

        // Passing the locals binds the scene players to playerA and playerB.
        fn_SetInitScene(ref me, ref opp);



        //初始化骨骼动画
        if (me.CurHeroID_Base > 0)
            me.playerScript.fn_SetHeroInfoShow();

        int curLevel = TutorialLevel.self.fn_GetCurLevel();
        Debug.Log("me.isLoadedBattle:" + me.isLoadedBattle + "  level:" + curLevel);

        // Example: level 101 shows that level's first tip and then gives the opponent tutorial
        // hero setup; a level at or below 100 with HeroID_Battle equal to 100 gets tutorial setup
        // without a tip; any other case shows normal hero info.
        if (curLevel > 100 || me.HeroID_Battle == 100)
        {
            if (curLevel > 100)
                TutorialBattle.self.fn_SetLevelFirstTip(curLevel);

            opp.playerScript.fn_SetHero_Tutoria();
        }
        else
            opp.playerScript.fn_SetHeroInfoShow();


        Debug.Log("战场读取完成:所有基础场景都已建立:   isReloginSetting:" + UI.inst.isReloginSetting + "  level:" + curLevel);

        // Set before the ready request so a later mapping event for spaceType 5 during a reconnect
        // reuses the scene.
        me.isLoadedBattle = true;
        if (!UI.inst.isReloginSetting)
        {
            me.reqBeReady();//正式进入开始训练
        }
        else
        {
            StartCoroutine(IE_ResetBattle()); // 按服务器的战斗信息恢复
        }


        bg_bgm.fn_PlayBattleBGM();
    }
    public void fn_RetryNoviceBattle()
    {
        StartCoroutine(IE_ResetBattle());
    }
    /// <summary>
    /// Stops coroutines on both player scripts first, so earlier animations do not act on state
    /// that is about to be cleared. It then waits for both avatars and non-empty server battle
    /// infos, rebinds the avatars to MainManager's players, clears the field, applies the battle
    /// infos and hands over to fn_ReloginStart.
    /// </summary>
    public IEnumerator IE_ResetBattle()//重置战场
    {
        KBEngine.Avatar me = UI.inst.playerA();
        KBEngine.Avatar opp = UI.inst.playerB();
        if (me != null && me.playerScript) me.playerScript.fn_StopAllCoroutines();
        if (opp != null && opp.playerScript) opp.playerScript.fn_StopAllCoroutines();

        Debug.Log("IE_ResetBattle  me:" + me + "  opp:" + opp + "  DB:" + UI.inst.player().DB_BATTLE_INFOS.Count);
        while (UI.inst.playerA() == null || UI.inst.playerB() == null || UI.inst.player().DB_BATTLE_INFOS.Count == 0)
        { yield return null; }
        // Read again after the wait because either avatar may have been null when the coroutine
        // began.
        me = UI.inst.playerA();
        opp = UI.inst.playerB();


        if (mainManager)
            mainManager.fn_ResetWave();

        me.fn_InitSetPlayerAvatar(mainManager.Player1, false);
        opp.fn_InitSetPlayerAvatar(mainManager.Player2, false);
        fn_ClearAll();

        Debug.Log("重连后重置战场:  me.playerScript:" + me.playerScript + "  opp.playerScript:" + opp.playerScript);
        UI.inst.player().fn_SetBattleInfos();


        if (TutorialLevel.self.fn_GetCurLevel() > 100)
            opp.playerScript.fn_SetHero_Tutoria();


        fn_ReloginStart();

        MainManager.self.TitleScript.CheckHideTitlePanel_ForRelogin();
    }


    /// <summary>
    /// Resumes play on the side whose turn it is according to me.isSelfRound. The reconnect flag is
    /// cleared only if that call does not throw, and the isReloginSetting waits in IE_LoadBattle
    /// depend on this flag being cleared.
    /// </summary>
    void fn_ReloginStart()
    {

        try
        {
            KBEngine.Avatar me = UI.inst.playerA();
            KBEngine.Avatar opp = UI.inst.playerB();
            Debug.Log("fn_ReloginStart isSelfRound:" + me.isSelfRound);
            if (me.isSelfRound)
                me.playerScript.fn_ReloginStart();
            else
                opp.playerScript.fn_ReloginStart();

            UI.inst.isReloginSetting = false;
        }
        catch (System.Exception E)
        {

            UI.inst.AddTestText_Error(E);
        }

    }






    /// <summary>
    /// Reads the "hp" and "hpOpp" columns of the current level's row in TutorialLevelJson.
    /// int.Parse throws on a non-numeric entry, and nothing here catches it, so the calling
    /// coroutine stops.
    /// </summary>
    void fn_SetInitHp_Vir()
    {
        int heroHp = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, TutorialLevel.self.fn_GetCurLevel(), "hp").ToString());
        int oppHp = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, TutorialLevel.self.fn_GetCurLevel(), "hpOpp").ToString());


        mainManager.Player1.fn_SetHeroHP(heroHp);
        mainManager.Player2.fn_SetHeroHP(oppHp);

    }


    /// <summary>
    /// Clears the extra battle objects through MainManager and then both player scripts; used
    /// before reloading a battle in place.
    /// </summary>
    public void fn_ClearAll()
    {
        mainManager.fn_ClearOhtherObject_ForReloin();
        mainManager.Player1.fn_Relogin_ClearAll();
        mainManager.Player2.fn_Relogin_ClearAll();
    }
    #endregion
























    #region 教学初始化读取


    /// <summary>
    /// Re-reads spaceType and restarts the tutorial loader; because isLoadedBattle is already true,
    /// the existing scene is reused.
    /// </summary>
    public void Shell_NextTutorialLevel()
    {
        spaceType = (int)UI.inst.player().getDefinedProperty("spaceType");
        StartCoroutine(IE_LoadTutorialLevel());
    }



    public IEnumerator IE_LoadTutorialLevel()//教学  读取战场
    {

        KBEngine.Avatar me = UI.inst.player();
        Debug.Log("IE_LoadTutorialLevel - isLoadedBattle:" + me.isLoadedBattle);

        // On the first entry the scene is loaded; on a re-entry only the damage panel is cleared.
        if (!me.isLoadedBattle)
            yield return StartCoroutine(IE_LoadBattleScene());
        else
            me.playerScript.fn_ClearWD_AP();//重进关卡，清除伤害面板


        yield return null;
        Debug.Log("  isDoneTut:" + TutorialBattle.self.isDoneTut + "  isReloginSetting:" + UI.inst.isReloginSetting);



        // If BattleLand is not valid, the coroutine ends without marking the battle loaded.
        if (!SceneManager.GetSceneByName("BattleLand").IsValid())
        {
            Debug.Log("BattleLand场景无效");
            yield break;
        }

        // Takes the first root object named BG_BGM.
        foreach (var item in SceneManager.GetSceneByName("BattleLand").GetRootGameObjects())
        {
            if (item.name == "BG_BGM")
            {
                bg_bgm = item.GetComponent<BG_BGM>();
                break;
            }
        }





        //等待数据传输 进入场景
        Debug.Log("等待数据进入 me：" + me + "  BATTLE_INFOS:" + me.DB_BATTLE_INFOS.Count + "  playerB:" + UI.inst.playerB());


        while (me == null || UI.inst.playerB() == null || me.DB_BATTLE_INFOS.Count == 0)
        {
            Debug.Log(me.DB_BATTLE_INFOS.Count + "  playerB:" + UI.inst.playerB());
            yield return null;
        }
        KBEngine.Avatar opp = UI.inst.playerB();//在进入同时进行了赋值，无需再次判断赋值

        Debug.Log("全部进入" + me.DB_BATTLE_INFOS.Count);



        // GameObject.Find searches active objects in all loaded scenes. Player1 is bound with true
        // and Player2 with false here, while fn_SetInitScene passes true for both.
        me.fn_InitSetPlayerAvatar(GameObject.Find("Player1").GetComponent<PlayerScript>(), true);
        opp.fn_InitSetPlayerAvatar(GameObject.Find("Player2").GetComponent<PlayerScript>(), false);



        // On a first load, MainManager is looked up, its statistics are set up with fn_InitSelf
        // (fn_SetInitScene uses fn_Init instead) and the line blocks are built; on a re-entry the
        // existing manager is reset in place.
        if (!me.isLoadedBattle)
        {
            mainManager = GameObject.Find("MainManager").GetComponent<MainManager>();
            mainManager.GetComponent<BattleStatistics>().fn_InitSelf();
            mainManager.fn_CreateLineBlocks();
        }
        else
        {
            mainManager.fn_ResetWave();//考虑性能删减后合并
            fn_ClearAll();//考虑性能删减后合并
            fn_SetInitHp_Vir();
        }



        Debug.Log("读取教学关战场");


        me.fn_InitCreate();
        opp.fn_InitCreate();

        if (me.DB_BATTLE_INFOS.Count != 0)
            me.fn_SetBattleInfos();

        opp.playerScript.fn_SetHero_Tutoria();

        // For a reconnect in the middle of an unfinished tutorial where the hand hint was showing,
        // the hand tips are started again.
        if (!TutorialBattle.self.isDoneTut && UI.inst.isReloginSetting && TutorialBattle.self.isHandShow)
        {//重连
            TutorialBattle.self.fn_StartHandTips();
        }


        me.isLoadedBattle = true;

        Debug.Log(">>IE_LoadTutorialLevel - isLoadedBattle:" + me.isLoadedBattle + "  isReloginSetting:" + UI.inst.isReloginSetting);

        // A normal entry plays the talks before the ready request; a reconnect resumes straight
        // away.
        if (!UI.inst.isReloginSetting)
        {
            StartCoroutine(Wait_SetTitleTextAndTalks());
        }
        else
        {
            fn_ReloginStart();
        }

    }


    /// <summary>
    /// Waits until the level's novice talks are finished, then sets up the novice parameters, sends
    /// the ready request and finally plays the title animation.
    /// </summary>
    IEnumerator Wait_SetTitleTextAndTalks()
    {
        KBEngine.Avatar me = UI.inst.player();
        int level = TutorialLevel.self.fn_GetCurLevel();


        TutorialBattle.self.fn_SetNoviceTalks(level);
        while (TutorialBattle.self.fn_HasTalks())
        { yield return null; }

        TutorialBattle.self.fn_InitNovicePara(level);

        // Checked again because a reconnect can begin while the talks are playing.
        if (!UI.inst.isReloginSetting)
        {
            me.reqBeReady();//正式进入开始训练
        }

        yield return StartCoroutine(TutorialBattle.self.Anim_TitleTextShow(level));
    }




    /// <summary>
    /// Yielding on the AsyncOperation resumes once loading finishes; the default load mode replaces
    /// the loaded scenes.
    /// </summary>
    public IEnumerator IE_LoadBattleScene()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync("BattleLand");
        yield return async;
    }


    /// <summary>
    /// Binds each named root object of BattleLand in root order: MainManager is set up, both
    /// players are bound, equipped and created, and BG_BGM receives the stored map and BGM ids.
    /// fn_InitPlayer2 then runs on both player scripts. Any exception stops the remaining setup and
    /// is reported.
    /// </summary>
    private void fn_SetInitScene(ref KBEngine.Avatar me, ref KBEngine.Avatar opp)
    {
        try
        {
            Scene scene = SceneManager.GetSceneByName("BattleLand");
            foreach (GameObject item in scene.GetRootGameObjects())
            {
                if (item.name == "MainManager")
                {
                    mainManager = item.GetComponent<MainManager>();
                    mainManager.GetComponent<BattleStatistics>().fn_Init();
                    mainManager.fn_CreateLineBlocks();
                }
                else if (item.name == "Player1")//角色初始数据 
                {
                    me.fn_InitSetPlayerAvatar(item.GetComponent<PlayerScript>(), true);

                    me.fn_InitEquip(true);
                    me.fn_InitCreate();
                }
                else if (item.name == "Player2")
                {
                    opp.fn_InitSetPlayerAvatar(item.GetComponent<PlayerScript>(), true);
                    opp.fn_InitEquip(true);
                    opp.fn_InitCreate();
                }
                else if (item.name == "BG_BGM")//占用第一个包 rootGameObject
                {
                    bg_bgm = item.GetComponent<BG_BGM>();
                    bg_bgm.fn_SetBattleLandMap(mapID);
                    bg_bgm.fn_SetBattleBGM(bgmID);
                }
            }
            me.playerScript.fn_InitPlayer2();
            opp.playerScript.fn_InitPlayer2();
        }
        catch (System.Exception E)
        {
            UI.inst.AddTestText_Error(E);
        }

    }
    #endregion







    /// <summary>
    /// Caches spaceType and clears me so the next onEnterWorld looks up the local player again; opp
    /// is left as it is.
    /// </summary>
    public void onAvatarEnterWorld(ulong rndUUID, int eid, KBEngine.Avatar avatar)//玩家Avatar进入
    {
        spaceType = (int)avatar.getDefinedProperty("spaceType");
        me = null;

        Debug.Log("onAvatarEnterWorld：" + avatar.id + "  name:" + avatar.avatarName);

    }




    /// <summary>
    /// The cast throws for a non-Avatar entity, and that case is only logged. The local player is
    /// skipped here; for anyone else, me is first made sure of and then the entering avatar is
    /// classified.
    /// </summary>
    public void onEnterWorld(KBEngine.Entity entity)//只用于监听到他人进入
    {
        try
        {
            KBEngine.Avatar avt = (KBEngine.Avatar)entity;

            if (avt.isPlayer()) return;

            fn_LoopSetEnterAvatar();
            fn_SetEnterAvatar(avt);

            if (opp != null)
                Debug.Log("对方onEnterWorld：<" + opp.getDefinedProperty("name") + ">进入" + "  AIState:" + opp.getDefinedProperty("AIStatus"));

        }
        catch (System.Exception)
        {
            Debug.Log("<color=#C50909FF>World" + "进入错误" + "</color>");
        }
    }

    /// <summary>
    /// While me is null, this retries every 0.3 s through Invoke by method name until
    /// UI.inst.player() returns an avatar.
    /// </summary>
    void fn_LoopSetEnterAvatar()//循环等待赋值
    {
        if (me == null)
        {
            KBEngine.Avatar avatar = UI.inst.player();
            if (avatar != null)
                fn_SetEnterAvatar(avatar);
            else
                Invoke("fn_LoopSetEnterAvatar", 0.3f);
        }
    }

    void fn_SetEnterAvatar(KBEngine.Avatar avt)
    {
        try
        {
            Debug.Log("onEnterWorld：<" + avt.getDefinedProperty("name") + ">进入" + "  AIState:" + avt.getDefinedProperty("AIStatus") + "  avtName:" + avt.avatarName + "  avtID:" + avt.id);

            avt.fn_SetAvatarName("name");
            // Fighters: the local player becomes me and, if disconnected before VS, requests
            // battle data init; playerA also becomes me; any other fighter becomes opp and its
            // heroID is passed to MatchOpponent. Non-fighters: the local player turns on watch
            // mode, and others show a watcher-entered message with xxx replaced by their name.
            if (UI.inst.isFighter(avt.id))
            {//摸摸出战玩家
                if (avt.id == UI.inst.player().id)
                {
                    me = avt;
                    if (UI.inst.isBeforeVS_Disconnected)
                        avt.reqBattleDataInit();
                }
                else if (avt.id == UI.inst.playerA().id)
                {
                    me = avt;
                }
                else
                {
                    opp = avt;
                    Debug.Log("avt.id:" + avt.id + "  opp:" + opp.id);

                    if (MatchOpponent.self != null)
                        MatchOpponent.self.fn_SetMatchedOpp((int)avt.getDefinedProperty("heroID"));
                }
            }
            else
            {//非出战玩家
                Debug.Log("观战者<" + avt.avatarName + ">进入");

                if (avt.id == UI.inst.player().id)
                    this.isWatchMode = true;
                else
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_WatcherEnter").Replace("xxx", avt.avatarName), 3);
            }
        }
        catch (System.Exception E)
        {

            UI.inst.AddTestText_Error(E);
        }
    }


    /// <summary>
    /// Returns on null, clears me or opp when the entity is the same reference, then destroys its
    /// render object. A failed cast is reported through AddTestText_Error.
    /// </summary>
    public void onLeaveWorld(KBEngine.Entity entity)
    {
        try
        {

            if (entity == null)
            {
                return;
            }

            Debug.Log("销毁：" + entity.getDefinedProperty("name") + "  hash:" + entity.GetHashCode());

            if ((KBEngine.Avatar)entity == me)
            {
                me = null;
            }
            else if ((KBEngine.Avatar)entity == opp)
            {
                opp = null;
            }

            Object.Destroy((GameObject)(entity.renderObj));


        }
        catch (System.Exception E)
        {

            UI.inst.AddTestText_Error(E);
        }
    }


    /// <summary>
    /// Leaves watch mode and sets the time scale back to normal speed.
    /// </summary>
    public void fn_ExitBattle()
    {
        isWatchMode = false;
        Time.timeScale = 1;
    }





    /// <summary>
    /// Registered in Start, but the body is empty, so position updates have no effect here.
    /// </summary>
    public void set_position(KBEngine.Entity obj)
    { }



    public void set_direction(KBEngine.Entity obj)//服务器上的方向有变化
    { }




    public void onEnterSpace(KBEngine.Entity obj)
    { }//enterSpace时触发



    /// <summary>
    /// Pressing M logs the operate IDs and hash codes of playerA and playerB when both exist.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            KBEngine.Avatar A = UI.inst.playerA();
            KBEngine.Avatar B = UI.inst.playerB();
            if (A != null && B != null)
                Debug.Log("me oID:" + A.GetOperateID + "   opp oID:" + B.GetOperateID + " me Hash:" + A.GetHashCode() + " opp Hash:" + B.GetHashCode());
        }
    }



}
