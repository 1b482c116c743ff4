/*
 * Takes two of the player's soldiers that are not in a team. A press selects the first, a drag
 * marks the second, and a release sends both soldier IDs. The result rebuilds soldier A in place
 * from soldiersList[0] and shows a change effect on the new A and on soldier B. It then waits 0.3
 * seconds and waits for the team data recheck. isPick1DownSuccess is cleared on every release, so
 * each attempt needs a new press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class E_DongShi : Skill_Base
{
    #region 設置選取狀態['SkillMode_Reset','SkillMode_PickDown','SkillMode_Drag']

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowSoldiers_ByLV();
        BackupPickTrans = null;
    }
    private void fn_ShowSoldiers_ByLV()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript tmpSoldierScript = Blocks[x, y].soldierScript;
                // A block qualifies if its soldier has no team (index 0), passes the level limit
                // and passes fn_Not_FCT.
                if (tmpSoldierScript && tmpSoldierScript.Team_Index == 0
                    && playerScript.fn_TestLimitSoldierLV(tmpSoldierScript) && tmpSoldierScript.fn_Not_FCT())
                {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }
    public override void fn_SkillMode_PickDown()
    {
        // The press only has to pass fn_Pick1isSoldier; the highlight test applies to the second
        // pick.
        if (fn_Pick1isSoldier())
        {
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
            isPick1DownSuccess = true;
        }
    }
    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            // Highlights are rebuilt before the hovered block is marked, so leaving a block
            // removes its mark.
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect())
            {
                fn_ShowSoldiers_ByLV();
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
            }
            else
            {
                fn_SkillMode_Reset();
            }

            //自己已被選取
            if (isPick1DownSuccess)
            {
                PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
            }
        }
        BackupPickTrans = Pick_2;
    }
    #endregion

    public override void fn_isSkillUseable()
    {
        // Pick_1 != Pick_2 rejects a release on the pressed block itself.
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
        {
            SEND_SERVER();
        }
        else
        {
            fn_SkillMode_Reset();
        }
        isPick1DownSuccess = false;
    }
    #region 傳送法術參數

    public override void SetParament_Server()
    {
        Para1 = PickBlock1_Script.soldierScript.sID;
        Para2 = PickBlock2_Script.soldierScript.sID;
    }
    #endregion

    #region 法術結果

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
        int A_sID = (int)idList[0];
        int B_sID = (int)idList[1];

        // The indexer throws if either returned ID is missing from SoldiersSets.
        SoldierScript oldSoldier_A = playerScript.SoldiersSets[A_sID];
        SoldierScript oldSoldier_B = playerScript.SoldiersSets[B_sID];

        // The parent is taken before A is destroyed, because the new soldier needs A's block.
        Transform Parent_A = oldSoldier_A.transform.parent;
        playerScript.DestroyRemoveSoldierSets(A_sID);

        SoldierScript newSoldier_A = playerScript.fn_CreateNewSoldier(soldiersList[0], Parent_A)
                                               .GetComponent<SoldierScript>();

        newSoldier_A.fn_SetSoldierText(true, "HP");
        Parent_A.GetComponent<BlockScript>().soldierScript = newSoldier_A;
        StartCoroutine(newSoldier_A.IE_Shockwave(SoldierScript.ShockColor.Change));
        StartCoroutine(oldSoldier_B.IE_Shockwave(SoldierScript.ShockColor.Change));

        // The change effects get 0.3 seconds to start before the team recheck runs.
        yield return new WaitForSeconds(0.3f);
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }
    #endregion
}
