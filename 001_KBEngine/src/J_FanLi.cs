/*
 * Moves one of the player's own soldiers onto the opponent's grid as a traitor. The player first
 * presses an eligible own soldier, which highlights the opponent blocks a traitor can reach, then
 * drags to one of them; the side, soldier ID and target position are sent to the server.
 * CurSkillSoldier remembers the current traitor: fn_SkillOut sets it when a soldier changes sides,
 * fn_CallAdditional clears it, and fn_SetRelogin restores it with its orientation.
 * isPick1DownSuccess gates the drag and release checks so they act only after a valid first press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 范蠡
/// </summary>
public class J_FanLi : HeroClass.Skill_Base
{
    /// <summary>
    /// The soldier now standing on the opponent's side as traitor; null when there is none.
    /// </summary>
    public SoldierScript CurSkillSoldier;

    // ------------------------------ virtual ------------------------------
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();

        fn_ShowSoldiers_NeiYing();

        // Clearing the flag blocks drag and release until a new valid first press.
        isPick1DownSuccess = false;
        BackupPickTrans = null;
    }

    private void fn_BackBlocksShow_Opp()
    {
        // Each column is walked from the front row back. Traitor soldiers are highlighted, and the
        // first empty block is highlighted if it is in row 0 or directly behind a non-traitor.
        // Example: enemy at y=0 with y=1 empty highlights y=1; a traitor at y=0 with y=1 empty
        // highlights only the traitor.
        for (byte x = 0; x < LISTNUM_X; ++x)
        {
            for (byte y = 0; y < LISTNUM_Y; ++y)
            {
                SoldierScript soldierScript = oppBlocks[x, y].soldierScript;
                // 自己人
                if (soldierScript && soldierScript.GetSet_TRAITOR)
                {
                    oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
                // 对手-判断第一排
                if (soldierScript == null)
                {
                    SoldierScript _soldierScript = (y > 0) ? oppBlocks[x, y - 1].soldierScript : null;
                    if (y == 0 || (_soldierScript && !_soldierScript.GetSet_TRAITOR))
                    {
                        oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                    // Blocks behind the first empty block of a column are never examined.
                    break;
                }
            }
        }
    }

    public override void fn_SkillMode_PickDown()
    {
        // ----- 第一下点击blocks的时候,检查点击的第一下index1是否符合要求，能否设置出pick下的样式
        if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true))
        {
            isPick1DownSuccess = true;

            // - 将点击的第一下蓝底转成实体样式
            if (CurSkillSoldier == PickBlock1_Script.soldierScript)
            {
                playerScript.fn_ClearBlocksShow(1);
            }
            else
            {
                playerScript.fn_ClearBlocksShow(0);
            }
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);

            //  显示出可以信标的格仔
            fn_BackBlocksShow_Opp();
        }
    }

    private void fn_ShowSoldiers_NeiYing()
    {
        for (byte x = 0; x < LISTNUM_X; ++x)
        {
            for (byte y = 0; y < LISTNUM_Y; ++y)
            {
                SoldierScript soldierScript = Blocks[x, y].soldierScript;

                // Eligible soldiers have Team_Index 0, pass fn_NotFlag_Captivate, and are not of
                // type QI, JU, MA or PAO.
                if (soldierScript && soldierScript.Team_Index == 0 && soldierScript.fn_NotFlag_Captivate()
                    && soldierScript.soldierType != SoldierScript.SoldierType.QI
                    && soldierScript.soldierType != SoldierScript.SoldierType.JU
                    && soldierScript.soldierType != SoldierScript.SoldierType.MA
                    && soldierScript.soldierType != SoldierScript.SoldierType.PAO)
                {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }

        // 当前内应的为不可点击
        if (CurSkillSoldier)
        {
            // The current traitor's block, reached through the soldier's parent BlockScript, is
            // also set to HIGHLIGHT.
            CurSkillSoldier.transform.parent.GetComponent<BlockScript>().fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
        }
    }

    public override void fn_SkillMode_Drag()
    {
        // ----- 拖动过程，设置Pick 的图标显示
        if (Pick_2 != BackupPickTrans)
        {
            // Besides a valid first press and an eligible target, the second pick must differ from
            // the first.
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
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
        // 拖动完成后，检查点击的第二下index2是否符合要求
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
        {
            SEND_SERVER();
        }
        else
        {
            // A failed release runs a full reset, which also clears the first-press flag.
            fn_SkillMode_Reset();
        }
    }

    public override void SetParament_Server()
    {
        // Para1 is 1 when the first pick's parent is named "Player1", otherwise 2. Para3 packs the
        // target as Y*6+X: X=2, Y=1 gives 8.
        if (Pick_1.parent.name == "Player1") { Para1 = 1; }
        else { Para1 = 2; }

        Para2 = PickBlock1_Script.soldierScript.sID;
        Para3 = PickBlock2_Script.Coord_Y * 6 + PickBlock2_Script.Coord_X;
    }

    public override void fn_CallAdditional()
    {
        CurSkillSoldier = null;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList,
                                            List<object> idList, Dictionary<int, Dictionary<int,
                                            List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        // idList is [move type, soldier ID, position, ID to destroy]. Type 1 moves an own soldier
        // over as traitor; type 2 moves a soldier already in the opponent's set. Both end by
        // waiting for the HP ordering.
        int New_MoveType = (int)idList[0];
        int sID = (int)idList[1];
        int Pos = (int)idList[2];
        int DestroySID = (int)idList[3];

        Debug.Log("DestroySID:" + DestroySID + "  hasSoldier:" + playerScript.oppScript.SoldiersSets.ContainsKey(DestroySID)
                  + "  New_Move:" + New_MoveType);
        if (New_MoveType == 1)
        {
            // A DestroySID of 0 means nothing is removed; smoke plays at the current traitor only
            // if one exists.
            if (DestroySID != 0 && playerScript.oppScript.SoldiersSets.ContainsKey(DestroySID))
            {
                if (CurSkillSoldier)
                    playerScript.MainScript.fn_CartoonSmokeFX(CurSkillSoldier.transform);
                playerScript.oppScript.DestroyRemoveSoldierSets(DestroySID);
            }

            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                CurSkillSoldier = playerScript.SoldiersSets[sID];

                CoordXY xy = GetXY(Pos);
                BlockScript script = oppBlocks[xy.x, xy.y];

                // The soldier leaves the own set before its move and joins the opponent's set
                // after; Add throws if the ID is already there.
                playerScript.SoldiersSets.Remove(sID);
                yield return StartCoroutine(CurSkillSoldier.fn_MoveTo(script));

                CurSkillSoldier.GetSet_TRAITOR = true;

                playerScript.oppScript.SoldiersSets.Add(sID, CurSkillSoldier);
                yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
            }
        }
        else if (New_MoveType == 2)
        {
            CoordXY xy = GetXY(Pos);
            BlockScript script = oppBlocks[xy.x, xy.y];
            if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
            {
                yield return StartCoroutine(playerScript.oppScript.SoldiersSets[sID].fn_MoveTo(script));
            }
        }


        // 等待血量间隔
        yield return StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID));
    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        int TraitorID = (int)idList[0];
        Debug.Log(playerScript.AVATAR.avatarName + "  traitorID:" + TraitorID + "  Cont:"
                  + playerScript.SoldiersSets.ContainsKey(TraitorID) + "  " + playerScript.oppScript.SoldiersSets.ContainsKey(TraitorID));
        // A traitor ID of 0 means there is none.
        if (TraitorID == 0)
        {
            CurSkillSoldier = null;
        }
        else
        {
            if (playerScript.oppScript.SoldiersSets.ContainsKey(TraitorID))
            {
                CurSkillSoldier = playerScript.oppScript.SoldiersSets[TraitorID];

                // The NumberBottom child's world position and rotation are saved before the
                // 180-degree turn and restored after, so only the body turns and moves; Find
                // returns null if the child is missing.
                Transform Bottom = CurSkillSoldier.transform.Find("NumberBottom");
                Vector3 pos = Bottom.position;
                Vector3 Angles = Bottom.eulerAngles;

                CurSkillSoldier.GetSet_TRAITOR = true;

                CurSkillSoldier.transform.Rotate(0, 180, 0);
                CurSkillSoldier.transform.position = CurSkillSoldier.transform.parent.position +
                                                     new Vector3(0, 0, playerScript.fn_GetSoldierOffsetZ(CurSkillSoldier.OrgSoldierType));
                Bottom.position = pos;
                Bottom.eulerAngles = Angles;
            }
        }
    }
}
