/*
 * Powers up soldiers on the player's own side by setting new HP and maximum HP, buffer 7 and a
 * shockwave, and a follow-up message undoes it. Targeting highlights a whole row or column of
 * matching team members depending on whether the team index is even or odd, then sends the second
 * pick's team index as Para1. fn_SkillOut applies values from hpList, fn_SkillOut_More with skill
 * ID 2 reverses them, and fn_SetRelogin reapplies only the flag and buffer for listed IDs.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class D_MengAo : HeroClass.Skill_Base
{
	public override void fn_SkillMode_Reset()
	{
		this.playerScript.fn_ClearAllShow();
		this.fn_ShowRecoverHPTeams_Max9();
		this.BackupPickTrans = null;
	}

	private void fn_ShowRecoverHPTeams_Max9()
	{
		// Scans the grid row by row. For each soldier found, an even Team_Index highlights
		// same-team soldiers along its row (varying the first index k), and an odd one along its
		// column. For example, a soldier at [2,1] in team 4 lights team-4 soldiers at [k,1] for
		// every k. Every team member found repeats the same pass, so a block may be set to
		// HIGHLIGHT more than once.
		for (int i = 0; i < this.LISTNUM_Y; i++)
		{
			for (int j = 0; j < this.LISTNUM_X; j++)
			{
				SoldierScript soldierScript = this.Blocks[j, i].soldierScript;
				if (soldierScript)
				{
					int teamIndex = soldierScript.Team_Index;
					if (teamIndex % 2 == 0)
					{
						for (int k = 0; k < this.LISTNUM_X; k++)
						{
							SoldierScript soldierScript2 = this.Blocks[k, i].soldierScript;
							if (soldierScript2 && soldierScript2.Team_Index == teamIndex && this.playerScript.fn_TestLimitSoldierLV(soldierScript2) && soldierScript.skl_PowerUp_TestEnabel())
							{
								this.Blocks[k, i].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
							}
						}
					}
					else
					{
						for (int l = 0; l < this.LISTNUM_Y; l++)
						{
							// Here l indexes the second grid axis with its bound LISTNUM_Y, so
							// that axis is read with the height as its limit.
							SoldierScript soldierScript3 = this.Blocks[j, l].soldierScript;
							if (soldierScript3 && soldierScript3.Team_Index == teamIndex && this.playerScript.fn_TestLimitSoldierLV(soldierScript3) && soldierScript.skl_PowerUp_TestEnabel())
							{
								this.Blocks[j, l].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
							}
						}
					}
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
		foreach (Dictionary<string, object> dictionary in hpList)
		{
			int sID = (int)dictionary["id"];
			int hp = (int)dictionary["hp"];
			if (this.playerScript.SoldiersSets.ContainsKey(sID))
			{
				SoldierScript soldierScript = this.playerScript.SoldiersSets[sID];
				soldierScript.skl_PowerUp(true);
				// The HP change is computed before fn_SetHP replaces HitPoint. Each hpList entry
				// must carry the keys id, hp and maxHP, or the cast and lookup fail.
				int num = hp - soldierScript.HitPoint;
				soldierScript.fn_UpdateHP(num, "");
				soldierScript.fn_SetHP(hp);
				soldierScript.HitPointMax = (int)dictionary["maxHP"];
				soldierScript.fn_AddBuffer(7, 1);
				base.StartCoroutine(soldierScript.IE_Shockwave(SoldierScript.ShockColor.Intensify));
			}
		}
		yield return null;
		yield break;
	}

	public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		if (skillID == 2)
		{
			foreach (Dictionary<string, object> dictionary in hpList)
			{
				int sID = (int)dictionary["id"];
				int hp = (int)dictionary["hp"];
				if (this.playerScript.SoldiersSets.ContainsKey(sID))
				{
					SoldierScript soldierScript = this.playerScript.SoldiersSets[sID];
					soldierScript.skl_PowerUp(false);
					int num = hp - soldierScript.HitPoint;
					// Only a non-zero change is passed to fn_UpdateHP, while HP and the maximum
					// are written either way. For example, HitPoint 80 and hp 80 skip the update
					// call.
					if (num != 0)
					{
						soldierScript.fn_UpdateHP(num, "");
					}
					soldierScript.fn_SetHP(hp);
					soldierScript.HitPointMax = (int)dictionary["maxHP"];
					// Removes the same buffer number 7 that fn_SkillOut and fn_SetRelogin add.
					soldierScript.fn_RemoveBuffer(7);
					base.StartCoroutine(soldierScript.IE_Shockwave(SoldierScript.ShockColor.Weaken));
				}
			}
		}
		yield return null;
		yield break;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{
		// Restores only the flag and buffer, because idList carries soldier IDs alone and no HP
		// values; unknown IDs are skipped.
		foreach (object obj in idList)
		{
			int num = (int)obj;
			if (this.playerScript.SoldiersSets.ContainsKey(num))
			{
				SoldierScript soldierScript = this.playerScript.SoldiersSets[num];
				soldierScript.skl_PowerUp(true);
				soldierScript.fn_AddBuffer(7, 1);
			}
		}
	}

	private const int IconID = 7;
}
