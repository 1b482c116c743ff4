using System;
using System.Collections.Generic;
using UnityEngine;

namespace KBEngine
{
    // 表现层的Entity继承类必须继承KBEngine.Entity
    // 并且其名称与脚本层的必须一致
    public partial class Avatar : GameObject
    {
        /// <summary>
        /// Applies a server grant of an equipment item, choosing between three cases. An item
        /// already usable (EquipID_CanUse value 1) has its count raised. An item listed but not
        /// usable moves from List_Equip_Still to List_Equip. An item not in EquipID_CanUse at all
        /// is passed to fn_UpdateNewEquipOrUseItem. In every case the item's Equip_Status is then
        /// raised to 2 and the equipment book and Eq panels are refreshed.
        /// </summary>
        private void sub_respRecruitEquip(int equipID, int lastDate, int num)
        {
            //如果是在List
            if (EquipID_CanUse.ContainsKey(equipID))
            {
                // The value 1 means the entry lives in List_Equip. fn_GetListPosID_Equip must find
                // it there, because an index of -1 would make the list indexer throw.
                if (EquipID_CanUse[equipID] == 1)//原本就有
                {
                    Dictionary<string, int> heroInfo = List_Equip[fn_GetListPosID_Equip(equipID)];
                    // lastDate -1 is kept as -1. Any other value is stored relative to
                    // LocalTime.GetDateNum(); for example, lastDate 20 with a current date number
                    // of 15 stores 5.
                    heroInfo["lastDate"] = lastDate == -1 ? -1 : (lastDate - LocalTime.GetDateNum());

                    // The count is added to what the entry already holds here, whereas the
                    // still-list branch below overwrites num.
                    heroInfo["num"] += num;
                    heroInfo["buyNum"] = Sub_GetCurBuyNum(equipID);

                    if (Equip_SetParament.self)
                    {
                        Equip_SetParament.self.fn_UpdateItem(equipID);
                    }

                    fn_UpdateShopList(heroInfo);
                }
                else//被勾选的
                {
                    // Finds the entry by linear search. The loop ends with break right after
                    // List_Equip_Still is modified, which avoids the InvalidOperationException
                    // that would follow from continuing to enumerate a changed list.
                    foreach (Dictionary<string, int> info in List_Equip_Still)
                    {
                        if (info["equipID"] == equipID)
                        {
                            // This returns the first still-list entry with this equipID, which is
                            // the same dictionary as info. The fields written here therefore
                            // travel with info into List_Equip.
                            Dictionary<string, int> heroInfo = fn_GetListInfo_EquipStill(equipID);
                            EquipID_CanUse[equipID] = 1;
                            heroInfo["canUse"] = 1;
                            heroInfo["lastDate"] = lastDate == -1 ? -1 : (lastDate - LocalTime.GetDateNum());
                            heroInfo["num"] = num;
                            heroInfo["buyNum"] = Sub_GetCurBuyNum(equipID);

                            // The still panel is notified only after the entry is gone, so its
                            // removal check sees the shortened list.
                            List_Equip_Still.Remove(info);
                            if (StayEquip_SetParament.self)
                            {
                                StayEquip_SetParament.self.fn_CheckRemoveOneItem();
                            }

                            // Adding an item appends it at the end, so fn_SortEquipList must run
                            // before the Equip panel adds and redraws items in list order.
                            List_Equip.Add(info);
                            fn_SortEquipList();

                            if (Equip_SetParament.self)
                            {
                                Equip_SetParament.self.fn_AddItem();
                                Equip_SetParament.self.fn_RefurbishItems();
                            }

                            fn_UpdateShopList(heroInfo);

                            break;
                        }
                    }
                }
            }
            else//不在可用的列表（队列和缩略图上不显示）
            {
                // The relative date is computed the same way as in the other two branches, with -1
                // passed through unchanged.
                int r_lastDate = lastDate == -1 ? -1 : (lastDate - LocalTime.GetDateNum());
                Debug.Log("date:" + r_lastDate + "  num:" + num);
                fn_UpdateNewEquipOrUseItem(equipID, r_lastDate, num);
            }

            Debug.Log("Book2_Equips.self:" + Book2_Equips.self);

            // The value 2 marks the item as bought or obtained. fn_CheckAddEquipStatus overwrites
            // any earlier 1, and fn_GetEquipBuyHaved counts these entries.
            fn_CheckAddEquipStatus(equipID, 2);
            if (Book2_Equips.self)
            {
                Book2_Equips.self.fn_RefurbishItems();
            }

            if (Eq_SetParament.self)
            {
                Eq_SetParament.self.fn_UpdateItem(equipID);
            }
        }

        /// <summary>
        /// Reorders List_Equip by ascending showID, then moves every entry whose HeroEquipList
        /// useId is "0" to the front. Those entries keep their showID order. Example: showIDs 1
        /// (useId 1), 2 (useId 0) and 3 (useId 0) become 2, 3, 1.
        /// </summary>
        private void fn_SortEquipList()
        {
            List<Dictionary<string, int>> List_Lock = new List<Dictionary<string, int>>();

            // List.Sort is not stable, so entries that share a showID have no guaranteed relative
            // order.
            List_Equip.Sort((a, b) => { return a["showID"].CompareTo(b["showID"]); });
            List<Dictionary<string, int>> List_Zuobian = new List<Dictionary<string, int>>();
            // The loop runs over this copy because entries are removed from List_Equip inside it,
            // and removing from the list being enumerated would throw.
            List_Zuobian.InsertRange(0, List_Equip);
            foreach (Dictionary<string, int> heroInfo in List_Zuobian)
            {
                string r_Use = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, heroInfo["equipID"], "useId").ToString();
                if (r_Use == "0")
                {
                    List_Lock.Add(heroInfo);
                    List_Equip.Remove(heroInfo);
                }
            }

            // List_Lock was filled in sorted order, so inserting it as one range at index 0 keeps
            // that order ahead of the remaining entries.
            List_Equip.InsertRange(0, List_Lock);
        }

        /// <summary>
        /// Handles a server removal of an item. A usable item (CanUse value 1) is dropped from
        /// List_Equip. A still-list item is dropped from List_Equip_Still and queues a STILLEQUIPS
        /// tip. An item not in EquipID_CanUse is dropped from List_Equip and queues a USEEQUIPS tip
        /// only when its useId is "1". The EquipID_CanUse entry itself is left in place.
        /// </summary>
        public void onRemoveEquipInfo(int equipID)
        {
            if (EquipID_CanUse.ContainsKey(equipID))
            {
                Debug.Log("在CanUse列表 onRemoveEquipInfo:" + equipID);

                if (EquipID_CanUse[equipID] == 1)
                {
                    Sub_RemoveEquipList(equipID);
                }
                else
                {
                    // Only the first matching entry is removed; the break right after Remove keeps
                    // the enumeration from continuing over the changed list.
                    foreach (Dictionary<string, int> info in List_Equip_Still)
                    {
                        if (info["equipID"] == equipID)
                        {
                            List_Equip_Still.Remove(info);
                            if (StayEquip_SetParament.self)
                            {
                                StayEquip_SetParament.self.fn_CheckRemoveOneItem();
                            }

                            fn_AddTips("STILLEQUIPS", equipID);
                            if (UI_ShowMode.self)
                            {
                                UI_ShowMode.self.fn_WaitOpenTipsSequence(2.0f);
                            }

                            break;
                        }
                    }
                }
            }
            else
            {
                Debug.Log("移除物品：" + equipID);
                Sub_RemoveEquipList(equipID);
                // The check uses fn_isEquip, so only items whose table useId is "1" produce the
                // USEEQUIPS tip and its delayed tip sequence.
                if (fn_isEquip(equipID))//移除的是主将装备
                {
                    fn_AddTips("USEEQUIPS", equipID);
                    if (UI_ShowMode.self)
                    {
                        UI_ShowMode.self.fn_WaitOpenTipsSequence(2.0f);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the table's useId text with "1". Any other value, including "0", returns false.
        /// </summary>
        public bool fn_isEquip(int equipID)
        {
            return JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, equipID, "useId").ToString() == "1";
        }

        /// <summary>
        /// Removes the first List_Equip entry with this equipID and does nothing if there is none.
        /// </summary>
        private void Sub_RemoveEquipList(int equipID)
        {
            foreach (Dictionary<string, int> info in List_Equip)
            {
                if (info["equipID"] == equipID)
                {
                    string r_Use = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, equipID, "useId").ToString();
                    // For useId "0" entries, lastDate and num are zeroed and pushed to the shop
                    // list and the Eq panel before removal, so those views show the item as empty
                    // rather than stale.
                    if (r_Use == "0")
                    {
                        info["lastDate"] = 0;
                        info["num"] = 0;

                        fn_UpdateShopList(info);

                        if (Eq_SetParament.self)
                        {
                            Eq_SetParament.self.fn_UpdateItem(equipID);
                        }
                    }

                    // Remove is followed by break; enumeration must not continue after the list
                    // changes.
                    List_Equip.Remove(info);
                    if (Equip_SetParament.self)
                    {
                        Equip_SetParament.self.fn_CheckRemoveOneItem();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Sends the exchange request and sets isWaitingReq. respExchangeCoin clears the flag
        /// again.
        /// </summary>
        public void reqExchangeCoin(int GoldNum)
        {
            baseCall("reqExchangeCoin", GoldNum);
            isWaitingReq = true;
        }

        /// <summary>
        /// Clears isWaitingReq whatever errorID is. The Copper value is only logged here.
        /// </summary>
        public void respExchangeCoin(int Copper, int errorID)
        {
            Debug.Log("金版换铜币：" + Copper + "  errorID:" + errorID);
            isWaitingReq = false;
        }

        /// <summary>
        /// Loads the collection table from the "values" list of the message. Each element must be a
        /// dictionary holding boxed int equipID and status.
        /// </summary>
        public void onEquipCollection(Dictionary<string, object> EQUIP_COLLECTION_LIST)
        {
            List<object> Values = (List<object>)EQUIP_COLLECTION_LIST["values"];
            foreach (Dictionary<string, object> data in Values)
            {
                int equipID = (int)data["equipID"];
                int status = (int)data["status"];
                // Dictionary.Add throws ArgumentException when the equipID is already in
                // Equip_Status, so the ids in one message must be new to the table.
                Equip_Status.Add(equipID, status);
            }

            Debug.Log("收到宝物状态表：" + Equip_Status.Count);
        }

        /// <summary>
        /// Updates Equip_Status without ever lowering it. Value 1 is added only when the id is
        /// absent, so an existing 2 stays 2. Value 2 always sets the status to 2. Any other value
        /// is ignored.
        /// </summary>
        private void fn_CheckAddEquipStatus(int equipID, int value)
        {
            if (value == 1)
            {
                if (!Equip_Status.ContainsKey(equipID))
                {
                    Equip_Status.Add(equipID, 1);
                }
            }
            else if (value == 2)
            {
                if (Equip_Status.ContainsKey(equipID))
                {
                    Equip_Status[equipID] = 2;
                }
                else
                {
                    Equip_Status.Add(equipID, 2);
                }
            }
        }

        /// <summary>
        /// Appends each strategy id from the message to the StrategyList field. The parameter
        /// shares that name, which is why the log line uses this.StrategyList.
        /// </summary>
        public void onHearsayStrategy(List<object> StrategyList)
        {
            // The foreach unboxes each element to int, so every element must be a boxed int or an
            // InvalidCastException is thrown.
            foreach (int eachStraID in StrategyList)
            {
                fn_AddStrategy(eachStraID);
            }

            Debug.Log("收到策略消息：" + this.StrategyList.Count);
        }

        private void fn_AddStrategy(int StraID)
        {
            // Duplicates are not filtered; fn_InStrategy_Hero only needs Contains to find one
            // copy.
            StrategyList.Add(StraID);
        }

        public bool fn_InStrategy_Hero(int numId)
        {
            return StrategyList.Contains(numId);
        }

        //激活主将能力
        public void reqActivateHeroAbility(int HeorID, int AbilityID)
        {
            // Sends the activation request only; the hero data changes in respActivateHeroAbility
            // once the server confirms.
            Debug.Log("reqActivateHeroAbility");
            baseCall("reqActivateHeroAbility", HeorID, AbilityID);
        }

        /// <summary>
        /// On ErrorCode 0, writes the new AbilityPoint and sets the hero's ability field to that
        /// ability's table level. It then advances the tutorial if the ability panel is open. Codes
        /// 1 to 7 show a three-second dynamic message; any other code shows nothing.
        /// </summary>
        public void respActivateHeroAbility(int HeroID, int AbilityID, int AbilityPoint, int ErrorCode)
        {
            Debug.Log("respActivateHeroAbility  ErrorCode：" + ErrorCode + "  HeorID:" + HeroID + "  AbilityID:" + AbilityID + "  AbilityPoint:" + AbilityPoint);
            if (ErrorCode == 0)
            {
                // GetHeroInfoDict indexes List_Hero directly, so HeroID must be present in
                // List_Hero; a miss gives index -1 and the indexer throws.
                Dictionary<string, int> heroInfo = GetHeroInfoDict(HeroID);
                heroInfo["AbilityPoint"] = AbilityPoint;
                // The dictionary key is whatever name GetAbilityName_ByID returns. The stored
                // value is the "level" column of HeroAbilityList for AbilityID, parsed as an int.
                heroInfo[GetAbilityName_ByID(AbilityID)] = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AbilityID, "level").ToString());

                if (HeroAbility.self)
                {
                    HeroAbility.self.fn_AbilityLevelUp(HeroID, AbilityID);

                    // The tutorial moves on only when the HeroAbility panel exists: guide 4 goes
                    // to step 5 and guide 5 goes to step 6, each restarting the guide.
                    if (guide == 4)//新手引导
                    {
                        reqSetTutorialID(5);
                        UI_ShowMode.self.fn_StartNewGuide();
                    }
                    else if (guide == 5)
                    {
                        reqSetTutorialID(6);
                        UI_ShowMode.self.fn_StartNewGuide();
                    }
                }
            }
            else
            {
                switch (ErrorCode)
                {
                    case 1:
                        DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 1,没有这个主将：" + HeroID, 3);
                        break;

                    case 2:
                        DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 2,还没获得这个主将：" + HeroID, 3);
                        break;

                    case 3:
                        DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 3,主将已经有了这个能力：" + HeroID + "  " + AbilityID, 3);
                        break;

                    case 4:
                        DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 4,没有这个能力的设定：" + AbilityID, 3);
                        break;

                    case 5:
                        DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 5,还没有解锁前置能力：" + AbilityID, 3);
                        break;

                    case 6:
                        DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 6,能力点不足：" + AbilityPoint, 3);
                        break;

                    case 7:
                        DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 7,主将类型不可学习的能力：" + HeroID, 3);
                        break;
                }
            }
        }

        //复位主将能力
        public void reqWashHeroAbilities(int HeorID)
        {
            Debug.Log("reqWashHeroAbilities  HeorID：" + HeorID);
            baseCall("reqWashHeroAbilities", HeorID);
        }

        /// <summary>
        /// On success, reopens the ability panel if it is loaded so it redraws after the reset.
        /// Error 1 shows a generic message, and errors 2 and 3 open localized tip frames.
        /// </summary>
        public void respWashHeroAbilities(int HeorID, int errorID)
        {
            Debug.Log("respWashHeroAbilities复位能力点  HeorID：" + HeorID + "  errorID:" + errorID);
            if (errorID == 0)
            {
                if (HeroAbility.self)
                {
                    HeroAbility.self.fn_OpenAbilityPanel();
                }
            }
            else//失败
            {
                if (errorID == 1)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo("Error!", 3);
                }
                else if (errorID == 2)
                {
                    RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_DNYINFO_NoGoldRefresh"), null);
                }
                else if (errorID == 3)
                {
                    RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_ABILITY_NoReset"), null);
                }
            }
        }

        //收藏宝物
        public void reqAddEquipmentToFavorites(int equipID)
        {
            Debug.Log("reqAddEquipmentToFavorites  equipID:" + equipID);
            baseCall("reqAddEquipmentToFavorites", equipID);
        }

        /// <summary>
        /// A failure is only logged; no local favorite flag is changed here.
        /// </summary>
        public void respAddEquipmentToFavorites(int equipID, int errorCode)
        {
            Debug.Log("respAddEquipmentToFavorites  equipID:" + equipID + "  errorCode:" + errorCode);
            if (errorCode != 0)
            {
                Debug.Log("收藏错误：" + errorCode);
            }
        }

        //取消收藏宝物
        public void reqRemoveEquipmentFromFavorites(int equipID)
        {
            Debug.Log("reqRemoveEquipmentFromFavorites  equipID:" + equipID);
            baseCall("reqRemoveEquipmentFromFavorites", equipID);
        }

        public void respRemoveEquipmentFromFavorites(int equipID, int errorCode)
        {
            Debug.Log("respRemoveEquipmentFromFavorites  equipID:" + equipID + "  errorCode:" + errorCode);
            if (errorCode != 0)
            {
                Debug.Log("取消收藏错误：" + errorCode);
            }
        }

        //当前收藏的总个数
        public int GetFavoriteNum()
        {
            // Counts favorites in two ways. List_Equip entries count only when their useId is "1"
            // and favorite is 1, while List_Equip_Still entries count on favorite 1 alone.
            // Example: two favorite List_Equip items with useId 1 and 0, plus one favorite still
            // item, give 2.
            int r_Num = 0;
            foreach (Dictionary<string, int> info in List_Equip)
            {
                string r_Use = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, info["equipID"], "useId").ToString();
                if (r_Use == "1" && info["favorite"] == 1)
                {
                    r_Num++;
                }
            }

            foreach (Dictionary<string, int> info in List_Equip_Still)
            {
                if (info["favorite"] == 1)
                {
                    r_Num++;
                }
            }

            return r_Num;
        }

        /// <summary>
        /// Appends one {equipID, num} entry per record to List_EquipGetNum. The list is not cleared
        /// first, so records from an earlier call remain.
        /// </summary>
        public void onInitEquipRecruitRecordList(List<object> EQUIP_RECRUIT)//所有金卷购买的步数
        {
            Debug.Log("onInitEquipRecruitRecordList:" + EQUIP_RECRUIT.Count);
            foreach (Dictionary<string, object> each in EQUIP_RECRUIT)
            {
                int EquipID = (int)each["equipID"];
                int GetNum = (int)each["num"];

                Dictionary<string, int> newInfo = new Dictionary<string, int>();
                newInfo.Add("equipID", EquipID);
                newInfo.Add("num", GetNum);
                List_EquipGetNum.Add(newInfo);
            }
        }

        //购买数
        private void fn_AddBuyNumTips(int equipID, int newNum)
        {
            // buyNum from HeroEquipList is the maximum purchase count. It is parsed from the table
            // text and shown as "newNum/max" in place of yyy in the localized message, with the
            // equipment name in place of xxx.
            string equipName = getJsonEquipName(equipID);
            int maxBuyNum = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, equipID, "buyNum").ToString());

            Debug.Log("新增购买数  " + equipName + ":  " + equipID + "  newNum:" + newNum + "/" + maxBuyNum + "  newNum == maxBuyNum:" + (newNum == maxBuyNum) + "  RandomMap:" + RandomMap.self);

            DnyamicInfoManager.self.fn_AddShowDnyInfo("<color=#61B540FF>" + Localization.Get("IDS_CONFIG_EquipAddNaver").Replace("xxx", equipName).Replace("yyy", newNum + "/" + maxBuyNum) + "</color>", 3);

            // Only exact equality opens the frame. For example, with a maximum of 3, newNum 3
            // opens it, while newNum 2 or 4 does not.
            if (newNum == maxBuyNum)//达到最大购买数
            {
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_CONFIG_EquipNaverTips").Replace("xxx", equipName), MainSound.self.Sound_Awards);
            }
        }

        /// <summary>
        /// Updates the buy count of the first matching List_EquipGetNum entry, or appends a new
        /// entry if none matches. Both paths show the buy-count tip with the new count.
        /// </summary>
        public void onUpdateEquipRecruitRecord(Dictionary<string, object> EQUIP)
        {
            int EquipID = (int)EQUIP["equipID"];
            int GetNum = (int)EQUIP["num"];

            Debug.Log("onUpdateEquipRecruitRecord  equipID:" + EquipID);
            foreach (Dictionary<string, int> each in List_EquipGetNum)
            {
                int EquipID_cur = each["equipID"];
                if (EquipID == EquipID_cur)
                {
                    Debug.Log("更新购买数：" + EquipID_cur + "  num:" + GetNum);
                    each["num"] = GetNum;
                    fn_AddBuyNumTips(EquipID, GetNum);
                    // The return skips the append below, so an existing equipID is never added a
                    // second time.
                    return;
                }
            }

            fn_AddBuyNumTips(EquipID, GetNum);
            Dictionary<string, int> newInfo = new Dictionary<string, int>();
            newInfo.Add("equipID", EquipID);
            newInfo.Add("num", GetNum);
            List_EquipGetNum.Add(newInfo);
        }

        public Dictionary<string, int> GetHeroInfoDict(int HeroID)
        {
            int listID = fn_GetListPosID_Hero(HeroID);

            // No bounds check: a HeroID missing from List_Hero gives index -1, and the indexer
            // throws ArgumentOutOfRangeException.
            return List_Hero[listID];
        }

        /// <summary>
        /// Maps HeroID_LastDate to a state. An absent id gives 0, a positive date gives 1, and -1
        /// gives 2. Any other value, such as 0 or -5, also gives 0.
        /// </summary>
        public int fn_GetHeroHaveState(int HeroID)
        {
            int haveType = 0;
            if (HeroID_LastDate.ContainsKey(HeroID))
            {
                if (HeroID_LastDate[HeroID] > 0)
                {
                    haveType = 1;
                }
                else if (HeroID_LastDate[HeroID] == -1)
                {
                    haveType = 2;
                }
            }
            return haveType;
        }

        /// <summary>
        /// Returns the stored Equip_Status value, 1 or 2 as written by this class, or 0 when the id
        /// has no entry.
        /// </summary>
        public int fn_GetEquipHaveState(int EquipID)
        {
            int haveType = 0;
            if (Equip_Status.ContainsKey(EquipID))
            {
                haveType = Equip_Status[EquipID];
            }
            return haveType;
        }

        /// <summary>
        /// Counts Equip_Status entries equal to 2, the value fn_CheckAddEquipStatus writes for
        /// bought or obtained items.
        /// </summary>
        public int fn_GetEquipBuyHaved()
        {
            int HasNum = 0;
            foreach (KeyValuePair<int, int> item in Equip_Status)
            {
                if (item.Value == 2)//已购买获得
                {
                    HasNum++;
                }
            }

            return HasNum;
        }

        /// <summary>
        /// Does a linear search that returns the index of the first dictionary whose IdKey value
        /// equals id. Every dictionary must contain IdKey or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private int GetListPos(List<Dictionary<string, int>> List, int id, string IdKey)
        {
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i][IdKey] == id)
                {
                    return i;
                }
            }
            // -1 means not found. Callers that index with this result, such as GetHeroInfoDict and
            // sub_respRecruitEquip, require a hit.
            return -1;
        }

        public int fn_GetListPosID_Hero(int HeroID)
        {
            return GetListPos(List_Hero, HeroID, "HeroID");
        }

        public int fn_GetListPosID_HeroStill(int HeroID)
        {
            return GetListPos(List_Hero_Still, HeroID, "HeroID");
        }

        public int fn_GetListPosID_Soldier(int TypeID)
        {
            return GetListPos(List_Soldier, TypeID, "typeID");
        }

        public int fn_GetListPosID_SoldierStill(int TypeID)
        {
            return GetListPos(List_Soldier_Still, TypeID, "typeID");
        }

        public int fn_GetListPosID_Equip(int EquipID)
        {
            return GetListPos(List_Equip, EquipID, "equipID");
        }

        public int fn_GetListPosID_EquipStill(int EquipID)
        {
            return GetListPos(List_Equip_Still, EquipID, "equipID");
        }

        public int fn_GetListPosID_Shop(int EquipID)
        {
            return GetListPos(List_Shop, EquipID, "id");
        }

        public int fn_GetListPosID_Charge(int id)
        {
            return GetListPos(List_Charge, id, "id");
        }

        public int fn_GetListPosID_Friend(int FriendID)
        {
            return GetListPos(FriendList_ID, FriendID, "id");
        }
        public int fn_GetListPosID_ReqAddFriend(int FriendID)
        {
            return GetListPos(ReqAddList_ID, FriendID, "id");
        }

        public int fn_GetListPosID_MatchFriend(int FriendID)
        {
            return GetListPos(FriendRankList_ID, FriendID, "id");
        }

        public int fn_GetListPosID_MatchTop(int PlayerID)
        {
            return GetListPos(WeekRankList_ID, PlayerID, "id");
        }

        public int fn_GetListPosID_MatchMonth(int PlayerID)
        {
            return GetListPos(MonthRankList_ID, PlayerID, "id");
        }

        public int fn_GetListPosID_Record(int RecordID)
        {
            return GetListPos(RecordList_ID, RecordID, "id");
        }

        /// <summary>
        /// These three lookups return the first matching dictionary itself, so changes to it are
        /// seen by the list. They return null when nothing matches.
        /// </summary>
        public Dictionary<string, int> fn_GetListInfo_Hero(int HeroID)
        {
            foreach (Dictionary<string, int> ItemInfo in List_Hero)
            {
                if (ItemInfo["HeroID"] == HeroID)
                {
                    return ItemInfo;
                }
            }
            return null;
        }

        public Dictionary<string, int> fn_GetListInfo_Equip(int EquipID)
        {
            foreach (Dictionary<string, int> ItemInfo in List_Equip)
            {
                if (ItemInfo["equipID"] == EquipID)
                {
                    return ItemInfo;
                }
            }
            return null;
        }

        public Dictionary<string, int> fn_GetListInfo_EquipStill(int EquipID)
        {
            foreach (Dictionary<string, int> ItemInfo in List_Equip_Still)
            {
                if (ItemInfo["equipID"] == EquipID)
                {
                    return ItemInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the raw heroName table text without Localization.Get, unlike getJsonEquipName
        /// below.
        /// </summary>
        private string getJsonHeroName(int HeroID)
        {
            string ResName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, HeroID, "heroName").ToString();
            return ResName;
        }

        private string getJsonSoldierName(int TypeID)
        {
            string ResName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, TypeID, "name").ToString();
            return ResName;
        }

        /// <summary>
        /// The equipName column holds a localization key, which Localization.Get turns into the
        /// displayed name.
        /// </summary>
        private string getJsonEquipName(int EquipID)
        {
            string ResName = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, EquipID, "equipName").ToString());
            return ResName;
        }

        #region[邮件系统]

        /// <summary>
        /// Rebuilds the mail store from the login list. The counter goes back to -1 and both
        /// collections are cleared before adding, so the first mail gets local id 0 and ids stay
        /// unique keys for MailDict_Info.
        /// </summary>
        public void onReqInitMail(List<object> List_MAIL_DATA)
        {
            Debug.Log("★★★★★★★★★收到登陆邮件★★★★★★★★★：" + List_MAIL_DATA.Count);
            MailListID_Num = -1;
            MailList_ID.Clear();
            MailDict_Info.Clear();

            foreach (Dictionary<string, object> MAIL_DATA in List_MAIL_DATA)
            {
                fn_AddToMailList(MAIL_DATA);
            }
        }

        /// <summary>
        /// Adds one mail pushed while online, refreshes the corner indicator and the mail panel,
        /// and shows a new-mail notice only when inWorld is false.
        /// </summary>
        public void onReqMailDict(object MAIL_DATA)
        {
            Debug.Log("★★★收到在线邮件★★★：" + MAIL_DATA);
            Dictionary<string, object> MailData = (Dictionary<string, object>)MAIL_DATA;

            fn_AddToMailList(MailData);

            fn_CheckCornShow();

            //在界面中
            if (Mail_SetParament.self)
            {
                Mail_SetParament.self.fn_AddItem();
                Mail_SetParament.self.fn_RefurbishItems();
            }

            if (!inWorld)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NewMail"), 3);
            }
        }

        /// <summary>
        /// Gives each mail the next local id and stores its data under that id. The id is inserted
        /// at the front of MailList_ID, so the list runs newest first; three mails added in order
        /// end up listed as 2, 1, 0.
        /// </summary>
        private void fn_AddToMailList(Dictionary<string, object> MAIL_DATA)
        {
            MailListID_Num++;

            Dictionary<string, int> item = new Dictionary<string, int>();
            item.Add("id", MailListID_Num);
            MailList_ID.Insert(0, item);
            MailDict_Info.Add(MailListID_Num, MAIL_DATA);

            // mailTableId arrives as a boxed uint, so it must be unboxed as uint before the int
            // cast; unboxing straight to int would throw.
            int mailType = (int)(uint)MAIL_DATA["mailTableId"];

            if (mailType == 1 || mailType == 2)
            {
                fn_AddTips("MATCH_WEAK", mailType);//比武提醒
            }
        }

        //通过mailID删除邮件
        public void fn_DeleteMail_byMailID(ulong mailID)
        {
            // Scans MailList_ID to find the local id whose stored mailId, a boxed ulong, matches.
            // It then removes that id from both collections so they stay paired.
            for (int i = 0; i < MailList_ID.Count; i++)
            {
                int listId = MailList_ID[i]["id"];
                Dictionary<string, object> data = (Dictionary<string, object>)MailDict_Info[listId];
                if ((ulong)data["mailId"] == mailID)
                {
                    MailDict_Info.Remove(listId);
                    MailList_ID.RemoveAt(i);
                    // The break prevents the loop from reading past the removed element with a
                    // shifted index.
                    break;
                }
            }

            if (Mail_SetParament.self)
            {
                Mail_SetParament.self.fn_CheckRemoveOneItem();
            }
        }

        /// <summary>
        /// Returns the first stored mail whose mailId matches, or null when none does.
        /// </summary>
        public Dictionary<string, object> GetMailInfo(ulong mailID)
        {
            foreach (KeyValuePair<int, object> item in MailDict_Info)
            {
                Dictionary<string, object> MAIL_DATA = (Dictionary<string, object>)item.Value;
                if ((ulong)MAIL_DATA["mailId"] == mailID)
                {
                    return MAIL_DATA;
                }
            }
            return null;
        }

        //0:表示删除成功, 1:表示打开成功, 2:表示收取成功
        public void onReqCheckMail(ulong mailID, int oppID)
        {
            // oppID selects the confirmed action: 1 opens the mail in the court UI, 2 applies its
            // attachments and 0 deletes it. The mail panel is refreshed afterwards whatever the
            // oppID.
            Debug.Log("onReqCheckMail  mailID:" + mailID + "  oppID:" + oppID);
            if (oppID == 1)//1:打开mail
            {
                if (C_CourtMain.self)
                {
                    C_CourtMain.self.fn_OpenMail(mailID);
                }
            }
            else if (oppID == 2)//2:收取mail
            {
                fn_ReceiveMail(mailID);
                fn_CheckCornShow();
            }
            else if (oppID == 0)//(删除邮件)0:删除成功  
            {
                fn_DeleteMail_byMailID(mailID);
                fn_CheckCornShow();
            }

            if (Mail_SetParament.self)
            {
                Mail_SetParament.self.fn_RefurbishItems();
            }
        }

        /// <summary>
        /// The mail must be in MailDict_Info, since GetMailInfo returns null otherwise and reading
        /// its attachment would fail. Each attachment shows a received message built from a name
        /// and a count.
        /// </summary>
        private void fn_ReceiveMail(ulong mailID)
        {
            Dictionary<string, object> MAIL_DATA = GetMailInfo(mailID);
            List<object> attachment = (List<object>)MAIL_DATA["attachment"];

            foreach (Dictionary<string, object> AttachInfo in attachment)
            {
                int AttachmentType = (int)(uint)AttachInfo["attachmentType"];
                int id = (int)(uint)AttachInfo["ID"];
                int extend = (int)(uint)AttachInfo["extend"];
                int num = (int)(uint)AttachInfo["num"];
                // The received flag is stored as sbyte 1, matching the type the mail dictionary
                // uses for that field.
                MAIL_DATA["received"] = (sbyte)1;

                string name = "";
                int receiveNum = num;
                if (AttachmentType == 1)//资源
                {
                    name = Localization.Get("IDS_RESNAME_Gold");
                }
                else if (AttachmentType == 2)//普通宝物
                {
                    name = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, id, "equipName").ToString());
                }
                else if (AttachmentType == 3)//拜访宝物绑定物
                {
                    name = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, id, "equipName").ToString());
                    // For type 3 the shown count is extend rather than num.
                    receiveNum = extend;
                }
                else if (AttachmentType == 4)//诗词
                {
                    // Poetry is the only attachment type applied to local state here, through
                    // fn_SetAndAdd_Poetry. The other types only produce a message.
                    fn_SetAndAdd_Poetry(id, extend, num);
                    name = UI_ShowMode.self.fn_GetPoetryTypeKeyName(id, extend);
                }
                else if (AttachmentType == 5)//比武宝铜
                {
                    name = Localization.Get("IDS_MATCH_AwardCopper");
                }
                else if (AttachmentType == 6)//主将
                {
                    name = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, id, "heroName").ToString());
                    // A hero attachment always reports a count of 1, whatever num holds.
                    receiveNum = 1;
                }

                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_OPENFRAME_ReceiveMail").Replace("xxx", name).Replace("yyy", receiveNum.ToString()), 3);
            }
        }

        public void reqOpenMail(ulong mailID)
        {
            baseCall("reqOpenMail", mailID);
        }

        public void reqReceiveMail(ulong mailID)
        {
            Debug.Log("reqReceiveMail:" + mailID);
            baseCall("reqReceiveMail", mailID);
        }

        public void reqDelMail(ulong mailID)
        {
            Debug.Log("reqDelMail:" + mailID);
            baseCall("reqDelMail", mailID);
        }

        public void reqSendMail(ulong id, string title, string context, List<object> awardList)
        {
            Debug.Log("reqSendMail  id:" + id + "  title:" + title + "  context:" + context + "  awardList:" + awardList.Count);
            baseCall("reqSendMail", id, title, context, awardList);
        }
        #endregion

        #region[擂台系统]
        /// <summary>
        /// Sends the matching request. At tutorial step 10 it also moves the tutorial to 100,
        /// closes every guide panel and re-enables scrolling.
        /// </summary>
        public void reqAddLadderMate()
        {
            Debug.Log("请求匹配:  Time:" + Time.time);
            baseCall("reqAddLadderMate");

            if (guide == 10)//新手引导
            {
                reqSetTutorialID(100);
                UI_ShowMode.self.fn_CloseAllGuidePanels();
                UI_ShowMode.self.fn_EnableAllScrolls(true);
            }
        }

        public void reqCancelLadderMate()
        {
            baseCall("reqCancelLadderMate");
        }

        /// <summary>
        /// Stores the current ladder month and week, clears isLoadedRules and refreshes the match
        /// rule and time display. It also rechecks hero publishing when that panel is active.
        /// </summary>
        public void onLadderCommon(int month, int week)
        {
            Debug.Log("onLadderCommon --  month:" + month + "  week:" + week);
            // This compares the stored Week before it is overwritten below. A change from week 7
            // to week 1 triggers a request for last week's ranking, and assigning first would make
            // the check never match.
            if (this.Week == 7 && week == 1)//说明是6，7挑战结束
            {
                reqLadderLastWeekRankList();
            }

            this.Month = month;
            this.Week = week;

            isLoadedRules = false;//更新请求设置
            fn_SetUIMatchTimeParament();

            if (heroPublish.self && heroPublish.self.Panel_HeroPublish.gameObject.activeSelf)//在doGAME主界面
            {
                heroPublish.self.fn_CheckHeroPublish(true);
            }
        }

        /// <summary>
        /// Fills the match UI either from the local Avatar fields, through fn_ResetParament_DF when
        /// rankPara has no data yet, or from rankPara's saved old values. It then always refreshes
        /// the time display.
        /// </summary>
        public void fn_SetInitMatchAllParament()//请求获取比武界面的参数设置
        {
            Debug.Log("  >>SetInitMatchUI:" + rankPara.hasData);
            //初始化的时候没有数据
            if (!rankPara.hasData)
            {
                fn_ResetParament_DF();
            }
            else
            {
                if (MatchScript.self)
                {
                    Debug.Log("oldScore:" + rankPara.oldLevelScore + "  newScore:" + rankPara.newLevelScore + "  oldLevelRankID:" + rankPara.oldLevelRankID + "  old5Win:" + rankPara.old5Win);
                    MatchScript.self.fn_SetUIParament_DF(rankPara.matchMode, rankPara.oldLevelScore, rankPara.oldMax, rankPara.oldLevelRankID, rankPara.oldScoreWeek, rankPara.oldScoreMoon, rankPara.comboWin, rankPara.old5Win);
                }
            }

            fn_SetUIMatchTimeParament();
        }

        private void fn_SetUIMatchTimeParament()
        {
            if (MatchScript.self)
            {
                MatchScript.self.fn_SetRulerTextShow(Week);
                MatchScript.self.fn_SetIcon_Time(Week, Month);
            }
        }

        /// <summary>
        /// Uses the Avatar's own current ladder fields, such as MatchMode, LevelScore and Win5Num,
        /// rather than rankPara.
        /// </summary>
        public void fn_ResetParament_DF()
        {
            Debug.Log("fn_ResetParament_DF  这里初次登陆是没有的，没法往下进行  Win5Num:" + Win5Num);
            if (MatchScript.self)
            {
                MatchScript.self.fn_SetUIParament_DF(MatchMode, LevelScore, LevelScore_Max, LevelRankID, WeekScore, MoonScore, ComboWin, Win5Num);
            }
        }

        //好友擂台排行
        public void reqLadderFriendRankList()
        {
            baseCall("reqLadderFriendRankList");
        }

        /// <summary>
        /// Rebuilds the friend ladder ranking from the server list. Both collections are cleared,
        /// and each entry gets a local id counting from 1 in server order.
        /// </summary>
        public void respLadderFriendRankList(Dictionary<string, object> INFO_LIST)//好友擂台排行
        {
            List<object> LIST = (List<object>)INFO_LIST["values"];
            FriendRankList_ID.Clear();
            FriendRankList_Info.Clear();

            int IndexID = 0;
            foreach (Dictionary<string, object> INFO in LIST)
            {
                // The counter is incremented before use, so ids run 1..n; three friends get ids 1,
                // 2 and 3.
                IndexID++;

                MatchListInfo newInfo = new MatchListInfo();//这个结构是通用的
                // The casts require id as a boxed ulong and the ladder fields as boxed ints, or
                // unboxing throws.
                newInfo.pID = (ulong)INFO["id"];
                newInfo.name = INFO["name"].ToString();
                newInfo.rank = (int)INFO["ladderLevel"];
                newInfo.state = (int)INFO["state"];
                newInfo.point = (int)INFO["ladderPointWeek"];
                newInfo.status = 0;

                Dictionary<string, int> item = new Dictionary<string, int>();
                item.Add("id", IndexID);
                FriendRankList_ID.Add(item);
                FriendRankList_Info.Add(IndexID, newInfo);
            }

            //更新显示
            MatchListFrd_SetParament frdPara = MatchListFrd_SetParament.self;
            if (frdPara)
            {
                // The panel is cleared and repopulated from the rebuilt lists rather than updated
                // item by item.
                frdPara.fn_ClearAllItem();
                frdPara.fn_CopyItem();
            }
        }

        //竞技场：本周排行榜
        public void reqLadderWeekRankList()
        {
            // Sends the weekly ranking request only; no reply handler for it appears here.
            Debug.Log("reqLadderWeekRankList");
            baseCall("reqLadderWeekRankList");
        }
        #endregion
    }
}
