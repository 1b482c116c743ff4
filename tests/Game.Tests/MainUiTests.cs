using System;
using KBEngine;
using Xunit;
using GameObject = UnityEngine.GameObject;

namespace Game.Tests
{
    // The main city's road signs and back button, queued notices, help pages, the tutorial's leave
    // question, choosing a country, the new-player guide and the settings.
    public class MainUiTests
    {
        const string Sign = "Main Camera/A_MainCity/ButtonArray";
        const string Tips = "Main Camera/Panel_Frame_Tips";
        const string Setting = "Main Camera/O_Setting";
        const string Countries = "Main Camera/Panel_SelectCountry";

        static bool Shown(string path)
        {
            GameObject go = Commands.Find(path);
            return go != null && go.activeInHierarchy;
        }

        // J02: the signs' button offers to hide the shown signs; a road sign opens its screen behind
        // the fade and back returns; the friends button
        // opens its overlay over the city without the info bar; the arena's lock is not open yet.
        [Fact]
        public void RoadSign_Back_FriendsOverlay_Lock()
        {
            Scenes.Login("tester");
            Assert.Contains("Text: 隐藏路标", Commands.Show("Main Camera/BT_MainButtonShow")); // the signs are shown
            Client.Run("click " + Sign + "[2]");
            Assert.True(Shown("Main Camera/A_MainCity"));
            Client.Run("wait 1.5");
            Assert.True(Shown("Main Camera/G_Shop"));
            Assert.False(Shown("Main Camera/A_MainCity"));
            Assert.True(Shown("Main Camera/BT_GoBack"));
            Assert.Contains("商店", Commands.Show("Main Camera/IF_Parent/IF_UINameInfo"));

            Client.Run("click Main Camera/BT_GoBack", "wait 1.5");
            Assert.True(Shown("Main Camera/A_MainCity"));
            Assert.False(Shown("Main Camera/G_Shop"));
            Assert.True(Shown("Main Camera/BT_MainButtonShow"));

            Client.Run("click Main Camera/BT_Friend");
            Assert.True(Shown("Main Camera/F_Friends"));
            Assert.False(Shown("Main Camera/IF_Parent"));
            Client.Run("click Main Camera/BT_GoBack");
            Assert.True(Shown("Main Camera/A_MainCity"));
            Assert.False(Shown("Main Camera/F_Friends"));

            Client.Run("click Main Camera/A_MainCity/ArenaLock", "wait 0.5");
            Assert.Contains("暂未开放", Commands.Show("World/DnyamicInfoManager"));
        }

        // J02: notices the server queues at login open one at a time in the main city, the next
        // when one is closed; a notice closed elsewhere leaves the next waiting.
        [Fact]
        public void QueuedNotices_OpenOneByOne_OnlyInTheMainCity()
        {
            string notices = "[\"onLoginHeroInfosChange\", [2], [], [1], []], ";
            LoginTests.LoginWith(LoginTests.MainUiOpens, notices + LoginTests.MainUiOpens);
            Assert.Contains("主将即将离开：胡亥,", Commands.Show(Tips));
            Client.Run("click " + Tips + "/Frame/Button_Close");
            Assert.Contains("琥珀带钩,", Commands.Show(Tips));
            Client.Run("click " + Tips + "/Frame/Button_Close");
            Assert.False(Shown(Tips));

            LoginTests.LoginWith(LoginTests.MainUiOpens, notices + LoginTests.MainUiOpens);
            Client.Run("click " + Sign + "[2]", "wait 1.5", "click " + Tips + "/Frame/Button_Close");
            Client.Run("click Main Camera/BT_GoBack", "wait 1.5");
            Assert.False(Shown(Tips));
        }

        // J02: the search's help page gives the daily refresh (5:00 in the server's zone) in the
        // device's zone.
        [Theory]
        [InlineData(8)]
        [InlineData(-5)]
        public void HelpPage_GivesTheRefreshHourInTheDevicesZone(int serverZone)
        {
            LoginTests.LoginWith("[\"onTimeInfo\", 1700000000, 8]", "[\"onTimeInfo\", 1700000000, " + serverZone + "]");
            Client.Run("click " + Sign + "[1]", "wait 1.5", "click Main Camera/D_Home/Button_Help");

            int device = (int)Math.Round(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours);
            string shown = Commands.Show("Main Camera/Panel_Frame_Help");
            Assert.Contains("寻访", shown);
            Assert.Contains("每日" + ((5 - serverZone + device) % 24 + 24) % 24 + ":00刷新", shown);
            Client.Run("click Main Camera/Panel_Frame_Help/Frame/Button_Close");
            Assert.False(Shown("Main Camera/Panel_Frame_Help"));
        }

        // J02: back in the tutorial, while it is still required, asks first: cancel stays on the
        // tutorial's map, leaving returns to the main city. (The map itself is not checked here:
        // loading it faults until the maps are mended.)
        [Fact]
        public void TutorialBack_AsksFirst_CancelStays_LeaveReturns()
        {
            Scenes.Start();
            GameServer.LoginWith("tester", LoginTests.Script("[101, 102, 200]", "[101, 102]"));
            Client.Type("wait 1");
            Assert.True(Shown("Main Camera/Panel_RandomMap"));
            Client.Run("click Main Camera/BT_GoBack");
            Assert.True(Shown("Main Camera/Panel_GoBack_Tut"));
            Client.Run("click Main Camera/Panel_GoBack_Tut/Button_Cancel");
            Assert.False(Shown("Main Camera/Panel_GoBack_Tut"));
            Assert.True(Shown("Main Camera/Panel_RandomMap"));

            Client.Run("click Main Camera/BT_GoBack", "click Main Camera/Panel_GoBack_Tut/Button_OK", "wait 1.5");
            Assert.True(Shown("Main Camera/A_MainCity"));
            Assert.False(Shown("Main Camera/Panel_RandomMap"));
        }

        // J03: a new player whom the server asks for a state is asked at the guide's first step, and
        // nothing is chosen for him; the question's button opens the country panel, which preselects
        // the lowest open salary; a state that pays nothing is closed; enter sends the choice and the
        // panel closes on the reply.
        [Fact]
        public void ChooseCountry_TheGuideAsks_ThePanelPreselectsTheLowestSalary_SendsTheChoice()
        {
            Scenes.Start();
            GameServer.LoginWith("tester", LoginTests.Script("\"tutorialID\": 100", "\"tutorialID\": 0")
                .Replace(LoginTests.MainUiOpens, "[\"onNeedChooseState\", [0, 5, 3, 3, 6, 7, 8]], " + LoginTests.MainUiOpens));
            Client.Run("wait 1");
            Assert.Empty(Client.Sent("reqChooseState"));
            Client.Run("click Main Camera/TextFrame_Ask/Button_OK");
            Assert.False(Shown("Main Camera/TextFrame_Ask"));
            Assert.Contains("Text_Name: 燕国", Commands.Show(Countries));

            Client.Run("click " + Countries + "/SelectCountryParent/Country1");
            Assert.Contains("Text_Name: 燕国", Commands.Show(Countries));
            Client.Run("click " + Countries + "/SelectCountryParent/Country4");
            Assert.Contains("Text_Name: 韩国", Commands.Show(Countries));

            Client.Run("click " + Countries + "/EnterButton");
            Assert.True(Client.SentWith("reqChooseState", 4));
            Assert.True(Client.SentWith("reqSetTutorialID", 1));
            Assert.True(Shown(Countries));
            Client.Run("server call respChooseState [4, 0]");
            Assert.False(Shown(Countries));
        }

        // J04: the guide's hint points home, then at the search; at the buying step at the shop,
        // then at a treasure's buy button, and with the buy dialog open at its confirm button.
        [Fact]
        public void NewPlayerGuide_PointsAtEachStepsButton()
        {
            LoginTests.LoginWith("\"tutorialID\": 100", "\"tutorialID\": 1");
            Assert.Contains("回到府邸", Commands.Show("Main Camera/TextFrame_Tips"));
            Client.Run("click " + Sign + "[1]", "wait 1.5");
            Assert.Contains("寻访主将", Commands.Show("Main Camera/TextFrame_Tips"));

            LoginTests.LoginWith("\"tutorialID\": 100", "\"tutorialID\": 8");
            Assert.Contains("点击商店", Commands.Show("Main Camera/TextFrame_Tips"));
            Client.Run("click " + Sign + "[2]", "wait 1.5");
            Assert.Contains("购买宝物", Commands.Show("Main Camera/TextFrame_Tips"));
            Client.Run("click Main Camera/G_Shop/List_Shop/Child1/Ref_ItemCell_2/BuyButton_Both");
            Assert.False(Shown("Main Camera/TextFrame_Tips"));
            Assert.True(Shown("Main Camera/GuideFrame"));
            Client.Run("click Canvas/BuyManager/Panel_Buy/Frame_Buy/Bottom_Red/Button_Copper");
            Assert.True(Client.SentWith("reqRecruitEquip", 3, 0));
        }

        // J33: the last road sign opens the settings; feedback typed in the box is sent with its
        // spaces, once per text, never empty; with the black fade turned off back switches at once.
        [Fact]
        public void Settings_Feedback_BlackFadeOff_Back()
        {
            Scenes.Login("tester");
            Client.Run("click " + Sign + "[6]");
            Assert.Contains("Text_NumShow: 0/20", Commands.Show(Setting));

            Client.Run("click " + Setting + "/Button_Send");
            Assert.Empty(Client.Sent("reqSendSuggest"));
            Client.Run("input " + Setting + "/InputField_Message hello world", "input " + Setting + "/InputField_Email a@b.c");
            Client.Run("click " + Setting + "/Button_Send");
            Assert.True(Client.SentWith("reqSendSuggest", "hello world", "a@b.c"));
            Assert.Contains("发送成功", Commands.Show(Tips));
            Assert.Contains("Text_NumShow: 1/20", Commands.Show(Setting));
            Client.Run("click " + Tips + "/Frame/Button_Close", "input " + Setting + "/InputField_Message hello world");
            Client.Run("click " + Setting + "/Button_Send", "wait 0.5");
            Assert.Single(Client.Sent("reqSendSuggest"));
            Assert.Contains("请勿重复发送", Commands.Show("World/DnyamicInfoManager"));

            Client.Run("click " + Setting + "/Frame/Bottom/Group1/Toggle_UseBlackFade", "click Main Camera/BT_GoBack");
            Assert.True(Shown("Main Camera/A_MainCity"));
            Assert.False(Shown(Setting));
        }

        // J33: at most the day's number of texts (20) are sent, each different
        [Fact]
        public void SettingsFeedback_UpToTheDailyLimit()
        {
            Scenes.Login("tester");
            Client.Run("click " + Sign + "[6]");
            for (int i = 1; i <= 21; i++)
                Client.Run("input " + Setting + "/InputField_Message text " + i, "click " + Setting + "/Button_Send");
            Client.Run("wait 0.5");
            Assert.Equal(20, Client.Count("reqSendSuggest"));
            Assert.Contains("数量超出限制", Commands.Show("World/DnyamicInfoManager"));
        }
    }
}
