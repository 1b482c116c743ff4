using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    // J30 tutorial levels, J31 illusory boss battles, J32 expedition battles: the battle side, from
    // the map's enter button to the result and what the client asks next.
    public class PveBattleTests : IDisposable
    {
        const string Pve = "Main Camera/Panel_Pve/";
        const string Tip = "Canvas/TutorialBattle/TipFrame";
        readonly Client.Captured log = Client.Capture();

        public PveBattleTests()
        {
            Scenes.Login("tester");
        }

        public void Dispose()
        {
            log.Dispose();
        }

        // One side of the server's battle snapshot (respBattleInfo): the hero and one soldier.
        static string Side(int id, int hero) =>
            "{\"avatarID\": " + id + ", \"actionPoint\": 3, \"remainTime\": 60, "
            + "\"heroInfo\": {\"heroID\": " + hero + ", \"heroHp\": 10, \"heroPos\": 2, \"heroPower\": 0, \"heroForce\": 0, \"heroSkill\": {\"buffList\": [], \"idList\": []}}, "
            + "\"equipInfo\": {\"equipID\": 0, \"baozhuValue\": 0}, "
            + "\"soldiersInfoList\": {\"values\": [{\"id\": " + (id * 10 + 1) + ", \"typeID\": 1, \"posID\": 0, \"hp\": 3, \"maxHP\": 3}]}, "
            + "\"barrackInfoList\": {\"values\": []}, \"enrageList\": [], \"teamsInfoList\": {\"values\": []}, \"reserveList\": [1, 2]}";

        static string Snapshot = "server call respBattleInfo [{\"space\": {\"spaceType\": 4, \"roundNum\": 1, \"actionAvatarID\": 1, \"redRound\": 0, \"dec\": 0, \"mapID\": 1, \"musicID\": 1}, "
            + "\"player1\": " + Side(1, 1) + ", \"player2\": " + Side(2, 70) + "}, 0]";

        const string Teacher = "server enter 2 Avatar {\"name\":\"teacher\",\"nameB\":\"teacher\",\"UID\":\"10002:ulong\",\"state\":2,\"spaceType\":4,\"inBattle\":1,\"heroID\":70,\"equipID\":0,\"heroLevel\":1,\"heroMaxHp\":10}";

        // The tutorial map's level icon and its enter button; the server opens the tutorial space
        // (4): the teacher enters, the snapshot and the scene follow, the battle and my round start.
        static void StartTutorialLevel(string icon)
        {
            Client.Run("click " + Pve + "Button_Tut", "click Main Camera/IconParent/" + icon, "click Main Camera/Black_TutBattleFrame/Frame/Bottom/Button_Enter");
            Client.Run("server set spaceType 4", "server set inBattle 1",
                Teacher, Snapshot, "server event addSpaceGeometryMapping [\"battle\"]", "wait 4");
            Client.Run("server call battleStart", "server call roundStart [1, 60, 0]", "server call onUpdatePower [-1, 0, 0]", "server call onUpdateHp [-1, 10, 10]",
                "server call onUpdateAp [-1, 3]", "server call changeTeamWaitTimes [-1, {\"values\":[]}, []]",
                "server call onAlignmentInfo [-1, {\"values\":[{\"id\":11,\"hp\":3,\"maxHP\":3}]}, {\"members\":[],\"waitingTimes\":[]}, {\"values\":[]}]", "wait 1");
        }

        // J30: level 101's five tips show one a tap; passing it asks for level 102, which the server
        // opens in the same battle scene.
        [Fact]
        public void Tutorial_ALevelShowsItsTipsAndOnPassingGoesOnToTheNextLevel()
        {
            StartTutorialLevel("Icons[1]_1");
            Client.Run("wait 1");

            Assert.Contains("Text_Tip: 教学第1步", Commands.Show(Tip));
            for (int i = 0; i < 4; i++)
                Client.Run("click " + Tip);
            Client.Run("wait 1");
            Assert.Contains("Text_Tip: 教学第5步", Commands.Show(Tip));
            Client.Run("click " + Tip);
            Assert.Empty(Commands.Show(Tip));

            Client.Run("server call onNoviceRoundEnd [3]", "wait 1.5");
            Assert.Contains("Text_Result: 恭喜过关", Commands.Show("Canvas/TutorialBattle/ResultFrame"));
            Client.Run("wait 2");
            Assert.Equal(new object[] { 102 }, Client.Sent("reqEnterNovice").Last().Args);

            Client.Run("server call respEnterNovice [102, 2]", Snapshot, "wait 1");
            Assert.Contains("Text_Title: 教学第2关", Commands.Show("Canvas/TutorialBattle"));
            Assert.Equal(2, Client.Sent("reqBeReady").Length);
        }

        // J30: the teacher's side (hero 0, no skill of its own) loads in full: the load catches nothing.
        [Fact]
        public void Tutorial_TheTeachersSideLoadsWithoutAnError()
        {
            Client.Run("click " + Pve + "Button_Tut", "click Main Camera/IconParent/Icons[1]_1", "click Main Camera/Black_TutBattleFrame/Frame/Bottom/Button_Enter");
            Client.Type("server set spaceType 4", "server set inBattle 1", Teacher, Snapshot, "server event addSpaceGeometryMapping [\"battle\"]", "wait 4");
            Assert.DoesNotContain("<color=#C50909FF>", log.ToString());
        }

        // How a tutorial level ends: a loss asks for the same level again; passing the last level
        // (105) or the portrait's leave button leave the tutorial for its map.
        [Theory]
        [InlineData("Icons[1]_1", 101, "server call onLadderBattleResult [0, 0, 1, 1, 60, 10]", "reqEnterNovice", "挑战失败")]
        [InlineData("Icons[1]_0", 105, "server call onNoviceRoundEnd [3]", "reqLeaveNovice", "恭喜过关")]
        [InlineData("Icons[1]_1", 101, "click MainManager/TalkScript", "reqLeaveNovice", null)]
        public void Tutorial_ALostLevelIsRetriedAndTheLastOrALeftLevelReturnsToTheMap(string icon, int level, string end, string request, string result)
        {
            StartTutorialLevel(icon);

            Client.Run(end);
            if (result == null)
                Client.Run("click MainManager/TalkScript/TalkExit");
            Client.Run("wait 1.5");
            if (result != null)
                Assert.Contains("Text_Result: " + result, Commands.Show("Canvas/TutorialBattle/ResultFrame"));
            Client.Run("wait 5");

            Assert.Equal(new object[] { level }, Client.Sent("reqEnterNovice").First().Args);
            if (request == "reqEnterNovice")
            {
                Assert.Equal(new object[] { level }, Client.Sent(request).Last().Args);
                Assert.NotNull(Commands.Find("MainManager"));
            }
            else
            {
                Assert.Single(Client.Sent(request));
                Assert.Null(Commands.Find("MainManager"));
                Assert.NotEmpty(Commands.Show("Main Camera/IconParent"));
            }
        }

        // The server opens a boss battle (space 5) against the virtual boss; the round starts.
        static void StartBossBattle()
        {
            Client.Run("server set spaceType 5", "server set inBattle 1",
                "server enter 2 Avatar {\"name\":\"boss\",\"nameB\":\"boss\",\"UID\":\"10002:ulong\",\"state\":2,\"spaceType\":5,\"inBattle\":1,\"heroID\":2,\"equipID\":0,\"heroLevel\":1,\"heroMaxHp\":10}",
                "server set 2 heroID 2",
                "server call battleDataInit [1, {\"values\":[{\"id\":1,\"typeID\":1,\"posID\":0,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]",
                "server call 2 battleDataInit [0, {\"values\":[{\"id\":11,\"typeID\":2,\"posID\":1,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]",
                "server event addSpaceGeometryMapping [\"battle\"]", "wait 3", "server call battleStart", "server call roundStart [1, 60, 0]");
        }

        // J31: the illusory map's battle ends on its own result panel: stamina, power and HP, the
        // remark a quick win earns; its exit button goes back to the map.
        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void Illusory_TheBossBattleEndsOnItsResultPanelWithStaminaPowerAndHp(int win, bool remarks)
        {
            Client.Run("server call onSendIllusoryTemplate [0, 4, 0, 0, 0, 0, 0]", "server set illusoryPower 4", "click " + Pve + "ButtonRect_EntryIllusory",
                "click " + Pve + "Black_EntryIllusory/Frame/Bottom/Button_New", "click Main Camera/IconParent/Icons[1]_1",
                "click Main Camera/Panel_Battle/Frame/Bottom/Button_Attack");
            StartBossBattle();
            Assert.Single(Client.Sent("reqBeReady"));

            Client.Run("server set illusoryPower 7", "server set illusoryHP 8", "server call onIllusoryBattleResult [1, 1, 50, 30, 1]",
                "server call onLadderBattleResult [" + win + ", 30, 1, 1, 50, 10]", "wait 12");

            string shown = Commands.Show("MainManager/GameEndIllusory_Black");
            Assert.Contains("Text_St: 50", shown);            // stamina 60 less the 10 the battle cost
            Assert.Contains("Text_AddPower: + 3", shown);
            Assert.Contains("Text_IllHp: 8", shown);
            Assert.Equal(remarks ? "Remarks\n  Remark2\n" : "Remarks\n", Commands.Show("MainManager/GameEndIllusory_Black/StatPanel/Remarks"));
            Assert.Empty(Commands.Show("MainManager/GameEndExpedition_Black"));

            Client.Run("click MainManager/GameEndIllusory_Black/ButtonExit", "wait 4");
            Assert.Single(Client.Sent("reqExitBattle"));
            Assert.Contains("Text_Hp: 8", Commands.Show("Main Camera/Text_Hp"));
        }

        // J32: a town's battle ends on the expedition result panel; back on the map, the attack panel
        // of the town reopens by itself.
        [Fact]
        public void Expedition_ATownBattleEndsOnItsPanelAndTheTownsAttackPanelReopens()
        {
            PveTests.OpenExpedition();
            Client.Run("click Main Camera/M_MapExpedition/TownsParent/Town_3",
                "click Main Camera/M_MapExpedition/Black_FightList/Frame/Bottom/Button_Attack", "server call respEnterExpeditionBattle [0]");
            StartBossBattle();

            Client.Run("server set expeditionExp 40", "server call onExpeditionBattleResult [3, 1, 50, 30, 1]",
                "server call onLadderBattleResult [1, 30, 1, 1, 50, 10]", "wait 15");
            Assert.Contains("Text_St: 50", Commands.Show("MainManager/GameEndExpedition_Black"));
            Assert.Empty(Commands.Show("MainManager/GameEndIllusory_Black"));

            Client.Run("click MainManager/GameEndExpedition_Black/ButtonExit", "wait 6");
            Assert.Single(Client.Sent("reqExitBattle"));
            Assert.Contains("Labels", Commands.Show("Main Camera/M_MapExpedition/Black_FightList"));
        }
    }
}
