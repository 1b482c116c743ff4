/*
 * Draws quest rows from the avatar's List_Quests. Each entry gives a quest id and its progress,
 * and the Quest table gives the goal, the text and the reward. The claim button is enabled only
 * once the progress reaches the goal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZhengWu2_SetParament : CopyItem.Root_SetParament {
    public static ZhengWu2_SetParament self;
    void Awake() {
        fn_SetInitParament();
    }

    public override List<Dictionary<string, int>> fn_Init_GetListData() {
        self = this;
        return UI.inst.player().List_Quests;
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null) {
        if (i < CurStartPos)
            return;

        if (CurItem == null)
            CurItem = fn_GetItemRect(i);

        // Entries must carry questID and questSchedule. The table's limit column is the goal.
        int QuestID = DictList[i]["questID"];
        int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, QuestID, "behavior").ToString());
        int curQuest = DictList[i]["questSchedule"];
        int need = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, QuestID, "limit").ToString());

        int equipID = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, QuestID, "equipId").ToString());
        string QuestIntroduce = jsonScript.GetTableInfo(jsonScript.Quest, QuestID, "questIntroduce").ToString();

        int poetryClass = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, QuestID, "poetryClass").ToString());
        // The reward kind is picked in order: copper when it is nonzero (type 0), else gold when
        // it is positive (1), else equipNum pieces when poetryClass is 0 (2), else one poetry item
        // (3). For example, copper 0, gold 0 and poetryClass 2 give num 1 and type 3.
        int num = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, QuestID, "copper").ToString());
        int gold = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, QuestID, "gold").ToString());
        int type = 0;
        if (num == 0) {
            if (gold > 0) {
                num = gold;
                type = 1;
            }
            else {
                if (poetryClass == 0) {
                    num = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, QuestID, "equipNum").ToString());
                    type = 2;
                }
                else {
                    num = 1;
                    type = 3;
                }
            }
        }
        Transform Text_Introduce = CurItem.Find("Text_Introduce");
        Image Icon_Award = CurItem.Find("Icon_Award").GetComponent<Image>();
        Text Text_AwardNum = CurItem.Find("Text_AwardNum").GetComponent<Text>();
        Text Text_CurNum = CurItem.Find("Text_CurNum").GetComponent<Text>();
        Text Text_Max = CurItem.Find("Text_Max").GetComponent<Text>();
        Slider QuestSlider = CurItem.Find("Slider").GetComponent<Slider>();
        Button Button_LingQu = CurItem.Find("Button_LingQu").GetComponent<Button>();

        UI.fn_SetTextKey(Text_Introduce, QuestIntroduce);
        Text_AwardNum.text = num.ToString();
        Text_CurNum.text = curQuest.ToString();
        Text_Max.text = need.ToString();
        // maxValue is set before value so that the progress is not clamped against the slider's
        // old maximum.
        QuestSlider.maxValue = need;
        QuestSlider.value = curQuest;
        // Currency icons are drawn at 46 units square, equipment at 48 and poetry at 60. Equipment
        // ids count from 1, so equipID 1 maps to EquipIcon[0].
        if (type == 0) {
            Icon_Award.sprite = ResScript.IconCopper;
            Icon_Award.GetComponent<RectTransform>().sizeDelta = Vector2.one * 46;
        }
        else if (type == 1) {
            Icon_Award.sprite = ResScript.IconGold;
            Icon_Award.GetComponent<RectTransform>().sizeDelta = Vector2.one * 46;
        }
        else if (type == 2) {
            Icon_Award.sprite = ResScript.EquipIcon[equipID - 1];
            Icon_Award.GetComponent<RectTransform>().sizeDelta = Vector2.one * 48;
        }
        else if (type == 3) {
            // Poetry always uses the first poetry icon, whatever poetryClass is.
            Icon_Award.sprite = ResScript.PoetryIcon[0];
            Icon_Award.GetComponent<RectTransform>().sizeDelta = Vector2.one * 60;
        }

        // With curQuest 3 and need 5, the button is disabled and shows the not-receivable text. At
        // 5 or more it is enabled and shows the receive text.
        Button_LingQu.interactable = (curQuest >= need);
        Button_LingQu.transform.Find("Text").GetComponent<Text>().text = Localization.Get((curQuest >= need) ? "IDS_GENERAL_Receive" : "IDS_GENERAL_NoReceive");
        CurItem.GetComponent<Item_Parament>().ItemID = QuestID;
    }

}
