/*
 * Runs a click-to-send skill whose effect is applied through playerScript.skl_OnRentu with a power
 * value. fn_SkillOut applies the power once. A skillID 3 follow-up stores a value in LastPower,
 * which fn_AttackAffter_Skill applies after an attack and then zeroes. Relogin either reapplies a
 * stored value or cancels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//白起
public class F_BaiQi : HeroClass.Skill_Base
{

    /// <summary>
    /// The button is usable only while UsingRenTu is false.
    /// </summary>
    public override bool fn_isButtonabel_Special()
    {
        return !playerScript.UsingRenTu;
    }
    public override void fn_UseClickSkill()
    {
        SEND_SERVER();
    }
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
        int power = (int)idList[0];
        playerScript.skl_OnRentu(power);
        yield return null;
    }

    public override IEnumerator fn_AttackAffter_Skill(int oppOID=0)
    {
        // Outside UsingRenTu nothing happens and LastPower is kept.
        if (!playerScript.UsingRenTu)
        {
            yield break;
        }
        playerScript.skl_OnRentu(playerScript.LastPower);
        playerScript.LastPower = 0;
        yield return null;
    }



    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        if (skillID== 2)
        {
            int power = (int)idList[0];
            Debug.Log("白起技能2  power："+ power + "  hpList:" + hpList.Count);
            playerScript.skl_OnRentu(power);
            // Each hpList entry maps an id to an hp, and each id must appear once, since
            // Dictionary.Add throws on a repeat. The map is queued with oID and skillID as an
            // OppUseSkill behavior.
            Dictionary<int, int> SoldierHps = new Dictionary<int, int>();
            foreach (Dictionary<string, object> soldierInfo in hpList)
            {
                int sid = (int)soldierInfo["id"];
                int hp = (int)soldierInfo["hp"];
                SoldierHps.Add(sid, hp);
            }
            List<object> behaviorInfo = new List<object> { oID, skillID, SoldierHps };
            playerScript.fn_AddBehavior("OppUseSkill", behaviorInfo);
        }
        else if (skillID == 3)
        {
            playerScript.LastPower = (int)idList[0];
        }
       
        yield return null;
    }
    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        int hp = (int)idList[0];
        // A value above -1 is reapplied as the power; -1 or lower cancels the skill. LastPower is
        // zeroed in both cases.
        if (hp > -1)
        {
            playerScript.skl_OnRentu(hp);
        }
        else
        {
            fn_SkillCancel();
        }
        playerScript.LastPower =0;
    }
}
