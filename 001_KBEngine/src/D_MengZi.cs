/*
 * Links two of the player's own teams: soldiers of the first store the second team's index and get
 * buffer 15, and soldiers of the second are marked as sharing and get buffer 16. Targeting takes
 * two picks. fn_SkillMode_PickDown accepts a team as pick 1 and sets isPick1DownSuccess, Drag then
 * redraws for pick 2, and fn_isSkillUseable sends both team indexes once they differ. fn_SkillOut
 * applies the link. fn_SkillOut_More hands shared HP to playerScript for skill ID 2 or removes
 * links per soldier for skill ID 3, and fn_SetRelogin rebuilds both sides from stored pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class D_MengZi : HeroClass.Skill_Base
{
	private void fn_CancelYiJieShow()
	{
		for (byte b = 0; b < this.LISTNUM_X; b += 1)
		{
			for (byte b2 = 0; b2 < this.LISTNUM_Y; b2 += 1)
			{
				SoldierScript soldierScript = this.Blocks[(int)b, (int)b2].soldierScript;
				// A soldier counts as linked if it stores a team above zero or is marked as
				// sharing. Such blocks go back to NORMAL so they cannot be picked again.
				if (soldierScript && (soldierScript.skl_GetSetYiJieTeam > 0 || soldierScript.skl_GetSetYiJieShare))
				{
					this.Blocks[(int)b, (int)b2].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
				}
			}
		}
	}

	public override void fn_SkillMode_Reset()
	{
		this.playerScript.fn_ClearAllShow();
		this.fn_ShowTeams_Base();
		// Clearing the flag makes Drag ignore pointer moves until a new pick-down succeeds.
		this.isPick1DownSuccess = false;
		this.fn_CancelYiJieShow();
		this.BackupPickTrans = null;
	}

	private void fn_ShowTeams_Base()
	{
		for (byte b = 0; b < this.LISTNUM_X; b += 1)
		{
			for (byte b2 = 0; b2 < this.LISTNUM_Y; b2 += 1)
			{
				SoldierScript soldierScript = this.Blocks[(int)b, (int)b2].soldierScript;
				// Every block is set explicitly, so after this pass the team members of BASE class
				// are the only highlighted blocks.
				if (soldierScript && soldierScript.Team_Index > 0 && soldierScript.soldierClass == SoldierScript.SoldierClass.BASE)
				{
					this.Blocks[(int)b, (int)b2].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
				}
				else
				{
					this.Blocks[(int)b, (int)b2].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
				}
			}
		}
	}

	public override void fn_SkillMode_PickDown()
	{
		if (this.fn_Pick1isTeam())
		{
			this.fn_ResetPick1();
			this.isPick1DownSuccess = true;
		}
	}

	private bool fn_CheckTwoPick()
	{
		// Both picks must be valid, and their teams must differ; picking the same team twice
		// fails, and fn_isSkillUseable then resets.
		return this.fn_isPicking2HighOrSelect() && HeroClass.Skill_Base.PickBlock1_Script.soldierScript.Team_Index != HeroClass.Skill_Base.PickBlock2_Script.soldierScript.Team_Index;
	}

	private void fn_ResetPick1()
	{
		this.playerScript.fn_ShowTeams_ByLV();
		this.fn_CancelYiJieShow();
		this.playerScript.fn_SelectedTeamShow(HeroClass.Skill_Base.PickBlock1_Script);
	}

	public override void fn_SkillMode_Drag()
	{
		// Until pick 1 has been accepted, drags only record the current pick.
		if (this.isPick1DownSuccess && HeroClass.Skill_Base.Pick_2 != this.BackupPickTrans)
		{
			this.fn_ResetPick1();
			if (this.fn_CheckTwoPick())
			{
				this.playerScript.fn_SelectedTeamShow(HeroClass.Skill_Base.PickBlock2_Script);
			}
		}
		this.BackupPickTrans = HeroClass.Skill_Base.Pick_2;
	}

	public override void fn_isSkillUseable()
	{
		if (this.fn_CheckTwoPick())
		{
			// The flag is cleared before sending, so later drags stop redrawing the selection.
			this.isPick1DownSuccess = false;
			this.SEND_SERVER();
			return;
		}
		this.fn_SkillMode_Reset();
	}

	public override void SetParament_Server()
	{
		this.Para1 = HeroClass.Skill_Base.PickBlock1_Script.soldierScript.Team_Index;
		this.Para2 = HeroClass.Skill_Base.PickBlock2_Script.soldierScript.Team_Index;
	}

	public void fn_CancelYiJieIcons(List<object> idList)
	{
	}

	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		Debug.Log(string.Concat(new object[]
		{
			"fn_SkillOut:",
			skillID,
			"  idList.count: ",
			idList.Count
		}));
		this.playerScript.MainScript.fn_PlayGlobalSound(this.playerScript.MainScript.Sound_SkillIntensify);
		int teamID1 = (int)idList[0];
		int teamID2 = (int)idList[1];
		Debug.Log("TeamID1:" + teamID1 + "  TeamID2: " + teamID2);
		List<SoldierScript> SoldiersListA = this.playerScript.fn_GetTeamSoldiers(teamID1);
		List<SoldierScript> SoldiersListB = this.playerScript.fn_GetTeamSoldiers(teamID2);
		foreach (SoldierScript soldierScript in SoldiersListA)
		{
			// Team-one soldiers store team two's index; fn_SetRelogin rebuilds this same value
			// from the sharing side.
			soldierScript.skl_GetSetYiJieTeam = teamID2;
			soldierScript.fn_AddBuffer(15, 1);
			base.StartCoroutine(soldierScript.IE_Shockwave(SoldierScript.ShockColor.Intensify));
		}
		// A 0.2 second pause separates the two sides' sounds and shockwaves.
		yield return new WaitForSeconds(0.2f);
		this.playerScript.MainScript.fn_PlayGlobalSound(this.playerScript.MainScript.Sound_SkillIntensify);
		foreach (SoldierScript soldierScript2 in SoldiersListB)
		{
			soldierScript2.skl_GetSetYiJieShare = true;
			soldierScript2.fn_AddBuffer(16, 1);
			base.StartCoroutine(soldierScript2.IE_Shockwave(SoldierScript.ShockColor.Intensify));
		}
		yield return null;
		yield break;
	}

	public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		Debug.Log(string.Concat(new object[]
		{
			"skillID:",
			skillID,
			"  hpList.count:",
			hpList.Count,
			"  idList.count: ",
			idList.Count
		}));
		if (skillID == 2)
		{
			// Builds a soldier-ID-to-HP map for fn_SetYiJieShareList. SoldiersSets is indexed
			// directly, so an unknown ID throws, and Add throws if hpList repeats an ID.
			Dictionary<int, int> DicSoldiersYiJieShare = new Dictionary<int, int>();
			foreach (Dictionary<string, object> dictionary in hpList)
			{
				int sID = (int)dictionary["id"];
				int hp = (int)dictionary["hp"];
				Debug.Log(string.Concat(new object[]
				{
					"sID:",
					sID,
					"  hp:",
					hp
				}));
				SoldierScript soldierScript = this.playerScript.SoldiersSets[sID];
				DicSoldiersYiJieShare.Add(sID, hp);
			}
			this.playerScript.fn_SetYiJieShareList(DicSoldiersYiJieShare);
		}
		else if (skillID == 3)
		{
			// An empty idList ends the coroutine without the closing yield.
			if (idList.Count == 0)
			{
				yield break;
			}
			foreach (int num in idList)
			{
				if (this.playerScript.SoldiersSets.ContainsKey(num))
				{
					SoldierScript soldierScript2 = this.playerScript.SoldiersSets[num];
					int GetSetYiJieTeam = soldierScript2.skl_GetSetYiJieTeam;
					bool GetSetYiJieShare = soldierScript2.skl_GetSetYiJieShare;
					// A soldier holding a team link loses only that link and buffer 15; its
					// sharing mark is cleared only when it has no team link.
					if (GetSetYiJieTeam > 0)
					{
						soldierScript2.skl_GetSetYiJieTeam = 0;
						soldierScript2.fn_RemoveBuffer(15);
					}
					else if (GetSetYiJieShare)
					{
						soldierScript2.skl_GetSetYiJieShare = false;
						soldierScript2.fn_RemoveBuffer(16);
					}
				}
			}
		}
		yield return null;
		yield break;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{
		// Each buffList entry holds a soldier ID in x and a role in y: 1 for the linking side and
		// 0 for the sharing side. This first pass takes the Team_Index of the first sharing
		// soldier as the value for the linking side; it indexes SoldiersSets without ContainsKey,
		// and with no y of 0 the value stays 0. For example, (5,1) and (9,0) with soldier 9 in
		// team 2 link soldier 5 to team 2 and mark soldier 9 as sharing.
		int GetSetYiJieTeam = 0;
		foreach (Vector2 vector in buffList)
		{
			int sID = Mathf.RoundToInt(vector.x);
			int num = Mathf.RoundToInt(vector.y);
			if (num == 0)
			{
				GetSetYiJieTeam = this.playerScript.SoldiersSets[sID].Team_Index;
				break;
			}
		}
		foreach (Vector2 vector2 in buffList)
		{
			int num2 = Mathf.RoundToInt(vector2.x);
			int num3 = Mathf.RoundToInt(vector2.y);
			if (this.playerScript.SoldiersSets.ContainsKey(num2))
			{
				SoldierScript soldierScript = this.playerScript.SoldiersSets[num2];
				if (num3 == 1)
				{
					soldierScript.skl_GetSetYiJieTeam = GetSetYiJieTeam;
					soldierScript.fn_AddBuffer(15, 1);
				}
				else if (num3 == 0)
				{
					soldierScript.skl_GetSetYiJieShare = true;
					soldierScript.fn_AddBuffer(16, 1);
				}
			}
		}
	}

	private const int IconIDA = 15;

	private const int IconIDB = 16;
}
