using System.Linq;
using KBEngine;
using UnityEngine;
using GameObject = UnityEngine.GameObject;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The court (salaries and rewards), quests, poetry, rankings, battle records and the encyclopedia.
    public class CourtQuestTests
    {
        const string Court = "Main Camera/C_Court";
        const string Salaries = Court + "/ZhengWu_Black/Frame_LingShang/List_LingShang";
        const string Quests = Court + "/ZhengWu_Black/Frame_ZhengWu/List_ZhengWu/List_Quests";
        const string Poetry = "Main Camera/Panel_PoetrysScroll";
        const string Notices = "World/DnyamicInfoManager";

        int exceptions;

        void Login()
        {
            Scenes.Login("tester");
            exceptions = UnityEngine.Debug.ExceptionCount;
        }

        static GameServer.Request Last(string method)
        {
            return GameServer.Received.LastOrDefault(r => r.Method == method);
        }

        // the row of a list that shows entry i, as the player sees it
        static GameObject Row(string list, int i)
        {
            return Commands.Find(list).GetComponent<CopyItem.Root_SetParament>().fn_GetItemRect(i).gameObject;
        }

        static int Rows(string list)
        {
            return Commands.Find(list).GetComponent<CopyItem.Root_SetParament>().DictList.Count;
        }

        static void OpenCourt(int frame)
        {
            Commands.Run("call UI_ShowMode Click_QuickEnterScene 0");
            Commands.Run("call C_CourtMain Click_OpenFrame " + frame);
        }

        // J21: the state salary shows in the court's reward frame; claiming it sends the request and
        // the server's answer takes the row and the badge away and shows a notice.
        [Fact]
        public void Court_ClaimsTheStateSalary()
        {
            Login();
            Commands.Run("server set currSalary 300");
            OpenCourt(1);
            Assert.Contains("x300", Commands.Show(Salaries));
            Assert.True(Commands.Find(Court + "/Icon_ButCorn_LS").activeSelf);

            Row(Salaries, 0).GetComponent<Item_Parament>().Click_LingShang();
            Assert.NotNull(Last("reqReceiveStateSalary"));
            Commands.Run("server call respReceiveStateSalary [0]");

            Assert.Equal(0, Rows(Salaries));
            Assert.DoesNotContain("x300", Commands.Show(Salaries));
            Assert.False(Commands.Find(Court + "/Icon_ButCorn_LS").activeSelf);
            Assert.Contains("300", Commands.Show(Notices));
            Client.NoFaults(exceptions);
        }

        // J21: each reward row shows its own award and claims it with its own request; the main
        // quest row (quest 1 reached its limit of 1) shows the quest's copper award from the table.
        [Theory]
        [InlineData("set noviceSalary 50", "x50", "reqReceiveNoviceSalary")]
        [InlineData("set mainQuestRate \"1:uint\"", "x500", "reqGetMainQuestReward")]
        public void Court_EachRewardRowClaimsItsOwnReward(string server, string shown, string request)
        {
            Login();
            Commands.Run("server " + server);
            OpenCourt(1);
            Assert.Contains(shown, Commands.Show(Salaries));

            Row(Salaries, 0).GetComponent<Item_Parament>().Click_LingShang();
            Assert.NotNull(Last(request));
            Client.NoFaults(exceptions);
        }

        // J21: a main quest whose award is poetry adds that poetry when the reward is granted, and
        // the court closes.
        [Fact]
        public void Court_MainQuestPoetryRewardAddsThePoetry()
        {
            Login();
            Commands.Run("server set mainQuestID \"4:uint\"");
            Commands.Run("server set mainQuestRate \"1:uint\"");
            OpenCourt(1);
            Commands.Run("server call respGetMainQuestReward [\"4:uint\", 0]");

            Assert.Equal(0, Rows(Salaries));
            Assert.False(Commands.Find(Court + "/ZhengWu_Black").activeSelf);
            Assert.Contains("Text_Num: 4", Commands.Show(Poetry));
            Client.NoFaults(exceptions);
        }

        // J22: daily quests list their progress; a finished one can be claimed, and the award
        // reply removes it and shows a notice.
        [Fact]
        public void Quests_ClaimsAFinishedDailyQuest()
        {
            Login();
            Commands.Run("server call onUpdateQuestInfo [[{\"questID\": 1, \"questSchedule\": 1}, {\"questID\": 2, \"questSchedule\": 0}]]");
            OpenCourt(2);
            Assert.True(Commands.Find(Court + "/Icon_ButCorn_ZW").activeSelf);
            Assert.True(Row(Quests, 0).transform.Find("Button_LingQu").GetComponent<Button>().interactable);
            Assert.False(Row(Quests, 1).transform.Find("Button_LingQu").GetComponent<Button>().interactable);
            Assert.Contains("Text_Max: 2", Commands.Show(Quests));

            Row(Quests, 0).GetComponent<Item_Parament>().Click_QuestAward();
            Assert.Equal(1, Last("reqGetQuestAwards").Args[0]);
            Commands.Run("server call respGetQuestAwards [1, 0, 200, 0]");

            Assert.Equal(1, Rows(Quests));
            Assert.Contains("200", Commands.Show(Notices));
            Assert.False(Commands.Find(Court + "/Icon_ButCorn_ZW").activeSelf);
            Client.NoFaults(exceptions);
        }

        // J22: an award the server refuses (quest not finished) keeps the quest; progress on a known
        // quest updates its row.
        [Fact]
        public void Quests_RefusedAwardKeepsTheQuestAndProgressUpdatesIt()
        {
            Login();
            Commands.Run("server call onUpdateQuestInfo [[{\"questID\": 2, \"questSchedule\": 0}]]");
            OpenCourt(2);
            Commands.Run("server call respGetQuestAwards [2, 0, 10, 2]");
            Assert.Equal(1, Rows(Quests));

            Commands.Run("server call onUpdateQuestInfo [[{\"questID\": 2, \"questSchedule\": 2}]]");
            Assert.Equal(1, Rows(Quests));
            Assert.Contains("Text_CurNum: 2", Commands.Show(Quests));
            Assert.True(Row(Quests, 0).transform.Find("Button_LingQu").GetComponent<Button>().interactable);
            Commands.Run("wait 1.7");
            string tip = Commands.Show("World/LevelUpQuestTips/Panel_QuestUpdate");
            Assert.Contains("Text_CurNum: 2", tip);
            Assert.Contains("Text_Max: 2", tip);
            Client.NoFaults(exceptions);
        }

        // J22: at login, activity quests count only inside their time window (June 2020 in the
        // table), judged by the server's time; the activity panel shows the first one's progress.
        [Theory]
        [InlineData(1591500000, 3)]
        [InlineData(1700000000, 0)]
        public void Quests_ActivityQuestsCountOnlyInTheirWindow(long serverTime, int quests)
        {
            Login();
            Commands.Run("server call onTimeInfo [" + serverTime + ", 8]");
            Commands.Run("server call onUpdateActivityQuest [[{\"questID\": 1, \"questSchedule\": 1}]]");

            Assert.Equal(quests, UI.inst.player().List_ActivityQuests.Count);
            if (quests > 0)
                Assert.Contains("Text_Schedule: 1/3", Commands.Show("Canvas/Panel_Activity"));
            else
                Assert.DoesNotContain("1/3", Commands.Show("Canvas/Panel_Activity"));
            Client.NoFaults(exceptions);
        }

        // J22: a quest award of poetry adds one poetry of the type the server chose.
        [Fact]
        public void Quests_PoetryAwardAddsThePoetryTheServerChose()
        {
            Login();
            Commands.Run("server call onUpdateQuestInfo [[{\"questID\": 4, \"questSchedule\": 1}]]");
            Commands.Run("server call respGetQuestAwards [4, 3, 1, 0]");

            Assert.Equal(2, Rows(Poetry + "/List_Poetrys"));
            Assert.Contains(UI_ShowMode.self.fn_GetPoetryTypeKeyName(3, 1), Commands.Show(Poetry));
            Client.NoFaults(exceptions);
        }

        // J23: combining five upper poems into one middle poem: the panel offers as many as the
        // poems allow, sends the request, and the server's changes show in the list.
        [Fact]
        public void Poetry_CombinesPoems()
        {
            Login();
            Commands.Run("server call onPoetryAdd [1, 1, 10]");
            Row(Poetry + "/List_Poetrys", 0).GetComponent<Item_Parament>().Click_OpenPoetryCombineFrame();
            string panel = Commands.Show(Poetry + "/Frame_PoetryCombine");
            Assert.Contains(": 12", panel);
            Assert.Contains("Text_MaxNum: 2", panel);

            Commands.Run("call PoetryCombine Click_AddMoney 5");
            Assert.Contains("InputText: 2", Commands.Show(Poetry + "/Frame_PoetryCombine"));
            Commands.Run("call PoetryCombine Click_SendOK");
            Assert.Equal(new object[] { 1, 2, 2 }, Last("reqPoetryCombine").Args);
            Assert.False(Commands.Find(Poetry + "/Frame_PoetryCombine").activeSelf);

            Commands.Run("server call onPoetryRemove [1, 1, 10]");
            Commands.Run("server call respPoetryCombine [1, 2, 2, 0]");
            Assert.Equal(2, Rows(Poetry + "/List_Poetrys"));
            Assert.Contains(UI_ShowMode.self.fn_GetPoetryTypeKeyName(1, 2), Commands.Show(Poetry + "/List_Poetrys"));
            Client.NoFaults(exceptions);
        }

        // J23: translating poems into another hero type sends the chosen target type.
        [Fact]
        public void Poetry_TranslatesPoemsToTheChosenType()
        {
            Login();
            Row(Poetry + "/List_Poetrys", 0).GetComponent<Item_Parament>().Click_OpenPoetryTransFrame();
            Assert.Contains("Text_MaxNum: 1", Commands.Show(Poetry + "/Frame_PoetryTrans"));
            Commands.Run("call PoetryTrans fn_SelectPoetryItem 3");
            Commands.Run("call PoetryTrans Click_SendOK");

            Assert.Equal(new object[] { 1, 3, 1, 1 }, Last("reqPoetryTranslate").Args);
            Client.NoFaults(exceptions);
        }

        const string Match = "Main Camera/J_Match";
        const string Records = "Main Camera/BT_BattleList/List_Record";
        const string Guide = "Main Camera/E_Guide";

        // J26: the week ranking shows what the server sends; the month tab asks for the month list;
        // a star reward asked for shows in the award frame until it is closed.
        [Fact]
        public void Rankings_ShowTheListsAndTheStarReward()
        {
            Login();
            Commands.Run("server call respLadderWeekRankList [[{\"dbid\": \"5:ulong\", \"name\": \"Top\", \"state\": 1, \"point\": 900, \"status\": 0}]]");
            string week = Commands.Show(Match + "/List_DF");
            Assert.Contains("Top", week);
            Assert.Contains("900", week);

            Commands.Run("call MatchScript Click_SwitchList 2");
            Assert.NotNull(Last("reqLadderMonthRankList"));
            Assert.True(Commands.Find(Match + "/List_HY").activeSelf);
            Assert.False(Commands.Find(Match + "/List_DF").activeSelf);

            Commands.Run("call MatchScript Click_reqLadderStarRewards");
            Assert.NotNull(Last("reqLadderStarRewards"));
            Commands.Run("server call respLadderStarRewards [1, 0, 0, 50]");
            Assert.Contains("X 50", Commands.Show("Canvas/AwardShow"));
            Commands.Run("call AwardShow Click_CloseAndCheckNextAward");
            Assert.DoesNotContain("X 50", Commands.Show("Canvas/AwardShow"));
            Client.NoFaults(exceptions);
        }

        // J26: the hall of fame: last week's ranking and the month champions (with the day their
        // season ended) show on the record panel's tabs.
        [Fact]
        public void Rankings_HallOfFameShowsLastWeekAndTheChampions()
        {
            Login();
            Commands.Run("server call respLadderLastWeekRankList [[{\"dbid\": \"7:ulong\", \"name\": \"Best\", \"state\": 2, \"point\": 800}]]");
            Commands.Run("server call respLadderMonthChampionList [[{\"dbid\": \"8:ulong\", \"name\": \"King\", \"state\": 3, \"point\": 1200, \"season\": 1}]]");

            Commands.Run("call RecordLists fn_ClickCurrentLabel 2");
            string lastWeek = Commands.Show("Main Camera/BT_BattleList/List_Scrooll_LastWeek");
            Assert.Contains("Best", lastWeek);
            Assert.Contains("800", lastWeek);
            Assert.False(Commands.Find(Records).activeSelf);

            Commands.Run("call RecordLists fn_ClickCurrentLabel 3");
            string champions = Commands.Show("Main Camera/BT_BattleList/List_Scrooll_Champion");
            Assert.Contains("King", champions);
            Assert.Contains("1970-01-02", champions);
            Assert.Equal(3, PlayerPrefs.GetInt("RecordListPanel"));
            Client.NoFaults(exceptions);
        }

        // J26: the world rank shows in full up to 200 (week) or 500 (month), above that rounded down
        // to its first digit with a "+", and at most 50000.
        [Theory]
        [InlineData(150, 20, "150", "20")]
        [InlineData(250, 501, "200+", "500+")]
        [InlineData(60000, 3456, "50000+", "3000+")]
        public void Rankings_WorldRankIsRoundedAboveTheCutOff(int week, int month, string weekShown, string monthShown)
        {
            Login();
            Commands.Run("server call respLadderRankPos [" + week + ", " + month + "]");

            Assert.Equal(weekShown, Commands.Find(Match + "/Text_WorldRank_Week").GetComponent<Text>().text);
            Assert.Equal(monthShown, Commands.Find(Match + "/Text_WorldRank_Moon").GetComponent<Text>().text);
            Client.NoFaults(exceptions);
        }

        static string Record(string name, long secondsAgo, int win)
        {
            return "{\"battleStatus\": 1, \"timestamp\": \"" + (LocalTime.GetLongTime() - secondsAgo) + ":uint\", \"win\": " + win
                + ", \"myName\": \"tester\", \"myHeroID\": 1, \"myEquipID\": 1, \"mySoldier1\": 1, \"mySoldier2\": 2, \"mySoldier3\": 0, \"mySoldier4\": 0, \"mySoldier5\": 0"
                + ", \"competitorName\": \"" + name + "\", \"competitorHeroID\": 2, \"competitorEquipID\": 0, \"competitorSoldier1\": 1, \"competitorSoldier2\": 0"
                + ", \"competitorSoldier3\": 0, \"competitorSoldier4\": 0, \"competitorSoldier5\": 0}";
        }

        static void OpenRecords()
        {
            UI_ShowMode.self.BT_BattleList.SetActive(false);
            UI_ShowMode.self.BT_BattleList.SetActive(true);
            Engine.Frame();
        }

        // J27: a battle the server records shows, with both sides, when the record list opens.
        [Fact]
        public void Records_ShowABattle()
        {
            Login();
            Commands.Run("server call onAddBattleRecord [" + Record("Rival", 600, 1) + "]");
            OpenRecords();

            string shown = Commands.Show(Records);
            Assert.Contains("Text: " + Localization.Get("IDS_MATCH_LabDF"), shown);
            Assert.Contains("Text_Name: tester", shown);
            Assert.Contains("Text_Name: Rival", shown);
            Assert.Contains("Text_HeroName: " + Localization.Get("IDS_HEROTABLE_Name2"), shown);
            Assert.Contains("Text_Time: 10" , shown);
            Client.NoFaults(exceptions);
        }

        // J27: the list keeps the 30 newest records, newest first.
        [Fact]
        public void Records_KeepTheThirtyNewest()
        {
            Login();
            for (int i = 1; i <= 31; i++)
                Commands.Run("server call onAddBattleRecord [" + Record("Rival" + i, 600, 0) + "]");
            OpenRecords();

            Assert.Equal(30, Rows(Records));
            Assert.Contains("Text_Name: Rival31", Commands.Show(Records + "/" + Row(Records, 0).transform.parent.name + "/" + Row(Records, 0).name));
            Assert.DoesNotContain(UI.inst.player().RecordList_Info.Values, r => r.opName == "Rival1");
            Client.NoFaults(exceptions);
        }

        // J27: how long ago a battle was: minutes, hours past 60 minutes, days past 24 hours.
        [Theory]
        [InlineData(30 * 60, "IDS_TIME_LastSecond", 30)]
        [InlineData(24 * 3600, "IDS_TIME_LastHour", 24)]
        [InlineData(50 * 3600, "IDS_TIME_LastDay", 2)]
        public void Records_ShowHowLongAgo(long secondsAgo, string key, int value)
        {
            Login();
            Commands.Run("server call onAddBattleRecord [" + Record("Rival", secondsAgo, 1) + "]");
            OpenRecords();

            Assert.Contains("Text_Time: " + Localization.Get(key).Replace("xxx", value.ToString()), Commands.Show(Records));
            Client.NoFaults(exceptions);
        }

        // J34: the encyclopedia counts and describes the heroes the player has and hides the others;
        // its treasure page lists the treasures.
        [Fact]
        public void Guide_ShowsHeroesAndTreasures()
        {
            Login();
            Commands.Run("call UI_ShowMode Click_SwitchUIScene 8");
            string heroes = Commands.Show(Guide + "/ScroollArray[0]");
            Assert.Contains("Text_Name: " + Localization.Get("IDS_HEROTABLE_Name1"), heroes);
            Assert.Contains(" 3/", heroes);

            Commands.Run("call Book1_Heros fn_GotoListPos 3 false"); // scrolled down to the fourth hero
            Transform unknown = Row(Guide + "/ScroollArray[0]", 3).transform;
            Assert.Equal(Localization.Get("IDS_BOOKTABLE_Unknown"), unknown.Find("Text_Title").GetComponent<Text>().text);
            Assert.False(unknown.Find("Text_Introduce").gameObject.activeSelf);

            Commands.Run("call ZJ_ShareScript fn_MoveZhuJian 2");
            Commands.Run("wait 1");
            Assert.True(Commands.Find(Guide + "/ScroollArray[1]").activeSelf);
            Assert.Contains(Localization.Get("IDS_EQUIPTABLE_Name1"), Commands.Show(Guide + "/ScroollArray[1]"));
            Client.NoFaults(exceptions);
        }

        // J34: a hero the player has opens the hero's details when clicked.
        [Fact]
        public void Guide_OwnedHeroOpensItsDetails()
        {
            Login();
            Commands.Run("call UI_ShowMode Click_SwitchUIScene 8");
            Transform hero = Row(Guide + "/ScroollArray[0]", 1).transform;
            string path = Guide + "/ScroollArray[0]/" + hero.parent.name + "/" + hero.name;
            Commands.Run("press " + path); // a short press is a click; a long one would be a drag
            Commands.Run("release " + path);

            Assert.True(UI_ShowMode.self.K_HeroData.activeInHierarchy);
            Assert.Contains("Text_Name: " + Localization.Get("IDS_HEROTABLE_Name2"), Commands.Show("Main Camera/K_HeroData"));
            Client.NoFaults(exceptions);
        }

        // J34: the strategy page counts the strategies found from its first showing on.
        [Fact]
        public void Guide_TheStrategyPageCountsTheStrategiesFound()
        {
            Login();
            Client.Run("call UI_ShowMode Click_SwitchUIScene 8", "call ZJ_ShareScript fn_MoveZhuJian 3", "wait 1.5");
            Assert.Contains("Text_Num: " + Localization.Get("IDS_BOOKTABLE_HaveIntroduce") + " 0/10", Commands.Show(Guide + "/ScroollArray[2]"));
        }

        // J26: the reward table opens from its button with the rank rewards of both modes.
        [Fact]
        public void Rankings_TheRewardTableListsTheRankRewards()
        {
            Login();
            Client.Run("call UI_ShowMode Click_QuickEnterScene 3", "click " + Match + "/Button_AwardTable");
            Assert.Contains("Text_Copper: 100", Commands.Show(Match + "/AwardTable/Black_AwardTable/Frame_QunYing"));
            Assert.Contains("Text_Rank: 1", Commands.Show(Match + "/AwardTable/Black_AwardTable/Frame_DianFeng"));
            Client.NoFaults(exceptions);
        }

        // J35: the encounter screen lists its own and enemy towns, the contend screen its court, each
        // from its table, as the screen opens; the court's donation picker steps the amount.
        [Fact]
        public void Prototypes_ListTheirTablesAndStepTheDonation()
        {
            Login();
            Client.Run("call UI_ShowMode Click_SwitchUIScene 10", "wait 1.5");
            Assert.Contains("临淄", Commands.Show("Main Camera/H_Encounter/List_EncSelf"));
            Assert.Contains("邯郸", Commands.Show("Main Camera/H_Encounter/List_EncOpp"));
            Client.Run("call UI_ShowMode fn_QuickEnterScene I_Contend", "wait 1.5");
            Assert.Contains("Bob", Commands.Show("Main Camera/I_Contend/List_Court"));

            Client.Run("call UI_ShowMode Click_QuickEnterScene 0", "wait 1.5", "click " + Court + "/C3_ShanCai/Button_AddMoney");
            Assert.Contains("Text_CurMoney: 200", Commands.Show(Court + "/C3_ShanCai"));
            Assert.Contains("Text_MaxCount: 20", Commands.Show(Court + "/C3_ShanCai"));
            Client.NoFaults(exceptions);
        }

        const string Bets = "Main Camera/P_KeXiangJu/List_Bets";

        // the betting screen, opened from its city button: the list builds its rows from the city-battle
        // table (a battle a row: attacker, defender, wins and losses, city, today's wins and losses,
        // today's bets on each side)
        static void ShowCityBattles()
        {
            Client.Run("call Drag_City fn_ClickMainButton 4", "wait 1.5");
        }

        // J35: betting on a city battle: the attack button opens the bet window on the two states
        // with the room left under the limit of 200, and the amount steps to tens.
        [Fact]
        public void Betting_OpensTheBetWindowWithTheRoomLeft()
        {
            Login();
            ShowCityBattles();
            int sent = GameServer.Received.Count;
            string row = Row(Bets, 0).transform.parent.name + "/" + Row(Bets, 0).name;
            Commands.Run("click " + Bets + "/" + row + "/" + Row(Bets, 0).transform.GetChild(5).name);

            Assert.True(Commands.Find(Bets + "/BetWindow").activeSelf);
            Assert.Contains("秦国", Commands.Show(Bets));
            Assert.Contains("赵国", Commands.Show(Bets));
            Assert.Contains("Text_MaxNum: 150", Commands.Show(Bets));
            KXJ_SetParament bets = Commands.Find(Bets).GetComponent<KXJ_SetParament>();
            bets.slider.value = 37;
            Commands.Run("call KXJ_SetParament Drag_Slider");
            Commands.Run("call KXJ_SetParament Click_AddMoney 1");
            Assert.Equal("40", bets.InputText.text);
            Assert.Equal(sent, GameServer.Received.Count); // a prototype: nothing goes to the server
            Client.NoFaults(exceptions);
        }

        // J35: the gain shown for today's bet: the bet plus 0.8 of it scaled by the losers over the
        // winners, only a fifth of it counting above five times the bet, and at most ten times.
        // (the table's rows: today's wins 4, losses 2, bet 50; 1, 9, 10; 1, 100, 10)
        [Theory]
        [InlineData(0, "70")]
        [InlineData(1, "56")]
        [InlineData(2, "100")]
        public void Betting_GainIsCappedAtTenTimesTheBet(int row, string gain)
        {
            Login();
            ShowCityBattles();
            Client.Run("call KXJ_SetParament fn_GotoListPos " + row + " false");

            Assert.Equal(gain, Row(Bets, row).transform.GetChild(3).GetChild(5).GetComponent<Text>().text);
            Client.NoFaults(exceptions);
        }
    }
}
