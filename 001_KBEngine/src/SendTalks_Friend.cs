/*
 * Runs the friend chat window on top of SendTalks_Root. other_Init, reached through the base
 * fn_Init, sets up both lists, takes the input length limit from local configuration and sets the
 * red-dot icons. fn_OpenNewTalk switches to one friend, clears the shown lines, shows the stored
 * lines and asks the server for history. Sending, adding and replying all go through the player
 * Avatar, which holds the friend data. While enabled, the window listens to LocalizationManager to
 * refresh its texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using KBEngine;
using GameObject = UnityEngine.GameObject;

public class SendTalks_Friend : SendTalks_Root
{
    public static SendTalks_Friend self;

    [Header("TalksWindow")]
    public Friends_SetParament FriendList_Script;
    public Text Text_FrientNum;
    public Text TalkBarContent;
    public GameObject TalkTip;
    public InputField inputTalk;
	
    public Button sendButton;

    [Header("BreakWindow")]
    public GameObject BreakWindow;
    public Text BreakTip;

    [Header("ReqList")]
    public InputField inputAddName;
	public InputField inputAddDBID;
    public AddFriends_SetParament AddFriendList_Script;
    public GameObject Icon_ReqListCorn;
    public GameObject Icon_FrdButtonCorn;

    int MaxStringNum = 200;
    float curTime;


    public override void other_Init()
    {
        self = this;
        // Without JSonLoader nothing else is set up, since the length limit comes from its
        // configuration.
        if (JSonLoader.self == null) return;
        Avatar Self = UI.inst.player();
        fn_ActiveTalkInput(false);
        FriendList_Script.fn_SetInitParament();
        AddFriendList_Script.fn_SetInitParament();
        // The player's value replaces the inspector MaxTalkCount that the base uses when trimming
        // old lines.
        if (Self != null) MaxTalkCount = Self.MaxTalkCount;
        MaxStringNum = JSonLoader.self.GetLocalConfigure("MaxStringNum");
        inputTalk.characterLimit = MaxStringNum;

        if (Self != null)
        {
            bool hasUnReadReqFriend = Self.fn_HasUnclear_ReqFriend();
            fn_ShowReqCornIcon(hasUnReadReqFriend);
            // The friend button's dot shows for either unread requests or unread chats.
            fn_ShowFrdBtnCornIcon(hasUnReadReqFriend || Self.fn_HasUnclear_FriendTalk());
            fn_UpdateFriendNumShow();
        }
        OnLocalize();
    }
    public void fn_OpenBreakWindow(string pName)
    {
        BreakTip.text = Localization.Get("IDS_FRIEND_EnterBreak").Replace("xxx", pName);
        BreakWindow.SetActive(true);
    }

    public void fn_OpenNewTalk(UInt64 pID)
    {
        Avatar Self = UI.inst.player();
        // The order matters: the current talk ID is set before the old lines are cleared and the
        // stored ones shown, and the server request comes last.
        if (!inputTalk.interactable) fn_ActiveTalkInput(true);
        Self.fn_SetCurTalk(pID);
        fn_ClearAllTalk();
        fn_SetTalkBarText(Self.fn_GetFriendName(pID));
        Self.fn_ShowLocalTalk(pID);
        Self.reqGetPrivateChat(pID);
    }

    public void fn_ActiveTalkInput(bool Active)
    {
        inputTalk.interactable = Active;
        sendButton.interactable = Active;
        TalkTip.SetActive(!Active);
        if (!Active) fn_SetTalkBarText(Localization.Get("IDS_FRIEND_NotOpen"));
    }

    public void fn_SetTalkBarText(string content)
    {
        TalkBarContent.text = content;
    }

    public override void click_SendSelfTalk()
    {
        if (InputText.text == "") return;
        // Any text the filter changes blocks sending, and the filtered text stays in the box.
        if (!Check_FilterStr())
        {
            return;
        }
        Avatar Self = UI.inst.player();
        Self.sendPrivateChat(Self.curTalkID, InputText.text);
        InputText.text = "";
    }

    //过滤器
    bool Check_FilterStr()
    {
        string curStr = InputText.text;
        // fn_FilterStr's result overwrites the box, so the check compares it with the text saved
        // before filtering.
        InputText.text = DFACheck.self.fn_FilterStr(curStr, true);
        return curStr == InputText.text;
    }

    public void click_reqAddFriend_byName()
    {
        if (inputAddName.text.Trim() == "")
        {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_MustInputName"), 3);
            return;
        }
        Avatar Self = UI.inst.player();
        // A request by name passes 0 as the ID; a request by ID passes an empty name.
        Self.reqAddFriend(0, inputAddName.text);
        inputAddName.text = "";
    }
	
	public void click_reqAddFriend_byID()
    {
        if (inputAddDBID.text.Trim() == "")
        {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_MustInputName"), 3);
            return;
        }
        Avatar Self = UI.inst.player();
        // UInt64.Parse throws on text that is not a plain unsigned number.
        Self.reqAddFriend(UInt64.Parse(inputAddDBID.text), "");
        inputAddDBID.text = "";
    }

    public void fn_replyAddFriend(UInt64 pID, int Yes_No)
    {
        UI.inst.player().replyAddFriend(pID, Yes_No);
    }
	
	

    public void fn_ShowReqCornIcon(bool Show)
    {
        Icon_ReqListCorn.SetActive(Show);
    }

    public void fn_ShowFrdBtnCornIcon(bool Show)
    {
        Icon_FrdButtonCorn.SetActive(Show);
    }

    public void fn_NewTalkSoundTips()
    {
        // The sound plays at most once per 30 seconds. With curTime at 10 it stays silent at
        // Time.time 35, plays at 41, and curTime becomes 41.
        if (curTime == 0 || Time.time - curTime > 30)
        {
            Debug.Log("声响：" + curTime);
            MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Tips_Talks);
            curTime = Time.time;
        }
    }

    public void fn_UpdateFriendNumShow()
    {
        int[] FriendNum = UI.inst.player().fn_GetFriendNum();
        // Shown as "a/b" from the first two returned values, for example 12/50.
        Text_FrientNum.text = FriendNum[0].ToString() +"/"+ FriendNum[1].ToString();
    }

    public void OnLocalize()
    {
        inputAddName.transform.Find("Placeholder").GetComponent<Text>().text = Localization.Get("IDS_FRIEND_AddByName");
		inputAddDBID.transform.Find("Placeholder").GetComponent<Text>().text = Localization.Get("IDS_FRIEND_AddByDBID");
        // With no open chat the bar keeps the not-open text instead of a friend name.
        if (!inputTalk.interactable)
        {
            fn_SetTalkBarText(Localization.Get("IDS_FRIEND_NotOpen"));
            return;
        }

        Avatar Self = UI.inst.player();
        if (Self != null) fn_SetTalkBarText(Self.fn_GetFriendName(Self.curTalkID));
    }

    protected void OnEnable()
    {
        LocalizationManager.OnLocalize += OnLocalize;
        OnLocalize();
    }

    protected void OnDisable()
    {
        if (LocalizationManager.OnLocalize != null) LocalizationManager.OnLocalize -= OnLocalize;
    }	
}
