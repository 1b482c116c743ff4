using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    // J30 tutorial levels, J31 illusory map and items, J32 expedition map: the main-UI side, from the
    // PVE panel's buttons to the map's icons and frames.
    public class PveTests : IDisposable
    {
        const string Pve = "Main Camera/Panel_Pve/";
        const string Expedition = "Main Camera/M_MapExpedition/";
        readonly Client.Captured log = Client.Capture();

        public PveTests()
        {
            Scenes.Login("tester");
        }

        public void Dispose()
        {
            log.Dispose();
        }

        // J30: back from the tutorial map, the city's challenge button brings the PVE panel back; the
        // tutorial map's first level icon opens its frame; a double tap on enter asks once.
        [Fact]
        public void Tutorial_ALevelOnTheMapShowsItsFrameAndIsEnteredOnce()
        {
            Client.Run("click " + Pve + "Button_Tut", "wait 1.5", "click Main Camera/BT_GoBack", "wait 1.5",
                "click Main Camera/A_MainCity/Button_ExpandList/ChallengeButton", "wait 1.5");
            Client.Run("click " + Pve + "Button_Tut", "click Main Camera/IconParent/Icons[1]_1");
            Assert.Contains("Text: 教学第1关", Commands.Show("Main Camera/Black_TutBattleFrame"));

            Client.Run("click Main Camera/Black_TutBattleFrame/Frame/Bottom/Button_Enter", "click Main Camera/Black_TutBattleFrame/Frame/Bottom/Button_Enter");

            Assert.Equal(new object[] { 101 }, Assert.Single(Client.Sent("reqEnterNovice")).Args);
        }

        // J31: a new map is made and saved (start, three battles, the final battle, the award box),
        // its first battle icon opens the battle frame, unscouted, and attacking asks for it; a refusal
        // opens no affect roulette.
        [Fact]
        public void Illusory_ANewMapIsBuiltSavedAndItsFirstBattleEntered()
        {
            Client.Run("server call onSendIllusoryTemplate [0, 4, 0, 0, 0, 0, 0]", "click " + Pve + "ButtonRect_EntryIllusory");
            Assert.Contains("Text_Content2: 新的挑战", Commands.Show(Pve + "Black_EntryIllusory"));

            Client.Run("click " + Pve + "Black_EntryIllusory/Frame/Bottom/Button_New", "click Main Camera/IconParent/Icons[1]_1");
            var saved = (List<object>)((Dictionary<string, object>)Assert.Single(Client.Sent("reqSetIllusoryDataList")).Args[0])["values"];
            Assert.Equal(new[] { 6, 1, 1, 1, 7, 8 }, saved.Select(e => (int)((Dictionary<string, object>)e)["iconType"]));
            Assert.Contains("Text_Hero: 未知", Commands.Show("Main Camera/Panel_Battle"));

            Client.Run("click Main Camera/Panel_Battle/Frame/Bottom/Button_Attack");
            Assert.Equal(new object[] { 1, 100 }, Assert.Single(Client.Sent("reqEnterIllusoryBattle")).Args);
            Client.Run("server call respEnterIllusoryBattle [5]");
            Assert.Empty(Commands.Show("Main Camera/Panel_BattleAward"));
        }

        // Without illusory HP no battle frame opens; skimming a battle costs copper, and only then
        // the affect roulette opens instead of a battle.
        [Theory]
        [InlineData("illusoryHP", 0, null, null)]
        [InlineData("copper", 50, "Panel_Frame_Tips", "Text_Content: 铜币不足")]
        [InlineData("copper", 5000, "Panel_BattleAward", "ButtonQian")]
        public void Illusory_SkimmingNeedsHpAndCopper(string property, int value, string panel, string shown)
        {
            Client.Run("server call onSendIllusoryTemplate [0, 4, 0, 0, 0, 0, 1]", "click " + Pve + "ButtonRect_EntryIllusory",
                "click " + Pve + "Black_EntryIllusory/Frame/Bottom/Button_New", "server set " + property + " " + value,
                "click Main Camera/IconParent/Icons[1]_1");
            Assert.Equal(panel != null, Commands.Show("Main Camera/Panel_Battle").Length > 0);
            if (panel == null)
                return;

            Client.Run("click Main Camera/Panel_Battle/Frame/Bottom/Button_AttackSkim");

            Assert.Contains(shown, Commands.Show("Main Camera/" + panel));
            Assert.Empty(Client.Sent("reqEnterIllusoryBattle"));
        }

        // An item names itself; a held elixir is used once, then its button is off.
        [Fact]
        public void Illusory_AnItemIsNamedAndUsedOnlyWhenHeld()
        {
            Client.Run("server call onSendIllusoryItemList [{\"values\": [{\"id\": 2, \"num\": 1}]}]", "click Main Camera/ItemIcons[1]");
            string shown = Commands.Show("Main Camera/Panel_ItemFrame");
            Assert.Contains("Text: 灵药", shown);
            Assert.Contains("Button_UseDrugs", shown);

            Client.Run("click Main Camera/Panel_ItemFrame/Frame/Bottom/Button_UseDrugs", "server call respIllusoryUseItem [2, 0, 0, 0]",
                "click Main Camera/ItemIcons[1]", "click Main Camera/Panel_ItemFrame/Frame/Bottom/Button_UseDrugs");

            Assert.Equal(new object[] { 2, 0 }, Assert.Single(Client.Sent("reqIllusoryUseItem")).Args);
        }

        // J31: a saved map (the start, a mystery room beside it, an inn, the award box) is continued;
        // the mystery room's wheel, spun, left and stopped, asks to open the room; the inn counts its rests.
        [Fact]
        public void Illusory_TheMysteryWheelIsSpunAndStopped_TheInnCountsItsRests()
        {
            Client.Run("""server call onSendIllusoryDataList [0, {"values": [{"isFeeder": 0, "id": 0, "posX": 550, "posY": 330, "iconType": 6, "num": 0, "view": 0, "isOpen": 1}, """
                + """{"isFeeder": 1, "id": 1, "posX": 340, "posY": 330, "iconType": 3, "num": 0, "view": 0, "isOpen": 0}, {"isFeeder": 1, "id": 4, "posX": 130, "posY": 330, "iconType": 3, "num": 0, "view": 0, "isOpen": 0}, {"isFeeder": 0, "id": 2, "posX": 550, "posY": 530, "iconType": 5, "num": 0, "view": 0, "isOpen": 0}, """
                + """{"isFeeder": 0, "id": 3, "posX": 550, "posY": 750, "iconType": 8, "num": 0, "view": 0, "isOpen": 0}]}]""", "click " + Pve + "ButtonRect_EntryIllusory",
                "click " + Pve + "Black_EntryIllusory/Frame/Bottom/Button_Continue", "wait 1", "click Main Camera/IconParent/Icons[3]_0",
                "click Main Camera/Panel_Mystery/ButtonRun", "wait 6", "click Main Camera/Panel_Mystery/Frame/Bottom/Button_Close",
                "click Main Camera/IconParent/Icons[3]_0", "click Main Camera/Panel_Mystery/ButtonStop", "wait 14"); // closed mid-spin, reopened
            Assert.Equal(1, Assert.Single(Client.Sent("reqIllusoryOpenMystery")).Args[0]); // the room's id
            Client.Run("click Main Camera/Panel_Mystery/Frame/Bottom/Button_Close", "click Main Camera/IconParent/Icons[3]_0#2", // the second room
                "click Main Camera/Panel_Mystery/ButtonRun", "wait 6", "click Main Camera/Panel_Mystery/ButtonStop", "wait 14");
            Assert.Equal(4, Client.Sent("reqIllusoryOpenMystery").Last().Args[0]);

            Client.Run("click Main Camera/Panel_Mystery/Frame/Bottom/Button_Close", "click Main Camera/IconParent/Icons[5]_0", "wait 1");
            Assert.Contains("Text_SleepNum: 3", Commands.Show("Main Camera/Panel_Inn"));
        }

        // J31: an unlock gain that passes the soldier's maximum fills the tip's bar to it, and the tip closes.
        [Fact]
        public void Illusory_AnUnlockGainPastTheMaximumEndsItsTip()
        {
            Client.Run("server call onSendIllusoryTemplate [1, 4, 0, 0, 0, 0, 0]", "server set illusoryUnlockValue 12", "wait 1.5");
            Assert.Contains("Text_CurNum: 10", Commands.Show("World/LevelUpQuestTips/Panel_UnlockSoldierUpdate"));
            Client.Run("wait 2");
            Assert.Empty(Commands.Show("World/LevelUpQuestTips/Panel_UnlockSoldierUpdate"));
        }

        // J32: a finished expedition offers three awards: the story, then the choice, labelled by
        // the offered awards; the second picked is the one sent.
        [Fact]
        public void Expedition_TheStoryLeadsToTheAwardChoiceAndThePickedAwardIsSent()
        {
            Client.Run("server call onChooseExpeditionAward [[1, 2, 3]]", "click " + Pve + "Button_Expedition", "wait 1");
            Assert.Contains("Text_Content: 战国纷争", Commands.Show(Expedition + "Black_StoryBG"));

            Client.Run("click " + Expedition + "Black_StoryBG/Frame/Button_Skip");
            Assert.Contains("Label: 目标2 目标奖励：铜币2000", Commands.Show(Expedition + "Black_ChooseAward/ItemGroup/Child2"));
            Client.Run("click " + Expedition + "Black_ChooseAward/ItemGroup/Child2", "click " + Expedition + "Black_ChooseAward/Button_Ok");

            Assert.Equal(new object[] { 2 }, Assert.Single(Client.Sent("reqChooseExpeditionAward")).Args);
        }

        // The expedition map of the town table: the player (state 1) holds towns 1 and 2; town 3
        // (state 2) borders town 2, town 5 (state 3) borders no town of the player.
        internal static void OpenExpedition()
        {
            Client.Run("server call onExpeditionInfo [1, 2]",
                "server call onExpeditionDataList [{\"values\": [" + string.Join(", ", Enumerable.Range(0, 15).Select(Town)) + "]}]",
                "click " + Pve + "Button_Expedition", "wait 2");
        }

        static string Town(int id)
        {
            string hero = "{\"heroID\": 2, \"equipID\": 0, \"hp\": 5, \"forceHpAdd\": 0, \"soldierID1\": 1, \"soldierID2\": 2, \"soldierID3\": 0, \"soldierID4\": 0, "
                + "\"soldier1HpAdd\": 0, \"soldier2HpAdd\": 0, \"soldier3HpAdd\": 0, \"soldier4HpAdd\": 0, \"forceAttckLevel\": 0, \"tryHardHelpLevel\": 0}";
            return "{\"townID\": " + id + ", \"isTown\": \"1:byte\", \"state\": " + (id + 1) / 2 + ", \"isCapital\": \"0:byte\", \"awardType\": 1, \"awardValue\": 0, "
                + "\"nextID\": 0, \"townPower\": 10, \"heroInfoList\": [" + hero + "]}";
        }

        [Fact]
        public void Expedition_AnEnemyTownBesideTheStateIsOpenedAndAttacked()
        {
            OpenExpedition();

            Client.Run("click " + Expedition + "TownsParent/Town_3");
            Assert.Contains("Text: 楚城1", Commands.Show(Expedition + "Black_FightList"));
            Client.Run("click " + Expedition + "Black_FightList/Frame/Bottom/Button_Attack");

            Assert.Equal(new object[] { 3 }, Assert.Single(Client.Sent("reqEnterExpeditionBattle")).Args);
        }

        [Fact]
        public void Expedition_AFarTownIsNotOpened()
        {
            OpenExpedition();

            Client.Run("click " + Expedition + "TownsParent/Town_5");

            Assert.Contains("距离太远", Commands.Show("World/DnyamicInfoManager"));
            Assert.Empty(Commands.Show(Expedition + "Black_FightList"));
        }

        [Fact]
        public void Expedition_NoAttackWithoutExpeditionHp()
        {
            OpenExpedition();
            Client.Run("server set expeditionHP 0");

            Client.Run("click " + Expedition + "TownsParent/Town_3", "click " + Expedition + "Black_FightList/Frame/Bottom/Button_Attack");

            Assert.Empty(Client.Sent("reqEnterExpeditionBattle"));
        }

        // With no expedition HP left, the expedition button opens the recovery, whose OK asks for it.
        [Fact]
        public void Expedition_WithoutHpTheRecoveryIsAskedFor()
        {
            Client.Run("server set expeditionHP 0", "server call onExpeditionInfo [1, 2]", "click " + Pve + "Button_Expedition", "click " + Pve + "Black_Recovery/Frame/Bottom/Button_Ok");
            Assert.Single(Client.Sent("reqExpeditionRecovery"));
            Assert.Empty(Commands.Show(Pve + "Black_Recovery"));
        }

        // Growing: a point spent on an ability raises it; a reset needs 20 gold.
        [Theory]
        [InlineData(10, 0)]
        [InlineData(200, 1)]
        public void Expedition_AbilityPointsAreSpentAndResetForGold(int gold, int resets)
        {
            OpenExpedition();
            Client.Run("server set expeditionGrowPoint 2", "click " + Expedition + "HpGroup/Button_Ability",
                "click " + Expedition + "Black_Ability/AbilityBottom/Child1/Button_Add", "server call respAddExpeditionAbility [1, 1, 0]");
            Assert.Equal(new object[] { 1 }, Assert.Single(Client.Sent("reqAddExpeditionAbility")).Args);
            Assert.Contains("Text_Cur: 1", Commands.Show(Expedition + "Black_Ability/AbilityBottom/Child1"));
            Assert.Contains("Text_Name: 生命强化", Commands.Show(Expedition + "Black_Ability/AbilityBottom/Child15")); // 15 raises the HP max
            Assert.Contains("Text_Name: 农夫强化", Commands.Show(Expedition + "Black_Ability/AbilityBottom/Child13")); // 13 is soldier 13's

            Client.Run("server set gold " + gold, "click " + Expedition + "Black_Ability/AbilityBottom/Button_Reset");

            Assert.Equal(resets, Client.Count("reqResetExpeditionGrowPoint"));
        }
    }
}
