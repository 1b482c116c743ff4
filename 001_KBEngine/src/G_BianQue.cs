/*
 * A hero skill in which the player picks one of their own teams and sends its team index to the
 * server. fn_SkillOut marks every listed soldier with a stack ID from the reply. fn_SkillOut_More,
 * for skill ID 2, stores {soldier ID, hp} pairs under that stack ID in shell_RestoreList.
 * fn_AttackAffter_Skill replays a stored list once its ID comes in as oppOID, then drops it.
 * fn_SetRelogin rebuilds the marks after a reconnect and clears the pending lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class G_BianQue : HeroClass.Skill_Base
{
    private void fn_CancelShow_MSHC()
    {
        // Returns to NORMAL the blocks of soldiers that fail skl_XMLY_TestEnabel or the player's
        // level limit, so only eligible soldiers stay highlighted.
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript SS = Blocks[x, y].soldierScript;
                if (SS)
                {
                    if (!SS.skl_XMLY_TestEnabel() || !playerScript.fn_TestLimitSoldierLV(SS))
                    {
                        Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL, false);
                    }
                }
            }
        }
    }
    public override void fn_SkillMode_Reset()
    {
        // The order matters: clear, highlight every team, then dim the ineligible soldiers, so the
        // dimming wins.
        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowTeams();
        fn_CancelShow_MSHC();
        BackupPickTrans = null;
    }
    public override void fn_SkillMode_Drag()
    {
        // Redraws only when the block under the drag changes. Reset sets BackupPickTrans to null,
        // so the next drag always redraws.
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                fn_SkillMode_Reset();
                playerScript.fn_SelectedTeamShow(PickBlock2_Script);
            }
            else
            {
                fn_SkillMode_Reset();
            }
        }
        BackupPickTrans = Pick_2;
    }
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
        // The server gets the team index of the soldier on the picked block.
        Para1 = PickBlock2_Script.soldierScript.Team_Index;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);

        // idList[0] is the one stack ID given to every soldier in hpList.
        int StackID = (int)idList[0];
        foreach (var item in hpList)
        {
            // Only "id" is read here; the hp values are handled by fn_SkillOut_More.
            int sID = (int)((Dictionary<string, object>)item)["id"];
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript SS = playerScript.SoldiersSets[sID];
                SS.fn_Set_XuMingLingYao(StackID);
                StartCoroutine(SS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            }
        }

        yield return null;
    }
    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        Debug.Log("skillID:" + skillID + "  soldiersList.Count" + soldiersList.Count + "  hpList.Count" + hpList.Count + "  idList.Count" + idList.Count);

        // Only skill ID 2 with a non-empty list is stored. Soldiers not in this player's
        // SoldiersSets are skipped.
        if (skillID == 2 && hpList.Count > 0)
        {
            int StackID = (int)idList[0];


            List<int[]> temp = new List<int[]>();
            foreach (Dictionary<string, object> item in hpList)
            {
                int sID = (int)item["id"];
                int hp = (int)item["hp"];
                if (playerScript.SoldiersSets.ContainsKey(sID))
                {
                    Debug.Log("sID:" + sID + "  hp:" + hp);
                    temp.Add(new int[] { sID, hp });
                }
            }
            // Assignment replaces any list already stored under the same stack ID.
            shell_RestoreList[StackID] = temp;
        }

        yield return null;
    }
    /// <summary>
    /// Maps a stack ID to pending pairs, where item[0] is the soldier ID and item[1] the hp to
    /// restore.
    /// </summary>
    private Dictionary<int, List<int[]>> shell_RestoreList = new Dictionary<int, List<int[]>>();
    public override IEnumerator fn_AttackAffter_Skill(int oppOID = 0)
    {
        int shellCount = shell_RestoreList.Count;

        Debug.Log(playerScript.name + "  已等到续命灵药： 兵数：" + shellCount + "  oppOID:" + oppOID + "  ContainsOID:" + shell_RestoreList.ContainsKey(oppOID));

        // oppOID is used as the stack ID. Example: with key 5 holding [{12, 3}] and oppOID 5,
        // soldier 12 gets skl_Trigger_XMLY(3), then key 5 is removed so it cannot fire twice.
        if (oppOID > 0 && shellCount > 0 && shell_RestoreList.ContainsKey(oppOID))
        {
            Debug.Log("兵数：" + shellCount);
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
            foreach (int[] item in shell_RestoreList[oppOID])
            {
                playerScript.SoldiersSets[item[0]].skl_Trigger_XMLY(item[1]);
            }
            shell_RestoreList.Remove(oppOID);
        }

        yield return null;
    }
    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // Pending restore lists are dropped and are not rebuilt from the relogin data.
        shell_RestoreList.Clear();

        // Each buff entry packs the soldier ID in x and the stack ID in y, rounded back to ints.
        foreach (Vector2 item in buffList)
        {
            int sID = Mathf.RoundToInt(item.x);
            int stackID = Mathf.RoundToInt(item.y);
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                playerScript.SoldiersSets[sID].fn_Set_XuMingLingYao(stackID);
            }
        }

        // idList holds soldier IDs whose trigger state is set again; unknown IDs are skipped.
        foreach (int item in idList)
        {
            if (playerScript.SoldiersSets.ContainsKey(item))
            {
                playerScript.SoldiersSets[item]. skl_SetTrigger_XMLY();
            }
        }
    }
}
