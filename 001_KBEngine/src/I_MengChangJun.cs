/*
 * Lets the hero place three connected holes, first on the battle line and then on the battle line
 * or either board, and keeps them alive for a limited number of rounds. fn_isSkillUseable steps
 * through the placements using PlaceCount and place3Hole, highlighting what can be reached next,
 * and sends to the server after the third. SetParament_Server packs each chosen block into an area
 * digit plus a two-digit position, and fn_ServerHoleCreate unpacks such values to rebuild holes on
 * clients and after relogin. fn_CreateHole links every portal hole with the attack and defense
 * holes in AllHoles, whatever order they are created in. Each round end counts LifeRound down,
 * grows the holes at 2, and removes them when they have been used or the count reaches 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class I_MengChangJun : HeroClass.Skill_Base {
	/// <summary>
	/// Transforms of every hole that currently exists; fn_DestroyAllHole empties it.
	/// </summary>
	ArrayList AllHoles = new ArrayList();
	/// <summary>
	/// Number of holes placed so far in this use, from 0 to 3; it selects the branch in
	/// fn_isSkillUseable.
	/// </summary>
	int PlaceCount;
	/// <summary>
	/// Blocks chosen in placement order; SetParament_Server reads all three.
	/// </summary>
	BlockScript[] place3Hole = new BlockScript[3];

	const int RangeGrid = 3;

	/// <summary>
	/// isHasHole disables the skill button; isHoleUsed makes the next round end remove the holes.
	/// </summary>
	bool isHasHole = false;
	bool isHoleUsed = false;

	/// <summary>
	/// Hole scale while the holes are new, and the scale they grow to once LifeRound reaches 2.
	/// </summary>
	const float StartSize = 0.9f;
	const float LastSize = 1.3f;

	[HideInInspector]
	public int LifeRound;

	Transform BattleLine;

	public override void fn_Init()
	{
		BattleLine = GameObject.Find("BattleLine").transform;
	}

	public override void fn_SkillMode_Reset()
	{
		playerScript.fn_ClearAllShow();
		playerScript.fn_ShowBattleLine(true);

		PlaceCount = 0;
		place3Hole = new BlockScript[3];
		BackupPickTrans = null;
	}




	/// <summary>
	/// Writes the remaining rounds onto every hole's NumberBottom label and marks the holes as new
	/// only when the count is 3.
	/// </summary>
	void fn_SetHoleRound(int RoundNum)
	{
		LifeRound = RoundNum;
		for (int i = 0; i < AllHoles.Count; i++)
		{
			Transform Hole = (Transform) AllHoles[i];
			Hole.GetComponent<FX_Hole>().isInit = LifeRound == 3;
			Hole.Find ("NumberBottom").GetChild (0).GetComponent<TextMesh> ().text = LifeRound.ToString ();
		}
	}


	public override IEnumerator fn_SkillUsed_RoundEnd()
	{
		Debug.Log ("fn_SkillUsed_RoundEnd  isHasHole:" + isHasHole + "  isHoleUsed:" + isHoleUsed + "  PlaceCount:" + PlaceCount + "  LifeRound:" + LifeRound + "  AllHoles:" + AllHoles.Count);

		// A placement left after one or two holes at round end is dropped, and the skill resets to
		// allow a new placement.
		if (PlaceCount > 0 && PlaceCount < 3)
		{
			//如果 回合开始时 孟尝君才选择一个点，则重置孟尝君状态为 不可以放置
			fn_DestroyAllHole();
			yield break;
		}
		else
		{
			if (isHasHole)
		    {
				// With 3 rounds left, one round end gives 2, which runs the growth step below; the
				// next gives 1, and the one after gives 0, which removes the holes.
				LifeRound -= 1;
				fn_SetHoleRound (LifeRound);
				
				if (isHoleUsed || LifeRound == 0) {
					fn_DestroyAllHole ();
				}
		 		else if (LifeRound == 2)
			    {
					float Delay = 0.3f;
					while (Delay > 0){
						// Delay falls from 0.3 to 0, so the lerp factor 1 - Delay/0.3 goes from 0
						// to 1 and the scale moves from 0.9 to 1.3.
						Delay = Mathf.Clamp01 (Delay - Time.deltaTime);
						for (int i = 0; i < AllHoles.Count; i++)
						{
							((Transform)AllHoles [i]).GetChild (1).localScale = Vector3.Lerp (Vector3.one * StartSize, Vector3.one * LastSize, 1 - Delay / 0.3f);
						}
						yield return 0;
					}
					for (int i = 0; i < AllHoles.Count; i++)
					{
						((Transform)AllHoles [i]).Find ("NumberBottom").gameObject.SetActive (true);
					}
				}
			}
		}

		Debug.Log ("结束回合：  AllHoles:" + AllHoles.Count);

		yield return null;
	}



	public override void fn_SkillMode_Drag()
	{
		// The pick frame is updated only when the block under the pointer changes.
		if (Pick_2 != BackupPickTrans)
		{
			if (fn_isPicking2HighOrSelect())
			{
				if (Pick_2.CompareTag("Block")) //是棋盘
				{
					playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
				}
				else    //是排兵或战略位
				{
					playerScript.fn_SetPickFrameShow(1, PickBlock2_Script);
				}
			}
			else
			{
				playerScript.fn_SetPickFrameShow(0, null);
			}
		}

		BackupPickTrans = Pick_2;
	}



	/// <summary>
	/// Highlights the block unless it cannot take a hole. Both tests sit inside the child loop, so
	/// they apply only to a block with at least one child.
	/// </summary>
	void Sub_TestBlocksShow (BlockScript CurBlock)
	{
		Transform blockTrans = CurBlock.transform;
		SoldierScript soldierScript = CurBlock.soldierScript;
		
		bool isFree = true;
		for (int j = 0; j < blockTrans.childCount; j++) {
			if (blockTrans.GetChild (j).GetComponent<FX_Hole> () || (soldierScript && soldierScript.soldierType == SoldierScript.SoldierType.FLAG)) {
				isFree = false;
			}
		}
		if (isFree) {
			CurBlock.fn_ChangeDisplayState (BlockScript.DisplayState.HIGHLIGHT, false);
		} else {
			CurBlock.fn_ChangeDisplayState (BlockScript.DisplayState.NORMAL, false);
		}
	}


	/// <summary>
	/// Highlights blocks whose step count from column CurRow is under RangeGrid. The count is the
	/// column distance plus the row, and the column is mirrored with 5 - x on the board facing
	/// away.
	/// </summary>
	public void fn_RangeBlocksShow(int CurRow)
	{
		for (byte y = 0; y < LISTNUM_Y; y++)
		{
			for (byte x = 0; x < LISTNUM_X; x++)
			{
				//判断是我方还是敌方的战地
				bool IsPlayer1 = PlayerTrans.name.Equals("Player1");
				
				//根据四个夹角的步数，判断可放置区域
				int PlayerSteps = Mathf.Abs(IsPlayer1 ? x - CurRow : 5 - x - CurRow) + y;
				int EnemySteps = Mathf.Abs(IsPlayer1 ? 5 - x - CurRow : x - CurRow) + y;
				
				if (PlayerSteps < RangeGrid) {
					// PlayerBlock
					Sub_TestBlocksShow (Blocks [x, y]);
				}
				if (EnemySteps < RangeGrid) {
					// EnemyBlock
					Sub_TestBlocksShow (oppBlocks [x, y]);
				}
			}
		}
	}



	public void fn_RangeBattleLineShow (int FirstPos)
	{
		for (byte x = 0; x < LISTNUM_X; x++) {
			Transform Block = BattleLine.GetChild (x);
			// Highlights empty battle-line slots within RangeGrid of the first hole; with FirstPos
			// 1 that is slots 0 to 4. All other slots are set to NORMAL and tinted yellow.
			if (Mathf.Abs (x - FirstPos) < RangeGrid + 1 && Block.childCount == 0) {
				Block.GetComponent<BlockScript> ().fn_ChangeDisplayState (BlockScript.DisplayState.HIGHLIGHT, false);
			} else {
				Block.GetComponent<BlockScript> ().fn_ChangeDisplayState (BlockScript.DisplayState.NORMAL, false);
				Block.GetComponent<Renderer> ().material.color = Color.yellow * 0.7f;
			}
		}
	}
	

	public override bool fn_isButtonabel_Special()
	{
		return !isHasHole;
	}


	public override void fn_isSkillUseable()
	{
		if (fn_isPicking2HighOrSelect())
		{
			// A hole on the battle line is always a portal; outside it, the mode depends on whose
			// board the block is on.
			bool IsPutInBattleLine = PickBlock2_Script.transform.parent == BattleLine;
			switch (PlaceCount)
			{
				case 0:
					PlaceCount = 1;
					fn_CreateHole(FX_Hole.HoleMode.Portal, PickBlock2_Script);
					place3Hole[0] = PickBlock2_Script;
					fn_RangeBattleLineShow(PickBlock2_Script.Coord_X);
					fn_RangeBlocksShow(PickBlock2_Script.Coord_X);

					// Clearing the backup makes the next drag redraw the pick frame even over the
					// same block.
					BackupPickTrans = null;
					break;
				case 1:
					PlaceCount = 2;
					place3Hole[1] = PickBlock2_Script;

					if (IsPutInBattleLine)
					{
						fn_CreateHole(FX_Hole.HoleMode.Portal, PickBlock2_Script);
						playerScript.fn_ShowBattleLine(false);
						fn_RangeBlocksShow(PickBlock2_Script.Coord_X);
					}
					else if (PickBlock2_Script.transform.parent == PlayerTrans) //是守卫传送
					{
						fn_CreateHole(FX_Hole.HoleMode.Defense, PickBlock2_Script);
						// After a defense hole the hero's own blocks are cleared, leaving only
						// enemy blocks and the remaining highlights for the third pick.
						playerScript.fn_ClearBlocksShow(1);
					}
					else //攻击传送
					{
						fn_CreateHole(FX_Hole.HoleMode.Attack, PickBlock2_Script);
					
						for (byte y = 0; y < LISTNUM_Y; y++)
						{
							// The enemy column just used is cleared, so a second attack hole
							// cannot go in the same column.
							oppBlocks[PickBlock2_Script.Coord_X, y].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
						}
					}
					BackupPickTrans = null;
					break;
				case 2:
					PlaceCount = 3;
					place3Hole[2] = PickBlock2_Script;

					if (IsPutInBattleLine)
					{
						fn_CreateHole(FX_Hole.HoleMode.Portal, PickBlock2_Script);
					}
					else if (PickBlock2_Script.transform.parent == PlayerTrans)
					{
						fn_CreateHole(FX_Hole.HoleMode.Defense, PickBlock2_Script);
					}
					else
					{
						fn_CreateHole(FX_Hole.HoleMode.Attack, PickBlock2_Script);
					}

					SEND_SERVER();
					break;
			}
		}
		else
		{
			playerScript.fn_SetPickFrameShow(0, null);
		}
	}


	void fn_DestroyAllHole()
	{
		// Runs backwards so RemoveAt never shifts an entry that is still to be visited.
		for (int i = AllHoles.Count - 1; i >= 0 ; i--)
		{
			Object.DestroyImmediate(((Transform) AllHoles[i]).gameObject);
			AllHoles.RemoveAt(i);
		}

		isHasHole = false;
		isHoleUsed = false;
		LifeRound = 0;
		PlaceCount = 0;
		place3Hole = new BlockScript[3];
	}

	public override void fn_SkillCancel()
	{
		fn_DestroyAllHole();
	}







	/// <summary>
	/// Spawns a hole on holeBlock and links it both ways with the block. isInit chooses between the
	/// small, unlabelled new look and the grown, labelled one.
	/// </summary>
	Transform fn_CreateHole(FX_Hole.HoleMode holeMode, BlockScript holeBlock, bool isInit = true)
	{
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_PutDown);

		Transform Hole = Instantiate(playerScript.MainScript.Hole) as Transform;
		Hole.gameObject.layer = LayerMask.NameToLayer("Hole");
		Hole.position = holeBlock.transform.position;

		Transform HolePart = Hole.Find ("Model_Hole");
		Material HoleMat = Hole.GetChild(0).GetComponent<Renderer>().material;
		Transform NumberBottom = Hole.Find ("NumberBottom");
	
		// Random.Range on ints excludes the upper bound, so the yaw is -30 to 29 degrees.
		HolePart.localEulerAngles = new Vector3(0, Random.Range(-30, 30), 0);

		float Scale = isInit ? StartSize : LastSize;
		HolePart.localScale = Vector3.one * Scale;
		NumberBottom.gameObject.SetActive (!isInit);
		// For the second player the round label moves to z 0.35 in local space.
		if (!playerScript.fn_isPlayer1 ()) {
			NumberBottom.localPosition = new Vector3 (NumberBottom.localPosition.x, NumberBottom.localPosition.y, 0.35f);
		}

		AllHoles.Add (Hole);
		FX_Hole Hole_Script = Hole.GetComponent<FX_Hole>();
		Hole_Script.GetSetSelfPlayer = playerScript;
		Hole_Script.GetSetSelfSkillScript = this;
		Hole_Script.holeMode = holeMode;
		holeBlock.Hole = Hole_Script;
		Hole_Script.SelfBlock = holeBlock;


		// A new portal collects every attack hole into the first empty AttackHoles slots and takes
		// the defense hole. A new attack or defense hole registers itself with every existing
		// portal, so the links are complete in any creation order.
		if (holeMode == FX_Hole.HoleMode.Portal)
		{
			Hole.parent = holeBlock.transform;
			Hole.name = "Hole_Portal";
			HoleMat.mainTexture = playerScript.MainScript.HoleIcon[0].texture;
			
			for (int i = 0; i < AllHoles.Count; i++)
			{
				FX_Hole holeScript = ((Transform)AllHoles[i]).GetComponent<FX_Hole>();
				if (holeScript.holeMode == FX_Hole.HoleMode.Attack)
				{
					for (int j = 0; j < Hole_Script.AttackHoles.Length; j++)
					{
						if (Hole_Script.AttackHoles[j] == null)
						{
							Hole_Script.AttackHoles[j] = holeScript;
							break;
						}
					}
				}
				else if (holeScript.holeMode == FX_Hole.HoleMode.Defense)
				{
					Hole_Script.DefenseHole = holeScript;
				}
			}
		}
		else if (holeMode == FX_Hole.HoleMode.Attack)
		{
			// Attack and defense holes hang under SkillObjects_Parent rather than the block, and
			// both use HoleIcon[1].
			Hole.parent = playerScript.MainScript.SkillObjects_Parent;
			Hole.name = "Hole_Attack";
			HoleMat.mainTexture = playerScript.MainScript.HoleIcon[1].texture;
			
			for (int i = 0; i < AllHoles.Count; i++)
			{
				FX_Hole holeScript = ((Transform)AllHoles[i]).GetComponent<FX_Hole>();
				if (holeScript.holeMode == FX_Hole.HoleMode.Portal)
				{
					for (int j = 0; j < holeScript.AttackHoles.Length; j++)
					{
						if (holeScript.AttackHoles[j] == null)
						{
							holeScript.AttackHoles[j] = Hole_Script;
							break;
						}
					}
				}
			}
		
		}
		else if (holeMode == FX_Hole.HoleMode.Defense)
		{
			Hole.parent = playerScript.MainScript.SkillObjects_Parent;
			Hole.name = "Hole_Defense";
			HoleMat.mainTexture = playerScript.MainScript.HoleIcon[1].texture;
			
			for (int i = 0; i < AllHoles.Count; i++)
			{
				FX_Hole holeScript = ((Transform)AllHoles[i]).GetComponent<FX_Hole>();
				if (holeScript.holeMode == FX_Hole.HoleMode.Portal)
				{
					holeScript.DefenseHole = Hole_Script;
				}
			}
		
		}

		return Hole;
	}






	public override void SetParament_Server()
	{
		Para1 = SetComStr(place3Hole[0]);
		Para2 = SetComStr(place3Hole[1]);
		Para3 = SetComStr(place3Hole[2]);
	}

	/// <summary>
	/// Joins AreaID with the block ID padded to two digits; AreaID 2 with ID 7 gives "2"+"07" =
	/// 207, which fn_ServerHoleCreate splits back with /100 and %100.
	/// </summary>
	int SetComStr (BlockScript block)
	{
		return int.Parse ("" + block.AreaID + "" + GetID (block.Coord_X, block.Coord_Y).ToString ().PadLeft (2, '0'));
	}


	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		for (int i = 0; i < idList.Count; i += 3)
		{
			int areaID = (int)idList[i] / 100;
			int posID = (int)idList[i] % 100;
			Debug.Log ("Player1:" + playerScript.fn_isPlayer1 () + ":  areaID:" + areaID + "  posID:" + posID);
		}
		// With skillID 0, only Player1 removes its holes here.
		if (skillID == 0)
		{
			if (playerScript.fn_isPlayer1())
			{
				fn_DestroyAllHole();
				yield break;
			}
		}

		isHasHole = true;
		// The local Player1 hero already built its holes while placing them, so it only takes the
		// round count from idList[1].
		if (playerScript.AVATAR.isPlayer() && playerScript.fn_isPlayer1())
		{
			int remainRound  = (int)idList[1];
			fn_SetHoleRound(remainRound);
		}
		else
		{
			fn_ServerHoleCreate(idList);
		}

		yield return 0;
	}

	public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		if (skillID == 2)
		{
			// With skillID 2, a value of 1 in idList[0] marks the holes as used.
			isHoleUsed = (int)idList[0] == 1;
		}

		if (isHoleUsed)
		{
			fn_SetHoleRound(1);
		}

		yield return 0;
	}






	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{
		Debug.Log("孟尝君重连：" + idList.Count);

		// The list is replaced rather than destroyed, and any item in idList means holes exist.
		AllHoles = new ArrayList();
		isHasHole = idList.Count > 0;
		if (isHasHole)
		{
			fn_ServerHoleCreate(idList);
		}
	}

	void fn_ServerHoleCreate(List<object> idList)
	{
		// Holes come in triples: each first value is a packed block, and the list-wide idList[1]
		// and idList[2] give the rounds and the status. Status 0 means the holes are new, and
		// status 2 means they are used.
		int Status = (int)idList[2];
		bool isInit = Status == 0;
		
		for (int i = 0; i < idList.Count; i += 3)
		{
			int areaID = (int)idList[i] / 100;
			int posID = (int)idList[i] % 100;
			
			BlockScript holeBlock = null;
			if (areaID == 0)
			{
				if (!playerScript.fn_isPlayer1())
				{
					// The battle-line index is mirrored for the second player, so position 1
					// becomes 4.
					posID = 5 - posID;
				}
				holeBlock = playerScript.BattleLine.GetChild(posID).GetComponent<BlockScript>();
			}
			else if (areaID == 1)
			{
				holeBlock = playerScript.slfBlocks[posID];
			}
			else if (areaID == 2)
			{
				holeBlock = playerScript.oppScript.slfBlocks[posID];
			}
			
			
			Debug.Log("Player1:" + playerScript.fn_isPlayer1() + "idList  " + i / 3 + ":  areaID:" + areaID + "  posID:" + posID + "  status:"+Status);
			// The area decides the mode: 0 gives a portal, 1 a defense hole on the hero's blocks,
			// and 2 an attack hole on the opponent's.
			if (areaID == 0)  //战略
			{
				fn_CreateHole(FX_Hole.HoleMode.Portal, holeBlock, isInit);
			}
			else if (areaID == 1)
			{
				fn_CreateHole(FX_Hole.HoleMode.Defense, holeBlock, isInit);
			}
			else if (areaID == 2)
			{
				fn_CreateHole(FX_Hole.HoleMode.Attack, holeBlock, isInit);
			}
		}

		fn_SetHoleRound((int)idList [1]);
		isHoleUsed = Status == 2;
	}
}
