using System;
using System.Linq;
using KBEngine;
using Xunit;

namespace Game.Tests
{
    // J30 tutorial levels, J31 illusory boss battles, J32 expedition battles: the battle side, from
    // the server loading the battle to the result and what the client asks next.
    public class PveBattleTests : IDisposable
    {
        readonly Client.Captured log = Client.Capture();
        readonly int exceptions;

        public PveBattleTests()
        {
            Scenes.Login("tester");
            exceptions = UnityEngine.Debug.ExceptionCount;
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

        static void SendTutorialSnapshot()
        {
            int me = GameServer.Player.id;
            Commands.Run("server call respBattleInfo [{\"space\": {\"spaceType\": 4, \"roundNum\": 1, \"actionAvatarID\": " + me
                + ", \"redRound\": 0, \"dec\": 0, \"mapID\": 1, \"musicID\": 1}, \"player1\": " + Side(me, 1) + ", \"player2\": " + Side(2, 70) + "}, 0]");
        }

        // The server opens the tutorial space (4) for the level the client asked for: the teacher
        // enters, the snapshot and the scene follow, then the battle starts.
        static void StartTutorialLevel(int level)
        {
            Commands.Run("call TutorialLevel fn_EntryLevel " + level);
            Commands.Run("server set spaceType 4");
            Commands.Run("server set inBattle 1");
            Commands.Run("server enter 2 Avatar {\"name\":\"teacher\",\"nameB\":\"teacher\",\"UID\":\"10002:ulong\",\"state\":2,\"spaceType\":4,\"inBattle\":1,\"heroID\":70,\"equipID\":0,\"heroLevel\":1,\"heroMaxHp\":10}");
            SendTutorialSnapshot();
            Commands.Run("server event addSpaceGeometryMapping [\"battle\"]");
            Commands.Run("wait 4");
            Commands.Run("server call battleStart");
        }

        [Fact]
        public void Tutorial_ALevelShowsItsTipsAndOnPassingGoesOnToTheNextLevel()
        {
            Commands.Run("call UI_ShowMode Click_SwitchUIScene 19");
            RandomMap.self.IconParent.GetComponentsInChildren<IconParam>().Single(p => p.id == 101).Click_IconType();
            Commands.Run("call RandomMap Click_Entry5TutBattle");
            StartTutorialLevel(101);

            Assert.Single(Client.Sent("reqBeReady"));
            Commands.Run("call TutorialBattle Click_NextTip"); // as the first round start does
            Commands.Run("wait 1");
            Assert.Contains("Text_Tip: 教学第1步", Commands.Show("Canvas/TutorialBattle/TipFrame"));
            Assert.False(TutorialBattle.self.isDoneTut); // the board takes only the step's move
            for (int i = 0; i < 5; i++)
                Commands.Run("call TutorialBattle Click_NextTip"); // a tap on the tip frame
            Assert.True(TutorialBattle.self.isDoneTut);
            Assert.Empty(Commands.Show("Canvas/TutorialBattle/TipFrame"));

            Commands.Run("server call onNoviceRoundEnd [3]");
            Commands.Run("wait 1.5");
            Assert.Contains("Text_Result: 恭喜过关", Commands.Show("Canvas/TutorialBattle/ResultFrame"));
            Commands.Run("wait 2");
            Assert.True(((Avatar)GameServer.Player).fn_isDoneLevel(101));
            Assert.Equal(new object[] { 102 }, Client.Sent("reqEnterNovice").Last().Args);

            // the server answers with the next level in the same battle scene
            Commands.Run("server call respEnterNovice [102, 2]");
            SendTutorialSnapshot();
            Commands.Run("wait 1");
            Assert.Contains("Text_Title: 教学第2关", Commands.Show("Canvas/TutorialBattle"));
            Assert.Equal(2, Client.Sent("reqBeReady").Length);
            Assert.Equal(102, TutorialLevel.self.fn_GetCurLevel());
            Client.NoFaults(exceptions);
        }

        // J30: the teacher's side (hero 0, no skill of its own) is set up in full: nothing is caught.
        [Fact]
        public void Tutorial_TheTeachersSideLoadsWithoutAnError()
        {
            StartTutorialLevel(101);
            Assert.Single(Client.Sent("reqBeReady"));
            Client.NoFaults(exceptions, log.ToString());
        }

        // How a tutorial level ends: a loss asks for the same level again, passing the last level or
        // the leave button leave the tutorial for the main UI.
        [Theory]
        [InlineData(101, "server call onLadderBattleResult [0, 0, 1, 1, 60, 10]", "reqEnterNovice", "挑战失败")]
        [InlineData(105, "server call onNoviceRoundEnd [3]", "reqLeaveNovice", "恭喜过关")]
        [InlineData(101, "call HeroTalk Click_LeaveNovice", "reqLeaveNovice", null)]
        public void Tutorial_ALostLevelIsRetriedAndTheLastOrALeftLevelReturnsToTheMainUi(int level, string end, string request, string result)
        {
            StartTutorialLevel(level);

            Commands.Run(end);
            Commands.Run("wait 1.5");
            if (result != null)
                Assert.Contains("Text_Result: " + result, Commands.Show("Canvas/TutorialBattle/ResultFrame"));
            Commands.Run("wait 5");

            if (request == "reqEnterNovice")
            {
                Assert.Equal(new object[] { level }, Client.Sent(request).Last().Args);
                Assert.Equal(2, Client.Sent(request).Length);  // the entry, then the retry
                Assert.NotNull(Commands.Find("MainManager"));
            }
            else
            {
                Assert.Single(Client.Sent(request));
                Assert.False(((Avatar)GameServer.Player).isLoadedBattle);
                Assert.Null(Commands.Find("MainManager"));
                Assert.True(UI_ShowMode.self.CurFrame.activeInHierarchy);
            }
            Client.NoFaults(exceptions);
        }

        // The server opens a boss battle (space 5) against the virtual boss; the round starts.
        static void StartBossBattle()
        {
            Commands.Run("server set spaceType 5");
            Commands.Run("server set inBattle 1");
            Commands.Run("server enter 2 Avatar {\"name\":\"boss\",\"nameB\":\"boss\",\"UID\":\"10002:ulong\",\"state\":2,\"spaceType\":5,\"inBattle\":1,\"heroID\":2,\"equipID\":0,\"heroLevel\":1,\"heroMaxHp\":10}");
            Commands.Run("server set 2 heroID 2");
            Commands.Run("server call battleDataInit [1, {\"values\":[{\"id\":1,\"typeID\":1,\"posID\":0,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]");
            Commands.Run("server call 2 battleDataInit [0, {\"values\":[{\"id\":11,\"typeID\":2,\"posID\":1,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]");
            Commands.Run("server event addSpaceGeometryMapping [\"battle\"]");
            Commands.Run("wait 3");
            Commands.Run("server call battleStart");
            Commands.Run("server call roundStart [1, 60, 0]");
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void Illusory_TheBossBattleEndsOnItsResultPanelWithStaminaPowerAndHp(int win, bool remarks)
        {
            Commands.Run("server call onSendIllusoryTemplate [0, 4, 0, 0, 0, 0, 0]");
            Commands.Run("server set illusoryPower 4");
            Commands.Run("call UI_ShowMode Click_SwitchUIScene 20");
            RandomMap.self.IconParent.GetComponentsInChildren<IconParam>().Single(p => p.id == 1).Click_IconType();
            Commands.Run("call RandomMap Click_TestEntryBattle false");
            StartBossBattle();
            Assert.Single(Client.Sent("reqBeReady"));

            Commands.Run("server set illusoryPower 7");
            Commands.Run("server set illusoryHP 8");
            Commands.Run("server call onIllusoryBattleResult [1, 1, 50, 30, 1]");
            Commands.Run("server call onLadderBattleResult [" + win + ", 30, 1, 1, 50, 10]");
            Commands.Run("wait 12");

            string shown = Commands.Show("MainManager/GameEndIllusory_Black");
            Assert.Contains("Text_St: 50", shown);            // stamina 60 less the 10 the battle cost
            Assert.Contains("Text_AddPower: + 3", shown);
            Assert.Contains("Text_IllHp: 8", shown);
            Assert.Contains("ButtonExit", shown);
            Assert.Equal(remarks, shown.Contains("Remark2")); // a won battle of minutes is marked swift
            Assert.Empty(Commands.Show("MainManager/GameEndExpedition_Black"));
            Assert.Empty(Commands.Show("MainManager/EndPanel"));

            Commands.Run("call MainManager fn_ExitBattle");
            Commands.Run("wait 3");
            Assert.Single(Client.Sent("reqExitBattle"));
            Assert.Null(Commands.Find("MainManager"));
            Client.NoFaults(exceptions);
        }

        [Fact]
        public void Expedition_ATownBattleEndsOnTheExpeditionResultPanel()
        {
            Commands.Run("server call onExpeditionInfo [1, 2]");
            Commands.Run("server call onExpeditionDataList [{\"values\": [{\"townID\": 3, \"isTown\": \"1:byte\", \"state\": 2, \"isCapital\": \"0:byte\", \"awardType\": 1, \"awardValue\": 0, \"nextID\": 0, \"townPower\": 10, \"heroInfoList\": []}]}]");
            Commands.Run("call UI_ShowMode Click_SwitchUIScene 20");
            ((Avatar)GameServer.Player).reqEnterExpeditionBattle(3);
            StartBossBattle();
            Assert.Single(Client.Sent("reqBeReady"));

            Commands.Run("server set expeditionExp 40");
            Commands.Run("server call onExpeditionBattleResult [3, 1, 50, 30, 1]");
            Commands.Run("server call onLadderBattleResult [1, 30, 1, 1, 50, 10]");
            Commands.Run("wait 15");

            string shown = Commands.Show("MainManager/GameEndExpedition_Black");
            Assert.Contains("Text_St: 50", shown);
            Assert.Contains("ButtonExit", shown);
            Assert.Equal(40, ExpeditionBattle.self.transform.Find("GameEndExpedition_Black/IllusoryPanel/Panel_IllPow/Slider_Power").GetComponent<UnityEngine.UI.Slider>().value);
            Assert.Empty(Commands.Show("MainManager/GameEndIllusory_Black"));
            Client.NoFaults(exceptions);
        }
    }
}
