/*
 * Targets either a team of the player's own or an opponent's MA or QI team. Own teams qualify if
 * they are MA teams that pass skl_QBMa_TestEnabel, or originally QI teams below full HP.
 * SetParament_Server sends which side was picked plus the team index. The reply either applies
 * skl_QianLiMa or server HP to the player's soldiers, or resets the opponent team's soldier type
 * with fn_SoldierTypeNormal.
 */
using System.Collections;
using System.Collections.Generic;

public class D_BoLe : HeroClass.Skill_Base {
	private const int SkillID_QLM = 10;
	private const int SkillID_LRM = 11;

	public override void fn_SkillMode_Reset() {
		playerScript.fn_ClearAllShow();
		fn_ShowTeams_Ma_QI();
		BackupPickTrans = null;
	}

	private void fn_ShowTeams_Ma_QI() {
		for (byte x=0; x<LISTNUM_X; x++) {
			for (byte y=0; y<LISTNUM_Y; y++) {
				SoldierScript soldierS = Blocks[x, y].soldierScript;
				if (soldierS && soldierS.Team_Index>0) {
					// Own MA soldiers must pass skl_QBMa_TestEnabel. QI is tested on
					// OrgSoldierType, so a soldier that started as QI but changed type still
					// qualifies while its HitPoint is below HitPointMax.
					if ((soldierS.soldierType==SoldierScript.SoldierType.MA && soldierS.skl_QBMa_TestEnabel()) || 
					    (soldierS.OrgSoldierType==SoldierScript.SoldierType.QI && soldierS.HitPoint<soldierS.HitPointMax))
						Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}

				SoldierScript oppS = oppBlocks[x, y].soldierScript;
				// Opponent soldiers are tested on their current soldierType and must not be
				// hidden.
				if (oppS && oppS.Team_Index>0 && oppS.skl_NotHidden()) {
					if (oppS.soldierType==SoldierScript.SoldierType.MA || oppS.soldierType==SoldierScript.SoldierType.QI) 
						oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}
			}
		}
	}

	public override void fn_SkillMode_Drag() {
		if (Pick_2 != BackupPickTrans) {
			if (fn_isPicking2HighOrSelect()) {
				// A valid pick repaints the highlights and adds the selection on top without
				// calling fn_ClearAllShow first; only an invalid pick goes through the full reset.
				fn_ShowTeams_Ma_QI();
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

	public override void SetParament_Server() { 
		// The side is read from the parent object's name: Player1's blocks give 1, and any other
		// parent gives 2.
		Para1 = Pick_2.parent.name == "Player1" ? 1 : 2; // 检测是自己的马，还是兵。
		Para2 = PickBlock2_Script.soldierScript.Team_Index; 
	}

	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList) {
		// idList[0] equal to 1 means the picked team is the player's own, and idList[1] is the
		// team index.
		bool weOpp = (int)idList[0]==1;
		int clickTeamID = (int)idList[1];
		playerScript.MainScript.fn_PlayGlobalSound(weOpp ? playerScript.MainScript.Sound_SkillIntensify : playerScript.MainScript.Sound_SkillWeaken);
		if (weOpp) {
			List<SoldierScript> soldiersOfTeam = playerScript.fn_GetTeamSoldiers(clickTeamID);
			// The team's kind is judged from its first soldier, so this path needs the team list
			// to be non-empty.
			if (soldiersOfTeam[0].soldierType==SoldierScript.SoldierType.MA) { // 马。
				foreach (SoldierScript soldierS in soldiersOfTeam) {
					soldierS.skl_QianLiMa(SkillID_QLM);
					StartCoroutine(soldierS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
				}
			} else if (soldiersOfTeam[0].OrgSoldierType==SoldierScript.SoldierType.QI) { // 气化原本是气。
				foreach (Dictionary<string, object> soldierData in hpList) {
					int bdID = (int)soldierData["id"];
					int hpValue = (int)soldierData["hp"];
					if (playerScript.SoldiersSets.ContainsKey(bdID)) {
						SoldierScript soldierS = playerScript.SoldiersSets[bdID];
						soldierS.fn_UpdateHP(hpValue - soldierS.HitPoint);
						soldierS.fn_SetHP(hpValue);
						StartCoroutine(soldierS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
					}
				}
			}
		} else {
			List<SoldierScript> soldiersOfTeam = playerScript.oppScript.fn_GetTeamSoldiers(clickTeamID);
			foreach (SoldierScript soldierS in soldiersOfTeam) {
				soldierS.fn_SoldierTypeNormal();
				StartCoroutine(soldierS.IE_Shockwave(SoldierScript.ShockColor.Weaken));
			}
		}
		yield return null;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList) {
		// On relogin, idList holds soldier ids: the player's own ids get skl_QianLiMa again, and
		// opponent ids get fn_SoldierTypeNormal. buffList is not read.
		foreach (int pickID in idList) {
			if (playerScript.SoldiersSets.ContainsKey(pickID)) playerScript.SoldiersSets[pickID].skl_QianLiMa(SkillID_QLM);
			else if (playerScript.oppScript.SoldiersSets.ContainsKey(pickID)) playerScript.oppScript.SoldiersSets[pickID].fn_SoldierTypeNormal();
		}
	}
}
