using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Jobs J05-J08: the hero screen (B_HeroSetting) with its hero, soldier and treasure lists, the
    // hero and soldier info overlays, dismissal and the ability panel.
    public class HeroSettingTests
    {
        // Logs in and opens the hero screen from the main city.
        static void OpenHeroScreen()
        {
            Scenes.Login("tester");
            Commands.Run("call UI_ShowMode Click_SwitchUIScene 7");
            Commands.Run("wait 1");
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        // the hero list's row showing the hero at that list position
        static Transform HeroRow(int pos)
        {
            return Hero_SetParament.self.fn_GetItemRect(pos);
        }

        static Transform ListRow<T>(RectTransform list, int pos) where T : CopyItem.Root_SetParament
        {
            return list.GetComponent<T>().fn_GetItemRect(pos);
        }

        // presses one object, holds it past the click time and lets go over another: a drag and drop
        static void Drag(Transform from, Transform to)
        {
            Commands.Run("press " + PathOf(from));
            Commands.Run("wait 0.5");
            Commands.Run("release " + PathOf(to));
        }

        static string[] Sent(string method)
        {
            return GameServer.Received.Where(r => r.Method == method).Select(r => r.ToString()).ToArray();
        }

        static string Notices()
        {
            return Commands.Show("World/DnyamicInfoManager");
        }

        [Fact]
        public void J05_DraggingAHeroOntoThePortraitMakesItTheMainHero()
        {
            OpenHeroScreen();
            int exceptions = Debug.ExceptionCount;
            string list = Commands.Show("Main Camera/B_HeroSetting/List_Heros_Main/Scrooll_Parent");
            Assert.Contains("秦始皇", list);
            Assert.Contains("胡亥", list);

            Drag(HeroRow(1).Find("Sprite_BG/Sprite_Icon"), Hero_SetParament.self.HeroPortrait_Parent.Find("Hero_Portrait"));
            Assert.Equal(new[] { "reqChangeHero(2)" }, Sent("reqChangeHero"));
            Commands.Run("server call respChangeHero [2, 0]");

            Assert.Equal(2, UI.inst.player().CurHeroID_Base);
            Assert.True(HeroRow(1).Find("Sprite_Checkmark").GetComponent<Image>().enabled);
            Assert.False(HeroRow(0).Find("Sprite_Checkmark").GetComponent<Image>().enabled);
            Assert.Equal(exceptions, Debug.ExceptionCount);
            Assert.Empty(GameServer.Errors);
        }

        [Fact]
        public void J05_HeroInfoShowsTheHerosName()
        {
            OpenHeroScreen();
            int exceptions = Debug.ExceptionCount;
            Commands.Run("click " + PathOf(HeroRow(1).Find("Sprite_BG/Sprite_Icon")));
            HeroRow(1).GetComponent<Item_Parament>().Click_OpenHeroInfo();
            Commands.Run("wait 0.5");

            string shown = Commands.Show("Main Camera/K_HeroData");
            Assert.Contains("胡亥", shown);
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        [Fact]
        public void J05_DismissingAHeroAsksWithTheRefundAndRemovesItOnTheServersWord()
        {
            OpenHeroScreen();
            int exceptions = Debug.ExceptionCount;
            Commands.Run("call DismissHero fn_OpenDismissWindow 2");
            string ask = Commands.Show(PathOf(DismissHero.self.Text_Content.transform));
            Assert.Contains("胡亥", ask);
            Assert.Contains("%", ask);
            Commands.Run("call DismissHero Click_DismissHero");
            Assert.Equal(new[] { "reqDismissHero(2)" }, Sent("reqDismissHero"));

            Commands.Run("server call respDismissHero [2, 0]");
            Assert.DoesNotContain(UI.inst.player().List_Hero, h => h["HeroID"] == 2);
            Assert.DoesNotContain("胡亥", Commands.Show("Main Camera/B_HeroSetting/List_Heros_Main/Scrooll_Parent"));
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        [Fact]
        public void J05_TheMainHeroCannotBeDismissed()
        {
            OpenHeroScreen();
            Commands.Run("call DismissHero fn_OpenDismissWindow 1");
            Commands.Run("call DismissHero Click_DismissHero");
            Assert.Empty(Sent("reqDismissHero"));
        }

        // J05: a hero found at home and bought today for 100 gold is listed for dismissal by name; its
        // row asks about dismissing it for that price.
        [Fact]
        public void J05_ADismissalRowAsksWithTheHerosNameAndPrice()
        {
            Scenes.Login("tester");
            int exceptions = Debug.ExceptionCount;
            Client.Run("call UI_ShowMode Click_SwitchUIScene 1", "wait 1", "call Finding Click_Finding 1", "wait 2", "call Finding Click_WaitingEnd", "wait 1",
                "call Touch3DDoor Click_Button_KnockDoor", "wait 0.5");
            Client.Run("server call respVisitHero [1, {\"HeroID\": 5, \"EquipID\": 0, \"SoldierID1\": -1, \"SoldierID2\": -1, \"SoldierID3\": -1, \"SoldierID4\": -1, \"SoldierID5\": -1, \"Stamina\": 60, \"HeroHp\": 1, \"Level\": 1, \"Exp\": 0, \"lastDate\": 0, \"recruitPriceType\": 1, \"recruitPrice\": 0, \"recruitDate\": 0, \"Abilities\": [], \"AbilityPoint\": 0}, 5, 0]", "wait 3");
            Client.Run("call Finding Click_OpenHeroSetting", "wait 1", "server call respRecruitHero [5, 0, " + LocalTime.GetDateNum() + ", 1, 100]");

            Client.Run("call DismissHero Click_OpenDismissListWindow");
            string list = Commands.Show("Main Camera/B_HeroSetting/Dismiss/dis_SetPara/Child1");
            Assert.Contains("晋文公", list);
            Assert.DoesNotContain("IDS_", list);
            Client.Run("click Main Camera/B_HeroSetting/Dismiss/dis_SetPara/Child1/Ref_ItemCell_0");
            Assert.True(DismissHero.self.DismissAskWindow.activeSelf);
            Assert.Contains("晋文公", DismissHero.self.Text_Content.text);
            Assert.Equal("100金版。", DismissHero.self.Text_MoneyNum.text);
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        // opens the soldier (true) or treasure (false) list under a hero's row, as its slot buttons do
        static void OpenExtend(int heroPos, bool soldiers)
        {
            Transform button = soldiers ? HeroRow(heroPos).Find("Soldiers_Bottom") : HeroRow(heroPos).Find("Equip/Equip_Icon");
            Commands.Run("click " + PathOf(button));
            Commands.Run("call HeroConfig Click_OpenExtend " + soldiers);
            Commands.Run("wait 2");
        }

        static Sprite SlotSprite(int slot)
        {
            return HeroConfig.self.CurRectItem.Find("Soldiers_Bottom").GetChild(slot - 1).GetComponent<Image>().sprite;
        }

        [Fact]
        public void J06_DraggingASoldierTypeOntoAHerosSlotAssignsIt()
        {
            OpenHeroScreen();
            int exceptions = Debug.ExceptionCount;
            OpenExtend(1, true);
            Transform soldier = ListRow<Soldier_SetParament>(HeroConfig.self.List_Soldiers_Main, 0);
            Drag(soldier.Find("Sprite_Icon"), HeroConfig.self.CurRectItem.Find("Soldiers_Bottom").GetChild(0));
            Assert.Equal(new[] { "reqSetSoldier(2, 1, 1)" }, Sent("reqSetSoldier"));

            Commands.Run("server call respSetSoldier [2, 1, 1]");
            Assert.Same(GeneralResources.self.SoldierIcon[0], SlotSprite(1));
            Assert.Equal(1, UI.inst.player().fn_GetListInfo_Hero(2)["SoldierID1"]);
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        [Fact]
        public void J06_ASoldierTypeTheHeroAlreadyHasIsNotDraggedAgain()
        {
            OpenHeroScreen();
            OpenExtend(0, true);
            Transform soldier = ListRow<Soldier_SetParament>(HeroConfig.self.List_Soldiers_Main, 0);
            Drag(soldier.Find("Sprite_Icon"), HeroConfig.self.CurRectItem.Find("Soldiers_Bottom").GetChild(3));
            Assert.Empty(Sent("reqSetSoldier"));
        }

        [Fact]
        public void J06_ATypeMovedToAnotherSlotLeavesItsOldSlot()
        {
            OpenHeroScreen();
            OpenExtend(0, true);
            Commands.Run("server call respSetSoldier [1, 4, 1]");

            Assert.Same(GeneralResources.self.Soldier_Slot, SlotSprite(1));
            Assert.Same(GeneralResources.self.SoldierIcon[0], SlotSprite(4));
            Assert.Equal(0, UI.inst.player().fn_GetListInfo_Hero(1)["SoldierID1"]);
            Assert.Contains("前移", Notices());
        }

        [Fact]
        public void J06_SoldierInfoShowsTheSoldierType()
        {
            OpenHeroScreen();
            int exceptions = Debug.ExceptionCount;
            OpenExtend(1, true);
            Transform soldier = ListRow<Soldier_SetParament>(HeroConfig.self.List_Soldiers_Main, 1);
            Commands.Run("click " + PathOf(soldier.Find("Sprite_Icon")));
            soldier.GetComponent<Item_Parament>().Click_OpenSoldierInfo();
            Commands.Run("wait 0.5");

            Assert.Contains("枪兵", Commands.Show("Main Camera/L_SoldierData"));
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        [Fact]
        public void J07_DraggingATreasureOntoAHeroEquipsIt()
        {
            OpenHeroScreen();
            int exceptions = Debug.ExceptionCount;
            OpenExtend(1, false);
            Transform equip = ListRow<Equip_SetParament>(HeroConfig.self.List_Equips_Main, 1);
            Drag(equip.Find("Equip/Sprite_Icon"), HeroConfig.self.CurRectItem.Find("Equip/Equip_Icon"));
            Assert.Equal(new[] { "reqSetEquip(2, 2)" }, Sent("reqSetEquip"));

            Commands.Run("server call respSetEquip [2, 2]");
            Assert.Contains("玛瑙带钩", Commands.Show(PathOf(HeroConfig.self.CurRectItem.Find("Equip"))));
            Assert.Equal(2, UI.inst.player().fn_GetListInfo_Hero(2)["EquipID"]);
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        // J07: right after login each treasure row offers its favourite button
        [Fact]
        public void J07_TreasureRowsShowTheFavouriteButtonAfterLogin()
        {
            OpenHeroScreen();
            Client.Run("call HeroConfig fn_ClickCurrentLabel 3", "wait 0.5");
            Assert.Contains("btn_Favorite", Commands.Show(PathOf(ListRow<Equip_SetParament>(HeroConfig.self.List_Equips_Main, 0))));
        }

        [Fact]
        public void J07_ATreasureIsAddedToTheFavouritesAndTakenOutAgain()
        {
            OpenHeroScreen();
            int exceptions = Debug.ExceptionCount;
            Commands.Run("call HeroConfig fn_ClickCurrentLabel 3");
            Item_Parament equip = ListRow<Equip_SetParament>(HeroConfig.self.List_Equips_Main, 1).GetComponent<Item_Parament>();
            equip.Click_AddFavoriteEquip();
            Assert.Equal(new[] { "reqAddEquipmentToFavorites(2)" }, Sent("reqAddEquipmentToFavorites"));

            Commands.Run("server call respAddEquipmentToFavorites [2, 0]");
            Commands.Run("server call onUpdateEquipInfo [{\"equipID\": 2, \"canUse\": \"1:byte\", \"lastDate\": -1, \"useRec1\": 0, \"useRec2\": 0, \"useCurr\": 0, \"num\": 1, \"favorite\": \"1:byte\"}]");
            Assert.True(equip.isFavorite);
            equip.Click_AddFavoriteEquip();
            Assert.Equal(new[] { "reqRemoveEquipmentFromFavorites(2)" }, Sent("reqRemoveEquipmentFromFavorites"));
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        [Fact]
        public void J08_SpendingAnAbilityPointActivatesTheAbility()
        {
            OpenHeroScreen();
            int exceptions = Debug.ExceptionCount;
            Commands.Run("server call onUpdateHeroInfo [{\"HeroID\": 2, \"EquipID\": 0, \"SoldierID1\": -1, \"SoldierID2\": -1, \"SoldierID3\": -1, \"SoldierID4\": -1, \"SoldierID5\": -1, \"Stamina\": 60, \"HeroHp\": 1, \"Level\": 2, \"Exp\": 0, \"lastDate\": -1, \"recruitPriceType\": 1, \"recruitPrice\": 0, \"recruitDate\": 0, \"Abilities\": [], \"AbilityPoint\": 3}]");
            HeroRow(1).GetComponent<Item_Parament>().Click_OpenHeroAbility();
            Commands.Run("wait 0.5");
            Assert.Equal("3", HeroAbility.self.Text_AbilityPoint.text);

            Commands.Run("call HeroAbility Click_ActivateAbility 1");
            Assert.Equal(new[] { "reqActivateHeroAbility(2, 1)" }, Sent("reqActivateHeroAbility"));

            Commands.Run("server call respActivateHeroAbility [2, 1, 2, 0]");
            Assert.Equal("2", HeroAbility.self.Text_AbilityPoint.text);
            Assert.Equal(Ability_Button.STATE.STATE_ON, HeroAbility.self.Panel_Equip.GetChild(0).GetComponent<Ability_Button>().state);
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        // J08: a tap on the learnable ability asks whether to learn it.
        [Fact]
        public void J08_TappingALearnableAbilityAsksToLearnIt()
        {
            OpenHeroScreen();
            int exceptions = Debug.ExceptionCount;
            Client.Run("server call onUpdateHeroInfo [{\"HeroID\": 2, \"EquipID\": 0, \"SoldierID1\": -1, \"SoldierID2\": -1, \"SoldierID3\": -1, \"SoldierID4\": -1, \"SoldierID5\": -1, \"Stamina\": 60, \"HeroHp\": 1, \"Level\": 2, \"Exp\": 0, \"lastDate\": -1, \"recruitPriceType\": 1, \"recruitPrice\": 0, \"recruitDate\": 0, \"Abilities\": [], \"AbilityPoint\": 3}]");
            Client.Run("call HeroAbility fn_OpenAbilityPanel_byHero 2", "wait 0.5", "click Main Camera/Black_Ability/Panel_Equip/Ability1");

            Assert.Contains(Localization.Get("IDS_ABILITY_FrameContend"), Commands.Show("Main Camera/Black_Ability/Black_AddAbility"));
            Assert.Equal(exceptions, Debug.ExceptionCount);
        }

        [Fact]
        public void J08_WashingAsksFirstThenSendsTheRequest()
        {
            OpenHeroScreen();
            HeroRow(1).GetComponent<Item_Parament>().Click_OpenHeroAbility();
            Commands.Run("call HeroAbility Click_OpenResetAbility");
            Assert.True(HeroAbility.self.Black_EnterResetAbility.activeSelf);
            Assert.Contains("确定重置", Commands.Show(PathOf(HeroAbility.self.Black_EnterResetAbility.transform)));
            Commands.Run("call HeroAbility Click_EnterResetAbility");

            Assert.Equal(new[] { "reqWashHeroAbilities(2)" }, Sent("reqWashHeroAbilities"));
            Assert.False(HeroAbility.self.Black_EnterResetAbility.activeSelf);
        }
    }
}
