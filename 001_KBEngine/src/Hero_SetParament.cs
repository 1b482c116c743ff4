/*
 * Fills the rows of a hero list UI from the player's List_Hero data and redraws parts of them when
 * hero, soldier or equipment changes are shown. fn_Init_GetListData stores the static self, finds
 * the HP and stamina texts under the portrait, and returns the list that fn_SetParament later
 * reads by row index. fn_SetParament combines each row's dictionary with HeroSkillList,
 * HeroEquipList and HeroSoldierList table lookups and the ResScript sprite arrays. The fn_req
 * methods only forward a request to the player. fn_SetSoldier_Show and fn_respSetEquip redraw
 * CurRectItem, so fn_SetCurRectItem must run before them, and fn_ChangeHero_Show needs
 * fn_Init_GetListData to have filled the two portrait texts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CopyItem;

public class Hero_SetParament : Root_SetParament
{
    /// <summary>
    /// Holds whichever instance last ran fn_Init_GetListData.
    /// </summary>
    public static Hero_SetParament self;

    public RectTransform HeroPortrait_Parent;
    public Sprite AbilityOn;
    public Sprite AbilityOff;

    /// <summary>
    /// Assigned only in fn_Init_GetListData; fn_ChangeHero_Show compares its current text with the
    /// new value to decide whether to play the zoom effect.
    /// </summary>
    Text Text_HeroHP;
    Text Text_HeroST;

    /// <summary>
    /// The row that fn_SetSoldier_Show and fn_respSetEquip redraw, and that fn_UpdateCurItem
    /// redraws while the extended list is open; set through fn_SetCurRectItem.
    /// </summary>
    public RectTransform CurRectItem;

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {        
        self = this;

        KBEngine.Avatar player = UI.inst.player();
        Text_HeroHP = HeroPortrait_Parent.Find("Text_Hero_HP").GetComponent<Text>();
        Text_HeroST = HeroPortrait_Parent.Find("Text_Hero_ST").GetComponent<Text>();

        return player.List_Hero;
    }

    //在不打乱表顺序的情况下 取出本地图片找到对应的英雄图片和技能表id  兼容代码
    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos)    
            return;

        KBEngine.Avatar player = UI.inst.player();
        if (CurItem == null)
            CurItem = fn_GetItemRect(i);
        // A row that could not be found, or the AlternateItem placeholder held by HeroConfig, is
        // left untouched.
        if (CurItem == null || CurItem == HeroConfig.self.AlternateItem)
            return;

        int HeroID = DictList[i]["HeroID"];

        Transform BG = CurItem.Find("Sprite_BG");
        Image Img_Str = BG.Find("Sprite_StaHp").GetComponent<Image>();
        
        //1名字
        Img_Str.transform.Find("Text_Name").GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroName").ToString());

        int HeroListPosID = HeroID;
        //2头像 
        BG.Find("Sprite_Icon").GetComponent<Image>().sprite = ResScript.HeroIcon[HeroListPosID - 1];

        //3使用中标记
        CurItem.Find("Sprite_Checkmark").GetComponent<Image>().enabled = player.CurHeroID_Base == HeroID;

        //4体力槽（StaHp）
        int Stamina = DictList[i]["Stamina"];   
        Img_Str.transform.Find("Text_Sta").GetComponent<Text>().text = Stamina.ToString();  

        //5生命槽（StaHp）
        int HeroHp = DictList[i]["HeroHp"];   
        Img_Str.transform.Find("Text_HP").GetComponent<Text>().text = HeroHp.ToString();  

        //6等级数字
        int HeroLevel = DictList[i]["Level"];
        CurItem.Find("Level_Bottom/Text_LevelNum").GetComponent<Text>().text = HeroLevel.ToString();

        //7经验条
        int Exp = DictList[i]["Exp"];
        // Exp is scaled by 100, so Exp 45 sets the slider to 0.45.
        CurItem.Find("ExpBar_Bottom").GetComponent<Slider>().value = Exp / 100.0f;

        //8能力标识
        Transform abi_Soldier = CurItem.Find("Abilitys/Abi_Soldier");
        Transform abi_Equip = CurItem.Find("Abilitys/Abi_Equip");

        // Ability type 1 drives the equipment flags and type 2 the soldier flags; type 3 is read
        // below for the fifth soldier slot.
        fn_SetAbilityFlagShow(abi_Equip, 1, HeroID);
        fn_SetAbilityFlagShow(abi_Soldier, 2, HeroID);
        

        //9士兵（5个）
        List<int> l_SoldierID = new List<int>();
        l_SoldierID.Add(DictList[i]["SoldierID1"]);
        l_SoldierID.Add(DictList[i]["SoldierID2"]);
        l_SoldierID.Add(DictList[i]["SoldierID3"]);
        l_SoldierID.Add(DictList[i]["SoldierID4"]);
        l_SoldierID.Add(DictList[i]["SoldierID5"]);

        Transform Soldiers_Bottom = CurItem.Find("Soldiers_Bottom");
        for (int sid = 0; sid < l_SoldierID.Count; ++sid)
        {
            Image IconSoldier = Soldiers_Bottom.GetChild(sid).GetComponent<Image>();
            // A soldier ID of 0 or less shows the empty slot sprite and cannot be dragged; ID n
            // uses SoldierIcon[n - 1].
            IconSoldier.sprite = l_SoldierID[sid] > 0 ? ResScript.SoldierIcon[l_SoldierID[sid] - 1] : ResScript.Soldier_Slot;
            IconSoldier.GetComponent<Icon_Drag>().PickableOn = l_SoldierID[sid] > 0;

            // Index 4 is the fifth slot, whose lock overlay stays active while the type 3 ability
            // has 0 points.
            if (sid == 4)
            {
                //失物之角是否购买
                string LostHornAbilName = player.GetAbilityName_ByType(3);
                // The ability name returned for type 3 must be a key in the row dictionary, or the
                // indexer throws KeyNotFoundException.
                int LostHornAbilPoint = DictList[i][LostHornAbilName];
                bool LockSlot5 = LostHornAbilPoint == 0;
                Soldiers_Bottom.GetChild(4).Find("Sprite_Lock").gameObject.SetActive(LockSlot5);
            }
        }

        //士兵切换提示
        fn_SetSlotArrow(Soldiers_Bottom, l_SoldierID[4]);

        //10装备
        Transform Equip = CurItem.Find("Equip");

        Image Img_Equip = Equip.Find("Equip_Icon").GetComponent<Image>();
        Text Text_EquipName = Equip.Find("Text_Name").GetComponent<Text>();

        int EquipID = DictList[i]["EquipID"];
        bool EquipOn = EquipID > 0;
        Img_Equip.GetComponent<Icon_Drag>().PickableOn = EquipOn;

        // The name lookup also runs when EquipID is 0, that is, when no equipment is set.
        Text_EquipName.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "equipName").ToString());   
        Img_Equip.sprite = EquipOn ? ResScript.EquipIcon[EquipID - 1] : ResScript.Soldier_Slot;
        
        Image Img_Frame = Equip.Find("Sprite_Frame").GetComponent<Image>();
        int EquipStrFrame = 0;  //装备颜色
        if (EquipOn)
            EquipStrFrame = Mathf.CeilToInt(int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "strength").ToString()) / 3.0f) - 1;
        Img_Frame.sprite = ResScript.Icon_Frame[EquipStrFrame];

        //10力量
        Image Img_Str2 = CurItem.Find("Sprite_Strength").GetComponent<Image>();
        Text Text_Str2 = Img_Str2.transform.Find("Text_Str").GetComponent<Text>();
        Text Text_StrNum2 = Img_Str2.transform.Find("Text_Num").GetComponent<Text>();

        int StrNum = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "strength").ToString());

        Text_Str2.text = Localization.Get("IDS_ITEM_Strength");
        Text_StrNum2.text = StrNum.ToString();

        // Integer division groups strength the same way as the equipment frame: StrNum 1 to 3
        // gives 0, and StrNum 5 gives 4 / 3 = 1.
        int HeroStrFrame = (StrNum - 1) / 3;  //英雄颜色
        BG.Find("Sprite_Frame").GetComponent<Image>().sprite = ResScript.Icon_Frame[HeroStrFrame];

        //11英雄类型
        Image Img_HeroType = CurItem.Find("Icon_HeroType").GetComponent<Image>();
        
        int HeroType = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroType").ToString());
        // heroType values start at 1, so type 1 uses HeroType[0].
        Img_HeroType.sprite = ResScript.HeroType[HeroType - 1];

        //缓存数据
        CurItem.GetComponent<Item_Parament>().ItemID = HeroID;        
    }

    /// <summary>
    /// Lights one to three ability points. Point1 is always on, Point2 turns on above 1 and Point3
    /// above 2, so a value of 2 lights two points. If the hero's dictionary lacks the ability key,
    /// only Point1 stays lit.
    /// </summary>
    void fn_SetAbilityFlagShow(Transform flagTrans, int type, int HeroId)
    {
        KBEngine.Avatar player = UI.inst.player();

        flagTrans.Find("Point1").GetComponent<Image>().sprite = AbilityOn;
        flagTrans.Find("Point2").GetComponent<Image>().sprite = AbilityOff;
        flagTrans.Find("Point3").GetComponent<Image>().sprite = AbilityOff;

        Dictionary<string, int> dict = player.GetHeroInfoDict(HeroId);
        if (!dict.ContainsKey(player.GetAbilityName_ByType(type)))
            return;
        int abilValue = dict[player.GetAbilityName_ByType(type)];
        
        if (abilValue > 1) flagTrans.Find("Point2").GetComponent<Image>().sprite = AbilityOn;
        if (abilValue > 2) flagTrans.Find("Point3").GetComponent<Image>().sprite = AbilityOn;
    }

    /// <summary>
    /// Forwards the change request only when a player exists.
    /// </summary>
    public void fn_reqChangeHero(int HeroID)
    {
        KBEngine.Avatar player = UI.inst.player();

        if (player != null)
            player.reqChangeHero(HeroID);
    }

    /// <summary>
    /// Updates the portrait's HP and stamina texts from the hero's list entry and zooms only the
    /// numbers that changed. It then copies the shown stamina into player.Stamina, swaps the
    /// portrait sprite, restores its color, and moves the checkmark among the list rows by ItemID.
    /// If no entry is found, only the sound and log run.
    /// </summary>
    public void fn_ChangeHero_Show(int HeroID, bool PlaySound = true)
    {
        KBEngine.Avatar player = UI.inst.player();

        if(PlaySound)
            SoundScript.fn_PlayEffectSound(SoundScript.Sound_Down, true);

        Debug.Log("fn_ChangeHero_Show:" + HeroID);
        Dictionary<string, int> dict = player.fn_GetListInfo_Hero(HeroID);
        if (dict != null) {
            if (Text_HeroHP.text != dict["HeroHp"].ToString())
            {
                Text_HeroHP.text = dict["HeroHp"].ToString();
                HeroConfig.self.shell_ZoomNum(Text_HeroHP.transform);
            }        
            if (Text_HeroST.text != dict["Stamina"].ToString())
            {
                Text_HeroST.text = dict["Stamina"].ToString();
                HeroConfig.self.shell_ZoomNum(Text_HeroST.transform);
            }
            // The stamina is parsed back from the text just set, so it equals dict["Stamina"].
            player.Stamina = int.Parse(Text_HeroST.text);

            Debug.Log(HeroPortrait_Parent.name + "  HeroID:" + HeroID + "  CurUseHeroID:" + player.CurHeroID_Base);
            HeroPortrait_Parent.Find("Hero_Portrait").GetComponent<Image>().sprite = ResScript.HeroIcon[HeroID - 1];
            fn_ChangePortraitColor(true);

            // Only direct children of Scrooll_Parent that carry Item_Parament are updated.
            foreach (Transform t in transform.Find("Scrooll_Parent"))
            {
                if (t.GetComponent<Item_Parament>())
                    t.Find("Sprite_Checkmark").GetComponent<Image>().enabled = (t.GetComponent<Item_Parament>().ItemID == HeroID);
            }
        }
    }

    public void fn_ChangePortraitColor(bool isColor)
    {
        // A white tint shows the sprite in its own colors, while a black tint renders it fully
        // black.
        HeroPortrait_Parent.Find("Hero_Portrait").GetComponent<Image>().color = isColor ? Color.white : Color.black;
    }


    public void fn_reqSetSoldier(int HeroID, int SlotID, int TypeID)
    {
        KBEngine.Avatar player = UI.inst.player();

        if (player != null)
            player.reqSetSoldier(HeroID, SlotID, TypeID);
    }

    /// <summary>
    /// SlotID is one-based, because child SlotID - 1 is used. A TypeID of 0 or more redraws the
    /// slot, with 0 meaning empty. A negative TypeID keeps the icon and only re-enables dragging
    /// when the slot is not empty. For slot 5 the arrow follows TypeID, so a negative value hides
    /// it.
    /// </summary>
    public void fn_SetSoldier_Show(int HeroID, int SlotID, int TypeID)
    {
        Transform Soldiers_Bottom = CurRectItem.Find("Soldiers_Bottom");
        Transform SoldierSlot = Soldiers_Bottom.GetChild(SlotID - 1);

        if (TypeID >= 0)
        {
            SoundScript.fn_PlayEffectSound(SoundScript.Sound_Down, false);

            bool On = TypeID > 0;
            SoldierSlot.GetComponent<Image>().sprite = On ? ResScript.SoldierIcon[TypeID - 1] : ResScript.Soldier_Slot;
            SoldierSlot.GetComponent<Icon_Drag>().PickableOn = On;
        }
        else if (SoldierSlot.GetComponent<Image>().sprite != ResScript.Soldier_Slot)
        {
            SoldierSlot.GetComponent<Icon_Drag>().PickableOn = true;
        }

        if (SlotID == 5)
        {
            fn_SetSlotArrow(Soldiers_Bottom, TypeID);
        }
    }

    //设置SwitchSlot5 格子标识样式
    public void fn_SetSlotArrow(Transform SoldierBottom, int SwitchSlot5)
    {
        RectTransform Arrow_Slot = SoldierBottom.Find("SlotArrow").GetComponent<RectTransform>();
       
        // A positive soldier ID shows the arrow with a width chosen by its table class: class 1
        // gives 420, 2 gives 285 and 3 gives 150. Any other class keeps the previous width. An ID
        // of 0 or less hides the arrow.
        if (SwitchSlot5 > 0)
        {
            Arrow_Slot.gameObject.SetActive(true);

            int HeroSoldierClass = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSoldierList, SwitchSlot5, "class").ToString());
            //指针位置
            if (HeroSoldierClass == 1)
            {
                Arrow_Slot.sizeDelta = new Vector2(420, Arrow_Slot.sizeDelta.y);
            }   
            else if (HeroSoldierClass == 2)
            {
                Arrow_Slot.sizeDelta = new Vector2(285, Arrow_Slot.sizeDelta.y);
            }
            else if (HeroSoldierClass == 3)
            {
                Arrow_Slot.sizeDelta = new Vector2(150, Arrow_Slot.sizeDelta.y);
            }
        }
        else
            Arrow_Slot.gameObject.SetActive(false);
    }

    //=============================EquipID===========
    public void fn_reqSetEquip(int HeroID, int EquipID)
    {
        KBEngine.Avatar player = UI.inst.player();

        if (player != null)
            player.reqSetEquip(HeroID, EquipID);
    }

    /// <summary>
    /// Works like fn_SetSoldier_Show for the equipment slot of CurRectItem: EquipID 0 or more sets
    /// the icon, drag state and name, and a negative value only re-enables dragging when the slot
    /// is not empty.
    /// </summary>
    public void fn_respSetEquip(int HeroID, int EquipID)
    {
        Transform Equip = CurRectItem.Find("Equip");

        Image Img_Equip = Equip.Find("Equip_Icon").GetComponent<Image>();

        if (EquipID >= 0)
        {
            SoundScript.fn_PlayEffectSound(SoundScript.Sound_Down, false);

            bool On = EquipID > 0;
            Img_Equip.sprite = On ? ResScript.EquipIcon[EquipID - 1] : ResScript.Soldier_Slot;
            Img_Equip.GetComponent<Icon_Drag>().PickableOn = On;

            Equip.Find("Text_Name").GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "equipName").ToString());
        }
        else if (Img_Equip.sprite != ResScript.Soldier_Slot)
        {
            Img_Equip.GetComponent<Icon_Drag>().PickableOn = true;
        }
    }

    public void fn_SetCurRectItem(RectTransform curRect)
    {
        CurRectItem = curRect;
    }

    /// <summary>
    /// With the extended list open it redraws CurRectItem, and skips this when none is set.
    /// Otherwise fn_SetParament finds the row for the hero's list position itself.
    /// </summary>
    public void fn_UpdateCurItem(int HeroID)
    {
        KBEngine.Avatar player = UI.inst.player();

        if (HeroConfig.self.ExtendListIsOpen)
        {
            if (CurRectItem)
                fn_SetParament(player.fn_GetListPosID_Hero(HeroID), CurRectItem);
        }
        else
        {
            fn_SetParament(player.fn_GetListPosID_Hero(HeroID));
        }
    }
    
    /// <summary>
    /// Scans the rows in order and stops at the first that matches the HeroID or is named
    /// AlternateItem. For AlternateItem, HeroConfig's CurRectItem is redrawn instead of that row.
    /// </summary>
    public void fn_UpdateItem(int HeroID)
    {
        KBEngine.Avatar player = UI.inst.player();
        Debug.Log("fn_UpdateItem:" + HeroID + "  Scrooll_ItemParent:" + Scrooll_ItemParent.name);        
        if (Scrooll_ItemParent)
        {
            foreach (RectTransform tr in Scrooll_ItemParent)
            {
                Item_Parament tog = tr ? tr.GetComponent<Item_Parament>() : null;
                if (tog && tog.ItemID == HeroID)
                {
                    fn_SetParament(player.fn_GetListPosID_Hero(HeroID), tr);
                    return;
                }
                else if (tr.name == "AlternateItem")
                {
                    fn_SetParament(player.fn_GetListPosID_Hero(HeroID), HeroConfig.self.CurRectItem);
                    return;
                }
            }
        }
    }
}
