/*
 * Handles the avatar's server traffic for battle restore, state choice, salary and quest rewards,
 * tips, tutorial levels and debug commands. Outgoing requests go through baseCall or cellCall, and
 * the matching resp* and on* callbacks update local collections such as List_LingShang,
 * List_Quests, AllTips and DoneLevelsList. After that, they refresh whichever UI panels are open
 * through their static self references. fn_CheckCornShow recomputes the court badge flags from
 * salary, quest and mail data after most of these changes. Plain nested data classes and structs
 * for match, friend, record and rank info, and the GameObject base type, close the file.
 */
namespace KBEngine
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using LitJson;

	public partial class Avatar : GameObject
	{
		/// <summary>
		/// Rebuilds one side of a battle from the server's player dictionary: reserve library,
		/// soldiers and barracks first, then enrage effects and team links. The later steps look
		/// soldiers up in SoldiersSets, so they depend on fn_InitSoldiers having filled it.
		/// </summary>
		public void fn_SetPlayerBattle(Dictionary<string, object> player)//对战需要（自己和对手）
		{
			fn_SetAvatarName("name");

			// Soldiers, barracks and teams sit under a "values" key of a nested dictionary, while
			// enrageList and reserveList are plain lists; the casts throw if a key is missing or a
			// type differs.
			List<object> soldiersList = (List<object>)((Dictionary<string, object>)player["soldiersInfoList"])["values"];
			List<object> barracksList = (List<object>)((Dictionary<string, object>)player["barrackInfoList"])["values"];
			List<object> enrageList = (List<object>)player["enrageList"];
			List<object> teamsList = (List<object>)((Dictionary<string, object>)player["teamsInfoList"])["values"];
			List<object> reserveList = (List<object>)player["reserveList"];

			Debug.Log("-SetDB: " + avatarName +"  soldiersInfoList:"+soldiersList.Count+"  enrageList:"+enrageList.Count + "  teamsInfoList:" + teamsList.Count + "  barrackInfoList:" + barracksList.Count
				+" heroID"+((Dictionary<string, object>)player["heroInfo"])["heroID"]);
			
			// A fresh list each call, so IDs from an earlier battle are not carried over.
			SoldierLibraryID = new List<int>();
			foreach (int heroID in reserveList)
				SoldierLibraryID.Add(heroID);
			playerScript.fn_SetSoldierLibrary(SoldierLibraryID);


			playerScript.fn_InitSoldiers(soldiersList, true);
			playerScript.fn_ResetBarrack(barracksList);


			//设置怒气
			foreach (int enrageSoldierID in enrageList)
			{
				// Enrage IDs with no matching soldier are skipped without notice.
				if(playerScript.SoldiersSets.ContainsKey(enrageSoldierID))
					playerScript.SoldiersSets[enrageSoldierID].Relogin_JianDamageEffect();
			}
			//设置队伍
			foreach (Dictionary<string, object> teamInfo in teamsList)
			{
				int	teamID = (int)teamInfo["teamID"];
				int waitingTimes = (int)teamInfo["waitingTimes"];
				List<object> teamSolsList = (List<object>)teamInfo["members"];
				// Counts only members found in SoldiersSets, so the link line starts from the
				// first member that exists, not necessarily the first one listed.
				int teamIndexInTeam = 0;
				foreach (int teamSolID in teamSolsList)
				{
					if (playerScript.SoldiersSets.ContainsKey(teamSolID))
					{
						SoldierScript soldierTmp = playerScript.SoldiersSets[teamSolID] as SoldierScript;
						soldierTmp.Team_Index = teamID;

						// Links the first found member to the last listed member. For members [5,
						// 8, 9], soldier 5 is linked to soldier 9; for a one-member team, first
						// and last are the same soldier.
						if (teamIndexInTeam == 0)
						{
							int lastMemID = (int)teamSolsList[teamSolsList.Count-1];
							if (playerScript.SoldiersSets.ContainsKey(lastMemID))
								playerScript.fn_CreateLinkLine(soldierTmp.transform, playerScript.SoldiersSets[lastMemID].transform, false);
						}
						// Every found member of the team gets the team's waitingTimes.
						soldierTmp.fn_SetWT(waitingTimes, false);

						teamIndexInTeam++;
					}
				}
			}
		}

		/// <summary>
		/// Restores hero skill state and whose turn it is. isSelfRound is true only when this
		/// avatar's id equals actionAvatarID.
		/// </summary>
		public void fn_SetPlayerHero_Last(Dictionary<string, object> player, int actionAvatarID, int roundNum)//对战需要（自己和对手）
		{
			int timeout = (int)player["remainTime"];

			isSelfRound = this.id == actionAvatarID ? true : false;


			// The skill lists are nested under heroInfo, then heroSkill; fn_SetRelogin is called
			// only when at least one of the two lists is non-empty.
			Dictionary<string, object> skillInfo = (Dictionary<string, object>)((Dictionary<string, object>)player["heroInfo"])["heroSkill"];
			List<object> particles = (List<object>)skillInfo["buffList"];
			List<object> ids = (List<object>)skillInfo["idList"];

			Debug.Log("  isSelfRound:"+ isSelfRound + "  actionAvatarID:" + actionAvatarID + "  remainTime:" + timeout);

			//设置英雄武技
			if(particles.Count>0 || ids.Count > 0)
				playerScript.SkillScript.fn_SetRelogin(particles, ids);
			

			// Only the acting side starts the burner timer with remainTime and resets the main
			// script's runTime and isEnd.
			if (isSelfRound)//自己攻击
			{
				playerScript.fn_BurnerStart(roundNum, timeout);
				playerScript.MainScript.runTime = 0;
				playerScript.MainScript.isEnd = false;
			}
		}



		/// <summary>
		/// Copies the offered salaries by position into StatesSalary, which must already have room
		/// for every index up to stateSalary.Count - 1.
		/// </summary>
		public void onNeedChooseState(List<object> stateSalary)
		{
			Debug.Log("需要选择国家:"+ stateSalary.Count);

			isNeedChooseState = true;

			for (int i = 0; i < stateSalary.Count; i++)
			{
				StatesSalary[i] = (int)stateSalary[i];
			}
		}

		public void reqChooseState(int StateId)
		{
			Debug.Log("reqChooseState:"+ StateId);
			baseCall("reqChooseState", StateId);
		}

		/// <summary>
		/// Clears the choose flag and stores StateId as Country whatever errorId is, then sets
		/// tutorial ID 1 and starts the new-player guide.
		/// </summary>
		public void respChooseState(int StateId, int errorId)
		{
			Debug.Log("返回选择国家：  StateId:"+ StateId+ "  errorId:"+ errorId);
			isNeedChooseState = false;
			Country = StateId;

			UI.inst.player().reqSetTutorialID(1);
			UI_ShowMode.self.fn_StartNewGuide();


			// The country panel is closed only if it is currently open.
			if (Z_SelectCountry.self)
				Z_SelectCountry.self.fn_CloseSelectCountry(StateId);
		}


		/// <summary>
		/// Queues a pending reward entry in List_LingShang. ItemID 2 uses noviceSalary and other
		/// IDs use currSalary. A zero amount is dropped except for ItemID 3. For example, itemID 1
		/// with currSalary 50 adds {Salary: 50, ItemID: 1}.
		/// </summary>
		public void fn_AddSetSalary(int itemID)
		{
			int addValue = (int)getDefinedProperty("currSalary");
			if (itemID == 2)
				addValue = (int)getDefinedProperty("noviceSalary");

			if (itemID != 3 && addValue == 0)
				return;

			Dictionary<string, int> itemInfo = new Dictionary<string, int>();
			itemInfo["Salary"] = addValue;
			itemInfo["ItemID"] = itemID;
			// When an entry with this ItemID already exists, nothing is added and the stored
			// Salary is left as it was; the panel is only refreshed.
			if (getLingShangItem(itemID) == -1)
			{

				List_LingShang.Add(itemInfo);
				if (ZhengWu1_SetParament.self)
				{
					ZhengWu1_SetParament.self.fn_AddItem();
					ZhengWu1_SetParament.self.fn_RefurbishItems();
				}
			}
			else
			{
				if (ZhengWu1_SetParament.self)
				{
					ZhengWu1_SetParament.self.fn_RefurbishItems();
				}
			}
			fn_CheckCornShow();
		}

		public void reqReceiveStateSalary()
		{
			Debug.Log("请求领取俸禄");
			baseCall("reqReceiveStateSalary");
		}

		/// <summary>
		/// On success, shows the amount from the ItemID 1 entry in place of "xxx". That entry must
		/// exist, since index -1 would throw.
		/// </summary>
		public void respReceiveStateSalary(int errorCode)
		{
			Debug.Log("返回领取俸禄  errorCode：" + errorCode);
			if (errorCode == 0)
			{
				DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_OPENFRAME_GetSalary").Replace("xxx", List_LingShang[getLingShangItem(1)]["Salary"].ToString()), 4);

				// The entry is removed only while the ZhengWu1 panel is open; otherwise it stays
				// in List_LingShang.
				if(ZhengWu1_SetParament.self)
				{
					List_LingShang.RemoveAt(getLingShangItem(1));
					ZhengWu1_SetParament.self.fn_CheckRemoveOneItem();
					fn_CheckCornShow();
				}
			}

			
		}

		/// <summary>
		/// Linear search returning the index of the first entry with this ItemID, or -1.
		/// </summary>
		int getLingShangItem(int ItemID)
		{
			for (int i = 0; i < List_LingShang.Count; i++)
			{
				if (List_LingShang[i]["ItemID"] == ItemID)
					return i;
			}
			return -1;
		}


		/// <summary>
		/// Computes three badge flags for the court screen, and does nothing if that screen is
		/// absent. Salary is on when any reward entry is pending. Quest is on when any quest's
		/// schedule has reached its table limit, for example schedule 3 against limit 3. Mail is on
		/// when any mail has readTime 0 or received 0.
		/// </summary>
		public void fn_CheckCornShow()
		{
			if (C_CourtMain.self == null)
				return;

			bool isSalaryCorn = false;
			if (List_LingShang.Count > 0)
				isSalaryCorn = true;

			bool isQuestCorn = false;
			foreach (var questInfo in List_Quests)
			{
				int questSchedule = questInfo["questSchedule"];
				// The limit is read from the Quest table on every call; int.Parse throws if the
				// cell is not numeric.
				int questLimit = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.Quest, questInfo["questID"], "limit").ToString());
				if (questSchedule >= questLimit)
				{
					isQuestCorn = true;
					break;
				}
			}

			bool isMailCorn = false;
			foreach (var mailInfo in MailDict_Info)
			{
				Dictionary<string, object> mailValue = (Dictionary<string, object>)mailInfo.Value;
				// These unboxing casts need the stored values to be exactly uint and sbyte.
				uint readTime = (uint)mailValue["readTime"];
				sbyte received = (sbyte)mailValue["received"];

				if (readTime == 0 || received == 0)
				{
					isMailCorn = true;
					break;
				}
			}
			C_CourtMain.self.fn_ShowCourtCornShow(isSalaryCorn, isQuestCorn, isMailCorn);

		}




		public void reqReceiveNoviceSalary()
		{
			Debug.Log("请求领赏");
			baseCall("reqReceiveNoviceSalary");
		}

		/// <summary>
		/// Same flow as the state salary reply, but it uses the ItemID 2 entry.
		/// </summary>
		public void respReceiveNoviceSalary(int errorCode)
		{
			Debug.Log("返回领取俸禄  errorCode：" + errorCode);
			if (errorCode == 0)
			{
				DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_OPENFRAME_GetNovice").Replace("xxx", List_LingShang[getLingShangItem(2)]["Salary"].ToString()), 4);

				if (ZhengWu1_SetParament.self)
				{
					List_LingShang.RemoveAt(getLingShangItem(2));
					ZhengWu1_SetParament.self.fn_CheckRemoveOneItem();
					fn_CheckCornShow();
				}
			}
		}




		public void reqGetMainQuestReward()
		{
			Debug.Log("reqGetMainQuestReward");
			baseCall("reqGetMainQuestReward");
		}

		/// <summary>
		/// On success, drops the ItemID 3 reward entry, grants poetry when the main quest row's
		/// awardType is 4, and closes the court frame if it is open.
		/// </summary>
		public void respGetMainQuestReward(uint mainQuestID, int errorID)
		{
			Debug.Log("respGetMainQuestReward  errorID:" + errorID + "  mainQuestID:" + mainQuestID);
			if (errorID == 0)
			{

				if (ZhengWu1_SetParament.self)
				{
					// Requires an ItemID 3 entry to be present, as with the salary replies.
					List_LingShang.RemoveAt(getLingShangItem(3));
					ZhengWu1_SetParament.self.fn_CheckRemoveOneItem();
					fn_CheckCornShow();
				}

				{	
					// The row is looked up by mainQuestID, and its type, class and count are
					// passed to fn_SetAndAdd_Poetry.
					JsonData jd = JSonLoader.self.GetTableRow(JSonLoader.self.MainQuestJson, (int)mainQuestID);

					int awardType = int.Parse(jd["awardType"].ToString());
					if (awardType == 4)
					{
						int poetryClass = int.Parse(jd["poetryClass"].ToString());
						int poetryNum = int.Parse(jd["poetryNum"].ToString());
						int poetryType = int.Parse(jd["poetryType"].ToString());


						fn_SetAndAdd_Poetry(poetryType, poetryClass, poetryNum);
					}
				}

				if (C_CourtMain.self)
					C_CourtMain.self.fn_CloseFrame();
			}
		}



		/// <summary>
		/// Queues a triple of (id, old, new) in QuestTipsList. The display loop starts only when
		/// both LevelUpQuestTips and UI_ShowMode exist; otherwise the triple waits in the queue.
		/// </summary>
		public void fn_AddShowTipsInfo(int heroID_questID, int oldValue, int newValue)
		{
			int[] showTipsInfo = new int[3] { heroID_questID, oldValue, newValue };
			QuestTipsList.Add(showTipsInfo);

			if (LevelUpQuestTips.self && UI_ShowMode.self)
				LevelUpQuestTips.self.Shell_StartLoopQuestTipsShow();
		}




		/// <summary>
		/// Merges the server's quest list into List_Quests. Unknown IDs are appended along with a
		/// DAYQUESTS tip of id 0. Known IDs whose schedule changed queue a progress tip, such as
		/// (questID, 2, 3). Quests missing from QuestData are left in place.
		/// </summary>
		public void onUpdateQuestInfo(List<object> QuestData)
		{
			Debug.Log("更新任务列表 onUpdateQuestInfo:" + QuestData.Count);

			foreach (Dictionary<string, object> quest in QuestData)
			{
				int questID = (int)quest["questID"];
				int questSchedule = (int)quest["questSchedule"];

				Dictionary<string, int> currQuestInfo = fn_GetListInfo_Quest(questID);
				if (currQuestInfo == null)
				{
					Dictionary<string, int> questInfo = new Dictionary<string, int>();
					questInfo["questID"] = questID;
					questInfo["questSchedule"] = questSchedule;
					List_Quests.Add(questInfo);
					

					fn_AddTips("DAYQUESTS", 0);
					if (ZhengWu2_SetParament.self)
						ZhengWu2_SetParament.self.fn_AddItem();
					
				}
				else
				{
					int oldQuestSchedule = currQuestInfo["questSchedule"];
					if (oldQuestSchedule != questSchedule)
					{
						fn_AddShowTipsInfo(questID, oldQuestSchedule, questSchedule);	
						// Writing to currQuestInfo updates List_Quests directly, because
						// fn_GetListInfo_Quest returns the stored dictionary itself.
						currQuestInfo["questSchedule"] = questSchedule;
					}
				}
			}
			if (ZhengWu2_SetParament.self)
				ZhengWu2_SetParament.self.fn_RefurbishItems();


			fn_CheckCornShow();
		}


		public void reqGetQuestAwards(int questID)
		{
			Debug.Log("请求领取任务奖励：" + questID);
			baseCall("reqGetQuestAwards", questID);
		}

		/// <summary>
		/// errorID 0 grants the award: poetry (class 1, count 1) when poetryTypeID &gt; 0,
		/// otherwise equipment when the table's equipId &gt; 0. It then shows num and awardName in
		/// place of "xxx" and "yyy" and removes the quest. Errors 1 and 2 are only logged.
		/// </summary>
		public void respGetQuestAwards(int questID, int poetryTypeID, int num, int errorID)
		{
			Debug.Log("收到领取任务奖励  questID：" + questID + "  poetryTypeID:" + poetryTypeID + "  num:" + num + "  errorID:"+errorID);
			if (errorID == 0)
			{
				JSonLoader jso = JSonLoader.self;

				string awardName = Localization.Get(jso.GetTableInfo(jso.Quest, questID, "awardName").ToString());
				// equipId is parsed even when the poetry branch is taken.
				int equipID = int.Parse(jso.GetTableInfo(jso.Quest, questID, "equipId").ToString());
				if (poetryTypeID > 0)
				{
					fn_SetAndAdd_Poetry(poetryTypeID, 1, 1);
					awardName = awardName.Replace("xxx", Localization.Get(UI_ShowMode.self.fn_GetHeroTypeKeyName(poetryTypeID)));
				}
				else if (equipID > 0)
				{
					sub_respRecruitEquip(equipID, 0, num);
				}

				DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_OPENFRAME_QuestAward").Replace("xxx", num.ToString()).Replace("yyy", awardName), 4);
				fn_RemoveOneQuest(questID);
			}
			else if (errorID == 1)
			{
				Debug.Log("没有找到任务项  questID：" + questID);
			}
			else if (errorID == 2)
			{
				Debug.Log("该任务还没有完成  questID：" + questID+"  num:"+num);
			}
		}


		/// <summary>
		/// Returns the stored dictionary by reference, or null when no quest has this ID.
		/// </summary>
		Dictionary<string, int> fn_GetListInfo_Quest(int questID)
		{
			foreach (var questInfo in List_Quests)
			{
				if (questInfo["questID"] == questID)
				{
					return questInfo;
				}
			}
			return null;
		}

		/// <summary>
		/// The break right after Remove stops the foreach before the modified list is enumerated
		/// again, which would throw InvalidOperationException.
		/// </summary>
		void fn_RemoveOneQuest(int questID)
		{
			foreach (var questInfo in List_Quests)
			{
				if (questID == questInfo["questID"])
				{
					List_Quests.Remove(questInfo);
					break;
				}
			}

			// The panel and the badges are updated only while the ZhengWu2 panel is open.
			if (ZhengWu2_SetParament.self)
			{
				ZhengWu2_SetParament.self.fn_CheckRemoveOneItem();
				fn_CheckCornShow();
			}
		}




		/// <summary>
		/// Each ID in the four login lists becomes a tip under the category named after its list.
		/// </summary>
		public void onLoginHeroInfosChange(List<object> STILLHEROS, List<object> STILLEQUIPS, List<object> USEEQUIPS, List<object> USESOLDIERS)
		{
			Debug.Log("STILLHEROS Count:"+ STILLHEROS.Count+"  STILLEQUIPS Count:"+ STILLEQUIPS.Count + "  USEEQUIPS Count:" + USEEQUIPS.Count + "  USESOLDIERS Count:" + USESOLDIERS.Count);
			foreach (int soldierModelID in STILLHEROS)
			{
				fn_AddTips("STILLHEROS", soldierModelID);
			}

			foreach (int equipID in STILLEQUIPS)
			{
				fn_AddTips("STILLEQUIPS", equipID);
			}

			foreach (int equipID in USEEQUIPS)
			{
				fn_AddTips("USEEQUIPS", equipID);
			}

			foreach (int soldierModelID in USESOLDIERS)
			{
				fn_AddTips("USESOLDIERS", soldierModelID);
			}
		}

		/// <summary>
		/// AllTips maps a category to a List&lt;int&gt;. The ID is appended to the existing list or
		/// to a new one, and duplicates are kept: adding 7 twice gives [7, 7].
		/// </summary>
		public void fn_AddTips(string ParaName, int id)
		{
			List<int> TipsID = new List<int>();
			if (fn_HasTips(ParaName))
				TipsID = (List<int>)AllTips[ParaName];
			TipsID.Add(id);

			AllTips[ParaName] = TipsID;
		}

		/// <summary>
		/// Removes the whole category, not a single ID.
		/// </summary>
		public void fn_RemoveTimeEndTips(string ParaName)
		{
			if (fn_HasTips(ParaName))
				AllTips.Remove(ParaName);
		}

		/// <summary>
		/// Returns the first category present in this fixed priority order, together with its
		/// stored value. If none is present, it returns a default pair with a null key and value.
		/// Categories outside this list are never returned.
		/// </summary>
		public KeyValuePair<string, object> fn_GetNextTimeEndTips()
		{
			string MESSAGE = "MESSAGE";
			string MATCH_WEAK = "MATCH_WEAK";
			string STILLHEROS = "STILLHEROS";
			string STILLEQUIPS = "STILLEQUIPS";
			string USEEQUIPS = "USEEQUIPS";
			string USESOLDIERS = "USESOLDIERS";
			string DAYQUESTS = "DAYQUESTS";
			string MAINQUEST = "MAINQUEST";
			string HEROPUBLISH = "HEROPUBLISH";
			string ACTIVITYQUESTS = "ACTIVITYQUESTS";

			if (fn_HasTips(MESSAGE))//金樽有未读信
				return new KeyValuePair<string, object>(MESSAGE, AllTips[MESSAGE]);

			if (fn_HasTips(MATCH_WEAK))//弱冠挑战
				return new KeyValuePair<string, object>(MATCH_WEAK, AllTips[MATCH_WEAK]);
			
			if (fn_HasTips(STILLHEROS))
				return new KeyValuePair<string, object>(STILLHEROS, AllTips[STILLHEROS]);

			if (fn_HasTips(STILLEQUIPS))
				return new KeyValuePair<string, object>(STILLEQUIPS, AllTips[STILLEQUIPS]);

			if (fn_HasTips(USEEQUIPS))
				return new KeyValuePair<string, object>(USEEQUIPS, AllTips[USEEQUIPS]);

			if (fn_HasTips(USESOLDIERS))
				return new KeyValuePair<string, object>(USESOLDIERS, AllTips[USESOLDIERS]);

			if (fn_HasTips(DAYQUESTS))
				return new KeyValuePair<string, object>(DAYQUESTS, AllTips[DAYQUESTS]);

			if (fn_HasTips(MAINQUEST))
				return new KeyValuePair<string, object>(MAINQUEST, AllTips[MAINQUEST]);

			if (fn_HasTips(HEROPUBLISH))
				return new KeyValuePair<string, object>(HEROPUBLISH, AllTips[HEROPUBLISH]);

			if (fn_HasTips(ACTIVITYQUESTS))
				return new KeyValuePair<string, object>(ACTIVITYQUESTS, AllTips[ACTIVITYQUESTS]);

			return new KeyValuePair<string, object>();
		}

		public bool fn_HasTips(string ParaName)
		{
			return AllTips.ContainsKey(ParaName);
		}
		/// <summary>
		/// Reports isFirstEntry once and then clears it, so every later call returns false.
		/// </summary>
		public bool fn_isFirstEntryStory()
		{

			bool result = isFirstEntry;
			isFirstEntry = false;
			return result;
		}
		


		/// <summary>
		/// State 3 records the current tutorial level as done before the state reaches
		/// TutorialBattle, so isFirstDoneTut is already updated when the result is handled.
		/// </summary>
		public void onNoviceRoundEnd(int state)
		{
			Debug.Log("onNoviceRoundEnd:" + state);
			/*
			state 0：初始化时终结
			1：操作错误
			2：操作正确
			3：过关成功*/

			if (state == 0)
				Debug.Log("普通操作");
			else if (state == 1)
				Debug.Log("操作错误");
			else if (state == 2)
				Debug.Log("操作正确");
			else if(state == 3)
			{
				Debug.Log("成功过关");
				int lastLevel = TutorialLevel.self.fn_GetCurLevel();
				fn_AddDoneLevel(lastLevel);
			}

			
			
			TutorialBattle.self.fn_SetNoviceResult(state);
		}
		public void reqEnterNovice(int level)
		{
			Debug.Log(">>请求进入教学关<<  " + level);
			baseCall("reqEnterNovice", level);
		}

		/// <summary>
		/// isNext 1 retries the tutorial battle and 2 moves to the next level; any other value does
		/// nothing.
		/// </summary>
		public void respEnterNovice(int level, int isNext)
		{
			Debug.Log("返回的进入教学关消息：" + level + "  isNext:" + isNext);
			if (isNext == 1)
			{
				World.self.fn_RetryNoviceBattle();
			}
			else if(isNext == 2)
			{
				World.self.Shell_NextTutorialLevel();
			}
		}

		/// <summary>
		/// Resets to the main UI and sets the current level to 0 right after sending, without
		/// waiting for a reply.
		/// </summary>
		public void reqLeaveNovice()
		{
			Debug.Log("请求离开教学关  HeroHp：" + HeroHp);
			baseCall("reqLeaveNovice");

			UI.inst.fn_ResetToMainUI();
			TutorialLevel.self.fn_SetCurLevel(0);
		}
		

		public void reqResetNovice()
		{
			Debug.Log("请求复位教学关");
			baseCall("reqResetNovice");
		}



		/// <summary>
		/// Merges the completed levels without duplicates and sorts them, then recomputes
		/// isDoneBaseLevel and builds the main UI. For example, [200, 101] merged into [101] gives
		/// [101, 200] and isDoneBaseLevel true.
		/// </summary>
		public void onNoviceLevelsCompletely(List<object> levelList)
		{
			string levels = "";
			Debug.Log("LevelsList:"+ levelList.Count);
			foreach (int level in levelList)
			{
				levels += (level + ", ");
				if(!DoneLevelsList.Contains(level))
					DoneLevelsList.Add(level);
			}
			DoneLevelsList.Sort();


			TutorialLevel.self.fn_PlayBGM(null);
			isDoneBaseLevel = fn_CheckBaseLevelIsDone();

			UI.inst.CreateMainUI(true);

			Debug.Log("DoneLevelsList:" + levels + "  isDoneBaseLevel:" + isDoneBaseLevel);
		}

		/// <summary>
		/// Appends without a duplicate check or sort. isFirstDoneTut is true only when this call
		/// flips isDoneBaseLevel from false to true; adding 200 a second time leaves it false.
		/// </summary>
		public void fn_AddDoneLevel(int level)
		{
			bool saveDoneBaseLevel = isDoneBaseLevel;

			DoneLevelsList.Add(level);
			isDoneBaseLevel = fn_CheckBaseLevelIsDone();

			isFirstDoneTut = (!saveDoneBaseLevel && isDoneBaseLevel) ? true : false;
			Debug.Log("增加完成关卡："+level +"  isDoneBaseLevel："+ isDoneBaseLevel+"  saveDoneBaseLevel:"+ saveDoneBaseLevel+"  isFirstDone:"+ isFirstDoneTut);
		}

		public bool fn_isDoneLevel(int level)
		{
			return DoneLevelsList.Contains(level);
		}
		/// <summary>
		/// Level 200 alone decides whether the base tutorial counts as done.
		/// </summary>
		public bool fn_CheckBaseLevelIsDone()
		{
			return DoneLevelsList.Contains(200);
		}




		/// <summary>
		/// guide is updated locally as soon as the request is sent.
		/// </summary>
		public void reqSetTutorialID(int tutorialID)
		{
			Debug.Log("reqSetTutorialID:"+ tutorialID);
			baseCall("reqSetTutorialID", tutorialID);
			guide = tutorialID;
		}


		/// <summary>
		/// These debug requests go to the cell entity through cellCall, while the other requests in
		/// this file use baseCall.
		/// </summary>
		public void reqDebugResetActionPoint()
		{
			cellCall("reqDebugResetActionPoint");
		}

		public void reqDebugHeroPowerAdd()
		{
			Debug.Log("reqDebugHeroPowerAdd");
			cellCall("reqDebugHeroPowerAdd");
		}

		public void reqDebugResetBarrack()
		{
			cellCall("reqDebugResetBarrack");
		}

		public void reqDebugAlignment(string name)
		{
			Debug.Log("reqDebugAlignment "+name);
			cellCall("reqDebugAlignment", name);
		}

		public void reqDebugAlignmentNow()
		{
			cellCall("reqDebugAlignmentNow");
		}


		/// <summary>
		/// Ignored while reconnecting or when no playerScript exists. isDebugAlignment is set
		/// before the isFinish check, so it is true even when the formation was not found.
		/// </summary>
		public void onDebugAlignmentResult(Byte isFinish, Dictionary<string, object> SoldiersInfo)
		{
			if (UI.inst.startRelogin||playerScript==null)//正在重连或者退出关卡了，则返回
				return;

			isDebugAlignment = true;
			
			Debug.Log("强制排兵 onDebugAlignmentResult");
			List<object> soldiersList = (List<object>)SoldiersInfo["values"];

			if (isFinish == 0)	//兵阵不存在
			{
				Debug.Log("阵型没有找到！");
				return;
			}

			Debug.Log("排兵数据量：" + soldiersList.Count);
			playerScript.fn_TempClearAllSoldiers();
			// The soldiers are rebuilt with false as the second argument, whereas
			// fn_SetPlayerBattle passes true.
			playerScript.fn_InitSoldiers(soldiersList, false);

		}



		
		/// <summary>
		/// Block info is stored only for oID &gt; -1, but the debug grid is refreshed in both
		/// cases.
		/// </summary>
		public void onBlocksInfo(int oID, Dictionary<string, object> Blocks_Soldiers)
		{
			if (UI.inst.startRelogin || playerScript == null)//正在重连或者退出关卡了，则返回
				return;

			List<object> block_SoldierList = (List<object>)Blocks_Soldiers["values"];
			Debug.Log(avatarName + "  当前布局信息数："+ block_SoldierList.Count + "  oID:"+ oID);

			if (oID > -1)
				playerScript.AddBlocksInfo(oID, block_SoldierList);

			fn_ShowBattleInfo(block_SoldierList);
		}

		/// <summary>
		/// Fills the 6x6 debug grid, where blockID = y * 6 + x (x = 2, y = 3 gives 20). Each
		/// soldier is looked up on this side first, then on the opponent's side. A blockID repeated
		/// in infos makes Dictionary.Add throw.
		/// </summary>
		void fn_ShowBattleInfo(List<object> infos)
		{
			Dictionary<int, int> SolByBlocks = new Dictionary<int, int>();
			foreach (Dictionary<string, object> bsi in infos)
			{
				SolByBlocks.Add((int)bsi["blockID"], (int)bsi["soldierID"]);
			}

			for (int y = 0; y < 6; y++)
			{
				for (int x = 0; x < 6; x++)
				{
					int blockID = y * 6 + x;

					if (!SolByBlocks.ContainsKey(blockID))
					{
						if (BlockText[x, y])
							BlockText[x, y].text = "";
						continue;
					}


					SoldierScript solTmp = playerScript.SoldiersSets.ContainsKey(SolByBlocks[blockID]) ? playerScript.SoldiersSets[SolByBlocks[blockID]] :
							playerScript.oppScript.SoldiersSets.ContainsKey(SolByBlocks[blockID]) ? playerScript.oppScript.SoldiersSets[SolByBlocks[blockID]] : null;
					if (solTmp)
					{


						if (SolByBlocks.ContainsKey(blockID))
						{
							
							if (BlockText[x, y])
							{
								BlockText[x, y].color = Color.white;
							}
						}
						else
						{
							if (BlockText[x, y])
								BlockText[x, y].color = Color.red;
							else
								Debug.Log("BlockText[x, y]:" + BlockText[x, y]);
						}
						
						if(BlockText[x, y])
							BlockText[x, y].text = solTmp.soldierType + " " + SolByBlocks[blockID] + " hp:" + solTmp.HitPoint;
						else
							Debug.Log("BlockText[x, y]:" + BlockText[x, y]);
					}
					else
					{
						if (BlockText[x, y])
							BlockText[x, y].text = "";
					}
				}
			}
		}

		


		/// <summary>
		/// Creates one hidden Text per block under Debug_Panel/DebugBlocksText, placed at the
		/// block's screen position after fn_GetRealPos and shifted by (360, 640). It must run
		/// before fn_ShowBattleInfo or fn_BlockText_OnOff use BlockText.
		/// </summary>
		public void fn_CreateSetBlockText()
		{
			RectTransform texts = playerScript.ComboRect.parent.Find("Debug_Panel/DebugBlocksText").GetComponent<RectTransform>();
			Transform texTmp = Resources.Load<Transform>("Text_BlockInfo");
			for (int y = 0; y < 6; y++)
			{
				for (int x = 0; x < 6; x++)
				{
					
					Text teTmp = UnityEngine.Object.Instantiate(texTmp).GetComponent<Text>();
					RectTransform re = teTmp.GetComponent<RectTransform>();
					re.SetParent(texts);
					re.localScale = Vector3.one;
					Vector2 pos = UI.inst.fn_GetRealPos(Camera.main.WorldToScreenPoint(playerScript.Blocks[x, y].transform.position), true) - new Vector2(360f, 640f);
					re.anchoredPosition = pos;


					BlockText[x, y] = teTmp;

					teTmp.text = "";
					BlockText[x, y].enabled = false;
				}
			}
		}

		/// <summary>
		/// Flips every cell's visibility without null checks, so all 36 texts must already exist.
		/// </summary>
		public void fn_BlockText_OnOff()
		{
			for (int y = 0; y < 6; y++)
			{
				for (int x = 0; x < 6; x++)
				{
					BlockText[x, y].enabled = !BlockText[x, y].enabled;
				}
			}
		}

		public void reqDebugAISimulation(int step)
		{
			Debug.Log("发送AI："+ step);
			cellCall("reqDebugAISimulation", step);
		}



		/// <summary>
		/// Shows the round ID on MainManager's text only when MainManager exists.
		/// </summary>
		public void onRoundID(int randomRoundID)
		{
			if (MainManager.self)
				MainManager.self.Temp_RandomID.text = randomRoundID+"";
		}










		public void reqDebugSetLadderPoint(int m, int score)
		{
			Debug.Log("发送reqDebugSetLadderPoint：" + m + "  score:"+ score);
			baseCall("reqDebugSetLadderPoint", m, score);
		}

		public void reqCheckGetLadderFinalRewards(int m)
		{
			Debug.Log("请求最终奖励");
			baseCall("reqCheckGetLadderFinalRewards", m);
		}

		

		public void reqDebugRefreshQuest()
		{
			Debug.Log("请求新任务");
			baseCall("reqDebugRefreshQuest");
		}



		public void reqMatchAwardDebug(int mode, int rank)
		{
			baseCall("reqMatchAwardDebug", mode, rank);
		}


		public void reqIllusoryAwardDebug()
		{
			baseCall("reqIllusoryAwardDebug");
		}


		public void reqExpeditionAwardDebug()
		{
			baseCall("reqExpeditionAwardDebug");
		}






		
		/// <summary>
		/// Plain holder for a one-versus-one entry; fields ending in _1P and _2P describe the two
		/// sides.
		/// </summary>
		public class OneVsOneInfo
		{
			public UInt64 DBID_1P;
			public string Name_1P = "";
			public int Division_1P;
			public int WinCount_1P;
			public int LoseCount_1P;
			public string Slogan = "";
			public int startChallenge;
			public int status;
			public int isonline;
			public int jackpot;
			public int entranceCost;

			public UInt64 DBID_2P;
			public string Name_2P = "";
			public int Division_2P;
			public int WinCount_2P;
			public int LoseCount_2P;
		}

		public class ChallengerClass
		{
			public UInt64 DBID;
			public string Name = "";
			public int Division;
			public int WinCount;
			public int LoseCount;
		}

		public class FriendInfo
		{
			public UInt64 pID;
			public int eID;
			public string name;
			public int chatID;
			public bool hasNewChat;

			public List<Dictionary<string, string>> talks = new List<Dictionary<string, string>>();

		}


		public class ReqAddInfo
		{
			public UInt64 pID;
			public int country;
			public string name;
		}


		public class MatchListInfo
		{
			public UInt64 pID;
			public string name;
			public int rank;
			public int state;
			public int point;
			public int status;

			public string times;
		}


		/// <summary>
		/// A struct, so assigning or passing it copies all of its fields.
		/// </summary>
		public struct RecordListInfo
		{
			public int battleStatus;
			public UInt64 timestamp;
			public int win;
			//我方英雄布局
			public string myName;
			public int myHeroID;
			public int myEquipID;
			public int mySoldier1;
			public int mySoldier2;
			public int mySoldier3;
			public int mySoldier4;
			public int mySoldier5;
			//敌方英雄布局
			public string opName;
			public int opHeroID;
			public int opEquipID;
			public int opSoldier1;
			public int opSoldier2;
			public int opSoldier3;
			public int opSoldier4;
			public int opSoldier5;
		}

		/// <summary>
		/// hasData marks whether the other fields hold a result; a default instance has it false.
		/// </summary>
		public struct RankParament
		{
			public bool hasData;
			public int matchMode;
			public int oldLevelScore;
			public int newLevelScore;
			public int oldMax;

			public int comboWin;
			public int old5Win;
			public int win5Up;

			public int oldLevelRankID;

			public int oldScoreWeek;
			public int oldScoreMoon;
			public int rankUpDown;

			public int nextNewLevelScore;
			public int nextNewMax;

			public int nextLevelRankID;
		}
	}



	// 游戏对象(一般无cellapp上的实体化身，只存在于客户端)
	public class GameObject : Entity
	{
		/// <summary>
		/// Subclasses override this to identify avatars; plain game objects return false.
		/// </summary>
		public virtual bool isAvatar()
		{
			return false;
		}

		// Player A is the side shown as Player1: the local player in its own battles, the first
		// fighter when watching.
		public bool isPlayerA()
		{
			// The null check keeps this from throwing before UI.inst exists, and the comparison is
			// by reference.
			return UI.inst != null && UI.inst.playerA() == this;
		}
	}
}
