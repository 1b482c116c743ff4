/*
 * Works on two same-type soldiers that have no team and stand in one column of the player's grid,
 * two or three rows apart. Every block from the start up to the partner must hold a soldier with
 * no team that passes fn_NotAll_FCTN. Reset highlights every such pair, and a press narrows the
 * highlights to the pressed soldier's partners. A release sends both IDs. The result destroys the
 * soldiers in idList, creates those in soldiersList at their posID blocks, and waits for the team
 * data recheck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class E_GongSunYan : Skill_Base
{
    #region 設置選取狀態['SkillMode_Reset','SkillMode_PickDown','SkillMode_Drag']

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowSoldiers_XOX_V();
        BackupPickTrans = null;
    }
    /// <summary>
    /// Both soldiers must exist, have no team, share soldierType and pass fn_Not_FCT.
    /// </summary>
    private bool fn_Compare2Type(BlockScript Block1, BlockScript Block2)
    {
        SoldierScript Soldier1 = Block1.soldierScript;
        SoldierScript Soldier2 = Block2.soldierScript;

        return (Soldier1 && Soldier2 && Soldier1.Team_Index == 0 && Soldier2.Team_Index == 0
                && Soldier1.soldierType == Soldier2.soldierType && Soldier1.fn_Not_FCT() && Soldier2.fn_Not_FCT());
    }

    /// <summary>
    /// Walks the column toward row 0 (Front_Back true) or toward row 5, and stops at the first
    /// blocker or the first highlighted pair. The row guards exist because a partner must be at
    /// least two rows away inside rows 0 to 5. Example: starting at row 1 toward row 0 is skipped.
    /// </summary>
    private void FindShowNextSameType(BlockScript CurBlock, bool Front_Back)
    {
        int CurrentX = CurBlock.Coord_X;
        int CurrentY = CurBlock.Coord_Y;

        if (Front_Back && CurrentY >= 2)
        {
            for (int y = CurrentY; y >= 0; y--)
            {
                SoldierScript tmpSoldierScript = Blocks[CurrentX, y].soldierScript;
                // The start row is tested too, so a start block that fails this test ends the
                // search at once.
                if (tmpSoldierScript == null || (tmpSoldierScript && (tmpSoldierScript.Team_Index > 0 || !tmpSoldierScript.fn_NotAll_FCTN())))
                {
                    return;
                }
                // Example: going up from row 4, row 3 (diff 1) only has to pass the blocker test.
                // A same-type soldier at row 2 (diff 2) highlights both blocks and ends the walk.
                if (fn_Show2Block(CurrentY, y, CurrentX))
                {
                    return;
                }
            }
        }
        else if (!Front_Back && CurrentY <= 3)
        {
            for (int y = CurrentY; y < 6; y++)
            {
                SoldierScript tmpSoldierScript = Blocks[CurrentX, y].soldierScript;
                if (tmpSoldierScript == null || (tmpSoldierScript && (tmpSoldierScript.Team_Index > 0 || !tmpSoldierScript.fn_NotAll_FCTN())))
                {
                    return;
                }
                if (fn_Show2Block(CurrentY, y, CurrentX))
                {
                    return;
                }
            }
        }
    }
    private bool fn_Show2Block(int curY, int loopY, int x)
    {
        int yDiff = Mathf.Abs(curY - loopY);
        BlockScript CurBlock = Blocks[x, curY];
        BlockScript loopBlock = Blocks[x, loopY];
        const int LimitDiff = 3;//防止禁衛軍

        // A gap of one row is rejected, so adjacent soldiers never form a pair.
        if (yDiff > 1 && yDiff <= LimitDiff && fn_Compare2Type(CurBlock, loopBlock))
        {
            CurBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
            loopBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
            return true;
        }
        return false;
    }
    private void fn_ShowSoldiers_XOX_V()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                BlockScript CurBlock = Blocks[x, y];
                SoldierScript tmpSoldierScript = Blocks[x, y].soldierScript;
                // The grid is scanned x first, then y. A block is set to NORMAL when its own
                // soldier fails, even if it might pair as a partner.
                if (tmpSoldierScript && tmpSoldierScript.Team_Index == 0 && tmpSoldierScript.fn_Not_FCT() && playerScript.fn_TestLimitSoldierLV(tmpSoldierScript))
                {
                    FindShowNextSameType(CurBlock, true);
                    FindShowNextSameType(CurBlock, false);
                }
                else
                {
                    CurBlock.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                }
            }
        }
    }
    public override void fn_SkillMode_PickDown()
    {
        if (fn_Pick1isSoldier())
        {
            isPick1DownSuccess = true;
            // Highlights are cleared with argument 1 before the pressed soldier's own partners are
            // searched, which leaves only its valid pairs lit.
            playerScript.fn_ClearBlocksShow(1);
            FindShowNextSameType(PickBlock1_Script, true);
            FindShowNextSameType(PickBlock1_Script, false);

            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
        }
    }
    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            // The drag frame needs a valid press and a highlighted or selected block other than
            // the pressed one; otherwise the frame is hidden.
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
            {
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            }
            else
            {
                playerScript.fn_SetPickFrameShow(0, null);
            }
        }
        BackupPickTrans = Pick_2;
    }
    #endregion

    public override void fn_isSkillUseable()
    {
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
        {
            SEND_SERVER();
        }
        else
        {
            fn_SkillMode_Reset();
        }
        isPick1DownSuccess = false;
    }
    #region 傳送法術參數

    public override void SetParament_Server()
    {
        Para1 = PickBlock1_Script.soldierScript.sID;
        Para2 = PickBlock2_Script.soldierScript.sID;
    }
    #endregion

    #region 法術結果

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
        // Both loops run to soldiersList.Count, so idList needs at least as many entries. All
        // removals finish before any creation.
        for (int i = 0; i < soldiersList.Count; i++)
        {
            int sID = (int)idList[i];
            playerScript.DestroyRemoveSoldierSets(sID);
        }
        for (int i = 0; i < soldiersList.Count; i++)
        {
            Debug.Log("sID:" + ((Dictionary<string, object>)soldiersList[i])["id"]);
            Dictionary<string, object> dataDict = (Dictionary<string, object>)soldiersList[i];
            // posID is read as an index into slfBlocks, which gives the block the new soldier
            // belongs to.
            Transform ParentTrans = playerScript.slfBlocks[(int)dataDict["posID"]].transform;

            SoldierScript newSoldier = playerScript.fn_CreateNewSoldier(soldiersList[i], ParentTrans)
                                                   .GetComponent<SoldierScript>();
            newSoldier.fn_SetSoldierText(true, "HP");
            ParentTrans.GetComponent<BlockScript>().soldierScript = newSoldier;
            StartCoroutine(newSoldier.IE_Shockwave(SoldierScript.ShockColor.Change));
        }
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }
    #endregion
}
