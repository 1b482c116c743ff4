using System;
using System.IO;
using System.Linq;
using KBEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The start's typed commands (README): each line does its part and the program goes on.
    public class StartTests
    {
        // runs the lines as the start reads them; returns what they printed
        static string Run(params string[] lines)
        {
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                foreach (string line in lines)
                    Assert.True(Commands.Run(line));
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        [Fact]
        public void Call_ConvertsTheWordsToTheParameterTypesAndLeavesOptionalOnesToTheirDefaults()
        {
            Scenes.Login("tester");

            Run("call UI_ShowMode fn_SetCopper 777", "call UI_ShowMode fn_SwitchUIScene g_shop");

            Assert.Contains("Child0: 777", Commands.Show("Main Camera/IF_MoneyInfo/I_Bottom_Copper"));
            Assert.Same(UI_ShowMode.self.G_Shop, UI_ShowMode.self.CurFrame);
            Assert.False(UI_ShowMode.self.A_MainCity.activeSelf);
        }

        [Fact]
        public void Call_ReachesAComponentOnAHiddenObjectAndRunsAnEnumeratorAsACoroutine()
        {
            Scenes.Login("tester");
            CanvasGroup button = Commands.Find("Main Camera/A_MainCity/ButtonArray[0]").GetComponent<CanvasGroup>();
            button.alpha = 0;

            Run("call Drag_City IE_ShowOneButton 0", "wait 3");
            Assert.Equal(1f, button.alpha);

            Run("call UI_TouchSoldierAnim fn_CopyViewSoldier 0");
            Assert.False(UI_ShowMode.self.SoldierHierarchy.activeSelf);
            Assert.Equal(1, UI_ShowMode.self.SoldierHierarchy.transform.Find("SoldierParent").childCount);
        }

        [Fact]
        public void Key_IsDownForOneFrameOnly()
        {
            Scenes.Login("tester");

            Run("key q", "wait 1");

            Assert.Equal(1, Client.Count("reqDebugRefreshQuest"));
        }

        [Fact]
        public void Wait_RunsGameTimeSoTheMoneyLabelChangesAfterItsFlyEffect()
        {
            Scenes.Login("tester");

            Run("server set copper 6000");
            Assert.Contains("Child0: 5000", Commands.Show("Main Camera/IF_MoneyInfo/I_Bottom_Copper"));

            Run("wait 1.5");
            Assert.Contains("Child0: 6000", Commands.Show("Main Camera/IF_MoneyInfo/I_Bottom_Copper"));
        }

        [Fact]
        public void Show_PrintsTheActiveObjectsIndentedWithTheTextEachShows()
        {
            Scenes.Login("tester");
            Run("call UI_ShowMode fn_SwitchUIScene G_Shop");

            string shown = Commands.Show("Main Camera");

            Assert.Contains("\n  IF_MoneyInfo\n    I_Bottom_Copper\n      Icon_Copper\n        Child0: 5000\n", shown);
            Assert.Contains("\n  G_Shop\n", shown);
            Assert.DoesNotContain("A_MainCity", shown);
        }

        [Fact]
        public void AMalformedServerLine_IsReportedOnceAndTheNextLineRuns()
        {
            Scenes.Login("tester");

            string printed = Run("server call onTimeInfo [1,", "server set copper 100");

            Assert.Single(printed.Split('\n'), l => l.Contains("not JSON"));
            Assert.Contains("Child0: 100", Commands.Show("Main Camera/IF_MoneyInfo/I_Bottom_Copper"));
        }

        [Theory]
        [InlineData("jump", "unknown command: jump")]
        [InlineData("click Main Camera/NoSuchButton", "error: click: no object Main Camera/NoSuchButton")]
        [InlineData("call NoSuchPanel Click_Open", "error: call: no live NoSuchPanel")]
        [InlineData("call UI_ShowMode fn_SetCopper 1 2", "error: call: UI_ShowMode has no method fn_SetCopper taking 2 arguments")]
        [InlineData("key", "error: key: usage: key <KeyCode>")]
        [InlineData("wait", "error: wait: usage: wait <seconds>")]
        public void ALineThatCantBeCarriedOut_SaysWhyAndTheProgramGoesOn(string line, string said)
        {
            Scenes.Login("tester");

            string printed = Run(line, "call UI_ShowMode fn_SetCopper 777");

            Assert.Equal(said, printed.Split('\n')[0].TrimEnd());
            Assert.Contains("Child0: 777", Commands.Show("Main Camera/IF_MoneyInfo/I_Bottom_Copper"));
            Assert.False(Commands.Run("quit"));
        }
    }
}
