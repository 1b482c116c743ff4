/*
 * Targets a whole opponent team. Picking highlights opponent soldiers that belong to a team and
 * pass the type, visibility and level checks, hovering shows the hovered team, and release sends
 * that team's index. The server result resets each soldier of the team to its normal type and
 * applies the HP values from hpList. That opponent team then attacks into this player's board,
 * both sides reorder, and the team data is checked.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class F_XianZhen : HeroClass.Skill_Base
{
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowOppTeams_ExPao();
        BackupPickTrans = null;
    }
    void fn_ShowOppTeams_ExPao()
    {
        for (byte X = 0; X < LISTNUM_X; X++)
        {
            for (byte Y = 0; Y < LISTNUM_Y; Y++)
            {
                SoldierScript CheckScript = oppBlocks[X, Y].soldierScript;
                // Team_Index above 0 limits highlighting to soldiers that are part of a team.
                if (CheckScript && CheckScript.Team_Index > 0 && CheckScript.soldierType != SoldierScript.SoldierType.PAO && CheckScript.skl_NotHidden() && playerScript.fn_TestLimitSoldierLV(CheckScript)) oppBlocks[X, Y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);                
            }
        }
    }
    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                // Resetting first clears the previous team's display before the hovered team is
                // shown.
                fn_SkillMode_Reset();
                playerScript.oppScript.fn_SelectedTeamShow(PickBlock2_Script);
            }
            else fn_SkillMode_Reset();
        }
        BackupPickTrans = Pick_2;
    }
    public override void fn_isSkillUseable()
    {
        if (fn_isPicking2HighOrSelect()) SEND_SERVER();
        else fn_SkillMode_Reset();
    }
    public override void SetParament_Server()
    {        
        // Only the team index is sent, so any soldier of a team selects that same team.
        Para1 = PickBlock2_Script.soldierScript.Team_Index;
    }
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        Debug.Log("先轸技能 hpList.count:" + hpList.Count + "  idList[0]:" + idList[0] + "  FightList.count:" + FightList.Count);
        yield return new WaitForSeconds(0.5f);
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
        int teamID = (int)idList[0];        
        foreach (SoldierScript SS in playerScript.oppScript.fn_GetTeamSoldiers(teamID))
        {            
            SS.fn_SoldierTypeNormal();
            // Each soldier scans the whole hpList; if an id repeats, every match is applied in
            // order and the last one sets the final HP.
            foreach (Dictionary<string, object> item in hpList)
            {                
                int id = (int)item["id"];
                int hp = (int)item["hp"];
                Debug.Log("sID:" + id+"  hp:"+hp);
                if (id == SS.sID)
                {
                    SS.fn_UpdateHP(hp - SS.HitPoint);
                    SS.fn_SetHP(hp);
                }
            }
        }
        BlockScript fromBlock = playerScript.oppScript.fn_GetTeamBlock(teamID);
        // The attack lands on row 0 of the mirrored own column: a team in column 1 targets column
        // 4.
        BlockScript toBlock = Blocks[5 - fromBlock.Coord_X, 0];
        playerScript.oppScript.IE_TeamAttacking = playerScript.oppScript.Sub_TeamAttacking(fromBlock, toBlock, FightList);
        yield return StartCoroutine(playerScript.oppScript.IE_TeamAttacking);
        Debug.Log("先轸攻击完成");
        playerScript.oppScript.fn_BattleView(false);
        playerScript.MainScript.fn_StopLoopSound();
        // Opponent reordering starts without waiting; the own side's reordering and then the team
        // data check are awaited.
        StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID, 0));
        yield return StartCoroutine(playerScript.Wait_FroutOrder_AverageHP(oID, 0));
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));

    }

}
