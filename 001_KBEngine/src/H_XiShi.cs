/*
 * A hero skill that puts an effect on opponent soldiers using icon 19. fn_SkillOut calls
 * skl_MeiHuo for one round on each listed soldier found in the opponent's SoldiersSets and skips
 * ids that are not there. An event with skillID 2 cancels the effect on the listed soldiers and
 * then starts Wait_FroutOrder_AverageHP for oID. On relogin, each soldier's remaining rounds come
 * from Vector2 entries in buffList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

//美惑 --> icon 19
public class H_XiShi : Skill_Base {

	private bool isActive = true;

	/// <summary>
	/// The same icon id is passed when the effect is applied and when it is cancelled, so each
	/// cancel matches the icon that was applied.
	/// </summary>
	private const int IconID = 19;

	public override void fn_SkillMode_Reset(){
		playerScript.fn_ClearAllShow ();
	}
	public override bool fn_isButtonabel_Special(){
		return isActive;
	}

	public override void fn_UseClickSkill(){
		SEND_SERVER();
	}	

	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList) {
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);

		isActive = false;

		// Each element must be a boxed int, or the foreach cast throws. A duplicate id applies the
		// effect twice.
		foreach (int SoldierID in idList) {
			if (playerScript.oppScript.SoldiersSets.ContainsKey (SoldierID)) {
				playerScript.oppScript.SoldiersSets [SoldierID].skl_MeiHuo (IconID, 1);
			}
		}

		yield return 0;

		isActive = true;
	}
	
	public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList){
		if (skillID == 2) {
			foreach (int SoldierID in idList) {
				if (playerScript.oppScript.SoldiersSets.ContainsKey (SoldierID)) {
					playerScript.oppScript.SoldiersSets [SoldierID].fn_MeiHuoCancel (IconID);
				}
			}
			// Runs after every cancel is done but is not awaited, so this method yields straight
			// away.
			StartCoroutine (playerScript.oppScript.Wait_FroutOrder_AverageHP (oID, 0));
		}
		yield return 0;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{
		// Each element must be a boxed Vector2 holding the soldier id in x and the round count in
		// y. For example, (5, 2) gives soldier 5 the effect for 2 rounds.
		foreach (Vector2 data in buffList) {
			int soldierID = Mathf.RoundToInt (data.x);
			int round = Mathf.RoundToInt (data.y);
			if (playerScript.oppScript.SoldiersSets.ContainsKey (soldierID)) {
				playerScript.oppScript.SoldiersSets [soldierID].skl_MeiHuo (IconID, round);
			}
		}
	}
}
