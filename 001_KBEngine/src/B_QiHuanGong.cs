/*
 * Lets the player pick a soldier in a team and sends its ID; the server answers with an hp entry
 * for each affected soldier. Reset shows teams, and Drag marks the hovered soldier's team when the
 * pick is valid. fn_SkillOut applies each entry. A soldier with hp above 0 returns to team index 0
 * with that hp as its new maximum, and its buffers, type and link line are reset. A soldier with
 * hp 0 or less is removed. It ends with a shockwave and a team-data refresh.
 */
using HeroClass;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_QiHuanGong : Skill_Base
{
    
    #region 齐桓公

    public override void fn_SkillMode_Reset()
    {
     


		playerScript.fn_ClearAllShow();
        playerScript.fn_ShowTeams();
        BackupPickTrans = null;

    }

    public override void fn_SkillMode_Drag()
    {
       
          if (Pick_2 != BackupPickTrans)
        {

            if (fn_isPicking2HighOrSelect())
            {
                // Reset runs first in both branches, so the previous team's highlight is cleared
                // before the new one is drawn.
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
    #endregion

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
        Para1 = PickBlock2_Script.soldierScript.sID;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
        int teamID = (int)idList[0];
        Debug.Log("hpListCount:" + hpList.Count + " sID:" + idList[0]);

        foreach (Dictionary<string, object> item in hpList)
        {
            int id = (int)item["id"];
            int hp = (int)item["hp"];

            SoldierScript soldier = playerScript.SoldiersSets[id];

            //如果客户端与服务器计算出来的结果存在差异，则将状态设置成一个的。
            if (soldier != null)
            {
                if (hp > 0)
                {
                    // fn_UpdateHP receives the difference: a server hp of 30 against a local
                    // HitPoint of 20 passes +10. fn_SetHP then sets the exact value.
                    if (hp != soldier.HitPoint)
                    {
                        soldier.fn_UpdateHP(hp - soldier.HitPoint, "");
                    }

                    soldier.fn_SetHP(hp);
                    // The received hp also becomes the new maximum, so the soldier leaves the team
                    // at full health for its new cap.
                    soldier.HitPointMax = hp;
                    soldier.Team_Index = 0;
                    soldier.fn_ClearAllBuffers();
                    soldier.soldierType = soldier.OrgSoldierType;

                    // The link line child is found by its instance name and destroyed immediately,
                    // together with the team state reset above.
                    Transform lineTrans = soldier.GetComponent<Transform>().Find("LineRendererPF(Clone)");
                    if (lineTrans)
                    {
                        Object.DestroyImmediate(lineTrans.gameObject);
                    }

                }
                else
                {
                    playerScript.DestroyRemoveSoldierSets(id);
                }
            }


        }


        // The team ID in idList is looked up as a soldier ID for the shockwave effect, and one
        // removed above is skipped.
        SoldierScript go = playerScript.SoldiersSets.ContainsKey(teamID) ? playerScript.SoldiersSets[teamID] : null;
        if (go) { StartCoroutine(go.IE_Shockwave(SoldierScript.ShockColor.Intensify)); }

        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }
}
