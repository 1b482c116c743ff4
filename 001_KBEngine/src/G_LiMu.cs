/*
 * A skill that targets a team on either board. Reset highlights the player's teams and any
 * opponent teams that pass skl_NotHidden. The server gets a side number and a team index. In the
 * reply, idList[0] == 1 gives the player's team skl_YYDL_Yi stacks; otherwise the opponent's team
 * gets skl_YYDL_Lao stacks. fn_SkillOut_More applies HP changes directly on the player's side or
 * forwards them to the opponent script's behavior queue. fn_SetRelogin restores stacks on
 * whichever side owns each soldier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class G_LiMu : HeroClass.Skill_Base
{
    private void fn_ShowTeams_DBNotYYDL()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript SS = Blocks[x, y].soldierScript;
                if (SS && SS.Team_Index > 0)
                {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                }

                SoldierScript oppSS = oppBlocks[x, y].soldierScript;
                // Opponent teams that fail skl_NotHidden stay unhighlighted, so release cannot
                // target them.
                if (oppSS && oppSS.Team_Index > 0 && oppSS.skl_NotHidden())
                {
                    oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT, false);
                }
            }
        }
    }
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowTeams_DBNotYYDL();
        BackupPickTrans = null;
    }
    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                fn_SkillMode_Reset();
                // The block's parent decides which side's script draws the selected team.
                if (PickBlock2_Script.transform.parent == playerScript.transform)
                {
                    playerScript.fn_SelectedTeamShow(PickBlock2_Script);
                }
                else
                {
                    playerScript.oppScript.fn_SelectedTeamShow(PickBlock2_Script);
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
        // A parent named "Player1" gives 1; any other name gives 2.
        Para1 = Pick_2.parent.name == "Player1" ? 1 : 2;
        Para2 = PickBlock2_Script.soldierScript.Team_Index;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {

        // idList layout: [0] side flag, [1] team index, [2] stack count.
        bool Self_Opp_Yi = (int)idList[0] == 1;

        int TriggerIndex = (int)idList[1];
        int StackNum = (int)idList[2];

        playerScript.MainScript.fn_PlayGlobalSound(Self_Opp_Yi ? playerScript.MainScript.Sound_SkillIntensify : playerScript.MainScript.Sound_SkillWeaken);

        if (Self_Opp_Yi)
        {
            foreach (SoldierScript item in playerScript.fn_GetTeamSoldiers(TriggerIndex))
            {
                item.skl_YYDL_Yi(StackNum);
                StartCoroutine(item.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            }

        }
        else
        {
            foreach (SoldierScript item in playerScript.oppScript.fn_GetTeamSoldiers(TriggerIndex))
            {
                item.skl_YYDL_Lao(StackNum);
                StartCoroutine(item.IE_Shockwave(SoldierScript.ShockColor.Weaken));
            }
        }

        yield return null;
    }
    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        bool Self_Opp_Yi = (int)idList[0] == 1;
        Debug.Log("LiMu  Self_Opp:" + Self_Opp_Yi + "  skillID:" + skillID + "  hpList:" + hpList.Count);
        // An empty list ends the coroutine without forwarding anything to the opponent.
        if (hpList.Count == 0)
        {
            yield break; ;
        }

        Dictionary<int, int> DmgPlayerDic = new Dictionary<int, int>();
        foreach (Dictionary<string, object> item in hpList)
        {
            int sID = (int)item["id"];
            int hp = (int)item["hp"];

            if (Self_Opp_Yi)
            {
                SoldierScript SS = playerScript.SoldiersSets[sID];
                SS.fn_UpdateHP(hp - SS.HitPoint, "");
                SS.fn_SetHP(hp);

                StartCoroutine(SS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            }
            else
            {
                // Dictionary.Add throws if the same sID appears twice in hpList.
                DmgPlayerDic.Add(sID, hp);
            }
        }
        // Forwarded as oID, skillID, then a map from sID to hp, under the "OppUseSkill" behavior.
        List<object> tmpList = new List<object> { oID, skillID, DmgPlayerDic };
        playerScript.oppScript.fn_AddBehavior("OppUseSkill", tmpList);

        yield return null;
    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // Each entry packs the soldier ID in x and the stack count in y; IDs on neither side are
        // skipped.
        foreach (Vector2 item in buffList)
        {
            int sID = Mathf.RoundToInt(item.x);
            int stackNum = Mathf.RoundToInt(item.y);
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                playerScript.SoldiersSets[sID].skl_YYDL_Yi(stackNum);
            }
            else if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
            {
                playerScript.oppScript.SoldiersSets[sID].skl_YYDL_Lao(stackNum);
            }
        }
    }
}
