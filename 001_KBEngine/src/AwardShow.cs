/*
 * Shows the player's queued match rewards one popup at a time. Start waits two seconds, then calls
 * fn_CheckOpenFrame, which takes the oldest entry from the player's MatchAwards list, removes it,
 * and fills either the copper frame or the item frame. The isOpen flag blocks a second popup while
 * one is showing. Click_CloseAndCheckNextAward clears that flag, hides the current frame and
 * checks again, so queued rewards appear in order until the list is empty.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;

public class AwardShow : MonoBehaviour {
    /// <summary>
    /// Assigned only in Start, so it stays null until this component has started.
    /// </summary>
    public static AwardShow self;

    public Transform Black_MatchAward_Copper;
    public Transform Black_MatchAward_Item;
    /// <summary>
    /// The frame that is showing now; Click_CloseAndCheckNextAward hides it, so it must be set by
    /// fn_CheckOpenFrame before the close button can be used.
    /// </summary>
    Transform CurFrame;

    bool isOpen = false;
	
	/// <summary>
	/// Runs as a coroutine, so the first reward check happens two seconds after start rather than
	/// at once.
	/// </summary>
	System.Collections.IEnumerator Start () 
    {
        self = this;
        yield return new WaitForSeconds(2);
        fn_CheckOpenFrame();
	}

    public void fn_CheckOpenFrame()
    {
        KBEngine.Avatar P = UI.inst.player();
        // Returns without change when there is no player, the queue is empty or a popup is already
        // open, so a showing reward is never replaced.
        if (P == null || P.MatchAwards.Count == 0 || isOpen) return;
        isOpen = true;
        if (MainSound.self && LevelUpQuestTips.self)
            MainSound.self.fn_PlayEffectSound(LevelUpQuestTips.self.Sound_LevelUp);

        // The oldest entry is removed before it is displayed, so the logged count is what remains:
        // with two queued rewards, the log shows 1.
        int[] MatchData = P.MatchAwards[0];
        P.MatchAwards.Remove(MatchData);

        int MatchMode = MatchData[0];
        int awardCopper = MatchData[1];
        Debug.Log("fn_CheckOpenFrame  AwardsCount：" + P.MatchAwards.Count  + "  isOpen:" + isOpen + "  matchMode:" + MatchMode);

        // Mode 2 uses the copper frame and shows only the amount; every other mode uses the item
        // frame.
        if (MatchMode == 2)
        {
            Black_MatchAward_Copper.gameObject.SetActive(true);
            CurFrame = Black_MatchAward_Copper;
            UI.fn_SetExtText(Black_MatchAward_Copper.Find("Frame/Bottom/ContentBoard/Text_Content"), Localization.Get("IDS_MATCH_AwardCopperContent"));
            Black_MatchAward_Copper.Find("Frame/Text_Copper").GetComponent<UnityEngine.UI.Text>().text = awardCopper.ToString();
        }
        else
        {
            // The item path reads indexes 2 and 3, index 4 for type 4, and index 5 for modes other
            // than 3, so entries must be long enough for their case.
            int awardTypeID = MatchData[2];
            Black_MatchAward_Item.gameObject.SetActive(true);
            CurFrame = Black_MatchAward_Item;
            Transform Contnet = Black_MatchAward_Item.Find("Frame/Bottom/ContentBoard/Text_Content");
            if (MatchMode == 3)
                UI.fn_SetExtText(Contnet, Localization.Get("IDS_MATCH_Award5WinContent"));
            else
            {
                // The title key gets the number appended: MatchData[5] = 2 gives
                // "IDS_MATCH_AWARD_Title2".
                string IDS_MATCH_AWARD_Title = "IDS_MATCH_AWARD_Title" + MatchData[5];
                // Mode 0 fills "xxx" with the week name; any other mode reaching here uses the
                // month name.
                string mapName = MatchMode == 0 ? "IDS_MATCH_WeekName" : "IDS_MATCH_MouthName";
                UI.fn_SetExtText(
                    Contnet, 
                    Localization.Get("IDS_MATCH_AwardItemContent")
                        .Replace("xxx", Localization.Get(mapName))
                        .Replace("yyy", Localization.Get(IDS_MATCH_AWARD_Title)));
            }

            RectTransform Image = Black_MatchAward_Item.Find("Frame/ImageIcon").GetComponent<RectTransform>();
            UnityEngine.UI.Text Name = Image.Find("Text_Name").GetComponent<UnityEngine.UI.Text>();
            Image.gameObject.SetActive(true);

            string resName = "";
            int curResID = MatchData[3];
            // Type 1 is gold, 5 is copper, 2 and 3 are equipment and 4 is poetry; any other type
            // keeps the previous sprite and shows an empty name.
            if (awardTypeID == 1)
            {
                Image.GetComponent<UnityEngine.UI.Image>().sprite = GeneralResources.self.IconGold;
                Image.sizeDelta = new Vector2(46, 46);
                resName = Localization.Get("IDS_RESNAME_Gold");
            }
            else if (awardTypeID == 5)
            {
                Debug.Log("awardTypeID:"+awardTypeID);
                Image.GetComponent<UnityEngine.UI.Image>().sprite = GeneralResources.self.IconCopper;
                Image.sizeDelta = new Vector2(46, 46);
                resName = Localization.Get("IDS_MATCH_AwardCopper");
            }
            else if (awardTypeID == 2 || awardTypeID == 3)
            {
                Debug.Log("awardTypeID:" + awardTypeID);
                // Resource ids are 1-based: id 1 selects EquipIcon[0].
                Image.GetComponent<UnityEngine.UI.Image>().sprite = GeneralResources.self.EquipIcon[curResID - 1];
                resName = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, curResID, "equipName").ToString());
                Image.sizeDelta = new Vector2(120, 120);
            }
            else if (awardTypeID == 4)
            {
                int lv = MatchData[4];
                // Levels are 1-based too: level 1 selects PoetryIcon[0].
                Image.GetComponent<UnityEngine.UI.Image>().sprite = GeneralResources.self.PoetryIcon[lv - 1];
                Image.sizeDelta = new Vector2(120, 120);
                resName = UI_ShowMode.self.fn_GetPoetryTypeKeyName(curResID, lv);
            }

            Debug.Log("奖励：" + resName + " X " + awardCopper);
            // The label reads "name X amount", with the amount taken from MatchData[1].
            Name.text = resName + " X " + awardCopper;
        }
    }
    /// <summary>
    /// Close handler; it reopens the popup at once if more rewards are queued.
    /// </summary>
    public void Click_CloseAndCheckNextAward()
    {
        isOpen = false;
        CurFrame.gameObject.SetActive(false);
        fn_CheckOpenFrame();
    }
}
