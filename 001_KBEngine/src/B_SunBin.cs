/*
 * Swaps two blocks on the player's own board. The first pick must be a soldier; the second may be
 * any highlighted block, empty or not. PickDown marks the first pick and asks
 * playerScript.fn_BackBlocksShow for targets, and Drag redraws whenever the hovered block changes.
 * Release sends both blocks as board indices. fn_SkillOut finds the blocks as children of
 * PlayerTrans, moves the soldiers, and waits for the team data to be rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using HeroClass;
using UnityEngine;

public class B_SunBin : Skill_Base
{
    public override void fn_SkillMode_Reset()
    {
     

        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowSoldiers_Single();
        isPick1DownSuccess = false;
        BackupPickTrans = null;

    }
    public override void fn_SkillMode_PickDown()
    {
       
        if (fn_Pick1isSoldier())
        {
            isPick1DownSuccess = true;
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
            playerScript.fn_BackBlocksShow(PickBlock1_Script);
        }

       

    }

    public override void fn_SkillMode_Drag()
    {
       
         
        // Drag does nothing until PickDown has succeeded. Both branches redraw the same view, and
        // only a valid second pick is also marked selected.
        if (Pick_2 != BackupPickTrans && isPick1DownSuccess)
        {
            
            if (fn_isPicking2HighOrSelect())
            {
                playerScript.fn_ClearBlocksShow(0);
                playerScript.fn_ShowSoldiers_Single();
                PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
                playerScript.fn_BackBlocksShow(PickBlock1_Script);
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
            }
            else
            {
                playerScript.fn_ClearBlocksShow(0);
                playerScript.fn_ShowSoldiers_Single();
                PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
                playerScript.fn_BackBlocksShow(PickBlock1_Script);
            }


        }




        BackupPickTrans = Pick_2;
    }

 

    public override void fn_isSkillUseable()
    {
       
        // The second pick must differ from the first, so releasing on the picked block resets the
        // view.
        if (isPick1DownSuccess && Pick_2 != Pick_1 && fn_isPicking2HighOrSelect())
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
        // This uses the same encoding, Coord_Y * 6 + Coord_X, so Coord_X 4 with Coord_Y 1 gives
        // 10.
        Para1 = PickBlock1_Script.Coord_Y * 6 + PickBlock1_Script.Coord_X;
        Para2 = PickBlock2_Script.Coord_Y * 6 + PickBlock2_Script.Coord_X;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        Debug.Log("交换的兵：" + (int)idList[0] + "  " + (int)idList[1]);
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        // The server's indices are used directly as child indices under PlayerTrans.
        BlockScript Block1 = PlayerTrans.GetChild((int)idList[0]).GetComponent<BlockScript>();
        BlockScript Block2 = PlayerTrans.GetChild((int)idList[1]).GetComponent<BlockScript>();

        yield return StartCoroutine(fn_Move_1or2Slodier(Block1, Block2));
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }

    //BOSS移动与对方单位交换位置 
    private IEnumerator fn_Move_1or2Slodier(BlockScript Block1, BlockScript Block2)
    {
        // An empty Block2 just receives Block1's soldier. When both blocks hold soldiers, they
        // move together and only Block1's soldier is awaited.
        if (Block2.soldierScript)
            StartCoroutine(Block2.soldierScript.fn_MoveTo(Block1));
        yield return StartCoroutine(Block1.soldierScript.fn_MoveTo(Block2));

    }
}
