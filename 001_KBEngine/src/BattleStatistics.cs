/*
 * Runs the end-of-battle result panel. fn_Init resolves the panel's child widgets by fixed path
 * and must run before the other calls. The setter methods store experience, stamina and HP
 * changes, rank score, and hero and opponent data. The IE_ShowEndPanel coroutine then plays the
 * sequence: greeting panel, result sound, reset experience bar, floating stamina and HP changes,
 * bar fill (done twice on a level-up), earned remark badges on a win, and finally the exit button.
 * Friend fights skip every animated stat step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using KBEngine;
using LitJson;
using System;

/// <summary>
/// 结算面板：显示ST，HP，经验，积分
/// </summary>
public class BattleStatistics : MonoBehaviour
{
    public static BattleStatistics self;

    public RectTransform TopPanel, OppPanel, StatPanel;
    public Sprite[] Win_Lose_Sprites = new Sprite[2];
    public int MatchMode;
    /// <summary>
    /// The experience bar works on a fixed 0 to 100 range. NextNewExp is the target the bar refills
    /// to after a level-up.
    /// </summary>
    public int OldExp, NewExp, NextNewExp, OldLV, NewLV;
    public int OldScore, NewScore, OldMin, OldMax, AddScore;
    public int ComboWin;
    public string OldTitle, NewTitle;

    Text Text_ST, Text_HP;
    /// <summary>
    /// initHP is captured once in fn_SetHeroInfo so fn_ShowRemarks can tell a full-health win.
    /// DecST and DecHP are signed changes that get added to the shown ST and HP.
    /// </summary>
    int ST, HP, initHP, DecST, DecHP;
    /// <summary>
    /// Copied from MainManager in fn_SetWinLose. A value of 3 or less earns remark 2.
    /// </summary>
    int BattleTime;

    public int RankUpDown;
    public int NextNewScore, NextNewMin, NextNewMax;
    Text Text_LV, Text_Score;
    Slider ExpSlider;
    Image HeroPic, OppHeroPic, Image_WinLose;
    Text Text_OppHeroName, Text_OppLV;
    /// <summary>
    /// Filled by fn_SetOppInfo and compared in fn_ShowRemarks against the player's own level and
    /// strength.
    /// </summary>
    int OppLV, OppStrength;
    string OppAvtName = "";
    Button AddFriendButton;
    RectTransform PanelHello_Win, PanelHello_Lose, CurPanelHello;
    RectTransform Remarks;
    Button ExitButton;

    public HeroTalk TalkScript;
    /// <summary>
    /// When true, IE_ShowEndPanel jumps straight to the exit button.
    /// </summary>
    bool isFriendFight;

    void Start()
    {
    }

    public void fn_InitSelf()
    {
        self = this;
    }

    public void fn_Init()
    {
        // Any missing child path throws here. The error goes to the UI, and the fields after the
        // failing lookup stay unset.
        try
        {
            self = this;
            HeroPic = TopPanel.Find("HeroBG/HeroPic").GetComponent<Image>();
            Text_ST = TopPanel.Find("HeroBG/Text_St").GetComponent<Text>();
            Text_HP = TopPanel.Find("HeroBG/Text_Hp").GetComponent<Text>();
            Image_WinLose = TopPanel.Find("Image_WinLost").GetComponent<Image>();

            OppHeroPic = OppPanel.Find("Panel_OppPlayer/OppBG/OppPic").GetComponent<Image>();
            Text_OppHeroName = OppPanel.Find("Panel_OppPlayer/Text_OppHeroName").GetComponent<Text>();
            AddFriendButton = OppPanel.Find("Panel_OppPlayer/Button_Req").GetComponent<Button>();
            Text_OppLV = OppPanel.Find("Panel_OppPlayer/Text_OppLV").GetComponent<Text>();
            PanelHello_Win = OppPanel.Find("PanelHello_Win").GetComponent<RectTransform>();
            PanelHello_Lose = OppPanel.Find("PanelHello_Lose").GetComponent<RectTransform>();

            ExpSlider = StatPanel.Find("Panel_Exp/Slider_Exp").GetComponent<Slider>();
            Text_LV = StatPanel.Find("Panel_Exp/Text_LV").GetComponent<Text>();

            Remarks = StatPanel.Find("Remarks").GetComponent<RectTransform>();
            // Every remark starts hidden, so fn_ShowRemarks can reveal just the ones that were
            // earned.
            foreach (RectTransform rec in Remarks)
                rec.gameObject.SetActive(false);
            Text_Score = StatPanel.Find("Panel_Score/Text_Score").GetComponent<Text>();

            // The exit button sits next to StatPanel under the same parent, not inside it.
            ExitButton = StatPanel.parent.Find("ButtonExit").GetComponent<Button>();
        }
        catch (Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    }

    /// <summary>
    /// 赋值panel左、右面板中的一些信息
    /// </summary>
    public void fn_SetWinLose(bool win_lose)
    {
        if (win_lose)
        {
            PanelHello_Win.gameObject.SetActive(true);
            PanelHello_Lose.gameObject.SetActive(false);
            CurPanelHello = PanelHello_Win;
        }
        else
        {
            PanelHello_Win.gameObject.SetActive(false);
            PanelHello_Lose.gameObject.SetActive(true);
            CurPanelHello = PanelHello_Lose;
        }
        BattleTime = MainManager.self.fn_GetBattleTime();
        // In watch mode the chosen greeting panel is hidden again, but CurPanelHello still refers
        // to it.
        if (World.self.isWatchMode)
            CurPanelHello.gameObject.SetActive(false);
    }

    /// <summary>
    /// 设置经验条左边和下一等级的新的数值信息
    /// </summary>
    /// <param name="oldExp">旧经验值</param>
    /// <param name="newExp">新经验值</param>
    /// <param name="oldLV">旧的等级数</param>
    /// <param name="nextNewExp">新的经验值，在经验条涨满后，重新从0开始涨到这个值</param>
    /// <param name="newLV">新的等级数</param>
    public void fn_SetExpParament(int oldExp, int newExp, int oldLV, int nextNewExp = 0, int newLV = 0)
    {
        // Negative experience is clamped to 0, so -5 becomes 0. The defaults of 0 for nextNewExp
        // and newLV mean no level-up, because IE_ShowEndPanel only refills the bar when NewLV > 0.
        OldExp = oldExp > -1 ? oldExp : 0;
        OldLV = oldLV;
        NewExp = newExp > -1 ? newExp : 0;
        NextNewExp = nextNewExp;
        NewLV = newLV;
    }

    /// <summary>
    /// 设置耐力值和血量变化的量
    /// </summary>
    /// <param name="decSt">耐力值变化的量</param>
    /// <param name="decHp">血量变化的量</param>
    public void fn_SetParament_StaminaHP(int decSt, int decHp)
    {
        DecST = decSt;
        DecHP = decHp;
    }

    /// <summary>
    /// 设置段位积分的变化量
    /// </summary>
    public void fn_SetStatisticsParament(int matchMode, int oldScore, int newScore, int oldMin, int oldMax, int comboWin, string oldTitle, int rankUpDown = 0, int nextNewScore = 0, int nextNewMin = 0, int nextNewMax = 0, string newTitle = "")
    {
        MatchMode = matchMode;
        OldScore = oldScore;
        NewScore = newScore;

        Debug.Log("OldScore:" + OldScore + "  NewScore:" + NewScore);
        OldMin = oldMin;
        OldMax = oldMax;
        OldTitle = oldTitle;
        ComboWin = comboWin;
        RankUpDown = rankUpDown;
        NextNewScore = nextNewScore;
        NextNewMin = nextNewMin;
        NextNewMax = nextNewMax;
        NewTitle = newTitle;
    }

    public void fn_SetHeroInfo(int sta, int hp, int heroID)
    {
        ST = sta;
        HP = hp;
        initHP = hp;
        Text_ST.text = ST.ToString();
        Text_HP.text = HP.ToString();
        // The player's icon is indexed by heroID directly, while the opponent's icon below uses
        // heroID - 1.
        HeroPic.sprite = GetComponent<MainManager>().HeroIcon[heroID];
    }
    public void fn_SetOppInfo(string oppHeroName, int oppLV, int heroID, string oppAvtName)
    {
        KBEngine.Avatar P = UI.inst.player();
        OppHeroPic.sprite = GetComponent<MainManager>().HeroIcon[heroID - 1];
        OppAvtName = oppAvtName;
        Text_OppHeroName.text = oppAvtName;
        Text_OppLV.text = oppLV.ToString();
        OppLV = oppLV;

        Debug.Log(P.avatarName + "  heroID:" + heroID + "  CurHeroID_Base:" + P.CurHeroID_Base);
        OppStrength = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, heroID, "strength").ToString());
        // The add-friend button is enabled only when the name is in neither the friend list nor
        // the pending request list, meaning both lookups return -1.
        bool isNotFriend = P.HasFriendPos_byName(OppAvtName) == -1 && P.HasReqAddPos_byName(OppAvtName) == -1;
        Debug.Log(OppAvtName + "不是朋友isNotFriend:" + isNotFriend);
        AddFriendButton.interactable = isNotFriend;
    }

    public void Click_ReqAddFriend()
    {
        if (UI.inst)
        {
            Debug.Log("请求好友:" + Text_OppHeroName.text);
            UI.inst.player().reqAddFriend(0, OppAvtName);
            // Disabled after sending, so the panel sends at most one request.
            AddFriendButton.interactable = false;
        }
    }

    /// <summary>
    /// stop after hello anims, and wait request talk.
    /// </summary>
    public void Click_ReqBattleAffterTalk(int tID)
    {
        TalkScript.fn_ShowTalk_Me(tID);
        Debug.Log("Click_ReqBattleAffterTalk:  opp:" + World.self.opp + "  playerB:" + UI.inst.playerB());
        // The player's own line is always shown locally. The server request is only sent while an
        // opponent entity exists.
        if (World.self.opp != null)
            UI.inst.player().reqBattleTalk(tID);
        // Every reply button in the active greeting panel is disabled and its label faded to alpha
        // 0.2, which leaves a single reply per battle.
        foreach (Button b in CurPanelHello.GetComponentsInChildren<Button>())
        {
            b.interactable = false;
            Text t = b.transform.GetChild(0).GetComponent<Text>();
            t.color = new Color(t.color.r, t.color.g, t.color.b, 0.2f);
        }
    }
    void fn_ResetBars()
    {
        // The bar and level label are put back to their pre-battle values, and exit is hidden
        // until the sequence finishes.
        Text_LV.text = Localization.Get("IDS_HEROINFO_Level") + " " + OldLV;
        fn_ResetSlider(ExpSlider, OldExp, 0, 100);
        ExitButton.gameObject.SetActive(false);
    }

    public IEnumerator IE_ShowEndPanel(bool win_lose, float waitTime = 0)
    {
        fn_SetWinLose(win_lose);
        yield return new WaitForSeconds(waitTime);
        BG_BGM.self.fn_SwitchEndSound(win_lose);
        fn_ResetBars();
        Image_WinLose.sprite = Win_Lose_Sprites[win_lose ? 0 : 1];
        Image_WinLose.GetComponent<Animation>().clip = Image_WinLose.GetComponent<Animation>().GetClip(win_lose ? "ImageAnim_Win" : "ImageAnim_Lose");

        MainManager.self.EndPanel.SetActive(true);

        // Example of a level-up: OldExp 80, NewExp 100, NewLV 5, NextNewExp 20. The bar fills from
        // 80 to 100, the label switches to level 5, then the bar resets and fills from 0 to 20.
        if (!isFriendFight)
        {
            // The floating numbers appear only when stamina or HP actually changed.
            if (DecST != 0 || DecHP != 0)
            {
                yield return new WaitForSeconds(0.5f);
                fn_ShowHpDec();
            }
            yield return new WaitForSeconds(0.5f);

            yield return StartCoroutine(IE_BarNumShow(ExpSlider, OldExp, NewExp));
            Debug.Log(ExpSlider.name + "  OldExp:" + OldExp + "  NewExp:" + NewExp);
            if (NewLV > 0)
            {
                LevelUpQuestTips.self.Shell_ShowLevelUp(false);
                Text_LV.text = Localization.Get("IDS_HEROINFO_Level") + " " + NewLV;
                fn_ResetSlider(ExpSlider, 0, 0, 100);
                yield return StartCoroutine(IE_BarNumShow(ExpSlider, 0, NextNewExp));
                Debug.Log(ExpSlider.name + "  NextNewExp:" + NextNewExp);
            }

            // Remarks are only evaluated and shown on a win.
            if (win_lose)
                yield return StartCoroutine(fn_ShowRemarks());

            Debug.Log("查看有没有运行到这里：  OldScore:" + OldScore + "  NewScore:" + NewScore + "  OldMin:" + OldMin + "  OldMax:" + OldMax);
        }

        // Reached in friend fights too, so the panel can always be closed.
        ExitButton.gameObject.SetActive(true);
    }

    public IEnumerator fn_ShowRemarks()
    {
        KBEngine.Avatar Me = UI.inst.playerA();
        Debug.Log(Me);
        // Without the player's avatar no remark is evaluated.
        if (Me == null) yield break;

        List<Transform> RemarksState = new List<Transform>();

        bool FrontKillHero = Me.playerScript.GetSet_FrontKillHero;
        int curHp = Me.HeroHp;
        // Full health and one HP left are mutually exclusive because of the else-if. The other
        // badges are independent, so several can stack.
        if (curHp == initHP)    //满血大捷
            RemarksState.Add(Remarks.GetChild(0));
        else if (curHp == 1)   //残血大捷
            RemarksState.Add(Remarks.GetChild(1));
        if (BattleTime <= 3)
            RemarksState.Add(Remarks.GetChild(2));
        if (Me.playerScript.KillNum >= 30)
            RemarksState.Add(Remarks.GetChild(3));
        if (Me.playerScript.UseSkillNum >= 6)
            RemarksState.Add(Remarks.GetChild(4));
        int meStrength = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, Me.HeroID_Battle, "strength").ToString());
        // Earned when the opponent is at least 5 levels or 3 strength points above the player. For
        // example, OppLV 12 against OldLV 7 qualifies.
        if (OppLV - OldLV >= 5 || OppStrength - meStrength >= 3)
            RemarksState.Add(Remarks.GetChild(5));
        if (FrontKillHero)
            RemarksState.Add(Remarks.GetChild(6));

        Debug.Log("ShowRemarks - curHp:" + curHp + "  initHP:" + initHP + "  BattleTime:" + BattleTime + "  KillNum:" + Me.playerScript.KillNum + "  UseSkillNum:" + Me.playerScript.UseSkillNum + "  OppLV-OldLV:" + (OppLV - OldLV) + "  OppStrength-meStrength:" + (OppStrength - meStrength));

        // The badges play one after another. The list position i, not the child index, decides the
        // vertical slot: the second earned badge goes to y = -32.
        for (int i = 0; i < RemarksState.Count; i++)
        {
            Transform tf = RemarksState[i];
            if (tf != null)
                yield return StartCoroutine(IE_ShowRemark(tf, i));
        }
    }
    public IEnumerator IE_ShowRemark(Transform remark, int i)
    {
        MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_Sharp);
        float delay = 0;
        CanvasGroup cg = remark.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        remark.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, i * (-32));
        remark.gameObject.SetActive(true);
        // delay rises by 3 per second, so each badge fades in and shrinks from double size to
        // normal in about a third of a second.
        while (delay < 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 3);
            cg.alpha = delay;
            remark.localScale = Vector3.one * Mathf.Lerp(2, 1, delay);
            yield return null;
        }
    }
    void fn_ResetSlider(Slider slider, float oldScore, float min, float max, Text Text_Num = null)
    {
        // When min equals max, the minimum falls back to 0 so the slider still has a usable range.
        slider.minValue = min != max ? min : 0;
        slider.maxValue = max;
        slider.value = oldScore;
        if (Text_Num)
            Text_Num.text = ((int)oldScore).ToString() + " / " + max.ToString();
    }

    IEnumerator IE_BarNumShow(Slider slider, float oldScore, float newValue, Text Text_Num = null)
    {
        // Without a label the bar moves at 50 units per second, and with one at 10. MoveTowards
        // lands exactly on the target instead of overshooting.
        float speed = Text_Num ? 1 : 5;
        while (slider.value != newValue)
        {
            slider.value = Mathf.MoveTowards(slider.value, newValue, Time.deltaTime * 10 * speed);
            if (Text_Num)
                Text_Num.text = ((int)slider.value).ToString() + " / " + slider.maxValue.ToString();
            yield return null;
        }
    }
    IEnumerator IE_NumShow(float oldScore, float newValue)
    {
        // Counts the score text toward newValue at 20 units per second, truncating to an integer
        // for display.
        while (oldScore != newValue)
        {
            oldScore = Mathf.MoveTowards(oldScore, newValue, Time.deltaTime * 20);
            Text_Score.text = ((int)oldScore).ToString();
            yield return null;
        }
    }

    void fn_ShowHpDec()
    {
        if (DecST != 0)
        {
            // The floating number starts half the text's height below it. The shown total then
            // absorbs the change, so ST 10 with DecST -2 displays 8.
            float posOffset = Text_ST.transform.GetComponent<RectTransform>().sizeDelta.y * -0.5f;
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_ST.transform.position, new Vector2(0, posOffset), Text2DMove.NumberColor.White, DecST, -1, 1.5f);
            ST += DecST;
            Text_ST.text = ST.ToString();
        }
        if (DecHP != 0)
        {
            float posOffset = Text_HP.transform.GetComponent<RectTransform>().sizeDelta.y * -0.5f;
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_HP.transform.position, new Vector2(0, posOffset), Text2DMove.NumberColor.Red_Normal, DecHP, -1, 1.5f);
            HP += DecHP;
            Text_HP.text = HP.ToString();
        }
    }
}
