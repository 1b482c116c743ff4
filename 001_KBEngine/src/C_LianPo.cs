/*
 * A click-to-use skill: its button is enabled only while the player's HitPoint is above 1, a click
 * sends straight to the server with no picking, and the result only plays a sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C_LianPo : HeroClass.Skill_Base
{
    public override bool fn_isButtonabel_Special() //HitPoint大于1------------------
    {
        return playerScript.HitPoint > 1;
    }

    public override void fn_UseClickSkill()
    {
        SEND_SERVER();
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify); // 音效
        yield return null;
    }
}
