using KBEngine;
using Xunit;

namespace Game.Tests
{
    // The court (salaries and rewards), quests and the main quest line, poetry, rankings, battle
    // records, the encyclopedia and the betting prototype.
    public class CourtQuestTests
    {
        const string Court = "Main Camera/C_Court";
        const string CourtSign = "Main Camera/A_MainCity/ButtonArray[0]";
        const string Salaries = "Main Camera/ZhengWu_Black/Frame_LingShang/List_LingShang";
        const string Quests = "Main Camera/ZhengWu_Black/Frame_ZhengWu/List_ZhengWu/List_Quests";
        const string Poetry = "Main Camera/Panel_PoetrysScroll";
        const string Match = "Main Camera/J_Match";
        const string RecordPanel = "Main Camera/BT_BattleList";
        const string Records = RecordPanel + "/List_Record";
        const string Guide = "Main Camera/E_Guide";
        const string Notices = "World/DnyamicInfoManager";

        // Opens the court from the main city's road sign (the main city's button), then one of its
        // frames by the court's buttons: LingShang (rewards), ZhengWu (quests) or Mail.
        static void OpenCourt(string frame)
        {
            Client.Run("click Main Camera/A_MainCity/ButtonArray[0]", "wait 2", "click " + Court + "/Button_" + frame);
        }

        // J21: the state salary shows in the court's reward frame; its row's button claims it, and the
        // server's answer takes the row and the badge away and shows a notice.
        [Fact]
        public void J21_Court_ClaimsTheStateSalary()
        {
            Scenes.Login("tester");
            Client.Run("server set currSalary 300");
            Assert.Contains("Icon_CourtCorn", Commands.Show(CourtSign)); // the badge on the city's court sign
            OpenCourt("LingShang");
            Assert.Contains("x300", Commands.Show(Salaries));
            Assert.Contains("Icon_ButCorn_LS", Commands.Show(Court));

            Client.Run("click " + Salaries + "/Child1/Ref_ItemCell_0/Button_LingQu");
            Assert.Equal(1, Client.Count("reqReceiveStateSalary"));
            Client.Run("server call respReceiveStateSalary [0]");

            Assert.Null(Commands.Find(Salaries + "/Child1/Ref_ItemCell_0"));
            Assert.DoesNotContain("Icon_ButCorn_LS", Commands.Show(Court));
            Assert.DoesNotContain("Icon_CourtCorn", Commands.Show(CourtSign));
            Assert.Contains("300", Commands.Show(Notices));
        }

        // J21: each reward row shows its own award and claims it with its own request; the main quest
        // row (quest 1 reached its limit of 1) shows the quest's copper award from the table.
        [Theory]
        [InlineData("set noviceSalary 50", "x50", "reqReceiveNoviceSalary")]
        [InlineData("set mainQuestRate \"1:uint\"", "x500", "reqGetMainQuestReward")]
        public void J21_Court_EachRewardRowClaimsItsOwnReward(string server, string shown, string request)
        {
            Scenes.Login("tester");
            Client.Run("server " + server);
            OpenCourt("LingShang");
            Assert.Contains(shown, Commands.Show(Salaries));

            Client.Run("click " + Salaries + "/Child1/Ref_ItemCell_0/Button_LingQu");
            Assert.Equal(1, Client.Count(request));
        }

        // J21: a main quest whose award is poetry adds that poetry when the reward is granted, and the
        // court's frames close.
        [Fact]
        public void J21_Court_MainQuestPoetryRewardAddsThePoetry()
        {
            Scenes.Login("tester");
            Client.Run("server set mainQuestID \"4:uint\"", "server set mainQuestRate \"1:uint\"");
            OpenCourt("LingShang");
            Client.Run("server call respGetMainQuestReward [\"4:uint\", 0]");

            Assert.Null(Commands.Find(Salaries + "/Child1/Ref_ItemCell_0"));
            Assert.Equal("", Commands.Show("Main Camera/ZhengWu_Black"));
            Assert.Contains("Text_Num: 4", Commands.Show(Poetry));
        }

        // J22: daily quests list their progress; a finished one's button claims it, an unfinished one's
        // is off, and the award reply removes the quest and shows a notice.
        [Fact]
        public void J22_Quests_ClaimsAFinishedDailyQuest()
        {
            Scenes.Login("tester");
            Client.Run("server call onUpdateQuestInfo [[{\"questID\": 1, \"questSchedule\": 1}, {\"questID\": 2, \"questSchedule\": 0}]]");
            OpenCourt("ZhengWu");
            Assert.Contains("Icon_ButCorn_ZW", Commands.Show(Court));
            Assert.Contains("Text_Max: 2", Commands.Show(Quests));

            Client.Run("click " + Quests + "/Child1/Ref_ItemCell_1/Button_LingQu");
            Assert.Equal(0, Client.Count("reqGetQuestAwards"));
            Client.Run("click " + Quests + "/Child1/Ref_ItemCell_0/Button_LingQu");
            Assert.True(Client.SentWith("reqGetQuestAwards", 1));
            Client.Run("server call respGetQuestAwards [1, 0, 200, 0]");

            Assert.Null(Commands.Find(Quests + "/Child1/Ref_ItemCell_1"));
            Assert.Contains("200", Commands.Show(Notices));
            Assert.DoesNotContain("Icon_ButCorn_ZW", Commands.Show(Court));
        }

        // J22: an award the server refuses (quest not finished) keeps the quest; progress on it updates
        // its row and shows the quest tip.
        [Fact]
        public void J22_Quests_RefusedAwardKeepsTheQuestAndProgressUpdatesIt()
        {
            Scenes.Login("tester");
            Client.Run("server call onUpdateQuestInfo [[{\"questID\": 2, \"questSchedule\": 0}]]");
            OpenCourt("ZhengWu");
            Client.Run("server call respGetQuestAwards [2, 0, 10, 2]");
            Assert.NotNull(Commands.Find(Quests + "/Child1/Ref_ItemCell_0"));

            Client.Run("server call onUpdateQuestInfo [[{\"questID\": 2, \"questSchedule\": 2}]]");
            Assert.Contains("Text_CurNum: 2", Commands.Show(Quests));
            Client.Run("click " + Quests + "/Child1/Ref_ItemCell_0/Button_LingQu");
            Assert.True(Client.SentWith("reqGetQuestAwards", 2));
            Client.Run("wait 1.7");
            string tip = Commands.Show("World/LevelUpQuestTips/Panel_QuestUpdate");
            Assert.Contains("Text_CurNum: 2", tip);
            Assert.Contains("Text_Max: 2", tip);
        }

        // J22: the main quest line: the new quest's talk shows at login and a tap leads to its card,
        // which a tap closes; the label counts the quest's progress.
        [Fact]
        public void J22_MainQuest_TheTalkLeadsToTheCard_TheLabelCountsProgress()
        {
            Scenes.Login("tester");
            Assert.Contains("Text_Content: " + Localization.Get("IDS_MAINQUESTTABLE_Talk1"), Commands.Show("Canvas/MainQuest/Black_MiYue"));
            Client.Run("click Canvas/MainQuest/Black_MiYue");
            Assert.Contains("Text_Title: " + Localization.Get("IDS_MAINQUESTTABLE_Title1"), Commands.Show("Canvas/MainQuest/Black_MainQuest"));
            Client.Run("click Canvas/MainQuest/Black_MainQuest");
            Assert.Equal("", Commands.Show("Canvas/MainQuest/Black_MainQuest"));

            Assert.Contains("(0/1)", Commands.Show("Canvas/MainQuest/Rect_Lab"));
            Client.Run("server set mainQuestRate \"1:uint\"");
            Assert.Contains("(1/1)", Commands.Show("Canvas/MainQuest/Rect_Lab"));
        }

        // J22: at login, activity quests count only inside their time window (June 2020 in the table),
        // judged by the server's time; the activity panel shows the first one's progress.
        [Theory]
        [InlineData(1591500000, true)]
        [InlineData(1700000000, false)]
        public void J22_Quests_ActivityQuestsCountOnlyInTheirWindow(long serverTime, bool shown)
        {
            Scenes.Login("tester");
            Client.Run("server call onTimeInfo [" + serverTime + ", 8]");
            Client.Run("server call onUpdateActivityQuest [[{\"questID\": 1, \"questSchedule\": 1}]]");

            Assert.Equal(shown, Commands.Show("Canvas/Panel_Activity").Contains("Text_Schedule: 1/3"));
        }

        // J22: a new day's login with daily quests opens the quest frame over the main city; its close
        // opens the activity queued behind it.
        [Fact]
        public void J22_Quests_ANewDaysDailyQuestsShowInTheCityThenTheActivity()
        {
            LoginTests.LoginWith("[\"onUpdateActivityQuest\", []]", "[\"onTimeInfo\", 1593000000, 8], " // 2020-06-24
                + "[\"onUpdateQuestInfo\", [{\"questID\": 1, \"questSchedule\": 0}]], [\"onUpdateActivityQuest\", [{\"questID\": 1, \"questSchedule\": 1}]]");
            UnityEngine.GameObject frames = Commands.Find("Main Camera/ZhengWu_Black/Frame_ZhengWu");
            Assert.True(frames != null && frames.activeInHierarchy);
            Assert.False(Commands.Find("Canvas/Panel_Activity/Panel_Activity").activeSelf);

            Client.Run("click Main Camera/ZhengWu_Black/Button_Close");
            Assert.Equal("", Commands.Show("Main Camera/ZhengWu_Black"));
            Assert.Contains("Text_Schedule: 1/3", Commands.Show("Canvas/Panel_Activity"));
        }

        // J22: a quest award of poetry adds one poetry of the type the server chose.
        [Fact]
        public void J22_Quests_PoetryAwardAddsThePoetryTheServerChose()
        {
            Scenes.Login("tester");
            Client.Run("server call onUpdateQuestInfo [[{\"questID\": 4, \"questSchedule\": 1}]]");
            Client.Run("server call respGetQuestAwards [4, 3, 1, 0]");

            Assert.Contains("墨家诗词·上", Commands.Show(Poetry));
        }

        // J23: combining five upper poems into one middle poem: the row's button opens the frame,
        // which offers as many as the poems allow; its confirm asks the server, whose changes show,
        // a removal that leaves some poems too.
        [Fact]
        public void J23_Poetry_CombinesPoems()
        {
            Scenes.Login("tester");
            Client.Run("server call onPoetryAdd [1, 1, 10]");
            Client.Run("click " + Poetry + "/List_Poetrys/Child1/Ref_ItemCell_0/ButtonCombine");
            string frame = Commands.Show(Poetry + "/Frame_PoetryCombine");
            Assert.Contains(": 12", frame);
            Assert.Contains("Text_MaxNum: 2", frame);
            Assert.Contains("Text_Introduce: 合成诗词", frame);

            Client.Run("input " + Poetry + "/Frame_PoetryCombine/slider 5");
            Assert.Contains("InputText: 2", Commands.Show(Poetry + "/Frame_PoetryCombine"));
            Client.Run("click " + Poetry + "/Frame_PoetryCombine/Button_Ok");
            Assert.True(Client.SentWith("reqPoetryCombine", 1, 2, 2));
            Assert.Equal("", Commands.Show(Poetry + "/Frame_PoetryCombine"));

            Client.Run("server call onPoetryRemove [1, 1, 10]", "server call respPoetryCombine [1, 2, 2, 0]");
            Assert.Contains("兵家诗词·中", Commands.Show(Poetry + "/List_Poetrys"));
            Client.Run("server call onPoetryRemove [1, 2, 1]"); // a stack that stays shows its new count
            Assert.Contains("Text_Num: 1", Commands.Show(Poetry + "/List_Poetrys/Child1/Ref_ItemCell_1"));
        }

        // J23: a poem's row says which hero type's poem it is.
        [Fact]
        public void J23_Poetry_ARowNamesItsHeroType()
        {
            Scenes.Login("tester");
            Assert.Contains("Text_Introduce: 兵家上阕诗词", Commands.Show(Poetry + "/List_Poetrys"));
        }

        // J23: translating poems: the frame's list offers the other types, and its confirm sends the
        // chosen one.
        [Fact]
        public void J23_Poetry_TranslatesPoemsToTheChosenType()
        {
            Scenes.Login("tester");
            string frame = Poetry + "/Frame_PoetryTrans/";
            Client.Run("click " + Poetry + "/List_Poetrys/Child1/Ref_ItemCell_0/ButtonTrans");
            Assert.Contains("Text_MaxNum: 1", Commands.Show(Poetry + "/Frame_PoetryTrans"));
            Client.Run("click " + frame + "Button_DownList", "click " + frame + "TransItem_Scroll/Child2", "click " + frame + "Button_Ok");

            Assert.True(Client.SentWith("reqPoetryTranslate", 1, 3, 1, 1));
        }

        // J26: the week ranking shows what the server sends; the month tab asks for the month list; the
        // full five-win box asks for its reward, which shows in the award frame until it is closed; the
        // reward table opens and closes on its buttons.
        [Fact]
        public void J26_Rankings_ShowTheListsAndTheStarReward()
        {
            Scenes.Login("tester");
            Client.Run("server call onLadderBattle [17, 50, 1200, 2400, 1, 5]");
            Client.Run("click Main Camera/A_MainCity/ButtonArray[3]", "wait 2");
            Client.Run("server call respLadderWeekRankList [[{\"dbid\": \"5:ulong\", \"name\": \"Top\", \"state\": 1, \"point\": 900, \"status\": 0}]]");
            string week = Commands.Show(Match + "/Panel_QY/List_DF");
            Assert.Contains("Top", week);
            Assert.Contains("900", week);

            Client.Run("click " + Match + "/Panel_QY/Lab_HY");
            Assert.Equal(1, Client.Count("reqLadderMonthRankList"));
            Assert.Equal("", Commands.Show(Match + "/Panel_QY/List_DF"));

            Client.Run("click " + Match + "/Panel_QY/Parent_5WinBox/5WinAwardBox/Button_5WinAwardBox");
            Assert.Equal(1, Client.Count("reqLadderStarRewards"));
            Client.Run("server call respLadderStarRewards [1, 0, 0, 50]");
            Assert.Contains("X 50", Commands.Show("Canvas/AwardShow"));
            Client.Run("click Canvas/AwardShow/Black_MatchAward_Item/Frame/Button_Ok");
            Assert.DoesNotContain("X 50", Commands.Show("Canvas/AwardShow"));

            Client.Run("click " + Match + "/Button_AwardTable"); // the rank rewards of both modes
            Assert.Contains("Text_Copper: 100", Commands.Show(Match + "/AwardTable/Black_AwardTable/Frame_QunYing"));
            Assert.Contains("Text_Rank: 1", Commands.Show(Match + "/AwardTable/Black_AwardTable/Frame_DianFeng"));
            Client.Run("click " + Match + "/AwardTable/Black_AwardTable/Button_Close");
            Assert.Empty(Commands.Show(Match + "/AwardTable/Black_AwardTable"));
        }

        // J26: the hall of fame: last week's ranking and the month champions (with the day their season
        // ended) show on the record panel's tabs.
        [Fact]
        public void J26_Rankings_HallOfFameShowsLastWeekAndTheChampions()
        {
            Scenes.Login("tester");
            Client.Run("server call respLadderLastWeekRankList [[{\"dbid\": \"7:ulong\", \"name\": \"Best\", \"state\": 2, \"point\": 800}]]");
            Client.Run("server call respLadderMonthChampionList [[{\"dbid\": \"8:ulong\", \"name\": \"King\", \"state\": 3, \"point\": 1200, \"season\": 1}]]");

            Client.Run("click " + RecordPanel + "/Label_LastWeek");
            string lastWeek = Commands.Show(RecordPanel + "/List_Scrooll_LastWeek");
            Assert.Contains("Best", lastWeek);
            Assert.Contains("800", lastWeek);
            Assert.Equal("", Commands.Show(Records));

            Client.Run("click " + RecordPanel + "/Label_Champion");
            string champions = Commands.Show(RecordPanel + "/List_Scrooll_Champion");
            Assert.Contains("King", champions);
            Assert.Contains("1970-01-02", champions);
        }

        // J26: the world rank shows in full up to 200 (week) or 500 (month), above that rounded down to
        // its first digit with a "+", and at most 50000.
        [Theory]
        [InlineData(150, 20, "150", "20")]
        [InlineData(250, 501, "200+", "500+")]
        [InlineData(60000, 3456, "50000+", "3000+")]
        public void J26_Rankings_WorldRankIsRoundedAboveTheCutOff(int week, int month, string weekShown, string monthShown)
        {
            Scenes.Login("tester");
            Client.Run("server call respLadderRankPos [" + week + ", " + month + "]");

            Assert.Equal("Text_WorldRank_Week: " + weekShown + "\n", Commands.Show(Match + "/Panel_QY/Text_WorldRank_Week").TrimStart());
            Assert.Equal("Text_WorldRank_Moon: " + monthShown + "\n", Commands.Show(Match + "/Panel_QY/Text_WorldRank_Moon").TrimStart());
        }

        static string Record(string name, long secondsAgo, int win)
        {
            return "{\"battleStatus\": 1, \"timestamp\": \"" + (LocalTime.GetLongTime() - secondsAgo) + ":uint\", \"win\": " + win
                + ", \"myName\": \"tester\", \"myHeroID\": 1, \"myEquipID\": 1, \"mySoldier1\": 1, \"mySoldier2\": 2, \"mySoldier3\": 0, \"mySoldier4\": 0, \"mySoldier5\": 0"
                + ", \"competitorName\": \"" + name + "\", \"competitorHeroID\": 2, \"competitorEquipID\": 0, \"competitorSoldier1\": 1, \"competitorSoldier2\": 0"
                + ", \"competitorSoldier3\": 0, \"competitorSoldier4\": 0, \"competitorSoldier5\": 0}";
        }

        // the record panel's tabs: away and back to the records, which draws them again
        static void ReopenRecords()
        {
            Client.Run("click " + RecordPanel + "/Label_LastWeek", "click " + RecordPanel + "/Label_Record");
        }

        // J27: a battle the server records shows, with both sides and how long ago, when the record
        // tab shows again.
        [Fact]
        public void J27_Records_ShowABattle()
        {
            Scenes.Login("tester");
            Client.Run("server call onAddBattleRecord [" + Record("Rival", 600, 1) + "]");
            ReopenRecords();

            string shown = Commands.Show(Records);
            Assert.Contains("Text: " + Localization.Get("IDS_MATCH_LabDF"), shown);
            Assert.Contains("Text_Name: tester", shown);
            Assert.Contains("Text_Name: Rival", shown);
            Assert.Contains("Text_HeroName: " + Localization.Get("IDS_HEROTABLE_Name2"), shown);
            Assert.Contains("Text_Time: 10", shown);
        }

        // J27: the list keeps the 30 newest records, newest first.
        [Fact]
        public void J27_Records_KeepTheThirtyNewest()
        {
            Scenes.Login("tester");
            for (int i = 1; i <= 31; i++)
                Client.Run("server call onAddBattleRecord [" + Record("Rival" + i, 600, 0) + "]");
            ReopenRecords();

            Assert.Contains("Text_Name: Rival31", Commands.Show(Records + "/Child1/Ref_ItemCell_0"));
            Client.Run("scroll " + Records + " 3000"); // dragged to the end
            Assert.Contains("Text_Name: Rival2", Commands.Show(Records + "/Child1"));
            Assert.DoesNotContain("Text_Name: Rival1\n", Commands.Show(Records + "/Child1"));
        }

        // J27: how long ago a battle was: minutes, hours past 60 minutes, days past 24 hours.
        [Theory]
        [InlineData(30 * 60, "IDS_TIME_LastSecond", 30)]
        [InlineData(24 * 3600, "IDS_TIME_LastHour", 24)]
        [InlineData(50 * 3600, "IDS_TIME_LastDay", 2)]
        public void J27_Records_ShowHowLongAgo(long secondsAgo, string key, int value)
        {
            Scenes.Login("tester");
            Client.Run("server call onAddBattleRecord [" + Record("Rival", secondsAgo, 1) + "]");
            ReopenRecords();

            Assert.Contains("Text_Time: " + Localization.Get(key).Replace("xxx", value.ToString()), Commands.Show(Records));
        }

        // J34: the encyclopedia counts and describes the heroes the player has; its treasure tab lists
        // the treasures; a hero the player has opens its details.
        [Fact]
        public void J34_Guide_ShowsHeroesAndTreasures_AnOwnedHeroOpensItsDetails()
        {
            Scenes.Login("tester");
            Client.Run("click Main Camera/A_MainCity/Button_Guide", "wait 1.5");
            string heroes = Commands.Show(Guide + "/ScroollArray[0]");
            Assert.Contains("Text_Name: " + Localization.Get("IDS_HEROTABLE_Name1"), heroes);
            Assert.Contains(" 3/70", heroes); // every hero a player can own, the last (70) too

            Client.Run("click " + Guide + "/LableArray[1]", "wait 1");
            Assert.Contains(Localization.Get("IDS_EQUIPTABLE_Name1"), Commands.Show(Guide + "/ScroollArray[1]"));
            Client.Run("click " + Guide + "/LableArray[2]", "wait 1.5"); // the strategies found, from the first showing on
            Assert.Contains("Text_Num: " + Localization.Get("IDS_BOOKTABLE_HaveIntroduce") + " 0/10", Commands.Show(Guide + "/ScroollArray[2]"));
            Client.Run("click " + Guide + "/LableArray[0]", "wait 1");

            Client.Run("click " + Guide + "/ScroollArray[0]/Content/Ref_ItemCell_1", "wait 0.5");
            Assert.Contains("Text_Name: " + Localization.Get("IDS_HEROTABLE_Name2"), Commands.Show("Main Camera/K_HeroData"));
        }

        // J34: a hero the player lacks shows as unknown, without its description.
        [Fact]
        public void J34_Guide_AHeroThePlayerLacksIsUnknown()
        {
            Scenes.Login("tester");
            Client.Run("click Main Camera/A_MainCity/Button_Guide", "wait 1.5");
            string unknown = Commands.Show(Guide + "/ScroollArray[0]/Content/Ref_ItemCell_3"); // the fourth hero
            Assert.Contains("Text_Num: 004", unknown);
            Assert.Contains("Text_Title: " + Localization.Get("IDS_BOOKTABLE_Unknown"), unknown);
            Assert.DoesNotContain("Text_Introduce", unknown);
            Client.Run("scroll " + Guide + "/ScroollArray[0] 6900");
            Assert.Contains("Text_Num: 070", Commands.Show(Guide + "/ScroollArray[0]"));
        }

        // J35: the betting screen, opened from its road sign, lists the city battles of its table with
        // the gain of today's bet (the bet plus 0.8 of it scaled by the losers over the winners, only a
        // fifth counting above five times the bet, at most ten times); a row's attack button opens the
        // bet window on the two states with the room left under the limit of 200; nothing is sent.
        [Fact]
        public void J35_Betting_ListsTheCityBattles_ABetButtonOpensTheWindowWithTheRoomLeft()
        {
            Scenes.Login("tester");
            int sent = GameServer.Received.Count;
            const string Bets = "Main Camera/P_KeXiangJu/List_Bets";
            Client.Run("click Main Camera/A_MainCity/ButtonArray[4]", "wait 2");
            Assert.Contains("Child5: 70", Commands.Show(Bets + "/Content/Ref_ItemCell_0/Child3"));
            Assert.Contains("Child5: 56", Commands.Show(Bets + "/Content/Ref_ItemCell_1/Child3"));
            Assert.Contains("Child5: 100", Commands.Show(Bets + "/Content/Ref_ItemCell_2/Child3"));

            Client.Run("click " + Bets + "/Content/Ref_ItemCell_0/Child5");
            string window = Commands.Show(Bets + "/BetWindow");
            Assert.Contains("Text_Country1: 秦国", window);
            Assert.Contains("Text_City: 邯郸", window);
            Assert.Contains("Text_MaxNum: 150", window);
            Client.Run("click " + Bets + "/BetWindow/Button_Sub"); // steps of 10
            Assert.Contains("InputText: 140", Commands.Show(Bets + "/BetWindow"));
            Assert.Equal(sent, GameServer.Received.Count);
        }

        // J35: the encounter screen lists its own and enemy towns, the contend screen its court, each
        // from its table and under its title, as the screen opens; the court's donation picker steps
        // the amount.
        [Fact]
        public void J35_Prototypes_ListTheirTablesAndStepTheDonation()
        {
            Scenes.Login("tester");
            Client.Run("click Main Camera/A_MainCity/Button_Encounter", "wait 1.5");
            Assert.Contains("临淄", Commands.Show("Main Camera/H_Encounter/List_EncSelf"));
            Assert.Contains("邯郸", Commands.Show("Main Camera/H_Encounter/List_EncOpp"));
            Assert.Contains("遭遇", Commands.Show("Main Camera/IF_Parent/IF_UINameInfo"));
            Client.Run("call UI_ShowMode fn_QuickEnterScene I_Contend", "wait 1.5"); // no button of the city enters it
            Assert.Contains("Bob", Commands.Show("Main Camera/I_Contend/List_Court"));
            Assert.Contains("争城", Commands.Show("Main Camera/IF_Parent/IF_UINameInfo"));

            Client.Run("click Main Camera/BT_GoBack", "wait 1.5", "click Main Camera/A_MainCity/ButtonArray[0]", "wait 2", "click " + Court + "/C3_ShanCai/Button_AddMoney");
            Assert.Contains("Text_CurMoney: 200", Commands.Show(Court + "/C3_ShanCai"));
            Assert.Contains("Text_MaxCount: 20", Commands.Show(Court + "/C3_ShanCai"));
            Client.Run("input " + Court + "/C3_ShanCai/Slider_Money 1000");
            Assert.Contains("Text_MaxCount: 100", Commands.Show(Court + "/C3_ShanCai"));
            Client.Run("click " + Court + "/C3_ShanCai/Button_DecMoney");
            Assert.Contains("Text_CurMoney: 900", Commands.Show(Court + "/C3_ShanCai"));
        }
    }
}
