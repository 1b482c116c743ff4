/*
 * A click skill with no target: clicking sends straight to the server. The reply, or a relogin,
 * applies skl_JianAi with a round count to each listed soldier, on whichever side owns it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C_MoZi : HeroClass.Skill_Base {
	private const int SkillID = 13; //技能ID, 建爱。

	public override void fn_UseClickSkill() { SEND_SERVER(); }
	
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList) {
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
		int recoverRound = (int)idList[0];
		
		// Each entry's id is looked up first among the player's soldiers, then among the
		// opponent's; ids found in neither set are skipped.
		foreach (Dictionary<string, object> soldiersData in soldiersList) {
			int bdID = (int)soldiersData["id"];
			if (playerScript.SoldiersSets.ContainsKey(bdID)) playerScript.SoldiersSets[bdID].skl_JianAi(SkillID, recoverRound);
			else if (playerScript.oppScript.SoldiersSets.ContainsKey(bdID)) playerScript.oppScript.SoldiersSets[bdID].skl_JianAi(SkillID, recoverRound);
		}

		yield return null;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList) {
		int recoverRound = (int)idList[0];
		Debug.Log("墨子fn_SetRelogin  wt：" + recoverRound);
		
		// On relogin the soldier id rides in the x of each Vector2, while the round count is
		// shared by all of them from idList[0].
		foreach (Vector2 buffData in buffList) {
			int bdID = (int)buffData.x;
			if (playerScript.SoldiersSets.ContainsKey(bdID)) playerScript.SoldiersSets[bdID].skl_JianAi(SkillID, recoverRound);
			else if (playerScript.oppScript.SoldiersSets.ContainsKey(bdID)) playerScript.oppScript.SoldiersSets[bdID].skl_JianAi(SkillID, recoverRound);
		}
	}
}
