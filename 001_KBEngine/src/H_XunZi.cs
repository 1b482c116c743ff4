/*
 * Hero skill used by a click that moves both heroes, each in a direction the server returns. The
 * button is enabled only while HeroPos1 differs from 5 minus the opponent's HeroPos2, and a click
 * sends the request with no aiming step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class H_XunZi : Skill_Base
{
    // REPLACE: Skill Mode Reset
    override public void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
    }
    // REPLACE: Check skill active
    override public bool fn_isButtonabel_Special()
    {
        // The opponent position is mirrored as 5 minus HeroPos2 before comparing; HeroPos1 2 and
        // opponent HeroPos2 3 give |2 - 2| = 0, so the button is disabled.
        int ShouldRevNum = Mathf.Abs((int)playerScript.HeroPos1 - (5 - (int)playerScript.oppScript.HeroPos2));
        return ShouldRevNum != 0;
    }
    // REPLACE: Click skill button
    override public void fn_UseClickSkill()
    {
        SEND_SERVER();
    }
    // REPLACE: Output settlement
    override public IEnumerator fn_SkillOut(int oID, int skillID,
                                        List<object> soldiersList, List<object> hpList, List<object> idList,
                                        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        int MoveDir = (int)idList[0]; // actual move dir
        int MoveDir2 = (int)idList[1]; // onwer move dir
        // The move with the larger absolute value is awaited and the other runs alongside it, so
        // the coroutine ends when the longer move finishes; on a tie the opponent's move is the
        // one awaited.
        if (Mathf.Abs(MoveDir2) > Mathf.Abs(MoveDir))
        {
            StartCoroutine(playerScript.oppScript.fn_MoveHero(oID, MoveDir, true));
            yield return StartCoroutine(playerScript.fn_MoveHero(oID, MoveDir2, true));
        }
        else
        {
            StartCoroutine(playerScript.fn_MoveHero(oID, MoveDir2, true));
            yield return StartCoroutine(playerScript.oppScript.fn_MoveHero(oID, MoveDir, true));
        }
    }
}
