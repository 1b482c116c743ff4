using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using KBEngine;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The rules every job rests on: the data tables, the word filter, the texts and their language,
    // random names, the login clock and day, the scrolling lists and the login lists of the avatar.
    public class RulesTests : IDisposable
    {
        int exceptions;

        public RulesTests()
        {
            Scenes.Login("tester");
            exceptions = UnityEngine.Debug.ExceptionCount;
        }

        public void Dispose()
        {
            Localization.language = "cn";
        }

        static Avatar Player { get { return UI.inst.player(); } }

        // --- data tables ---

        [Theory]
        [InlineData(1, "heroName", "IDS_HEROTABLE_Name1", true)]
        [InlineData(99999, "heroName", "", false)] // an absent row
        [InlineData(1, "noSuchField", "", true)]   // an absent field
        public void Tables_GetTableInfoGivesTheFieldOrAnEmptyText(int id, string field, string value, bool rowFound)
        {
            JSonLoader json = JSonLoader.self;
            Assert.Equal(value, json.GetTableInfo(json.HeroSkillList, id, field).ToString());
            Assert.Equal(rowFound, json.GetTableRow(json.HeroSkillList, id) != null);
        }

        [Theory]
        [InlineData("2", true)]
        [InlineData("999", false)]
        public void Tables_GetTableRowByValueFindsTheFirstRowWithTheValue(string type, bool found)
        {
            JSonLoader json = JSonLoader.self;
            JsonData row = json.GetTableRow_ByValue(json.HeroAbilityList, "type", type);
            Assert.Equal(found, row != null);
            if (found)
                Assert.Equal(type, row["type"].ToString());
        }

        // --- word filter ---

        [Theory]
        [InlineData("cn", "你是傻瓜吗", "你是**吗", true)]
        [InlineData("cn", "傻瓜去死啊", "****啊", true)]
        [InlineData("cn", "你好吗", "你好吗", false)]
        [InlineData("en", "你是傻瓜吗", "你是傻瓜吗", false)]
        public void WordFilter_MasksListedWordsOnlyInChinese(string language, string text, string shown, bool tip)
        {
            Localization.language = language;
            Assert.Equal(shown, DFACheck.self.fn_FilterStr(text));
            Engine.Frame();
            Assert.Equal(tip, Commands.Show("World/DnyamicInfoManager").Contains("带有敏感词汇!"));
        }

        // --- texts and language ---

        [Fact]
        public void Localization_AMissingKeyShowsTheKey_SwitchingLanguageShowsTheTextsAgain()
        {
            Assert.Equal("IDS_NO_SUCH_KEY", Localization.Get("IDS_NO_SUCH_KEY"));

            Transform name = Commands.Find("Main Camera/IF_PlayerInfo").transform;
            Text text = name.GetComponentInChildren<Text>();
            UI.fn_SetExtText(text.transform, "IDS_1VS1_Challenge");
            string cn = Localization.Get("IDS_1VS1_Challenge");
            Assert.Equal(cn, text.text);

            Client.Type("call LanguageChoice Click_SwitchLanguages en"); // the table has no English texts
            Assert.Equal("IDS_1VS1_Challenge", text.text);
            Client.Type("call LanguageChoice Click_SwitchLanguages cn");
            Assert.Equal(cn, text.text);
            Client.NoFaults(exceptions);
        }

        // --- random names ---

        [Theory]
        [InlineData("cn", "SSSSSA|SSSSSB|AAAAAB")]                          // cut to 6 characters
        [InlineData("en", "SSSSSAAAAABBBBB|SSSSSBBBBB|AAAAABBBBB")]        // up to 16 letters
        public void RandomName_IsCutToTheLanguagesLimit(string language, string names)
        {
            NameListLoder names_ = NameListLoder.self; // one five-letter part in each name table
            names_.nameA = JsonMapper.ToObject("{\"0\": {\"id\": 0, \"text\": \"AAAAA\"}}");
            names_.nameB = JsonMapper.ToObject("{\"0\": {\"id\": 0, \"text\": \"BBBBB\"}}");
            names_.nameS = JsonMapper.ToObject("{\"0\": {\"id\": 0, \"text\": \"SSSSS\"}}");
            Localization.language = language;
            string[] allowed = names.Split('|');
            for (int i = 0; i < 50; i++)
                Assert.Contains(names_.fn_GetRandomName(), allowed);
        }

        // --- login clock and day ---

        [Theory]
        [InlineData(3600)]
        [InlineData(-86400)]
        public void Clock_FollowsTheServerTimeOfTheLogin(int aheadSeconds)
        {
            Client.Type("server call onTimeInfo [" + (LocalTime.GetLongTime() + aheadSeconds) + ", 8]");
            double off = (UI.inst.fn_GetCorrectNow() - DateTime.Now).TotalSeconds;
            Assert.InRange(off, aheadSeconds - 3, aheadSeconds + 3);
            Client.NoFaults(exceptions);
        }

        [Theory]
        [InlineData(8, "2024/01/01 08:00:00", 2, 18)]
        [InlineData(-5, "2024/07/01 19:00:00", 22, 3)]
        public void Clock_ServerTimesAreShownInTheDevicesZone(int serverZone, string serverTime, int serverHour, int utcHour)
        {
            Client.Type("server call onTimeInfo [" + LocalTime.GetLongTime() + ", " + serverZone + "]");
            DateTime utc = DateTime.ParseExact(serverTime, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture).AddHours(-serverZone);
            string local = DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.Equal(local, UI.inst.fn_GetTimeZoneOffset(serverTime));
            Assert.Equal("not a time", UI.inst.fn_GetTimeZoneOffset("not a time"));

            int localZone = (int)Math.Round(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours);
            Assert.Equal(((utcHour + localZone) % 24 + 24) % 24, UI.inst.fn_GetTimeZoneOffset_Hour(serverHour));
        }

        [Fact]
        public void Clock_OnlyTheFirstLoginOfADayIsANewDay()
        {
            Assert.True(UI.inst.isChangeDay_Login);
            Client.Type("server call onTimeInfo [1700000060, 8]"); // the login script's day, a minute later
            Assert.False(UI.inst.isChangeDay_Login);
            Client.Type("server call onTimeInfo [1700086400, 8]"); // the next day
            Assert.True(UI.inst.isChangeDay_Login);
            Client.NoFaults(exceptions);
        }

        // --- scrolling lists ---

        static string RowNum(CopyItem.Root_SetParament list, int i)
        {
            return list.fn_GetItemRect(i).Find("Text_Num").GetComponent<Text>().text;
        }

        // the list positions the rows show now
        static int[] Shown(CopyItem.Root_SetParament list)
        {
            return Enumerable.Range(0, list.DictList.Count).Where(i => list.fn_GetItemRect(i) != null).ToArray();
        }

        [Fact]
        public void List_ScrollingRecyclesTheRowsAndEachShowsItsEntry()
        {
            Client.Type("call UI_ShowMode Click_SwitchUIScene 8");
            Book1_Heros list = Book1_Heros.self;
            Transform content = list.fn_GetItemRect(0).parent;
            Transform[] rows = content.Cast<Transform>().ToArray();
            Assert.InRange(rows.Length, 2, list.DictList.Count - 3);
            float high = list.Ref_ItemCell.GetComponent<RectTransform>().sizeDelta.y;

            foreach (int pos in new[] { 1, 2, 3, 2, 1, 0 })
            {
                Client.Type("call Book1_Heros fn_GotoListPos " + pos + " false");
                Assert.Equal(Enumerable.Range(pos, rows.Length), Shown(list));
                Assert.True(rows.ToHashSet().SetEquals(content.Cast<Transform>())); // the same rows, moved
                foreach (int i in Shown(list))
                {
                    Assert.Equal(list.DictList[i]["id"].ToString("000"), RowNum(list, i));
                    Assert.Equal(-high * i, list.fn_GetItemRect(i).anchoredPosition.y);
                }
            }

            Client.Type("call Book1_Heros fn_GotoListPos 3 false", "call Book1_Heros fn_SetInitParament");
            Assert.Equal(Enumerable.Range(0, rows.Length), Shown(list));
            Assert.Equal(list.DictList[0]["id"].ToString("000"), RowNum(list, 0));
            Assert.Equal(rows.Length, content.childCount);
            Client.NoFaults(exceptions);
        }

        static string HeroJson(int id, int lastDate)
        {
            return "{\"HeroID\": " + id + ", \"EquipID\": 0, \"SoldierID1\": -1, \"SoldierID2\": -1, \"SoldierID3\": -1, \"SoldierID4\": -1, \"SoldierID5\": -1, "
                + "\"Stamina\": 60, \"HeroHp\": 1, \"Level\": 1, \"Exp\": 0, \"lastDate\": " + lastDate + ", \"recruitPriceType\": 1, \"recruitPrice\": 0, "
                + "\"recruitDate\": 0, \"Abilities\": [], \"AbilityPoint\": 0}";
        }

        static string HeroRowName(int pos)
        {
            return Hero_SetParament.self.fn_GetItemRect(pos).Find("Sprite_BG/Sprite_StaHp/Text_Name").GetComponent<Text>().text;
        }

        static string HeroName(int id)
        {
            return Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, id, "heroName").ToString());
        }

        [Fact]
        public void List_AddingAndRemovingEntriesKeepsTheRowsInStepWithTheData()
        {
            Client.Type("call UI_ShowMode Click_SwitchUIScene 7", "wait 1");
            Hero_SetParament list = Hero_SetParament.self;
            Transform content = list.fn_GetItemRect(0).parent;
            Client.Type("server call respDismissHero [3, 0]", "server call respDismissHero [2, 0]");
            Assert.Equal(new[] { 0 }, Shown(list)); // one hero, one row

            Client.Type("server call onUpdateHeroInfo [" + HeroJson(4, -1) + "]"); // a new hero gets a row
            Assert.Equal(new[] { 0, 1 }, Shown(list));
            Assert.Equal(HeroName(4), HeroRowName(1));
            Client.Type("server call onUpdateHeroInfo [" + HeroJson(5, -1) + "]"); // beyond the view: no row
            Assert.Equal(2, content.childCount);

            Client.Type("call Hero_SetParament fn_GotoListPos 1 false");
            Assert.Equal(HeroName(5), HeroRowName(2));
            Client.Type("server call respDismissHero [5, 0]"); // the last hero goes while the list shows it
            Assert.Equal(new[] { 0, 1 }, Shown(list));
            Assert.Equal(HeroName(1), HeroRowName(0));
            Assert.Equal(HeroName(4), HeroRowName(1));
            Client.NoFaults(exceptions);
        }

        // --- the avatar's login lists ---

        [Theory]
        [InlineData(-1, true, false, -1)]  // a hero in service
        [InlineData(5, false, true, 5)]    // a dismissed hero waiting 5 more days
        [InlineData(0, false, true, 0)]    // waiting, its last day
        [InlineData(-3, false, false, 0)]  // past its waiting time: in neither list
        public void LoginLists_HeroesAreSplitByTheirLastDay(int daysLeft, bool active, bool waiting, int shownDays)
        {
            int stamp = daysLeft > 0 || daysLeft < -1 ? LocalTime.GetDateNum() + daysLeft : daysLeft;
            Client.Type("server call onHeroInfoList [{\"values\": [" + HeroJson(9, stamp) + "]}]");
            Assert.Equal(active, Player.List_Hero.Any(h => h["HeroID"] == 9));
            Dictionary<string, int> still = Player.List_Hero_Still.FirstOrDefault(h => h["HeroID"] == 9);
            Assert.Equal(waiting, still != null);
            if (waiting)
                Assert.Equal(shownDays, still["lastDate"]);
            Client.NoFaults(exceptions);
        }

        [Theory]
        [InlineData(1, 0, 2, "0:byte", true, 2, false)]   // owned for two more days
        [InlineData(0, 3, -1, "0:byte", true, -1, false)]  // a material: held, not usable
        [InlineData(0, 0, 1, "0:byte", false, 1, false)]   // waiting, not owned
        [InlineData(1, 0, 2, "1:byte", true, 2, true)]     // a 7-star favourite leaves the favourites
        public void LoginLists_TreasuresAreSplitByUseAndCount(int canUse, int num, int daysLeft, string favorite, bool held, int shownDays, bool unfavoured)
        {
            int id = favorite == "1:byte" ? 7 : 20;
            int stamp = daysLeft > 0 ? LocalTime.GetDateNum() + daysLeft : daysLeft;
            Client.Type("server call onEquipInfoList [{\"values\": [{\"equipID\": " + id + ", \"canUse\": \"" + canUse + ":byte\", \"lastDate\": " + stamp
                + ", \"useRec1\": 0, \"useRec2\": 0, \"useCurr\": 0, \"num\": " + num + ", \"favorite\": \"" + favorite + "\"}]}]");
            List<Dictionary<string, int>> list = held ? Player.List_Equip : Player.List_Equip_Still;
            Dictionary<string, int> row = list.Single(e => e["equipID"] == id);
            Assert.Equal(shownDays, row["lastDate"]);
            Assert.Equal(canUse == 1 && daysLeft >= 0, Player.fn_HasEquip(id));
            Assert.Equal(0, row["favorite"]);
            Assert.Equal(unfavoured, GameServer.Received.Any(r => r.Method == "reqRemoveEquipmentFromFavorites"));
            Client.NoFaults(exceptions);
        }

        [Theory]
        [InlineData(1, 3, true)]
        [InlineData(0, -1, false)]
        public void LoginLists_SoldierTypesAreSplitByUse(int canUse, int daysLeft, bool usable)
        {
            int stamp = daysLeft > 0 ? LocalTime.GetDateNum() + daysLeft : daysLeft;
            Client.Type("server call onBarrackInfoList [{\"values\": [{\"typeID\": 9, \"canUse\": \"" + canUse + ":byte\", \"lastDate\": " + stamp + "}]}]");
            List<Dictionary<string, int>> list = usable ? Player.List_Soldier : Player.List_Soldier_Still;
            Assert.Equal(daysLeft, list.Single(s => s["typeID"] == 9)["lastDate"]);
            Assert.Equal(usable, Player.fn_HasSoldier(9));
            Client.NoFaults(exceptions);
        }
    }
}
