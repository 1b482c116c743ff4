/*
 * Draws one row of the mail list for each entry in the avatar's MailList_ID. fn_Init_GetListData
 * stores the avatar that fn_SetParament reads, so it must run before any row is drawn. Each
 * entry's "id" is a key into MailDict_Info, whose dictionary supplies the title, send time, read
 * and claim flags, and up to three attachments.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Mail_SetParament : CopyItem.Root_SetParament {

    public static Mail_SetParament self;
    KBEngine.Avatar avatar;

    void Awake() {
        fn_SetInitParament();
    }

    public override List<Dictionary<string, int>> fn_Init_GetListData() {
        self = this;
        avatar = UI.inst.player();

        return avatar.MailList_ID;
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null) {
        if (i < CurStartPos)
            return;

        if (CurItem == null)
            CurItem = fn_GetItemRect(i);

        int id = DictList[i]["id"];
        Dictionary<string, object> item = (Dictionary<string, object>)avatar.MailDict_Info[id];
        ulong mailID = (ulong)item["mailId"];
        uint sendTime = (uint)item["send_Time"];
        uint isRead = (uint)item["readTime"];
        sbyte received = (sbyte)item["received"];
        string content = (string)item["title"];
        GradientText Img_GeZi = CurItem.Find("Img_GeZi").GetComponent<GradientText>();
        Text Text_Title = CurItem.Find("Text_Title").GetComponent<Text>();
        Text Text_Time = CurItem.Find("Img_Time/Text_MailTime").GetComponent<Text>();
        // The corner icon marks unclaimed attachments, where received is 0. The gradient title
        // effect stays on while readTime is 0, and fn_OpenMail sets readTime to 1.
        CurItem.Find("Button_OpenMail/Sprite_CornerIcon").gameObject.SetActive(received == 0);
        Text_Title.text = content;
        Img_GeZi.enabled = isRead == 0;
        // sendTime is passed as an int to LocalTime.GetDateTime, and only the date part is shown.
        Text_Time.text = LocalTime.GetDateTime((int)sendTime).ToString("yyyy-MM-dd");

        List<object> awards = (List<object>)item["attachment"];
        int awardsState = awards.Count;
        for (int j = 0; j < 3; j++) {
            int ii = j + 1;
            Image Img_Award = CurItem.Find("Icon_Award" + ii).GetComponent<Image>();
            // Up to three attachment icons are filled, and the unused slots are hidden. The count
            // shows num, except that type 3 shows extend. A type outside 1 to 6 leaves the slot's
            // previous sprite in place, which matters when a row is redrawn.
            if (ii <= awardsState) {
                Img_Award.gameObject.SetActive(true);
                Text Text_CountAward = Img_Award.transform.Find("Text_Num").GetComponent<Text>();
                Dictionary<string, object> award = (Dictionary<string, object>)awards[j];
                uint mailType = (uint)award["attachmentType"];
                uint attachmentID = (uint)award["ID"];
                uint attach_extend = (uint)award["extend"];
                uint num = (uint)award["num"];
                Text_CountAward.text = num.ToString();
                if (mailType == 1) {
                    Img_Award.sprite = GeneralResources.self.IconGold;
                }
                else if (mailType == 5) {
                    Img_Award.sprite = GeneralResources.self.IconCopper;
                }
                else if (mailType == 2) {
                    Img_Award.sprite = GeneralResources.self.EquipIcon[(int)attachmentID - 1];
                }
                else if (mailType == 3) {
                    Img_Award.sprite = GeneralResources.self.EquipIcon[(int)attachmentID - 1];
                    Text_CountAward.text = attach_extend.ToString();
                }
                else if (mailType == 4) {
                    Img_Award.sprite = GeneralResources.self.PoetryIcon[(int)attach_extend - 1];
                }
                else if(mailType == 6) {
                    Img_Award.sprite = GeneralResources.self.HeroIcon[(int)attachmentID - 1];
                }
            }
            else {
                Img_Award.gameObject.SetActive(false);
            }
        }

        // The mail id and the list id are both kept on the row's Item_Parament.
        CurItem.GetComponent<Item_Parament>().ulongID = mailID;
        CurItem.GetComponent<Item_Parament>().ItemID = id;
    }


}
