/*
 * Drives a skill that needs two own soldiers picked one after another. Each release on an accepted
 * block advances a pick counter instead of sending at once. SoldierBlocks keeps the picked blocks
 * for SetParament_Server, and fn_SkillOut replaces both soldiers with the two the server returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


//赵括
public class E_ZhaoKuo : HeroClass.Skill_Base
{
    /// <summary>
    /// Slot 0 holds the first pick and slot 1 the second; both must be set before SEND_SERVER runs.
    /// </summary>
    private BlockScript[] SoldierBlocks = new BlockScript[2];
    /// <summary>
    /// 0 while waiting for the first pick, 1 while waiting for the second; reset returns it to 0.
    /// </summary>
    private int PickCount = 0;


    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowSoldiers_Single();
        PickCount = 0;
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            }
            else
            {
                playerScript.fn_SetPickFrameShow(0, null);
            }
        }
        BackupPickTrans = Pick_2;
    }
    public override void fn_isSkillUseable()
    {
        if (fn_isPicking2HighOrSelect())
        {
            // On the first release the block is stored and marked SELFSELECT. BackupPickTrans is
            // cleared so the next drag re-evaluates, even over the same block.
            if (PickCount==0)
            {
                PickCount++;
                SoldierBlocks[0]= PickBlock2_Script;
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
                BackupPickTrans = null;
            }
            else if (PickCount == 1)
            {
                // Releasing on the block already marked SELFSELECT undoes the first pick and
                // restores its highlight. Any other accepted block becomes the second pick and the
                // skill is sent.
                if(PickBlock2_Script.displayState == BlockScript.DisplayState.SELFSELECT)
                {
                    PickCount--;
                    SoldierBlocks[0] = null;
                    PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                }
                else
                {
                    SoldierBlocks[1] = PickBlock2_Script;
                    SEND_SERVER();
                }
            }
        }
        else
        {
            playerScript.fn_SetPickFrameShow(0, null);
        }
    }

    public override void SetParament_Server()
    {
        Para1 = SoldierBlocks[0].soldierScript.sID;
        Para2 = SoldierBlocks[1].soldierScript.sID;
    }
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
        // idList and soldiersList must each hold at least two entries, paired by index: old sID i
        // is replaced by new soldier i on the block it held.
        for (int i = 0; i < 2; i++)
        {
            int sid = (int)idList[i];     
            SoldierScript sScript = playerScript.SoldiersSets[sid];
            // The parent block is read before removal because it is reached through the soldier's
            // transform.
            Transform Block = sScript.transform.parent;
            Debug.Log("-- 赵括销毁：" + sScript.soldierType + "  sid:" + sid);
            playerScript.DestroyRemoveSoldierSets(sid);
            Transform newSoldier = playerScript.fn_CreateNewSoldier(soldiersList[i], Block);
            SoldierScript newScript = newSoldier.GetComponent<SoldierScript>();
            StartCoroutine(newScript.IE_Shockwave(SoldierScript.ShockColor.Change));
            newScript.fn_SetSoldierText(true, "HP");
            Block.GetComponent<BlockScript>().soldierScript = newScript;
            StartCoroutine(newScript.IE_Shockwave(SoldierScript.ShockColor.Change));
        }
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }
}
