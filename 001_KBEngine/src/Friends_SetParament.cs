/*
 * Binds the player's friend list to a pooled scrolling list. fn_Init_GetListData hands over the
 * player's FriendList_ID entries. fn_SetParament fills each row from FriendList_Info, looked up by
 * that entry's "id". fn_UpdateItem refreshes just the visible row tied to one list ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using CopyItem;
using KBEngine;

public class Friends_SetParament : Root_SetParament{
	public static Friends_SetParament self;

	public Sprite StandardImg;
	public Sprite TalkImg;

	public override List<Dictionary<string, int>> fn_Init_GetListData()
	{
		self = this;
		return UI.inst.player().FriendList_ID;
	}
	public override void fn_SetParament(int i, RectTransform CurItem = null)
	{
		if (i < CurStartPos) return;
		Avatar Self = UI.inst.player();
		if (CurItem == null) CurItem = fn_GetItemRect(i); ;
		RectTransform FriendItem = CurItem.Find("F_Friend").GetComponent<RectTransform>();
		Text Text_Name = FriendItem.Find("Text_Name").GetComponent<Text>();
		
		int idInList = DictList[i]["id"];
		Text_Name.text = Self.FriendList_Info[idInList].name;
		CurItem.Find("Sprite_CornerIcon").gameObject.SetActive(Self.FriendList_Info[idInList].hasNewChat);
		
		Button_ParaIDs thisBtnPara = FriendItem.GetComponent<Button_ParaIDs>();
		thisBtnPara.pID = Self.FriendList_Info[idInList].pID;
		thisBtnPara.ListID = idInList;
		
		// Rows are reused, so the sprite is set both ways: the current chat partner gets TalkImg
		// and every other row goes back to StandardImg.
		if(thisBtnPara.pID == Self.curTalkID){
			FriendItem.GetComponent<Image>().sprite = TalkImg;
		}else{
			FriendItem.GetComponent<Image>().sprite = StandardImg;
		}
	}
	public void fn_UpdateItem(int listID){
		Avatar Self = UI.inst.player();
		foreach (RectTransform CurItem in Scrooll_ItemParent)
        {
			Button_ParaIDs thisBtnPara = CurItem.Find("F_Friend").GetComponent<Button_ParaIDs>();
			// Only the first visible row with this ListID is refilled; if no visible row matches,
			// nothing changes.
			if(thisBtnPara.ListID == listID){
				fn_SetParament(Self.fn_GetListPosID_Friend(listID), CurItem);
				return;
			}
		}
	}

}
