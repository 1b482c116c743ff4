/*
 * Client-side player entity for a KBEngine game, split as a partial class. Outgoing requests go to
 * the server through baseCall, and server property changes arrive in set_<property>(old) handlers.
 * Each handler reads the new value with getDefinedProperty, caches it in a field and refreshes
 * whichever UI singleton currently exists, found through its static self. __init__ reads the
 * player's Country, and fn_Init then loads the name, database id, configured limits and tutorial
 * id before asking for two ladder lists. Some handlers store a pending delta or flag that a
 * matching getter returns once and then clears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Security.Permissions;
using System.Security.AccessControl;  
namespace KBEngine
{ 
	public partial class Avatar : GameObject
	{
		/// <summary>
		/// Filled by fn_SetAvatarName from a defined property and replaced by respChangeName after
		/// a successful rename.
		/// </summary>
		public string avatarName; 

		/// <summary>
		/// Set in fn_Init from the "UID" property through GetAvatarDBID.
		/// </summary>
		public ulong	selfID	= 0; 
 		/// <summary>
 		/// Read from the "state" property in __init__, and only for the player's own entity.
 		/// </summary>
 		public int Country					= 0;					//国家

		public int Official					= 0;					//官位
		public int CityNum					= 0;					//城池数量

		private int HeroNum					= 0;					//武将数量
		private int LaunchNum				= 0;					//主公数量

		private int BaseReputation			= 0;	                //玩家威尔
		public int Reputation				= 0;	                //玩家威尔

		private int Achievement				= 0;	                //玩家勋章
		/// <summary>
		/// Updated by set_copper; a negative server value is ignored, so the last non-negative
		/// amount stays.
		/// </summary>
		public int Copper					= 0;					//铜钱
		public int Gold						= 0;					//元宝

		private int AttackCitys				= 0;					//胜利进攻城池次数
		private int JoinAttackCitys			= 0;					//胜利支援城池次数

		public int winCount					= 0;					//天下争霸战(段位战)战斗力(用于排序武将)

		private int ChampionWon				= 0;					//天下会榜冠军	
		private int SingleWon				= 0;					//个人榜冠军
		private int GroupWon				= 0;					//部队榜冠军
		private int MonarchDay				= 0;					//君临天下天数
		private int UnifyingChina			= 0;					//一统天下次数

		public  List<string> initDnyInfoShowList = new List<string>();

//征询
		private bool isCourtListOpen		= false;   				//征询界面是否打开
		private int CurCourtList			= 0;					//当前征询次数

//领取铜钱物品 
		private int StorageListTime			= 30;					//会刷新时间
		private int OpenStorageListTime		= 0;

//限购次数
		public int Shop_AblityBookLimit		= 0;					//是否限购
		public int Shop_LevelBookLimit		= 0;					//是否限购

//自身提示
		private int illusoryUnlockUpdateValue = 0;
		/// <summary>
		/// Raised by set_illusoryLevel and cleared only when GetDifficultUp reads it.
		/// </summary>
		private bool isDifficultUp			= false;				//地图难度是否增加
		/// <summary>
		/// Pending playerExp delta; it is overwritten, not summed, so two changes before a read
		/// leave only the last one.
		/// </summary>
		public int playerExpUpdateValue		= 0;
		/// <summary>
		/// Set to true whenever mainQuestID changes; nothing in this class sets it back to false.
		/// </summary>
		public bool hasNewMainQuest			= false;

//一大一小挑战功能
		private int RemoveChallengeCode_1V1 = 0;
		private System.UInt64 Challenger_1V1; 
		private int ListID_clg				= -1;
		private int ListID_clgRank			= -1;
		private List<ChallengerClass> Challenge1V1List		= new List<ChallengerClass>();
		private string ChallengerName_1V1	= "";
		public List<Dictionary<string,int>> ChallengeList_ID		= new List<Dictionary<string, int>>();
		public Dictionary<int,OneVsOneInfo> ChallengeList_Info	= new Dictionary<int, OneVsOneInfo>();
		public List<Dictionary<string,int>> ChallengeRankList_ID	= new List<Dictionary<string, int>>();
		public Dictionary<int,OneVsOneInfo> ChallengeRankList_Info	= new Dictionary<int, OneVsOneInfo>();

//每日任务
		public List<Dictionary<string,int>> List_ActivityQuests = new List<Dictionary<string,int>>();

//战斗界面内容
		private List<object> Init3Soldiers = new List<object>();
		/// <summary>
		/// May be null, so the hero and skill handlers check it before forwarding values.
		/// </summary>
		public 	 PlayerScript playerScript;
		public bool Offensive			= false;
		public bool isSelfRound			= false;
		public int LimitSoldierLV		= 0;

		public bool inBattle			= false;
		public bool isLoadedBattle		= false;
		public bool isWaitingReq		= false;

		//战斗需要的数据
		public List<int> SoldierLibraryID = new List<int>();
		/// <summary>
		/// Written by set_heroID whenever the server value is non-negative.
		/// </summary>
		public int HeroID_Battle		= 0;
		private int OperateID			= 1;
		public int HeroHp				= 0;
		public int HeroAp				= 0;
		public int HeroPower			= 0;
		public Dictionary<int,int> BattleOid_oppHp	= new Dictionary<int, int>{};
		public List<int> BaoZhuList		= new List<int>{}; 
		public int BaoZhuHp_Max			= 0;
		public int BaoZhuHp				= 0; 
		public int Stamina				= 0;
		public int RedRound1			= 0; 
		public int Dec1					= 0;
		private int spaceType			= -1;
		public bool isSurrender			= false;
		private int CopperAward1V1		= 0;
//记录战斗状态 and 检测战斗结果
		public int ForceValue			= 0;	//实况战斗力
		public int fcOID				= 0;

		public int CurState_EX			= -1;
		public int CurAward_EX			= 0;
		public int CurAttackTown		= 0;
		public List<object> TownData_EX			 = new List<object>{};
		public List<object> AbilityData_EX		 = new List<object>{};
		public List<object> ChooseAwardID_EX	 = new List<object>{}; 
		public Dictionary<string,int> Save_PassData_EX = new Dictionary<string, int>{};
		public Dictionary<string,int> Save_DestStateData_EX = new Dictionary<string, int>{};

//对战状态
		public int LastAward			= 0;
		private System.UInt64	Challenger		= 0;
		private string ChallengerName	= "";
		private List<ChallengerClass> ChallengeFriendsList = new List<ChallengerClass>();

//对话内容
		public System.UInt64	curTalkID		= 0;
		/// <summary>
		/// The default of 30 applies only until fn_Init replaces it with the "MaxTalkCount" local
		/// configure value.
		/// </summary>
		public int MaxTalkCount			= 30;		//对话内容上限

		/// <summary>
		/// Written by set_heroIDB; a negative server value keeps the previous id.
		/// </summary>
		public int CurHeroID_Base		= 0;
		private int OldHeroLevel		= 0;
		private float CurTime_For_respSetSoldierDown = 0;
		private int Month				= 0;
		private int Week				= 0;
		private int ComboWin			= 0;
		private int Win5Num				= 0;
		private int Record_ID			= 0;
		private bool isLoadedRules		= false;
		private List<object> BATTLES;

//建立关系
		private int MaxFriendNum		= 200;		//好友上限
		private int ListID				= -1;
		public List<Dictionary<string,int>> FriendList_ID		= new List<Dictionary<string, int>>();
		public Dictionary<int,FriendInfo> FriendList_Info		= new Dictionary<int, FriendInfo>();
		private int ReqAddID			= -1;
		public List<Dictionary<string,int>> ReqAddList_ID		= new List<Dictionary<string, int>>();
		public Dictionary<int,ReqAddInfo> ReqAddList_Info		= new Dictionary<int, ReqAddInfo>();
		private bool isInitLoadReq		= true;
		private Dictionary<string,object> PlayerDetailsInfo	= new Dictionary<string, object>();

//武将武将
		public List<Dictionary<string,int>> List_Hero			= new List<Dictionary<string, int>>();
		public List<Dictionary<string,int>> List_Hero_Still		= new List<Dictionary<string, int>>();
		private Dictionary<int,int> HeroID_LastDate	= new Dictionary<int, int>();

		public List<Dictionary<string,int>> List_Soldier		= new List<Dictionary<string, int>>();
		public List<Dictionary<string,int>> List_Soldier_Still	= new List<Dictionary<string, int>>(); 
		private Dictionary<int,int> SoldierID_CanUse= new Dictionary<int, int>();

		public List<Dictionary<string,int>> List_Equip			= new List<Dictionary<string, int>>();
		public List<Dictionary<string,int>> List_Equip_Still	= new List<Dictionary<string, int>>();
		private Dictionary<int,int> EquipID_CanUse	= new Dictionary<int, int>();

		public List<Dictionary<string,int>> List_Shop			= new List<Dictionary<string, int>>();
		public List<Dictionary<string,int>> List_Charge			= new List<Dictionary<string, int>>();

		public Dictionary<int,int> Equip_Status					= new Dictionary<int, int>();
		public List<int> StrategyList		= new List<int>();
		public List<Dictionary<string,int>> List_EquipGetNum	= new List<Dictionary<string, int>>();
//道具
		public List<Dictionary<string,int>> List_LingShang		= new List<Dictionary<string, int>>();
		private int LingShangID				= -1;

//放逐
		private int DismissDayNum		= 3;

//邮件
		public List<Dictionary<string,int>> MailList_ID			= new List<Dictionary<string, int>>();
		public Dictionary<int,System.Object> MailDict_Info		= new Dictionary<int, object>();
		private int MailListID_Num		= -1;

//等级分组
		public List<Dictionary<string,int>> FriendRankList_ID	= new List<Dictionary<string, int>>();
		public Dictionary<int,MatchListInfo> FriendRankList_Info   = new Dictionary<int, MatchListInfo>();

		public List<Dictionary<string,int>> WeekRankList_ID		= new List<Dictionary<string, int>>();
		public Dictionary<int,MatchListInfo> WeekRankList_Info	= new Dictionary<int, MatchListInfo>();

		public List<Dictionary<string,int>> MonthRankList_ID	= new List<Dictionary<string, int>>();
		public Dictionary<int,MatchListInfo> MonthRankList_Info	= new Dictionary<int, MatchListInfo>();
		public int MatchMode			= -1;	//赛制：0:未开启，1、小组赛 2、淘汰赛 3、新的淘汰赛
		public int LevelRankID			= -1;
		private int LevelScore			= -1;
		private int LevelScore_Max		= -1;
		private int CopperAward_Base	= -1;

		private int WorldRank_Week		= -1;
		private int WorldRank_Month		= -1;
		private int WeekScore			= -1;
		private int MoonScore			= -1;

		public RankParament rankPara	= new RankParament{hasData = false};
		public List<int[]> MatchAwards	= new List<int[]>{};

//战报
		public List<Dictionary<string,int>> RecordList_ID		= new List<Dictionary<string, int>>();
		public Dictionary<int,RecordListInfo> RecordList_Info	= new Dictionary<int, RecordListInfo>();

//名人堂
		public List<Dictionary<string,int>> LastRankList_ID		= new List<Dictionary<string, int>>();
		public Dictionary<int,MatchListInfo> LastRankList_Info	= new Dictionary<int, MatchListInfo>();

		public List<Dictionary<string,int>> MonthChampionList_ID= new List<Dictionary<string, int>>();
		public Dictionary<int,MatchListInfo> MonthChampionList_Info	= new Dictionary<int, MatchListInfo>();

//诗词
		public List<Dictionary<string,int>> List_Poetrys		= new List<Dictionary<string, int>>();

//新手引导
		public int guide				= 0;
		public int SpID					= 0;
		public bool usedRevive			= false;
		public bool isNeedChooseState	= false;
		public bool isFirstDoneTut		= false;
		public bool isDoneBaseLevel		= false;

//主城信息
		public int[] MapParamArray		= new int[7];
		public List<object> MapList		= new List<object>();
		public List<object> ItemsList	= new List<object>();
		public Dictionary<string,object> DB_BATTLE_INFOS	= new Dictionary<string, object>{};


//Quests:newquest
		public  List<Dictionary<string,int>> List_Quests		= new List<Dictionary<string, int>>();
//报俸禄：
		public int[] StatesSalary		= new int[7];
//任务显示
		public List<int[]> QuestTipsList = new List<int[]>();
//升级奖励
		public int[] LevelUpInfo		= new int[4];

//提示信息
		public Dictionary<string,System.Object> AllTips		= new Dictionary<string, object>();
//背景材料 
		private bool isFirstEntry		= true;

//地图格子
		public List<int> DoneLevelsList	= new List<int>();
		private bool isDebugAlignment	= false;
		private Text[,] BlockText		= new Text[6, 6];
 
		/// <summary>
		/// Does no setup; state is filled later by __init__ and fn_Init.
		/// </summary>
		public Avatar()
		{
		}
 	 
		public void reqCourtList()
		{
		}

		public void respCourtList()
		{ 
		}

		/// <summary>
		/// Passes the text to the server method of the same name unchanged; no length or content
		/// check is done here.
		/// </summary>
		public void reqSendTalk(string talk)
		{
			baseCall("reqSendTalk", talk);
		}
  
		/// <summary>
		/// The (int) cast unboxes the property, so it throws InvalidCastException unless the value
		/// is boxed as an int.
		/// </summary>
		public override void __init__()
		{
			//是玩家
			if(isPlayer())
			{
				Country = (int)getDefinedProperty("state");
				Debug.Log("AVATAR __init__  isRobot:" + fn_isRobot());
			}  
		}

		/// <summary>
		/// The name is loaded first so the log line below can show it. The configured limits then
		/// replace the field defaults, surrender state is reset, and guide copies tutorialID. The
		/// two ladder requests are sent last.
		/// </summary>
		public void fn_Init()
		{
			fn_SetAvatarName("nameB");
			selfID = GetAvatarDBID();
 
			MaxFriendNum = JSonLoader.self.GetLocalConfigure("MaxFriendNum");
			MaxTalkCount = JSonLoader.self.GetLocalConfigure("MaxTalkCount");
			DismissDayNum = JSonLoader.self.GetLocalConfigure("DismissDayNum");
			isSurrender = false;
			guide = get_tutorialID();
			Debug.Log("Init Avatar ----------------- " + avatarName);
			reqLadderLastWeekRankList();
			reqLadderMonthChampionList();
		}

		/// <summary>
		/// Takes the name of a defined property, such as "nameB", and stores its string form.
		/// </summary>
		public void fn_SetAvatarName(string name)
		{
			avatarName = getDefinedProperty (name).ToString() ;
		} 

		/// <summary>
		/// Unboxing to ulong needs the "UID" property to be boxed as ulong; any other numeric type
		/// throws.
		/// </summary>
		public ulong GetAvatarDBID()
		{
			return (ulong)getDefinedProperty("UID");
		}

		/// <summary>
		/// Only the player's entity removes its event registrations on destroy.
		/// </summary>
		public override void onDestroy()
		{
			if (isPlayer())
			{
				Event.deregisterIn(this); 		
			}
		}

		/// <summary>
		/// The base handler runs first. The player's entity then fires "onAvatarEnterWorld" with
		/// the app's entity_uuid, its id and itself.
		/// </summary>
		public override void onEnterWorld()
		{
			base.onEnterWorld();

			if(isPlayer()) 
			{
				Event.fireOut("onAvatarEnterWorld", new object[]{KBEngineApp.app.entity_uuid, this.id, this});
			}
		}

		/// <summary>
		/// Sets the UI copper display to the cached value without a change delta, unlike
		/// set_copper.
		/// </summary>
		public void fn_SyncAvatar_Copper()
		{ 
			UI_ShowMode.self.fn_SetCopper(Copper);
		}

		public void fn_SyncAvatar_Gold()
		{ 
			UI_ShowMode.self.fn_SetGold(Gold);
		}
 
		public UI_ShowMode GetUI_ShowScript()
		{
			return UI_ShowMode.self;
		}



		/// <summary>
		/// Unlike its sibling handlers, this one writes its log only when playerScript exists.
		/// </summary>
		public void set_heroMN(object old)
		{
			int heroMN = (int)getDefinedProperty("heroMN");
			if(heroMN < 0)
			{
				return;
			}
			else if(playerScript != null)
			{
				playerScript.fn_SetMoveNum (heroMN);
				Debug.Log(avatarName + "  改变MoveNum：" + heroMN);
			}
		}


		/// <summary>
		/// A negative value returns early. Otherwise the change is logged even when there is no
		/// playerScript to forward it to.
		/// </summary>
		public void set_heroSkillUseRemain(object old)
		{
			int HeroSkillRemain = (int)getDefinedProperty("heroSkillUseRemain");
			if(HeroSkillRemain < 0)
			{
				return;
			}
			else if(playerScript != null)
			{
				playerScript.fn_SetSkillNum(HeroSkillRemain);
			}
			Debug.Log(avatarName + "  改变heroSkillUseRemain：" + HeroSkillRemain);
		}


		public void set_skillCoolDown(object old)
		{
			int Value = (int)getDefinedProperty("skillCoolDown");
			if(Value < 0)
			{
				return;
			}
			else if(playerScript != null)
			{
				playerScript.fn_SetSkillCoolDown(Value);
			}
			Debug.Log(avatarName + "  改变skillCoolDown：" + Value);
		}

		/// <summary>
		/// Only stores the base hero id; no UI is refreshed here.
		/// </summary>
		public void set_heroIDB(object old)
		{
			int Value = (int)getDefinedProperty("heroIDB");
			if(Value < 0)
			{
				return;
			}
			else
			{
				CurHeroID_Base = Value;
			}
		}

		public  void set_heroID(object old)
		{
			int Value = (int)getDefinedProperty("heroID");
			if(Value < 0)
			{
				return;
			}
			else
			{
				Debug.Log(avatarName + "  改变heroID：" + Value);
				HeroID_Battle = Value;
			}
		}

		/// <summary>
		/// The log runs before the negative check, so ignored values still appear. The UI gets the
		/// delta and the new total: old 100 and new 150 gives fn_ChangeCopper(50, 150). The truth
		/// test on the UI script skips the update when it is absent.
		/// </summary>
		public void set_copper(object old)
		{
			int num = (int)getDefinedProperty("copper");
			Debug.Log("改变copper："  + num + "  old:"+ old);

			if(num < 0)
			{
				return;
			}

			this.Copper = num;
			if(GetUI_ShowScript())
			{
				GetUI_ShowScript().fn_ChangeCopper((num - (int)old), num);
			}
		}

		/// <summary>
		/// Same pattern as set_copper: old 20 and new 5 gives fn_ChangeGold(-15, 5).
		/// </summary>
		public void set_gold(object old)
		{
			int num = (int)getDefinedProperty("gold");
			Debug.Log("改变gold："  + num + "  old:"+ old);

			if(num < 0)
			{
				return;
			}
			this.Gold = num;
			if(GetUI_ShowScript())
			{
				GetUI_ShowScript().fn_ChangeGold((num - (int)old), num);
			}
		}

		/// <summary>
		/// The new value is only logged; fn_AddSetSalary receives kind 1 rather than the amount.
		/// </summary>
		public void set_currSalary(object old)
		{
			int num = (int)getDefinedProperty("currSalary");
			Debug.Log(avatarName + "  同步俸禄：" + num  );
			fn_AddSetSalary (1);
		}

		/// <summary>
		/// The value is logged only; the salary kind passed is 2.
		/// </summary>
		public void set_noviceSalary(object old)
		{
			int num = (int)getDefinedProperty("noviceSalary");
			Debug.Log(avatarName + "  同步初期赏赐：" + num  );
			fn_AddSetSalary (2);
		}

		/// <summary>
		/// Forwards the status only to a playerScript that is not player 1, as the end-of-round AI
		/// test.
		/// </summary>
		public void set_AIStatus(object old)
		{
			int num = (int)getDefinedProperty("AIStatus");
			Debug.Log(avatarName + "  改变AIStatus：" + num  + "  old:" + old);
			if(this.playerScript && !this.playerScript.fn_isPlayer1())
			{
				this.playerScript.fn_TestAIFull_RoundEnd(num);
			}
		}

		public void set_ladderBattleNum(object old)
		{
			int num = (int)getDefinedProperty("ladderBattleNum");
			Debug.Log(avatarName + "  改变ladderBattleNum：" + num + "  ladderBattleNum:"+ old);

		}
         
		public void set_winCount(object old)
		{

		}

		public void set_winCountC(object old)
		{

		}

		/// <summary>
		/// Each illusory handler logs the value and pushes it to the RandomMap display only when
		/// that map exists.
		/// </summary>
		public void set_illusoryHP(object old)
		{
			int num = (int)getDefinedProperty("illusoryHP");
			Debug.Log(avatarName + "  set_illusoryHP：" + num + "  old:"+ old);
			if(RandomMap.self)
			{
				RandomMap.self.fn_SetHpShow (num);
			}
		}


		public void set_illusoryMaxHP(object old)
		{
			int num = (int)getDefinedProperty("illusoryMaxHP");
			Debug.Log(avatarName + "  set_illusoryMaxHP：" + num + "  old:"+ old);
			if(RandomMap.self)
			{
				RandomMap.self.fn_SetMaxHpShow (num);
			}
		}
		public void set_illusoryPower(object old)
		{
			int num = (int)getDefinedProperty("illusoryPower");
			Debug.Log(avatarName + "  set_illusoryPower：" + num + "  old:"+ old);
			if(RandomMap.self)
			{
				RandomMap.self.fn_SetPowerShow (num);
			}
		}

		/// <summary>
		/// The fragment count is not passed on; RandomMap refreshes its fragment display by itself.
		/// </summary>
		public void set_illusoryHPFragment(object old)
		{
			int num = (int)getDefinedProperty("illusoryHPFragment");
			Debug.Log(avatarName + "  set_illusoryHPFragment：" + num + "  old:"+ old);
			if(RandomMap.self)
			{
				RandomMap.self.fn_SetHPFragmentShow ();
			}
		}

		/// <summary>
		/// The property is unboxed as uint, so it must be stored as exactly that type.
		/// </summary>
		public void set_lastWatchAddTimestamp(object old)
		{
			uint num = (uint)getDefinedProperty("lastWatchAddTimestamp");
			Debug.Log(avatarName + "  set_lastWatchAddTimestamp：" + num + "  old:"+ old);
		} 
		
		public void set_lastTakeResetTimestamp(object old)
		{
			uint num = (uint)getDefinedProperty("lastTakeResetTimestamp");
			Debug.Log(avatarName + "  set_lastTakeResetTimestamp：" + num + "  old:"+ old);
		}

		public void set_tutorialID(object old)
		{
			int num = (int)getDefinedProperty("tutorialID");
			Debug.Log("tutorialID：" + num + "  old:"+ old);
		}

		public int get_tutorialID()
		{
			return (int)getDefinedProperty("tutorialID"); 
		}

		/// <summary>
		/// True only when tutorialID is exactly 100; any other value, larger ones included, returns
		/// false.
		/// </summary>
		public bool isDoneNewGuide()
		{
			return get_tutorialID() == 100;
		}


		/// <summary>
		/// Sends the suggestion text and the contact string, in that order, to the server method of
		/// the same name.
		/// </summary>
		public void reqSendSuggest(string content, string connect)
		{
			baseCall("reqSendSuggest", content, connect);
		}

		public void set_inBattle(object old)
		{
			// The "inBattle" property is unboxed as a byte.
			byte num = (byte)getDefinedProperty("inBattle");
			Debug.Log(avatarName + "  inBattle：" + num + "  old:"+ old);
		}

		/// <summary>
		/// Caches the remaining count, then redraws the shop items if Eq_SetParament is open.
		/// </summary>
		public void set_abilityBookBuyTimesRemain(object old)
		{
			int num = (int)getDefinedProperty("abilityBookBuyTimesRemain");
			Debug.Log(avatarName + "  abilityBookBuyTimesRemain：" + num + "  old:"+ old);
			Shop_AblityBookLimit = num;
			if(Eq_SetParament.self)
			{
				Eq_SetParament.self.fn_RefurbishItems ();
			}
		}

		public void set_levelUpBookBuyTimesRemain(object old)
		{
			int num = (int)getDefinedProperty("levelUpBookBuyTimesRemain");
			Debug.Log(avatarName + "  levelUpBookBuyTimesRemain：" + num + "  old:"+ old);
			Shop_LevelBookLimit = num;
			if(Eq_SetParament.self)
			{
				Eq_SetParament.self.fn_RefurbishItems ();
			}
		}

		/// <summary>
		/// The answer comes back through respChangeName.
		/// </summary>
		public void reqChangeName(string name)
		{
			Debug.Log("reqChangeName: " + name);
			baseCall("reqChangeName", name);
		}


		/// <summary>
		/// Code 0 shows a success tip, stores the name and refreshes the two name displays. Codes 1
		/// to 4 each show a localized message through DnyamicInfoManager with the argument 3. Any
		/// other code does nothing.
		/// </summary>
		public void respChangeName(int erroeCode, string Name)
		{
			if(erroeCode == 0)
			{
				RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_PLAYERINFO_ModifOK"), null);
				avatarName = Name;
				UI_ShowMode.self.fn_ModifPlayerName();
				PlayerInfo.self.fn_respMoidName();
			}
			else if(erroeCode == 1)
			{
				DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get ("IDS_PLAYERINFO_StateError"), 3);
			}
			else if(erroeCode == 2)
			{
				DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get ("IDS_PLAYERINFO_SameName"), 3);
 			}
			else if(erroeCode == 3)
			{
				DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get ("IDS_PLAYERINFO_NotGold"), 3);
			}
			else if(erroeCode == 4)
			{
				DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get ("IDS_LOGIN_HasName"), 3);
			}
		}

		//---------------------1v1竞技场----------

		public void set_challengeWinCount(object old)
		{
			// All four 1v1 handlers only log and then redraw OneVsOneMain if it exists; no field
			// is updated.
			int num = (int)getDefinedProperty("challengeWinCount");
			Debug.Log(avatarName + "  challengeWinCount：" + num + "  old:"+ old);
			if(OneVsOneMain.self)
			{
				OneVsOneMain.self.fn_RefurbishMainInfo();
			}
		}

		
		public void set_challengeLoseCount(object old)
		{
			int num = (int)getDefinedProperty("challengeLoseCount");
			Debug.Log(avatarName + "  challengeLoseCount：" + num + "  old:"+ old);
			if(OneVsOneMain.self)
			{
				OneVsOneMain.self.fn_RefurbishMainInfo();
			}
		}

		
		public void set_scoreRatio(object old)
		{
			int num = (int)getDefinedProperty("scoreRatio");
			Debug.Log(avatarName + "  scoreRatio：" + num + "  old:"+ old);
			if(OneVsOneMain.self)
			{
				OneVsOneMain.self.fn_RefurbishMainInfo();
			}
		}
		
		
		public void set_challengeDivision(object old)
		{
			int num = (int)getDefinedProperty("challengeDivision");
			Debug.Log(avatarName + "  challengeDivision：" + num + "  old:"+ old);
			if(OneVsOneMain.self)
			{
				OneVsOneMain.self.fn_RefurbishMainInfo();
			}
		}
		
		public void set_illusoryUnlockValue(object old)
		{
			int num = (int)getDefinedProperty("illusoryUnlockValue");
			Debug.Log("illusoryUnlockValue：" + num + "  old:"+ old);
			// Stores new minus old: old 3 and new 5 leaves 2 pending.
			illusoryUnlockUpdateValue = num - (int)old;

			// The tip loop starts only when both the tips panel and the main UI exist.
			if(LevelUpQuestTips.self && UI_ShowMode.self)
			{
				LevelUpQuestTips.self.Shell_StartLoopQuestTipsShow();
			}
		}

		/// <summary>
		/// Returns the pending delta once; a second call returns 0 until the next change.
		/// </summary>
		public int getReset_illusoryUnlockValue()
		{
			int update = illusoryUnlockUpdateValue;
			illusoryUnlockUpdateValue = 0;
			return update;
		}

		//检测地图难度是否增加
		public void set_illusoryLevel(object old)
		{
			int num = (int)getDefinedProperty("illusoryLevel");
			Debug.Log("illusoryLevel：" + num + "  old:"+ old + "  MapParamArray[0]:"+ MapParamArray[0]);

			// Depends only on the new level: any level above 1 sets the flag, even if it did not
			// rise.
			if(num > 1)
			{
				isDifficultUp = true;
			}
		}


		/// <summary>
		/// Returns the flag once and clears it, so later calls return false until set_illusoryLevel
		/// runs again.
		/// </summary>
		public bool GetDifficultUp()
		{
			bool back = isDifficultUp;
			isDifficultUp = false;
			return back;
		}

		//通关经验
		public void set_playerExp(object old)
		{
			int num = (int)getDefinedProperty("playerExp");
			Debug.Log(avatarName + "  同步玩家经验：" + num  );

			// The delta is kept for getReset_playerExp. Both limit panels are then refreshed, and
			// each re-reads playerExp through sub_GetPlayerExpJson.
			playerExpUpdateValue = num - (int)old;
			if(LevelUpQuestTips.self && UI_ShowMode.self)
			{
				LevelUpQuestTips.self.Shell_StartLoopQuestTipsShow();
			}

			if(HeroConfig.self){HeroConfig.self.fn_SetFavoriteMax();}
			if(Sleep.self){Sleep.self.fn_SetSleepMaxNum();}
		}

		
		public int getReset_playerExp()
		{
			int update = playerExpUpdateValue;
			playerExpUpdateValue = 0;
			return update;
		}

		//配置文件-根据玩家经验获得的
		public int GetFavoriteMax()
		{
			// The four getters read one column of the playerExp config row chosen from the current
			// experience; LitJson's explicit int conversion does the cast.
			return (int)sub_GetPlayerExpJson()["favoriteNum"];
		}

		public int GetSleepMax()
		{
			return (int)sub_GetPlayerExpJson()["sleepNum"];
		}

		public int GetFindHeroMax()
		{
			return (int)sub_GetPlayerExpJson()["heroRange"];
		}

		public int GetFindEquipMax()
		{
			return (int)sub_GetPlayerExpJson()["equipRange"];
		}

		private JsonData sub_GetPlayerExpJson()
		{
			// Every 100 experience adds a level starting from 1: 250 experience gives 250 / 100 +
			// 1 = 3. That level is then moved to a row that exists.
			int learnLevel = ((int)getDefinedProperty ("playerExp") / 100) + 1;
			return JSonLoader.self.GetTableRow_ByValue (JSonLoader.self.playerExpJson, "level", fn_getBackFindMaxLevel(learnLevel).ToString());
		}

		public int fn_getBackFindMaxLevel(int lv)
		{
			// The highest level is read again on every call, from the entry GetTableInfo returns
			// for the table's Count.
			int Max07Lv = int.Parse (JSonLoader.self.GetTableInfo(JSonLoader.self.playerExpJson, JSonLoader.self.playerExpJson.Count, "level").ToString());
			if(JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.playerExpJson, "level", lv.ToString()) == null)
			{
				// A level above the maximum retries at the maximum, and any other missing level
				// retries one lower. With a maximum of 30, level 45 becomes 30. If level 7 is
				// missing but 6 exists, level 7 becomes 6.
				return fn_getBackFindMaxLevel(lv > Max07Lv ? Max07Lv : lv -1);
			}
			return lv;
		}
 
		public void set_mainQuestID(object old)
		{
			// The property is a uint, so it is unboxed as uint before the cast to int; old is
			// unboxed the same way.
			int nowID = (int)(uint)getDefinedProperty ("mainQuestID");
			int oldID = (int)(uint)old;
			Debug.Log(avatarName + "  mainQuestID：" + nowID + "  old:"+ old);

			if(nowID != oldID)
			{
				hasNewMainQuest = true;
				if(MainQuest.self)
				{
					MainQuest.self.fn_OpenNewMainQuestPanel();
				}

				// For a real change below 1000, such as 5 to 6, the title of old quest 5 is
				// announced with the localized done suffix.
				if((nowID > 0) && (oldID < 1000))
				{
					JsonData row = JSonLoader.self.GetTableRow(JSonLoader.self.MainQuestJson, oldID);
					if(row != null && DnyamicInfoManager.self)
					{ 
						DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get (row["questTitle"].ToString()) + "(" + Localization.Get ("IDS_TUT_Done") + ")", 3);
					}
					// Reaching 1000 also refreshes the quest label text.
					if(nowID == 1000 && MainQuest.self)
					{
						MainQuest.self.fn_SetLabText();
					}
				} 
			}
		}

		public void set_mainQuestRate(object old)
		{
			int nowRate = (int)(uint)getDefinedProperty ("mainQuestRate");
			// The limit comes from the row of the current mainQuestID; ids of 1000 or more, and
			// ids without a row, stop here.
			int Max = get_mainQuestID ();
			if(Max >= 1000)
			{
				return;
			}

			JsonData row = JSonLoader.self.GetTableRow(JSonLoader.self.MainQuestJson, Max);
			if(row == null)
			{
				return;
			}
			int Limit = int.Parse (row ["limit"].ToString());
			  
			Debug.Log(avatarName + "  mainQuestRate：" + nowRate + "  old:"+ old + "  limit:" + Limit);

			// Only an exact match counts: with limit 5, a rate of 5 triggers it but 6 does not. It
			// adds salary kind 3 and a "MAINQUEST" tip.
			if(nowRate == Limit)
			{
				fn_AddSetSalary (3);
				fn_AddTips ("MAINQUEST", nowRate);
 
				// If the court screen is open, its frame 1 is opened at once and the tip just
				// added is removed.
				if(C_CourtMain.self)
				{
					C_CourtMain.self.Click_OpenFrame(1);
					fn_RemoveTimeEndTips("MAINQUEST");
				}
			}


			if(MainQuest.self)
			{
				// The label is redrawn only when the rate actually changed.
				if(nowRate != (int)(uint)old)
					MainQuest.self.fn_SetLabText ();
			}
		}

		public int get_mainQuestID()
		{
			return (int)(uint)getDefinedProperty ("mainQuestID");
		}

		

		public override bool isAvatar()
		{
			return true;
		}

		/// <summary>
		/// Logs the request, then calls the server method of the same name with no arguments.
		/// </summary>
		public void reqExitGame()
		{
			Debug.Log("reqExitGame");

			baseCall("reqExitGame");
		}
	}


}
