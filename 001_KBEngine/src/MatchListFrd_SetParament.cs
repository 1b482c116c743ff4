/*
 * Fills a scrolling list of friend ranking entries from the player's FriendRankList_ID and
 * FriendRankList_Info, and each row also shows a title looked up in the RankLevel table.
 * fn_Init_GetListData must run before fn_SetParament, because it sets self and loads the MatchJson
 * that fn_SetParament reads. fn_UpdateItem refills a single row found by its list ID.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using LitJson;
public class MatchListFrd_SetParament : CopyItem.Root_SetParament
    {
        public static MatchListFrd_SetParament self;
        JsonData MatchJson;
          public override List<Dictionary<string,int>> fn_Init_GetListData()
        {
            self = this;
            KBEngine.Avatar player = UI.inst.player();
            MatchJson = JSonLoader.self.RankLevel;
            return player.FriendRankList_ID;
        }
        public override void fn_SetParament(int i,RectTransform CurItem=null)
        {
            if (i < CurStartPos)return;
            KBEngine.Avatar player = UI.inst.player();
            if (CurItem == null) CurItem = fn_GetItemRect(i);
            int listID = DictList[i]["id"];
            KBEngine.Avatar.MatchListInfo Info = player.FriendRankList_Info[listID];
            Text Text_RankStr = CurItem.Find("Rank_Icon/Text_RankStr").GetComponent<Text>();
            Text Text_RankTitle = CurItem.Find("Rank_Icon/Text_RankTitle").GetComponent<Text>();
            // A rank that is present as a key picks its own entry. Any other rank falls back to
            // the entry keyed by the table's count; for example, with 20 entries an unknown rank
            // uses key "20".
            int findKey = MatchJson.Contains(Info.rank.ToString())? (Info.rank):(MatchJson.Count);
            UI.fn_SetTextKey(Text_RankStr.transform, MatchJson[findKey.ToString()]["title"].ToString());
            Text_RankTitle.text = player.fn_GetTitleNum_QY(Info.rank).ToString();

            CurItem.GetChild(2).GetChild(0).GetComponent<Text>().text = Info.name;
            CurItem.GetChild(3).GetComponent<Image>().sprite = ResScript.FlagSprites[Info.state];
            CurItem.GetChild(5).GetComponent<Text>().text = Info.point.ToString();
            CurItem.GetComponent<Button_ParaIDs>().pID = Info.pID;
            CurItem.GetComponent<Button_ParaIDs>().ListID = listID;
        }
        public void fn_UpdateItem(int listID)
        {
            KBEngine.Avatar player = UI.inst.player();
            // Only rows currently under Scrooll_ItemParent are searched, and the first match ends
            // the search. If no row carries the ID, nothing is refreshed.
            foreach (RectTransform item in Scrooll_ItemParent)
            {
                if (item.GetComponent<Button_ParaIDs>().ListID == listID)
                {
                    fn_SetParament(player.fn_GetListPosID_MatchFriend(listID),item);
                    return;
                }
            }
        }
    }
