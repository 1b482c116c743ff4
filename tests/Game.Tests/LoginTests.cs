using System;
using System.IO;
using KBEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // J01: the title, logging in, the level and money the server sets, quit, log out, log in again.
    public class LoginTests
    {
        // Starts at the title and logs in with the login script, a text of it replaced: the
        // account's state on the server.
        internal static void LoginWith(string text, string replacement)
        {
            Scenes.Start();
            GameServer.LoginWith("tester", Script(text, replacement));
            Client.Run("wait 1");
        }

        internal static string Script(string text, string replacement)
        {
            string script = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "KBEngine", "login.json"));
            Assert.Contains(text, script);
            return script.Replace(text, replacement);
        }

        // the login script's last call, which opens the main UI: LoginWith(MainUiOpens, call + ", " + MainUiOpens)
        // lets the server make one more call before it
        internal const string MainUiOpens = "[\"onNoviceLevelsCompletely\"";

        [Fact]
        public void Title_Credits_Login_Level_Quit_LogOut_LogInAgain()
        {
            Scenes.Start();
            Client.Run("click UI/Panel_Title/Button_Staff");
            Assert.Contains("Panel_Staff", Commands.Show("UI/Panel_Title"));
            Client.Run("click UI/Panel_Title/Panel_Staff/Button_Close");
            Assert.DoesNotContain("Panel_Staff", Commands.Show("UI/Panel_Title"));

            Client.Run("server login tester", "wait 1");
            Assert.Equal("UI\n", Commands.Show("UI"));
            Assert.Contains("Text_PlayerName: tester", Commands.Show("Main Camera/IF_Parent/IF_PlayerInfo"));
            Assert.Contains("Child0: 5000", Commands.Show("Main Camera/IF_Parent/IF_MoneyInfo"));
            Assert.Contains("Child0: 200", Commands.Show("Main Camera/IF_Parent/IF_MoneyInfo"));
            Client.Run("server set playerExp 240", "wait 3");
            Assert.Contains("Text_LV: 3", Commands.Show("Main Camera/IF_Parent/IF_PlayerInfo"));

            Client.Run("click Main Camera/A_MainCity/ButtonArray[6]", "click Main Camera/O_Setting/Frame/Bottom/Button_Exit");
            Assert.Contains("Panel_GameExit", Commands.Show("UI"));
            Client.Run("click UI/Panel_GameExit/Button_Cancel");
            Assert.Equal("UI\n", Commands.Show("UI"));

            Client.Run("click Main Camera/O_Setting/Frame/Bottom/Button_Logout", "wait 1");
            Assert.True(Client.SentWith("reqExitGame"));
            Assert.Null(Commands.Find("Main Camera"));
            Assert.Contains("Panel_Title", Commands.Show("UI"));

            GameServer.Received.Clear();
            Client.Run("server login tester", "wait 1");
            Assert.Contains("Child0: 5000", Commands.Show("Main Camera/IF_Parent/IF_MoneyInfo"));
            Assert.True(Client.SentWith("reqLadderLastWeekRankList"));
            Assert.True(Commands.Find("Main Camera/A_MainCity").activeInHierarchy); // not the settings left
            Assert.False(Commands.Find("Main Camera/O_Setting").activeInHierarchy);

            Client.Run("click Main Camera/A_MainCity/ButtonArray[6]", "click Main Camera/O_Setting/Frame/Bottom/Button_Exit", "click UI/Panel_GameExit/Button_Ok");
            Assert.Equal(1, Client.Count("reqExitGame"));
            Assert.True(UnityEngine.Application.isQuitting);
        }

        // J01: started again while a battle runs (a ladder battle, 1, or a boss battle, 5), the client
        // loads the battle and shows the server's state of it (round 3, the heroes' HP) instead of
        // starting a new one.
        [Theory]
        [InlineData(1)]
        [InlineData(5)]
        public void Relogin_IntoARunningBattle_ShowsTheServersBattle(int spaceType)
        {
            Scenes.Start();
            GameServer.LoginWith("tester", Script("\"spaceType\": 0", "\"spaceType\": " + spaceType).Replace("\"inBattle\": 0", "\"inBattle\": 1"));
            Client.Run("wait 1", "server enter 2 Avatar {\"name\":\"opp\",\"nameB\":\"opp\",\"UID\":\"10002:ulong\",\"state\":2,\"spaceType\":" + spaceType + ",\"inBattle\":1,\"heroID\":2,\"equipID\":2,\"heroLevel\":1,\"heroMaxHp\":10}");
            Client.Run("server call battleDataInit [1, {\"values\":[{\"id\":1,\"typeID\":1,\"posID\":0,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]",
                "server call 2 battleDataInit [0, {\"values\":[{\"id\":11,\"typeID\":2,\"posID\":1,\"hp\":3,\"maxHP\":3}]}, [1,2,3], 1, 1, 10]",
                "server event addSpaceGeometryMapping [\"battle\"]", "wait 3");
            string side = "{\"avatarID\": @, \"actionPoint\": 2, \"remainTime\": 20, \"heroInfo\": {\"heroID\": @, \"heroHp\": HP, \"heroPos\": 2, \"heroPower\": 0, \"heroForce\": 0, \"heroSkill\": {\"buffList\": [], \"idList\": []}},"
                + " \"equipInfo\": {\"equipID\": 0, \"baozhuValue\": 0}, \"soldiersInfoList\": {\"values\": []}, \"barrackInfoList\": {\"values\": []}, \"enrageList\": [], \"teamsInfoList\": {\"values\": []}, \"reserveList\": []}";
            Client.Run("server call respBattleInfo [{\"space\": {\"spaceType\": " + spaceType + ", \"roundNum\": 3, \"actionAvatarID\": 1, \"redRound\": 0, \"dec\": 10, \"mapID\": 1, \"musicID\": 1}, \"player1\": "
                + side.Replace("@", "1").Replace("HP", "8") + ", \"player2\": " + side.Replace("@", "2").Replace("HP", "6") + "}, 1]", "wait 3");

            Assert.Contains("Text_DecRound: 3", Commands.Show("MainManager"));
            Assert.Contains("Text_HitPoint: 8", Commands.Show("Canvas/Player1_Parts"));
            Assert.Contains("Text_HitPoint: 6", Commands.Show("Canvas/Player2_Parts"));
            Assert.Empty(Client.Sent("reqBeReady"));
        }

        // J33: the title's language choice ignores a language the table has no column for
        [Fact]
        public void Language_WithoutAColumnInTheTableKeepsTheTexts()
        {
            Scenes.Login("tester");
            Client.Run("click Main Camera/A_MainCity/ButtonArray[6]", "click Main Camera/O_Setting/Frame/Bottom/Button_Logout", "wait 1");
            Client.Run("click UI/Panel_Title/Button_Language_en", "server login tester", "wait 1");
            Client.Run("click Main Camera/A_MainCity/ButtonArray[1]", "wait 1.5", "click Main Camera/D_Home/Button_Help");
            Assert.Contains("寻访", Commands.Show("Main Camera/Panel_Frame_Help"));
        }

        // only a login elsewhere (reason 0) puts the client out with a notice
        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void KickOff_OnlyALoginElsewhereShowsTheNotice(int reason, bool shown)
        {
            Scenes.Login("tester");
            Client.Run("server call onClientKickOff [" + reason + "]", "wait 0.5");
            Assert.Equal(shown, Commands.Show("World").Contains("账号已在别处登录"));
        }
    }
}
