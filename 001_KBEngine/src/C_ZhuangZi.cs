/*
 * Applies skl_XinCheng for a number of rounds, either to the player's hero or to one of the
 * player's teams. Pressing on a highlighted hero block switches the drag into hero mode via
 * isPick1Hero, which SetParament_Server turns into Para1 0; otherwise the team index is sent. The
 * server reply starts the effect and fn_SkillOut_More ends it. fn_SkillUsed_RoundStart counts down
 * the hero's rounds on the playerScript fields skl_GetSetHeroXC and skl_GetSetXCRoundNum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C_ZhuangZi : HeroClass.Skill_Base {
	private const int IconID = 23;
	private const int IconID_Soldier = 25;
	private bool isPick1Hero;
	
	/// <summary>
	/// Turns blocks back to NORMAL when their soldier fails skl_XinCheng_TestEnabel, and unlights
	/// the hero if it already has the effect, so only valid targets stay lit.
	/// </summary>
	private void fn_CancelXinChengShow() {
		for (byte x=0; x<LISTNUM_X; x++) {
			for (byte y=0; y<LISTNUM_Y; y++) {
				SoldierScript soldierS = Blocks[x, y].soldierScript;
				if (soldierS && !soldierS.skl_XinCheng_TestEnabel() && playerScript.fn_TestLimitSoldierLV(soldierS)) 
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
			}
		}
		if (playerScript.skl_GetSetHeroXC) playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.NORMAL);
	}

	public override void fn_SkillMode_Reset() {
		// 展示。
		playerScript.fn_ClearBarrackBlockShow();
		playerScript.fn_ShowTeams();
		if (!playerScript.skl_GetSetHeroXC) playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.HIGHLIGHT);
		fn_CancelXinChengShow();

		// Clearing isPick1Hero and isPick1DownSuccess makes each new press decide the mode again.
		isPick1Hero = false;
		isPick1DownSuccess=false;
		BackupPickTrans = null;
	}

	private bool fn_TestPickIsHero(Transform Pick) {
		// A block counts as the hero when it is tagged Quarters, sits under this player's object
		// and its Coord_X is inside the hero range.
		return Pick.CompareTag("Quarters") && Pick.parent.name.Equals(playerScript.name) &&
			playerScript.fn_isInHeroRange(Pick.GetComponent<BlockScript>().Coord_X);
	}

	public override void fn_SkillMode_PickDown() {
		// Only a press on a highlighted block counts. Pressing on the hero while it lacks the
		// effect enters hero mode.
		if (Pick_1 && PickBlock1_Script.displayState == BlockScript.DisplayState.HIGHLIGHT) {
			isPick1DownSuccess=true;
			if (fn_TestPickIsHero(Pick_1) && !playerScript.skl_GetSetHeroXC) {
				isPick1Hero = true;
				playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.SELFSELECT);
			}
		}
	}

	public override void fn_SkillMode_Drag() {
		if (Pick_2 != BackupPickTrans) {
			if (!isPick1Hero) {
				if (fn_isPicking2HighOrSelect()) {
					fn_SkillMode_Reset();
					playerScript.fn_SelectedTeamShow(PickBlock2_Script);
				} else fn_SkillMode_Reset();
			} else {
				// In hero mode no team is repainted. The hero stays SELFSELECT only while Pick_2
				// is over a hero block and otherwise falls back to HIGHLIGHT.
				if (fn_TestPickIsHero(Pick_2)) playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.SELFSELECT);
				else playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.HIGHLIGHT);
			}
		}
		BackupPickTrans = Pick_2;
	}

	private void fn_CancelHeroXC() {
		playerScript.skl_GetSetHeroXC = false;
		playerScript.fn_RemoveBuffer(IconID);
	}
	
	public override void fn_SkillUsed_RoundStart() {
		if (playerScript.skl_GetSetHeroXC) {
			// Each round start lowers the hero's remaining rounds by one and updates the icon
			// number; the effect itself is removed through fn_SkillOut_More.
			playerScript.skl_GetSetXCRoundNum -= 1;
			playerScript.fn_SetBufferNum(IconID, playerScript.skl_GetSetXCRoundNum);
		}
	}
	
	public override void fn_isSkillUseable() {
		if (fn_isPicking2HighOrSelect()) SEND_SERVER();
		else fn_SkillMode_Reset();
	}

	public override void SetParament_Server() { 
		// Para1 0 marks the hero, and a team index above 0 marks a team, matching the objKind test
		// in fn_SkillOut.
		if (isPick1Hero) Para1 = 0;
		else Para1 = PickBlock2_Script.soldierScript.Team_Index;
	}
	
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList) {
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
		
		// idList[0] is 0 for the hero or else a team index, and idList[1] is the round count. E.g.
		// [0, 3] gives the hero the effect with an icon showing 3, while [2, 3] gives every
		// soldier of team 2 skl_XinCheng for 3 rounds.
		int objKind = (int)idList[0];
		int recoverRound = (int)idList[1];

		if (objKind==0) {
			playerScript.skl_GetSetHeroXC = true;
			playerScript.skl_GetSetXCRoundNum = recoverRound;
			playerScript.fn_AddBuffer(IconID, playerScript.skl_GetSetXCRoundNum);
		} else {
			int teamID = objKind;
			List<SoldierScript> soldiersOfTeam = playerScript.fn_GetTeamSoldiers(teamID);
			foreach (SoldierScript soldierS in soldiersOfTeam) {
				soldierS.skl_XinCheng(IconID_Soldier, recoverRound);
				StartCoroutine(soldierS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
			}
		}

		yield return null;
	}

	public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList) {
		int objKind = (int)idList[0];
		int recoverRound = (int)idList[1];
		// A positive recoverRound plays the intensify sound and shockwave, and any other value
		// plays the weaken ones; the effect is cancelled either way.
		if (recoverRound>0) playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
		else playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);

		if (objKind==0) {
			fn_CancelHeroXC();
		} else {
			int teamID = objKind;
			List<SoldierScript> soldiersOfTeam = playerScript.fn_GetTeamSoldiers(teamID);
			foreach (SoldierScript soldierS in soldiersOfTeam) {
				soldierS.skl_CancelSoldier_XC();
				if (recoverRound>0) StartCoroutine(soldierS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
				else StartCoroutine(soldierS.IE_Shockwave(SoldierScript.ShockColor.Weaken));
			}
		}

		yield return null;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList) {
		bool isHero = false;
		// Each Vector2 holds a target id in x and rounds in y, rounded from floats. Id 0 is the
		// hero, and other ids are looked up among the player's soldiers.
		foreach (Vector2 buffData in buffList) {
			int pickID = Mathf.RoundToInt(buffData.x);
			int wt = Mathf.RoundToInt(buffData.y);
			if (pickID==0) {
				isHero = true;
				playerScript.skl_GetSetHeroXC = true;
				playerScript.skl_GetSetXCRoundNum = wt;
				playerScript.fn_AddBuffer(IconID, playerScript.skl_GetSetXCRoundNum);
			} else if (playerScript.SoldiersSets.ContainsKey(pickID)) {
				playerScript.SoldiersSets[pickID].skl_XinCheng(IconID_Soldier, wt);
			}
		}
		// If no hero entry came back, the hero flag is cleared, so it does not keep a value from
		// before the relogin.
		if (!isHero) playerScript.skl_GetSetHeroXC = false;
	}
}
