/*
 * Hero skill that moves the player's own hero by dragging from the hero to a nearby highlighted
 * block on row 6. Reset highlights the hero block only while fn_HeroNotBind holds. Pressing on the
 * hero selects it and highlights row-6 blocks between 1 and 4 units away. Release sends the X
 * offset only if the press started on the hero and ended on a highlighted Quarters block, and the
 * direction the server returns is played back through fn_MoveHero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class H_JinWenGong : Skill_Base
{
    // REPLACE: Skill mode reset
    override public void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        if(playerScript.fn_HeroNotBind())
            playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.HIGHLIGHT);
    }
    // Test if pick1 is hero
    private bool fn_TestPick1IsHero()
    {
        // All three checks must pass: the Quarters tag, a parent named like this player, and an X
        // coordinate inside fn_isInHeroRange, so a press on an opponent block fails even at the
        // same coordinate.
        return Pick_1.CompareTag("Quarters") && Pick_1.parent.name.Equals(playerScript.name)
            && playerScript.fn_isInHeroRange(PickBlock1_Script.Coord_X);
    }
    // Show 3 sides
    private void fn_Show3Side()
    {
        // Only columns 0 to 5 of row 6 are checked, and distance is measured in world space from
        // the hero transform.
        for(int xi=0; xi<6; xi++)
        {
            Transform _Trans = playerScript.Blocks[xi, 6].transform;
            float TransDist = Vector3.Distance(_Trans.position, playerScript.HeroTrans.position);
            // Both bounds are strict, so a block exactly 1 or 4 units away is not lit.
            if (TransDist > 1f && TransDist < 4f)
                _Trans.GetComponent<BlockScript>().fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
        }
    }
    // REPLACE: When finger down (Skill Mode)
    override public void fn_SkillMode_PickDown()
    {
        // A press elsewhere, or while fn_HeroNotBind is false, leaves the display as reset left
        // it.
        if(fn_TestPick1IsHero() && playerScript.fn_HeroNotBind())
        {
            playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.SELFSELECT);
            fn_Show3Side();
        }
    }
    // REPLACE: When fingers are down + drag
    override public void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2High())
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            else
                playerScript.fn_SetPickFrameShow(0, null);
        }
        BackupPickTrans = Pick_2;
    }
    // REPLACE: is SKill useable (Finger up)
    override public void fn_isSkillUseable()
    {
        // Pick_1 is checked again at release because the press may not have started on the hero.
        if (fn_TestPick1IsHero() && fn_isPicking2High() && Pick_2.CompareTag("Quarters"))
            SEND_SERVER();
        else
            fn_SkillMode_Reset();
    }
    // REPLACE: Set parament for sending to server
    override public void SetParament_Server()
    {
        // The world-space X difference is cut toward zero, so 2.7 units right gives 2 and 2.7 left
        // gives -2.
        Para1 = (int)(Pick_2.position.x - playerScript.HeroTrans.position.x);
    }
    // REPLACE: Output settlement
    override public IEnumerator fn_SkillOut(int oID, int skillID,
                                        List<object> soldiersList, List<object> hpList, List<object> idList,
                                        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        int MoveDir = (int)idList[0]; // actual move dir
        // The move uses the server's idList[0] instead of Para1, and this coroutine waits for the
        // move to finish before ending.
        yield return StartCoroutine(playerScript.fn_MoveHero(oID, MoveDir, true));
    }
}
