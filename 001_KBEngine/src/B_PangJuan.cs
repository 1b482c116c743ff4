/*
 * Swaps the contents of two blocks on the opponent's board. The player picks an opponent soldier,
 * then drags to a highlighted block, which may be empty. PickDown marks the first pick and
 * highlights possible targets, and Drag redraws that view whenever the hovered block changes. Both
 * blocks are sent as board indices. fn_SkillOut moves the soldiers between the returned blocks,
 * then runs the opponent's Wait_FroutOrder_AverageHP.
 */
using HeroClass;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_PangJuan : Skill_Base
{
    public override void fn_SkillMode_Reset()
    {
       

        playerScript.fn_ClearAllShow();
        playerScript.oppScript.fn_ShowSoldiers_Single();
        isPick1DownSuccess = false;
      
        BackupPickTrans = null;

    }
    //与己方不同，交换位子必须获得方法 
    private void fn_BackBlocksShow_Opp(BlockScript CurBlock)
    {
        // Skips the picked block's own column. In every other column it highlights the first empty
        // block found by scanning j up from 0. With a null CurBlock, no column is skipped.
        for (sbyte i = 0; i < LISTNUM_X; i++)
        {
            for (sbyte j = 0; j < LISTNUM_Y; j++)
            {
               
                if (CurBlock != null && i == CurBlock.Coord_X)
                    break;
                if (oppBlocks[i, j].soldierScript == null)
                {
                    oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                    break;
                }
            }
        }
    }
    public override void fn_SkillMode_PickDown()
    {
       
        if (fn_Pick1isSoldier())
        {
            isPick1DownSuccess = true;
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
       
            fn_BackBlocksShow_Opp(PickBlock1_Script);
        }



    }

    public override void fn_SkillMode_Drag()
    {
        
         // Nothing happens until PickDown has succeeded. After that, both branches rebuild the
         // same view, and only a valid second pick is also marked selected.
         if (Pick_2 != BackupPickTrans && isPick1DownSuccess)
        {
          
            if (fn_isPicking2HighOrSelect())
            {
                playerScript.fn_ClearBlocksShow(1);
                playerScript.oppScript.fn_ShowSoldiers_Single(); 
                PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
                playerScript.oppScript.fn_BackBlocksShow(PickBlock1_Script);
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
            }
            else
            {
                playerScript.fn_ClearBlocksShow(1);
                playerScript.oppScript.fn_ShowSoldiers_Single();
                PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
                playerScript.oppScript.fn_BackBlocksShow(PickBlock1_Script);
            }


        }




        BackupPickTrans = Pick_2;
     }

    public override void fn_isSkillUseable()
    {
      
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_2 != Pick_1)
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
        // Each block is encoded as Coord_Y * 6 + Coord_X, so Coord_X 2 with Coord_Y 3 gives 20.
        Para1 = PickBlock1_Script.Coord_Y * 6 + PickBlock1_Script.Coord_X;
        Para2 = PickBlock2_Script.Coord_Y * 6 + PickBlock2_Script.Coord_X;
    }
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        Debug.Log("交换的兵：" + (int)idList[0] + "  " + (int)idList[1]);
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        // The server's indices are used directly as child indices under the opponent's transform
        // to find the two blocks.
        BlockScript Block1 = playerScript.oppScript.transform.GetChild((int)idList[0]).GetComponent<BlockScript>();
        BlockScript Block2 = playerScript.oppScript.transform.GetChild((int)idList[1]).GetComponent<BlockScript>();

        yield return StartCoroutine(fn_Move_1or2Slodier(Block1, Block2));
        yield return StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID, 0));

    }

    //BOSS移动与对方单位交换位置
    private IEnumerator fn_Move_1or2Slodier(BlockScript Block1, BlockScript Block2)
    {
        // Block2 may be empty. If it holds a soldier, that soldier moves to Block1 in parallel,
        // and only Block1's soldier's move is awaited.
        if (Block2.soldierScript)
            StartCoroutine(Block2.soldierScript.fn_MoveTo(Block1));
        yield return StartCoroutine(Block1.soldierScript.fn_MoveTo(Block2));

    }
}
