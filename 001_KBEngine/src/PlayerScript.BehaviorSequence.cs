/*
 * Runs this player's queue of battle actions (soldier moves, swaps, team moves, attacks, skills,
 * calls for help) one at a time. fn_AddBehavior appends entries and fn_RunBehavior takes them off
 * the front, sending each to its own coroutine. Those coroutines rely on server results that
 * arrive separately and are stored by oID in dictionaries such as WD_OperateResultList,
 * WD_TeamWaitTime and WD_FroutOrder_AverageHP. Each Wait_* coroutine checks every frame until its
 * oID entry exists, shows an error text once per second while waiting, and stops if a relogin has
 * started. Once the entry is there, it applies the entry and removes it, so each result is used
 * once.
 */
using System;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public partial class PlayerScript : MonoBehaviour {
	/// <summary>
	/// Waits for WD_BattleSupplySoldiers to be filled elsewhere, then adds those soldiers. The
	/// error text repeats once per second because delay resets, so a 3.5 s wait shows it three
	/// times. If a relogin starts, it exits without adding anything.
	/// </summary>
	public IEnumerator IE_WaitSupplySoldiers() {
		Debug.Log (AVATAR.avatarName + "  回合补兵");
		shell_ShowSmallText ("Supply", 0);
		float delay = 0;

		while (WD_BattleSupplySoldiers == null) {
			if (UI.inst.startRelogin) {
				yield break;
			}
			delay += Time.deltaTime;
			if (delay >= 1f) {
				MainScript.fn_ShowErrorText (true, "BB", 0);
				Debug.Log (AVATAR.avatarName + "  还没收到回合前补兵数据");
				delay = 0;
			}

			yield return null;
		}
		MainScript.fn_ShowErrorText (false, "");
		yield return StartCoroutine (IE_AddRandomSoldier(WD_BattleSupplySoldiers));
		// Cleared after use so the next supply round waits for fresh data instead of replaying
		// this one.
		WD_BattleSupplySoldiers = null;
	}
	/// <summary>
	/// Plays the popup in three phases. It fades in over 0.25 s while rising from 450 to 430,
	/// drifts to 420 over 1.2 s, then fades out over 0.25 s to 400. Invert mirrors y for player 1,
	/// so there it runs from -450 to -400.
	/// </summary>
	IEnumerator Sub_ShowSmallText(string showStr) {
		UI.fn_SetExtText (Text_SupplySoldiers.Find ("Text_SkillName/SkillName"), showStr, "", "", "", "");
		int Invert = fn_isPlayer1 () ? -1 : 1;
		CanvasGroup cg = Text_SupplySoldiers.GetComponent<CanvasGroup> ();
		cg.alpha = 0;
		Text_SupplySoldiers.gameObject.SetActive (true);
		float delay = 0;
		while (delay < 1f) {
			// Clamp01 lets delay land exactly on 1, which ends the loop with alpha at full.
			delay = Mathf.Clamp01 (delay + Time.deltaTime * 4);
			cg.alpha = delay;
			Text_SupplySoldiers.anchoredPosition = new Vector2 (0, Mathf.Lerp (450, 430, delay) * Invert);
			yield return null;
		}
		delay = 0;
		while (delay < 1f) {
			delay = Mathf.Clamp01 (delay + Time.deltaTime / 1.2f);
			Text_SupplySoldiers.anchoredPosition = new Vector2 (0, Mathf.Lerp (430, 420, delay) * Invert);
			yield return null;
		}
		delay = 0;
		while (delay < 1f) {
			delay = Mathf.Clamp01 (delay + Time.deltaTime * 4);
			cg.alpha = 1 - delay;
			Text_SupplySoldiers.anchoredPosition = new Vector2 (0, Mathf.Lerp (420, 400, delay) * Invert);
			yield return null;
		}
		Text_SupplySoldiers.gameObject.SetActive (false);
	}
	/// <summary>
	/// Each entry is a two-element list [Name, data]. A runner starts only when none is active;
	/// entries added during a run are picked up by the running loop, which checks Count again on
	/// every pass. The hero-specific log casts NewBehavior to List&lt;object&gt;.
	/// </summary>
	public void fn_AddBehavior(string Name, object NewBehavior) {
		Debug.Log ("AddBehavior:" + Name + "  isLoopBehavior:" + isLoopBehavior);
		if (playerHero == PlayerHero.白起 && UsingRenTu) {
			UI.inst.AddTestText ("白起AddBehavior：" + Name + "  OID:" + ((List<object>)NewBehavior) [0]);
		}
		List<object> behavList = new List<object> ();
		behavList.Add (Name);
		behavList.Add (NewBehavior);
		this.WD_BehaviorSequence.Add (behavList);
		if (!isLoopBehavior) {
			StartCoroutine (fn_RunBehavior ());
		}
	}
	IEnumerator fn_RunBehavior() {
		// Set before any yield, so fn_AddBehavior calls made during the waits below cannot start a
		// second runner.
		isLoopBehavior = true;
		// Key -1 holds the pre-attack automatic result (see fn_AddOperateResult). The queue waits
		// until Wait_CheckNewTeamData(-1) has consumed and removed it.
		while (WD_OperateResultList.ContainsKey (-1)) {
			yield return null;
		}
		while (UI.inst.isReloginSetting) {
			yield return null;
		}
		if (HitPoint <= 0) {    // 因为重连会使得英雄溅射被多处理，如果已经被溅射处理则不方便，这种情况逃过处理返回
			yield break;
		}
		int oID = 0;
		bool UseSequenceWait = true;
		// On WebGL the random pauses between behaviors are skipped.
		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			UseSequenceWait = false;
		}
		Debug.Log ("执行序列fn_RunBehavior - isReloginSetting  " + UI.inst.isReloginSetting + "  BehaviorCount:" + WD_BehaviorSequence.Count);
		while (WD_BehaviorSequence.Count > 0) {
			TalkScript.fn_StartCheckTalkWait (false);
			ComboNum = -1;
			List<object> behavData = (List<object>)WD_BehaviorSequence [0];
			List<object> Data = (List<object>)behavData [1];
			int AIStatus = (int)AVATAR.getDefinedProperty ("AIStatus");
			string curBehav = behavData [0].ToString ();
			if (UseSequenceWait) {
				// Random.Range with ints excludes the max, so this gives 50..150, a pause of 0.5
				// to 1.5 s. The pause applies to every opponent behavior, and to this player's
				// behaviors other than StartAttack while AIStatus is above 0.
				if (!AVATAR.isPlayer () || (AVATAR.isPlayer () && AIStatus > 0 && curBehav != "StartAttack")) { //AIStatus波次剩余数大于0时收到只会是该波次对战数据，否则收到可能是新波次数据 或 玩家行为数据
					float delayTime = UnityEngine.Random.Range (50, 151) / 100f;
					yield return new WaitForSeconds (delayTime);
				}
			}
			// Sets oID and whether an AP sync must be awaited. CallForHelp takes Data[0]. A skill
			// takes Data[0] only when Data[1] is 1 and otherwise keeps the previous oID. Every
			// other behavior takes Data[0] and starts Wait_SyncHeroAp alongside it, except this
			// player's own StartAttack while AIStatus is 0 or less.
			bool isMustWaitSyncAP = false;
			if (curBehav != "CallForHelp") {
				if (curBehav != "UseSkill" && curBehav != "OppUseSkill") {
					oID = (int)Data [0];
					if (curBehav != "StartAttack" || (curBehav == "StartAttack" && (!AVATAR.isPlayer () || AIStatus > 0))) {
						isMustWaitSyncAP = true;
						StartCoroutine (Wait_SyncHeroAp (oID));
					}
				} else {
					if ((int)Data [1] == 1) {
						oID = (int)Data [0];
					}
				}
			} else {
				oID = (int)Data [0];
			}

			// Every case except OppUseSkill waits for its coroutine to finish before the queue
			// moves on. Unknown names do nothing but are still removed below.
			switch (curBehav) {
			case "SoldierMove":		//移动行军
				Debug.Log (">>序列移动：  oID:" + (int)Data [0] + "  sID:" + (int)Data [1] + "  area:" + (int)Data [2] + "  pID:" + (int)Data [3]);
				yield return StartCoroutine (this.onSoldierMove ((int)Data [0], (int)Data [1], (int)Data [2], (int)Data [3]));
				break;
			case "SoldiersWarp":		// 位置交换
				Debug.Log (">>序列交换：  oID:" + (int)Data [0] + "  sID1:" + (int)Data [1] + "  sID2:" + (int)Data [2]);
				yield return StartCoroutine (this.onSoldiersWarp ((int)Data [0], (int)Data [1], (int)Data [2]));
				break;
			case "TeamMove":		//移队
				Debug.Log (">>序列移队：  oID:" + (int)Data [0] + "  tID:" + (int)Data [1] + "  oPos:" + (int)Data [2]);
				yield return StartCoroutine (this.onTeamMove ((int)Data [0], (int)Data [1], (int)Data [2]));
				break;
			case "StartAttack":		// 攻击
				Debug.Log (">>序列出击：  oID:" + (int)Data [0] + "  tID:" + (int)Data [1] + "  pPos:" + (int)Data [2] + "  dPos:" + (int)Data [3]);
				yield return StartCoroutine (this.onTeamAttack ((int)Data [0], (int)Data [1], (int)Data [2], (int)Data [3], (Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>>)Data [4]));
				break;
			case "MoveHero":		//英雄位移
				Debug.Log (">>序列移将：  oID:" + (int)Data [0] + "  oPos:" + (int)Data [1]);
				yield return StartCoroutine (this.fn_MoveHero ((int)Data [0], (int)Data [1], false));
				break;
			case "UseSkill":		//英雄用技能
				Debug.Log (">>序列技能：  oID:" + (int)Data [0] + "  SkillID:" + (int)Data [1]);
				yield return StartCoroutine (IE_UseSkill(Data));
				break;
			case "OppUseSkill":		// 对手用技能
				Debug.Log (">>序列技能：  oID:" + (int)Data [0] + "  SkillID:" + (int)Data [1] + "  Date:" + ((Dictionary<int, int>)Data [2]).Count);
				this.fn_OppUseSkill ((int)Data [0], (Dictionary<int, int>)Data [2]);
				break;
			case "CallForHelp":		// 援军补兵
				Debug.Log (">>呼救：  oID:" + (int)Data [0] + "  List:" + ((List<object>)Data [1]).Count);
				yield return StartCoroutine (IE_CallForHelp ((int)Data [0], (List<object>)Data[1]));
				break;
			default:
				break;
			}
			yield return StartCoroutine (MainScript.Wait_HandZoomTime ());

			// Ends the AP sync started above for the same oID, so each start is matched by one
			// removal.
			if (isMustWaitSyncAP) {
				yield return StartCoroutine (Wait_RemoveSyncHeroAp (oID));
			}
			// The head is removed only after it has run, so it stays at index 0 while running and
			// Count stays above 0 for the loop. The check guards against the list being emptied
			// during the yields.
			if (this.WD_BehaviorSequence.Count > 0) {
				this.WD_BehaviorSequence.RemoveAt (0);
			}
		}

		// From here oID holds the value set by the last behavior processed.
		isLoopBehavior = false;
		int AIStatus2 = (int)AVATAR.getDefinedProperty ("AIStatus");
		Debug.Log (AVATAR.avatarName + "  AIStatus:" + AIStatus2 + "  oID:" + oID);
		// For the non-player1 side with AIStatus above 0, it waits until AIStatus reaches oID and
		// records backOID. It then pauses 0.5 to 1.0 s (Range 50..100) and ends the round only if
		// it is still this avatar's round, since the round can change while waiting.
		if (!fn_isPlayer1 () && AIStatus2 > 0) {
			while (AIStatus2 < oID) {
				yield return null;
				AIStatus2 = (int)AVATAR.getDefinedProperty ("AIStatus");
			}
			backOID = oID;
			float delayTime1 = UnityEngine.Random.Range (50, 101) / 100f;
			if (AIStatus2 > 0) {
				yield return new WaitForSeconds (delayTime1);
			}

			if (AVATAR.isSelfRound && AIStatus2 > 0 && AIStatus2 >= oID) {			// 执行成功可能会导致 AVATAR 改变， Avatar不同客户端会有延迟，所以检查是否还是自己的回合
				MainScript.fn_RoundEnd ();
			}
		}
	}

	/// <summary>
	/// 收到行动值结算序列（包含伤害值结算与距离拉进行动、兵力值结算距离拉进）
	/// </summary>
	public void fn_AddOperateResult (int oID, Dictionary<int, Dictionary<string, int>> NewData) {
		// Only negative oIDs replace an existing entry. Adding a non-negative oID that is already
		// present makes Dictionary.Add throw ArgumentException.
		if (oID < 0 && WD_OperateResultList.ContainsKey (oID)) {		//清除攻击前自动操作
			WD_OperateResultList.Remove (oID);
		}
		WD_OperateResultList.Add (oID, NewData);
	}
	/// <summary>
	/// Same replacement rule as fn_AddOperateResult. WD_AddHpJuSID is overwritten with the latest
	/// list, which fn_CheckAddHpJu later consumes.
	/// </summary>
	public void fn_AddTeamTimeResult (int oID, List<object> TeamWaitTime, List<object> AddHpJu) {
		if (oID < 0 && WD_TeamWaitTime.ContainsKey (oID)) {		//清除攻击前自动操作
			WD_TeamWaitTime.Remove (oID);
		}
		WD_TeamWaitTime.Add (oID, TeamWaitTime);
		WD_AddHpJuSID = AddHpJu;
	}

	/// <summary>
	/// 执行行动值结算
	/// </summary>
	/// <param name="oID">O I.</param>
	public void Exe_CheckNewTeam (int oID) {
		// Returns at once; the team order is applied later by the started coroutine, whenever its
		// data arrives.
		Debug.Log (AVATAR.avatarName + "  执行排序：" + oID);
		StartCoroutine (Wait_CheckNewTeamData (oID));
	}
	/// <summary>
	/// After the data arrives it runs fn_TeamOrder_Entry, which can still read the entry. It
	/// removes the entry only afterwards, and that removal of key -1 is what releases the queue
	/// runner's first wait. A pending Wait_SyncHeroFc runs only if WD_SyncHeroFc has this oID.
	/// ErrorCheck_BlocksResult skips negative oIDs.
	/// </summary>
	public IEnumerator Wait_CheckNewTeamData (int oID) {
		float delay = 0;
		while (!WD_OperateResultList.ContainsKey (oID)) {
			if (UI.inst.startRelogin) {
				yield break;
			}
			delay += Time.deltaTime;
			if (delay >= 1f) {
				MainScript.fn_ShowErrorText (true, "PB", oID);
				Debug.Log ("还没收到排兵数据 - oID: "+ oID);
				delay = 0;
			}
			yield return null;
		}
		MainScript.fn_ShowErrorText (false, "");
		Debug.Log (AVATAR.avatarName + "  开始进入排序 oID:" + oID);
		yield return StartCoroutine (fn_TeamOrder_Entry (oID));
		WD_OperateResultList.Remove (oID);
		if (WD_SyncHeroFc.ContainsKey (oID)) {		// 针对是否士气耗尽，在本地验证与服务器判定之间细微差别， 服务器判定时通知
			StartCoroutine (Wait_SyncHeroFc (oID));
		}
		if (oID > -1) {
			ErrorCheck_BlocksResult (oID);
		}
	}
	public IEnumerator Wait_ChangeTeamWaitTimeData (int oID) {
		float delay = 0;
		while (!WD_TeamWaitTime.ContainsKey (oID)) {
			if (UI.inst.startRelogin) {
				yield break;
			}
			delay += Time.deltaTime;
			if (delay >= 1f) {
				MainScript.fn_ShowErrorText (true, "WT", oID);
				Debug.Log (AVATAR.avatarName + "  还没收到延迟小队回合数据 - oID: "+ oID);
				delay = 0;
			}
			yield return null;
		}
		MainScript.fn_ShowErrorText (false, "");
		// The entry is read before Remove, which follows only after the whole wait-time animation
		// has finished.
		yield return StartCoroutine (IE_ChangeTeamWaitTimes (WD_TeamWaitTime [oID]));
		WD_TeamWaitTime.Remove (oID);
	}
	/// <summary>
	/// Each listed soldier still in SoldiersSets gets fn_UpdateHP(1); IDs no longer present are
	/// skipped. The list is cleared so the same bonus never applies twice.
	/// </summary>
	void fn_CheckAddHpJu() {
		foreach (int i in WD_AddHpJuSID) {
			if (SoldiersSets.ContainsKey (i)) {
				SoldiersSets [i].fn_UpdateHP (1);
			}
		}
		WD_AddHpJuSID.Clear ();
	}

	/// <summary>
	/// 行军移动
	/// </summary>
	/// <param name="sID">士兵ID.</param>
	/// <param name="destArea">目标兵种所处区域</param>
	/// <param name="pID">目标位置座位ID.</param>
	IEnumerator onSoldierMove (int oID, int sID, int destArea, int pID) {
		Debug.Log ("onSoldierMove  oID:" + oID + "  sID:" + sID + "  destArea:" + destArea + "  pID:" + pID + "  ContainsKey:" + SoldiersSets.ContainsKey (sID));
		// If the soldier is gone, everything is skipped, including the wait for this oID's team
		// data.
		if (SoldiersSets.ContainsKey (sID)) {		// AI 设置的小兵可能死了
			SoldierScript CurSoldier = SoldiersSets [sID];

			bool isMoveBarrack = false;
			// A soldier moving out of a barrack block is tracked so the spare button can be
			// re-enabled once the barrack is empty.
			if (CurSoldier.transform.parent.CompareTag ("BarrackBlock")) {
				CurSoldier.fn_SetSoldierText (true, "HP");
				isMoveBarrack = true;
			}

			CoordXY coordXY = GetXY (pID);
			// For the side that is not the local player, the hand pointer plays first and its zoom
			// time is awaited before the soldier moves.
			if (!AVATAR.isPlayer ()) {
				StartCoroutine (MainScript.IE_HandMotion (CurSoldier.transform.parent.position, Blocks [coordXY.x, coordXY.y].transform.position));
				yield return StartCoroutine (MainScript.Wait_HandZoomTime ());
			}
			yield return StartCoroutine (CurSoldier.fn_MoveTo (Blocks [coordXY.x, coordXY.y]));
			// The board is reordered only after the move finishes, once the server order data for
			// oID has arrived.
			yield return StartCoroutine (Wait_CheckNewTeamData (oID));

			if (isMoveBarrack && fn_GetBarrackSoldiersCount () == 0) {
				fn_ActiveBarrackSpareBtn (true);
			}
		}
	}
	/// <summary>
	/// 两个小兵交换位置
	/// </summary>
	/// <param name="sID1">小兵1ID.</param>
	/// <param name="sID2">小兵2ID.</param>
	IEnumerator onSoldiersWarp (int oID, int sID1, int sID2) {
		// Both soldiers must still exist. Their current blocks are read before either moves, so
		// each one goes to the other's old block.
		if (SoldiersSets.ContainsKey (sID1) && SoldiersSets.ContainsKey (sID2)) {
			BlockScript Dest1 = SoldiersSets [sID1].transform.parent.GetComponent<BlockScript> ();
			BlockScript Dest2 = SoldiersSets [sID2].transform.parent.GetComponent<BlockScript> ();
			if (!AVATAR.isPlayer ()) {
				StartCoroutine (MainScript.IE_HandMotion (Dest1.transform.position, Dest2.transform.position));
				yield return StartCoroutine (MainScript.Wait_HandZoomTime ());
			}
			// The first move runs alongside the second; only the second is awaited before the team
			// order data.
			StartCoroutine (SoldiersSets [sID1].fn_MoveTo (Dest2));
			yield return StartCoroutine (SoldiersSets [sID2].fn_MoveTo (Dest1));
			yield return StartCoroutine (Wait_CheckNewTeamData (oID));
		}
	}
	void Sub_Lao_ForAI (int teamID) {
		// The HP reduction check runs only while AIStatus is above 0.
		if ((int)AVATAR.getDefinedProperty ("AIStatus") > 0) {
			Check_DecHp_Lao (teamID);
		}
	}
	// 移队
	IEnumerator onTeamMove (int oID, int teamID, int offsetValue) {
		// If no block holds the team, nothing happens, including the data waits. Otherwise the
		// destination is the current block's position ID plus offsetValue, mapped back to
		// coordinates by GetXY.
		BlockScript CurBlock = fn_GetTeamBlock (teamID);
		if (CurBlock) {
			Check_BreakPromise_XC (CurBlock);
			CoordXY destXY = GetXY (GetID (CurBlock.Coord_X, CurBlock.Coord_Y) + offsetValue);
			BlockScript DestBlock = Blocks [destXY.x, destXY.y];

			if (!AVATAR.isPlayer ()) {
				StartCoroutine (MainScript.IE_HandMotion (CurBlock.transform.position, DestBlock.transform.position));
				yield return StartCoroutine (MainScript.Wait_HandZoomTime ());
			}
			// The order is fixed: team move, then the wait-time changes for oID, then the team
			// order for oID.
			yield return StartCoroutine (fn_TeamMove (CurBlock, DestBlock));
			yield return StartCoroutine (Wait_ChangeTeamWaitTimeData (oID));
			yield return StartCoroutine (Wait_CheckNewTeamData(oID));
		}
	}
	// 进攻
	IEnumerator onTeamAttack (int oID, int teamID, int pickID, int dPosID, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList) {
		// Records the oID of the attack in progress in skl_AttackOID before anything yields.
		skl_AttackOID = oID;
		CoordXY coordXY = GetXY (pickID);
		BlockScript CurBlock = Blocks [coordXY.x, coordXY.y];
		Debug.Log ("-----------------onTeamAttack-------------------  CurBlock:" + CurBlock);
		if (CurBlock) {
			yield return null;
			#region 出击动画表现
			SoldierScript.SoldierType CheckType = CurBlock.soldierScript.soldierType;
			CoordXY DestCoordXY = GetXY (dPosID);
			BlockScript DestBlock = oppBlocks [DestCoordXY.x, DestCoordXY.y];
			if (CheckType == SoldierScript.SoldierType.MA) {
				// For MA soldiers only the second coordinate is wrapped by Ma_JumpGap; for example
				// y 4 with a gap of 3 becomes 1.
				DestBlock = oppBlocks [DestCoordXY.x, DestCoordXY.y % CurBlock.soldierScript.Ma_JumpGap];	// 将骑兵进攻目标重定向
				fn_ShowMaAttackBlock (DestBlock, CurBlock.soldierScript.Ma_JumpGap);
			}

			if (!AVATAR.isPlayer ()) {
				// Without the battle camera, the hand motion runs alongside and only the zoom time
				// is awaited; with it, the whole motion is awaited.
				if (MainScript.isShowBattleCamera == false) {
					StartCoroutine (MainScript.IE_HandMotion (CurBlock.transform.position, DestBlock.transform.position));
					yield return StartCoroutine (MainScript.Wait_HandZoomTime ());
				} else {
					yield return StartCoroutine (MainScript.IE_HandMotion (CurBlock.transform.position, DestBlock.transform.position));
				}
			}
			Debug.Log ("开打了");
			IE_TeamAttacking = Sub_TeamAttacking (CurBlock, DestBlock, FightList);
			yield return StartCoroutine (IE_TeamAttacking);
			Debug.Log ("onTeamAttack完成：" + Time.time);
			if (CheckType == SoldierScript.SoldierType.MA) {
				fn_ClearBlocksShow (2);
			}
			#endregion
			#region 行动条拉进
			bool isFarSoldier = false;
			Debug.Log ("isShowBattleCamera:" + MainScript.isShowBattleCamera + "  CheckType:" + CheckType);
			// Only GONG and PAO attacks wait here for the wait-time changes of this oID.
			if (CheckType == SoldierScript.SoldierType.GONG || CheckType == SoldierScript.SoldierType.PAO) {				// 表现机制原因，弓箭兵、投石车攻击的弹道飞行时间比较长，且镜头会拉近
				isFarSoldier = true;
				yield return StartCoroutine (Wait_ChangeTeamWaitTimeData (oID));		//拉近行动条距离，有可能会有2-3个拉进
			}
			if (MainScript.isShowBattleCamera) {
				yield return StartCoroutine (IE_WaitReview (isFarSoldier));			//结束弓弩兵的镜头拉近
			}
			#endregion
			// The order after the hit is HP sync, opponent front reorder (addForce 1), Pw sync,
			// then fn_AttackAfter.
			yield return StartCoroutine (Wait_SyncHeroHp (oID));

			yield return StartCoroutine(oppScript.Wait_FroutOrder_AverageHP (oID, 1));	//平摊血量，整队前移，将队只剩下一名没击杀及弹射

			yield return StartCoroutine (Wait_SyncHeroPw (oID));
			fn_AttackAfter ();

			Debug.Log("执行士气攻击  ForceValue：" + ForceValue + "  isHasForceAbility:" + isHasForceAbility);
			int fcOID = AVATAR.fcOID;
			// The force attack fires only when ForceValue equals Force_Max exactly. It then syncs
			// HP and Fc for AVATAR.fcOID, read before the animation, not for the attack's oID.
			if (isHasForceAbility && ForceValue == Force_Max) {
				yield return IE_ForceHero (0.6f);
				Debug.Log (">fcOID:" + fcOID);
				yield return StartCoroutine (Wait_SyncHeroHp (fcOID));		// 必须等待，因为战斗能力线程是后发，还有个预输入缓冲
				yield return StartCoroutine (Wait_SyncHeroFc (fcOID));
				yield return new WaitForSeconds(0.4f);
			}
			// The opponent's after-attack skills resolve before this player's, and the board
			// reorder for oID comes last.
			yield return StartCoroutine (oppScript.SkillScript.fn_AttackAffter_Skill (oID));	// 对手攻击后特殊结果，如：命札反弹
			yield return StartCoroutine (SkillScript.fn_AttackAffter_Skill ());
			yield return StartCoroutine (Wait_CheckNewTeamData (oID));

			if (spaceType == 4 && !fn_isPlayer1 () && ActionPoints == 0) {
				TutorialBattle.self.fn_ShowNoviceResult ();			// 显示新手引导 "下节待续"
			}
			// Set only when the attacking block existed; a missing block leaves isAttackDone
			// unchanged.
			isAttackDone = true;
		}
	}
	/// <summary>
	/// Awaits the fly point, then starts the wave without awaiting it. After delay seconds it plays
	/// the sound, awaits the opponent's beat-back, waits 0.1 s, and starts the opponent's position
	/// reset without awaiting it.
	/// </summary>
	public IEnumerator IE_ForceHero(float delay) {
		yield return StartCoroutine (MainScript.IE_ShowForceFlyPoint (this));
		fn_SetAnimState (AnimState.InvertAttack);
		Debug.Log (AVATAR.avatarName + "  准备发波");
		StartCoroutine (MainScript.IE_StartForceWave (this));
		yield return new WaitForSeconds (delay);
		MainScript.fn_PlayGlobalSound (MainScript.Sound_SkillYin);
		yield return StartCoroutine (oppScript.IE_HeroBeatBack ());
		yield return new WaitForSeconds (0.1f);
		StartCoroutine (oppScript.IE_ResetOppPos ());
	}
	IEnumerator IE_WaitReview(bool isFarSoldier) {
		// Ranged attacks keep the close-up camera 0.5 s instead of 0.3 s before
		// fn_BattleView(false).
		float delayTime = isFarSoldier ? 0.5f : 0.3f;
		yield return new WaitForSeconds (delayTime);
		fn_BattleView (false);
	}
	IEnumerator IE_CallForHelp(int oID, List<object> SoldierList) {
		shell_ShowSmallText ("CallHelp", 0);
		// The order is HP sync, then soldier additions, then the team order for oID; the max-HP
		// update follows.
		yield return StartCoroutine (Wait_SyncHeroHp (oID));
		yield return StartCoroutine (IE_AddRandomSoldier (SoldierList));
		yield return StartCoroutine (Wait_CheckNewTeamData (oID));
		Debug.Log ("----------IE_CallForHelp-------------");
		// Buttons and block highlights are refreshed only when this is the local player on the
		// player1 side.
		if (AVATAR.isPlayer () && fn_isPlayer1 ()) {
			fn_CheckActiveAll ();
		}
		fn_SetHeroHpMax ();
		StartCoroutine (IE_ZoomMaxHPNum ());
	}
	/// <summary>
	/// 整理所有操作 - 按钮可用、方块聚焦显示
	/// </summary>
	public void fn_CheckActiveAll() {		// 这个方法会判断当前是否轮换、能否排兵
		// An exception in any step is logged through AddTestText_Error, and the steps after it are
		// skipped.
		try {
			fn_CheckActiveOn ();
			fn_CheckAllBlocksShow ();
			fn_CheckSkillButtonable ();
		} catch (Exception e) {
			UI.inst.AddTestText_Error (e);
		}
	}
	/// <summary>
	/// Unlike Wait_FroutOrder_AverageHP, this shows no error text and leaves the entry in place. It
	/// only hides CurSoldierID if its new HP in list [0] is 0, and stops at the first match.
	/// </summary>
	public IEnumerator Wait_CheckPreDestroy(int oID, int CurSoldierID) {
		float delay = 0f;
		while (!WD_FroutOrder_AverageHP.ContainsKey (oID)) {
			if (UI.inst.startRelogin) {
				yield break;
			}
			delay += Time.deltaTime;
			if (delay >= 1f) {
				Debug.Log (AVATAR.avatarName + "  还没收到检查HP销毁数据");
				delay = 0;
			}
			yield return null;
		}
		foreach (var i in WD_FroutOrder_AverageHP [oID] [0]) {
			if (i.Key == CurSoldierID && i.Value == 0) {
				SoldiersSets [i.Key].gameObject.SetActive (false);
				break;
			}
		}
	}
	/// <summary>
	/// 收到前排受击兵力排序与平移血量序列和向前移动序列
	/// </summary>
	public IEnumerator Wait_FroutOrder_AverageHP (int oID, int addForce = 0) {
		Debug.Log (AVATAR.avatarName + "  受击排序与平均血量 - oID:" + oID);
		float delay = 0f;
		// 防御小队收到结算AverageHP结算排序数据
		while (!WD_FroutOrder_AverageHP.ContainsKey (oID)) {
			if (UI.inst.startRelogin) {
				yield break;
			}
			delay += Time.deltaTime;
			if (delay >= 1f) {
				MainScript.fn_ShowErrorText (true, "PJ", oID);
				Debug.Log (AVATAR.avatarName + "  还没收到平均HP数据 oID:" + oID);
				delay = 0;
			}
			yield return null;
		}
		MainScript.fn_ShowErrorText (false, "");

		if (WD_FroutOrder_AverageHP [oID] [0].Count > 0) {
			// The single frame of delay must stay.
			yield return null;		// 不能删掉，可能伤害与排兵数据是同时收到的，当前线程点击结算按钮最快时就获得不到 AverageHpList 内容
			fn_AverageHP_Destroy (WD_FroutOrder_AverageHP [oID] [0], addForce);
		}
		if (WD_FroutOrder_AverageHP [oID] [1].Count > 0) {
			Debug.Log (AVATAR.avatarName + "  向前移动数：" + WD_FroutOrder_AverageHP[oID][1].Count);
			yield return StartCoroutine (fn_FroutOrder (WD_FroutOrder_AverageHP [oID] [1]));
		}

		WD_FroutOrder_AverageHP.Remove (oID);
		Debug.Log ("成功移除FroutOrder_AverageHP的oID：" + oID + "  ContainsKey:" + WD_FroutOrder_AverageHP.ContainsKey (oID));
	}
	/// <summary>
	/// 结算发血量
	/// </summary>
	/// <param name="HpDataList">Hp data list.</param>
	void fn_AverageHP_Destroy (Dictionary<int, int> HpDataList, int addForce) {
		Debug.Log (AVATAR.avatarName + "  开始平均血量或销毁小队：");
		Dictionary<int, List<Transform>> CarryList = new Dictionary<int, List<Transform>> ();
		foreach (var item in HpDataList) {
			if (SoldiersSets.ContainsKey (item.Key)) {
				SoldierScript CurSoldier = SoldiersSets [item.Key];
				int dealHp = item.Value;
				if (dealHp != 0) {
					if (CurSoldier != null) {
						CurSoldier.fn_UpdateHP (dealHp - CurSoldier.HitPoint, Localization.Get("IDS_BATTLE_Regroup"));
						if (!CarryList.ContainsKey (CurSoldier.Team_Index)) {
							CarryList.Add (CurSoldier.Team_Index, new List<Transform> ());
							CarryList [CurSoldier.Team_Index].Add (CurSoldier.transform);
						} else {
							CarryList [CurSoldier.Team_Index].Add (CurSoldier.transform);
						}
					}
				} else {
					CurSoldier.fn_DestroySelf (SoldierScript.PowerAddTo.Both, addForce);
				}
			}
		}
		foreach (var item in CarryList) {
			StartCoroutine (fn_AverageHpMove (item.Value));
		}
	}
	/// <summary>
	/// 受击平摊血量整排移动
	/// </summary>
	/// <param name="Soldiers">Soldiers.</param>
	IEnumerator fn_AverageHpMove(List<Transform> Soldiers) {
		// Copies start at Soldiers[0] and head for each soldier's position from last to first,
		// 0.15 s apart. With 3 soldiers, copies head to indexes 2, 1 and 0 at 0, 0.15 and 0.3 s.
		int lastIndex = Soldiers.Count - 1;
		for (int i = lastIndex; i >= 0; i--) {
			StartCoroutine (fn_SubSoldierMove (Soldiers [0], Soldiers [i].position, 6));
			yield return new WaitForSeconds(0.15f);
		}
	}
	/// <summary>
	/// 士兵位移- 不会影响原士兵的父类方块索引
	/// </summary>
	/// <param name="DestPos">Destination position.</param>
	/// <param name="AlignDir">If set to <c>true</c> align dir.</param>
	public IEnumerator fn_SubSoldierMove (Transform LastSoldier, Vector3 DestPos, float Speed, bool AlignDir = false) {
		// Moves a clone of child 1, so LastSoldier needs at least two children and the original
		// never moves. The clone is registered with fn_AddToClearObject, walks at Speed units per
		// second until within 0.2 of DestPos, and is then destroyed.
		Transform preChild0 = LastSoldier.GetChild (1);
		Quaternion DestRot = AlignDir ? Quaternion.LookRotation (preChild0.position - DestPos) * Quaternion.AngleAxis (90, new Vector3 (-1, 0, 0)) : preChild0.rotation;
		Transform SubSoldier = Instantiate (preChild0, preChild0.position, DestRot);
		MainScript.fn_AddToClearObject (SubSoldier);
		SubSoldier.GetComponent<Animator> ().SetInteger ("State", 1);			// 修改动画状态
		while (Mathf.Abs(Vector3.Distance (SubSoldier.position, DestPos)) > 0.2f) {
			SubSoldier.position = Vector3.MoveTowards (SubSoldier.position, DestPos, Time.deltaTime * Speed);		//测试时 3 速度可以看清楚别留下移动笔记
			yield return null;
		}
		Destroy (SubSoldier.gameObject);
	}
	/// <summary>
	/// 向前排序一步
	/// </summary>
	IEnumerator fn_FroutOrder (Dictionary<int, int> MovePosList) {
		Debug.Log("敌方排序量：" + MovePosList.Count);
		float LongestDistance = 0;
		SoldierScript FarSoldier = null;
		// All moves start at once; fn_GetLongestDistance tracks through its ref parameters which
		// soldier has the longest trip.
		foreach (var item in MovePosList) {		//字典的ID是兵力ID，需要以兵力ID判断有没死，以排兵ID判断去向
			if (SoldiersSets.ContainsKey (item.Key)) {
				SoldierScript CurSoldier = SoldiersSets[item.Key];
				BlockScript CurBlock = CurSoldier.transform.parent.GetComponent<BlockScript> ();
				if (CurBlock) {
					CoordXY coordXY = GetXY (item.Value);
					fn_GetLongestDistance (CurBlock.Coord_X, CurBlock.Coord_Y, coordXY.x, coordXY.y, ref LongestDistance, ref FarSoldier);
					StartCoroutine (CurSoldier.fn_MoveTo (Blocks [coordXY.x, coordXY.y]));
				}
			}
		}
		// Waiting only on the farthest mover relies on the moves sharing a speed; if no soldier
		// qualified, it returns at once.
		if (FarSoldier != null) {
			while (FarSoldier.isMoving) {
				yield return null;
			}
		}
	}
	public IEnumerator IE_ChangeTeamWaitTimes (List<object> TeamWaitNumber) {
		foreach (var dData in TeamWaitNumber) {
			Dictionary<string, object> team = (Dictionary<string, object>)dData;
			int teamID = (int)team ["teamID"];
			int waitTimes = (int)team ["waitingTimes"];
			// Scans all 36 blocks in row order (x = a % 6, y = a / 6) and changes only the first
			// block of the team, then pauses 0.15 s. A team with no block on the board causes no
			// pause.
			for (int a = 0; a < 36; a++) {
				int coordX = a % 6;
				int coordY = a / 6;
				SoldierScript CheckSoldier = Blocks [coordX, coordY].soldierScript;
				if (CheckSoldier && CheckSoldier.Team_Index == teamID) {
					fn_ChangeTeamWaitTime (Blocks [coordX, coordY], waitTimes);
					yield return new WaitForSeconds (0.15f);
					break;
				}
			}
		}
	}
	// 这是通过小队获取原方块，而不是通过士兵获取
	/// <summary>
	/// 用于触发小兵行动的统一方法
	/// 操作 - 获取小兵所在方块
	/// </summary>
	/// <returns>The soldier block.</returns>
	/// <param name="teamID">Team I.</param>
	public BlockScript fn_GetTeamBlock (int teamID) {
		for (int a = 0; a < 6; a++) {
			for (int b = 0; b < 6; b++) {
				SoldierScript CheckSoldier = Blocks[b, a].soldierScript;
				if (CheckSoldier && CheckSoldier.Team_Index == teamID) {
					return Blocks[b, a];
				}
			}
		}
		return null;
	}
	/// <summary>
	/// 判断是否拖拽到另一个小兵上，是返回目标小兵，否返回null
	/// </summary>
	public SoldierScript fn_GetCrossTeamSoldier(int teamID) {
		for (int a = 0; a < 6; a++) {
			for (int b = 0; b < 6; b++) {
				// Only blocks with at least two children are checked, and only child 1's
				// SoldierScript is compared.
				if (Blocks [b, a].transform.childCount >= 2) {
					SoldierScript CheckSoldier = Blocks [b, a].transform.GetChild (1).GetComponent<SoldierScript> ();
					if (CheckSoldier && CheckSoldier.Team_Index == teamID) {
						return CheckSoldier;
					}
				}
			}
		}
		return null;
	}
}
