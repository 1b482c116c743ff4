using System.Linq;
using KBEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class LoginTests
    {
        [Fact]
        public void Login_OpensTheMainUiOnTheMainCityWithTheLoginScriptsMoney()
        {
            Scenes.Login("tester");

            Assert.True(UI_ShowMode.self);
            Assert.Same(UI_ShowMode.self.A_MainCity, UI_ShowMode.self.CurFrame);
            Assert.True(UI_ShowMode.self.A_MainCity.activeInHierarchy);
            string shown = Commands.Show("Main Camera/IF_MoneyInfo");
            Assert.Contains("5000", shown);
            Assert.Contains("200", shown);
            Assert.Contains("tester", Commands.Show("Main Camera/IF_PlayerInfo"));
            Assert.Contains(GameServer.Received, r => r.Method == "reqLadderLastWeekRankList");
            Assert.Empty(GameServer.Errors);
        }
    }
}
