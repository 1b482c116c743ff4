/*
 * Handles the player's press, drag and release on the battle grid and animates the soldier moves
 * that follow. On press, fn_StandardDown reads the block in PickBlock_1 and, from its tag and the
 * soldier's Team_Index, sets operaMode and highlights the blocks that can be targets. While
 * dragging, fn_StandardDrag updates the pick frame and the attack slider. On release,
 * fn_StandardUp checks the displayState of the block in PickBlock_2, sends a request through
 * AVATAR and waits for the matching local coroutine; it then redraws the blocks and sets operaMode
 * back to NONE. fn_TeamMove and fn_FroutMoveCheck start soldier moves across Blocks and wait until
 * the soldier held in FarSoldier stops moving.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

/*
 *声明关键词：碾参 ——指对己方兵进行转阵操作
 * */
public partial class PlayerScript : MonoBehaviour {
    #region[兵卒前挪]
    /// <summary>有空位，队际要前挪，直接做就好了</summary>
    public IEnumerator fn_FroutMoveCheck() {
        // fn_GetLongestDistance fills waitTime and FarSoldier through ref. FarSoldier is the
        // soldier whose movement the coroutine waits on at the end.
        float waitTime = 0;
        SoldierScript FarSoldier = null;
        // j starts at 1 because a soldier only moves to a lower row index (l < j), so row 0 can
        // never move further.
        for (byte i = 0; i < LISTNUM_X; i++) {
            for (byte j = 1; j < LISTNUM_Y; j++) {
                SoldierScript curSoldier = Blocks[i, j].soldierScript;
                // Only soldiers with Team_Index 0 that pass fn_NotFlag_Captivate are moved.
                // Soldiers with a higher Team_Index stay where they are.
                if (curSoldier && curSoldier.Team_Index == 0 && curSoldier.fn_NotFlag_Captivate()) {
                    for (byte l = 0; l < LISTNUM_Y; l++) {
                        // Scanning l upward picks the lowest empty row below j. Example: rows 0
                        // and 1 empty and a soldier at row 3 gives a move to row 0, not row 1.
                        if (Blocks[i, l].soldierScript == null && l < j) {
                            fn_GetLongestDistance(i, j, i, l, ref waitTime, ref FarSoldier);
                            StartCoroutine(curSoldier.fn_MoveTo(Blocks[i, l]));
                            break;
                        }
                    }
                }
            }
        }
        // When no soldier moved, FarSoldier is still null and the coroutine ends at once.
        if (FarSoldier != null) {
            while (FarSoldier.isMoving) {
                yield return null;
            }
        }
    }
    #endregion
    #region[TeamMove]
    /// <summary>
    /// 转换移动偏移量，副方差一（左右动）
    /// </summary>
    /// <param name="curblock"></param>
    /// <param name="destblock"></param>
    /// <returns></returns>
    int fn_GetMoveTeamOffsetValue(BlockScript curblock, BlockScript destblock) {
        //行运动
        bool b = curblock.soldierScript.Team_Index % 2 == 0 ? curblock.Coord_Y == destblock.Coord_Y : curblock.Coord_X != destblock.Coord_X;
        // Gives the signed offset that fn_StandardUp sends with reqTeamMove. b repeats the dirMove
        // test in fn_TeamMove: for even teams, the same row; for odd teams, a different column.
        // The default is ±1 from comparing X.
        int val = destblock.Coord_X < curblock.Coord_X ? -1 : 1;
        if (curblock.soldierScript.soldierType == SoldierScript.SoldierType.PAO && !b) {
            // PAO soldiers use ±6 from comparing Y when b is false. Example: an even-team PAO at
            // (2,3) dragged to (2,1) gives b false and returns -6. A non-PAO soldier in the same
            // case returns 1, because 2 < 2 is false.
            val = destblock.Coord_Y < curblock.Coord_Y ? -6 : 6;
        }
        return val;
    }
    /// <summary>
    /// 整体兵卒移动效果处理
    /// </summary>
    /// <param name="CurBlock"></param>
    /// <param name="DestBlock"></param>
    /// <returns></returns>
    public IEnumerator fn_TeamMove(BlockScript CurBlock, BlockScript DestBlock) {
        // Even teams are tested along their row and odd teams along their column, so the same drag
        // means a different move depending on the parity of the team.
        int team = CurBlock.soldierScript.Team_Index;
        bool dirRowTest = team % 2 == 0;
        bool dirMove = true;
        float waitTime = 0;
        SoldierScript FarSoldier = null;

        //行运动
        if (dirRowTest) {
            // dirMove chooses the branch below. It is true when an even team stays in its row, or
            // when an odd team changes column.
            dirMove = CurBlock.Coord_Y == DestBlock.Coord_Y;
        } else {
            dirMove = CurBlock.Coord_X != DestBlock.Coord_X;
        }
        if (dirMove) {
            if (dirRowTest) {
                // Even team moving along its row: every soldier of the team in row curY shifts one
                // column toward DestBlock. x + offsetX2 must stay inside Blocks, or the index
                // throws.
                int offsetX2 = DestBlock.Coord_X < CurBlock.Coord_X ? -1 : 1;
                int cnt = 0;
                int curY = CurBlock.Coord_Y;
                BlockScript tailBlock = null;
                for (int x = 0; x < LISTNUM_X; x++) {
                    BlockScript block = Blocks[x, curY];
                    if (block.soldierScript && block.soldierScript.Team_Index == team) {
                        cnt++;
                        FarSoldier = block.soldierScript;
                        waitTime = 1;
                        // If a destination holds a soldier with Team_Index 0, that block is kept
                        // as tailBlock and its soldier is later moved to the far end of the team.
                        BlockScript desBlock = Blocks[x + offsetX2, curY];
                        StartCoroutine(block.soldierScript.fn_MoveTo(desBlock));
                        if (desBlock.soldierScript && desBlock.soldierScript.Team_Index == 0) {
                            tailBlock = desBlock;
                        }
                    }
                }
                if (tailBlock && tailBlock.soldierScript) {
                    // Example: team soldiers at x = 1, 2, 3 moving +1 give cnt = 3. A Team_Index 0
                    // soldier at x = 4 gets val = 4 - 3 = 1, the column the team left empty.
                    int val = tailBlock.Coord_X - cnt * offsetX2;
                    fn_GetLongestDistance(tailBlock.Coord_X, tailBlock.Coord_Y, val, curY, ref waitTime, ref FarSoldier);
                    StartCoroutine(tailBlock.soldierScript.fn_MoveTo(Blocks[val, curY]));
                }
            } else {
                // Odd team changing column: for each row, a team soldier in CurBlock's column
                // moves to the same row of DestBlock's column. A soldier already there is swapped
                // back.
                for (int y = 0; y < LISTNUM_Y; y++) {
                    BlockScript blockScript = Blocks[CurBlock.Coord_X, y];
                    BlockScript desBlockScript = Blocks[DestBlock.Coord_X, y];
                    if (blockScript.soldierScript != null && blockScript.soldierScript.Team_Index == team) {
                        // Both branches set FarSoldier and start the move. They differ only in
                        // whether an occupant is sent back in the other direction.
                        if (desBlockScript.soldierScript == null) {
                            FarSoldier = blockScript.soldierScript;
                            StartCoroutine(blockScript.soldierScript.fn_MoveTo(desBlockScript));
                        } else {
                            FarSoldier = blockScript.soldierScript;
                            StartCoroutine(blockScript.soldierScript.fn_MoveTo(desBlockScript));
                            StartCoroutine(desBlockScript.soldierScript.fn_MoveTo(blockScript));
                        }
                    }
                }
            }
        } //列运动
        else {
            if (dirRowTest) {
                // Even team changing row: each team soldier in CurBlock's row swaps, in the same
                // column, with whatever stands in DestBlock's row.
                for (int x = 0; x < LISTNUM_X; x++) {
                    BlockScript sourceBlock = Blocks[x, CurBlock.Coord_Y];
                    BlockScript sourceBlock2 = Blocks[sourceBlock.Coord_X, DestBlock.Coord_Y];
                    if (sourceBlock.soldierScript && sourceBlock.soldierScript.Team_Index == team) {
                        FarSoldier = sourceBlock.soldierScript;
                        StartCoroutine(sourceBlock.soldierScript.fn_MoveTo(sourceBlock2));
                        if (sourceBlock2.soldierScript) {
                            StartCoroutine(sourceBlock2.soldierScript.fn_MoveTo(sourceBlock));
                        }
                    }
                }
            } else {
                // Odd team moving along its column. This mirrors the even-row shift on Y: each
                // team soldier moves one row, and a displaced Team_Index 0 soldier goes to the
                // vacated end.
                int offsetY2 = DestBlock.Coord_Y < CurBlock.Coord_Y ? -1 : 1;
                int cnt = 0;
                BlockScript enemyBlock = null;
                for (int y = 0; y < LISTNUM_Y; y++) {
                    BlockScript block = Blocks[CurBlock.Coord_X, y];
                    if (block.soldierScript && block.soldierScript.Team_Index == team) {
                        cnt++;
                        FarSoldier = block.soldierScript;
                        waitTime = 1;
                        BlockScript desBlock = Blocks[CurBlock.Coord_X, y + offsetY2];
                        StartCoroutine(block.soldierScript.fn_MoveTo(desBlock));
                        if (desBlock.soldierScript && desBlock.soldierScript.Team_Index == 0) {
                            enemyBlock = desBlock;
                        }
                    }
                }
                if (enemyBlock && enemyBlock.soldierScript) {
                    // Example: team soldiers at y = 2, 3 moving -1 give cnt = 2. A Team_Index 0
                    // soldier at y = 1 goes to val = 1 + 2 = 3.
                    int val = enemyBlock.Coord_Y - cnt * offsetY2;
                    fn_GetLongestDistance(enemyBlock.Coord_X, enemyBlock.Coord_Y, CurBlock.Coord_X, val, ref waitTime, ref FarSoldier);
                    StartCoroutine(enemyBlock.soldierScript.fn_MoveTo(Blocks[CurBlock.Coord_X, val]));
                }
            }
        }

        // FarSoldier must have been set by one of the scans above, so the team needs a soldier in
        // the row or column that was scanned. The coroutine then yields each frame until that
        // soldier stops moving.
        while (FarSoldier.isMoving) {
            yield return null;
        }
    }
    #endregion
    #region[操作处理]

    /// <summary>
    /// Casts from the mouse position up to 100 units. It returns the transform that was hit, or
    /// null when nothing is hit.
    /// </summary>
    Transform RayPick() {
        //3D射线处理
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);    //鼠标点位置到场景生成一条射线
        RaycastHit hit;
        // The shifts bind before the ORs, so this mask holds three layer bits. Inverting it in the
        // Raycast skips both players' soldier layers and Hole, so soldiers never block the pick.
        int layermasknum = 1 << LayerMask.NameToLayer("SoldierPlayer1") | 1 << LayerMask.NameToLayer("SoldierPlayer2") | 1 << LayerMask.NameToLayer("Hole");
        Physics.Raycast(ray, out hit, 100, ~layermasknum);
        return hit.transform;
    }
    //检测是否点击了UGUI，返回对象
    Transform RayPick2D() {
        // Passes a pointer event at the mouse position to MainScript.GR's Raycast. It returns the
        // first result's transform, or null when the list is empty. fn_TestTutorialPick uses the
        // null case to mean the pointer is not over UI.
        PointerEventData eventData = new PointerEventData(EvtSys);
        eventData.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        (MainScript.GR).Raycast(eventData, results);
        if (results.Count > 0) {
            return results[0].gameObject.transform;
        }
        return null;
    }
    //检测是否点击了UGUI，不返回对象
    bool IsPointerOverGameObject2D() {
        // Input.GetTouch(0) needs at least one active touch, so this only works during a touch.
        bool flag = false;
        if (EvtSys.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            flag = true;
        else
            flag = false;
        return flag;
    }
    /// <summary>是否可以操作，不检测包含自己选中的格子</summary>
    public bool fn_IsBlockPickable_NotSel(BlockScript blockScript) {
        // Same as fn_IsBlockPickable except that a block in SELFSELECT state is rejected.
        // fn_StandardUp uses this to tell a real target from releasing on the block that was
        // picked.
        var flag = blockScript && (blockScript.displayState == BlockScript.DisplayState.HIGHLIGHT || blockScript.displayState == BlockScript.DisplayState.ENABLEGO || blockScript.displayState == BlockScript.DisplayState.ATTACK);
        return flag;
    }
    /// <summary>是否可以操作，检测包含自己选中的格子</summary>
    public bool fn_IsBlockPickable(BlockScript blockScript, bool isShieldSelfselect = true) {
        // Accepts HIGHLIGHT, ENABLEGO, ATTACK and SELFSELECT blocks. A null block gives false
        // through the Unity object check.
        var flag = blockScript && (blockScript.displayState == BlockScript.DisplayState.HIGHLIGHT || blockScript.displayState == BlockScript.DisplayState.ENABLEGO || blockScript.displayState == BlockScript.DisplayState.ATTACK || blockScript.displayState == BlockScript.DisplayState.SELFSELECT);
        return flag;
    }
    #endregion
    #region[出击、打击操作效果部分]
    /// <summary>出击开始</summary>
    void fn_TouchDown() {
        // Resets the slider attack state for a new team press and puts AttackArrow over
        // PickBlock_1 in screen space. The arrow is turned 180 degrees for the second player.
        // Exceptions go to UI.inst.AddTestText_Error instead of stopping input.
        try {
            InitTouchPosY = Input.mousePosition.y;
            Attackable = false;
            SliderAmount = 0; //拖动值
            AttackArrow.GetComponent<RectTransform>().position = Camera.main.WorldToScreenPoint(PickBlock_1.position);
            AttackArrow.transform.eulerAngles = fn_isPlayer1() ? Vector3.zero : Vector3.forward * 180f;
            AttackArrow.GetComponent<Image>().color = Color.white;
        } catch (Exception ex) {
            UI.inst.AddTestText_Error(ex);
        }


    }
    /// <summary>检测打击对象是什么，默认画箭头，进行归一</summary>
    void fn_TouchTestDrag() {
        // Only counts when a team is selected, the team may attack and the pointer has left
        // InitTouchPosY. Otherwise the else branch makes InitTouchPosY follow the pointer, so
        // counting starts from the first vertical movement.
        if (PickBlock_1 && PickBlock_1.GetComponent<BlockScript>() && operaMode == OperaMode.TEAMOPERATE && Attackable && InitTouchPosY != Input.mousePosition.y) {
            // Scaling by Screen.height / 720 makes the same physical swipe give a similar amount
            // at any resolution.
            SliderAmount += Input.GetAxis("Mouse Y") * (Screen.height / 720f);
            // The 0.9 decay means a steady per-frame input a levels off at 9a (s = (s + a) * 0.9).
            // To pass 30, the scaled movement must stay above about 3.3 per frame, so slow drags
            // never trigger an attack.
            SliderAmount *= 0.9f; //归一
            // Only the first player can set TouchOK here. For the other player the arrow stays
            // hidden and TouchOK stays false.
            if (fn_isPlayer1() && SliderAmount > 30) {
                TouchOK = true;
                AttackArrow.SetActive(true);
            } else {
                TouchOK = false;
                AttackArrow.SetActive(false);
            }
        } else
            InitTouchPosY = Input.mousePosition.y;
    }
    /// <summary>出击箭头的隐藏</summary>
    IEnumerator fn_TouchUp_HideArrow() {
        Debug.Log("等待隐藏出击箭头");
        // isHidding stays true while the fade runs.
        isHidding = true;
        AttackArrow.SetActive(true);
        // Delay drops by 1.6 per second, so the fade lasts about 0.625 s. The alpha Delay * 2 only
        // falls below 1 once Delay is under 0.5.
        float Delay = 1f;
        Vector2 OrgPos = AttackArrow.GetComponent<RectTransform>().anchoredPosition;
        // The arrow slides up to 200 units: up for the first player and down otherwise. It moves
        // in step with (1 - Delay).
        float Dir = (fn_isPlayer1() ? 1 : -1) * 200;
        // The loop also stops if something else deactivates the arrow. The arrow is then
        // deactivated at the end in either case.
        while (Delay > 0 && AttackArrow.activeSelf) {
            AttackArrow.GetComponent<Image>().color = new Color(1f, 1f, 1f, Delay * 2f);
            AttackArrow.GetComponent<RectTransform>().anchoredPosition = OrgPos + new Vector2(0f, (1f - Delay) * Dir);
            Delay -= Time.deltaTime * 1.6f;
            yield return null;
        }
        AttackArrow.SetActive(false);
        isHidding = false;
    }
    /// <summary>显示出击箭头</summary>
    /// <param name="Show_Hide">显示隐藏</param>
    public void fn_DragArrowShow(bool Show_Hide, Vector3 pickStartPos = default(Vector3)) {
        DragArrow.gameObject.SetActive(Show_Hide);
        if (Show_Hide) {
            // Turns a screen point into an offset from the screen centre. Example: on a 1280x720
            // screen, a pick at (640,360) gives (0,0).
            DragArrow.anchoredPosition = pickStartPos - new Vector3(Screen.width, Screen.height) / 2;
        }
    }
    /// <summary>画出击箭头</summary>
    /// <param name="pickStartPos">起点</param>
    /// <param name="pickCurPos">当前点</param>
    public void fn_DragArrow(Vector3 pickStartPos, Vector3 pickCurPos) {
        //箭头初始
        float canvasScale = GameObject.Find("Canvas").GetComponent<CanvasScaler>().scaleFactor;
        // The drag arrow appears only once the pointer is more than 30 pixels from the start
        // point. It hides again when the pointer comes back inside that radius.
        if (Vector2.Distance(pickCurPos, pickStartPos) > 30) {
            if (!DragArrow.gameObject.activeSelf) {
                fn_DragArrowShow(true, pickStartPos);
            }
        } else {
            if (DragArrow.gameObject.activeSelf) {
                fn_DragArrowShow(false);
            }
        }
        if (DragArrow.gameObject.activeSelf) {
            //画值和角度
            Vector3 tmpArrowPos = DragArrow.anchoredPosition + new Vector2(Screen.width, Screen.height) / 2;
            //箭头长度变化
            float len = Mathf.Max(68, 10 + Vector2.Distance(tmpArrowPos, pickCurPos));//(拖动箭头距离)
            float arrowWidth = (1 - len / 2000f) * DragArrowOrgW;
            DragArrow.sizeDelta = new Vector2(arrowWidth * canvasScale, len);
            //角度赋值
            float angle = Vector2.Angle(pickCurPos - tmpArrowPos, new Vector2(0, 1));
            if (pickCurPos.x > tmpArrowPos.x) angle = 360 - angle;
            DragArrow.eulerAngles = new Vector3(0, 0, angle);
            // Scaling the parent by 1 / canvasScale cancels the canvas factor. That is why the
            // width above is multiplied by canvasScale.
            DragArrow.parent.localScale = Vector3.one / canvasScale;
        }
    }
    /// <summary>攻击箭头类型</summary>
    /// <param name="Show_Hide">当显示时为白色，隐藏时为红色</param>
    void fn_ChangeDragArrowColor(bool Show_Hide) {
        // true gives opaque white. false gives a pale, half-transparent reddish tint.
        DragArrow.GetComponent<Image>().color = Show_Hide ? new Color(1, 1, 1, 1) : new Color(1, 0.8f, 0.8f, 0.5f);
    }
    public bool fn_TestTutorialPick(BlockScript Pick1BlockScript) {
        // Once the tutorial is done, every pick is allowed.
        if (TutorialBattle.self.isDoneTut) return true;
        // The pick is only restricted in spaceType 4 tutorial levels above 100, for a pickable
        // block when the pointer is not over UI.
        if (spaceType == 4 && TutorialLevel.self.fn_GetCurLevel() > 100 && fn_IsBlockPickable(Pick1BlockScript) && RayPick2D() == null) {
            // slf is the soldier at tutorial position pos1, and is only taken when the block is in
            // area1 and that area is 1. Its Team_Index decides whether the step expects a team or
            // a single cell.
            SoldierScript slf = (Pick1BlockScript.AreaID == TutorialBattle.self.area1 && Pick1BlockScript.AreaID == 1 ? slfBlocks[TutorialBattle.self.pos1].soldierScript : null);
            int team = slf ? slf.Team_Index : 0;
            bool isherotip = TutorialBattle.self.isPickHero;
            // Rejects a block outside area1, a soldier of another team, the wrong cell when no
            // team and no hero step is expected, or a column outside the hero range during a hero
            // step.
            if (Pick1BlockScript.AreaID != TutorialBattle.self.area1 ||
                (team > 0 && Pick1BlockScript.soldierScript.Team_Index != team) ||
                (team == 0 && !isherotip && GetID(Pick1BlockScript.Coord_X, Pick1BlockScript.Coord_Y) != TutorialBattle.self.pos1) ||
                (isherotip && !fn_isInHeroRange(Pick1BlockScript.Coord_X))) {
                if (EvtSys.currentSelectedGameObject != null) {
                    // The selected UI object's name is added after the hint text.
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep") + EvtSys.currentSelectedGameObject);
                } else {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep"));
                }
                return false;
            }
        }
        return true;
    }
    /// <summary> 鼠标选择格子移动及钩阵暂时位置、确定出击、确定英雄移动的目标格子 </summary>
    void fn_StandardDown() {
        // TouchOK is cleared on every press, so a slider attack can only come from the drag that
        // follows this press.
        TouchOK = false;
        if (PickBlock_1 == null)
            return;
        BlockScript Pick = PickBlock_1.GetComponent<BlockScript>();
        if (!fn_TestTutorialPick(Pick)) return;
        // The block's tag chooses the kind of operation: a field soldier, a barrack soldier or the
        // hero's quarters.
        switch (Pick.tag.ToString()) {
            case "Block": //小兵所在的格子
                SoldierScript Pick1SoldierScript = Pick.soldierScript;
                // Only blocks under Player, meaning the player's own side, whose soldier passes
                // both state checks can start an operation.
                if (Pick1SoldierScript && PickBlock_1.parent == Player && Pick1SoldierScript.fn_NotFlag_Captivate() && Pick1SoldierScript.fn_NotTraitor()) {
                    // At 0 AP, soldiers are refused except a GONG team soldier with BufferCount 0
                    // and Team_ReadyTime 0. At 1 AP, a soldier for which skl_GetUsing_XC is true
                    // is refused. Example: a GONG team with BufferCount 0 and ReadyTime 2 at 0 AP
                    // is refused.
                    if (ActionPoints <= 0 && (Pick1SoldierScript.Team_Index == 0 || (Pick1SoldierScript.Team_Index > 0 && (Pick1SoldierScript.soldierType != SoldierScript.SoldierType.GONG || (Pick1SoldierScript.soldierType == SoldierScript.SoldierType.GONG && (Pick1SoldierScript.BufferCount > 0 || (Pick1SoldierScript.Team_ReadyTime > 0 && ActionPoints == 0)))))) || (ActionPoints == 1 && Pick1SoldierScript.skl_GetUsing_XC())) {
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_BattleNoAP"));
                        break;
                    }
                    MouseDown = true;
                    // Team_Index 0 soldiers use MOVE_SWAP. Far-move, near and back targets are
                    // shown and the picked block is marked SELFSELECT, which
                    // fn_IsBlockPickable_NotSel later rejects as a target.
                    if (Pick.soldierScript.Team_Index == 0) {
                        operaMode = OperaMode.MOVE_SWAP;
                        fn_ClearAllShow();
                        fn_ShowBlocks_FarMove_6Level(Pick, FarMoveNum);
                        fn_NearBlockShow(Pick);
                        // Back targets are shown on row 5 or when the cell at Y+1 is empty. The Y
                        // < 5 test runs first, so Blocks is not indexed at Y+1 from row 5.
                        if (Pick.Coord_Y == 5 || (Pick.Coord_Y < 5 && Blocks[Pick.Coord_X, Pick.Coord_Y + 1].soldierScript == null))
                            fn_BackBlocksShow(Pick);
                        Pick.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                    } else {
                        // Team soldiers use TEAMOPERATE. fn_TouchDown runs first, and it clears
                        // Attackable before the checks below can set it again.
                        fn_TouchDown();
                        operaMode = OperaMode.TEAMOPERATE;
                        fn_ClearAllShow();
                        fn_SelectedTeamShow(Pick);
                        // This matches the 0 AP exception above: a GONG team with BufferCount 0
                        // may still show move range with no AP.
                        if (ActionPoints >= 1 || (ActionPoints == 0 && Pick1SoldierScript.soldierType == SoldierScript.SoldierType.GONG && Pick1SoldierScript.BufferCount == 0)) {
                            fn_TeamMoveRangeBlockShow(Pick);
                            if (Pick1SoldierScript.Team_ReadyTime == 0 || fn_TestRenTu()) {
                                // GONG and PAO teams never become Attackable, so they cannot
                                // attack with the vertical slider in fn_TouchTestDrag.
                                if (!(Pick1SoldierScript.soldierType == SoldierScript.SoldierType.GONG || Pick1SoldierScript.soldierType == SoldierScript.SoldierType.PAO))
                                    Attackable = true;
                                // Attack targets are only highlighted with at least 1 AP, even
                                // when Attackable was set.
                                if (ActionPoints >= 1)
                                    fn_AttackRangeBlockShow(Pick);
                            }

                        }
                    }
                }
                break;
            case "BarrackBlock": //兵营格子
                // A barrack block must already be highlighted, and the player must have at least
                // the soldier's ActionConsume in AP. The back blocks then become DRAGIN targets.
                if (Pick.displayState == BlockScript.DisplayState.HIGHLIGHT) {
                    if (ActionPoints >= Pick.soldierScript.ActionConsume) {
                        MouseDown = true;
                        operaMode = OperaMode.DRAGIN;
                        fn_ClearAllShow();
                        Pick.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                        fn_BackBlocksShow();
                    } else
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_BattleNoAP"));
                }
                break;
            case "Quarters": //将军府
                // The hero can only be picked from the own quarters in one of the two hero
                // columns.
                if (PickBlock_1.parent == Player && fn_isInHeroRange(Pick.Coord_X)) {
                    // At 0 AP the hero can still move when CheckShoesMoved allows another move
                    // from equipment.
                    if (ActionPoints <= 0 && !CheckShoesMoved()) {
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_BattleNoAP"));
                        break;
                    }
                    if (!fn_TestHeroMoveble()) {
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_BattleNoMove"));
                        break;
                    }
                    MouseDown = true;
                    operaMode = OperaMode.MOVE_HERO;
                    fn_ClearAllShow();
                    fn_SetHeroBlockColor(BlockScript.DisplayState.SELFSELECT);
                    fn_ShowQuartersSide();
                }
                break;
        }
    }
    /// <summary> 鼠标拖动效果 </summary>
    void fn_StandardDrag() {
        //拖动处理
        fn_TouchTestDrag();
        // PickBlock_2 is the block under the pointer. PickBlock_1 is read without a check, so a
        // press must have set it.
        if (PickBlock_2) // 鼠标滑过的格子
        {
            BlockScript Pick1_Block_Script = PickBlock_1.GetComponent<BlockScript>();
            SoldierScript Pick1_Soldier_Script = Pick1_Block_Script.soldierScript;
            BlockScript Pick2_Block_Script = PickBlock_2.GetComponent<BlockScript>();
            if (Pick2_Block_Script) {
                if (operaMode == OperaMode.MOVE_HERO) //英雄移动是单独处理 Quarters
                {
                    // In hero mode only highlighted quarters get frame type 2. Anything else
                    // clears the frame.
                    if (PickBlock_2.CompareTag("Quarters") && Pick2_Block_Script.displayState == BlockScript.DisplayState.HIGHLIGHT) {
                        fn_SetPickFrameShow(2, PickBlock_2.GetComponent<BlockScript>());
                    } else
                        fn_SetPickFrameShow(0, null);
                } else if (PickBlock_2.tag != "BarrackBlock") {
                    //兵方画炮箭头
                    if (Pick1_Block_Script && Pick1_Soldier_Script && Pick1_Soldier_Script.soldierType == SoldierScript.SoldierType.PAO
                         && Pick1_Soldier_Script.Team_Index > 0 && Pick1_Soldier_Script.Team_Index % 2 == 0
                         && Pick2_Block_Script.displayState == BlockScript.DisplayState.ATTACK) {
                        // An even-numbered PAO team aiming at an ATTACK block gets its own frame
                        // from fn_SetPickFrameShow_PaoH instead of the normal single-cell frame.
                        fn_SetPickFrameShow_PaoH(Pick1_Block_Script, Pick2_Block_Script);
                    } else if (Pick2_Block_Script.displayState == BlockScript.DisplayState.HIGHLIGHT || Pick2_Block_Script.displayState == BlockScript.DisplayState.ATTACK) {
                        // Quarters and Block targets both get frame type 2. A highlighted or
                        // attackable block with any other tag leaves the frame as it was.
                        if (PickBlock_2.CompareTag("Quarters"))
                        {
                            fn_SetPickFrameShow(2, Pick2_Block_Script);
                        } else if (PickBlock_2.CompareTag("Block")) {
                            fn_SetPickFrameShow(2, Pick2_Block_Script);
                        }
                    } else {
                        // A target that is not highlighted or attackable clears the pick frame.
                        fn_SetPickFrameShow(0, null);
                    }
                }
            }
        } else {
            // With no block under the pointer the pick frame is cleared.
            fn_SetPickFrameShow(0, null);
        }
    }
    /// <summary> 鼠标抬起效果 </summary>
    IEnumerator fn_StandardUp() {
        // Set on the paths that should restart the tutorial hand hint. It is checked after all
        // branches.
        bool mustShowHandTips = false;
        // Goes on for a release on a different non-barrack block while a mode is active, or for a
        // slider attack (TouchOK) released over any block.
        if ((PickBlock_1 && PickBlock_2 && PickBlock_1 != PickBlock_2 && !PickBlock_2.tag.Equals("BarrackBlock") && operaMode != OperaMode.NONE) ||
            (TouchOK && PickBlock_2)) {
            BlockScript Pick1BlockScript = PickBlock_1.GetComponent<BlockScript>();
            BlockScript Pick2BlockScript = PickBlock_2.GetComponent<BlockScript>();

            //判断接下来是否弹新手指导强制提示窗
            bool isShowTutorialCanDo = true;

            // In tutorial levels above 100, the release must be on a pickable block in area2, in
            // the column of the block at pos2. Otherwise a hint is shown and the operation is
            // blocked through isShowTutorialCanDo.
            if (spaceType == 4 && TutorialLevel.self.fn_GetCurLevel() > 100 && !TutorialBattle.self.isDoneTut) {
                int slfPos = (slfBlocks[TutorialBattle.self.pos2]).Coord_X;
                if (!fn_IsBlockPickable(Pick2BlockScript) || Pick2BlockScript.AreaID != TutorialBattle.self.area2 || Pick2BlockScript.Coord_X != slfPos) {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep"));
                    AttackArrow.SetActive(false);
                    isShowTutorialCanDo = false;
                } else {
                    TutorialBattle.self.fn_StopFrameZoomSize();
                    TutorialBattle.self.fn_ShowSimTips(false);
                }

            }

            var Pick1_Soldier_Script = Pick1BlockScript.soldierScript;
            var Pick2IsPickable = fn_IsBlockPickable(Pick2BlockScript);


            // Neither a slider attack nor a pickable target: the operation is dropped.
            if (!TouchOK && !Pick2IsPickable) //无效操作
            {
                fn_ClearAllShow();
                //如果是进攻阵营，且没进攻成功。则给与提示
                if (PickBlock_2.parent.name.Equals("Player2") && operaMode == OperaMode.TEAMOPERATE && Pick1_Soldier_Script.Team_ReadyTime > 0) {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NotAttack"));
                }
            } else if ((fn_IsBlockPickable_NotSel(Pick2BlockScript) || TouchOK) && isShowTutorialCanDo) //有效操作
              {
                // ActivePlayer stays false until fn_CheckActiveOn, so no new operation can start
                // while this one runs.
                ActivePlayer = false;
                // oID is read once and passed to the request, the local handler and both AP sync
                // coroutines, so all of them refer to the same operation.
                int oID = AVATAR.GetOperateID;
                fn_ClearAllShow();

                SkillButtonScript.fn_ButtonDisabled();
                ComboNum = -1;

                Debug.Log("操作同步AP oID:" + oID);
                // The AP sync runs alongside the operation. Wait_RemoveSyncHeroAp is awaited after
                // the switch.
                StartCoroutine(Wait_SyncHeroAp(oID));
                switch (operaMode) {
                    case OperaMode.DRAGIN: //从兵营拖出
                        MainScript.fn_PlayGlobalSound(MainScript.Sound_Move);
                        Pick1_Soldier_Script.transform.eulerAngles = PickBlock_2.eulerAngles;
                        int destid1 = GetID(Pick2BlockScript.Coord_X, Pick2BlockScript.Coord_Y);
                        // Every case sends the AVATAR request, then runs and awaits the local
                        // handler with the same arguments.
                        AVATAR.reqSoldierMove(oID, Pick1_Soldier_Script.sID, 1, destid1);
                        yield return StartCoroutine(onSoldierMove(oID, Pick1_Soldier_Script.sID, 1, destid1));
                        break;
                    case OperaMode.MOVE_SWAP: //场内兵内之间挪动
                        MainScript.fn_PlayGlobalSound(MainScript.Sound_Move);
                        SoldierScript Pick2Script = Pick2BlockScript.soldierScript;
                        // A child under the target block means it is occupied, so the two soldiers
                        // swap. Otherwise the soldier moves into the empty block.
                        if (PickBlock_2.childCount > 0) {
                            AVATAR.reqSoldiersWarp(oID, Pick1_Soldier_Script.sID, Pick2Script.sID);
                            yield return StartCoroutine(onSoldiersWarp(oID, Pick1_Soldier_Script.sID, Pick2Script.sID));
                        } else {
                            int destid2 = GetID(Pick2BlockScript.Coord_X, Pick2BlockScript.Coord_Y);
                            AVATAR.reqSoldierMove(oID, Pick1_Soldier_Script.sID, 1, destid2);
                            yield return StartCoroutine(onSoldierMove(oID, Pick1_Soldier_Script.sID, 1, destid2));
                        }
                        break;
                    case OperaMode.MOVE_HERO: //将军府小人可自由移动
                        // The hero moves one step, +1 or -1, depending on which side of HeroTrans
                        // the release is in world x.
                        int destid3 = (PickBlock_2.position.x > HeroTrans.position.x) ? 1 : -1;
                        AVATAR.reqMoveHero(oID, destid3);
                        yield return StartCoroutine(fn_MoveHero(oID, destid3));
                        break;
                    case OperaMode.TEAMOPERATE: //整队兵卒移动或出击（可移动的发生在下队 移动兵队）
                        // Without a slider attack, releasing on the own side moves the whole team
                        // by the offset from fn_GetMoveTeamOffsetValue.
                        if (!TouchOK && PickBlock_2 && PickBlock_2.parent != null && PickBlock_2.parent == Player) { //当在场上移动
                            MainScript.fn_PlayGlobalSound(MainScript.Sound_Move);
                            int val = fn_GetMoveTeamOffsetValue(Pick1BlockScript, Pick2BlockScript);
                            AVATAR.reqTeamMove(oID, Pick1_Soldier_Script.Team_Index, val);
                            yield return StartCoroutine(onTeamMove(oID, Pick1_Soldier_Script.Team_Index, val));
                        } else //否则是出击
                          {
                            int Pick1SoldierTeam = Pick1BlockScript.soldierScript.Team_Index;
                            bool dirRowTest = Pick1SoldierTeam % 2 == 0;
                            int destID = -1;
                            // A target only counts when it is pickable and on oppPlayer's side.
                            // Otherwise destID stays -1.
                            if (Pick2IsPickable && PickBlock_2.parent == oppPlayer) {
                                if (Pick1BlockScript.soldierScript.soldierType != SoldierScript.SoldierType.PAO) {
                                    destID = GetID(Pick2BlockScript.Coord_X, Pick2BlockScript.Coord_Y);
                                } else {
                                    if (dirRowTest) {
                                        // An even-numbered PAO team scans its row from x = 5 down
                                        // to its leading soldier. It aims at column 5 - x on the
                                        // target's row. Example: a leading soldier at x = 4 aims
                                        // at column 1.
                                        for (int x = 5; x >= 0; x--) {
                                            SoldierScript blockSoldier = Blocks[x, Pick1BlockScript.Coord_Y].soldierScript;
                                            if (blockSoldier && blockSoldier.Team_Index == Pick1SoldierTeam) {
                                                destID = GetID(5 - x, Pick2BlockScript.Coord_Y);
                                                break;
                                            }
                                        }
                                    } else {
                                        destID = GetID(Pick2BlockScript.Coord_X, Pick2BlockScript.Coord_Y);
                                        Debug.Log("攻击 目标id：" + destID);
                                    }
                                }
                            }
                            Debug.Log("TouchOK:" + TouchOK + "  destID:" + destID + "  PickBlock2_Script:" + Pick2BlockScript);
                            // A slider attack without a valid target aims at column 5 - Coord_X of
                            // the picked block. Example: X = 2 gives 3. The arrow then fades out.
                            if (TouchOK && destID == -1) {
                                destID = 5 - Pick1BlockScript.Coord_X; //最右端
                                Debug.Log("TouchOK:" + TouchOK + "  destID:" + destID);
                                StartCoroutine(fn_TouchUp_HideArrow());
                            } else {
                                AttackArrow.SetActive(false);
                            }
                            int sorid = GetID(Pick1BlockScript.Coord_X, Pick1BlockScript.Coord_Y);
                            AVATAR.reqStartAttack(oID, sorid, destID);
                            // The coroutine is started by name. It finishes when isAttackDone
                            // becomes true.
                            yield return StartCoroutine(("IE_WaitTeamAttack"));
                        }
                        break;
                    default:
                        mustShowHandTips = true;
                        break;
                }
                // Runs after every case, including default, and only then may input be re-enabled.
                yield return StartCoroutine(Wait_RemoveSyncHeroAp(oID));
                fn_CheckActiveOn();
                fn_ActiveCallHelpBtn(true);
                if (spaceType == 4) {
                    if (TutorialLevel.self.fn_GetCurLevel() <= 100) //如果是新手教程
                      {
                        Debug.Log("ComboNum:" + ComboNum + "  ActionPoints:" + ActionPoints);
                        // The novice result is shown once the AP is used up: no combo with 0 AP,
                        // AP equal to ComboNum, or the opponent's HitPoint at or below 0.
                        if ((ComboNum == -1 && ActionPoints == 0) || (ComboNum != -1 && (ActionPoints - ComboNum) == 0) || oppScript.HitPoint <= 0) {
                            TutorialBattle.self.fn_ShowNoviceResult();
                            mustShowHandTips = false;
                        }
                    } else {
                        // In tutorial levels above 100, the next tip follows after 0.2 s.
                        yield return new WaitForSeconds(0.2f);
                        TutorialBattle.self.Click_NextTip();
                    }
                }
            } else {
                fn_ClearAllShow();
                if (spaceType == 4) {
                    mustShowHandTips = true;
                }
            }
        } else {
            fn_ClearAllShow();
            if (spaceType == 4) {
                mustShowHandTips = true;
            }
        }
        // This and the calls below run after every release, whichever branch was taken.
        if (mustShowHandTips && !TutorialBattle.self.isDoneTut)
            TutorialBattle.self.fn_StartHandTips();
        fn_CheckTutRoundEndTips();
        fn_CheckSkillButtonable();
        fn_ResetBlockShow();
    }
    private void fn_ResetBlockShow() {
        // operaMode is always reset. The blocks are only redrawn when it is the player's own
        // round.
        if (AVATAR.isSelfRound)
            fn_CheckAllBlocksShow();
        operaMode = OperaMode.NONE;
    }
    private void fn_CheckTutRoundEndTips() {
        if (spaceType == 4 && !TutorialBattle.self.isDoneTut) {
            TutorialBattle.self.Shell_CheckRoundEndHandTip();
        }
    }
    public IEnumerator IE_WaitTeamAttack() {
        // Clearing the flag before waiting keeps an earlier completion from ending this wait.
        // Clearing it after leaves it false for the next attack.
        isAttackDone = false;
        while (isAttackDone == false) {
            yield return null;
        }
        isAttackDone = false;
    }
    void fn_CheckActiveOn() {
        // Input is re-enabled only when the opponent still has HitPoint and it is the player's own
        // round.
        if (oppScript.HitPoint > 0 && AVATAR.isSelfRound)
            ActivePlayer = true;
    }
    #endregion
    #region[格子、队形、将军的公用处理部分]
    public void fn_CheckAllBlocksShow() {
        // Redraws the barrack, soldier and hero highlights in that order. The hero blocks are only
        // lit when fn_TestHeroMoveble allows a move.
        fn_BarrackShow(); //兵营检测
        fn_ShowAllSoldiers();//兵卒检测
        if (fn_TestHeroMoveble())
            fn_HeroMovableShow(true);   //将军检测
    }
    #endregion
    #region[英雄移动部分]
    public bool fn_isInHeroRange(int DestPos) {
        // The hero may only stand in the columns HeroPos1 and HeroPos2.
        return DestPos == HeroPos1 || DestPos == HeroPos2;
    }

    void fn_HeroMovableShow(bool OnOff) {

        // Green text and HIGHLIGHT hero blocks when on. Grey text and NORMAL blocks when off.
        Text_HeroMoveGem.color = OnOff ? new Color(0.3f, 1f, 0.33f) : new Color(0.7f, 0.7f, 0.7f);
        fn_SetHeroBlockColor((OnOff ? BlockScript.DisplayState.HIGHLIGHT : BlockScript.DisplayState.NORMAL));
    }
    public bool fn_TestHeroMoveble() {
        // The player must be active, have MoveNum above 0 and an unbound hero. Then 2 AP is always
        // enough, 1 AP is enough unless skl_GetSetHeroXC is set, and 0 AP is left to
        // CheckShoesMoved.
        if (ActivePlayer && MoveNum > 0 && fn_HeroNotBind()) {
            if (ActionPoints >= 2) return true;
            else if (ActionPoints == 1 && !skl_GetSetHeroXC) return true;
            else if (CheckShoesMoved()) return true;
        }
        return false;
    }
    bool CheckShoesMoved() {
        // The base limit is 1, and each shoes item adds its table maxValue. Example: one item with
        // maxValue 1 gives 2, so at 0 AP a hero with MoveNum 1 may move and one with MoveNum 2 may
        // not. A table value that is not an integer makes int.Parse throw.
        int maxMoveUp = 1;
        if (fn_isUseShoes(playerEquip)) {
            maxMoveUp += int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, (int)playerEquip, "maxValue").ToString());
        }
        if (fn_isUseShoes(playerEquip2)) {
            maxMoveUp += int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, (int)playerEquip2, "maxValue").ToString());
        }
        if (ActionPoints == 0 && maxMoveUp > 1 && MoveNum < maxMoveUp) { return true; }

        return false;
    }

    #endregion


}
