/*
 * Lets the player pick one of the opponent's teams and push it one step, then replays the server's
 * result on the opponent's board. Reset shows the opponent's teams, PickDown draws the selected
 * team and its move range through oppScript, and Drag frames a valid target. A release sends the
 * team id and a step. fn_SkillOut moves the team by the returned offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_WuQi : HeroClass.Skill_Base
{
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();  // 隐藏所有非skill的选择框
        playerScript.fn_ShowTeams_Opp();  // 用敌人阵容提示
        playerScript.fn_ClearBarrackBlockShow();
        // Cleared so that the first drag after a reset always redraws.
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_PickDown()
    {
        if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true))   // 兵团都可以选择, 且选中按钮显示出来
        {
            playerScript.fn_ClearBlocksShow(2);  // 隐藏非skill的选择框
            playerScript.oppScript.fn_SelectedTeamShow(PickBlock1_Script);    // 只有明确了能选 兵团中间兵团才出现可以放置的染色
            playerScript.oppScript.fn_TeamMoveRangeBlockShow(PickBlock1_Script); // 移动
        }
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            // Frames the hovered block only while a pick exists and the hovered block is
            // highlighted or selected.
            if (PickBlock1_Script && fn_isPicking2HighOrSelect())
            {
                playerScript.oppScript.fn_SetPickFrameShow(2, PickBlock2_Script); // 技能可选框的染色
            }
            else
            {
                playerScript.oppScript.fn_SetPickFrameShow(0, null);  // 技能可选框的染色
            }
        }
        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable()
    {
        // A release needs a picked soldier and a target that is pickable on the opponent's board.
        if (PickBlock1_Script && PickBlock1_Script.soldierScript && playerScript.oppScript.fn_IsBlockPickable(PickBlock2_Script, true))
        {
            // 上下左右判定 参数I
            SEND_SERVER();
        }
        else fn_SkillMode_Reset();
    }

    public override void SetParament_Server()
    {
        Para1 = PickBlock1_Script.soldierScript.Team_Index;
        // For even team ids, a target on the same Coord_Y means a horizontal move; for odd ids,
        // any change in Coord_X does.
        bool isHV = (PickBlock1_Script.soldierScript.Team_Index % 2 == 0) ? (PickBlock1_Script.Coord_Y == PickBlock2_Script.Coord_Y) : (PickBlock1_Script.Coord_X != PickBlock2_Script.Coord_X);
        // Horizontal moves send +1 or -1 and vertical moves +6 or -6, by which side the target
        // lies on. Example: odd team picked at (2,1), target (2,3): X is equal, so the move is
        // vertical and Y is larger, giving 6.
        Para2 = isHV ? (PickBlock2_Script.Coord_X > PickBlock1_Script.Coord_X ? 1 : -1) : (PickBlock2_Script.Coord_Y > PickBlock1_Script.Coord_Y ? 6 : -6);
        Debug.Log("Para1:" + Para1 + "  Para2:" + Para2);
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move); // 移动音效

        int teamID = (int)idList[0];
        int offset = (int)idList[1];

        BlockScript blockSrc = playerScript.oppScript.fn_GetTeamBlock(teamID);
        // The team's block is shifted by the returned offset in position-id space, then mapped
        // back to oppBlocks coordinates.
        CoordXY coordXY = GetXY(GetID(blockSrc.Coord_X, blockSrc.Coord_Y) + offset);
        BlockScript movedBlockSrc = oppBlocks[coordXY.x, coordXY.y];

        yield return StartCoroutine(playerScript.oppScript.fn_TeamMove(blockSrc, movedBlockSrc));
        // Waits for the opponent's follow-up processing with this oID before the coroutine ends.
        yield return StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID, 0));
    }
}
