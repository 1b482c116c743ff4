/*
 * Drives the match screen. It switches between the QY and 1V1 panels and between the weekly DF and
 * monthly HY rank lists, and it saves those choices in PlayerPrefs. While a list is followed, it
 * asks the player's Avatar for rank data at most once every 30 seconds. fn_Init must run first: it
 * publishes the instance in self, loads the ruler hour windows and restores the last panel and
 * list. After a match, IE_MoveFrameIn_Entry slides the top frame in. When the Avatar's rankPara
 * holds fresh data, it copies that data into the settlement fields, animates the score bar, the
 * badge row and the five-win icons, and floats a gain or loss banner. Ruler texts and a daily
 * ruler prompt state depend on the stored day number and the current hour.
 */
using KBEngine;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameObject = UnityEngine.GameObject;

public class MatchScript : MonoBehaviour
{
    /// <summary>
    /// Set by fn_Init rather than on load, so it stays null until fn_Init has run.
    /// </summary>
    public static MatchScript self;
    public RectTransform Panel_QY;              //前盘面板
    public RectTransform Panel_1V1;             //嵌盘面板
    public Button LabButton_QY;                 //前盘按钮
    public Button LabButton_1V1;                //后盘按钮
    public RectTransform Parent_CopperAward;    //铜资铜资
    public RectTransform Parent_5WinBox;        //铜资宝箱
    public GameObject StartButton;              //开始押注按钮

    [Header("Score")]
    public RectTransform WeekIconsParent;   //一周时间图标父物体
    public RectTransform MonthIconsParent;  //一月时间图标父物体
    public Text Text_ScoreWeek;             //本周积分
    public Text Text_ScoreMoon;             //本月积分
    public Text Text_WorldRank_Week;        //周世界排名
    public Text Text_WorldRank_Moon;        //月世界排名
    public Text Text_ComboWin;              //连胜场数
    public Text Text_ComboWinMax;           //最高连胜场数
    public Sprite[] MainLabSprites = new Sprite[2];

    public Sprite[] Rank_Bottoms = new Sprite[2];  //巅峰等级的底图
    /// <summary>
    /// Gates the five-win box shake in Update; set by Click_SwitchPanel(1), cleared by panel 2 and
    /// by OnDisable.
    /// </summary>
    private bool isOpenedDF = true;

    /// <summary>
    /// Day number saved by fn_SetIcon_Time and read by the ruler checks; until that call it is 0,
    /// so no ruler day matches.
    /// </summary>
    private int WeekDayNum;

    [Header("List")]
    public Sprite[] LabSprites = new Sprite[2];
    public Sprite[] TitleIcons = new Sprite[2];
    public Sprite[] StatusIcons = new Sprite[4];

    /// <summary>
    /// Time.time of the last monthly and weekly list requests; fn_Init backdates them so the first
    /// throttled check can pass at once.
    /// </summary>
    public float BackTime_Mon = -60;
    public float BackTime_Wek = -60;
    public float BackTime_PM = -60;
    public int TestLadderPoint = 590;
    private int TestLV = 1;

    [Header("Group_Yuan")]
    public Transform Rank5Icon_Group;       //5个徽章的父物体
    public Slider Slider_LevelScore;        //阶段积分显示进度
    public Text Text_CurAndMax_QY;              //显示阶段积分在Slider上
    public Image Lab_HY;                    //切换显示月赛按钮
    public Image Lab_DF;                    //切换显示周赛按钮
    public RectTransform List_HY;           //月赛排行列表
    public RectTransform List_DF;           //巅峰赛排行列表

    public int CurPanel;                    //当前主界面显示面板
    public int CurList;                     //当前主界面显示列表
    /// <summary>
    /// Seconds that must pass between two unforced requests for the same rank list.
    /// </summary>
    private const float FreezenTime = 30;   //切换时的冷却时间

    /// <summary>
    /// While true, Update keeps refreshing the list chosen by CurList each time its cooldown runs
    /// out.
    /// </summary>
    private bool isFollowing;               //所看的排行是否实时关注

    public AnimationCurve MoveCurveOpen = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    public AnimationCurve MoveCurveClose = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    [Header("Rulers")]
    public GameObject ButtonRuler;
    public GameObject ButtonRulerLight;
    public GameObject Black_Frame_Ruler;
    public RectTransform RulesGroup;        //活动规则面板
    public Text Text_NoRuler;               //无活动文字显示
    public LocalizationText Text_HeroSoldier;   //4英雄文字显示
    public LocalizationText Text_Equip;         //装备加成文字显示
    /// <summary>
    /// Hours after time-zone conversion; each window runs from its start hour included to its end
    /// hour excluded.
    /// </summary>
    private int time1Start;                 //第一个锻造时段开始时间
    private int time1End;                   //第一个锻造时段结束时间
    private int time2Start;                 //第二个锻造时段开始时间
    private int time2End;                   //第二个锻造时段结束时间
    /// <summary>
    /// Subscribers rebuild the rule texts; fn_RunRulerSet raises it on every localization change so
    /// the texts follow the language.
    /// </summary>
    public event Action AC_RulerSet;        //规则文字设置委托
    private RectTransform Button_5WinAwardBox;
    /// <summary>
    /// True only at exactly five wins; enables the award box button and its shake in Update.
    /// </summary>
    private bool isFull5Win;                //是否是满5胜

    [Header("FrameAnim")]
    public RectTransform FrameUP;
    /// <summary>
    /// isListMove is true while a frame slide runs and blocks a second slide; isOpenFrame records
    /// whether the frame rests open at x 0 or closed at x 720.
    /// </summary>
    private bool isListMove;
    private bool isListMove_RulerRank;
    private bool isOpenFrame;

    [Header("RankBar")]
    public RectTransform Panel_AddScore;    //增减分数面板

    /// <summary>
    /// Home positions of the badge children, captured by fn_InitYuanPos; the array holds five, so
    /// the group must not have more children.
    /// </summary>
    private Vector2[] YuanPos = new Vector2[5];
    private float YuanSmallScale = 0.65f;
    private Color YuanDarkColor = new Color(0.55f, 0.55f, 0.55f, 1);

    /// <summary>
    /// Flash clones still animating, kept so OnDisable can destroy them if the screen closes
    /// mid-animation.
    /// </summary>
    private List<RectTransform> TitleFlashList = new List<RectTransform>();

    //排行榜结算参数
    private int MatchMode;
    /// <summary>
    /// Settlement values copied from the Avatar's rankPara. RankUpDown is 0 for no rank change,
    /// positive for a promotion and negative for a demotion. The Next* values describe the bar of
    /// the rank reached.
    /// </summary>
    private int OldScore;
    private int NewScore;
    private int OldMax;
    private int OldLevelRankID;
    private int NewLevelRankID;
    private int ComboWin;
    private int Old5Win;
    private int Win5Up;
    private int RankUpDown;
    private int NextNewScore;
    private int NextNewMax;

    /// <summary>
    /// Records the badge layout and resets the ruler prompt state, which is re-evaluated when this
    /// login falls on a new day.
    /// </summary>
    private void Start()
    {
        fn_InitYuanPos();
        fn_ChangeDayResetRulerState();
    }

    /// <summary>
    /// Order matters here. self and the four window hours are set before the sibling components
    /// initialise and before any ruler check reads them. The method stops early when UI.inst is
    /// missing. The award box is looked up before the panel restore because fn_SetWin5Show and
    /// Update use it.
    /// </summary>
    public void fn_Init()
    {
        MatchScript.self = this;

        time1Start = fn_GetTableTime("time1Start");
        time1End = fn_GetTableTime("time1End");
        time2Start = fn_GetTableTime("time2Start");
        time2End = fn_GetTableTime("time2End");
        GetComponent<MatchOpponent>().fn_Init();
        GetComponent<OneVsOneMain>().fn_Init();

        if (UI.inst == null) return;
        UnityEngine.Debug.Log("------------------Match Init------------------");
        Avatar avatar = UI.inst.player();
        Button_5WinAwardBox = Parent_5WinBox.Find("5WinAwardBox/Button_5WinAwardBox").GetComponent<RectTransform>();
        avatar.reqLadderRandomRules();
        avatar.fn_SetInitMatchAllParament();

        //检查上次的界面，保证能回到上次界面位置
        Click_SwitchPanel(fn_GetMatchPanel());
        Click_SwitchList(fn_GetRankListPanel());

        //重置排行列表的请求冷却时间
        BackTime_Wek = -FreezenTime;
        // Backdating both timestamps by the cooldown lets the next unforced check fire
        // immediately, since Time.time minus -30 is at least 30.
        BackTime_Mon = -FreezenTime;
        List_HY.Find("List_Scrooll").GetComponent<MatchListMonth_SetParament>().fn_SetInitParament();
        UnityEngine.Debug.Log("-------------  " + List_HY.Find("List_Scrooll").transform.parent.name);
        List_DF.Find("List_Scrooll").GetComponent<MatchListTop_SetParament>().fn_SetInitParament();
        // Captures the badge home positions again, as Start also does.
        fn_InitYuanPos();
    }

    public void OnDisable()
    {
        // With no UI_ShowMode instance, none of the cleanup below runs.
        if (UI_ShowMode.self == null) return;

        //关闭增减分数条
        Panel_AddScore.gameObject.SetActive(false);

        //清除残留在下个界面的参数
        Avatar avatar = UI.inst.player();
        if (avatar != null) avatar.fn_ResetParament_DF();

        //清除还在播放的闪动文本
        if (TitleFlashList.Count > 0)
        {
            // Walks from the end; the check skips clones that Unity has already destroyed.
            for (int i = TitleFlashList.Count - 1; i >= 0; i--)
            {
                if (TitleFlashList[i]) Destroy(TitleFlashList[i].gameObject);
            }
        }

        // Stops follow polling and the five-win shake while the screen is away.
        isOpenedDF = false;
        isFollowing = false;

        // Pairs with the subscription made in OnEnable.
        if (LocalizationManager.OnLocalize != null)
            LocalizationManager.OnLocalize -= OnLocalize;
    }

    /// <summary>
    /// With true, it follows the list matching CurList (1 is weekly, anything else monthly),
    /// unfollows the other and requests the world rank. With false, it only clears the flag and
    /// sends no unfollow request. It does nothing without a player Avatar.
    /// </summary>
    public void fn_RankFollowing(bool following)
    {
        Avatar avatar = UI.inst.player();
        if (avatar == null) return;

        isFollowing = following;
        if (following)
        {
            if (CurList == 1)
            {
                avatar.reqAddWeekRankFollowing();
                avatar.reqRemoveMonthRankFollowing();
            }
            else
            {
                avatar.reqAddMonthRankFollowing();
                avatar.reqRemoveWeekRankFollowing();
            }
            fn_UpdateWorldRank();
        }
    }

    /// <summary>
    /// Icons below the count turn white and the rest are tinted; weekNum 3 lights children 0 to 2.
    /// The week value is also kept for the ruler checks.
    /// </summary>
    public void fn_SetIcon_Time(int weekNum, int moonNum)
    {
        WeekDayNum = weekNum;
        Color BlurColor = new Color(0.2f, 0.46f, 0.62f);
        for (int i = 0; i < WeekIconsParent.childCount; i++)
        {
            WeekIconsParent.GetChild(i).GetComponent<Image>().color = i < weekNum ? Color.white : BlurColor;
        }
        for (int i = 0; i < MonthIconsParent.childCount; i++)
        {
            MonthIconsParent.GetChild(i).GetComponent<Image>().color = i < moonNum ? Color.white : BlurColor;
        }
    }

    /// <summary>
    /// 设置Ruler的显示方式
    /// </summary>
    /// <param name="timeNum"></param>
    public void fn_SetRulerTextShow(int timeNum)
    {
        // On a ruler day, the xxx, yyy, zzz and www placeholders are replaced by the four
        // converted hours. Otherwise the no-ruler text shows and both bonus texts are hidden.
        bool live = fn_isRulerDay(timeNum);
        string str = Localization.Get("IDS_MATCH_TABLE_Ruler").Replace("xxx", time1Start.ToString()).Replace("yyy", time1End.ToString()).Replace("zzz", time2Start.ToString()).Replace("www", time2End.ToString());
        Text_NoRuler.text = live ? str : Localization.Get("IDS_MATCH_TABLE_NoRuler");
        Text_HeroSoldier.gameObject.SetActive(live);
        Text_Equip.gameObject.SetActive(live);
    }

    /// <summary>
    /// 根据选定的活动规则类型来显示对应的具体文本内容
    /// </summary>
    /// <param name="Ruler"></param>
    /// <param name="Name"></param>
    /// <param name="ColorStart"></param>
    /// <param name="ColorEnd"></param>
    public void fn_SetHeroRulerText(string Ruler, string Name, string ColorStart, string ColorEnd)
    {
        // The localized name is wrapped in the caller's color markers and substituted for xxx in
        // the localized rule text; the remaining arguments are left empty.
        Text_HeroSoldier.fn_SetExtText(Localization.Get(Ruler).Replace("xxx", ColorStart + Localization.Get(Name) + ColorEnd), "", "", "", "");
    }
    public void fn_SetSoldierRulerText(string Rules, string Name, string Title, string ColorStart, string ColorEnd)
    {
        Text_HeroSoldier.fn_SetExtText(Localization.Get(Title) + Localization.Get(Rules).Replace("xxx", ColorStart + Localization.Get(Name) + ColorEnd), "", "", "", "");
    }
    public void fn_SetEquipRulerText(string Rules, string Name, string ColorStart, string ColorEnd)
    {
        Text_Equip.fn_SetExtText(Localization.Get(Rules).Replace("xxx", ColorStart + Localization.Get(Name) + ColorEnd), "", "", "", "");
    }
    /// <summary>
    /// Raises AC_RulerSet only if something subscribed; OnLocalize calls this so the rule texts are
    /// rebuilt in the current language.
    /// </summary>
    public void fn_RunRulerSet()
    {
        if (AC_RulerSet == null) return;
        AC_RulerSet();
    }
    /// <summary>
    /// Drops every subscriber at once. Later localizations leave the hero, soldier and equip texts
    /// unchanged until new handlers are added.
    /// </summary>
    public void fn_ClearRulerSet()
    {
        AC_RulerSet = null;
    }

    /// <summary>
    /// 获取锻造时间段的表格时间参数值并做时区转换
    /// </summary>
    /// <param name="strName"></param>
    /// <returns></returns>
    private int fn_GetTableTime(string strName)
    {
        object time = JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, strName);
        // Expects an hour:minute value and keeps only the hour, so 20:30 yields 20 before
        // conversion; a non-numeric hour makes int.Parse throw.
        string[] timeStr = time.ToString().Split(new char[] { ':' });
        int hour = int.Parse(timeStr[0]);
        // The converted hour is what every window comparison uses.
        return UI.inst.fn_GetTimeZoneOffset_Hour(hour);
    }

    private bool fn_ShowRulerLight()
    {
        // No light outside ruler days, whatever the hour.
        if (!fn_isRulerDay(WeekDayNum)) return false;

        DateTime now = UI.inst.fn_GetCorrectNow();
        int curHour = now.Hour;
        UnityEngine.Debug.Log("<color=#344AE7> time1Start:" + time1Start + "  time1End:" + time1End + "  time2Start:" + time2Start + "  time2End:" + time2End + "  curHour:" + curHour + "  " + (curHour >= time1Start && curHour < time1End) + "  " + (curHour >= time2Start && curHour < time2End) + "</color>");
        // True when the current hour lies inside either window.
        return fn_InTime1(curHour) || fn_InTime2(curHour);
    }

    public int fn_GetShowRulerState()
    {
        UnityEngine.Debug.Log("fn_GetShowRulerState:" + PlayerPrefs.GetInt("ShowRulerState"));
        // PlayerPrefs returns 0 when the key was never saved.
        return PlayerPrefs.GetInt("ShowRulerState");
    }

    public void fn_SetShowRulerState(int value)
    {
        PlayerPrefs.SetInt("ShowRulerState", value);
        UnityEngine.Debug.Log("<color=#5FAA70FF>fn_SetShowRulerState:</color>" + value);

        // Value 0 only stores the state, 1 also shows the ruler frame, and 2 shows the RulerOff
        // tip through RandomMap.
        if (value == 1)
        {
            Black_Frame_Ruler.SetActive(true);
        }
        else if (value == 2)
        {
            RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_MATCH_RulerOffTip"), null);
        }
    }

    private void fn_ChangeDayResetRulerState()
    {
        UnityEngine.Debug.Log("isChangeDay_Login: " + UI.inst.isChangeDay_Login);
        // The stored state is cleared on every start and is re-evaluated only for a day-change
        // login.
        fn_SetShowRulerState(0);

        if (UI.inst.isChangeDay_Login)
        {
            fn_CheckActiveRuler(); 
        }
    }

    /// <summary>
    /// 如果战术令界面没有被打开过，那么比较时间来激活状态
    /// </summary>
    private void fn_CheckActiveRuler()
    {
        //如果是新号，并且还在开服礼包箱的引导，那么无视
        Avatar avatar = UI.inst.player();
        // Accounts still in the new-player guide never get the prompt.
        if (!avatar.isDoneNewGuide()) return;

        //如果不是特定的锻造时间，那么就算在时间段，同样无视。
        if (!fn_isRulerDay(WeekDayNum)) return;

        DateTime now = UI.inst.fn_GetCorrectNow();
        int curHour = now.Hour;
        int showState = fn_GetShowRulerState();

        // The state moves 0 to 1 on entering window 1, 1 to 2 once it ends, 2 to 1 inside window
        // 2, and 1 to 2 after window 2. Each branch needs the state left by the previous one.
        if (fn_InTime1(curHour) && showState == 0)
        {
            fn_SetShowRulerState(1);
        }
        else if (fn_OutTime1(curHour) && showState == 1)
        {
            fn_SetShowRulerState(2);
        }
        else if (fn_InTime2(curHour) && showState == 2)
        {
            fn_SetShowRulerState(1);
        }
        else if (fn_OutTime2(curHour) && showState == 1)
        {
            fn_SetShowRulerState(2);
        }
    }

    /// <summary>
    /// 是否是锻造日子
    /// </summary>
    /// <param name="timeNum"></param>
    /// <returns></returns>
    private bool fn_isRulerDay(int timeNum)
    {
        // Only day numbers 3 and 6 count as ruler days.
        return timeNum == 3 || timeNum == 6;
    }

    public bool fn_InTime1(int curHour)
    {
        // Start included, end excluded: with start 12 and end 14, hours 12 and 13 match.
        return curHour >= time1Start && curHour < time1End;
    }
    public bool fn_OutTime1(int curHour)
    {
        // Matches the gap between the end of window 1 and the start of window 2.
        return curHour >= time1End && curHour < time2Start;
    }
    public bool fn_InTime2(int curHour)
    {
        return curHour >= time2Start && curHour < time2End;
    }
    public bool fn_OutTime2(int curHour)
    {
        return curHour > time2End;
    }

    /// <summary>
    /// Fills the QY view from a snapshot: bar, badge row and scores. With matchMode 0 it also shows
    /// the current rank's copper award, read from RankLevel keyed by the ID as text. Any other mode
    /// shows the five-win box instead.
    /// </summary>
    public void fn_SetUIParament_DF(int matchMode, int levelScore, int maxScore, int levelRankID, int scoreWeek, int scoreMoon, int comboWin, int win5Num)
    {
        UnityEngine.Debug.Log("★fn_SetUIParament_DF:  levelRankID:" + levelRankID + "  levelScore:" + levelScore + "  maxScore:" + maxScore + "  win5Num:" + win5Num);
        fn_ResetSlider(Slider_LevelScore, levelScore, maxScore, Text_CurAndMax_QY);
        fn_SetYuanGroupInfo(levelRankID);
        Text_ScoreWeek.text = scoreWeek + "";
        Text_ScoreMoon.text = scoreMoon + "";

        if (matchMode == 0)
        {
            UnityEngine.Debug.Log("阶段铜币显示  levelRankID:" + levelRankID + "  copper:" + JSonLoader.self.RankLevel[levelRankID + ""]["copper"]);
            Parent_CopperAward.Find("Text_Num").GetComponent<Text>().text = JSonLoader.self.RankLevel[levelRankID + ""]["copper"] + "";
            Parent_CopperAward.gameObject.SetActive(true);
            Parent_5WinBox.gameObject.SetActive(false);
        }
        else
        {
            UnityEngine.Debug.Log("切换五胜宝箱");
            Parent_CopperAward.gameObject.SetActive(false);
            Parent_5WinBox.gameObject.SetActive(true);
            fn_SetWin5Show(win5Num);
        }

        fn_SetComboWinShow(comboWin);
    }

    /// <summary>
    /// Lights the icons below win5Num and arms the award box only at exactly five, which also
    /// starts its shake in Update.
    /// </summary>
    public void fn_SetWin5Show(int win5Num)
    {
        UnityEngine.Debug.Log("fn_SetWin5Show  win5Num:" + win5Num);
        Transform Win5Icons = Parent_5WinBox.Find("5WinIcons");
        Color BlurColor = new Color(0.2f, 0.46f, 0.62f);
        for (int i = 0; i < Win5Icons.childCount; i++)
        {
            Win5Icons.GetChild(i).GetComponent<Image>().color = i < win5Num ? Color.white : BlurColor;
        }
        isFull5Win = win5Num == 5;
        Button_5WinAwardBox.GetComponent<Button>().enabled = isFull5Win;
    }

    private void fn_SetComboWinShow(int comboWin)
    {
        Text_ComboWin.text = comboWin.ToString();
        // The maximum comes from the Avatar's maxComboWin property and is shown as /max after the
        // current streak.
        Text_ComboWinMax.text = "/" + UI.inst.player().getDefinedProperty("maxComboWin");
    }

    /// <summary>
    /// Ignored when id already equals CurPanel. Panel 1 shows QY with its start button and turns
    /// rank following on; panel 2 shows 1V1, turns following off and opens the 1V1 view. The choice
    /// is saved so fn_Init can restore it. Any other id changes CurPanel only.
    /// </summary>
    public void Click_SwitchPanel(int id)
    {
        if (CurPanel == id) return;
        CurPanel = id;
        if (id == 1)
        {
            isOpenedDF = true;
            LabButton_QY.GetComponent<Image>().sprite = MainLabSprites[0];
            LabButton_1V1.GetComponent<Image>().sprite = MainLabSprites[1];
            Panel_QY.gameObject.SetActive(true);
            StartButton.SetActive(true);
            Panel_1V1.gameObject.SetActive(false);
            fn_SetMatchPanel(1);
            fn_RankFollowing(true);
            OneVsOneMain.self.fn_Close1V1();
        }
        else if (id == 2)
        {
            isOpenedDF = false;
            LabButton_QY.GetComponent<Image>().sprite = MainLabSprites[1];
            LabButton_1V1.GetComponent<Image>().sprite = MainLabSprites[0];
            Panel_QY.gameObject.SetActive(false);
            StartButton.SetActive(false);
            Panel_1V1.gameObject.SetActive(true);
            fn_SetMatchPanel(2);
            fn_RankFollowing(false);
            OneVsOneMain.self.fn_Open1V1();
        }
    }

    /// <summary>
    /// 存储所选择的竞技场主界面
    /// </summary>
    /// <param name="panelID"></param>
    private void fn_SetMatchPanel(int panelID)
    {
        PlayerPrefs.SetInt("MatchPanel", panelID);
    }
    /// <summary>
    /// 获取上一次所选择的竞技场主界面，并且默认为1
    /// </summary>
    /// <returns></returns>
    private int fn_GetMatchPanel()
    {
        //新号默认为1V1界面
        if (PlayerPrefs.GetInt("MatchPanel") == 0
            || !UI.inst.player().isDoneNewGuide())
        {
            // A stored 0 means never saved; accounts still in the guide are forced to panel 1
            // every time.
            fn_SetMatchPanel(1);
        }
        return PlayerPrefs.GetInt("MatchPanel");
    }

    /// <summary>
    /// 存储所选择的排名榜
    /// </summary>
    /// <param name="panelID"></param>
    private void fn_SetRankListPanel(int panelID)
    {
        PlayerPrefs.SetInt("RankListPanel", panelID);
    }
    /// <summary>
    /// 获取上一次所选择的排名榜，并且默认为1
    /// </summary>
    /// <returns></returns>
    private int fn_GetRankListPanel()
    {
        // Same default rule as the panel: an unsaved value becomes list 1.
        if (PlayerPrefs.GetInt("RankListPanel") == 0)
        {
            fn_SetRankListPanel(1);
        }
        return PlayerPrefs.GetInt("RankListPanel");
    }

    /// <summary>
    /// List 1 shows the DF weekly list and list 2 the HY monthly list. Either choice is saved, and
    /// its list is requested at once, bypassing the cooldown.
    /// </summary>
    public void Click_SwitchList(int id)
    {
        if (CurList == id) return;
        Avatar avatar = UI.inst.player();

        CurList = id;
        if (id == 1)
        {
            UnityEngine.Debug.Log("切换列表显示： 巅峰周赛");
            Lab_HY.sprite = LabSprites[0];
            Lab_DF.sprite = LabSprites[1];
            List_HY.gameObject.SetActive(false);
            List_DF.gameObject.SetActive(true);
            fn_SetRankListPanel(1);
            fn_CheckUpdateRankList_Week(true);
        }
        else if (id == 2)
        {
            Lab_HY.sprite = LabSprites[1];
            Lab_DF.sprite = LabSprites[0];
            List_HY.gameObject.SetActive(true);
            List_DF.gameObject.SetActive(false);
            fn_SetRankListPanel(2);
            fn_CheckUpdateRankList_Month(true);
        }
    }

    private void fn_CheckUpdateRankList_Week(bool ForceReq = false)
    {
        // Fires when 30 seconds have passed since the last weekly request, or when forced. A
        // request at 100 s lets Update trigger the next one at 130 s.
        if ((Time.time - BackTime_Wek) >= FreezenTime | ForceReq)
        {
            // The timestamp is taken before the request, so even without an Avatar the cooldown
            // restarts.
            BackTime_Wek = Time.time;
            // Each refresh also renews the follow registration and the world rank request through
            // fn_RankFollowing.
            fn_RankFollowing(true);
            Avatar avatar = UI.inst.player();
            UnityEngine.Debug.Log("请求更新周赛排名列表： 巅峰表：已过时间：  " + (Time.time - BackTime_Wek) + "  avatar:" + avatar);

            if (avatar != null)
            {
                avatar.reqLadderWeekRankList();
            }
        }
    }

    private void fn_CheckUpdateRankList_Month(bool ForceReq = false)
    {
        // Same throttle as the weekly list, timed by its own timestamp.
        if ((Time.time - BackTime_Mon) >= FreezenTime | ForceReq)
        {
            BackTime_Mon = Time.time;
            fn_RankFollowing(true);
            Avatar avatar = UI.inst.player();
            UnityEngine.Debug.Log("请求更新月赛排名列表： 巅峰表：已过时间：  " + (Time.time - BackTime_Wek) + "  avatar:" + avatar);

            if (avatar != null)
            {
                avatar.reqLadderMonthRankList();
            }
        }
    }

    /// <summary>
    /// Requests the weekly list regardless of CurList and restarts the weekly cooldown, so the next
    /// Update poll waits a full 30 seconds.
    /// </summary>
    public void fn_ForceReqLadderRankList()
    {
        Avatar avatar = UI.inst.player();
        BackTime_Wek = Time.time;
        if (avatar != null)
        {
            avatar.reqLadderWeekRankList();
        }

    }

    /// <summary>
    /// 请求世界排名
    /// </summary>
    private void fn_UpdateWorldRank()
    {
        Avatar avatar = UI.inst.player();
        if (avatar != null)
        {
            avatar.reqLadderRankPos();
        }

        // The ruler light is refreshed with every world rank request, so it tracks the hour
        // windows at the polling rate.
        ButtonRulerLight.SetActive(fn_ShowRulerLight());
    }

    /// <summary>
    /// A zero score shows rank 0, and ranks are capped at 50000. Above 200 weekly or 500 monthly,
    /// only the first digit is kept, the rest is zero-filled and a plus is added. So 1234 becomes
    /// 1000+, 60000 becomes 50000+, and a weekly 350 becomes 300+.
    /// </summary>
    public void fn_SetWorldRank(int weekRank, int monthRank, int weekScore, int mouthScore)
    {
        if (weekScore == 0)
        {
            weekRank = 0;
        }
        else if (weekRank > 50000)
        {
            weekRank = 50000;
        }

        string weekRankStr = weekRank + "";
        if (weekRank > 200)
        {
            weekRankStr = weekRankStr.Substring(0, 1).PadRight(weekRankStr.Length, '0') + "+";
        }
        Text_WorldRank_Week.text = weekRankStr;


        if (mouthScore == 0)
        {
            monthRank = 0;
        }
        else if (monthRank > 50000)
        {
            monthRank = 50000;
        }

        string monthRankStr = monthRank + "";
        if (monthRank > 500)
        {
            monthRankStr = monthRankStr.Substring(0, 1).PadRight(monthRankStr.Length, '0') + "+";
        }
        Text_WorldRank_Moon.text = monthRankStr;
    }

    public void Click_reqLadderStarRewards()
    {
        UI.inst.player().reqLadderStarRewards();
    }

    private void Update()
    {
        // Runs every frame, but the cooldown inside each check limits the actual requests.
        if (isFollowing)
        {
            if (CurList == 1)
            {
                fn_CheckUpdateRankList_Week();
            }
            else
            {
                fn_CheckUpdateRankList_Month();
            }
        }

        if (isOpenedDF)
        {
            if (isFull5Win)
            {
                // time cycles from 0.25 to 4.25 every 4/3 seconds. Only the stretch up to 1.75
                // moves the box, about half a second of shaking, and it then rests until the next
                // cycle.
                float time = Time.time * 3 % 4 + 0.25f;    //循环点从0.25开始算。
                if (time <= 1.75f)
                {
                    // PingPong(time, 0.5) swings between 0 and 0.5, giving x from 5 to -5 and an
                    // angle from -4 to 4 degrees. At both 0.25 and 1.75 it yields 0.25, i.e. x 0
                    // and angle 0, so each burst starts and ends at rest.
                    Button_5WinAwardBox.anchoredPosition = new Vector2(Mathf.PingPong(time, 0.5f) * -20 + 5, 0);
                    Button_5WinAwardBox.localEulerAngles = new Vector3(0, 0, Mathf.PingPong(time, 0.5f) * 16 - 4);
                }
            }
        }
    }

    public void OnLocalize()
    {
        fn_RunRulerSet();
        fn_SetRulerTextShow(WeekDayNum);
    }

    protected void OnEnable()
    {
        // Subscribing and then calling once fills the texts straight away for the current
        // language.
        LocalizationManager.OnLocalize += OnLocalize;
        OnLocalize();
    }

    public void fn_FrameIn()
    {
        UnityEngine.Debug.Log("fn_FrameIn");
        // Entry point after a match; the coroutine decides between sliding and snapping the frame,
        // then plays the results.
        StartCoroutine(IE_MoveFrameIn_Entry());
    }

    public IEnumerator IE_MoveFrameIn_Entry()
    {
        // Slides only when the frame is closed and no slide runs. Otherwise the frame is snapped
        // open at x 0 and the result display still proceeds.
        if (!isOpenFrame && !isListMove)
        {
            //开始计算增减条之前请求世界排名
            Avatar avatar = UI.inst.player();
            if (avatar != null)
            {
                avatar.reqLadderRankPos();
            }

            // Parks the frame off screen at x 720, the same spot IE_MoveFrameOut ends at.
            FrameUP.anchoredPosition = new Vector2(720, FrameUP.anchoredPosition.y);

            // Waits until the black fade drops to 0.2 or below, then another 0.3 s, before sliding
            // in.
            while (UI_ShowMode.self.UI_BlackFade.alpha > 0.2f)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);
            yield return StartCoroutine(IE_MoveFrameIn(FrameUP));
        }
        else
        {
            FrameUP.anchoredPosition = new Vector2(0, FrameUP.anchoredPosition.y);
        }

        yield return new WaitForSeconds(0.1f);

        // Fresh data plays the QY bar and five-win animations. Without it, the 1V1 path updates
        // the five-win icons directly and shows the copper change.
        if (UI.inst.player().rankPara.hasData)
        {
            StartCoroutine(IE_ShowRankBar());

            UnityEngine.Debug.Log("显示五胜星数：  Old5Win:" + Old5Win + "  Win5Up:" + Win5Up);
            if (Win5Up > 0)
            {
                StartCoroutine(IE_Show5WinUp(Old5Win));
            }
        }
        else
        {
            UnityEngine.Debug.Log("判断一下是否是1V1，并显示增减金额  Old5Win:" + Old5Win + "  Win5Up:" + Win5Up);
            // Uses the settlement fields as last stored by fn_SetStatisticsParament; the icons are
            // only bumped while the old count is below 4.
            if (Win5Up > 0 && Old5Win < 4)
            {
                fn_SetWin5Show(Old5Win + Win5Up);
            }

            fn_Show1V1AddCopper();
        }
    }

    /// <summary>
    /// Progress advances 1.25 per second, so the slide to x 0 takes 0.8 s along MoveCurveOpen. The
    /// impact sound plays once, past 65 percent, and only for FrameUP.
    /// </summary>
    public IEnumerator IE_MoveFrameIn(RectTransform Frame)
    {
        UnityEngine.Debug.Log("IE_MoveFrameIn");
        isListMove = true;
        Frame.gameObject.SetActive(true);
        const float MoveSpeed = 1.25f;
        bool isPlayed = false;

        Vector2 CurPos = Frame.anchoredPosition;
        float TimeProceed = 0;
        while (TimeProceed < 1)
        {
            TimeProceed = Mathf.MoveTowards(TimeProceed, 1, Time.deltaTime * MoveSpeed);
            float valueX = Mathf.Lerp(CurPos.x, 0, MoveCurveOpen.Evaluate(TimeProceed));
            Frame.anchoredPosition = new Vector2(valueX, CurPos.y);
            yield return null;

            if (TimeProceed > 0.65f && !isPlayed && Frame == FrameUP)
            {
                isPlayed = true;
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_CollisionDB, true);
            }
        }
        // Both flags change only after the slide completes.
        isOpenFrame = true;
        isListMove = false;
    }

    public void fn_FrameOut()
    {
        if (isOpenFrame && !isListMove)
        {
            FrameUP.anchoredPosition = new Vector2(0, FrameUP.anchoredPosition.y);
            StartCoroutine(IE_MoveFrameOut(FrameUP));
        }
    }

    /// <summary>
    /// Twice the opening speed: 0.4 s to x 720 along MoveCurveClose.
    /// </summary>
    public IEnumerator IE_MoveFrameOut(RectTransform Frame)
    {
        isListMove = true;
        const float MoveSpeed = 2.5f;

        Vector2 CurPos = Frame.anchoredPosition;
        float TimeProceed = 0;
        while (TimeProceed < 1)
        {
            TimeProceed = Mathf.MoveTowards(TimeProceed, 1, Time.deltaTime * MoveSpeed);
            float valueX = Mathf.Lerp(CurPos.x, 720, MoveCurveClose.Evaluate(TimeProceed));
            Frame.anchoredPosition = new Vector2(valueX, CurPos.y);
            yield return null;
        }
        isOpenFrame = false;
        isListMove = false;
    }

    /// <summary>
    /// Copies the Avatar's settlement record into fields and clears hasData on the player's record,
    /// so the same result plays only once.
    /// </summary>
    private void fn_SetStatisticsParament()
    {
        KBEngine.Avatar.RankParament record = UI.inst.player().rankPara;
        UI.inst.player().rankPara.hasData = record.hasData = false;
        MatchMode = record.matchMode;
        OldScore = record.oldLevelScore;
        NewScore = record.newLevelScore;
        OldLevelRankID = record.oldLevelRankID;
        OldMax = record.oldMax;
        ComboWin = record.comboWin;
        Old5Win = record.old5Win;
        Win5Up = record.win5Up;
        RankUpDown = record.rankUpDown;
        NextNewScore = record.nextNewLevelScore;
        NewLevelRankID = record.nextLevelRankID;
        NextNewMax = record.nextNewMax;
    }

    /// <summary>
    /// 检查是否满足了弹出条件，满足则开启协程弹出统计条，否则关闭统计条
    /// </summary>
    /// <returns></returns>
    private IEnumerator IE_ShowRankBar()
    {
        Avatar avatar = UI.inst.player();

        // hasData is read before fn_SetStatisticsParament clears it.
        bool isOk = avatar.rankPara.hasData;

        fn_SetStatisticsParament();

        // The first bar run ends at NewScore without a rank change, fills to OldMax on promotion
        // and drains to 0 on demotion.
        int FirstNewScore = RankUpDown == 0 ? NewScore : RankUpDown > 0 ? OldMax : 0;

        //显示分数增减条
        if (isOk)
        {
            // Total change across a rank change. Promotion: OldMax 100, OldScore 90 and
            // NextNewScore 5 give 15. Demotion: OldScore 10, NextNewMax 80 and NextNewScore 70
            // give -(10 + 10) = -20, the 10 lost on the old bar plus 10 on the lower one.
            int addScore = RankUpDown == 0 ? NewScore - OldScore
            : RankUpDown > 0 ? OldMax - OldScore + NextNewScore
            : -(OldScore + (NextNewMax - NextNewScore));
            fn_ShowAddScore(addScore);
        }

        UnityEngine.Debug.Log("★前期参数：  hasData:" + avatar.rankPara.hasData + "  OldScore:" + OldScore + "  NewScore:" + NewScore + "  NextNewScore:" + NextNewScore +
        "  OldMax:" + OldMax + "  NextNewMax:" + NextNewMax);

        yield return StartCoroutine(IE_BarNumShow(Slider_LevelScore, OldScore, FirstNewScore, OldMax, Text_CurAndMax_QY));
        UnityEngine.Debug.Log("--显示战绩1--  OldScore:" + OldScore + "  NewScore:" + NewScore + "  Max:" + OldMax + "  RankUpDown:" + RankUpDown + "  NewLevelRankID:" + NewLevelRankID + "  FirstNewScore:" + FirstNewScore);

        // On a rank change, the badge row shifts while the bar restarts from 0 (promotion) or full
        // (demotion) under the new maximum and runs to NextNewScore.
        if (RankUpDown != 0)
        {
            StartCoroutine(IE_YuanMove(OldLevelRankID, RankUpDown));
            int resetValue = RankUpDown > 0 ? 0 : NextNewMax;

            UnityEngine.Debug.Log("--显示战绩2--  NextNewScore:" + NextNewScore + "  NextNewMax:" + NextNewMax + "  RankUpDown:" + RankUpDown + "  resetValue:" + resetValue);
            fn_ResetSlider(Slider_LevelScore, resetValue, NextNewMax, Text_CurAndMax_QY);
            yield return StartCoroutine(IE_BarNumShow(Slider_LevelScore, resetValue, NextNewScore, NextNewMax, Text_CurAndMax_QY));
        }

        //升到满巅峰时弹出提示
        if (RankUpDown > 0 && NewLevelRankID == 17)
        {
            // Only a promotion reaching rank ID 17 shows this tip, two seconds after the bar
            // finishes.
            yield return new WaitForSeconds(2f);
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_MATCH_ToTopLevelTip"), 3);
        }
    }

    /// <summary>
    /// Clones the icon at index oldWin5Num, the next one to light, so that index must exist. The
    /// clone shrinks from 4x to 1x and fades in over about a third of a second. It is then removed
    /// and the real icons are set to the new count.
    /// </summary>
    private IEnumerator IE_Show5WinUp(int oldWin5Num)
    {
        Transform Win5Icons = Parent_5WinBox.Find("5WinIcons");
        Transform cloneIcon = Win5Icons.GetChild(oldWin5Num);
        RectTransform flashImg = Instantiate(cloneIcon, Win5Icons) as RectTransform;
        flashImg.GetComponent<Image>().color = Color.white;

        TitleFlashList.Add(flashImg);
        Color clr = flashImg.GetComponent<Image>().color;
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Strength, true);
        float delay = 1;
        // The loop also ends if OnDisable has destroyed the clone.
        while (flashImg && delay > 0)
        {
            delay = Mathf.Clamp01(delay - Time.deltaTime * 3);
            flashImg.localScale = Vector3.one * (1 + Mathf.Pow(delay, 0.8f) * 3);
            clr.a = Mathf.Pow(1 - delay, 0.8f);
            flashImg.GetComponent<Image>().color = clr;
            yield return null;
        }

        TitleFlashList.Remove(flashImg);
        Destroy(flashImg.gameObject);
        fn_SetWin5Show(Old5Win + Win5Up);
    }

    //--------------------  巅峰格子  --------------------//
    private void fn_InitYuanPos()
    {
        // Reads the positions from the current layout each time it is called.
        for (int i = 0; i < Rank5Icon_Group.childCount; i++)
        {
            //记录坐标
            Transform child = Rank5Icon_Group.GetChild(i);
            YuanPos[i] = child.GetComponent<RectTransform>().anchoredPosition;
        }
    }

    /// <summary>
    /// Restores the resting layout: the middle child at index 2 full size and white, the others at
    /// 0.65 scale and darkened.
    /// </summary>
    private void fn_ResetYuanPosClr(int levelRankID, int dir)
    {
        for (int i = 0; i < Rank5Icon_Group.childCount; i++)
        {
            //还原坐标、大小与颜色
            Transform child = Rank5Icon_Group.GetChild(i);
            child.GetComponent<RectTransform>().anchoredPosition = YuanPos[i];
            child.localScale = Vector3.one * (i == 2 ? 1 : YuanSmallScale);
            child.GetComponent<Image>().color = i == 2 ? Color.white : YuanDarkColor;
        }
    }

    /// <summary>
    /// Each child at i + dir slides to slot i's home position over 0.5 s. With dir 1, child 3 moves
    /// to the centre and brightens while child 2 dims and shrinks. The layout then snaps back and
    /// the labels are redrawn for levelRankID + dir, so the motion becomes a content shift.
    /// </summary>
    public IEnumerator IE_YuanMove(int levelRankID, int dir)
    {
        float delay = 0;
        // Clamp01 makes delay reach exactly 1, so this exact comparison ends the loop.
        while (delay != 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2);

            for (int i = 0; i < Rank5Icon_Group.childCount; i++)
            {
                //根据delay值刷新坐标
                int _i = i + dir;
                if (_i >= 0 && _i < Rank5Icon_Group.childCount)
                {
                    Transform child = Rank5Icon_Group.GetChild(_i);
                    child.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(YuanPos[_i], YuanPos[i], delay);

                    if (_i == 2)
                    {
                        child.GetComponent<Image>().color = Color.Lerp(Color.white, YuanDarkColor, delay);
                        child.localScale = Vector3.one * Mathf.Lerp(1, YuanSmallScale, delay);
                    }
                    else if (_i == 2 + dir)
                    {
                        child.GetComponent<Image>().color = Color.Lerp(YuanDarkColor, Color.white, delay);
                        child.localScale = Vector3.one * Mathf.Lerp(YuanSmallScale, 1, delay);
                    }
                }

            }
            yield return null;
        }

        fn_ResetYuanPosClr(levelRankID, dir);
        fn_SetYuanGroupInfo(levelRankID + dir);

        // A promotion plays the sharp sound and two flashes 0.15 s apart; a demotion plays the
        // weaken sound and one flash.
        MainSound.self.fn_PlayEffectSound(dir > 0 ? MainSound.self.Sound_Sharp : MainSound.self.Sound_Weaken, true);
        StartCoroutine(FlashText(dir));
        if (dir > 0)
        {
            yield return new WaitForSeconds(0.15f);
            StartCoroutine(FlashText(dir));
        }

        
    }

    /// <summary>
    /// Copies the centre badge's level text without outline or shadow. Over about a third of a
    /// second it fades out, growing from 1x to 4x on promotion or shrinking from 4x to 1x on
    /// demotion.
    /// </summary>
    private IEnumerator FlashText(int dir)
    {
        Transform child = Rank5Icon_Group.GetChild(2);
        RectTransform flashText = (Instantiate(child.Find("Text_Level"), child) as RectTransform);

        TitleFlashList.Add(flashText);
        Color clr = flashText.GetComponent<Text>().color;
        flashText.GetComponent<Outline>().enabled = false;
        flashText.GetComponent<Shadow>().enabled = false;
        float delay = 0;
        while (flashText && delay < 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 3);
            flashText.localScale = Vector3.one * (1 + Mathf.Pow(dir > 0 ? delay : 1 - delay, 0.8f) * 3);
            clr.a = Mathf.Pow(1 - delay, 0.8f);
            flashText.GetComponent<Text>().color = clr;
            yield return null;
        }

        TitleFlashList.Remove(flashText);
        Destroy(flashText.gameObject);
    }

    /// <summary>
    /// Child i shows rank levelRankID + i - 2, so child 2 is the current rank; 5 gives ranks 3 to
    /// 7. IDs below 1 are clamped to 1. An ID missing from RankLevel takes its title from the entry
    /// keyed by the table's count, while the level number and background still use that ID. IDs up
    /// to 16 get the first background, higher ones the second.
    /// </summary>
    public void fn_SetYuanGroupInfo(int levelRankID)
    {
        for (int i = 0; i < Rank5Icon_Group.childCount; i++)
        {
            Transform FatherT = Rank5Icon_Group.GetChild(i);
            Text TitleText = FatherT.Find("Text_TitleStr").GetComponent<Text>();
            Text LevelText = FatherT.Find("Text_Level").GetComponent<Text>();

            JsonData table = JSonLoader.self.RankLevel;
            int checkRankID = levelRankID + i - 2;
            if (checkRankID < 1) checkRankID = 1;
            string rankID = (table.Contains(checkRankID + "")) ? checkRankID + "" : table.Count + "";

            int addNum = UI.inst.player().fn_GetTitleNum_QY(checkRankID);
            LevelText.text = addNum.ToString();
            UI.fn_SetTextKey(TitleText.transform, table[rankID]["title"] + "");
            FatherT.GetComponent<Image>().sprite = Rank_Bottoms[checkRankID <= 16 ? 0 : 1];
        }
    }

    //--------------------  增减分数  --------------------//
    private void fn_ShowAddScore(int addScore)
    {
        UnityEngine.Debug.Log("--fn_ShowAddScore--  OldScore:" + OldScore + "  NewScore:" + NewScore);
        // Nothing shows for a zero change or when the panel is missing.
        if (Panel_AddScore == null || addScore == 0) return;

        string strLable = "";
        if (addScore > 0)
        {
            // A streak above one picks the consecutive-win label.
            strLable = ComboWin > 1 ? "IDS_MATCH_ConWin" : "IDS_MATCH_Win";
        }
        else
        {
            strLable = "IDS_MATCH_Lose";
        }
        // Positive values get a plus and negatives keep their own minus sign: 15 becomes +15 and
        // -20 becomes -20, each after a leading space.
        string SumStr = (addScore > 0 ? " +" : addScore == 0 ? " -" : " ") + addScore;

        Panel_AddScore.GetChild(0).GetComponent<LocalizationText>().fn_SetExtText(strLable, SumStr, "", "", "");
        StartCoroutine(IE_ShowAddScore());
    }

    private void fn_Show1V1AddCopper()
    {
        // The copper change comes from the Avatar; zero shows nothing.
        int AddCopper = UI.inst.player().fn_GetResetCopperAward1V1();
        if (Panel_AddScore == null || AddCopper == 0) return;

        UnityEngine.Debug.Log("--fn_Show1V1AddCopper--  AddCopper:" + AddCopper);
        string strLable = AddCopper > 0 ? "IDS_MATCH_Win" : "IDS_MATCH_Lose";
        string SumStr = (AddCopper > 0 ? " +" : AddCopper == 0 ? " -" : " ") + AddCopper;

        Panel_AddScore.GetChild(0).GetComponent<LocalizationText>().fn_SetExtText(strLable, SumStr, " ", "IDS_MATCH_AwardCopper", "");
        StartCoroutine(IE_ShowAddScore());
    }

    /// <summary>
    /// Fades in while rising from y 220 to 310 in 0.5 s and holds 1.5 s. It then fades out rising
    /// to 460 and hides, about 2.5 s in all.
    /// </summary>
    private IEnumerator IE_ShowAddScore()
    {
        CanvasGroup cg = Panel_AddScore.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        Panel_AddScore.anchoredPosition = new Vector2(0, 220);
        Panel_AddScore.gameObject.SetActive(true);
        Panel_AddScore.gameObject.SetActive(true);

        float delay = 0;
        while (delay < 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2);
            cg.alpha = delay;
            Panel_AddScore.anchoredPosition = new Vector2(0, Mathf.Lerp(220, 310, delay));
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);

        delay = 0;
        while (delay < 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2);
            cg.alpha = 1 - delay;
            Panel_AddScore.anchoredPosition = new Vector2(0, Mathf.Lerp(310, 460, delay));
            yield return null;
        }
        Panel_AddScore.gameObject.SetActive(false);
    }

    /// <summary>
    /// 设置rank条的数字步骤
    /// </summary>
    /// <param name="sliderBar"></param>
    /// <param name="oldScore"></param>
    /// <param name="max"></param>
    /// <param name="Text_Num"></param>
    private void fn_ResetSlider(Slider sliderBar, float oldScore, float max, Text Text_Num = null)
    {
        // The maximum is set before the value because a Slider clamps its value to the current
        // range.
        sliderBar.maxValue = max;
        sliderBar.value = oldScore;
        if (Text_Num)
            Text_Num.text = ((int)oldScore) + "/" + max;
    }

    /// <summary>
    /// Moves 10 points per second toward newValue, updating the slider and a truncated current/max
    /// text; 30 to 45 takes 1.5 s. MoveTowards lands exactly on the target, so the loop ends.
    /// </summary>
    private IEnumerator IE_BarNumShow(Slider sliderBar, float oldScore, float newValue, int max, Text Text_Num = null)
    {
        while (oldScore != newValue)
        {
            oldScore = Mathf.MoveTowards(oldScore, newValue, Time.deltaTime * 10f);
            sliderBar.value = oldScore;
            if (Text_Num)
                Text_Num.text = ((int)oldScore) + "/" + max;
            yield return null;
        }
    }

    /// <summary>
    /// Same 10-per-second count as IE_BarNumShow, for a text with no slider.
    /// </summary>
    private IEnumerator IE_NumShow(float oldScore, float newValue, Text Text_Num)
    {
        while (oldScore != newValue)
        {
            oldScore = Mathf.MoveTowards(oldScore, newValue, Time.deltaTime * 10f);
            Text_Num.text = ((int)oldScore) + "";
            yield return null;
        }
    }
}
