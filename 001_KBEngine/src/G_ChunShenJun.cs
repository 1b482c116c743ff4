/*
 * A skill that takes two different teams: press on one team, drag to another, release to send both
 * team indices. While dragging, fn_ShowMoreHPTeams highlights the row or column of every team
 * whose soldiers have more than 1 HP. fn_SkillOut sets each listed soldier's HP from the reply.
 * Soldiers in the trigger team get buffer 18 and a healing wave; all other listed soldiers get a
 * weaken wave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class G_ChunShenJun : HeroClass.Skill_Base
{
    const int IconID = 18;
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowRecoverHPTeams();
        // Clearing the press flag means drag and release do nothing until a new successful press.
        isPick1DownSuccess = false;
        BackupPickTrans = null;
    }
    private void fn_ShowMoreHPTeams()
    {
        for (int x = 0; x < LISTNUM_X; x++)
        {
            for (int y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript SS = Blocks[x, y].soldierScript;
                if (SS)
                {
                    // Only soldiers in a team with more than 1 HP light up their line. An even
                    // team index scans row y and an odd one scans column x. Example: a team-2
                    // soldier at (3,1) repaints blocks (0..LISTNUM_X-1, 1). Each block in that
                    // line is highlighted if its soldier has HP above 1 and set NORMAL otherwise.
                    if (SS.Team_Index > 0 && SS.HitPoint > 1)
                    {
                        int Team_Num = SS.Team_Index;
                        Debug.Log("足够血量  sID：" + SS.sID + "  TeamNum:" + Team_Num);
                        //横向
                        if (Team_Num % 2 == 0)
                        {
                            for (int i = 0; i < LISTNUM_X; i++)
                            {
                                SoldierScript tmpSoldier = Blocks[i, y].soldierScript;
                                if (tmpSoldier && tmpSoldier.HitPoint > 1)
                                {
                                    Blocks[i, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                                }
                                else
                                {
                                    Blocks[i, y].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < LISTNUM_Y; i++)
                            {
                                SoldierScript tmpSoldier = Blocks[x, i].soldierScript;
                                if (tmpSoldier && tmpSoldier.HitPoint > 1)
                                {
                                    Blocks[x, i].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                                }
                                else
                                {
                                    Blocks[x, i].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Blocks are visited in order, so a later pass can overwrite a state set
                        // earlier for the same block. Empty blocks are never touched.
                        Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
                    }
                }
            }
        }
    }
    public override void fn_SkillMode_PickDown()
    {
        // The press counts only on a team block that holds a soldier; otherwise the flag stays
        // false and drag does nothing.
        if (fn_Pick1isTeam())
        {
            if (PickBlock1_Script.soldierScript)
            {
                fn_ShowMoreHPTeams();
                playerScript.fn_SelectedTeamShow(PickBlock1_Script);
                isPick1DownSuccess = true;
            }
        }
    }
    private bool fn_CheckTwoPick()
    {
        // Both picks must be valid and belong to different teams; dropping on the pressed team
        // fails.
        return isPick1DownSuccess && fn_isPicking2HighOrSelect() && PickBlock1_Script.soldierScript.Team_Index != PickBlock2_Script.soldierScript.Team_Index;
    }
    public override void fn_SkillMode_Drag()
    {
        if (isPick1DownSuccess && Pick_2 != BackupPickTrans)
        {
            // A valid second pick is drawn as selected along with the first; otherwise only the
            // first stays selected.
            if (fn_CheckTwoPick())
            {
                fn_ShowMoreHPTeams();
                playerScript.fn_SelectedTeamShow(PickBlock1_Script);
                playerScript.fn_SelectedTeamShow(PickBlock2_Script);
            }
            else
            {
                fn_ShowMoreHPTeams();
                playerScript.fn_SelectedTeamShow(PickBlock1_Script);
            }
        }

        BackupPickTrans = Pick_2;
    }
    public override void fn_isSkillUseable()
    {

        if (fn_CheckTwoPick())
        {
            SEND_SERVER();
            // Cleared after sending so that a later release cannot resend without a fresh press.
            isPick1DownSuccess = false;
        }
        else
        {
            fn_SkillMode_Reset();
        }
    }

    public override void SetParament_Server()
    {
        // Para1 is the pressed team and Para2 the team released on.
        Para1 = PickBlock1_Script.soldierScript.Team_Index;
        Para2 = PickBlock2_Script.soldierScript.Team_Index;
    }


    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);

        // idList[0] names the team that gets the buff and the healing wave.
        int TriggerIndex = (int)idList[0];

        foreach (Dictionary<string, object> item in hpList)
        {
            int sID = (int)item["id"];
            int hp = (int)item["hp"];
            SoldierScript SS = playerScript.SoldiersSets[sID];
            // fn_UpdateHP gets the change and fn_SetHP the new value. Example: HP 5 to 3 passes
            // -2, then sets 3. The indexer throws KeyNotFoundException for an ID missing from
            // SoldiersSets.
            SS.fn_UpdateHP(hp - SS.HitPoint, "");
            SS.fn_SetHP(hp);

            if (SS.Team_Index == TriggerIndex)
            {
                // Buffer 18 is the same value as IconID.
                SS.fn_AddBuffer(18, 0);
                StartCoroutine(SS.IE_Shockwave(SoldierScript.ShockColor.Healing));
            }
            else
            {
                StartCoroutine(SS.IE_Shockwave(SoldierScript.ShockColor.Weaken));
            }
        }



        yield return null;
    }
}
