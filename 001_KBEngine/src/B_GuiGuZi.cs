/*
 * Swaps one of the player's soldiers with an opponent soldier, so each changes side. The first
 * pick must pass fn_IsBlockPickable. Dragging then highlights opponent soldiers in team index 0
 * that pass fn_TestLimitSoldierLV and are at or under their table maxHP, and a different second
 * pick is marked selected. On release both soldier IDs go to the server. fn_SkillOut swaps the
 * soldiers between the two SoldiersSets, moves each onto the other's block, turns them round,
 * rebinds their player scripts and camera layers, and refreshes team data.
 */
using HeroClass;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_GuiGuZi : Skill_Base
{


    #region 鬼谷子
    public override void fn_SkillMode_Reset()
    {

        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowSoldiers_Single();
        isPick1DownSuccess = false;
        BackupPickTrans = null;

    }
    public override void fn_SkillMode_PickDown()
    {
       
          if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true))
        {
            isPick1DownSuccess = true;
        }
            
      

    }

    public override void fn_SkillMode_Drag()
    {
       
         
        // This runs only when the hovered block changes, and the first pick is marked again after
        // the clear so it stays visible.
        if (Pick_2 != BackupPickTrans)
        {
            playerScript.fn_ClearBlocksShow(1);
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
            fn_ShowOppSoldiers();
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
            {
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
            }

        }

        BackupPickTrans = Pick_2;
   

    }

    void fn_ShowOppSoldiers()
    {
        for (sbyte i = 0; i < LISTNUM_X; i++)
        {
            for (sbyte j = 0; j < LISTNUM_Y; j++)
            {
                SoldierScript script = oppBlocks[i, j].soldierScript;
                if (script && script.Team_Index == 0 && playerScript.fn_TestLimitSoldierLV(script))
                {
                    // The table row is OrgSoldierType + 1, so a soldier with OrgSoldierType 2 is
                    // checked against the maxHP of row 3. The value is parsed from its string
                    // form.
                    int maxHp = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, ((int)script.OrgSoldierType + 1), "maxHP").ToString());

                    // Only soldiers whose current HitPoint does not exceed that base maxHP are
                    // offered as targets.
                    if (script.HitPoint <= maxHp)
                        oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                }
            }

        }
    }

    #endregion

    public override void fn_isSkillUseable()
    {
      
        // The three checks from Drag are repeated here, so releasing on the first pick itself or
        // on an unhighlighted block resets instead of sending.
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
        {
            SEND_SERVER();
        }
        else
        {
            fn_SkillMode_Reset();
        }
    }
    public override void SetParament_Server()
    {
        Para1 = PickBlock1_Script.soldierScript.sID;
        Para2 = PickBlock2_Script.soldierScript.sID;

    }


    // 挪动己方兵到敌方兵格子上
   public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {

        SoldierScript soldier1 = playerScript.SoldiersSets[(int)idList[0]];
        SoldierScript soldier2 = playerScript.oppScript.SoldiersSets[(int)idList[1]];
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        yield return StartCoroutine(fn_Move2Slodier(soldier1, soldier2));
       
        // Both soldiers are turned 180 degrees about Y after the move, since each now stands on
        // the other side of the board.
        soldier1.transform.localEulerAngles += new Vector3(0, 180, 0);
        soldier2.transform.localEulerAngles += new Vector3(0, 180, 0);

        //设定双方的playerScript
        soldier1.fn_SetPlayer(playerScript.oppScript, playerScript);
        soldier2.fn_SetPlayer(playerScript, playerScript.oppScript);
        //设定摄像头拍摄层
        soldier1.gameObject.layer = LayerMask.NameToLayer("Soldier" + soldier1.playerScript.name);
        soldier2.gameObject.layer = LayerMask.NameToLayer("Soldier" + soldier2.playerScript.name);

        soldier1.fn_SetSoldierText(true, "HP");
        soldier2.fn_SetSoldierText(true, "HP");

        soldier1.fn_ResetBufferPos();
        soldier2.fn_ResetBufferPos();

        // Buffers are cleared only on the soldier coming over to this player; the soldier going to
        // the opponent keeps its buffers.
        soldier2.fn_ClearAllBuffers();
        //刷新数据
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));

    }

    private IEnumerator fn_Move2Slodier(SoldierScript soldier1, SoldierScript soldier2)
    {
        // The dictionary entries are swapped before the moves start, so each side's SoldiersSets
        // already lists its new soldier during the move and when team data is rechecked.
        playerScript.SoldiersSets.Remove(soldier1.sID);
        playerScript.oppScript.SoldiersSets.Remove(soldier2.sID);
        playerScript.SoldiersSets.Add(soldier2.sID, soldier2);
        playerScript.oppScript.SoldiersSets.Add(soldier1.sID, soldier1);

        StartCoroutine(soldier2.fn_MoveTo(soldier1.transform.parent.GetComponent<BlockScript>()));
        // Both moves run at the same time, but fn_SkillOut waits only for soldier1's move before
        // it continues.
        yield return StartCoroutine(soldier1.fn_MoveTo(soldier2.transform.parent.GetComponent<BlockScript>()));


    }
}
