/*
 * Runs the client side of an illusory map mode for the avatar. Server callbacks (on* and resp*)
 * unwrap payload dictionaries into MapList, ItemsList and BATTLES. The req* methods send requests
 * through baseCall, or cellCall for battle info. Responses update per-entry flags in MapList and
 * drive UI singletons such as RandomMap, DnyamicInfoManager and IllusoryBattle. MapList entries
 * are dictionaries keyed "id", "isOpen", "view" and "iconType", found by linear scans that unbox
 * ints, so MapList must be filled before any flag method runs. respBattleInfo stores
 * DB_BATTLE_INFOS, and fn_SetBattleInfos later consumes it and resets it.
 */
namespace KBEngine
{
	using UnityEngine;
	using System; 
	using System.Collections.Generic;
	
	public partial class Avatar : GameObject
	{
        /// <summary>
        /// Replaces MapList with the server's list and records the map and god type. An empty list
        /// is only logged as needing client generation; nothing is generated here.
        /// </summary>
        public void onSendIllusoryDataList(int MapType, Dictionary<string, object> ILLUSORY_DATA_LIST, int GodType = 0)
        {
            // MapParamArray needs at least seven slots here. reqIllusoryRefresh reallocates it as
            // int[7].
            this.MapParamArray[0] = MapType; this.MapParamArray[6] = GodType;
            // A missing "values" key throws KeyNotFoundException, and a payload that is not a
            // List<object> throws InvalidCastException.
            this.MapList = (List<object>)ILLUSORY_DATA_LIST["values"];
            Debug.Log("#1 收到PVE地图数据：" + this.MapList.Count + "  MapType:" + MapType + "  GodType:" + GodType);
            if (this.MapList.Count == 0)
            {
                Debug.Log("需要客户端生成地图！");
            }
            else
            {
                Debug.Log("读取原有地图！");
            }
            //测试代码（查看地图物体）
            string outs = "levels:";
            for (int n = 0; n < this.MapList.Count; n++)
            {
                // The as cast yields null for any entry that is not a dictionary, and the
                // following index then throws NullReferenceException.
                Dictionary<string, object> dict = this.MapList[n] as Dictionary<string, object>;
                outs += "  " + dict["id"];
            }
            Debug.Log(outs);
        }

        public void onSendIllusoryItemList(Dictionary<string, object> ILILLUSORY_ITEM_LIST)
        {
            // The whole list is replaced, not merged. RandomMap is asked to rebuild its item data
            // only when that singleton currently exists.
            this.ItemsList = (List<object>)ILILLUSORY_ITEM_LIST["values"];
            Debug.Log("#2 收到物品数据：" + this.ItemsList.Count);
            if (RandomMap.self) RandomMap.self.fn_ResetItemsData();
        }
        public int fn_GetItemNum( int itemID)
        {
            // Returns the num of the first entry whose id matches, and 0 when none does, so a
            // missing item and a zero count look alike. Each entry must hold boxed ints, or the
            // unboxing cast throws.
            foreach (Dictionary<string, object> dict in this.ItemsList)
            {                
                if ((int)dict["id"] == itemID) return (int)dict["num"];
            }
            return 0;
        }
        public void fn_SetItemNum(int itemID, int num)
        {
            // The first matching entry is changed in place, so a count of 0 keeps the entry. With
            // items [{id 2, num 1}], calling (2,0) sets num to 0, while (4,3) appends {id 4, num
            // 3}.
            foreach (Dictionary<string, object> dict in this.ItemsList)
            {
                if ((int)dict["id"] == itemID)
                {                    
                    dict["num"] = num; return;
                }
            }
            Dictionary<string, object> dict2 = new Dictionary<string, object>();
            dict2.Add("id", itemID);
            dict2.Add("num", num);
            this.ItemsList.Add(dict2);
        }
        
        public void onSendIllusoryBattleDataList(Dictionary<string, object> ILLUSORY_BATTLE_DATA)
        {
            // BATTLES is replaced wholesale. The loop only logs every key and value pair of each
            // battle entry.
            this.BATTLES = (List<object>)ILLUSORY_BATTLE_DATA["values"];
            Debug.Log("#3 收到战场数据：" + this.BATTLES.Count);
            foreach (Dictionary<string, object> dict in this.BATTLES)
            {
                string outs = "";
                foreach (KeyValuePair<string, object> kvp in dict)
                {
                    outs += kvp.Key + "  " + kvp.Value + "  ";
                }
                Debug.Log(outs);
            }
            
        }
        //召唤兵种+宝物
        public string[] fn_GetBattleConfig(int id)
        {
            // The four slots hold the localized hero name, the hp text, the soldier summary and
            // the localized equip name. If no battle has the given id, all four stay null.
            string[] configs = new string[4];           
            foreach (Dictionary<string, object> dict in this.BATTLES)
            {
                if ((int)dict["id"] == id)
                {
                    string list = "";
                    // Each soldier becomes its localized short name plus an optional "+N" hp
                    // bonus, e.g. a soldier1HpAdd of 20 gives "Name+20 ". Soldiers 1 and 2 are
                    // always read, so those keys must exist.
                    list += Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, (int)dict["soldierID1"], "simName").ToString()) + this.sub_GetHpAdd((int)dict["soldier1HpAdd"] )   + " ";
                    list += Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, (int)dict["soldierID2"], "simName").ToString()) + this.sub_GetHpAdd((int)dict["soldier2HpAdd"]) + " ";
                    // Soldiers 3 to 5 are chained: a later slot is read only when every earlier
                    // one is positive. A soldierID4 set while soldierID3 is 0 is therefore left
                    // out. Only the fifth entry gets no trailing space.
                    if ((int)dict["soldierID3"] > 0)
                    {
                        list += Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, (int)dict["soldierID3"], "simName").ToString()) + this.sub_GetHpAdd((int)dict["soldier3HpAdd"]) + " ";
                        if ((int)dict["soldierID4"] > 0)
                        {
                            list += Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, (int)dict["soldierID4"], "simName").ToString()) + this.sub_GetHpAdd((int)dict["soldier4HpAdd"]) + " ";
                            if ((int)dict["soldierID5"] > 0)
                            {
                                list += Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, (int)dict["soldierID5"], "simName").ToString()) + this.sub_GetHpAdd((int)dict["soldier5HpAdd"]);
                            }
                        }
                    }
                    string heroName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, (int)dict["heroID"], "heroName").ToString();
                    string heroHp = dict["hp"].ToString();
                    string equipName = "";
                    // An equipID of 0 or less leaves equipName empty, which maps to the
                    // IDS_GENERAL_None text below.
                    if ((int)dict["equipID"] > 0)
                    {
                        equipName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, (int)dict["equipID"], "equipName").ToString();
                    }
                    // The hero and equip names are localized here, while the soldier names were
                    // already localized one by one while building the list.
                    configs[0] = Localization.Get(heroName); configs[1] = heroHp; configs[2] = list; configs[3] = Localization.Get(equipName != "" ? equipName : "IDS_GENERAL_None");
                    return configs;
                }
            }            
            
            return configs;
        }
        private string sub_GetHpAdd(int value)
        {
            // A zero or negative bonus shows nothing; 15 gives "+15".
            if (value <= 0) return "";
            return "+" + value.ToString();
        }
        
        //请求存储地图数据
        public void reqSetIllusoryDataList(List<object> mapList)
        {
            // MapList is set to the caller's list before the server answers, and both share one
            // reference. A rejection in respSetIllusoryDataList does not undo it.
            Debug.Log("请求存储地图数据  reqSetIllusoryDataList：" + mapList.Count);
            this.MapList = mapList;
            Dictionary<string, object> DataList = new Dictionary<string, object>();
            // The list is wrapped under "values", the same shape the on* callbacks unwrap.
            DataList.Add("values", mapList);
            baseCall("reqSetIllusoryDataList", DataList);
        }
        public void respSetIllusoryDataList(int erroCode)
        {
            // Error code 1 means an existing map must be continued; it is only logged, and no
            // local state changes.
            if (erroCode == 1) { Debug.Log("需要继续之前的数据，不可新建"); return; }
            Debug.Log("新建地图成功");
        }
        //进入战场
        public void reqEnterIllusoryBattle(int id, int spID)
        {
            // SpID is stored before any check, so it is overwritten even when no request is sent.
            this.SpID = spID;
            Debug.Log("请求进入战场" + id + "  效果：" + spID);
            // In the tutorial the level is entered locally, with no server call and no done check.
            if (RandomMap.self.Tut_Ill)
            {
                TutorialLevel.self.fn_EntryLevel(id); return;
            }
            TutorialLevel.self.fn_SetCurLevel(id);
            // A level whose MapList entry already has isOpen 1 shows a message instead of calling
            // the server.
            if (this.fn_isLevelDone(id)) { DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LevelEarlyPass"), 3); return; }
            baseCall("reqEnterIllusoryBattle", id, spID);
        }
        public void respEnterIllusoryBattle(int errorCode)
        {
            // Code 5 gets its own message and any other positive code a generic one; both close
            // the battle affect frame. Zero or negative codes are only logged.
            if (errorCode == 5)//未解开
            {
                RandomMap.self.fn_OpenBattleAffectFrame(false);
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoInBattle5"), 3);
            }
            else if (errorCode > 0)
            {
                RandomMap.self.fn_OpenBattleAffectFrame(false);
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoInBattle"), 3);
            }
            Debug.Log("返回进入战场 errorCode:" + errorCode);
        }
        public void onIllusoryBattleResult(int id, int open, int stamina, int addExp, int newLv)
        {
            Debug.Log("onIllusoryBattleResult: " + id + "  open:" + open + "  stamina:" + stamina + "  addExp：" + addExp+ "  newLv："+ newLv);
            // Old stamina, hp, exp and level come from the current hero's info dictionary.
            // IllusoryBattle gets the stamina change, e.g. 10 before and 7 now gives -3. The
            // stored hp is kept, not updated.
            Dictionary<string, int> newDict = this.fn_GetListInfo_Hero(this.CurHeroID_Base);
            int oldStamina = newDict["Stamina"];
            int oldHeroHp = newDict["HeroHp"];
            IllusoryBattle.self.fn_SetParament_StaminaHP(stamina - oldStamina, 0);
            this.fn_SetAvatar_isOpen(id, open);
            this.fn_SetCurHeroStaminaHp(stamina, oldHeroHp);

            int oldExp = newDict["Exp"]; int oldLV = newDict["Level"];
            // Exp is kept below 100 by the modulo. For example oldExp 80 plus addExp 35 gives 115
            // % 100 = 15.
            int nowExp = (oldExp + addExp) % 100;
            //升级处理
            if (newLv - oldLV == 0)
            {
                Debug.Log("增加经验值(迷途)：  oldExp:" + oldExp + "  newExp:" + nowExp + "  oldLV:" + oldLV);
                IllusoryBattle.self.fn_SetExpParament(oldExp, nowExp, oldLV, 0, 0);
            }
            else
            {
                Debug.Log("增加经验值升级(迷途)：  oldExp:" + oldExp + "  newExp:" + nowExp + "  oldLV:" + oldLV);
                this.LevelUpInfo = new int[] { this.CurHeroID_Base, oldLV, newLv, 1 };
                IllusoryBattle.self.fn_SetExpParament(oldExp, 100, oldLV, nowExp, newLv);
            }
            // The new exp and level are written back into the dictionary obtained from
            // fn_GetListInfo_Hero.
            newDict["Exp"] = nowExp; newDict["Level"] = newLv;
        }

        //宝箱请求
        public void reqIllusoryOpenBox(int boxID, int itemID)
        {
            Debug.Log("请求打开宝箱：" + boxID + "  itemID:" + itemID);
            baseCall("reqIllusoryOpenBox", boxID, itemID);
        }
        public void respIllusoryOpenBox(int boxID, int itemID, int addNum)
        {
            Debug.Log("收到宝箱回复：" + boxID + "  itemID:" + itemID + "  addNum:" + addNum);
            // The box is marked open even when nothing is found. An itemID of 0 ends here with no
            // tip.
            this.fn_SetAvatar_isOpen(boxID, 1);
            if (itemID == 0) { return; }
            // ItemNameKey is indexed by itemID - 1, so item ids are taken as starting at 1.
            string outStr = Localization.Get("IDS_OPENFRAME_BoxItem").Replace("xxx", addNum.ToString()).Replace("yyy", Localization.Get(RandomMap.self.ItemNameKey[itemID - 1]));
            RandomMap.self.fn_OpenFrame_Tips(outStr, MainSound.self.Sound_Tips_Talks);
            this.Sub_SetOpenBoxAndMystery(boxID, itemID, addNum);
        }

        //秘屋请求
        public void reqIllusoryOpenMystery(int mystID, int rotatePosID)
        {
            Debug.Log("请求打开秘屋：" + mystID + "  rotatePosID:" + rotatePosID);
            baseCall("reqIllusoryOpenMystery", mystID, rotatePosID);
        }
        public void respIllusoryOpenMystery(int mystID, int itemID, int addNum)
        {
            Debug.Log("收到秘屋回复：" + mystID + "  itemID:" + itemID + "  num:" + addNum);
            // The room is marked open before any item check, so even an empty result closes it.
            this.fn_SetAvatar_isOpen(mystID, 1);
            if (itemID == 0) { return; }
			
            // Item ids 7 and 8 show the room hp up or down tip with different sounds, then return
            // without adding anything to the item counts.
            if (itemID == 7)//屋主
            {
                string outStr = Localization.Get("IDS_OPENFRAME_RoomHpUp").Replace("xxx", addNum.ToString());
                RandomMap.self.fn_OpenFrame_Tips(outStr, MainSound.self.Sound_Tips_Talks);
                return;
            }
            if (itemID == 8)//屋主
            {
                string outStr = Localization.Get("IDS_OPENFRAME_RoomHpDn").Replace("xxx", addNum.ToString());
                RandomMap.self.fn_OpenFrame_Tips(outStr, MainSound.self.Sound_Weaken);
                return;
            }
            string itemStr = Localization.Get("IDS_OPENFRAME_BoxItem").Replace("xxx", addNum.ToString()).Replace("yyy", Localization.Get(RandomMap.self.ItemNameKey[itemID - 1]));
            RandomMap.self.fn_OpenFrame_Tips(itemStr, MainSound.self.Sound_Tips_Talks);
            this.Sub_SetOpenBoxAndMystery(mystID, itemID, addNum);
        }
        private void Sub_SetOpenBoxAndMystery(int ID, int itemID, int addNum)
        {
            // Only positive item ids reach RandomMap.fn_SetItem, with the added amount and false
            // as the last argument. respIllusoryUseItem passes true there with a full count
            // instead.
            if (itemID > 0) RandomMap.self.fn_SetItem(itemID, addNum, false);
            else Debug.Log("打开失败！");            
        }

        //使用温泉
        public void reqUseHotSpring(int id)
        {
            Debug.Log("请求使用温泉  " + id);
            baseCall("reqUseHotSpring", id);
        }
        public void respUseHotSpring(int id, int errorCode)
        {
            Debug.Log("接收使用温泉");
            // Error codes 1 and 2 are only logged. The spring is marked open only on success.
            if (errorCode == 1) { Debug.Log("类型发送错误！"); return; }
            if (errorCode == 2) { Debug.Log("温泉已被使用过！"); return; }
            fn_SetAvatar_isOpen(id, 1);
            RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_UseSpring"), MainSound.self.Sound_RenShen);
        }
        //内务休息恢复全队耐力
        public void reqTakeReset()
        {
            Debug.Log("请求内务休息");
            baseCall("reqTakeReset");
        }
        public void respTakeReset(int Sta, int errorCode)
        {
            Debug.Log("接收内务休息 Sta：" + Sta + "  errorCode:" + errorCode);
            // The current hero's name is looked up first because both tip texts put it in place of
            // "xxx".
            string heroName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, CurHeroID_Base, "heroName").ToString();
            // Code 1 means stamina is already full and code 2 that rest cannot be used. Any other
            // code counts as success, with Sta as the amount shown in place of "yyy".
            if (errorCode == 1)
            {
                Debug.Log("耐力满值！");
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NotSleep").Replace("xxx", Localization.Get( heroName)), null);
            }
            else if (errorCode == 2)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_SleepNotUse"), 3);
            }
            else
            {
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_Sleep").Replace("xxx", Localization.Get( heroName)).Replace("yyy", Sta.ToString()), null);
                // Which follow-up runs depends on the active panel, with D_Home checked first. If
                // neither panel is active, only the tip is shown.
                if (UI_ShowMode.self.D_Home.activeSelf) Sleep.self.Shell_StartShowSleep(0.50f);
                else if (UI_ShowMode.self.M_Map.activeSelf) RandomMap.self.fn_OpenInnFrame(false);
            }
        }
        //使用客栈
        public void reqUseInn(int id)
        {
            Debug.Log("请求使用客栈");
            baseCall("reqUseInn", id);
        }
        public void respUseInn(int id, int hp, int errorCode)
        {
            Debug.Log("接收使用客栈  " + errorCode);
            string heroName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, CurHeroID_Base, "heroName").ToString();
            // Code 1 means hp is already full and code 2 that rest cannot be used. On success the
            // hp value goes into the tip and the inn is marked open.
            if (errorCode == 1)
            {
                Debug.Log("血量充足不需要休息！");
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_InnNoSleep"), 3);
            }
            else if (errorCode == 2)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_SleepNotUse"), 3);
            }
            else
            {                
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get( heroName) + Localization.Get("IDS_OPENFRAME_IllSleep").Replace("xxx", hp.ToString()), MainSound.self.Sound_RenShen);
                this.fn_SetAvatar_isOpen(id, 1);
            }   
        }

        //使用物品
        public void reqIllusoryUseItem(int itemID,int battleID)
        {
            Debug.Log("请求使用物品："+ itemID+ "  battleID:"+battleID);
            baseCall("reqIllusoryUseItem", itemID, battleID);
        }
        public void respIllusoryUseItem(int itemID, int battleID, int errorCode, int itemCount)
        {
            Debug.Log("收到使用物品：" + itemID +"  battleID:"+ battleID+"  errorCode:"+ errorCode+"  itemCount:"+ itemCount);
            // Any positive code returns before touching local state; code 3, full hp, is only
            // logged as well.
            if (errorCode > 0)
            {
                if (errorCode == 3) Debug.Log("当前血量满值");
                return;
            }
            // Item 3 sets usedRevive, and item 5 marks the target battle entry open. RandomMap
            // then takes the server's itemCount as the count and updates its used-item display.
            if (itemID == 3) this.usedRevive = true;
            else if (itemID == 5) this.fn_SetAvatar_isOpen(battleID, 1);
            RandomMap.self.fn_SetItem(itemID, itemCount, true);
            RandomMap.self.fn_UsedItem(itemID);
        }
        //设置是否已经相对应列表中的项已经打开
        private void fn_SetAvatar_isOpen(int id, int open)
        {
            // Only the first entry with a matching id is changed. An unknown id does nothing, and
            // the map icon is refreshed only while RandomMap exists.
            for (int z = 0; z < this.MapList.Count; z++)
            {
                Dictionary<string, object> dict = this.MapList[z] as Dictionary<string, object>;
                if ((int)dict["id"] == id)
                {
                    dict["isOpen"] = open;
                    Debug.Log("fn_SetAvatar_isOpen - open:"+ open+"  RandomMap:"+RandomMap.self);
                    if (RandomMap.self) RandomMap.self.fn_SetIconOpen(id,open == 1);
                    return;
                }

            }            
        }
        public void fn_SetView(int id, int view)
        {
            // Same scan as fn_SetAvatar_isOpen, but it sets "view" and refreshes no icon.
            for (int z = 0; z < this.MapList.Count; z++)
            {
                Dictionary<string, object> dict = this.MapList[z] as Dictionary<string, object>;
                if ((int)dict["id"] == id)
                {
                    dict["view"] = view;
                    return;
                }
            }
        }
        private bool fn_isLevelDone(int id)
        {
            foreach (Dictionary<string, object> dict in this.MapList)
            {
                // The && stops early, so "isOpen" is read only on entries whose id matches. The
                // result is true only for a matching entry with isOpen 1.
                if ((int)dict["id"] == id&& (int)dict["isOpen"] == 1) return true;
            }
            return false;
        }
        public bool fn_isLevelView(int id)
        {
            foreach (Dictionary<string, object> dict in this.MapList)
            {
                // Same check as fn_isLevelDone, but on "view".
                if ((int)dict["id"] == id && (int)dict["view"] == 1) return true;
            }
            return false;
        }
        //判断是否所有战斗都已经结束
        public bool fn_isMapDone()
        {
            // Returns true as soon as any entry with iconType 8 is open, and false otherwise,
            // whether such entries are missing or all closed. isEnd only feeds the log, and every
            // entry must carry "iconType".
            bool isEnd = false;
            foreach (Dictionary<string, object> dict in this.MapList)
            {
                if ((int)dict["iconType"] == 8)
                {
                    isEnd = true;
                    Debug.Log("hasEndBattle:" + isEnd + "  isOpen:" + ((int)dict["isOpen"] == 1));
                    if ((int)dict["isOpen"] == 1) { return true; }
                }
            }
            if (!isEnd) return false;
            return false;
        }
        /// <summary>
        /// The value is read from UI.inst.player(), not from this avatar instance.
        /// </summary>
        public int fn_GetIllusoryHP() { return (int)UI.inst.player().getDefinedProperty("illusoryHP"); }

        //金版复活
        public void reqIllusoryRecovery()
        {
            Debug.Log("请求金板复活");
            // Gold is checked on the client; with none, only a message is shown and the server is
            // not called.
            if ((int)this.getDefinedProperty("gold") <= 0)
            {               
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoGoldRefresh"), 3);
            }
            else baseCall("reqIllusoryRecovery");
        }
        public void respIllusoryRecovery(int errorCode)
        {
            Debug.Log("回应金板复活");
            // Code 1, still alive, is only logged, and code 2 shows the no-gold message. Any other
            // code switches the UI to the M_Illusory scene.
            if (errorCode == 1)
            {
                Debug.Log("你还活着！");
            }
            else if (errorCode == 2)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoGoldRefresh"), 3);
            }
            else
            {
                Debug.Log("成功复活！");
                UI_ShowMode.self.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.M_Illusory, false);               
            }
        }


        //金版刷新
        public void reqIllusoryRefresh()
        {
            Debug.Log("胜利后请求金板刷新");
            // Both resets happen before the gold check, so the local map is cleared even when no
            // request is sent.
            this.MapParamArray = new int[7];//用于满足判断InitMap界面
            this.MapList = new List<object>();
            if ((int)this.getDefinedProperty("gold") <= 0)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoGoldRefresh"), 3);
                return;
            }
            baseCall("reqIllusoryRefresh");
        }
        public void respIllusoryRefresh(int errorCode)
        {
            Debug.Log("回应金板刷新");
            // Code 1, battle not over, is only logged, and code 2 shows the no-gold message. Other
            // codes switch to the M_Illusory scene.
            if (errorCode == 1)
            {
                Debug.Log("战场还没结束！");
            }
            else if (errorCode == 2)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoGoldRefresh"), 3);
            }
            else
            {
                Debug.Log("成功刷新！");
                UI_ShowMode.self.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.M_Illusory, false);
            }
        }

        //收到奖赏
        public void onIllusoryAward(int awardType, int awardID, int lastDate, int num, int errorID)
        {
            // Remaining time is lastDate minus the local date number, e.g. 20 - 15 = 5. The
            // absolute lastDate goes to sub_respRecruitEquip and the remainder to the award frame.
            int lastTime = lastDate - LocalTime.GetDateNum();
            Debug.Log("迷途幻境奖励  awardType：" + awardType + "  awardID:" + awardID + "  lastTime:" + lastTime + "  num:" + num + "  errorID:" + errorID);
            if(errorID == 0)
            {
                // Types below 4 go through sub_respRecruitEquip and type 4 through
                // fn_SetAndAdd_Poetry. Types 5 and 6 are only displayed.
                if (awardType < 4) this.sub_respRecruitEquip(awardID, lastDate, num);
                else if (awardType == 4) this.fn_SetAndAdd_Poetry(awardID, 1, num);
                this.open_IllusoryAward(awardType, awardID, num, lastTime);
            }
            else
            {
                Debug.Log("遇到错误：" + errorID);
            }
        }
        public void open_IllusoryAward(int awardType, int awardID, int num, int lastDate)
        {
            // The icon RandomMap treats as current is marked open before the frame is chosen, even
            // for types that show nothing.
            this.fn_SetAvatar_isOpen(RandomMap.self.CurIconID, 1);
            GeneralResources gR = GeneralResources.self;
            // Icon arrays are indexed by id - 1. Type 2 shows a frame only for ids 32 and 33, and
            // types not listed, such as 1, show no frame at all.
            switch (awardType)
            {
                case 5:
                    {
                        string strOutFrame = Localization.Get("IDS_OPENFRAME_AwardCopper").Replace("xxx", num.ToString());
                        RandomMap.self.fn_OpenFrame_Award(strOutFrame, gR.IconCopper, 46); break;
                    }
                case 6:
                    {
                        // Soldier awards read the "name" column, while fn_GetBattleConfig reads
                        // "simName" from the same table.
                        string name = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, awardID, "name").ToString());
                        string strOutFrame = Localization.Get("IDS_OPENFRAME_AwardSoldier").Replace("xxx", name);
                        RandomMap.self.fn_OpenFrame_Award(strOutFrame, gR.SoldierIcon[awardID - 1], 60); break;
                    }
                case 2:
                    if (awardID == 32)//人参果
                    {
                        string strOutFrame = Localization.Get("IDS_OPENFRAME_AwardRenShen").Replace("xxx", num.ToString());
                        RandomMap.self.fn_OpenFrame_Award(strOutFrame, gR.EquipIcon[awardID - 1], 80); break;
                    }
                    else if (awardID == 33)//能力书
                    {
                        string strOutFrame = Localization.Get("IDS_OPENFRAME_AwardAbiltyBook").Replace("xxx", num.ToString());
                        RandomMap.self.fn_OpenFrame_Award(strOutFrame, gR.EquipIcon[awardID - 1], 80); break;
                    }
                    break;
                case 3:
                    {
                        string name = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, awardID, "equipName").ToString();
                        Debug.Log(Localization.Get(name));
                        string strOutFrame = Localization.Get("IDS_OPENFRAME_AwardEquip").Replace("xxx", Localization.Get(name)).Replace("yyy", lastDate.ToString()); ;
                        RandomMap.self.fn_OpenFrame_Award(strOutFrame, gR.EquipIcon[awardID - 1], 80); break;
                    }
                case 4:
                    {
                        // The poetry frame always uses PoetryIcon[0]; awardID only selects the
                        // hero type name in place of "xxx".
                        string strOutFrame = Localization.Get("IDS_OPENFRAME_AwardPeotry").Replace("xxx", Localization.Get(UI_ShowMode.self.fn_GetHeroTypeKeyName(awardID))).Replace("yyy", num.ToString());
                        RandomMap.self.fn_OpenFrame_Award(strOutFrame, gR.PoetryIcon[0], 80); break;
                    }
            }
        }

        public void reqIllusoryUnlockByGold()
        {
            Debug.Log("reqIllusoryUnlockByGold 请求金版解锁");
            baseCall("reqIllusoryUnlockByGold");            
        }
        public void respIllusoryUnlockByGold(int errorCode)
        {
            Debug.Log("respIllusoryUnlockByGold 返回金版解锁  errorCode:"+ errorCode);
            // Only code 0 triggers the soldier unlock in UI_PVE; every other code is just logged.
            if (errorCode == 0)
            {
                UI_PVE.self.fn_GoldUnlockSoldier();
            }
            else
            {
                Debug.Log("金版解锁出错");
            }
        }

        public void reqEndCurrIllusory()
        {
            baseCall("reqEndCurrIllusory");
        }
        public void respEndCurrIllusory(int errorCode)
        {
            Debug.Log("respEndCurrIllusory"+ errorCode);
            // Only a zero code moves on to award collection.
            if (errorCode == 0) RandomMap.self.Click_EndToGetAward();
        }

        public void reqBattleInfo()
        {
            Debug.Log("请求战斗信息  reqBattleInfo inBattle:" + this.inBattle);
            // This request goes to the cell side, not the base, with 1 as its argument.
            this.cellCall("reqBattleInfo", 1);
        }
        
        public void respBattleInfo(Dictionary<string, object> BATTLE_INFOS,int normal_reConnect)
        {
            Debug.Log("收到respBattleInfo："+ BATTLE_INFOS.Count+"  normal_reConnect:"+ normal_reConnect);
            // The payload is only stored here; fn_SetBattleInfos applies it later.
            // normal_reConnect is only logged.
            this.DB_BATTLE_INFOS = BATTLE_INFOS;
            UI.inst.startRelogin = false;
        }
        public void fn_SetBattleInfos()
        {
            try
            {
                // A missing key or bad cast anywhere below is caught and reported through
                // AddTestText_Error. In that case DB_BATTLE_INFOS is not reset, since the reset is
                // the last step.
                Dictionary<string, object> space = (Dictionary<string, object>)this.DB_BATTLE_INFOS["space"];
                Dictionary<string, object> player1 = (Dictionary<string, object>)this.DB_BATTLE_INFOS["player1"];
                Dictionary<string, object> player2 = (Dictionary<string, object>)this.DB_BATTLE_INFOS["player2"];
                // The two players are swapped when needed so that player1 always describes the
                // local playerA.
                if ((int)player1["avatarID"] != UI.inst.playerA().id)
                {
                    Dictionary<string, object> oTemp = player1;
                    player1 = player2; player2 = oTemp;
                }
                // In watch mode a hero below 0 hp decides the result: player1 gives 0 and player2
                // gives 1. Exactly 0 hp counts as neither, and the rest of the restore still runs.
                if (World.self.isWatchMode) //双方都离线的观察模式时-直接处理战场结果
                {
                    if ((int)((Dictionary<string, object>)player1["heroInfo"])["heroHp"] < 0)
                    {
                        UI.inst.playerA().fn_ShowBattleResultPanel(0);
                    }
                    else if ((int)((Dictionary<string, object>)player2["heroInfo"])["heroHp"] < 0)
                    {
                        UI.inst.playerA().fn_ShowBattleResultPanel(1);
                    }
                }
                int spaceType = (int)space["spaceType"];
                int roundNum = (int)space["roundNum"];
                int actionAvatarID = (int)space["actionAvatarID"];
                int redRound = (int)space["redRound"];
                int dec = (int)space["dec"];
                this.RedRound1 = redRound; this.Dec1 = dec;

                int mapID = (int)space["mapID"];
                int musicID = (int)space["musicID"];
                BG_BGM bg_bgm = World.self.bg_bgm;
                // The map and music are applied only the first time, while bg_bgm exists and the
                // battle is not marked loaded. spaceType 4 always uses map 1.
                if (bg_bgm && !UI.inst.player().isLoadedBattle)//第一次设置 恢复地图与音乐
                {
                    if (spaceType == 4) mapID = 1;
                    World.self.fn_SetMap_id(mapID);
                    World.self.fn_SetBGM_id(musicID);
                    World.self.bg_bgm.fn_SetBattleLandMap(mapID);
                    World.self.bg_bgm.fn_SetBattleBGM(musicID);
                    bg_bgm.fn_PlayBattleBGM();
                }
                Debug.Log("处理respBattleInfo：  roundNum:" + roundNum + "  actionAvatarID:" + actionAvatarID + "  bg_bgm:" + bg_bgm);
                //恢复战斗数据
                UI.inst.playerA().fn_SetPlayerHero(player1);
                UI.inst.playerB().fn_SetPlayerHero(player2);
                UI.inst.playerA().fn_SetPlayerBattle(player1);
                UI.inst.playerB().fn_SetPlayerBattle(player2);

                UI.inst.playerA().fn_SetPlayerHero_Last(player1, actionAvatarID, roundNum);
                UI.inst.playerB().fn_SetPlayerHero_Last(player2, actionAvatarID, roundNum);
                // Resetting to an empty dictionary makes a repeat call throw KeyNotFoundException
                // on "space", which the catch below reports.
                this.DB_BATTLE_INFOS = new Dictionary<string, object>();
            }
            catch (Exception e)
            {
                UI.inst.AddTestText_Error(e);
            }
            
        }
        public void fn_SetPlayerHero(Dictionary<string, object> player)
        {
            int avatarID = (int)player["avatarID"];
            // The avatar id from the payload is cast to uint and stored as selfID.
            this.selfID = (uint)avatarID;
            int actionPoint = (int)player["actionPoint"];

            Dictionary<string, object> heroInfo = (Dictionary<string, object>)player["heroInfo"];
            int heroID = (int)heroInfo["heroID"];
            int heroHp = (int)heroInfo["heroHp"];
            int heroPos = (int)heroInfo["heroPos"];
            int heroPower = (int)heroInfo["heroPower"];
            int heroForce = (int)heroInfo["heroForce"];

            int spaceType = (int)this.getDefinedProperty("spaceType");
            Debug.Log("heroID:" + heroID + "  actionPoint:" + actionPoint);
            // A non-player avatar gets hero 0 in spaceType 4, or in spaceType 5 when the tutorial
            // level is above 100. For example, a tutorial level of 101 makes the opponent
            // heroless, while 100 keeps its heroID.
            int newHeroID = !this.isPlayer() && (spaceType == 4 || (spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() > 100)) ? 0 : heroID;
            Debug.Log("fn_SetHero_Init  在重载战斗数据中设置  newHeroID:" + newHeroID);
            // Hero init, then skill init, then fn_InitPlayer2 run before hp, action points, power
            // and force are applied.
            playerScript.fn_SetHero_Init(newHeroID, heroPos);
            playerScript.fn_HeroSkill_Init(newHeroID);

            playerScript.fn_InitPlayer2();

            this.fn_SetHeroHp_All(heroHp, true);
            this.fn_SetHeroAp_All(actionPoint);
            this.fn_SetHeroPw_All(heroPower);
            this.fn_SetHeroFc_All(heroForce);
            Debug.Log(avatarName + "  isSelfRound:" + this.isSelfRound
                + "  isPlayer():" + this.isPlayer() + "  spaceType:" + spaceType + "  id:" + avatarID+ "  heroPos:"+ heroPos);
           
            Dictionary<string, object> equipInfo = (Dictionary<string, object>)player["equipInfo"];
            int equipID = (int)equipInfo["equipID"];
            int baozhuValue = (int)equipInfo["baozhuValue"];
            Debug.Log(avatarName + "  重载宝物值：  equipID:" + equipID + "  baozhuValue:" + baozhuValue);
            // Equipment is restored only for a positive equipID. A positive baozhuValue also sets
            // BaoZhuHp and resets BaoZhuList to that single value, while fn_InitEquip(false) runs
            // either way.
            if (equipID > 0)
            {
                if (baozhuValue > 0 ) { this.BaoZhuHp = baozhuValue; this.BaoZhuList.Clear(); this.BaoZhuList.Add(baozhuValue); }
                this.fn_InitEquip(false);
            }
        }

    }
}
