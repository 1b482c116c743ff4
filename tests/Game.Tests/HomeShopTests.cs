using System;
using KBEngine;
using Xunit;
using GameObject = UnityEngine.GameObject;

namespace Game.Tests
{
    // The home (search, rest, music, plaque), the shop (treasures, found heroes, top-up, gold to
    // copper), items used on the main hero and the limited-time hero publish.
    public class HomeShopTests
    {
        const string Sign = "Main Camera/A_MainCity/ButtonArray";
        const string Home = "Main Camera/D_Home";
        const string Search = "Main Camera/D_Home/Plane_Finding";
        const string Shop = "Main Camera/G_Shop";
        const string Dialog = "Canvas/BuyManager/Panel_Buy/Frame_Buy";
        const string Exchange = "Main Camera/G_Shop/Panel_TransCopper";
        const string Publish = "Canvas/Panel_HeroPublish/Panel_HeroPublish";
        const string NewHero = "[1, {\"HeroID\": HERO, \"EquipID\": 0, \"SoldierID1\": -1, \"SoldierID2\": -1, \"SoldierID3\": -1, \"SoldierID4\": -1, \"SoldierID5\": -1, \"Stamina\": 60, \"HeroHp\": 1, \"Level\": 1, \"Exp\": 0, \"lastDate\": 0, \"recruitPriceType\": 1, \"recruitPrice\": 0, \"recruitDate\": 0, \"Abilities\": [], \"AbilityPoint\": 0}, HERO, 0]";

        static bool Shown(string path)
        {
            GameObject go = Commands.Find(path);
            return go != null && go.activeInHierarchy;
        }

        // the device's clock, in seconds since 1970
        static long Now()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        static void LoginAtHome()
        {
            Scenes.Login("tester");
            Client.Run("click " + Sign + "[1]", "wait 1.5");
        }

        // starts a search with that button of the home (Panel_FindHero or Panel_FindEquip, copper
        // or gold) and waits out the waiting picture
        static void StartSearch(string button)
        {
            Client.Run("click " + Home + "/" + button, "wait 3");
        }

        // J09: the door opens on the third knock and asks for a hero; the find shows, and its view
        // button shows it among the waiting heroes.
        [Fact]
        public void HomeSearch_TheDoorOpensOnTheThirdKnock_TheFoundHeroWaitsInHeroSetting()
        {
            LoginAtHome();
            StartSearch("Panel_FindHero/Button_Copper");
            Client.Run("press " + Search + "/DoorUIGroup/DoorScript", "press " + Search + "/DoorUIGroup/DoorScript");
            Assert.Empty(Client.Sent("reqVisitHero"));
            Client.Run("press " + Search + "/DoorUIGroup/DoorScript", "wait 0.5");
            Assert.True(Client.SentWith("reqVisitHero", 0, 0));

            Client.Run("server call respVisitHero " + NewHero.Replace("HERO", "5"), "wait 3");
            Assert.Contains("寻得主将 晋文公", Commands.Show(Search));
            Assert.Contains("(1/5)", Commands.Show(Search + "/Text_MoreFind"));
            Client.Run("click " + Search + "/LastButtons/Button_View", "wait 1");
            Assert.False(Shown(Search));
            Assert.Contains("Text_Name: 晋文公", Commands.Show("Main Camera/B_HeroSetting/List_Heros/List_Waiting"));
        }

        // J09: the search screen shows how far a search reaches at level 1 (heroes 13, treasures 12).
        [Theory]
        [InlineData("Panel_FindHero/Button_Copper", "13")]
        [InlineData("Panel_FindEquip/Button_Copper", "12")]
        public void HomeSearch_ShowsTheSearchLimit(string button, string limit)
        {
            LoginAtHome();
            StartSearch(button);
            Assert.Contains("Text_MaxFindRange: 寻访上限 " + limit, Commands.Show(Home));
        }

        // J09: the box's open button asks for a treasure (here with gold), then each tap on the
        // box, five times a search; the first finds a treasure owned (the server gives 400 copper back),
        // the second an item
        [Fact]
        public void HomeSearch_TheBoxOpensAtMostFiveTimesASearch()
        {
            LoginAtHome();
            StartSearch("Panel_FindEquip/Button_Gold");
            string open = "click " + Search + "/BoxUIGroup/Button_Open";
            string find = "server call respVisitEquip [1, {\"equipID\": 1, \"canUse\": \"1:byte\", \"lastDate\": -1, \"useRec1\": 0, \"useRec2\": 0, \"useCurr\": 0, \"num\": 1, \"favorite\": \"0:byte\"}, 400, 1]";
            for (int i = 0; i < 5; i++, open = "click " + Search + "/BoxUIGroup/BoxScript", find = i == 1 ? "server call respVisitEquip [4, {\"equipID\": 32}, 2, 2]" : "server call respVisitEquip [0, {\"equipID\": 0}, 0, 2]")
            {
                Client.Run(open, "wait 0.5", find, "wait 3");
                if (i == 0)
                    Assert.Contains("(1/5)", Commands.Show(Search + "/Text_MoreFind"));
            }
            Assert.Contains("(5/5)", Commands.Show(Search + "/Text_MoreFind"));
            Client.Run(open, "wait 0.5");
            Assert.Equal(5, Client.Count("reqVisitEquip"));
            Assert.True(Client.SentWith("reqVisitEquip", 1, 0));
        }

        [Theory]
        [InlineData("copper", 19, "Panel_FindHero/Button_Copper", "铜币不足")]
        [InlineData("gold", 9, "Panel_FindHero/Button_Gold", "金版不足")]
        [InlineData("gold", 9, "Panel_FindEquip/Button_Gold", "金版不足")]
        public void HomeSearch_WithoutTheSearchFeeDoesNotStart(string money, int balance, string button, string tip)
        {
            LoginAtHome();
            Client.Run("server set " + money + " " + balance, "click " + Home + "/" + button, "wait 2");
            Assert.False(Shown(Search));
            Assert.Contains(tip, Commands.Show("Main Camera/Panel_Frame_Tips"));
        }

        // J10: resting sends the request and uses up the stored rests; the music panel slides in,
        // plays a row and slides back
        [Fact]
        public void Rest_AndTheMusicPanel()
        {
            LoginAtHome();
            Assert.Contains("Text_CountDown: 3", Commands.Show(Home + "/Button_Sleep"));
            Client.Run("click " + Home + "/Button_Sleep");
            Assert.Single(Client.Sent("reqTakeReset"));
            Client.Run("server set lastTakeResetTimestamp " + Now(), "server call respTakeReset [60, 0]", "wait 1");
            Assert.Contains("秦始皇 休息，体力恢复至 60", Commands.Show("Main Camera/Panel_Frame_Tips"));
            Assert.Contains("Text_CountDown: 0", Commands.Show(Home + "/Button_Sleep"));
            Client.Run("click " + Home + "/Button_Sleep");
            Assert.Single(Client.Sent("reqTakeReset"));

            Client.Run("click " + Home + "/Button_BGM", "wait 1");
            Assert.True(Shown(Home + "/Panel_BGM"));
            Client.Run("click " + Home + "/Panel_BGM/Panel_Scroll/Row2", "click " + Home + "/Panel_BGM/Button_Back", "wait 1.5");
            Assert.False(Shown(Home + "/Panel_BGM"));
            Assert.True(Shown(Home + "/Button_BGM"));
        }

        // J10: a rest is stored each interval (30 minutes) since the last, up to three; the button
        // takes a tap only with one stored
        [Theory]
        [InlineData(10, "0", 0)]
        [InlineData(45, "1", 1)]
        [InlineData(75, "2", 1)]
        public void Rest_StoresOneRestPerIntervalSinceTheLast(int minutesAgo, string rests, int sent)
        {
            Scenes.Login("tester");
            Client.Run("server set lastTakeResetTimestamp " + (Now() - minutesAgo * 60), "click " + Sign + "[1]", "wait 1.5");
            Assert.Contains("Text_CountDown: " + rests + "\n", Commands.Show(Home + "/Button_Sleep"));
            Client.Run("click " + Home + "/Button_Sleep");
            Assert.Equal(sent, Client.Count("reqTakeReset"));
        }

        // J10: the plaque's text is kept for the next login
        [Fact]
        public void Plaque_IsKeptForTheNextLogin()
        {
            LoginAtHome();
            Assert.Contains("inputField: 牌匾", Commands.Show(Home));
            Client.Run("input " + Home + "/inputField 张 府", "click Main Camera/BT_GoBack", "wait 1.5");
            Client.Run("click " + Sign + "[6]", "click Main Camera/O_Setting/Frame/Bottom/Button_Logout", "wait 1", "server login tester", "wait 1");
            Client.Run("click " + Sign + "[1]", "wait 1.5");
            Assert.Contains("inputField: 张 府", Commands.Show(Home));
        }

        // J11: a treasure's buy button asks with both prices; the copper button buys it. A book's row
        // (bought a few times a day) shows its own price and buys the book.
        [Theory]
        [InlineData(0, 2, "血石带钩", "1200", "30", 3)]
        [InlineData(3000, 2, "能力之书", "200", "5", 33)]
        public void Shop_BuyingATreasureAsksWithBothPricesAndSendsTheChosenCurrency(int scroll, int cell, string name, string copper, string gold, int item)
        {
            Scenes.Login("tester");
            Client.Run("click " + Sign + "[2]", "wait 1.5", "scroll " + Shop + "/List_Shop " + scroll);
            string row = Shop + "/List_Shop/Child1/Ref_ItemCell_" + cell;
            Assert.Contains("Text_Name: " + name, Commands.Show(row));

            Client.Run("click " + row + "/BuyButton_Both");
            string dialog = Commands.Show(Dialog);
            Assert.Contains("确定购买宝物 " + name + " 吗？", dialog);
            Assert.Contains("Text_Num: " + copper, dialog);
            Assert.Contains("Text_Num: " + gold, dialog);
            Client.Run("click " + Dialog + "/Bottom_Red/Button_Copper");
            Assert.True(Client.SentWith("reqRecruitEquip", item, 0));
            Assert.False(Shown(Dialog));
        }

        [Theory]
        [InlineData("copper", 1199, "Button_Copper", "铜币不足")]
        [InlineData("gold", 29, "Button_Gold", "金版不足")]
        [InlineData("gold", 200, "Button_Cancel", null)]
        public void Shop_WithoutEnoughMoneyOrCancelledNothingIsBought(string money, int balance, string button, string tip)
        {
            Scenes.Login("tester");
            Client.Run("click " + Sign + "[2]", "wait 1.5");
            Client.Run("click " + Shop + "/List_Shop/Child1/Ref_ItemCell_2/BuyButton_Both", "server set " + money + " " + balance);
            Client.Run("click " + Dialog + "/Bottom_Red/" + button, "wait 0.3");
            Assert.Empty(Client.Sent("reqRecruitEquip"));
            Assert.False(Shown(Dialog));
            if (tip != null)
                Assert.Contains(tip, Commands.Show("World/DnyamicInfoManager"));
        }

        // J11: hero 39 costs 60 gold; the player holds 2 of its poems (class 1, 10 gold each)
        [Theory]
        [InlineData("on", "40", 1)]
        [InlineData("off", "60", 2)]
        public void Shop_RecruitingAFoundHeroUsesThePoemsWhenTheSwitchIsOn(string poems, string price, int sentFlag)
        {
            LoginAtHome();
            StartSearch("Panel_FindHero/Button_Copper");
            Client.Run("click " + Search + "/DoorUIGroup/Button_Open", "wait 0.5", "server call respVisitHero " + NewHero.Replace("HERO", "39"), "wait 3");
            Client.Run("click " + Search + "/LastButtons/Button_View", "wait 1");
            string row = "Main Camera/B_HeroSetting/List_Heros/List_Waiting/Child1/Ref_ItemCell_0";
            Assert.Contains("Text_Name: 项燕", Commands.Show(row));

            Client.Run("click " + row + "/BuyButton_Both", "input " + Dialog + "/Toggle_UsePoetry " + poems);
            Assert.Contains("Text_Num: " + price, Commands.Show(Dialog + "/Bottom_Red/Button_Gold"));
            Client.Run("click " + Dialog + "/Bottom_Red/Button_Gold");
            Assert.True(Client.SentWith("reqRecruitHero", 39, sentFlag));
        }

        // J12: the top-up tab lists the prices; a row's buy button only logs its row, nothing is
        // sent or granted
        [Fact]
        public void TopUp_ListsThePricesButOnlyLogsAClick()
        {
            Scenes.Login("tester");
            Client.Run("click " + Sign + "[2]", "wait 1.5", "click " + Shop + "/Label_Charge");
            Assert.False(Shown(Shop + "/List_Shop"));
            string row = Shop + "/List_Charge/Child1/Ref_ItemCell_1";
            Assert.Contains("Text_Name: 300金版", Commands.Show(row));

            int sent = GameServer.Received.Count;
            using (Client.Captured printed = Client.Capture())
            {
                Client.Type("click " + row + "/BuyButton", "wait 1");
                Assert.Contains("充值 2", printed.ToString());
            }
            Assert.Equal(sent, GameServer.Received.Count);
            Assert.Contains("Child0: 200", Commands.Show("Main Camera/IF_Parent/IF_MoneyInfo"));
            Client.Run("click " + Shop + "/Label_Shop");
            Assert.True(Shown(Shop + "/List_Shop"));
        }

        // J13: the shop's exchange row (priced 0 copper and 0 gold) opens the window; the slider and
        // the step buttons choose the gold; the copper shown follows; send exchanges it.
        [Fact]
        public void GoldToCopper_TheSliderAndStepsChooseTheGold_SendExchangesIt()
        {
            Scenes.Login("tester");
            OpenExchange();
            Assert.Empty(Client.Sent("reqRecruitEquip"));
            Client.Run("input " + Exchange + "/slider 21");
            Assert.Contains("OutputText: 210", Commands.Show(Exchange));
            Client.Run("click " + Exchange + "/Button_Add10", "click " + Exchange + "/Button_Sub1");
            Assert.Contains("OutputText: 300", Commands.Show(Exchange));
            Client.Run("click " + Exchange + "/Button_Send");
            Assert.True(Client.SentWith("reqExchangeCoin", 30));
            Assert.False(Shown(Exchange));
        }

        // the shop's exchange row, scrolled to, and its buy button
        static void OpenExchange()
        {
            Client.Run("click " + Sign + "[2]", "wait 1.5", "scroll " + Shop + "/List_Shop 3000");
            string row = Shop + "/List_Shop/Child1/Ref_ItemCell_4";
            Assert.Contains("Text_Name: 兑换铜币", Commands.Show(row));
            Client.Run("click " + row + "/BuyButton_Both");
        }

        // J13: the limit follows the gold held at each opening: 30 once, then 500 allows 100 again;
        // with no gold the window offers 0 and sends nothing
        [Fact]
        public void GoldToCopper_TheLimitRisesWithTheGoldHeld()
        {
            Scenes.Login("tester");
            Client.Run("server set gold 30");
            OpenExchange();
            string reopen = "click " + Shop + "/List_Shop/Child1/Ref_ItemCell_4/BuyButton_Both";
            Client.Run("click " + Exchange + "/Button_Send", "server set gold 500", reopen);
            Assert.Contains("Text_MaxNum: 100", Commands.Show(Exchange));
            Client.Run("click " + Exchange + "/Button_Send", "server set gold 0", reopen);
            Assert.Contains("InputText: 0", Commands.Show(Exchange));
            Client.Run("click " + Exchange + "/Button_Send");
            Assert.Equal(2, Client.Count("reqExchangeCoin"));
        }

        // J13: the window takes at most 100 gold, and never more than the player has
        [Theory]
        [InlineData(200, 100)]
        [InlineData(30, 30)]
        public void GoldToCopper_SendsTheChosenGoldUpToTheLimit(int gold, int sent)
        {
            Scenes.Login("tester");
            Client.Run("server set gold " + gold);
            OpenExchange();
            Client.Run("input " + Exchange + "/slider 1000", "click " + Exchange + "/Button_Send");
            Assert.True(Client.SentWith("reqExchangeCoin", sent));
        }

        // J14: a held item's use button asks about the main hero; use sends it
        [Fact]
        public void UseItem_AsksAboutTheMainHeroAndSendsTheItem()
        {
            Scenes.Login("tester");
            Client.Run("server call respRecruitEquip [32, -1, 3, 0]", "click Main Camera/IF_Parent/IF_HeroSetting", "wait 1");
            Client.Run("click Main Camera/B_HeroSetting/Label_Equips", "wait 1");
            string row = "Main Camera/B_HeroSetting/List_Equips/List_Equips_Main/Scrooll_Parent/Ref_ItemCell_0";
            Assert.Contains("Text_Name: 人参", Commands.Show(row));

            Client.Run("click " + row + "/UseButton");
            Assert.Contains("对 秦始皇 使用人参？", Commands.Show("Canvas/BuyManager/Frame_UseItem"));
            Client.Run("click Canvas/BuyManager/Frame_UseItem/Frame/Bottom/Button_Use");
            Assert.True(Client.SentWith("reqUseItem", 32));
            Assert.False(Shown("Canvas/BuyManager/Frame_UseItem"));
        }

        // J15: in the publish window the panel offers the hero for gold; its picture opens the
        // hero's info, back reopens the panel; closed, the icon reopens it; buying sends the hero.
        // J22: the activity under way at login opens, queued after the panel, when the panel closes
        [Fact]
        public void HeroPublish_InThePublishWindowOffersTheHeroForGold()
        {
            LoginTests.LoginWith("[\"onUpdateActivityQuest\", []]", "[\"onTimeInfo\", 1592000000, 8], [\"onUpdateActivityQuest\", [{\"questID\": 1, \"questSchedule\": 1}]]"); // 2020-06-12
            string hero = Publish + "/Frame/BottomFrame/Sprite_BG1";
            Assert.Contains("Text_Name: 芈月", Commands.Show(hero));
            Assert.Contains("Text_Num: 140", Commands.Show(hero));

            Client.Run("click " + hero, "wait 0.5");
            Assert.False(Shown(Publish));
            Assert.Contains("芈月", Commands.Show("Main Camera/K_HeroData"));
            Client.Run("click Main Camera/BT_GoBack", "wait 0.5");
            Assert.True(Shown(Publish));
            Assert.False(Shown("Canvas/Panel_Activity/Panel_Activity"));
            Client.Run("click " + Publish + "/Frame/Button_Close", "click Canvas/Panel_HeroPublish/HeroPublishIcon");
            Assert.True(Shown(Publish));
            Assert.True(Shown("Canvas/Panel_Activity/Panel_Activity"));

            Client.Run("click " + hero + "/BuyButton", "click " + Dialog + "/Bottom_Red/Button_Gold");
            Assert.True(Client.SentWith("reqRecruitHero", 70, 2));
        }

        [Theory]
        [InlineData(1591200000, true)]   // 2020-06-03, in the notice window
        [InlineData(1590908400, false)]  // 2020-05-31 15:00 at the server, hours before the notice opens
        [InlineData(1700000000, false)]  // 2023, no window
        public void HeroPublish_OutsideThePublishWindowSellsNothing(int now, bool noticeShown)
        {
            LoginTests.LoginWith("[\"onTimeInfo\", 1700000000, 8]", "[\"onTimeInfo\", " + now + ", 8]");
            Assert.Equal(noticeShown, Shown(Publish));
            Assert.False(Shown(Publish + "/Frame/BottomFrame/Sprite_BG1/BuyButton"));
        }
    }
}
