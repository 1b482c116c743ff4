/*
 * Drives a skill aimed at one opponent soldier. Reset highlights the eligible enemy soldiers, drag
 * marks the hovered target, and release either sends it to the server or falls back to reset.
 * fn_SkillOut then applies the server's answer to that soldier. BackupPickTrans holds the last
 * hovered transform between drag calls; reset clears it so the next drag is always re-evaluated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


//李斯
public class E_LiSi : HeroClass.Skill_Base
{

    /// <summary>
    /// Highlights opponent blocks whose soldier has Team_Index 0 and passes both fn_Not_Normal and
    /// fn_TestLimitSoldierLV. Failing blocks are left untouched, so callers clear the display
    /// first.
    /// </summary>
    void fn_ShowOppSoldiers_QuCai()
    {
        for (byte y = 0; y < LISTNUM_Y; y++)
        {
            for (byte x = 0; x < LISTNUM_X; x++)
            {
                SoldierScript sScript = oppBlocks[x, y].soldierScript;
                if (sScript && sScript.Team_Index==0)
                {
                    if (sScript.fn_Not_Normal() && playerScript.fn_TestLimitSoldierLV(sScript))
                    {
                        oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                    }
                }
            }
        }
    }

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowOppSoldiers_QuCai();
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_Drag()
    {
        // Work is done only when the hovered transform changes, so staying over one block does not
        // redraw it again.
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                playerScript.fn_ClearBlocksShow(2);
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
            }
            else
            {
                // Moving onto a block that is not accepted restores the starting highlights
                // through a full reset.
                fn_SkillMode_Reset();
            }
        }
        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable()
    {
        if (fn_isPicking2HighOrSelect())
        {
            SEND_SERVER();
            return;
        }
        fn_SkillMode_Reset();
    }



    public override void SetParament_Server()
    {
        Para1 = PickBlock2_Script.soldierScript.sID;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
        // idList carries three values in order: the target's sID, a change type and an id passed
        // to fn_QuCai.
        int sid = (int)idList[0];
        int changeType= (int)idList[1];
        int curID = (int)idList[2];
        // If the opponent no longer holds that sID, only the sound plays.
        if (playerScript.oppScript.SoldiersSets.ContainsKey(sid))
        {
            SoldierScript sScript = playerScript.oppScript.SoldiersSets[sid];
            Debug.Log("李斯技能：  CurSoldierSID:" + sScript.sID + "  sID:" + sid + "  changeType:" + changeType);
            // A change type of 1 replaces the soldier with soldiersList[0]; any other value
            // changes the existing soldier in place.
            if (changeType==1)
            {
                // The parent block is read before removal because it is reached through the
                // soldier's own transform.
                Transform Block = sScript.transform.parent;
                playerScript.oppScript.DestroyRemoveSoldierSets(sid);
                Transform newSoldier = playerScript.oppScript.fn_CreateNewSoldier(soldiersList[0], Block);
                SoldierScript newScript = newSoldier.GetComponent<SoldierScript>();
                yield return StartCoroutine(newScript.IE_Shockwave(SoldierScript.ShockColor.Change));
                newScript.fn_SetSoldierText(true, "HP");
                Block.GetComponent<BlockScript>().soldierScript = newScript;
            }
            else
            {
                sScript.fn_QuCai(curID);
                yield return StartCoroutine(sScript.IE_Shockwave(SoldierScript.ShockColor.Change));
            }
        }

    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // Each entry is a Vector2 whose x is the sID and whose y is the id for fn_QuCai, both
        // truncated to int. Unknown sIDs are skipped.
        foreach (Vector2 buff in buffList)
        {
            int sid = (int)buff.x;
            int curID = (int)buff.y;
            if (playerScript.oppScript.SoldiersSets.ContainsKey(sid))
            {
                SoldierScript sScript = playerScript.oppScript.SoldiersSets[sid];
                sScript.fn_QuCai(curID);
            }
        }
    }

}
