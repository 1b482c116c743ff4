/*
 * Runs a two-pick skill on the opponent's board and then applies the server's HP result. Reset
 * highlights team-0 opponent soldiers that have a neighbour. A valid first pick highlights the
 * team-0 neighbours at its coordinates in oppBlocks. Drag and fn_isSkillUseable then accept a
 * different second block that passes fn_isPicking2HighOrSelect. isPick1DownSuccess and
 * BackupPickTrans carry state between these calls. fn_SkillOut sets the target's HP, plays the
 * weaken effect and starts the HP averaging.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class J_GuoKai : HeroClass.Skill_Base
{

    /// <summary>
    /// 技能判斷重置回到初始狀況
    /// </summary>
    public override void fn_SkillMode_Reset()
    {
        // Clearing BackupPickTrans below makes the next Drag re-evaluate, even if the pointer is
        // still on the same block.
        playerScript.fn_ClearAllShow();

        playerScript.fn_ClearBlocksShow(0);//清除棋盤上的顯示方塊
        fn_ShowConjointSoldiers_Opp();

        isPick1DownSuccess = false;//換條件Bool狀態
        BackupPickTrans = null;
    }

    /// <summary>
    /// 在棋盤上顯示相連棋子方塊
    /// </summary>
    void fn_ShowConjointSoldiers_Opp()
    {
        // A team-0 soldier is highlighted as soon as any one of the cells at i-1, i+1, j-1 or j+1
        // holds a soldier of either team. The else-if chain stops at the first hit. A lone soldier
        // with four empty neighbours stays unhighlighted.
        for (int j = 0; j < LISTNUM_Y; j++)//幾行
        {
            for (int i = 0; i < LISTNUM_X; i++)//幾列
            {
                SoldierScript SoldierBlock = oppBlocks[i, j].soldierScript;
                if (SoldierBlock)
                {
                    if (SoldierBlock.Team_Index == 0)
                    {
                        if (i - 1 >= 0 && oppBlocks[i - 1, j].soldierScript)
                        {
                            oppBlocks[i, j].
                                fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                        }
                        else if (i + 1 <= 5 && oppBlocks[i + 1, j].soldierScript)
                        {
                            oppBlocks[i, j].
                                fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                        }
                        else if (j - 1 >= 0 && oppBlocks[i, j - 1].soldierScript)
                        {
                            oppBlocks[i, j].
                                fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                        }
                        else if (j + 1 <= 5 && oppBlocks[i, j + 1].soldierScript)
                        {
                            oppBlocks[i, j].
                                fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the first pick's Coord_X and Coord_Y as indices into oppBlocks. Each of the four
    /// neighbours is tested on its own, so up to four cells can light up. The bounds checks skip
    /// cells past the board edge.
    /// </summary>
    void fn_ShowNearSoldier()
    {
        SoldierScript _NearSoldier = null;
        int x = PickBlock1_Script.Coord_X;
        int y = PickBlock1_Script.Coord_Y;

        if (x - 1 >= 0)
        {
            _NearSoldier = oppBlocks[x - 1, y].soldierScript;
            if (fn_CheckDamageTarget(_NearSoldier))
            {
                oppBlocks[x - 1, y].
                    fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
            }
        }

        if (x + 1 <= 5)
        {
            _NearSoldier = oppBlocks[x + 1, y].soldierScript;
            if (fn_CheckDamageTarget(_NearSoldier))
            {
                oppBlocks[x + 1, y].
                    fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
            }
        }

        if (y - 1 >= 0)
        {
            _NearSoldier = oppBlocks[x, y - 1].soldierScript;
            if (fn_CheckDamageTarget(_NearSoldier))
            {
                oppBlocks[x, y - 1].
                fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
            }
        }

        if (y + 1 <= 5)
        {
            _NearSoldier = oppBlocks[x, y + 1].soldierScript;
            if (fn_CheckDamageTarget(_NearSoldier))
            {
                oppBlocks[x, y + 1].
                    fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
            }
        }
    }
    bool fn_CheckDamageTarget(SoldierScript NearSoldier)
    {
        //該棋子存在 且 隊伍索引為0 且LV是核准
        return NearSoldier && NearSoldier.Team_Index == 0 && playerScript.fn_TestLimitSoldierLV(NearSoldier);
    }

    public override void fn_SkillMode_PickDown()
    {
        // If the block is not pickable, nothing is armed, and a later release falls through to
        // Reset.
        if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true))//檢查方塊是否可點
        {
            isPick1DownSuccess = true;

            playerScript.fn_ClearBlocksShow(2);//清除棋盤上的顯示方塊

            fn_ShowNearSoldier();

            PickBlock1_Script.
                fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
        }
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)//只有在滑動到新方塊時才會啟動判斷
        {
            // The frame shows only when the first pick succeeded, the second block passes
            // fn_isPicking2HighOrSelect and differs from the first. Any other move hides it.
            if (isPick1DownSuccess &&
                        fn_isPicking2HighOrSelect()
                        && Pick_1 != Pick_2)
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            else
                playerScript.fn_SetPickFrameShow(0, null);
        }
        // Stored on every call, so the comparison above fires once per block entered.
        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable()
    {
        // These are the same conditions as in Drag, so the frame shown while dragging matches
        // whether release sends the skill.
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect()
            && (Pick_1 != Pick_2))
            SEND_SERVER();
        else
            fn_SkillMode_Reset();//若要重新按一次判定滑動,在滑動最後才執行重置
    }

    public override void SetParament_Server()
    {
        // Both picked blocks must hold a soldier.
        Para1 = PickBlock1_Script.soldierScript.sID;
        Para2 = PickBlock2_Script.soldierScript.sID;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.
        fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);

        // Only hpList[0] is read. Its "id" names the opponent soldier and its "hp" gives that
        // soldier's new HP.
        Dictionary<string, object> soldierInfo = (Dictionary<string, object>)(hpList[0]);
        int oppSid = (int)soldierInfo["id"];
        // If the opponent no longer holds that soldier, the effects are skipped and the coroutine
        // just yields once.
        if (playerScript.oppScript.SoldiersSets.
            ContainsKey(oppSid))
        {
            SoldierScript destSoldier = playerScript.oppScript.
                                            SoldiersSets[oppSid];//目標對象

            int addHP = (int)soldierInfo["hp"];

            // The delta uses the old HitPoint, so it must run before fn_SetHP. For example,
            // HitPoint 10 and server hp 6 pass -4, then 6 is stored.
            destSoldier.fn_UpdateHP(addHP - destSoldier.HitPoint, "");
            destSoldier.fn_SetHP(addHP);

            playerScript.MainScript.
                fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);

            StartCoroutine(destSoldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
            // The 0.3 s pause lets the shockwave start before the destroy check. The averaging
            // coroutine is started, not awaited.
            yield return new WaitForSeconds(0.3f);
            destSoldier.fn_CheckDestroy(false, SoldierScript.PowerAddTo.Self, 0);
            //這樣要算被攻防方的hp與算攻防方的hp平均

            StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID, 0));
        }
        yield return null;
    }
}
