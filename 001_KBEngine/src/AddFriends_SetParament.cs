/*
 * Fills the rows of the friend-request list from the player avatar. fn_Init_GetListData points the
 * list at ReqAddList_ID, whose entries carry an "id" key into ReqAddList_Info. fn_SetParament
 * draws one row from that info, and fn_UpdateItem finds an already drawn row by its stored ListID
 * and redraws just that row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AddFriends_SetParament : CopyItem.Root_SetParament {
    public static AddFriends_SetParament self;

    void Start() {
        
    }

    public override List<Dictionary<string, int>> fn_Init_GetListData() {
        KBEngine.Avatar avatar = UI.inst.player();
        self = this;
        return avatar.ReqAddList_ID;
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null) {
        if (i < CurStartPos)
            return;



        KBEngine.Avatar avatar = UI.inst.player();

        if (CurItem == null)
            CurItem = fn_GetItemRect(i);

        // The list entry holds only the id. Flag, name and player id all come from ReqAddList_Info
        // under that id. ListID is kept on the button so that fn_UpdateItem can find the row
        // again.
        int listID = DictList[i]["id"];
        CurItem.Find("Flag_Country").GetComponent<Image>().sprite = GeneralResources.self.FlagSprites[avatar.ReqAddList_Info[listID].country];
        CurItem.Find("Text_Content").GetComponent<Text>().text = Localization.Get("IDS_Friend_Request").Replace("xxx", avatar.ReqAddList_Info[listID].name);
        CurItem.GetComponent<Button_ParaIDs>().pID = avatar.ReqAddList_Info[listID].pID;
        CurItem.GetComponent<Button_ParaIDs>().ListID = listID;
    }


    public void fn_UpdateItem(int transListID) {
        KBEngine.Avatar avatar = UI.inst.player();
        foreach (RectTransform item in Scrooll_ItemParent) {
            if (item.GetComponent<Button_ParaIDs>().ListID == transListID)
            {
                fn_SetParament(avatar.fn_GetListPosID_ReqAddFriend(transListID), item);
                return;
            }
        }
    }



}
