/*
 * A hero skill whose button only sends a request to the server. When the server's result arrives,
 * fn_SkillOut reads a hero id from idList[0] and passes it to the opponent's fn_SetBindHero. A
 * later event with skillID 2 resets it to 0, and a relogin restores it from the same list slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class H_WangBen : Skill_Base {

	/// <summary>
	/// Enables the button through fn_isButtonabel_Special; it is false only while fn_SkillOut runs.
	/// </summary>
	private bool isActive = true;

	public override bool fn_isButtonabel_Special(){
		return isActive;
	}

	public override void fn_UseClickSkill(){
		SEND_SERVER();
	}	

	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string,int>>>> FightList){
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_SkillWeaken);

        isActive = false;
        // idList[0] must hold a boxed int, or the cast throws; an empty list also throws.
        int hero = (int)idList[0];
        playerScript.oppScript.fn_SetBindHero (hero);

        // Waits one frame before the button is enabled again.
        yield return 0;

        isActive = true;
	}


    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        // Any other skillID does nothing.
        if (skillID == 2)
        {
            playerScript.oppScript.fn_SetBindHero(0);
        }
        yield return 0;
    }


    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        int hero = (int)idList[0];
        // Any value of zero or below is passed on as 0, so -1 becomes 0.
        if (hero > 0)
        {
            playerScript.oppScript.fn_SetBindHero(hero);
        }
        else
        {
            playerScript.oppScript.fn_SetBindHero(0);
        }
    }
}
