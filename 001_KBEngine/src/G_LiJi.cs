/*
 * Relocates soldiers as a skill. A click sends a request to the server. When the result comes
 * back, each listed soldier moves to the block at its posID child index of PlayerTrans, and the
 * skill's button stays disabled until all the moves and the team-data check have finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

// 力集
public class G_LiJi : Skill_Base
{
    private bool isActive = true;

    public override bool fn_isButtonabel_Special()
    {
        return isActive;
    }

    public override void fn_UseClickSkill()
    {
        SEND_SERVER();
    }

    public override IEnumerator fn_SkillOut(
        int oID,
        int skillID,
        List<object> soldiersList,
        List<object> hpList,
        List<object> idList,
        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList
    )
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);

        // Keeps the button disabled until the end of this coroutine.
        isActive = false;

        float farDistance = 0;
        SoldierScript FarSoldier = null;
        foreach (Dictionary<string, object> item in soldiersList)
        {
            int id = (int)item["id"];
            int posID = (int)item["posID"];
            SoldierScript s = playerScript.SoldiersSets[id];

            BlockScript block = PlayerTrans.GetChild(posID).GetComponent<BlockScript>();

            float distance = Vector3.Distance(s.transform.position, block.transform.position);
            // The comparison is strict, so a tie keeps the earlier soldier. If every distance is
            // zero, FarSoldier stays null and the wait below is skipped.
            if (distance > farDistance)
            {
                farDistance = distance;
                FarSoldier = s;
            }

            // All moves run at the same time. Waiting on the longest one covers the rest only if
            // all soldiers move at the same speed.
            StartCoroutine(s.fn_MoveTo(block));
        }

        // Unity's bool conversion for objects also ends the wait if the soldier is destroyed.
        while (FarSoldier && FarSoldier.isMoving)
        {
            yield return null;
        }

        // 这个是为了减少因飞到其他位置再飞回来导致的敌方技能多发
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));

        isActive = true;
    }
}
