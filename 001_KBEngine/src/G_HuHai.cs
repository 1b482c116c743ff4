/*
 * A skill aimed at clusters of unteamed soldiers of the same type that touch along the grid. Reset
 * highlights the teams and every such cluster of two or more. fn_CheckConnect_Recurse flood-fills
 * into the Connect_2D buffer, and ConnectStatus records cells already claimed. Dragging onto an
 * unteamed soldier shows its cluster as SELFSELECT, while a teamed soldier shows its team. Release
 * sends the soldier's sID, and the reply sets the listed HP with a weaken wave. The button is
 * enabled only while the player's HP is below its maximum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class G_HuHai : HeroClass.Skill_Base
{
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowTeams();
        fn_ShowSoldiers_ContinuousSameType();
        BackupPickTrans = null;
    }

    public override bool fn_isButtonabel_Special()
    {
        // Example: with full HP the skill button stays disabled.
        return playerScript.HitPoint < playerScript.HitPoints_Max;
    }

    /// <summary>
    /// Scratch list of the cells in the latest flood fill; its 36 slots match the 6x6 ConnectStatus
    /// grid.
    /// </summary>
    BlockIndex[] Connect_2D = new BlockIndex[36];

    /// <summary>
    /// Marks cells already drawn as part of a cluster, so later start points skip them;
    /// fn_ResetConnectStatus clears it before each scan.
    /// </summary>
    bool[,] ConnectStatus = new bool[6, 6];
    void fn_ResetConnectStatus()
    {
        for (int y = 0; y < LISTNUM_Y; y++)
        {
            for (int x = 0; x < LISTNUM_X; x++)
            {
                ConnectStatus[x, y] = false;
            }
        }
    }
    void fn_ShowSoldiers_ContinuousSameType()
    {
        fn_ResetConnectStatus();
        for (int y = 0; y < LISTNUM_Y; y++)
        {
            for (int x = 0; x < LISTNUM_X; x++)
            {
                // Passing NONE starts a new cluster at (x,y). The count is 0 for an empty, teamed
                // or already marked cell. Single cells are not marked, so they may be scanned
                // again, each yielding 1.
                int con_Count = fn_CheckConnect_Recurse(x, y, SoldierScript.SoldierType.NONE, 0);
                if (con_Count >= 2)
                {
                    for (int i = 0; i < con_Count; i++)
                    {
                        ConnectStatus[Connect_2D[i].x, Connect_2D[i].y] = true;
                        Blocks[Connect_2D[i].x, Connect_2D[i].y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the updated count, with Connect_2D[0..count) holding the cluster. Neighbours are
    /// tried left, right, y-1 and y+1 in that order. A cell already in the current cluster is found
    /// by a linear search and not added again.
    /// </summary>
    int fn_CheckConnect_Recurse(int x, int y, SoldierScript.SoldierType soldierType, int connect_count)
    {
        SoldierScript SS = Blocks[x, y].soldierScript;
        if (SS != null)
        {
            // Only soldiers with Team_Index 0 or below can join a cluster.
            if (SS.Team_Index <= 0)//如果 没有上阵，也可以不判断
            {
                if (!ConnectStatus[x, y])//如果还没有被标记过
                {
                    BlockIndex tmpBlockIndex;
                    tmpBlockIndex.x = x;
                    tmpBlockIndex.y = y;
                    bool isOldGem = false;
                    for (int i = 0; i < connect_count; i++)
                    {
                        if (Connect_2D[i].Equals(tmpBlockIndex))
                        {
                            isOldGem = true;
                            break;
                        }
                    }
                    if (!isOldGem)
                    {
                        bool isAdd = false;
                        // A NONE type makes this cell the first of a cluster, and its own type
                        // becomes the one neighbours must match. A neighbour of another type is
                        // not added, and the search stops there.
                        if (soldierType == SoldierScript.SoldierType.NONE)
                        {
                            //初始节点
                            Connect_2D[0] = tmpBlockIndex;
                            // Example: same-type soldiers at (0,0), (1,0) and (1,1). Starting at
                            // (0,0) gives 1, going right to (1,0) gives 2, and from there (1,1)
                            // gives 3. The scan returns 3, and all three are highlighted.
                            connect_count = 1;
                            isAdd = true;
                        }
                        else if (SS.soldierType == soldierType)
                        {
                            Connect_2D[connect_count] = tmpBlockIndex;
                            connect_count++;
                            isAdd = true;
                        }

                        if (isAdd)
                        {
                            if (x > 0)
                            {
                                connect_count = fn_CheckConnect_Recurse(x - 1, y, SS.soldierType, connect_count);
                            }
                            if (x + 1 < LISTNUM_X)
                            {
                                connect_count = fn_CheckConnect_Recurse(x + 1, y, SS.soldierType, connect_count);
                            }
                            if (y > 0)
                            {
                                connect_count = fn_CheckConnect_Recurse(x, y - 1, SS.soldierType, connect_count);
                            }
                            if (y + 1 < LISTNUM_Y)
                            {
                                connect_count = fn_CheckConnect_Recurse(x, y + 1, SS.soldierType, connect_count);
                            }
                        }
                    }
                }
            }
        }

        return connect_count;
    }


    void fn_ShowPickedConnect()
    {
        fn_ResetConnectStatus();
        // The picked soldier's own type is passed instead of NONE, so its cell matches and becomes
        // Connect_2D[0] with the count starting at 0.
        int temp_con = fn_CheckConnect_Recurse(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y, PickBlock2_Script.soldierScript.soldierType, 0);
        if (temp_con >= 2)
        {
            for (int i = 0; i < temp_con; i++)
            {
                ConnectStatus[Connect_2D[i].x, Connect_2D[i].y] = true;
                Blocks[Connect_2D[i].x, Connect_2D[i].y].fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT, false);
            }
        }
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (PickBlock2_Script)
            {
                fn_SkillMode_Reset();
                if (PickBlock2_Script.soldierScript)
                {
                    // Only unteamed soldiers show a cluster; teamed ones show their team.
                    if (PickBlock2_Script.soldierScript.Team_Index == 0)
                    {
                        fn_ShowPickedConnect();
                    }
                    else
                    {
                        playerScript.fn_SelectedTeamShow(PickBlock2_Script);
                    }

                }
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
        // This skill sends the soldier's sID, not a team index.
        Para1 = PickBlock2_Script.soldierScript.sID;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);


        foreach (Dictionary<string, object> item in hpList)
        {
            int sID = (int)item["id"];
            int hp = (int)item["hp"];
            Debug.Log("sID:" + sID + "  hp:" + hp);

            // The indexer throws KeyNotFoundException for an ID missing from SoldiersSets.
            SoldierScript SS = playerScript.SoldiersSets[sID];
            SS.fn_UpdateHP(hp - SS.HitPoint, "");
            SS.fn_SetHP(hp);

            StartCoroutine(SS.IE_Shockwave(SoldierScript.ShockColor.Weaken));
        }

        yield return null;
    }



    /// <summary>
    /// Equals on this struct compares x and y by value, which the duplicate check in
    /// fn_CheckConnect_Recurse relies on.
    /// </summary>
    public struct BlockIndex
    {
        public int x;
        public int y;
    }
}
