/*
 * Lets the player pick one of their own ready teams that is not under skl_JianAi, and sends its
 * team index. On the server reply, each returned soldier's HP and WT are set with an intensify
 * shockwave. Reset repaints the eligible blocks and clears BackupPickTrans, so a drag repaints
 * only when the hovered block changes.
 */
using System.Collections;
using System.Collections.Generic;

public class C_YueYi : HeroClass.Skill_Base {
	public override void fn_SkillMode_Reset() {
		// 展示。
		playerScript.fn_ClearAllShow();
		fn_ShowTeams_JiXing();
		BackupPickTrans = null;
	}

	private void fn_ShowTeams_JiXing() {
		for (byte x=0; x<LISTNUM_X; x++) {
			for (byte y=0; y<LISTNUM_Y; y++) {
				SoldierScript soldierS = Blocks[x, y].soldierScript;
				// Team_ReadyTime only needs to be above 0, soldiers under skl_JianAi are excluded,
				// and soldiers with Team_Index 0 never qualify.
				if (soldierS && soldierS.Team_Index>0 && soldierS.Team_ReadyTime>0 && playerScript.fn_TestLimitSoldierLV(soldierS) && !soldierS.skl_JianAi_TestEnabel()) {
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}
			}
		}
	}

	public override void fn_SkillMode_Drag() {
		if (Pick_2 != BackupPickTrans) {
			if (fn_isPicking2HighOrSelect()) {
				fn_SkillMode_Reset();
				playerScript.fn_SelectedTeamShow(PickBlock2_Script);
			} else fn_SkillMode_Reset();
		}
		BackupPickTrans = Pick_2;
	}

	public override void fn_isSkillUseable() {
		if (fn_isPicking2HighOrSelect()) SEND_SERVER();
		else fn_SkillMode_Reset();
	}

	public override void SetParament_Server() { Para1 = PickBlock2_Script.soldierScript.Team_Index; }

	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList) {
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
		UnityEngine.Debug.Log("乐毅技能 oID:"+oID);
		// idList[0] is the WT value given to every updated soldier, and hpList holds id/hp pairs
		// for the player's own soldiers.
		int recoverRound = (int)idList[0];

		foreach (Dictionary<string, object> soldiersData in hpList) {
			int bdID = (int)soldiersData["id"];
			int hpValue = (int)soldiersData["hp"];
			if (playerScript.SoldiersSets.ContainsKey(bdID)) {
				SoldierScript soldierS = playerScript.SoldiersSets[bdID];
				// The HP difference is computed before fn_SetHP overwrites HitPoint; e.g. HitPoint
				// 7 and hp 4 pass -3 to fn_UpdateHP.
				soldierS.fn_UpdateHP(hpValue - soldierS.HitPoint);
				soldierS.fn_SetHP(hpValue);
				soldierS.fn_SetWT(recoverRound, true);
				StartCoroutine(soldierS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
			}
		}

		yield return null;
	}
}
