using System;
using System.Linq;
using KBEngine;
using Xunit;

namespace Game.Tests
{
    // J24 battle on the board, J25 ladder matchmaking and result: the ladder battle as the server
    // runs it (match, opponent enters, battle data, scene load), one round, the result and the exit.
    public class BattleTests : IDisposable
    {
        readonly Client.Captured log = Client.Capture();
        readonly int exceptions;

        public BattleTests()
        {
            Scenes.Login("tester");
            exceptions = UnityEngine.Debug.ExceptionCount;
        }

        public void Dispose()
        {
            log.Dispose();
        }

        // Matches and loads a ladder battle until the client says it is ready.
        static void StartLadderBattle()
        {
            Commands.Run("call MatchOpponent Click_StartMatch");
            Commands.Run("server set spaceType 1");
            Commands.Run("server set inBattle 1");
            Commands.Run("server enter 2 Avatar {\"name\":\"opp\",\"nameB\":\"opp\",\"UID\":\"10002:ulong\",\"state\":2,\"spaceType\":1,\"inBattle\":1,\"heroID\":2,\"equipID\":2,\"heroLevel\":1,\"heroMaxHp\":10}");
            Commands.Run("server set 2 heroID 2");
            Commands.Run("server call battleDataInit [1, {\"values\":[{\"id\":1,\"typeID\":1,\"posID\":0,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]");
            Commands.Run("server call 2 battleDataInit [0, {\"values\":[{\"id\":11,\"typeID\":2,\"posID\":1,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]");
            Commands.Run("server event addSpaceGeometryMapping [\"battle\"]");
            Commands.Run("wait 15");
        }

        [Theory]
        [InlineData(1, "PanelHello_Win", "PanelHello_Lose")]
        [InlineData(0, "PanelHello_Lose", "PanelHello_Win")]
        public void LadderBattle_LoadsTheBoardPlaysARoundShowsTheResultAndReturnsToTheMainUi(int win, string shown, string hidden)
        {
            StartLadderBattle();

            Assert.Equal(1, Client.Count("reqAddLadderMate"));
            Assert.Same(GameServer.Player, World.self.me);
            Assert.Equal("Player1", World.self.me.playerScript.name);
            Assert.Equal("Player2", World.self.opp.playerScript.name);
            Assert.Same(World.self.opp.playerScript, World.self.me.playerScript.oppScript);
            Assert.NotNull(World.self.me.playerScript.Blocks[0, 0].soldierScript);  // the first soldiers stand on the board
            Assert.NotNull(World.self.opp.playerScript.Blocks[1, 0].soldierScript);
            Assert.Equal(1, Client.Count("reqBeReady"));

            // the round clock runs out on the player's own round: the client ends the round, once
            Commands.Run("server call battleStart");
            Commands.Run("server call roundStart [1, 2, 0]");
            Assert.Equal("1", Commands.Show("MainManager/Text_DecRound").Trim().Split(": ")[1]);
            Commands.Run("wait 4");
            Assert.Equal(1, Client.Count("reqRoundEnd"));

            Commands.Run("server call onLadderBattleResult [" + win + ", 10, 1, 0, 50, 1]");
            Commands.Run("wait 8");
            Assert.True(MainManager.self.EndPanel.activeSelf);
            Assert.NotEmpty(Commands.Show("MainManager/OppPanel/" + shown));
            Assert.Empty(Commands.Show("MainManager/OppPanel/" + hidden));
            Assert.NotEmpty(Commands.Show("MainManager/ButtonExit"));

            Commands.Run("call MainManager fn_ExitBattle");
            Commands.Run("wait 3");
            Assert.Equal(1, Client.Count("reqExitBattle"));
            Assert.False(((Avatar)GameServer.Player).inBattle);
            Assert.True(UI_ShowMode.self.A_MainCity.activeInHierarchy);
            Assert.Null(Commands.Find("MainManager"));
            Client.NoFaults(exceptions, log.ToString());
        }
    }
}
