/*
 * Adds a single soldier to a neighbouring team. Reset highlights each team that has an end next to
 * a matching single soldier. Drag marks the hovered team and the pick frame, and the picked
 * soldier's Team_Index is sent to the server. fn_SkillOut takes the server's hp list and replaces
 * each listed single soldier with a clone of a listed team soldier. It sets hp and wt on all of
 * them, then draws one link line from the first to the last in block order.
 */
using HeroClass;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_SiMaCuo : Skill_Base
{
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowEnableTeams();
        BackupPickTrans = null;
    }

    void fn_ShowEnableTeams()
    {
        // A block whose Team_Index equals the last one checked is skipped, so a team met in
        // consecutive blocks is checked once per run. The start value -1 matches no team.
        int teamIndex = -1;
        for (sbyte i = 0; i < LISTNUM_X; i++)
        {
            for (sbyte j = 0; j < LISTNUM_Y; j++)
            {
                SoldierScript script = Blocks[i, j].soldierScript;
                if (script && script.Team_Index > 0 && script.Team_Index != teamIndex)
                {
                    teamIndex = script.Team_Index;

                    fn_CheckTeamEnable(Blocks[i, j]);
                }
            }

        }
    }

    //检测可选择的团队
    void fn_CheckTeamEnable(BlockScript curBlock)
    {
        int teamIndex = curBlock.soldierScript.Team_Index;
        // An even Team_Index means the team runs along the first board index on row Coord_Y. An
        // odd one runs along the second index on column Coord_X.
        bool teamType = (teamIndex % 2) == 0;

        // The start values 5 and 0 are passed by ref to fn_GetTeamRange, which sets them to the
        // team's first and last position on that line.
        int x0 = 5;
        int x1 = 0;

        int id = teamType ? curBlock.Coord_Y : curBlock.Coord_X;

        playerScript.fn_GetTeamRange(teamType, id, teamIndex, ref x0, ref x1);

        // Example: an even team 2 on row 3 with x0 1 and x1 3 checks Blocks[0,3] here and
        // Blocks[4,3] below. If either qualifies, Blocks[1,3] to Blocks[3,3] are highlighted.
        if (x0 > 0)
        {
            SoldierScript sc = teamType ? Blocks[x0 - 1, id].soldierScript : Blocks[id, x0 - 1].soldierScript;

            // The neighbour before the team must share OrgSoldierType, be in team index 0 and pass
            // fn_Not_FCT. Only this branch also calls fn_SelectedTeamShow.
            if (sc && sc.OrgSoldierType == curBlock.soldierScript.OrgSoldierType && sc.Team_Index == 0 && sc.fn_Not_FCT()) //团队兵则无法增加
            { 
                playerScript.fn_SelectedTeamShow(curBlock);

                for (int j = x0; j <= x1; j++)
                {
                    if (teamType)
                    {
                        Blocks[j, id].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                    }
                    else
                    {
                        Blocks[id, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                    }
                }
            }
        }

        if (x1 < 5)
        {
            // The neighbour after the team is compared on soldierType and must pass fn_NotTraitor,
            // not the checks used before the team.
            SoldierScript sc = teamType ? Blocks[x1 + 1, id].soldierScript : Blocks[id, x1 + 1].soldierScript;

            //增加同类型team的判别,且应为并肩王兵
            if (sc && sc.soldierType == curBlock.soldierScript.soldierType && sc.Team_Index == 0 && sc.fn_NotTraitor())
            {
                for (int j = x0; j <= x1; j++)
                {
                    if (teamType)
                    {
                        Blocks[j, id].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                    }
                    else
                    {
                        Blocks[id, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                    }
                }
            }
        }
    }


    public override void fn_SkillMode_Drag()
    {
        
         if (Pick_2 != BackupPickTrans)
        {

            // Only a block in HIGHLIGHT state is accepted while dragging. Anything else resets the
            // view and hides the pick frame.
            if (PickBlock2_Script && PickBlock2_Script.displayState == BlockScript.DisplayState.HIGHLIGHT)
            {
                playerScript.fn_SelectedTeamShow(PickBlock2_Script);
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            }
            else
            {
                fn_SkillMode_Reset();
                playerScript.fn_SetPickFrameShow(0, null);
               
            }
        }

        BackupPickTrans = Pick_2;
     
    }

    public override void fn_isSkillUseable()
    {
         if (fn_isPicking2HighOrSelect())
        {
            SEND_SERVER();
        }
        else
        {
            fn_SkillMode_Reset();
        }
    }

    public override void SetParament_Server()
    {
        //在本函数中，teamIndex就代表兵的Index
        Para1 = PickBlock2_Script.soldierScript.Team_Index;
    }

    SoldierScript fn_CopySoldier(SoldierScript teamSoldier, SoldierScript singleSoldier, int sid)
    {
        // The parent block is read before the old soldier is destroyed, because the clone is
        // placed under that block and then assigned back to it.
        Transform blockTrans = singleSoldier.transform.parent;
        //删除原兵

        playerScript.DestroyRemoveSoldierSets(singleSoldier.sID);

        //创建新兵
        SoldierScript newSoldier = playerScript.fn_CloneNewSoldier(teamSoldier.transform, blockTrans, sid).GetComponent<SoldierScript>();
        newSoldier.fn_SetSoldierText(true, "HP");
        //给传进来的区块赋予新兵
        blockTrans.GetComponent<BlockScript>().soldierScript = newSoldier;

        return newSoldier;

    }




    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
        //先确定需要转换的兵基型SoldierScript型
        SoldierScript teamSoldier = null;
        List<int> sIDList = new List<int>();
        //记下要转换的兵ID
        foreach (BlockScript item in playerScript.slfBlocks)
        {
            SoldierScript realSoldier = item.soldierScript;
            if (realSoldier == null)
                continue;
            for (int j = 0; j < hpList.Count; j++)
            {

                // Each hpList entry is a dictionary with "id" and "hp". The scan runs per block,
                // so sIDList ends up in slfBlocks order, not hpList order.
                int id = (int)((Dictionary<string, object>)hpList[j])["id"];
                if (realSoldier.sID == id)
                {
                    sIDList.Add(realSoldier.sID);

                    //不断选取为FCT的兵为teamSoldier
                    if (teamSoldier == null && realSoldier.Team_Index > 0 && !realSoldier.transform.Find("LineRendererPF(Clone)"))
                    {
                        teamSoldier = realSoldier;
                    }
                    break;
                }
            }
        }

        //准备复制出新兵，已传入的wizardType作为Team_Index

        int wt = (int)idList[0];

        //拼接处状态为团结的新兵，并返回其值


        foreach (Dictionary<string, object> item in hpList)
        {
            int sID = (int)item["id"];
            int hp = (int)item["hp"];

            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript soldier = playerScript.SoldiersSets[sID];
                // HP is synced on the original soldier before a single soldier is replaced. The
                // clone then receives the same hp through fn_SetHP below.
                if (hp != soldier.HitPoint)
                {
                    soldier.fn_UpdateHP(hp - soldier.HitPoint, "");
                }


                Debug.Log("hpList.Count:" + hpList.Count + "  TeamID:" + playerScript.SoldiersSets[sID].Team_Index + "  sID:" + sID +"  wt:"+wt);
                // Soldiers already in a team are kept. Only single soldiers are swapped for a
                // clone of the template.
                if (playerScript.SoldiersSets[sID].Team_Index == 0)
                {
                    //如果不是已存在的兵：查过队伍的兵。
                    soldier = fn_CopySoldier(teamSoldier, soldier, sID);

                }

                soldier.fn_SetHP(hp);
                Transform lineTrans = soldier.transform.Find("LineRendererPF(Clone)");
                if (lineTrans)
                {
                    Object.DestroyImmediate(lineTrans.gameObject);
                }

                soldier.fn_SetWT(wt,false);
                StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            }

        }

       // The line joins the first and last listed soldiers in block order, and wt is set again on
       // the first soldier after the line is created.
       playerScript.fn_CreateLinkLine(playerScript.SoldiersSets[sIDList[0]].transform, playerScript.SoldiersSets[sIDList[sIDList.Count - 1]].transform,true);
       playerScript.SoldiersSets[sIDList[0]].fn_SetWT(wt,false);
        yield return null;
    }
}
