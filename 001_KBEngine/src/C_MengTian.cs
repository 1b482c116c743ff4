/*
 * Targets one of the opponent's teams. While dragging, opponent blocks that hold eligible team
 * soldiers are highlighted, and the hovered team is shown as selected. On release, a valid pick
 * sends the team index to the server. The server's reply then applies a WT value to every soldier
 * of that team with a weaken shockwave. Reset redraws the highlights and clears BackupPickTrans,
 * so the next drag repaints.
 */
using System.Collections;
using System.Collections.Generic;

public class C_MengTian : HeroClass.Skill_Base {
	public override void fn_SkillMode_Reset() {
		// 展示。
		playerScript.fn_ClearAllShow();
		fn_ShowTeams_HuanBing();
		BackupPickTrans = null;
	}

	private void fn_ShowTeams_HuanBing() {
		for (byte x=0; x<LISTNUM_X; x++) {
			for (byte y=0; y<LISTNUM_Y; y++) {
				SoldierScript soldierS = oppBlocks[x, y].soldierScript;
				// A block is offered only if it holds a soldier in a team (Team_Index above 0)
				// that is within the player's level limit, not under skl_JianAi and not hidden.
				// Only the opponent's blocks are scanned, never the player's own.
				if (soldierS && soldierS.Team_Index>0 && playerScript.fn_TestLimitSoldierLV(soldierS) && !soldierS.skl_JianAi_TestEnabel() && soldierS.skl_NotHidden()) {
					oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}
			}
		}
	}

	public override void fn_SkillMode_Drag() {
		// Repainting only when the hovered block changes avoids clearing and redrawing the board
		// on every drag frame.
		if (Pick_2 != BackupPickTrans) {
			if (fn_isPicking2HighOrSelect()) {
				fn_SkillMode_Reset();
				playerScript.oppScript.fn_SelectedTeamShow(PickBlock2_Script);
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
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
		// idList carries the target team at index 0 and the WT value at index 1, and the team is
		// looked up on the opponent's side.
		int tarTeamID = (int)idList[0];
		int wtID = (int)idList[1];
		foreach (SoldierScript soldierS in playerScript.oppScript.fn_GetTeamSoldiers(tarTeamID)) {
			soldierS.fn_SetWT(wtID, true);
			StartCoroutine(soldierS.IE_Shockwave(SoldierScript.ShockColor.Weaken));
		}
		yield return null;
	}
}
