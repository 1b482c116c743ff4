/*
 * Lets the player pick one of their own single soldiers (team index 0, passing fn_NotFlag and
 * fn_NotTraitor) and sends its ID to the server. Reset highlights the candidates. Drag redraws the
 * highlight only when the dragged-over block changes. fn_isSkillUseable sends the request on
 * release, or falls back to Reset. fn_SkillOut shows a shockwave on the soldier the server names,
 * removes that soldier, then waits for the team data to be rebuilt.
 */
using HeroClass;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class A_XiangYan : Skill_Base
{
    #region 像眼
    public override void fn_SkillMode_Reset()
    {
       

        playerScript.fn_ClearAllShow();
        fn_ShowSoldiers_Single();
     
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_Drag()
    {
       
          // BackupPickTrans holds the last block seen, so the redraw runs once per block change
          // rather than on every drag frame.
          if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                fn_ShowSoldiers_Single();
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
                Debug.Log("选取成功");
            }
            else
            {
                // Dragging onto a block that is not a candidate clears any earlier selection and
                // restores the plain candidate highlight.
                fn_SkillMode_Reset();
            }
        }

        BackupPickTrans = Pick_2;
      

    }

    void fn_ShowSoldiers_Single()
    {
        for (sbyte i = 0; i < LISTNUM_X; i++)
        {
            for (sbyte j = 0; j < LISTNUM_Y; j++)
            {
                SoldierScript script = Blocks[i, j].soldierScript;
                if (script && script.Team_Index == 0 && script.fn_NotFlag() && script.fn_NotTraitor())
                {
                    Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                }
            }

        }
    }
    #endregion

    public override void fn_isSkillUseable()
    {
         if (fn_isPicking2HighOrSelect())
        {
            SEND_SERVER();
        }
        else
        {
            fn_SkillMode_Reset();
        }
    }
    public override void SetParament_Server()
    {
        // Only the chosen pick is sent; its soldier ID is what the server acts on.
        Para1 = PickBlock2_Script.soldierScript.sID;
    }
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        int bID = (int)idList[0];

        SoldierScript soldier = playerScript.SoldiersSets[bID];


        StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
        // The half-second wait lets the shockwave start on the soldier before the soldier is
        // destroyed.
        yield return new WaitForSeconds(0.5f);

        playerScript.DestroyRemoveSoldierSets(bID);

        //刷新数据
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }
}
