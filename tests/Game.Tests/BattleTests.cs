using System;
using Xunit;

namespace Game.Tests
{
    // J24 battle on the board, J25 ladder matchmaking and result: the ladder battle as the server
    // runs it (match, opponent enters, battle data, scene load), the result panel and the exit.
    public class BattleTests : IDisposable
    {
        readonly Client.Captured log = Client.Capture();

        public BattleTests()
        {
            Scenes.Login("tester");
        }

        public void Dispose()
        {
            log.Dispose();
        }

        // From the arena screen, its matching (its buttons are the main UI's): the server pairs the
        // player with an opponent of that avatar id, loads the battle and opens the player's round.
        static void StartLadderBattle(int opp)
        {
            Client.Run("click Main Camera/J_Match/StartButton", "wait 1",
                "server set spaceType 1", "server set inBattle 1",
                "server enter " + opp + " Avatar {\"name\":\"opp\",\"nameB\":\"opp\",\"UID\":\"1000" + opp + ":ulong\",\"state\":2,\"spaceType\":1,\"inBattle\":1,\"heroID\":2,\"equipID\":2,\"heroLevel\":1,\"heroMaxHp\":10}",
                "server set " + opp + " heroID 2",
                "server call battleDataInit [1, {\"values\":[{\"id\":1,\"typeID\":1,\"posID\":0,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]",
                "server call " + opp + " battleDataInit [0, {\"values\":[{\"id\":11,\"typeID\":2,\"posID\":1,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]",
                "server event addSpaceGeometryMapping [\"battle\"]", "wait 15", "server call battleStart",
                "server call roundStart [1, 60, 0]", "server call onUpdatePower [-1, 0, 0]", "server call onUpdateHp [-1, 10, 10]",
                "server call onUpdateAp [-1, 3]", "server call changeTeamWaitTimes [-1, {\"values\":[]}, []]",
                "server call onAlignmentInfo [-1, {\"values\":[{\"id\":1,\"hp\":3,\"maxHP\":3}]}, {\"members\":[],\"waitingTimes\":[]}, {\"values\":[]}]", "wait 1");
        }

        // J24: two battles in one run, a win then a loss; each result panel's exit button leaves
        // for the arena screen, the second time too.
        [Fact]
        public void LadderBattles_TheResultPanelsExitButtonLeavesForTheArena_TwiceInARun()
        {
            Client.Run("click Main Camera/A_MainCity/ButtonArray[3]", "wait 2");
            foreach (int win in new[] { 1, 0 })
            {
                int opp = 2 + win;
                StartLadderBattle(opp);
                Assert.DoesNotContain("ButtonExit", Commands.Show("MainManager")); // the result panel and its exit wait for the end
                Client.Run("server call onLadderBattleResult [" + win + ", 10, 1, 0, 50, 1]", "wait 8");
                Assert.Contains(win == 1 ? "PanelHello_Win" : "PanelHello_Lose", Commands.Show("MainManager/EndPanel/OppPanel"));

                Client.Type("click MainManager/EndPanel/ButtonExit"); // what it prints is checked below
                Client.Run("wait 3", "server leave " + opp);
                Assert.Null(Commands.Find("MainManager"));
                Assert.NotEmpty(Commands.Show("Main Camera/J_Match"));
            }
            Assert.Equal(2, Client.Count("reqExitBattle"));
            Assert.DoesNotContain("<color=#C50909FF>", log.ToString());
        }

        // J25: the rank shown on the arena screen, its rules frame closed until its button opens it,
        // a match cancelled, then a quick win whose panel shows only the remark earned (a battle of
        // minutes: swift); back on the arena screen the rank bar runs on to the new rank.
        [Fact]
        public void Ladder_ShowsTheRank_CancelsAMatch_AndAWinShowsOnlyItsEarnedRemark()
        {
            Client.Run("server call onLadderBattle [5, 20, 300, 600, 2, 3]", "click Main Camera/A_MainCity/ButtonArray[3]", "wait 2");
            Assert.Contains("Text_ScoreWeek: 300", Commands.Show("Main Camera/J_Match"));
            Assert.Contains("Text_CurAndMax_QY: 20/50", Commands.Show("Main Camera/J_Match"));
            Assert.Empty(Commands.Show("Main Camera/J_Match/Black_Frame_Ruler"));
            Client.Run("click Main Camera/J_Match/ButtonRuler", "click Main Camera/J_Match/Black_Frame_Ruler/Button_Close");
            Assert.Empty(Commands.Show("Main Camera/J_Match/Black_Frame_Ruler"));
            Client.Run("click Main Camera/J_Match/StartButton", "wait 3", "click Main Camera/J_Match/Black_MatchOpp/Btn_Cancel");
            Assert.Equal(1, Client.Count("reqCancelLadderMate"));
            // the cancelled wait ended: a new match's cancel opens after 2 s again
            Client.Run("click Main Camera/J_Match/StartButton", "wait 1.5");
            Assert.False(Commands.Find("Main Camera/J_Match/Black_MatchOpp/Btn_Cancel").GetComponent<UnityEngine.UI.Button>().interactable);
            Client.Run("wait 1", "click Main Camera/J_Match/Black_MatchOpp/Btn_Cancel");
            Assert.Equal(2, Client.Count("reqCancelLadderMate"));

            StartLadderBattle(2);
            Client.Run("server call onLadderBattle [6, 5, 330, 630, 3, 4]", "server call onLadderBattleResult [1, 20, 1, 1, 55, 1]", "wait 8");

            Assert.Equal("Remarks\n  Remark2\n", Commands.Show("MainManager/EndPanel/StatPanel/Remarks"));
            Client.Type("click MainManager/EndPanel/ButtonExit");
            Client.Run("wait 3", "server leave 2", "wait 10");
            Assert.Contains("Text_CurAndMax_QY: 5/60", Commands.Show("Main Camera/J_Match")); // the rank bar ran on to rank 6
        }

        // J25: surrender from the portrait's talk ring, tapped a second after it opens: the
        // confirmation, then the request to end the battle and the farewell phrase.
        [Fact]
        public void Surrender_FromTheTalkRing_EndsTheBattleWithTheFarewell()
        {
            Client.Run("click Main Camera/A_MainCity/ButtonArray[3]", "wait 2");
            StartLadderBattle(2);

            Client.Run("click MainManager/TalkScript", "wait 1", "click MainManager/TalkScript/TalkArray[4]"); // the ring waits for a tap
            Assert.Contains("Text: 投降", Commands.Show("MainManager/TalkScript/SurrenderWindow"));
            Client.Run("click MainManager/TalkScript/SurrenderWindow/Surrender/Button_Ok");

            Assert.Equal(1, Client.Count("reqExitBattle"));
            Assert.True(Client.SentWith("reqBattleTalk", 5));
            Assert.Empty(Commands.Show("MainManager/TalkScript/SurrenderWindow"));
        }
    }
}
