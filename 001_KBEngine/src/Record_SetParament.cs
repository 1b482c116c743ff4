/*
 * Fills each row of a scrolling battle-record list from the player's record data, using the base
 * Root_SetParament for list data, row lookup, copying and refresh. fn_Init_GetListData hands over
 * RecordList_ID, whose entries carry an id that keys into RecordList_Info. fn_SetParament writes
 * the mode, the elapsed time, and each side's name, result, hero, equipment and five soldiers into
 * row i. The id is stored on the row's Button_ParaIDs so fn_UpdateItem can find and refill that
 * row alone. While the list is active, Update refreshes the rows once per minute of game time.
 */
using UnityEngine;
using KBEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CopyItem;

public class Record_SetParament : Root_SetParament
{	public static Record_SetParament self;
	int BackTime; // 上一次刷新列表的时间（分钟）
	public override List<Dictionary<string, int>> fn_Init_GetListData() {
		// self is set here, and Update checks it before running its per-minute refresh.
		self = this;
		return UI.inst.player ().RecordList_ID;
	}
	public override void fn_SetParament( int i , RectTransform CurItem = null ){
		// Indexes below CurStartPos are not filled by this call.
		if (i < CurStartPos) return;
		var player = UI.inst.player();
		if(player == null) return;
		if(CurItem == null) CurItem = fn_GetItemRect(i);
		var ID = DictList[i]["id"];
		var BattleInfo = player.RecordList_Info [ID];
		Text Title_Mode = CurItem.Find ("Title_Mode/Text").GetComponent<Text>();
		Text Text_Time = CurItem.Find ("Text_Time").GetComponent<Text>();
		var battleStatus = BattleInfo.battleStatus;
		// Status 1 and status 2 share one title, while statuses 6 and 3 each have their own. Any
		// other status looks up an empty key.
		Title_Mode.text = Localization.Get (
			battleStatus == 1 || battleStatus == 2 ? "IDS_MATCH_LabDF" :
			battleStatus == 6 ? "IDS_MATCH_LabLT" :
			battleStatus == 3 ? "IDS_MENU_ButtonChallengeFriend" : "");
		//设置比赛时间文本
		int TotalMinutes = (int)(LocalTime.GetLongTime () - BattleInfo.timestamp ) / 60;
		// The elapsed minutes pick the unit. For example, 45 keeps this key with the value 45, 90
		// gives IDS_TIME_LastHour with 1, and 3000 gives IDS_TIME_LastDay with 2. A future
		// timestamp shows 0, and exactly 1440 still counts as 24 hours.
		string TextKey = "IDS_TIME_LastSecond";
		int Val = TotalMinutes > 0 ? TotalMinutes : 0;
		if (TotalMinutes > 1440) {
			TextKey = "IDS_TIME_LastDay"; //123天前
			Val = TotalMinutes/1440;
		}else if(TotalMinutes > 60){
			TextKey = "IDS_TIME_LastHour";//123小时前
			Val = TotalMinutes/60;
		}
		// The localized text holds the placeholder xxx, which is replaced by the computed value.
		Text_Time.text = Localization.Get(TextKey).Replace("xxx",Val.ToString());
		//战斗双方信息-左边玩家
		Transform Player1 = CurItem.Find ("Player1");
		Player1.Find ("Text_Name").GetComponent<Text>().text = BattleInfo.myName;
		// Only win == 1 gives the left player the win flag, while the right side gets it only for
		// win == 0.
		Player1.Find ("Icon_WinLose").GetComponent<Image>().sprite = BattleInfo.win == 1 ? ResScript.FlagWin : ResScript.FlagLose;

		Text Player1_HeroName = Player1.Find ("Sprite_BG/Text_HeroName").GetComponent<Text>();
		Image Player1_Hero_Icon = Player1.Find ("Sprite_BG/Sprite_Icon").GetComponent<Image>();
		Player1_HeroName.text = Localization.Get(jsonScript.GetTableInfo (jsonScript.HeroSkillList, BattleInfo.myHeroID, "heroName").ToString ());//玩家1背景英雄
		Player1_Hero_Icon.sprite = ResScript.HeroIcon[BattleInfo.myHeroID - 1];//玩家1背景英雄icon

		//设置装备
		Image Player1_Equip_Icon = Player1.Find ("Equip/Equip_Icon").GetComponent<Image>();
		Image Player1_Equip_Frame = Player1.Find ("Equip/Sprite_Frame").GetComponent<Image>();
		Player1.Find ("Equip/Text_Name").GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo (jsonScript.HeroEquipList, BattleInfo.myEquipID, "equipName").ToString());//装备名字
		int Player1_Equip_Color = 0;//默认装备颜色等级为白色
		var Player1_EquipID = BattleInfo.myEquipID;
		if( Player1_EquipID > 0 ){
			// The colour tier is ceil(strength / 3) - 1, so strength 1 to 3 gives frame 0, 4 to 6
			// gives frame 1, and 7 gives frame 2.
			Player1_Equip_Color = Mathf.CeilToInt( int.Parse(jsonScript.GetTableInfo (jsonScript.HeroEquipList, Player1_EquipID, "strength").ToString ()) / 3f) - 1;//装备颜色等级
			Player1_Equip_Icon.sprite = ResScript.EquipIcon[Player1_EquipID -1];
		}else{
			// An id of 0 means no equipment, shown as the empty slot sprite with the default frame
			// 0.
			Player1_Equip_Icon.sprite = ResScript.Soldier_Slot;
		}
		Player1_Equip_Frame.sprite = ResScript.Icon_Frame [ Player1_Equip_Color ];//装备icon

		//设置玩家1的上阵士兵
		Transform Soldiers1 = Player1.Find ("Soldiers_Bottom");
		Image Soldier1_Slot1 = Soldiers1.Find ("Soldier_Slot1").GetComponent<Image>();
		Image Soldier1_Slot2 = Soldiers1.Find ("Soldier_Slot2").GetComponent<Image>();
		Image Soldier1_Slot3 = Soldiers1.Find ("Soldier_Slot3").GetComponent<Image>();
		Image Soldier1_Slot4 = Soldiers1.Find ("Soldier_Slot4").GetComponent<Image>();
		Image Soldier1_Slot5 = Soldiers1.Find ("Soldier_Slot5").GetComponent<Image>();
		// The first soldier is read without a zero check, so mySoldier1 must be at least 1.
		Soldier1_Slot1.sprite = ResScript.SoldierIcon [BattleInfo.mySoldier1 - 1]; //玩家1 第1个士兵
		Soldier1_Slot2.sprite = BattleInfo.mySoldier2 > 0 ?  ResScript.SoldierIcon [BattleInfo.mySoldier2 - 1] : ResScript.Soldier_Slot; //玩家1 第2个士兵
		Soldier1_Slot3.sprite = BattleInfo.mySoldier3 > 0 ?  ResScript.SoldierIcon [BattleInfo.mySoldier3 - 1] : ResScript.Soldier_Slot; //玩家1 第3个士兵
		Soldier1_Slot4.sprite = BattleInfo.mySoldier4 > 0 ?  ResScript.SoldierIcon [BattleInfo.mySoldier4 - 1] : ResScript.Soldier_Slot; //玩家1 第4个士兵
		Soldier1_Slot5.sprite = BattleInfo.mySoldier5 > 0 ?  ResScript.SoldierIcon [BattleInfo.mySoldier5 - 1] : ResScript.Soldier_Slot; //玩家1 第5个士兵

		//战斗双方信息-右边玩家
		Transform Player2 = CurItem.Find ("Player2");
		Player2.Find ("Text_Name").GetComponent<Text>().text = BattleInfo.opName;
		Player2.Find ("Icon_WinLose").GetComponent<Image>().sprite = BattleInfo.win == 0 ? ResScript.FlagWin : ResScript.FlagLose;

		Text Player2_HeroName= Player2.Find ("Sprite_BG/Text_HeroName").GetComponent<Text>();
		Image Player2_Hero_Icon = Player2.Find ("Sprite_BG/Sprite_Icon").GetComponent<Image>();
		Player2_HeroName.text = Localization.Get(jsonScript.GetTableInfo (jsonScript.HeroSkillList, BattleInfo.opHeroID, "heroName").ToString ());//玩家2背景英雄
		// With opHeroID 0, the icon sprite is left as it was.
		if( BattleInfo.opHeroID > 0 )
			Player2_Hero_Icon.sprite = ResScript.HeroIcon[BattleInfo.opHeroID - 1];

		//设置装备
		Image Player2_Equip_Icon = Player2.Find ("Equip/Equip_Icon").GetComponent<Image>();
		Image Player2_Equip_Frame = Player2.Find ("Equip/Sprite_Frame").GetComponent<Image>();
		Player2.Find ("Equip/Text_Name").GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo (jsonScript.HeroEquipList, BattleInfo.opEquipID, "equipName").ToString());//装备名字
		int Player2_Equip_Color = 0;//默认装备颜色等级为白色
		var Player2_EquipID = BattleInfo.opEquipID;
		if( Player2_EquipID > 0 ){
			Player2_Equip_Color = Mathf.CeilToInt( int.Parse(jsonScript.GetTableInfo (jsonScript.HeroEquipList, Player2_EquipID, "strength").ToString ()) / 3f) - 1;//装备颜色等级
			Player2_Equip_Icon.sprite = ResScript.EquipIcon[Player2_EquipID -1];
		}else{
			Player2_Equip_Icon.sprite = ResScript.Soldier_Slot;
		}
		Player2_Equip_Frame.sprite = ResScript.Icon_Frame [ Player2_Equip_Color ];//装备icon

		//玩家2的上阵士兵
		Transform Soldiers2 = Player2.Find ("Soldiers_Bottom");
		Image Soldier2_Slot1 = Soldiers2.Find ("Soldier_Slot1").GetComponent<Image>();
		Image Soldier2_Slot2 = Soldiers2.Find ("Soldier_Slot2").GetComponent<Image>();
		Image Soldier2_Slot3 = Soldiers2.Find ("Soldier_Slot3").GetComponent<Image>();
		Image Soldier2_Slot4 = Soldiers2.Find ("Soldier_Slot4").GetComponent<Image>();
		Image Soldier2_Slot5 = Soldiers2.Find ("Soldier_Slot5").GetComponent<Image>();
		// For the opponent a zero id shows the empty slot sprite, so a reused row does not keep
		// an icon from a different battle.
		if(BattleInfo.opSoldier1 > 0)
		{			Soldier2_Slot1.sprite = ResScript.SoldierIcon [BattleInfo.opSoldier1 - 1]; } else { Soldier2_Slot1.sprite = ResScript.Soldier_Slot; }//玩家2 第1个士兵
		if(BattleInfo.opSoldier2 > 0)
		{			Soldier2_Slot2.sprite = ResScript.SoldierIcon [BattleInfo.opSoldier2 - 1]; } else { Soldier2_Slot2.sprite = ResScript.Soldier_Slot; }//玩家2 第2个士兵
		if(BattleInfo.opSoldier3 > 0)
		{			Soldier2_Slot3.sprite = BattleInfo.opSoldier3 > 0 ?  ResScript.SoldierIcon [BattleInfo.opSoldier3 - 1] : ResScript.Soldier_Slot; } else { Soldier2_Slot3.sprite = ResScript.Soldier_Slot; }//玩家2 第3个士兵
		if(BattleInfo.opSoldier4 > 0)
		{			Soldier2_Slot4.sprite = BattleInfo.opSoldier4 > 0 ?  ResScript.SoldierIcon [BattleInfo.opSoldier4 - 1] : ResScript.Soldier_Slot; } else { Soldier2_Slot4.sprite = ResScript.Soldier_Slot; }//玩家2 第4个士兵
		if(BattleInfo.opSoldier5 > 0)
		{			Soldier2_Slot5.sprite = BattleInfo.opSoldier5 > 0 ?  ResScript.SoldierIcon [BattleInfo.opSoldier5 - 1] : ResScript.Soldier_Slot; } else { Soldier2_Slot5.sprite = ResScript.Soldier_Slot; }//玩家2 第5个士兵

		// Tags the row with its record id so that fn_UpdateItem can find it.
		CurItem.GetComponent<Button_ParaIDs> ().ListID = ID;
	}
	/// <summary>
	/// Refills only the first row whose tag equals listID, turning the id back into a list index
	/// through fn_GetListPosID_Record. If no row matches, nothing changes.
	/// </summary>
	public void fn_UpdateItem(int listID)
	{	Avatar player = UI.inst.player();
		foreach (RectTransform item in Scrooll_ItemParent) {
			var id = item.GetComponent<Button_ParaIDs> ().ListID;
			if (id == listID) {
				fn_SetParament (player.fn_GetListPosID_Record (listID), item);
				return;
			}
		}
	}
	/// <summary>
	/// Gated on self, so no refresh runs before fn_Init_GetListData has been called, and only while
	/// the list is shown.
	/// </summary>
	public void Update() {
		if (self && this.gameObject.activeInHierarchy) {
			fn_CheckUpdateList ();
		}
	}
	public override void Sub_OnEnable() {
		Debug.Log ("activeInHierarchy:" + this.gameObject.activeInHierarchy.ToString () + "  self:" + self);
		fn_ClearAllItem ();
		fn_CopyItem ();
	}
	void fn_CheckUpdateList(){
		// Counts whole minutes of game time, so Time.time 125 gives 2. BackTime starts at 0, so
		// the first refresh comes after 60 seconds and then one follows each minute boundary.
		int CurTime = (int)(Time.time/60);
		if (CurTime - BackTime >= 1) {//每隔1分钟检测刷新
			BackTime = CurTime;
			fn_RefurbishItems ();
		}
	}
}
