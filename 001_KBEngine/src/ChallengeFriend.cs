/*
 * Drives a challenge prompt panel. fn_Init must run first: it finds the four buttons and the text
 * under EnterPanel and wires their clicks. OpenFrame picks which buttons show by mode, replaces
 * every "xxx" in the content with the name, and shows the panel. Accept and refuse send a reply of
 * 1 or 0 through the player's reqReplyFreeChallenge. Refuse, close and cancel hide the panel, and
 * refuse and close then ask the player for the next queued prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using KBEngine;

public class ChallengeFriend : MonoBehaviour
{
    public static ChallengeFriend self;

    public Transform EnterPanel;
    Button btnOk;
    Button btnNot;
    Button btnCancel;
    Button btnClose;
    Text txtFrame;     //显示邀请的文本

    void Start()
    {
    }

    //界面初始化
    public void fn_Init()
    {

        // Set here rather than in Start, so self stays null until fn_Init runs.
        self = this;
        btnOk = EnterPanel.Find("Frame/Bottom_Red/Button_Ok").GetComponent<Button>();
        btnNot = EnterPanel.Find("Frame/Bottom_Red/Button_Not").GetComponent<Button>();
        btnCancel = EnterPanel.Find("Frame/Bottom_Red/Button_Cancel").GetComponent<Button>();
        btnClose = EnterPanel.Find("Frame/Bottom_Red/Button_Close").GetComponent<Button>();
        txtFrame = EnterPanel.Find("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>();

        btnOk.onClick.AddListener(ClickRespChallenge);
        btnNot.onClick.AddListener(ClickReqNot);
        btnCancel.onClick.AddListener(ClickReqCancel);
        btnClose.onClick.AddListener(ClickClose);

    }

    //应答挑战
    void ClickRespChallenge()
    {
        Debug.Log("接受");
        Avatar player = UI.inst.player();
        if (player != null)
        {
            //调用服务器响应接口
            player.reqReplyFreeChallenge( 1);

        }
    }

    //拒绝挑战
    void ClickReqNot()
    {
        Debug.Log("拒绝");
        CloseFrame();

        Avatar player = UI.inst.player();
        if (player != null)
        {

            //调用服务器响应接口
            player.reqReplyFreeChallenge( 0);
            // The next queued prompt is asked for only after this panel has been hidden above.
            player.fn_CheckNextOpenFrame_Friend();


        }
    }

    //关闭提示，之后显示排队中的挑战
    void ClickClose()
    {
        CloseFrame();
        // Close sends no reply to the server; it only hides the panel and moves on to the queue.
        UI.inst.player().fn_CheckNextOpenFrame_Friend();
    }

    //取消自由挑战请求（只有高手拥有此按钮）
    void ClickReqCancel()
    {
        Debug.Log("Cancel");
        CloseFrame();

        Avatar player = UI.inst.player();

        if (player != null && SmallMenu.self)
        {
            // The cancel request uses the pID held by the open SmallMenu. With no SmallMenu
            // nothing is sent, though the panel is already closed.
            player.reqCancelFreeChallenge(SmallMenu.self.pID);
        }
    }




    /*OpenFrame接口
     * 参数1：ME，值为0表示非好友情况下查看必应；1表示分享列表查看必应;2是好友向高手发出邀请
     * 参数2：name为玩家的名字
     * 参数3：content显示的文本(点击弹窗的时候传入的是高手自己点击的文本)
     */
    public void OpenFrame(int meOpp,string name,string content="")
    {
        //此处统计显示的Text上所有的一个XXX，并全部替换成传入的name
        string newContent = "";
        // Only lowercase "xxx" is matched. With the default empty content the panel shows empty
        // text.
        newContent = content.Replace("xxx", name);

        //高手：打开此面板显示的是取消高手自由挑战时不得不点击出现的情况
        if (meOpp == 1)
        {
            // Mode 1 shows only Cancel. Mode 0 plays the tip sound and shows Accept and Refuse.
            // Mode 2 plays the sound and shows only Close. Any other value leaves the buttons as
            // they were.
            btnOk.gameObject.SetActive(false);
            btnNot.gameObject.SetActive(false);
            btnClose.gameObject.SetActive(false);
            btnCancel.gameObject.SetActive(true);
        }
        else if (meOpp == 0)
        {
            MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Tips);
            //好友的情况下查看，显示同意和拒绝
            btnOk.gameObject.SetActive(true);
            btnNot.gameObject.SetActive(true);
            btnClose.gameObject.SetActive(false);
            btnCancel.gameObject.SetActive(false);
        }
        else if(meOpp == 2)
        {
            MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Tips);
            btnOk.gameObject.SetActive(false);
            btnNot.gameObject.SetActive(false);
            btnClose.gameObject.SetActive(true);
            btnCancel.gameObject.SetActive(false);
        }

        txtFrame.text = newContent;
        EnterPanel.gameObject.SetActive(true);

    }

    //是否打开
    public bool isOpen()
    {
        // Reads activeSelf, so the panel counts as open even while a parent is inactive.
        return EnterPanel.gameObject.activeSelf;
    }

    //关闭
    public void CloseFrame()
    {
        if (EnterPanel)
        {
            EnterPanel.gameObject.SetActive(false);
        }
    }

}
