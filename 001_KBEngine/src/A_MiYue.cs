/*
 * Runs a hero skill that locks slots in the opponent's barrack and releases them later. A click
 * sends the request. The server reply goes first to fn_SkillOut, which marks the skill used, adds
 * the buffer and edge light, and shows a drag hint. It then goes to fn_SkillOut_More, where
 * skillID 2 locks the listed slots and 3 unlocks them and cancels. Cancelling also runs at round
 * end and undoes state only while isUsedSkill is set. fn_SetRelogin rebuilds the same state from a
 * count of locked slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 鎖定敵方兵槽：芈月
/// </summary>
public class A_MiYue : HeroClass.Skill_Base
{
    private const int SkillID = 24;
    /// <summary>
    /// Set on server confirmation and on relogin; it turns the button off and keeps fn_CancelSkill
    /// from removing the buffer twice.
    /// </summary>
    private bool isUsedSkill;

    public override bool fn_isButtonabel_Special()
    {
        return !isUsedSkill;
    }

    #region UI 區
    public override IEnumerator fn_SkillUsed_RoundEnd()
    {
        fn_CancelSkill();
        yield return null;
    }
    private void fn_CancelSkill()
    {
        // Unlock and round end can both cancel in one round; the flag makes the second call do
        // nothing.
        if (isUsedSkill)
        {
            isUsedSkill = false;
            playerScript.fn_RemoveBuffer(SkillID);
            StartCoroutine(playerScript.IE_EdgeLightShow(0));
        }
    }
    #endregion

    #region 客戶端區段
    public override void fn_UseClickSkill()
    {
        SEND_SERVER();
    }
    #endregion

    #region 伺服器區段
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList,
    Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
        // Marked used before the hint starts, so the button is already off when the drag text
        // appears a second later.
        isUsedSkill = true;
        playerScript.fn_AddBuffer(SkillID, 0);
        StartCoroutine(playerScript.IE_EdgeLightShow(1));
        yield return null;

        StartCoroutine(fn_DelayShowDragText())  ;
    }

    /// <summary>
    /// 延遲顯示拖曳提示
    /// </summary>
    /// <returns></returns>
    IEnumerator fn_DelayShowDragText()
    {
        yield return new WaitForSeconds(1);
        playerScript.SkillButtonScript.fn_ShowDragText();
    }

    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        if( skillID == 2)
        {
            Debug.Log("锁定敌方兵槽");
            foreach (object barrackID in idList)
            {
                // Server slot IDs start at 1 and child indexes at 0, so ID 1 locks child 0.
                int bID = (int)barrackID - 1;
                playerScript.oppScript.fn_LockBarrack(bID);
                Vector2 v3Main = playerScript.fn_GetObjectViewCoord(playerScript.HeroTrans);
                Vector2 v3Opp = playerScript.fn_GetObjectViewCoord(playerScript.oppScript.Barrack.GetChild(bID));
                StartCoroutine(playerScript.FX_PointFly(v3Main, v3Opp, "Skill"));
            }
        }
        else if (skillID == 3)
        {
            Debug.Log("解锁敌方兵槽");
            // 今回解鎖
            for (int i = 0; i < 3; i++)
            {
                // Only slots still in LOCK go back to NORMAL; slots in any other state keep it.
                BlockScript bScript = playerScript.oppScript.Barrack.GetChild(i).GetComponent<BlockScript>();
                if(bScript.displayState == BlockScript.DisplayState.LOCK)
                    bScript.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
            }
            fn_CancelSkill();
        }
        yield return null;
    }
    #endregion

    #region 訓練模式局部更新
    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // idList[0] is how many slots to lock, filled from child 0 up; e.g. 2 locks children 0 and
        // 1, while 0 or less clears the skill and resets all three.
        int sNum = (int)idList[0];
        if (sNum > 0)
        {
            isUsedSkill = true;
            playerScript.fn_AddBuffer(SkillID, 0);
            StartCoroutine(playerScript.IE_EdgeLightShow(1));
            for (int i = 0; i < sNum; i++)
            {
                playerScript.oppScript.fn_LockBarrack(i);
            }
        }
        else
        {
            isUsedSkill = false;
            StartCoroutine(playerScript.IE_EdgeLightShow(0));
            for (int i = 0; i < 3; i++)
            {
                playerScript.oppScript.Barrack.GetChild(i).GetComponent<BlockScript>().fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
            }
        }
    }
    #endregion
}
