/*
 * Friend list adapter: the player's FriendList_ID becomes the list data, and fn_SetParament only
 * resolves the row for an index without writing anything into it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using KBEngine;

public class EncFriends_SetParament : CopyItem.Root_SetParament{
	public static EncFriends_SetParament self;

	public override List<Dictionary<string, int>> fn_Init_GetListData() {
		self = this;
		return UI.inst.player ().FriendList_ID;
	}

	public override void fn_SetParament(int i, RectTransform CurItem = null) {
		if (i < CurStartPos) 
			return; 
		if (CurItem == null) {
			CurItem = fn_GetItemRect (i);
		}
	}
}
