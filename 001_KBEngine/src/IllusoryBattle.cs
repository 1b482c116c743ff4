/*
 * Plays the end-of-battle results panel for the illusory mode. fn_Init caches the panel's child
 * widgets. Callers then pass in the hero's stamina, stamina and HP changes, and experience and
 * level figures through fn_SetHeroInfo, fn_SetParament_StaminaHP and fn_SetExpParament. These
 * calls must come before shell_ShowResult_Illusory, because its coroutine compares the stored
 * power and HP snapshots with the player's current properties. It then animates the differences
 * step by step, with short pauses, and shows the exit button last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using KBEngine;

public class IllusoryBattle : MonoBehaviour 
{
    /// <summary>
    /// Set in fn_Init, so the most recently awakened instance is the one other code reaches.
    /// </summary>
    public static IllusoryBattle self;
    public RectTransform SkimButton;
    Button ButtonExit;             // 退出按钮

    public RectTransform GameEndIllusory_Black;  // 遇到神时的战斗结算
    public int OldExp;        //上一关剩余经验值
    public int NewExp;       //当前经验值
    public int NextNewExp;  //要升2级的情况下，升级后剩下的经验值
    public int OldLV;      //上一关英雄等级  
    public int NewLV;      //现在的英雄等级

    Text Text_ST;
    Text Text_HP;
    Slider slider_Hp;
    int ST;
    int HP;
    /// <summary>
    /// Snapshot of illusoryHP taken in fn_SetHeroInfo; fn_ShowRemarks compares the final hit points
    /// against it.
    /// </summary>
    int initHP;
    int DecST;
    int DecHP;
    /// <summary>
    /// Captured when the result coroutine starts; a value of 3 or less earns the third remark.
    /// </summary>
    int BattleTime;

    Text Text_LV;
    Slider ExpSlider;
    int illPow;
    /// <summary>
    /// Default only; fn_Init replaces it with IllusoryPowerMax from the base settings table.
    /// </summary>
    int illPowMax = 100;
    int IllHP;
    int IllHPMax = 10;

    Slider PowSlider;
    Text Text_POW;
    Text Text_AddPOW;

    Text Text_IllHp;
    Text Text_IllHpMax;
    Text Text_Content;
    Image Fragment;

    RectTransform Panel_IllPow;

    RectTransform Remarks;


    Image HeroPic;

    Image Image_WinLose;

#region 初始化

    void Awake()
    {
        fn_Init();
    }

    // 初始化
    void fn_Init()
    {
        self = this;

        // Without the loader this returns before any widget lookup, so every cached reference
        // below stays unassigned.
        if (JSonLoader.self == null)
        {
            return;
        }
        illPowMax = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "IllusoryPowerMax").ToString());

        RectTransform TopPanel = GameEndIllusory_Black.Find("TopPanel").GetComponent <RectTransform>();
        HeroPic = TopPanel.Find("HeroBG/HeroPic").GetComponent<Image>();
        Text_ST = TopPanel.Find("HeroBG/Text_St").GetComponent<Text>();
        Text_HP = TopPanel.Find("HeroBG/Text_Hp").GetComponent<Text>();
        Image_WinLose = TopPanel.Find("Image_WinLost").GetComponent<Image>();

        RectTransform StatPanel = GameEndIllusory_Black.Find("StatPanel").GetComponent<RectTransform>();
        ExpSlider = StatPanel.Find("Panel_Exp/Slider_Exp").GetComponent<Slider>();
        Text_LV = StatPanel.Find("Panel_Exp/Text_LV").GetComponent<Text>();
        ButtonExit = GameEndIllusory_Black.Find("ButtonExit").GetComponent<Button>();
        ButtonExit.gameObject.SetActive(false);

        RectTransform IllusoryPanel = GameEndIllusory_Black.Find("IllusoryPanel").GetComponent<RectTransform>();
        slider_Hp = IllusoryPanel.Find("Slider_Hp").GetComponent <Slider>();

        Text_IllHp = IllusoryPanel.Find("Text_IllHp").GetComponent<Text>();
        Text_IllHpMax = IllusoryPanel.Find("Text_IllHpMax").GetComponent<Text>();
        Text_Content = IllusoryPanel.Find("Text_Content").GetComponent<Text>();

        Panel_IllPow = IllusoryPanel.Find("Panel_IllPow").GetComponent<RectTransform>();
        Fragment = IllusoryPanel.Find("Fragment_Bottom/Fragment").GetComponent<Image>();
        Text_POW = Panel_IllPow.Find("Text_illPower").GetComponent<Text>();
        Text_AddPOW = Panel_IllPow.Find("Text_AddPower").GetComponent<Text>();
        PowSlider = Panel_IllPow.Find("Slider_Power").GetComponent<Slider>();

        Remarks = StatPanel.Find("Remarks").GetComponent<RectTransform>();
        // Enumerating a RectTransform visits its direct children; all remarks start hidden, and
        // fn_ShowRemarks picks from them by child index 0 to 5.
        foreach (RectTransform rectTs in Remarks)
        {
            rectTs.gameObject.SetActive(false);
        }
    }

    void Start()
    {

    }

    //设置上一关和这一关的经验值
    public void fn_SetExpParament(int oldExp, int newExp, int oldLV, int nextNewExp = 0, int newLV = 0)
    {
        OldExp = oldExp;
        OldLV = oldLV;
        NewExp = newExp;
        NextNewExp = nextNewExp;
        NewLV = newLV;
    }
#endregion

#region 刷新条值
    // 刷新战斗情况的slider
    void fn_ResetBars()
    {
        Text_LV.text = Localization.Get("IDS_HEROINFO_Level") + (" " + OldLV.ToString());
        Debug.Log("fn_ResetBars  OldExp:" + OldExp);
        fn_ResetSlider(ExpSlider, OldExp, 0, 100); //自传的固定为100

        fn_ResetSlider(PowSlider, illPow, 0, illPowMax, Text_POW);
        ButtonExit.gameObject.SetActive(false); //最后再显示出来
    }

    void fn_ResetSlider(Slider slider, float oldScore, float min, float max, Text Text_Num = null)
    {
        // If min equals max, min is forced to 0; for example min 100 and max 100 give a range of 0
        // to 100.
        slider.minValue = min == max ? 0 : min;
        slider.maxValue = max;
        slider.value = oldScore;

      
        if (Text_Num)
        {
            Text_Num.text = ((int)(oldScore)).ToString() + " / " + max.ToString();
        }
        
    }

    IEnumerator IE_BarNumShow(Slider slider, float oldScore, float newValue, Text Text_Num = null)
    {
        // The step is 10 × speed per second: 10 units/s when a label is shown (power bar) and 50
        // units/s without one (experience bar). For example, power moving from 20 to 50 takes 3
        // seconds.
        float speed = Text_Num ? 1 : 5;
        // The loop also stops once the bar reaches its maximum, so an animation toward a larger
        // target ends at the cap.
        while (slider.value != newValue && slider.value < slider.maxValue)
        {
            slider.value = Mathf.MoveTowards(slider.value, newValue, Time.deltaTime * 10 * speed);

            if (Text_Num)
            {
                Text_Num.text = ((int)slider.value).ToString() + " / " + slider.maxValue.ToString();
            }
            yield return null;
        }
    }
#endregion


    // 显示战斗结果
    public void shell_ShowResult_Illusory(PlayerScript Winner, float waitTime = 1f)
    {
        if (Winner == null)
        {
            return;
        }
        // The player wins only when the winner's GameObject is named Player1.
        bool Win_Lose = Winner.name.Equals("Player1");
        StartCoroutine(Wait_ShowResult_Illusory(Win_Lose, waitTime));
    }


    IEnumerator Wait_ShowResult_Illusory(bool win_lose, float waitTime)
    {
        BattleTime = MainManager.self.fn_GetBattleTime();
        yield return new WaitForSeconds(waitTime);
        Debug.Log("迷途幻境 结束战斗对话框  win_lose:" + win_lose + "  DecST:" + DecST);

        BG_BGM.self.fn_SwitchEndSound(win_lose);
        fn_SetGodText(win_lose);

        // Sprite index 0 is used for a win and 1 for a loss; the matching animation clip is
        // swapped in as well.
        Image_WinLose.sprite = BattleStatistics.self.Win_Lose_Sprites[win_lose ? 0 : 1];
        Image_WinLose.GetComponent <Animation>().clip = Image_WinLose.GetComponent<Animation>().GetClip(win_lose ? "ImageAnim_Win" : "ImageAnim_Lose");

        GameEndIllusory_Black.gameObject.SetActive(true);
        fn_ResetBars();

        // The stamina and HP popups run only when the stamina change is nonzero, even though
        // fn_ShowHpDec checks the HP change separately.
        if (DecST != 0)
        {
            yield return new WaitForSeconds(0.5f);
            fn_ShowHpDec();
        }

        Fragment.transform.parent.gameObject.SetActive(false);

        // Current illusoryHP against the snapshot from fn_SetHeroInfo; equal values skip the pause
        // and the popup.
        if (GetIllHP() - IllHP != 0) //值有变化 才显示Dec
        {
            yield return new WaitForSeconds(0.5f);
            fn_ShowIllHpDec();
        }

        yield return new WaitForSeconds(0.5f);

        // The gain is the current power minus the snapshot. For example, 40 before and 55 now
        // shows "+ 15", and the bar animates from 40 to 55.
        int NewIllPowNum = GetIllPower();
        fn_ShowAddPower(NewIllPowNum - illPow);

        yield return StartCoroutine(IE_BarNumShow(PowSlider, illPow, NewIllPowNum, Text_POW));
        yield return StartCoroutine(IE_BarNumShow(ExpSlider, OldExp, NewExp, null));
        Debug.Log(ExpSlider.name + "  OldExp:" + OldExp + "  NewExp:" + NewExp);
        //升级了
        if (NewLV > 0)
        {
            LevelUpQuestTips.self.Shell_ShowLevelUp(false);
            Text_LV.text = Localization.Get("IDS_HEROINFO_Level") + (" " + NewLV.ToString());

            fn_ResetSlider(ExpSlider, 0, 0, 100);   //展示升级后剩下的经验值
            yield return StartCoroutine(IE_BarNumShow(ExpSlider, 0, NextNewExp, null));
            Debug.Log(ExpSlider.name + "  NextNewExp:" + NextNewExp); 
        }

        // Remarks appear only on a win, and each one is awaited before the exit button shows.
        if (win_lose)
        {
            yield return StartCoroutine(fn_ShowRemarks());
        }

        ButtonExit.gameObject.SetActive(true); //最后再显示出来
    }

    void fn_SetGodText(bool win_lose)
    {
        Avatar _player = UI.inst.player();
        // The power panel is visible only when the first map parameter is zero.
        Panel_IllPow.gameObject.SetActive(_player.MapParamArray[0]==0);
        if (win_lose)
        {
            int _SpID = _player.SpID;
            // The copper text appears only on a win when map parameter 6 equals 7 and SpID is
            // neither 0 nor 100. SpID then indexes the array, and that entry is appended to the
            // localized text.
            if (_player.MapParamArray[6] == 7 && _SpID > 0 && _SpID != 100)
            {
                int[] _SpIDs = new int[] { 0,6,7,8,10,12,15 };
                Text_Content.text = Localization.Get("IDS_ILLUSORY_CopperText") + _SpIDs[_SpID];                
            }
            else
            {
                Text_Content.gameObject.SetActive(false);
            }
        }
       else
       {
            Text_Content.gameObject.SetActive(false);
       }
    }

    //得到一些数值
    int GetIllPower()
    { 
        // getDefinedProperty returns an object, and the cast unboxes it, so the stored value must
        // be a boxed int.
        return (int)UI.inst.player().getDefinedProperty("illusoryPower");
    }
    int GetIllHP()
    {
        return (int)UI.inst.player().getDefinedProperty("illusoryHP");
    }
    int GetIllHPMax()
    {
        return (int)UI.inst.player().getDefinedProperty("illusoryMaxHP");
    }
    float GetIllHPFragment()
    {
        // Scales the fragment count by the per-fragment share; the result feeds the fragment
        // image's fillAmount.
        return RandomMap.self.PerHPFragment * (int)UI.inst.player().getDefinedProperty("illusoryHPFragment");
    }
    //设置部分参数
    public void fn_SetHeroInfo(int sta)
    {
        Avatar _player = UI.inst.player();
        ST = sta;
        Text_ST.text = ST.ToString();
        // Hero icons are indexed from CurHeroID_Base minus 1, so base hero ids start at 1.
        HeroPic.sprite = GetComponent<MainManager>().HeroIcon[_player.CurHeroID_Base - 1];
        illPow = GetIllPower();
        initHP = GetIllHP();
        // The working HP starts equal to the snapshot; fn_ShowIllHpDec measures its change against
        // it.
        IllHP = initHP;
        IllHPMax = GetIllHPMax();
        slider_Hp.maxValue = IllHPMax;
        slider_Hp.value = IllHP;
        Text_IllHp.text = IllHP.ToString();
        Text_IllHpMax.text = "/" + IllHPMax.ToString();
        Fragment.fillAmount = GetIllHPFragment();
        Text_AddPOW.gameObject.SetActive(false);
    }

    // 设置体力和生命值修改的参数
    public void fn_SetParament_StaminaHP(int decSt, int decHp)
    {
        Debug.Log("decSt:" + decSt + "  decHp:" + decHp);
        DecST = decSt;
        DecHP = decHp;
    }

    //动画显示体力和生命值的变化
    void fn_ShowHpDec()
    {
        if (DecST != 0)
        {
            // Starts the popup half the label's height below the label.
            float y = Text_ST.transform.GetComponent<RectTransform>().sizeDelta.y * (-0.5f);
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_ST.transform.position, new Vector2(0, y), Text2DMove.NumberColor.White, DecST, -1, 1.5f);
            // The change is signed and added as given, so a negative value lowers the displayed
            // stamina.
            ST += DecST;
            Text_ST.text = ST.ToString();
        }
        if (DecHP != 0)
        {
            float y = Text_HP.transform.GetComponent<RectTransform>().sizeDelta.y * (-0.5f);
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_HP.transform.position, new Vector2(0, y), Text2DMove.NumberColor.Red_Normal, DecHP, -1, 1.5f);
            HP += DecHP;
            Text_HP.text = HP.ToString();
        }
    }

    void fn_ShowIllHpDec()
    {
        // The maximum is re-read before the value so the slider range matches the current
        // property.
        slider_Hp.maxValue = GetIllHPMax();
        Text_IllHpMax.text = "/" + slider_Hp.maxValue.ToString();

        int illHP = GetIllHP();
        // This local shadows the DecHP field; it holds the change in illusory HP only.
        int DecHP = illHP - IllHP;
        if (DecHP != 0)
        {
            // A rise of more than 1 is shown as a drop to zero. For example, snapshot 3 and
            // current 10 give a change of 7, so the label shows 0, the popup shows -3, and a
            // notice is queued.
            if (DecHP > 1)
            { //第一次失控 IllHP = 0 直接暗杀
                illHP = 0;
                DecHP = -IllHP;
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_ILLUSORY_NotHP"), 3);
            }
            float y = Text_IllHp.transform.GetComponent<RectTransform>().sizeDelta.y * (-0.5f);
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_IllHp.transform.position, new Vector2(0, y), Text2DMove.NumberColor.Red_Normal, DecHP, -1, 1.5f);
            Text_IllHp.text = illHP.ToString();
            slider_Hp.value = illHP;
        }
    }

    /// <summary>
    /// Shows nothing for a zero change, so the label stays hidden as set in fn_SetHeroInfo.
    /// </summary>
    void fn_ShowAddPower(int DecPW)
    {
        if (DecPW != 0)
        {
            Text_AddPOW.text = "+ " + DecPW;
            Text_AddPOW.gameObject.SetActive(true);
        }
    }

    public void fn_ShowBossSkim()
    {
        int _SpID = UI.inst.player().SpID;
        // SpID 0 or 100 hides the skim button; any other value shows it with the localized affect
        // text.
        if (_SpID == 0 || _SpID == 100)
        {
            SkimButton.gameObject.SetActive(false);
            return;
        }
        SkimButton.gameObject.SetActive(true);
        SkimButton.Find("Smear/Text").GetComponent<Text>().text = Localization.Get(LevelAffect.self.affectText);
    }

    //战斗备注
    IEnumerator fn_ShowRemarks()
    {
        List<Transform> RemarksState = new List<Transform>();
        Avatar _player = UI.inst.playerA();
        bool KillHero = _player.playerScript.GetSet_FrontKillHero;  //瞬杀英雄
        int HitPoint = _player.playerScript.HitPoint;
        //判断
        if (HitPoint == initHP)
        {
            RemarksState.Add(Remarks.GetChild(0));
        }
        else if (HitPoint == 1)
        {
            RemarksState.Add(Remarks.GetChild(1));
        }

        if (BattleTime <= 3)
        {
            RemarksState.Add(Remarks.GetChild(2));
        }
        if (_player.playerScript.KillNum >= 30)
        {
            RemarksState.Add(Remarks.GetChild(3));
        }
        if (_player.playerScript.UseSkillNum >= 6)
        {
            RemarksState.Add(Remarks.GetChild(4));
        }
        if (KillHero)     //战斗首轮瞬杀对方主将
        {
            RemarksState.Add(Remarks.GetChild(5));
        }

        Debug.Log("ShowRemarks - curHp:" + HitPoint + "  initHP:" + initHP + "  BattleTime:" + BattleTime + "  KillNum:" + _player.playerScript.KillNum + "  UseSkillNum:" + _player.playerScript.UseSkillNum);
        // Remarks play one at a time in the order added; the list position, not the child index,
        // is passed along.
        for (int i = 0; i < RemarksState.Count; i++)
        {
            Transform remarksTs = RemarksState[i];
            if (remarksTs != null)
            {
                yield return StartCoroutine(BattleStatistics.self.IE_ShowRemark(remarksTs, i));
            }
        }
    }
}
