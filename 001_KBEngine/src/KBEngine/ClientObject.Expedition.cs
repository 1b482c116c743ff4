namespace KBEngine
{
	using System;
	using UnityEngine;
	using System.Collections.Generic;
	
	public partial class Avatar : GameObject
	{
        ////////服务器同步势力值：
        public void onUpdateForce(int oid, int meFc, int oppFc)
        {
            Debug.Log(avatarName+"  收到势力更新消息  oID"+ oid+ "  meFc:"+ meFc+ "  oppFc:"+ oppFc);
            // When oid is -10, both values are applied at once: this avatar takes meFc and the
            // opponent's avatar takes oppFc. Any other oid queues the pair {meFc, oppFc} on
            // playerScript under that id, and the pair is dropped when playerScript is not set.
            if(oid == -10)
            {
                fn_SetHeroFc_All(meFc);
                playerScript.oppScript.AVATAR.fn_SetHeroFc_All(oppFc);
            }else{
                if (playerScript)
                {
                    playerScript.fn_AddSyncHeroFc(oid, new int[] { meFc, oppFc });
                }
            }
        }
        /////设置初始势力值：
        public void fn_SetHeroFc_All(int value){
            // Writes the same value to this avatar's ForceValue and to the linked player script so
            // the two stay equal. The opponent's copy is set by calling this method on the
            // opponent's avatar, as onUpdateForce does.
            Debug.Log(avatarName+"  设置初始Force："+value);
            fn_SetAvatarFc(value);
            playerScript.fn_SetHeroForce(value);
        }
        public void fn_SetAvatarFc(int value)
        {
            ForceValue = value;
        }
        public void onForceAttack(int NewOID)
        {
            // Stores the new id in fcOID. OperateID is advanced by 2 only when the linked script
            // is player 1 and this avatar is the local player.
            Debug.Log("onForceAttack  OperateID:" + OperateID + "  NewOID:" + NewOID);
            fcOID = NewOID;
            if (playerScript.fn_isPlayer1() && isPlayer())
            {
                AddOperateID(2);
            }
        }
        public void onChooseExpeditionAward(List<object> chooseID)
        {
            // The log reads entries 0 to 2, so the server list must hold at least three choices.
            // State and award are reset to 0. The now non-empty ChooseAwardID_EX makes the next
            // onExpeditionDataList open the story panel.
            Debug.Log(">>>onChooseExpeditionAward  A:" + chooseID[0] + "  B:" + chooseID[1] + "  C:" + chooseID[2]);
            ChooseAwardID_EX = chooseID;
            CurState_EX = 0;
            CurAward_EX = 0;
        }
        //选择奖励：
        public void reqChooseExpeditionAward(int awardID)
        {
            // Only sends the choice. Local state changes when the server answers through the
            // callbacks in this file.
            Debug.Log("reqChooseExpeditionAward  awardID:" + awardID);
            baseCall("reqChooseExpeditionAward", awardID);
        }

        public void onExpeditionDataList(Dictionary<string, object> Expedition_Data)
        {
            // The full town list comes under "values" and replaces TownData_EX, which the lookups
            // below search. The data is stored even when the expedition screen is absent; only the
            // UI steps are skipped.
            List<object> DataList = (List<object>)Expedition_Data["values"];
            Debug.Log("<_>-<_>onExpeditionDataList  Data:" + DataList.Count);
            TownData_EX = DataList;
            if (M_ExpeditionScript.self)
            {
                M_ExpeditionScript.self.fn_SetTownsData(DataList);
                // A pending award offer is consumed here. The list is cleared and the story panel
                // opens in mode 2 with the current state, so the panel shows once per offer.
                if (ChooseAwardID_EX.Count > 0)
                {
                    ChooseAwardID_EX.Clear();
                    M_ExpeditionScript.self.fn_StoryOnOff(2, CurState_EX);
                }
                UI_PVE.self.fn_SetEntryText_EX(2);
            }
        }

        public void onUpdateExpeditionTownData(List<object> Towns_Data)
        {
            // Each changed town replaces the TownData_EX entry that has the same townID, at the
            // same index, so list order is kept. Example: with towns 5, 7 and 9 stored, an update
            // for town 7 leaves Index at 1 and replaces entry 1. Updates whose townID is not
            // stored are ignored.
            foreach (Dictionary<string, object> ConData in Towns_Data)
            {
                int change_town_ID = (int)ConData["townID"];
                int Index = -1;
                foreach (Dictionary<string, object> OldData in TownData_EX)
                {
                    Index += 1;
                    int townID = (int)OldData["townID"];
                    if (townID == change_town_ID)
                    {
                        TownData_EX[Index] = ConData;
                        if (M_ExpeditionScript.self)
                        {
                            M_ExpeditionScript.self.Sub_SetTownValue(ConData);
                        }
                        Debug.Log("更新城池：" + townID);
                        // The break leaves the loop right after the list was changed through its
                        // indexer, and a List enumerator cannot go on after such a change.
                        break;
                    }
                }
            }

            // The screen then receives only the changed towns, not the whole of TownData_EX.
            if (M_ExpeditionScript.self)
            {
                M_ExpeditionScript.self.fn_SetTownsData(Towns_Data);
            }
        }

        public void onExpeditionInfo(int expeditionState, int expeditionAward)
        {
            Debug.Log("<->_<->onExpeditionInfo  expeditionState:" + expeditionState + "  expeditionAward:" + expeditionAward);
            // Both values are kept on the avatar, so they survive when the screen is not open.
            // They are pushed to the screen only when it exists.
            CurState_EX = expeditionState;
            CurAward_EX = expeditionAward;
            if (M_ExpeditionScript.self)
            {
                M_ExpeditionScript.self.fn_SetState(expeditionState);
                M_ExpeditionScript.self.fn_SetStateShowPanel(CurState_EX, CurAward_EX);
            }
        }

        //请求面对城池(出征界面)：
        public void reqEnterExpeditionBattle(int townID)
        {
            // The town becomes the current target before the server answers.
            // respEnterExpeditionBattle sets CurAttackTown back to 0 on any error.
            Debug.Log("reqEnterExpeditionBattle  townID:"+ townID);
            baseCall("reqEnterExpeditionBattle", townID);
            CurAttackTown = townID;

            // fn_GetTownInfo returns null for an unknown id, so townID must already be in
            // TownData_EX for the reads below to work.
            Dictionary<string, object> Town_Info = fn_GetTownInfo(townID);
            Debug.Log("awardType:"+ Town_Info["awardType"] + "  awardValue:"+ Town_Info["awardValue"]);
            // The unboxing casts require "isTown" and "isCapital" to be stored as byte and the
            // other fields as int. Any other boxed type throws InvalidCastException.
            Save_PassData_EX["townID"] = townID;
            Save_PassData_EX["isTown"] = (byte)Town_Info["isTown"];
            Save_PassData_EX["awardType"] = (int)Town_Info["awardType"];
            Save_PassData_EX["awardValue"] = (int)Town_Info["awardValue"];
            Save_PassData_EX["orgState"] = (int)Town_Info["state"];
            Save_PassData_EX["isCapital"] = (byte)Town_Info["isCapital"];
        }

        public void respEnterExpeditionBattle(int errorID)
        {
            Debug.Log("respEnterExpeditionBattle  errorID:"+ errorID);
            // Zero means success and changes nothing here. Any other code clears the target, and
            // only code 3 also shows a message.
            if (errorID != 0)
            {
                CurAttackTown = 0;
                if (errorID == 3)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("此路不通"));
                }
            }
        }

        public void onExpeditionAbility(Dictionary<string, object> ABILITY_INFO_LIST)
        {
            // Replaces AbilityData_EX with the server list. Sub_AddToAbilityData later merges
            // single changes into this list.
            List<object> DataList = (List<object>)ABILITY_INFO_LIST["values"];
            Debug.Log("<->_<->onExpeditionAbility:" + DataList.Count);
            AbilityData_EX = DataList;
            if (M_ExpeditionScript.self)
            {
                M_ExpeditionScript.self.fn_SetExpeditionAbilityData(DataList);
            }
        }

        //服务器端计算的完结攻城数据：
        public void onExpeditionBattleResult(int id, int lose_win, int stamina, int addExp, int newLv)
        {
            Debug.Log("onExpeditionBattleResult: "+ id + "  lose_win:"+ lose_win + "  stamina:" + stamina+"  addExp："+ addExp+"  newLv："+ newLv);
            //战后获取体力和血量，设置：
            Dictionary<string, int> HeroInfo = fn_GetListInfo_Hero((int)CurHeroID_Base);
            // The old stamina and HP are read before anything is written. The battle screen gets
            // the stamina change: an old value of 40 and a new one of 35 pass -5. The hero's HP is
            // set back to its old value.
            int OldStamina = HeroInfo["Stamina"];
            int OldHeroHp = HeroInfo["HeroHp"];
            ExpeditionBattle.self.fn_SetParament_StaminaHP(stamina- OldStamina, 0);
            fn_SetCurHeroStaminaHp(stamina, OldHeroHp);

            //设置经验值
            int oldExp = HeroInfo["Exp"];
            int oldLV = HeroInfo["Level"];
            // Experience wraps at 100 per level. Example: oldExp 80 plus addExp 30 gives 110 % 100
            // = 10.
            int newExp = (oldExp + addExp)%100;

            // Same level: the bar moves from oldExp to newExp at oldLV. Level change: it fills to
            // 100 at oldLV, then moves to newExp at newLv.
            if (newLv - oldLV == 0)
            {
                Debug.Log("增加经验值(征战)：  oldExp:" + oldExp +"  newExp:"+ newExp+"  oldLV:"+ oldLV);
                ExpeditionBattle.self.fn_SetExpParament(oldExp, newExp, oldLV);
            }
            else
            {
                Debug.Log("增加经验值升级(征战)：  oldExp:" + oldExp + "  newExp:" + newExp + "  oldLV:" + oldLV);
                // LevelUpInfo holds the hero id, the old level, the new level and the value 1, for
                // the level-up display.
                LevelUpInfo = new int[] { CurHeroID_Base, oldLV, newLv, 1 };
                ExpeditionBattle.self.fn_SetExpParament(oldExp, 100, oldLV, newExp, newLv);
            }
            // The new values are written into HeroInfo only after the screen has received the old
            // ones, so the order of these steps matters.
            HeroInfo["Exp"] = newExp;
            HeroInfo["Level"] = newLv;
            ExpeditionBattle.self.fn_SetExpParament_EX();

            //设置通过城池，获取新国家：
            Debug.Log("是否通过城池：" + fn_isPassTown(id).ToString());
            // Completes the Save_PassData_EX record begun in reqEnterExpeditionBattle. The flag is
            // stored as 1 or 0, as fn_isPassTown returns for this town.
            Save_PassData_EX["isPass"] = fn_isPassTown(id) ? 1 : 0;
        }

        //灭国奖励：
        public void onDestroyStateAward(int state,int awardSoldierType, int levelValue)
        {
            // The values are kept for later display. A positive awardSoldierType is also merged
            // into the ability data as an ability id, with levelValue as its level. Zero or less
            // adds no ability.
            Debug.Log("onDestroyStateAward  :"+ state+ "  awardSoldierType:"+ awardSoldierType+"  levelValue:"+ levelValue);
            Save_DestStateData_EX["state"] = state;
            Save_DestStateData_EX["awardSoldierType"] = awardSoldierType;
            Save_DestStateData_EX["levelValue"] = levelValue;
            if (awardSoldierType > 0)
            {
                Sub_AddToAbilityData(awardSoldierType, levelValue);
            }
        }
//最后奖励：
        public void onLastExpeditionAward(int awardID)
        {
            // Only stores the id. Nothing is refreshed here.
            Debug.Log("onLastExpeditionAward  awardID:"+ awardID);
            LastAward = awardID;
        }

        //请求增加成长点：
        public void reqAddExpeditionGrowPoint()
        {
            Debug.Log("reqAddExpeditionGrowPoint");
            // Only sends the request. The grow-point change comes back through
            // set_expeditionGrowPoint.
            baseCall("reqAddExpeditionGrowPoint");
        }
        public void reqResetExpeditionData()
        {
            Debug.Log("reqResetExpeditionData");
            // Only sends the request. Any new data arrives through the server callbacks.
            baseCall("reqResetExpeditionData");
        }

        //请求增加能力：
        public void reqAddExpeditionAbility(int abilityID)
        {
            Debug.Log("reqAddExpeditionAbility   abilityID:"+ abilityID);
            // respAddExpeditionAbility carries the result, and local data is changed only there.
            baseCall("reqAddExpeditionAbility", abilityID);
        }
        public void respAddExpeditionAbility(int abilityID,int level,int errorID)
        {
            Debug.Log("respAddExpeditionAbility   abilityID:" + abilityID + "  level:"+level+"  errorID:" + errorID);
            // On success the ability is merged into the local list before the screen refreshes, so
            // the screen reads current data. The award sound also plays only when the screen
            // exists. Any other code is just logged.
            if (errorID == 0)
            {
                Sub_AddToAbilityData(abilityID, level);
                if (M_ExpeditionScript.self)
                {
                    MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Awards, true);
                    M_ExpeditionScript.self.fn_SetAbility(abilityID, level);
                    M_ExpeditionScript.self.fn_RefurbishAllAddAbilityButtons();
                    M_ExpeditionScript.self.fn_SetHp(this);
                }
            }
            else
            {
                Debug.Log("errorID:" + errorID);
            }
        }

        void Sub_AddToAbilityData(int abilityID, int level)
        {
            // A linear search by "abilityID". A match has its level overwritten; otherwise a new
            // entry is appended, so an id added only through this method appears once. Example:
            // with {abilityID 3, abilityLevel 1} stored, (3, 2) sets that level to 2 and (4, 1)
            // appends a new entry. Entries without the key are skipped.
            bool isHas = false;
            foreach (Dictionary<string, object> AbilityInfo in AbilityData_EX)
            {
                if (AbilityInfo.ContainsKey("abilityID"))
                {
                    if ((int)AbilityInfo["abilityID"] == abilityID)
                    {
                        isHas = true;
                        AbilityInfo["abilityLevel"] = level;
                        break;
                    }
                }
            }
            if (!isHas)
            {
                Dictionary<string, object> AbilityInfo = new Dictionary<string, object>();
                AbilityInfo["abilityID"] = abilityID;
                AbilityInfo["abilityLevel"] = level;
                AbilityData_EX.Add(AbilityInfo);
            }
        }

        //配置代理：
        public void set_expeditionHP(object old)
        {
            // These property callbacks receive the previous value in old. The new value is read
            // back from the entity property, and the screen then reads it from this avatar.
            int value = getExpeditionHp();
            Debug.Log("set_expeditionHP:" + value);
            if (M_ExpeditionScript.self)
            {
                M_ExpeditionScript.self.fn_SetHp(this);
            }
        }

        public void set_expeditionExp(object old)
        {
            int value = getExpeditionExp();
            Debug.Log("set_expeditionExp:" + value);
            if (M_ExpeditionScript.self)
            {
                M_ExpeditionScript.self.fn_SetExp(this);
            }
        }

        public void set_expeditionLevel(object old)
        {
            int value = getExpeditionLevel();
            Debug.Log("set_expeditionLevel:" + value);
            if (M_ExpeditionScript.self)
            {
                M_ExpeditionScript.self.fn_SetLevel_EX(this);
            }
        }

        public void set_expeditionGrowPoint(object old)
        {
            // The grow-point count also decides which add-ability buttons are refreshed.
            int value = getExpeditionGrowPoint();
            Debug.Log("set_expeditionGrowPoint  old:" + old + "  new:" + value);
            if (M_ExpeditionScript.self)
            {
                M_ExpeditionScript.self.fn_SetGrowPoint(this);
                M_ExpeditionScript.self.fn_RefurbishAllAddAbilityButtons();
            }
        }

        public int getExpeditionHp()
        {
            // Each getter unboxes the stored property as int, so the property must hold an int.
            return (int)getDefinedProperty("expeditionHP");
        }
        public int getExpeditionExp()
        {
            return (int)getDefinedProperty("expeditionExp");
        }
        public int getExpeditionLevel()
        {
            return (int)getDefinedProperty("expeditionLevel");
        }
        public int getExpeditionGrowPoint()
        {
            return (int)getDefinedProperty("expeditionGrowPoint");
        }





        //获取当前城池信息：
        public Dictionary<string, object> fn_GetTownInfo(int TownId)
        {
            // Returns the first entry whose townID matches, or null when there is none.
            foreach (Dictionary<string, object> Data in TownData_EX)
            {
                if ((int)Data["townID"] == TownId)
                {
                    return Data;
                }
            }
            return null;
        }
        public object fn_GetTownParament(int TownId, string paraName)
        {
            // Uses the same lookup but returns one field. It returns null for an unknown town, and
            // a missing field name throws KeyNotFoundException.
            foreach (Dictionary<string, object> Data in TownData_EX)
            {
                if ((int)Data["townID"] == TownId)
                {
                    return Data[paraName];
                }
            }
            return null;
        }
        public bool fn_isPassTown(int town)
        {
            Dictionary<string, object> TownInfo = null;
            foreach (Dictionary<string, object> Data in TownData_EX)
            {
                if ((int)Data["townID"] == town)
                {
                    TownInfo = Data;
                    break;
                }
            }
            // A town counts as passed when its "nextID" equals the number of entries in its
            // heroInfoList. Example: three heroes and nextID 3 means passed; nextID 2 means not
            // passed.
            return (int)TownInfo["nextID"] == ((List<object>)TownInfo["heroInfoList"]).Count;
        }



        public void reqExpeditionRecovery()
        {
            Debug.Log("请求金板复活");
            // Gold is checked locally first. With 0 or less, the message shows and nothing is
            // sent. The server can still answer with code 3.
            if ((int)getDefinedProperty("gold") <= 0)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoGoldRefresh"));
                return;
            }
            baseCall("reqExpeditionRecovery");
        }

        public void respExpeditionRecovery(int errorCode)
        {
            Debug.Log("回应金板复活");
            // Codes 1 and 2 are only logged, and code 3 shows the no-gold message. Any other code,
            // including 0, counts as success and switches back to the expedition scene.
            if (errorCode == 1){
                Debug.Log("还没开启征战！");
            }else if (errorCode == 2){
                Debug.Log("你还活着！");
            }else if (errorCode == 3){
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoGoldRefresh"));
            }else{
                Debug.Log("成功复活！");
                UI_ShowMode.self.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.M_Expedition, false);
            }
        }

        public  void reqResetExpeditionGrowPoint()
        {
            Debug.Log("reqResetExpeditionGrowPoint");
            baseCall("reqResetExpeditionGrowPoint");
        }
        public void respResetExpeditionGrowPoint(int error)
        {
            Debug.Log("respResetExpeditionGrowPoint  error:"+ error);
            // On success the local ability list becomes a new empty list to match the server
            // reset. The screen is then rebuilt from it.
            if(error == 0)
            {
                AbilityData_EX = new List<object>();

                if (M_ExpeditionScript.self)
                {
                    M_ExpeditionScript.self.fn_ResetAbilityPanel();
                    M_ExpeditionScript.self.fn_RefurbishAllAddAbilityButtons();
                    M_ExpeditionScript.self.fn_SetHp(this);
                }
            }
            
        }






        public void reqFreeChallenge(UInt64 dbid, string name)
        {
            // respFreeChallenge reports the result to this side.
            baseCall("reqFreeChallenge", dbid, name);
        }
        public void onReqFreeChallenge(UInt64 dbid, string name)
        {
            // Every challenger is queued first. If the main UI is not up yet, the whole queue is
            // declined with reply 0 and cleared.
            ChallengeFriendsList.Add(new ChallengerClass() { DBID = dbid, Name = name });
            Debug.Log("有挑战者:" + name + "  ChallengeFriendsList:" + ChallengeFriendsList.Count);
            if (UI_ShowMode.self == null)
            {
                Debug.Log("收到挑战，但还没进入主界面(这里要加入判断优先1V1挑战模式)");
                fn_ClearAllChallengeFriends();
				return;
            }
            // While the challenge frame or the 1v1 screen is open, the new challenger waits in the
            // queue. Otherwise the front of the queue is shown.
            if (UI_ShowMode.self && ChallengeFriend.self.isOpen() || OneVsOneMain.self.isOpen())
            {
                return;
            }
            fn_CheckNextOpenFrame_Friend();
        }

        //-----
        public void respFreeChallenge(int errorID, UInt64 dbid, string name)
        {
            string errorText = "";
            // Codes 0 to 5 each map to a localization key, with 2 and 3 sharing one. The text is
            // shown in frame mode 2 only while the challenge frame is open.
            if(errorID == 0)
            {
                errorText = "IDS_FRIEND_AcceptChallenge";
            }
            if(errorID == 1)
            {
                errorText = "IDS_DNYINFO_SelfInBattle";
            }else if(errorID == 2 || errorID == 3)
            {
                errorText = "IDS_FRIEND_NoOnline";
            }
            else if (errorID == 4)
            {
                errorText = "IDS_FRIEND_InBattle";
            }else if (errorID == 5)
            {
                errorText = "IDS_FRIEND_ByRefuse";
            }
            if (ChallengeFriend.self.isOpen())
            {
                ChallengeFriend.self.OpenFrame(2, name, Localization.Get(errorText));
            }
        }
        //-----
        public void reqReplyFreeChallenge(int reply)
        {
            Debug.Log("reqReplyFreeChallenge:"+ reply);
            // The reply goes to the challenger that fn_CheckNextOpenFrame_Friend last took from
            // the queue.
            baseCall("reqReplyFreeChallenge", Challenger, ChallengerName, reply);
        }
        //-----
        public void respReplyFreeChallenge(int errorID, UInt64 dbid, string name)
        {
            // Only codes 1 to 4 give feedback, and code 4 also closes the frame. Any other code
            // does nothing.
            if(errorID == 1)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_SelfInBattle"));
                return;
            }
            else if (errorID == 2 || errorID == 3)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppNoOnLine"));
                return;
            }
            else if (errorID == 4)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppCancel"));
                ChallengeFriend.self.CloseFrame();
                return;
            }
        }
        //-----
        public void reqCancelFreeChallenge(UInt64 dbid)
        {
            // The frame closes at once, without waiting for a server answer.
            baseCall("reqCancelFreeChallenge", dbid);
            ChallengeFriend.self.CloseFrame();
        }

        public void fn_CheckNextOpenFrame_Friend()
        {
            Debug.Log("fn_CheckNextOpenFrame_Friend:"+ ChallengeFriendsList.Count);
            // The queue is first-in, first-out. The front challenger is copied into Challenger and
            // ChallengerName, removed, and shown in frame mode 0. An empty queue does nothing.
            if(ChallengeFriendsList.Count == 0)
            {
                return;
            }
            Challenger = ChallengeFriendsList[0].DBID;
            ChallengerName = ChallengeFriendsList[0].Name;
            ChallengeFriendsList.RemoveAt(0);
            ChallengeFriend.self.OpenFrame(0, ChallengerName, Localization.Get("IDS_FRIEND_Challenge"));
        }

        public void fn_ClearAllChallengeFriends()
        {
            // Sends reply 0 for every queued challenger, then empties the queue.
            if (ChallengeFriendsList.Count == 0)
            {
                return;
            }
            foreach(ChallengerClass challenger in ChallengeFriendsList)
            {
                baseCall("reqReplyFreeChallenge", challenger.DBID, challenger.Name, 0);
            }
            ChallengeFriendsList.Clear();
        }

        public void onSendFriendsList(Dictionary<string, object> FRIEND_INFO_LIST)
        {
            // Rebuilds the friend list: ListID is set back to -1 so the first friend gets key 0.
            // Any exception is caught and passed to the UI's error display instead of propagating.
            try{
                //读取好友列表数据
                ListID = -1;
                FriendList_ID.Clear();
                if(Friends_SetParament.self){
                    Friends_SetParament.self.fn_ClearAllItem();
                }
                List<object> friendsInfo = (List<object>)FRIEND_INFO_LIST["values"];
                Debug.Log("登陆收到好友数量：" + friendsInfo.Count);
                foreach (Dictionary<string, object> info in friendsInfo){
                    // "id" must be a boxed UInt64 for this cast.
                    ulong pid = (UInt64)info["id"];
                    string name = info["name"].ToString();
                    fn_AddFriend(pid, name);
                }
                if(SendTalks_Friend.self){
                    SendTalks_Friend.self.fn_UpdateFriendNumShow();
                }
            }catch (Exception e){
                UI.inst.AddTestText_Error(e);
            }
        }
        public void reqAddFriend(ulong reqID, string reqName)
        {
            Debug.Log("请求方名称：  reqID:" + reqID+"  name:"+ reqName);
            // A notice shows unless the target name equals this avatar's own name.
            if(reqName != avatarName)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_ReqAddFriend"));//"发送好友请求"
            }
            // While the opponent is in battle, the request is sent only if that opponent is not a
            // robot. Without playerScript, or outside battle, it is always sent.
            if (playerScript && playerScript.oppScript.AVATAR.inBattle)
            {
                if(playerScript.oppScript.AVATAR.fn_isRobot() == false)
                {
                    baseCall("reqAddFriend", reqID, reqName);
                }
            }
            else
            {
                baseCall("reqAddFriend", reqID, reqName);
            }
        }
        public void onReqAddFriend(Dictionary<string, object> FRIEND_INFO_LIST)
        {
            // Each request whose sender is not already pending gets the next ReqAddID as key,
            // stored in both ReqAddList_ID and ReqAddList_Info. GetReqAddInfo_byUID returns a pair
            // with a null Value for an unknown sender.
            List<object> friendsInfo = (List<object>)FRIEND_INFO_LIST["values"];
            Debug.Log("请求数量：" + friendsInfo.Count);
            foreach (Dictionary<string, object> info in friendsInfo)
            {
                if (GetReqAddInfo_byUID((UInt64)info["id"]).Value == null)
                {
                    Debug.Log("请求方ID:" + info["id"]+ "    "+ info["id"].GetType());
                    ulong pid = (UInt64)info["id"];
                    string name = info["name"].ToString();
                    int country = (int)info["state"];

                    // A notice shows only for a single request that arrives after the first load.
                    // The batch received while isInitLoadReq is true stays silent, and the flag is
                    // cleared after that first call.
                    if(isInitLoadReq == false && friendsInfo.Count == 1)
                    {
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_ReceiveReq").Replace("xxx", name));//"收到好友请求"
                    }

                    ReqAddID += 1;
                    Dictionary<string, int> info_ID = new Dictionary<string, int>();
                    info_ID.Add("id", ReqAddID);
                    ReqAddList_ID.Add(info_ID);

                    ReqAddInfo info_Info = new ReqAddInfo() { pID = pid, name = name, country = country };
                    ReqAddList_Info.Add(ReqAddID, info_Info);

                    if (AddFriends_SetParament.self)
                    {
                        AddFriends_SetParament.self.fn_AddItem();
                        AddFriends_SetParament.self.fn_RefurbishItems();
                    }
                    if(SendTalks_Friend.self){
                        SendTalks_Friend.self.fn_ShowReqCornIcon(true);
                        SendTalks_Friend.self.fn_ShowFrdBtnCornIcon(true);
                    }
                }
            }
            if(isInitLoadReq)
            {
                isInitLoadReq = false;
            }
        }

        public bool fn_HasUnclear_ReqFriend()
        {
            // True while any friend request is still pending.
            return ReqAddList_ID.Count > 0;
        }
        public bool fn_HasUnclear_FriendTalk()
        {
            // True when any friend has an unread chat.
            foreach (KeyValuePair<int, FriendInfo> info in FriendList_Info)
            {
                if (info.Value.hasNewChat)
                {
                    return true;
                }
            }
            return false;
        }

        public int[] fn_GetFriendNum()
        {
            // Returns the current friend count first and MaxFriendNum second.
            return new int[] { FriendList_ID.Count, MaxFriendNum};
        }
        void fn_ShowReqAddList()
        {
            // Refreshes the request screen only when it exists.
            if (AddFriends_SetParament.self)
            {
                AddFriends_SetParament.self.fn_AddItem();
                AddFriends_SetParament.self.fn_RefurbishItems();
            }
        }
        void fn_AddFriend(ulong pID, string pName)
        {
            // ListID is incremented before use, and the same key links the FriendList_ID entry to
            // the FriendInfo. A new friend starts with ids 0, no unread chat and an empty talk
            // list.
            ListID += 1;
            Dictionary<string, int> info_ID = new Dictionary<string, int>();
            info_ID.Add("id", ListID);
            FriendList_ID.Add(info_ID);

            FriendInfo info_Info = new FriendInfo() { pID = pID, eID = 0, name = pName,chatID = 0,hasNewChat = false, talks = new List<Dictionary<string, string>>() };
            FriendList_Info.Add(ListID, info_Info);

            // The screen is updated only while the friends screen exists and ui_state is 0.
            if (Friends_SetParament.self && UI.inst.ui_state == 0)
            {
                Friends_SetParament.self.fn_AddItem();
                Friends_SetParament.self.fn_RefurbishItems();
            }
        }
        void fn_RemoveReqFriendsList(ulong reqID)
        {
            // Removes the matching request from both collections. An unknown sender leaves them
            // unchanged.
            KeyValuePair<int, ReqAddInfo> info = GetReqAddInfo_byUID(reqID);
            if (info.Value != null)
            {
                ReqAddList_Info.Remove(info.Key);
                foreach (Dictionary<string, int> dic in ReqAddList_ID)
                {
                    if (dic["id"] == info.Key)
                    {
                        ReqAddList_ID.Remove(dic);
                        // The break leaves the loop right after Remove, since the list changed
                        // under its enumerator.
                        break;
                    }
                }
            }
            AddFriends_SetParament.self.fn_CheckRemoveOneItem();

            // The request badge turns off when no request is pending. The friend-button badge
            // turns off only when there are also no unread chats.
            if (fn_HasUnclear_ReqFriend() == false)
            {
                SendTalks_Friend.self.fn_ShowReqCornIcon(false);
                if (fn_HasUnclear_FriendTalk() == false)
                {
                    SendTalks_Friend.self.fn_ShowFrdBtnCornIcon(false);
                }
            }
        }

        //删除好友
        public void reqRemoveFriend(ulong pID)
        {
            Debug.Log("请求删除好友："+pID);
            baseCall("reqRemoveFriend", pID);
        }

        public void respRemoveFriend(ulong pID,int errorID)
        {
            Debug.Log("收到删除好友：" + pID+"  errorID:"+ errorID);
            // On any error nothing local is changed.
            if(errorID != 0)
            {
                return;
            }

            Debug.Log("删除好友原始： FriendsName_List:" + FriendList_ID.Count);
            // The key found here removes the friend from both FriendList_Info and FriendList_ID.
            KeyValuePair<int, FriendInfo> info = GetFriendInfo_byUID(pID);
            if (info.Value != null)
            {
                FriendList_Info.Remove(info.Key);

                foreach (Dictionary<string, int> dic in FriendList_ID)
                {
                    if (dic["id"] == info.Key)
                    {
                        FriendList_ID.Remove(dic);
                        break;
                    }
                }
                Debug.Log("删除好友结果： FriendsName_List:" + FriendList_ID.Count +"  Friends_List:"+ FriendList_ID.Count+"  删除："+info.Value.name);
            }

            if (Friends_SetParament.self)
            {
                Friends_SetParament.self.fn_CheckRemoveOneItem();
            }

            // If the removed friend is the current chat partner, the chat is cleared and its input
            // is disabled.
            if(Check_IsCurTalkAndOpenFriend(pID))
            {
                curTalkID = 0;
                SendTalks_Friend.self.fn_ClearAllTalk();
                SendTalks_Friend.self.fn_ActiveTalkInput(false);
            }

            if (SendTalks_Friend.self)
            {
                SendTalks_Friend.self.fn_UpdateFriendNumShow();
            }
        }

        //接收方确认/////
        public void replyAddFriend(ulong reqID, int Yes_No)
        {
            // The request is removed locally right after sending, whether the answer is yes or no,
            // and without waiting for the server.
            Debug.Log("接收方确认邀请：" + (Yes_No == 1) + "  reqID：" + reqID);
            baseCall("replyAddFriend", reqID, Yes_No);
            fn_RemoveReqFriendsList(reqID);
        }

        public void respAddFriend(UInt64 pID, string pName, int errorID)
        {
            Debug.Log("增加好友返回：" + pID + "  " + pName+ "  errorID："+ errorID);
            // On success the friend gets a new key through fn_AddFriend. Codes 2 to 5 show
            // messages; any other error code shows nothing.
            if(errorID == 0)
            {
                fn_AddFriend(pID, pName);
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_AddFriendOK").Replace("xxx", pName));//"添加好友"
                if (SendTalks_Friend.self)
                {
                    SendTalks_Friend.self.fn_UpdateFriendNumShow();
				}
            }else{
                if(errorID == 4)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OldFriend"));
                }else if(errorID == 5)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_ReqSelf"));
                }else if(errorID == 2 || errorID == 3)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoFindPlayer"));
                }
            }
        }

        //获取好友Pos信息：
        public int HasFriendPos_byName(string name)
        {
            // Returns the key of the first friend with exactly this name, or -1. Keys from
            // fn_AddFriend start at 0.
            foreach (KeyValuePair<int, FriendInfo> info in FriendList_Info)
            {
                if (name == info.Value.name)
                {
                    return info.Key;
                }
            }
            return -1;
        }
        //获取好友申请Pos信息：
        public int HasReqAddPos_byName(string name)
        {
            // Same search over pending requests. It returns -1 when no request has the name.
            foreach (KeyValuePair<int, ReqAddInfo> info in ReqAddList_Info)
            {
                if (name == info.Value.name)
                {
                    return info.Key;
                }
            }
            return -1;
        }
        KeyValuePair<int, FriendInfo> GetFriendInfo_byUID(ulong pId)
        {
            // When nothing matches, the default pair has key 0 and a null Value, so callers test
            // Value rather than Key.
            foreach (KeyValuePair<int, FriendInfo> info in FriendList_Info)
            {
                if (pId == info.Value.pID)
                {
                    return info;
                }
            }
            Debug.Log("没有找到KeyValuePair的相同值");
            return new KeyValuePair<int, FriendInfo>();
        }        
        KeyValuePair<int, ReqAddInfo> GetReqAddInfo_byUID(ulong pId)
        {
            // Same default-pair rule as GetFriendInfo_byUID, used by onReqAddFriend and
            // fn_RemoveReqFriendsList.
            foreach (KeyValuePair<int, ReqAddInfo> info in ReqAddList_Info)
            {
                if (pId == info.Value.pID)
                {
                    return info;
                }
            }
            Debug.Log("没有找到KeyValuePair的相同值");
            return new KeyValuePair<int, ReqAddInfo>();
        }


        public void sendPrivateChat(ulong recID, string talkText)
        {
            Debug.Log("发送聊天：" + talkText + "  recID:" + recID);
            // Only sends the text. Nothing is added to the local talk list here.
            baseCall("sendPrivateChat", recID, talkText);
        }

    }
}
