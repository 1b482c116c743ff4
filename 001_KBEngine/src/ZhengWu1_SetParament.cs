/*
 * Draws the reward rows of the first government tab from the avatar's List_LingShang. Each entry
 * gives an ItemID and a Salary, and a row defaults to a copper reward of Salary. ItemID 3 instead
 * takes its reward from the player's current main quest row in MainQuestJson. The introduction
 * text is chosen by ItemID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class ZhengWu1_SetParament : CopyItem.Root_SetParament {
    public static ZhengWu1_SetParament self;
    KBEngine.Avatar avatar;

    void Awake() {
        fn_SetInitParament();
    }

    public override List<Dictionary<string, int>> fn_Init_GetListData() {
        self = this;
        avatar = UI.inst.player();

        return avatar.List_LingShang;
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null) {
        if (i < CurStartPos)
            return;

        if (CurItem == null)
            CurItem = fn_GetItemRect(i);

        Text Text_AwardNum = CurItem.Find("Text_AwardNum").GetComponent<Text>();
        int Salary = DictList[i]["Salary"];
        string AwardName = Localization.Get("IDS_MATCH_AwardCopper");

        Transform Text_Introduce = CurItem.Find("Text_Introduce");
        int ItemID = DictList[i]["ItemID"];

        // Only ItemID 3 changes this icon's sprite, so every other row shows whatever sprite the
        // row already has.
        Image Icon_Award = CurItem.Find("Icon_Award").GetComponent<Image>();
        // The quest row is looked up for every row, and equipId falls back to 0 when the row is
        // null.
        JsonData questlist = JSonLoader.self.GetTableRow(JSonLoader.self.MainQuestJson, avatar.get_mainQuestID());
        int equipId = questlist != null ? int.Parse(questlist["equipId"].ToString()) : 0;
        // awardType chooses the reward: 1 is gold, 5 copper, 2 or 3 equipment with equipNum, 4
        // poetry, 6 one hero and 7 player experience. For poetry the icon comes from poetryClass,
        // so class 1 gives PoetryIcon[0]. equipId is reused to hold the poetry type or the hero
        // id.
        if (ItemID == 3) {
            int awardType = int.Parse(questlist["awardType"].ToString());
            if (awardType == 1) {
                AwardName = Localization.Get("IDS_RESNAME_Gold");
                Salary = int.Parse(questlist["gold"].ToString());
                Icon_Award.sprite = GeneralResources.self.IconGold;
            }
            else if (awardType == 5) {
                Salary = int.Parse(questlist["copper"].ToString());
                Icon_Award.sprite = GeneralResources.self.IconCopper;
            }
            else if (awardType == 2 || awardType == 3) {
                AwardName = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, equipId, "equipName").ToString());
                Salary = int.Parse(questlist["equipNum"].ToString());
                Icon_Award.sprite = GeneralResources.self.EquipIcon[equipId - 1];
            }
            else if (awardType == 4) {
                Salary = int.Parse(questlist["poetryNum"].ToString());
                equipId = int.Parse(questlist["poetryType"].ToString());
                int PoetryClass = int.Parse(questlist["poetryClass"].ToString());
                AwardName = UI_ShowMode.self.fn_GetPoetryTypeKeyName(equipId, PoetryClass);
                Icon_Award.sprite = GeneralResources.self.PoetryIcon[PoetryClass - 1];
            }
            else if (awardType == 6) {
                Salary = 1;
                equipId = int.Parse(questlist["heroId"].ToString());
                AwardName = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, equipId, "heroName").ToString());
                Icon_Award.sprite = GeneralResources.self.HeroIcon[equipId - 1];
            }
            else if (awardType == 7) {
                Salary = int.Parse(questlist["playerExp"].ToString());
                AwardName = Localization.Get("IDS_HEROINFO_Exp");
                Icon_Award.sprite = GeneralResources.self.IconBook;
            }
        }

        Text_AwardNum.text = AwardName + " x" + Salary;
        // ItemID 2 uses the novice text, 1 uses the salary text, and any other value uses the
        // quest's title.
        string IntroduceKey = ItemID == 2 ? "IDS_QUEST_NoviceIntroduce" : (ItemID == 1 ? "IDS_QUEST_SalaryIntroduce" : questlist["questTitle"].ToString());
        UI.fn_SetTextKey(Text_Introduce, IntroduceKey);
        CurItem.GetComponent<Item_Parament>().ItemID = ItemID;
    }


}
