/*
 * Handles the ladder and poetry state of the player entity. Server callbacks rebuild client-side
 * rank lists, battle records, reward queues and a sorted poetry inventory, and the req methods
 * send named calls to the base entity through baseCall. Each rank list handler clears its ID list
 * and info dictionary, numbers the entries 1, 2, 3 in the order received, and uses that number as
 * both rank and key. It then refreshes the matching panel through its static self only when that
 * panel exists. onLadderBattle saves the old level state before fn_SetParament_Match overwrites
 * it, then fills rankPara. Rewards are appended to MatchAwards as int arrays whose layout depends
 * on the reward kind, and poetry entries are type, class and num dictionaries that are merged and
 * re-sorted after each change.
 */
namespace KBEngine
{
  using UnityEngine;
  using System;
  using System.Collections.Generic;
  using LitJson;

  public partial class Avatar : GameObject
  {
    /// <summary>
    /// Rebuilds the weekly list in server order. The first entry gets id 1, and that id is the
    /// rank, the WeekRankList_Info key and the value under "id" in WeekRankList_ID. Each unboxing
    /// cast needs the exact boxed type, so dbid must arrive as ulong and state, point and status as
    /// int, or the cast throws.
    /// </summary>
    public void respLadderWeekRankList(List<object> INFO_LIST)
    {
      Debug.Log("收到巅峰排名：" + INFO_LIST.Count + "个");

      WeekRankList_ID.Clear();
      WeekRankList_Info.Clear();

      int id = 0;
      foreach (Dictionary<string, object> ruler in INFO_LIST)
      {
        id += 1;
        MatchListInfo info = new MatchListInfo();

        info.pID = (ulong)ruler["dbid"];
        info.name = ruler["name"].ToString();
        info.state = (int)ruler["state"];
        info.point = (int)ruler["point"];
        info.rank = id;
        info.status = (int)ruler["status"];

        Dictionary<string, int> dict = new Dictionary<string, int>();
        dict.Add("id", id);
        WeekRankList_ID.Add(dict);
        WeekRankList_Info.Add(id, info);
      }

      // Refreshes the panel only if its singleton is set; the stored lists are updated either way.
      MatchListTop_SetParament MaLi_SeTop = MatchListTop_SetParament.self;
      if (MaLi_SeTop)
      {
        MaLi_SeTop.fn_ClearAllItem();
        MaLi_SeTop.fn_CopyItem();
        // The watch button reads the statuses just stored, so it is updated after the list
        // refresh.
        fn_SetMenuWatchButtonShow();
      }
    }

    public void reqLadderMonthRankList()
    {
      Debug.Log("reqLadderMonthRankList");
      baseCall("reqLadderMonthRankList");
    }

    /// <summary>
    /// Does the same rebuild as the weekly handler, but for the month lists and the month panel;
    /// ranks again start at 1 in received order.
    /// </summary>
    public void respLadderMonthRankList(List<object> INFO_LIST)
    {
      Debug.Log("收到巅峰月赛排名：" + INFO_LIST.Count + "个");

      MonthRankList_ID.Clear();
      MonthRankList_Info.Clear();

      int id = 0;
      foreach (Dictionary<string, object> ruler in INFO_LIST)
      {
        id += 1;
        MatchListInfo info = new MatchListInfo();

        info.pID = (ulong)ruler["dbid"];
        info.name = ruler["name"].ToString();
        info.state = (int)ruler["state"];
        info.point = (int)ruler["point"];
        Debug.Log(info.name + "  rank:" + id + "  status:" + ruler["status"] + "  point:" + info.point);
        info.rank = id;
        info.status = (int)ruler["status"];

        Dictionary<string, int> dict = new Dictionary<string, int>();
        dict.Add("id", id);
        MonthRankList_ID.Add(dict);
        MonthRankList_Info.Add(id, info);
      }

      MatchListMonth_SetParament MaLi_SeMo = MatchListMonth_SetParament.self;
      if (MaLi_SeMo)
      {
        MaLi_SeMo.fn_ClearAllItem();
        MaLi_SeMo.fn_CopyItem();
        // This still looks up the small menu's player in the weekly list, not the month list.
        fn_SetMenuWatchButtonShow();
      }
    }

    /// <summary>
    /// Acts only when the small menu is shown. It finds the menu's player among the weekly ranks
    /// and passes that entry's status to the watch button; a player not in the weekly list leaves
    /// the button unchanged.
    /// </summary>
    public void fn_SetMenuWatchButtonShow()
    {
      if (SmallMenu.self.fn_GetMenuShow())
      {
        KeyValuePair<int, MatchListInfo> splayer = Sub_GetTopPlayerInfo_Week(SmallMenu.self.pID);
        if (splayer.Value != null)
        {
          SmallMenu.self.fn_SetWatchBattleShow(splayer.Value.status);
        }
      }
    }

    /// <summary>
    /// Sends the call with no arguments; the string must match the server-side method name.
    /// </summary>
    public void reqLadderRankPos()
    {
      baseCall("reqLadderRankPos");
    }

    /// <summary>
    /// Stores both positions and forwards them together with whatever WeekScore and MoonScore hold
    /// at that moment.
    /// </summary>
    public void respLadderRankPos(int weekRankPos, int monthRankPos)
    {
      WorldRank_Week = weekRankPos;
      WorldRank_Month = monthRankPos;

      if (MatchScript.self)
      {
        MatchScript.self.fn_SetWorldRank(weekRankPos, monthRankPos, WeekScore, MoonScore);
      }
    }

    /// <summary>
    /// Only sends the call; no local list or field changes here.
    /// </summary>
    public void reqAddWeekRankFollowing()
    {
      Debug.Log("reqAddWeekRankFollowing");
      baseCall("reqAddWeekRankFollowing");
    }

    public void reqRemoveWeekRankFollowing()
    {
      Debug.Log("reqRemoveWeekRankFollowing");
      baseCall("reqRemoveWeekRankFollowing");
    }

    /// <summary>
    /// Updates one entry's status in place. The entry's rank equals its dictionary key because both
    /// come from the same counter, so indexing by rank hits the entry the search found. Unknown
    /// uids are ignored.
    /// </summary>
    public void onLadderWeekRankStatusChange(ulong uid, int status)
    {
      Debug.Log("onLadderWeekRankStatusChange:" + uid + "  status:" + status);

      KeyValuePair<int, MatchListInfo> splayer = Sub_GetTopPlayerInfo_Week(uid);
      if (splayer.Value != null)
      {
        WeekRankList_Info[splayer.Value.rank].status = status;

        Debug.Log((object)MatchListTop_SetParament.self);
        if (MatchListTop_SetParament.self)
        {
          MatchListTop_SetParament.self.fn_UpdateItem(splayer.Key);
          fn_SetMenuWatchButtonShow();
        }
      }
    }

    /// <summary>
    /// Searches by player id in order. When nothing matches it returns the default pair, Key 0 and
    /// Value null, which is why callers test Value for null. If an id appears twice, the first
    /// match wins.
    /// </summary>
    private KeyValuePair<int, MatchListInfo> Sub_GetTopPlayerInfo_Week(ulong pId)
    {
      KeyValuePair<int, MatchListInfo> newPair = new KeyValuePair<int, MatchListInfo>();

      foreach (KeyValuePair<int, MatchListInfo> pair in WeekRankList_Info)
      {
        if (pId == pair.Value.pID)
        {
          newPair = pair;
          break;
        }
      }

      return newPair;
    }

    public void reqAddMonthRankFollowing()
    {
      Debug.Log("reqAddMonthRankFollowing");
      baseCall("reqAddMonthRankFollowing");
    }

    public void reqRemoveMonthRankFollowing()
    {
      Debug.Log("reqRemoveMonthRankFollowing");
      baseCall("reqRemoveMonthRankFollowing");
    }

    /// <summary>
    /// Month counterpart of the weekly status update: it edits MonthRankList_Info and refreshes the
    /// row on the month panel.
    /// </summary>
    public void onLadderMonthRankStatusChange(ulong uid, int status)
    {
      Debug.Log("onLadderMonthRankStatusChange:" + uid + "  status:" + status);

      KeyValuePair<int, MatchListInfo> splayer = Sub_GetTopPlayerInfo_Month(uid);
      if (splayer.Value != null)
      {
        MonthRankList_Info[splayer.Value.rank].status = status;

        Debug.Log((object)MatchListMonth_SetParament.self);
        if (MatchListMonth_SetParament.self)
        {
          MatchListMonth_SetParament.self.fn_UpdateItem(splayer.Key);
          fn_SetMenuWatchButtonShow();
        }
      }
    }

    /// <summary>
    /// Same search as the weekly version, over MonthRankList_Info, returning the same default pair
    /// when nothing matches.
    /// </summary>
    private KeyValuePair<int, MatchListInfo> Sub_GetTopPlayerInfo_Month(ulong pId)
    {
      KeyValuePair<int, MatchListInfo> newPair = new KeyValuePair<int, MatchListInfo>();

      foreach (KeyValuePair<int, MatchListInfo> pair in MonthRankList_Info)
      {
        if (pId == pair.Value.pID)
        {
          newPair = pair;
          break;
        }
      }

      return newPair;
    }

    /// <summary>
    /// Fills rankPara and marks it as having data. The three next values default to 0, which is
    /// what a battle without a rank change leaves in them.
    /// </summary>
    private void fn_SetParament_Data(int matchMode, int oldScore, int newScore, int oldMax, int oldLevelRank, int scoreWeek, int scoreMoon,
                                    int comboWin, int rankUpDown = 0, int nextNewScore = 0, int nextNewMax = 0, int nextNewLevelRank = 0)
    {
      Debug.Log("fn_SetRankPara  matchMode:" + matchMode + "  oldScore:" + oldScore + "  newScore:" + newScore + "  oldMax:"
          + oldMax + "  oldLevelRank:" + oldLevelRank + "  rankUpDown:" + rankUpDown);

      rankPara.hasData = true;
      rankPara.matchMode = matchMode;
      rankPara.oldLevelScore = oldScore;
      rankPara.newLevelScore = newScore;
      rankPara.oldMax = oldMax;
      rankPara.comboWin = comboWin;
      rankPara.oldLevelRankID = oldLevelRank;
      rankPara.oldScoreWeek = scoreWeek;
      rankPara.oldScoreMoon = scoreMoon;
      rankPara.rankUpDown = rankUpDown;
      rankPara.nextNewLevelScore = nextNewScore;
      rankPara.nextNewMax = nextNewMax;
      rankPara.nextLevelRankID = nextNewLevelRank;
    }

    /// <summary>
    /// Records the five-win count from before the battle and how much it changed; the star reward
    /// handler resets both to 0.
    /// </summary>
    private void fn_SetParament_Data5Win(int win5Num, int win5Up)
    {
      rankPara.old5Win = win5Num;
      rankPara.win5Up = win5Up;
    }

    /// <summary>
    /// Maps a level rank to a title number. Rank 1 gives 0, and ranks above 16 give rank minus 16
    /// (17 gives 1, 20 gives 4). Ranks 2 to 16 cycle 1, 2, 3: 2 gives 3 % 3 + 1 = 1, 3 gives 2, 4
    /// gives 3, and 5 gives 1 again.
    /// </summary>
    public int fn_GetTitleNum_QY(int levelRankID)
    {
      if (levelRankID == 1)
      {
        return 0;
      }
      else if (levelRankID > 16)
      {
        return levelRankID - 16;
      }
      else
      {
        return (levelRankID + 1) % 3 + 1;
      }
    }

    /// <summary>
    /// Applies a battle result. The mode comes from the RankLevel row for the new id, or is 1 when
    /// the table has no such row. A MatchMode of -1 marks that no level state was stored yet, so
    /// the values are simply stored and no result data is built.
    /// </summary>
    public void onLadderBattle(int id, int score_Base, int score_Week, int score_Moon, int comboWin, int win5Num)
    {
      JsonData mLevel = JSonLoader.self.RankLevel;
      int matchMode = mLevel.Contains(id.ToString()) == true ? int.Parse(mLevel[id.ToString()]["mode"].ToString()) : 1;
      Debug.Log("onLadderBattle --  matchMode:" + matchMode + "  MatchMode:" + MatchMode + "  ID:" + id + "  LevelRankID:" + LevelRankID
          + "  score_base:" + score_Base + "  score_Week:" + score_Week + "  score_Moon:" + score_Moon + "  comboWin:" + comboWin + "  win5Num:" + win5Num);

      if (MatchMode == -1)
      {
        fn_SetParament_Match(matchMode, id, score_Base, score_Week, score_Moon, comboWin, win5Num);
        fn_ResetParament_DF();

      }
      else
      {
        // These reads must happen before fn_SetParament_Match, which overwrites each of these
        // fields with the new values.
        int oldMatchMode = MatchMode;
        int levelRankID_old = LevelRankID;
        int levelScore_old = LevelScore;
        int levelScoreMax_old = LevelScore_Max;
        int win5Num_Old = Win5Num;
        // Positive when the level rank id went up and negative when it went down; old 5 and new 7
        // give +2.
        int rankUpDown = id - LevelRankID;

        // Win5Num still holds the old count at this point, so the change is new minus old; 2
        // before and 3 now gives an increase of 1.
        fn_SetParament_Data5Win(win5Num_Old, win5Num - win5Num_Old);
        fn_SetParament_Match(matchMode, id, score_Base, score_Week, score_Moon, comboWin, win5Num);

        Debug.Log("LevelRank_old:" + levelRankID_old + "  TotalScore:" + WeekScore + "  LevelRankUpDown:" + rankUpDown);

        // Same rank: the old and new scores are passed with the current maximum, which comes from
        // the same table row as before.
        if (rankUpDown == 0)
        {
          fn_SetParament_Data(oldMatchMode, levelScore_old, LevelScore, LevelScore_Max, LevelRankID, WeekScore, MoonScore, ComboWin);
        }
        else
        {
          Debug.Log("Score_old:" + levelScore_old + "  Score_Max_old:" + levelScoreMax_old
              + "  LevelRankID_old:" + levelRankID_old + "  LevelRankID:" + LevelRankID + "  LevelRankUpDown:" + rankUpDown
              + "  LevelScore:" + LevelScore + "  LevelScore_Max:" + LevelScore_Max);

          // Rank changed: the old maximum is passed as the new score, so the old rank's score ends
          // at its cap. The new score, maximum and rank id go into the next fields.
          fn_SetParament_Data(oldMatchMode, levelScore_old, levelScoreMax_old, levelScoreMax_old, levelRankID_old,
                              WeekScore, MoonScore, ComboWin,
                  rankUpDown, LevelScore, LevelScore_Max, LevelRankID);
        }
      }
    }

    /// <summary>
    /// Reads the level's point cap and base copper award from RankLevel. An id missing from the
    /// table falls back to the row keyed by the table's count, but LevelRankID still stores the id
    /// as given.
    /// </summary>
    private void fn_SetParament_Match(int matchMode, int levelRankID, int score_base, int score_Weak, int score_Moon, int comboWin, int win5Num)
    {
      JsonData mLevel = JSonLoader.self.RankLevel;
      int mRankID = mLevel.Contains(levelRankID.ToString()) == true ? levelRankID : mLevel.Count;
      LevelScore_Max = int.Parse(mLevel[mRankID.ToString()]["levelPoint"].ToString());
      CopperAward_Base = int.Parse(mLevel[mRankID.ToString()]["copper"].ToString());

      MatchMode = matchMode;
      LevelRankID = levelRankID;
      LevelScore = score_base;
      WeekScore = score_Weak;
      MoonScore = score_Moon;
      ComboWin = comboWin;
      Win5Num = win5Num;

      Debug.Log("fn_SetParament  matchMode:" + matchMode + "  levelRankID:" + levelRankID + "  score_base:" + score_base
          + "  LevelScore_Max:" + LevelScore_Max + "  WeakScore:" + WeekScore);
    }

    /// <summary>
    /// Queues a copper reward as {2, copper} and lets the award panel check whether to open.
    /// </summary>
    public void onLadderLevelRewards(int copper)
    {
      Debug.Log("收到阶段铜币  " + copper);

      MatchAwards.Add(new int[] { 2, copper });

      if (AwardShow.self)
      {
        AwardShow.self.fn_CheckOpenFrame();
      }
    }

    /// <summary>
    /// Handles end-of-season rewards. Types 2 and 3 go to equipment handling, and type 4 goes to
    /// the poetry inventory with itemID and lastDate passed as poetry type and class. Every entry,
    /// of any type, is also queued in MatchAwards as {ladderMode, num, awardTypeID, itemID,
    /// lastDate, awardLevel}.
    /// </summary>
    public void onLadderFinalRewards(int ladderMode, int awardLevel, List<object> awardList)
    {
      Debug.Log("onLadderFinalRewards  --  " + awardList.Count + "  awardLevel:" + awardLevel);

      foreach (Dictionary<string, System.Object> ruler in awardList)
      {
        var awardTypeID = (int)ruler["awardTypeID"];
        var itemID = (int)ruler["itemID"];
        var lastDate = (int)ruler["lastDate"];
        var num = (int)ruler["num"];

        Debug.Log("收到最终奖励  " + (ladderMode == 0 ? "周赛：" : "月赛：") + "  awardTypeID:" + awardTypeID + "  itemID:" + itemID + "  lastDate:" + lastDate + "  num:" + num);

        if (awardTypeID == 2 || awardTypeID == 3)
        {
          sub_respRecruitEquip(itemID, lastDate, num);
        }
        else if (awardTypeID == 4)
        {
          fn_SetAndAdd_Poetry(itemID, lastDate, num);
        }

        MatchAwards.Add(new int[] { ladderMode, num, awardTypeID, itemID, lastDate, awardLevel });
      }

      // The award panel is checked once, after all entries are queued.
      if (AwardShow.self)
      {
        AwardShow.self.fn_CheckOpenFrame();
      }
    }

    public void reqLadderStarRewards()
    {
      Debug.Log("reqLadderStarRewards");
      baseCall("reqLadderStarRewards");
    }

    /// <summary>
    /// An awardTypeID of 0 means no reward, and then nothing changes, including the five-win count.
    /// Otherwise the reward is queued as {3, num, awardTypeID, itemID, poetryClass}, and the
    /// five-win count is cleared in Win5Num, in rankPara and on the match panel.
    /// </summary>
    public void respLadderStarRewards(int awardTypeID, int itemID, int poetryClass, int num)
    {
      Debug.Log("respLadderStarRewards  awardTypeID:" + awardTypeID + "  itemID:" + itemID + "  poetryClass:" + poetryClass + "  num:" + num);

      if (awardTypeID == 0)
      {
        return;
      }

      MatchAwards.Add(new int[] { 3, num, awardTypeID, itemID, poetryClass });
      Win5Num = 0;

      fn_SetParament_Data5Win(0, 0);

      if (MatchScript.self)
      {
        MatchScript.self.fn_SetWin5Show(0);
      }

      if (AwardShow.self)
      {
        AwardShow.self.fn_CheckOpenFrame();
      }
    }

    /// <summary>
    /// Replaces all records. Clearing both collections and resetting Record_ID restarts the keys at
    /// 1. Because each record is inserted at the front, the last record in the server list ends up
    /// first in RecordList_ID.
    /// </summary>
    public void onInitBattleRecord(List<object> BATTLE_RECORD)
    {
      Debug.Log("onInitBattleRecord:" + BATTLE_RECORD.Count);

      RecordList_ID.Clear();
      RecordList_Info.Clear();
      Record_ID = 0;

      foreach (Dictionary<string, System.Object> ruler in BATTLE_RECORD)
      {
        Sub_ShowBattleRecord(ruler);
      }

      Record_SetParament recor = Record_SetParament.self;
      if (recor)
      {
        recor.Sub_OnEnable();
      }
    }

    /// <summary>
    /// Adds one record at the front without refreshing the record panel. The argument must be a
    /// Dictionary&lt;string, object&gt;, or the cast throws.
    /// </summary>
    public void onAddBattleRecord(System.Object FIXED_DICT)
    {
      Sub_ShowBattleRecord((Dictionary<string, System.Object>)FIXED_DICT);

      Debug.Log("onAddBattleRecord");
    }

    /// <summary>
    /// Keeps at most 30 records. RecordList_ID runs newest first, so when it is full its last
    /// element, the oldest, is removed from both collections before the new one goes in. With ids 1
    /// to 30 stored as [30 … 1], a new record drops id 1 and is inserted at the front as 31.
    /// </summary>
    private void Sub_ShowBattleRecord(Dictionary<string, System.Object> Fixed_Dict)
    {
      int maxNum = 30;
      if (RecordList_ID.Count >= maxNum)
      {
        int key = RecordList_ID[RecordList_ID.Count - 1]["id"];

        RecordList_ID.RemoveAt(RecordList_ID.Count - 1);
        RecordList_Info.Remove(key);
      }

      // Record_ID only increases until onInitBattleRecord resets it, so record keys do not repeat
      // between resets.
      Record_ID++;
      RecordListInfo Rli = new RecordListInfo();
      Rli.battleStatus = (int)Fixed_Dict["battleStatus"];
      // timestamp must arrive boxed as uint, and the other numeric fields as int.
      Rli.timestamp = (uint)Fixed_Dict["timestamp"];
      Rli.win = (int)Fixed_Dict["win"];

      Rli.myName = (string)Fixed_Dict["myName"];
      Rli.myHeroID = (int)Fixed_Dict["myHeroID"];
      Rli.myEquipID = (int)Fixed_Dict["myEquipID"];
      Rli.mySoldier1 = (int)Fixed_Dict["mySoldier1"];
      Rli.mySoldier2 = (int)Fixed_Dict["mySoldier2"];
      Rli.mySoldier3 = (int)Fixed_Dict["mySoldier3"];
      Rli.mySoldier4 = (int)Fixed_Dict["mySoldier4"];
      Rli.mySoldier5 = (int)Fixed_Dict["mySoldier5"];

      Rli.opName = (string)Fixed_Dict["competitorName"];
      Rli.opHeroID = (int)Fixed_Dict["competitorHeroID"];
      Rli.opEquipID = (int)Fixed_Dict["competitorEquipID"];
      Rli.opSoldier1 = (int)Fixed_Dict["competitorSoldier1"];
      Rli.opSoldier2 = (int)Fixed_Dict["competitorSoldier2"];
      Rli.opSoldier3 = (int)Fixed_Dict["competitorSoldier3"];
      Rli.opSoldier4 = (int)Fixed_Dict["competitorSoldier4"];
      Rli.opSoldier5 = (int)Fixed_Dict["competitorSoldier5"];

      Dictionary<string, int> dict = new Dictionary<string, int>();
      dict.Add("id", Record_ID);
      RecordList_ID.Insert(0, dict);
      RecordList_Info.Add(Record_ID, Rli);
    }

    public void reqLadderLastWeekRankList()
    {
      baseCall("reqLadderLastWeekRankList");
    }

    /// <summary>
    /// Uses the same numbering as the live rank lists, but entries get no status, and the watch
    /// button is not touched.
    /// </summary>
    public void respLadderLastWeekRankList(List<object> INFO_LIST)
    {
      Debug.Log("respLadderLastWeekRankList  Count:" + INFO_LIST.Count);

      LastRankList_ID.Clear();
      LastRankList_Info.Clear();

      int id = 0;

      foreach (Dictionary<string, System.Object> ruler in INFO_LIST)
      {
        id += 1;
        MatchListInfo info = new MatchListInfo();

        info.pID = (ulong)ruler["dbid"];
        info.name = ruler["name"].ToString();
        info.state = (int)ruler["state"];
        info.point = (int)ruler["point"];
        info.rank = id;

        Dictionary<string, int> dict = new Dictionary<string, int>();
        dict.Add("id", id);
        LastRankList_ID.Add(dict);
        LastRankList_Info.Add(id, info);
      }

      LastWeekList_SetParament LSW_SP = LastWeekList_SetParament.self;
      if (LSW_SP)
      {
        LSW_SP.fn_ClearAllItem();
        LSW_SP.fn_CopyItem();
      }
    }

    public void reqLadderMonthChampionList()
    {
      Debug.Log("reqLadderMonthChampionList");
      baseCall("reqLadderMonthChampionList");
    }

    /// <summary>
    /// Champion entries also carry a date: the season value is taken as a day count from 1970-01-01
    /// in local time and formatted as yyyy-MM-dd.
    /// </summary>
    public void respLadderMonthChampionList(List<object> INFO_LIST)
    {
      Debug.Log("respLadderMonthChampionList  Count:" + INFO_LIST.Count);

      MonthChampionList_ID.Clear();
      MonthChampionList_Info.Clear();

      int id = 0;
      // A season of 31 gives the date 31 days after this base: 1970-02-01 when the local offset
      // keeps the base on 1 January.
      var baseTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

      foreach (Dictionary<string, System.Object> ruler in INFO_LIST)
      {
        // Logs the runtime type of each field, which shows what the casts below must match.
        foreach (KeyValuePair<string, System.Object> pair in ruler)
        {
          Debug.Log(pair.Key + "  " + pair.Value.GetType());
        }
        id += 1;
        MatchListInfo info = new MatchListInfo()
        {
          pID = (ulong)ruler["dbid"],
          name = ruler["name"].ToString(),
          state = (int)ruler["state"],
          point = (int)ruler["point"],
          times = baseTime.AddDays((int)ruler["season"]).Date.ToString("yyyy-MM-dd"),
          rank = id
        };

        Debug.Log(info.times);

        Dictionary<string, int> dict = new Dictionary<string, int>();
        dict.Add("id", id);
        MonthChampionList_ID.Add(dict);
        MonthChampionList_Info.Add(id, info);
      }

      ChampionList_SetParament CLS_SP = ChampionList_SetParament.self;
      if (CLS_SP)
      {
        CLS_SP.fn_ClearAllItem();
        CLS_SP.fn_CopyItem();
      }
    }

    public void reqLadderRandomRules()
    {
      Debug.Log("reqLadderRandomRules");
      baseCall("reqLadderRandomRules");
    }

    /// <summary>
    /// Builds rule texts from the regulation table and the data tables. isLoadedRules is set first,
    /// so it is true even when nothing gets shown. The hero name comes from the hero table for
    /// HeroR1 1 or 2 and from regulation class 13 for 3; any other value leaves it empty.
    /// </summary>
    public void respLadderRandomRules(int HeroR1, int HeroR2, int SoldierR1, int SoldierR2, int EquipR1, int EquipR2, List<object> SoldiersList)
    {
      isLoadedRules = true;
      Debug.Log("竞技场规则：  HeroR1:" + HeroR1 + "  HeroR2:" + HeroR2 + "  SoldierR1:" + SoldierR1 + "  SoldierR2:" + SoldierR2 + "  EquipR1:" + EquipR1 + "  EquipR2:" + EquipR2);

      string heroRules = fn_GetRulesText(1, HeroR1);
      string heroRulesName = "";
      if (HeroR1 == 1 || HeroR1 == 2)
      {
        heroRulesName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, HeroR2, "heroName").ToString();
      }
      else if (HeroR1 == 3)
      {
        heroRulesName = fn_GetRulesText(13, HeroR2);
      }

      string soldierRules = fn_GetRulesText(2, SoldierR1);
      string soldierRulesName = "";
      string Title = "";
      // Soldier rules 1 and 2 use regulation classes 21 and 22 for both the introduction text and
      // the Title.
      if (SoldierR1 == 1)
      {
        soldierRulesName = fn_GetRulesText(21, SoldierR2);
        Title = fn_GetRulesText(21, SoldierR2, "Title");
      }
      else if (SoldierR1 == 2)
      {
        soldierRulesName = fn_GetRulesText(22, SoldierR2);
        Title = fn_GetRulesText(22, SoldierR2, "Title");
      }
      else if (SoldierR1 == 3)
      {
        // Rule 3 joins the localized short names of the listed soldiers with hyphens, so three
        // soldiers give A-B-C. Each list element must be a boxed int.
        var letterName = "";
        var cnt = 0;
        foreach (int soldierID in SoldiersList)
        {
          cnt += 1;
          string letterTemp = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, soldierID, "simName").ToString();
          var letterBRt = cnt > 1 ? "-" : "";
          letterName += letterBRt + Localization.Get(letterTemp);
        }
        soldierRulesName = letterName;
      }

      string equipRules = fn_GetRulesText(3, EquipR1);
      string equipRulesName = "";
      // Equipment rules 1 to 3 name an item from the equipment table; other values leave the name
      // empty.
      if (EquipR1 == 1 || EquipR1 == 2 || EquipR1 == 3)
      {
        equipRulesName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, EquipR2, "equipName").ToString();
      }

      if (MatchScript.self)
      {
        // Old rule actions are cleared before the time check, so outside both time windows the
        // panel is left with no rule actions at all.
        MatchScript.self.fn_ClearRulerSet();

        int nowHour = UI.inst.fn_GetCorrectNow().Hour;
        if (!MatchScript.self.fn_InTime1(nowHour) && !MatchScript.self.fn_InTime2(nowHour))
        {
          return;
        }

        string ColorStart = Localization.Get("IDS_MATCH_TABLE_ColorStart1");
        string ColorEnd = Localization.Get("IDS_MATCH_TABLE_ColorEnd");

        // Hero and soldier rules exclude each other here: when both are set, only the hero rule is
        // added. The equipment rule is added independently of both.
        if (HeroR1 > 0)
        {
          // The lambdas capture the local strings, so whenever the panel runs them they use the
          // texts built in this call.
          MatchScript.self.AC_RulerSet += () =>
          {
            MatchScript.self.fn_SetHeroRulerText(heroRules, heroRulesName, ColorStart, ColorEnd);
          };
        }
        else if (SoldierR1 > 0)
        {
          MatchScript.self.AC_RulerSet += () =>
          {
            // This passes the soldier strings and the Title from the soldier rule.
            MatchScript.self.fn_SetSoldierRulerText(soldierRules, soldierRulesName, Title, ColorStart, ColorEnd);
          };
        }

        if (EquipR1 > 0)
        {
          MatchScript.self.AC_RulerSet += () =>
          {
            MatchScript.self.fn_SetEquipRulerText(equipRules, equipRulesName, ColorStart, ColorEnd);
          };
        }

        MatchScript.self.fn_RunRulerSet();
      }
    }

    /// <summary>
    /// Scans the regulation array in order, comparing Class and Regulation as strings. The first
    /// match returns its key field, Introduce by default, and no match returns an empty string. For
    /// example, (21, 4, "Title") returns the Title of the first row with Class 21 and Regulation 4.
    /// </summary>
    private string fn_GetRulesText(int rulesClass, int rules1, string key = "Introduce")
    {
      JsonData mRegulation = JSonLoader.self.MatchRegulation;

      for (int i = 0; i < mRegulation.Count; i++)
      {
        JsonData mRe = mRegulation[i];
        if (mRe["Class"].ToString() == rulesClass.ToString() && mRe["Regulation"].ToString() == rules1.ToString())
        {
          return mRe[key].ToString();
        }
      }

      return "";
    }

    /// <summary>
    /// Replaces the whole inventory with a new list, then sorts it.
    /// </summary>
    public void onPoetryInfoList(List<object> POETRY_LIST)
    {
      List_Poetrys = new List<Dictionary<string, int>>();

      foreach (Dictionary<string, System.Object> ruler in POETRY_LIST)
      {
        Dictionary<string, int> dict = new Dictionary<string, int>();
        dict.Add("type", (int)ruler["type"]);
        dict.Add("class", (int)ruler["class"]);
        dict.Add("num", (int)ruler["num"]);

        List_Poetrys.Add(dict);
      }

      fn_SortPoetrysList();
    }

    /// <summary>
    /// Orders by type, then by class. int.CompareTo gives -1, 0 or 1, and doubling the type result
    /// makes it outweigh the class result. Type 1 against 2 with class 5 against 3 gives -2 + 1 =
    /// -1, still in type order; equal types give just the class result.
    /// </summary>
    private void fn_SortPoetrysList()
    {
      List_Poetrys.Sort((Dictionary<string, int> dict1, Dictionary<string, int> dict2) =>
      {
        return dict1["type"].CompareTo(dict2["type"]) * 2 + dict1["class"].CompareTo(dict2["class"]);
      });
    }

    /// <summary>
    /// Returns the stored dictionary itself, so callers that change num change the inventory. Null
    /// means no entry has that type and class.
    /// </summary>
    public Dictionary<string, int> fn_FindPoetryItem(int poetryType, int poetryClass)
    {
      foreach (Dictionary<string, int> dict in List_Poetrys)
      {
        if (dict["type"] == poetryType && dict["class"] == poetryClass)
        {
          return dict;
        }
      }
      return null;
    }

    /// <summary>
    /// Sends the three values as call arguments; the inventory is not changed here.
    /// </summary>
    public void reqPoetryCombine(int poetryType, int poetryClass, int poetryNum)
    {
      Debug.Log("reqPoetryCombine  poetryType:" + poetryType + "  poetryClass:" + poetryClass + "  poetryNum:" + poetryNum);
      baseCall("reqPoetryCombine", poetryType, poetryClass, poetryNum);
    }

    /// <summary>
    /// Only error code 0 changes the inventory, adding poetryNum for the given type and class.
    /// Codes 1 and 2 are only logged, and other codes do nothing.
    /// </summary>
    public void respPoetryCombine(int poetryType, int poetryClass, int poetryNum, int errorCode)
    {
      Debug.Log("respPoetryCombine  poetryType::" + poetryType + "  poetryClass:" + poetryClass + "  poetryNum:" + poetryNum + "  error:" + errorCode);

      if (errorCode == 0)
      {
        fn_SetAndAdd_Poetry(poetryType, poetryClass, poetryNum);
      }
      else if (errorCode == 1)
      {
        Debug.Log("参数错误");
      }
      else if (errorCode == 2)
      {
        Debug.Log("诗集数量不足");
      }
    }

    /// <summary>
    /// Merges the amount and re-sorts. Then it tells the poetry panel to add a row only when a new
    /// entry was created, and refreshes both that panel and StayHero_SetParament under the same
    /// panel check.
    /// </summary>
    public void fn_SetAndAdd_Poetry(int poetryType, int poetryClass, int poetryNum)
    {
      bool bNew = fn_SetPoetryItem(poetryType, poetryClass, poetryNum);
      fn_SortPoetrysList();

      if (Poetrys_SetParament.self)
      {
        if (bNew)
        {
          Poetrys_SetParament.self.fn_AddItem();
        }

        Poetrys_SetParament.self.fn_RefurbishItems();
        StayHero_SetParament.self.fn_RefurbishItems();
      }
    }

    public void reqPoetryTranslate(int poetryOrgType, int poetryNewType, int poetryClass, int poetryNum)
    {
      Debug.Log("reqPoetryTranslate  poetryOrgType:" + poetryOrgType + "  poetryNewType:" + poetryNewType + "  poetryClass:" + poetryClass + "  poetryNum:" + poetryNum);
      baseCall("reqPoetryTranslate", poetryOrgType, poetryNewType, poetryClass, poetryNum);
    }

    /// <summary>
    /// Same handling as the combine response: on success, the type, class and amount the server
    /// returns are added.
    /// </summary>
    public void respPoetryTranslate(int poetryType, int poetryClass, int poetryNum, int errorCode)
    {
      Debug.Log("respPoetryTranslate  poetryType:" + poetryType + "  poetryClass:" + poetryClass + "  poetryNum:" + poetryNum + "  error:" + errorCode);

      if (errorCode == 0)
      {
        fn_SetAndAdd_Poetry(poetryType, poetryClass, poetryNum);
      }
      else if (errorCode == 1)
      {
        Debug.Log("参数错误");
      }
      else if (errorCode == 2)
      {
        Debug.Log("诗集数量不足");
      }
    }

    /// <summary>
    /// Adds poetryNum to an existing entry with this type and class, or appends a new entry, and
    /// returns true only in the second case. The list is not re-sorted here, so callers sort
    /// afterwards.
    /// </summary>
    public bool fn_SetPoetryItem(int poetryType, int poetryClass, int poetryNum)
    {
      bool bNew = true;
      Dictionary<string, int> dictPoe_Find = fn_FindPoetryItem(poetryType, poetryClass);
      if (dictPoe_Find != null)
      {
        dictPoe_Find["num"] += poetryNum;
        bNew = false;
        Debug.Log("更改 " + poetryType + " 系诗集数量：" + poetryNum);
      }
      else
      {
        Dictionary<string, int> dict = new Dictionary<string, int>();
        dict.Add("type", poetryType);
        dict.Add("class", poetryClass);
        dict.Add("num", poetryNum);
        List_Poetrys.Add(dict);
        Debug.Log("增加 " + poetryType + " 系诗集：" + poetryClass + "  num:" + poetryNum);
      }

      return bNew;
    }

    /// <summary>
    /// Subtracts from an existing entry. At zero or below, the entry is removed and the panel is
    /// told to drop a row; otherwise the panel refreshes. Removing an entry keeps the list sorted,
    /// so no sort follows. Unknown type and class pairs are ignored.
    /// </summary>
    public void onPoetryRemove(int poetryType, int poetryClass, int removeNum)
    {
      Debug.Log("onPoetryRemove:" + poetryType + "  " + poetryClass + "  " + removeNum);

      Dictionary<string, int> dictPoe_Find = fn_FindPoetryItem(poetryType, poetryClass);
      if (dictPoe_Find != null)
      {
        dictPoe_Find["num"] -= removeNum;
        if (dictPoe_Find["num"] <= 0)
        {
          List_Poetrys.Remove(dictPoe_Find);

          if (Poetrys_SetParament.self)
          {
            Poetrys_SetParament.self.fn_CheckRemoveOneItem();
          }
        }
        else if (Poetrys_SetParament.self)
        {
          Poetrys_SetParament.self.fn_RefurbishItems();
        }
      }
    }

    /// <summary>
    /// Items the server grants go through the same merge, sort and panel update as combine results.
    /// </summary>
    public void onPoetryAdd(int type, int level, int count)
    {
      Debug.Log("onPoetryAdd  type:" + type + "  level:" + level + "  count:" + count);

      fn_SetAndAdd_Poetry(type, level, count);
    }

    /// <summary>
    /// Stores the map parameters in fixed slots 0 to 6 of MapParamArray, which therefore needs at
    /// least seven elements, and starts MapList as a new empty list. GodType is 0 when not sent.
    /// </summary>
    public void onSendIllusoryTemplate(int MapType, int Battles, int Boxs, int Mystery, int Inn, int HotSpring, int GodType = 0)
    {
      Debug.Log("#收到创建地图参数！  MapType:" + MapType + "  Battles:" + Battles + "  Boxs:" + Boxs +
          "  Mystery:" + Mystery + "  Inn:" + Inn + "  HotSpring:" + HotSpring + "  GodType:" + GodType);

      MapParamArray[0] = MapType;
      MapParamArray[1] = Battles;
      MapParamArray[2] = Boxs;
      MapParamArray[3] = Mystery;
      MapParamArray[4] = Inn;
      MapParamArray[5] = HotSpring;
      MapParamArray[6] = GodType;

      MapList = new List<object>();
    }
  }
}
