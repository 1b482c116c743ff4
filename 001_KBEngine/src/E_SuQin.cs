/*
 * Drives a skill that links a line of own soldiers of different types. The first pick must be a
 * soldier. The second must lie in the same row or column, at least two blocks away. Both
 * coordinates go to the server as grid ids. fn_ShowLoopLine is the shared scanner: it fills
 * soldierTypeArray, ShowBlocks and TypeArrayCount while walking a row or column, and highlights
 * from them whenever a run of at least minNum distinct types ends. Reset runs it in initial mode
 * from many start points to mark possible first picks; pick-down runs it in pick mode from the
 * chosen block to mark valid second picks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


//苏秦
public class E_SuQin : HeroClass.Skill_Base
{
    
    /// <summary>
    /// Linear search over the first TypeArrayCount entries; true if this soldier's type is already
    /// in the current run.
    /// </summary>
    bool fn_FindType(SoldierScript CurSoldier)
    {
        bool isFind = false;
        for (int i = 0; i < TypeArrayCount; i++)
        {
            if (CurSoldier.soldierType == soldierTypeArray[i])
            {
                isFind = true;
                break;
            }
        }
        return isFind;
    }
    private SoldierScript.SoldierType[] soldierTypeArray;
    private BlockScript[] ShowBlocks;
    private int TypeArrayCount;
    //最少三队
    private const int minNum = 3;
    /// <summary>
    /// In initial mode only the run's first block is highlighted, as a place to start. In pick mode
    /// the entries from index minNum-1 on are highlighted, since those blocks lie at least two
    /// steps from the pick. Example: a run of four lights index 0 in initial mode, and indices 2
    /// and 3 in pick mode.
    /// </summary>
    void fn_ShowBlock(bool InitOrPick)
    {
        for (int j = 0; j < TypeArrayCount; j++)
        {
            if ((InitOrPick && j==0) || (!InitOrPick && (j+1)>= minNum))
            {
                ShowBlocks[j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
            }
        }
    }
    /// <summary>
    /// The arrays get six slots, the longest run that one line of indices 0 to 5 can hold.
    /// </summary>
    void fn_ResetParament()
    {
        soldierTypeArray = new SoldierScript.SoldierType[6];
        ShowBlocks = new BlockScript[6];
        TypeArrayCount = 0;
    }
    void fn_AddArray(BlockScript CurBlock)
    {
        soldierTypeArray[TypeArrayCount] = CurBlock.soldierScript.soldierType;
        ShowBlocks[TypeArrayCount] = CurBlock;
        TypeArrayCount++;
    }
    /// <summary>
    /// HorV true walks along x in row Id; false walks along y in column Id. direction is +1 toward
    /// a larger EndId, otherwise -1 unless StartId is 0. The loop stops one step past EndId.
    /// Example: StartId 5, EndId 0 visits 5, 4, 3, 2, 1, 0.
    /// </summary>
    void fn_ShowLoopLine(bool HorV, int Id,int StartId,int EndId,bool InitOrPick)
    {
        fn_ResetParament();
        int direction = 0;
        if (StartId < 5 && EndId > StartId)
        {
            direction = 1;
        }
        else if (StartId > 0)
        {
            direction = -1;
        }
        while ((StartId) != (EndId + direction))
        {
            BlockScript cBlock = HorV ? Blocks[StartId, Id] : Blocks[Id, StartId];
            SoldierScript cSoldier = cBlock.soldierScript;
            // A block extends the run when it holds a Team_Index 0 soldier that passes fn_Not_FCT
            // and whose type is not yet in the run. An empty block, another team or a repeated
            // type ends the run.
            if (cSoldier && cSoldier.Team_Index==0 && cSoldier.fn_Not_FCT() && !fn_FindType(cSoldier))
            {
                fn_AddArray(cBlock);
            }
            else
            {
                if (TypeArrayCount >= minNum)
                {
                    fn_ShowBlock(InitOrPick);
                }
                // Initial mode restarts the run at the breaking block when that block can begin
                // one. Example: types A B A C D give A B (too short), then A C D, which highlights
                // the second A. Pick mode stops at the first break, because the second pick must
                // join the first without a gap.
                if (InitOrPick)
                {
                    fn_ResetParament();
                    if (cBlock.soldierScript && cBlock.soldierScript.Team_Index == 0 && cSoldier.fn_Not_FCT()) {
                        fn_AddArray(cBlock);
                    }
                }
                else
                {
                    break;
                }
            }
            StartId+= direction;
        }
        // A run that reaches EndId without a break is checked here.
        if (TypeArrayCount >= minNum)
        {
            fn_ShowBlock(InitOrPick);
        }
    }
    void fn_ShowDifferentSoldiers()
    {
        for (byte y = 0; y < LISTNUM_Y; y++)
        {
            // Forward starts stop at 3 and backward starts stop at 2, since fewer than three
            // blocks remain beyond them. Overlapping starts in one row can light several first
            // blocks.
            for (int x = 0; x < 4; x++)
            {
                fn_ShowLoopLine(true, y, x, 5, true);
            }
            for (int x = 5; x > 1; x--)
            {
                fn_ShowLoopLine(true, y, x, 0, true);
            }
        }
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                fn_ShowLoopLine(false, x, y, 5, true);
            }
            for (int y = 5; y > 1; y--)
            {
                fn_ShowLoopLine(false, x, y, 0, true);
            }
        }
    }
    /// <summary>
    /// Scans from the first pick in all four directions. A scan whose start equals its end sees at
    /// most one block, so it forms no run.
    /// </summary>
    void fn_ShowLinkRange()
    {
        fn_ShowLoopLine(true, PickBlock1_Script.Coord_Y, PickBlock1_Script.Coord_X, 5, false);
        fn_ShowLoopLine(true, PickBlock1_Script.Coord_Y, PickBlock1_Script.Coord_X, 0, false);
        fn_ShowLoopLine(false, PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y, 5, false);
        fn_ShowLoopLine(false, PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y, 0, false);
    }

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowDifferentSoldiers();
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_PickDown()
    {
        if (fn_Pick1isSoldier())
        {
            isPick1DownSuccess = true;
            playerScript.fn_ClearBlocksShow(1);
            fn_ShowLinkRange();
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
        }
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            // The frame shows only when a first pick succeeded, the hovered block is accepted, and
            // it is not the first pick itself.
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

    public override void fn_isSkillUseable()
    {
        
        if (PickBlock2_Script)
        {
            // A shared row compares x coordinates; anything else compares y. Either way the gap
            // must be at least minNum-1, that is 2, so at least three blocks are spanned.
            if (PickBlock1_Script.Coord_Y == PickBlock2_Script.Coord_Y)
            {
                if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2 && Mathf.Abs(PickBlock1_Script.Coord_X - PickBlock2_Script.Coord_X) >= minNum-1)
                {
                    SEND_SERVER();
                }
                else
                {
                    fn_SkillMode_Reset();
                }
            }
            else
            {
                if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2 && Mathf.Abs(PickBlock1_Script.Coord_Y - PickBlock2_Script.Coord_Y) >= minNum-1)
                {
                    SEND_SERVER();
                }
                else
                {
                    fn_SkillMode_Reset();
                }
            }
        }
        else
        {
            fn_SkillMode_Reset();
        }
        // Cleared on every release, sent or not, so the next use must press again.
        isPick1DownSuccess = false;
    }



    public override void SetParament_Server()
    {
        Para1 = GetID(PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y);
        Para2 = GetID(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y);
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
        // Every old soldier in idList is removed before any new one is built, so a new soldier
        // placed by posID never shares a block with one still waiting to be removed. idList needs
        // at least soldiersList.Count entries.
        for (int i = 0; i < soldiersList.Count; i++)
        {
            int ssid= (int)idList[i];
            playerScript.DestroyRemoveSoldierSets(ssid);
        }
        for (int i = 0; i < soldiersList.Count; i++)
        {
            Dictionary <string, object> solInfo = (Dictionary<string, object>)soldiersList[i];
            int posX = (int)solInfo["posID"];
            Transform Block = playerScript.slfBlocks[posX].transform;    
            Transform newSoldier = playerScript.fn_CreateNewSoldier(soldiersList[i], Block);

            SoldierScript sScript = newSoldier.GetComponent<SoldierScript>();
            sScript.fn_SetSoldierText(true, "HP");
            Block.GetComponent<BlockScript>().soldierScript = sScript;
            // The shockwaves start without being awaited, so they play together; only
            // Wait_CheckNewTeamData is awaited.
            StartCoroutine(sScript.IE_Shockwave(SoldierScript.ShockColor.Change));
        }
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID)) ;
    }
}
