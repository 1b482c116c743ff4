/*
 * Targets one of the player's GONG teams that has not yet been recorded in the power-bow list.
 * Reset and Drag highlight the eligible teams, and a release sends the chosen team index. The
 * result records the returned team in the list and plays an effect on its soldiers on the player's
 * own board. fn_CheckNotPowerBow is the eligibility test used by both the button check and the
 * highlighting. After a reconnect, fn_SetRelogin rebuilds the list from the team indexes it
 * receives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class D_WuLingWang : Skill_Base
{
    #region 設置選取狀態['SkillMode_Reset','SkillMode_Drag']

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowTeams_Gong();
        BackupPickTrans = null;
    }
    /// <summary>
    /// A block qualifies only if it holds a soldier that is GONG, belongs to a team (index above 0)
    /// and whose team is not yet recorded. A null soldier short-circuits to false.
    /// </summary>
    private bool fn_CheckNotPowerBow(SoldierScript CurSoldier)
    {
        return (CurSoldier && CurSoldier.soldierType == SoldierScript.SoldierType.GONG
                && CurSoldier.Team_Index > 0 && !playerScript.skl_FindUsedPowerBow(CurSoldier.Team_Index));
    }
    /// <summary>
    /// The button is enabled once any block holds a qualifying soldier; the scan returns at the
    /// first match.
    /// </summary>
    public override bool fn_isButtonabel_Special()
    {
        for (int y = 0; y < LISTNUM_Y; y++)
        {
            for (int x = 0; x < LISTNUM_X; x++)
            {
                SoldierScript tmpSoldierScript = Blocks[x, y].soldierScript;
                if (fn_CheckNotPowerBow(tmpSoldierScript))
                {
                    return true;
                }
            }
        }
        return false;
    }
    private void fn_ShowTeams_Gong()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript tmpSoldierScript = Blocks[x, y].soldierScript;
                // Highlighting also requires Team_ReadyTime above 0. The button can therefore be
                // usable while nothing is highlighted, when every qualifying team has a ready time
                // of 0 or less.
                if (fn_CheckNotPowerBow(tmpSoldierScript) && tmpSoldierScript.Team_ReadyTime > 0)
                {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }
    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            // All eligible teams are redrawn before the hovered one is marked, so moving between
            // teams drops the old mark.
            if (fn_isPicking2HighOrSelect())
            {
                fn_ShowTeams_Gong();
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
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
        // idList[0] must be a boxed int holding the team index. The effect loop only searches the
        // player's own Blocks.
        int TeamID = (int)idList[0];
        playerScript.skl_AddToPowerBowArray(TeamID);

        for (byte y = 0; y < LISTNUM_Y; y++)
        {
            for (byte x = 0; x < LISTNUM_X; x++)
            {
                SoldierScript tmpSoldierScript = Blocks[x, y].soldierScript;
                if (tmpSoldierScript && tmpSoldierScript.Team_Index == TeamID)
                {
                    StartCoroutine(tmpSoldierScript.IE_Shockwave(SoldierScript.ShockColor.Intensify));
                }
            }
        }
        yield return null;
    }
    #endregion

    #region 斷線復原

    /// <summary>
    /// Each idList item must be a boxed int; the foreach cast throws otherwise.
    /// </summary>
    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        foreach (int item in idList)
        {
            playerScript.skl_AddToPowerBowArray(item);
        }
    }
    #endregion
}
