using System.IO;
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GameObject = UnityEngine.GameObject;

namespace Game.Tests
{
    // The home (search, rest, music), the shop (treasures, waiting heroes, top-up, gold to copper),
    // items used on the main hero and the limited-time hero publish.
    public class HomeShopTests
    {
        const string Home = "Main Camera/D_Home";
        const string Shop = "Main Camera/G_Shop";
        const string NewHero = "[1, {\"HeroID\": HERO, \"EquipID\": 0, \"SoldierID1\": -1, \"SoldierID2\": -1, \"SoldierID3\": -1, \"SoldierID4\": -1, \"SoldierID5\": -1, \"Stamina\": 60, \"HeroHp\": 1, \"Level\": 1, \"Exp\": 0, \"lastDate\": 0, \"recruitPriceType\": 1, \"recruitPrice\": 0, \"recruitDate\": 0, \"Abilities\": [], \"AbilityPoint\": 0}, HERO, 0]";

        static int exceptions;

        static void LoginAtHome()
        {
            Scenes.Login("tester");
            exceptions = UnityEngine.Debug.ExceptionCount;
            Client.Type("call UI_ShowMode Click_SwitchUIScene 1", "wait 1");
        }

        // starts a search (1 hero/copper, 2 hero/gold, 3 treasure/copper, 4 treasure/gold) and skips its music
        static void StartSearch(int mode)
        {
            Client.Type("call Finding Click_Finding " + mode, "wait 2", "call Finding Click_WaitingEnd", "wait 1");
        }

        [Fact]
        public void HomeSearch_KnockingTheDoorThriceVisitsAHeroWithCopperAndShowsTheFind()
        {
            LoginAtHome();
            StartSearch(1);
            Client.Type("press " + Home + "/DoorScript", "press " + Home + "/DoorScript");
            Assert.Empty(Client.Sent("reqVisitHero"));

            Client.Type("press " + Home + "/DoorScript", "wait 0.5");
            Assert.Equal(new object[] { 0, 0 }, Assert.Single(Client.Sent("reqVisitHero")).Args);

            Client.Type("server call respVisitHero " + NewHero.Replace("HERO", "5"), "wait 3");
            Assert.Contains("寻得主将 晋文公", Commands.Show(Home + "/Plane_Finding"));
            Assert.Contains("(1/5)", Commands.Show(Home + "/Text_MoreFind"));
            Client.NoFaults(exceptions);
        }

        [Fact]
        public void HomeSearch_OpeningTheBoxVisitsATreasureWithGold()
        {
            LoginAtHome();
            StartSearch(4);
            Client.Type("call Touch3DBox Click_Button_OpenBox", "wait 0.5");
            Assert.Equal(new object[] { 1, 0 }, Assert.Single(Client.Sent("reqVisitEquip")).Args);

            Client.Type("server call respVisitEquip [0, {\"equipID\": 0}, 0, 2]", "wait 3");
            Assert.Contains("(1/5)", Commands.Show(Home + "/Text_MoreFind"));
            Client.NoFaults(exceptions);
        }

        [Theory]
        [InlineData("copper", 19, 1)]
        [InlineData("gold", 9, 2)]
        [InlineData("gold", 9, 4)]
        public void HomeSearch_WithoutTheSearchFeeDoesNotStart(string money, int balance, int mode)
        {
            LoginAtHome();
            Client.Type("server set " + money + " " + balance);
            StartSearch(mode);

            Assert.False(Commands.Find(Home + "/Plane_Finding").activeSelf);
            Client.Type("call Touch3DDoor Click_Button_KnockDoor", "call Touch3DBox Click_Button_OpenBox", "wait 0.5");
            Assert.Empty(Client.Sent("reqVisitHero"));
            Assert.Empty(Client.Sent("reqVisitEquip"));
        }

        [Fact]
        public void HomeSearch_OpensAtMostFiveTimesASearch()
        {
            LoginAtHome();
            StartSearch(3);
            for (int i = 0; i < 5; i++)
                Client.Type("call Touch3DBox Click_Button_OpenBox", "wait 0.5", "server call respVisitEquip [0, {\"equipID\": 0}, 0, 2]", "wait 3");
            Assert.Contains("(5/5)", Commands.Show(Home + "/Text_MoreFind"));

            Client.Type("call Touch3DBox Click_Button_OpenBox", "wait 0.5");
            Assert.Equal(5, Client.Sent("reqVisitEquip").Length);
        }

        [Fact]
        public void Rest_SendsTheRequestAndEmptiesTheStoredRests()
        {
            LoginAtHome();
            Assert.Contains("Text_CountDown: 3", Commands.Show(Home + "/Button_Sleep"));

            Client.Type("call Sleep Click_EnterSleep");
            Assert.Single(Client.Sent("reqTakeReset"));

            Client.Type("server set lastTakeResetTimestamp " + LocalTime.GetLongTime(), "server call respTakeReset [60, 0]", "wait 1");
            Assert.Contains("Text_CountDown: 0", Commands.Show(Home + "/Button_Sleep"));
            Assert.False(Commands.Find(Home + "/Button_Sleep").GetComponent<Button>().interactable);
            Client.NoFaults(exceptions);
        }

        [Theory]
        [InlineData(10, "0", false)]
        [InlineData(45, "1", true)]
        [InlineData(75, "2", true)]
        public void Rest_StoresOneRestPerIntervalSinceTheLast(int minutesAgo, string rests, bool canRest)
        {
            Scenes.Login("tester");
            Client.Type("server set lastTakeResetTimestamp " + (LocalTime.GetLongTime() - minutesAgo * 60), "call UI_ShowMode Click_SwitchUIScene 1", "wait 1");

            Assert.Contains("Text_CountDown: " + rests + "\n", Commands.Show(Home + "/Button_Sleep"));
            Assert.Equal(canRest, Commands.Find(Home + "/Button_Sleep").GetComponent<Button>().interactable);
        }

        [Fact]
        public void HomeMusic_PanelSlidesInAndBack_AndThePlaqueKeepsItsText()
        {
            LoginAtHome();
            Assert.Contains("inputField: 牌匾", Commands.Show(Home));

            Client.Type("call Finding Click_OpenBGM", "wait 1");
            Assert.True(Commands.Find(Home + "/Panel_BGM").activeSelf);
            Client.Type("call Finding Click_Goback_BGMtoFind", "wait 1");
            Assert.False(Commands.Find(Home + "/Panel_BGM").activeSelf);

            Commands.Find(Home + "/inputField").GetComponent<InputField>().text = "张府";
            Client.Type("call Finding Click_InputPaiBian");
            Assert.Equal("张府", PlayerPrefs.GetString("PaiBianText"));
            Client.NoFaults(exceptions);
        }

        [Fact]
        public void Shop_BuyingATreasureAsksWithBothPricesAndSendsTheChosenCurrency()
        {
            LoginAtHome();
            Client.Type("call UI_ShowMode Click_SwitchUIScene 2", "wait 1", "call Eq_SetParament fn_GotoListPos 2 false");
            string row = Shop + "/List_Shop/Child1/Ref_ItemCell_0";
            Assert.Contains("Text_Name: 血石带钩", Commands.Show(row));

            Client.Type("click " + row + "/BuyButton_Both");
            string dialog = Commands.Show("Canvas/BuyManager/Panel_Buy");
            Assert.Contains("确定购买宝物 血石带钩 吗？", dialog);
            Assert.Contains("Text_Num: 1200", dialog);
            Assert.Contains("Text_Num: 30", dialog);

            Client.Type("call BuyManager click_BuyOK 0");
            Assert.Equal(new object[] { 3, 0 }, Assert.Single(Client.Sent("reqRecruitEquip")).Args);
            Assert.False(Commands.Find("Canvas/BuyManager/Panel_Buy").activeSelf);
            Client.NoFaults(exceptions);
        }

        [Theory]
        [InlineData("copper", 1199, 0)]
        [InlineData("gold", 29, 1)]
        public void Shop_BuyingWithoutEnoughMoneySendsNothing(string money, int balance, int copperOrGold)
        {
            LoginAtHome();
            Client.Type("call UI_ShowMode Click_SwitchUIScene 2", "wait 1", "call Eq_SetParament fn_GotoListPos 2 false");
            Client.Type("click " + Shop + "/List_Shop/Child1/Ref_ItemCell_0/BuyButton_Both");
            Client.Type("server set " + money + " " + balance, "call BuyManager click_BuyOK " + copperOrGold);

            Assert.Empty(Client.Sent("reqRecruitEquip"));
        }

        // hero 39 costs 60 gold; the player holds 2 of its poems (class 1, 10 gold each)
        [Theory]
        [InlineData(true, "40", 1)]
        [InlineData(false, "60", 2)]
        public void Shop_RecruitingAFoundHeroUsesThePoemsWhenTheSwitchIsOn(bool usePoems, string price, int sentFlag)
        {
            LoginAtHome();
            StartSearch(1);
            Client.Type("call Touch3DDoor Click_Button_KnockDoor", "wait 0.5", "server call respVisitHero " + NewHero.Replace("HERO", "39"), "wait 3");
            Client.Type("call Finding Click_OpenHeroSetting", "wait 1");
            GameObject row = Commands.Find("Main Camera/B_HeroSetting/List_Heros/List_Waiting").GetComponentsInChildren<Item_Parament>()
                .Single(p => p.ItemID == 39 && p.gameObject.name != "Ref_ItemCell").gameObject;
            Assert.Contains("Text_Num: 40", Commands.Show(Path(row) + "/BuyButton_Both"));

            Client.Type("click " + Path(row) + "/BuyButton_Both");
            Toggle poems = Commands.Find("Canvas/BuyManager/Panel_Buy/Frame_Buy/Toggle_UsePoetry").GetComponent<Toggle>();
            Assert.True(poems.isOn);
            poems.isOn = usePoems;
            Client.Type("call BuyManager Click_ToggleChange_UsePoetry");
            Assert.Contains("Text_Num: " + price, Commands.Show("Canvas/BuyManager/Panel_Buy/Frame_Buy/Bottom_Red/Button_Gold"));

            Client.Type("call BuyManager click_BuyOK 1");
            Assert.Equal(new object[] { 39, sentFlag }, Assert.Single(Client.Sent("reqRecruitHero")).Args);
            Client.NoFaults(exceptions);
        }

        [Fact]
        public void TopUp_ListsThePricesButOnlyLogsAClick()
        {
            LoginAtHome();
            Client.Type("call UI_ShowMode Click_SwitchUIScene 2", "wait 1", "call G_MainShop fn_ClickCurrentLabel 2");
            Assert.False(Commands.Find(Shop + "/List_Shop").activeSelf);
            string row = Shop + "/List_Charge/Child1/Ref_ItemCell_0";
            string shown = Commands.Show(row);
            Assert.Contains("Text_Name: 60金版", shown);
            Assert.Contains("Text_Num: 6\n", shown);

            int sent = GameServer.Received.Count;
            Commands.Find(row).GetComponent<Item_Parament>().Click_Charge();
            Client.Type("wait 1");
            Assert.Equal(sent, GameServer.Received.Count);
            Assert.Contains("200", Commands.Show("Main Camera/IF_MoneyInfo"));
            Client.NoFaults(exceptions);
        }

        // the window takes at most 100 gold, and never more than the player has
        [Theory]
        [InlineData(200, 100)]
        [InlineData(30, 30)]
        public void GoldToCopper_SendsTheChosenGoldUpToTheLimit(int gold, int sent)
        {
            LoginAtHome();
            Client.Type("server set gold " + gold, "call UI_ShowMode Click_SwitchUIScene 2", "wait 1");
            Client.Type("call TransCopper fn_OpenTransWindow", "call TransCopper Click_AddMoney 1000", "call TransCopper Click_SendTranslateCopper");

            Assert.Equal(new object[] { sent }, Assert.Single(Client.Sent("reqExchangeCoin")).Args);
            Assert.False(Commands.Find(Shop + "/Panel_TransCopper").activeSelf);
            Client.NoFaults(exceptions);
        }

        // J13: the limit follows the gold held at each opening: 30 once, then 500 allows 100 again
        [Fact]
        public void GoldToCopper_TheLimitRisesWithTheGoldHeld()
        {
            LoginAtHome();
            Client.Type("server set gold 30", "call UI_ShowMode Click_SwitchUIScene 2", "wait 1", "call TransCopper fn_OpenTransWindow", "call TransCopper Click_SendTranslateCopper");
            Client.Type("server set gold 500", "call TransCopper fn_OpenTransWindow", "call TransCopper Click_AddMoney 1000");

            Assert.Contains("Text_MaxNum: 100", Commands.Show(Shop + "/Panel_TransCopper"));
            Client.Type("call TransCopper Click_SendTranslateCopper");
            Assert.Equal(new object[] { 100 }, Client.Sent("reqExchangeCoin").Last().Args);
            Client.NoFaults(exceptions);
        }

        [Fact]
        public void UseItem_AsksAboutTheMainHeroAndSendsTheItem()
        {
            LoginAtHome();
            Client.Type("server call respRecruitEquip [32, -1, 3, 0]");
            Client.Type("call UI_ShowMode Click_SwitchUIScene 7", "wait 1", "call HeroConfig fn_ClickCurrentLabel 3", "wait 1");
            string row = "Main Camera/B_HeroSetting/List_Equips_Main/Child1/Ref_ItemCell_0";
            Assert.Contains("Text_Name: 人参", Commands.Show(row));

            Commands.Find(row).GetComponent<Item_Parament>().Click_UseItem();
            Assert.Contains("对 秦始皇 使用人参？", Commands.Show("Canvas/BuyManager/Frame_UseItem"));
            Client.Type("call BuyManager Click_UseItem");
            Assert.Equal(new object[] { 32 }, Assert.Single(Client.Sent("reqUseItem")).Args);
            Assert.False(Commands.Find("Canvas/BuyManager/Frame_UseItem").activeSelf);
            Client.NoFaults(exceptions);
        }

        // logs in with the server's clock at that time; the publish check runs as the main UI opens
        static void LoginAt(int serverTime)
        {
            string script = File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "KBEngine", "login.json"));
            string copy = System.IO.Path.GetTempFileName();
            File.WriteAllText(copy, script.Replace("[\"onTimeInfo\", 1700000000, 8]", "[\"onTimeInfo\", " + serverTime + ", 8]"));
            GameServer.LoginScriptPath = copy;
            try { Scenes.Login("tester"); }
            finally { GameServer.LoginScriptPath = null; File.Delete(copy); }
        }

        [Fact]
        public void HeroPublish_InThePublishWindowOffersTheHeroForGold()
        {
            LoginAt(1592000000); // 2020-06-12
            exceptions = UnityEngine.Debug.ExceptionCount;
            string hero = "Canvas/Panel_HeroPublish/Panel_HeroPublish/Frame/BottomFrame/Sprite_BG1";
            string shown = Commands.Show(hero);
            Assert.Contains("Text_Name: 芈月", shown);
            Assert.Contains("Text_Num: 140", shown);

            Client.Type("click " + hero + "/BuyButton", "call BuyManager click_BuyOK 1");
            Assert.Equal(70, Assert.Single(Client.Sent("reqRecruitHero")).Args[0]);
            Client.NoFaults(exceptions);
        }

        [Theory]
        [InlineData(1591200000, true)]   // 2020-06-03, in the notice window
        [InlineData(1700000000, false)]  // 2023, no window
        public void HeroPublish_OutsideThePublishWindowSellsNothing(int now, bool noticeShown)
        {
            LoginAt(now);
            GameObject panel = Commands.Find("Canvas/Panel_HeroPublish/Panel_HeroPublish");
            Assert.Equal(noticeShown, panel.activeSelf);
            if (noticeShown)
                Assert.False(Commands.Find("Canvas/Panel_HeroPublish/Panel_HeroPublish/Frame/BottomFrame/Sprite_BG1/BuyButton").activeSelf);
        }

        static string Path(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                path = t.name + "/" + path;
            return path;
        }
    }
}
