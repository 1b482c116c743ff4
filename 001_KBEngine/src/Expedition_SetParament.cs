/*
 * Fills one row of the battle record list from the local player's record data. The row gets a mode
 * label taken from the battle status and a "time ago" text. For both the player and the opponent
 * it also gets a name, a win/lose flag, a hero name and icon, an equipment name, icon and colour
 * frame, and five soldier slot icons. fn_Init_GetListData stores the instance in self and returns
 * the player's RecordList_ID list. fn_SetParament takes a row index, reads that row's "id" from
 * DictList and uses it to look up the matching RecordList_Info entry.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Expedition_SetParament : CopyItem.Root_SetParament {

    public static Expedition_SetParament self; 

    /// <summary>
    /// Registers the instance in self when the base class asks for data, and returns the player's
    /// RecordList_ID entries, each of which carries an "id" used as the record key.
    /// </summary>
    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;
        return UI.inst.player().RecordList_ID;
    }    

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        // Indices below CurStartPos are left untouched.
        if (i < CurStartPos)
            return;
        KBEngine.Avatar player = UI.inst.player();
        // Callers may pass the row directly; otherwise it is fetched by index through
        // fn_GetItemRect.
        if (CurItem == null)
        {            
            CurItem = fn_GetItemRect(i);
        }        

        // Each entry's "id" is the key into RecordList_Info for this battle.
        int RecordKey = DictList[i]["id"];
        KBEngine.Avatar.RecordListInfo info = player.RecordList_Info[RecordKey];                
        Text Title_Mode = CurItem.Find("Title_Mode/Text").GetComponent<Text>();
        Text Text_Time = CurItem.Find("Text_Time").GetComponent<Text>();
        int status = info.battleStatus;
        // Statuses 1 and 2 share one label key, while 6 and 3 each have their own; any other
        // status passes an empty key.
        Title_Mode.text = Localization.Get(status == 1 || status == 2 ? "IDS_MATCH_LabDF" : status == 6 ? "IDS_MATCH_LabLT" : status == 3 ? "IDS_MENU_ButtonChallengeFriend" : "");

        // The time difference is cast to int and divided by 60, and the result is then compared
        // against 60 and 24*60. Example: a difference of 7200 gives 120, which exceeds 60 but not
        // 1440, so the hour key is used with 120 / 60 = 2.
        int lastTime = (int)(LocalTime.GetLongTime() - info.timestamp) / 60;        
        string timeKey = "IDS_TIME_LastSecond";
        // A negative difference, as when the timestamp is ahead of the local clock, shows as 0.
        int timeValue = lastTime > 0 ? lastTime : 0;

        // The comparisons are strict: exactly 1440 shows as 24 under the hour key, and exactly 60
        // stays on the first key with value 60.
        if (lastTime > 24 * 60)
        {
            timeKey = "IDS_TIME_LastDay";
            timeValue = lastTime / 1440;
        }
        else 
        if (lastTime > 60)
        {
            timeKey = "IDS_TIME_LastHour";
            timeValue = lastTime / 60;
        }
        // The localized text carries an "xxx" placeholder, which is replaced with the number.
        Text_Time.text = Localization.Get(timeKey).Replace("xxx", timeValue.ToString());        

        //玩家方信息
        Transform player1 = CurItem.Find("Player1");        
        player1.Find("Text_Name").GetComponent<Text>().text = info.myName;
        // Player1 shows the win flag when win is 1 and Player2 when win is 0, so for those two
        // values the sides show opposite flags; any other value shows lose on both sides.
        player1.Find("Icon_WinLose").GetComponent<Image>().sprite = info.win == 1 ? ResScript.FlagWin : ResScript.FlagLose;
        Text Text_HeroName = player1.Find("Sprite_BG/Text_HeroName").GetComponent<Text>();
        Image Sprite_Icon = player1.Find("Sprite_BG/Sprite_Icon").GetComponent<Image>();
        Text_HeroName.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, info.myHeroID, "heroName").ToString());
        // Hero, equipment and soldier IDs start at 1, so each icon array is indexed with ID - 1.
        Sprite_Icon.sprite = ResScript.HeroIcon[info.myHeroID - 1];

        Image equipIcon = player1.Find("Equip/Equip_Icon").GetComponent<Image>();
        Image equipFrame = player1.Find("Equip/Sprite_Frame").GetComponent<Image>();
        Text text = player1.Find("Equip/Text_Name").GetComponent<Text>();
        text.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, info.myEquipID, "equipName").ToString());

        // Frame index 0 is the default and is also used when there is no equipment.
        int colorIndex = 0;
        int equipID = info.myEquipID;
        if (equipID > 0)
        {
            // Strength is grouped in bands of three: 1-3 gives index 0 and 4-6 gives 1; for
            // example, strength 7 gives ceil(7/3) - 1 = 2.
            colorIndex = Mathf.CeilToInt(int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, equipID, "strength").ToString()) / 3f) - 1;
            equipIcon.sprite = ResScript.EquipIcon[equipID - 1];
        }
        else
        {
            // With no equipment, the empty soldier slot sprite takes the icon's place.
            equipIcon.sprite = ResScript.Soldier_Slot;
        }
        equipFrame.sprite = ResScript.Icon_Frame[colorIndex];

        Transform Soldiers_Bottom = player1.Find("Soldiers_Bottom");
        Image Soldier_Slot1 = Soldiers_Bottom.Find("Soldier_Slot1").GetComponent<Image>();
        Image Soldier_Slot2 = Soldiers_Bottom.Find("Soldier_Slot2").GetComponent<Image>();
        Image Soldier_Slot3 = Soldiers_Bottom.Find("Soldier_Slot3").GetComponent<Image>();
        Image Soldier_Slot4 = Soldiers_Bottom.Find("Soldier_Slot4").GetComponent<Image>();
        Image Soldier_Slot5 = Soldiers_Bottom.Find("Soldier_Slot5").GetComponent<Image>();

        // The first soldier is indexed without a zero check; slots 2 to 5 show the empty slot
        // sprite for IDs of 0 or below.
        Soldier_Slot1.sprite = ResScript.SoldierIcon[info.mySoldier1 - 1];
        Soldier_Slot2.sprite = info.mySoldier2 > 0 ? ResScript.SoldierIcon[info.mySoldier2 - 1] : ResScript.Soldier_Slot;
        Soldier_Slot3.sprite = info.mySoldier3 > 0 ? ResScript.SoldierIcon[info.mySoldier3 - 1] : ResScript.Soldier_Slot;
        Soldier_Slot4.sprite = info.mySoldier4 > 0 ? ResScript.SoldierIcon[info.mySoldier4 - 1] : ResScript.Soldier_Slot;
        Soldier_Slot5.sprite = info.mySoldier5 > 0 ? ResScript.SoldierIcon[info.mySoldier5 - 1] : ResScript.Soldier_Slot;

        //对手方信息
        Transform player2 = CurItem.Find("Player2");
        player2.Find("Text_Name").GetComponent<Text>().text = info.opName;
        player2.Find("Icon_WinLose").GetComponent<Image>().sprite = info.win == 0 ? ResScript.FlagWin : ResScript.FlagLose;
        Text_HeroName = player2.Find("Sprite_BG/Text_HeroName").GetComponent<Text>();
        Sprite_Icon = player2.Find("Sprite_BG/Sprite_Icon").GetComponent<Image>();
        Text_HeroName.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, info.opHeroID, "heroName").ToString());
        // The opponent's hero icon is replaced only for a positive ID; otherwise the image keeps
        // its current sprite.
        if (info.opHeroID > 0)
        {
           Sprite_Icon.sprite = ResScript.HeroIcon[info.opHeroID - 1];                          
        }

        equipIcon = player2.Find("Equip/Equip_Icon").GetComponent<Image>();
        equipFrame = player2.Find("Equip/Sprite_Frame").GetComponent<Image>();
        text = player2.Find("Equip/Text_Name").GetComponent<Text>();
        text.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, info.opEquipID, "equipName").ToString());

        colorIndex = 0;
        equipID = info.opEquipID;
        if (equipID > 0)
        {
            colorIndex = Mathf.CeilToInt(int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, equipID, "strength").ToString()) / 3f) - 1;
            equipIcon.sprite = ResScript.EquipIcon[equipID - 1];
        }
        else
        {
            equipIcon.sprite = ResScript.Soldier_Slot;
        }
        equipFrame.sprite = ResScript.Icon_Frame[colorIndex];

        Transform opBottom = player2.Find("Soldiers_Bottom");
        Image o_Soldier_Slot1 = opBottom.Find("Soldier_Slot1").GetComponent<Image>();
        Image o_Soldier_Slot2 = opBottom.Find("Soldier_Slot2").GetComponent<Image>();
        Image o_Soldier_Slot3 = opBottom.Find("Soldier_Slot3").GetComponent<Image>();
        Image o_Soldier_Slot4 = opBottom.Find("Soldier_Slot4").GetComponent<Image>();
        Image o_Soldier_Slot5 = opBottom.Find("Soldier_Slot5").GetComponent<Image>();

        // Unlike the player side, each opponent slot is assigned only for a positive ID; otherwise
        // the slot keeps whatever sprite it already had.
        if (info.opSoldier1 > 0)
        {
            o_Soldier_Slot1.sprite = ResScript.SoldierIcon[info.opSoldier1 - 1];
        }
        if (info.opSoldier2 > 0)
        {
            o_Soldier_Slot2.sprite = ResScript.SoldierIcon[info.opSoldier2 - 1];
        }
        if (info.opSoldier3 > 0)
        {
            o_Soldier_Slot3.sprite = info.opSoldier3 > 0 ? ResScript.SoldierIcon[info.opSoldier3 - 1] : ResScript.Soldier_Slot; 
        }
        if (info.opSoldier4 > 0)
        {
            o_Soldier_Slot4.sprite = info.opSoldier4 > 0 ? ResScript.SoldierIcon[info.opSoldier4 - 1] : ResScript.Soldier_Slot;
        }
        if (info.opSoldier5 > 0) 
        {
            o_Soldier_Slot5.sprite = info.opSoldier5 > 0 ? ResScript.SoldierIcon[info.opSoldier5 - 1] : ResScript.Soldier_Slot;
        }       

        // Stores the record key on the row's Button_ParaIDs component as its ListID.
        CurItem.GetComponent<Button_ParaIDs>().ListID = RecordKey;        
    }
}
