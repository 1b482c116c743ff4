/*
 * Sets cell display states on this player's grid (Blocks) and the opponent's grid (oppBlocks) for
 * moving, attacking, deploying and skill targeting, and also drives a force bar and a queued
 * slide-in banner. Each grid method scans LISTNUM_X by LISTNUM_Y cells, reads the block's
 * soldierScript and calls fn_ChangeDisplayState on the block. Team_Index parity sets how a team
 * lies: an even team runs along a row (fixed Coord_Y) and an odd team runs down a column (fixed
 * Coord_X). Attacks map own column x onto opponent column 5 - x. Force values stored by
 * fn_AddSyncHeroFc are read by Wait_SyncHeroFc, and banner names queue behind a single coroutine
 * guarded by isLoop_GZ.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerScript : MonoBehaviour
{
	//#region Hero_Available
	public void fn_TeamMoveRangeBlockShow(BlockScript CurBlock)
	{
		// Shows where the picked block's whole team can shift. An exception is reported through
		// UI.inst.AddTestText_Error, so cells painted before the fault keep their new state.
		try {
			int CurTeamIndex = CurBlock.soldierScript.Team_Index;
			SoldierScript CurSoldier;

			// An even team lies along row Coord_Y. It can shift sideways past either end of the
			// row, or move up or down one row. An odd team lies along column Coord_X.
			if (CurTeamIndex % 2 == 0) {
				//用於保護Y軸有砲存在 所以 砲 無法通過
				bool isArriveUp = true, isArriveDn = true;

				// For each member in the row, the cells to its left and right are passed to
				// Sub_TeamMoveBlockShow, skipping cells outside the grid.
				for (int x = 0; x < LISTNUM_X; x++) {
					CurSoldier = Blocks[x, CurBlock.Coord_Y].soldierScript;
					if (Test_Team_NotJiHua(CurSoldier, CurTeamIndex)) {
						if (x > 0) { Sub_TeamMoveBlockShow(Blocks[x - 1, CurBlock.Coord_Y], CurTeamIndex); }
						if (x < LISTNUM_X - 1) { Sub_TeamMoveBlockShow(Blocks[x + 1, CurBlock.Coord_Y], CurTeamIndex); }

						//處理不能斜走的問題
						if (CurSoldier.soldierType == SoldierScript.SoldierType.PAO) {
							// A vertical shift is blocked for the whole team if any PAO member
							// sits on the edge row or has a cell above or below that
							// Sub_isTeamSideNotMove reports. The flags only change when a member
							// is PAO.
							if (CurBlock.Coord_Y == 0) {
								isArriveUp = false;
							} else if (Sub_isTeamSideNotMove(Blocks[x, CurBlock.Coord_Y - 1].soldierScript)) {
								isArriveUp = false;
							}

							if (CurBlock.Coord_Y == LISTNUM_Y - 1) {
								isArriveDn = false;
							} else if (Sub_isTeamSideNotMove(Blocks[x, CurBlock.Coord_Y + 1].soldierScript)) {
								isArriveDn = false;
							}
						}

					}
				}

				//處理不能斜走的問題
				if (CurBlock.soldierScript.soldierType == SoldierScript.SoldierType.PAO) {
					// The vertical shift is painted only when the picked soldier is itself PAO.
					// That member then clears the flag on an edge row. For example, a team on row
					// 0 gets isArriveUp false, so no cell at Coord_Y - 1 is touched.
					for (int x = 0; x < LISTNUM_X; x++) {
						CurSoldier = Blocks[x, CurBlock.Coord_Y].soldierScript;
						if (Test_Team_NotJiHua(CurSoldier, CurTeamIndex)) {
							if (isArriveUp) {
								Blocks[x, CurBlock.Coord_Y - 1].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
							}
							if (isArriveDn) {
								Blocks[x, CurBlock.Coord_Y + 1].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
							}
						}
					}
				}

			} else {
				//用於保護X軸有砲存在 所以 砲 無法通過
				bool isArriveLt = false, isArriveRt = false;

				// The flags in this branch have the opposite meaning: true means the side is
				// blocked. The first pass only collects these flags, so the second pass can paint
				// a side all at once or not at all.
				for (int y = 0; y < LISTNUM_Y; y++) {
					CurSoldier = Blocks[CurBlock.Coord_X, y].soldierScript;
					if (Test_Team_NotJiHua(CurSoldier, CurTeamIndex)) {
						if (CurBlock.Coord_X > 0 && Sub_isTeamSideNotMove(Blocks[CurBlock.Coord_X - 1, y].soldierScript)) { isArriveLt = true; }
						if (CurBlock.Coord_X < LISTNUM_X - 1 && Sub_isTeamSideNotMove(Blocks[CurBlock.Coord_X + 1, y].soldierScript)) { isArriveRt = true; }
					}
				}

				// If a side is free, the neighbour cell of every member on that side is
				// highlighted, so the whole column moves together.
				for (int y = 0; y < LISTNUM_Y; y++) {
					CurSoldier = Blocks[CurBlock.Coord_X, y].soldierScript;
					if (Test_Team_NotJiHua(CurSoldier, CurTeamIndex)) {
						if (!isArriveLt && CurBlock.Coord_X > 0) {
							Blocks[CurBlock.Coord_X - 1, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
						}
						if (!isArriveRt && CurBlock.Coord_X + 1 < LISTNUM_X) {
							Blocks[CurBlock.Coord_X + 1, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
						}

						// PAO members also offer the cells directly above and below themselves in
						// the column.
						if (CurSoldier.soldierType == SoldierScript.SoldierType.PAO) {
							if (y > 0) { Sub_TeamMoveBlockShow(Blocks[CurBlock.Coord_X, y - 1], CurTeamIndex); }
							if (y < LISTNUM_Y - 1) { Sub_TeamMoveBlockShow(Blocks[CurBlock.Coord_X, y + 1], CurTeamIndex); }
						}
					}
				}
			}
		} catch (System.Exception ex) {
			UI.inst.AddTestText_Error(ex);
		}
	}

	//畫出可以攻擊的範圍
	public void fn_AttackRangeBlockShow(BlockScript CurBlock)
	{
		// Marks opponent cells that the picked block's team can hit with ATTACK, handling each
		// soldier type separately. Exceptions are reported instead of thrown.
		try {
			int CurTeamIndex = CurBlock.soldierScript.Team_Index;

			// 找出目前座標的Y
			int CurIndexY = 0;
			// CurIndexY is the first row in the picked column that holds a member of this team. It
			// stays 0 when no member is found.
			for (int y = 0; y < LISTNUM_Y; y++) {
				SoldierScript CurSoldier = Blocks[CurBlock.Coord_X, y].soldierScript;
				if (CurSoldier && CurSoldier.Team_Index == CurTeamIndex) { CurIndexY = y; break; }
			}

			// 找出有士兵的格數，不一定有滿Y
			int CurX = 0;
			// CurX counts the team's members, along the row for even teams and down the column for
			// odd ones. The LISTNUM_X bound is also used as the row limit in the odd case.
			bool isTeam_Side = CurTeamIndex % 2 == 0;
			for (int x = 0; x < LISTNUM_X; x++) {
				SoldierScript CurSoldier = isTeam_Side ? Blocks[x, CurBlock.Coord_Y].soldierScript : Blocks[CurBlock.Coord_X, x].soldierScript;
				if (CurSoldier && CurSoldier.Team_Index == CurTeamIndex) {
					CurX++;
				}
			}

			// 檢查各隊伍(包含附加)
			for (int x = 0; x < LISTNUM_X; x++) {
				// Each team member found in the picked row drives opponent column 5 - x. An odd
				// team crossing this row contributes one column. In the DAO, LANG and NONGFU
				// cases, continue moves on to the next member.
				SoldierScript CurSoldier = Blocks[x, CurBlock.Coord_Y].soldierScript;
				if (CurSoldier && CurSoldier.Team_Index == CurTeamIndex) {
					SoldierScript.SoldierType TeamType = CurSoldier.soldierType;
					switch (TeamType) {
						case SoldierScript.SoldierType.GONG:
							// With the power bow active the reach is 7 cells. Otherwise it is CurX
							// - CurIndexY: for example, three members with CurIndexY 1 reach rows
							// 0 and 1.
							bool useStar = skl_FindUsedPowerBow(CurTeamIndex);
							// Rows 0 to 5 are marked only when a soldier passes every filter: not
							// a flag, not a traitor, not hidden, not wood, and, if bf_Using_RenDe
							// is set, HitPoint above 1.
							int TargetNum = useStar ? 7 : CurX - CurIndexY;
							for (byte index = 0; index < TargetNum; index++) {
								BlockScript TargetBlock = oppBlocks[5 - x, index];

								if (index < 6) {
									SoldierScript TargetSoldier = TargetBlock.soldierScript;
									if (TargetSoldier && TargetSoldier.fn_NotFlag() && TargetSoldier.fn_NotTraitor() && TargetSoldier.skl_NotHidden() && !fn_IsWoodSoldier(TargetSoldier) && (!TargetSoldier.bf_Using_RenDe || TargetSoldier.bf_Using_RenDe && TargetSoldier.HitPoint > 1)) {
										oppBlocks[5 - x, index].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
									}
								}
								//可以打英雄
								else {
									// Index 6 is the hero row. It is hit only with the power bow,
									// CurIndexY below 2, and a column that oppScript accepts as
									// being in hero range.
									if (useStar && CurIndexY < 2 && oppScript.fn_isInHeroRange(TargetBlock.Coord_X)) {
										oppBlocks[TargetBlock.Coord_X, 6].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
									}
								}
							}
							break;

						case SoldierScript.SoldierType.PAO: {
								//砲是直線打到底
								int TargetSoldierMinX = 5;
								int TargetSoldierMaxX = 0;

								for (byte index = 0; index < LISTNUM_Y; index++) { TargetSoldierMinX = Mathf.Min(TargetSoldierMinX, 5 - x); }
								for (byte index = 0; index < LISTNUM_Y; index++) { TargetSoldierMaxX = Mathf.Max(TargetSoldierMaxX, 5 - x); }

								// PAO marks every row of the opposite column, whether the cells
								// are occupied or empty.
								for (byte index = 0; index < LISTNUM_Y; index++) {
									oppBlocks[5 - x, index].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
								}
							}
							break;

						case SoldierScript.SoldierType.DAO:
							// Sub_FrontHoleHasOut may paint hole cells itself. When it returns
							// true, this member adds no columns.
							if (Sub_FrontHoleHasOut(CurBlock)) { continue; }
							fn_ShowAttackColumn(5 - x);

							//馬刀隊伍可以攻擊到斜向
							int J1 = 5 - x - 1;
							// The neighbouring columns on either side get the secondary marking
							// and are kept within 0 to 5. For example, x = 0 gives columns 5 and
							// 4, with column 6 skipped.
							int J2 = 5 - x + 1;
							if (J1 >= 0) { fn_ShowAttackColumn(J1, true); }
							if (J2 <= 5) { fn_ShowAttackColumn(J2, true); }
							break;

						// JU always marks the full opposite column and ignores holes.
						case SoldierScript.SoldierType.JU:
							fn_ShowAttackColumn(5 - x);
							break;

						case SoldierScript.SoldierType.MA:
							//前方有坑時攻擊範圍 -1
							int HuYi = 0;
							// A front hole cuts the reach by one. For example, Ma_JumpGap 3 with a
							// hole marks rows 0 and 1. The gap is read from the picked block's
							// soldier, not from this member.
							if (Sub_FrontHoleHasOut(CurBlock)) { HuYi = 1; }

							int Ma_Range = CurBlock.soldierScript.Ma_JumpGap - HuYi;

							for (byte index = 0; index < Ma_Range; index++) {
								oppBlocks[5 - x, index].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
							}
							break;

						case SoldierScript.SoldierType.LANG:
							if (Sub_FrontHoleHasOut(CurBlock)) { continue; }

							//魏的狼會偵測同列卡兵
							if (CurSoldier.Team_Index % 2 == 1) {
								// For odd teams, each row compares the opposite column with the
								// column shifted by GetLangIsHeroDir, and marks the weaker target.
								int IsHeroDir = GetLangIsHeroDir(CurSoldier.transform.parent.GetComponent<BlockScript>());

								for (byte index = 0; index < LISTNUM_Y; index++) {
									BlockScript H1Block = oppBlocks[5 - x, index];
									BlockScript H2Block = oppBlocks[5 - (x - IsHeroDir), index];

									SoldierScript H1Soldier = H1Block.soldierScript;
									SoldierScript H2Soldier = H2Block.soldierScript;

									// Ties and empty cells go to H1. For example, H1 at HitPoint 3
									// and H2 at 2 marks H2, while an empty H1 is always marked.
									if (H1Soldier == null || (H1Soldier && H2Soldier == null) || (H1Soldier && H2Soldier && H1Soldier.HitPoint <= H2Soldier.HitPoint)) {
										H1Block.fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
									} else if (H1Soldier && H2Soldier && H2Soldier.HitPoint < H1Soldier.HitPoint) {
										H2Block.fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
									}
								}
							} else {
								fn_ShowAttackColumn(5 - x);
							}
							break;

						case SoldierScript.SoldierType.NONGFU:
							if (Sub_FrontHoleHasOut(CurBlock)) { continue; }
							for (byte index = 0; index < LISTNUM_Y; index++) {
								// Row 0 gets the primary ATTACK marking and deeper rows get the
								// secondary one, the same flag fn_ShowAttackColumn passes as
								// isAttack2.
								oppBlocks[5 - x, index].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK, index > 0);
							}
							break;

						// Every other type marks the full column unless a front hole is found.
						default:
							if (!Sub_FrontHoleHasOut(CurBlock))
								fn_ShowAttackColumn(5 - x);
							break;
					}
				}
			}
		} catch (System.Exception ex) {
			UI.inst.AddTestText_Error(ex);
		}
	}

	/// <summary>
	/// Checks the original type, so a soldier whose current soldierType has changed still counts as
	/// wood if it started as PAO or JU.
	/// </summary>
	public bool fn_IsWoodSoldier(SoldierScript soldier)
	{
		return soldier.OrgSoldierType == SoldierScript.SoldierType.PAO || soldier.OrgSoldierType == SoldierScript.SoldierType.JU;
	}

	/// <summary>
	/// Marks every row of opponent column x. A secondary pass leaves cells that are already ATTACK
	/// alone. For example, a DAO neighbour column cannot downgrade a column that another member has
	/// already marked as primary.
	/// </summary>
	void fn_ShowAttackColumn(int x, bool isAttack2 = false)
	{
		for (byte index = 0; index < LISTNUM_Y; index++) {
			//檢查是不是已經被設定為Attack1能強制Attack2判斷
			if (!isAttack2 || (isAttack2 && oppBlocks[x, index].displayState != BlockScript.DisplayState.ATTACK)) {
				oppBlocks[x, index].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK, isAttack2);
			}
		}
	}

	//檢查前線是否有坑
	bool Sub_FrontHoleHasOut(BlockScript CurBlock)
	{
		// Only odd teams can return true. BattleLine child x is paired with grid column x for
		// player 1 and with column 5 - x otherwise.
		int CurTeamIndex = CurBlock.soldierScript.Team_Index;
		bool isHasOut = false;

		for (int x = 0; x < LISTNUM_X; x++) {
			int index_X = fn_isPlayer1() ? x : 5 - x;

			SoldierScript CurSoldier = Blocks[index_X, CurBlock.Coord_Y].soldierScript;
			Transform CurBattleLine = BattleLine.GetChild(x);

			if (CurSoldier && CurSoldier.Team_Index == CurTeamIndex && CurTeamIndex % 2 == 1 && CurBattleLine && CurBattleLine.childCount > 0) {
				Transform CurBattleHole = CurBattleLine.GetChild(0);

				// skl_FrontHole is a shared field overwritten for each slot checked. After the
				// call it holds the component from the last slot examined.
				skl_FrontHole = CurBattleHole.GetComponent<FX_Hole>();

				if (CurBattleHole && skl_FrontHole && skl_FrontHole.SelfSkillScript.LifeRound > 0) {
					// A hole this player owns marks its attack cells once it is no longer freshly
					// placed (isInit). Any other live hole marks its DefenseHole cell so the enemy
					// can strike it.
					if (skl_FrontHole.GetSetSelfPlayer == this && !skl_FrontHole.isInit) {
						for (int i = 0; i < skl_FrontHole.AttackHoles.Length; i++) {
							if (skl_FrontHole.AttackHoles[i]) {
								isHasOut = true;
								// Attack hole cells above row 0 get the secondary marking.
								skl_FrontHole.AttackHoles[i].SelfBlock.fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK, (skl_FrontHole.AttackHoles[i].SelfBlock.Coord_Y > 0));
							}
						}
					} else {
						print("CurBattleHole:" + CurBattleHole + "  DefenseHole:" + skl_FrontHole.DefenseHole);
						// Any live hole that is not owned, or is still being placed, also counts
						// as front-line, so the member's normal columns are suppressed.
						isHasOut = true;
						//要保護坑，讓敵人無法攻擊上去
						if (skl_FrontHole.DefenseHole != null) { skl_FrontHole.DefenseHole.SelfBlock.fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK); }
					}
				}
			}
		}

		return isHasOut;
	}
	//#endregion

















	// ================================ 顯示區塊 ================================

	//#region ShowBlock
	//顯示戰線
	public void fn_ShowBattleLine(bool On_Off)
	{
		// Turning the line on highlights slots with no child object. Turning it off resets to NONE
		// only the slots that fn_isHideLineGrid accepts, so other slots keep their state.
		for (byte i = 0; i < LISTNUM_X; i++) {
			Transform LineChild = BattleLine.GetChild(i);
			BlockScript CurBlock = LineChild.GetComponent<BlockScript>();
			if (On_Off) {
				if (LineChild.childCount == 0)
					CurBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
			} else {
				if (CurBlock.fn_isHideLineGrid()) CurBlock.fn_ChangeDisplayState(BlockScript.DisplayState.NONE);
			}
		}
	}

	//鎖定兵營
	public void fn_LockBarrack(int id)
	{
		// id is a child index into Barrack, and that block is set to LOCK.
		Transform Target = Barrack.GetChild(id);
		BlockScript TargetBlock = Target.GetComponent<BlockScript>();
		TargetBlock.fn_ChangeDisplayState(BlockScript.DisplayState.LOCK);
	}

	//清除兵營
	public void fn_ClearQuarters()
	{
		// Resets row 6 of the own grid to NORMAL over a fixed six columns.
		for (int x = 0; x < 6; x++) {
			Transform Target = Blocks[x, 6].transform;
			Target.GetComponent<BlockScript>().fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
		}
	}

	//全部士兵顯示
	public void fn_ShowAllSoldiers()
	{
		// Repaints the own grid based on the remaining ActionPoints.
		for (byte x = 0; x < LISTNUM_X; x++) {
			for (byte y = 0; y < LISTNUM_Y; y++) {
				SoldierScript TargetSoldier = Blocks[x, y].soldierScript;

				// While points remain, empty, flagged, captivated or traitor cells are left in
				// whatever state they already had.
				if (ActionPoints > 0) {
					if (TargetSoldier && TargetSoldier.fn_NotFlag_Captivate() && TargetSoldier.fn_NotTraitor()) {
						// With exactly one point left, a soldier whose skl_GetUsing_XC is true is
						// shown NORMAL instead of selectable.
						if (ActionPoints >= 2 || (ActionPoints == 1 && !TargetSoldier.skl_GetUsing_XC())) {
							// Single soldiers and teams still waiting on Team_ReadyTime get
							// HIGHLIGHT. Ready teams get ENABLEGO.
							if (TargetSoldier.Team_Index == 0 || TargetSoldier.Team_ReadyTime > 0)
								Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
							else
								Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.ENABLEGO);
						} else {
							Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
						}
					}
				} else if (TargetSoldier && TargetSoldier.Team_Index > 0 && TargetSoldier.soldierType == SoldierScript.SoldierType.GONG &&
				 TargetSoldier.BufferCount == 0 && TargetSoldier.Team_ReadyTime == 0) {
					// With no points left, only a ready GONG team with zero BufferCount stays
					// highlighted. Every other cell goes NORMAL.
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				} else {
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
				}
			}
		}
	}

	// 前面有沒有東西
	bool fn_CheckFrontNoEmpty(int x, int maxY)
	{
		// Returns true when rows 0 to maxY of column x are all occupied. maxY -1 runs no loop and
		// returns true.
		bool isCheckPass = true;
		for (int y = 0; y <= maxY; y++) {
			if (Blocks[x, y].soldierScript == null) {
				isCheckPass = false;
				break;
			}
		}
		return isCheckPass;
	}

	/// <summary>
	/// Range selects a pattern around the pick, and only empty cells that keep their column gapless
	/// are offered. The window is clamped to 0 to 5.
	/// </summary>
	public void fn_ShowBlocks_FarMove_6Level(BlockScript pickBlock, int Range)
	{
		//越界問題
		int minX = Mathf.Max((pickBlock.Coord_X - Range), 0);
		int maxX = Mathf.Min((pickBlock.Coord_X + Range), 5);
		int minY = Mathf.Max((pickBlock.Coord_Y - Range), 0);
		int maxY = Mathf.Min((pickBlock.Coord_Y + Range), 5);
		int Pick_X = pickBlock.Coord_X;
		int Pick_Y = pickBlock.Coord_Y;

		Debug.Log("Range:" + Range + "  minX:" + minX + "  maxX:" + maxX + "  minY:" + minY + "  maxY:" + maxY);
		for (int x = minX; x <= maxX; x++) {
			for (int y = minY; y <= maxY; y++) {
				// Range 0 leaves only the picked cell. Range 1 allows offsets with dx + dy of 1 or
				// less. Range 2 allows the 3x3 square.
				if (Range > 0) {
					int BetweenX = Mathf.Abs(x - Pick_X);
					int BetweenY = Mathf.Abs(y - Pick_Y);
					int Sum = BetweenX + BetweenY;

					if (Range == 1) {
						if (Sum > 1) { continue; };
					}
					else if (Range == 2) {
						if (BetweenX > 1) { continue; }
						if (BetweenY > 1) { continue; };
					} else if (Range == 3) {
						// Range 3 is the diamond with dx + dy of 2 or less.
						if (Sum > 2) continue;
					} else if (Range == 4) {
						// Range 4 allows the offsets (dx, dy) = (0,0), (1,0), (0,1), (1,1), (2,0),
						// (0,2) and (2,1), and excludes (1,2). Skillcase1 never triggers because
						// Sum is already at most 3.
						int less = 3;
						bool skillcase1 = ((BetweenX - 1) + (BetweenY - 1)) > less;
						bool skillcase2 = BetweenX == less || BetweenY == less;
						bool skillcase3 = BetweenX == 1 && BetweenY == 2;
						if (Sum > less || skillcase1 || skillcase2 || skillcase3) continue;
					} else if (Range == 5) {
						int less = 3;
						//消除對角線
						bool skillcase1 = ((BetweenX - 1) + (BetweenY - 1)) > less;
						//是否是最長的目標
						bool skillcase2 = BetweenX == less || BetweenY == less;
						// Range 5 is the same shape as Range 4 but also allows (1,2).
						if (Sum > less || skillcase1 || skillcase2) continue;
					} else if (Range == 6) {
						// Range 6 is the 5x5 square.
						if (BetweenX > 2 || BetweenY > 2) continue;
					}
				}

				//找到的是空的
				if (Blocks[x, y].soldierScript == null) {
					// An empty cell is only valid if every row below it is filled, so no gaps form
					// in the column.
					BlockScript MinBlock = y > 0 ? Blocks[x, y - 1] : null;

					bool isCheckNoEmpty = fn_CheckFrontNoEmpty(x, y - 1);

					// In another column, the cell is offered at row 0, or when all rows below are
					// full and the cell just below is not the pick.
					if (x != Pick_X) {
						//正常位置
						if (y != 0 && !(y > 0 && isCheckNoEmpty && MinBlock != pickBlock))
							continue;

						Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
					} else {
						// Row Coord_Y + 1 is read here, so this branch relies on the pick not
						// being on the top row.
						SoldierScript NextSoldier = Blocks[x, pickBlock.Coord_Y + 1].soldierScript;

						// In the pick's own column, the cell directly above the pick must hold a
						// single soldier. Otherwise the scan of this column stops.
						if (!(y > 0 && isCheckNoEmpty && MinBlock != pickBlock && NextSoldier && NextSoldier.Team_Index == 0))
							break;

						//砲要掩護砲，但中間不能夾雜其他兵.
						bool isMainSoldier = true;
						// The cells between the pick and y are all occupied here, so soldierScript
						// is not null.
						for (int i = pickBlock.Coord_Y + 1; i < y; i++) {
							if (Blocks[x, i].soldierScript.soldierType != pickBlock.soldierScript.soldierType) {
								isMainSoldier = false;
								break;
							}
						}

						// The cell is offered only when some soldier in between has a different
						// type from the picked one. If all of them match, the column scan ends
						// without a highlight.
						if (!isMainSoldier) {
							Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
						} else {
							if (!Blocks[x, y].soldierScript)
								break;

							Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.LOCK);
							break;
						}
					}
				} else {
					// Occupied cells inside the pattern are shown LOCK.
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.LOCK);
				}
			}
		}
	}

	/// <summary>
	/// Highlights the lowest empty cell of each column. For example, rows 0 and 1 filled highlights
	/// row 2.
	/// </summary>
	public void fn_BackBlocksShow(BlockScript CurBlock = null)
	{
		for (byte x = 0; x < LISTNUM_X; x++) {
			for (byte y = 0; y < LISTNUM_Y; y++) {
				// The column of CurBlock is skipped entirely. A null argument scans all columns.
				if (CurBlock != null && x == CurBlock.Coord_X) break;

				if (Blocks[x, y].soldierScript == null) {
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
					break;
				}
			}
		}
	}

	//回合開始，顯示可控制的選項
	public void fn_ShowSoldiers_Single()
	{
		// Highlights only single soldiers (Team_Index 0) that are not flags, not captivated and
		// not traitors.
		for (byte x = 0; x < LISTNUM_X; x++) {
			for (byte y = 0; y < LISTNUM_Y; y++) {
				SoldierScript TargetSoldier = Blocks[x, y].soldierScript;

				if (TargetSoldier && TargetSoldier.Team_Index == 0 && TargetSoldier.fn_NotFlag_Captivate() && TargetSoldier.fn_NotTraitor()) {
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	//單挑顯示。
	public void fn_ShowSingleSoldiers_ByLV()
	{
		// Highlights single soldiers that fn_TestLimitSoldierLV accepts.
		for (byte x = 0; x < LISTNUM_X; x++) {
			for (byte y = 0; y < LISTNUM_Y; y++) {
				SoldierScript TargetSoldier = Blocks[x, y].soldierScript;

				if (TargetSoldier && TargetSoldier.Team_Index == 0 && fn_TestLimitSoldierLV(TargetSoldier)) {
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	// 补充。
	public void fn_ShowTeams()
	{
		// Highlights every cell holding a team member (Team_Index above 0), with no other filter.
		for (byte x = 0; x < LISTNUM_X; x++) {
			for (byte y = 0; y < LISTNUM_Y; y++) {
				if (Blocks[x, y].soldierScript && Blocks[x, y].soldierScript.Team_Index > 0) {
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	/// <summary>
	/// Highlights opponent team members, skipping hidden ones.
	/// </summary>
	public void fn_ShowTeams_Opp()
	{
		for (byte x = 0; x < LISTNUM_X; x++) {
			for (byte y = 0; y < LISTNUM_Y; y++) {
				SoldierScript CurSoldier = oppBlocks[x, y].soldierScript;

				if (CurSoldier && CurSoldier.Team_Index > 0 && CurSoldier.skl_NotHidden()) {
					oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	// Show opp empty blocks

	public void fn_ShowOppEmptyBlocks()
	{
		// Highlights every empty opponent cell.
		for (byte x = 0; x < LISTNUM_X; x++) {
			for (byte y = 0; y < LISTNUM_Y; y++) {
				if (oppBlocks[x, y].soldierScript == null) {
					oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	/// <summary>
	/// Highlights every cell of opponent row 0.
	/// </summary>
	public void fn_ShowBlocks_OppFirstRow()
	{
		for (byte x = 0; x < LISTNUM_X; x++) {
			oppBlocks[x, 0].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
		}
	}

	//補充挑戰
	public void fn_ShowTeams_ByLV()
	{
		// Highlights own team members that pass the level limit.
		for (byte x = 0; x < LISTNUM_X; x++) {
			for (byte y = 0; y < LISTNUM_Y; y++) {
				SoldierScript CurSoldier = Blocks[x, y].soldierScript;

				if (CurSoldier && CurSoldier.Team_Index > 0 && fn_TestLimitSoldierLV(CurSoldier)) {
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	/// <summary>
	/// Highlights opponent team members that pass the level limit.
	/// </summary>
	public void fn_ShowOppTeams_ByLV()
	{
		for (byte x = 0; x < LISTNUM_X; x++) {
			for (byte y = 0; y < LISTNUM_Y; y++) {
				SoldierScript CurSoldier = oppBlocks[x, y].soldierScript;

				if (CurSoldier && CurSoldier.Team_Index > 0 && fn_TestLimitSoldierLV(CurSoldier)) {
					oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}
	//#endregion




	bool isSingle(int x, int y)
	{
		// The bounds are tested before indexing, and && short-circuits, so out-of-grid coordinates
		// return false instead of throwing.
		if ((x >= 0 && x < LISTNUM_X) && (y >= 0 && y < LISTNUM_Y) && Blocks[x, y].soldierScript && Blocks[x, y].soldierScript.Team_Index == 0)
			return true;

		return false;
	}







	//===========技能==========
	//顯示馬超可以攻擊的範圍
	public void fn_ShowMaAttackBlock(BlockScript DestBlock, int MaGap)
	{
		for (byte index = 0; index < LISTNUM_Y; index++) {
			// Marks rows whose index modulo MaGap equals Coord_Y. For example, MaGap 2 and Coord_Y
			// 0 marks rows 0, 2 and 4. MaGap must be nonzero, and a Coord_Y of MaGap or more marks
			// nothing.
			if ((index % MaGap) == DestBlock.Coord_Y) {
				oppBlocks[DestBlock.Coord_X, index].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
			}
		}
	}


	//常勝-顯示可以回復兵力的隊伍
	public void fn_ShowRecoverHPTeams()
	{
		// For each soldier that skl_CheckRecoverHP_Low accepts, highlights the members of its team
		// that pass the level limit.
		for (int y = 0; y < LISTNUM_Y; y++) {
			for (int x = 0; x < LISTNUM_X; x++) {
				SoldierScript TargetSoldier = Blocks[x, y].soldierScript;

				if (TargetSoldier && TargetSoldier.skl_CheckRecoverHP_Low()) {
					int TargetIndex = TargetSoldier.Team_Index;

					// Even teams are searched along row y and odd teams down column x. A team with
					// several qualifying members is repainted once per member.
					if (TargetIndex % 2 == 0) {
						//横向
						for (int v1 = 0; v1 < LISTNUM_X; v1++) {
							SoldierScript VictimSoldier1 = Blocks[v1, y].soldierScript;

							if (VictimSoldier1 && VictimSoldier1.Team_Index == TargetIndex && fn_TestLimitSoldierLV(VictimSoldier1)) {
								Blocks[v1, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
							}
						}
					} else {
						//直向
						for (int v1 = 0; v1 < LISTNUM_X; v1++) {
							SoldierScript VictimSoldier1 = Blocks[x, v1].soldierScript;

							if (VictimSoldier1 && VictimSoldier1.Team_Index == TargetIndex && fn_TestLimitSoldierLV(VictimSoldier1)) {
								Blocks[x, v1].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
							}
						}
					}
				}
			}
		}
	}




	// 初始化勢力值
	void fn_SetInitForce()
	{
		// Reads the level of ability type 6.
		int Level = AVATAR.GetAbilityMaxLevel(fn_GetHeroAbilitiesCell(), 6);
		Debug.Log("------------------  " + AVATAR.avatarName + "  fn_SetForce  level:" + Level);

		//沒有勢力能力時為0
		if (Level == 0) {
			// Level 0 hides the bar and returns, leaving Force_Max and ForceValue unchanged.
			fn_ActiveForceUI(false);
			return;
		} else {
			fn_ActiveForceUI(true);
		}

		// The maximum comes from the same type 6 at that level. The value then restarts at 0, and
		// the slider and both texts are set to match.
		Force_Max = AVATAR.GetValue_ByType_ByLevel(6, Level);
		Debug.Log("fn_SetForceMax:" + Force_Max + "  level:" + Level);

		Sld_Force.maxValue = Force_Max;
		ForceValue = 0;
		Sld_Force.value = ForceValue;
		CurForceText.text = ForceValue.ToString();
		MaxForceText.text = Force_Max.ToString();
	}

	// 顯示隱藏勢力選單
	public void fn_ActiveForceUI(bool OnOff)
	{
		// Also gates fn_UpdateForce, so force changes are ignored while the bar is hidden.
		isHasForceAbility = OnOff;
		Sld_Force.gameObject.SetActive(OnOff);
	}

	public void fn_SetHeroForce(int value)
	{
		// Stores the value as given. The slider clamps only what it displays, so ForceValue can
		// sit outside the bar's range.
		ForceValue = value;
		Sld_Force.value = ForceValue;
		CurForceText.text = ForceValue.ToString();
	}

	// 更改勢力值
	public void fn_UpdateForce(int value)
	{
		if (isHasForceAbility) {
			// Writing to the slider first and reading it back clamps the result to the bar. For
			// example, with a max of 10, 8 + 5 becomes 10.
			Sld_Force.value = (ForceValue + value);
			ForceValue = (int)Sld_Force.value;
			CurForceText.text = ForceValue.ToString();
		}
	}

	void fn_SetForceFill()
	{
		// Shows a negative ForceValue as an empty bar without changing the value.
		Sld_Force.value = Mathf.Max(0, ForceValue);
	}

	public void fn_AddSyncHeroFc(int oID, int[] TowHeroFc)
	{
		// Overwrites any earlier entry for the same id. Element 0 is applied to this player and
		// element 1 to the opponent.
		Debug.Log("* " + AVATAR.avatarName + "  增加势力值：" + oID + "  Contain:" + WD_SyncHeroFc.ContainsKey(oID));
		WD_SyncHeroFc[oID] = TowHeroFc;
	}

	public IEnumerator Wait_SyncHeroFc(int oID)
	{
		// Polls once per frame with no time limit. Each full second of waiting shows the "FC"
		// error again and restarts the count.
		float delay = 0;
		while (!WD_SyncHeroFc.ContainsKey(oID)) {
			delay += Time.deltaTime;
			//檢查是不是同步問題
			if (delay >= 1) {
				MainScript.fn_ShowErrorText(true, "FC", oID);
				Debug.Log(AVATAR.avatarName + "  还没收到同步势力数据 - oID: " + oID);
				delay = 0;
			}

			yield return null;
		}

		// Clears the error once data arrives, then applies both values to the avatars and the
		// bars.
		MainScript.fn_ShowErrorText(false, "", 0);

		int[] MyHeroFc = WD_SyncHeroFc[oID];
		int N1 = MyHeroFc[0], N2 = MyHeroFc[1];

		AVATAR.fn_SetAvatarFc(N1);
		fn_SetHeroForce(N1);
		oppScript.AVATAR.fn_SetAvatarFc(N2);
		oppScript.fn_SetHeroForce(N2);

		Debug.Log("* " + AVATAR.avatarName + "  删除势力数据：" + oID);
		// The entry is removed after use, so a later wait on the same id blocks until new data
		// arrives.
		WD_SyncHeroFc.Remove(oID);
	}

	bool fn_isHasForce(int fcOID)
	{
		// True only when an entry exists and its first value is 0.
		return (WD_SyncHeroFc.ContainsKey(fcOID) && WD_SyncHeroFc[fcOID][0] == 0);
	}

	public void fn_AddShowDny_GuZhang(string avtName)
	{
		// A name added while the loop is running is picked up by that loop's Count check.
		List_GuZhang.Add(avtName);

		if (!isLoop_GZ) {
			StartCoroutine(fn_StartLoop_GuZhang());
		}
	}

	IEnumerator fn_StartLoop_GuZhang()
	{
		// StartCoroutine runs up to the first yield before returning, so the flag is set before a
		// second add can start another loop.
		isLoop_GZ = true;

		while (List_GuZhang.Count > 0) {
			// The name is removed only after its animation ends, so List_GuZhang[0] is always the
			// one currently showing. A random 0.1 to 0.5 second pause separates names.
			yield return StartCoroutine(IE_Move_GuZhang(List_GuZhang[0]));
			List_GuZhang.RemoveAt(0);
			yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
		}

		isLoop_GZ = false;
	}

	public IEnumerator IE_Move_GuZhang(string avtName)
	{
		MainScript.fn_PlayGlobalSound(MainScript.Sound_GuZhang);

		// orgY is read only while it is still 0, because each run ends with the banner 100 units
		// above its resting y.
		if (orgY == 0) orgY = RectGuZhang.anchoredPosition.y;

		RectGuZhang.Find("Text").GetComponent<Text>().text = avtName;
		float PicWidth = RectGuZhang.sizeDelta.x;
		RectGuZhang.anchoredPosition = new Vector2(-PicWidth, orgY);

		RectGuZhang.gameObject.SetActive(true);

		// Slides in from one width off-screen at 800 units per second. For example, a width of 400
		// takes about 0.5 seconds.
		float CurPos = -PicWidth;
		while (CurPos < 0) {
			CurPos = Mathf.MoveTowards(CurPos, 0, Time.deltaTime * 800);
			RectGuZhang.anchoredPosition = new Vector2(CurPos, orgY);
			yield return null;
		}

		// Holds for 1.2 seconds, then rises 100 units at 500 units per second (about 0.2 seconds)
		// before hiding.
		yield return new WaitForSeconds(1.2f);

		CurPos = orgY;
		float EndPos = orgY + 100;
		while (CurPos < EndPos) {
			CurPos = Mathf.MoveTowards(CurPos, EndPos, Time.deltaTime * 500);
			RectGuZhang.anchoredPosition = new Vector2(0, CurPos);
			yield return null;
		}

		RectGuZhang.gameObject.SetActive(false);
	}

}
