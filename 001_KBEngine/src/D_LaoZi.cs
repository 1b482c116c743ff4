/*
 * Hides one of the player's own teams by passing a protect ID to each of its soldiers, and later
 * lifts the hiding soldier by soldier. Targeting highlights own teams through playerScript, then
 * returns soldiers that are already hidden to normal so they cannot be chosen. A valid second pick
 * is sent with its team index in Para1. fn_SkillOut applies the hiding from idList,
 * fn_SkillOut_More handles two follow-up cases chosen by skill ID, and fn_SetRelogin restores
 * hiding from stored pairs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class D_LaoZi : HeroClass.Skill_Base
{
	private void fn_CancelHidenShow()
	{
		for (byte b = 0; b < this.LISTNUM_X; b += 1)
		{
			for (byte b2 = 0; b2 < this.LISTNUM_Y; b2 += 1)
			{
				SoldierScript soldierScript = this.Blocks[(int)b, (int)b2].soldierScript;
				// Un-highlights own team members that are already hidden and within the level
				// limit. It must run after fn_ShowTeams, which is what highlighted them.
				if (soldierScript && soldierScript.Team_Index > 0 && !soldierScript.skl_NotHidden() && this.playerScript.fn_TestLimitSoldierLV(soldierScript))
				{
					this.Blocks[(int)b, (int)b2].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
				}
			}
		}
	}

	public override void fn_SkillMode_Reset()
	{
		this.playerScript.fn_ClearAllShow();
		this.playerScript.fn_ShowTeams();
		this.fn_CancelHidenShow();
		this.BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag()
	{
		if (HeroClass.Skill_Base.Pick_2 != this.BackupPickTrans)
		{
			if (this.fn_isPicking2HighOrSelect())
			{
				// Reset sets BackupPickTrans to null, but the assignment after this branch stores
				// the current pick again. The redraw therefore happens once per change of pick,
				// not on every drag.
				this.fn_SkillMode_Reset();
				this.playerScript.fn_SelectedTeamShow(HeroClass.Skill_Base.PickBlock2_Script);
			}
			else
			{
				this.fn_SkillMode_Reset();
			}
		}
		this.BackupPickTrans = HeroClass.Skill_Base.Pick_2;
	}

	public override void fn_isSkillUseable()
	{
		if (this.fn_isPicking2HighOrSelect())
		{
			this.SEND_SERVER();
			return;
		}
		this.fn_SkillMode_Reset();
	}

	public override void SetParament_Server()
	{
		this.Para1 = HeroClass.Skill_Base.PickBlock2_Script.soldierScript.Team_Index;
	}

	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		this.playerScript.MainScript.fn_PlayGlobalSound(this.playerScript.MainScript.Sound_SkillIntensify);
		int teamID = (int)idList[0];
		// idList must hold at least two entries: the team ID first, then the protect ID given to
		// every member of that team.
		int protectID = (int)idList[1];
		foreach (SoldierScript soldierScript in this.playerScript.fn_GetTeamSoldiers(teamID))
		{
			soldierScript.skl_Hidden(protectID);
			base.StartCoroutine(soldierScript.IE_Shockwave(SoldierScript.ShockColor.Intensify));
		}
		yield return null;
		yield break;
	}

	public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		// Skill ID 2 changes no soldier here; it gathers soldier-ID-to-HP pairs and queues an
		// "OppUseSkill" behaviour carrying oID, skillID and that map. Dictionary.Add throws if
		// hpList repeats an ID. Skill ID 3 cancels hiding, and any other ID does nothing.
		if (skillID == 2)
		{
			Debug.Log("老子移动  oID:" + oID);
			Dictionary<int, int> FightHurtList = new Dictionary<int, int>();
			foreach (Dictionary<string, object> dictionary in hpList)
			{
				int sID = (int)dictionary["id"];
				int Hp = (int)dictionary["hp"];
				FightHurtList.Add(sID, Hp);
			}
			List<object> list = new List<object>();
			list.Add(oID);
			list.Add(skillID);
			list.Add(FightHurtList);
			this.playerScript.fn_AddBehavior("OppUseSkill", list);
		}
		else if (skillID == 3)
		{
			foreach (int num in idList)
			{
				if (this.playerScript.SoldiersSets.ContainsKey(num))
				{
					SoldierScript soldierScript = this.playerScript.SoldiersSets[num];
					if (soldierScript)
					{
						soldierScript.skl_CancelHidden();
					}
				}
			}
		}
		yield return null;
		yield break;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{
		foreach (Vector2 vector in buffList)
		{
			// Each Vector2 holds a soldier ID in x and a protect ID in y as floats, which are
			// rounded back to ints. For example, (12.0, 3.0) hides soldier 12 with protect ID 3,
			// and IDs not in SoldiersSets are skipped.
			int num = Mathf.RoundToInt(vector.x);
			int num2 = Mathf.RoundToInt(vector.y);
			if (this.playerScript.SoldiersSets.ContainsKey(num))
			{
				this.playerScript.SoldiersSets[num].skl_Hidden(num2);
			}
		}
	}
}
