/*
 * Lets the player pick one of their own ready teams whose soldiers do not have Pao_Init_Attacked
 * set, and sends that team index to the server. The reply's HP and WT values are then applied to
 * each listed soldier with an intensify shockwave. Drag repaints highlights only when the hovered
 * block changes, which is tracked through BackupPickTrans; Reset clears it.
 */
using System.Collections;
using System.Collections.Generic;

public class C_QinMuGong : HeroClass.Skill_Base {
	private void fn_ShowTeams_NotAttacked() {
		for (byte x=0; x<LISTNUM_X; x++) {
			for (byte y=0; y<LISTNUM_Y; y++) {
				SoldierScript soldierS = Blocks[x, y].soldierScript;
				// Team_ReadyTime must exceed 1 here, and loose soldiers with Team_Index 0 are
				// never offered.
				if (soldierS && soldierS.Team_Index>0 && soldierS.Team_ReadyTime>1 && playerScript.fn_TestLimitSoldierLV(soldierS) && !soldierS.Pao_Init_Attacked) {
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}
			}
		}
	}

	public override void fn_SkillMode_Reset() {
		// 展示。
		playerScript.fn_ClearAllShow();
		fn_ShowTeams_NotAttacked();
		BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag() {
		// 这个技能需要判断：Pick2的类型和队形。
		if (Pick_2 != BackupPickTrans) {
			if (fn_isPicking2HighOrSelect()) {
				fn_SkillMode_Reset();
				playerScript.fn_SelectedTeamShow(PickBlock2_Script);
			}
			else fn_SkillMode_Reset();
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
		int recoverRound = (int)idList[0];
		
		// Only ids found among the player's own soldiers are updated; the opponent's set is not
		// checked.
		foreach (Dictionary<string, object> soldiersData in hpList) {
			int bdID = (int)soldiersData["id"];
			int hpValue = (int)soldiersData["hp"];
			if (playerScript.SoldiersSets.ContainsKey(bdID)) {
				SoldierScript soldierS = playerScript.SoldiersSets[bdID];
				// fn_UpdateHP receives the difference before fn_SetHP overwrites HitPoint; e.g.
				// HitPoint 5 and a new hp of 8 pass +3. In the reverse order the difference would
				// be 0.
				soldierS.fn_UpdateHP(hpValue - soldierS.HitPoint);
				soldierS.fn_SetHP(hpValue);
				soldierS.fn_SetWT(recoverRound, true);
				StartCoroutine(soldierS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
			}
		}

		yield return null;
	}
}
