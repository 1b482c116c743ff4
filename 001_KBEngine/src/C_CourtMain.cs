/*
 * Drives the court screen: red-dot badges, a backdrop holding three panels, and a mail detail
 * window. fn_Init sets the static instance and asks the player avatar to check the badge state.
 * fn_OpenMail fills the detail window from one mail's dictionary and remembers its id in
 * CurMailID; the receive and delete buttons then send that id back through the avatar. Update maps
 * key M to a mail request built from the inspector fields below, and keys 1 to 4 to award requests
 * and a tip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class C_CourtMain : MonoBehaviour {

    public static C_CourtMain self;

    public GameObject Icon_CourtCorn;//红点王廷图标
    public GameObject Icon_ButCorn_LS;//红点灵赏按钮
    public GameObject Icon_ButCorn_ZW;//红点政务按钮
    public GameObject Icon_ButCorn_ML;//红点名匣按钮

    public Transform ZhengWu_Black;
    public Transform Black_MailAward;

    /// <summary>
    /// These inspector fields are used only by the M key in Update, to build one mail with a single
    /// attachment for reqSendMail.
    /// </summary>
    public int MailHeroID = 1;
    public ulong playerID = 1;
    public int itemType = 1;
    /// <summary>
    /// 类型需要数量
    /// </summary>
    public int itemNum = 1;
    public string titleName = "金版送上！";
    public string contend = "为您送上一大箱金版，尽情享用吧！";

    /// <summary>
    /// Mode and rank passed to reqMatchAwardDebug when key 1 is pressed.
    /// </summary>
    public int MatchAwardMode;
    public int MatchAwardRank = 1;

    void Start() {
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.M)) {
            // The attachment list holds one dictionary with attachmentType, ID, num and extend;
            // extend also gets itemNum.
            List<object> itemArr = new List<object>();
            Dictionary<string, object> item = new Dictionary<string, object>();
            item.Add("attachmentType", itemType);
            item.Add("ID", MailHeroID);
            item.Add("num", itemNum);
            item.Add("extend", itemNum);
            itemArr.Add(item);
            UI.inst.player().reqSendMail(playerID, titleName, contend, itemArr);
        }
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            UI.inst.player().reqMatchAwardDebug(MatchAwardMode, MatchAwardRank);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            UI.inst.player().reqIllusoryAwardDebug();
        }
        if (Input.GetKeyDown(KeyCode.Alpha3)) {
            UI.inst.player().reqExpeditionAwardDebug();
        }
        if (Input.GetKeyDown(KeyCode.Alpha4)) {
            RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_CONFIG_EquipNaverTips").Replace("xxx", "宝物"), MainSound.self.Sound_Awards);
        }
    }



    public void fn_Init() {
        self = this;
        // self is assigned before fn_CheckCornShow runs, so the static reference is already in
        // place during the check.
        UI.inst.player().fn_CheckCornShow();
    }

    public void fn_ShowCourtCornShow(bool LingShang, bool ZhengWu, bool Mail)
    {
        // The court badge shows when any of the three flags is set, and each button badge follows
        // its own flag.
        Icon_CourtCorn.SetActive(LingShang | ZhengWu | Mail);
        Icon_ButCorn_LS.SetActive(LingShang);
        Icon_ButCorn_ZW.SetActive(ZhengWu);
        Icon_ButCorn_ML.SetActive(Mail);
    }




    /// <summary>
    /// 按钮操作打开面板
    /// </summary>
    /// <param name="winID">1: 灵赏，2: 政务，3: 名匣</param>
    public void Click_OpenFrame(int winID) {
        Transform Frame_LingShang = ZhengWu_Black.Find("Frame_LingShang");
        Transform Frame_ZhengWu = ZhengWu_Black.Find("Frame_ZhengWu");
        Transform Frame_Mail = ZhengWu_Black.Find("Frame_Mail");


        // The backdrop is always shown. A winID other than 1, 2 or 3 leaves the three panels in
        // whatever state they already had.
        ZhengWu_Black.gameObject.SetActive(true);
        if (winID == 1) {
            Frame_LingShang.gameObject.SetActive(true);
            Frame_ZhengWu.gameObject.SetActive(false);
            Frame_Mail.gameObject.SetActive(false);

        }
        else if (winID == 2) {
            Frame_LingShang.gameObject.SetActive(false);
            Frame_ZhengWu.gameObject.SetActive(true);
            Frame_Mail.gameObject.SetActive(false);

        }
        else if (winID == 3) {
            Frame_LingShang.gameObject.SetActive(false);
            Frame_ZhengWu.gameObject.SetActive(false);
            Frame_Mail.gameObject.SetActive(true);
        }
    }

    public void fn_CloseFrame() {
        ZhengWu_Black.gameObject.SetActive(false);
    }


    /// <summary>
    /// Holds the id of the mail shown by fn_OpenMail, and Click_ReceiveMail and
    /// Click_DeleteOpendMail act on it. If either runs before any fn_OpenMail, it sends the default
    /// 0.
    /// </summary>
    ulong CurMailID;
    public void fn_OpenMail(ulong mailID) {
        Dictionary<string, object> value = UI.inst.player().GetMailInfo(mailID);
        string title = (string)value["title"];
        string content = (string)value["content"];
        value["readTime"] = 1u;
        List<object> awards = (List<object>)value["attachment"];
        // Gives the number of attachments. Only the first three are shown, one in each of the
        // Award1 to Award3 slots.
        int awardsState = awards.Count;
        sbyte awardRece = (sbyte)value["received"];
        CurMailID = (ulong)value["mailId"];

        Black_MailAward.gameObject.SetActive(true);
        Text Text_Title = Black_MailAward.Find("Frame/Bottom/Text_Title").GetComponent<Text>();
        Text Text_Content = Black_MailAward.Find("Frame/Bottom/ContentBoard/Scroll_Parent/Text_Content").GetComponent<Text>();
        // received 0 means the attachments are still unclaimed, so only then is the receive button
        // usable. The delete button is always usable when a mail is opened.
        fn_ButtonShow_Receive(awardRece == 0);//领取状态，是否可领取按钮
        fn_ButtonShow_Delete(true);

        Text_Title.text = title;
        // Content is either plain text or "key#arg1#arg2" ("##" is accepted as a separator too);
        // the key is localized and xxx and yyy are replaced by the two args. With exactly one '#'
        // only xxx is replaced and yyy is left as it is.
        string[] contents = content.Replace("##", "#").Split('#');

        Text_Content.text = contents.Length > 1 ? Localization.Get(contents[0]).Replace("xxx", contents[1]).Replace("yyy", contents.Length > 2 ? contents[2] : "yyy") : contents[0];

        // Resizes the text to its preferred height so that the scroll area fits the whole message.
        Text_Content.rectTransform.sizeDelta = new Vector2(Text_Content.rectTransform.sizeDelta.x, Text_Content.preferredHeight);

        for (int i = 0; i < 3; i++) {
            int ii = i + 1;
            Image Img_Award = Black_MailAward.Find("Frame/AwardBoard/Award" + ii).GetComponent<Image>();
            if (ii <= awardsState) {
                Img_Award.gameObject.SetActive(true);
                Text Text_Name = Img_Award.transform.Find("Text_Name").GetComponent<Text>();
                Dictionary<string, object> award = (Dictionary<string, object>)awards[i];
                // Attachment values are unboxed as uint, so each one must be stored as a boxed
                // uint; any other boxed type throws InvalidCastException.
                int type = (int)(uint)award["attachmentType"];
                int id = (int)(uint)award["ID"];
                int extend = (int)(uint)award["extend"];
                uint num = (uint)award["num"];

                string name = "";
                int count = (int)num;
                // Slots default to 80x80, and gold and copper shrink to 46x46. The count is num,
                // except that type 3 shows extend and type 6 always shows 1. A type outside 1 to 6
                // keeps the slot's old sprite and shows an empty name.
                Img_Award.rectTransform.sizeDelta = new Vector2(80, 80);
                if (type == 1) {
                    Img_Award.sprite = GeneralResources.self.IconGold;
                    Img_Award.rectTransform.sizeDelta = new Vector2(46, 46);
                    name = Localization.Get("IDS_RESNAME_Gold");
                }
                else if (type == 2) {
                    // Ids count from 1 here, so id 1 maps to EquipIcon[0].
                    Img_Award.sprite = GeneralResources.self.EquipIcon[id - 1];
                    name = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, id, "equipName").ToString());
                }
                else if (type == 3) {
                    Img_Award.sprite = GeneralResources.self.EquipIcon[id - 1];
                    name = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, id, "equipName").ToString());
                    count = extend;
                }
                else if (type == 4) {
                    // Poetry uses extend as the icon index, so extend 1 gives PoetryIcon[0]. Its
                    // name is built from both id and extend.
                    Img_Award.sprite = GeneralResources.self.PoetryIcon[extend - 1];
                    name = UI_ShowMode.self.fn_GetPoetryTypeKeyName(id, extend);
                }
                else if (type == 5) {
                    Img_Award.sprite = GeneralResources.self.IconCopper;
                    Img_Award.rectTransform.sizeDelta = new Vector2(46, 46);
                    name = Localization.Get("IDS_MATCH_AwardCopper");
                }
                else if(type == 6)
                {
                    Img_Award.sprite = GeneralResources.self.HeroIcon[id - 1];
                    name = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, id, "heroName").ToString());
                    count = 1;
                }

                Text_Name.text = name + " x" + count;
            }
            else {
                Img_Award.gameObject.SetActive(false);
            }
        }

    }

    void fn_ButtonShow_Receive(bool enble) {
        Transform Button_Receive = Black_MailAward.Find("Frame/Button_Receive");
        Button but = Button_Receive.GetComponent<Button>();
        but.interactable = enble;
    }
    void fn_ButtonShow_Delete(bool enble) {
        Transform Button_Delete = Black_MailAward.Find("Frame/Button_Delete");
        Button but = Button_Delete.GetComponent<Button>();
        but.interactable = enble;
    }


    /// <summary>
    /// Both buttons are disabled after the delete request so that the same mail is not sent again
    /// from this window.
    /// </summary>
    public void Click_DeleteOpendMail() {
        UI.inst.player().reqDelMail(CurMailID);
        fn_ButtonShow_Delete(false);
        fn_ButtonShow_Receive(false);
    }

    public void Click_ReceiveMail() {
        UI.inst.player().reqReceiveMail(CurMailID);
        // Only the receive button is disabled, so the mail can still be deleted after claiming.
        fn_ButtonShow_Receive(false);
    }

}
