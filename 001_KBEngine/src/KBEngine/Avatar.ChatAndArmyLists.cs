/*
 * Handles server callbacks and requests for the player's own avatar in two areas: friend private
 * chat, and the hero, soldier-type, equipment and shop lists. Chat flows from onReciveNewChat,
 * which marks friends as unread and calls reqGetPrivateChat for the conversation that is open, to
 * respGetPrivateChat, which sorts the returned rows, caches them in the friend's talks and redraws
 * the chat window when it shows that friend. The bulk list callbacks turn each server dictionary
 * into a Dictionary<string,int> row through the fn_Translate_* helpers and split the rows into a
 * main list and a "still" list. They record each ID's state in HeroID_LastDate, SoldierID_CanUse
 * or EquipID_CanUse, so the bulk lists must be loaded before the single-item update callbacks,
 * which read those maps to decide whether to replace a row in place or move it between lists.
 * reqChangeHero and reqSetSoldier turn on a full-screen black overlay and isWaitingReq before
 * calling the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace KBEngine
{
	//	玩家自己
	public partial class Avatar : GameObject
	{
		//		好友	================

		public void onReciveNewChat(List<System.Object> ID_LIST) {
			//	这里是有新消息对话，但对话具体内容并为传来，需要再次请求对话内容
			Debug.Log("新对话数量：" + ID_LIST.Count);
			try{	
				// Each element is unboxed to ulong, so an ID boxed as any other type throws
				// InvalidCastException, which ends the whole loop in the catch below.
				foreach(ulong ID_newChat in ID_LIST)
				{
					KeyValuePair <int, FriendInfo> friendInfo = GetFriendInfo_byUID(ID_newChat);
					// GetFriendInfo_byUID yields a null Value for an ID with no friend entry, so
					// unknown senders skip the unread flag and list reordering but still reach the
					// chat-window check below.
					if(friendInfo.Value != null)
					{
						friendInfo.Value.hasNewChat = true;
						if(Friends_SetParament.self)
						{
							// While the small menu is hidden, the friend's row is moved to index 0
							// of FriendList_ID so friends with new messages appear at the top; the
							// Key from the lookup is turned into a list position by
							// fn_GetListPosID_Friend.
							if(!SmallMenu.self.fn_GetMenuShow()){
								Dictionary<string, int> rowInfo = FriendList_ID [fn_GetListPosID_Friend(friendInfo.Key)];
								FriendList_ID.Remove(rowInfo);
								FriendList_ID.Insert(0, rowInfo);
							}
							if(Friends_SetParament.self)Friends_SetParament.self.fn_RefurbishItems ();
						}
					}
					// Only the conversation currently open in a present chat window fetches its
					// content right away; every other new chat only lights the friend button's
					// corner icon and plays the tip sound.
					if(Check_IsCurTalkAndOpenFriend(ID_newChat)){
						reqGetPrivateChat(ID_newChat);
					}else{
						if(SendTalks_Friend.self){
							SendTalks_Friend.self.fn_ShowFrdBtnCornIcon(true);
							SendTalks_Friend.self.fn_NewTalkSoundTips();
						}
					}
				}
			}catch(System.Exception e){
				UI.inst.AddTestText_Error(e);
			}
		}
		/// <summary>
		/// Call this only while the friend panel exists, because its refresh is invoked without a
		/// presence check; the refresh redraws the list with the new current talk.
		/// </summary>
		public void fn_SetCurTalk(ulong pId){
			curTalkID = pId;
			Friends_SetParament.self.fn_RefurbishItems ();
		}
		/// <summary>
		/// Linear search of FriendList_Info by player ID; returns an empty string when no friend
		/// matches.
		/// </summary>
		public string fn_GetFriendName(ulong pId){
			foreach(KeyValuePair <int, FriendInfo> i in FriendList_Info){
				if(pId == i.Value.pID)return i.Value.name;
			}
			return "";
		}
		/// <summary>
		/// Rebuilds the chat window from the in-memory talks cache only, without a server call;
		/// each cached entry becomes a {name, content} pair in stored order.
		/// </summary>
		public void fn_ShowLocalTalk(ulong pId){
			//	读取本地内存对话对象数据
			FriendInfo talkInfo = GetFriendInfo_byUID(pId).Value;
			Debug.Log("读取本地存储的对话，数量：" + talkInfo.talks.Count + "  当前对话curTalkID：" + curTalkID + "  pId:" + pId);
			List <string[]> InfoList = new List<string[]>();
			foreach (Dictionary<string, string> rowInfo in talkInfo.talks) {
				InfoList.Add (new string[]{ rowInfo["name"], rowInfo["content"] });
			}
			SendTalks_Friend.self.Shell_CreateAllTalks(InfoList);
		}
		/// <summary>
		/// Sends the friend's stored chatID, which respGetPrivateChat sets to the newest chatID
		/// received, together with the player ID; isWaitingReq is cleared again at the end of
		/// respGetPrivateChat.
		/// </summary>
		public void reqGetPrivateChat(ulong pId){
			FriendInfo talkInfo = GetFriendInfo_byUID(pId).Value;
			Debug.Log("请求对话内容：" + pId + "  curTalkID:" + curTalkID);
			if(talkInfo != null){
				int chatId = talkInfo.chatID;
				Debug.Log("curTalkID:" + curTalkID + "  chatID:" + chatId);
				baseCall("reqGetPrivateChat", new object[] {pId, chatId});
				isWaitingReq = true;
			}else{Debug.Log("请求错误，玩家ID：" + pId);}
		}

		public void respGetPrivateChat(System.Collections.Generic.Dictionary<string, System.Object> CHAT_INFO_LIST)
		{ 
			List<System.Object> ret_ChatInfoList = (List <System.Object>)CHAT_INFO_LIST["values"];
			Debug.Log("请求到的对话量:  " + ret_ChatInfoList.Count + "  curTalkID:" + curTalkID);
			// An empty reply returns here, before the isWaitingReq reset at the end of this
			// method.
			if(ret_ChatInfoList.Count == 0)return;

			//	排序	
			ret_ChatInfoList.Sort (
				delegate(System.Object a, System.Object b) {       
					Dictionary<string, System.Object> rowA = (Dictionary<string, System.Object>)a;    
					Dictionary<string, System.Object> rowB = (Dictionary<string, System.Object>)b;

					// Sorting ascending by chatID makes the last element the newest message, which
					// the lines below use to find the conversation partner and the chatID to
					// store.
					return ((int)rowA["chatID"]).CompareTo((int)rowB["chatID"]);
				}
			);

			Dictionary<string, System.Object> LastRowInfo = (Dictionary<string, System.Object>)ret_ChatInfoList[ret_ChatInfoList.Count - 1];
			ulong LastSenderID = (ulong)LastRowInfo ["senderID"];
			ulong LastReciverID = (ulong)LastRowInfo ["reciverID"];
			int curChatID = (int)LastRowInfo ["chatID"];
			// The partner is whichever side of the newest message is not the player: with selfID
			// 5, a last row from sender 5 to receiver 9 gives oppID 9, and a row from sender 9
			// gives 9 too.
			ulong oppID = LastSenderID != selfID ? LastSenderID : LastReciverID;

			Debug.Log("对话量:  " + ret_ChatInfoList.Count + "  oppID:" + oppID + "  LastSenderID:" + LastSenderID
				+ "  LastReciverID:" + LastReciverID + "  selfID:" + selfID);
			KeyValuePair <int, FriendInfo> oppInfo = GetFriendInfo_byUID(oppID);
			FriendInfo ret_friendInfo = oppInfo.Value;
			List <string[]> InfoList = new List<string[]>();
			//	保存最后一次聊天记录到本地
			foreach(Dictionary<string, System.Object> rowInfo in ret_ChatInfoList)
			{
				string senderName = rowInfo["senderName"].ToString();
				string content = rowInfo["content"].ToString();

				if (ret_friendInfo != null) {
					// The talks list is capped at MaxTalkCount by dropping the oldest entry before
					// each append, so it keeps the most recent messages; rows for an unknown
					// partner are neither cached nor displayed.
					if(ret_friendInfo.talks.Count >= MaxTalkCount)ret_friendInfo.talks.RemoveAt(0);
					Dictionary<string, string> talk_info = new Dictionary<string, string> ();
					talk_info.Add ("name", senderName);
					talk_info.Add ("content", content);
					ret_friendInfo.chatID = curChatID;
					ret_friendInfo.talks.Add (talk_info);
					InfoList.Add (new string[]{senderName, content});
				}
			}
			// Only when this partner is the open conversation is the unread flag cleared and the
			// friend row and chat window redrawn; otherwise the messages are only cached.
			if(Check_IsCurTalkAndOpenFriend(oppID)){
				//	判断请求的玩家对话信息是否目前正在聊天的对象，是则刷新显示
				ret_friendInfo.hasNewChat = false;
				Friends_SetParament.self.fn_UpdateItem(oppInfo.Key);
				Debug.Log("最终请求对话量显示：" + ret_friendInfo.talks.Count);
				SendTalks_Friend.self.Shell_CreateAllTalks(InfoList);
			}
			// The corner icon is hidden only when there are no pending friend requests and no
			// unread friend talks left.
			if(!fn_HasUnclear_ReqFriend() && !fn_HasUnclear_FriendTalk())SendTalks_Friend.self.fn_ShowFrdBtnCornIcon(false);
			isWaitingReq = false;
		}

		private bool Check_IsCurTalkAndOpenFriend(ulong talkId){
			// True only when the ID is the current talk and the chat window instance is present.
			return (curTalkID == talkId && SendTalks_Friend.self);
		}

		public void reqPlayerDetailsInfo(ulong uId){
			Debug.Log("请求查看好友信息：" + uId);
			baseCall("reqPlayerDetailsInfo",  uId);
		}

		/// <summary>
		/// Stores the whole reply in PlayerDetailsInfo before handing it to the player-info view,
		/// so the last viewed player's details stay available afterward.
		/// </summary>
		public void respPlayerDetailsInfo(System.Collections.Generic.Dictionary<string, System.Object> PLAYER_DETAILS_INFO){
			Debug.Log("玩家数据信息量:  " + PLAYER_DETAILS_INFO.Count);
			PlayerDetailsInfo = PLAYER_DETAILS_INFO;
			PlayerInfo.self.fn_ViewPlayerInfo (PLAYER_DETAILS_INFO);
		}


		//		武将数据	================
		/*武将数据处理流程：
			onHeroInfoList “请求数据反馈，加载所有武将信息，分为 可用武将 和 静候武将 两个大块
			武将升级更新： onUpdateHeroInfo 或者 onUpdateHeroInfoList
			武将抽卡获取： onUpdateHeroInfo 或者 onUpdateHeroInfoList
			武将替换：	 专有的Resp消息反馈
		*/
		public void onHeroInfoList(System.Collections.Generic.Dictionary<string, System.Object> HERO_INFO_LIST){
			// Load from the server: each hero's converted lastDate is recorded with Add, so a
			// second load without clearing HeroID_LastDate throws on the first repeated HeroID.
			List<System.Object> list = (List <System.Object>)HERO_INFO_LIST["values"];
			Debug.Log(">TimeDay:" + LocalTime.GetDateNum() + "  listinfos:" + list.Count);
			foreach (Dictionary<string, System.Object> infos in list) {
				int key = (int)infos ["HeroID"];
				Dictionary<string, int> row = fn_Translate_Hero (infos);
				int lastDate = row ["lastDate"];

				HeroID_LastDate.Add (key, lastDate);

				// lastDate here is already converted by fn_Translate_Hero: -1 goes to the main
				// list and 0 or more remaining days goes to the still list. A converted value
				// below -1, such as raw 95 on day 100 giving -5, is recorded in the map but lands
				// in neither list.
				if(lastDate == -1){
					List_Hero.Add(row);
				}else if(lastDate >= 0){
					List_Hero_Still.Add(row);
				}
			}
			Debug.Log ("--打印所有主将配置：" + List_Hero.Count + "  静候：" + List_Hero_Still.Count);
		}

		public void onBarrackInfoList(System.Collections.Generic.Dictionary<string, System.Object> BARRACK_INFO_LIST){
			List<System.Object> list = (List <System.Object>)BARRACK_INFO_LIST["values"];
			foreach (Dictionary<string, System.Object> infos in list) {
				Dictionary<string, int> row = fn_Translate_Soldier (infos);
				int typeID = (int)infos ["typeID"];
				// canUse arrives boxed as a byte and must be unboxed as byte before widening to
				// int; unboxing straight to int would throw.
				int canUse = (byte)infos ["canUse"];
				// Add throws on a repeated typeID, so this load expects each soldier type once and
				// an empty SoldierID_CanUse.
				SoldierID_CanUse.Add (typeID, canUse);
				if (canUse == 1) {
					List_Soldier.Add (row);
				} else {
					List_Soldier_Still.Add (row);
				}
			}
			Debug.Log ("兵种数：" + List_Soldier.Count);
			foreach (Dictionary<string, int> row in List_Soldier) {
				string logStr = getJsonSoldierName (row ["typeID"]) ?? "";
				foreach (KeyValuePair <string, int>  info in row) {
					logStr += "  " + info.Key + ":" + info.Value;
				}
			}
		}

		public void onEquipInfoList(System.Collections.Generic.Dictionary<string, System.Object> EQUIP_INFO_LIST)
		{
			Debug.Log("onEquipInfoList:" + EQUIP_INFO_LIST.Count);
			foreach(Dictionary<string, System.Object> infos in (List <System.Object>)EQUIP_INFO_LIST["values"])
			{
				Dictionary<string, int>	row = fn_Translate_Equip (infos);
				int equipID = (int)infos ["equipID"];
				int num	 	= (int)infos ["num"];
				int canUse 	= (byte)infos ["canUse"];

				// Only equipment whose converted lastDate is 0 or more gets an EquipID_CanUse
				// entry; rows with -1 are left out of the map, so onUpdateEquipInfo later finds
				// them by searching List_Equip instead.
				if (row ["lastDate"] >= 0) {
					EquipID_CanUse.Add (equipID, canUse);
				}
					
				// Main-list membership uses canUse or a positive count, so an unusable item with
				// num 3 still goes to List_Equip.
				if (canUse == 1 || num > 0) {	//宝物数量超过1的意味者这个物品是素材。素材也算主配置。
					List_Equip.Add (row);
				} else {
					List_Equip_Still.Add (row);
				}
				
			}
			// Sorted right after loading, before the per-row log lines below.
			fn_SortEquipList ();//	顺便排序一下宝物表
			Debug.Log ("装备数：" + List_Equip.Count);
			foreach (Dictionary<string, int> row in List_Equip) {
				string logStr = getJsonEquipName (row ["equipID"]) ?? "";
				foreach (KeyValuePair <string, int>  info in row) {
					logStr += "  " + info.Key + ":" + info.Value;
				}
				Debug.Log (logStr);
			}
			foreach (Dictionary<string, int> row in List_Equip_Still) {
				string logStr = getJsonEquipName (row ["equipID"]) ?? "";
				foreach (KeyValuePair <string, int>  info in row) {
					logStr += "  " + info.Key + ":" + info.Value;
				}
				Debug.Log (logStr);
			}
		}

		/// <summary>
		/// Rebuilds List_Shop from the HeroEquipList table on every call, joining each shop row
		/// with the player's owned count and lastDate from the equipment list; items the player
		/// does not own get num 0 and lastDate 0.
		/// </summary>
		public void fn_onShopList(){
			Debug.Log ("------fn_onShopList:" + List_Shop.Count);
			if (List_Shop.Count > 0)List_Shop.Clear ();
			for (int i = 0; i < JSonLoader.self.HeroEquipList.Count; i++) {
				JsonData infos = (JsonData)JSonLoader.self.HeroEquipList [i];
				Dictionary<string, int> row = new Dictionary<string, int>();
				int id 		= int.Parse(infos["id"].ToString());
				int inShop	= int.Parse(infos["inShop"].ToString());
				int shopID 	= int.Parse(infos["shopID"].ToString());

				bool AddCountry = false;
				// inShop 2 rows are country items and are included only when their country field
				// equals the player's Country.
				if (inShop == 2 && Country == int.Parse (infos ["country"].ToString ())) {
					AddCountry = true;
				}
				if(inShop == 1 || AddCountry){	//所有商店  country 00 01 02 03 04

					row.Add("id", id);
					row.Add("strength", int.Parse(infos["strength"].ToString()));
					row.Add("copper", int.Parse(infos["copper"].ToString()));
					row.Add("gold", int.Parse(infos["gold"].ToString()));
					row.Add("buyNum", Sub_GetCurBuyNum (id));
					row.Add("inShop", inShop);
					row.Add("shopID", shopID);
					int useId = int.Parse (infos ["useId"].ToString ());
					row.Add("useId", useId);

					int num = 0;
					int lastDate = 0;
					Dictionary<string, int> equipInfo = fn_GetListInfo_Equip (id);
					if (equipInfo != null) {
						num = equipInfo ["num"];
						lastDate = equipInfo ["lastDate"];
					}
					row.Add ("num", num);
					row.Add ("lastDate", lastDate);

					List_Shop.Add(row);
				}
			}
			//	按wiki上的顺序排
			List_Shop.Sort(delegate(Dictionary<string, int> a, Dictionary<string, int> b){
				return a["shopID"].CompareTo(b["shopID"]);
			});
			//	挪国家宝物去素材前（16xxx素材要移动到最下有移动效果，这里得先把国家宝物移到素材之前）
			int countryPos = 0;
			int materialPos = 0;
			// Scanning stops at the first row with id 32; countryPos ends as the last country item
			// found before that row.
			for(int i = 0; i < List_Shop.Count; i++){
				if(List_Shop [i] ["inShop"] == 2)countryPos = i;
				else if(List_Shop [i] ["id"] == 32){materialPos = i;break;}
			}
			// A country item at index 0 is not moved.
			if(countryPos > 0){
				Dictionary <string, int> countryEId = new Dictionary<string, int>();
				countryEId = List_Shop [countryPos];
				List_Shop.RemoveAt (countryPos);
				// The -1 offsets the shift from RemoveAt: with the country item at 3 and id 32 at
				// 10, removal moves id 32 to 9, and inserting at 9 puts the country item directly
				// before it. This relies on a row with id 32 existing after the country item.
				List_Shop.Insert (materialPos - 1, countryEId);
			}
		}

		/// <summary>
		/// Every shop row whose id matches is updated with the new lastDate and num, and its buyNum
		/// is recomputed.
		/// </summary>
		private void fn_UpdateShopList(Dictionary<string, int> shopList){
			int equipID = shopList ["equipID"];
			Debug.Log ("在商店中查找并更新  EquipID：" + equipID);
			for (int i = 0; i < List_Shop.Count; i++) {
				if (List_Shop [i] ["id"]	 == equipID) {
					List_Shop [i] ["lastDate"] = shopList ["lastDate"];
					List_Shop [i] ["num"] = shopList ["num"];
					List_Shop [i] ["buyNum"] = Sub_GetCurBuyNum (equipID);
				}
			}
		}

		private Dictionary<string, int> fn_Translate_Hero(Dictionary<string, System.Object> HERO_INFO){
			int HeroID 			= (int)HERO_INFO ["HeroID"];
			int EquipID 		= (int)HERO_INFO ["EquipID"];
			int SoldierID1 		= (int)HERO_INFO ["SoldierID1"];
			int SoldierID2 		= (int)HERO_INFO ["SoldierID2"];
			int SoldierID3 		= (int)HERO_INFO ["SoldierID3"];
			int SoldierID4 		= (int)HERO_INFO ["SoldierID4"];
			int SoldierID5 		= (int)HERO_INFO ["SoldierID5"];
			int Stamina			= (int)HERO_INFO ["Stamina"];
			int HeroHp 			= (int)HERO_INFO ["HeroHp"];
			int Level 			= (int)HERO_INFO ["Level"];
			int Exp 			= (int)HERO_INFO ["Exp"];
			int lastDate 		= (int)HERO_INFO ["lastDate"];
			int recruitPriceType= (int)HERO_INFO ["recruitPriceType"];
			int recruitPrice 	= (int)HERO_INFO ["recruitPrice"];
			int recruitDate 	= (int)HERO_INFO ["recruitDate"];

			// A positive lastDate is a stored day stamp and is turned into days left: stamp 120 on
			// day 100 gives 20. Values 0 and -1 pass through unchanged.
			if (lastDate > 0) {
				lastDate -= LocalTime.GetDateNum ();	//	转换为真正的到期天数而不是记录的时间标签
			}
			if (recruitDate > 0) {
				// recruitDate becomes days left in the dismiss window: recruitDate 100,
				// DismissDayNum 7 and day 103 give 4.
				recruitDate += DismissDayNum - LocalTime.GetDateNum ();	//	换算时间
			}

			List<System.Object> Abilities = (List <System.Object>)HERO_INFO ["Abilities"];
			int Ability_PointNum = (int)HERO_INFO ["AbilityPoint"];

			Dictionary<string, int>	row = new Dictionary<string, int> ();
			row.Add("HeroID", HeroID);
			row.Add("EquipID", EquipID);
			row.Add("SoldierID1", SoldierID1);
			row.Add("SoldierID2", SoldierID2);
			row.Add("SoldierID3", SoldierID3);
			row.Add("SoldierID4", SoldierID4);
			row.Add("SoldierID5", SoldierID5);
			row.Add("Stamina", Stamina);
			row.Add("HeroHp", HeroHp);
			row.Add("Level", Level);
			row.Add("Exp", Exp);
			row.Add("lastDate", lastDate);
			row.Add("recruitPriceType", recruitPriceType);
			row.Add("recruitPrice", recruitPrice);
			row.Add("recruitDate", recruitDate);
			row.Add("AbilityPoint", Ability_PointNum);
			// One entry per ability type 1 to 8, keyed by that type's name from the ability table,
			// holding the highest level of that type the hero owns, or 0 when it owns none.
			row.Add(GetAbilityName_ByType(1), GetAbilityMaxLevel(Abilities, 1));
			row.Add(GetAbilityName_ByType(2), GetAbilityMaxLevel(Abilities, 2));
			row.Add(GetAbilityName_ByType(3), GetAbilityMaxLevel(Abilities, 3));
			row.Add(GetAbilityName_ByType(4), GetAbilityMaxLevel(Abilities, 4));
			row.Add(GetAbilityName_ByType(5), GetAbilityMaxLevel(Abilities, 5));
			row.Add(GetAbilityName_ByType(6), GetAbilityMaxLevel(Abilities, 6));
			row.Add(GetAbilityName_ByType(7), GetAbilityMaxLevel(Abilities, 7));
			row.Add(GetAbilityName_ByType(8), GetAbilityMaxLevel(Abilities, 8));
			return row;
		}

		public string GetAbilityName_ByID(int id)
		{
			// Looks up the name column of the ability table row with the given id.
			return JSonLoader.self.GetTableInfo (JSonLoader.self.HeroAbilityList, id, "name").ToString ();
		}

		public string GetAbilityName_ByType(int typeID)
		{
			return JSonLoader.self.GetTableRow_ByValue (JSonLoader.self.HeroAbilityList, "type", typeID.ToString())["name"].ToString ();
		}

		/// <summary>
		/// Linear search of the ability table for the first row with both type and level matching;
		/// returns its maxForce, or 0 when none matches.
		/// </summary>
		public int GetValue_ByType_ByLevel(int Type, int Level){
			for (int i = 0; i < JSonLoader.self.HeroAbilityList.Count; i++) {
				JsonData sc = (JsonData)JSonLoader.self.HeroAbilityList [i];
				int type = int.Parse (sc ["type"].ToString ());
				int l = int.Parse (sc ["level"].ToString ());
				if (type == Type && l == Level) {
					return int.Parse (sc ["maxForce"].ToString ());
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns the highest table level among the hero's abilities of this type. After the first
		/// match, the first row that does not match ends the scan, so the hero's abilities of one
		/// type are expected to sit together in the table. For example, with type-2 rows 21 (level
		/// 1), 22 (level 2) and 23 (level 3), a hero owning 21 and 22 stops at 23 and gets 2.
		/// </summary>
		public int GetAbilityMaxLevel(List <System.Object>HeroAbilities, int typeID){
			bool Overpass = false;
			int level = 0;
			for (int i = 0; i < JSonLoader.self.HeroAbilityList.Count; i++) {	//	遍历特技的列表icsv
				JsonData sc = (JsonData)JSonLoader.self.HeroAbilityList [i];
				int id = int.Parse (sc ["id"].ToString ());
				int curTypeID = int.Parse (sc ["type"].ToString ());
				if(HeroAbilities.Contains(id) && curTypeID == typeID){
					//	表2 中包含的特技 id  而且 type与此处获取的相同  也就是相同类型的特技在此时选择的max
					Overpass = true;
					int l = int.Parse (sc ["level"].ToString ());
					if (l > level)level = l;
				} else if (Overpass)break;	//	表2遍历到此，如果只前满足的条件已经通过，则已经不需要再遍历了，跳出
			}
			return level;
		}


		/// <summary>
		/// Converts a barrack entry to a row with the same lastDate rule as heroes: a positive
		/// stamp becomes days left.
		/// </summary>
		private Dictionary<string, int> fn_Translate_Soldier(Dictionary<string, System.Object> BARRACK_INFO){
			int typeID 	= (int)BARRACK_INFO ["typeID"];
			int canUse 	= (byte)BARRACK_INFO ["canUse"];
			int lastDate = (int)BARRACK_INFO ["lastDate"];

			if(lastDate > 0){
				lastDate -= LocalTime.GetDateNum ();
			}

			Dictionary<string, int>	row = new Dictionary<string, int> ();
			row.Add("typeID", typeID);
			row.Add("lastDate", lastDate);
			row.Add("canUse", canUse);
			return row;
		}

		/// <summary>
		/// Builds the equipment row; showID comes from the equip table, and buyNum from
		/// Sub_GetCurBuyNum.
		/// </summary>
		private	Dictionary<string, int> fn_Translate_Equip(Dictionary<string, System.Object> EQUIP_INFO){
			int equipID = (int)EQUIP_INFO ["equipID"];
			int canUse 	= (byte)EQUIP_INFO ["canUse"];
			int lastDate = (int)EQUIP_INFO ["lastDate"];

			if (lastDate > 0) {
				lastDate -= LocalTime.GetDateNum ();
			}

			int useRec1 = (int)EQUIP_INFO ["useRec1"];
			int useRec2 = (int)EQUIP_INFO ["useRec2"];
			int useCurr = (int)EQUIP_INFO ["useCurr"];
			if (useRec1 > 0 || useRec2 > 0) {
				Debug.Log ("useRec1:" + useRec1 + "  useRec2:" + useRec2 + "  useCurr:" + useCurr);
			}

			int num 	= (int)EQUIP_INFO ["num"];
			int favorite 	= (byte)EQUIP_INFO ["favorite"];

			Dictionary<string, int>	row = new Dictionary<string, int> ();
			row.Add("equipID", equipID);
			row.Add("canUse", canUse);
			row.Add("lastDate", lastDate);
			row.Add("useRec1", useRec1);
			row.Add("useRec2", useRec2);
			row.Add("useCurr", useCurr);
			row.Add("num", num);
			row.Add("showID", int.Parse (JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, equipID, "showID").ToString()));
			row.Add("buyNum", Sub_GetCurBuyNum(equipID));
			// Side effect on every translation, in both the bulk load and single updates: a
			// favorited item whose table strength is 7 or more gets a removal request sent, and
			// the row stores favorite 0 right away without waiting for a reply.
			if(int.Parse (JSonLoader.self.GetTableInfo (JSonLoader.self.HeroEquipList, equipID, "strength").ToString ()) >= 7 && favorite == 1){					//	特殊设定  7星的宝物装备中则需要去册  （因为再取册会消耗过多装备，不是设计师预期的）
				reqRemoveEquipmentFromFavorites (equipID);
				favorite = 0;
			}
			row.Add ("favorite", favorite);

			return row;
		}

		//	刷新武将数据
		//	Resp="OK!" Result="({'HeroID': 10016, 'EquipID': 10000, 'SoldierID1': -1, 'SoldierID2': -1, 'SoldierID3': -1, 'SoldierID4': -1, 'SoldierID5': -1, 'Stamina': 60, 'HeroHp': 1, 'Level': 1, 'Exp': 0, 'lastDate': 30, 'recruitPriceType': 1, 'recruitPrice': 0, 'Abilities': [], 'AbilityPoint': 0})"
		public void onUpdateHeroInfo(System.Collections.Generic.Dictionary<string, System.Object> HERO_INFO){
			int 	 HeroID 		= (int)HERO_INFO ["HeroID"];
			int 	 lastDate 		= (int)HERO_INFO ["lastDate"];
			Debug.Log("onUpdateHeroInfo:" + HeroID + "  lastDate:" + lastDate);

			// The previous level is kept in OldHeroLevel before the row is replaced, so a later
			// check can detect a level-up.
			Dictionary<string, int> HeroInfo = fn_GetListInfo_Hero (HeroID);//	为了检测是否升级
			if (HeroInfo != null) {
				OldHeroLevel = HeroInfo ["Level"];
			}
			Dictionary<string, int>	row = fn_Translate_Hero (HERO_INFO);

			int posID = fn_GetListPosID_HeroStill (HeroID);
			bool condition1 = posID == -1;  // 武将不是在静候武将里
			// lastDate here is the raw server value; only -1 matters, and conversion leaves -1
			// unchanged.
			bool condition2 = (posID > -1 && lastDate != -1); // 解散武将中保留的已到期武将按照别人发来的修改数据刷新，未到期的武将视同  condition1 处理
			// An update is done in place only for a hero already recorded that is either outside
			// the still list or in it with lastDate other than -1; a still hero now arriving with
			// -1, or an unknown hero, takes the else branch and joins the main list.
			if (HeroID_LastDate.ContainsKey (HeroID) && (condition1 || condition2)) {
				// The recorded state in HeroID_LastDate chooses the list: -1 replaces the
				// main-list row, and a positive value replaces the still-list row. A recorded 0
				// changes nothing, and the recorded value itself is not updated here.
				if (HeroID_LastDate[HeroID] == -1) {
					List_Hero [fn_GetListPosID_Hero (HeroID)] = row;
					Debug.Log ("更新主将信息：" + HeroID + "  LastDate:" + HeroID_LastDate [HeroID]);
					if (Hero_SetParament.self && Hero_SetParament.self.transform) {
						Hero_SetParament.self.fn_UpdateItem (HeroID);
						// The hero on display is redrawn as well when it is the current base hero.
						if (HeroID == CurHeroID_Base) {
							Hero_SetParament.self.fn_ChangeHero_Show (HeroID, true);
						}
					}
				} else {
					if (HeroID_LastDate [HeroID] > 0) {		//	如果更新的主将，之前在静候区有
						Debug.Log ("id范围错误  HeroID：" + HeroID);
						List_Hero_Still [fn_GetListPosID_HeroStill (HeroID)] = row;
						if (StayHero_SetParament.self) {
							StayHero_SetParament.self.fn_UpdateItem (HeroID);
						}
					}
				}
			}else{
				// New or promoted hero: it is removed from the still list if present, appended to
				// the main list and recorded as -1, and each hero panel that is present is
				// refreshed.
				int ID = fn_GetListPosID_HeroStill (HeroID);
				Debug.Log ("奖励主将  HeroID:" + HeroID + "  posID:" + ID);
				if(ID > -1){
					List_Hero_Still.RemoveAt (ID);
					if (StayHero_SetParament.self) StayHero_SetParament.self.fn_CheckRemoveOneItem ();
				}
				List_Hero.Add (row);
				HeroID_LastDate [HeroID] = -1;
				if (Hero_SetParament.self) {
					Hero_SetParament.self.fn_AddItem ();
					Hero_SetParament.self.fn_RefurbishItems ();
				}
				if (Book1_Heros.self) {
					Book1_Heros.self.fn_RefurbishItems ();
				}
				if (heroPublish.self) {
					heroPublish.self.fn_CheckHeroPublish (true);
				}
			}
		}

		//	兵种解除解禁（每日零点至2点   临时解除，第二天自动消失）
		//	"_annonceExtendTime, {typeID:10038, canUse:1, lastDate:1}"
		//	"_annonceExtendTime, {typeID:10038, canUse:0, lastDate:-1}"
		public void onUpdateBarrackInfo(System.Collections.Generic.Dictionary<string, System.Object> BARRACK_INFO){
			// row is converted, but the canUse and lastDate read below are raw values; only canUse
			// drives the branches.
			Dictionary<string, int> row = fn_Translate_Soldier(BARRACK_INFO);
			int typeID 	= (int)BARRACK_INFO ["typeID"];
			int canUse 	= (byte)BARRACK_INFO ["canUse"];
			int lastDate = (int)BARRACK_INFO ["lastDate"];
			Debug.Log ("onUpdateBarrackInfo:  typeID:" + typeID + "  CanUse.ContainsKey:" 
				+ SoldierID_CanUse.ContainsKey (typeID) + "  newCanUse:" + canUse + "  lastDate:" + lastDate);
			if (SoldierID_CanUse.ContainsKey (typeID)) {
				// Four cases for a known type: usable stays usable and is replaced in place;
				// usable becoming unusable moves to the still list; unusable becoming usable moves
				// to the main list; unusable staying unusable is replaced in the still list.
				if(SoldierID_CanUse [typeID] == 1){	//	之前在可用兵种记录中
					if (canUse == 1) {		//	更新后依然在可用兵种中
						List_Soldier [fn_GetListPosID_Soldier (typeID)] = row;	//	只需要更新兵种的信息
						if (Soldier_SetParament.self) Soldier_SetParament.self.fn_UpdateItem (typeID);
					} else {						//	可用兵种 -》 锁定兵种得前提是canUse == 0
						List_Soldier.RemoveAt(fn_GetListPosID_Soldier (typeID));
						if (Soldier_SetParament.self) {
							Soldier_SetParament.self.fn_CheckRemoveOneItem ();
						}
						List_Soldier_Still.Add (row);
						if (StaySoldier_SetParament.self) {
							StaySoldier_SetParament.self.fn_AddItem ();
							StaySoldier_SetParament.self.fn_RefurbishItems ();
							// The "USESOLDIERS" tip and tips sequence are queued only when the
							// still-soldier panel exists.
							fn_AddTips ("USESOLDIERS", typeID);
							if (UI_ShowMode.self)UI_ShowMode.self.fn_WaitOpenTipsSequence (2);
						}
					}
				} else if (canUse == 1) {	//	锁定兵种 -》 可用兵种
					List_Soldier_Still.RemoveAt (fn_GetListPosID_SoldierStill (typeID));
					if (StaySoldier_SetParament.self) StaySoldier_SetParament.self.fn_CheckRemoveOneItem ();
					List_Soldier.Add (row);
					if (Soldier_SetParament.self) {
						Soldier_SetParament.self.fn_AddItem ();
						Soldier_SetParament.self.fn_RefurbishItems ();
					}
				} else {	//	之前锁定兵种（lastDate == 0）
					List_Soldier_Still [fn_GetListPosID_SoldierStill (typeID)] = row;
					if (StaySoldier_SetParament.self) {
						StaySoldier_SetParament.self.fn_UpdateItem (typeID);
					}
				}
				// The new canUse is recorded after the move, so the next update compares against
				// this state.
				SoldierID_CanUse[typeID] = canUse;
			} else {		//	如果兵种之前没有记录在案（有解锁时间限制的兵种）则加入之
				Debug.Log ("新解锁兵种：" + typeID);
				// An unrecorded type is added to the main list whatever its canUse value.
				SoldierID_CanUse.Add (typeID, canUse);
				List_Soldier.Add (row);
				if (Soldier_SetParament.self) {
					Soldier_SetParament.self.fn_AddItem ();
					Soldier_SetParament.self.fn_RefurbishItems ();
				}
			}
		}

		public void onUpdateEquipInfo(System.Collections.Generic.Dictionary<string, System.Object> EQUIP_INFO){
			Dictionary<string, int> row = fn_Translate_Equip(EQUIP_INFO);
			int equipID = (int)EQUIP_INFO ["equipID"];
			Debug.Log("更换装备信息onUpdateEquipInfo:" + equipID + "  Contains:" + EquipID_CanUse.ContainsKey(equipID));
			// The shop rows and equipment panel are refreshed before the list branch, so they
			// update even when the item is in neither list.
			fn_UpdateShopList (row);
			if(Eq_SetParament.self)Eq_SetParament.self.fn_UpdateItem (equipID);
			// Only items recorded with canUse 1 in the load are replaced directly in List_Equip;
			// items with no map entry or canUse 0 are searched for in the main list, then the
			// still list.
			if (EquipID_CanUse.ContainsKey (equipID) && EquipID_CanUse [equipID] == 1) {//equipID属于宝物设置中的任意一个宝物
				Debug.Log ("已有能用宝物：" + equipID);
				List_Equip [fn_GetListPosID_Equip (equipID)] = row;
				if(Equip_SetParament.self)Equip_SetParament.self.fn_UpdateItem (equipID);
			} else {											//	相反就是荒野宝物
				Debug.Log ("之前没有的宝物或物品：" + equipID);
				int posID = fn_GetListPosID_Equip (equipID);
				Debug.Log ("这里过12点会有在战场收到更新宝物消息出错的问题(7、26、38几个宝物出的问题)这里难道是只有静候宝物？  equipID:" + equipID + "  posID:" + posID);
				if (posID > -1) {		//荒野宝物中已有此宝物
					List_Equip [posID] = row;
					Debug.Log ("在主宝物区  posID：" + posID);
					if(Equip_SetParament.self)Equip_SetParament.self.fn_UpdateItem (equipID);
				} else {	//新宝物或者解禁静候宝物
					posID = fn_GetListPosID_EquipStill(equipID);
					Debug.Log ("在静候宝物区  posID：" + posID);
					if (posID > -1) {	//静候宝物中在    解禁静候宝物
						int still_posID = fn_GetListPosID_EquipStill (equipID);
						List_Equip_Still [still_posID] = row;	//静候装备列表中替换为新数据，而不是new一个
						if(StayEquip_SetParament.self)StayEquip_SetParament.self.fn_UpdateItem (equipID);
					}
					// canUse and lastDate are read raw from the message, so sub_respRecruitEquip
					// receives the unconverted lastDate, while num comes from the row.
					int canUse = (byte)EQUIP_INFO ["canUse"];
					int lastDate = (int)EQUIP_INFO ["lastDate"];
					Debug.Log ("可使用的宝物 lastDate:" + lastDate + "  num:" + row["num"] + "  canUse:" + canUse);
					if (canUse == 1) {
						sub_respRecruitEquip (equipID, lastDate, row ["num"]);
					}
				}
			}
			// Runs on every equipment update, since fn_Translate_Equip may have cleared a
			// favorite.
			if(HeroConfig.self)HeroConfig.self.fn_SetFavoriteUsedNum (GetFavoriteNum ());
		}


		//	切换主将		================
		public void fn_ShowFullScreenBlack(bool On_Off){
			// On starts the overlay with 0.2f and off with 0; isWaitingReq follows the same flag,
			// so the two are always switched together.
			if (On_Off) {
				UI_ShowMode.self.fn_StartFullScreenBlack (0.2f);
			} else {
				UI_ShowMode.self.fn_StartFullScreenBlack (0);
			}
			isWaitingReq = On_Off;
		}

		public void reqChangeHero(int HeroID)
		{
			fn_ShowFullScreenBlack (true);
			baseCall("reqChangeHero", HeroID);
		}

		// 成功  Resp="OK!" Result="({'HeroID': 10016, 'errorID': 0})"
		// 失败  Resp="NO ..." 具体错误code
		public void respChangeHero(int HeroID, int errorID)
		{
			Debug.Log ("收到替换主将：" + HeroID + "  errorID:" + errorID 
				+ "  Hero_SetParament.self:" + Hero_SetParament.self + "  get_tutorialID:" + get_tutorialID());
			// Any nonzero errorID leaves CurHeroID_Base unchanged; the overlay is cleared either
			// way at the end.
			if (errorID == 0) {
				CurHeroID_Base = HeroID;
				if (Hero_SetParament.self) {
					Hero_SetParament.self.fn_ChangeHero_Show (HeroID, true);
					//********************新手引导用
					if (guide == 3) {
						reqSetTutorialID (4);	//******保存引导第四步到服务器******。其余的保存放到上下文
						UI_ShowMode.self.fn_StartNewGuide();
					}
				}
			}
			fn_ShowFullScreenBlack (false);
		}

		//	设定兵种
		public void reqSetSoldier(int HeroID, int SlotID, int TypeID)
		{
			Debug.Log("reqSetSoldier:  SlotID:" + SlotID + "  TypeID:" + TypeID);
			// The overlay and isWaitingReq stay on until something calls
			// fn_ShowFullScreenBlack(false).
			fn_ShowFullScreenBlack (true);
			baseCall("reqSetSoldier", HeroID, SlotID, TypeID);
		}
	}
}
