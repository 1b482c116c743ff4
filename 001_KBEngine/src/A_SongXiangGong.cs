/*
 * Runs a click skill whose server reply, when it lists any soldiers, plays a sound, places them
 * and waits for team data. It also counts the distinct positive team indexes on a player's board:
 * fn_AddPlayerTeamsArray visits every block and hands each team index to fn_AddToTeamArray.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 蹴鞠啦：宋襄公
/// </summary>
public class A_SongXiangGong : HeroClass.Skill_Base
{  
    #region 客戶端區段
    public override void fn_UseClickSkill()
    {
        SEND_SERVER();
    }
    #endregion


    #region 伺服器區段
    /// <summary>
    /// Zero marks a free slot, and the scan stops at a match or at the first free slot. E.g. with
    /// {5,0,...} and a count of 1, adding 5 changes nothing, while adding 7 stores it in slot 1 and
    /// raises the count to 2. When no slot is free the index is not counted.
    /// </summary>
    void fn_AddToTeamArray(int[] TeamsNumArray, ref int TeamsCount, int TeamNum)
    {
        for (int i = 0; i < TeamsNumArray.Length; i++)
        {
            if (TeamsNumArray[i] == 0)
            {
                TeamsNumArray[i] = TeamNum;
                TeamsCount++;
                break;
            }
            else if (TeamsNumArray[i] == TeamNum)
                break;
        }
    }
    /// <summary>
    /// 取得能夠連線組數
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    int fn_AddPlayerTeamsArray(PlayerScript player)
    {
        // One slot per three blocks: 6*6/3 = 12.
        int[] TeamsNumArray = new int[LISTNUM_X * LISTNUM_Y / 3];       // 最多12隊
        int TeamsCount = 0;
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript tempSoldier = player.Blocks[x, y].soldierScript;
                if (tempSoldier)
                {
                    if (tempSoldier.Team_Index > 0)
                    {
                        fn_AddToTeamArray(TeamsNumArray, ref TeamsCount, tempSoldier.Team_Index);
                    }
                }
            }
        }
        return TeamsCount;
    }
    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList,
        List<object> idList, Dictionary<int,Dictionary<int,List<Dictionary<string,int>>>> FightList)
    {
        if (soldiersList.Count > 0)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
            yield return StartCoroutine(playerScript.IE_AddRandomSoldier(soldiersList));
            yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
        }
    }
    #endregion
}
