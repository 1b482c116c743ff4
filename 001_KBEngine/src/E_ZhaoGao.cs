/*
 * Drives a skill on a single soldier that may belong to either side. Reset and drag highlight
 * soldiers on both boards, release sends the target, and fn_SkillOut replaces that soldier with
 * the server's new one on the same block. The side goes out as Para1 and comes back as idList[0],
 * which selects the player script that does the replacement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


//赵高
public class E_ZhaoGao : HeroClass.Skill_Base
{

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.oppScript.fn_ShowSoldiers_Single();
        playerScript.fn_ShowSoldiers_Single();
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                // On an accepted target the highlights on both sides are redrawn before the
                // hovered block is marked SELFSELECT, so an earlier target loses its mark.
                playerScript.oppScript.fn_ShowSoldiers_Single();
                playerScript.fn_ShowSoldiers_Single();
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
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
            return; 
        }
        fn_SkillMode_Reset();
    }


        public override void SetParament_Server()
    {
        // Para1 is 1 when the picked transform's parent is named Player1 and 2 otherwise.
        Para1 = Pick_2.parent.name== "Player1"?1: 2;
        Para2 = PickBlock2_Script.soldierScript.sID;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
        int type = (int)idList[0];
        int sid= (int)idList[1];
        // A type of 1 selects the own board; any other value selects the opponent's.
        bool isSelf = type== 1;
        PlayerScript cplayerScript = isSelf ? playerScript: playerScript.oppScript;
        // The parent block is read before removal because it is reached through the soldier's
        // transform.
        Transform Block = cplayerScript.SoldiersSets[sid].transform.parent;
        cplayerScript.DestroyRemoveSoldierSets(sid);
        Transform newSoldier = cplayerScript.fn_CreateNewSoldier(soldiersList[0], Block);
        SoldierScript sScript = newSoldier.GetComponent<SoldierScript>();
        StartCoroutine(sScript.IE_Shockwave(SoldierScript.ShockColor.Change));
        sScript.fn_SetSoldierText(true, "HP");
        Block.GetComponent<BlockScript>().soldierScript = sScript;
        StartCoroutine(sScript.IE_Shockwave(SoldierScript.ShockColor.Change));
        // Only a change on the own board waits on Wait_CheckNewTeamData.
        if (isSelf)
        {
            yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
        }
        yield return null;
    }
}
