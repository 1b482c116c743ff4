/*
 * Drives the main game UI as a single MonoBehaviour reached through the static self. It switches
 * between full-window scenes and full-screen overlays while tracking CurScene, BackScene and the
 * shown frames, so that fn_GoBack can step back. It also animates currency changes from a queue,
 * runs the new-player guide overlay with its pointing-hand animation, and pops queued tip messages
 * one at a time. Start initialises the sub-panels first and then picks the first scene from the
 * tutorial and login state. Every scene change ends in fn_SwitchUIScene_Sub, which sets the header
 * and background layout, shows the frame, re-runs the guide, and reports the scene to UI_Manager
 * and the music player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;    //载入列表库
using UnityEngine.UI;
using System;
using LitJson;

//////////////////////////////////////////////////
////
////  界面展示控制
////
//////////////////////////////////


public class UI_ShowMode : MonoBehaviour
{
    /// <summary>
    /// Background layouts applied by fn_SetBGShow. OFF hides BG_Parent, FULL shows just the full
    /// picture, SMALL shows the top bar and side lines, and SMALLMIDDLE adds the middle line.
    /// </summary>
    public enum BG_Mode
    {
        OFF,
        FULL,
        SMALL,
        SMALLMIDDLE
    }

    /// <summary>
    /// Header layouts applied by fn_SetUIInfoShow. Each value fixes which of the IF_ header groups
    /// are visible.
    /// </summary>
    public enum Info_Mode
    {
        OFF,
        STANDARD,
        DECORATE,
        DECORATE_MONEY,
        STANDARD_CENTER_NOTMONEY,
        DECORATE_HERO_MONEY
    }

    /// <summary>
    /// Click_QuickEnterScene casts a plain int to this enum, so declaration order is the numbering
    /// callers use: C_Court 0, D_Home 1, G_Shop 2, J_Match 3, M_Map 5, A_MainCity 6, T_Tutorial 19.
    /// The case numbers in Click_SwitchUIScene match these values too (7 is B_HeroSetting, 20 is
    /// M_Illusory). Inserting or reordering members changes what those integers open. NONE is
    /// BackScene's starting value.
    /// </summary>
    public enum SwitchedScene
    {
        C_Court,
        D_Home,
        G_Shop,
        J_Match,
        P_KeXiangJu,
        M_Map,

        A_MainCity,
        B_HeroSetting,
        E_Guide,
        F_Friends,
        H_Encounter,
        I_Contend,
        K_HeroInfo,
        L_SoldierInfo,
        N_PlayerInfo,
        E_GuideMode,
        I2_Contend_GJ,
        O_Setting,
        Q_EquipInfo,
        T_Tutorial,
        M_Illusory,
        M_Expedition,
        NONE
    }

#region 货币

    #region 读取排序
    /// <summary>
    /// Pending copper changes. Each entry is a two-element list: the amount added and the balance
    /// to show afterwards. fn_ChangeCopper appends entries, and IE_StartLoopShow_Copper consumes
    /// them from the front.
    /// </summary>
    List<List<int>> AddCopperSequence = new List<List<int>>();
    /// <summary>
    /// Same layout as AddCopperSequence, for gold, filled by fn_ChangeGold and drained by
    /// IE_StartLoopShow_Gold.
    /// </summary>
    List<List<int>> AddGoldSequence = new List<List<int>>();
    #endregion

    /// <summary>
    /// Set in fn_InitMoneyUI. The first child of each icon holds the Text with the amount. The
    /// icons also serve as templates that the fly effects clone, so fn_InitMoneyUI must run before
    /// any fn_Set or fn_Change call.
    /// </summary>
    private RectTransform Rect_Copper;
    private RectTransform Rect_Gold;

    /// <summary>
    /// Container for the cloned flying icons and texts. fn_ClearParentMoneyIcon empties it.
    /// </summary>
    public RectTransform CopyParent;
    
    /// <summary>
    /// Caches the copper and gold icons under IF_MoneyInfo and writes the avatar's current balances
    /// into them, cast to int. Start calls it before any scene is shown.
    /// </summary>
    void fn_InitMoneyUI()
    {
        KBEngine.Avatar localavatar = UI.inst.player();

        // These child paths must match the prefab hierarchy. If a node is renamed, Find returns
        // null and GetComponent throws.
        Rect_Copper = IF_MoneyInfo.transform.Find("I_Bottom_Copper/Icon_Copper").GetComponent<RectTransform>();
        Rect_Gold = IF_MoneyInfo.transform.Find("I_Bottom_Gold/Icon_Gold").GetComponent<RectTransform>();

        if (UI.inst)
        {
            fn_SetCopper((int)localavatar.Copper);
            fn_SetGold((int)localavatar.Gold);
        }
    }

    /// <summary>
    /// Writes the number straight into the icon's first child Text, with no animation. The gold
    /// setter below works the same way on Rect_Gold.
    /// </summary>
    public void fn_SetCopper(int Copper)
    {
        Rect_Copper.GetChild(0).GetComponent<Text>().text = Copper.ToString();
    }

    public void fn_SetGold(int Gold)
    {
        Rect_Gold.GetChild(0).GetComponent<Text>().text = Gold.ToString();
    }

    /// <summary>
    /// Queues a copper change and starts the drain coroutine unless one is already running. The
    /// isLoop flag keeps a single drain per currency, so bursts of changes play 0.5 s apart in
    /// arrival order. For example, +30→130 and +20→150 arriving together animate at 0 s and 0.5 s.
    /// Calls made while no player exists are dropped.
    /// </summary>
    public void fn_ChangeCopper(int addCopper, int Copper)
    {
        Debug.Log("改变UI钱币：" + addCopper + "  player():" + UI.inst.player());
        if (UI.inst.player() == null) { return; }

        AddCopperSequence.Add(new List<int> { addCopper, Copper });
        if (!isLoop_Copper)
        {
            StartCoroutine(IE_StartLoopShow_Copper());
        }
    }

    /// <summary>
    /// Gold counterpart of fn_ChangeCopper, feeding AddGoldSequence and IE_StartLoopShow_Gold.
    /// </summary>
    public void fn_ChangeGold(int addGold, int Gold)
    {
        Debug.Log("改变UI金版：" + addGold + "  player():" + UI.inst.player());
        if (UI.inst.player() == null) { return; }

        AddGoldSequence.Add(new List<int> { addGold, Gold });
        if (!isLoop_Gold)
        {
            StartCoroutine(IE_StartLoopShow_Gold());
        }
    }

    /// <summary>
    /// True for the lifetime of the matching drain coroutine. The fn_Change methods read them to
    /// avoid starting a second drain.
    /// </summary>
    bool isLoop_Copper;
    bool isLoop_Gold;
    /// <summary>
    /// Starts one IE_MoveIcon per queued entry without waiting for it, removes the entry, and waits
    /// 0.5 s before the next. Entries appended during a wait are picked up by the same loop.
    /// </summary>
    IEnumerator IE_StartLoopShow_Copper()
    {
        isLoop_Copper = true;
    
        while (AddCopperSequence.Count > 0)
        {
            List<int> Data = AddCopperSequence[0];

            StartCoroutine(IE_MoveIcon(0, Data[0], Data[1]));     //0是Copper，1是Gold

            AddCopperSequence.RemoveAt(0);
            yield return new WaitForSeconds(0.5f);              //等待0.5秒
        }
        // A positive change finishes its fly effect and sets LastNum after about 0.25 s (5 waves
        // of 0.05 s). The 0.5 s wait after the last entry has therefore passed by the time this
        // line runs. This final write of the avatar's real Copper is the value that stays on
        // screen.
        if (UI.inst.player() != null) { fn_SetCopper((int)UI.inst.player().Copper); }

        isLoop_Copper = false;
    }

    IEnumerator IE_StartLoopShow_Gold()
    {
        isLoop_Gold = true;

        while (AddGoldSequence.Count > 0)
        {
            List<int> Data = AddGoldSequence[0];

            StartCoroutine(IE_MoveIcon(1, Data[0], Data[1]));     //0是Copper，1是Gold

            AddGoldSequence.RemoveAt(0);
            yield return new WaitForSeconds(0.5f);              //等待0.5秒
        }
        if (UI.inst.player() != null) { fn_SetGold((int)UI.inst.player().Gold); }

        isLoop_Gold = false;
    }

    /// <summary>
    /// The selector is 0 for copper and anything else for gold. A positive AddNum plays the fly
    /// effect first and sets the number once it ends. Zero or a negative AddNum updates the text at
    /// once with no effect.
    /// </summary>
    IEnumerator IE_MoveIcon(int isCopper_Gold, int AddNum, int LastNum)
    {
        if(isCopper_Gold == 0)
        {
            if (AddNum > 0)
            {
                // The offset passed on is the target anchored position of the flying icons and the
                // base position of the rising "+N" text, so it has to match where the icon sits on
                // screen.
                yield return StartCoroutine(IE_ShowFlyMoney(Rect_Copper, AddNum, new Vector2(39, 18)));
            }
            fn_SetCopper(LastNum);
        }
        else
        {
            if (AddNum > 0)
            {
                yield return StartCoroutine(IE_ShowFlyMoney(Rect_Gold, AddNum, new Vector2(61, -23)));
            }
            fn_SetGold(LastNum);
        }
    }

    /// <summary>
    /// Picks how many icons fly per wave from the size of AddNum: up to 20 gives 1, up to 50 gives
    /// 2, up to 100 gives 3, up to 200 gives 4, up to 500 gives 6, up to 1000 gives 10. Above 1000
    /// the initial 1 is kept. There are five waves, so the total is 5×pass; for example, 500 gives
    /// 30 icons. The amount text itself is not changed here.
    /// </summary>
    public IEnumerator IE_ShowFlyMoney(RectTransform refRect, int AddNum, Vector3 offset)
    {
        int pass = 1;
        if (AddNum <= 20) { pass = 1; }
        else if (AddNum <= 50) { pass = 2; }
        else if (AddNum <= 100) { pass = 3; }
        else if (AddNum <= 200) { pass = 4; }
        else if (AddNum <= 500) { pass = 6; }
        else if (AddNum <= 1000) { pass = 10; }

        // The rising text runs in parallel and is not awaited; it lasts about 0.8 s.
        StartCoroutine(IE_MoveShowText(refRect, AddNum, offset));
        for (int i = 0; i < 5;i++)
        {
            for (int a = 0; a < pass;a++)
            { StartCoroutine(FX_PointFly(refRect, offset)); }
            yield return new WaitForSeconds(0.05f);

            // i is 0, 2 and 4 here, so the icon pulses three times, each pulse starting after that
            // wave's 0.05 s wait.
            if (i % 2 == 0)
                StartCoroutine(IE_ZoomMoneyIcon(refRect));
        }
    }
    /// <summary>
    /// 游戏粒子效果：金钱图片效果片飞散开
    /// </summary>    
    public IEnumerator FX_PointFly(RectTransform refRect, Vector3 offset)
    {
        // Clones the currency icon and destroys its first child, the amount Text, so only the
        // image flies.
        RectTransform NewRect      = GameObject.Instantiate(refRect);
        if (NewRect.childCount > 0) { Destroy(NewRect.GetChild(0).gameObject); }        
        
        Transform parentTransform = CopyParent;        
        // SetParent keeps world transforms by default, so the next line resets the local scale
        // after reparenting into CopyParent.
        NewRect.SetParent(parentTransform);
        NewRect.localScale        = Vector3.one;

        Image icon = NewRect.GetComponent<Image>();
        // The start point is random within x -450..99 and y -450..-101 (integer Random.Range
        // excludes the max). Both the start and end points are shifted by the same (360,640). Each
        // frame adds back half of the current screen size, in pixels, before writing
        // anchoredPosition.
        Vector3 screenOffset = new Vector2(360,640);        
        Vector3 StartPos     = new Vector3(UnityEngine.Random.Range(-450, 100), UnityEngine.Random.Range(-450, -100),0)-screenOffset;
        Vector3 EndPos       = offset- screenOffset;

        NewRect.anchoredPosition3D = StartPos;
        icon.color = new Color(1.0f, 1.0f, 1.0f, 0);

        // The path length is divided by 1280, and speed gain per frame is inversely proportional
        // to it. For example, a 640-unit path gives distance 0.5, so speed grows by deltaTime×0.2
        // each frame; longer paths accelerate more slowly.
        float distance = (Vector2.Distance(StartPos, EndPos) / 1280);
        float delay = 0;
        float speed = 0;
        // Random.Range(0,10) yields 0..9, so each branch has a 50% chance. One axis gets an
        // exponent of 1.0–1.2 and the other 1.2–3.0. The axis with the larger exponent lags early
        // and catches up late, which bends the path one way or the other.
        bool isUpToSlow = UnityEngine.Random.Range(0, 10) < 5 ? true : false;
        float MinPow = UnityEngine.Random.Range(1.0f, 1.2f);
        float MaxPow = UnityEngine.Random.Range(1.2f, 3.0f);
        float xPow = isUpToSlow == true ? MaxPow : MinPow;
        float yPow = isUpToSlow == true ? MinPow : MaxPow;
        while (delay < 1)
        {
            speed += Time.deltaTime * 0.1f / distance;
            // Progress is the average of deltaTime and the accumulated speed, so it accelerates.
            // Alpha is delay×3, which reaches full opacity at one third of the flight.
            delay += (Time.deltaTime + speed) / 2;
            icon.color = new Color(1.0f, 1.0f, 1.0f, delay * 3);
            // The Vector3 is assigned to the Vector2 anchoredPosition, so z is dropped; the 20 in
            // z has no effect on the position.
            NewRect.anchoredPosition = new Vector3(Mathf.Lerp(StartPos.x, EndPos.x, Mathf.Pow(delay, xPow)),
                                                    Mathf.Lerp(StartPos.y, EndPos.y, Mathf.Pow(delay, yPow)))
                +new Vector3(Screen.width, Screen.height, 20)/2
                ;   //曲线移动
            yield return null;
        }
        // The clone is destroyed as soon as progress reaches 1.
        Destroy(NewRect.gameObject);
    }

    /// <summary>
    /// 游戏粒子效果：+XX的文字向上漂移
    /// </summary>
    /// <returns></returns>    
    private IEnumerator IE_MoveShowText(RectTransform refRect, int AddNum, Vector3 offset)
    {
        // Clones the amount Text child. GetChild returns a Transform, hence the as-cast to
        // RectTransform.
        RectTransform NewRect = GameObject.Instantiate(refRect.GetChild(0)) as RectTransform;
        Text newText = NewRect.GetComponent<Text>();
        Outline oldOutline = NewRect.GetComponent<Outline>();
        // The clone is stripped of its Outline and starts fully transparent in the original text
        // colour.
        if (oldOutline) { Destroy(oldOutline); }

        Color orgColor = newText.color;
        newText.color = new Color(orgColor.r, orgColor.g, orgColor.b, 0);


        Transform parentTransform = CopyParent;
        NewRect.SetParent(parentTransform);

        newText.text = AddNum.ToString();
        // The text ends 20 units right of the offset and starts 50 below that. For the copper
        // offset (39,18), it moves from (59,-32) to (59,18).
        Vector2 EndPos = offset + new Vector3(20, 0);
        Vector3 StartPos = EndPos + new Vector2(0, -50);

        NewRect.anchoredPosition3D = StartPos;

        float delay = 0;
        while (delay < 1)
        {
            // Progress grows 1.25 per second, so the text lives about 0.8 s. Alpha is
            // Lerp(0,1,delay×5), which is fully visible after about 0.16 s. Position eases by
            // delay², and scale shrinks from 3 to 1.2.
            delay += Time.deltaTime * 1.25f;
            newText.color = new Color(orgColor.r, orgColor.g, orgColor.b, Mathf.Lerp(0, 1.0f, delay * 5));
            NewRect.anchoredPosition = Vector2.Lerp(StartPos, EndPos, Mathf.Pow(delay, 2));   //曲线移动
            NewRect.localScale = Vector3.one * Mathf.Lerp(3, 1.2f,delay);
            yield return null;
        }
        Destroy(NewRect.gameObject);
    }

    /// <summary>
    /// 游戏粒子效果：金钱图标弹动
    /// </summary>
    /// <returns></returns>
    private IEnumerator IE_ZoomMoneyIcon(Transform trans)
    {
        // Delay counts down from 0.3 at twice real time, so a pulse lasts 0.15 s.
        float ShowTime = 0.3f;
        float Delay = ShowTime;            
        while (Delay > 0)
        {
            Delay -= Time.deltaTime*2;
            if (Delay < 0) { Delay = 0; }
            // The triangle 1-|1-2x| peaks at the midpoint. Scale goes 1 → 1.2 (at Delay 0.15) → 1,
            // and is reset to exactly one after the loop.
            float zoom = (1 - Mathf.Abs(1 - Delay / ShowTime * 2)) * 0.2f;      //Y = 1 - abs(1 - x*2)

            trans.localScale = Vector3.one * (1 + zoom);
            yield return null;
        }
        trans.localScale = Vector3.one;
    }
    /// <summary>
    /// 清除复制物体
    /// </summary>
    public void fn_ClearParentMoneyIcon()
    {
        // Destroy is deferred to the end of the frame, so childCount does not shrink during the
        // loop. The reverse loop removes every clone currently under CopyParent.
        for (int i = CopyParent.childCount - 1; i >= 0; i--)
        { Destroy(CopyParent.GetChild(i).gameObject); }
    }

#endregion

#region 新手引导控制
    //开始新手引导
    public void fn_StartNewGuide()
    {
        // Does nothing once the guide is finished. Otherwise it clears the overlay and chooses a
        // hint from the pair (HeroPlayer.guide step, CurScene). The step fixes the task, and the
        // scene decides whether to point at a way into the right scene or at the control inside
        // it. Scene switches into A_MainCity, B_HeroSetting, D_Home, G_Shop and J_Match call this,
        // so the hint follows the player. A step with no branch for the current scene leaves the
        // overlay closed.
        KBEngine.Avatar HeroPlayer = UI.inst.player();
        if (HeroPlayer.isDoneNewGuide()) { return; }        //新手引导结束了

        fn_CloseAllGuidePanels();

        Debug.Log("fn_StartNewGuide:" + CurScene);
        // Handled steps are 0 through 10. Any other guide value shows nothing.
        switch (HeroPlayer.guide)
        {
            // When isNeedChooseState is false, step 0 leaves the overlay empty.
            case 0: //0.选择国家
                // The ask frame's button opens the country choice.
                if (HeroPlayer.isNeedChooseState)
                {
                    TextFrame_Ask.SetActive(true);
                }
                break;

            case 1: //1,点击内务按钮
                // The bubble sound plays before the scene test, so it sounds even in scenes where
                // this step draws no hint.
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);

                Debug.Log("进入内务:" + CurScene);
                if (CurScene == SwitchedScene.A_MainCity)
                {
                    // The arguments are the highlight's anchored position and size. Default second
                    // values mean one box and a tapping hand.
                    fn_SetClickPoint(new Vector2(-250, -20), new Vector2(200, 200), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, -300), "IDS_GUIDE_1GoHome");
                }
                else if (CurScene == SwitchedScene.D_Home)
                {
                    fn_SetClickPoint(new Vector2(-220, 24), new Vector2(130, 130), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, -260), "IDS_GUIDE_1FindHero");
                }
                break;

            case 2: //2,点击搜寻，获得武将 
                // With no entries in List_Hero_Still, the step is bypassed. It calls
                // reqSetTutorialID(100) and, if List_Hero has an item, reqChangeHero with the
                // first hero's HeroID, then returns with the overlay already closed.
                if (HeroPlayer.List_Hero_Still.Count == 0)
                {
                    HeroPlayer.reqSetTutorialID(100);
                    if (HeroPlayer.List_Hero.Count > 0)
                    {
                        HeroPlayer.reqChangeHero(HeroPlayer.List_Hero[0]["HeroID"]);
                    }
                    return;
                }                

                Debug.Log("在内务招募主将:" + CurScene);
                if (CurScene == SwitchedScene.A_MainCity)
                {
                    fn_SetClickPoint(new Vector2(-250, -20), new Vector2(200, 200), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, -260), "IDS_GUIDE_1FindHero");
                }
                else if (CurScene == SwitchedScene.D_Home)
                {
                    MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);
                    // In D_Home, the target depends on whether Finding's LastResult panel is
                    // visible.
                    if (Finding.self.LastResult.activeSelf)
                    {
                        fn_SetClickPoint(new Vector2(-120, -500), new Vector2(158, 58), default(Vector2), default(Vector2));
                    }
                    else
                    {
                        fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120), default(Vector2), default(Vector2));
                        fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                    }
                }
                else if (CurScene == SwitchedScene.B_HeroSetting)
                {
                    // When Frame_Buy is open, the hand points inside that frame instead of at the
                    // list's buy spot, and no tip is shown.
                    if (Frame_Buy.activeSelf == false)
                    {
                        fn_SetClickPoint(new Vector2(275, -306), new Vector2(120, 50), default(Vector2), default(Vector2));
                        fn_SetGuideTips(new Vector2(0, 40), "IDS_GUIDE_2RecruitHero");
                    }
                    else
                    {
                        fn_SetClickPoint(new Vector2(-110, -180), new Vector2(140, 50), default(Vector2), default(Vector2));
                    }
                }
                break;

            case 3: //佩戴主将
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);

                Debug.Log("配置主将:" + CurScene);
                // Steps 3 to 9 share this pattern. Outside B_HeroSetting they point at (-300,580)
                // with the IDS_GUIDE_EnterSet tip.
                if (CurScene != SwitchedScene.B_HeroSetting)
                {
                    fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                }
                else
                {
                    // A non-zero second size draws a second box, and the hand drags from
                    // (-238,332) to (-300,580).
                    fn_SetClickPoint(new Vector2(-238, 332), new Vector2(170, 170), new Vector2(-300, 580), new Vector2(120, 120));
                    fn_SetGuideTips(new Vector2(0, 30), "IDS_GUIDE_3SetHero");
                }
                break;

            case 4: //提升主将技能
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);
                if (CurScene != SwitchedScene.B_HeroSetting)
                {
                    fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                }
                else
                {
                    // This walks the ability UI in order. If Black_Ability is closed, point at its
                    // opener. If HeroAbility's Black_AddAbility is closed, point at the ability.
                    // Otherwise point at the spot inside the add panel.
                    if (self.Black_Ability.activeSelf == false)
                    {
                        fn_SetClickPoint(new Vector2(164, 361), new Vector2(60, 60), default(Vector2), default(Vector2));
                        fn_SetGuideTips(new Vector2(0, 70), "IDS_GUIDE_4aOpenAbility");
                    }
                    else if (HeroAbility.self.Black_AddAbility.activeSelf == false)
                    {
                        fn_SetClickPoint(new Vector2(0, 142), new Vector2(110, 110), default(Vector2), default(Vector2));
                        fn_SetGuideTips(new Vector2(0, -230), "IDS_GUIDE_4bClickAbility");
                    }
                    else
                    {
                        fn_SetClickPoint(new Vector2(-106, -144), new Vector2(158, 66), default(Vector2), default(Vector2));
                    }
                }
                break;

            case 5: //提升模范梁武丁技能
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);
                if (CurScene != SwitchedScene.B_HeroSetting)
                {
                    fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                }
                else
                {
                    if (self.Black_Ability.activeSelf == false)
                    {
                        fn_SetClickPoint(new Vector2(164, 361), new Vector2(60, 60), default(Vector2), default(Vector2));
                        fn_SetGuideTips(new Vector2(0, 70), "IDS_GUIDE_4aOpenAbility");
                    }
                    else if (HeroAbility.self.Black_AddAbility.activeSelf == false)
                    {
                        // This differs from step 4 only in the highlighted ability position and
                        // the tip key.
                        fn_SetClickPoint(new Vector2(-275, 325), new Vector2(110, 110), default(Vector2), default(Vector2));
                        fn_SetGuideTips(new Vector2(0, 94), "IDS_GUIDE_5ClickAbility2");
                    }
                    else
                    {
                        fn_SetClickPoint(new Vector2(-106, -144), new Vector2(158, 66), default(Vector2), default(Vector2));
                    }
                }
                break;

            case 6: //将盘庚的一个兵换成骑兵
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);

                Debug.Log("配置兵种，先卸下剑兵:" + CurScene);
                if (CurScene != SwitchedScene.B_HeroSetting)
                {
                    fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                }
                else
                {
                    // If the ability panel is still open from earlier steps, the hand first points
                    // back out of it.
                    if (self.Black_Ability.activeSelf == true)
                    {
                        fn_SetClickPoint(new Vector2(-300, -610), new Vector2(130, 60), default(Vector2), default(Vector2));
                        fn_SetGuideTips(new Vector2(0, -200), "IDS_GUIDE_GoBack");
                    }
                    else if (HeroConfig.self.ExtendListIsOpen == false)
                    {
                        fn_SetClickPoint(new Vector2(30, 286), new Vector2(320, 64), default(Vector2), default(Vector2));
                        fn_SetGuideTips(new Vector2(0, -50), "IDS_GUIDE_6aOpenSoldier");
                    }
                    else
                    {
                        // Size2 is (0,0), so Guide_Center2 stays hidden. But pos2 (0,20) is not
                        // zero, so the hand still drags from (-5,186) to (0,20) with a single
                        // highlight.
                        fn_SetClickPoint(new Vector2(-5, 186), new Vector2(96, 96), new Vector2(0, 20), new Vector2(0, 0));
                        fn_SetGuideTips(new Vector2(0, -200), "IDS_GUIDE_6bRemoveSoldier");
                    }
                }
                break;

            case 7: // 弓兵换成骑兵
                // If the player lacks soldier 7, the step is bypassed with reqSetTutorialID(8) and
                // the guide is re-run at once.
                if (HeroPlayer.fn_HasSoldier(7) == false)
                {
                    HeroPlayer.reqSetTutorialID(8);
                    self.fn_StartNewGuide();
                }
                else
                {
                    MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);

                    Debug.Log("配置兵种，增加骑兵:" + CurScene);
                    if (CurScene != SwitchedScene.B_HeroSetting)
                    {
                        fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120), default(Vector2), default(Vector2));
                        fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                    }
                    else
                    {
                        if (HeroConfig.self.ExtendListIsOpen == false)
                        {
                            fn_SetClickPoint(new Vector2(30, 286), new Vector2(320, 64), default(Vector2), default(Vector2));
                            fn_SetGuideTips(new Vector2(0, 30), "IDS_GUIDE_6aOpenSoldier");
                        }
                        else
                        {
                            fn_SetClickPoint(new Vector2(-276, -440), new Vector2(96, 96), new Vector2(-5, 186), new Vector2(96, 96));
                            fn_SetGuideTips(new Vector2(0, 410), "IDS_GUIDE_7SetQiSoldier");
                        }
                    }
                }
                break;

            case 8: //到商店购买装备
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);

                Debug.Log("引导到商店并购买:" + CurScene);
                // Step 8 points at the back button from B_HeroSetting or D_Home, at the shop from
                // A_MainCity, and inside G_Shop at the buy spot or the open Frame_Buy.
                if (CurScene == SwitchedScene.B_HeroSetting || CurScene == SwitchedScene.D_Home)
                {
                    fn_SetClickPoint(new Vector2(-300, -610), new Vector2(130, 60), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, -200), "IDS_GUIDE_GoBack");
                }
                else if (CurScene == SwitchedScene.A_MainCity)
                {
                    fn_SetClickPoint(new Vector2(80, -150), new Vector2(200, 200), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, 220), "IDS_GUIDE_8aClickShop");
                }
                else if (CurScene == SwitchedScene.G_Shop)
                {
                    if (Frame_Buy.activeSelf == false)
                    {
                        fn_SetClickPoint(new Vector2(275, -291), new Vector2(120, 46), default(Vector2), default(Vector2));
                        fn_SetGuideTips(new Vector2(0, 50), "IDS_GUIDE_8bBuyEquip");
                    }
                    else
                    {
                        fn_SetClickPoint(new Vector2(-110, -180), new Vector2(140, 50), default(Vector2), default(Vector2));
                    }
                }
                break;

            case 9: //装备“封方之印”
                // If the player lacks equip 31, the step is bypassed with reqSetTutorialID(10) and
                // the guide is re-run at once.
                if (HeroPlayer.fn_HasEquip(31) == false)
                {
                    HeroPlayer.reqSetTutorialID(10);
                    self.fn_StartNewGuide();
                }
                else
                {
                    MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);

                    Debug.Log("配置宝物:" + CurScene);
                    if (CurScene != SwitchedScene.B_HeroSetting)
                    {
                        fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120), default(Vector2), default(Vector2));
                        fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                    }
                    else
                    {
                        Debug.Log("ExtendListIsOpen:" + HeroConfig.self.ExtendListIsOpen);
                        if (HeroConfig.self.ExtendListIsOpen == false)
                        {
                            fn_SetClickPoint(new Vector2(276, 324), new Vector2(96, 96), default(Vector2), default(Vector2));
                            fn_SetGuideTips(new Vector2(0, -50), "IDS_GUIDE_9aOpenEquip");
                        }
                        else
                        {
                            // Drag from (-272,96) to (276,324), the same spot that opened the list
                            // in the branch above.
                            fn_SetClickPoint(new Vector2(-272, 96), new Vector2(96, 96), new Vector2(276, 324), new Vector2(96, 96));
                            
                            fn_SetGuideTips(new Vector2(0, -150), "IDS_GUIDE_9bSetEquip");
                        }
                    }
                }
                break;

            case 10: //竞技场
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);

                Debug.Log("引导到竞技场:" + CurScene);
                // Step 10 points back from B_HeroSetting or G_Shop, at the match entry from
                // A_MainCity, and at its start control inside J_Match. Other scenes, such as
                // D_Home, get no hint.
                if (CurScene == SwitchedScene.B_HeroSetting || CurScene == SwitchedScene.G_Shop)
                {
                    fn_SetClickPoint(new Vector2(-300, -610), new Vector2(130, 60), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, -200), "IDS_GUIDE_GoBack");
                }
                else if (CurScene == SwitchedScene.A_MainCity)
                {
                    fn_SetClickPoint(new Vector2(-205, 358), new Vector2(200, 180), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, 50), "IDS_GUIDE_10aOpenMatch");
                }
                else if (CurScene == SwitchedScene.J_Match)
                {
                    fn_SetClickPoint(new Vector2(0, -486), new Vector2(240, 72), default(Vector2), default(Vector2));
                    fn_SetGuideTips(new Vector2(0, -120), "IDS_GUIDE_10bStartMatch");
                }
                break;
        }
    }

#endregion

#region 选择国家处理
    /// <summary>
    /// Hides the step-0 ask frame and opens the country picker. The guide resumes through
    /// fn_OpenFrame_AskOk.
    /// </summary>
    public void Click_AskSelectState()
    {
        TextFrame_Ask.SetActive(false);
        Z_SelectCountry.self.fn_OpenSelectedCountry();
    }
    /// <summary>
    /// CountryID is only logged. The call simply re-runs the guide for whatever step is current.
    /// </summary>
    public void fn_OpenFrame_AskOk(int CountryID)
    {
        Debug.Log("fn_OpenFrame_AskOk CountryID:" + CountryID);
        fn_StartNewGuide();
    }
    #endregion

#region 引导画面控制

    /// <summary>
    /// Root of the guide overlay. fn_CloseAllGuidePanels deactivates its children one by one, and
    /// fn_SetClickPoint reactivates the boxes it needs.
    /// </summary>
    public GameObject GuideFrame;

    /// <summary>
    /// Guide_Center is the main highlight. Guide_Center2 is the optional second box marking a drag
    /// target.
    /// </summary>
    public RectTransform Guide_Center;
    public RectTransform Guide_Center2;
    public RectTransform TextFrame_Tips;
    /// <summary>
    /// Resized by IE_GuideFrameZoom2 to span the vertical gap between the two boxes.
    /// </summary>
    public RectTransform Image_Up;
    public GameObject TextFrame_Ask;
    public GameObject TextFrame_AskOk;

    /// <summary>
    /// The pulse coroutines are started by name because StopCoroutine(string) only stops coroutines
    /// started with the string overload. That lets a new call cancel the previous pulse before
    /// starting another. The hand animation is restarted on every call.
    /// </summary>
    void fn_SetClickPoint(Vector2 pos1, Vector2 size1, Vector2 pos2 = default(Vector2), Vector2 size2 = default(Vector2))
    {
        GuideFrame.SetActive(true);

        Guide_Center.gameObject.SetActive(true);
        Guide_Center.anchoredPosition = pos1;
        Guide_Center.sizeDelta = size1;
        StopCoroutine("IE_GuideFrameZoom1");
        StartCoroutine("IE_GuideFrameZoom1", size1);

        // Size2 is the switch for the second box, while pos2 is still handed to the hand animation
        // below.
        if (size2 != Vector2.zero)
        {
            Guide_Center2.gameObject.SetActive(true);
            Guide_Center2.anchoredPosition = pos2;
            Guide_Center2.sizeDelta = size2;
            StopCoroutine("IE_GuideFrameZoom2");
            StartCoroutine("IE_GuideFrameZoom2", size2);
        }
        else
        {
            Guide_Center2.gameObject.SetActive(false);
        }

        // IE_HandMotion_Guide stops any earlier hand loop itself, so repeated calls do not stack
        // hands.
        StartCoroutine(IE_HandMotion_Guide(pos1, pos2));
    }

    /// <summary>
    /// Size swings 0..20 units above the base on both axes. PingPong(Time.time×3, 1) completes one
    /// up-down cycle every 2/3 s. The loop ends once the box is deactivated.
    /// </summary>
    IEnumerator IE_GuideFrameZoom1(Vector2 Size)
    {
        while (Guide_Center.gameObject.activeSelf)
        {
            Guide_Center.sizeDelta = Size + Vector2.one * Mathf.PingPong(Time.time * 3, 1) * 20;
            yield return null;
        }
    }

    IEnumerator IE_GuideFrameZoom2(Vector2 Size)
    {
        while (Guide_Center2.gameObject.activeSelf)
        {
            Guide_Center2.sizeDelta = Size + Vector2.one * Mathf.PingPong(Time.time * 3, 1) * 20;
            // Height becomes box 2's bottom edge minus box 1's top edge, which is positive when
            // box 2 sits above box 1. Width is kept.
            Image_Up.sizeDelta = new Vector2(Image_Up.sizeDelta.x, Guide_Center2.offsetMin.y - Guide_Center.offsetMax.y);
            yield return null;
        }
    }

    /// <summary>
    /// Localises the key and writes it into the Text_Content child of the tip frame.
    /// </summary>
    void fn_SetGuideTips(Vector2 pos, string content)
    {
        TextFrame_Tips.gameObject.SetActive(true);
        TextFrame_Tips.anchoredPosition = pos;
        TextFrame_Tips.Find("Text_Content").GetComponent<Text>().text = Localization.Get(content);
    } 

    /// <summary>
    /// Once the guide is finished it returns without touching anything. Otherwise it hides the tip,
    /// the ask-ok frame, every GuideFrame child and GuideFrame itself, and stops the hand. Hiding
    /// the boxes also ends the pulse loops, since they poll activeSelf.
    /// </summary>
    public void fn_CloseAllGuidePanels()
    {
        if (UI.inst.player().isDoneNewGuide()) { return; }  //已经指导完毕的不再需要关闭指导画面

        TextFrame_Tips.gameObject.SetActive(false);
        TextFrame_AskOk.SetActive(false);
        for (int a=0;a< GuideFrame.transform.childCount;a++)
        {
            GuideFrame.transform.GetChild(a).gameObject.SetActive(false);
        }
        GuideFrame.SetActive(false);
        fn_StopHandMotion();
    }

    /// <summary>
    /// Start passes false while the guide is unfinished. The four list scripts receive the same
    /// flag.
    /// </summary>
    public void fn_EnableAllScrolls(bool enable)
    {
        Hero_SetParament.self.fn_SetScrollEnabled(enable);
        Soldier_SetParament.self.fn_SetScrollEnabled(enable);
        Equip_SetParament.self.fn_SetScrollEnabled(enable);
        Eq_SetParament.self.fn_SetScrollEnabled(enable);
    }

    #region 新手引导使用的小手动画
    /// <summary>
    /// Pointer image moved and scaled by IE_HandMotion and hidden by fn_StopHandMotion.
    /// </summary>
    public RectTransform HandRect;
    /// <summary>
    /// The hand starts and ends each cycle at scale 1.30. HandZoomMulti is the scale change per
    /// second, so 1.30→1.00 takes 0.15 s. StayTime is the pause after the press and after the
    /// slide.
    /// </summary>
    const float HandMaxSize=1.30f;
    const float HandZoomMulti = 2;  //小手移动速度倍数
    const float StayTime = 0.15f;   //小手按键停留时间，按下和松开

    /// <summary>
    /// An EndPos of exactly zero means "tap at StartPos", so a drag target at (0,0) is treated as a
    /// tap. The inner enumerator is stored so fn_StopHandMotion can stop it by reference.
    /// </summary>
    public IEnumerator IE_HandMotion_Guide(Vector2 StartPos,Vector2 EndPos)
    {
        fn_StopHandMotion();
        if (EndPos == Vector2.zero){ EndPos = StartPos; }
        curHandIEnumerator = IE_HandMotion(StartPos, EndPos);
        yield return StartCoroutine(curHandIEnumerator);        
    }

    /// <summary>
    /// Returns if no hand loop has ever been started. Otherwise it stops the stored enumerator and
    /// hides the hand.
    /// </summary>
    public void fn_StopHandMotion()
    {
        if (curHandIEnumerator == null) { return; }
        StopCoroutine(curHandIEnumerator);
        HandRect.gameObject.SetActive(false);
    }

    IEnumerator curHandIEnumerator;
    /// <summary>
    /// Endless cycle: wait 1 s, appear at StartPos, shrink 1.3→1.0, pause, slide to EndPos for a
    /// drag, pause, grow back, hide, wait 1 s. It only ends through StopCoroutine.
    /// </summary>
    public IEnumerator IE_HandMotion(Vector2 StartPos, Vector2 EndPos)
    {
        bool Click_Drag           = StartPos == EndPos ? true : false;      //点击还是拖拽
        // Looks up the object named "Canvas" each time a loop starts. Its scaleFactor multiplies
        // both the hand scale and the slide speed.
        CanvasScaler canvasScaler = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
        float scale = canvasScaler.scaleFactor;//一个参照单位转换成像素单位的倍数
        while (true)
        {
            yield return new WaitForSeconds(1f);

            HandRect.anchoredPosition = StartPos;
            HandRect.gameObject.SetActive(true);
            HandRect.localScale = Vector3.one * HandMaxSize;

            //小手变化（1.5-1.0）
            float curSize = HandMaxSize;
            while (curSize > 1.0f)
            {
                // MoveTowards at 2 units per second brings 1.3 down to 1.0 in 0.15 s, which ends
                // the loop.
                curSize = Mathf.MoveTowards(curSize, 1f, Time.deltaTime * HandZoomMulti);
                HandRect.localScale = Vector3.one * curSize * scale;
                yield return null;
            }

            yield return new WaitForSeconds(StayTime);

            if (Click_Drag == false)
            {
                while (Vector2.Distance(HandRect.anchoredPosition, EndPos) > 0.01f)        //至点
                {
                    // Speed is 1100 units per second times the scale factor. A drag from
                    // (-238,332) to (-300,580) is about 256 units and takes about 0.23 s at factor
                    // 1.
                    Vector2 newPos = Vector2.MoveTowards(HandRect.anchoredPosition, EndPos, Time.deltaTime * 1100 * scale);
                    HandRect.anchoredPosition = newPos;
                    yield return null;
                }
            }

            yield return new WaitForSeconds(StayTime);

            //小手变化（1.0-1.5）
            while (curSize < HandMaxSize)
            {
                curSize = Mathf.MoveTowards(curSize, HandMaxSize, Time.deltaTime * HandZoomMulti);
                HandRect.localScale = Vector3.one * curSize * scale;
                yield return null;
            }
            HandRect.gameObject.SetActive(false);

            yield return new WaitForSeconds(1f);
        }
    }
    #endregion
#endregion

    /// <summary>
    /// Header widgets cached by fn_SetPlayerInfoUI. fn_ModifPlayerName uses Text_PlayerName, so it
    /// needs that method to have run first.
    /// </summary>
    Image Icon_Guo;
    Image Icon_JieJi;
    Image Image_ExpBar;
    Text Text_PlayerName;
    Text Text_LV;

    /// <summary>
    /// Caches the header widgets, then fills in the flag, the name, the experience bar and the
    /// level.
    /// </summary>
    public void fn_SetPlayerInfoUI()
    {
        KBEngine.Avatar localavatar= UI.inst.player();

        Icon_Guo = IF_PlayerInfo.transform.Find("Icon_Guo").GetComponent<Image>();
        Text_PlayerName = IF_PlayerInfo.transform.Find("Text_PlayerName").GetComponent<Text>();
        Image_ExpBar = IF_PlayerInfo.transform.Find("ExpBar").GetComponent<Image>();
        Text_LV = IF_PlayerInfo.transform.Find("Text_LV").GetComponent<Text>();

        if (UI.inst)
        {
            int id = (int)localavatar.Country;
            // A negative Country is clamped to 0 before indexing FlagSprites.
            if (id < 0) { id = 0; }

            Icon_Guo.sprite = GeneralResources.self.FlagSprites[id];
            Text_PlayerName.text = localavatar.avatarName;

            // playerExp holds the level and the progress together. The level is exp/100+1 and the
            // bar is (exp%100)/100; for example, 250 gives level 3 and a half-full bar.
            int curLevel = (int)localavatar.getDefinedProperty("playerExp");
            Debug.Log(localavatar.Country+"  playerExp:"+ curLevel);
            Image_ExpBar.fillAmount = (curLevel % 100) / 100f;
            Text_LV.text = ((curLevel / 100) + 1).ToString();
        }
    }

    /// <summary>
    /// Refreshes only the name text after a rename. It relies on Text_PlayerName already being
    /// cached.
    /// </summary>
    public void fn_ModifPlayerName()
    {
        KBEngine.Avatar localavatar= UI.inst.player();
        Text_PlayerName.text = localavatar.avatarName;
    }

#region 弹出信息序列
    /// <summary>
    /// Entry point to the one-at-a-time tip queue held on the avatar. isOpenTips is raised before
    /// the coroutine starts, so calls that arrive during the optional delay return here.
    /// </summary>
    public void fn_WaitOpenTipsSequence(float waitDelay = 0)
    {
        KBEngine.Avatar localavatar = UI.inst.player();
        Debug.Log("★★★★★ AllTips.Count ★★★★★:" + localavatar.AllTips.Count+"  isOpenTips:"+ isOpenTips);
        if (isOpenTips || localavatar.AllTips.Count == 0) { return; }        

        isOpenTips = true;
        StartCoroutine(IE_WaitOpenTipsSequence(waitDelay));
    }
    /// <summary>
    /// Raised while IE_WaitOpenTipsSequence is handling an entry, and cleared on each of its exit
    /// paths.
    /// </summary>
    bool isOpenTips;
    /// <summary>
    /// Waits the optional delay, then takes the next entry (a key and a list of ints) and removes
    /// it from the avatar before acting on it. MESSAGE and the four list keys build a text popup.
    /// The quest, publish and activity keys open frames in other panels instead.
    /// </summary>
    IEnumerator IE_WaitOpenTipsSequence(float waitDelay)
    {
        KBEngine.Avatar localavatar = UI.inst.player();
        Debug.Log("IE_WaitOpenTipsSequence  " + localavatar.AllTips.Count);
        if (waitDelay > 0) { yield return new WaitForSeconds(waitDelay); }

        KeyValuePair<string, object> nextKeyValuePair = localavatar.fn_GetNextTimeEndTips();
        // Nothing is left to show, so isOpenTips is cleared here.
        if ((transform == null) || (nextKeyValuePair.Key == null)) { isOpenTips = false; yield break; }

        string key = nextKeyValuePair.Key;
        // The entry value must be a List<int>; a different type throws here.
        List<int> TipsIndexList = (List<int>)nextKeyValuePair.Value;
        localavatar.fn_RemoveTimeEndTips(key);
        Debug.Log("★key:" + key+"  "+ TipsIndexList.Count +"  isChangeDay_Login:"+ UI.inst.isChangeDay_Login);

        #region 弹出Tips信息处理
        string content = "";
        if (key == "MESSAGE")   //公告信息
        { content = "公告信息暂时用Tips代替！ \n" + TipsIndexList; }
        else if (key == "STILLHEROS")
        {
            content = Localization.Get("IDS_POPUP_StillHero").Replace("xxx", Sub_GetAllName_Table(JSonLoader.self.HeroSkillList, TipsIndexList, "heroName"));
        }
        else if (key == "STILLEQUIPS")
        {
            content =Localization.Get("IDS_POPUP_StillEquip").Replace("xxx", Sub_GetAllName_Table(JSonLoader.self.HeroEquipList, TipsIndexList, "equipName"));
        }
        else if (key == "USEEQUIPS")
        {
            content = Localization.Get("IDS_POPUP_UseEquip").Replace("xxx", Sub_GetAllName_Table(JSonLoader.self.HeroEquipList, TipsIndexList, "equipName"));
        }        
        else if (key == "USESOLDIERS")
        {
            content = Localization.Get("IDS_POPUP_UseSoldier").Replace("xxx", Sub_GetAllName_Table(JSonLoader.self.HeroSoldierList, TipsIndexList, "name"));
        }        
        else if (key == "MATCH_WEAK" && UI.inst.isChangeDay_Login)
        {
            if (C_CourtMain.self)
            {
                C_CourtMain.self.Click_OpenFrame(3);        //"听到对方丧命的消息,你获得了xx铜钱!"
            }
        }
        else if (key == "DAYQUESTS" && UI.inst.isChangeDay_Login)
        {
            if (C_CourtMain.self)
            {
                C_CourtMain.self.Click_OpenFrame(2);
            }
        }
        else if (key == "MAINQUEST")
        {
            if (C_CourtMain.self)
            {
                C_CourtMain.self.Click_OpenFrame(1);
            }            
        }
        else if (key == "HEROPUBLISH")
        {
            // HEROPUBLISH acts only on the first login. Otherwise the branch is still taken, so
            // the entry is consumed with no popup.
            if (heroPublish.self && UI.inst.isFirstLogin)       //只有第一次登陆才弹出
            {
                heroPublish.self.fn_RunPublishHeroAction();
            }            
        }
        else if (key == "ACTIVITYQUESTS")
        {
            if (activityPublish.self)
            {
                // ACTIVITYQUESTS uses the first list item, so its list must not be empty.
                activityPublish.self.fn_OpenActivity(TipsIndexList[0]);
            }            
        }
        else
        {
            // Reached for unknown keys, and for MATCH_WEAK or DAYQUESTS outside a day-change
            // login, since those fall through the chain. The entry is already removed, so it
            // clears the flag and tries the next one at once. That call returns by itself if the
            // queue is now empty.
            isOpenTips = false;
            fn_WaitOpenTipsSequence();
            yield break;
        }

        // The frame-opening keys leave content empty, so no tip popup is shown for them.
        if (content != "")
        { RandomMap.self.fn_OpenFrame_Tips(content); }
        #endregion
        // After one tip is shown, nothing further opens automatically. The next one waits for
        // another fn_WaitOpenTipsSequence call, such as Click_NextTipsInfo.
        isOpenTips = false;
    }

    /// <summary>
    /// Looks up the given field for each id in the table and localises it. Every name is followed
    /// by a comma, so ids [3,5] give "A,B," and an empty list gives "".
    /// </summary>
    string Sub_GetAllName_Table(LitJson.JsonData jsonData, List<int> ListObj, string name)
    {
        string content = "";
        foreach (int child in ListObj)
        {
            content += Localization.Get(JSonLoader.self.GetTableInfo(jsonData, child, name).ToString()) + ",";
        }
        return content;
    }

    /// <summary>
    /// Ignored outside A_MainCity, so tips advance only from the main city.
    /// </summary>
    public void Click_NextTipsInfo()   //读取下一个弹窗消息
    {
        if (CurScene != SwitchedScene.A_MainCity) { return; }

        fn_WaitOpenTipsSequence();
    }
#endregion

#region 帮助信息

    /// <summary>
    /// Reads "refreshDayTime" from BaseSetting row 1, takes the text before the first ':' as the
    /// hour, and converts it with fn_GetTimeZoneOffset_Hour. The result is padded to two digits and
    /// shown as "HH:00"; a returned 8 shows "08:00". int.Parse throws if that part is not a whole
    /// number.
    /// </summary>
    public void Click_OpenHelp_Find()
    {
        int shiftTimeHour = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "refreshDayTime").ToString().Split(':')[0]);

        string content = UI.inst.fn_GetTimeZoneOffset_Hour(shiftTimeHour).ToString().PadLeft(2,'0') + ":00";
        RandomMap.self.fn_OpenFrame_Help("IDS_HELP_FindTitle", "IDS_HELP_Find", content);
    }
    /// <summary>
    /// The help buttons below pass a title key and a body key, plus extra content where the body
    /// has a slot. The later ones use the two-argument form.
    /// </summary>
    public void Click_OpenHelp_LevelUp()
    {
        RandomMap.self.fn_OpenFrame_Help("IDS_HELP_LevelUpTitle", "IDS_HELP_HeroLevelUp", "");
    }
    public void Click_OpenHelp_UnlockSoldier()
    {
        RandomMap.self.fn_OpenFrame_Help("IDS_TUT_SceneTitle", "IDS_TUTSOLDIER_Help", "");
    }
    public void Click_OpenHelp_PlayerLevel()
    {
        RandomMap.self.fn_OpenFrame_Help("IDS_PLAYERINFO_PlayerLevel", "IDS_HELP_PlayerLevelUp", "");
    }    
    public void Click_OpenHelp_PVE()
    {
        RandomMap.self.fn_OpenFrame_Help("IDS_TUTTABLE_SceneTitle0", "IDS_ILLUSORY_Help");
    }

    public void Click_OpenHelp_Match()
    {
        RandomMap.self.fn_OpenFrame_Help("IDS_MATCH_LabDF", "IDS_MATCH_HelpTips");
    }

    public void Click_OpenHelp_1V1()
    {
        RandomMap.self.fn_OpenFrame_Help("IDS_MATCH_LabLT", "IDS_1VS1_HelpTips");
    }

    public void Click_OpenHelp_Expedition()
    {
        RandomMap.self.fn_OpenFrame_Help("IDS_EXPEDITION_Title", "IDS_EXPEDITION_HelpTips");
    }

    #endregion

	#region 观看战斗
    /// <summary>
    /// Mode 1 requests through SmallMenu, and mode 2 requests the battle with WatchBattlePID from
    /// the avatar. Set them with fn_SetWatchBattlePara before fn_OpenWaitWatch.
    /// </summary>
    int WatchModeID;
    ulong WatchBattlePID;
    public void fn_SetWatchBattlePara(int modeID, ulong pID)
    {
        WatchModeID = modeID;
        WatchBattlePID = pID;
    }

    /// <summary>
    /// Shows the waiting overlay. Invoke schedules a single request 10 s later.
    /// </summary>
    public void fn_OpenWaitWatch()
    {
        Black_WaitWatch.SetActive(true);
        Invoke("fn_LoopReqWatchBattle", 10);
    }

    /// <summary>
    /// Mode values other than 1 and 2 send nothing.
    /// </summary>
    void fn_LoopReqWatchBattle()
    {
        if (WatchModeID == 1)
        {
            SmallMenu.self.Click_reqBattleWatch();
        }
        else if (WatchModeID == 2)
        {
            UI.inst.player().reqBattleWatch(WatchBattlePID);
        }
    }
    /// <summary>
    /// Cancels the pending request if it has not fired yet, and hides the overlay.
    /// </summary>
    public void Click_CancelWatchBattle()
    {
        Debug.Log("Click_CancelWatchBattle");
        CancelInvoke("fn_LoopReqWatchBattle");
        Black_WaitWatch.SetActive(false);
    }

	#endregion

	#region 引用物体
	/// <summary>
	/// Header groups toggled by fn_SetUIInfoShow. IF_PlayerInfo and IF_MoneyInfo are also searched
	/// by child path.
	/// </summary>
	[Header("Top Info")]
    public GameObject IF_Parent;
    public GameObject IF_HeroSetting;
    public GameObject IF_PlayerInfo;
    public GameObject IF_MoneyInfo;
    public GameObject IF_CornerLeft;
    public GameObject IF_UINameInfo;
    public GameObject IF_CornerRight;

    /// <summary>
    /// Background pieces toggled by fn_SetBGShow.
    /// </summary>
    [Header("Back Ground")]
    public GameObject BG_Parent;
    public GameObject BG_TopBar;
    public GameObject BG_SideLine;
    public GameObject BG_MiddelLine;
    public GameObject BG_Full;

    /// <summary>
    /// Frames for full-window scenes, held in CurFrame one at a time. K_HeroData, L_SoldierData,
    /// N_PlayerData, Q_EquipData and F_Friends are also used as overlays through CurFrame_FS.
    /// </summary>
    [Header("Transform Object")]
    public GameObject A_MainCity;
    public GameObject B_HeroSetting;
    public GameObject C_Court;
    public GameObject D_Home;
    public GameObject E_Guide;
    public GameObject F_Friends;
    public GameObject G_Shop;
    public GameObject H_Encounter;
    public GameObject I_Contend;
    public GameObject J_Match;
    public GameObject K_HeroData;
    public GameObject L_SoldierData;
    public GameObject N_PlayerData;
    public GameObject Q_EquipData;
    public GameObject P_KeXiangJu;
    public GameObject O_Setting;

    /// <summary>
    /// Panel_RandomMap is shared by T_Tutorial and M_Illusory. M_MapExpedition is the M_Expedition
    /// frame.
    /// </summary>
    public GameObject M_Map;
    public GameObject Panel_RandomMap;
    public GameObject M_MapExpedition;   //用表驱动的地图
    public GameObject Panel_Pve;
    public GameObject Black_EntryIllusory;
    public GameObject Black_Ability;
    public GameObject Panel_SelectCountry;
    public GameObject Panel_PoetrysScroll;
    public GameObject Black_WaitWatch;

    /// <summary>
    /// BottomPanel is turned on by most scene switches and off by T_Tutorial and M_Illusory.
    /// BT_MainButtonShow and BT_GoBack swap between the main city and other scenes.
    /// </summary>
    [Header("BottomPanel")]
    public GameObject BottomPanel;    
    public GameObject BT_MainButtonShow;
    public GameObject BT_GoBack;
    public GameObject BT_Friend;
    public GameObject BT_BattleList;
    public GameObject Panel_GoBack_Tut;

    /// <summary>
    /// Helpers wired in the Inspector. Start calls fn_Init or fn_SetInitParament on
    /// TransCopperScript and RecordScript.
    /// </summary>
    [Header("Etc")]
    public Drag_City CityScript;
    public CanvasGroup UI_BlackFade;
    public MainSound SoundScript;
    public ZJ_ShareScript ZJ_Script;
    public TransCopper TransCopperScript;    
    public GameObject Frame_Buy;
    public Record_SetParament RecordScript;

#region Image组
    /// <summary>
    /// Inspector values replace these default sizes. BGPic is indexed by the BG_Id passed to
    /// fn_SetBGShow, and SMALLMIDDLE also uses indices 8 and 9.
    /// </summary>
    public Sprite[] CountryTextImages  = new Sprite[7];
    public Sprite[] OfficialTextImages = new Sprite[6];
    public Sprite[] BGPic              = new Sprite[10];
#endregion

    /// <summary>
    /// Fetched from F_Friends and initialised in Start.
    /// </summary>
    SendTalks_Friend FriendTalk_Script;
    #endregion

#region 武将预览代码
    /// <summary>
    /// Soldier preview: fn_SoldierViewRender turns the camera and hierarchy on, and
    /// fn_CloseSoldierView turns them off.
    /// </summary>
    [Header("SoldierView")]
    public GameObject ViewCamera;
    public GameObject SoldierHierarchy;
    public UI_TouchSoldierAnim TouchScript;
#endregion

#region 界面展示变量
    /// <summary>
    /// Told the shown scene at the end of every fn_SwitchUIScene_Sub. Start reads CurSceneMode from
    /// it to restore the last scene.
    /// </summary>
    UI_Manager UIManager;
    [Header("ViewFrameShow")]
    public GameObject CurFrame;
    public GameObject CurFrame_FS;
    public GameObject BackFrame_FS;
    /// <summary>
    /// CurScene is not changed by overlay switches. BackScene holds the previous full-window scene,
    /// which fn_GoBack uses for B_HeroSetting.
    /// </summary>
    public SwitchedScene CurScene;
    private SwitchedScene BackScene = SwitchedScene.NONE;
    /// <summary>
    /// True while a full-window scene is shown and false while an overlay is up. fn_GoBack uses it
    /// to choose between closing the overlay and leaving the scene.
    /// </summary>
    private bool WinOrFull = true;
    #endregion

    /// <summary>
    /// Time of the last mouse press or single-finger touch, written in Update.
    /// </summary>
    public float ClickTolerance_Time;
    /// <summary>
    /// Static instance used by this class and other scripts. If more than one instance wakes, the
    /// last one to run Awake wins.
    /// </summary>
    public static UI_ShowMode self;

    void Awake ()
    {
        // Assigned in Awake so other components can use self from their own Start.
        self = this;

        KBEngine.Avatar localavatar = UI.inst.player();
        if (localavatar != null)
        {
            Debug.Log("isDoneNewGuide:" + localavatar.isDoneNewGuide()+"  "+ localavatar.get_tutorialID());
        }
    }

    /// <summary>
    /// Initialises the sub-panels, fills the money and player header, then chooses the first scene
    /// from the tutorial and login state. isFirstLogin is cleared at the end.
    /// </summary>
    void Start()
    {
        KBEngine.Avatar localavatar = UI.inst.player();
        UIManager = UI_Manager.self;
        // Gives fn_SwitchUIScene a frame to hide, since it deactivates CurFrame first.
        CurFrame = A_MainCity;
        BackScene = SwitchedScene.A_MainCity;

        // Each panel is initialised through its own component before any scene switch below
        // touches it.
        GetComponent<RandomMap>                          (). fn_Init();     //初始化地图  
        E_Guide          .GetComponent<ZJ_ShareScript>   (). fn_Init();
        B_HeroSetting    .GetComponent<HeroConfig>       (). fn_Init();
        Black_Ability    .GetComponent<HeroAbility>      (). fn_Init();
        G_Shop           .GetComponentInChildren<Eq_SetParament>().fn_SetInitParament();
        Panel_PoetrysScroll .GetComponentInChildren<Poetrys_SetParament>().fn_SetInitParament();
        RecordScript.fn_SetInitParament();
        D_Home           .GetComponent<Finding>          (). fn_Init();
        C_Court          .GetComponent<C_CourtMain>      (). fn_Init();
        J_Match          .GetComponent<MatchScript>      (). fn_Init();
        F_Friends        .GetComponent<ChallengeFriend>  (). fn_Init();
        Panel_SelectCountry.GetComponent<Z_SelectCountry>(). fn_Init();
        N_PlayerData     .GetComponent<PlayerInfo>       (). fn_Init();
        
        FriendTalk_Script = F_Friends.GetComponent<SendTalks_Friend>();
        O_Setting.GetComponent<O_Setting>().fn_Init();
        FriendTalk_Script.fn_Init();
        TransCopperScript.fn_Init();
        Panel_Pve        .GetComponent<UI_PVE>           (). fn_Init();
        M_MapExpedition   .GetComponent<M_ExpeditionScript>().fn_Init();

        if (Hero_SetParament.self)
        {
            // The portrait colour depends on whether CurHeroID_Base is positive, and the shown
            // hero comes from heroIDB.
            Hero_SetParament.self.fn_ChangePortraitColor(localavatar.CurHeroID_Base > 0);
            Hero_SetParament.self.fn_ChangeHero_Show((int)localavatar.getDefinedProperty("heroIDB"));
        }

        fn_InitMoneyUI();
        fn_SetPlayerInfoUI();
        CurScene = SwitchedScene.A_MainCity;

        // While the guide is unfinished, the four scroll lists start locked.
        if (localavatar.isDoneNewGuide() == false)
        {
            self.fn_EnableAllScrolls(false);
        }

        Debug.Log("CurScene:" + CurScene + "  CurSceneMode:" + UIManager.CurSceneMode + "  isFirstLogin:" + UI.inst.isFirstLogin
            + "  isDoneBaseLevel:" + localavatar.isDoneBaseLevel + "  isFirstDoneTut:" + localavatar.isFirstDoneTut
            + "  isDoneNewGuide:" + localavatar.isDoneNewGuide());

        #region 第三段读取：玩家进入游戏是否有新手引导操作  
        // Opens the tutorial when the base level is not done and any of these holds: TutGoBack is
        // 0 (never skipped), the guide is unfinished, or this is the first login of a new day.
        if (localavatar.isDoneBaseLevel == false
            && (fn_GetGoBack()==0 || localavatar.isDoneNewGuide()==false || (UI.inst.isChangeDay_Login && UI.inst.isFirstLogin)))
        {
            fn_SwitchUIScene(SwitchedScene.T_Tutorial);
        }
        else if (localavatar.isFirstDoneTut)
        {
            // Cleared before showing story picture -5, so it is shown once.
            localavatar.isFirstDoneTut = false;
            RandomMap.self.fn_ShowStoryPic(-5);
        }
        else
        {
            // Restores the scene UI_Manager last recorded, checks activities and hero publishing,
            // switches there, and runs the 1V1 checks.
            CurScene = UIManager.CurSceneMode;
            activityPublish.self.fn_CheckActivity();
            heroPublish.self.fn_CheckHeroPublish();

            Click_SwitchCurScene();

            Debug.Log("> QuestTipsList:" + localavatar.List_Quests.Count+"  "+CurScene + "  " + UI.inst.isChangeDay_Login);
            if (OneVsOneMain.self)
            {
                OneVsOneMain.self.Check_CancelSelfChallengeList();     //没被匹配的话，自己挑战别人的列表删除
            }
            
            localavatar.fn_CheckNextOpenFrame_1V1();
        }
        #endregion
        // From here on, isFirstLogin reads false in this class unless something sets it again.
        UI.inst.isFirstLogin = false;
    }

    /// <summary>
    /// CurScene equals the target here, so fn_SwitchUIScene skips its BackScene bookkeeping and
    /// just redraws. The tip queue runs only after the guide is done.
    /// </summary>
    public void Click_SwitchCurScene()
    {
        fn_SwitchUIScene(CurScene);
        if (UI.inst.player().isDoneNewGuide())  //学习结束后登陆，显示消息队列信息
        {
            fn_WaitOpenTipsSequence();
        }
    }

    /// <summary>
    /// Shows one header layout. For example, DECORATE_MONEY shows the left corner, the name panel
    /// and the money.
    /// </summary>
    void fn_SetUIInfoShow(Info_Mode InfoMode, string CenterName, string CityName="")
    {
        switch(InfoMode)
        {
            case Info_Mode.OFF:
                IF_Parent.SetActive(false);
                break;
            case Info_Mode.STANDARD:
                IF_Parent.SetActive(true);
                IF_HeroSetting.SetActive(true);
                IF_PlayerInfo.SetActive(true);
                IF_MoneyInfo.SetActive(true);
                IF_CornerLeft.SetActive(false);
                IF_UINameInfo.SetActive(false);
                IF_CornerRight.SetActive(false);
                break;
            case Info_Mode.DECORATE:
                IF_Parent.SetActive(true);
                IF_HeroSetting.SetActive(false);
                IF_PlayerInfo.SetActive(false);
                IF_MoneyInfo.SetActive(false);
                IF_CornerLeft.SetActive(true);
                IF_UINameInfo.SetActive(true);
                IF_CornerRight.SetActive(true);
                break;
            case Info_Mode.DECORATE_MONEY:
                IF_Parent.SetActive(true);
                IF_HeroSetting.SetActive(false);
                IF_PlayerInfo.SetActive(false);
                IF_MoneyInfo.SetActive(true);
                IF_CornerLeft.SetActive(true);
                IF_UINameInfo.SetActive(true);
                IF_CornerRight.SetActive(false);
                break;
            case Info_Mode.STANDARD_CENTER_NOTMONEY:
                IF_Parent.SetActive(true);
                IF_HeroSetting.SetActive(true);
                IF_PlayerInfo.SetActive(false);
                IF_MoneyInfo.SetActive(false);
                IF_CornerLeft.SetActive(false);
                IF_UINameInfo.SetActive(true);
                IF_CornerRight.SetActive(false);
                break;
            case Info_Mode.DECORATE_HERO_MONEY:
                IF_Parent.SetActive(true);
                IF_HeroSetting.SetActive(true);
                IF_PlayerInfo.SetActive(false);
                IF_MoneyInfo.SetActive(true);
                IF_CornerLeft.SetActive(false);
                IF_UINameInfo.SetActive(true);
                IF_CornerRight.SetActive(false);
                break;
        }
        // The name panel text is written even in OFF mode. CityName defaults to "".
        UI.fn_SetExtText(IF_UINameInfo.transform.GetChild(0), CityName, CenterName, "", "", "");
    }

    /// <summary>
    /// OFF never reads BGPic, so callers pass -1 safely.
    /// </summary>
    void fn_SetBGShow(BG_Mode BGMode, int BG_Id)
    {
        switch(BGMode)
        {
            case BG_Mode.OFF:
                BG_Parent.SetActive(false);
                break;
            case BG_Mode.FULL:
                BG_Parent.SetActive(true);
                BG_TopBar.SetActive(false);
                BG_SideLine.SetActive(false);
                BG_MiddelLine.SetActive(false);
                BG_Full.SetActive(true);
                BG_Full.GetComponent<Image>().sprite = BGPic[BG_Id];
                break;
            case BG_Mode.SMALL:
                BG_Parent.SetActive(true);
                BG_TopBar.SetActive(true);
                BG_SideLine.SetActive(true);
                BG_MiddelLine.SetActive(false);
                BG_Full.SetActive(false);
                BG_TopBar.GetComponent<Image>().sprite = BGPic[BG_Id];
                break;
            case BG_Mode.SMALLMIDDLE:
                BG_Parent.SetActive(true);
                BG_TopBar.SetActive(true);
                BG_SideLine.SetActive(true);
                BG_MiddelLine.SetActive(true);
                // The middle line is placed and given a sprite only for ids 5 and 6. Any other id
                // keeps its last settings.
                if(BG_Id == 5)
                {
                    BG_MiddelLine.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -54f);
                    BG_MiddelLine.GetComponent<Image>().sprite = BGPic[8];
                }
                else if(BG_Id == 6)
                {
                    BG_MiddelLine.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 262f);
                    BG_MiddelLine.GetComponent<Image>().sprite = BGPic[9];
                }
                BG_Full.SetActive(false);
                BG_TopBar.GetComponent<Image>().sprite = BGPic[BG_Id];
                break;
        }
    }

    /// <summary>
    /// Maps button ids to scenes; unlisted ids do nothing. Id 7 opens hero setting on the current
    /// hero, and id 9 is ignored while F_Friends is already the scene.
    /// </summary>
    public void Click_SwitchUIScene(int SceneId)        //鼠标点击按键
    {
        switch(SceneId)
        {
            case 1:
                fn_SwitchUIScene(SwitchedScene.D_Home);
                break;
            case 2:
                fn_SwitchUIScene(SwitchedScene.G_Shop);
                break;
            case 7:
                fn_SwitchUIScene(SwitchedScene.B_HeroSetting, true);
                break;
            case 8:
                fn_SwitchUIScene(SwitchedScene.E_Guide);
                break;
            case 9:
                if (CurScene != SwitchedScene.F_Friends) { fn_SwitchUIScene(SwitchedScene.F_Friends); }
                break;
            case 10:
                fn_SwitchUIScene(SwitchedScene.H_Encounter);
                break;
            case 5:
                fn_SwitchUIScene(SwitchedScene.M_Map);
                break;
            case 19:
                fn_SwitchUIScene(SwitchedScene.T_Tutorial);
                break;
            case 20:
                fn_SwitchUIScene(SwitchedScene.M_Illusory);
                break;
        }
    }

    /// <summary>
    /// Hides the current frame and closes the soldier preview if that was the overlay. For a
    /// full-window scene different from CurScene, it records BackScene, sets CurScene and drops any
    /// overlay and E_Guide. Overlay scenes and re-entry leave CurScene and BackScene alone, so
    /// going back returns to the scene underneath.
    /// </summary>
    public void fn_SwitchUIScene(SwitchedScene UIScene, bool goCurHero=false)  //界面切换
    {
        WinOrFull = true;

        // CurFrame is hidden even when the target is an overlay. fn_GoBack shows it again when the
        // overlay closes.
        CurFrame.SetActive(false);
        if (CurFrame_FS == L_SoldierData)
        {
            fn_CloseSoldierView();
        }                     

        // Without the CurScene != UIScene test, re-entering the current scene would overwrite
        // BackScene with itself.
        if (UIScene != SwitchedScene.K_HeroInfo && UIScene != SwitchedScene.F_Friends
            && UIScene != SwitchedScene.L_SoldierInfo    //预览兵模型
            && UIScene != SwitchedScene.N_PlayerInfo
            && UIScene != SwitchedScene.E_GuideMode     //引导主界面中
            && UIScene != SwitchedScene.Q_EquipInfo
            && CurScene != UIScene)
        {
            BackScene = CurScene;
            CurScene = UIScene;

            if (E_Guide.activeSelf == true) { E_Guide.SetActive(false); }
            if (CurFrame_FS) { CurFrame_FS.SetActive(false); }
            CurFrame_FS = null;
            BackFrame_FS = null;
        }

        fn_SwitchUIScene_Sub(UIScene, goCurHero);
    }

    //-------预览英雄模型渲染----------
    public void fn_SoldierViewRender(int SoldierId)
    {
        // Bloom is disabled on the preview camera while it runs. fn_CloseSoldierView restores it.
        ViewCamera.SetActive(true);
        ViewCamera.GetComponent<BloomOptimized>().enabled = false;
        SoldierHierarchy.SetActive(true);
        // The incoming id is shifted down by one before it is passed to the copy call.
        TouchScript.fn_CopyViewSoldier(SoldierId-1);
    }

    /// <summary>
    /// Undoes fn_SoldierViewRender: camera off, bloom back on, preview model removed, hierarchy
    /// hidden.
    /// </summary>
    void fn_CloseSoldierView()
    {
        ViewCamera.SetActive(false);
        ViewCamera.GetComponent<BloomOptimized>().enabled = true;
        // Only the first child of SoldierParent is destroyed.
        Transform Soldier = SoldierHierarchy.transform.Find("SoldierParent");
        if (Soldier.childCount>0)
        {
            Destroy(Soldier.GetChild(0).gameObject);
        }
        SoldierHierarchy.SetActive(false);
    }
    //--------------------------------

    // 打开的画面上的表格列表，打开时建立
    void fn_SetInitLists()
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so it runs after
        // CurFrame has been activated.
        foreach (CopyItem.Root_SetParament list in CurFrame.GetComponentsInChildren<CopyItem.Root_SetParament>())
        {
            list.fn_SetInitParament();
        }
    }

    /// <summary>
    /// Redraws the UI for UIScene without touching CurScene or BackScene. At the end it reports
    /// CurScene and chooses music for it, so an overlay keeps the underlying scene's music.
    /// </summary>
    public void fn_SwitchUIScene_Sub(SwitchedScene UIScene, bool goCurHero = false)
    {
        // Closes the guide first, so each scene starts clean before some cases call
        // fn_StartNewGuide again.
        fn_CloseAllGuidePanels();  //这里关闭新手指引
        
        if (UIScene == SwitchedScene.A_MainCity)
        {
            BottomPanel.SetActive(true);
            BT_MainButtonShow.SetActive(true);
            BT_GoBack.SetActive(false);
        }
        else
        {
            BT_MainButtonShow.SetActive(false);
            BT_GoBack.SetActive(true);

            // Leaving the main city resets its buttons.
            CityScript.fn_ResetButtonAll();
        }
        
        switch(UIScene)
        {
            case SwitchedScene.A_MainCity:

                fn_SetUIInfoShow(Info_Mode.STANDARD, "");           //设置界面装饰UI
                // OFF ignores the index, so -1 is safe here.
                fn_SetBGShow(BG_Mode.OFF, -1);                      //设置界面背景装饰

                CurFrame = A_MainCity;
                CurFrame.SetActive(true);

                if (PeopleMain.self)
                {
                    PeopleMain.self.fn_Run();
                }

                // The guide runs after the frame is active, so its panel state checks see the
                // opened frame.
                fn_StartNewGuide();
                break;
            case SwitchedScene.B_HeroSetting:

                fn_SetUIInfoShow(Info_Mode.DECORATE_HERO_MONEY, "IDS_TAGNAME_HeroConfig");
                fn_SetBGShow(BG_Mode.SMALL, 7);
                
                CurFrame = B_HeroSetting;
                // B_HeroSetting is not activated here. It is handed to HeroConfig.fn_Open together
                // with goCurHero.
                B_HeroSetting.GetComponent<HeroConfig>().fn_Open(goCurHero);

                BottomPanel.SetActive(true);

                fn_StartNewGuide();
                break;
            case SwitchedScene.C_Court:
                fn_SetUIInfoShow(Info_Mode.STANDARD, "");
                fn_SetBGShow(BG_Mode.FULL, 0);

                CurFrame = C_Court;
                CurFrame.SetActive(true);
                break;
            case SwitchedScene.D_Home:

                fn_SetUIInfoShow(Info_Mode.STANDARD, "");
                fn_SetBGShow(BG_Mode.FULL, 1);

                CurFrame = D_Home;
                D_Home.SetActive(true);
                CurFrame.GetComponent<Finding>().fn_CheckOpenMove();        //切换到寻人县令时，次数先打开

                Sleep.self.Shell_StartShowSleep();

                CurFrame.GetComponent<Finding>().Click_SetCurPlayBGMColor(4);       //设置背景音乐

                BottomPanel.SetActive(true);

                fn_StartNewGuide();
                break;
            case SwitchedScene.E_Guide:

                fn_SetUIInfoShow(Info_Mode.OFF, "");
                fn_SetBGShow(BG_Mode.FULL, 1);

                CurFrame = E_Guide;
                CurFrame.SetActive(true);
                break;
            case SwitchedScene.O_Setting:
                fn_SetUIInfoShow(Info_Mode.OFF, "");
                fn_SetBGShow(BG_Mode.OFF, -1);
                CurFrame = O_Setting;
                CurFrame.SetActive(true);
                break;
            case SwitchedScene.G_Shop:

                fn_SetUIInfoShow(Info_Mode.DECORATE_HERO_MONEY, "IDS_TAGNAME_Shop");
                fn_SetBGShow(BG_Mode.SMALLMIDDLE, 5);

                CurFrame = G_Shop;
                CurFrame.SetActive(true);

                BottomPanel.SetActive(true);

                Debug.Log("-->>Shop.Count:" + UI.inst.player().List_Shop.Count);
                fn_StartNewGuide();
                break;
            case SwitchedScene.P_KeXiangJu:

                fn_SetUIInfoShow(Info_Mode.DECORATE_MONEY, "IDS_TAGNAME_KeXiangJu");
                fn_SetBGShow(BG_Mode.SMALLMIDDLE, 6);

                CurFrame = P_KeXiangJu;
                CurFrame.SetActive(true);
                fn_SetInitLists(); //城战列表
                break;
            case SwitchedScene.H_Encounter:
                // These title keys are passed with their "??" prefix as they stand.
                fn_SetUIInfoShow(Info_Mode.STANDARD_CENTER_NOTMONEY, "??IDS_TAGNAME_AttackTown");
                fn_SetBGShow(BG_Mode.OFF, 3);

                CurFrame = H_Encounter;
                CurFrame.SetActive(true);
                fn_SetInitLists(); //遭遇列表
                break;
            case SwitchedScene.I_Contend:

                fn_SetUIInfoShow(Info_Mode.STANDARD_CENTER_NOTMONEY, "??IDS_TAGNAME_FightForTown");
                fn_SetBGShow(BG_Mode.FULL, 2);

                CurFrame = I_Contend;
                CurFrame.SetActive(true);
                fn_SetInitLists(); //朝堂列表
                break;
            // Reuses the I_Contend frame with another title, without rebuilding its lists.
            case SwitchedScene.I2_Contend_GJ:
                fn_SetUIInfoShow(Info_Mode.STANDARD_CENTER_NOTMONEY, "IDS_TAGNAME_FightForKing");
                fn_SetBGShow(BG_Mode.FULL, 2);

                CurFrame = I_Contend;
                CurFrame.SetActive(true);

                break;
            case SwitchedScene.J_Match:
                fn_SetUIInfoShow(Info_Mode.DECORATE_HERO_MONEY, "IDS_TAGNAME_Match");
                fn_SetBGShow(BG_Mode.FULL, 2);
                
                CurFrame = J_Match;
                CurFrame.SetActive(true);
                CurFrame.GetComponent<MatchScript>().fn_FrameIn();

                Panel_Pve.SetActive(false);


                fn_StartNewGuide();
                break;

            case SwitchedScene.M_Map:
                fn_SetUIInfoShow(Info_Mode.DECORATE_HERO_MONEY, "IDS_TAGNAME_World");
                fn_SetBGShow(BG_Mode.OFF, -1);

                CurFrame = M_Map;
                CurFrame.SetActive(true);
                break;

            case SwitchedScene.T_Tutorial:
                fn_SetUIInfoShow(Info_Mode.DECORATE, "IDS_TAGNAME_Tutorial");
                fn_SetBGShow(BG_Mode.OFF, -1);

                // T_Tutorial and M_Illusory share Panel_RandomMap and differ in the RandomMap call
                // that fills it.
                CurFrame = Panel_RandomMap;
                CurFrame.SetActive(true);
                BottomPanel.SetActive(false);
                Black_EntryIllusory.SetActive(false);
                RandomMap.self.fn_LoadTutMap();

                Panel_Pve.SetActive(false);
                break;

            case SwitchedScene.M_Illusory:
                fn_SetUIInfoShow(Info_Mode.DECORATE_HERO_MONEY, "IDS_TAGNAME_Illusory");
                fn_SetBGShow(BG_Mode.OFF, -1);

                CurFrame = Panel_RandomMap;
                CurFrame.SetActive(true);
                BottomPanel.SetActive(false);

                Black_EntryIllusory.SetActive(false);

                Panel_Pve.SetActive(false);

                RandomMap.self.fn_CreateOrLoadMap();
                break;

            case SwitchedScene.M_Expedition:
                fn_SetUIInfoShow(Info_Mode.DECORATE_HERO_MONEY, "IDS_EXPEDITION_Title");
                fn_SetBGShow(BG_Mode.OFF, -1);

                CurFrame = M_MapExpedition;
                // Panel_Pve is hidden before the frame shows, and the entry check runs after the
                // frame is active.
                Panel_Pve.SetActive(false);

                Debug.Log("打开征战界面");
                CurFrame.SetActive(true);
                M_ExpeditionScript.self.Shell_CheckEnterExpedition();     //有特定条件，才能进入征战游戏

                break;

            default:
                // Overlay scenes: header and background are hidden, and CurFrame_FS points at the
                // chosen overlay. E_GuideMode and NONE match no inner case and keep the current
                // CurFrame_FS.
                WinOrFull = false;
                // Example: from the friends overlay the player opens player info. BackFrame_FS
                // becomes F_Friends and CurFrame_FS becomes N_PlayerData, so fn_GoBack returns to
                // the friends list.
                if (CurFrame_FS == F_Friends) { BackFrame_FS = CurFrame_FS; }         //如果是好友界面，则保留

                IF_Parent.SetActive(false);
                BG_Parent.SetActive(false);

                switch (UIScene)
                {
                    case SwitchedScene.F_Friends:
                        if (CurFrame_FS && CurFrame_FS.activeSelf) { CurFrame_FS.SetActive(false); }
                        CurFrame_FS = F_Friends;
                        break;
                    case SwitchedScene.K_HeroInfo:
                        CurFrame_FS = K_HeroData;
                        break;
                    case SwitchedScene.L_SoldierInfo:
                        CurFrame_FS = L_SoldierData;
                        break;
                    case SwitchedScene.N_PlayerInfo:
                        CurFrame_FS = N_PlayerData;
                        break;
                    case SwitchedScene.Q_EquipInfo:
                        CurFrame_FS = Q_EquipData;
                        break;
                }
                // CurFrame_FS must be non-null at this point.
                CurFrame_FS.SetActive(true);

                break;
        }
        // CurScene, not UIScene, is reported. Overlays therefore leave the recorded scene
        // unchanged.
        UIManager.fn_SetCurrentScene(CurScene);
        SoundScript.fn_Play_BGM(SoundScript.fn_SelectBGM(CurScene));
    }

    /// <summary>
    /// Calls the Sub step directly, so CurFrame stays visible and CurScene unchanged. It then hides
    /// the overlay and shows E_Guide on top.
    /// </summary>
    public void fn_SwitchGuide()     //新增指引画面
    {
        fn_SwitchUIScene_Sub(SwitchedScene.E_GuideMode);
        if(CurFrame_FS) { CurFrame_FS.SetActive(false); }
        E_Guide.SetActive(true);
    }
#region 正常场景转换，不带黑场
    /// <summary>
    /// SceneId is cast to SwitchedScene by declaration order; for example, 6 is A_MainCity. When
    /// the UseBlackFade preference is 1 the switch happens behind a fade, otherwise at once.
    /// </summary>
    public void Click_QuickEnterScene(int SceneId)
    {
        if (PlayerPrefs.GetInt("UseBlackFade") == 1)
        {
            StartCoroutine(IE_EnterScene((SwitchedScene)SceneId));
        }
        else
        {
            fn_EnterScene((SwitchedScene)SceneId);
        }
    }
    /// <summary>
    /// Switches without a fade and without the PVE panel.
    /// </summary>
    public void fn_QuickEnterScene(SwitchedScene Scene)
    {
        fn_EnterScene(Scene);
    }
    /// <summary>
    /// Hides the player-info and friends overlays, optionally prepares the PVE panel, turns
    /// BottomPanel on, then switches. J_Match, T_Tutorial, M_Illusory and M_Expedition hide
    /// Panel_Pve again. ShowPVE therefore sticks for other targets, such as A_MainCity through
    /// fn_GoBack_PVE.
    /// </summary>
    public void fn_EnterScene(SwitchedScene Scene, bool ShowPVE=false)
    {
        KBEngine.Avatar localavatar= UI.inst.player();

        #region 将好友和玩家隐藏
        if (N_PlayerData.activeSelf) { N_PlayerData.SetActive(false); }
        if (F_Friends.activeSelf) { F_Friends.SetActive(false); }
        #endregion

        if (ShowPVE)
        {
            Debug.Log("ShowPVE:"+ ShowPVE);
            Panel_Pve.SetActive(true);

            // MapParamArray[0] > 0 expands the PVE scroll, and 0 collapses it.
            if (localavatar.MapParamArray[0] > 0)     //幻境高级模式下
            {
                UI_PVE.self.fn_ExpendScrooll(true);
            }
            else
            {
                UI_PVE.self.fn_ExpendScrooll(false);
            }
                       
            UI_PVE.self.fn_SetIllusoryDifficultShow();

            // The difficulty-up popup is shown when GetDifficultUp is true and MapParamArray[0] is
            // 0. The text replaces "xxx" with the illusoryLevel difficulty name.
            if (localavatar.GetDifficultUp())   //第一次弹出进阶提示
            {
                if (localavatar.MapParamArray[0] == 0)
                {
                    int MaxDifficulty = (int)localavatar.getDefinedProperty("illusoryLevel");
                        RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_ILLUSORY_DoneStage").Replace("xxx", UI_PVE.self.Sub_GetDifficultText(MaxDifficulty)));
                }
            }
        }

        // Scenes that need it hidden, the tutorial and illusory map, turn BottomPanel off again
        // during the switch.
        BottomPanel.SetActive(true);

        fn_SwitchUIScene(Scene);

        if (localavatar.isDoneNewGuide() && UI.inst.isFirstLogin)
        {
            fn_WaitOpenTipsSequence();
        }
    }
    #endregion

#region 黑场中进行场景转换
    /// <summary>
    /// Returns at once if Scene is already current. It fades to black in 0.5 s while the music
    /// fades, swaps the scene, holds 0.5 s, then fades out in about 0.33 s. With ShowPVE it only
    /// shows Panel_Pve, without the scroll and popup setup fn_EnterScene does.
    /// </summary>
    IEnumerator IE_EnterScene(SwitchedScene Scene, bool ShowPVE = false)
    {
        Debug.Log("CurScene:"+CurScene+"  Scene:"+Scene);
        if (Scene == CurScene)
        {
            yield break;
        }

        KBEngine.Avatar localavatar= UI.inst.player();
        UI_BlackFade.gameObject.SetActive(true);
        UI_BlackFade.alpha = 0;

        float Delay = 0;

        StartCoroutine(SoundScript.IE_FadeBGM_Off(0.5f));
        while (Delay < 1)
        {
            // Clamp01 makes Delay land on exactly 1. That ends this loop and gives the fade-out
            // its starting value.
            Delay = Mathf.Clamp01(Delay + Time.deltaTime * 2);
            UI_BlackFade.alpha = Delay;
            yield return null;
        }

        if (N_PlayerData.activeSelf) { N_PlayerData.SetActive(false); }
        if (F_Friends.activeSelf) { F_Friends.SetActive(false); }

        if (ShowPVE)
        {
            Panel_Pve.SetActive(true);
        }

        BottomPanel.SetActive(true);

        fn_SwitchUIScene(Scene);

        yield return new WaitForSeconds(0.5f);

        while (Delay > 0)
        {
            Delay = Mathf.Clamp01(Delay - Time.deltaTime * 3);
            UI_BlackFade.alpha = Delay;
            yield return null;
        }
        UI_BlackFade.gameObject.SetActive(false);

        if (localavatar.isDoneNewGuide() && UI.inst.isFirstLogin)
        {
            fn_WaitOpenTipsSequence();
        }
    }
#endregion

    #region 新手教学进入时是否加上黑场处理
    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so TutGoBack reads 0 until fn_GoBack stores
    /// 1.
    /// </summary>
    int fn_GetGoBack()
    {
        Debug.Log("fn_GetGoBack()  TutGoBack:" + PlayerPrefs.GetInt("TutGoBack"));
        return PlayerPrefs.GetInt("TutGoBack");
    }
    #endregion

    #region 根据公式，返回上一界面
    /// <summary>
    /// Leaving the tutorial while the base level is not done, under the conditions Start uses to
    /// open it, shows the confirmation panel instead. Otherwise it goes back normally.
    /// </summary>
    public void fn_GoBack_Tut()
    {
        KBEngine.Avatar localavatar= UI.inst.player();
        Debug.Log(CurScene+"  "+ localavatar.isDoneBaseLevel);
        if (CurScene == SwitchedScene.T_Tutorial && localavatar.isDoneBaseLevel == false)
        {
            if (fn_GetGoBack()==0 || UI.inst.isChangeDay_Login || localavatar.isDoneNewGuide() == false)
            {
                Panel_GoBack_Tut.SetActive(true);
                return;
            }
        }
        fn_GoBack();
    }

    public void fn_GoBack()
    {//点击判断条件类似教学确认
        // If the confirmation panel is open, TutGoBack is stored as 1. Later Start and
        // fn_GoBack_Tut checks then see the tutorial as skipped.
        if (Panel_GoBack_Tut.activeSelf)
        {
            PlayerPrefs.SetInt("TutGoBack", 1);     //跳过教学
            Panel_GoBack_Tut.SetActive(false);
        }

        // Full-window scene: B_HeroSetting returns to BackScene, E_Guide to D_Home, and
        // H_Encounter to M_Map. Other scenes return to the main city, with a fade if UseBlackFade
        // is 1.
        if (WinOrFull)
        {
            bool Jump = false;
            switch(CurScene)
            {
                case SwitchedScene.B_HeroSetting:
                    fn_SwitchUIScene(BackScene);
                    break;
                case SwitchedScene.E_Guide:
                    fn_SwitchUIScene(SwitchedScene.D_Home);
                    break;
                case SwitchedScene.H_Encounter:
                    fn_EnterScene(SwitchedScene.M_Map);
                    break;
                default:
                    Jump = true;
                    break;
            }

            if (Jump)
            {
                if (PlayerPrefs.GetInt("UseBlackFade") == 1)
                {
                    StartCoroutine(IE_EnterScene(SwitchedScene.A_MainCity));
                }
                else
                {
                    fn_EnterScene(SwitchedScene.A_MainCity);
                }
            }
        }
        else
        {

            //话题界面点个人信息窗口，返回话题列表
            if (BackFrame_FS == F_Friends && CurFrame_FS == N_PlayerData)
            {
                // The player-info overlay was opened from friends, so friends is shown again and
                // remains the overlay.
                CurFrame_FS.SetActive(false);
                BackFrame_FS.SetActive(true);
                BackFrame_FS = null;
                CurFrame_FS = F_Friends;

                return;
            }

            // Set here as well; the final fn_SwitchUIScene call sets it to true too.
            WinOrFull = true;

            //打开兵种查看按下返回
            //预览情况下（L_SoldierInfo），返回到L_SoldierData，才能更改钱币
            if (L_SoldierData.activeSelf)
            {
                // If the soldier preview was open, it is closed before the overlay is hidden.
                fn_CloseSoldierView();
            }
            else if (CurFrame_FS == K_HeroData)     //查看英雄界面按返回
            {
                heroPublish.self.fn_CloseHeroInfoPanel();
            }
            else if (CurFrame_FS == N_PlayerData && RecordLists.self)
            {
                RecordLists.self.fn_CheckOpen();
            }

            // CurFrame_FS must be non-null at this point.
            CurFrame_FS.SetActive(false);
            CurFrame_FS = null;

            IF_Parent.SetActive(true);
            BG_Parent.SetActive(true);

            CurFrame.SetActive(true);
            // CurScene was not changed by the overlay, so this redraws the header, background and
            // music without touching BackScene.
            fn_SwitchUIScene(CurScene);
        }
    }

    //返回主界面专用
    public void fn_GoBack_PVE(bool ShwoPVE=true)
    {
        // Returns to the main city, showing the PVE panel unless false is passed.
        Debug.Log("fn_GoBack_PVE:"+ ShwoPVE);
        fn_EnterScene(SwitchedScene.A_MainCity, ShwoPVE);
    }
    #endregion

    #region 黑屏变化
    /// <summary>
    /// Started by name so that a new target stops a fade still running.
    /// </summary>
    public void fn_StartFullScreenBlack(float FadeTarget)    //渐变黑屏
    {
        StopCoroutine("fn_FullScreenBlack");
        StartCoroutine("fn_FullScreenBlack", FadeTarget);
    }
    /// <summary>
    /// Moves alpha at 1 per second, so 0→1 takes 1 s. MoveTowards lands exactly on the target,
    /// which lets the inequality test end. The overlay is shown for any positive target and hidden
    /// only on reaching 0.
    /// </summary>
    public IEnumerator fn_FullScreenBlack(float FadeTarget)
    {
        if (FadeTarget > 0) { UI_BlackFade.gameObject.SetActive(true); }
        while (UI_BlackFade.alpha != FadeTarget)
        {
            UI_BlackFade.alpha = Mathf.MoveTowards(UI_BlackFade.alpha, FadeTarget, Time.deltaTime);
            yield return null;
        }

        if (FadeTarget == 0) { UI_BlackFade.gameObject.SetActive(false); }
    }
    #endregion

    /// <summary>
    /// Type ids 1 to 10 map to IDS_HEROTABLE_TypeN. Any other id returns "".
    /// </summary>
    public string fn_GetHeroTypeKeyName(int typeID)
    {
        string key = "";
        switch (typeID)
        {
            case 1:
                key = "IDS_HEROTABLE_Type1";
                break;
            case 2:
                key = "IDS_HEROTABLE_Type2";
                break;
            case 3:
                key = "IDS_HEROTABLE_Type3";
                break;
            case 4:
                key = "IDS_HEROTABLE_Type4";
                break;
            case 5:
                key = "IDS_HEROTABLE_Type5";
                break;
            case 6:
                key = "IDS_HEROTABLE_Type6";
                break;
            case 7:
                key = "IDS_HEROTABLE_Type7";
                break;
            case 8:
                key = "IDS_HEROTABLE_Type8";
                break;
            case 9:
                key = "IDS_HEROTABLE_Type9";
                break;
            case 10:
                key = "IDS_HEROTABLE_Type10";
                break;
        }        
        return key;
    }
    /// <summary>
    /// Class 1 and 2 pick their own text, and any other class uses the third. The hero type name
    /// replaces "xxx".
    /// </summary>
    public string fn_GetPoetryTypeKeyName(int Type, int Class)
    {
        string curkey;
        switch (Class)
        {
            case 1: curkey = "IDS_FRAMEINFO_HasPoetry1"; break;
            case 2: curkey = "IDS_FRAMEINFO_HasPoetry2"; break;
            default: curkey = "IDS_FRAMEINFO_HasPoetry3"; break;
        }

        string curHeroName = Localization.Get(self.fn_GetHeroTypeKeyName(Type));
        return Localization.Get(curkey).Replace("xxx", curHeroName);
    }

#region 无实际功能点击事件
    /// <summary>
    /// Shows the localised IDS_MAIN_NoAction message through DnyamicInfoManager with the value 3.
    /// </summary>
    public void Click_NoAction()
    {
        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_MAIN_NoAction"), 3);
    }
#endregion

    void Update()
    {
        // The press time is recorded only when at most one touch is active.
        if (Input.GetMouseButtonDown(0) && Input.touchCount<=1)
        {
            ClickTolerance_Time = Time.time;
        }

        // Q asks the avatar for reqDebugRefreshQuest.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            UI.inst.player().reqDebugRefreshQuest();
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            // F plays the copper fly effect for 500 (6 per wave, 30 icons) without changing the
            // balance text.
            StartCoroutine(IE_ShowFlyMoney(Rect_Copper, 500, new Vector2(39, 18)));
        }
    }
}
