/*
 * Takes an eligible soldier from the opponent's grid and moves it into one of the player's three
 * barrack slots, changing its owner. fn_GetEmptyBarrack finds the first free slot: it both enables
 * the skill button and supplies the slot sent to the server. The drag and release handlers keep
 * eligible opponent soldiers highlighted and mark the picked one, and fn_SkillOut performs the
 * move and the transfer between the two players' soldier sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 夫差
/// </summary>
public class J_FuChai : HeroClass.Skill_Base
{
    /// <summary>
    /// Returns the 1-based number of the first of Barrack's first three children that has no
    /// children, or 0 if all three are filled. Example: slot 1 filled, slot 2 empty gives 2.
    /// </summary>
    private int fn_GetEmptyBarrack()
    {
        int QueID = 0;
        for (int i = 1; i <= 3; ++i)
        {
            if (Barrack.GetChild(i - 1).childCount == 0)
            {
                QueID = i;
                break;
            }
        }
        return QueID;
    }
    // ------------------------------ virtual ------------------------------
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();

        fn_ShowOppSoldiers_FuHuo();

        BackupPickTrans = null;
    }
    private void fn_ShowOppSoldiers_FuHuo()
    {
        for (byte x = 0; x < LISTNUM_X; ++x)
        {
            for (byte y = 0; y < LISTNUM_Y; ++y)
            {
                SoldierScript soldierScript = oppBlocks[x, y].soldierScript;

                // Eligible soldiers have Team_Index 0, pass fn_TestLimitSoldierLV, and have
                // HitPoint no greater than maxHP from HeroSoldierList row OrgSoldierType + 1.
                if (soldierScript && soldierScript.Team_Index == 0 && playerScript.fn_TestLimitSoldierLV(soldierScript))
                {
                    int maxHP = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, (int)soldierScript.OrgSoldierType + 1, "maxHP").ToString());
                    if (soldierScript.HitPoint <= maxHP)
                    {
                        oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                }
            }
        }
    }
    public override bool fn_isButtonabel_Special()
    {
        // The button is usable only while a free slot exists.
        return fn_GetEmptyBarrack() > 0;
    }
    public override void fn_SkillMode_Drag()
    {
        // ----- 拖动过程，设置Pick 的图标显示
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                // All eligible blocks are highlighted again before the picked one is marked
                // SELFSELECT, which clears any previously marked block.
                fn_ShowOppSoldiers_FuHuo();
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                playerScript.oppScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            }
            else
            {
                fn_SkillMode_Reset();
                playerScript.oppScript.fn_SetPickFrameShow(0, null);
            }
        }

        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable()
    {
        // 拖动完成后，检查点击的第二下index2是否符合要求
        if (fn_isPicking2HighOrSelect())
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
        Para1 = PickBlock2_Script.soldierScript.sID;
        // Para2 is the 1-based slot; the server returns it in idList[1], and fn_SkillOut subtracts
        // 1 to get the child index.
        Para2 = fn_GetEmptyBarrack();
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList,
                                            List<object> idList, Dictionary<int, Dictionary<int,
                                            List<Dictionary<string, int>>>> FightList)
    {
        int sID = (int)idList[0];
        int posID = (int)idList[1] - 1;
        if (playerScript.oppScript.SoldiersSets.ContainsKey(sID) && posID < 3)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
            BlockScript targetBlock = Barrack.GetChild(posID).GetComponent<BlockScript>();
            SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets[sID];

            // HP text is hidden and buffs cleared before the move; afterwards AP text is shown,
            // rotation reset and the players swapped.
            CurSoldier.fn_SetSoldierText(false, "HP");
            CurSoldier.fn_ClearAllBuffers();

            yield return StartCoroutine(CurSoldier.fn_MoveTo(targetBlock));

            CurSoldier.fn_SetSoldierText(true, "AP");
            CurSoldier.transform.localEulerAngles = Vector3.zero;
            CurSoldier.fn_SetPlayer(CurSoldier.OppPlayerScript, CurSoldier.playerScript);
            // The layer name uses the soldier's playerScript as it stands after fn_SetPlayer.
            CurSoldier.gameObject.layer = LayerMask.NameToLayer("Soldier" + CurSoldier.playerScript.name);
            playerScript.oppScript.SoldiersSets.Remove(sID);
            // The soldier leaves the opponent's set and joins the player's; Add throws if sID is
            // already there.
            playerScript.SoldiersSets.Add(sID, CurSoldier);

            // 等待血量间隔
            yield return StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID));
        }
    }


}
