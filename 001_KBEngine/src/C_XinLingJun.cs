/*
 * A click skill that adds a skill buffer to the player until the next round start. Using it sets
 * UsedSkill and adds the buffer, and fn_SkillUsed_RoundStart undoes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C_XinLingJun : HeroClass.Skill_Base {
	private bool UsedSkill=false; //标记是否使用过技能（适用于增减Buff）

	private const int SkillID = 20;

	public override void fn_SkillUsed_RoundStart() {
		if (UsedSkill) {
			playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
			// At the round start after use, fn_RemoveBuffer is called twice and AP is lowered by
			// 1. UsedSkill is then cleared, so this runs once per use.
			playerScript.fn_RemoveBuffer(SkillID); playerScript.fn_RemoveBuffer(SkillID);
			playerScript.fn_AddAP_DnyShow(-1);
			UsedSkill = false;
		}
	}

	public override void fn_UseClickSkill() { SEND_SERVER(); }
	
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList) {
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
		UsedSkill=true;

		Debug.Log("执行技能增减Buff");

		playerScript.fn_AddBuffer(SkillID, 1);

		yield return null;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList) {
		int skillN = (int)idList[0];
		// A positive idList[0] on relogin means the skill was active, so both the flag and the
		// buffer are restored.
		if (skillN > 0) {
			UsedSkill=true;
			playerScript.fn_AddBuffer(SkillID, 1);
		} else UsedSkill=false;
	}
}
