using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    // J24 battle on the board: a soldier move dragged from block to block, the opponent's move the
    // server pushes, a hero skill used through the skill button, the rules that refuse them, the
    // call for help and the reserve, and a team's attack up to the battle's result.
    // My hero is the login script's hero 1 (秦始皇, a click skill costing 2 action points); my soldier 1
    // (刀, type 1) stands on block 0, the opponent's soldier 11 (枪, type 2) on its block 1. A soldier
    // shows as a copy of the soldier prefab of its type, with its hit points (or, in the barrack,
    // the action points it costs) on its number board.
    public class BoardTests : IDisposable
    {
        readonly Client.Captured log = Client.Capture();

        public BoardTests()
        {
            Scenes.Login("tester");
        }

        public void Dispose()
        {
            log.Dispose();
        }

        const string MyOrder = "{\"values\":[{\"id\":1,\"hp\":3,\"maxHP\":3}]}, {\"members\":[],\"waitingTimes\":[]}, {\"values\":[]}";

        // Loads a ladder battle; when myRound, my round (of that number) opens with the server's
        // round-start sync (hero power, hit points and action points, team wait times, soldier order) under oID -1.
        static void StartBattle(int ap, int heroMoves = 1, int skillsLeft = 1, bool myRound = true, int round = 1,
            string mine = "{\"id\":1,\"typeID\":1,\"posID\":0,\"hp\":3,\"maxHP\":3}", string theirs = "{\"id\":11,\"typeID\":2,\"posID\":1,\"hp\":3,\"maxHP\":3}")
        {
            Client.Run("click Main Camera/A_MainCity/ButtonArray[3]", "wait 2", "click Main Camera/J_Match/StartButton",
                "server set spaceType 1", "server set inBattle 1",
                "server enter 2 Avatar {\"name\":\"opp\",\"nameB\":\"opp\",\"UID\":\"10002:ulong\",\"state\":2,\"spaceType\":1,\"inBattle\":1,\"heroID\":2,\"equipID\":2,\"heroLevel\":1,\"heroMaxHp\":10}",
                "server set 2 heroID 2",
                "server call battleDataInit [1, {\"values\":[" + mine + "]}, [1,2,3], 1, 1, 10]",
                "server call 2 battleDataInit [0, {\"values\":[" + theirs + "]}, [1,2,3], 1, 1, 10]",
                "server event addSpaceGeometryMapping [\"battle\"]", "wait 15",
                "server set heroMN " + heroMoves, "server set heroSkillUseRemain " + skillsLeft, "server call battleStart");
            if (myRound)
                Client.Run("server call roundStart [" + round + ", 60, 0]", "server call onUpdatePower [-1, 0, 0]", "server call onUpdateHp [-1, 10, 10]",
                    "server call onUpdateAp [-1, " + ap + "]", "server call changeTeamWaitTimes [-1, {\"values\":[]}, []]",
                    "server call onAlignmentInfo [-1, " + MyOrder + "]", "wait 1");
        }

        // pointer down on one block, over another, up there
        static void Drag(string from, string to)
        {
            Client.Run("press " + from, "press " + to, "release " + to);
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
            Assert.Equal(new object[] { 1, 1, 1, 1, 1 }, Client.Sent("reqSoldierMove").Single().Args); // oID 1, soldier 1, my area, block 1

            Client.Run("server call onUpdateAp [1, 2]", "server call onAlignmentInfo [1, " + MyOrder + "]", "wait 1");
            Assert.Contains("SoldiersLibrary[0](Clone)", Commands.Show("Player1/BlockRef01"));
            Assert.DoesNotContain("Clone", Commands.Show("Player1/BlockRef00"));
            Assert.Equal("2", ActionPoints());

            Drag("Player1/BlockRef01", "Player1/BlockRef02"); // settled, the soldier can move again
            Assert.Equal(2, Client.Count("reqSoldierMove"));
            Assert.DoesNotContain("<color=#C50909FF>", log.ToString());
        }

        [Theory]
        [InlineData(3, true, "Player1/BlockRef07")]  // out of the soldier's range (its row)
        [InlineData(0, true, "Player1/BlockRef01")]  // no action point left
        [InlineData(3, false, "Player1/BlockRef01")] // not my round
        public void SoldierMove_TheRulesRefuse_SendsNothingAndTheSoldierStays(int ap, bool myRound, string to)
        {
            StartBattle(ap, myRound: myRound);

            Drag("Player1/BlockRef00", to);
            Client.Run("wait 1");

            Assert.Equal(0, Client.Count("reqSoldierMove") + Client.Count("reqSoldiersWarp") + Client.Count("reqTeamMove"));
            Assert.Contains("SoldiersLibrary[0](Clone)", Commands.Show("Player1/BlockRef00"));
        }

        // A soldier waiting in the barrack shows what it costs to send in: a chariot (车, type 8) 3.
        [Fact]
        public void Barrack_ASoldierShowsTheActionPointsItsTypeCosts()
        {
            StartBattle(3);

            Client.Run("server call resetBarrack [{\"values\":[{\"id\":3,\"typeID\":8,\"posID\":1,\"hp\":4,\"maxHP\":4}]}]");

            string barrack = Commands.Show("Canvas/Player1_Parts/Barrack/BlockRef0");
            Assert.Contains("SoldiersLibrary[7](Clone)", barrack);
            Assert.Contains("NumberBottom\n      Child0: 3\n", barrack);
        }

        [Fact]
        public void OpponentMove_ThePushedMoveIsPlayedOnTheOpponentsBoard()
        {
            StartBattle(3, myRound: false);

            // the opponent's soldier 11 marches from its block 1 to its block 2
            Client.Run("server call 2 onSoldierMove [2, 11, 2, 2]", "server call 2 onUpdateAp [2, 2]",
                "server call 2 onAlignmentInfo [2, {\"values\":[{\"id\":11,\"hp\":3,\"maxHP\":3}]}, {\"members\":[],\"waitingTimes\":[]}, {\"values\":[]}]",
                "wait 4");

            Assert.Contains("SoldiersLibrary[1](Clone)", Commands.Show("Player2/BlockRef02"));
            Assert.DoesNotContain("Clone", Commands.Show("Player2/BlockRef01"));
        }

        // a skill dragged from one of my soldiers onto another is sent for the one it ends on
        [Fact]
        public void HeroSkill_DraggedOntoAnotherSoldier_IsSentForThatSoldier()
        {
            Client.Run("server set heroID 39");
            StartBattle(3, mine: "{\"id\":1,\"typeID\":1,\"posID\":0,\"hp\":3,\"maxHP\":3}, {\"id\":2,\"typeID\":1,\"posID\":2,\"hp\":3,\"maxHP\":3}");
            Client.Run("click Canvas/Player1_Parts/SkillButtonScript");
            Drag("Player1/BlockRef00", "Player1/BlockRef02");
            Assert.Equal(2, Client.Sent("reqSkill").Single().Args[1]);
        }

        // 齐桓公 (hero 4) dissolves a team: a member the server leaves with no hit points leaves the
        // board and the soldier set, so a later move of it does nothing
        [Fact]
        public void HeroSkill_ASoldierTheDissolvedTeamLosesIsGone()
        {
            Client.Run("server set heroID 4");
            StartBattle(3, mine: "{\"id\":1,\"typeID\":1,\"posID\":0,\"hp\":3,\"maxHP\":3}, {\"id\":2,\"typeID\":1,\"posID\":2,\"hp\":3,\"maxHP\":3}");
            Client.Run("server call respSkill [1, 1, {\"values\":[]}, {\"values\":[{\"id\":2,\"hp\":0},{\"id\":1,\"hp\":3}]}, [1], {\"values\":[]}, [-1,-1], [-1,-1]]",
                "server call onUpdateAp [1, 1]", "server call onAlignmentInfo [1, " + MyOrder + "]", "wait 4");
            Assert.DoesNotContain("Clone", Commands.Show("Player1/BlockRef02"));

            Client.Run("server call onSoldierMove [2, 2, 1, 3]", "wait 1");
            Assert.DoesNotContain("Clone", Commands.Show("Player1/BlockRef03"));
        }

        [Fact]
        public void HeroSkill_ClickedOnTheSkillButton_IsSentAndThePushedResultHitsTheOpponent()
        {
            StartBattle(3);

            Client.Run("click Canvas/Player1_Parts/SkillButtonScript");
            Assert.Equal(1, Client.Sent("reqSkill").Single().Args[0]); // oID 1

            // the server's result: 秦始皇's beam leaves the opponent's soldier 11 one hit point
            Client.Run("server call respSkill [1, 1, {\"values\":[]}, {\"values\":[{\"id\":11,\"hp\":1}]}, [], {\"values\":[]}, [-1,-1], [-1,-1]]",
                "server call onUpdateHp [1, 10, 10]", "server call onUpdateAp [1, 1]", "server call onUpdatePower [1, 0, 0]",
                "server call oppFroutMoveResult [1, {\"values\":[]}, {\"values\":[]}]", "server call 2 oppFroutMoveResult [1, {\"values\":[]}, {\"values\":[]}]",
                "server call onAlignmentInfo [1, " + MyOrder + "]", "wait 4");

            Assert.Contains("Child0: 1", Commands.Show("Player2/BlockRef01/SoldiersLibrary[1](Clone)/NumberBottom"));
            Assert.Equal("1", ActionPoints());
            Client.Run("click Canvas/Player1_Parts/SkillButtonScript"); // used up this round
            Assert.Single(Client.Sent("reqSkill"));
        }

        [Theory]
        [InlineData(1, 1, 1)]  // fewer action points than the skill costs (2)
        [InlineData(3, 1, 0)]  // the skill is used up this round
        [InlineData(3, 0, 1)]  // 秦始皇's skill needs a hero move left
        public void HeroSkill_TheRulesRefuse_TheButtonSendsNothing(int ap, int heroMoves, int skillsLeft)
        {
            StartBattle(ap, heroMoves, skillsLeft);

            Client.Run("click Canvas/Player1_Parts/SkillButtonScript");

            Assert.Equal(0, Client.Count("reqSkill"));
        }

        // A hero with the call for help (ability 10, type 4) and the reserve (7, type 3): from round 2
        // its call button sends the call, and the helper the server sends stands on the board; once
        // the barrack is emptied the reserve button shows and sends its request.
        [Fact]
        public void CallForHelpAndReserve_TheirButtonsSendTheRequests()
        {
            Client.Run("""server call onUpdateHeroInfo [{"HeroID": 1, "EquipID": 1, "SoldierID1": 1, "SoldierID2": 2, "SoldierID3": 3, "SoldierID4": -1, "SoldierID5": -1, "Stamina": 60, "HeroHp": 1, "Level": 1, "Exp": 0, "lastDate": -1, "recruitPriceType": 1, "recruitPrice": 0, "recruitDate": 0, "Abilities": [7, 10], "AbilityPoint": 0}]""",
                "server set reserveSpareUsed 1", "server set reserveSpare 1");
            StartBattle(3, round: 2);
            Assert.False(Commands.Find("Canvas/Player2_Parts/Button_CallForHel_Parent").activeSelf); // the opponent's row stays hidden

            Client.Run("click Canvas/Player1_Parts/Button_CallForHel_Parent/Button_CallForHelp",
                """server call respCallForHelp [1, {"values":[{"id":4,"typeID":2,"posID":2,"hp":3,"maxHP":3}]}]""", "server call onUpdateHp [1, 10, 10]",
                """server call onAlignmentInfo [1, {"values":[{"id":1,"hp":3,"maxHP":3},{"id":4,"hp":3,"maxHP":3}]}, {"members":[],"waitingTimes":[]}, {"values":[]}]""", "wait 3");
            Assert.Equal(new object[] { 1, -1 }, Client.Sent("reqCallForHelp").Single().Args);
            Assert.Contains("SoldiersLibrary[1](Clone)", Commands.Show("Player1/BlockRef02"));

            Client.Run("""server call resetBarrack [{"values":[{"id":3,"typeID":1,"posID":1,"hp":3,"maxHP":3}]}]""");
            Drag("Canvas/Player1_Parts/Barrack/BlockRef0", "Player1/BlockRef03");
            Client.Run("server call onSoldierMove [2, 3, 1, 3]", "server call onUpdateAp [2, 2]",
                """server call onAlignmentInfo [2, {"values":[{"id":3,"hp":3,"maxHP":3}]}, {"members":[],"waitingTimes":[]}, {"values":[]}]""", "wait 3",
                "click Canvas/Player1_Parts/Button_BarrackSpare", "server call respUseBarrackSpare [0, 1]", "wait 0.5");
            Assert.Single(Client.Sent("reqUseBarrackSpare"));
            Assert.Contains("成功调用后备兵 1", Commands.Show(""));
        }

        // A team of three 刀 in a column (blocks 0, 6, 12), ready in round 2: a drag from it onto the
        // opponent's block sends the attack, the team runs through the server's result and leaves the
        // board, and the battle's result then shows with its exit.
        [Fact]
        public void TeamAttack_TheReadyTeamRunsItsAttack_ThenTheResultShowsAndItsExitLeaves()
        {
            const string Team = """{"values":[{"id":1,"hp":3,"maxHP":3},{"id":2,"hp":3,"maxHP":3},{"id":3,"hp":3,"maxHP":3}]}, {"members":[{"id":1,"teamID":1},{"id":2,"teamID":1},{"id":3,"teamID":1}],"waitingTimes":[{"teamID":1,"waitingTimes":0}]}, {"values":[]}""";
            StartBattle(4, myRound: false, mine: """{"id":1,"typeID":1,"posID":0,"hp":3,"maxHP":3},{"id":2,"typeID":1,"posID":6,"hp":3,"maxHP":3},{"id":3,"typeID":1,"posID":12,"hp":3,"maxHP":3}""",
                theirs: """{"id":51,"typeID":2,"posID":5,"hp":3,"maxHP":3},{"id":52,"typeID":2,"posID":11,"hp":3,"maxHP":3}""");
            Client.Run("server call roundStart [2, 60, 0]", "server call onUpdatePower [-1, 0, 0]", "server call onUpdateAp [-1, 4]", "server call onUpdateHp [-1, 10, 10]",
                """server call changeTeamWaitTimes [-1, {"values":[{"teamID":1,"waitingTimes":0}]}, []]""", "server call onAlignmentInfo [-1, " + Team + "]", "wait 2");
            string counters = Commands.Show("Player1/BlockRef00");
            Assert.Equal(3, counters.Split("Text_WT").Length - 1); // one ready counter a soldier
            Assert.DoesNotContain("Soldier:", counters);
            Drag("Player1/BlockRef00", "Player2/BlockRef05");
            Assert.Equal(new object[] { 1, 0, 5 }, Client.Sent("reqStartAttack").Single().Args);

            Client.Run("""server call onStartAttack [1, 1, 0, 5, {"values":[{"mySoldierID":1,"oppSoldierID":51,"myHpDec":1,"oppHpDec":3,"extend":0,"posY":1},{"mySoldierID":2,"oppSoldierID":52,"myHpDec":1,"oppHpDec":3,"extend":0,"posY":2},{"mySoldierID":3,"oppSoldierID":0,"myHpDec":3,"oppHpDec":2,"extend":0,"posY":7}]}]""",
                "server call onUpdateHp [1, 10, 8]", "server call onUpdateAp [1, 4]", "server call onUpdatePower [1, 3, 0]", """server call 2 oppFroutMoveResult [1, {"values":[]}, {"values":[]}]""",
                """server call oppFroutMoveResult [1, {"values":[]}, {"values":[]}]""",
                """server call onAlignmentInfo [1, {"values":[]}, {"members":[],"waitingTimes":[]}, {"values":[]}]""", "wait 15");
            Assert.DoesNotContain("(Clone)", Commands.Show("Player2/BlockRef05"));
            Assert.DoesNotContain("(Clone)", Commands.Show("Player1/BlockRef00"));
            Assert.Contains("Text_HitPoint: 8", Commands.Show("Canvas/Player2_Parts/Text_HitPoint"));

            Client.Run("server call onLadderBattleResult [1, 10, 1, 0, 35, 1]", "wait 8", "click MainManager/EndPanel/ButtonExit");
            Assert.Single(Client.Sent("reqExitBattle"));
        }
    }
}
