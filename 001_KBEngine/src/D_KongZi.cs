/*
 * Picks one opposing team, then applies and later lifts a marker flag and buffer 14 on every
 * soldier in that team. During targeting, Reset and Drag highlight the opponent's eligible blocks
 * and track the second pick. Once that pick is valid, fn_isSkillUseable sends the request, and
 * SetParament_Server puts the team index in Para1. fn_SkillOut applies the effect from the
 * server's idList, fn_SkillOut_More removes it, and fn_SetRelogin restores it for listed soldier
 * IDs. The bf_Using_RenDe flag these methods set is what keeps an affected team out of the
 * highlight.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class D_KongZi : HeroClass.Skill_Base
{
	private void fn_ShowOppTeams_RenDe()
	{
		for (byte b = 0; b < this.LISTNUM_X; b += 1)
		{
			for (byte b2 = 0; b2 < this.LISTNUM_Y; b2 += 1)
			{
				SoldierScript soldierScript = this.oppBlocks[(int)b, (int)b2].soldierScript;
				// A block qualifies only if its soldier is in a team (Team_Index above zero), is
				// not already flagged, is not hidden and is within the level limit. Blocks that
				// fail keep their current display state, because this loop never sets anything
				// back to NORMAL.
				if (soldierScript && soldierScript.Team_Index > 0 && !soldierScript.bf_Using_RenDe && soldierScript.skl_NotHidden() && this.playerScript.fn_TestLimitSoldierLV(soldierScript))
				{
					this.oppBlocks[(int)b, (int)b2].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}
			}
		}
	}

	public override void fn_SkillMode_Reset()
	{
		this.playerScript.fn_ClearAllShow();
		this.fn_ShowOppTeams_RenDe();
		this.BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag()
	{
		// Redraws only when the picked block changes. The null left by fn_SkillMode_Reset forces a
		// redraw on the first drag after a reset.
		if (HeroClass.Skill_Base.Pick_2 != this.BackupPickTrans)
		{
			if (this.fn_isPicking2HighOrSelect())
			{
				this.fn_ShowOppTeams_RenDe();
				this.playerScript.oppScript.fn_SelectedTeamShow(HeroClass.Skill_Base.PickBlock2_Script);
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
		this.playerScript.MainScript.fn_PlayGlobalSound(this.playerScript.MainScript.Sound_SkillWeaken);
		// idList[0] is read as the target team ID, so an empty idList throws.
		int teamID = (int)idList[0];
		foreach (SoldierScript soldierScript in this.playerScript.oppScript.fn_GetTeamSoldiers(teamID))
		{
			soldierScript.bf_Using_RenDe = true;
			soldierScript.fn_AddBuffer(14, 0);
			base.StartCoroutine(soldierScript.IE_Shockwave(SoldierScript.ShockColor.Weaken));
		}
		yield return null;
		yield break;
	}

	public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		int teamID = (int)idList[0];
		Debug.Log("skillID:" + skillID + "  TeamID:" + teamID);
		foreach (SoldierScript soldierScript in this.playerScript.oppScript.fn_GetTeamSoldiers(teamID))
		{
			// Clearing the flag lets this team be highlighted as a target again. Buffer 14 is
			// removed with the same number fn_SkillOut added.
			soldierScript.bf_Using_RenDe = false;
			soldierScript.fn_RemoveBuffer(14);
			base.StartCoroutine(soldierScript.IE_Shockwave(SoldierScript.ShockColor.Weaken));
		}
		yield return null;
		yield break;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{
		using (List<object>.Enumerator enumerator = idList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				// Each entry is a soldier ID rather than a team ID; IDs missing from the
				// opponent's SoldiersSets are skipped.
				int id = (int)enumerator.Current;
				if (this.playerScript.oppScript.SoldiersSets.ContainsKey(id))
				{
					SoldierScript soldierScript = this.playerScript.oppScript.SoldiersSets[id];
					soldierScript.bf_Using_RenDe = true;
					soldierScript.fn_AddBuffer(14, 0);
				}
			}
		}
	}

	private const int IconID = 14;
}
