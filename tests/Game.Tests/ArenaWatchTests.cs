using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    // J28 the 1v1 challenge arena (copper stake, jackpot) and J29 watch mode (spectate a battle,
    // applaud), driven as a player and the server would.
    public class ArenaWatchTests : IDisposable
    {
        const string Arena = "Main Camera/J_Match";
        const string Rows = Arena + "/Panel_1V1/ClgListPanel/List_Scrooll/Child1/Ref_ItemCell_";
        const string Frame = Arena + "/EnterPanel/Frame";

        readonly Client.Captured log = Client.Capture();

        public ArenaWatchTests()
        {
            Scenes.Login("tester");
        }

        public void Dispose()
        {
            Assert.DoesNotContain("<color=#C50909FF>", log.ToString());
            log.Dispose();
        }

        // A challenge list entry as the server sends it: the defender's open challenge, a challenger
        // once a fight runs (status 1 open, 2 fighting, 3 busy).
        static string Challenge(ulong dbid, string name, int status, string challenger = "")
        {
            return "{\"defenderDBID\": \"" + dbid + ":ulong\", \"defenderName\": \"" + name + "\", \"defenderDivision\": 2,"
                + " \"defenderWinCount\": 3, \"defenderLoseCount\": 1, \"startChallenge\": 0, \"status\": " + status + ","
                + " \"isonline\": 1, \"jackpot\": 300, \"entranceCost\": 100, \"slogan\": \"come\","
                + " \"challengerDBID\": \"7:ulong\", \"challengerName\": \"" + challenger + "\", \"challengerDivision\": 1,"
                + " \"challengerWinCount\": 0, \"challengerLoseCount\": 0}";
        }

        // Open challenges of players named prefix01, prefix02, ... with numbers from first + 1.
        static string Challenges(string prefix, ulong first, int count)
        {
            return string.Join(", ", Enumerable.Range(1, count).Select(i => Challenge(first + (ulong)i, prefix + i.ToString("00"), 1)));
        }

        // Opens the arena on its 1v1 panel, with the server's challenge list.
        static void OpenArena(params string[] challenges)
        {
            Client.Run("click Main Camera/A_MainCity/ButtonArray[3]", "wait 2", "click " + Arena + "/LabButton_1V1",
                "server call respOpenChallengeDataList [[" + string.Join(", ", challenges) + "]]");
        }

        // J28: the list shows each open challenge with its jackpot and entry cost; challenging one
        // asks the server and waits for the defender, whose refusal is shown. Each tab shows only its
        // own parts.
        [Fact]
        public void Arena_ListsChallenges_ChallengingOneWaitsAndShowsTheRefusal()
        {
            OpenArena(Challenge(20002, "Bob", 1), Challenge(20003, "Cid", 2, "Dan"));

            Assert.True(Client.SentWith("reqOpenChallengeDataList"));
            string open = Commands.Show(Rows + "0");
            Assert.Contains("Bob", open);
            Assert.Contains("Text_Jackpot: 300", open);
            Assert.Contains("Text_Entrance: 100", open);
            Assert.Contains("come", open);
            Assert.Contains("Dan", Commands.Show(Rows + "1"));

            Client.Run("click " + Rows + "0/Image_Center/Button_Clg");
            Assert.True(Client.SentWith("reqChallenge", 20002UL, "Bob"));
            Assert.Contains("等待 Bob 回应挑战", Commands.Show(Frame));

            Client.Run("server call respChallenge [5, \"20002:ulong\", \"Bob\"]");
            Assert.Contains("对方拒绝了挑战", Commands.Show(Frame));
            Assert.DoesNotContain("List_DF", Commands.Show(Arena));

            // twelve challenges scrolled to their end, then nine: the rows show the nine, in order,
            // and the last one challenges its own entry
            const string List = Arena + "/Panel_1V1/ClgListPanel/List_Scrooll";
            Client.Run("server call respOpenChallengeDataList [[" + Challenges("D", 30000, 12) + "]]", "scroll " + List + " 2000",
                "server call respOpenChallengeDataList [[" + Challenges("E", 40000, 9) + "]]", "wait 0.2");
            string rows = Commands.Show(List);
            Assert.DoesNotContain("D12", rows);
            Assert.True(rows.IndexOf("E01") < rows.IndexOf("E09"));
            Client.Run("click " + List + "/Child1/Ref_ItemCell_2/Image_Center/Button_Clg");
            Assert.True(Client.SentWith("reqChallenge", 40009UL, "E09"));
            Client.Run("click " + Arena + "/LabButton_QY");
            Assert.DoesNotContain("ClgListPanel", Commands.Show(Arena));
        }

        // J28 stake: a challenge can be created only with at least the entry cost in copper; the
        // slogan typed is sent with it.
        [Theory]
        [InlineData(100, true)]
        [InlineData(99, false)]
        public void CreateChallenge_NeedsTheEntryCostInCopper(int copper, bool created)
        {
            OpenArena();
            Client.Run("server set copper " + copper, "click " + Arena + "/Panel_1V1/Button_Create");

            Assert.Equal(created, Commands.Show(Arena + "/Black_OpenCreate1V1").Length > 0);
            if (created)
            {
                Client.Run("input " + Arena + "/Black_OpenCreate1V1/Frame/BottomFrame/InputField_Slogan fight me", "click " + Arena + "/Black_OpenCreate1V1/Frame/Button_Ok");
                Assert.True(Client.SentWith("reqNewChallenge", "fight me"));
                Assert.Empty(Commands.Show(Arena + "/Black_OpenCreate1V1"));
            }
            else
            {
                Assert.Contains("铜币不足", Commands.Show("Main Camera/Panel_Frame_Tips"));
                Assert.Equal(0, Client.Count("reqNewChallenge"));
            }
        }

        // J28 stake: with a challenge of one's own the list offers to cancel it, free after more than
        // 300 s online or a fight, else for 10 copper; once the server removes it, one can create again.
        [Theory]
        [InlineData(301, 0, "0")]
        [InlineData(300, 0, "-10")]
        [InlineData(0, 1, "0")]
        public void OwnChallenge_CancelCostsTenUntilOnlineLongEnoughOrFought(int online, int fights, string fee)
        {
            Client.Run("server set challengeOnlineAccTime " + online, "server set challengeFightCount " + fights);
            OpenArena(Challenge(10001, "tester", 1));

            Assert.Empty(Commands.Show(Arena + "/Panel_1V1/Button_Create"));
            Assert.Equal("Text_Num: " + fee, Commands.Show(Arena + "/Panel_1V1/Button_Cancel/Text_Num").Trim());

            Client.Run("click " + Arena + "/Panel_1V1/Button_Cancel");
            Assert.True(Client.SentWith("reqRemoveChallenge"));
            Client.Run("server call respRemoveChallenge [0]");
            Assert.NotEmpty(Commands.Show(Arena + "/Panel_1V1/Button_Create"));
            Assert.Empty(Commands.Show(Arena + "/Panel_1V1/Button_Cancel"));
        }

        // J28: challengers wait in turn; refusing one answers that challenger and shows the next;
        // accepting leads to the battle, whose result panel's exit button returns to the arena,
        // where the copper won shows.
        [Fact]
        public void IncomingChallenges_AreShownInTurn_TheAcceptedOneIsFoughtAndLeft()
        {
            OpenArena();
            Client.Run("server call onReqChallenge [\"20004:ulong\", \"Eve\", 5, 2, 3]", "server call onReqChallenge [\"20005:ulong\", \"Fay\", 1, 0, 1]");
            string frame = Commands.Show(Frame);
            Assert.Contains("Eve", frame);
            Assert.Contains("Button_Not", frame);

            Client.Run("click " + Frame + "/Bottom_Red/Button_Not");
            Assert.True(Client.SentWith("reqReplyChallenge", 20004UL, "Eve", 0));
            Assert.Contains("Fay", Commands.Show(Frame));
            Client.Run("click " + Frame + "/Bottom_Red/Button_Ok");
            Assert.True(Client.SentWith("reqReplyChallenge", 20005UL, "Fay", 1));

            Client.Run("server set spaceType 1", "server set inBattle 1",
                "server enter 2 Avatar {\"name\":\"Fay\",\"nameB\":\"Fay\",\"UID\":\"20005:ulong\",\"state\":2,\"spaceType\":1,\"inBattle\":1,\"heroID\":2,\"equipID\":2,\"heroLevel\":1,\"heroMaxHp\":10}",
                "server set 2 heroID 2", "server call battleDataInit [1, {\"values\":[{\"id\":1,\"typeID\":1,\"posID\":0,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]",
                "server call 2 battleDataInit [0, {\"values\":[{\"id\":11,\"typeID\":2,\"posID\":1,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]",
                "server event addSpaceGeometryMapping [\"battle\"]", "wait 15", "server call battleStart",
                "server set challengeWinCount 1", "server call onChallengeBattleResult [1, 10, 1, 1, 200]", "wait 8",
                "click MainManager/EndPanel/ButtonExit", "wait 4");
            Assert.Equal(1, Client.Count("reqExitBattle"));
            Assert.Contains("Text_WinCount: 1", Commands.Show(Arena));
            Client.Run("wait 0.5");
            Assert.Contains("胜 +200 铜币奖励", Commands.Show(Arena + "/Panel_AddScore")); // the copper won shows
        }

        // One side of a running battle as respBattleInfo carries it: hero, soldiers on the board,
        // barracks, rage, teams and reserve.
        static string Side(int avatarID, int heroID, int soldierID, int hp)
        {
            return "{\"avatarID\": " + avatarID + ", \"actionPoint\": 3, \"remainTime\": 20,"
                + " \"heroInfo\": {\"heroID\": " + heroID + ", \"heroHp\": " + hp + ", \"heroPos\": 2, \"heroPower\": 0, \"heroForce\": 0,"
                + " \"heroSkill\": {\"buffList\": [], \"idList\": []}},"
                + " \"equipInfo\": {\"equipID\": 0, \"baozhuValue\": 0},"
                + " \"soldiersInfoList\": {\"values\": [{\"id\": " + soldierID + ", \"typeID\": " + heroID + ", \"posID\": 0, \"hp\": 3, \"maxHP\": 3}]},"
                + " \"barrackInfoList\": {\"values\": []}, \"enrageList\": [], \"teamsInfoList\": {\"values\": []}, \"reserveList\": []}";
        }

        // J29: watching a fight from the arena list: the server first says the battle is being set up
        // (the client waits and asks again), then the two fighters enter, the battle loads as a
        // spectator's, the client asks for the battle's state and shows it in order, the watcher
        // applauds from the portrait's ring (once in ten seconds), and leaves when the fight ends.
        [Fact]
        public void WatchBattle_WaitsAsksAgain_LoadsTheFightAsSpectator_ApplaudsAndLeaves()
        {
            OpenArena(Challenge(20003, "Cid", 2, "Dan"));
            Client.Run("click " + Rows + "0/Image_Center/Button_Clg");
            Assert.True(Client.SentWith("reqBattleWatch", 20003UL));

            Client.Run("server call respBattleWatch [\"20003:ulong\", 1]");
            Assert.NotEmpty(Commands.Show("Main Camera/Black_WaitWatch"));
            Client.Run("wait 10.5");
            Assert.Equal(2, Client.Count("reqBattleWatch"));

            Client.Run("server call respBattleWatch [\"20003:ulong\", 0]", "server set spaceType 1",
                "server enter 2 Avatar {\"name\": \"Cid\", \"nameB\": \"Cid\", \"UID\": \"20003:ulong\", \"state\": 2, \"spaceType\": 1, \"inBattle\": 1, \"heroID\": 2, \"equipID\": 0, \"heroLevel\": 1, \"heroMaxHp\": 10}",
                "server enter 3 Avatar {\"name\": \"Dan\", \"nameB\": \"Dan\", \"UID\": \"7:ulong\", \"state\": 3, \"spaceType\": 1, \"inBattle\": 1, \"heroID\": 3, \"equipID\": 0, \"heroLevel\": 1, \"heroMaxHp\": 10}",
                "server set 2 heroID 2", "server set 3 heroID 3", "server event addSpaceGeometryMapping [\"battle\"]", "wait 5");
            Assert.True(Client.SentWith("reqBattleInfo", 1));

            Client.Run("server call respBattleInfo [{\"space\": {\"spaceType\": 1, \"roundNum\": 2, \"actionAvatarID\": 2, \"redRound\": 0, \"dec\": 10, \"mapID\": 1, \"musicID\": 1},"
                + " \"player1\": " + Side(3, 3, 31, 8) + ", \"player2\": " + Side(2, 2, 21, 6) + "}, 0]", "wait 3");
            Assert.Contains("Text_HitPoint: 6", Commands.Show("Canvas/Player1_Parts/Text_HitPoint")); // player1 is the first fighter, Cid
            Assert.Contains("SoldiersLibrary[1](Clone)", Commands.Show("Player1/BlockRef00"));
            Assert.Contains("SoldiersLibrary[2](Clone)", Commands.Show("Player2/BlockRef00"));

            Client.Run("click MainManager/TalkScript", "wait 1", "click MainManager/TalkScript/GuZhang2", "click MainManager/TalkScript/GuZhang1");
            Assert.Equal(new object[] { 3 }, Assert.Single(Client.Sent("reqApplaudForPlayer")).Args);
            Assert.Contains("请稍候", Commands.Show("World/DnyamicInfoManager"));

            Client.Run("server call 3 onBattleLose [1]", "wait 8", "click MainManager/EndPanel/ButtonExit", "wait 6");
            Assert.Equal(1, Client.Count("reqExitBattle"));
            Assert.NotEmpty(Commands.Show(Arena));
        }

        // J29: a wait cancelled asks no more; a watch the server refuses says why and closes the wait.
        [Theory]
        [InlineData(2, "对方不在线")]
        [InlineData(3, "对方正忙")]
        public void WatchBattle_CancelledWaitStopsAsking_ARefusalSaysWhy(int errorCode, string reason)
        {
            OpenArena(Challenge(20003, "Cid", 2, "Dan"));
            Client.Run("click " + Rows + "0/Image_Center/Button_Clg", "server call respBattleWatch [\"20003:ulong\", 1]",
                "click Main Camera/Black_WaitWatch/Button_Cancel", "wait 10.5");
            Assert.Equal(1, Client.Count("reqBattleWatch"));
            Assert.Empty(Commands.Show("Main Camera/Black_WaitWatch"));

            Client.Run("click " + Rows + "0/Image_Center/Button_Clg", "server call respBattleWatch [\"20003:ulong\", " + errorCode + "]");
            Assert.Contains(reason, Commands.Show("World/DnyamicInfoManager"));
            Assert.Empty(Commands.Show("Main Camera/Black_WaitWatch"));
        }
    }
}
