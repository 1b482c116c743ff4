/*
 * Runs the end-of-battle result dialog for single-player expedition battles. Awake caches the
 * dialog's widgets by path. Callers then supply the hero's starting stamina and expedition
 * snapshot (fn_SetHeroInfo), stat deltas, and account and expedition exp values.
 * shell_ShowResult_Expedition starts a coroutine that shows the win/lose banner, floats numbers
 * for stat changes, animates the expedition and account exp bars (refilling from zero on a
 * level-up), lists earned remarks on a win, and finally reveals the exit button. Expedition values
 * are read live from player properties, so fn_SetHeroInfo must run before the battle changes them
 * and fn_SetExpParament_EX after.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExpeditionBattle : MonoBehaviour
{

    /// <summary>
    /// Overwritten by each instance's Awake, so it points at the most recently created one.
    /// </summary>
    public static ExpeditionBattle self;

    Button ButtonExit;
    public RectTransform GameEndIllusory_Black; //结束战斗对话框

    /// <summary>
    /// Account exp values for ExpSlider, which always uses a fixed 0 to 100 range.
    /// </summary>
    public int OldExp; //0 退出时得到的
    public int NewExp;
    public int NextNewExp;
    public int OldLV; //0退出时得到的
    /// <summary>
    /// Zero means no level-up; the coroutine checks NewLV &gt; 0 before running the second account
    /// bar pass.
    /// </summary>
    public int NewLV;

    #region 静态数值
    //静态属性                                                        
    Text Text_ST, Text_HP;
    Slider slider_Hp;
    int ST, HP, initHP;
    /// <summary>
    /// Signed deltas added to ST and HP in fn_ShowHpDec; when DecST is zero the whole delta step is
    /// skipped, even if DecHP is not.
    /// </summary>
    int DecST, DecHP;

    /// <summary>
    /// Captured when the result coroutine starts and compared against 3 for the quick-win remark.
    /// </summary>
    int BattleTime;
    //经验等级
    Text Text_LV;
    #endregion
    #region 无尽数值
    //经验等级
    Text Text_LV_EX;
    Slider ExpSlider;
    int OldExp_EX;

    /// <summary>
    /// Expedition HP at battle start, the baseline for the HP decrease shown at the end.
    /// </summary>
    int IllHP;
    Slider PowSlider;
    Text Text_IllHp;
    Image Fragment;
    RectTransform Panel_IllPow;

    /// <summary>
    /// Range of the expedition exp bar; fn_SetExpParament_EX sets NewExp_EX to this value on a
    /// level-up so the first pass fills the bar.
    /// </summary>
    int ExpMax_EX = 100;
    int NewExp_EX; //退出时得到的
    int NextNewExp_EX;
    int OldLV_EX; //-1直接退出游戏时得到的
    int NewLV_EX;
    #endregion


    RectTransform Remarks;
    Image HeroPic, Image_WinLose;

    void Awake()
    {
        fn_Init();

    }
    /// <summary>
    /// Transform.Find returns null for a missing path, so a renamed child makes the following
    /// GetComponent call throw here. The exit button and every remark start hidden, so only remarks
    /// earned later become visible.
    /// </summary>
    void fn_Init()
    {
        self = this;

        var Object_TopPanel = GameEndIllusory_Black.Find("TopPanel").GetComponent<RectTransform>();
        HeroPic = Object_TopPanel.Find("HeroBG/HeroPic").GetComponent<Image>();
        Text_ST = Object_TopPanel.Find("HeroBG/Text_St").GetComponent<Text>();
        Text_HP = Object_TopPanel.Find("HeroBG/Text_Hp").GetComponent<Text>();
        Image_WinLose = Object_TopPanel.Find("Image_WinLost").GetComponent<Image>();


        var Object_StatPanel = GameEndIllusory_Black.Find("StatPanel").GetComponent<RectTransform>();  //统计
        ExpSlider = Object_StatPanel.Find("Panel_Exp/Slider_Exp").GetComponent<Slider>();
        Text_LV = Object_StatPanel.Find("Panel_Exp/Text_LV").GetComponent<Text>();

        ButtonExit = GameEndIllusory_Black.Find("ButtonExit").GetComponent<Button>();

        ButtonExit.gameObject.SetActive(false);

        var Object_IllusoryPanel = GameEndIllusory_Black.Find("IllusoryPanel").GetComponent<RectTransform>(); //无尽拼图
        slider_Hp = Object_IllusoryPanel.Find("Slider_Hp").GetComponent<Slider>();
        Text_IllHp = Object_IllusoryPanel.Find("Text_IllHp").GetComponent<Text>();
        Panel_IllPow = Object_IllusoryPanel.Find("Panel_IllPow").GetComponent<RectTransform>();
        Fragment = Object_IllusoryPanel.Find("Fragment_Bottom/Fragment").GetComponent<Image>();
        PowSlider = Panel_IllPow.Find("Slider_Power").GetComponent<Slider>();
        Text_LV_EX = Panel_IllPow.Find("Text_LV").GetComponent<Text>();

        Remarks = Object_StatPanel.Find("Remarks").GetComponent<RectTransform>();
        foreach (RectTransform stateObj in Remarks)
        {
            stateObj.gameObject.SetActive(false);
        }
    }

    void Start()
    {
    }

    //主界面通知退出界面更新经验
    public void fn_SetExpParament(int oldExp, int newExp, int oldLV, int nextNewExp = 0, int newLV = 0)
    {
        // Stores values only; nothing is animated until the result coroutine runs.
        OldExp = oldExp;
        OldLV = oldLV;

        NewExp = newExp;
        NextNewExp = nextNewExp;
        NewLV = newLV; //只有获得经验升级时有效
    }
    //单人战斗判定主角经验
    public void fn_SetExpParament_EX()
    {
        // Compares the current level with OldLV_EX captured in fn_SetHeroInfo. Example: old level
        // 3 with 80 exp, now level 4 with 20 exp, gives NewExp_EX 100 and NextNewExp_EX 20, so the
        // bar runs 80 to 100, then 0 to 20.
        NewLV_EX = GetLV();

        if (NewLV_EX > OldLV_EX)
        {
            NewExp_EX = 100;
            NextNewExp_EX = GetExp();
        }
        else
        {
            NewExp_EX = GetExp();
        }
    }

    /// <summary>
    /// Puts both bars back at their start-of-battle values before the increase is animated.
    /// </summary>
    void fn_ResetBars()
    {
        //主角
        Text_LV.text = Localization.Get("IDS_HEROINFO_Level") + " " + OldLV.ToString();
        Debug.Log("fn_ResetBars  OldExp:" + OldExp);
        fn_ResetSlider(ExpSlider, OldExp, 0, 100);
        //进度
        fn_ResetSlider(PowSlider, OldExp_EX, 0, ExpMax_EX);

        ButtonExit.gameObject.SetActive(false);
    }

    void fn_ResetSlider(Slider slider, float oldScore, float min, float max, Text Text_Num = null)
    {
        // A zero-width range is widened down to 0; min 5 and max 5 become 0 to 5.
        slider.minValue = min != max ? min : 0;
        slider.maxValue = max;

        slider.value = oldScore;
        if (Text_Num)
        {
            Text_Num.text = ((int)oldScore).ToString() + " / " + max.ToString();
        }
    }

    /// <summary>
    /// Moves the bar 10 units per second times speed: 10 with a label, 50 without. 80 to 100
    /// without a label takes about 0.4 seconds. Slider clamps its value to maxValue, so the loop
    /// also ends at the top even if the target lies beyond it.
    /// </summary>
    IEnumerator IE_BarNumShow(Slider slider, float oldScore, float newValue, Text Text_Num = null)
    {
        float speed = Text_Num ? 1 : 5;
        while (slider.value != newValue && slider.value < slider.maxValue)
        {
            slider.value = Mathf.MoveTowards(slider.value, newValue, Time.deltaTime * 10f * speed);
            if (Text_Num)
            {
                Text_Num.text = ((int)slider.value).ToString() + " / " + slider.maxValue.ToString();
            }
            yield return null;
        }
    }

    public void shell_ShowResult_Expedition(PlayerScript Winner, float waitTime = 1f)
    {
        if (Winner == null)
            return;
        // A null winner shows nothing; a win means the winner's GameObject is named exactly
        // "Player1".
        bool win_lose = Winner.name.Equals("Player1");

        StartCoroutine(Wait_ShowResult_Expedition(win_lose, waitTime));
    }

    IEnumerator Wait_ShowResult_Expedition(bool win_lose, float waitTime)
    {
        //统计
        BattleTime = MainManager.self.fn_GetBattleTime();

        // BattleTime is read before this delay, so the delay does not affect it.
        yield return new WaitForSeconds(waitTime);
        Debug.Log("单人征战 结束战斗对话框  win_lose:" + win_lose + "  DecST:" + DecST);

        BG_BGM.self.fn_SwitchEndSound(win_lose);
        // Index 0 of the shared sprite list is the win image and index 1 the lose image.
        Image_WinLose.sprite = BattleStatistics.self.Win_Lose_Sprites[win_lose ? 0 : 1];
        Image_WinLose.GetComponent<Animation>().clip = Image_WinLose.GetComponent<Animation>().GetClip(win_lose ? "ImageAnim_Win" : "ImageAnim_Lose");
        GameEndIllusory_Black.gameObject.SetActive(true);

        //2-显示属性
        fn_ResetBars();
        if (DecST != 0)
        {
            yield return new WaitForSeconds(0.5f);
            fn_ShowHpDec();
        }

        Fragment.transform.parent.gameObject.SetActive(false);
        //2-显示无尽血量 并跳过获得图片时的介绍
        if ((GetHP() - IllHP) != 0)
        {
            // The HP decrease is shown only if a player exists and LastAward is 0.
            var player = UI.inst.player();
            if (player != null && player.LastAward == 0)
            {
                yield return new WaitForSeconds(0.5f);
                fn_ShowIllHpDec();
            }
        }

        //3-显示经验进度条增加量
        yield return new WaitForSeconds(0.5f);
        // Expedition bar first, from OldExp_EX to NewExp_EX (100 on a level-up).
        yield return StartCoroutine(IE_BarNumShow(PowSlider, OldExp_EX, NewExp_EX));

        Text_LV_EX.text = Localization.Get("IDS_HEROINFO_Level") + " " + GetLV().ToString();

        if (NewLV_EX > OldLV_EX) //升级时重置升级进度条
        {
            fn_ResetSlider(PowSlider, 0, 0, ExpMax_EX);
            // Second pass from an empty bar to the exp carried into the new level.
            yield return StartCoroutine(IE_BarNumShow(PowSlider, 0, NextNewExp_EX));
        }

        // Account exp bar runs after the expedition bars, then repeats the reset-and-fill pattern
        // if NewLV is set.
        yield return StartCoroutine(IE_BarNumShow(ExpSlider, OldExp, NewExp));
        Debug.Log(ExpSlider.name + "  OldExp:" + OldExp + "  NewExp:" + NewExp);
        if (NewLV > 0) //升级
        {
            LevelUpQuestTips.self.Shell_ShowLevelUp(false);
            Text_LV.text = Localization.Get("IDS_HEROINFO_Level") + " " + NewLV.ToString();
            fn_ResetSlider(ExpSlider, 0, 0, 100);
            yield return StartCoroutine(IE_BarNumShow(ExpSlider, 0, NextNewExp));
            Debug.Log(ExpSlider.name + "  NextNewExp:" + NextNewExp);
        }

        //4-显示备注
        if (win_lose)
        {
            // Each remark finishes its animation before the next one starts.
            yield return StartCoroutine(fn_ShowRemarks());
        }

        // Enabled only after every animation above has completed.
        ButtonExit.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each getter reads the player's property at call time; nothing is cached.
    /// </summary>
    int GetExp()
    {
        return (int)UI.inst.player().getDefinedProperty("expeditionExp");
    }
    //无尽HP
    int GetHP()
    {
        return (int)UI.inst.player().getDefinedProperty("expeditionHP");
    }

    int GetLV()
    {
        return (int)UI.inst.player().getDefinedProperty("expeditionLevel");
    }
    //无尽拼图HP碎片
    float GetIllHPFragment()
    {
        // Fill is the per-fragment amount times the fragment count held by the player.
        return RandomMap.self.PerHPFragment * (int)UI.inst.player().getDefinedProperty("illusoryHPFragment");
    }

    /// <summary>
    /// 显示主角信息
    /// </summary>
    /// <param name="sta">体力</param>
    public void fn_SetHeroInfo(int sta)
    {
        // Snapshots expedition exp, level and HP before the battle changes them, and sets the HP
        // bar to full. The hero icon index is CurHeroID_Base minus 1, and the icon list is taken
        // from a MainManager on this same GameObject.
        var avatar = UI.inst.player();
        ST = sta;
        Text_ST.text = ST.ToString();
        HeroPic.sprite = this.GetComponent<MainManager>().HeroIcon[avatar.CurHeroID_Base - 1];
        //本局开始时的经验
        OldExp_EX = GetExp();
        OldLV_EX = GetLV();
        //无尽
        initHP = GetHP();
        IllHP = initHP;
        slider_Hp.maxValue = IllHP;
        slider_Hp.value = IllHP;
        Text_IllHp.text = IllHP.ToString();
        Text_LV_EX.text = Localization.Get("IDS_HEROINFO_Level") + " " + GetLV().ToString();
        Fragment.fillAmount = GetIllHPFragment();
    }
    //设置胜利获得的属性
    public void fn_SetParament_StaminaHP(int decSt, int decHp)
    {
        // Only stores the deltas; fn_ShowHpDec applies them during the result sequence.
        Debug.Log("decSt:" + decSt + "  decHp:" + decHp);
        DecST = decSt;
        DecHP = decHp;
    }

    void fn_ShowHpDec()
    {
        if (DecST != 0)
        {

            // The floating number starts half the label's height below its position.
            float d = Text_ST.transform.GetComponent<RectTransform>().sizeDelta.y * -0.5f;
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_ST.transform.position, new Vector2(0, d), Text2DMove.NumberColor.White, DecST, -1);
            ST += DecST;
            Text_ST.text = ST.ToString();
        }
        if (DecHP != 0)
        {
            float d = Text_HP.transform.GetComponent<RectTransform>().sizeDelta.y * -0.5f;
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_HP.transform.position, new Vector2(0, d), Text2DMove.NumberColor.Red_Normal, DecHP, -1);
            HP += DecHP;
            Text_HP.text = HP.ToString();
        }
    }
    //显示无尽血量的减少
    void fn_ShowIllHpDec()
    {
        int newHp = GetHP();
        // Only a drop is shown: 50 to 35 floats -15 and sets the bar to 35, while a rise leaves
        // the display unchanged.
        int dec = IllHP - newHp;
        Debug.Log("fn_ShowIllHpDec  NewHp:" + newHp + "  IllHP:" + IllHP);
        if (dec > 0)
        {
            float d = Text_IllHp.transform.GetComponent<RectTransform>().sizeDelta.y * -0.5f;
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_IllHp.transform.position, new Vector2(0, d), Text2DMove.NumberColor.Red_Normal, -dec, -1);
            Text_IllHp.text = newHp.ToString();
            slider_Hp.value = newHp;
        }
    }
    /*4-显示标注
    无伤取胜:伤害0（敌人无伤害）,
    临危不乱:结束时血量为1，
    秒杀强敌:战斗时间<=3秒，
    歼灭王者:本轮击杀数>=30,
    技能大师:释放技能>=6次,
    惜败:死于BOSS之手
    */
    IEnumerator fn_ShowRemarks()
    {
        // Child order under Remarks is fixed: 0 no damage, 1 one HP left, 2 quick win, 3 kill
        // count, 4 skill count, 5 boss kill.
        List<Transform> RemarksState = new List<Transform>();
        // With no player the coroutine ends and no remarks are shown.
        var avater = UI.inst.playerA();
        if (avater == null)
        {
            yield break;
        }

        bool bossKill = avater.playerScript.GetSet_FrontKillHero;
        int curHp = avater.playerScript.HitPoint;

        //无伤取胜:伤害0（敌人无伤害）,
        if (curHp == initHP)
        {
            RemarksState.Add(Remarks.GetChild(0));
        }
        //临危不乱:结束时血量为1，
        else if (curHp == 1)
        {
            RemarksState.Add(Remarks.GetChild(1));
        }
        //秒杀强敌:战斗时间<=3秒，
        if (BattleTime <= 3)
        {
            RemarksState.Add(Remarks.GetChild(2));
        }
        //歼灭王者:本轮击杀数>=30,
        if (avater.playerScript.KillNum >= 30)
        {
            RemarksState.Add(Remarks.GetChild(3));
        }
        //技能大师:释放技能>=6次
        if (avater.playerScript.UseSkillNum >= 6)
        {
            RemarksState.Add(Remarks.GetChild(4));
        }

        //惜败:死于BOSS之手
        if (bossKill)
        {
            RemarksState.Add(Remarks.GetChild(5));
        }
        Debug.Log("ShowRemarks - curHp:" + curHp + "  initHP:" + initHP + "  BattleTime:" + BattleTime + "  KillNum:" + avater.playerScript.KillNum + "  UseSkillNum:" + avater.playerScript.UseSkillNum);

        // The loop index is passed as the slot position, so earned remarks are laid out in the
        // order they were added.
        for (int i = 0; i < RemarksState.Count; i++)
        {
            var remarkTran = RemarksState[i];
            if (remarkTran != null)
            {
                yield return StartCoroutine(BattleStatistics.self.IE_ShowRemark(remarkTran, i));
            }
        }
    }
}
