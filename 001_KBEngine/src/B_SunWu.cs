/*
 * Lets the player drag one of their own teams (soldiers with a positive Team_Index) along its row
 * or column to a new place, then replays the server's move result. fn_SkillMode_Reset highlights
 * the teams that can be picked. fn_SkillMode_PickDown accepts a team block and
 * fn_GetTeamLenghtAndIndex records the team's span, its length and which cell was grabbed.
 * fn_SkillMode_Drag rebuilds the target span each time the hovered block changes and sets
 * Moveabel. fn_isSkillUseable sends only when Moveabel holds, SetParament_Server turns the shift
 * into a position-id difference, and fn_SkillOut moves the returned soldiers and the team, then
 * applies new wt values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_SunWu : HeroClass.Skill_Base
{
    /// <summary>
    /// Offset of the grabbed cell from the team's first cell along its line; the drop span is
    /// placed so the hovered cell keeps this same offset.
    /// </summary>
    private int PickIndex = -1;       // 拖拽起点
    /// <summary>
    /// Number of cells the team covers, RangeMax - RangeMin + 1.
    /// </summary>
    private int TeamLenght;      // 选中兵团的长
    /// <summary>
    /// Team_Index of the picked team; its parity sets TeamHV.
    /// </summary>
    private int TeamNum = -1;         // 拖拽定点
    /// <summary>
    /// True for even team ids: the team runs along x on one fixed Coord_Y. False means it runs
    /// along y on one fixed Coord_X.
    /// </summary>
    private bool TeamHV = true;         // 选中兵团 横排 竖排 true x相同 : false y 兵 相同
    /// <summary>
    /// First and last index of the picked team along its line, written by fn_GetTeamRange through
    /// ref.
    /// </summary>
    private int RangeMin = -1; // 兵团 拖拽起点 的range区域  两个值应该是相等
    private int RangeMax = -1;
    /// <summary>
    /// First and last index of the proposed drop span, clamped into 0..5 in fn_SkillMode_Drag and
    /// read by SetParament_Server.
    /// </summary>
    private int RangeMin2 = -1; // 兵团 拖拽放置 的range区域   两个值应该是相等
    private int RangeMax2 = -1;
    /// <summary>
    /// Set by fn_SkillMode_Drag; fn_isSkillUseable sends the skill only while it is true.
    /// </summary>
    private bool Moveabel = false;  // 可移动
    //-------------------------------------------------------
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();  // 隐藏所有非skill的选择框
        fn_ShowTeams_QiBing();
        // Cleared so that a drag or a release before a valid pick does nothing.
        isPick1DownSuccess = false;
        Moveabel = false;
        // Clearing the last hovered transform forces the next fn_SkillMode_Drag call to redraw.
        BackupPickTrans = null;   
    }
    // ———————————————————————自己的阵容染色———————————————————————
    private void fn_ShowTeams_QiBing() // 去掉 显示上一条再加新染色 , 所以需要单独使用 fn_show
    {
        // Highlights each block whose soldier belongs to a team (Team_Index > 0) and does not have
        // bf_JiHua set; other blocks keep whatever fn_ClearAllShow left.
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript soldierScr = Blocks[x, y].soldierScript;
                if (!soldierScr) continue;
                if (soldierScr.Team_Index > 0 && !soldierScr.bf_JiHua) Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
            }
        }
    }

    /// <summary>
    /// Gives every block a state: HIGHLIGHT for empty blocks and for soldiers that are neither
    /// flagged nor traitors, NORMAL for the rest. fn_InitShow draws this base before it draws the
    /// selected team.
    /// </summary>
    public void fn_AllBlocksShow()
    {
        for (byte y = 0; y < LISTNUM_Y; y++)
        {
            for (byte x = 0; x < LISTNUM_X; x++)
            {
                SoldierScript soldierScr = Blocks[x, y].soldierScript;
                // && binds tighter than ||, so this reads: no soldier, or a soldier that passes
                // both fn_NotFlag_Captivate and fn_NotTraitor.
                if (!soldierScr || soldierScr && soldierScr.fn_NotFlag_Captivate() && soldierScr.fn_NotTraitor())
                {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                }
                else
                {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
                }
            }
        }
    }

    // ———————————————————————获取选中兵团的长 index———————————————————————
    private void fn_GetTeamLenghtAndIndex()   // 兵团的长度  拖动起始位置
    {
        TeamNum = PickBlock1_Script.soldierScript.Team_Index; // 拿到选中兵团的ID = TeamIndex
        TeamHV = (TeamNum % 2 == 0);
        // Seeded before both values are passed by ref to fn_GetTeamRange; the values it leaves
        // here define the span used below.
        RangeMin = 5;                   // 初始化兵团 拖拽起点 的range区域
        RangeMax = 0;
        if (TeamHV)     // horizon
        {
            playerScript.fn_GetTeamRange(true, PickBlock1_Script.Coord_Y, TeamNum, ref RangeMin, ref RangeMax);    // 让同一定点的 兵编号按顺序放进表中
            // Example: a horizontal team spanning x 1..3 that is grabbed at x 2 gives PickIndex 1
            // and, below, TeamLenght 3.
            PickIndex = PickBlock1_Script.Coord_X - RangeMin; // 拖拽起始处的index
        }
        else
        {
            playerScript.fn_GetTeamRange(false, PickBlock1_Script.Coord_X, TeamNum, ref RangeMin, ref RangeMax);
            PickIndex = PickBlock1_Script.Coord_Y - RangeMin; // 拖拽起始处的index
        }
        TeamLenght = RangeMax - RangeMin + 1;     // 选中兵团的长度
    }

    public override void fn_SkillMode_PickDown()   // 选择时，让选中的比较亮 0.8f 左右
    {
        // Accepted only when the block is pickable and holds a soldier that belongs to a team.
        if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true) && PickBlock1_Script.soldierScript && (PickBlock1_Script.soldierScript.Team_Index > 0))  // 兵团都可以选择, 且选中按钮显示出来
        {
            isPick1DownSuccess = true;
            playerScript.fn_ClearBlocksShow(1);  // 隐藏非skill的选择框
            fn_InitShow();
        }
    }

    // ———————————————————————初始化选择框———————————————————————
    private void fn_InitShow()
    {
        fn_AllBlocksShow();
        // Must run before any drag, because fn_SkillMode_Drag and SetParament_Server read
        // PickIndex, TeamLenght, TeamHV and RangeMin.
        fn_GetTeamLenghtAndIndex();
        playerScript.fn_SelectedTeamShow(PickBlock1_Script); // 只有明确了能选 兵团中间兵团才出现可以放置的染色, 兵团需要的格子 兵团放置的地方
    }

    private SoldierScript GetLoopSoldierScript(bool TeamHV, int Index)
    {
        // Reads the soldier at Index along the team's axis, on the hovered block's line: x varies
        // with Coord_Y fixed when TeamHV is true, otherwise y varies with Coord_X fixed.
        return TeamHV ? Blocks[Index, PickBlock2_Script.Coord_Y].soldierScript : Blocks[PickBlock2_Script.Coord_X, Index].soldierScript;
    }

    public override void fn_SkillMode_Drag()
    {
        // Redraws only when the hovered transform has changed since the last call; BackupPickTrans
        // is updated at the end in every case.
        if (Pick_2 != BackupPickTrans)
        {

            if (isPick1DownSuccess && Pick_2 && Pick_2.tag == "Block")  // 是兵团 且 可以拖拽 且 拖拽的地方是格子 ———— pickBlock1  在 fn_IsBlockPickable 中规定只有兵团在选择的时候 pick1 才能是 true
            {
                // 判断是否可以横排放置 或 神将部队转换横排放置

                bool moveVal = true;
                bool transform = true;
                SoldierScript soldierScr = null;

                // ---------------- 兵团放置 的range区域   两个值应该是相等-------------------
                int newY = 0;
                // The span puts the hovered cell at PickIndex within the team. Example: TeamLenght
                // 3, PickIndex 1 and hovered x 0 give RangeMin2 -1 and RangeMax2 1.
                if (TeamHV)
                {
                    RangeMin2 = PickBlock2_Script.Coord_X - PickIndex;
                    RangeMax2 = TeamLenght - 1 - PickIndex + PickBlock2_Script.Coord_X;

                }
                else
                {
                    RangeMin2 = PickBlock2_Script.Coord_Y - PickIndex;
                    RangeMax2 = TeamLenght - 1 - PickIndex + PickBlock2_Script.Coord_Y;
                }

                // Shifts the span back into range while keeping its length: the -1..1 example
                // becomes 0..2 with newY 1.
                if (RangeMin2 < 0)
                {
                    newY = 0 - RangeMin2;
                    RangeMin2 = 0;
                    RangeMax2 += newY;
                }
                else if (RangeMax2 > 5) // => index最大5
                {
                    // The same clamp on the far side: hovered x 5, PickIndex 0 and length 3 give
                    // 5..7, so newY is -2 and the span becomes 3..5.
                    newY = 5 - RangeMax2;
                    RangeMax2 = 5;
                    RangeMin2 += newY;
                }
                // ---------------- 兵团想要去放置的地方 有无兵, 有无敌兵-------------------

                for (int i = RangeMin2; i <= RangeMax2; i++)
                {
                    // A plain move needs every cell in the span to be empty or to hold a soldier
                    // that is not in a team, not flagged and not a traitor. The first soldier that
                    // fails this makes moveVal false.
                    soldierScr = GetLoopSoldierScript(TeamHV, i);
                    if (!soldierScr) continue;   // 为空 则 行
                    bool isTeam = soldierScr.Team_Index > 0 || soldierScr.fn_NotFlag_Captivate() == false || soldierScr.fn_NotTraitor() == false;
                    if (isTeam)
                    {
                        moveVal = false;  // 要放置的位置有兵 且 是 team 敌兵 => 合并兵排挪动都乱了...
                        break;
                    }
                }

                // ---------------- 神将兵种转换-------------------

                if (PickBlock2_Script.soldierScript)
                {
                    // Swap path: the hovered soldier's team (TriIndex) must differ from the picked
                    // team, and every cell in the span must hold a member of TriIndex.
                    int TriIndex = PickBlock2_Script.soldierScript.Team_Index;
                    for (int i = RangeMin2; i <= RangeMax2; i++)
                    {
                        soldierScr = GetLoopSoldierScript(TeamHV, i);
                        if (!soldierScr || soldierScr.Team_Index != TriIndex || TeamNum == TriIndex) // 要放置的位置不是兵 不是放置兵的标记 或 要放置位置的兵团和拖拽兵团一样
                        {
                            transform = false;  // 要放置的位置有兵 且 是 team 敌兵 => 合并兵排挪动都乱了...
                            break;
                        }
                    }

                    if (transform)  //再判断选中的兵团长 和 放置的兵团长是否一样
                    {
                        int CountTeamSum = 0;
                        // Counts TriIndex members over the whole line (indices 0..5); the swap is
                        // allowed only if that team is exactly as long as the picked one.
                        for (int i = 0; i < 6; i++)
                        {
                            soldierScr = GetLoopSoldierScript(TeamHV, i);
                            if (soldierScr && soldierScr.Team_Index == TriIndex) CountTeamSum++;
                        }
                        if (CountTeamSum != TeamLenght) transform = false;
                    }

                }
                else
                {
                    // An empty hovered block never allows the swap path.
                    transform = false;
                }

                // ---------------- 转换条件判断 ------------------

                Moveabel = (moveVal || transform) ? true : false;

                // ---------------- 进行横排放置 的染色-------------------

                if (Moveabel)
                {

                    // Redraws the base display and the picked team, which also recomputes
                    // RangeMin, RangeMax and PickIndex from PickBlock1, before the span is painted
                    // SELFSELECT.
                    fn_InitShow();
                    for (int i = RangeMin2; i <= RangeMax2; i++)
                    {
                        if (TeamHV)
                        {
                            Blocks[i, PickBlock2_Script.Coord_Y].fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
                        }
                        else
                        {
                            Blocks[PickBlock2_Script.Coord_X, i].fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
                        }
                    }
                    // Subtracting newY keeps the grabbed cell's place in the frame in step with
                    // the clamped span: in the 0..2 example 1 - 1 = 0 (the hovered cell is first),
                    // and in the 3..5 example 0 + 2 = 2 (it is last).
                    playerScript.fn_SetPickFrameShow_HV(PickBlock2_Script, TeamHV, TeamLenght, PickIndex - newY);  // 不用左右移动了, 也让3个有个亮框 细节提升
                }
                else
                {
                    // The target is invalid: restore the base display and clear the pick frame by
                    // passing 0 and null.
                    fn_InitShow();
                    playerScript.fn_SetPickFrameShow(0, null);
                }

            }
            else
            {
                fn_InitShow();
                playerScript.fn_SetPickFrameShow(0, null);
            }
        }

        // Remembered so the next call can skip redrawing while the pointer stays on the same
        // transform.
        BackupPickTrans = Pick_2;
    }

    // ———————————————————————使用技能———————————————————————
    public override void fn_isSkillUseable()
    {
        // Sends only when the last drag found a valid span and the release lands on a highlighted
        // or selected block; otherwise the whole skill display is reset.
        if (Moveabel && fn_isPicking2HighOrSelect())
        {
            SEND_SERVER();
        }
        else fn_SkillMode_Reset();
    }

    public override void SetParament_Server()
    {
        Para1 = PickBlock1_Script.soldierScript.Team_Index;
        // Para2 is the position-id difference between the first cell of the drop span and the
        // first cell of the team, so the server gets a single offset. Both ids come from GetID,
        // with the span index on the team's axis.
        int posIDBefore = TeamHV ? GetID(RangeMin, PickBlock1_Script.Coord_Y) : GetID(PickBlock1_Script.Coord_X, RangeMin);
        int posIDAfter = TeamHV ? GetID(RangeMin2, PickBlock2_Script.Coord_Y) : GetID(PickBlock2_Script.Coord_X, RangeMin2);
        Para2 = posIDAfter - posIDBefore;
        Debug.Log("Para1:" + Para1 + "  Para2:" + Para2);
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move); // 音效
        // idList holds, in order, the team id, the position-id offset, and the two wt values
        // applied after the move.
        int teamID = (int)idList[0];
        int offset = (int)idList[1];
        int wt = (int)idList[2];
        int wt2 = (int)idList[3];
        Debug.Log("teamID:" + teamID + "  offset:" + offset + "  wt:" + wt + "  wt2:" + wt2);

        // ——————————————————交换待移动兵团的兵种 ID
        List<SoldierScript> TeamList_B = new List<SoldierScript>();
        // Each entry names a soldier (id) and its destination slfBlocks index (posID). These moves
        // are started without waiting.
        foreach (Dictionary<string, object> SoldierPos in soldiersList)
        {
            int sID = (int)SoldierPos["id"];
            int posID = (int)SoldierPos["posID"];
            Debug.Log("sID:" + sID + "  posID:" + posID);
            SoldierScript soldierScr = playerScript.SoldiersSets[sID];
            TeamList_B.Add(soldierScr);
            StartCoroutine(soldierScr.fn_MoveTo(playerScript.slfBlocks[posID]));
        }

        // Each member is moved to the block whose id is its current block's id plus offset,
        // converted back to coordinates by GetXY.
        List<SoldierScript> TeamList_A = playerScript.fn_GetTeamSoldiers(teamID); // 原位置兵种 和 要交换的兵种一样

        // ——————————————————交换原兵团位置 ID ———————————————————

        SoldierScript FarSoldier = TeamList_A[0];
        foreach (SoldierScript soldierScr in TeamList_A)
        {
            // The source cell is read from the soldier's parent transform.
            BlockScript parentBlockScr = soldierScr.transform.parent.GetComponent<BlockScript>();
            CoordXY coordXY = GetXY(GetID(parentBlockScr.Coord_X, parentBlockScr.Coord_Y) + offset);
            BlockScript movedBlockScr = Blocks[coordXY.x, coordXY.y];
            StartCoroutine(parentBlockScr.soldierScript.fn_MoveTo(movedBlockScr));
        }
        // Only the first team member's isMoving is polled, once per frame, before the wt values
        // are applied.
        while (FarSoldier.isMoving)
        {
            yield return null;
        }
        // wt2 goes to the soldiers from soldiersList only when the list is non-empty and its first
        // member belongs to a team, as in the swap case; wt goes to every member of the moved
        // team.
        if (TeamList_B.Count > 0 && TeamList_B[0].Team_Index > 0)
        {
            foreach (SoldierScript soldierScript in TeamList_B)
            {
                soldierScript.fn_SetWT(wt2, true);
            }
        }
        foreach (SoldierScript soldierScript in TeamList_A)
        {
            soldierScript.fn_SetWT(wt, true);
        }
        // Ends by waiting on Wait_CheckNewTeamData for this oID.
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }
}
