/*
 * Lets the player press on a single soldier and drag in one of four directions, shows a four-arrow
 * overlay over the pressed block, and then replays the server's resulting moves. fn_Init caches
 * the overlay and whether this is Player1; that flag mirrors which grid edges count as up, down,
 * left and right. fn_SkillMode_PickDown records the press position and shows the arrows, hiding
 * any that point off the grid. fn_SkillMode_Drag turns the pointer offset into DragDir (0 none, 1
 * up, 2 down, 3 left, 4 right) and stretches the matching arrow. A release with a non-zero DragDir
 * sends the soldier's position id and the direction, and fn_SkillOut moves every returned soldier,
 * waiting for the one that travels farthest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class B_WeiRan : HeroClass.Skill_Base
{
    /// <summary>
    /// Overlay whose children are the arrows; the child at index DragDir - 1 is the one stretched
    /// for a direction.
    /// </summary>
    private RectTransform AlignRow4Arrow;
    /// <summary>
    /// Filled in fn_InitAlign from the overlay's children; the array has room for four.
    /// </summary>
    private GameObject[] SubArrows = new GameObject[4];
    /// <summary>
    /// Screen mouse position at the press; the drag offset is measured from it.
    /// </summary>
    private Vector3 PickPos = new Vector3(0, 0, 0);
    /// <summary>
    /// True when this player object is named Player1; the other player uses mirrored edges.
    /// </summary>
    private bool p1_p2 = true;
    private float DragDistance;     // 拖拽距离
    /// <summary>
    /// 0 means no direction yet, either because the drag is too short or because an edge blocks it.
    /// </summary>
    private int DragDir;            // 拖拽方向
    /// <summary>
    /// Direction from the previous drag call, compared so the arrows are redrawn only when it
    /// changes.
    /// </summary>
    private int BackDragDir;        // 前拖拽方向
    //-------------------------------------------------------
    public override void fn_Init()
    {
        fn_InitAlign();
    }

    private void fn_InitAlign()
    {
        p1_p2 = (playerScript.name == "Player1");
        AlignRow4Arrow = playerScript.MainScript.AlignRow4Arrow.GetComponent<RectTransform>();
        for (int i = 0; i < AlignRow4Arrow.childCount; i++)
        {
            SubArrows[i] = AlignRow4Arrow.GetChild(i).gameObject;
        }
    }
    //-------------------------------------------------------
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();   // 隐藏所有非skill的选择框
        fn_ShowSoldiers_Single();          // 单兵粉红，且点击有箭头出现
        fn_HideArrow();
    }

    private void fn_ShowSoldiers_Single()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript soldierScr = Blocks[x, y].soldierScript;   // empty
                // Only soldiers with Team_Index 0 that pass fn_Not_FCT are highlighted.
                if (soldierScr && soldierScr.Team_Index == 0 && soldierScr.fn_Not_FCT()) Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
            }
        }
    }

    /// <summary>
    /// Shows every arrow, then hides at most one vertical and one horizontal arrow when the picked
    /// block sits on a grid edge. For Player1, Coord_Y 0 hides ArrowUp and Coord_X 0 hides
    /// ArrowLeft; the other player uses the opposite edges.
    /// </summary>
    private void fn_TestArrowShow()   // 技能开始选人时，应该将四箭头初始化为隐藏
    {
        // 全部包括八角阵颜色归原先
        AlignRow4Arrow.gameObject.SetActive(true);
        for (int i = 0; i < AlignRow4Arrow.childCount; i++)
        {
            AlignRow4Arrow.GetChild(i).gameObject.SetActive(true);          // 显示四个箭头
        }
        // 上述四角的 兵 若有一方向判断出界则摧毁 => 不研究，不用控制机制体进行，直接控制物体
        if (p1_p2 && PickBlock1_Script.Coord_Y == 0 || !p1_p2 && PickBlock1_Script.Coord_Y == 5)
        {
            AlignRow4Arrow.Find("ArrowUp").gameObject.SetActive(false);      // 隐藏一个箭头
        }
        else if (p1_p2 && PickBlock1_Script.Coord_Y == 5 || !p1_p2 && PickBlock1_Script.Coord_Y == 0)
        {
            AlignRow4Arrow.Find("ArrowDown").gameObject.SetActive(false);      // 隐藏一个箭头
        }

        if (p1_p2 && PickBlock1_Script.Coord_X == 0 || !p1_p2 && PickBlock1_Script.Coord_X == 5)
        {
            AlignRow4Arrow.Find("ArrowLeft").gameObject.SetActive(false);      // 隐藏一个箭头
        }
        else if (p1_p2 && PickBlock1_Script.Coord_X == 5 || !p1_p2 && PickBlock1_Script.Coord_X == 0)
        {
            AlignRow4Arrow.Find("ArrowRight").gameObject.SetActive(false);      // 隐藏一个箭头
        }

    }
    //-----------------------------------------选人控制技能-------------------------------------------------
    public override void fn_SkillMode_PickDown()
    {
        // 对敌方或我方单体使用技能. 
        // 可使对方的兵上下左右移动
        // 可使自己的兵上下左右移动
        // (若被四角挡住则舍弃)

        if (fn_Pick1isSoldier())  // 兵不能是主将. ————置灰
        {
            // Returns every arrow except the one at DragDir - 1 to white and its short size.
            fn_ResetArrows();  // 当上次选择的箭头和这次不一样的时候 初始化
            DragDistance = 0.0f;
            fn_TestArrowShow();
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);   // 对选中的格子有颜色
            // Stored so fn_SkillMode_Drag can measure how far and which way the pointer moved.
            PickPos = Input.mousePosition;  // 相机视角下的绝对位置
            // Places the overlay over the picked block: world position to screen, then to UI
            // coordinates via fn_GetRealPos, minus a fixed (360, 640).
            AlignRow4Arrow.anchoredPosition = UI.inst.fn_GetRealPos(Camera.main.WorldToScreenPoint(Pick_1.position), true) - new Vector2(360, 640); // 得到选中方块的position / 定位于选中地方块的位置 - Vector2(360, 640)
        }
    }

    private void fn_ResetArrows()
    {
        for (int i = 0; i < AlignRow4Arrow.childCount; i++)
        {
            // Skips the arrow of the current DragDir so it keeps its stretched green state; with
            // DragDir 0 the index is -1 and every arrow is reset.
            if (i != DragDir - 1)  // 当上次选择的箭头和这次不一样的时候 初始化
            {
                AlignRow4Arrow.GetChild(i).GetComponent<UnityEngine.UI.Image>().color = Color.white;
                StartCoroutine(ArrowStretch(AlignRow4Arrow.GetChild(i), false));
            }
        }
    }

    public override void fn_SkillMode_Drag()    // DragDir == 0 距离不够或方向出界
    {
        DragDistance = Vector3.Distance(Input.mousePosition, PickPos); // 相机视角下的绝对位置间的 标量距离
        // A drag shorter than 50 screen units leaves DragDir at 0.
        if (DragDistance >= 50.0f)  // 满足区分距离 拖拽出一定区域才能判定方向
        {
            // 当处于边界点时需要特殊处理
            // 相机视角下的绝对位置的偏移向量 方向也是基于绝对位置
            Vector3 val = Input.mousePosition - PickPos;
            float xVal = val.x;
            float yVal = val.y;

            // The larger of the two components picks the axis; a tie goes to vertical.
            if (Mathf.Abs(xVal) > Mathf.Abs(yVal))   //如果在 左右 的方向拖拽距离远 == >left or right
            {
                // Right gives 4 and left gives 3, but either becomes 0 when the block is already
                // on that edge, using the same mirrored edges as fn_TestArrowShow. Example:
                // Player1 at Coord_X 5 dragging right gets 0.
                DragDir = xVal > 0.0f ? (!p1_p2 && PickBlock1_Script.Coord_X == 0 || p1_p2 && PickBlock1_Script.Coord_X == 5) ? 0 : 4
                                                                                                        : (!p1_p2 && PickBlock1_Script.Coord_X == 5 || p1_p2 && PickBlock1_Script.Coord_X == 0) ? 0 : 3;

            }
            else
            {
                // Up gives 1 and down gives 2, again 0 at the matching edge.
                DragDir = yVal > 0.0f ? (p1_p2 && PickBlock1_Script.Coord_Y == 0 || !p1_p2 && PickBlock1_Script.Coord_Y == 5) ? 0 : 1
                                                                                       : (p1_p2 && PickBlock1_Script.Coord_Y == 5 || !p1_p2 && PickBlock1_Script.Coord_Y == 0) ? 0 : 2;
            }

        }
        else
        {
            DragDir = 0;
        }

        // The arrows change only when the direction changes, so holding still does not restart the
        // stretch coroutines.
        if (DragDir != BackDragDir)  // 方向切换时 方向箭头变化
        {
            fn_ResetArrows();   // 当上次选择的箭头和这次不一样的时候 初始化
            if (DragDir > 0) StartCoroutine(ArrowStretch(AlignRow4Arrow.GetChild(DragDir - 1), true));
        }
        BackDragDir = DragDir;
    }

    private IEnumerator ArrowStretch(Transform Arrow, bool OnOff)
    {
        // Tints the arrow green or white and moves its height toward 100 (on) or 72 (off) at 300
        // units per second, with the width fixed at 56. MoveTowards lands exactly on the target,
        // which ends the loop.
        Arrow.GetComponent<UnityEngine.UI.Image>().color = OnOff ? Color.green : Color.white;
        float value = OnOff ? 100 : 72;
        RectTransform ArrowRect = Arrow.GetComponent<RectTransform>();
        while (ArrowRect.sizeDelta.y != value)
        {
            ArrowRect.sizeDelta = new Vector2(56, Mathf.MoveTowards(ArrowRect.sizeDelta.y, value, Time.deltaTime * 300));
            yield return null;
        }
    }

    public override void fn_isSkillUseable()
    {
        // A release with DragDir 0 resets the skill display instead of sending; the overlay is
        // hidden in both cases.
        if (DragDir > 0)
        {
            SEND_SERVER();
        }
        else fn_SkillMode_Reset();
        fn_HideArrow();
    }

    public override IEnumerator fn_SkillUsed_RoundEnd()
    {
        fn_HideArrow();
        yield return null;
    }

    public void fn_HideArrow()
    {
        AlignRow4Arrow.gameObject.SetActive(false);
    }


    //---------------------------服务器交互技能执行结果--------------------------------

    public override void SetParament_Server()
    {
        Para1 = GetID(PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y); // 人物坐标 0 ~ 35 技能坐标
        // Never 0 when sent, because fn_isSkillUseable sends only for DragDir > 0.
        Para2 = DragDir; // 移动方向
    }
    // ————拿到服务器返回的移动结果，把兵移动到对应格子______
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify); // 音效
        float maxDistance = 0.0f;       // 移动的最远距离
        SoldierScript FarSoldier = null;    // 移动最远的士兵
        Debug.Log("魏冉技能：" + soldiersList.Count);
        foreach (Dictionary<string, object> SoldierPos in soldiersList)   // id 兵  posID 即为要移动的格子
        {
            int sID = (int)SoldierPos["id"];
            int posID = (int)SoldierPos["posID"];
            SoldierScript soldierScr = playerScript.SoldiersSets[sID];  // ---------执行技能的兵移动------------
            // posID indexes PlayerTrans's children directly to find the target block.
            BlockScript movedBlockScr = PlayerTrans.GetChild(posID).GetComponent<BlockScript>();
            float distance = Vector3.Distance(soldierScr.transform.position, movedBlockScr.transform.position);
            // Tracks the soldier with the greatest straight-line distance so that only its move
            // needs to be awaited.
            if (distance > maxDistance)
            {
                maxDistance = distance;
                FarSoldier = soldierScr;
            }
            StartCoroutine(soldierScr.fn_MoveTo(movedBlockScr));
        }

        // FarSoldier stays null when soldiersList is empty or every distance is 0, and the null
        // check then skips the wait.
        while (FarSoldier && FarSoldier.isMoving)
        {
            yield return null;
        }

        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));   // 阵型检查
    }
}
