/*
 * Fills a scrolling list of monthly ranking entries from the player's MonthRankList_ID and
 * MonthRankList_Info through the CopyItem.Root_SetParament base. fn_UpdateItem refills one visible
 * row chosen by its list ID, and fn_Init_GetListData stores this instance in self and returns the
 * ID list.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
public class MatchListMonth_SetParament : CopyItem.Root_SetParament
    {
        public static MatchListMonth_SetParament self;

        public override List<Dictionary<string,int>> fn_Init_GetListData()
        {
            self = this;
            KBEngine.Avatar player = UI.inst.player();
            return player.MonthRankList_ID;
        }
        public override void fn_SetParament(int i,RectTransform CurItem=null)
        {
            if (i < CurStartPos)return;
            KBEngine.Avatar player = UI.inst.player();
            if (CurItem == null) CurItem = fn_GetItemRect(i);
            int listID = DictList[i]["id"];
            KBEngine.Avatar.MatchListInfo Info = player.MonthRankList_Info[listID];
            CurItem.Find("Rank_Icon/Text_RankTitle").GetComponent<Text>().text = listID.ToString();
            Transform Child2 = CurItem.GetChild(2);
            Child2.GetChild(0).GetComponent<Text>().text = Info.name;
            CurItem.GetChild(3).GetComponent<Image>().sprite = ResScript.FlagSprites[Info.state];
            // Statuses 0, 1 and 2 keep their own icon index, and any other value maps to 3, so
            // status 7 and status -1 both show StatusIcons[3]. The raw status is also kept in eID.
            Child2.GetChild(1).GetComponent<Image>().sprite = MatchScript.self.StatusIcons[Info.status==0?0:(Info.status==1?1:(Info.status==2?2:3))];
            CurItem.GetChild(5).GetComponent<Text>().text = Info.point.ToString();
            CurItem.GetComponent<Button_ParaIDs>().pID = Info.pID;
            CurItem.GetComponent<Button_ParaIDs>().eID = Info.status;
            CurItem.GetComponent<Button_ParaIDs>().ListID = listID;
        }
        public void fn_UpdateItem(int listID)
        {
            KBEngine.Avatar player = UI.inst.player();
            foreach (RectTransform item in Scrooll_ItemParent)
            {
                if (item.GetComponent<Button_ParaIDs>().ListID == listID)
                {
                    // The row's list position comes from fn_GetListPosID_MatchMonth. If that
                    // position is below CurStartPos, fn_SetParament returns without changing the
                    // row.
                    fn_SetParament(player.fn_GetListPosID_MatchMonth(listID),item);
                    return;
                }
            }
        }
}
