/*
 * Works on one of the player's teams. Reset highlights teams whose members pass
 * skl_YMJR_TestEnabel and the level limit, Drag previews the hovered team, and a release sends its
 * team index. fn_SkillOut applies skl_UseYMJR with the returned round count to every member of the
 * team. fn_SkillOut_More instead destroys the team, rebuilds soldiers from soldiersList at their
 * posID blocks, tags them with the team index, and links the first and last members. After a
 * reconnect, fn_SetRelogin reapplies skl_UseYMJR from buffList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class E_ChuZhuangWang : Skill_Base
{
    #region 設置選取狀態['SkillMode_Reset','SkillMode_Drag']

    private void fn_ShowTeams_NotYMJR()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript tmpSoldierScript = Blocks[x, y].soldierScript;
                // The null test comes first, so empty blocks never reach the member calls.
                if (tmpSoldierScript && tmpSoldierScript.Team_Index > 0 && tmpSoldierScript.skl_YMJR_TestEnabel()
                    && playerScript.fn_TestLimitSoldierLV(tmpSoldierScript))
                {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowTeams_NotYMJR();
        BackupPickTrans = null;
    }
    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                playerScript.fn_SelectedTeamShow(PickBlock2_Script);
            }
            else
            {
                fn_SkillMode_Reset();
            }
        }
        BackupPickTrans = Pick_2;
    }
    #endregion

    public override void fn_isSkillUseable()
    {
        if (fn_isPicking2HighOrSelect())
        {
            SEND_SERVER();
        }
        else
        {
            fn_SkillMode_Reset();
        }
    }
    #region 傳送法術參數

    public override void SetParament_Server()
    {
        Para1 = PickBlock2_Script.soldierScript.Team_Index;
    }
    #endregion

    #region 法術結果

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        Debug.Log("idList:"+idList.Count);
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
        // idList layout is [0] team index and [1] round count, both as boxed ints.
        int TeamID = (int)idList[0];
        int RoundNum =(int)idList[1];
        Debug.Log("TeamID:" + TeamID + "  RoundNum:" + RoundNum);

        List<SoldierScript> teamSoldierList = playerScript.fn_GetTeamSoldiers(TeamID);

        foreach (SoldierScript oneSoldier in teamSoldierList)
        {
            oneSoldier.skl_UseYMJR(RoundNum);
            StartCoroutine(oneSoldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
        }
        yield return null;
    }
    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
        int TeamID = (int)idList[0];
        int RoundNum = (int)idList[1];

        // The old members are removed before any new soldier is created, so the team lookup later
        // returns only the rebuilt soldiers.
        List<SoldierScript> teamSoldierList = playerScript.fn_GetTeamSoldiers(TeamID);
        foreach (SoldierScript oneSoldier in teamSoldierList)
        {
            playerScript.DestroyRemoveSoldierSets(oneSoldier.sID);
        }
        int posIndex = 0;
        foreach (Dictionary<string,object> soldierDict in soldiersList)
        {
            posIndex ++;
            int SoldierPosID = (int)soldierDict["posID"];
            // posID is a child index under PlayerTrans. The new soldier is stored on that block so
            // that later reads through the block find it.
            Transform parentTrans = PlayerTrans.GetChild(SoldierPosID);
            SoldierScript MySoldierScript = playerScript.fn_CreateNewSoldier(soldierDict, parentTrans)
                                               .GetComponent<SoldierScript>();
            parentTrans.GetComponent<BlockScript>().soldierScript = MySoldierScript;
            MySoldierScript.fn_SetSoldierText(true, "HP");
            // Team_Index is set by hand here, which is what lets fn_GetTeamSoldiers below find the
            // new soldiers.
            MySoldierScript.Team_Index = TeamID;
            StartCoroutine(MySoldierScript.IE_Shockwave(SoldierScript.ShockColor.Intensify));

        }
        Transform FirstTrans = null;
        Transform LastTrans = null;
        // The team is looked up again after the rebuild. Its first and last entries become the
        // ends of the link line, and the first also gets fn_SetWT with the round count.
        List<SoldierScript> TeamSoldiers= playerScript.fn_GetTeamSoldiers(TeamID);
        FirstTrans = TeamSoldiers[0].transform;
        LastTrans = TeamSoldiers[TeamSoldiers.Count - 1].transform;

        if (FirstTrans && LastTrans)
        {
            playerScript.fn_CreateLinkLine(FirstTrans, LastTrans, true);
            FirstTrans.GetComponent<SoldierScript>().fn_SetWT(RoundNum, true);

        }
        yield return null;
    }
    #endregion

    #region 斷線復原

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // Each buffList item packs a soldier ID in x and a round count in y; rounding recovers
        // them, e.g. (12.0, 3.0) gives sID 12 and 3 rounds. IDs not in SoldiersSets are skipped.
        foreach (Vector2 item in buffList)
        {
            int SoldierSID = Mathf.RoundToInt(item.x);
            int RoundNum = Mathf.RoundToInt(item.y);

            if (playerScript.SoldiersSets.ContainsKey(SoldierSID))
            {
                playerScript.SoldiersSets[SoldierSID].skl_UseYMJR(RoundNum);
            }
        }
    }
    #endregion
}
