/*
 * Runs one side's team attacks and team forming on a 6x6 grid. Sub_TeamAttacking gathers the team
 * along a row or column and then plays one of three patterns: staggered GONG shots, staggered PAO
 * volleys, or a marching charge that moves MoveObject forward and runs attack checks at each whole
 * step. fn_BattleView and IE_FollowView switch between the main and battle cameras during the
 * attack. Team forming walks the grid through fn_LoopConnectSoldiers and applies the results in
 * WD_OperateResultList. It shares per-cell state in slfBlocks, ConnectDone, CrossStatus and
 * LineConnect, so fn_resetBlock must fill these before any connect pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerScript : MonoBehaviour 
{	
	//=================================================
	// 士兵组排列重装人士					add:20180320
	public void sub_CheckAddTRAITOR_Soldier(SoldierScript soldier, int moveNum, int Dao_LCR
		, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		// The cell checked is one row ahead of the soldier's current row on the opponent grid,
		// with the column mirrored as 5-selfX. For example, selfX=1 with a current row of 3 checks
		// oppBlocks[4,2]. A row of zero or less ends the check.
		int selfX		= GetSoldierParentBlockX(soldier);
		int selfY		= soldier.GetInitAttackPosY(moveNum);
		if(selfY<=0)return;
		selfY--;
		BlockScript	MyBlock		= oppBlocks[5-selfX, Mathf.Abs(selfY)];
		SoldierScript	OppSoldier	= MyBlock.soldierScript;
		Debug.Log(">检查前方内应：  selfX:"+selfX+"  selfY:"+selfY+"  soldier_sID:"+soldier.sID);
		// A flagged TRAITOR opponent is taken over only if the advancing soldier's fn_NotRushTeam
		// is true. The opponent gets its FightList entry, so FightList must hold its sID. It loses
		// the flag, joins AttackSoldiers, and is rebound to this player against oppScript. It
		// starts one row further on (InitAttackPosY+1) and checks attacks one step behind, at
		// moveNum-1.
		if(OppSoldier && OppSoldier.GetSet_TRAITOR && soldier.fn_NotRushTeam())
		{
			OppSoldier.fn_SetFightData(FightList[OppSoldier.sID]);
			OppSoldier.GetSet_TRAITOR	= false;
			fn_AddSoldierToAttackArray(OppSoldier);
			OppSoldier.fn_RunAnimState();
			OppSoldier.isAttacking = true;
			OppSoldier.fn_SetPlayer(this, oppScript);
			OppSoldier.InitAttackPosY	= soldier.InitAttackPosY+1;
			OppSoldier.HoleOffsetMoveY = soldier.HoleOffsetMoveY;
			Debug.Log("-发现内应：  blockY:"+selfY+"  soldier_sID:"+soldier.sID+"  oppSoldier_sID:"+OppSoldier.sID+"  InitAttackPosY:"+OppSoldier.InitAttackPosY+"  moveNum:"+moveNum );
			StartCoroutine(OppSoldier.fn_CheckAttack(moveNum-1, FightList));
			// The DAO direction value is passed on only when both soldiers are DAO.
			if(OppSoldier.soldierType==SoldierScript.SoldierType.DAO &&
				soldier.soldierType==SoldierScript.SoldierType.DAO)
				OppSoldier.fn_Dao_SetLCR(Dao_LCR);
		}
	}
	//20180801
	void fn_CheckPlayLoopSound(SoldierScript soldier)
	{
		// QI and MA are tested on OrgSoldierType and share the horse-run loop. JU is tested on the
		// current soldierType. Every other case falls back to Sound_RenRun.
		if(soldier.OrgSoldierType==SoldierScript.SoldierType.QI)
			MainScript.fn_PlayLoopSound(MainScript.Sound_MaRun);
		else if(soldier.OrgSoldierType==SoldierScript.SoldierType.MA)
			MainScript.fn_PlayLoopSound(MainScript.Sound_MaRun);
		else if(soldier.soldierType==SoldierScript.SoldierType.JU)
			MainScript.fn_PlayLoopSound(MainScript.Sound_JuRun);
		else MainScript.fn_PlayLoopSound(MainScript.Sound_RenRun);
	}
	/// <summary>
	/// Plays a one-shot sound for the charge. GONG and PAO stay silent, MA and QI share Sound_MaSi,
	/// and LANG and NIU have their own sounds. All other types play Sound_Attack only when the
	/// opponent has 5 HP or less and Random.Range(0,100) gives 0 to 60, which is 61 of its 100
	/// values.
	/// </summary>
	void fn_AttackRunSound(SoldierScript soldier)
	{
		if(soldier.OrgSoldierType==SoldierScript.SoldierType.GONG)
			return;
		if(soldier.OrgSoldierType==SoldierScript.SoldierType.PAO)
			return;
		if(soldier.OrgSoldierType==SoldierScript.SoldierType.MA)
		{
			MainScript.fn_PlayGlobalSound(MainScript.Sound_MaSi);
			return;
		}
		if(soldier.OrgSoldierType==SoldierScript.SoldierType.QI)
		{
			MainScript.fn_PlayGlobalSound(MainScript.Sound_MaSi);
			return;
		}
		if(soldier.OrgSoldierType==SoldierScript.SoldierType.LANG)
		{
			MainScript.fn_PlayGlobalSound(MainScript.Sound_Lang);
			return;
		}
		if(soldier.OrgSoldierType==SoldierScript.SoldierType.NIU)
		{
			MainScript.fn_PlayGlobalSound(MainScript.Sound_Niu);
			return;
		}

		if(oppScript.HitPoint<=5 && UnityEngine.Random.Range(0, 100)<=60)
			MainScript.fn_PlayGlobalSound(MainScript.Sound_Attack);
	}
	//===============================
	//  战斗镜头
	//===============================
	public void fn_BattleView(bool OnOff, Transform LookObject = null)
	{
		// Any exception in the body goes to UI.inst.AddTestText_Error and is not rethrown, so
		// callers carry on.
		try
		{
		Debug.Log("fn_BattleView:"+OnOff.ToString());
		// With no battleCamera, or with the battle camera turned off in settings, nothing is
		// toggled, not even the scene objects.
		if(battleCamera==null || !MainScript.isShowBattleCamera)
			return;
		// Player 1 hides its view objects and the other side hides MainScript.Burner. Both are the
		// inverse of OnOff.
		if( fn_isPlayer1() )
			fn_ViewObjectShow( !OnOff );
		else
			MainScript.Burner.SetActive( !OnOff );
		if(OnOff)
		{
			// Switching on needs a non-null first attacker. Without one the method returns after
			// the object toggle above, so the cameras and Tanhao markers stay as they were.
			if(get_AttackCount()==0 || AttackSoldiers[0]==null)
				return;
			mainCamera.enabled	= false;
			battleCamera.enabled	= true;
			// The coroutine is started by its string name because StopCoroutine("IE_FollowView")
			// in the off branch can only stop coroutines started that way.
			if(LookObject)StartCoroutine("IE_FollowView", LookObject);
			AttackArrow.SetActive(false);

		}
		else
		{
			fn_ViewTextNumHide();
			mainCamera.enabled	= true;
			battleCamera.enabled	= false;
			StopCoroutine("IE_FollowView");
			MainScript.fn_StopHandMotion_Tutorial();
		}
		// Tanhao markers on both sides are hidden while the battle view is on.
		fn_BattleView_TanhaoShow(!OnOff);
		oppScript.fn_BattleView_TanhaoShow(!OnOff);
		}catch (System.Exception e){UI.inst.AddTestText_Error(e);}
	}

	//	20180223
	bool IsInView()
	{
		// Counts CheckObject as visible when it lies in front of the camera (positive dot product)
		// and its viewport y is within 0..1. Viewport x is not checked.
		Vector2 viewportPoint = battleCamera.WorldToViewportPoint(CheckObject.position);
		Vector3 dir = (CheckObject.position - battleCamera.transform.position).normalized;
		return Vector3.Dot(battleCamera.transform.forward,dir)>0
		       && viewportPoint.y>=0 && viewportPoint.y<=1;
	}
	IEnumerator IE_FollowView(Transform lookObject)
	{
		// The camera sits 5 up and 2.5 back for player 1, or 5 back otherwise. Mathf.Lerp clamps
		// ratio to 0..1, so 3 or fewer attackers give no pull-back and 6 or more give 4 units back
		// along the camera's forward. For example, 5 attackers give ratio 0.67 and 2.67 units.
		float zPos	= fn_isPlayer1()? -(5-2.5f) : -5f; //20200509
		float ratio	= (AttackSoldiers.Count-3)/3f;
		Vector3 correction = battleCamera.transform.forward *
			Mathf.Lerp(0,-4f, ratio);
		Vector3 localPos = new Vector3(0,5,zPos)+correction;
		Vector3 pos = lookObject.position+localPos;
		// The camera snaps to the start position first, then slerps toward the target each frame
		// at Time.deltaTime*8. It stops once CheckObject is in view or lookObject is destroyed.
		// In-view is tested before moving, so an already visible object ends the follow right
		// after the snap.
		battleCamera.transform.position = pos;
		while(lookObject)
		{
			if(IsInView())yield break;
			pos = lookObject.position+localPos;
			battleCamera.transform.position =
				Vector3.Slerp(battleCamera.transform.position, pos , Time.deltaTime*8);
			yield return null;
		}
	}
	//====================================
	//========== 带兵攻击 I ==============
	//====================================
	public IEnumerator Sub_TeamAttacking(
		BlockScript PickBlock1_Script, BlockScript PickBlock2_Script, 
		Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)	//20180223
	{
		// Shows a power gain of 3+ExtraPower, animated from the picked block's screen position
		// toward the BT_Power button.
		Vector2 viewPower	= fn_GetObjectViewCoord(PickBlock1_Script.transform);
		Vector2 viewTotalPow	= fn_GetRectViewCoord(BT_Power);
		fn_UpdatePower(Localization.Get("IDS_BATTLE_PowerAttack"), 3+ExtraPower, true, viewPower, viewTotalPow);
		int Oppt_Index	= PickBlock1_Script.soldierScript.Team_Index;
		// Even Team_Index means the team lies along a row (Blocks[i, Y]), odd means along a column
		// (Blocks[X, i]).
		bool Team_HV	= Oppt_Index%2==0;	// true:横, false:竖
		// Compares the picked X with the mirrored target X. The result is 1 when greater, -1 when
		// smaller and 0 when equal; for example, X=4 and target X=2 compare 4 with 3 and give 1.
		int DaoLang_LCR = PickBlock1_Script.Coord_X>5-PickBlock2_Script.Coord_X?1:
			PickBlock1_Script.Coord_X<5-PickBlock2_Script.Coord_X?-1:0;
		fn_ResetAttackArray();
		//........纳入队员信息..............
		for(int i=0; i<6; i++)
		{
			SoldierScript sdr = (Team_HV? Blocks[i, PickBlock1_Script.Coord_Y] : Blocks[PickBlock1_Script.Coord_X, i]).soldierScript;
			if(sdr && sdr.Team_Index==Oppt_Index && FightList.ContainsKey(sdr.sID))
			{
				if(sdr.soldierType==SoldierScript.SoldierType.LANG)
				{
					var block = sdr.transform.parent.GetComponent<BlockScript>();
					DaoLang_LCR = GetLangIsHeroDir(block);
				}
				sdr.fn_SetAttackInit(DaoLang_LCR, PickBlock2_Script);
				Debug.Log("--设置战斗数据的兵："+sdr.sID);
				fn_AddSoldierToAttackArray(sdr);
				sdr.fn_SetFightData( FightList[sdr.sID] );
			}
		}
		//........状态检查判断点.............
		switch(PickBlock1_Script.soldierScript.soldierType)
		{
			case SoldierScript.SoldierType.GONG:
				// For GONG, the camera centres on the middle attacker's light effect (index
				// count/2, so 2 of 5). Shots start 0.08 s apart with block row + target row + 1
				// (row 2 and target row 3 give 6). The loop then waits frame by frame until the
				// whole team is done.
				for (int i = 0; i < get_AttackCount (); i++) {
					AttackSoldiers[i].WeapFXScript.fn_ResetGongPos ();
				}
				if (get_AttackCount () > 0) {
					fn_BattleView (true, AttackSoldiers [get_AttackCount() / 2].WeapFXScript.GetLightFX ());
				}
				for(int i=0; i<get_AttackCount(); i++)
				{
					var block = AttackSoldiers[i].transform.parent.GetComponent<BlockScript>();
					AttackSoldiers[i].fn_StartGongShoot(block.Coord_Y+PickBlock2_Script.Coord_Y+1);
					yield return new WaitForSeconds(0.08f);
				}
				Debug.Log("射击完成前");
				while(!fn_CheckTeamAttackDone())
				{
					yield return null;
				}
				Debug.Log("射击完成");
				break;
			case SoldierScript.SoldierType.PAO:
				// For PAO, shooters come from fn_GetTeamSoldiers, not AttackSoldiers, and fire
				// 0.15 s apart. A row team hits the mirrored column 5-ownX, a column team hits the
				// target's column, and both hit the target's row.
				int AttackCount = get_AttackCount();
				for(int i=0; i<AttackCount; i++)
				{
					AttackSoldiers[i].WeapFXScript.fn_ResetStonePos();
				}
				if(AttackCount>0)
					fn_BattleView(true, AttackSoldiers[get_AttackCount()/2].WeapFXScript.GetLightFX());
				List<SoldierScript>	Soldiers = fn_GetTeamSoldiers(Oppt_Index);
				for(int i=0; i<Soldiers.Count; i++)
				{
					int oppX=Team_HV? 5-Soldiers[i].transform.parent.GetComponent<BlockScript>().Coord_X : PickBlock2_Script.Coord_X;
					StartCoroutine(Soldiers[i].fn_PaoAttack( oppBlocks[oppX, PickBlock2_Script.Coord_Y] ));
					yield return new WaitForSeconds(0.15f);
				}
				while(!fn_CheckTeamAttackDone())
				{
					yield return null;
				}
				break;
			// Default case, the marching charge. MoveNum starts at 0.4, so the first whole step is
			// 0. The first check runs before the loop, and hol then holds that step so the loop
			// fires again only on a change.
			default:
				AttackHeroOderID=0;
				fn_CancelAttackingTeamLinkLine();
				//............设置参数.............
				fn_AttackRunSound(AttackSoldiers[0]);
				fn_CheckPlayLoopSound(AttackSoldiers[0]);
				fn_TeamRunAnim();
				bool NotRush = AttackSoldiers[0].fn_NotRushTeam();
				float  MoveNum = 0.4f;
				int LastMoveNum = (int)MoveNum;
				int hol =-10;
				//====== 旋转按着第一个士兵来 ============
				MoveObject.eulerAngles =  AttackSoldiers[0].transform.eulerAngles;
				//==========================
				Vector3 offSetPos = Vector3.zero;
				for (int i = 0; i < get_AttackCount(); i++) {
					offSetPos += AttackSoldiers [i].transform.position;
				}
				offSetPos /= get_AttackCount ();
				//..............洞穴..............
				int posID = fn_CheckHoleOut_GetPosID();
				Debug.Log (">> 查看攻击目标是否洞穴：  PickBlock2_Script:" + PickBlock2_Script
					+ "  HorV:" + (AttackSoldiers [0].Team_Index % 2 == 1)
					+ "  Hole_posID:" + posID
					+ "  有孟尝君:" + (playerHero == PlayerHero.孟尝君 || oppScript.playerHero == PlayerHero.孟尝君));
				// When either side has the 孟尝君 hero and some FightData entry has extend 5, the
				// centre x moves 70% toward the x of oppScript.slfBlocks at the returned id. For
				// example, x 0 toward 10 gives 7.
				if(playerHero==PlayerHero.孟尝君 || oppScript.playerHero == PlayerHero.孟尝君 )
				{
					if(posID>=0)
					{
					offSetPos = new Vector3(Mathf.Lerp(
							offSetPos.x, oppScript.slfBlocks[posID].transform.position.x,0.7f)
						, offSetPos.y, offSetPos.z);
					}
				}
				MoveObject.position = offSetPos;
				fn_BattleView (true, MoveObject);
				sub_TeamCheckAttack (LastMoveNum, FightList);
				hol = LastMoveNum;
				yield return null;
				// Each frame's step is min(deltaTime*RunSpeed, 0.03*RunSpeed), so a slow frame
				// cannot skip whole steps. For example, RunSpeed 10 with deltaTime 0.05 gives 0.5,
				// capped to 0.3. Attack checks fire only when the integer part of MoveNum changes.
				while(!fn_CheckTeamAttackDone())
				{
					//20170722
					float viewTime = Time.deltaTime * AttackSoldiers[0].RunSpeed;
					float vd = 0.03f*AttackSoldiers[0].RunSpeed;
					viewTime = Mathf.Min(viewTime,vd);
					fn_TeamForward(viewTime);	// 20180803
					MoveNum += viewTime;
					LastMoveNum = (int)MoveNum;
					if(LastMoveNum!=hol)
					{
						// With the 范蠡 hero, every living attacker looks for a TRAITOR ahead before
						// this step's attack checks, so a converted soldier joins the same step.
						if(playerHero==PlayerHero.范蠡)
						{
							for (int i = 0; i < get_AttackCount (); i++) {
								SoldierScript soldier = AttackSoldiers[i];
								if (soldier) {
									sub_CheckAddTRAITOR_Soldier (soldier, LastMoveNum, DaoLang_LCR, FightList);
								}
							}
						}
						Debug.Log("↑变化位置检查攻击  speed:"+viewTime+"  CurMoveNum:"+LastMoveNum+"  BackMoveNum:"+hol);
						hol = LastMoveNum;
						//......检查可以攻击的对象...........
						MainScript.fn_StopLoopSound();
						sub_TeamCheckAttack(LastMoveNum, FightList);
						//.......这里等待攻击者攻击完才能向前移动......
						if (NotRush)
						{
							if(!fn_CheckAttackDone_Once())
							{
								fn_TeamIdelAnim();
								while(!fn_CheckAttackDone_Once())
								{
									yield return null;
								}
							}
							fn_TeamRunAnim();
						}
						fn_CheckPlayLoopSound(AttackSoldiers[0]);
					}
					// Only MoveObject slows: go is 1 up to MoveNum 5, falls linearly to 0.5 at 7
					// and stays there. MoveNum 6 gives 0.75. MoveNum itself keeps its full rate.
					float ratio = (Mathf.Clamp(MoveNum,5,7)-5)/2f;
					float go = Mathf.Lerp(1,0.5f,ratio);
					MoveObject.Translate(Vector3.forward *viewTime*go, Space.Self);
					yield return null;
				}
				// Passive parameters on the opponent are reset only in the charge case. All cases
				// then clear the team's fight data.
				oppScript.fn_ResetSoldierParament_Passive();
				break;
		}
		fn_ClearTeamFightData();
	}
	/// <summary>
	/// Returns -1 when the block's X is below 5-oppScript.HeroPos1 and 1 otherwise, never 0.
	/// HeroPos1=2 makes X 0..2 give -1.
	/// </summary>
	public int GetLangIsHeroDir(BlockScript CurBlock)
	{
		if(CurBlock.Coord_X<5-oppScript.HeroPos1)
			return -1;
		return 1;
	}
	//...........检查是否向洞穴内攻击.........
	int fn_CheckHoleOut_GetPosID()
	{
		//20180223
		for (int i = 0; i < get_AttackCount(); i++)
		{
			// Returns the oppSoldierID of the first entry with extend 5 across all attackers'
			// FightData, or -1. Every entry scanned must hold an "extend" key.
			if(AttackSoldiers[i] && AttackSoldiers[i].FightData!=null)
			{
				foreach(KeyValuePair<int,
					List<Dictionary<string, int>>> kvp in AttackSoldiers[i].FightData)
				{
					foreach(Dictionary<string, int> kvp2 in kvp.Value)
					{
						if (kvp2 ["extend"] == 5) {
							return kvp2 ["oppSoldierID"];
						}
					}
				}
			}
		}
		return -1;
	}

	//.........检查士兵攻击..........
	void sub_TeamCheckAttack(int CurMoveNum, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		// Starts a check coroutine for each living attacker without waiting. Completion is read
		// later through fn_CheckTeamAttackDone or fn_CheckAttackDone_Once.
		for (int i = 0; i < get_AttackCount (); i++) {
			if (AttackSoldiers [i]) {
				StartCoroutine(AttackSoldiers [i].fn_CheckAttack (CurMoveNum, FightList));
			}
		}
	}
	//............战斗后重定位........
	public void fn_AttackAfter()
	{
		MainScript.fn_StopLoopSound();	//马等奔跑停止
		oppScript.fn_AffterRecoverShield();	//恢复精卫战纠正的盾
		fn_SetYiJieLastHp_TeamB();	//.对面义结血量重定
		skl_CheckHeroWarning();		//锁定英雄是否会有警告
		oppScript.skl_CheckHeroWarning();
		// The opponent is repositioned only while it still has hit points.
		if (oppScript.HitPoint > 0) {
			StartCoroutine (oppScript.IE_ResetOppPos ());
		}
	}
	//===================================
	void fn_ResetSoldierParament_Passive()
	{
		for (int i = 0; i < LISTNUM_Y; i++) {
			for (int j = 0; j < LISTNUM_X; j++) {
				// Resets passive parameters on every occupied cell of this player's own grid.
				if(Blocks[j, i].soldierScript)Blocks[j, i].soldierScript.fn_ResetParament_Passive();
			}
		}
	}
	//========================================
	public bool	GetSet_FrontKillHero
	{
		get{ return isFrontKillHero; }
		// Acts as a latch: once true it ignores every later set, including false, so clearing it
		// must go through isFrontKillHero directly.
		set{ if( !isFrontKillHero )isFrontKillHero=value; }
	}

	//..........把洞穴和循环链接结合起来...............
	public IEnumerator fn_TeamOrder_Entry(int OperateID)
	{
		isFirst		= true;
		// isFirst=true and fresh cell state must be in place before fn_TeamOrder runs.
		// fn_CheckNewTeams sets isFirst=false instead.
		fn_resetBlock();
		yield return StartCoroutine( fn_TeamOrder(OperateID) );
	}
	//..........连接攻击队伍...............
	int GetBlockPosID(BlockScript block)
	{
		return GetID (block.Coord_X,block.Coord_Y);
	}
	int GetID(int x, int y)
	{
		// Row-major id from 0 to 35 on the 6-wide grid; (x=2, y=3) gives 20, and id%6 and id/6
		// give the coordinates back.
		return y * 6 + x;
	}
	void fn_resetBlock()
	{
		// CrossStatus starts at 1 for soldiers already in a team and 0 otherwise. fn_ConnectTeams
		// later sets 2 for newly teamed cells, 4 for new cells of a row run crossing teams, 3 for
		// teamed cells joining a new run and 5 for their same-team column mates.
		for (int i = 0; i < 6 * 6; i++) {
			slfBlocks [i] = Blocks [i % 6, i / 6];
			ConnectDone [i] = false;
			bool isCheckLink = slfBlocks [i].soldierScript &&
			                   slfBlocks [i].soldierScript.Team_Index > 0;
			CrossStatus [i] = isCheckLink ? 1 : 0;
		}
	}
	//20180320 
	IEnumerator fn_CheckNewTeams(int OperateID)
	{
		isFirst = false;	//别连头了，头都已经组好了
		fn_resetBlock();
		// The column pass runs first and the row pass second, with a 0.15 s pause after each team
		// formed. Column runs skip teamed soldiers. Row runs can pass through soldiers teamed
		// after the reset, because ConnectDone is set only by the row pass.
		for (int i = 0; i < LISTNUM_X; i++) {
			for (int j = 0; j < LISTNUM_Y; j++) {
				if (fn_ConnectTeams (GetID (i, j), false, OperateID)) {
					yield return new WaitForSeconds (0.15f);
				}
			}
		}
		for (int i = 0; i < LISTNUM_Y; i++) {
			for (int j = 0; j < LISTNUM_X; j++) {
				if (fn_ConnectTeams (GetID (j, i), true, OperateID)) {
					yield return new WaitForSeconds (0.15f);
				}
			}
		}
		yield return StartCoroutine (fn_TeamOrder (OperateID));
		oppScript.skl_CheckHeroWarning();//强制执行对方警告
	}
	//.........士兵队伍连接..............
	bool fn_ConnectTeams(int id, bool Direction_HV, int OperateID)
	{
		// A run needs three or more cells. Its ids sit in LineConnect[0..connect_num-1], and
		// lastID is the run's final cell.
		int connect_num = fn_LoopConnectSoldiers( id, SoldierScript.SoldierType.NONE, 0, Direction_HV);
		if( connect_num<3 )return false;
		Dictionary<int, Dictionary<string, int>> ibm = WD_OperateResultList [OperateID];
		int lastID = LineConnect [connect_num - 1];
		bool isSkip = true;
		ArrayList cld = new ArrayList ();	// 检查这条横线上是否已经有组开始了，如果有就是交叉组队队了
		int y = id / 6;
		int scy = LISTNUM_Y;
		// A row run that crosses teamed soldiers is checked first. start_cross_Check counts rows
		// above y with a qualifying soldier in the run's X span, at most one per row. Then, for
		// each crossing column, it counts same-team soldiers, CrossStatus-3 soldiers and empty
		// cells. scy drops to the row of a teamed PAO with even Team_Index found past row 2.
		if (Direction_HV) {
			for (int i = 0; i < connect_num; i++) {
				SoldierScript sdp = slfBlocks [LineConnect [i]].soldierScript;
				if (sdp.Team_Index > 0) {
					cld.Add (LineConnect [i]);
				}
			}
			if (cld.Count>0) {
				int startX = LineConnect [0] % 6;
				int endX = lastID % 6;
				int start_cross_Check = 0;
				for (int i = 0; i < y; i++) {
					for (int j = startX; j <= endX; j++) {
						int posID = GetID (j, i);
						SoldierScript sdp = slfBlocks [posID].soldierScript;
						if (sdp) {
							if (CrossStatus [posID] == 1
								||((CrossStatus [posID] == 2		
									|| CrossStatus [posID] == 4) && 
									sdp.Team_Index%2==0)
								|| (CrossStatus [posID] == 3 || !sdp.fn_NotFlag_Captivate())
							) {
								start_cross_Check++;
								break;
							}
						}
					}
				}
				for (int i = 0; i < cld.Count; i++) {
					int pid = (int)cld [i];
					int ourNum = 0;	//检查相同阵营的兵的数量
					int endNum = 0;
					int crossNum = 0;	//检查交叉组的数量
					for (int j = 0; j < LISTNUM_Y; j++) {
						int posID = GetID (pid % 6, j);
						SoldierScript sdp = slfBlocks [posID].soldierScript;
						if (sdp) {
							if (sdp.Team_Index > 0) {
								if (CrossStatus [posID] == 3) {
									crossNum++;
								}
								if (sdp.Team_Index == slfBlocks [pid].soldierScript.Team_Index) {
									ourNum++;
								}
							}
							//........寻找终点............
							if (j > 2) {	//20180627
								if (sdp && sdp.soldierType == SoldierScript.SoldierType.PAO && sdp.Team_Index > 0 
									&& sdp.Team_Index%2==0) {
									scy = j;
								}
							}
						} else {
							endNum++;
						}
					}
					//......如果在这个方向找到了相应的交叉组队，则交叉为主.....
					if (ourNum + start_cross_Check >= scy || endNum == 0 || endNum>0 && crossNum+1>endNum) {
						isSkip = false;
						break;
					}
				}
			}
		}
		if (!isSkip) {
			return false;
		}


		// Server results are looked up by sID. The first soldier without an entry stops the loop,
		// yet the method still reports the team as formed.
		for (int i = 0; i < connect_num; i++) {
			int posID = LineConnect [i];
			SoldierScript sdp = slfBlocks [posID].soldierScript;
			if (!ibm.ContainsKey (sdp.sID)) {
				Debug.Log (AVATAR.avatarName + "  错误，没有 sID:" + sdp.sID + "  Connect_Num:" + connect_num);
				break;
			}
			Dictionary<string, int> out1 = ibm [sdp.sID];
			int Team_Index = sdp.Team_Index;
			// HP is applied as a delta (server hp minus current), so fn_UpdateHP sees the change.
			// maxHP, teamID and waitTime are then copied when the entry is not empty.
			if (Team_Index == 0) {
				if (out1.Count > 0) {
					sdp.fn_UpdateHP (out1 ["hp"] - sdp.HitPoint, "");
					sdp.HitPointMax = out1 ["maxHP"];
					sdp.Team_Index = out1 ["teamID"];
					sdp.fn_SetWT (out1 ["waitTime"], false);
				}
				//...............组队造车.................
				if (i == 0) {//...组队-生成行军车..
					Transform firstBlock = slfBlocks [posID].transform;
					Transform nextTransform = slfBlocks [lastID].soldierScript.transform;
					// If the last soldier sits in the first block itself, child 1 of that block is
					// used as the line's far end.
					if (nextTransform.parent == firstBlock) {
						nextTransform = firstBlock.GetChild (1);
					}
					Debug.Log (" ------------ soldierScript:" + sdp.transform.parent.name + "  Last:" + nextTransform.parent.name + "  Team_Index:" + sdp.Team_Index);
					fn_CreateLinkLine (sdp.transform, nextTransform, true);
				}
				//...........组队交叉加深颜色.............
				CrossStatus [posID] = 2;
				// Only the row pass fixes cells with ConnectDone, so cells claimed by a column
				// team stay open to row runs.
				if (Direction_HV) {
					ConnectDone [posID] = true;		//只有横组建成功才能定死
					if (cld.Count > 0) {	//横向
						CrossStatus [posID] = 4;
					}
				}
			} else {
				//...........组队交叉加深颜色.............
				ConnectDone [posID] = true;
				// A teamed soldier joining a new run marks itself 3. Every teammate in its column
				// that is not itself 3 becomes 5.
				CrossStatus [posID] = 3;	// 主动组队
				//20180622 判断同队伍的是不是已经交叉 队
				for (int j = 0; j < LISTNUM_Y; j++) {
					int p = GetID (posID % 6, j);
					SoldierScript play = slfBlocks [p].soldierScript;
					if (play && play.Team_Index == Team_Index) {//.... 相同队伍 如果不是主动组队则设置为 5
						if (CrossStatus [p] != 3) {	// 3表示主动发起方，如果是3则不变化
							CrossStatus [p] = 5;
						}
					}
				}
				// A crossID above 0 makes a clone in the same block. The clone takes teamID from
				// ibm, or 2 when ibm lacks crossID, and its copied line renderer is destroyed. The
				// head cell draws a new line to the terminal block's child 0. Other cells redirect
				// the cross team's existing line to the terminal block's child 1 if present, or
				// else to lrs.lastSoldier.
				int crossID = out1.ContainsKey("crossID") ? out1["crossID"]:0;
				if (crossID > 0) {
					Transform crossBlock = slfBlocks [posID].transform;
					Transform crossTran = fn_CloneNewSoldier (sdp.transform, crossBlock, crossID);
					Transform nbt = crossTran.Find ("NumberBottom");
					nbt.gameObject.SetActive (true);
					SoldierScript crossSoldier = crossTran.GetComponent<SoldierScript> ();
					int crossTeamID = ibm.ContainsKey (crossID) ? ibm [crossID] ["teamID"] : 2;//如果没有交叉兵的数据，则默认为2队
					crossSoldier.Team_Index = crossTeamID;

					Transform terminalBlock = slfBlocks [lastID].transform;
					Transform connetLastTf = crossTran.Find ("LineRendererPF(Clone)");
					if (connetLastTf) {
						DestroyImmediate (connetLastTf.gameObject);
					}
					if (i == 0) {//...横风组队的组队-生成行军车..
						Transform firstSoldier = terminalBlock.GetChild (0);
						Debug.Log (" ============F组头交叉(横)=============  First:" + crossTran.parent.name + "  Last:" + terminalBlock.name + "  Team_Index:" + crossSoldier.Team_Index+ "  lastSoldier:"+firstSoldier+"  childCount:"+terminalBlock.childCount);
						fn_CreateLinkLine (crossTran, firstSoldier, true);
					} else {
						Debug.Log (" ============L非组头交叉(横)=============  crossBlock:" + crossBlock.name + "  ChildCount:" + crossTran.parent.childCount+ "  crossTeamID:"+crossTeamID + "  CurBlock:" + crossTran.parent.name);
						//...........横风交叉的第一个士兵已经生成..........
						BlockScript BlockScriptCross = fn_GetTeamBlock (crossTeamID);
						Transform cross = BlockScriptCross ?
							BlockScriptCross.soldierScript.transform : fn_GetCrossTeamSoldier (crossTeamID).transform;
						Transform CrossWay = (cross != null ? cross.Find ("LineRendererPF(Clone)") : null);
						if (CrossWay) {
							LineRenderScript lrs = CrossWay.GetComponent<LineRenderScript> ();
							Transform lastSoldier = lrs.lastSoldier;
							if (terminalBlock.childCount > 1) {
								lastSoldier = terminalBlock.GetChild (1);
							}
							Debug.Log (" ==设置非组头链接==  First:" + cross.name + "  Last:" + lastSoldier.name + "  crossBlock:" + crossBlock.name + "  lastBlock:" + terminalBlock.name);
							lrs.fn_UpdateLinkPos (cross, lastSoldier);
						}
					}
					StartCoroutine (crossSoldier.IE_Shockwave (SoldierScript.ShockColor.Intensify));
				}
			}
			StartCoroutine(sdp.IE_Shockwave(SoldierScript.ShockColor.Intensify));
		}
		return true;
	}

	//..............深度遍历得到士兵的连接关系..................
	int fn_LoopConnectSoldiers(int id, SoldierScript.SoldierType soldierType, int connect_count, bool Direction_HV)
	{
		// Walks one cell at a time, right (+1) or down (+6), appending same-type soldiers to
		// LineConnect and returning the count. A NONE type starts a new run at index 0. The walk
		// stops at a ConnectDone cell, an empty cell, a cell failing the captivate flag check, a
		// changed type, a traitor, a teamed soldier in the column pass or with CrossStatus 1, or
		// an id already in the run. A row MA, MA, MA, JU from x=0 gives 3.
		if (ConnectDone[id])return connect_count;
		SoldierScript soldier = slfBlocks [id].soldierScript;
		if (soldier == null)return connect_count;
		if (!soldier.fn_NotFlag_Captivate() || soldier.OrgSoldierType != soldier.soldierType || soldier.GetSet_TRAITOR)	//不能行军组队形
			return connect_count;
		if (soldier.Team_Index > 0) {//检查组单
			if (CrossStatus [id] == 1)
				return connect_count;
			if ( !Direction_HV)
				return connect_count;
		}
		//20180622
		for (int i = 0; i < connect_count; i++)
		{
			if (LineConnect[i].Equals(id))return connect_count;
		}
		bool isRecord = false;
		if (soldierType == SoldierScript.SoldierType.NONE) {
			LineConnect [0] = id;
			connect_count = 1;
			isRecord = true;
		} else if(soldier.soldierType==soldierType){
			LineConnect [connect_count++] = id;
			isRecord = true;
		}
		if (isRecord) {
			int x = id % 6;
			int y = id / 6;
			if ( Direction_HV ) // 横向
			{
				if (x + 1 < LISTNUM_X) {
					connect_count = fn_LoopConnectSoldiers (id + 1, soldier.soldierType, connect_count, Direction_HV);
				}
			}else {
				if (y + 1 < LISTNUM_Y) {
					connect_count = fn_LoopConnectSoldiers (id + 6, soldier.soldierType, connect_count, Direction_HV);
				}
			}
		}
		return connect_count;
	}

	//.......获得队伍的范围.........
	public void fn_GetTeamRange( bool HorV,  int Fixed_XY, int TeamNum, ref int RangeMin, ref int RangeMax )
	{
		// Finds the first contiguous stretch of TeamNum cells along the given row (HorV) or
		// column. For example, teams [0,2,2,2,0,2] give 1..3 and the last cell is ignored.
		// RangeMin and RangeMax keep the caller's values when no cell matches.
		int Count = 0;
		for (int i = 0; i < 6; i++) {
			SoldierScript sdr = (HorV ? slfBlocks [GetID (i, Fixed_XY)] : slfBlocks [GetID (Fixed_XY, i)]).soldierScript;
			if (sdr && sdr.Team_Index == TeamNum) {
				if (Count == 0)
					RangeMin = i;
				RangeMax = i;
				Count++;
			} else if (Count > 0)
				break;
		}
	}
}
