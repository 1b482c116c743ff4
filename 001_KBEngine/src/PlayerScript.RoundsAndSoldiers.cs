/*
 * Runs one side's battle board through each round. It builds the block grid and the three barrack
 * blocks, spawns soldiers from dictionaries holding typeID, id, hp, maxHP and posID, and keeps
 * SoldiersSets as the id-to-soldier index that the destroy helpers use. fn_PlayerRoundStart starts
 * a coroutine that waits for the opponent's WD_BehaviorSequence to empty, then starts the burner,
 * runs round-start events for soldiers, skills and equipment, syncs hero values and supplies, and
 * then enables input for a local player. fn_PlayerRoundEnd undoes this once this side's own
 * sequence has emptied. fn_Relogin_ClearAll and fn_ReloginStart clear and restore the view on
 * reconnect. Many steps catch exceptions and pass them to UI.inst.AddTestText_Error.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Player
/// </summary>
public partial class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// Resets this side's battle view before reconnect data is applied. It clears round flags and
    /// queues, destroys every soldier, flag and child object under the board, barrack, battle
    /// lines, debug panel and skill object parent, and then resets equipment, shield and attack
    /// arrow.
    /// </summary>
    public void fn_Relogin_ClearAll()
    {
        try
        {
            Debug.Log(AVATAR.avatarName + "  执行 fn_ReloginPlayer");
            ActivePlayer = false; //重连回合开始时 移动带选中遗留的赋值
            ComboNum = -1;      //重连连击标记为-1 连上后可动状态由回合开始设置0
            // Clears the stored skill attack target; IE_PlayerRoundEnd also zeroes it once the
            // behaviour sequence has emptied.
            skl_AttackOID = 0;

            // The loop sound is stopped only when MainScript is assigned.
            if (MainScript) MainScript.fn_StopLoopSound();

            //玩家从完成状态进来的时候 不需要清除
            if (spaceType != 4)
            {
                // These collections are replaced with new empty instances rather than cleared, so
                // any other holder of the old references still sees the old contents.
                WD_OperateResultList = new Dictionary<int, Dictionary<int, Dictionary<string, int>>>();
                WD_TeamWaitTime = new Dictionary<int, List<object>>();
                WD_AddHpJuSID = new List<object>();
            }

            //播放队列 及 行动队列
            fn_ClearWD_AP();
            // IE_PlayerRoundEnd polls this sequence's Count and fn_ReloginStart checks it for
            // zero, so a fresh empty list lets those checks pass.
            WD_BehaviorSequence = new List<object>();
            WD_FroutOrder_AverageHP = new Dictionary<int, List<Dictionary<int, int>>>();
            WD_BlocksResultData = new Dictionary<int, List<object>>();

            MainScript.fn_ShowErrorText(false);
            Text_SupplySoldiers.gameObject.SetActive(false);
            SkillTextAnim.gameObject.SetActive(false);
            ComboRect.gameObject.SetActive(false);

            fn_ResetDecHp_Lao();

            //战场
            for (int j = 0; j < LISTNUM_X; j++)
            {
                // Covers rows 0 through LISTNUM_Y, one row more than the round-event loops visit.
                for (int k = 0; k < LISTNUM_Y + 1; k++)
                {
                    Blocks[j, k].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                    SoldierScript tSoldier = Blocks[j, k].soldierScript;
                    if (tSoldier != null)
                    {
                        // Non-flag soldiers go through DestroyRemoveSoldierSets so that their
                        // SoldiersSets entry is removed as well; flags are destroyed directly
                        // without touching SoldiersSets.
                        if (tSoldier.soldierType != SoldierScript.SoldierType.FLAG) DestroyRemoveSoldierSets(tSoldier.sID);
                        else DestroyImmediate(tSoldier.gameObject);
                        // Whatever children remain under the block are then destroyed.
                        sub_DeleteBlockChilds(Blocks[j, k].transform);
                    }
                }
            }
            //兵库
            for (byte i = 0; i < 3; i++)
            {
                // Barrack children 0 to 2 are the three blocks that fn_CreateBarrackBlocks
                // creates.
                BlockScript barrackBlock = Barrack.GetChild(i).GetComponent<BlockScript>();
                barrackBlock.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                if (barrackBlock.soldierScript) DestroyRemoveSoldierSets(barrackBlock.soldierScript.sID);
                sub_DeleteBlockChilds(barrackBlock.transform);
            }
            //patch
            Transform dynBlockParent = ComboRect.parent.Find("Debug_Panel/DebugBlocksText");
            if (dynBlockParent)
            {
                for (int b = dynBlockParent.childCount - 1; b >= 0; b--)
                    DestroyImmediate(dynBlockParent.GetChild(b).gameObject);
            }
            for (byte bi = 0; bi < LISTNUM_X; bi++)
            {
                Transform tLine = BattleLine.transform.GetChild(bi);
                // Child 0 is destroyed first, and sub_DeleteBlockChilds then removes whatever
                // children are left on the line.
                if (tLine.childCount > 0) DestroyImmediate(tLine.GetChild(0).gameObject);//伤害跳文字
                sub_DeleteBlockChilds(tLine.transform);
            }
            // Every skill object under MainScript's shared parent is destroyed, not only those
            // from this side.
            Transform tSkillObj_P = MainScript.SkillObjects_Parent;
            for (int sp = tSkillObj_P.childCount - 1; sp >= 0; sp--)
                DestroyImmediate(tSkillObj_P.GetChild(sp).gameObject);

            //Buffer相关
            fn_RemoveAllBuffer();

            // Both equipment slots return to PlayerEquip.无, which IE_PlayerRoundStart treats as an
            // empty second slot.
            playerEquip = PlayerEquip.无;
            playerEquip2 = PlayerEquip.无;
            Img_EquipPic.sprite = EmptySlotSprite;

            AVATAR.BaoZhuHp = 0;

            fn_HideShield();
            AttackArrow.SetActive(false);

        } catch (System.Exception)
        {
        }
    } //end fn_Relogin_ClearAll

    /// <summary>
    /// Destroys every child of the transform at once. The loop runs from the last index down
    /// because each DestroyImmediate shrinks childCount immediately, so a forward loop would skip
    /// children.
    /// </summary>
    void sub_DeleteBlockChilds(Transform block)
    {
        for (int i = block.childCount - 1; i >= 0; i--)
            DestroyImmediate(block.GetChild(i).gameObject);
    }


    /// <summary>
    /// 回合开始
    /// </summary>
    /// <param name="roundTime">回合剩余时间，不一定是60s，取决于上回合玩家的操作时间</param>
    public void fn_BurnerStart(int RoundNum, float roundTime)
    {
        // Tells MainScript whose turn it is and readies the round display with roundTime; only
        // player 1 lights the burner.
        try
        {
            bool isP1 = fn_isPlayer1();
            MainScript.fn_SetCurrentPlayer(isP1);

            MainScript.fn_RoundReady(RoundNum, isP1, roundTime);
            Debug.Log("fn_BurnerStart:" + roundTime + "  isPlayer:" + isP1);

            if (isP1) MainScript.fn_ShowBurner_Light(true);
            // Because && binds tighter than ||, the burner runs when spaceType is neither 4 nor 5,
            // or when spaceType is 5 and the tutorial level is below 100. For example, spaceType 5
            // at level 120 makes both parts false, so the burner stays stopped.
            if (spaceType != 4 && spaceType != 5 || spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() < 100) // spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() > 100 讨伐数据库的新教学
                MainScript.Burner_RunStop(true);
        } catch (System.Exception ex)
        {
            UI.inst.AddTestText_Error(ex);
        }
    } //end fn_BurnerStart

    /// <summary>
    /// 重連後回合開始動畫
    /// </summary>
    public void fn_ReloginStart()
    {
        // Restores the round view after a reconnect. It writes a status summary to
        // Text_EndRoundPrint and shows the round objects. It then either re-enables input for the
        // local player or, for an AI side with an empty sequence, schedules an automatic round
        // end. If the opponent's hero HP is already zero, it goes to the matching result screen.
        try
        {
            bool isP1 = fn_isPlayer1();
            Debug.Log(AVATAR.avatarName + "  fn_ReloginStart    isPlayer:" + isP1 + "  AIStatus:" + AVATAR.getDefinedProperty("AIStatus") + "  isRoundGap:" + MainScript.isRoundGap + "  HitPoint:" + HitPoint +
                "  isSelfRound:" + AVATAR.isSelfRound + "  SequenceCount:" + WD_BehaviorSequence.Count);
            MainScript.Text_EndRoundPrint.gameObject.SetActive(true);
            // Clearing isRoundGap marks the round as in progress; IE_PlayerRoundEnd sets it again
            // unless a relogin is being set up.
            MainScript.isRoundGap = false;

            // Builds a line-per-value status text with \r\n separators for the end-round print
            // label.
            string msg = "";
            msg += "isPlayer:" + isP1 + "\r\n";
            msg += "AIStatus:" + AVATAR.getDefinedProperty("AIStatus") + "\r\n";
            msg += "SequenceCount:" + AVATAR.playerScript.WD_BehaviorSequence.Count + "\r\n";
            msg += "oppHP:" + oppScript.AVATAR.HeroHp + "\r\n";

            MainScript.Text_EndRoundPrint.text = msg;

            fn_RoundObjectShow(true);
            fn_BattleView(false);

            // The local player gets input back on their own round, or whatever the round in
            // spaceType 4.
            if (AVATAR.isPlayer() && ((bool)AVATAR.isSelfRound || spaceType == 4))
            {
                ActivePlayer = true;
                fn_CheckAllBlocksShow();
                fn_CheckSkillButtonable();
            }
            else if ((int)AVATAR.getDefinedProperty("AIStatus") > 0 && AVATAR.playerScript.WD_BehaviorSequence.Count == 0)
            {
                // Stopping by name before starting by name keeps a single waiter running if this
                // branch is reached again; string-based StopCoroutine only stops coroutines that
                // were started with the same string.
                StopCoroutine("IE_ReloginWaitRoundEnd_ForAI");
                StartCoroutine("IE_ReloginWaitRoundEnd_ForAI");
            }

            Debug.Log("oppScript.AVATAR.HeroHp:" + oppScript.AVATAR.HeroHp);
            if (oppScript.AVATAR.HeroHp <= 0)
            {
                // The result is decided by the GameObject name: win is true only for the object
                // named Player1.
                bool win = gameObject.name.Equals("Player1");
                // spaceType 4, or spaceType 5 above level 100, uses the tutorial result. Other
                // spaceType 5 cases choose by CurAttackTown, with 0 going to the illusory result
                // and anything else to the expedition result. Other spaceTypes show no result
                // here.
                if (spaceType == 4 || (spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() > 100)) StartCoroutine(TutorialBattle.self.Wait_ShowResult_Tutorial(win)); // 新教學...
                else if (spaceType == 5)
                {
                    if (AVATAR.CurAttackTown == 0) IllusoryBattle.self.shell_ShowResult_Illusory(this); // 幻影副本 ShowResult
                    else ExpeditionBattle.self.shell_ShowResult_Expedition(this); // 遠征副本 ShowResult
                }
            }

            // " End!" is appended only if every earlier step ran without throwing.
            MainScript.Text_EndRoundPrint.text += " End!";

        } catch (System.Exception ex)
        {
            UI.inst.AddTestText_Error(ex);
        }
    } //end fn_ReloginStart

    /// <summary>
    /// Gives the AI side one second, then ends the round only if it is still this avatar's own
    /// round, so a round that has already ended is not ended again.
    /// </summary>
    IEnumerator IE_ReloginWaitRoundEnd_ForAI()
    {
        yield return new WaitForSeconds(1f);
        if ((bool)AVATAR.isSelfRound) MainScript.fn_RoundEnd();
    }

    /// <summary>
    /// Rebuilds SoldierLibrary from 1-based type IDs into MainScript.SoldiersLibrary. For example,
    /// [3, 1] sets slot 0 to SoldiersLibrary[2] and slot 1 to SoldiersLibrary[0], and leaves the
    /// other slots null.
    /// </summary>
    public void fn_SetSoldierLibrary(List<int> SoldiersLibraryData)
    {
        for (int i = 0; i < SoldierLibrary.Length; i++)
            SoldierLibrary[i] = null;

        Debug.Log("当前兵库数：" + SoldiersLibraryData.Count);

        for (int i = 0; i < SoldiersLibraryData.Count; i++)
        {
            // Only the first five IDs are copied, however many arrive; each ID must be at least 1.
            if (i < 5) SoldierLibrary[i] = MainScript.SoldiersLibrary[SoldiersLibraryData[i] - 1];
        }
    }

    /// <summary>
    /// All the round-start work runs in IE_PlayerRoundStart on this MonoBehaviour, so it stops if
    /// the GameObject is deactivated or destroyed.
    /// </summary>
    public void fn_PlayerRoundStart(int RoundNum, bool isSupply, float roundTime)
    {
        StartCoroutine(IE_PlayerRoundStart(RoundNum, isSupply, roundTime));
    }

    /// <summary>
    /// The order matters. The opponent's behaviour playback finishes before this side's round
    /// begins, HP and AP syncs are awaited before round objects show, wait times change before the
    /// add-HP check, and supplies arrive before new team data is checked. Only then is input
    /// enabled.
    /// </summary>
    IEnumerator IE_PlayerRoundStart(int RoundNum, bool isSupply, float roundTime)
    {
        // Remembers whether supply happened at round start, so IE_PlayerRoundEnd does not supply a
        // second time.
        isStartEndSupply = isSupply;
        Debug.Log(WD_BehaviorSequence.Count + "  OPP:" + oppScript.WD_BehaviorSequence.Count + "  isSurrender:" + AVATAR.isSurrender);
        while (oppScript.WD_BehaviorSequence.Count > 0) yield return null;
        // One more frame passes after the opponent's queue empties; a surrendered avatar then
        // skips the whole round start.
        yield return null;
        if ((bool)AVATAR.isSurrender) yield break;
        
        // runTime restarts at 0 here, and IE_PlayerRoundEnd sets it to -1.
        MainScript.runTime = 0;
        fn_BurnerStart(RoundNum, roundTime);

        try
        {
            // isNextAddAP was set by the previous IE_PlayerRoundEnd from the incense count. When
            // it is true, an extra-AP effect flies from the incense counter to this side's action
            // point text.
            if (isNextAddAP)
            {
                MainScript.fn_FlashWT(fn_GetRectViewCoord(MainScript.Text_IncenseNum.gameObject));
                StartCoroutine(FX_PointFly(fn_GetRectViewCoord(MainScript.Text_IncenseNum.gameObject), fn_GetRectViewCoord(Text_ActionPoint.gameObject), "ExtAP"));
            }

            ComboNum = -1;
            TalkScript.fn_StartRandomAIAutoTalk(); //非玩家機會獲得隨機自動說話權...
            TalkScript.fn_StartCheckTalkWait(!fn_isPlayer1()); //只有这里开启敌人思考泡泡
            fn_AllSoldiersRoundEvent_Start();

            SkillButtonScript.fn_ResetButton();

            fn_PlayerSkill_RoundStart();
            SkillScript.fn_SkillUsed_RoundStart();

            //雙方裝備 效果 在前
            fn_EquipSetting_RoundStart(playerEquip, RoundNum);
            // The first slot is always passed, even when it is 无, while the second slot is applied
            // only when it is filled.
            if (playerEquip2 != PlayerEquip.无)
            {
                fn_EquipSetting_RoundStart(playerEquip2, RoundNum);
            }
        }
        catch (System.Exception ex)
        {
            UI.inst.AddTestText_Error(ex);
        }
        
        // The power sync starts without being awaited, while the HP and AP syncs are awaited in
        // turn before round objects appear.
        StartCoroutine(Wait_SyncHeroPw());
        yield return StartCoroutine(Wait_SyncHeroHp());
        yield return StartCoroutine(Wait_SyncHeroAp());
        fn_RoundObjectShow(true);

        yield return StartCoroutine(Wait_ChangeTeamWaitTimeData(-1));
        // Runs only after the team wait-time coroutine has finished.
        fn_CheckAddHpJu();

        //WD_BattleSupplySoldiers 这里不要 清空了 在stop里清空吧...
        if (isSupply)
        {
            Debug.Log("补兵在开始：" + AVATAR.avatarName);
            // The start-of-round supply is awaited here, unlike the end-of-round path.
            yield return StartCoroutine(IE_WaitSupplySoldiers());
        }  //移除了补兵 这才是新单位出现的手段

        yield return StartCoroutine(Wait_CheckNewTeamData(-1));
        yield return StartCoroutine(Wait_RemoveSyncHeroAp());

        MainScript.isRoundGap = false;

        Debug.Log("回合开始 IE_PlayerRoundStart  spaceType:" + spaceType + "  isPlayer:" + AVATAR.isPlayer() + "  isSurrender:" + AVATAR.isSurrender + "  RunTime:" + MainScript.RunTime);

        if (AVATAR.isPlayer())
        {
            // Outside spaceTypes 4 and 5, a local player stops here while MainScript.RunTime is
            // false. Input stays disabled and isEnd keeps its value.
            if (spaceType != 4 && spaceType != 5 && !(bool)MainScript.RunTime) yield break;

            ActivePlayer = true;
            fn_CheckAllBlocksShow();
            fn_CheckSkillButtonable();

            if (spaceType == 4 || spaceType == 5)
            {
                // From round 2 on, the tip advances after a two-second pause; in round 1 it
                // advances at once.
                if (RoundNum > 1) yield return new WaitForSeconds(2f);
                TutorialBattle.self.Click_NextTip();
            }
        }

        // isEnd is cleared only when the coroutine reaches its end; the surrender and RunTime
        // exits leave it unchanged.
        MainScript.isEnd = false;
    }//end fn_PlayerRoundStart

    /// <summary>
    /// useless
    /// </summary>
    public void fn_TestAIFull_RoundEnd(int AIStatus)
    {
        Debug.Log("RoundStart backOID:" + backOID + "  AIStatus:" + AIStatus);
        // Ends the round only when the given AIStatus equals backOID.
        if (AIStatus == backOID) MainScript.fn_RoundEnd();

    }

    public void fn_PlayerRoundEnd()
    {
        StartCoroutine(IE_PlayerRoundEnd());
    }

    /// <summary>
    /// Stops the round timer, then waits for this side's own behaviour sequence to finish playing.
    /// Only after that does it clear selections, UI and barrack soldiers and run the round-end
    /// events, so nothing is cleared while an action is still playing.
    /// </summary>
    IEnumerator IE_PlayerRoundEnd()
    {
        MainScript.runTime = -1f;
        MainScript.fn_BurnerEnd();

        // The next round gets extra AP when CurIncenseNum is at least ApInsNum from row 1 of
        // BaseSetting. For example, with ApInsNum 5, an incense count of 5 sets it true and 4 sets
        // it false. int.Parse throws if the table value is not an integer.
        isNextAddAP = MainScript.CurIncenseNum >= int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "ApInsNum").ToString());

        MainScript.Text_EndRoundPrint.gameObject.SetActive(false);
        AttackArrow.SetActive(false);
        
        // While a relogin is being set up, isRoundGap keeps its value.
        if (!UI.inst.isReloginSetting) MainScript.isRoundGap = true;

        if (spaceType == 4) TutorialBattle.self.fn_StopHandTips();

        while (WD_BehaviorSequence.Count > 0)
        {
            yield return null;
        }
        // The attack target is cleared only after the sequence has emptied.
        skl_AttackOID = 0;

        MainScript.fn_PlayGlobalSound(MainScript.Sound_EndRound);
        TalkScript.fn_HideThinkFrame();
        fn_ClearBarrackSoldiers();
        fn_ClearAllShow();
        fn_SetCallHelpPosMode(false);
        fn_HeroMovableShow(false);
        fn_RoundObjectShow(false);
        MouseDown = false;
        fn_SetPickFrameShow(0, null);
        fn_DragArrowShow(false);
        fn_AllSoldiersRoundEvent_End();

        fn_PlayerSkill_RoundEnd();
        StartCoroutine(SkillScript.fn_SkillUsed_RoundEnd());

        Debug.Log("补兵在结束：" + AVATAR.avatarName + "  WD_BattleSupplySoldiers:" + WD_BattleSupplySoldiers);
        // End-of-round supply runs only when no supply happened at round start and supply data
        // exists, and it is started without being awaited.
        if (isStartEndSupply == false && WD_BattleSupplySoldiers != null) StartCoroutine(IE_WaitSupplySoldiers());

        StartCoroutine(MainScript.IE_SwordMotion(fn_isPlayer1()));

    }

    /// <summary>
    /// Takes input away: marks the player inactive, clears highlights and disables the skill
    /// button.
    /// </summary>
    public void fn_CancelActive()
    {
        ActivePlayer = false;
        fn_ClearAllShow();
        SkillButtonScript.fn_ButtonDisabled();
    }

    //技能按键是否可以
    public void fn_CheckSkillButtonable()
    {
        // The button needs an active local player, enough AP, at least one skill use and no seal.
        // In normal mode it also needs freeze 0, or freeze equal to its maximum; in power mode it
        // needs full SkillPower. For example, with normal mode, AP 3, consume 2, SkillNum 1 and
        // freeze 0, the button is enabled; with freeze 1 and a maximum of 3, it is disabled.
        SkillButtonScript.fn_ActivateSkillButton(ActivePlayer && (bool)AVATAR.isPlayer()
            && ActionPoints >= SkillConsume && SkillNum > 0 && skl_SkillSealRound == 0
            && (!isSkillPowerMode && ((SkillFreezeRound == 0) || (SkillFreezeRound == SkillFreezeRound_Max && SkillNum > 0))
            || (isSkillPowerMode && SkillPower == SkillPower_Max)));
    }

    /// <summary>
    /// Destroys the three barrack blocks and grid rows 0 through LISTNUM_Y. The Blocks array itself
    /// is not reset.
    /// </summary>
    public void fn_ClearPlayerDate()
    {
        for (int b = (3 - 1); b >= 0; b--)
            DestroyImmediate(Barrack.GetChild(b).gameObject);

        for (int c = 0; c < LISTNUM_Y + 1; c++)
            for (byte d = 0; d < LISTNUM_X; d++)
                DestroyImmediate(Blocks[d, c].gameObject);
    }

    /// <summary>
    /// Builds a grid of LISTNUM_X columns by LISTNUM_Y + 2 rows. Column w sets x, row h sets depth,
    /// and each block stores its coordinates and this side's AreaID.
    /// </summary>
    void fn_CreateBattleBlocks()
    {
        Blocks = new BlockScript[LISTNUM_X, LISTNUM_Y + 2];
        int counter = 0;

        for (byte h = 0; h < LISTNUM_Y + 2; h++)
        {
            for (byte w = 0; w < LISTNUM_X; w++)
            {
                Transform clone = Instantiate(MainScript.BlockRef);
                clone.parent = Player;
                clone.name = MainScript.BlockRef.name + counter.ToString().PadLeft(2, '0');
                Blocks[w, h] = clone.GetComponent<BlockScript>();
                Blocks[w, h].Coord_X = w;
                Blocks[w, h].Coord_Y = h;
                Vector3 p = clone.position;
                // p starts from the clone's world position, so only its y carries into
                // localPosition. x is centred using LISTNUM_Y; for example, with LISTNUM_Y 6, w 0
                // gives x -2.5, and h 0 gives z -0.5, with one unit between blocks.
                p.x = -(LISTNUM_Y / 2f - 0.5f) + w;
                p.z = -0.5f - h;
                clone.localPosition = p;
                clone.eulerAngles = Player.eulerAngles;
                counter++;

                // Rows 0 to 5 get this player's Block layer and Block tag; rows 6 and up get the
                // Quarter layer and Quarters tag.
                if (h < 6)
                {
                    clone.gameObject.layer = LayerMask.NameToLayer("Block" + transform.name);
                    clone.gameObject.tag = "Block";
                }
                else
                {
                    clone.gameObject.layer = LayerMask.NameToLayer("Quarter" + transform.name);
                    clone.gameObject.tag = "Quarters";
                }
                // The grid uses AreaID 1 for player 1 and 2 for the other side; barrack blocks use
                // 3 and 4.
                clone.GetComponent<BlockScript>().AreaID = fn_isPlayer1() ? 1 : 2;

            }
        }
    }

    /// <summary>
    /// Creates the three barrack blocks; z = 1 - b places them at local z 1, 0 and -1.
    /// </summary>
    void fn_CreateBarrackBlocks()
    {
        for (byte b = 0; b < 3; b++)
        {
            Transform clone = Instantiate(MainScript.BlockRef);

            clone.name = MainScript.BlockRef.name + b.ToString();
            clone.tag = "BarrackBlock";
            clone.parent = Barrack;
            Vector3 p = Vector3.zero;
            p.z = -b + 1;
            clone.localPosition = p;
            clone.eulerAngles = Barrack.eulerAngles;
            clone.GetComponent<BlockScript>().Coord_X = b;
            clone.GetComponent<BlockScript>().AreaID = fn_isPlayer1() ? 3 : 4;
        }
    }

    /// <summary>
    /// 兵庫創建新將領 放置入兵庫
    /// </summary>
    public void fn_ResetBarrack(List<object> SoldiersList)
    {
        // posID is 1-based over the three barrack children, so posID 3 goes into child 2. Each
        // list item must be a Dictionary<string, object>, or the foreach cast throws.
        foreach (Dictionary<string, object> item in SoldiersList)
        {
            int posID = (int)item["posID"] - 1;
            SoldierScript s = fn_CreateNewSoldier(item, Barrack.GetChild(posID)).GetComponent<SoldierScript>();
            Barrack.GetChild(posID).GetComponent<BlockScript>().soldierScript = s;
            // Barrack soldiers show their AP text, while board soldiers show HP.
            s.fn_SetSoldierText(true, "AP");
        }
    }

    /// <summary>
    /// 創建或重連 擺設兵士
    /// </summary>
    /// <param name="isReset">代表是开始在创建 还是重连在创建</param>
    public void fn_InitSoldiers(List<object> SoldiersList, bool isReset = true)
    {
        try
        {
            // With isReset true, the index is replaced and all old entries are dropped. With
            // false, new soldiers are added to the existing index, and fn_CreateNewSoldier's
            // indexer overwrites any id that is already present.
            if (isReset) SoldiersSets = new Dictionary<int, SoldierScript>();
            for (int i = 0; i < SoldiersList.Count; i++)
            {
                Dictionary<string, object> item = (Dictionary<string, object>)SoldiersList[i];
                if (item != null)
                {
                    // GetXY turns the posID into grid coordinates; null items are skipped.
                    CoordXY tXY = GetXY((int)item["posID"]);
                    BlockScript targetBlock = Blocks[tXY.x, tXY.y];
                    SoldierScript s = fn_CreateNewSoldier(SoldiersList[i], targetBlock.transform).GetComponent<SoldierScript>();
                    targetBlock.soldierScript = s;
                    s.fn_SetSoldierText(true, "HP");
                }
            }
        } catch (System.Exception ex)
        {
            UI.inst.AddTestText_Error(ex);
        }
    } //end fn_InitSoldiers

    /// <summary>
    /// 回合開始 補兵
    /// </summary>
    public IEnumerator IE_AddRandomSoldier(List<object> SoldiersList)
    {
        // Spawns each soldier in a staging row and walks it to its target. The column is posID % 6
        // and the target row is posID / 6. The start index begins at 30 + column (row 5) and moves
        // down one row of 6, at most twice, while that spot is already taken in this call. For
        // example, two soldiers in column 2 start at 32 (row 5) and 38 (row 6). The coroutine ends
        // only when no spawned soldier reports isMoving.
        List<int> check = new List<int>();
        List<SoldierScript> soldiers = new List<SoldierScript>();
        for (int i = 0; i < SoldiersList.Count; i++)
        {
            int posID = (int)((Dictionary<string, object>)SoldiersList[i])["posID"];

            int x = posID % 6;
            int offset = 30 + x;
            if (check.Contains(offset))
            {
                offset += 6;
                if (check.Contains(offset)) offset += 6;
            }
            check.Add(offset);

            SoldierScript new_soldier = fn_CreateNewSoldier(SoldiersList[i], Blocks[x, offset / 6].transform).GetComponent<SoldierScript>();
            new_soldier.fn_SetSoldierText(true, "HP");
            soldiers.Add(new_soldier);
            // The target block takes the soldier before it arrives, so lookups during the move
            // already find it there.
            BlockScript targetBlock = Blocks[x, posID / 6];
            targetBlock.soldierScript = new_soldier;

            StartCoroutine(new_soldier.fn_MoveTo(targetBlock));

        }

        while (fn_HasSoldierMoving(soldiers)) yield return null;

    } //end fn_AddRandomSoldier

    /// <summary>
    /// 目前是否有單位正在移動中?
    /// </summary>
    bool fn_HasSoldierMoving(List<SoldierScript> soldiers)
    {
        // Returns true at the first soldier that is still moving; an empty list gives false.
        bool flag = false;
        foreach (SoldierScript soldier in soldiers)
        {
            if (soldier.isMoving)
            {
                flag = true;
                break;
            }
        }

        return flag;
    }

    public float fn_GetSoldierOffsetZ(SoldierScript.SoldierType soldierType)
    {
        // Gives a z offset per type, often different for player 1 and the other side; types not
        // listed keep -0.2. For example, GONG gives -0.14 for player 1 and -0.34 otherwise.
        const float defaultZ = -0.2f;
        float result = defaultZ;
        bool isP1 = fn_isPlayer1();

        switch (soldierType)
        {
            case SoldierScript.SoldierType.DAO:
                result = isP1 ? -0.30f : defaultZ;
                break;
            case SoldierScript.SoldierType.QIANG:
                result = isP1 ? defaultZ : -0.25f;
                break;
            case SoldierScript.SoldierType.JIAN:
                result = -0.25f;
                break;
            case SoldierScript.SoldierType.JI:
                result = isP1 ? -0.32f : defaultZ;
                break;
            case SoldierScript.SoldierType.GONG:
                result = isP1 ? -0.14f : -0.34f;
                break;
            case SoldierScript.SoldierType.DUN:
                result = isP1 ? -0.25f : -0.22f;
                break;
            case SoldierScript.SoldierType.QI:
                result = isP1 ? -0.25f : -0.24f;
                break;
            case SoldierScript.SoldierType.JU:
                result = -0.08f;
                break;
            case SoldierScript.SoldierType.MA:
                result = -0.23f;
                break;
            case SoldierScript.SoldierType.PAO:
                result = -0.12f;
                break;
            case SoldierScript.SoldierType.BAO:
                result = -0.2f;
                break;
        }

        return result;
    }

    /// <summary>
    /// 創建 新士兵
    /// </summary>
    /// <param name="BlockParent">放置區塊的transform</param>
    public Transform fn_CreateNewSoldier(object SoldierInfo, Transform BlockParent)
    {
        // A null info returns null before anything is created. typeID is 1-based, since the prefab
        // used is SoldiersLibrary[typeID - 1].
        Dictionary<string, object> Soldier = (Dictionary<string, object>)SoldierInfo;
        if (Soldier == null) return null;

        int typeID = (int)Soldier["typeID"];
        Transform newSoldier = Instantiate(MainScript.SoldiersLibrary[typeID - 1]);
        try
        {
            SoldierScript SS = newSoldier.GetComponent<SoldierScript>();
            newSoldier.parent = BlockParent;
            int id = (int)Soldier["id"];
            SS.sID = id;
            // The indexer adds or replaces the entry for this id, unlike fn_CloneNewSoldier, whose
            // Add throws on a duplicate id.
            SoldiersSets[id] = SS;
            SS.HitPoint = (int)Soldier["hp"];
            SS.HitPointMax = (int)Soldier["maxHP"];

            // The soldier class comes from the "class" column of HeroSoldierList in row typeID and
            // is cast to SoldierScript.SoldierClass.
            int _class = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, typeID, "class").ToString());
            SS.soldierClass = (SoldierScript.SoldierClass)_class;

            newSoldier.localPosition = Vector3.zero;
            // Translate defaults to Space.Self, so the offset follows the soldier's rotation at
            // this moment, before the next line zeroes its local rotation.
            newSoldier.Translate(0f, 0f, fn_GetSoldierOffsetZ(SS.OrgSoldierType));
            newSoldier.localEulerAngles = Vector3.zero;

            // The layer follows the block's parent name: Player1 or Barrack1 gives SoldierPlayer1,
            // and any other name gives SoldierPlayer2.
            string tPlayerName = BlockParent.parent.name == "Player1" || BlockParent.parent.name == "Barrack1" ? "Player1" : "Player2";
            newSoldier.gameObject.layer = LayerMask.NameToLayer("Soldier" + tPlayerName);

            SS.fn_SetPlayer(this, oppScript);

            SS.TextNumScript = TextNumScript;
        } catch (System.Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
        return newSoldier;
    }

    /// <summary>
    /// Clone士兵入戰場
    /// </summary>
    public Transform fn_CloneNewSoldier(Transform InstSoldier, Transform BlockParent, int sID)
    {
        // Copies an existing soldier object instead of building one from data, then parents,
        // positions and wires it to both players like fn_CreateNewSoldier.
        Transform newSoldier = Instantiate(InstSoldier);
        try
        {
            SoldierScript SS = newSoldier.GetComponent<SoldierScript>();
            newSoldier.parent = BlockParent;
            Transform SketchObj = newSoldier.GetChild(1); //0:特效object   1:模型SoldierRef
            if (SketchObj.childCount > 1)
            {
                // The body renderer gets a material instance of its own, so material changes on
                // the clone do not reach the source.
                Renderer body = SketchObj.GetChild(1).GetComponent<Renderer>();
                body.material = Instantiate(body.material);
            }
            // With an sID of 0 or less, the clone stays out of SoldiersSets, so
            // DestroyRemoveSoldierSets cannot find it.
            if (sID > 0)
            {
                SS.sID = sID;
                SoldiersSets.Add(sID, SS);
            }

            newSoldier.localPosition = Vector3.zero;
            newSoldier.Translate(0f, 0f, fn_GetSoldierOffsetZ(SS.OrgSoldierType));
            newSoldier.localEulerAngles = Vector3.zero;
            SS.fn_SetPlayer(this, oppScript);

            SS.TextNumScript = TextNumScript;
        }
        catch (System.Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
        return newSoldier;
    }

    /// <summary>
    /// 请求召唤 将领会根据自己的技能召唤对应兵士
    /// </summary>
    public void Click_CallForHelp(int posX = -1)
    {
        try
        {
            // Sends the call-for-help request through AVATAR with the operated id and posX. posX
            // -1 is the default, and only a chosen position leaves position mode.
            AVATAR.reqCallForHelp(AVATAR.GetOperateID, posX);
            fn_ActiveCallHelpBtn(false);
            MainScript.fn_PlaySound(MainScript.Sound_DaDa);
            fn_SetAnimState(AnimState.InvertAttack);
            if (posX != -1) fn_SetCallHelpPosMode(false);
        }
        catch (System.Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    } //end Click_CallForHelp

    public void Click_CallForHelpPos_On()
    {
        try
        {
            // Swaps the position button for the cancel button; Click_CallForHelpPos_Off swaps them
            // back.
            Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Pos").gameObject.SetActive(false);
            Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Cancel").gameObject.SetActive(true);
            MainScript.fn_PlaySound(MainScript.Sound_DaDa);
            fn_ClearAllShow();
            fn_SetCallHelpPosMode(true);
            SkillButtonScript.fn_ActivateSkillButton(false);
            fn_CallHelpBackShow();

            string stipText = Localization.Get("IDS_BATTLE_DragCallHelpPos");
            // The drag hint shows only when the localized text is non-empty and SkillDragText is
            // assigned.
            if (stipText != "" && SkillDragText != null) TutorialBattle.self.shell_Anim_DnyTextShow(SkillDragText, stipText);
        }
        catch (System.Exception e)
        {
            UI.inst.AddTestText_Error(e);
        }
    }

    public void Click_CallForHelpPos_Off()
    {
        // Restores the position button and recomputes the skill button and block highlights that
        // position mode cleared.
        Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Pos").gameObject.SetActive(true);
        Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Cancel").gameObject.SetActive(false);
        MainScript.fn_PlaySound(MainScript.Sound_DaDa);

        fn_ClearAllShow();
        fn_SetCallHelpPosMode(false);
        fn_CheckSkillButtonable();
        fn_CheckAllBlocksShow();
    }

    /// <summary>
    /// 使用 兵库后备 包括动画和使用效果
    /// </summary>
    public void Click_UseBarrackSpare()
    {
        // Sends the spare request through AVATAR and disables its button so it cannot be pressed
        // again.
        AVATAR.reqUseBarrackSpare();
        fn_ActiveBarrackSpareBtn(false);
        MainScript.fn_PlaySound(MainScript.Sound_DaDa);

    } //end Click_UseBarrackSpare

    /// <summary>
    /// Clear士兵庫單位
    /// </summary>
    public void fn_ClearBarrackSoldiers()
    {
        // Removes every soldier under the three barrack blocks through SoldiersSets by sID. Each
        // child must carry a SoldierScript, or the sID access throws.
        for (int i = 0; i < 3; i++)
        {
            if (Barrack.GetChild(i).childCount > 0)
            {
                for (int j = Barrack.GetChild(i).childCount - 1; j >= 0; j--)
                    DestroyRemoveSoldierSets(Barrack.GetChild(i).GetChild(j).GetComponent<SoldierScript>().sID);
            }
        }
    }

    int fn_GetBarrackSoldiersCount()
    {
        // Counts barrack blocks with any child, giving the number of occupied slots from 0 to 3.
        int emptyBox = 0;
        for (int i = 0; i < 3; i++)
        {
            if (Barrack.GetChild(i).childCount > 0) emptyBox++;
        }

        return emptyBox;
    }

    /// <summary>
    /// 改變隊伍等待時間變化 以正方形區塊為最終判定
    /// </summary>
    /// <param name="CurBlock">目前變更結果的block</param>
    /// <param name="Value">送進來的時間值</param>
    public void fn_ChangeTeamWaitTime(BlockScript CurBlock, int Value)
    {
        // The parity of Team_Index picks the line. An even index scans Blocks[i, Coord_Y] across
        // columns, and an odd index scans Blocks[Coord_X, i] for i below LISTNUM_X. Every soldier
        // on that line with the same team index gets Value. CurBlock must hold a soldier.
        int tID = CurBlock.soldierScript.Team_Index;
        bool isVertical = tID % 2 == 0; //偶數是直排
        SoldierScript tSS;

        for (int i = 0; i < LISTNUM_X; i++)
        {
            tSS = (isVertical ? Blocks[i, CurBlock.Coord_Y] : Blocks[CurBlock.Coord_X, i]).soldierScript;
            if (tSS != null && tSS.Team_Index == tID)
                tSS.fn_SetWT(Value);
        }

    } //end fn_ChangeTeamWaitTime

    /// <summary>
    /// 战场所有单位回合开始时执行自己装备技能
    /// </summary>
    void fn_AllSoldiersRoundEvent_Start()
    {
        try
        {
            // Visits rows below LISTNUM_Y only; an exception from one soldier stops the loop for
            // all remaining soldiers.
            for (int i = 0; i < LISTNUM_Y; i++)
                for (int j = 0; j < LISTNUM_X; j++)
                {
                    SoldierScript tSoldier = Blocks[j, i].soldierScript;
                    if (tSoldier) tSoldier.fn_SoldierEvent_RoundStart();
                }
        } catch (System.Exception ex)
        {
            UI.inst.AddTestText_Error(ex);
        }
    } //end fn_AllSoldiersRoundEvent_Start

    /// <summary>
    /// 战场所有单位回合结束时执行自己装备技能
    /// </summary>
    void fn_AllSoldiersRoundEvent_End()
    {
        try
        {
            // Same traversal as the round-start loop, calling each soldier's round-end event
            // instead.
            for (int i = 0; i < LISTNUM_Y; i++)
                for (int j = 0; j < LISTNUM_X; j++)
                {
                    SoldierScript tSoldier = Blocks[j, i].soldierScript;
                    if (tSoldier) tSoldier.fn_SoldierEvent_RoundEnd();
                }
        }
        catch (System.Exception ex)
        {
            UI.inst.AddTestText_Error(ex);
        }
    } //end fn_AllSoldiersRoundEvent_End

    /// <summary>
    /// An unknown sID does nothing; a known one destroys its object and removes its entry.
    /// </summary>
    public void DestroyRemoveSoldierSets(int sID)
    {
        try
        {
            if (SoldiersSets.ContainsKey(sID))
            {
                DestroyImmediate(SoldiersSets[sID].gameObject);
                SoldiersSets.Remove(sID);
            }

        } catch (System.Exception)
        {
        } 
    }

    /// <summary>
    /// 暫時清除場上所有單位
    /// </summary>
    public void fn_TempClearAllSoldiers()
    {
        // Destroys, through SoldiersSets, every child of the rows below LISTNUM_Y and clears each
        // block's soldierScript. Every child must carry a SoldierScript, since nothing here
        // catches the failure.
        for (int w = 0; w < LISTNUM_X; w++)
        {
            for (int h = 0; h < LISTNUM_Y; h++)
            {
                for (int c = Blocks[w, h].transform.childCount - 1; c >= 0; c--)
                    DestroyRemoveSoldierSets(Blocks[w, h].transform.GetChild(c).GetComponent<SoldierScript>().sID);

                Blocks[w, h].soldierScript = null;
            }
        }
    }

    /// <summary>
    /// 取得最長移動距離單位
    /// </summary>
    void fn_GetLongestDistance(int x, int y, int x2, int y2, ref float LongDistance, ref SoldierScript FarSoldier)
    {
        // Keeps a running maximum through the ref arguments. When the distance from (x, y) to (x2,
        // y2) exceeds LongDistance, the soldier at (x, y) and that distance are stored. For
        // example, (0, 0) to (3, 4) gives 5, and ties keep the earlier soldier.
        float d = Vector2.Distance(new Vector2(x, y), new Vector2(x2, y2));
        if (d > LongDistance)
        {
            FarSoldier = Blocks[x, y].soldierScript;
            LongDistance = d;
        }
    }

}//end class
