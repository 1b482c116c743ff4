/*
 * Replaces one of the player's soldiers with the soldier the server returns, on the same block. A
 * candidate has no team, is not ADVANCED and passes fn_Not_FCT. Candidates are highlighted only
 * when SoldierLibrary holds a non-BASE entry; otherwise Reset leaves the board cleared with
 * nothing to pick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class E_HanFei : Skill_Base
{
    #region 設置選取狀態['SkillMode_Reset','SkillMode_Drag']

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        if (fn_CheckHasMidAdv())
        {
            fn_ShowSoldiers_LowMid();
        }
        BackupPickTrans = null;
    }
    /// <summary>
    /// Skips null entries and stops at the first entry whose class is not BASE. An empty library or
    /// one with only BASE entries gives false.
    /// </summary>
    private bool fn_CheckHasMidAdv()
    {
        bool isHaveMidAdv = false;
        for (int i = 0; i < SoldierLibrary.Length; i++)
        {
            // Each non-null library entry must carry a SoldierScript, because its class is read
            // without a check.
            if (SoldierLibrary[i] && SoldierLibrary[i].GetComponent<SoldierScript>().soldierClass != SoldierScript.SoldierClass.BASE)
            {
                isHaveMidAdv = true;
                break;
            }
        }
        return isHaveMidAdv;
    }
    private void fn_ShowSoldiers_LowMid()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript tmpSoldierScript = Blocks[x, y].soldierScript;
                if (tmpSoldierScript && tmpSoldierScript.Team_Index == 0 && tmpSoldierScript.soldierClass != SoldierScript.SoldierClass.ADVANCED && tmpSoldierScript.fn_Not_FCT())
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
            // A hover outside the candidates resets the view, which also removes the last mark.
            if (fn_isPicking2HighOrSelect())
            {
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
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
        // Sends the second pick, the same block the checks use.
        Para1 = PickBlock2_Script.soldierScript.sID;
    }
    #endregion

    #region 法術結果

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
        int sID = (int)idList[0];
        // An unknown returned ID skips the replacement and the team recheck.
        if (playerScript.SoldiersSets.ContainsKey(sID))
        {
            // The parent is taken before the old soldier is destroyed, because the new soldier is
            // created under it.
            Transform Parent = playerScript.SoldiersSets[sID].transform.parent;
            playerScript.DestroyRemoveSoldierSets(sID);
            Debug.Log(soldiersList.Count);
            SoldierScript newSoldier = playerScript.fn_CreateNewSoldier(soldiersList[0], Parent)
                                                    .GetComponent<SoldierScript>();
            StartCoroutine(newSoldier.IE_Shockwave(SoldierScript.ShockColor.Change));
            newSoldier.fn_SetSoldierText(true, "HP");
            Parent.GetComponent<BlockScript>().soldierScript = newSoldier;

            yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
        }
    }
    #endregion
}
