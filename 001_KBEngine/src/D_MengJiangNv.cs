/*
 * Silences soldiers of an opposing team. Targeting highlights opponent blocks whose soldier can be
 * silenced, is not hidden and is within the level limit, and marks the second pick's team. A valid
 * pick is sent with that team index in Para1. fn_SkillOut silences the listed opponent soldiers
 * and plays the weaken sound, and fn_SetRelogin silences them again after reconnect.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class D_MengJiangNv : HeroClass.Skill_Base
{
	private void fn_ShowTeams_NotSilent()
	{
		for (byte b = 0; b < this.LISTNUM_X; b += 1)
		{
			for (byte b2 = 0; b2 < this.LISTNUM_Y; b2 += 1)
			{
				SoldierScript soldierScript = this.oppBlocks[(int)b, (int)b2].soldierScript;
				// Eligibility rests only on these tests; the soldier's Team_Index is not checked
				// here.
				if (soldierScript && soldierScript.skl_Silent_TestEnabel() && soldierScript.skl_NotHidden() && this.playerScript.fn_TestLimitSoldierLV(soldierScript))
				{
					this.oppBlocks[(int)b, (int)b2].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}
			}
		}
	}

	public override void fn_SkillMode_Reset()
	{
		this.playerScript.fn_ClearAllShow();
		this.fn_ShowTeams_NotSilent();
		this.BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag()
	{
		if (HeroClass.Skill_Base.Pick_2 != this.BackupPickTrans)
		{
			if (this.fn_isPicking2HighOrSelect())
			{
				this.fn_SkillMode_Reset();
				// The selection is drawn through oppScript because the picked team belongs to the
				// opponent.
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
		// Reads the second pick, as the target checks and selection do.
		this.Para1 = HeroClass.Skill_Base.PickBlock2_Script.soldierScript.Team_Index;
	}

	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		foreach (object obj in idList)
		{
			int sID = (int)obj;
			// SoldiersSets is indexed directly, so an ID missing from the opponent's set throws
			// KeyNotFoundException. fn_SetRelogin checks ContainsKey first.
			SoldierScript soldierScript = this.playerScript.oppScript.SoldiersSets[sID];
			soldierScript.skl_Silent();
			base.StartCoroutine(soldierScript.IE_Shockwave(SoldierScript.ShockColor.Weaken));
		}
		this.playerScript.MainScript.fn_PlayGlobalSound(this.playerScript.MainScript.Sound_SkillWeaken);
		yield return null;
		yield break;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{
		foreach (object obj in idList)
		{
			int num = (int)obj;
			// IDs no longer present in the opponent's SoldiersSets are skipped.
			if (this.playerScript.oppScript.SoldiersSets.ContainsKey(num))
			{
				this.playerScript.oppScript.SoldiersSets[num].skl_Silent();
			}
		}
	}
}
