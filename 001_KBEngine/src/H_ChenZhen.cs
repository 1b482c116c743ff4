/*
 * Hero skill that targets an opponent block that is empty or holds a flag, then applies the
 * server's result by placing or updating a flag soldier there. Reset clears the display and
 * highlights each such opponent block that has no Hole. Dragging moves the pick frame onto Pick_2
 * when it is highlighted or selected, and releasing sends that block's ID as Para1. fn_SkillOut
 * either clones a new flag with shootHp or updates an existing flag; fn_SkillOut_More destroys
 * flags on the listed blocks when skillID is 2, and fn_SetRelogin rebuilds flags from (sID, hp)
 * pairs. BackupPickTrans caches the last Pick_2 so the frame is redrawn only when the pick
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class H_ChenZhen : Skill_Base
{
    // REPLACE: Skill Mode Reset
    override public void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowOppEmptyBlocks_Flag();
        // Clearing the cached pick makes the next drag treat Pick_2 as changed and redraw the
        // frame, even if the finger is still on the same block.
        BackupPickTrans = null;
    }

    // 点亮对方空格 + 军旗.  For Skill Mode - Reset
    private void fn_ShowOppEmptyBlocks_Flag()
    {
        for (byte iX = 0; iX < LISTNUM_X; iX++)
        {
            for (byte iY = 0; iY < LISTNUM_Y; iY++)
            {
                SoldierScript _Soldier = oppBlocks[iX, iY].soldierScript;
                // A block qualifies when it has no soldier or holds a flag; blocks with any other
                // soldier are skipped.
                if (_Soldier == null || _Soldier.soldierType == SoldierScript.SoldierType.FLAG)
                {
                    // Blocks with a Hole are left out even when empty, so they are never
                    // highlighted.
                    if(oppBlocks[iX, iY].Hole == null)
                        oppBlocks[iX, iY].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                }
            }
        }
    }
    // REPLACE: When fingers are down + drag
    override public void fn_SkillMode_Drag()
    {
        // The frame is recalculated only when the finger enters a different block, not on every
        // drag frame.
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            else
                playerScript.fn_SetPickFrameShow(0, null);
        }
        BackupPickTrans = Pick_2;
    }
    // REPLACE: is Skill useable (Finger up)
    override public void fn_isSkillUseable()
    {
        // Release uses the same highlighted-or-selected test as the drag; on failure only the
        // frame is hidden and the highlights stay.
        if (fn_isPicking2HighOrSelect())
            SEND_SERVER();
        else
            playerScript.fn_SetPickFrameShow(0, null);
    }
    // REPLACE: Set parament for sending to server
    override public void SetParament_Server()
    {
        // GetID turns the block's coordinates into one int, so the server receives a single value
        // rather than an X/Y pair.
        Para1 = GetID(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y);
    }
    // REPLACE: Output settlement
    override public IEnumerator fn_SkillOut(int oID, int skillID,
                                        List<object> soldiersList, List<object> hpList, List<object> idList,
                                        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_PutDown);
        // idList is read by position: 0 chooses the branch, 1 is the opponent block ID and 2 the
        // HP value.
        int HpBack = (int)idList[0]; // hp
        int sID = (int)idList[1]; // soldier id
        int shootHp = (int)idList[2]; // shoot hp
        BlockScript _Block = playerScript.oppScript.slfBlocks[sID];
        // A missing block ends the coroutine after the sound, without placing or updating
        // anything.
        if (_Block == null) yield break;
        // When HpBack is 1, a new flag is cloned under the block and registered as its
        // soldierScript; any other value only changes a flag that is already there.
        if (HpBack == 1)
        {
            SoldierScript _Flag = playerScript.fn_CloneNewSoldier(playerScript.MainScript.Flag, _Block.transform, 0).GetComponent<SoldierScript>();
            _Flag.fn_SetHP(shootHp);
            _Flag.fn_SetSoldierText(true, "HP");
            Debug.Log(_Flag.transform.parent.parent.name);
            _Block.soldierScript = _Flag;
        }
        else
        {
            SoldierScript _Flag = _Block.soldierScript;
            if (_Flag && _Flag.soldierType == SoldierScript.SoldierType.FLAG)
            {
                // fn_UpdateHP receives the difference, not the total: shootHp 5 on a flag with
                // HitPoint 3 passes 2.
                int newHp = shootHp - _Flag.HitPoint;
                _Flag.fn_UpdateHP(newHp, "");
            }
        }
        yield return null;
    }
    public override IEnumerator fn_SkillOut_More(int oID, int skillID,
                                    List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        // Only skillID 2 removes flags; any other value just yields once.
        if(skillID == 2)
        {
            foreach(int sID in idList)
            {
                SoldierScript _Flag = playerScript.oppScript.slfBlocks[sID].soldierScript;
                // Only soldiers for which fn_NotFlag is false are destroyed, so a non-flag soldier
                // on a listed block is kept.
                if (_Flag && !_Flag.fn_NotFlag())
                    Object.DestroyImmediate(_Flag.gameObject);
            }
            // This coroutine is started but not awaited, so fn_SkillOut_More finishes before it
            // does.
            StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID, 0));
        }
        yield return null;
    }

    // REPLACE: Set Relogin
    override public void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // Each buff entry packs sID in x and HP in y, rounded back to ints; (12, 3) puts a flag
        // with 3 HP on block 12.
        foreach (Vector2 _Pos in buffList)
        {
            int sID = Mathf.RoundToInt(_Pos.x);
            int shootHp = Mathf.RoundToInt(_Pos.y);
            BlockScript _Block = playerScript.oppScript.slfBlocks[sID];
            SoldierScript _Flag = playerScript.fn_CloneNewSoldier(playerScript.MainScript.Flag, _Block.transform, 0).GetComponent<SoldierScript>();
            _Flag.fn_SetHP(shootHp);
            _Flag.fn_SetSoldierText(true, "HP");
            _Block.soldierScript = _Flag;
        }
    }
}
