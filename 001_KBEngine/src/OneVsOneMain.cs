/*
 * Controls the 1v1 challenge screen. fn_Init caches panel references and must run before Start,
 * which reads them to show the player's stats and opens the challenge tab. Switching tabs requests
 * fresh list or ranking data, throttled separately per tab. Create, request, accept, reject and
 * cancel actions send player requests and drive one dialog, EnterPanel, whose buttons depend on
 * meOppState. Custom slogans live in PlayerPrefs slots whose count matches the Slogans toggles,
 * with slot 0 as the default.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using KBEngine;
using LitJson;
using Avatar = KBEngine.Avatar;
using GameObject = UnityEngine.GameObject;

public class OneVsOneMain : MonoBehaviour
{

    public static OneVsOneMain self;

    /// <summary>
    /// Index 0 is used for rows that can be challenged, index 1 for all others (see
    /// Challenge_SetParament).
    /// </summary>
    public Sprite[] BottomListSprites = new Sprite[2];
    public Sprite[] ButtonSprites = new Sprite[3];

    public GameObject Button_Create;
    public GameObject Button_Cancel;
    public Transform Main1V1Panel;
    public Transform EnterPanel;

    public GameObject ClgListPanel;
    public GameObject RankListPanel;
    public Image Lab_Clg;
    public Image Lab_Rnk;
    int CurList = 0;

    Text Text_WinCount;
    Text Text_LoseCount;
    Text Text_Division;
    Text Text_Rata;
    Transform Group_Rata;
    /// <summary>
    /// Mode of the last opened dialog: 1 while waiting on the player's own request, 0 for an
    /// incoming challenge, 2 for a notice; -1 until a dialog opens.
    /// </summary>
    public int meOppState = -1;
    float FreezenTime = 2f;
    /// <summary>
    /// Starting at -10 lets the first tab switch request data at once, since Time.time + 10 is
    /// already at least 2.
    /// </summary>
    float BackTime_1V1 = -10f;
    float BackTime_Rnk = -10f;

    Button btnOk;
    Button btnNot;
    Button btnCancel;
    Button btnClose;
    Text txtFrame;

    public GameObject Black_OpenCreate1V1;
    public RectTransform SloganTextRefRect;
    Transform Slogans;
    InputField InputField_Slogan;

    /// <summary>
    /// Time the length-limit tip was last shown; used to limit it to one every five seconds.
    /// </summary>
    float TipsLimitTime = 0;


    /// <summary>
    /// Sets self and caches the text and button references that Start and the dialog methods use.
    /// </summary>
    public void fn_Init()
    {
        self = this;
        btnOk = EnterPanel.Find("Frame/Bottom_Red/Button_Ok").GetComponent<Button>();
        btnNot = EnterPanel.Find("Frame/Bottom_Red/Button_Not").GetComponent<Button>();
        btnCancel = EnterPanel.Find("Frame/Bottom_Red/Button_Cancel").GetComponent<Button>();
        btnClose = EnterPanel.Find("Frame/Bottom_Red/Button_Close").GetComponent<Button>();
        txtFrame = EnterPanel.Find("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>();

        Text_WinCount = Main1V1Panel.Find("Plane_Main/Icon_Win/Text_WinCount").GetComponent<Text>();
        Text_LoseCount = Main1V1Panel.Find("Plane_Main/Icon_Lose/Text_LoseCount").GetComponent<Text>();
        Text_Division = Main1V1Panel.Find("Plane_Division/Text_Division").GetComponent<Text>();

        Group_Rata = Main1V1Panel.Find("Plane_Division/Group_Rata");
        Text_Rata = Group_Rata.Find("Text_Rata").GetComponent<Text>();

        Slogans = Black_OpenCreate1V1.transform.Find("Frame/BottomFrame/Slogans");
        InputField_Slogan = Black_OpenCreate1V1.transform.Find("Frame/BottomFrame/InputField_Slogan").GetComponent<InputField>();

        // Starts the challenge list's setup here, since its own Awake does nothing.
        ClgListPanel.transform.Find("List_Scrooll").GetComponent<Challenge_SetParament>().fn_SetInitParament();
    }

    void Start()
    {
        fn_RefurbishMainInfo();
        Click_SwitchList(1);
    }

    public void Click_SwitchList(int id)
    {
        CurList = id;
        if(id == 1)
        {
            Lab_Clg.sprite = MatchScript.self.LabSprites[0];
            Lab_Rnk.sprite = MatchScript.self.LabSprites[1];
            ClgListPanel.SetActive(true);
            RankListPanel.SetActive(false);

            // Requests are throttled per tab: a switch 1.5 after the last request reuses the shown
            // data, while one 2 or more after it requests again.
            if (Time.time - BackTime_1V1 >= FreezenTime)
            {
                Debug.Log("更新列表显示： 挑战者:");
                UI.inst.player().reqOpenChallengeDataList();
                BackTime_1V1 = Time.time;
            }
        }
        else if( id == 2 )
        {
            Lab_Clg.sprite = MatchScript.self.LabSprites[1];
            Lab_Rnk.sprite = MatchScript.self.LabSprites[0];
            ClgListPanel.SetActive(false);
            RankListPanel.SetActive(true);

            if ( RankListPanel.activeSelf && Time.time - BackTime_Rnk >= FreezenTime)
            {
                Debug.Log("更新列表显示： 今日排名");
                Avatar P = UI.inst.player();
                // Only the ranking path checks for a missing player.
                if( P != null )
                {
                    P.reqGetChallengeRankingData();
                }
                BackTime_Rnk = Time.time;
            }
        }
    }

    public void fn_Open1V1()
    {
        UI.inst.player().reqOpenChallengeDataList();
    }
    public void fn_Close1V1()
    {
        UI.inst.player().reqCloseChallengeDataList();
    }

    public void fn_RefurbishMainInfo()
    {
        Avatar p = UI.inst.player();
        // Each property is unboxed to one exact type, so a value stored as another type throws
        // InvalidCastException.
        uint OnlineAccTime = (uint)p.getDefinedProperty("challengeOnlineAccTime");
        uint ChallengeCount = (uint)p.getDefinedProperty("challengeFightCount");
        int Division = (int)p.getDefinedProperty("challengeDivision");
        int WinCount = (int)p.getDefinedProperty("challengeWinCount");
        int LoseCount = (int)p.getDefinedProperty("challengeLoseCount");
        int scoreRatio = (int)p.getDefinedProperty("scoreRatio");

        Text_WinCount.text = WinCount.ToString();
        Text_LoseCount.text = LoseCount.ToString();
        Text_Division.text = Division.ToString();

        // The first scoreRatio of five markers are shown, and the rate is 50 + 10 × ratio: a ratio
        // of 3 shows three markers and "80%".
        for (int i = 0; i < 5; i++) Group_Rata.GetChild(i).gameObject.SetActive(i < scoreRatio);
        Text_Rata.text = ((50 + scoreRatio * 10)).ToString() + "%";

        // Cancel replaces Create when the player's own challenge is in the list.
        bool OnCancel = p.fn_Find1V1ChallengeData_ByDBID(p.GetAvatarDBID()) == null;
        Button_Create.SetActive(OnCancel);
        Button_Cancel.SetActive(!OnCancel);

        if(!OnCancel)
        {
            // The cancel cost shows "0" once challengeOnlineAccTime exceeds 300 or at least one
            // fight has happened, and "-10" otherwise.
            Button_Cancel.transform.Find("Text_Num").GetComponent<Text>().text = (OnlineAccTime > 300 || ChallengeCount > 0) ? "0" : "-10";
        }
    }

    // 挑战者界面
    public void Click_CreateChallenge_Frame()
    {
        // The cost is parsed from the Create button's label, and int.Parse throws if that text is
        // not a number.
        int Copper = int.Parse(Button_Create.transform.Find("Text_Num").GetComponent<Text>().text);
        if (UI.inst.player().Copper >= Copper)
        {
            Black_OpenCreate1V1.SetActive(true);
            fn_ResetSloganSelect();
        }
        else RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoCopper"));
    }

    // 确定创建
    public void Click_CreateChallenge()
    {
        
        // Copper is checked again on confirm before the slogan is validated.
        int Copper = int.Parse(Button_Create.transform.Find("Text_Num").GetComponent<Text>().text);
        if (UI.inst.player().Copper >= Copper)
        {
            fn_CheckSetSlogan();
        }
        else RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoCopper"));
    }

    public void Click_RemovelChallenge()
    {
        UI.inst.player().reqRemoveChallenge();
    }

    public void Check_CancelSelfChallengeList()
    {
        int removeCode = UI.inst.player().fn_GetAndResetRemoveCode();
        Debug.Log("Check_CancelSelfChallengeList  removeCode:" + removeCode);

        // Code 1 shows the no-copper message and any other positive code the offline one; 0 or
        // below shows nothing.
        if (removeCode > 0)
        {
            string contentID = removeCode == 1 ? "IDS_1VS1_NoCopperCancel" : "IDS_1VS1_OfflineCancel";
            OpenFrame(2, Localization.Get(contentID));
        }
    }

    // 发起挑战
    public void fn_ReqChallenge(UInt64 dbid)
    {
        Debug.Log("name:" + name + "  dbid:" + dbid);

        Avatar player = UI.inst.player();
        Avatar.OneVsOneInfo data = player.fn_Find1V1ChallengeData_ByDBID(dbid);
        // With no list entry for this DBID, nothing is sent and no dialog opens.
        if (data == null)
        {
            Debug.Log("找不到挑战列表数据");
            return;
        }

        player.reqChallenge(data.DBID_1P, data.Name_1P);

        // Opens the waiting dialog (mode 1) with the challenger's name replacing "xxx".
        OpenFrame(1, Localization.Get("IDS_FRIEND_WaitChallenge").Replace("xxx", data.Name_1P));
    }

    // 接受挑战
    public void Click_AcceptChallenge()
    {
        Debug.Log("Resp接受");
        Avatar player = UI.inst.player();
        if (player != null)
        {
            // Sends accept (1); the dialog is not closed here.
            player.reqReplyChallenge(1);
        }
    }

    // 拒绝挑战
    public void Click_ReqNot()
    {
        Debug.Log("ReqNot拒绝");
        CloseFrame();

        Avatar player = UI.inst.player();
        if (player != null)
        {
            player.reqReplyChallenge(0);
            // After rejecting, the player checks whether another dialog is queued.
            player.fn_CheckNextOpenFrame_1V1();
        }
    }

    // 取消挑战
    public void Click_ReqCancel()
    {
        Debug.Log("ReqCancel");
        CloseFrame();

        Avatar player = UI.inst.player();
        if (player != null)
        {
            player.reqCancelChallenge();
            CloseFrame();
            player.fn_CheckNextOpenFrame_1V1();
        }
    }
    public void Click_OkAndClose()
    {
        CloseFrame();
        UI.inst.player().fn_CheckNextOpenFrame_1V1();
    }

    public void fn_CheckGoBackReqCancel()
    {
        Avatar player = UI.inst.player();
        // Cancels only when leaving while the player's own request is pending.
        if (meOppState == 1 && player != null)
        {
            player.reqCancelChallenge();
        }
    }

    /// <summary>
    /// Modes 0 and 2 play the tips sound and mode 1 does not; any other value keeps the buttons as
    /// they were but still sets the text and shows the panel.
    /// </summary>
    public void OpenFrame(int meOpp, string content = "")
    {
        Debug.Log("OpenFrame:" + meOpp);
        meOppState = meOpp;

        if (meOpp == 1)
        {
            btnOk.gameObject.SetActive(false);
            btnNot.gameObject.SetActive(false);
            btnClose.gameObject.SetActive(false);
            btnCancel.gameObject.SetActive(true);
        }
        else if (meOpp == 0)
        {
            MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Tips);
            btnOk.gameObject.SetActive(true);
            btnNot.gameObject.SetActive(true);
            btnClose.gameObject.SetActive(false);
            btnCancel.gameObject.SetActive(false);
        }
        else if (meOpp == 2)
        {
            MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Tips);
            btnOk.gameObject.SetActive(false);
            btnNot.gameObject.SetActive(false);
            btnClose.gameObject.SetActive(true);
            btnCancel.gameObject.SetActive(false);
        }

        txtFrame.text = content;
        EnterPanel.gameObject.SetActive(true);
    }

    public void CloseFrame()
    {
        Debug.Log("关闭挑战者窗口");
        EnterPanel.gameObject.SetActive(false);
    }

    public bool isOpen()
    {
        return EnterPanel.gameObject.activeSelf;
    }

    #region 创建自定义挑战 宣言言

    int fn_Get1V1SloganID()
    {
        // PlayerPrefs.GetInt returns 0 when the key is absent, so the default slogan slot is
        // selected.
        return PlayerPrefs.GetInt("1V1SloganID");
    }
    void fn_Set1V1SloganID(int value)
    {
        PlayerPrefs.SetInt("1V1SloganID", value);
    }
    string fn_Get1V1SloganStr(int id)
    {
        return PlayerPrefs.GetString("1V1Slogan_"+ id);
    }
    void fn_Set1V1SloganStr(int id, string value)
    {
        PlayerPrefs.SetString("1V1Slogan_" + id, value);
    }
    
    // 界面打开时重置Slogan选择
    void fn_ResetSloganSelect()
    {
        // The stored slot's toggle is turned on and its text loaded; slot 0 is always shown with
        // its own label, and other slots appear only when they hold text.
        int i = fn_Get1V1SloganID();
        Slogans.GetChild(i).GetComponent<Toggle>().isOn = true;
        InputField_Slogan.text = fn_Get1V1SloganStr(i);
        for (int k = 0; k < Slogans.childCount; k++)
        {
            string slogan = fn_Get1V1SloganStr(k);
            if (k == 0)
            {
                Slogans.GetChild(k).gameObject.SetActive(true);
            }
            else if (!slogan.Equals(""))
            {
                Slogans.GetChild(k).Find("Label").GetComponent<Text>().text = slogan;
                Slogans.GetChild(k).gameObject.SetActive(true);
            }
            else
            {
                Slogans.GetChild(k).gameObject.SetActive(false);
            }
        }
    }

    // 点击Slogan时更新输入框
    public void Click_SelectSlogans(int sloganId)
    {
        // The input text changes only when the toggle turns on, but the selected id is stored
        // either way.
        if (Slogans.GetChild(sloganId).GetComponent<Toggle>().isOn)
        {
            InputField_Slogan.text = fn_Get1V1SloganStr(sloganId);
        }
        fn_Set1V1SloganID(sloganId);
    }

    //设置当前选中的Slogan的内容
    void fn_SetCurSlogan_Enter()
    {
        // Empty input selects slot 0; text already stored is reselected; otherwise it goes into
        // the first empty slot from 1.
        string str = InputField_Slogan.text.Trim();
        if (str.Equals(""))
        {
            fn_Set1V1SloganID(0);
            return;
        }
        for (int i = 1; i < Slogans.childCount; i++)
        {
            if (fn_Get1V1SloganStr(i) == str)
            {
                fn_Set1V1SloganID(i);
                return;
            }
        }
        for (int i = 1; i < Slogans.childCount; i++)
        {
            if (fn_Get1V1SloganStr(i).Equals(""))
            {
                fn_Set1V1SloganID(i);
                fn_Set1V1SloganStr(i, str);
                return;
            }
        }
        // When every slot is full, slots shift down and slot 1's text is dropped: with slots A, B,
        // C, entering D leaves B, C, D with slot 3 selected.
        for (int i = 1; i < Slogans.childCount - 1; i++)
        {
            fn_Set1V1SloganStr(i, fn_Get1V1SloganStr(i + 1));
        }
        int lastID = Slogans.childCount - 1;
        fn_Set1V1SloganID(lastID);
        fn_Set1V1SloganStr(lastID, str);
    }

    //输入框限制字符数量
    public void InputField_LimitNum(bool isTipsEnd)
    {
        // The text is measured in a reference Text with the same rect; while its preferred height
        // is too tall, one character is cut per call.
        Text TextObj = SloganTextRefRect.GetComponent<Text>();
        TextObj.text = InputField_Slogan.text;
        if (TextObj.preferredHeight > SloganTextRefRect.rect.height)
        {
            string str = InputField_Slogan.text;
            if (str != "")
            {
                TextObj.text = InputField_Slogan.text = InputField_Slogan.textComponent.text = str.Substring(0, str.Length - 1);
                if (isTipsEnd && Time.time - TipsLimitTime > 5)
                { 
                    TipsLimitTime = Time.time;
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_SETTINGS_StrLimit"), 3);
                }
            }
        }
    }

    //检测名称是否符合规定
    void fn_CheckSetSlogan()
    {
        string str = InputField_Slogan.text;
        string filtered = DFACheck.self.fn_FilterStr(str);
        // Only text the filter leaves unchanged is saved, sent and closes the dialog; otherwise
        // the filtered form is shown in place of "xxx".
        if (filtered == str)
        {
            // The slogan is saved before the request so the next opening preselects it.
            fn_SetCurSlogan_Enter();
            UI.inst.player().reqNewChallenge(filtered);
            Black_OpenCreate1V1.SetActive(false);
        }
        else
        {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_Invalid").Replace("xxx", filtered), 3);
        }
    }

    #endregion

}
