/*
 * Hero skill that targets one opponent soldier and applies skl_MeiHuo with IconID for a round
 * count the server gives. Reset calls fn_ShowSoldiers_Single on the opponent. Dragging onto a
 * highlighted or selected block frames it and sets it to SELFSELECT, and leaving such a block
 * resets everything. Release sends the soldier's sID. fn_SkillOut applies the effect,
 * fn_SkillOut_More cancels it on the listed IDs when skillID is 2, and fn_SetRelogin restores it
 * from (sID, rounds) pairs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class H_XiaJi : Skill_Base
{
    /// <summary>
    /// Apply, cancel and relogin all use this one icon ID.
    /// </summary>
    private const int IconID = 19; // STATIC

    // REPLACE: Skill Mode Reset
    override public void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.oppScript.fn_ShowSoldiers_Single();
        BackupPickTrans = null;
    }
    // REPLACE: When fingers are down + drag
    override public void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
                // The block is also set to SELFSELECT, and the else branch resets every display
                // when the finger leaves valid blocks.
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
            }
            else
            {
                playerScript.fn_SetPickFrameShow(0, null);
                fn_SkillMode_Reset();
            }
        }
        BackupPickTrans = Pick_2;
    }
    // REPLACE: is Skill useable (Finger up)
    override public void fn_isSkillUseable()
    {
        // Release repeats the drag test; on failure both the frame and the highlights are reset so
        // the skill can be aimed again.
        if (fn_isPicking2HighOrSelect())
            SEND_SERVER();
        else
        {
            playerScript.fn_SetPickFrameShow(0, null);
            fn_SkillMode_Reset();
        }
    }
    // REPLACE: Set parament for sending to server
    override public void SetParament_Server()
    {
        // The soldier's sID is sent instead of a block position, which matches the SoldiersSets
        // keys used when the result comes back.
        Para1 = PickBlock2_Script.soldierScript.sID;
    }
    // REPLACE: Output settlement
    override public IEnumerator fn_SkillOut(int oID, int skillID,
                                        List<object> soldiersList, List<object> hpList, List<object> idList,
                                        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
        // Skill content
        int sID = (int)idList[0];
        // idList[1] is the round count passed to skl_MeiHuo; an ID missing from SoldiersSets is
        // skipped.
        int _Round = (int)idList[1];
        if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
        {
            SoldierScript _Soldier = playerScript.oppScript.SoldiersSets[sID];
            _Soldier.skl_MeiHuo(IconID, _Round);
        }
        yield return null;
    }

    public override IEnumerator fn_SkillOut_More(int oID, int skillID,
                                    List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        if (skillID == 2)
        {
            // Each listed ID that is present in SoldiersSets has the IconID effect cancelled.
            foreach (int sID in idList)
            {
                if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
                    playerScript.oppScript.SoldiersSets[sID].fn_MeiHuoCancel(IconID);
            }
            // This coroutine is started without waiting, so fn_SkillOut_More yields once and ends
            // while it is still running.
            StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID, 0));
        }
        yield return null;
    }

    // REPLACE: Skill relogin settle
    override public void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // Each Vector2 carries sID in x and rounds in y, rounded to ints; (7, 2) restores the
        // effect on soldier 7 for 2 rounds.
        foreach (Vector2 _Pos in buffList)
        {
            int sID = Mathf.RoundToInt(_Pos.x);
            int Round = Mathf.RoundToInt(_Pos.y);
            if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
                playerScript.oppScript.SoldiersSets[sID].skl_MeiHuo(IconID, Round);
        }
    }
}
