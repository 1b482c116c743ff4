/*
 * Powers down soldiers of an opposing team by setting new HP, buffer 8 and a weaken shockwave, and
 * a follow-up message with skill ID 2 reverses it. Targeting clears displays, highlights opponent
 * blocks that can take the effect, and marks the second pick's team, whose index goes to Para1.
 * fn_SkillOut and fn_SkillOut_More both read soldier ID and HP from hpList and look the soldiers
 * up in the opponent's SoldiersSets. fn_SetRelogin reapplies the flag and buffer for listed IDs.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class D_MengWu : HeroClass.Skill_Base
{
	private void fn_ShowOppTeams_NotPowerDown()
	{
		for (byte b = 0; b < this.LISTNUM_X; b += 1)
		{
			for (byte b2 = 0; b2 < this.LISTNUM_Y; b2 += 1)
			{
				SoldierScript soldierScript = this.oppBlocks[(int)b, (int)b2].soldierScript;
				// A soldier must pass the power-down test, be visible and be within the level
				// limit; its Team_Index is not checked.
				if (soldierScript && soldierScript.skl_PowerDn_TestEnabel() && soldierScript.skl_NotHidden() && this.playerScript.fn_TestLimitSoldierLV(soldierScript))
				{
					this.oppBlocks[(int)b, (int)b2].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}
			}
		}
	}

	public override void fn_SkillMode_Reset()
	{
		// Display state is cleared in two calls, barrack blocks first and then
		// fn_ClearBlocksShow(0), rather than through fn_ClearAllShow.
		this.playerScript.fn_ClearBarrackBlockShow();
		this.playerScript.fn_ClearBlocksShow(0);
		this.fn_ShowOppTeams_NotPowerDown();
		this.BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag()
	{
		if (HeroClass.Skill_Base.Pick_2 != this.BackupPickTrans)
		{
			if (this.fn_isPicking2HighOrSelect())
			{
				this.fn_SkillMode_Reset();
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
		foreach (Dictionary<string, object> dictionary in hpList)
		{
			int sID = (int)dictionary["id"];
			int hp = (int)dictionary["hp"];
			if (this.playerScript.oppScript.SoldiersSets.ContainsKey(sID))
			{
				SoldierScript soldierScript = this.playerScript.oppScript.SoldiersSets[sID];
				soldierScript.skl_PowerDn(true);
				// The change is taken before fn_SetHP replaces HitPoint. For example, HitPoint 30
				// and hp 20 pass -10 to fn_UpdateHP.
				int num = hp - soldierScript.HitPoint;
				soldierScript.fn_UpdateHP(num, "");
				soldierScript.fn_SetHP(hp);
				soldierScript.fn_AddBuffer(8, 1);
				base.StartCoroutine(soldierScript.IE_Shockwave(SoldierScript.ShockColor.Weaken));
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
				if (this.playerScript.oppScript.SoldiersSets.ContainsKey(sID))
				{
					SoldierScript soldierScript = this.playerScript.oppScript.SoldiersSets[sID];
					soldierScript.skl_PowerDn(false);
					// The reversal passes the change to fn_UpdateHP even when it is zero and
					// leaves HitPointMax as it is. It uses the Intensify shockwave for the
					// restore.
					int num = hp - soldierScript.HitPoint;
					soldierScript.fn_UpdateHP(num, "");
					soldierScript.fn_SetHP(hp);
					soldierScript.fn_RemoveBuffer(8);
					base.StartCoroutine(soldierScript.IE_Shockwave(SoldierScript.ShockColor.Intensify));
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
			// On relogin only the flag and buffer 8 return, since idList carries IDs and no HP;
			// missing IDs are skipped.
			if (this.playerScript.oppScript.SoldiersSets.ContainsKey(num))
			{
				SoldierScript soldierScript = this.playerScript.oppScript.SoldiersSets[num];
				soldierScript.skl_PowerDn(true);
				soldierScript.fn_AddBuffer(8, 1);
			}
		}
	}

	private const int IconID = 8;
}
