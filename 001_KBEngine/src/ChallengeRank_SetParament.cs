/*
 * Fills the rows of the daily challenge ranking list. The list comes from the player's
 * ChallengeRankList_ID, and each row's "id" looks up its details in ChallengeRankList_Info. Awake
 * runs the base class setup, which asks fn_Init_GetListData for the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using KBEngine;
using LitJson;
using Avatar = KBEngine.Avatar;

public class ChallengeRank_SetParament : CopyItem.Root_SetParament
{

    public static ChallengeRank_SetParament self;

    void Awake()
    {
        fn_SetInitParament();
    }

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;
        return UI.inst.player().ChallengeRankList_ID;
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        // Positions before CurStartPos are not filled.
        if (i < CurStartPos) return;

        Avatar p = UI.inst.player();
        if (CurItem == null) CurItem = fn_GetItemRect(i);
        // The row's "id" is a key into ChallengeRankList_Info, not the row position.
        int index = DictList[i]["id"];
        Avatar.OneVsOneInfo List_Info = p.ChallengeRankList_Info[index];


        // The rank label shows the entry's status field.
        CurItem.Find("Rank_Icon").Find("Text_Rank").GetComponent<Text>().text = (List_Info.status).ToString();

        CurItem.Find("Button_Name/Text_Name").GetComponent<Text>().text = List_Info.Name_1P;
        CurItem.Find("Icon_DivisionBottom/Text_Division").GetComponent<Text>().text = (List_Info.Division_1P).ToString();
        CurItem.Find("Icon_Win/Text_WinCount").GetComponent<Text>().text = (List_Info.WinCount_1P).ToString();
        CurItem.Find("Icon_Lose/Text_LoseCount").GetComponent<Text>().text = (List_Info.LoseCount_1P).ToString();
    }

    public int fn_GetItemCount()
    {
        return Scrooll_ItemParent.childCount;
    }
}
