/*
 * Swaps the positions of two soldiers. The player picks a single soldier on the board, then drops
 * it on a highlighted block; occupied barrack slots are offered as targets. The skill button is
 * enabled only while at least one of the first three barrack slots holds something. On release
 * both soldiers' sID values go to the server, and fn_SkillOut labels the two soldiers and moves
 * each onto the other's block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_WuZiXu : HeroClass.Skill_Base
{
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();   // 隐藏所有非skill的选择框
        playerScript.fn_ShowSoldiers_Single();  // 单兵显示染色
        // Cleared so a drag or release before a valid pick does nothing.
        isPick1DownSuccess = false;
        BackupPickTrans = null;

    }
    private void fn_BarrackShow_HasSoldier()
    {
        for (int i = 0; i < 3; i++)
        {
            BlockScript blockScr = Barrack.GetChild(i).GetComponent<BlockScript>();
            // Only the first three barrack children that have a child object and are not LOCK get
            // highlighted.
            if (blockScr.transform.childCount > 0 && blockScr.displayState != BlockScript.DisplayState.LOCK) blockScr.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
        }
    }

    public override void fn_SkillMode_PickDown()
    {
        if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true))   // 宝物 事件格子不能选
        {
            isPick1DownSuccess = true;
            playerScript.fn_ClearBlocksShow(1);  // 隐藏非skill的选择框
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);  // pickframe选择框
            fn_BarrackShow_HasSoldier();  // 兵寮中有兵的格子染色
        }
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            // The hovered block is marked only after a successful pick and only when it is
            // highlighted or selected; otherwise the barrack highlight is restored.
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect())  // pickblock1 是 兵 且 pick2 是可选的格子
            {
                Debug.Log("拖拽中...");
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);   // pickframe选择框
            }
            else
            {
                fn_BarrackShow_HasSoldier();  // 兵寮中有兵的格子染色
            }
        }
        BackupPickTrans = Pick_2;
    }

    public override bool fn_isButtonabel_Special()
    {
        bool isBarrakcMenber = false;
        // Scans the same three barrack slots as fn_BarrackShow_HasSoldier and stops at the first
        // slot that has a child.
        for (int i = 0; i < 3; i++)
        {
            if (Barrack.GetChild(i).childCount > 0)
            {
                isBarrakcMenber = true;
                break;
            }
        }
        return isBarrakcMenber;  // 兵寮中有兵才可用
    }
    public override void fn_isSkillUseable()
    {
        // Dropping back on the picked block is refused and resets the display.
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
        {
            SEND_SERVER();
        }
        else fn_SkillMode_Reset();
    }

    public override void SetParament_Server()
    {
        // Both parameters are soldier sID values, so the drop block must hold a soldier.
        Para1 = PickBlock1_Script.soldierScript.sID;
        Para2 = PickBlock2_Script.soldierScript.sID;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        // idList holds the two soldier ids as keys into SoldiersSets.
        SoldierScript soldier1 = playerScript.SoldiersSets[(int)idList[0]];
        SoldierScript soldier2 = playerScript.SoldiersSets[(int)idList[1]];
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move); // 音效

        soldier1.fn_SetSoldierText(true, "AP");
        soldier2.fn_SetSoldierText(true, "HP");

        yield return StartCoroutine(fn_Move2Slodier(soldier1, soldier2));

        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));   // 阵型检查
    }

    private IEnumerator fn_Move2Slodier(SoldierScript soldier1, SoldierScript soldier2)
    {
        // Both moves start together, each toward the other soldier's parent block; only soldier1's
        // move is awaited.
        StartCoroutine(soldier2.fn_MoveTo(soldier1.transform.parent.GetComponent<BlockScript>()));
        yield return StartCoroutine(soldier1.fn_MoveTo(soldier2.transform.parent.GetComponent<BlockScript>()));


    }
}
