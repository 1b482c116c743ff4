using System;
using System.IO;
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using GameObject = UnityEngine.GameObject;

namespace Game.Tests
{
    // The main UI around the login: log out and in again, kick-off, the main city's screens and
    // back button, queued notices, help pages, choosing a country, the new-player guide, settings.
    public class MainUiTests
    {
        // Logs in with the login script, its tutorial step replaced (100: the guide is done; 0: a new
        // player, whom the server also asks for a country).
        static void LoginAtGuideStep(int tutorialID)
        {
            string script = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "KBEngine", "login.json"))
                .Replace("\"tutorialID\": 100", "\"tutorialID\": " + tutorialID);
            if (tutorialID == 0)
                script = script.Replace("[\"onNoviceLevelsCompletely\"", "[\"onNeedChooseState\", [0, 5, 3, 3, 6, 7, 8]], [\"onNoviceLevelsCompletely\"");
            Scenes.Start();
            GameServer.LoginWith("tester", script);
            Engine.Run(1f);
            Assert.Empty(GameServer.Errors);
        }

        static bool Active(string path)
        {
            GameObject go = Commands.Find(path);
            return go != null && go.activeInHierarchy;
        }

        // J01: log out from the settings, the server is told, and logging in again reopens the main UI.
        [Fact]
        public void Logout_ReturnsToTitleAndTellsTheServer_LoginAgainReopensTheMainCity()
        {
            Scenes.Login("tester");

            Client.Run("call O_Setting Click_GoBackLogin");
            Client.Run("wait 1");

            Assert.True(Client.SentWith("reqExitGame"));
            Assert.False(SceneManager.GetSceneByName("MainUI").IsValid());
            Assert.Null(Commands.Find("Main Camera"));

            GameServer.Received.Clear();
            GameServer.Login("tester");
            Client.Run("wait 1");

            Assert.True(Active("Main Camera/A_MainCity"));
            Assert.Contains("5000", Commands.Show("Main Camera/IF_MoneyInfo"));
            Assert.True(Client.SentWith("reqLadderLastWeekRankList"));
        }

        // J01/J33: logging out from the settings and in again opens the main city, not the settings.
        [Fact]
        public void Logout_FromTheSettings_LoginAgainOpensTheMainCity()
        {
            Scenes.Login("tester");
            Client.Run("call Drag_City fn_ClickMainButton 6", "call O_Setting Click_GoBackLogin", "wait 1");
            Client.Run("server login tester", "wait 1");

            Assert.True(Active("Main Camera/A_MainCity"));
            Assert.False(Active("Main Camera/O_Setting"));
        }

        // J01/J33: the quit confirmation's confirm button tells the server and quits.
        [Fact]
        public void Quit_ConfirmTellsTheServerAndQuits()
        {
            Scenes.Login("tester");
            Client.Run("call Drag_City fn_ClickMainButton 6", "call O_Setting Click_OpenGameExit", "click UI/Panel_GameExit/Button_Ok");

            Assert.True(Client.SentWith("reqExitGame"));
            Assert.True(Application.isQuitting);
        }

        // J01: started again while a battle runs (a ladder battle, 1, or a boss battle, 5), the client
        // loads the battle and shows the server's state of it (round 3, the heroes' HP) instead of
        // starting a new one.
        [Theory]
        [InlineData(1)]
        [InlineData(5)]
        public void Relogin_IntoARunningBattle_ShowsTheServersBattle(int spaceType)
        {
            string script = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "KBEngine", "login.json"))
                .Replace("\"spaceType\": 0", "\"spaceType\": " + spaceType).Replace("\"inBattle\": 0", "\"inBattle\": 1");
            Scenes.Start();
            GameServer.LoginWith("tester", script);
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

        // J01: the server kicks the client off because the account logged in elsewhere.
        [Fact]
        public void KickOff_EarlyLogIn_ShowsTheNotice()
        {
            Scenes.Login("tester");

            Client.Run("server call onClientKickOff [0]");
            Client.Run("wait 0.5");

            Assert.Contains("账号已在别处登录", Commands.Show("World"));
        }

        // J02: a main-city button opens its screen; back returns to the main city.
        [Fact]
        public void SwitchScreen_ThenBack_ReturnsToTheMainCity()
        {
            Scenes.Login("tester");

            Client.Run("call UI_ShowMode Click_SwitchUIScene 2");
            Assert.True(Active("Main Camera/G_Shop"));
            Assert.False(Active("Main Camera/A_MainCity"));
            Assert.True(Active("Main Camera/BT_GoBack"));

            Client.Run("call UI_ShowMode fn_GoBack_Tut");
            Client.Run("wait 1");
            Assert.True(Active("Main Camera/A_MainCity"));
            Assert.False(Active("Main Camera/G_Shop"));
            Assert.False(Active("Main Camera/BT_GoBack"));
        }

        // J02: with the black fade on, the road sign's scene opens only once the screen is black.
        [Fact]
        public void QuickEnter_WithBlackFade_SwitchesBehindTheFade()
        {
            Scenes.Login("tester");
            PlayerPrefs.SetInt("UseBlackFade", 1);

            Client.Run("call UI_ShowMode Click_QuickEnterScene 0");
            Assert.True(Active("Main Camera/A_MainCity"));

            Client.Run("wait 2");
            Assert.True(Active("Main Camera/C_Court"));
            Assert.False(Active("Main Camera/A_MainCity"));
            Assert.False(UI_ShowMode.self.UI_BlackFade.gameObject.activeSelf);
        }

        // J02: notices queued at login open one at a time, and only from the main city.
        [Fact]
        public void QueuedNotices_OpenOneByOne_OnlyInTheMainCity()
        {
            Scenes.Login("tester");
            Client.Run("server call onLoginHeroInfosChange [[2], [], [1], []]");

            Client.Run("call UI_ShowMode Click_SwitchUIScene 2");
            Client.Run("call UI_ShowMode Click_NextTipsInfo");
            Assert.False(Active("Main Camera/Panel_Frame_Tips"));

            Client.Run("call UI_ShowMode fn_GoBack_Tut");
            Client.Run("wait 1");
            Client.Run("call UI_ShowMode Click_NextTipsInfo");
            string hero2 = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, 2, "heroName").ToString());
            Assert.Contains("主将即将离开：" + hero2, Commands.Show("Main Camera/Panel_Frame_Tips"));

            Client.Run("call UI_ShowMode Click_NextTipsInfo");
            string equip1 = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, 1, "equipName").ToString());
            string shown = Commands.Show("Main Camera/Panel_Frame_Tips");
            Assert.Contains(equip1, shown);
            Assert.DoesNotContain(hero2, shown);
            Assert.Empty(UI.inst.player().AllTips);
        }

        // J02: a help page shows its title and text, with the daily refresh hour filled in.
        [Fact]
        public void HelpPage_Find_ShowsTheRefreshHour()
        {
            Scenes.Login("tester");

            Client.Run("call UI_ShowMode Click_OpenHelp_Find");

            int hour = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "refreshDayTime").ToString().Split(':')[0]);
            string shown = Commands.Show("Main Camera/Panel_Frame_Help");
            Assert.Contains("寻访", shown);
            Assert.Contains(UI.inst.fn_GetTimeZoneOffset_Hour(hour).ToString("00") + ":00", shown);
            Assert.DoesNotContain("xxx", shown);
        }

        // J02/J33: the last road sign of the main city opens the settings; back returns.
        [Fact]
        public void SettingsRoadSign_OpensTheSettings_BackReturnsToTheMainCity()
        {
            Scenes.Login("tester");

            Client.Run("call Drag_City fn_ClickMainButton 6");
            Assert.True(Active("Main Camera/O_Setting"));
            Assert.False(Active("Main Camera/A_MainCity"));

            Client.Run("call UI_ShowMode fn_GoBack_Tut");
            Client.Run("wait 1");
            Assert.True(Active("Main Camera/A_MainCity"));
            Assert.False(Active("Main Camera/O_Setting"));
        }

        // J03: the server asks for a country; the panel preselects the lowest open salary, the
        // player picks another, the server confirms and the panel closes on the new flag.
        [Fact]
        public void ChooseCountry_PreselectsLowestSalary_SendsTheChoice_ClosesOnReply()
        {
            Scenes.Login("tester");
            Client.Run("server call onNeedChooseState [[0, 5, 3, 3, 6, 7, 8]]");

            Client.Run("call UI_ShowMode Click_AskSelectState");
            Assert.Equal(3, Z_SelectCountry.self.SelectCountry);
            Assert.Contains(JSonLoader.self.GetTableInfo(JSonLoader.self.CountryIntroduce, 3, "countryName").ToString(),
                Commands.Show("Main Camera/Panel_SelectCountry"));

            Client.Run("call Z_SelectCountry Click_SelectCountry 4");
            Client.Run("call Z_SelectCountry Click_Enter");
            Assert.True(Client.SentWith("reqChooseState", 4));
            Assert.True(Active("Main Camera/Panel_SelectCountry"));

            Client.Run("server call respChooseState [4, 0]");
            Assert.False(Active("Main Camera/Panel_SelectCountry"));
            Assert.Equal(4, UI.inst.player().Country);
            Assert.Same(GeneralResources.self.FlagSprites[4], UI_ShowMode.self.IF_PlayerInfo.transform.Find("Icon_Guo").GetComponent<Image>().sprite);
        }

        // J03/J04: a new player: step 0 asks for a country, the question's button opens the choice,
        // the reply moves to step 1 whose hint points home from the main city and at the search.
        [Fact]
        public void NewPlayerGuide_AsksForACountry_ThenPointsHomeAndAtTheSearch()
        {
            LoginAtGuideStep(0);
            Assert.Empty(Client.Sent("reqChooseState"));
            Assert.True(Active("Main Camera/TextFrame_Ask"));
            Client.Run("click Main Camera/TextFrame_Ask/Button_Ask");
            Assert.False(Active("Main Camera/TextFrame_Ask"));
            Client.Run("call Z_SelectCountry Click_Enter");
            Assert.True(Client.SentWith("reqChooseState", 3));

            Client.Run("server call respChooseState [3, 0]");
            Assert.True(Client.SentWith("reqSetTutorialID", 1));
            Assert.Contains("回到府邸", Commands.Show("Main Camera/TextFrame_Tips"));
            Assert.True(Active("Main Camera/GuideFrame"));

            Client.Run("call UI_ShowMode Click_SwitchUIScene 1");
            Assert.Contains("寻访主将", Commands.Show("Main Camera/TextFrame_Tips"));
        }

        // J33: each display toggle is stored as 1 (on) or 2 (off); the grid starts off, the rest on.
        [Theory]
        [InlineData("Toggle_ShowGrid", "Click_ToggleChange_Grid", "ShowBattleGrid", 2)]
        [InlineData("Toggle_ShowOutline", "Click_ToggleChange_Outline", "ShowBattleOutline", 1)]
        [InlineData("Toggle_ShowShadow", "Click_ToggleChange_Shadow", "ShowBattleShadow", 1)]
        [InlineData("Toggle_ShowView", "Click_ToggleChange_View", "ShowBattleView", 1)]
        [InlineData("Toggle_Shake", "Click_ToggleUseAttackShake", "UseAttackShake", 1)]
        [InlineData("Toggle_UseBlackFade", "Click_ToggleUseBlackFade", "UseBlackFade", 1)]
        public void SettingsToggle_StoresTheChoice(string toggle, string handler, string pref, int initial)
        {
            Scenes.Login("tester");
            Assert.Equal(initial, PlayerPrefs.GetInt(pref));
            Client.Run("call Drag_City fn_ClickMainButton 6");

            Client.Run("click Main Camera/O_Setting/Frame/Bottom/Group1/" + toggle);
            Client.Run("call O_Setting " + handler);

            Assert.Equal(3 - initial, PlayerPrefs.GetInt(pref));
        }

        // J33: the volume slider sets the global volume and the main sounds follow it.
        [Fact]
        public void SettingsVolume_SetsTheGlobalVolume()
        {
            Scenes.Login("tester");
            Client.Run("call Drag_City fn_ClickMainButton 6");

            Commands.Find("Main Camera/O_Setting/Frame/Bottom/Group1/Slider_Volume/Slider").GetComponent<Slider>().value = 0.25f;
            Client.Run("call O_Setting Drag_SliderVolume");

            Assert.Equal(0.25f, UI.inst.fn_GetGlobalVolume());
            Assert.Equal(0.25f, MainSound.self.GetComponent<AudioSource>().volume);
        }

        // J33: feedback is sent once per text, up to the daily limit; empty text is not sent.
        [Fact]
        public void SettingsFeedback_SendsOncePerText_UpToTheDailyLimit()
        {
            Scenes.Login("tester");
            Client.Run("call Drag_City fn_ClickMainButton 6");
            O_Setting setting = Commands.Find("Main Camera/O_Setting").GetComponent<O_Setting>();
            int limit = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "MessageNum").ToString());
            Assert.Contains("0/" + limit, Commands.Show("Main Camera/O_Setting"));

            setting.InputField_Message.text = "   ";
            Client.Run("call O_Setting Click_SendMessage");
            Assert.DoesNotContain(GameServer.Received, r => r.Method == "reqSendSuggest");

            setting.InputField_Message.text = "hello";
            setting.InputField_Email.text = "a@b.c";
            Client.Run("call O_Setting Click_SendMessage");
            Assert.True(Client.SentWith("reqSendSuggest", "hello", "a@b.c"));
            Assert.Contains("发送成功", Commands.Show("Main Camera/Panel_Frame_Tips"));
            Assert.Contains("1/" + limit, Commands.Show("Main Camera/O_Setting"));
            Assert.Equal("", setting.InputField_Message.text);

            setting.InputField_Message.text = "hello";
            Client.Run("call O_Setting Click_SendMessage");
            Client.Run("wait 0.5");
            Assert.Single(GameServer.Received, r => r.Method == "reqSendSuggest");
            Assert.Contains("请勿重复发送", Commands.Show("World"));

            for (int i = 2; i <= limit + 1; i++)
            {
                setting.InputField_Message.text = "text " + i;
                Client.Run("call O_Setting Click_SendMessage");
            }
            Client.Run("wait 0.5");
            Assert.Equal(limit, GameServer.Received.Count(r => r.Method == "reqSendSuggest"));
            Assert.Contains("数量超出限制", Commands.Show("World"));
        }

        // J33/J01: the quit button asks for confirmation.
        [Fact]
        public void SettingsQuit_ShowsTheExitConfirmation()
        {
            Scenes.Login("tester");
            Client.Run("call Drag_City fn_ClickMainButton 6");

            Client.Run("call O_Setting Click_OpenGameExit");

            Assert.True(UI.inst.Panel_GameExit.activeInHierarchy);
        }
    }
}
