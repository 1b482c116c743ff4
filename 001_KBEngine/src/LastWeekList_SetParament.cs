/*
 * Fills a scrolling list with last-ranking entries. fn_Init_GetListData returns the player's
 * LastRankList_ID to the CopyItem.Root_SetParament base and stores this instance in self.
 * fn_SetParament then writes one row from LastRankList_Info, and Awake starts the base
 * initialisation.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using LitJson;
public class LastWeekList_SetParament : CopyItem.Root_SetParament
    {
        public static LastWeekList_SetParament self;
        JsonData MatchJson;
        void Awake()
        {
            fn_SetInitParament();
        }
        public override List<Dictionary<string,int>> fn_Init_GetListData()
        {
            self = this;
            KBEngine.Avatar player = UI.inst.player();
            MatchJson = JSonLoader.self.RankLevel;
            return player.LastRankList_ID;
        }
        public override void fn_SetParament(int i,RectTransform CurItem=null)
        {
            if (i < CurStartPos)return;
            KBEngine.Avatar player = UI.inst.player();
            if (CurItem == null) CurItem = fn_GetItemRect(i);
            int listID = DictList[i]["id"];
            KBEngine.Avatar.MatchListInfo Info = player.LastRankList_Info[listID];
              // The rank title shows the list ID itself rather than the row position i, so the ID
              // taken from DictList[i] is also the number the row displays.
              CurItem.Find("Rank_Icon/Text_RankTitle").GetComponent<Text>().text = listID.ToString();

            CurItem.GetChild(2).GetChild(0).GetComponent<Text>().text = Info.name;
            CurItem.GetChild(3).GetComponent<Image>().sprite = ResScript.FlagSprites[Info.state];
            CurItem.GetChild(5).GetComponent<Text>().text = Info.point.ToString();
            // pID and ListID are kept on the row's Button_ParaIDs, so the row carries the identity
            // of the entry it shows.
            CurItem.GetComponent<Button_ParaIDs>().pID = Info.pID;
            CurItem.GetComponent<Button_ParaIDs>().ListID = listID;
        }
    }
