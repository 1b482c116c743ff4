using System.Linq;
using KBEngine;
using UnityEngine;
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
            int exceptions = Debug.ExceptionCount;
            Commands.Run("call UI_ShowMode fn_SwitchUIScene C_Court");

            foreach (string key in new[] { "M", "Alpha1", "Alpha2", "Alpha3", "Alpha4" })
                Commands.Run("key " + key);

            GameServer.Request mail = GameServer.Received.Single(r => r.Method == "reqSendMail");
            Assert.Equal("reqSendMail(1, \"金版送上！\", \"为您送上一大箱金版，尽情享用吧！\", [{\"attachmentType\": 1, \"ID\": 1, \"num\": 1, \"extend\": 1}])", mail.ToString());
            Assert.Equal("reqMatchAwardDebug(0, 1)", GameServer.Received.Single(r => r.Method == "reqMatchAwardDebug").ToString());
            Assert.Single(GameServer.Received, r => r.Method == "reqIllusoryAwardDebug");
            Assert.Single(GameServer.Received, r => r.Method == "reqExpeditionAwardDebug");
            Assert.Contains("Text_Content: 宝物 已达购买上限", Commands.Show("Main Camera/Panel_Frame_Tips"));
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        [Fact]
        public void KeyF_FliesFiveHundredCopperToTheMoneyBar()
        {
            Scenes.Login("tester");

            Commands.Run("key F");

            Assert.Contains("500", Commands.Show("Main Camera/CopyParent"));
            Assert.Contains("Child0: 5000", Commands.Show("Main Camera/IF_MoneyInfo/I_Bottom_Copper"));
        }
    }
}
