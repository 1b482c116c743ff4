/*
 * Runs a hero skill aimed at one block: dragging shows a pick frame, release sends the picked
 * block's ID, and the server reply places soldiers and waits for team data. The frame redraws only
 * when the hovered transform differs from BackupPickTrans, and reset clears that field so the next
 * drag redraws. Release sends only on a valid pick and otherwise hides the frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 門客消失且二跳瞬移：平原君
/// </summary>
public class A_PingYuanJun : HeroClass.Skill_Base
{
    #region UI 區

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.fn_BackBlocksShow(null);
        BackupPickTrans = null;
    }
    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                // 新手教學限制可選目標
                if (playerScript.fn_TestTutorialPick(PickBlock2_Script))
                {
                    playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
                }
            }
            else
            {
                playerScript.fn_SetPickFrameShow(0, null);
            }
        }
        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable()
    {
        if (fn_isPicking2HighOrSelect())
        {
            SEND_SERVER();          // 傳送訊息
        }
        else
        {
            playerScript.fn_SetPickFrameShow(0, null);
        }
    }
    #endregion

    #region 客戶端區段
    public override void SetParament_Server()
    {
        // Only meaningful after fn_isPicking2HighOrSelect passed, since it reads the picked
        // block's coordinates.
        Para1 = GetID(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y);
    }
    #endregion

    #region 伺服器區段
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList,
        List<object> idList, Dictionary<int,Dictionary<int,List<Dictionary<string,int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        Debug.Log("平原君技能" + soldiersList.Count);

        yield return StartCoroutine(playerScript.IE_AddRandomSoldier(soldiersList));
        // Runs after placement finishes, so team detection sees the new soldiers.
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));

        // 新手教學檢查
        if (playerScript.spaceType == 4 && TutorialLevel.self.fn_GetCurLevel() > 100)
        {
            // In tutorial space type 4 past level 100, the next tip is advanced after a 0.2 second
            // pause.
            yield return new WaitForSeconds(0.2f);
            TutorialBattle.self.Click_NextTip();    // 特例只處理 順便處理顯示結束部分
        }
    }
    #endregion
}
