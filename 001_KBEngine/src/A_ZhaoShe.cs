/*
 * Refreshes the player's barrack. The button is enabled only while some barrack slot holds a child
 * object, and a click sends the request at once. On the server's answer, soldiersList replaces the
 * barrack contents and the skill consume is set to 0.
 */
using System.Collections;
using System.Collections.Generic;
using HeroClass;
using UnityEngine;

public class A_ZhaoShe : Skill_Base
{
    public override void fn_SkillUsed_RoundStart()
    {
        playerScript.skl_ResetSkillConsume();
    }
    public override bool fn_isButtonabel_Special()
    {
        bool isHasBarrackSoldier = false;

        BlockScript temp;
        for (int i = 0; i < Barrack.childCount; i++)
        {

            temp = Barrack.GetChild(i).GetComponent<BlockScript>();

            // A slot counts as occupied when its transform has any child. The scan stops at the
            // first occupied slot, and an empty barrack leaves the button disabled.
            if (Barrack.GetChild(i).childCount > 0)
            {
                isHasBarrackSoldier = true;
                break;
            }
        }

        return isHasBarrackSoldier;
    }

    public override void fn_UseClickSkill()
    {
        SEND_SERVER();
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
   
        playerScript.fn_ClearBarrackSoldiers();
        playerScript.fn_ResetBarrack(soldiersList);
        playerScript.fn_SetSkillConsume(0);
        yield return null;
    }
}
