/*
 * Hero skill that targets a whole opponent team and applies skl_JiHua with SkillID to every
 * soldier in it. Reset highlights opponent soldiers that pass skl_JiHua_TestEnabel and
 * skl_NotHidden. Dragging onto a highlighted or selected block runs reset again and shows that
 * block's team, and release sends the team's Team_Index. fn_SkillOut applies the effect to each
 * soldier of the returned team, and fn_SetRelogin applies it again from a list of soldier IDs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class H_MengYi : Skill_Base
{
    /// <summary>
    /// fn_SkillOut and fn_SetRelogin share this value, so live play and relogin pass the same ID to
    /// skl_JiHua.
    /// </summary>
    const int SkillID = 9;

    // REPLACE: Skill Mode Reset
    override public void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowNotJiHuaTeams();
        BackupPickTrans = null;
    }

    // 点亮对方非迷惑团. For Skill Mode - Reset
    private void fn_ShowNotJiHuaTeams()
    {
        for(byte iY=0; iY< LISTNUM_Y; iY++)
        {
            for(byte iX=0; iX< LISTNUM_X; iX++)
            {
                SoldierScript _Soldier = oppBlocks[iX, iY].soldierScript;
                // Unity's bool check on _Soldier skips empty blocks before either skill test is
                // called on it.
                if (_Soldier && _Soldier.skl_JiHua_TestEnabel() && _Soldier.skl_NotHidden())
                {
                    oppBlocks[iX, iY].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                }
            }
        }
    }
    // REPLACE: When fingers are down + drag
    override public void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                // Reset runs first so the team shown before is cleared before the new one is
                // drawn; leaving a valid block also resets, which removes the team display.
                fn_SkillMode_Reset();
                playerScript.oppScript.fn_SelectedTeamShow(PickBlock2_Script);
            }
            else
                fn_SkillMode_Reset();
        }
        BackupPickTrans = Pick_2;
    }
    // REPLACE: is Skill useable (Finger up)
    override public void fn_isSkillUseable()
    {
        if (fn_isPicking2HighOrSelect())
            SEND_SERVER();
        else
            fn_SkillMode_Reset();
    }
    // REPLACE: Set parament for sending to server
    override public void SetParament_Server()
    {
        // The team index is sent instead of a block, so any soldier of the team selects the same
        // target.
        Para1 = PickBlock2_Script.soldierScript.Team_Index;
    }
    // REPLACE: Output settlement
    override public IEnumerator fn_SkillOut(int oID, int skillID,
                                        List<object> soldiersList, List<object> hpList, List<object> idList,
                                        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
        int Team_Index = (int)idList[0];
        // The team is looked up locally from the index the server returns in idList[0].
        List<SoldierScript> OppSoldiers = playerScript.oppScript.fn_GetTeamSoldiers(Team_Index); // get sID list
        foreach (SoldierScript _Soldier in OppSoldiers)
        {
            _Soldier.skl_JiHua(SkillID);
            // Shockwaves are started without waiting, so all soldiers animate together while the
            // coroutine ends after one frame.
            StartCoroutine(_Soldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
        }
        yield return null;
    }

    // REPLACE: Skill relogin settle
    override public void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        foreach(int sID in idList)
        {
            // IDs missing from the opponent's SoldiersSets are skipped, so they cause no error on
            // relogin.
            if(playerScript.oppScript.SoldiersSets.ContainsKey(sID))
                playerScript.oppScript.SoldiersSets[sID].skl_JiHua(SkillID);
        }
    }
}
