using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle scene manager on the BattleLand root object "MainManager". It holds the scene parts and
/// sounds both sides share, runs the round clock (the incense burner: PreIncenseTime seconds a
/// stick, three sticks a round), turns the sword to the side whose round it is, moves the hand
/// that shows the opponent's moves, plays the board effects, and ends and leaves the battle.
/// BattleStatistics, IllusoryBattle and ExpeditionBattle sit on the same object.
/// </summary>
public class MainManager : MonoBehaviour
{
    public static MainManager self;

    [Header("Players")]
    public PlayerScript Player1;    //本方 (me)
    public PlayerScript Player2;    //对方 (opp)
    [HideInInspector]
    public PlayerScript WinPlayer;  //服务器判定的胜者
    public BattleTitle TitleScript;
    public GraphicRaycaster GR;     //战场UI射线

    [Header("Board")]
    public Transform BlockRef;      //格子模板
    public Transform BattleLine;    //两军之间的交战线
    public Transform SkillObjects_Parent;
    public Transform TextNum_Parent;
    public Transform[] SoldiersLibrary = new Transform[11];
    public Transform Ref_HeroBufferIcon;
    public Transform Ref_SoldierBufferIcon;
    public Sprite[] BufferIcon = new Sprite[26];
    public Texture[] HpBottoms = new Texture[3];    //0:HP 1:AP 2:FLAG
    public Sprite[] TeamIcons = new Sprite[2];

    [Header("Hero")]
    public Sprite[] HeroIcon = new Sprite[71];      //70 为教学对手
    public Sprite[] EquipIcon = new Sprite[32];
    public Sprite EmptySlot;
    public Color[] CountryColor = new Color[8];     //GeneralResources.CountryName
    public Sprite[] SkillButtonSprites = new Sprite[5];

    [Header("Skill objects")]
    public Transform Flag;
    public Transform Crane;
    public Transform FireChain;
    public Transform Hole;
    public Transform KillCross;
    public Transform SnareYin;
    public Transform SnareYang;
    public RectTransform JiGuang;
    public RectTransform AlignRow4Arrow;
    public Sprite[] HoleIcon = new Sprite[2];
    public AnimationCurve AnimCurve;

    [Header("Effects")]
    public ParticleSystem PS_Spark;
    public ParticleSystem PS_CarSmoke;
    public Transform WavePlane;     //冲击波
    public Transform Hand;          //对手操作的提示手
    public Transform Sword;         //回合指示剑
    public RectTransform Img_FlashWT;       //行动条归零的闪光
    public RectTransform Text_Attackable;   //可出击文字

    [Header("Round")]
    public GameObject Burner;       //香炉
    public Text Text_IncenseNum;    //剩余香数
    public Text Text_DecRound;      //回合数
    public Text Text_EndRoundPrint;
    public Text Text_OppAction;
    public Text Text_Error;
    public Text Temp_RandomID;
    public GameObject EndPanel;

    [Header("Options")]
    public bool isShowBattleCamera = true;
    public bool isUseAttackShake = true;

    [HideInInspector]
    public bool isEnd = false;          //本回合已请求结束
    [HideInInspector]
    public bool isRoundGap = false;     //回合之间
    /// <summary>
    /// Seconds used in the running round; -1 once the round has ended. RunTime reads the same
    /// state as a flag: true while a round is running.
    /// </summary>
    [HideInInspector]
    public float runTime = -1;
    public bool RunTime { get { return runTime >= 0; } }
    public int PreIncenseTime { get { return PlayerScript.PreIncenseTime; } }
    [HideInInspector]
    public int CurIncenseNum = 3;

    [Header("Sounds")]
    public AudioSource audioSource;
    public AudioSource LoopAudioSource;
    public AudioClip Sound_Click, Sound_DaDa, Sound_Bubble, Sound_ButtonDown, Sound_ButtonUp;
    public AudioClip Sound_Drum, Sound_DrumLong, Sound_FastDaDa, Sound_EndRound, Sound_Sharp, Sound_GuZhang;
    public AudioClip Sound_Attack, Sound_Blade, Sound_Blade2, Sound_Blade3, Sound_Bow, Sound_Bumb, Sound_Throw;
    public AudioClip Sound_Move, Sound_PutDown, Sound_Team, Sound_WoodShaky, Sound_JiGuang;
    public AudioClip Sound_MaRun, Sound_JuRun, Sound_RenRun, Sound_MaSi, Sound_Lang, Sound_Niu;
    public AudioClip Sound_SkillChange, Sound_SkillHoly, Sound_SkillIntensify, Sound_SkillTweet, Sound_SkillWeaken, Sound_SkillYin;

    PlayerScript CurPlayer;         //当前回合方
    float CurRoundTime = 60;
    bool isBurnerRun = false;
    bool isGameEnd = false;
    float BattleStartTime = -1;
    float GlobalVolume = 1;
    int HandMotionID = 0;
    bool isHandZoom = false;
    int SwordMotionID = 0;
    int WaveID = 0;
    List<Transform> ClearObjects = new List<Transform>();

    void Awake()
    {
        self = this;
        if (TitleScript) TitleScript.Init();
        // Panels and effects show only when the battle asks for them.
        EndPanel.SetActive(false);
        Hand.gameObject.SetActive(false);
        WavePlane.gameObject.SetActive(false);
        Img_FlashWT.gameObject.SetActive(false);
        Text_Attackable.gameObject.SetActive(false);
        Text_OppAction.gameObject.SetActive(false);
        Text_Error.gameObject.SetActive(false);
    }

    void Start()
    {
        fn_FindPlayers();
        // Unset options count as on, as in O_Setting; 2 means switched off.
        isShowBattleCamera = PlayerPrefs.GetInt("ShowBattleView") != 2;
        isUseAttackShake = PlayerPrefs.GetInt("UseAttackShake") != 2;
        if (UI.inst) GlobalVolume = UI.inst.fn_GetGlobalVolume();
    }

    void Update()
    {
        if (isBurnerRun && runTime >= 0)
        {
            runTime += Time.deltaTime;
            fn_ShowIncense();
            // Only the local player's client asks for the end when the last stick burns out.
            if (runTime >= CurRoundTime && !isEnd && CurPlayer && CurPlayer.AVATAR != null && CurPlayer.AVATAR.isPlayer())
                fn_RoundEnd();
        }

        // A normal result only records the winner; the end is shown once both boards have
        // played their queued actions.
        if (WinPlayer && !isGameEnd && Player1 && Player2
            && Player1.WD_BehaviorSequence.Count == 0 && Player2.WD_BehaviorSequence.Count == 0)
            fn_GameEnd(WinPlayer, 1.5f);
    }

    void fn_FindPlayers()
    {
        if (Player1 == null)
        {
            GameObject p1 = GameObject.Find("Player1");
            if (p1) Player1 = p1.GetComponent<PlayerScript>();
        }
        if (Player2 == null)
        {
            GameObject p2 = GameObject.Find("Player2");
            if (p2) Player2 = p2.GetComponent<PlayerScript>();
        }
        if (TitleScript) TitleScript.Init();
    }

    #region 战场初始化
    /// <summary>
    /// Builds the battle line: one block per column between the two boards, made from BlockRef.
    /// Blocks already there are kept, so a second call adds nothing.
    /// </summary>
    public void fn_CreateLineBlocks()
    {
        fn_FindPlayers();
        for (int x = BattleLine.childCount; x < PlayerScript.LISTNUM_X; x++)
        {
            Transform clone = Instantiate(BlockRef);
            clone.parent = BattleLine;
            clone.name = BlockRef.name + "Line" + x;
            clone.localPosition = new Vector3(-(PlayerScript.LISTNUM_X / 2f - 0.5f) + x, 0, 0);
            clone.eulerAngles = BattleLine.eulerAngles;
            clone.tag = "Block_BattleLine";
            BlockScript block = clone.GetComponent<BlockScript>();
            block.Coord_X = x;
            block.Coord_Y = 0;
            block.AreaID = 0;
        }
    }

    public void fn_AddToClearObject(Transform obj)
    {
        ClearObjects.Add(obj);
    }

    /// <summary>
    /// Clears what the board leaves outside the two players on a reconnect: effect copies, the
    /// hand, the sword, the error text and the running loop sound.
    /// </summary>
    public void fn_ClearOhtherObject_ForReloin()
    {
        for (int i = ClearObjects.Count - 1; i >= 0; i--)
        {
            if (ClearObjects[i]) DestroyImmediate(ClearObjects[i].gameObject);
        }
        ClearObjects.Clear();
        fn_HideHand();
        fn_SwordShow(false, true);
        fn_ShowErrorText(false);
        fn_StopLoopSound();
    }

    /// <summary>
    /// Stops a running wave and slow motion, and forgets a recorded winner, before a battle is
    /// reset in place.
    /// </summary>
    public void fn_ResetWave()
    {
        WaveID++;
        WavePlane.gameObject.SetActive(false);
        Time.timeScale = 1;
        WinPlayer = null;
        isGameEnd = false;
    }

    public void HideTitle()
    {
        if (TitleScript && TitleScript.gameObject.activeSelf)
            StartCoroutine(TitleScript.fn_PlayTitel_Last());
    }
    #endregion

    #region 回合
    public void fn_SetCurrentPlayer(bool isP1)
    {
        fn_FindPlayers();
        CurPlayer = isP1 ? Player1 : Player2;
        fn_SwordShow(true, true);
        Sword.localEulerAngles = new Vector3(0, 0, isP1 ? 0 : 180);
    }

    /// <summary>
    /// A round starts: RoundNum is shown, the clock restarts with roundTime seconds (what is left
    /// of the round, not always three sticks).
    /// </summary>
    public void fn_RoundReady(int RoundNum, bool isP1, float roundTime)
    {
        CurRoundTime = roundTime > 0 ? roundTime : PreIncenseTime * 3;
        runTime = 0;
        if (RoundNum == 1 || BattleStartTime < 0)
            BattleStartTime = Time.time;
        Text_DecRound.text = RoundNum.ToString();
        fn_ShowIncense();

        Text_EndRoundPrint.gameObject.SetActive(true);
        Text_EndRoundPrint.text = "Round:" + RoundNum + "  isPlayer1:" + isP1 + "  roundTime:" + roundTime;
    }

    void fn_ShowIncense()
    {
        CurIncenseNum = Mathf.Clamp(Mathf.CeilToInt((CurRoundTime - Mathf.Max(runTime, 0)) / PreIncenseTime), 0, 3);
        Text_IncenseNum.text = CurIncenseNum.ToString();
    }

    public void Burner_RunStop(bool OnOff)
    {
        isBurnerRun = OnOff;
    }

    public void fn_ShowBurner_Light(bool OnOff)
    {
        Transform burnerLight = Burner.transform.Find("Light");
        if (burnerLight) burnerLight.gameObject.SetActive(OnOff);
    }

    public void fn_BurnerEnd()
    {
        isBurnerRun = false;
        fn_ShowBurner_Light(false);
    }

    /// <summary>
    /// Asks the server to end the running round, once per round (isEnd is cleared at the next
    /// round start). The round is the acting side's, which is the local player or an AI opponent.
    /// </summary>
    public void fn_RoundEnd()
    {
        if (isEnd) return;
        PlayerScript roundPlayer = fn_GetRoundPlayer();
        if (roundPlayer == null || roundPlayer.AVATAR == null) return;
        isEnd = true;
        roundPlayer.AVATAR.reqRoundEnd();
    }

    PlayerScript fn_GetRoundPlayer()
    {
        if (Player1 && Player1.AVATAR != null && Player1.AVATAR.isSelfRound) return Player1;
        if (Player2 && Player2.AVATAR != null && Player2.AVATAR.isSelfRound) return Player2;
        return CurPlayer;
    }

    /// <summary>
    /// Whole minutes since round 1 started, rounded up.
    /// </summary>
    public int fn_GetBattleTime()
    {
        if (BattleStartTime < 0) return 0;
        return Mathf.CeilToInt((Time.time - BattleStartTime) / 60f);
    }

    /// <summary>
    /// Turns the sword from the side whose round ended to the other side.
    /// </summary>
    public IEnumerator IE_SwordMotion(bool isP1)
    {
        int id = ++SwordMotionID;
        Sword.gameObject.SetActive(true);
        float from = isP1 ? 0 : 180;
        float to = isP1 ? 180 : 0;
        float delay = 0;
        while (delay < 1 && id == SwordMotionID)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2);
            Sword.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(from, to, delay));
            yield return null;
        }
    }

    public void fn_SwordShow(bool OnOff, bool Immediately)
    {
        // Immediately also stops a sword turn still running.
        if (Immediately) SwordMotionID++;
        Sword.gameObject.SetActive(OnOff);
    }

    /// <summary>
    /// Shows, with cycling dots, that the opponent is acting, for as long as it is its round.
    /// </summary>
    public IEnumerator IE_ShowOppActionText()
    {
        string actText = Localization.Get("IDS_BATTLE_OppAction");
        Text_OppAction.gameObject.SetActive(true);
        int count = 0;
        while (Player2 && Player2.AVATAR != null && Player2.AVATAR.isSelfRound && !isGameEnd)
        {
            Text_OppAction.text = actText + new string('.', count % 4);
            count++;
            yield return new WaitForSeconds(0.3f);
        }
        Text_OppAction.gameObject.SetActive(false);
    }

    /// <summary>
    /// Debug line shown while a side waits for server data (Type names the data, e.g. "PB").
    /// </summary>
    public void fn_ShowErrorText(bool isShow, string Type = "", int oID = 0)
    {
        Text_Error.gameObject.SetActive(isShow);
        if (isShow)
            Text_Error.text = Type + " oID:" + oID;
    }
    #endregion

    #region 结束与退出
    /// <summary>
    /// Ends the battle once: the clock stops and the result of Winner is shown after WaitTime,
    /// on the panel of the battle type (spaceType as in PlayerScript.fn_ReloginStart).
    /// </summary>
    public void fn_GameEnd(PlayerScript Winner, float WaitTime = 0)
    {
        if (isGameEnd) return;
        isGameEnd = true;
        WinPlayer = Winner;
        runTime = -1;
        isBurnerRun = false;
        fn_StopLoopSound();
        fn_HideHand();
        fn_ShowErrorText(false);

        bool win_lose = Winner != null && Winner.name.Equals("Player1");
        int spaceType = Player1 ? Player1.spaceType : 0;
        Debug.Log("fn_GameEnd  win:" + win_lose + "  spaceType:" + spaceType + "  WaitTime:" + WaitTime);
        try
        {
            if (spaceType == 4 || (spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() > 100))
            {
                StartCoroutine(TutorialBattle.self.Wait_ShowResult_Tutorial(win_lose));
            }
            else if (spaceType == 5)
            {
                if (UI.inst.player().CurAttackTown == 0) IllusoryBattle.self.shell_ShowResult_Illusory(Winner, WaitTime);
                else ExpeditionBattle.self.shell_ShowResult_Expedition(Winner, WaitTime);
            }
            else
            {
                BattleStatistics statistics = BattleStatistics.self ? BattleStatistics.self : GetComponent<BattleStatistics>();
                StartCoroutine(statistics.IE_ShowEndPanel(win_lose, WaitTime));
            }
        }
        catch (System.Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    }

    /// <summary>
    /// Leaves the battle for the main UI: the exit of the end panel, and a spectator leaving.
    /// </summary>
    public void fn_ExitBattle()
    {
        fn_StopLoopSound();
        try
        {
            KBEngine.Avatar player = UI.inst.player();
            if (player != null)
            {
                player.reqExitBattle();
                player.inBattle = false;
                player.isLoadedBattle = false;
            }
            UI.inst.isBattleStart = false;
            if (BG_BGM.self) BG_BGM.self.fn_StopBattleBGM();
        }
        catch (System.Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
        World.self.fn_ExitBattle();
        UI_Manager.self.fn_EnterUIScene();
    }
    #endregion

    #region 提示手
    /// <summary>
    /// The hand presses on StartPos, then drags to EndPos. Wait_HandZoomTime ends when the press
    /// is done, so the move it shows can start under the hand.
    /// </summary>
    public IEnumerator IE_HandMotion(Vector3 StartPos, Vector3 EndPos)
    {
        int id = ++HandMotionID;
        isHandZoom = true;
        Hand.gameObject.SetActive(true);
        Hand.position = StartPos;
        float delay = 0;
        while (delay < 1 && id == HandMotionID)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 3);
            Hand.localScale = Vector3.one * Mathf.Lerp(2, 1, delay);
            yield return null;
        }
        if (id != HandMotionID) yield break;
        isHandZoom = false;

        delay = 0;
        while (delay < 1 && id == HandMotionID)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2);
            Hand.position = Vector3.Lerp(StartPos, EndPos, delay);
            yield return null;
        }
        yield return new WaitForSeconds(0.2f);
        if (id == HandMotionID) Hand.gameObject.SetActive(false);
    }

    public IEnumerator Wait_HandZoomTime()
    {
        while (isHandZoom) yield return null;
    }

    public void fn_HideHand()
    {
        HandMotionID++;
        isHandZoom = false;
        Hand.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops the tutorial's looping hand, e.g. when the battle camera gives the view back.
    /// </summary>
    public void fn_StopHandMotion_Tutorial()
    {
        if (TutorialBattle.self && TutorialBattle.self.isHandShow)
            TutorialBattle.self.fn_StopHandTips();
    }
    #endregion

    #region 特效
    public void fn_AttackSpark(Vector3 Pos, int size)
    {
        GameObject spark = Instantiate(PS_Spark.gameObject, Pos + (Vector3.up * 0.5f), Quaternion.identity);
        spark.transform.localEulerAngles = new Vector3(Random.Range(0, 360), 0, Random.Range(0, 360));
        if (size == 0) size = 1;
        ParticleSystem.MainModule main = spark.GetComponent<ParticleSystem>().main;
        main.startLifetime = 0.15f + (size * 0.05f);
        main.startSpeed = 5 + size;
        main.startSizeMultiplier = main.startSizeMultiplier + (0.05f * (size - 1));
        Destroy(spark, 0.3f);
    }

    public void fn_CartoonSmokeFX(Transform target)
    {
        GameObject smoke = Instantiate(PS_CarSmoke.gameObject, target.position + (Vector3.up * 0.2f), Quaternion.Euler(-90, Random.Range(0, 360), 0));
        Destroy(smoke, 1f);
    }

    /// <summary>Flash where an action bar reached zero (pos from the screen centre).</summary>
    public void fn_FlashWT(Vector2 pos)
    {
        StartCoroutine(IE_ZoomShow(Img_FlashWT, pos, 0.5f, 1.5f, 0));
    }

    public void fn_ZoomAttackbleText(Vector2 pos)
    {
        StartCoroutine(IE_ZoomShow(Text_Attackable, pos, 2f, 1f, 0.5f));
    }

    IEnumerator IE_ZoomShow(RectTransform rect, Vector2 pos, float fromScale, float toScale, float holdTime)
    {
        rect.anchoredPosition = pos;
        rect.gameObject.SetActive(true);
        float delay = 0;
        while (delay < 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 4);
            rect.localScale = Vector3.one * Mathf.Lerp(fromScale, toScale, delay);
            yield return null;
        }
        if (holdTime > 0) yield return new WaitForSeconds(holdTime);
        rect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Wave from a hero about to fall (slow motion is on meanwhile); the camera does not shake
    /// while a wave shows.
    /// </summary>
    public void shell_StartLineWave(Transform HeroTrans)
    {
        StartCoroutine(IE_Wave(HeroTrans.position, HeroTrans.position, 0.5f, 6f, 1f));
    }

    public IEnumerator IE_StartForceWave(PlayerScript player)
    {
        yield return StartCoroutine(IE_Wave(player.HeroTrans.position, player.oppScript.HeroTrans.position, 0.5f, 2f, 2f));
    }

    IEnumerator IE_Wave(Vector3 fromPos, Vector3 toPos, float fromScale, float toScale, float speed)
    {
        int id = ++WaveID;
        WavePlane.gameObject.SetActive(true);
        float delay = 0;
        while (delay < 1 && id == WaveID)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * speed);
            WavePlane.position = Vector3.Lerp(fromPos, toPos, delay);
            WavePlane.localScale = Vector3.one * Mathf.Lerp(fromScale, toScale, delay);
            yield return null;
        }
        if (id == WaveID) WavePlane.gameObject.SetActive(false);
    }

    /// <summary>
    /// Morale gathers: a point flies from the force bar to the hero.
    /// </summary>
    public IEnumerator IE_ShowForceFlyPoint(PlayerScript player)
    {
        yield return StartCoroutine(player.FX_PointFly(player.fn_GetRectViewCoord(player.Sld_Force.gameObject), player.fn_GetObjectViewCoord(player.HeroTrans), "Force"));
    }
    #endregion

    #region 声音
    /// <summary>
    /// Plays on the manager's own source, replacing what it played (BattleTitle waits on
    /// audioSource.isPlaying for a hero's voice).
    /// </summary>
    public void fn_PlaySound(AudioClip clip)
    {
        if (clip == null) return;
        audioSource.clip = clip;
        audioSource.volume = GlobalVolume;
        audioSource.Play();
    }

    /// <summary>
    /// Plays at the listener's place without cutting other sounds.
    /// </summary>
    public void fn_PlayGlobalSound(AudioClip clip)
    {
        if (clip == null) return;
        Vector3 pos = Camera.main ? Camera.main.transform.position : transform.position;
        AudioSource.PlayClipAtPoint(clip, pos, GlobalVolume);
    }

    public void fn_PlayLoopSound(AudioClip clip)
    {
        if (clip == null) return;
        if (LoopAudioSource.clip == clip && LoopAudioSource.isPlaying) return;
        LoopAudioSource.clip = clip;
        LoopAudioSource.loop = true;
        LoopAudioSource.volume = GlobalVolume;
        LoopAudioSource.Play();
    }

    public void fn_StopLoopSound()
    {
        LoopAudioSource.Stop();
    }
    #endregion
}
