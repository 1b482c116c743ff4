using System;
using System.Linq;
using KBEngine;
using Xunit;

namespace Game.Tests
{
    // J28 the 1v1 challenge arena (copper stake, jackpot) and J29 watch mode (spectate a battle,
    // applaud), driven as a player and the server would.
    public class ArenaWatchTests : IDisposable
    {
        const string Arena = "Main Camera/J_Match";
        const string Rows = Arena + "/ClgListPanel/List_Scrooll/Child1/Ref_ItemCell_";
        const string Frame = Arena + "/EnterPanel/Frame";

        readonly Client.Captured log = Client.Capture();
        readonly int exceptions;

        public ArenaWatchTests()
        {
            Scenes.Login("tester");
            exceptions = UnityEngine.Debug.ExceptionCount;
        }

        public void Dispose()
        {
            log.Dispose();
        }

        void AssertNoFault()
        {
            Assert.Empty(GameServer.Errors);
            Assert.Equal(exceptions, UnityEngine.Debug.ExceptionCount);
            Assert.DoesNotContain("error: ", log.ToString());
            Assert.DoesNotContain("<color=#C50909FF>", log.ToString());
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

        // Opens the arena on its 1v1 panel, with the server's challenge list.
        static void OpenArena(params string[] challenges)
        {
            Commands.Run("call UI_ShowMode Click_SwitchUIScene 3");
            Commands.Run("wait 2");
            Commands.Run("call MatchScript Click_SwitchPanel 2");
            Commands.Run("server call respOpenChallengeDataList [[" + string.Join(", ", challenges) + "]]");
        }

        // J28: the list shows each open challenge with its jackpot and entry cost; challenging one
        // asks the server and waits for the defender, whose refusal is shown.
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

            Commands.Run("click " + Rows + "0/Image_Center/Button_Clg");
            Assert.True(Client.SentWith("reqChallenge", 20002UL, "Bob"));
            string frame = Commands.Show(Frame);
            Assert.Contains(Localization.Get("IDS_FRIEND_WaitChallenge").Replace("xxx", "Bob"), frame);
            Assert.Contains("Button_Cancel", frame);

            Commands.Run("server call respChallenge [5, \"20002:ulong\", \"Bob\"]");
            Assert.Contains(Localization.Get("IDS_FRIEND_ByRefuse"), Commands.Show(Frame));
            AssertNoFault();
        }
        // J28 stake: a challenge can be created only with at least the entry cost in copper; the
        // slogan typed is sent with it.
        [Theory]
        [InlineData(100, true)]
        [InlineData(99, false)]
        public void CreateChallenge_NeedsTheEntryCostInCopper(int copper, bool created)
        {
            OpenArena();
            Commands.Run("server set copper " + copper);

            Commands.Run("call OneVsOneMain Click_CreateChallenge_Frame");
            Assert.Equal(created, Commands.Find(Arena + "/Black_OpenCreate1V1").activeSelf);
            if (created)
            {
                Commands.Find(Arena + "/Black_OpenCreate1V1/Frame/BottomFrame/InputField_Slogan").GetComponent<UnityEngine.UI.InputField>().text = "fight me";
                Commands.Run("call OneVsOneMain Click_CreateChallenge");
                Assert.True(Client.SentWith("reqNewChallenge", "fight me"));
                Assert.False(Commands.Find(Arena + "/Black_OpenCreate1V1").activeSelf);
            }
            else
            {
                Assert.Contains(Localization.Get("IDS_OPENFRAME_NoCopper"), Commands.Show("Main Camera/Panel_Frame_Tips"));
                Assert.Equal(0, Client.Count("reqNewChallenge"));
            }
            AssertNoFault();
        }

        // J28 stake: with a challenge of one's own the list offers to cancel it, free after more than
        // 300 s online or a fight, else for 10 copper; once the server removes it, one can create again.
        [Theory]
        [InlineData(301, 0, "0")]
        [InlineData(300, 0, "-10")]
        [InlineData(0, 1, "0")]
        public void OwnChallenge_CancelCostsTenUntilOnlineLongEnoughOrFought(int online, int fights, string fee)
        {
            Commands.Run("server set challengeOnlineAccTime " + online);
            Commands.Run("server set challengeFightCount " + fights);
            OpenArena(Challenge(10001, "tester", 1));

            Assert.False(Commands.Find(Arena + "/Button_Create").activeSelf);
            Assert.Equal("Text_Num: " + fee, Commands.Show(Arena + "/Button_Cancel/Text_Num").Trim());

            Commands.Run("call OneVsOneMain Click_RemovelChallenge");
            Assert.True(Client.SentWith("reqRemoveChallenge"));
            Commands.Run("server call respRemoveChallenge [0]");
            Assert.True(Commands.Find(Arena + "/Button_Create").activeSelf);
            Assert.False(Commands.Find(Arena + "/Button_Cancel").activeSelf);
            AssertNoFault();
        }

        // J28: challengers wait in turn; refusing one answers that challenger and shows the next.
        [Fact]
        public void IncomingChallenges_AreShownInTurn_RefusingAnswersTheShownChallenger()
        {
            OpenArena();
            Commands.Run("server call onReqChallenge [\"20004:ulong\", \"Eve\", 5, 2, 3]");
            Commands.Run("server call onReqChallenge [\"20005:ulong\", \"Fay\", 1, 0, 1]");
            string frame = Commands.Show(Frame);
            Assert.Contains("Eve", frame);
            Assert.Contains("Button_Ok", frame);
            Assert.Contains("Button_Not", frame);

            Commands.Run("call OneVsOneMain Click_ReqNot");
            Assert.True(Client.SentWith("reqReplyChallenge", 20004UL, "Eve", 0));
            Assert.Contains("Fay", Commands.Show(Frame));

            Commands.Run("call OneVsOneMain Click_AcceptChallenge");
            Assert.True(Client.SentWith("reqReplyChallenge", 20005UL, "Fay", 1));
            AssertNoFault();
        }
        // One side of a running battle as respBattleInfo carries it: hero, soldiers on the board,
        // barracks, rage, teams and reserve.
        static string Side(int avatarID, int heroID, int soldierID)
        {
            return "{\"avatarID\": " + avatarID + ", \"actionPoint\": 3, \"remainTime\": 20,"
                + " \"heroInfo\": {\"heroID\": " + heroID + ", \"heroHp\": 8, \"heroPos\": 2, \"heroPower\": 0, \"heroForce\": 0,"
                + " \"heroSkill\": {\"buffList\": [], \"idList\": []}},"
                + " \"equipInfo\": {\"equipID\": 0, \"baozhuValue\": 0},"
                + " \"soldiersInfoList\": {\"values\": [{\"id\": " + soldierID + ", \"typeID\": 1, \"posID\": 0, \"hp\": 3, \"maxHP\": 3}]},"
                + " \"barrackInfoList\": {\"values\": []}, \"enrageList\": [], \"teamsInfoList\": {\"values\": []}, \"reserveList\": []}";
        }

        // J29: watching a fight from the arena list: the server first says the battle is being set up
        // (the client waits and asks again), then the two fighters enter, the battle loads as a
        // spectator's, the client asks for the battle's state and shows it, and the watcher applauds.
        [Fact]
        public void WatchBattle_WaitsAsksAgain_LoadsTheFightAsSpectator_AndApplauds()
        {
            OpenArena(Challenge(20003, "Cid", 2, "Dan"));
            Commands.Run("click " + Rows + "0/Image_Center/Button_Clg");
            Assert.True(Client.SentWith("reqBattleWatch", 20003UL));

            Commands.Run("server call respBattleWatch [\"20003:ulong\", 1]");
            Assert.True(UI_ShowMode.self.Black_WaitWatch.activeSelf);
            Commands.Run("wait 10.5");
            Assert.Equal(2, Client.Count("reqBattleWatch"));

            Commands.Run("server call respBattleWatch [\"20003:ulong\", 0]");
            Commands.Run("server set spaceType 1");
            Commands.Run("server enter 2 Avatar {\"name\": \"Cid\", \"nameB\": \"Cid\", \"UID\": \"20003:ulong\", \"state\": 2, \"spaceType\": 1, \"inBattle\": 1, \"heroID\": 2, \"equipID\": 0, \"heroLevel\": 1, \"heroMaxHp\": 10}");
            Commands.Run("server enter 3 Avatar {\"name\": \"Dan\", \"nameB\": \"Dan\", \"UID\": \"7:ulong\", \"state\": 3, \"spaceType\": 1, \"inBattle\": 1, \"heroID\": 3, \"equipID\": 0, \"heroLevel\": 1, \"heroMaxHp\": 10}");
            Commands.Run("server set 2 heroID 2");
            Commands.Run("server set 3 heroID 3");
            Commands.Run("server event addSpaceGeometryMapping [\"battle\"]");
            Commands.Run("wait 5");
            Assert.True(World.self.isWatchMode);
            Assert.True(Client.SentWith("reqBattleInfo", 1));

            Commands.Run("server call respBattleInfo [{\"space\": {\"spaceType\": 1, \"roundNum\": 2, \"actionAvatarID\": 2, \"redRound\": 0, \"dec\": 10, \"mapID\": 1, \"musicID\": 1},"
                + " \"player1\": " + Side(3, 3, 31) + ", \"player2\": " + Side(2, 2, 21) + "}, 0]");
            Commands.Run("wait 3");
            Assert.Equal(2, World.self.me.id);  // the sides are put back in order: player1 is the first fighter
            Assert.Equal("Player1", World.self.me.playerScript.name);
            Assert.Equal(21, World.self.me.playerScript.Blocks[0, 0].soldierScript.sID);
            Assert.Equal(31, World.self.opp.playerScript.Blocks[0, 0].soldierScript.sID);

            Commands.Run("call HeroTalk Click_Applaud 2");
            Assert.True(Client.SentWith("reqApplaudForPlayer", 3));
            AssertNoFault();
        }
        // J29: a wait cancelled asks no more; a watch the server refuses says why and closes the wait.
        [Theory]
        [InlineData(2, "IDS_DNYINFO_NotOnLine")]
        [InlineData(3, "IDS_DNYINFO_PlayerBusy")]
        public void WatchBattle_CancelledWaitStopsAsking_ARefusalSaysWhy(int errorCode, string reason)
        {
            OpenArena(Challenge(20003, "Cid", 2, "Dan"));
            Commands.Run("click " + Rows + "0/Image_Center/Button_Clg");
            Commands.Run("server call respBattleWatch [\"20003:ulong\", 1]");
            Commands.Run("call UI_ShowMode Click_CancelWatchBattle");
            Commands.Run("wait 10.5");
            Assert.Equal(1, Client.Count("reqBattleWatch"));
            Assert.False(UI_ShowMode.self.Black_WaitWatch.activeSelf);

            Commands.Run("click " + Rows + "0/Image_Center/Button_Clg");
            Commands.Run("server call respBattleWatch [\"20003:ulong\", " + errorCode + "]");
            Assert.Contains(Localization.Get(reason), Commands.Show("World/DnyamicInfoManager"));
            Assert.False(World.self.isWatchMode);
            AssertNoFault();
        }
    }
}
