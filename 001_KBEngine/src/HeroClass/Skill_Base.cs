/*
 * A base MonoBehaviour for hero skills that links the board, the player and the server request.
 * fn_SetInitParament copies board and soldier references from a PlayerScript and then calls the
 * fn_Init hook. fn_SetPick1 and fn_SetPick2 store the picked block transforms in static fields,
 * which every skill instance shares. They also encode each pick into Pos1 or Pos2 as a (cell id,
 * area id) pair, or as (-1, -1) when there is no usable pick. SEND_SERVER lets a subclass fill in
 * the parameters and then forwards them, while the other virtual hooks do nothing by default.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HeroClass
{
	public class Skill_Base : MonoBehaviour
	{
		public PlayerScript playerScript;
		[HideInInspector]
		public Transform PlayerTrans;
		[HideInInspector]
		public BlockScript[,] Blocks;
		[HideInInspector]
		public BlockScript[,] oppBlocks;
		[HideInInspector]
		public Transform[] SoldierLibrary;
		[HideInInspector]
		public Transform Barrack;
		/// <summary>
		/// These pick fields are static, so a pick set through one skill instance is seen by every
		/// other Skill_Base instance.
		/// </summary>
		public static Transform Pick_1;
		public static Transform Pick_2;
		public static BlockScript PickBlock1_Script;
		public static BlockScript PickBlock2_Script;
		[HideInInspector]
		public bool isPick1DownSuccess;
		[HideInInspector]
		public Transform BackupPickTrans;
		/// <summary>
		/// The value (-1, -1) marks "no valid pick", and fn_SetPick1 and fn_SetPick2 reset to it.
		/// </summary>
		public Vector2 Pos1 = new Vector2(-1f, -1f);
		public Vector2 Pos2 = new Vector2(-1f, -1f);
		public int Para1;
		public int Para2;
		public int Para3;
		protected int LISTNUM_X = 6;
		protected int LISTNUM_Y = 6;
		[HideInInspector]
		public string Path_SkillAddition;
		[HideInInspector]
		public string Path_Soldiers;

		/// <summary>
		/// This is a row-major index on a grid six cells wide, so x=2, y=3 gives 3*6+2=20.
		/// </summary>
		public int GetID(int x, int y)
		{
			return y * 6 + x;
		}

		/// <summary>
		/// This inverts GetID, so id 20 gives x=20%6=2 and y=20/6=3.
		/// </summary>
		public Skill_Base.CoordXY GetXY(int id)
		{
			Skill_Base.CoordXY result = default(Skill_Base.CoordXY);
			result.x = id % 6;
			result.y = id / 6;
			return result;
		}

		public virtual void SetParament_Server()
		{
		}

		/// <summary>
		/// SetParament_Server must run first so that subclass overrides can set Para1–Para3 and
		/// Pos1/Pos2 before they are sent.
		/// </summary>
		public void SEND_SERVER()
		{
			this.SetParament_Server();
			this.playerScript.fn_reqUseSkill_Server(this.Para1, this.Para2, this.Para3, this.Pos1, this.Pos2);
		}

		public virtual void Start()
		{
		}

		public virtual void fn_Init()
		{
		}

		/// <summary>
		/// fn_Init is called last so that overrides already see Blocks, oppBlocks, Barrack,
		/// SoldierLibrary and PlayerTrans filled in from playerScript.
		/// </summary>
		public void fn_SetInitParament(PlayerScript playerScr)
		{
			this.Path_SkillAddition = Application.dataPath + "/3DModels/SkillsAddition/Addition_Prefabs";
			this.Path_Soldiers = Application.dataPath + "/3DModels/Soldiers/Soldiers_Prefabs";
			this.playerScript = playerScr;
			this.Blocks = this.playerScript.Blocks;
			this.oppBlocks = this.playerScript.oppBlocks;
			this.Barrack = this.playerScript.Barrack;
			this.SoldierLibrary = this.playerScript.SoldierLibrary;
			this.PlayerTrans = this.playerScript.transform;
			this.fn_Init();
		}

		public void fn_SetPick1(Transform pick)
		{
			Skill_Base.Pick_1 = pick;
			Skill_Base.PickBlock1_Script = ((Skill_Base.Pick_1 != null) ? Skill_Base.Pick_1.GetComponent<BlockScript>() : null);
			// Pos1 is encoded only for a highlighted block; otherwise it becomes (-1, -1) even
			// though Pick_1 stays stored. For example, a highlighted block at (2,3) in area 1
			// gives Pos1 = (20, 1).
			if (this.fn_isPicking1High())
			{
				this.Pos1 = new Vector2(this.GetID(Skill_Base.PickBlock1_Script.Coord_X, Skill_Base.PickBlock1_Script.Coord_Y), Skill_Base.PickBlock1_Script.AreaID);
				return;
			}
			this.Pos1 = Vector2.one * -1f;
		}

		public void fn_SetPick2(Transform pick)
		{
			Skill_Base.Pick_2 = pick;
			Skill_Base.PickBlock2_Script = ((Skill_Base.Pick_2 != null) ? Skill_Base.Pick_2.GetComponent<BlockScript>() : null);
			// Unlike the first pick, Pos2 is encoded for any transform that has a BlockScript,
			// whatever its display state.
			if (Skill_Base.PickBlock2_Script != null)
			{
				this.Pos2 = new Vector2(this.GetID(Skill_Base.PickBlock2_Script.Coord_X, Skill_Base.PickBlock2_Script.Coord_Y), Skill_Base.PickBlock2_Script.AreaID);
				return;
			}
			this.Pos2 = Vector2.one * -1f;
		}

		public bool fn_Pick1isSoldier()
		{
			// Both pick checks need the block to pass playerScript.fn_IsBlockPickable and to hold
			// a soldierScript. This check accepts Team_Index == 0, while fn_Pick1isTeam accepts
			// values above 0.
			return this.playerScript.fn_IsBlockPickable(Skill_Base.PickBlock1_Script, true) && Skill_Base.PickBlock1_Script.soldierScript && Skill_Base.PickBlock1_Script.soldierScript.Team_Index == 0;
		}

		public bool fn_Pick1isTeam()
		{
			return this.playerScript.fn_IsBlockPickable(Skill_Base.PickBlock1_Script, true) && Skill_Base.PickBlock1_Script.soldierScript && Skill_Base.PickBlock1_Script.soldierScript.Team_Index > 0;
		}

		public bool fn_isPicking2HighOrSelect()
		{
			return Skill_Base.PickBlock2_Script != null && (Skill_Base.PickBlock2_Script.displayState == BlockScript.DisplayState.HIGHLIGHT || Skill_Base.PickBlock2_Script.displayState == BlockScript.DisplayState.SELFSELECT);
		}

		private bool fn_isPicking1High()
		{
			return Skill_Base.PickBlock1_Script != null && Skill_Base.PickBlock1_Script.displayState == BlockScript.DisplayState.HIGHLIGHT;
		}

		public bool fn_isPicking2High()
		{
			return Skill_Base.PickBlock2_Script != null && Skill_Base.PickBlock2_Script.displayState == BlockScript.DisplayState.HIGHLIGHT;
		}

		public virtual void fn_SkillMode_Reset()
		{
		}

		public virtual void fn_SkillMode_PickDown()
		{
		}

		public virtual void fn_SkillMode_Drag()
		{
		}

		public virtual void fn_isSkillUseable()
		{
		}

		/// <summary>
		/// The base version returns true, and subclasses override it to add their own condition.
		/// </summary>
		public virtual bool fn_isButtonabel_Special()
		{
			return true;
		}

		public virtual void fn_SkillCancel()
		{
		}

		public virtual void fn_UseClickSkill()
		{
		}

		/// <summary>
		/// The default coroutines yield once and end, so callers can always yield on them, even for
		/// skills that override nothing.
		/// </summary>
		public virtual IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
		{
			yield return null;
		}

		public virtual IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
		{
			yield return null;
		}

		public virtual void fn_SkillUsed_RoundStart()
		{
		}

		public virtual IEnumerator fn_SkillUsed_RoundEnd()
		{
			yield return null;
		}

		public virtual void fn_UseActionPoint()
		{
		}

		public virtual void fn_CallAdditional()
		{
		}

		public virtual IEnumerator fn_AttackAffter_Skill(int oppOID = 0)
		{
			yield return null;
		}

		public virtual void fn_SetRelogin(List<object> buffList, List<object> idList)
		{
		}

		public virtual void fn_ClearObjects()
		{
		}

		/// <summary>
		/// This holds the column and row pair returned by GetXY.
		/// </summary>
		public struct CoordXY
		{
			public int x;
			public int y;
		}
	}
}
