using KBEngine;
using Xunit;

namespace Game.Tests
{
    // J36: the developer's debug and cheat keys of the main UI.
    public class DebugKeysTests
    {
        [Fact]
        public void CourtKeys_SendTheCheatRequestsAndShowTheTestTip()
        {
            Scenes.Login("tester");
            Client.Run("click Main Camera/A_MainCity/ButtonArray[0]", "wait 1.5");
            Client.Run("key M", "key Alpha1", "key Alpha2", "key Alpha3", "key Alpha4");

            Assert.Equal("reqSendMail(1, \"金版送上！\", \"为您送上一大箱金版，尽情享用吧！\", [{\"attachmentType\": 1, \"ID\": 1, \"num\": 1, \"extend\": 1}])",
                Assert.Single(Client.Sent("reqSendMail")).ToString());
            Assert.Equal("reqMatchAwardDebug(0, 1)", Assert.Single(Client.Sent("reqMatchAwardDebug")).ToString());
            Assert.Single(Client.Sent("reqIllusoryAwardDebug"));
            Assert.Single(Client.Sent("reqExpeditionAwardDebug"));
            Assert.Empty(Client.Sent("reqAddExpeditionGrowPoint")); // the expedition map's key 1 works only on its open map
            Assert.Contains("Text_Content: 宝物 已达购买上限", Commands.Show("Main Camera/Panel_Frame_Tips"));
        }

        // in the main city: Q refreshes the quests, F flies 500 copper to the money bar (an effect
        // only), P opens the side list at once
        [Fact]
        public void CityKeys_RefreshTheQuests_FlyCopper_OpenTheSideList()
        {
            Scenes.Login("tester");
            Client.Run("key Q", "key F", "key P");

            Assert.Single(Client.Sent("reqDebugRefreshQuest"));
            Assert.Contains("500", Commands.Show("Main Camera/CopyParent"));
            Assert.Contains("Child0: 5000", Commands.Show("Main Camera/IF_Parent/IF_MoneyInfo/I_Bottom_Copper"));
            Assert.Contains("ListFrame", Commands.Show("Main Camera/A_MainCity"));
        }
    }
}
