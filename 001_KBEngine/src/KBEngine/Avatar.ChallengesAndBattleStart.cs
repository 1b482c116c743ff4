/*
 * Client-side handlers for the player's avatar that cover the login time sync, the 1v1 challenge
 * board, activity quest progress and the start of a battle. Outgoing requests go through baseCall
 * or cellCall, and the matching resp/on methods receive the server's answers. Those answers
 * rebuild shared collections (ChallengeList_ID with ChallengeList_Info, ChallengeRankList_ID with
 * ChallengeRankList_Info, Challenge1V1List and List_ActivityQuests) and then resize and refresh
 * whichever UI panels currently exist. Battle setup runs in order: battleDataInit stores the data,
 * fn_InitSetPlayerAvatar binds playerScript, fn_InitCreate builds the board, and battleStart and
 * roundStart follow.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace KBEngine
{
    public partial class Avatar : GameObject 
    {
        #region LoginInit

		public void onTimeInfo(UInt32 Timestamp, int TimeZone)
		{
			// The local reading is subtracted from the server Timestamp, so a Timestamp of 1000
			// against a local value of 990 gives a delta of 10.
			long ServerTime = LocalTime.GetLongTime();

            int deltaTimestamp = (int)((long)Timestamp - ServerTime);
            Debug.Log("onTimeInfo  serverTime:" + Timestamp + "  TimeZone:" + TimeZone + "  deltaTimestamp:" + deltaTimestamp);

            DateTime localNow = DateTime.Now;
            // The delta is applied as seconds to DateTime.Now. This only matches the server clock
            // if both readings use the same unit.
            DateTime ConnectTime = localNow.AddSeconds(deltaTimestamp);// 获取实际时间
            DateTime serverToTime = ConnectTime.ToUniversalTime().AddHours(TimeZone);

            // The UI receives the raw delta and time zone so that it can build its own corrected
            // clock later.
            UI.inst.fn_LoginInit(deltaTimestamp, TimeZone);
		}
        #endregion
        #region 1V1_Server

        // 创建1V1挑战
        public void reqNewChallenge(string slogan)
		{
			Debug.Log ("请求新建挑战 reqNewChallenge:"+slogan);
			baseCall("reqNewChallenge", slogan);
		}

        public void respNewChallenge(int errorCode)
        {
            Debug.Log("respNewChallenge  errorCode:" + errorCode);

            // Failures are only logged. The list is reloaded only when the challenge was created.
            if (errorCode != 0) return;

            // A fresh list fetch makes the new challenge appear through respOpenChallengeDataList.
            reqOpenChallengeDataList();
        }

		// 取消1V1挑战
		public void reqRemoveChallenge()
		{
			Debug.Log ("请求取消挑战 reqRemoveChallenge");
			baseCall ("reqRemoveChallenge");
		}

		public void respRemoveChallenge(int errorCode)
        {
            Debug.Log("respRemoveChallenge  errorCode:" + errorCode);

            if (errorCode != 0) return;

            fn_RemoveSelfChallengeList();
        }

		/// <summary>
		/// Expects the player's own challenge to sit at index 0 of ChallengeList_ID and fails with
		/// an index error if the list is empty.
		/// </summary>
		public void fn_RemoveSelfChallengeList(){
			Debug.Log ("取消并移除自己的挑战列表");
			// The id is read before RemoveAt, because after RemoveAt index 0 would point at a
			// different entry.
			int id = ChallengeList_ID [0] ["id"];
			ChallengeList_Info.Remove (id);
			ChallengeList_ID.RemoveAt (0);

			// Each panel is refreshed only if its self instance exists, so this runs safely while
			// the panels are closed.
			if (Challenge_SetParament.self)
			{
				Challenge_SetParament.self.fn_CheckRemoveOneItem ();
			}

			if (OneVsOneMain.self != null) {
				OneVsOneMain.self.fn_RefurbishMainInfo ();
			}
		}

		/// <summary>
		/// Reads the code that onRemoveChallenge stored and resets it to 0, so each pushed code is
		/// consumed only once.
		/// </summary>
		public int fn_GetAndResetRemoveCode(){
			int tempCode = RemoveChallengeCode_1V1;
			RemoveChallengeCode_1V1 = 0;
			return tempCode;
		}

		public void onRemoveChallenge(int errorCode)
		{
			Debug.Log ("onRemoveChallenge");
			// Only stores the code. The UI collects it later through fn_GetAndResetRemoveCode.
			RemoveChallengeCode_1V1 = errorCode;
        }

		// 请求挑战表
		public void reqOpenChallengeDataList()
		{
			Debug.Log ("请求挑战表 reqOpenChallengeDataList");
			baseCall ("reqOpenChallengeDataList");
		}

        public void respOpenChallengeDataList(List<object> CHALLENGE_DATALIST)
        {
            Debug.Log("respOpenChallengeDataList:" + CHALLENGE_DATALIST.Count + "  Challenge_SetParament.self:" + Challenge_SetParament.self);

            // Both collections are rebuilt from scratch. ListID_clg is not reset, so the new
            // entries get ids that were never used before.
            ChallengeList_ID.Clear();
            ChallengeList_Info.Clear();

            // Each element must be a Dictionary<string, object>. The foreach cast throws on
            // anything else.
            foreach (Dictionary<string, object> CHALLENGE_DATA in CHALLENGE_DATALIST)
            {
               fn_AddChallengeList(CHALLENGE_DATA);
            }

			// The panel's item count is brought to the list size. For example, 5 existing items
			// and 3 challenges remove 2 items before the refresh.
			if (Challenge_SetParament.self) {
				int listCount = Challenge_SetParament.self.fn_GetItemCount ();
				if (listCount < CHALLENGE_DATALIST.Count) {
					for (int a = 0; a < CHALLENGE_DATALIST.Count - listCount; a++) {
						Challenge_SetParament.self.fn_AddItem ();
					}
					Debug.Log ("增加挑战表");
				} else if (listCount > CHALLENGE_DATALIST.Count) {
					for (int a = 0; a < listCount - CHALLENGE_DATALIST.Count; a++) {
						Challenge_SetParament.self.fn_CheckRemoveOneItem ();
					}
					Debug.Log ("减少挑战表");
				}
				Challenge_SetParament.self.fn_RefurbishItems ();
			}

            if (OneVsOneMain.self != null) {
                OneVsOneMain.self.fn_RefurbishMainInfo ();
            }
        }

        /// <summary>
        /// ChallengeList_ID keeps display order as {"id": n} entries, and ChallengeList_Info maps
        /// the same n to its data. Both must always change together.
        /// </summary>
        void fn_AddChallengeList(Dictionary<string, object> CHALLENGE_DATA)
        {
            // Incrementing first means the first id ever issued is 1.
            ListID_clg++;
            Dictionary<string, int> newDic = new Dictionary<string, int>();
            newDic.Add("id", ListID_clg);
            ChallengeList_ID.Add(newDic);

			OneVsOneInfo tempInfo = fn_Translate_OneVsOneInfo (CHALLENGE_DATA);

			ChallengeList_Info.Add(ListID_clg,tempInfo);
        }

		// 请求关闭挑战表
		public void reqCloseChallengeDataList()
		{
			Debug.Log ("请求取关挑战表 reqCloseChallengeDataList");
			baseCall ("reqCloseChallengeDataList");
		}

        public void respCloseChallengeDataList(int errorCode)
        {
            Debug.Log("respCloseChallengeDataList  errorCode:" + errorCode);
        }

		/// <summary>
		/// The unboxing casts need the exact boxed types: UInt64 for the two DBIDs and int for the
		/// counters. A different type or a missing key throws.
		/// </summary>
		OneVsOneInfo fn_Translate_OneVsOneInfo(Dictionary<string, object> info)
		{
			OneVsOneInfo tempInfo = new OneVsOneInfo ();
			tempInfo.DBID_1P = (UInt64)info ["defenderDBID"];
			tempInfo.Name_1P = info ["defenderName"].ToString();
			tempInfo.Division_1P = (int)info ["defenderDivision"];
			tempInfo.WinCount_1P = (int)info ["defenderWinCount"];
			tempInfo.LoseCount_1P = (int)info ["defenderLoseCount"];

			tempInfo.startChallenge = (int)info ["startChallenge"];
			tempInfo.status = (int)info ["status"];
			tempInfo.isonline = (int)info ["isonline"];
			tempInfo.jackpot = (int)info ["jackpot"];
			tempInfo.entranceCost = (int)info ["entranceCost"];
			tempInfo.Slogan = info ["slogan"].ToString ();

			tempInfo.DBID_2P = (UInt64)info ["challengerDBID"];
			tempInfo.Name_2P = info ["challengerName"].ToString();
			tempInfo.Division_2P = (int)info ["challengerDivision"];
			tempInfo.WinCount_2P = (int)info ["challengerWinCount"];
			tempInfo.LoseCount_2P = (int)info ["challengerLoseCount"];

			return tempInfo;
		}

        /// <summary>
        /// Applies a pushed change to one challenge, which it finds by its defender DBID.
        /// </summary>
        public void onUpdateChallengeData(System.Object CHALLENGE_DATA)
        {
            Dictionary<string, object> CHALLENGE_INFO = (Dictionary<string, object>)CHALLENGE_DATA;
            int listID = fn_Find1V1ChallengeListID_ByData(CHALLENGE_INFO);
             
            Debug.Log("onUpdateChallengeData:"+CHALLENGE_INFO["defenderName"]+"  id:"+listID);

			// Updates for challenges that are not in the current list are ignored.
			if (listID == -1)
				return;

            // The entry is replaced under the same list id, so its position in ChallengeList_ID
            // and in the panel stays the same.
            ChallengeList_Info[listID] = fn_Translate_OneVsOneInfo(CHALLENGE_INFO);
			if (Challenge_SetParament.self) {
				Challenge_SetParament.self.fn_UpdateItem (listID);
			}

            // Builds a single log line that holds every key and value received.
            string infos=""; 
            foreach(KeyValuePair<string,object> keyValue in CHALLENGE_INFO)
            {
                infos += (keyValue.Key + ":" + keyValue.Value + "  ");
            }
            Debug.Log(infos);
        }

		public void reqGetChallengeRankingData(){
            Debug.Log("reqGetChallengeRankingData");
			baseCall ("reqGetChallengeRankingData");
		}

		/// <summary>
		/// Rebuilds the ranking collections the same way the challenge list is rebuilt, with ids
		/// taken from ListID_clgRank.
		/// </summary>
		public void respGetChallengeRankingData(List<object> CHALLENGE_RANKING_DATA){
			int Count = CHALLENGE_RANKING_DATA.Count;
			Debug.Log ("respGetChallengeRankingData:" + Count);
			ChallengeRankList_ID.Clear ();
			ChallengeRankList_Info.Clear ();

			int tempnum = 0;
			foreach (Dictionary<string, object> CHALLENGE_DATA in CHALLENGE_RANKING_DATA) {
				// tempnum starts at 1 for the first entry, so rank follows the order the server
				// sends. The third entry gets status 3.
				tempnum++;
				ListID_clgRank++;
				Dictionary<string, int> newDic = new Dictionary<string, int> ();
				newDic.Add ("id", ListID_clgRank);
				ChallengeRankList_ID.Add (newDic);

				OneVsOneInfo tempInfo = new OneVsOneInfo ();
				tempInfo.status = tempnum;// 借用status显示排名
				tempInfo.Name_1P = CHALLENGE_DATA["name"].ToString();
				tempInfo.WinCount_1P = (int)CHALLENGE_DATA ["winCount"];
				tempInfo.LoseCount_1P = (int)CHALLENGE_DATA ["loseCount"];
				tempInfo.Division_1P = (int)CHALLENGE_DATA ["division"];

				ChallengeRankList_Info.Add (ListID_clgRank, tempInfo);
				// "point" is only written to the log and is not stored in the info.
				Debug.Log (ChallengeRankList_Info [ListID_clgRank].Name_1P+"  Win:"+ ChallengeRankList_Info [ListID_clgRank].WinCount_1P + "  Lose:" + ChallengeRankList_Info [ListID_clgRank].LoseCount_1P + "  Division:" + ChallengeRankList_Info [ListID_clgRank].Division_1P+"  ZhanJi:"+(int)CHALLENGE_DATA ["point"]);
			}

			// The ranking panel is resized to Count with the same grow or shrink logic as the
			// challenge panel, then refreshed.
			if (ChallengeRank_SetParament.self) {
				int listCount = ChallengeRank_SetParament.self.fn_GetItemCount ();
				if (listCount < Count) {
					for (int a = 0; a < Count - listCount; a++) {
						ChallengeRank_SetParament.self.fn_AddItem ();
					}
				} else if (listCount > Count) {
					for (int a = 0; a < listCount - Count; a++) {
						ChallengeRank_SetParament.self.fn_CheckRemoveOneItem ();
					}
				}
				ChallengeRank_SetParament.self.fn_RefurbishItems ();
			}
		}

        /// <summary>
        /// Scans linearly and returns the key of the first entry whose DBID_1P matches the defender
        /// DBID, or -1 when none matches.
        /// </summary>
        public int fn_Find1V1ChallengeListID_ByData(Dictionary<string, object> CHALLENGE_DATA)
        {
            ulong dbid = (UInt64)CHALLENGE_DATA["defenderDBID"];
            foreach (KeyValuePair<int, OneVsOneInfo> keyValue in ChallengeList_Info)
            {
                if (keyValue.Value.DBID_1P == dbid)
                {
                    return keyValue.Key;
                }
            }
            return -1;
        }

		/// <summary>
		/// Same scan as above, but returns the info object itself, or null when nothing matches.
		/// </summary>
		public OneVsOneInfo fn_Find1V1ChallengeData_ByDBID(UInt64 dbid)
		{
			foreach (KeyValuePair<int, OneVsOneInfo> keyValue in ChallengeList_Info)
			{
				if (keyValue.Value.DBID_1P == dbid)
				{
					return keyValue.Value;
				}
			}
			return null;
		}

        /// <summary>
        /// Searches only the queue of incoming challengers, not the challenge board.
        /// </summary>
        public ChallengerClass fn_Find1V1ChallengeClass_ByDBID(UInt64 dbid)
        {
            foreach (ChallengerClass temp in Challenge1V1List)
            {
                if (temp.DBID == dbid)
                {
                    return temp;
                }
            }
            return null;
        }

		public int fn_GetListPosID_1V1(int listID)
		{
			// Passes the ordered id list and its "id" key to GetListPos, which maps a list id onto
			// ChallengeList_ID.
			return GetListPos (ChallengeList_ID, listID, "id");
		}

		// 发送战斗请求
		public void reqChallenge(UInt64 dbid, string name)
		{
			Debug.Log ("发送挑战请求 reqChallenge");
			baseCall ("reqChallenge", dbid, name);
		}

        /// <summary>
        /// Maps the server's answer to our challenge onto a localized message. A code outside 0 to
        /// 6 leaves the message empty.
        /// </summary>
        public void respChallenge(int errorCode, UInt64 dbid, string name)
        {
            Debug.Log(avatarName + "邀请返回信息  respChallenge:" + name + "  errorCode:" + errorCode);
            string info = "";
            if (errorCode == 0)
            {
                Debug.Log(name + " 同意，成功进入战斗");
                // In these strings "xxx" stands for the opponent name.
                info = Localization.Get("IDS_FRIEND_AcceptChallenge").Replace("xxx", name);
            }
            else if (errorCode == 1)
            {
                info = Localization.Get("IDS_DNYINFO_SelfInBattle");
            }
            else if (errorCode == 2)
            {
                info = Localization.Get("IDS_DNYINFO_SelfInBattle");
            }
            else if (errorCode == 3)
            {
                info = Localization.Get("IDS_FRIEND_NoOnline");
            }
            else if (errorCode == 4)
            {
                info = Localization.Get("IDS_FRIEND_InBattle");
            }
            else if (errorCode == 5)
            {
                info = Localization.Get("IDS_FRIEND_ByRefuse");
            }
            else if (errorCode == 6)
            {
                info = Localization.Get("IDS_OPENFRAME_NoCopper");
            }

            // The message is shown in frame 2 only while the 1v1 window is open. Otherwise the
            // answer is only logged.
            if (OneVsOneMain.self.isOpen())
            {
                info = info.Replace("xxx", name);
                OneVsOneMain.self.OpenFrame(2, info);
            }
        }

		// 被挑战者收到信息
		public void onReqChallenge(UInt64 dbid,string name,int winCount,int loseCount,int division)
        {
            // Every incoming challenge is queued first. Only fn_CheckNextOpenFrame_1V1 takes
            // entries off the front.
            Challenge1V1List.Add(new ChallengerClass
            {
				DBID = dbid,
				Name = name,
				Division = division,
                WinCount = winCount,
				LoseCount = loseCount
			});
			Debug.Log ("有挑战者：  dbid:"+dbid+"  name:"+name+"  winCount:"+winCount+"  loseCount:"+loseCount+"  division:"+division);
            // While UI_ShowMode.self exists and the 1v1 window is already open, the new challenger
            // waits in the queue. Otherwise the front of the queue is shown right away.
            if (UI_ShowMode.self && OneVsOneMain.self.isOpen()) return;
            fn_CheckNextOpenFrame_1V1();
           
        }

		// 响应战斗请求
		public void reqReplyChallenge(int reply)
		{
			Debug.Log ("reqReplyChallenge  name:" + ChallengerName_1V1+"  reply:"+reply);
			// Replies to the challenger that fn_CheckNextOpenFrame_1V1 last displayed, so it must
			// be called after a challenger has been shown.
			baseCall ("reqReplyChallenge", Challenger_1V1, ChallengerName_1V1, reply);
		}

        public void respReplyChallenge(int errorCode, UInt64 dbid, string name)
        {
            Debug.Log("接受结果错误 respReplyChallenge：" + name + "  errorCode:" + errorCode);

            // Code 0 needs no handling here. Any error shows a message for 3 (the value passed to
            // fn_AddShowDnyInfo), closes the frame and moves on to the next queued challenger.
            if (errorCode > 0)
            {
                if (errorCode == 1)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_SelfInBattle"), 3);
                }
                else if (errorCode == 2 || errorCode == 3)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppNoOnLine"), 3);
                }
                else if (errorCode == 4)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppCancel"), 3);
                }
                OneVsOneMain.self.CloseFrame();
                fn_CheckNextOpenFrame_1V1();
            }
        }

		// 取消挑战
		public void reqCancelChallenge()
		{
			Debug.Log ("擂主A请求取消挑战 reqCancelChallenge:" + Challenger_1V1);
			// Sends the DBID of the challenger currently held in Challenger_1V1.
			baseCall ("reqCancelChallenge", Challenger_1V1);
		}

		// 对手取消了挑战
		public void onReqChallengeCancel(UInt64 dbid)
		{
			Debug.Log ("对手取消了挑战 dbid：" + dbid);
			// If the cancel is for the challenger being shown in the open window, the player is
			// told in frame 2. Otherwise that challenger is quietly dropped from the queue, if it
			// is there.
			if (OneVsOneMain.self && OneVsOneMain.self.isOpen () && dbid == Challenger_1V1) {
				OneVsOneMain.self.OpenFrame (2, Localization.Get ("IDS_1VS1_OppCancel"));
			} else {
				ChallengerClass temp = fn_Find1V1ChallengeClass_ByDBID (dbid);
				if (temp != null) {
					Challenge1V1List.Remove (temp);
				}
			}
		}

        // UI管理
        public void fn_CheckNextOpenFrame_1V1()
        {
            Debug.Log("fn_CheckNextOpenFrame_1V1:" + Challenge1V1List.Count);
            // When there is no window, the queue is left as it is, so waiting challengers are kept
            // for a later call.
            if (Challenge1V1List.Count == 0||OneVsOneMain.self==null) return;
            ChallengerClass tempDB = Challenge1V1List[0];
            // The shown challenger becomes the target of reqReplyChallenge and reqCancelChallenge.
            Challenger_1V1 = tempDB.DBID;
            ChallengerName_1V1 = tempDB.Name;
            // Fills the template: "xxx" with the name, "yyy" with wins, "zzz" with losses and
            // "uuu" with division.
            string str = Localization.Get("IDS_1VS1_Challenge").Replace("xxx", tempDB.Name).Replace("yyy", tempDB.WinCount.ToString()).Replace("zzz", tempDB.LoseCount.ToString()).Replace("uuu", tempDB.Division.ToString());
            // The challenger is removed from the queue once shown, so it is never offered twice.
            Challenge1V1List.Remove(tempDB);
            OneVsOneMain.self.OpenFrame(0, str);
        }

		public void fn_ClearAllChallenger_1V1()
		{
			Debug.Log ("fn_ClearAllChallenger_1V1:" + Challenge1V1List.Count);
			if (Challenge1V1List.Count == 0) 
				return;

			// Sends reply 0 for every queued challenger and then empties the queue. Challenger_1V1
			// itself is left unchanged.
			foreach (ChallengerClass challenge in Challenge1V1List) {
				Debug.Log ("取消挑战 " + challenge.DBID + "  " + challenge.Name);
				baseCall ("reqReplyChallenge", challenge.DBID, challenge.Name, 0);
			}
			Challenge1V1List.Clear ();
		}

        /// <summary>
        /// Merges the server's quest progress into List_ActivityQuests and removes entries that are
        /// finished. On first login it first rebuilds the list from the quest table.
        /// </summary>
        public void onUpdateActivityQuest(List<object> QuestData)
        {
            Debug.Log("<color=#D66923FF>onUpdateActivityQuest</color>  有进度的数据量：" + QuestData.Count);
            LitJson.JsonData activityQuestData = JSonLoader.self.activityQuest;

            // 第一次是登陆时服务器推送，需要完整的容许时间段的数据
            if (UI.inst.isFirstLogin)
            {
                List_ActivityQuests.Clear();
                DateTime cur_dtime = UI.inst.fn_GetCorrectNow();
                // The current time becomes a "yyyy:MM:dd" and "HH:mm:ss" pair for
                // fn_Change2IntArray, and the invariant culture keeps the separators fixed.
                int[] cur_day_time = fn_Change2IntArray(cur_dtime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).Replace('/', ':').Split(' '));

                // 先将现在时间范围内的加入
                for (int i = 0; i < activityQuestData.Count; i++)
                {
                    // The table times, after the time zone shift, are expected to use the same
                    // "y/M/d H:m:s" layout, since they are split on the space and the slashes
                    // become colons.
                    string tempStart = UI.inst.fn_GetTimeZoneOffset(activityQuestData[i]["activityStart"].ToString());
                    string tempEnd = UI.inst.fn_GetTimeZoneOffset(activityQuestData[i]["activityEnd"].ToString());
                    Debug.Log(tempStart);
                    int[] timeA = fn_Change2IntArray(tempStart.Replace('/', ':').Split(' '));
                    int[] timeB = fn_Change2IntArray(tempEnd.Replace('/', ':').Split(' '));
                    int limit = int.Parse(activityQuestData[i]["limit"].ToString());

                    // Only quests whose window contains now are added. Their progress comes from
                    // the server, or is 0 if the server sent nothing for them.
                    if (fn_InRange(cur_day_time, timeA, timeB))
                    {
                        int ID_json = int.Parse(activityQuestData[i]["id"].ToString());
                        int progress_temp = 0;
                        foreach (Dictionary<string, object> _data in QuestData)
                        {
                            int _ID = (int)_data["questID"];
                            if (ID_json == _ID)
                            {
                                progress_temp = (int)_data["questSchedule"];
                                break;
                            }
                        }

                        // Quests that have already reached their limit are never added.
                        if (progress_temp< limit)
                        {
                            fn_AddActivityQuests(ID_json, progress_temp);
                        }
                    }
                }
            }
            
            foreach (Dictionary<string, object> temp in QuestData)
            {
                int questID_ser = (int)temp ["questID"];
				int questSchedule_ser = (int)temp ["questSchedule"];

                // Server entries with no matching table row are skipped.
                LitJson.JsonData questData = JSonLoader.self.GetTableRow(activityQuestData, questID_ser);
				if (questData == null)
					continue;

				int limit = int.Parse(questData["limit"].ToString());

                Dictionary<string, int> listQuestInfo = fn_GetListInfo_Activity(questID_ser);
				// Quests that are not tracked in the list are only logged.
				if (listQuestInfo == null) {
                    Debug.Log("1.无效任务onUpdateActivityQuest - questID:" + questID_ser + "  questSchedule:" + questSchedule_ser+ "  limit:" + limit);
                    continue;
                }
				// On first login the entries added above already carry the server value, so they
				// reach this else branch. They are not removed there, because they were added only
				// while below the limit.
				if (listQuestInfo ["questSchedule"] != questSchedule_ser) {
					Debug.Log ("2.更新任务onUpdateActivityQuest - questID:" + questID_ser + "  questSchedule_org:" + listQuestInfo["questSchedule"]+"  questSchedule:" + questSchedule_ser+ "  limit:" + limit);
					listQuestInfo ["questSchedule"] = questSchedule_ser;

                    if (activityPublish.self)
                        activityPublish.self.fn_UpdateSlider(0);
                } else {
					// Removal needs progress that is unchanged and equal to limit. A quest that
					// reaches limit in this push is updated first, and a later push with the same
					// value removes it.
					if (questSchedule_ser == limit) {
						fn_RemoveOneActivity (questID_ser);
					}
				}
            }
            // Runs after every push, so the activity panel always reflects the updated list.
            fn_SetAndOpenActivity();
        }

        public void fn_SetAndOpenActivity()
        {
            if (activityPublish.self)
            {
                activityPublish.self.fn_CheckActivity();
                int temp_JsonID = activityPublish.self.CurJsonID;
                // A CurJsonID of 0 or below means there is no activity to open.
                if (temp_JsonID > 0)
                {
                    activityPublish.self.fn_OpenActivity(temp_JsonID);
                }
            }
        }

        public void fn_AddActivityQuests(int questID, int questSchedule)
        {
            Dictionary<string, int> dict = new Dictionary<string, int>();
            dict["questID"] = questID;
            dict["questSchedule"] = questSchedule;
            // Each entry holds "questID", "questSchedule" and "fnish", and "fnish" starts at 0.
            dict["fnish"] = 0;
            Debug.Log("新加活动onUpdateActivityQuest - questSchedule:"+ questSchedule+"  questID:"+questID);
            List_ActivityQuests.Add(dict);
        }

		/// <summary>
		/// Returns the live dictionary from the list, so writing to it (as in
		/// onUpdateActivityQuest) changes the stored entry.
		/// </summary>
		public Dictionary<string,int> fn_GetListInfo_Activity(int questID)
		{
			foreach (Dictionary<string,int> temp in List_ActivityQuests) {
				if (temp["questID"] == questID) {
					return temp;
				}
			}
			return null;
		}

		public Dictionary<string,int> fn_GetListInfo_One()
		{
			if (List_ActivityQuests.Count> 0) {
				return List_ActivityQuests [0];
			} else {
				return null;
			}
		}

        public int fn_GetActivityListCount()
        {
            return List_ActivityQuests.Count;
        }

		/// <summary>
		/// Removes only the first entry with this questID. The break is needed because changing the
		/// list inside the foreach would throw on the next step.
		/// </summary>
		public void fn_RemoveOneActivity(int questID)
		{
            Debug.Log("fn_RemoveOneActivity  移除questID：" + questID);
			foreach (Dictionary<string,int> temp in List_ActivityQuests) {
				if (questID == temp["questID"]) {
					List_ActivityQuests.Remove (temp);
                    break;
				}
			}
            foreach(Dictionary<string, int> temp in List_ActivityQuests)
            {
                Debug.Log(temp["questID"]);
            }
		}

        /// <summary>
        /// Turns a date part and a time part into two comparable ints: year*372+month*31+day, and
        /// seconds of the day. Month 2 day 5 gives 67 and outranks month 1 day 31 with 62, and
        /// 01:02:03 gives 3723.
        /// </summary>
        int[] fn_Change2IntArray(string[] day_time)
        {
            Debug.Log(day_time[0]+"  "+ day_time[1]);
            int[] day_time_int = new int[2];
            string[] temp01 = day_time[0].Split(':');
            // 372 is 12 months of 31 days, so the value always grows with the date, even though it
            // is not an exact day count.
            day_time_int[0] = (int.Parse(temp01[0])) * 372 + (int.Parse(temp01[1])) * 31 + (int.Parse(temp01[2]));
            string[] temp02 = day_time[1].Split(':');
            day_time_int[1] = (int.Parse(temp02[0])) * 3600 + (int.Parse(temp02[1])) * 60 + (int.Parse(temp02[2]));
            return day_time_int;
        }

        /// <summary>
        /// Compares (day, second) pairs in order and is true when A &lt;= Cur &lt; B, so the start
        /// is included and the end is excluded.
        /// </summary>
        bool fn_InRange(int[] Cur,int[] A,int[] B)
        {
            bool isInRange = true;
            // Covers a current day after the start day, or on the start day at or after the start
            // second, on any day before the end day.
            if ((Cur[0] > A[0] || (Cur[0] == A[0] && Cur[1] >= A[1])) && Cur[0] < B[0])
            {
                isInRange = true;
            }
            else if (Cur[0] > A[0] && Cur[0] == B[0] && Cur[1] < B[1])
            {
                isInRange = true;
            }
            else if (Cur[0] == A[0] && Cur[0] == B[0] && Cur[1] >= A[1] && Cur[1] < B[1])
            {
                isInRange = true;
            }
            else
            {
                isInRange = false;
            }

            return isInRange;
        }

        /// <summary>
        /// Groups the strings into rows of 4 parsed ints. With integer division, 9 strings give 2
        /// rows and the last string is dropped.
        /// </summary>
        int[][] fn_Change4IntArray_Cross(string[] stringArray)
        {
            int length_2 = 4;
            int num = stringArray.Length / length_2;
            int[][] jaggedArray = new int[num][];
            
            for (int i = 0; i < num; i++)
            {
                int[] temp_1 = new int[length_2];
                for (int j = 0; j < length_2; j++)
                {
                    temp_1[j] = int.Parse(stringArray[i * length_2 + j]);
                }
                jaggedArray[i] = temp_1;
            }
            return jaggedArray;
        }
        #endregion

        #region Battle_Server

        /// <summary>
        /// OperateID starts at 1 for the side that moves first and at 2 for the other. The default
        /// step of 2 keeps these apart, so 1, 3, 5 and 2, 4, 6.
        /// </summary>
        public int GetOperateID{get { return OperateID; }}

        public void AddOperateID(int AddValue = 2)
        {
            OperateID += AddValue;
        }

        /// <summary>
        /// Clears per-battle state. BattleOid_oppHp is replaced with a new dictionary, so oids from
        /// an earlier battle do not collide with new ones.
        /// </summary>
        void ResetAvatar(bool Offensive)
        {
            inBattle = true;
            curTalkID = 0;
            OperateID = Offensive ? 1 : 2;
            BaoZhuHp_Max = 0;
            SoldierLibraryID.Clear();
            // The name is read again from the defined property, so logs within the battle use the
            // current value.
            avatarName = getDefinedProperty("name").ToString();
            UI.inst.isBattleStart = false;
            isSurrender = false;
            BattleOid_oppHp = new Dictionary<int, int>();
        }

		// 初始化玩家血量
		public void fn_SetHeroHp_All(int value, bool isRelogin = false)
        {
            Debug.Log(avatarName + "  设置初始HP：" + value);
            // The value is stored on the avatar before playerScript receives it and resets its
            // maximum.
            fn_SetAvatarHp(value);

			playerScript.fn_SetHeroHP (value);
			playerScript.fn_SetHeroHpMax ();
        }

        public int GetHeroMaxHp()
        {
            return (int)getDefinedProperty("heroMaxHp");
        }

        public void fn_SetAvatarHp(int value)
        {
            HeroHp = value;
        }

        // 初始化玩家行动力
        public void fn_SetHeroAp_All(int value)
        {
            Debug.Log(avatarName + "  设置初始AP：" + value);
            // Negative action points are clamped to 0 before they are stored or shown.
            if (value < 0) value = 0;

            fn_SetAvatarAp(value);
			playerScript.fn_SetHeroAp (value);
        }

        public void fn_SetAvatarAp(int value)
        {
            HeroAp = value;
        }

        // 初始化玩家气力值
        public void fn_SetHeroPw_All(int value)
        {
            Debug.Log(avatarName + "  设置初始Power：" + value);
            fn_SetAvatarPw(value);
            playerScript.fn_SetHeroPower(value);
        }

        public void fn_SetAvatarPw(int value)
        {
            HeroPower = value;
        }

        // 更新HP
        public void onUpdateHp(int oid, int meHp, int oppHp)
        {
            Debug.Log(avatarName + "  收到血量更新消息  oID" + oid + "  meHp:" + meHp + "  oppHp:" + oppHp);

            // Each positive oid must be new within a battle, because Dictionary.Add throws on a
            // repeated key.
            if (oid > 0)
            {
                BattleOid_oppHp.Add(oid, oppHp);
            }

			// Oid -10 marks a round refresh or battle start and sets both heroes directly. Any
			// other oid is queued on playerScript with [meHp, oppHp] for later playback.
			if (oid == -10) {
				// 回合刷新和战斗初始化指令
				fn_SetHeroHp_All (meHp);

                // The opponent's HP is set only when its script and avatar already exist.
                if (playerScript && playerScript.oppScript && playerScript.oppScript.AVATAR != null)
				    playerScript.oppScript.AVATAR.fn_SetHeroHp_All (oppHp);
			} else {
				if (playerScript) {
					playerScript.fn_AddSyncHeroHp (oid, new int[2]{ meHp, oppHp });
				}
			}
        }

        // 更新AP
        public void onUpdateAp(int oid, int meAp)
        {
            Debug.Log(avatarName + "  收到机动更新消息  oID" + oid + "  meAp:" + meAp);

			// Uses the same -10 convention as onUpdateHp, but carries only this avatar's AP.
			if (oid == -10) {
				// 回合刷新和战斗初始化指令
				fn_SetHeroAp_All (meAp);

			} else {
				if (playerScript) {
					playerScript.fn_AddSyncHeroAp (oid, meAp);
				}
			}
        }

        // 更新POW
        public void onUpdatePower(int oid, int mePw, int oppPw)
        {
            Debug.Log(avatarName + "  收到气力更新消息  oID" + oid + "  mePw:" + mePw + "  oppPw:" + oppPw);
			// Same -10 convention, and it also sets the opponent avatar's power.
			if (oid == -10) {
				// 回合刷新和战斗初始化指令
				fn_SetHeroPw_All (mePw);
                playerScript.oppScript.AVATAR.fn_SetHeroPw_All (oppPw);
			} else {
				if (playerScript) {
					playerScript.fn_AddSyncHeroPw (oid, new int[2]{ mePw, oppPw });
				}
			}
        }

        // 收到疲劳伤害参数
        public void onFatigueReduce(int redRound1, int dec1)
        {
            Debug.Log(avatarName + "  收到疲劳受损参数：  redRound1:" + redRound1 + "  dec1:" + dec1);
            // Only stores the fatigue parameters. Nothing here applies them.
            this.RedRound1 = redRound1;
            this.Dec1 = dec1;
        }

        /// <summary>
        /// 客户端接受远端数据
        /// </summary>
        #region Battle_Client
		// 玩家请求战斗初始数据，登陆重连后再次从数据库取出数据
		public void reqBattleDataInit()
        {
            Debug.Log("--重新请求战斗初始数据 reqBattleDataInit");
            // Sent to the cell part, unlike the challenge requests, which go to the base.
            cellCall("reqBattleDataInit");
        }

        /// <summary>
        /// 玩家接收战斗初始数据
        /// </summary>
        public void battleDataInit(byte offensive, Dictionary<string, object> Soldier3Info, List<object> SoldierLibrary, int mapID, int bgmID,int LimitLV)
        {
            // Only the local player clears the disconnected-before-VS flag.
            if (base.isPlayer()) {
                UI.inst.isBeforeVS_Disconnected = false;
            }
            // The server sends 1 for the side that moves first. ResetAvatar runs next, so the
            // OperateID parity matches this flag.
            this.Offensive = offensive == 1;
            ResetAvatar(Offensive);

            LimitSoldierLV = LimitLV;

            // Only player A sets the BGM and map, so the shared World is set up once per battle.
            if (base.isPlayerA())
            {
                World.self.fn_SetBGM_id(bgmID);
                World.self.fn_SetMap_id(mapID);
            }

            // The initial soldiers are kept until fn_InitCreate places them.
            Init3Soldiers = (List<object>)Soldier3Info["values"];
            Debug.Log("战斗初始数据:" + avatarName + "  先后手：" + this.Offensive.ToString() + "  兵库数量：" + SoldierLibrary.Count + "  mapID:" + mapID + "  musicID:" + bgmID + "  LimitLV:" + LimitLV + "  Soldier3Info:" + Init3Soldiers.Count);

            foreach (object temp in SoldierLibrary)
            {
                // Every library element must be a boxed int.
                this.SoldierLibraryID.Add((int)temp);
            }
        }

        // 初始化创建地图、头像、兵库
        public void fn_InitSetPlayerAvatar(PlayerScript SetPlayerScript, bool HeroInit = true)
        {
            // Must run before any other method that uses playerScript, since they all dereference
            // it.
            playerScript = SetPlayerScript;
            Debug.Log("fn_InitSetPlayerAvatar:" + playerScript + "  avatar:" + avatarName);
            playerScript.fn_InitPlayer(this, HeroInit);
        }

        // 初始化设置装备
        public void fn_InitEquip(bool isInit)
        {
            int equipID = (int)getDefinedProperty("equipID");
            playerScript.fn_SetEquip_Init(equipID, isInit);
        }

        public void fn_InitCreate()
        {
            Debug.Log("fn_InitCreate");

            // Blocks are created only if the board has no children yet, so calling this again does
            // not build a second board.
            if (playerScript.transform.childCount == 0)
                playerScript.fn_CreateAllBlocks();
            
			if (SoldierLibraryID.Count > 0)
				playerScript.fn_SetSoldierLibrary (SoldierLibraryID);
			// Init3Soldiers is cleared after use, so only the first call places the initial
			// soldiers. fn_HasInit3Soldiers reports whether that step is still pending.
			if (Init3Soldiers.Count > 0) {
				playerScript.fn_InitSoldiers (Init3Soldiers, true);//第二个参数只针对玩家A，防止刷新时初始化地图
				Init3Soldiers.Clear ();
			}
        }

        public bool fn_HasInit3Soldiers()
        {
            return Init3Soldiers.Count > 0;
        }

        // 准备完成：两个玩家都通过标题进入战场
		public void reqBeReady()
		{
			Debug.Log ("准备完成：两个玩家都通过标题进入战场");
			cellCall ("reqBeReady");
		}

        public void battleStart()
        {
            Debug.Log("战斗开始：服务器最终发送的开始命令");
            // 开启战斗BGM
            World.self.bg_bgm.fn_PlayBattleBGM();
            // The flag is set only once, even if the start command arrives more than once.
            if (!UI.inst.isBattleStart)
            {
                UI.inst.isBattleStart = true;
            }

            spaceType = (int)getDefinedProperty("spaceType");
            // Space type 4 keeps the title visible, and every other type hides it.
            if(spaceType != 4)
            {
                playerScript.MainScript.HideTitle();
            }
        }

        // 回合开始
        public void roundStart(int roundNum, float roundTime, int CurPlayerIsSupply)
        {
            // Rounds are ignored during a relogin or before playerScript is bound.
            if (UI.inst.startRelogin || playerScript == null) return;
            isSelfRound = true;

            // BaoZhuList starts empty at every round.
            BaoZhuList.Clear();

            Debug.Log("回合开始  " + avatarName + "  回合数：" + roundNum + "  回合时间：" + roundTime + "  回合补兵：" + CurPlayerIsSupply);

            // -1 means the server sent no round time, so it becomes three times PreIncenseTime.
            // For example, 10 gives 30.
            if (roundTime == -1)
                roundTime = playerScript.MainScript.PreIncenseTime * 3;
            
            playerScript.fn_PlayerRoundStart(roundNum, CurPlayerIsSupply == 1, roundTime);
        }

        public void resetBarrack(Dictionary<string, object> SOLDIERS_INFO_LIST)
        {
            if (UI.inst.startRelogin || playerScript == null) return;

            // The barrack is emptied before it is rebuilt from the "values" list, so no old
            // soldiers remain.
            playerScript.fn_ClearBarrackSoldiers();

            List<object> Temp_List;
            Temp_List = (List<object>)SOLDIERS_INFO_LIST["values"];
            playerScript.fn_ResetBarrack(Temp_List);

            // Only the local player's barrack is displayed.
            if (base.isPlayer())
            {
                playerScript.fn_BarrackShow();
            }
        }

        // 回合结束
        public void reqRoundEnd()
        {
            Debug.Log(avatarName + "  reqRoundEnd  inWorld:" + inWorld.ToString());
            Debug.Log("reqRoundEnd >> isReloginSetting:" + UI.inst.isReloginSetting + "  startRelogin:" + UI.inst.startRelogin);
            // The request is not sent during a relogin, so nothing ends a round while the state is
            // being restored.
            if (!UI.inst.startRelogin)
                cellCall("reqRoundEnd");
        }

        #endregion
        #endregion
    }
}
