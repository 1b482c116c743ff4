using Xunit;

namespace Game.Tests
{
    // Jobs J05-J08: the hero screen (B_HeroSetting) with its hero, soldier and treasure lists, the
    // hero and soldier info overlays, dismissal and the ability panel.
    public class HeroSettingTests
    {
        const string Screen = "Main Camera/B_HeroSetting";
        const string Heroes = Screen + "/List_Heros/List_Heros_Main/Scrooll_Parent/";
        const string Portrait = Screen + "/List_Heros/List_Heros_Main/HeroPortrait_Parent/Hero_Portrait";
        const string Extended = Screen + "/List_Extend/";
        const string Lifted = Screen + "/Scrooll_Hero/Ref_ItemCell_1/"; // the row whose extension is open
        const string Notices = "World/DnyamicInfoManager";

        // Logs in and opens the hero screen from the main city's hero bar (the main city's button).
        static void OpenHeroScreen()
        {
            Scenes.Login("tester");
            Client.Run("click Main Camera/IF_Parent/IF_HeroSetting", "wait 1.5");
        }

        // presses one object, holds it past the click time and lets go over another: a drag and drop
        static void Drag(string from, string to)
        {
            Client.Run("press " + from, "wait 0.5", "release " + to);
        }

        [Fact]
        public void J05_TheMainHeroIsDraggedOntoThePortraitOnce_AHeroIconOpensItsInfo()
        {
            OpenHeroScreen();
            Assert.Contains("胡亥", Commands.Show(Heroes + "Ref_ItemCell_1"));
            Drag(Heroes + "Ref_ItemCell_1/Sprite_BG/Sprite_Icon", Portrait);
            Assert.True(Client.SentWith("reqChangeHero", 2));
            Client.Run("server call respChangeHero [2, 0]", "wait 0.5");

            Drag(Heroes + "Ref_ItemCell_1/Sprite_BG/Sprite_Icon", Portrait);
            Assert.Equal(1, Client.Count("reqChangeHero"));
            Assert.Contains("该主将已上阵", Commands.Show(Notices));

            Client.Run("click " + Heroes + "Ref_ItemCell_0/Sprite_BG/Sprite_Icon", "wait 0.5");
            Assert.Contains("Text_Name: 秦始皇", Commands.Show("Main Camera/K_HeroData"));
            Client.Run("click Main Camera/K_HeroData/GuideButton", "wait 0.5"); // the guide button opens the encyclopedia
            Assert.Contains("已获得主将", Commands.Show("Main Camera/E_Guide"));
        }

        // J05: the dismissal list opens from its button, with the no-one tip while no hero can go; a
        // hero found at home and bought today for 100 gold is listed by name; its row asks with the
        // hero's name and price; the confirm asks the server, whose word removes the hero.
        [Fact]
        public void J05_ADismissalRowAsksWithTheHerosNameAndPrice_TheServersWordRemovesTheHero()
        {
            OpenHeroScreen();
            Client.Run("click " + Screen + "/Dismiss/Button_OpenList");
            Assert.Contains("Text_NoBodyTips", Commands.Show(Screen + "/Dismiss/DismissList"));

            Client.Run("click Main Camera/BT_GoBack", "wait 1.5", "click Main Camera/A_MainCity/ButtonArray[1]", "wait 1.5");
            Client.Run("click Main Camera/D_Home/Panel_FindHero/Button_Copper", "wait 3",
                "click Main Camera/D_Home/Plane_Finding/DoorUIGroup/Button_Open", "wait 0.5");
            Client.Run("""server call respVisitHero [1, {"HeroID": 5, "EquipID": 0, "SoldierID1": -1, "SoldierID2": -1, "SoldierID3": -1, "SoldierID4": -1, "SoldierID5": -1, "Stamina": 60, "HeroHp": 1, "Level": 1, "Exp": 0, "lastDate": 0, "recruitPriceType": 1, "recruitPrice": 0, "recruitDate": 0, "Abilities": [], "AbilityPoint": 0}, 5, 0]""", "wait 3");
            Client.Run("click Main Camera/D_Home/Plane_Finding/LastButtons/Button_View", "wait 1.5",
                "server call respRecruitHero [5, 0, " + LocalTime.GetDateNum() + ", 1, 100]");
            Assert.Contains("晋文公", Commands.Show(Heroes));

            Client.Run("click " + Screen + "/Dismiss/Button_OpenList");
            string row = Screen + "/Dismiss/DismissList/dis_SetPara/Child1/Ref_ItemCell_0";
            Assert.Contains("晋文公", Commands.Show(row));
            Assert.DoesNotContain("IDS_", Commands.Show(row)); // the name, not its key
            Client.Run("click " + row);
            string ask = Commands.Show(Screen + "/Dismiss/DismissAskWindow");
            Assert.Contains("晋文公", ask);
            Assert.Contains("100金版。", ask);
            Client.Run("click " + Screen + "/Dismiss/DismissAskWindow/Button_Ok");
            Assert.True(Client.SentWith("reqDismissHero", 5));

            Client.Run("server call respDismissHero [5, 0]");
            Assert.DoesNotContain("晋文公", Commands.Show(Heroes));
        }

        // J06: a hero row's slots open the soldier list; a type dragged onto a slot is asked for, and
        // once set the same type is refused on another slot; a soldier's icon opens its info.
        [Fact]
        public void J06_ASoldierTypeIsDraggedOntoASlotOnce_ItsIconOpensItsInfo()
        {
            OpenHeroScreen();
            Client.Run("click " + Heroes + "Ref_ItemCell_1/Soldiers_Bottom", "wait 2");
            string soldiers = Extended + "List_Soldiers_Main/Scrooll_Parent/";
            Drag(soldiers + "Ref_ItemCell_0/Sprite_Icon", Lifted + "Soldiers_Bottom/Child0");
            Assert.True(Client.SentWith("reqSetSoldier", 2, 1, 1));
            Client.Run("server call respSetSoldier [2, 1, 1]");

            Drag(soldiers + "Ref_ItemCell_0/Sprite_Icon", Lifted + "Soldiers_Bottom/Child2");
            Assert.Equal(1, Client.Count("reqSetSoldier"));
            Assert.Contains("该兵种已上阵", Commands.Show(Notices));

            Client.Run("click " + soldiers + "Ref_ItemCell_1/Sprite_Icon", "wait 0.5");
            Assert.Contains("Text_Class: 枪兵", Commands.Show("Main Camera/L_SoldierData"));
            Client.Run("click Main Camera/L_SoldierData/GuideButton", "wait 0.5");
            Assert.Contains("已获得主将", Commands.Show("Main Camera/E_Guide"));
        }

        // J06: a type the server moves to another slot of the open hero is told as moved forward.
        [Fact]
        public void J06_ATypeTheServerMovesToAnotherSlotIsToldAsMoved()
        {
            OpenHeroScreen();
            Client.Run("click " + Heroes + "Ref_ItemCell_0/Soldiers_Bottom", "wait 2");
            Client.Run("server call respSetSoldier [1, 4, 1]", "wait 0.2");
            Assert.Contains("前移", Commands.Show(Notices));
        }

        // J06: a class-3 type picked up beside an empty third slot shows the dragged icon and the lights.
        [Fact]
        public void J06_AClass3TypeIsPickedUpWhileTheThirdSlotIsEmpty()
        {
            OpenHeroScreen();
            Client.Run("server call onUpdateBarrackInfo [{\"typeID\": 8, \"canUse\": \"1:byte\", \"lastDate\": -1}]",
                "click " + Heroes + "Ref_ItemCell_1/Soldiers_Bottom", "wait 2");
            Client.Run("press " + Extended + "List_Soldiers_Main/Scrooll_Parent/Ref_ItemCell_3/Sprite_Icon", "wait 0.5");
            Assert.Contains("Slot_Light", Commands.Show(Screen + "/PickIcon"));
            Assert.Contains("Slot_Light", Commands.Show(Lifted + "Soldiers_Bottom/Child3"));
        }

        // J06: a locked type the server opens for the day joins the soldier tab, and its next
        // update lands on its row.
        [Fact]
        public void J06_ALockedTypeOpenedForTheDayJoinsTheSoldierTab()
        {
            OpenHeroScreen();
            foreach (string state in new[] { "1:byte\", \"lastDate\": -1", "0:byte\", \"lastDate\": 0", "1:byte\", \"lastDate\": 1", "1:byte\", \"lastDate\": 1" })
                Client.Run("server call onUpdateBarrackInfo [{\"typeID\": 9, \"canUse\": \"" + state + "}]");
            Client.Run("click " + Screen + "/Label_Soldiers", "wait 0.5");
            Assert.Contains("Text_Name: 马兵", Commands.Show(Screen + "/List_Soldiers/List_Soldiers_Main/Scrooll_Parent"));
        }

        // J06: the soldier list beside a hero holds the rows its height shows, and a drag moves them;
        // types that arrive meanwhile show on the soldier tab, in the rows of its height, once the
        // extension closes.
        [Fact]
        public void J06_TheExtensionsSoldierListScrolls_TheTabShowsTheNewTypesAfterIt()
        {
            OpenHeroScreen();
            Client.Run("click " + Heroes + "Ref_ItemCell_1/Soldiers_Bottom", "wait 2");
            for (int type = 4; type <= 11; type++)
                Client.Run("server call onUpdateBarrackInfo [{\"typeID\": " + type + ", \"canUse\": \"1:byte\", \"lastDate\": -1}]");
            Client.Run("scroll " + Extended + "List_Soldiers_Main 300", "wait 0.3");
            Assert.Matches("^[^:]*Text_Name: 戟兵\n", Commands.Show(Extended + "List_Soldiers_Main/Scrooll_Parent"));

            Client.Run("click " + Screen + "/Label_Soldiers_Close", "wait 2",
                "click " + Screen + "/Label_Soldiers", "wait 0.5");
            string tab = Commands.Show(Screen + "/List_Soldiers/List_Soldiers_Main/Scrooll_Parent");
            foreach (string type in new[] { "剑兵", "马兵", "炮兵", "豹兵" }) // the tab's 800 show 9 rows
                Assert.Contains("Text_Name: " + type, tab);
            string made = Screen + "/List_Soldiers/List_Soldiers_Main/Scrooll_Parent/Ref_ItemCell_10"; // 豹兵's row, made after the extension closed
            Assert.Contains("豹兵", Commands.Show(made));
            Client.Run("press " + made + "/Sprite_Icon", "wait 0.5");
            Assert.Equal("", Commands.Show(Screen + "/PickIcon")); // nothing is dragged on the tab
            Client.Run("release " + made + "/Sprite_Icon");
        }

        // J07: a hero row's treasure opens the treasure list; a treasure dragged onto it is asked for
        // and shows on the row once set; the extension, which shows no stars, closes on its tab, and
        // the tab shows them again.
        [Fact]
        public void J07_ATreasureDraggedOntoAHeroIsEquipped()
        {
            OpenHeroScreen();
            Client.Run("click " + Heroes + "Ref_ItemCell_1/Equip/Equip_Icon", "wait 2");
            Assert.DoesNotContain("btn_Favorite", Commands.Show(Extended + "List_Equips_Main/Scrooll_Parent")); // no stars beside a hero
            Drag(Extended + "List_Equips_Main/Scrooll_Parent/Ref_ItemCell_1/Equip/Sprite_Icon", Lifted + "Equip/Equip_Icon");
            Assert.True(Client.SentWith("reqSetEquip", 2, 2));

            Client.Run("server call respSetEquip [2, 2]");
            Assert.Contains("Text_Name: 玛瑙带钩", Commands.Show(Lifted + "Equip"));
            Client.Run("click " + Screen + "/Label_Equips_Close", "wait 2");
            Assert.Equal("", Commands.Show(Screen + "/List_Extend"));
            Client.Run("click " + Screen + "/Label_Equips", "wait 0.5");
            Assert.Contains("btn_Favorite", Commands.Show(Screen + "/List_Equips/List_Equips_Main/Scrooll_Parent/Ref_ItemCell_0")); // 琥珀带钩's star is back
        }

        // J07: on the treasure tab a treasure's star, shown from login on, adds it to the favourites,
        // and takes it out once it is one; the favourites bar has the 11 slots of level 1.
        [Fact]
        public void J07_ATreasuresStarAddsItToTheFavouritesAndTakesItOut()
        {
            OpenHeroScreen();
            string star = Screen + "/List_Equips/List_Equips_Main/Scrooll_Parent/Ref_ItemCell_1/btn_Favorite";
            Client.Run("click " + Screen + "/Label_Equips", "wait 0.5");
            string favourites = Commands.Show(Screen + "/List_Equips/SplitLine/Favorites");
            Assert.Contains("Slot10", favourites);
            Assert.DoesNotContain("Slot11", favourites);
            Client.Run("click " + star, "click " + star); // the second tap comes before the answer
            Assert.Equal(1, Client.Count("reqAddEquipmentToFavorites"));
            Assert.True(Client.SentWith("reqAddEquipmentToFavorites", 2));

            Client.Run("server call respAddEquipmentToFavorites [2, 0]");
            Client.Run("""server call onUpdateEquipInfo [{"equipID": 2, "canUse": "1:byte", "lastDate": -1, "useRec1": 0, "useRec2": 0, "useCurr": 0, "num": 1, "favorite": "1:byte"}]""");
            Client.Run("click " + star);
            Assert.True(Client.SentWith("reqRemoveEquipmentFromFavorites", 2));

            // a treasure the server adds gets a row on the tab that isn't dragged
            Client.Run("""server call onUpdateEquipInfo [{"equipID": 3, "canUse": "1:byte", "lastDate": -1, "useRec1": 0, "useRec2": 0, "useCurr": 0, "num": 1, "favorite": "0:byte"}]""");
            string added = Screen + "/List_Equips/List_Equips_Main/Scrooll_Parent/Ref_ItemCell_2/Equip/Sprite_Icon";
            Client.Run("press " + added, "wait 0.5");
            Assert.Equal("", Commands.Show(Screen + "/PickIcon"));
            Client.Run("release " + added);
        }

        // J08: a hero row's ability marks open the hero's ability panel with its points; a tap on a
        // learnable ability asks to learn it, and the confirm asks the server; the granted ability
        // lights up; washing asks first, then asks the server.
        [Fact]
        public void J08_TheAbilityPanelOpensFromTheRow_AGrantedAbilityLights_WashingAsksFirst()
        {
            OpenHeroScreen();
            Client.Run("""server call onUpdateHeroInfo [{"HeroID": 2, "EquipID": 0, "SoldierID1": -1, "SoldierID2": -1, "SoldierID3": -1, "SoldierID4": -1, "SoldierID5": -1, "Stamina": 60, "HeroHp": 1, "Level": 2, "Exp": 0, "lastDate": -1, "recruitPriceType": 1, "recruitPrice": 0, "recruitDate": 0, "Abilities": [], "AbilityPoint": 3}]""");
            Client.Run("click " + Heroes + "Ref_ItemCell_1/Abilitys", "wait 0.5");
            string panel = Commands.Show("Main Camera/Black_Ability");
            Assert.Contains("Text_HeroName: 胡亥", panel);
            Assert.Contains("Text_Title: 医家能力", panel); // the title names the hero's type
            Assert.Contains("Text_AbilityPoint: 3", panel);
            Client.Run("click Main Camera/Black_Ability/Panel_Equip/Ability1");
            Assert.Contains("确定学习能力", Commands.Show("Main Camera/Black_Ability/Black_AddAbility"));
            Client.Run("click Main Camera/Black_Ability/Black_AddAbility/Frame/Bottom/Button_Ok");
            Assert.True(Client.SentWith("reqActivateHeroAbility", 2, 1));

            Client.Run("server call respActivateHeroAbility [2, 1, 2, 0]");
            Assert.Contains("Text_AbilityPoint: 2", Commands.Show("Main Camera/Black_Ability"));
            Assert.DoesNotContain("Image_Cost", Commands.Show("Main Camera/Black_Ability/Panel_Equip/Ability1"));

            Client.Run("click Main Camera/Black_Ability/Button_Reset");
            Assert.Contains("确定重置 胡亥 的全部能力吗？", Commands.Show("Main Camera/Black_Ability/Black_EnterResetAbility"));
            Client.Run("click Main Camera/Black_Ability/Black_EnterResetAbility/Frame/Bottom/Button_Ok");
            Assert.True(Client.SentWith("reqWashHeroAbilities", 2));
            Assert.Equal("", Commands.Show("Main Camera/Black_Ability/Black_EnterResetAbility"));
        }

        // J08: the reserve (type 3) and the call for help (type 4) wait for the barrack's first level
        // (ability 4), then each is learned through its own panel.
        [Fact]
        public void J08_TheReserveAndTheCallForHelpAreLearnedAfterTheBarrack()
        {
            OpenHeroScreen();
            Client.Run("""server call onUpdateHeroInfo [{"HeroID": 2, "EquipID": 0, "SoldierID1": -1, "SoldierID2": -1, "SoldierID3": -1, "SoldierID4": -1, "SoldierID5": -1, "Stamina": 60, "HeroHp": 1, "Level": 2, "Exp": 0, "lastDate": -1, "recruitPriceType": 1, "recruitPrice": 0, "recruitDate": 0, "Abilities": [], "AbilityPoint": 3}]""");
            Client.Run("click " + Heroes + "Ref_ItemCell_1/Abilitys", "wait 0.5", "click Main Camera/Black_Ability/Panel_BackSoldier/Ability1", "wait 0.3");
            Assert.Contains("尚不能学习", Commands.Show(Notices));
            int points = 3;
            foreach ((string panel, int id) in new[] { ("Panel_Soldier", 4), ("Panel_BackSoldier", 7), ("Panel_CallHelp", 10) })
            {
                Client.Run("click Main Camera/Black_Ability/" + panel + "/Ability1", "click Main Camera/Black_Ability/Black_AddAbility/Frame/Bottom/Button_Ok");
                Assert.True(Client.SentWith("reqActivateHeroAbility", 2, id));
                Client.Run("server call respActivateHeroAbility [2, " + id + ", " + --points + ", 0]");
            }
            Assert.DoesNotContain("Image_Cost", Commands.Show("Main Camera/Black_Ability/Panel_CallHelp/Ability1"));
        }
    }
}
