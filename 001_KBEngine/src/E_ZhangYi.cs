/*
 * Drives a skill on two own soldiers of the same type in one row. They must be two or three blocks
 * apart, with only usable own soldiers between them. Reset highlights every such pair on the grid,
 * and pick-down narrows the highlights to pairs reachable from the picked block. Drag frames the
 * hovered target, and release sends both soldiers' sIDs or resets. fn_SkillOut removes the old
 * soldiers and builds the server's replacements at their posID blocks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


//张仪
public class E_ZhangYi : HeroClass.Skill_Base
{
    
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowSoldiers_XOX_H();
        BackupPickTrans = null;
    }
    /// <summary>
    /// True only when both blocks hold Team_Index 0 soldiers of equal soldierType that both pass
    /// fn_Not_FCT.
    /// </summary>
    bool fn_Compare2Type(BlockScript Block1, BlockScript Block2)
    {
        SoldierScript s1 = Block1.soldierScript;
        SoldierScript s2 = Block2.soldierScript;
        bool isCompare = false;
        if (s1 && s2 && s1.Team_Index==0 && s2.Team_Index == 0)
        {
            if (s1.soldierType== s2.soldierType)
            {
                if (s1.fn_Not_FCT() && s2.fn_Not_FCT()) {
                    isCompare = true;
                }
            }
        }
        return isCompare;
    }
    /// <summary>
    /// Left_Right true searches toward x 0; false searches toward x 5. The guards skip a side that
    /// has no block two steps away. The walk begins on the block itself and stops at the first
    /// empty block, other-team soldier or soldier failing fn_NotAll_FCTN, so only unbroken
    /// stretches are searched.
    /// </summary>
    void FindShowNextSameType(BlockScript CurBlock, bool Left_Right)
    {
        int curX = CurBlock.Coord_X;
        int curY = CurBlock.Coord_Y;
        if (Left_Right && curX>= 2)
        {
            for (int loopX = curX; loopX >= 0; loopX--)
            {
                SoldierScript loopSoldier = Blocks[loopX, curY].soldierScript;
                if ((loopSoldier == null) || (loopSoldier && (loopSoldier.Team_Index > 0 || !loopSoldier.fn_NotAll_FCTN())))
                {
                    break;
                }
                // The first match ends the search, so at most one partner per side is highlighted.
                if (fn_Show2Block(curX, loopX, curY)) {
                    break;
                }
            }
        }
        else if (!Left_Right && curX <= 3)
        {
            for (int loopX = curX; loopX <= 5; loopX++)
            {
                SoldierScript loopSoldier = Blocks[loopX, curY].soldierScript;
                if ((loopSoldier==null)|| (loopSoldier && ( loopSoldier.Team_Index>0 || !loopSoldier.fn_NotAll_FCTN())))
                {
                    break;
                }
                if (fn_Show2Block(curX, loopX, curY))
                {
                    break;
                }
            }
        }
    }

    bool fn_Show2Block(int curX,int loopX,int y)
    {
        // Distances 0 and 1 are never paired, nor anything beyond maxDist. Example: curX 1 with a
        // same-type soldier at x 4 gives distance 3, so both are highlighted; a soldier at x 5
        // gives distance 4 and is refused.
        int dist = Mathf.Abs(curX - loopX);
        BlockScript curBlock = Blocks[curX, y];
        BlockScript loopBlock = Blocks[loopX, y];
        int maxDist = 3;
        if (dist > 1 && dist <= maxDist)
        {
            if (fn_Compare2Type(curBlock, loopBlock))
            {
                curBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                loopBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                return true;
            }
        }
        return false;
    }



    void fn_ShowSoldiers_XOX_H()
    {
        for (byte y = 0; y < LISTNUM_Y; y++)
        {
            for (byte x = 0; x < LISTNUM_X; x++)
            {
                BlockScript cBlock = Blocks[x, y];
                SoldierScript s = Blocks[x, y].soldierScript;
                // Blocks without an eligible soldier are set to NORMAL; eligible ones search both
                // sides for a partner.
                if (s && s.Team_Index == 0 && s.fn_Not_FCT() && playerScript.fn_TestLimitSoldierLV(s))
                {
                    FindShowNextSameType(cBlock,true);
                    FindShowNextSameType(cBlock, false);
                }
                else
                {
                    cBlock.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
                }
            }
        }
    }

    public override void fn_SkillMode_PickDown()
    {
        if (fn_Pick1isSoldier())
        {
            isPick1DownSuccess = true;
            playerScript.fn_ClearBlocksShow(1);
            // After level 1 is cleared, only the partners of the picked block are highlighted
            // again.
            FindShowNextSameType(PickBlock1_Script, true);
            FindShowNextSameType(PickBlock1_Script, false);
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
        }
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1!= Pick_2)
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
        // Acceptance rests on fn_isPicking2HighOrSelect and the highlights set at pick-down; no
        // distance or type check is repeated here.
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
        {
            SEND_SERVER();
        }
        else
        {
            fn_SkillMode_Reset();
        }
        // Cleared on every release so each use starts with a new press.
        isPick1DownSuccess = false;
    }

    public override void SetParament_Server()
    {
        Para1 = PickBlock1_Script.soldierScript.sID;
        Para2 = PickBlock2_Script.soldierScript.sID; 
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
        //兵种交换
        for (int i = 0; i < soldiersList.Count; i++)
        {
            int ssid = (int)idList[i];
            Debug.Log("OldID:" + ssid);
            playerScript.DestroyRemoveSoldierSets(ssid);
        }
        for (int i = 0; i < soldiersList.Count; i++)
        {
            Debug.Log("sID:"+ ((Dictionary<string, object>)soldiersList[i])["id"]);
            Dictionary<string, object> solInfo = (Dictionary<string, object>)soldiersList[i];
            int posX = (int)solInfo["posID"];
            Transform Block = playerScript.slfBlocks[posX].transform;
            Transform newSoldier = playerScript.fn_CreateNewSoldier(soldiersList[i], Block);
            SoldierScript sScript = newSoldier.GetComponent<SoldierScript>();
            sScript.fn_SetSoldierText(true, "HP");
            Block.GetComponent<BlockScript>().soldierScript = sScript;
            // The shockwaves run together without being awaited.
            StartCoroutine(sScript.IE_Shockwave(SoldierScript.ShockColor.Change));
        }

        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }


    
}
