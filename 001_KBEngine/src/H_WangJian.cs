/*
 * Hero skill that moves the opponent's hero to one side and can bind it for some rounds. Reset
 * highlights the opponent hero block. Pressing on that block selects it and calls
 * fn_ShowQuartersSide. Release needs both a press on the opponent hero and a drop on a highlighted
 * Quarters block, and sends a direction of -1 or 1. The server's reply drives fn_MoveHero on the
 * opponent and then fn_SetBindHero; skillID 2 in fn_SkillOut_More and a count of zero or less on
 * relogin set the bind to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class H_WangJian : Skill_Base
{
    // REPLACE: Skill Mode Reset
    override public void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.oppScript.fn_SetHeroBlockColor(BlockScript.DisplayState.HIGHLIGHT);
    }
    // Test if pick1 is oppHero
    private bool fn_TestPick1IsOppHero()
    {
        // Same test as for the player's own hero, but against oppScript's name and hero range, so
        // only a press on the opponent's hero block passes.
        return Pick_1.CompareTag("Quarters") && Pick_1.parent.name.Equals(playerScript.oppScript.name)
            && playerScript.oppScript.fn_isInHeroRange(PickBlock1_Script.Coord_X);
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
    // REPLACE: When finger down (Skill Mode)
    override public void fn_SkillMode_PickDown()
    {
        // Without a press on the opponent hero no sides are shown, and the highlight set by reset
        // stays.
        if (fn_TestPick1IsOppHero())
        {
            playerScript.oppScript.fn_SetHeroBlockColor(BlockScript.DisplayState.SELFSELECT);
            playerScript.oppScript.fn_ShowQuartersSide();
        }
    }
    // REPLACE: is Skill useable (Finger up)
    override public void fn_isSkillUseable()
    {
        // Pick_1 is checked again at release, so a drag that started elsewhere is reset instead of
        // sent.
        if (fn_TestPick1IsOppHero() && fn_isPicking2High() && Pick_2.CompareTag("Quarters"))
            SEND_SERVER();
        else
            fn_SkillMode_Reset();
    }
    // REPLACE: Set parament for sending to server
    override public void SetParament_Server()
    {
        // A drop to the right of the opponent hero gives -1, and anywhere else, including the same
        // X, gives 1; a drop at x=3 with the hero at x=2 sends -1.
        int Para = Pick_2.position.x > playerScript.oppScript.HeroTrans.position.x ? -1 : 1;
        Para1 = Para;
    }
    // REPLACE: Output settlement
    override public IEnumerator fn_SkillOut(int oID, int skillID,
                                        List<object> soldiersList, List<object> hpList, List<object> idList,
                                        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_WoodShaky);
        int MoveDir = (int)idList[0]; // actual move dir
        // idList[1] is the remaining bind round count; zero or less leaves the bind unchanged
        // after the move.
        int BindRoundNum = (int)idList[1]; // remain bind rounds
        Debug.Log("MoveDir:" + MoveDir + "  BindRoundNum:" + BindRoundNum);
        // The bind is set only after the move coroutine has finished.
        yield return StartCoroutine(playerScript.oppScript.fn_MoveHero(oID, MoveDir, true));
        if(BindRoundNum > 0)
            playerScript.oppScript.fn_SetBindHero(BindRoundNum);
    }

    public override IEnumerator fn_SkillOut_More(int oID, int skillID,
                                    List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        // Only skillID 2 sets the bind to 0; other values do nothing.
        if(skillID == 2)
            playerScript.oppScript.fn_SetBindHero(0);
        yield return null;
    }

    // REPLACE: Skill relogin settle
    override public void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        int BindRoundNum = (int)idList[0];
        // Any count of zero or less becomes 0, so a negative value also clears the bind.
        if (BindRoundNum > 0)
            playerScript.oppScript.fn_SetBindHero(BindRoundNum);
        else
            playerScript.oppScript.fn_SetBindHero(0);
    }
}
