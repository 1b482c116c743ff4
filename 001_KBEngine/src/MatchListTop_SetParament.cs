/*
 * Fills a scrolling list of weekly ranking entries from the player's WeekRankList_ID and
 * WeekRankList_Info through the CopyItem.Root_SetParament base. fn_Init_GetListData stores this
 * instance in self, loads MatchJson and returns the ID list. fn_UpdateItem later refills a single
 * visible row identified by its list ID.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using LitJson;
public class MatchListTop_SetParament : CopyItem.Root_SetParament
    {
        public static MatchListTop_SetParament self;
        JsonData MatchJson;
        public override List<Dictionary<string,int>> fn_Init_GetListData()
        {
            self = this;
            KBEngine.Avatar player = UI.inst.player();
            MatchJson = JSonLoader.self.RankLevel;
            return player.WeekRankList_ID;
        }
        public override void fn_SetParament(int i,RectTransform CurItem=null)
        {
            if (i < CurStartPos)return;
            KBEngine.Avatar player = UI.inst.player();
            if (CurItem == null) CurItem = fn_GetItemRect(i);
            int listID = DictList[i]["id"];
            KBEngine.Avatar.MatchListInfo Info = player.WeekRankList_Info[listID];
             CurItem.Find("Rank_Icon/Text_RankTitle").GetComponent<Text>().text = listID.ToString();
            Transform Child2 = CurItem.GetChild(2);
            Child2.GetChild(0).GetComponent<Text>().text = Info.name;
           CurItem.GetChild(3).GetComponent<Image>().sprite = ResScript.FlagSprites[Info.state];
            // Statuses 0, 1 and 2 pick the icon of the same index, and every other value picks
            // index 3; for example, status 4 shows StatusIcons[3]. eID keeps the raw status.
            Child2.GetChild(1).GetComponent<Image>().sprite = MatchScript.self.StatusIcons[Info.status==0?0:(Info.status==1?1:(Info.status==2?2:3))];
            CurItem.GetChild(5).GetComponent<Text>().text = Info.point.ToString();
            CurItem.GetComponent<Button_ParaIDs>().pID = Info.pID;
            CurItem.GetComponent<Button_ParaIDs>().eID = Info.status;
            CurItem.GetComponent<Button_ParaIDs>().ListID = listID;
        }
          public void fn_UpdateItem(int listID)
        {
            KBEngine.Avatar player = UI.inst.player();
            // The first row under Scrooll_ItemParent whose Button_ParaIDs.ListID matches is
            // refilled at the position fn_GetListPosID_MatchTop reports. If no row matches, the
            // method does nothing.
            foreach (RectTransform item in Scrooll_ItemParent)
            {
                if (item.GetComponent<Button_ParaIDs>().ListID == listID)
                {
                    fn_SetParament(player.fn_GetListPosID_MatchTop(listID),item);
                    return;
                }
            }
        }
    }
