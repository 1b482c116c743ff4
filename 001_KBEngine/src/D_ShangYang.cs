/*
 * Pairs one of the player's teams with an opposing team and applies the server's HP results to
 * both sides. A press on an own team shows the opposing teams, a drag previews the opposing team
 * under the pointer, and a release sends both team indexes. isPick1DownSuccess carries a valid
 * press through to Drag and the release. BackupPickTrans keeps Drag from redrawing while the
 * hovered transform stays the same. The result regroups the HP entries with own soldiers first and
 * opposing soldiers after, then applies them in pairs, one from each half, with a sound and a
 * 0.2-second pause per pair.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class D_ShangYang : Skill_Base
{
    #region 設置選取狀態['SkillMode_Reset','SkillMode_PickDown','SkillMode_Drag']

    /// <summary>
    /// Returns to the own-team view and clears both the press flag and the remembered hover, so the
    /// next Drag redraws at once.
    /// </summary>
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();

        playerScript.fn_ShowTeams();
        isPick1DownSuccess = false;

        BackupPickTrans = null;
    }
    public override void fn_SkillMode_PickDown()
    {
        // Only a press on a team counts. Block highlights are cleared (argument 0) and the chosen
        // team is marked, then opposing teams are shown as targets.
        if (fn_Pick1isTeam())
        {
            playerScript.fn_ClearBlocksShow(0);
            playerScript.fn_SelectedTeamShow(PickBlock1_Script);

            playerScript.fn_ShowTeams_Opp();
            isPick1DownSuccess = true;
        }
    }
    public override void fn_SkillMode_Drag()
    {
        // The preview is redrawn only when the hovered transform changes, not on every drag event.
        if (Pick_2 != BackupPickTrans)
        {
            // The target must be highlighted or selected and must sit under a different parent
            // transform than the first pick, so a block under the same parent as the first pick is
            // rejected.
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1.parent != Pick_2.parent)
            {
                playerScript.oppScript.fn_SelectedTeamShow(PickBlock2_Script);
            }
            else
            {
                // Any invalid hover falls back to the plain view of all opposing teams, which
                // drops the previous preview.
                playerScript.fn_ShowTeams_Opp();
            }
        }
        BackupPickTrans = Pick_2;
    }
    #endregion

    #region 取得同列的隊伍人數[]

    /// <summary>
    /// Counts the soldiers of the current block's team in one grid line. Even team indexes scan
    /// along x in the block's row (Coord_Y); odd ones scan along y in its column (Coord_X). Min
    /// receives the first coordinate where a member was found, or -1 if none. Example: team 2 with
    /// members at x=1 and x=3 of row 4 returns 2 with Min 1.
    /// </summary>
    public int fn_GetMemberNum(BlockScript[,] BlockArray, BlockScript CurBlockScript, out int Min)
    {
        int CoordNum =0;
        int CoordMin =-1;
        // CurBlockScript must hold a soldier, because its team index is read directly.
        int Indexer = CurBlockScript.soldierScript.Team_Index;
        if (Indexer % 2 == 0)
        {
            for (int x = 0; x < LISTNUM_X; x++)
            {
                SoldierScript tmpSoldierScript = BlockArray[x, CurBlockScript.Coord_Y].soldierScript;
                if (tmpSoldierScript && tmpSoldierScript.Team_Index == Indexer)
                {
                    CoordNum++;
                    if (CoordMin == -1)
                    {
                        CoordMin = x;
                    }
                }
            }
        }
        else
        {
            for (int y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript tmpSoldierScript = BlockArray[CurBlockScript.Coord_X, y].soldierScript;
                if (tmpSoldierScript && tmpSoldierScript.Team_Index == Indexer)
                {
                    CoordNum++;
                    if (CoordMin == -1)
                    {
                        CoordMin = y;
                    }
                }
            }
        }
        Min = CoordMin;
        return CoordNum;
    }
    #endregion

    /// <summary>
    /// On release, the same test as the drag preview decides. A success sends the request and drops
    /// the press flag; any failure resets, and Reset clears the flag as well.
    /// </summary>
    public override void fn_isSkillUseable()
    {
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1.parent != Pick_2.parent)
        {
            SEND_SERVER();
            isPick1DownSuccess = false;
        }
        else
        {
            fn_SkillMode_Reset();
        }
    }
    #region 傳送法術參數

    /// <summary>
    /// Both parameters are team indexes, not soldier IDs.
    /// </summary>
    public override void SetParament_Server()
    {
        Para1 = PickBlock1_Script.soldierScript.Team_Index;
        Para2 = PickBlock2_Script.soldierScript.Team_Index;
    }
    #endregion

    #region 法術結果

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        Dictionary<int, int> hpDict = new Dictionary<int, int>();

        // Each entry must box ints under "id" and "hp"; a repeated id makes Add throw.
        foreach (Dictionary<string, object> dataDict in hpList)
        {
            int tmpSID = (int)dataDict["id"];
            int tmpHP = (int)dataDict["hp"];
            Debug.Log("sID:" + tmpSID + "  hp:" + tmpHP);

            hpDict.Add(tmpSID, tmpHP);
        }

        List<Dictionary<string, int>> hpListDict = new List<Dictionary<string, int>>();

        // The own board is scanned before the opposing board, so the front of hpListDict holds own
        // soldiers. Removing a matched id ensures it is listed only once.
        foreach (BlockScript oneBlock in playerScript.slfBlocks)
        {
            if (oneBlock.soldierScript)
            {
                int tmpSID = oneBlock.soldierScript.sID;

                if (hpDict.ContainsKey(tmpSID))
                {
                    Dictionary<string, int> dataDict = new Dictionary<string, int>();

                    dataDict.Add("id", tmpSID);
                    dataDict.Add("hp", hpDict[tmpSID]);
                    hpDict.Remove(tmpSID);
                    hpListDict.Add(dataDict);
                }
            }
        }

        foreach (BlockScript oneBlock in playerScript.oppScript.slfBlocks)
        {
            if (oneBlock.soldierScript)
            {
                int tmpSID = oneBlock.soldierScript.sID;

                if (hpDict.ContainsKey(tmpSID))
                {
                    Dictionary<string, int> dataDict = new Dictionary<string, int>();

                    dataDict.Add("id", tmpSID);
                    dataDict.Add("hp", hpDict[tmpSID]);
                    hpDict.Remove(tmpSID);
                    hpListDict.Add(dataDict);
                }
            }
        }

        // HalfLine comes from the server's entry count. Example: 6 entries give HalfLine 3,
        // applied as pairs (0,3), (1,4) and (2,5), one pair per 0.2-second step.
        int HalfLine = hpList.Count / 2;
        Debug.Log("商鞅  HalfLine：" + HalfLine);

        for (int i = 0; i < HalfLine; i++)
        {
            fn_ChangeHP(hpListDict, i);
            fn_ChangeHP(hpListDict, i + HalfLine);
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillYin);
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Picks the side by position: indexes below half of the regrouped list belong to the player,
    /// the rest to the opponent. Example: with 6 entries, index 2 is own and index 3 is opposing.
    /// Soldiers missing from that side's SoldiersSets are skipped.
    /// </summary>
    private void fn_ChangeHP(List<Dictionary<string, int>> hpList, int index)
    {
        Dictionary<string, int> dataDict = hpList[index];
        int HalfLine = hpList.Count / 2;

        int tmpSID = dataDict["id"];
        int tmpHP = dataDict["hp"];
        Debug.Log("sID:" + tmpSID + "  hp:" + tmpHP);

        PlayerScript tmpPlayerScript = (index < HalfLine) ? playerScript : playerScript.oppScript;

        if (tmpPlayerScript.SoldiersSets.ContainsKey(tmpSID))
        {
            SoldierScript tmpSoldierScript = tmpPlayerScript.SoldiersSets[tmpSID];

            // The delta is computed from the current HitPoint before fn_SetHP stores the new
            // value, so this order matters. Example: HitPoint 50 with new hp 30 passes -20.
            tmpSoldierScript.fn_UpdateHP(tmpHP - tmpSoldierScript.HitPoint, "");
            tmpSoldierScript.fn_SetHP(tmpHP);
            StartCoroutine(tmpSoldierScript.IE_Shockwave(SoldierScript.ShockColor.Weaken));
        }
    }
    #endregion
}
