/*
 * Applies skl_WoodUp(12) to soldiers on the player's own side, either to a whole team or to
 * individually listed soldiers that also receive new HP. Targeting highlights own team members
 * that pass fn_Not_Normal, returns those failing skl_WoodUp_TestEnabel to normal, and sends the
 * second pick's team index as Para1. fn_SkillOut chooses between the two forms from idList, and
 * fn_SetRelogin reapplies the effect to listed soldier IDs.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class D_LuBan : HeroClass.Skill_Base
{
	public override void fn_SkillMode_Reset()
	{
		this.playerScript.fn_ClearAllShow();
		this.fn_ShowTeams_Standard();
		// Runs after the highlight pass so that its NORMAL state wins for soldiers that cannot
		// take the effect. It checks no Team_Index, so it resets any soldier that fails the test.
		this.fn_CancelWoodUpShow();
		this.BackupPickTrans = null;
	}

	private void fn_ShowTeams_Standard()
	{
		for (byte b = 0; b < this.LISTNUM_X; b += 1)
		{
			for (byte b2 = 0; b2 < this.LISTNUM_Y; b2 += 1)
			{
				SoldierScript soldierScript = this.Blocks[(int)b, (int)b2].soldierScript;
				if (soldierScript && soldierScript.Team_Index > 0 && soldierScript.fn_Not_Normal())
				{
					this.Blocks[(int)b, (int)b2].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}
			}
		}
	}

	private void fn_CancelWoodUpShow()
	{
		for (byte b = 0; b < this.LISTNUM_X; b += 1)
		{
			for (byte b2 = 0; b2 < this.LISTNUM_Y; b2 += 1)
			{
				SoldierScript soldierScript = this.Blocks[(int)b, (int)b2].soldierScript;
				if (soldierScript && !soldierScript.skl_WoodUp_TestEnabel())
				{
					this.Blocks[(int)b, (int)b2].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
				}
			}
		}
	}

	public override void fn_SkillMode_Drag()
	{
		if (HeroClass.Skill_Base.Pick_2 != this.BackupPickTrans)
		{
			if (this.fn_isPicking2HighOrSelect())
			{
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
		int isBase = (int)idList[0];
		int teamID = (int)idList[1];
		// When idList[0] is 1, the team form runs with idList[1] as the team ID. Any other value
		// ignores that ID and takes the soldiers from hpList instead.
		bool flag = isBase == 1;
		if (flag)
		{
			foreach (SoldierScript soldierScript in this.playerScript.fn_GetTeamSoldiers(teamID))
			{
				soldierScript.skl_WoodUp(12);
			}
		}
		else
		{
			foreach (Dictionary<string, object> dictionary in hpList)
			{
				int sID = (int)dictionary["id"];
				int hp = (int)dictionary["hp"];
				if (this.playerScript.SoldiersSets.ContainsKey(sID))
				{
					SoldierScript soldierScript2 = this.playerScript.SoldiersSets[sID];
					// The difference must be taken before fn_SetHP overwrites HitPoint. For
					// example, with HitPoint 40 and hp 55, fn_UpdateHP receives 15 and HP is then
					// set to 55.
					int num = hp - soldierScript2.HitPoint;
					soldierScript2.fn_UpdateHP(num, "");
					soldierScript2.fn_SetHP(hp);
					soldierScript2.skl_WoodUp(12);
				}
			}
		}
		yield return null;
		yield break;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{
		foreach (object obj in idList)
		{
			int num = (int)obj;
			// Only the effect is reapplied on relogin, not HP, since idList carries soldier IDs
			// alone; unknown IDs are skipped.
			if (this.playerScript.SoldiersSets.ContainsKey(num))
			{
				this.playerScript.SoldiersSets[num].skl_WoodUp(12);
			}
		}
	}

	private const int IconID = 12;
}
