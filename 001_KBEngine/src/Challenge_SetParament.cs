/*
 * Fills each row of the 1v1 challenge list with the challenger's details, jackpot, entrance cost
 * and slogan. It also sets the challenge button from the entry's online flag, owner,
 * startChallenge and status. The row's Button_ParaIDs gets the challenger DBID, list id and an
 * action code, which click handlers read. fn_UpdateItem refills just the row holding a given list
 * id. Setup is started from OneVsOneMain.fn_Init, not from Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using KBEngine;
using LitJson;
using Avatar = KBEngine.Avatar;
using GameObject = UnityEngine.GameObject;

public class Challenge_SetParament : CopyItem.Root_SetParament
{

    public static Challenge_SetParament self;

    void Awake()
    {

    }

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;
        return UI.inst.player().ChallengeList_ID;
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos) return;

        Avatar p = UI.inst.player();
        if (CurItem == null) CurItem = fn_GetItemRect(i);
        // Looks up the entry by the row's "id" key in ChallengeList_Info.
        int index = DictList[i]["id"];
        Avatar.OneVsOneInfo List_Info = p.ChallengeList_Info[index];
        Transform LeftPlayer = CurItem.Find("1P");
        fn_SetPlayerShow(LeftPlayer, List_Info, true);

        GameObject RightPlayer = CurItem.Find("2P").gameObject;
        GameObject WaiterOppTime = CurItem.Find("Text_WaitOpp").gameObject;

        Text Text_Slogan = WaiterOppTime.transform.Find("Text_Slogan").GetComponent<Text>();
        CurItem.Find("Image_Center/Text_Jackpot").GetComponent<Text>().text = List_Info.jackpot.ToString();
        CurItem.Find("Image_Center/Button_Clg/Text_Entrance").GetComponent<Text>().text = List_Info.entranceCost.ToString();
        Text_Slogan.text = List_Info.Slogan;
        int status = List_Info.status;
        int OnlineStatus = List_Info.isonline;
        int startChallenge = List_Info.startChallenge;
        // eID is reset to 0 on every fill, so a reused row does not keep an old action; it becomes
        // 1 when the entry can be challenged and 2 when it can be watched.
        Button_ParaIDs Button_Para = CurItem.GetComponent<Button_ParaIDs>();
        Button_Para.pID = List_Info.DBID_1P;
        Button_Para.ListID = index;
        Button_Para.eID = 0;

        if (OnlineStatus == 1)
        {
            // The player's own challenge hides the button and shows the waiting text.
            if (List_Info.DBID_1P == p.GetAvatarDBID())
            {
                fn_SetChallengeButtonStatus(CurItem, false, "NONE", -1);
                WaiterOppTime.SetActive(true);
                RightPlayer.SetActive(false);
            }
            else
            {
                // A challenge already in progress shows as busy, whatever the status value is.
                if (startChallenge == 1)
                {
                    fn_SetChallengeButtonStatus(CurItem, false, "IDS_STATUS_Busy", 2);
                    WaiterOppTime.SetActive(false);
                    RightPlayer.SetActive(false);
                }
                else if (status == 1)
                {
                    fn_SetChallengeButtonStatus(CurItem, true, "IDS_STATUS_Challenger", 0);
                    Button_Para.eID = 1;

                    WaiterOppTime.SetActive(true);
                    RightPlayer.SetActive(false);
                }
                else if (status == 2)
                {
                    fn_SetChallengeButtonStatus(CurItem, true, "IDS_TAGNAME_WatchBattle", 1);
                    Button_Para.eID = 2;

                    RightPlayer.SetActive(true);
                    WaiterOppTime.SetActive(false);

                    fn_SetPlayerShow(RightPlayer.transform, List_Info, false);
                }
                else if (status == 3)
                {
                    fn_SetChallengeButtonStatus(CurItem, false, "IDS_STATUS_Busy", 2);

                    WaiterOppTime.SetActive(false);
                    RightPlayer.SetActive(false);

                    fn_SetPlayerShow(RightPlayer.transform, List_Info, false);
                }
                else
                {
                    WaiterOppTime.SetActive(false);

                    fn_SetPlayerShow(RightPlayer.transform, List_Info, false);
                }
            }

        }
        else
        {
            // Offline entries are never clickable: status 2 or 3 show busy, the rest show offline,
            // and both cases hide the waiting text and 2P.
            if (status == 2 || status == 3)
            {
                fn_SetChallengeButtonStatus(CurItem, false, "IDS_STATUS_Busy", 2);
                
                fn_SetPlayerShow(RightPlayer.transform, List_Info, false);
            }
            else
            {
                fn_SetChallengeButtonStatus(CurItem, false, "IDS_STATUS_Offline", 2);
            }

            WaiterOppTime.SetActive(false);
            RightPlayer.SetActive(false);
        }
    }

    /// <summary>
    /// sprID 0 means a challenge can be issued; any other value centres the label and hides the
    /// cost.
    /// </summary>
    private void fn_SetChallengeButtonStatus(RectTransform CurItem, bool onOff, string contentKey, int sprID)
    {
        Image Button = CurItem.Find("Image_Center/Button_Clg").GetComponent<Image>();
        Text Text_Content = Button.transform.Find("Text").GetComponent<Text>();

        Text_Content.text = Localization.Get(contentKey);
        RectTransform Text_rect = Text_Content.GetComponent<RectTransform>();

        GameObject Text_Entrance = Button.transform.Find("Text_Entrance").gameObject;

        // For sprID 0 the label moves 34 units left and narrows to 54 to make room for the
        // entrance cost; otherwise it is centred at width 110.
        bool OnLt = sprID == 0;
        Text_rect.anchoredPosition = new Vector2(OnLt ? -34 : 0, 0);
        Text_rect.sizeDelta = new Vector2(OnLt ? 54 : 110, Text_rect.sizeDelta.y);
        Text_Entrance.SetActive(OnLt);

        CurItem.GetComponent<Image>().sprite = OneVsOneMain.self.BottomListSprites[OnLt ? 0 : 1];

        // sprID -1 hides the button only after the label and row background are set.
        if (sprID == -1)
        {
            Button.gameObject.SetActive(false);
            return;
        }

        Button.gameObject.SetActive(true);
        // sprID indexes ButtonSprites, and onOff sets raycastTarget, so a busy button stays
        // visible but ignores clicks.
        Button.sprite = OneVsOneMain.self.ButtonSprites[sprID];
        Button.raycastTarget = onOff;
    }

    /// <summary>
    /// Shows the 2P group filled with the second player's data and hides the waiting text.
    /// </summary>
    private void fn_Set2PShow(RectTransform CurItem, Avatar.OneVsOneInfo List_Info)
    {
        GameObject RightPlayer = CurItem.Find("2P").gameObject;
        GameObject WaiterOppTime = CurItem.Find("Text_WaitOpp").gameObject;
        WaiterOppTime.SetActive(false);

        RightPlayer.SetActive(true);
        fn_SetPlayerShow(RightPlayer.transform, List_Info, false);
    }

    /// <summary>
    /// P1_P2 true reads the 1P fields and false the 2P fields.
    /// </summary>
    private void fn_SetPlayerShow(Transform playerGroup, Avatar.OneVsOneInfo List_Info, bool P1_P2)
    {
        playerGroup.Find("Icon_DivisionBottom/Text_Division").GetComponent<Text>().text =
            (P1_P2 ? List_Info.Division_1P : List_Info.Division_2P).ToString();
        playerGroup.Find("Text_PlayerName").GetComponent<Text>().text = P1_P2 ? List_Info.Name_1P : List_Info.Name_2P;
        playerGroup.Find("Panel_Gains/Icon_Win/Text_WinCount").GetComponent<Text>().text =
            (P1_P2 ? List_Info.WinCount_1P : List_Info.WinCount_2P).ToString();
        playerGroup.Find("Panel_Gains/Icon_Lose/Text_LoseCount").GetComponent<Text>().text =
            (P1_P2 ? List_Info.LoseCount_1P : List_Info.LoseCount_2P).ToString();
    }


    /// <summary>
    /// Counts the row objects under the scroll parent.
    /// </summary>
    public int fn_GetItemCount()
    {
        return Scrooll_ItemParent.childCount;
    }

    /// <summary>
    /// Finds the first row whose ListID matches, converts the list id to a position with
    /// fn_GetListPosID_1V1 and refills that row; does nothing when no row matches.
    /// </summary>
    public void fn_UpdateItem(int listID)
    {
        Avatar p = UI.inst.player();
        foreach (RectTransform rect in Scrooll_ItemParent)
        {
            if (rect.GetComponent<Button_ParaIDs>().ListID == listID)
            {
                fn_SetParament(p.fn_GetListPosID_1V1(listID), rect);
                return;
            }
        }
    }

}
