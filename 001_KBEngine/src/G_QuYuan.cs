/*
 * A skill in which the player picks one of the teams shown by fn_ShowRecoverHPTeams and sends its
 * team index. The reply sets each listed soldier's HP with a healing wave. The button is enabled
 * only while the player has more than 1 HP.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class G_QuYuan : HeroClass.Skill_Base
{
    const int IconID = 18;
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowRecoverHPTeams();
        BackupPickTrans = null;
    }

    public override bool fn_isButtonabel_Special()
    {
        // Example: at HP 1 the skill button is disabled.
        return playerScript.HitPoint > 1;
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                fn_SkillMode_Reset();
                playerScript.fn_SelectedTeamShow(PickBlock2_Script);
            }
            else
            {
                fn_SkillMode_Reset();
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
        Para1 = PickBlock2_Script.soldierScript.Team_Index;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);

        foreach (Dictionary<string, object> item in hpList)
        {
            int sID = (int)item["id"];
            int hp = (int)item["hp"];
            // IDs not in this player's SoldiersSets are skipped.
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript SS = playerScript.SoldiersSets[sID];
                // The change is passed first for display, then the absolute HP is set.
                SS.fn_UpdateHP(hp - SS.HitPoint, "");
                SS.fn_SetHP(hp);

                StartCoroutine(SS.IE_Shockwave(SoldierScript.ShockColor.Healing));
            }
        }

        yield return null; ;
    }
}
