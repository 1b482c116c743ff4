/*
 * A hero skill that sets the opponent's seal round count. fn_SkillOut takes the count from
 * idList[0] and keeps the button disabled until IE_ShowLock has finished. An event with skillID 2
 * sets the count to 0 and waits for IE_CancelLock. On relogin the count is set again, and the lock
 * or unlock display is only started, not waited for. fn_SkillMode_Reset clears the barrack block
 * display.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class H_WangLi : Skill_Base {

	/// <summary>
	/// Turned off for the whole lock display, so the skill cannot be clicked a second time while it
	/// plays.
	/// </summary>
	private bool isActive = true;

	public override void fn_SkillMode_Reset(){
		playerScript.fn_ClearBarrackBlockShow ();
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
		int sealRound = (int)idList[0];
		playerScript.oppScript.fn_SetSkillSealRound (sealRound);

		// Yielding the started coroutine makes this method wait until the lock display ends.
		yield return StartCoroutine (playerScript.oppScript.IE_ShowLock ());

		isActive = true;
	}
	
	public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList){
		// Other skill ids only yield a single frame.
		if (skillID == 2) {
			playerScript.oppScript.fn_SetSkillSealRound (0);
			yield return StartCoroutine (playerScript.oppScript.IE_CancelLock ());
		}
		yield return 0;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{	
		int sealRound = (int)idList [0];

		Debug.Log ("王离重载：" + "  SealRound:" + sealRound + "  playerScript:"  + playerScript);
		Debug.Log ("  playerScript.oppScript:" + playerScript.oppScript);
		// The count is stored before the display is chosen, even when it is zero or below.
		playerScript.oppScript.fn_SetSkillSealRound (sealRound);
		// For example, 3 shows the lock and 0 cancels it. fn_SetRelogin is not a coroutine, so
		// neither display is awaited.
		if (sealRound > 0) {
			StartCoroutine (playerScript.oppScript.IE_ShowLock ());
		} else {
			StartCoroutine (playerScript.oppScript.IE_CancelLock ());
		}
	}
}
