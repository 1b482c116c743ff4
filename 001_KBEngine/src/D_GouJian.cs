/*
 * Applies a counted buffer to one of the player's loose soldiers (Team_Index 0), allowing only one
 * soldier per soldierType each round. The hasType list records the types already chosen:
 * fn_SkillOut adds to it, fn_SkillUsed_RoundEnd clears it, relogin rebuilds it, and the highlight
 * pass skips listed types. Later server calls to fn_SkillOut_More either copy HP onto marked
 * soldiers and count down skl_GetSet_WXCD, or clear the mark from dead soldiers.
 */
using System.Collections;
using System.Collections.Generic;

public class D_GouJian : HeroClass.Skill_Base {
	private const int IconID = 3;

	/// <summary>
	/// Soldier types already used this round, stored as ints; it is only read through Contains, so
	/// duplicates do no harm.
	/// </summary>
	private List<int> hasType = new List<int>();

	public override void fn_SkillUsed_RoundStart() {
		// Each round start resets the skill consume that fn_SkillOut sets to 0 after a use.
		playerScript.skl_ResetSkillConsume();
	}


	public override void fn_SkillMode_Reset() {
		// 展示。
		playerScript.fn_ClearAllShow();
		fn_Show_NotWXCD2();
		BackupPickTrans = null;
	}

	private void fn_Show_NotWXCD() {
		for (byte x=0; x<LISTNUM_X; x++) {
			for (byte y=0; y<LISTNUM_Y; y++) {
				SoldierScript soldierS = Blocks[x, y].soldierScript;
				if (soldierS && soldierS.Team_Index==0 && playerScript.fn_TestLimitSoldierLV(soldierS) && soldierS.fn_NotAll_FCTN() && soldierS.skl_WXCDNum_TestEnabel()) {
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}
			}
		}
	}

	// 不要重复兵种。
	private void fn_Show_NotWXCD2() {
		for (byte x=0; x<LISTNUM_X; x++) {
			for (byte y=0; y<LISTNUM_Y; y++) {
				SoldierScript soldierS = Blocks[x, y].soldierScript;
				// A block is offered when its soldier is loose, within the level limit, and passes
				// fn_NotAll_FCTN and skl_WXCDNum_TestEnabel, and when its type is not yet in
				// hasType. E.g. after an MA soldier is chosen, other MA soldiers stay dark until
				// the round ends.
				if (soldierS && soldierS.Team_Index==0 && playerScript.fn_TestLimitSoldierLV(soldierS) && soldierS.fn_NotAll_FCTN() && 
				    !hasType.Contains((int)soldierS.soldierType) && soldierS.skl_WXCDNum_TestEnabel()) {
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}
			}
		}
	}

	public override IEnumerator fn_SkillUsed_RoundEnd() {
		hasType.Clear();
		yield return null;
	}

	public override void fn_SkillMode_Drag() {
		if (Pick_2 != BackupPickTrans) {
			UnityEngine.Debug.Log(PickBlock2_Script.transform.name);
			if (fn_isPicking2HighOrSelect()) {
				// A valid pick shows pick frame 2 and marks only that block SELFSELECT instead of
				// showing a team, because the target is a single soldier.
				playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
				PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
			}
			else {
				playerScript.fn_SetPickFrameShow(0, null);
				fn_SkillMode_Reset();
			}
		}
		BackupPickTrans = Pick_2;
	}

	public override void fn_isSkillUseable() {
		if (fn_isPicking2HighOrSelect()) SEND_SERVER();
		else {
			// The pick frame is hidden before the reset so it does not stay on the last block.
			playerScript.fn_SetPickFrameShow(0, null);
			fn_SkillMode_Reset();
		}
	}
	/// <summary>
	/// Para1 is the soldier's sID, not a team index.
	/// </summary>
	public override void SetParament_Server() { Para1 = PickBlock2_Script.soldierScript.sID; }

	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList) {
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
		// idList[0] is the soldier id, and idList[1] is the count that is both shown on the icon
		// and stored in skl_GetSet_WXCD.
		int sID = (int)idList[0];
		int wxcd = (int)idList[1];
		if (playerScript.SoldiersSets.ContainsKey(sID)) {
			SoldierScript soldierS = playerScript.SoldiersSets[sID];
			soldierS.fn_AddBuffer(IconID, wxcd);
			soldierS.skl_GetSet_WXCD = wxcd;
			StartCoroutine(soldierS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
			playerScript.fn_SetSkillConsume(0);
			// Recording the type here is what keeps other soldiers of the same type out of the
			// highlights until round end.
			hasType.Add((int)soldierS.soldierType);
		}
		yield return null;
	}

	// 交给第2个执行点，没有data，需要把数据处理好。目前是2或者3个执行点。
	public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList) {
		if (skillID==2) { // 按照另一人的血量，设定。
			for (int i=0; i<hpList.Count; i++) {
				Dictionary<string, object> soldiersData = (Dictionary<string, object>)hpList[i];
				int sID = (int)soldiersData["id"];
				int hpValue = (int)soldiersData["hp"];
				if (playerScript.SoldiersSets.ContainsKey(sID)) {
					SoldierScript soldierS = playerScript.SoldiersSets[sID];
					soldierS.fn_UpdateHP(hpValue - soldierS.HitPoint);
					soldierS.fn_SetHP(hpValue);
					// HitPointMax is raised when the copied HP exceeds it; e.g. a max of 10 and an
					// hp of 14 make the max 14.
					if (hpValue > soldierS.HitPointMax) soldierS.HitPointMax = hpValue;
					// Each skillID 2 call lowers the count by one, and at 0 the icon is removed,
					// so a count of 2 lasts through two such calls.
					soldierS.skl_GetSet_WXCD -= 1;
					soldierS.fn_SetBufferNum(IconID, soldierS.skl_GetSet_WXCD);
					if (soldierS.skl_GetSet_WXCD==0) soldierS.fn_RemoveBuffer(IconID);
					StartCoroutine(soldierS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
				}
			}
		} else if (skillID==3) { // idList都是死亡兵的ids。清除buff。
			foreach (int sID in idList) {
				if (playerScript.SoldiersSets.ContainsKey(sID)) {
					SoldierScript soldierS = playerScript.SoldiersSets[sID];
					if (soldierS) {
						soldierS.skl_GetSet_WXCD = 0;
						soldierS.fn_RemoveBuffer(IconID);
					}
				}
			}
		}
		yield return null;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList) {
		foreach (UnityEngine.Vector2 buffData in buffList) {
			// Vector2 x is the soldier id and y is the remaining count, both rounded back to ints.
			int sID = UnityEngine.Mathf.RoundToInt(buffData.x);
			int wxcd = UnityEngine.Mathf.RoundToInt(buffData.y);

			if (playerScript.SoldiersSets.ContainsKey(sID)) {
				SoldierScript soldierS = playerScript.SoldiersSets[sID];
				soldierS.fn_AddBuffer(IconID, wxcd);
				soldierS.skl_GetSet_WXCD = wxcd;
			}
		}
		// hasType is rebuilt from idList, which lists the soldier types already used this round.
		hasType.Clear();
		foreach (int idVal in idList) hasType.Add(idVal);
	}
}
