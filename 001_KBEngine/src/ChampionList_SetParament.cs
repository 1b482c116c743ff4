/*
 * Fills the rows of a scrolling list from the player's MonthChampionList_ID and
 * MonthChampionList_Info through the CopyItem.Root_SetParament base. Awake starts the base
 * initialisation, and fn_Init_GetListData returns the ID list and records this instance in self.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using LitJson;
public class ChampionList_SetParament : CopyItem.Root_SetParament
    {
        public static ChampionList_SetParament self;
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
            return player.MonthChampionList_ID;
        }
        public override void fn_SetParament(int i,RectTransform CurItem=null)
        {
            // Positions below CurStartPos are left untouched. Otherwise DictList[i]["id"] selects
            // the info entry, and the row's children are filled by index: child 2/0 gets the name,
            // 3 the flag by state, 5 the points and 6 the times.
            if (i < CurStartPos)return;
            KBEngine.Avatar player = UI.inst.player();
            if (CurItem == null) CurItem = fn_GetItemRect(i);
            int listID = DictList[i]["id"];
            KBEngine.Avatar.MatchListInfo Info = player.MonthChampionList_Info[listID];

            CurItem.GetChild(2).GetChild(0).GetComponent<Text>().text = Info.name;
            CurItem.GetChild(3).GetComponent<Image>().sprite = ResScript.FlagSprites[Info.state];
            CurItem.GetChild(5).GetComponent<Text>().text = Info.point.ToString();
            CurItem.GetChild(6).GetComponent<Text>().text = Info.times;
            CurItem.GetComponent<Button_ParaIDs>().pID = Info.pID;
            CurItem.GetComponent<Button_ParaIDs>().ListID = listID;
        }
    }
