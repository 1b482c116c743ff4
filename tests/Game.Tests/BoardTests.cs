using System;
using System.Linq;
using KBEngine;
using Xunit;

namespace Game.Tests
{
    // J24 battle on the board: a soldier move dragged from block to block, the opponent's move the
    // server pushes, a hero skill used through the skill button, and the rules that refuse them.
    // My hero is the login script's hero 1 (秦始皇, a click skill costing 2 action points); my soldier 1
    // stands on block 0, the opponent's soldier 11 on its block 1.
    public class BoardTests : IDisposable
    {
        readonly Client.Captured log = Client.Capture();
        readonly int exceptions;

        public BoardTests()
        {
            Scenes.Login("tester");
            exceptions = UnityEngine.Debug.ExceptionCount;
        }

        public void Dispose()
        {
            log.Dispose();
        }

        const string MyOrder = "{\"values\":[{\"id\":1,\"hp\":3,\"maxHP\":3}]}, {\"members\":[],\"waitingTimes\":[]}, {\"values\":[]}";

        static PlayerScript Me { get { return World.self.me.playerScript; } }

        // Loads a ladder battle; when myRound, my round opens with the server's round-start sync
        // (hero power, hit points and action points, team wait times, soldier order) under oID -1.
        static void StartBattle(int ap, int heroMoves = 1, int skillsLeft = 1, bool myRound = true)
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
            Commands.Run("server set heroMN " + heroMoves);
            Commands.Run("server set heroSkillUseRemain " + skillsLeft);
            Commands.Run("server call battleStart");
            if (!myRound)
                return;
            Commands.Run("server call roundStart [1, 60, 0]");
            Commands.Run("server call onUpdatePower [-1, 0, 0]");
            Commands.Run("server call onUpdateHp [-1, 10, 10]");
            Commands.Run("server call onUpdateAp [-1, " + ap + "]");
            Commands.Run("server call changeTeamWaitTimes [-1, {\"values\":[]}, []]");
            Commands.Run("server call onAlignmentInfo [-1, " + MyOrder + "]");
            Commands.Run("wait 1");
        }

        // pointer down on one block, over another, up there
        static void Drag(string from, string to)
        {
            Commands.Run("press " + from);
            Commands.Run("press " + to);
            Commands.Run("release " + to);
        }

        static string ActionPoints()
        {
            return Commands.Show("Canvas/Player1_Parts/Text_ActionPoint").Split(':')[1].Trim();
        }

        [Fact]
        public void SoldierMove_DraggedToAHighlightedBlock_IsSentAndTheServersAnswerSettlesIt()
        {
            StartBattle(3);
            Assert.Equal("3", ActionPoints());

            Drag("Player1/BlockRef00", "Player1/BlockRef01");

            GameServer.Request move = GameServer.Received.Single(r => r.Method == "reqSoldierMove");
            Assert.Equal(new object[] { 1, 1, 1, 1, 1 }, move.Args); // oID 1, soldier 1, my area, block 1
            Assert.False(Me.ActivePlayer);                           // locked until the server settles it

            Commands.Run("server call onUpdateAp [1, 2]");
            Commands.Run("server call onAlignmentInfo [1, " + MyOrder + "]");
            Commands.Run("wait 1");
            Assert.Equal(1, Me.Blocks[1, 0].soldierScript.sID);
            Assert.Null(Me.Blocks[0, 0].soldierScript);
            Assert.Equal("2", ActionPoints());
            Assert.True(Me.ActivePlayer);
            Assert.Equal(BlockScript.DisplayState.HIGHLIGHT, Me.Blocks[1, 0].displayState); // the soldier can move again
            Client.NoFaults(exceptions, log.ToString());
        }

        [Theory]
        [InlineData(3, true, "Player1/BlockRef07")]  // out of the soldier's range (its row)
        [InlineData(0, true, "Player1/BlockRef01")]  // no action point left
        [InlineData(3, false, "Player1/BlockRef01")] // not my round
        public void SoldierMove_TheRulesRefuse_SendsNothingAndTheSoldierStays(int ap, bool myRound, string to)
        {
            StartBattle(ap, myRound: myRound);

            Drag("Player1/BlockRef00", to);
            Commands.Run("wait 1");

            Assert.Equal(0, Client.Count("reqSoldierMove") + Client.Count("reqSoldiersWarp") + Client.Count("reqTeamMove"));
            Assert.Equal(1, Me.Blocks[0, 0].soldierScript.sID);
            Client.NoFaults(exceptions, log.ToString());
        }

        [Fact]
        public void OpponentMove_ThePushedMoveIsPlayedOnTheOpponentsBoard()
        {
            StartBattle(3, myRound: false);

            // the opponent's soldier 11 marches from its block 1 to its block 2
            Commands.Run("server call 2 onSoldierMove [2, 11, 2, 2]");
            Commands.Run("server call 2 onUpdateAp [2, 2]");
            Commands.Run("server call 2 onAlignmentInfo [2, {\"values\":[{\"id\":11,\"hp\":3,\"maxHP\":3}]}, {\"members\":[],\"waitingTimes\":[]}, {\"values\":[]}]");
            Commands.Run("wait 4");

            Assert.Equal(11, Me.oppScript.Blocks[2, 0].soldierScript.sID);
            Assert.Null(Me.oppScript.Blocks[1, 0].soldierScript);
            Assert.NotEmpty(Commands.Show("Player2/BlockRef02/SoldiersLibrary[1](Clone)"));
            Assert.Empty(Me.oppScript.WD_BehaviorSequence);
            Client.NoFaults(exceptions, log.ToString());
        }

        [Fact]
        public void HeroSkill_ClickedOnTheSkillButton_IsSentAndThePushedResultHitsTheOpponent()
        {
            StartBattle(3);

            Commands.Run("click Canvas/Player1_Parts/SkillButtonScript");

            GameServer.Request skill = GameServer.Received.Single(r => r.Method == "reqSkill");
            Assert.Equal(1, skill.Args[0]);                                   // oID 1
            Assert.False(Me.SkillButtonScript.GetComponent<UnityEngine.UI.Button>().interactable);

            // the server's result: 秦始皇's beam leaves the opponent's soldier 11 one hit point
            Commands.Run("server call respSkill [1, 1, {\"values\":[]}, {\"values\":[{\"id\":11,\"hp\":1}]}, [], {\"values\":[]}, [-1,-1], [-1,-1]]");
            Commands.Run("server call onUpdateHp [1, 10, 10]");
            Commands.Run("server call onUpdateAp [1, 1]");
            Commands.Run("server call onUpdatePower [1, 0, 0]");
            Commands.Run("server call oppFroutMoveResult [1, {\"values\":[]}, {\"values\":[]}]");
            Commands.Run("server call 2 oppFroutMoveResult [1, {\"values\":[]}, {\"values\":[]}]");
            Commands.Run("server call onAlignmentInfo [1, " + MyOrder + "]");
            Commands.Run("wait 4");

            Assert.Equal(1, Me.oppScript.SoldiersSets[11].HitPoint);
            Assert.Contains(": 1", Commands.Show("Player2/BlockRef01/SoldiersLibrary[1](Clone)/NumberBottom"));
            Assert.Equal("1", ActionPoints());
            Assert.True(Me.ActivePlayer);
            Client.NoFaults(exceptions, log.ToString());
        }

        [Theory]
        [InlineData(1, 1, 1)]  // fewer action points than the skill costs (2)
        [InlineData(3, 1, 0)]  // the skill is used up this round
        [InlineData(3, 0, 1)]  // 秦始皇's skill needs a hero move left
        public void HeroSkill_TheRulesRefuse_TheButtonIsOffAndSendsNothing(int ap, int heroMoves, int skillsLeft)
        {
            StartBattle(ap, heroMoves, skillsLeft);

            Commands.Run("click Canvas/Player1_Parts/SkillButtonScript");

            Assert.False(Me.SkillButtonScript.GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.Equal(0, Client.Count("reqSkill"));
            Client.NoFaults(exceptions, log.ToString());
        }
    }
}
