using System.Linq;
using KBEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J30 tutorial levels, J31 illusory map and items, J32 expedition map: the main-UI side.
    public class PveTests
    {
        static IconParam Icon(int id) =>
            RandomMap.self.IconParent.GetComponentsInChildren<IconParam>().Single(p => p.id == id);

        [Fact]
        public void Tutorial_ALevelOnTheMapShowsItsFrameAndIsEnteredOnce()
        {
            Scenes.Login("tester");
            int exceptions = Debug.ExceptionCount;

            Commands.Run("call UI_ShowMode Click_SwitchUIScene 19");
            Icon(101).Click_IconType();
            Commands.Run("call RandomMap Click_Entry5TutBattle");
            Commands.Run("call RandomMap Click_Entry5TutBattle");

            Assert.Equal(UI_ShowMode.SwitchedScene.T_Tutorial, UI_ShowMode.self.CurScene);
            Assert.Contains("教学第1关", Commands.Show("Main Camera/Black_TutBattleFrame"));
            Assert.Equal(new object[] { 101 }, Assert.Single(Client.Sent("reqEnterNovice")).Args);
            Assert.Empty(GameServer.Errors);
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        [Fact]
        public void Illusory_ANewMapIsBuiltSavedAndItsFirstBattleEntered()
        {
            Scenes.Login("tester");
            int exceptions = Debug.ExceptionCount;
            Commands.Run("server call onSendIllusoryTemplate [0, 4, 0, 0, 0, 0, 0]");

            Commands.Run("call UI_ShowMode Click_SwitchUIScene 20");
            Icon(1).Click_IconType();
            Commands.Run("call RandomMap Click_TestEntryBattle false");

            var saved = (System.Collections.Generic.List<object>)((System.Collections.Generic.Dictionary<string, object>)
                Assert.Single(Client.Sent("reqSetIllusoryDataList")).Args[0])["values"];
            Assert.Equal(new[] { 6, 1, 1, 1, 7, 8 },
                saved.Select(e => (int)((System.Collections.Generic.Dictionary<string, object>)e)["iconType"]));
            Assert.Contains("Text_Hero: 未知", Commands.Show("Main Camera/Panel_Battle"));
            Assert.Equal(new object[] { 1, 100 }, Assert.Single(Client.Sent("reqEnterIllusoryBattle")).Args);
            Assert.Empty(GameServer.Errors);
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        // Skimming a battle needs illusory HP and the copper it costs; only then the affect roulette opens.
        [Theory]
        [InlineData("illusoryHP", 0, false)]
        [InlineData("copper", 50, false)]
        [InlineData("copper", 5000, true)]
        public void Illusory_SkimmingNeedsHpAndCopper(string property, int value, bool opens)
        {
            Scenes.Login("tester");
            int exceptions = Debug.ExceptionCount;
            Commands.Run("server call onSendIllusoryTemplate [0, 4, 0, 0, 0, 0, 1]");
            Commands.Run("call UI_ShowMode Click_SwitchUIScene 20");
            Commands.Run($"server set {property} {value}");

            Icon(1).Click_IconType();
            Commands.Run("call RandomMap Click_TestEntryBattle true");

            Assert.Equal(opens, RandomMap.self.Panel_BattleAward.gameObject.activeSelf);
            Assert.Equal(property == "copper" && !opens, RandomMap.self.Panel_Frame_Tips.gameObject.activeSelf);
            Assert.Empty(Client.Sent("reqEnterIllusoryBattle"));
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        [Fact]
        public void Illusory_AnItemIsNamedAndUsedOnlyWhenHeld()
        {
            Scenes.Login("tester");
            Commands.Run("server call onSendIllusoryItemList [{\"values\": [{\"id\": 2, \"num\": 1}]}]");

            Commands.Run("call RandomMap Click_Items 2");
            string shown = Commands.Show("Main Camera/Panel_ItemFrame");
            Commands.Run("call RandomMap Click_UseItem 2");
            Commands.Run("call RandomMap Click_UseItem 5");

            Assert.Contains("Text: 灵药", shown);
            Assert.Contains("Button_UseDrugs", shown);
            Assert.Equal(new object[] { 2, 0 }, Assert.Single(Client.Sent("reqIllusoryUseItem")).Args);
        }

        // The expedition map of the town table: the player (state 1) holds towns 1 and 2; town 3
        // (state 2) borders town 2, town 5 (state 3) borders no town of the player.
        static void OpenExpedition()
        {
            Scenes.Login("tester");
            Commands.Run("server call onExpeditionInfo [1, 2]");
            Commands.Run("server call onExpeditionDataList [{\"values\": [" + string.Join(", ", Enumerable.Range(0, 15).Select(Town)) + "]}]");
            Commands.Run("call UI_PVE Click_SwitchExpeditionScene");
        }

        static string Town(int id)
        {
            string hero = "{\"heroID\": 2, \"equipID\": 0, \"hp\": 5, \"forceHpAdd\": 0, \"soldierID1\": 1, \"soldierID2\": 2, \"soldierID3\": 0, \"soldierID4\": 0, "
                + "\"soldier1HpAdd\": 0, \"soldier2HpAdd\": 0, \"soldier3HpAdd\": 0, \"soldier4HpAdd\": 0, \"forceAttckLevel\": 0, \"tryHardHelpLevel\": 0}";
            return "{\"townID\": " + id + ", \"isTown\": \"1:byte\", \"state\": " + (id + 1) / 2 + ", \"isCapital\": \"0:byte\", \"awardType\": 1, \"awardValue\": 0, "
                + "\"nextID\": 0, \"townPower\": 10, \"heroInfoList\": [" + hero + "]}";
        }

        static void ClickTown(int id)
        {
            UnityEngine.EventSystems.EventSystem.Click(M_ExpeditionScript.self.TownsParent.GetChild(id).gameObject);
            Engine.Frame();
        }

        [Fact]
        public void Expedition_AnEnemyTownBesideTheStateIsOpenedAndAttacked()
        {
            OpenExpedition();
            int exceptions = Debug.ExceptionCount;

            ClickTown(3);
            Commands.Run("call M_ExpeditionScript Click_reqEnterExpeditionBattle");

            Assert.Equal(UI_ShowMode.SwitchedScene.M_Expedition, UI_ShowMode.self.CurScene);
            Assert.Contains("Text: 楚城1", Commands.Show("Main Camera/M_MapExpedition/Black_FightList"));
            Assert.Equal(new object[] { 3 }, Assert.Single(Client.Sent("reqEnterExpeditionBattle")).Args);
            Assert.Empty(GameServer.Errors);
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        [Fact]
        public void Expedition_AFarTownIsNotOpened()
        {
            OpenExpedition();

            ClickTown(5);

            Assert.False(M_ExpeditionScript.self.Black_FightList.activeSelf);
        }

        [Fact]
        public void Expedition_NoAttackWithoutExpeditionHp()
        {
            OpenExpedition();
            Commands.Run("server set expeditionHP 0");

            ClickTown(3);
            Commands.Run("call M_ExpeditionScript Click_reqEnterExpeditionBattle");

            Assert.Empty(Client.Sent("reqEnterExpeditionBattle"));
        }
    }
}
