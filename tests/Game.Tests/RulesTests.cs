using System;
using System.Linq;
using KBEngine;
using Xunit;

namespace Game.Tests
{
    // The rules the jobs rest on: the first login of a day, the scrolling lists, and how the
    // server's login lists are split between the held and the waiting lists.
    public class RulesTests
    {
        const string Sign = "Main Camera/A_MainCity/ButtonArray";
        const string Setting = "Main Camera/O_Setting";
        const string Config = "Main Camera/B_HeroSetting";

        // today's day number on the device's clock, as the server's day stamps count
        static int Today()
        {
            return (int)((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds / 86400);
        }

        // logs out from the settings and in again with that script, then opens the settings again
        static void LogInAgain(string script)
        {
            Client.Run("click " + Setting + "/Frame/Bottom/Button_Logout", "wait 1");
            GameServer.LoginWith("tester", script);
            Client.Run("wait 1", "click " + Sign + "[6]");
        }

        // the day's feedback count starts again only at the first login of a new day
        [Fact]
        public void NewDay_OnlyTheFirstLoginOfADayStartsTheFeedbackCountAgain()
        {
            Scenes.Login("tester");
            Client.Run("click " + Sign + "[6]", "input " + Setting + "/InputField_Message hello", "click " + Setting + "/Button_Send");
            Assert.Contains("Text_NumShow: 1/20", Commands.Show(Setting));

            LogInAgain(LoginTests.Script("[\"onTimeInfo\", 1700000000, 8]", "[\"onTimeInfo\", 1700000060, 8]"));
            Assert.Contains("Text_NumShow: 1/20", Commands.Show(Setting));
            LogInAgain(LoginTests.Script("[\"onTimeInfo\", 1700000000, 8]", "[\"onTimeInfo\", 1700086400, 8]"));
            Assert.Contains("Text_NumShow: 0/20", Commands.Show(Setting));
        }

        // a list dragged down and back shows the entries of its place (row 31: 人参) in the same rows
        [Fact]
        public void List_ScrollingShowsTheEntriesOfThePlaceInTheSameRows()
        {
            Scenes.Login("tester");
            Client.Run("click " + Sign + "[2]", "wait 1.5");
            string list = "Main Camera/G_Shop/List_Shop/Child1";
            int rows = Commands.Find(list).transform.childCount;
            foreach (var drag in new[] { Tuple.Create(200, "血石带钩"), Tuple.Create(400, "赤炎玉珩"), Tuple.Create(2400, "人参"), Tuple.Create(-3000, "琥珀带钩") })
            {
                Client.Run("scroll Main Camera/G_Shop/List_Shop " + drag.Item1);
                Assert.Contains("Text_Name: " + drag.Item2, Commands.Show(list));
                Assert.Equal(rows, Commands.Find(list).transform.childCount);
            }
        }

        static string Hero(int id, int lastDate)
        {
            return "{\"HeroID\": " + id + ", \"EquipID\": 0, \"SoldierID1\": -1, \"SoldierID2\": -1, \"SoldierID3\": -1, \"SoldierID4\": -1, \"SoldierID5\": -1, "
                + "\"Stamina\": 60, \"HeroHp\": 1, \"Level\": 1, \"Exp\": 0, \"lastDate\": " + lastDate + ", \"recruitPriceType\": 1, \"recruitPrice\": 0, "
                + "\"recruitDate\": 0, \"Abilities\": [], \"AbilityPoint\": 0}";
        }

        // heroes coming and going keep the hero list's rows in step with the heroes
        [Fact]
        public void List_AddingAndRemovingEntriesKeepsTheRowsInStep()
        {
            Scenes.Login("tester");
            string list = Config + "/List_Heros/List_Heros_Main/Scrooll_Parent";
            Client.Run("click Main Camera/IF_Parent/IF_HeroSetting", "wait 1");
            Client.Run("server call respDismissHero [3, 0]", "server call respDismissHero [2, 0]");
            Assert.DoesNotContain("Text_Name: 胡亥", Commands.Show(list));
            Assert.Contains("Text_Name: 秦始皇", Commands.Show(list));

            Client.Run("server call onUpdateHeroInfo [" + Hero(4, -1) + "]", "server call onUpdateHeroInfo [" + Hero(5, -1) + "]");
            Assert.Contains("Text_Name: 齐桓公", Commands.Show(list));
            Assert.Contains("Text_Name: 晋文公", Commands.Show(list));
            Client.Run("server call respDismissHero [5, 0]");
            Assert.DoesNotContain("Text_Name: 晋文公", Commands.Show(list));
            Assert.Contains("Text_Name: 齐桓公", Commands.Show(list));
        }

        // rows are recycled while scrolling, so a row added later takes a name no row beside it has:
        // 13 heroes scrolled to the end, five dismissed, one hired
        [Fact]
        public void List_ARowAddedAfterAScrollHasANameOfItsOwn()
        {
            Scenes.Login("tester");
            string list = Config + "/List_Heros/List_Heros_Main";
            Client.Run("click Main Camera/IF_Parent/IF_HeroSetting", "wait 1");
            for (int id = 4; id <= 13; id++)
                Client.Run("server call onUpdateHeroInfo [" + Hero(id, -1) + "]");
            Client.Run("scroll " + list + " 3000", "wait 0.3");
            for (int id = 13; id >= 9; id--)
                Client.Run("server call respDismissHero [" + id + ", 0]");
            Client.Run("server call onUpdateHeroInfo [" + Hero(20, -1) + "]");
            string[] rows = Commands.Show(list + "/Scrooll_Parent").Split('\n').Where(l => l.StartsWith("  Ref_ItemCell_")).ToArray();
            Assert.Equal(9, rows.Distinct().Count());
        }

        // a hero of the login list is in service (-1), waiting its last days, or gone
        [Theory]
        [InlineData(-1, true, null)]
        [InlineData(5, false, "5")]
        [InlineData(0, false, "0")]
        [InlineData(-3, false, null)]
        public void LoginLists_HeroesAreSplitByTheirLastDay(int daysLeft, bool inService, string waitingDays)
        {
            int stamp = daysLeft > 0 || daysLeft < -1 ? Today() + daysLeft : daysLeft;
            LoginTests.LoginWith(LoginTests.MainUiOpens, "[\"onHeroInfoList\", {\"values\": [" + Hero(5, stamp) + "]}], " + LoginTests.MainUiOpens);
            Client.Run("click Main Camera/IF_Parent/IF_HeroSetting", "wait 1");
            Assert.Equal(inService, Commands.Show(Config + "/List_Heros/List_Heros_Main").Contains("晋文公"));
            string waiting = Commands.Show(Config + "/List_Heros/List_Waiting");
            Assert.Equal(waitingDays != null, waiting.Contains("晋文公"));
            if (waitingDays != null)
                Assert.Contains("Child0: " + waitingDays + "\n", waiting);
        }

        // a treasure of the login list is held (usable, or a material with a count) or waits; a
        // 7-star favourite leaves the favourites
        [Theory]
        [InlineData(20, 1, 0, "0:byte", true, false)]
        [InlineData(20, 0, 3, "0:byte", true, false)]
        [InlineData(20, 0, 0, "0:byte", false, false)]
        [InlineData(7, 1, 0, "1:byte", true, true)]
        public void LoginLists_TreasuresAreSplitByUseAndCount(int id, int canUse, int num, string favorite, bool held, bool unfavoured)
        {
            LoginTests.LoginWith(LoginTests.MainUiOpens, "[\"onEquipInfoList\", {\"values\": [{\"equipID\": " + id + ", \"canUse\": \"" + canUse
                + ":byte\", \"lastDate\": " + (Today() + 2) + ", \"useRec1\": 0, \"useRec2\": 0, \"useCurr\": 0, \"num\": " + num + ", \"favorite\": \""
                + favorite + "\"}]}], " + LoginTests.MainUiOpens);
            Client.Run("click Main Camera/IF_Parent/IF_HeroSetting", "wait 1", "click " + Config + "/Label_Equips", "wait 1");
            string name = id == 7 ? "赤炎玉珩" : "赤玉指环";
            Assert.Equal(held, Commands.Show(Config + "/List_Equips/List_Equips_Main").Contains(name));
            Assert.Equal(!held, Commands.Show(Config + "/List_Equips/List_Waiting").Contains(name));
            Assert.Equal(unfavoured, Client.Count("reqRemoveEquipmentFromFavorites") > 0);
        }

        // a soldier type of the login list is usable or waits to be trained
        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void LoginLists_SoldierTypesAreSplitByUse(int canUse, bool usable)
        {
            LoginTests.LoginWith(LoginTests.MainUiOpens, "[\"onBarrackInfoList\", {\"values\": [{\"typeID\": 9, \"canUse\": \"" + canUse
                + ":byte\", \"lastDate\": -1}]}], " + LoginTests.MainUiOpens);
            Client.Run("click Main Camera/IF_Parent/IF_HeroSetting", "wait 1", "click " + Config + "/Label_Soldiers", "wait 1");
            Assert.Equal(usable, Commands.Show(Config + "/List_Soldiers/List_Soldiers_Main").Contains("马兵"));
            Assert.Equal(!usable, Commands.Show(Config + "/List_Soldiers/List_Waiting").Contains("马兵"));
        }
    }
}
