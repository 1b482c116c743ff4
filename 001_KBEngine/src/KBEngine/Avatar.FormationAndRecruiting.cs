/*
 * Handles the hero, equipment, search, item, recruiting and soldier-training exchanges between the
 * client avatar and the server. Each req method logs, shows the full-screen black overlay in most
 * cases, and forwards its arguments through baseCall. The matching resp method receives the
 * server's answer, clears that overlay, and updates the shared local tables (List_Hero,
 * List_Hero_Still, List_Equip, List_Soldier, EquipID_CanUse, SoldierID_CanUse, HeroID_LastDate).
 * It then refreshes only the UI panels whose static self instance exists. Non-zero or negative
 * codes select localized notices instead of changing data, and several replies advance the
 * tutorial by checking guide, calling reqSetTutorialID and then UI_ShowMode.self.fn_StartNewGuide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;



using KBEngine;



namespace KBEngine
{
    public partial class Avatar : GameObject
    {
        /// <summary>
        /// Applies the server's result for putting soldier type TypeID into slot SlotID of a hero,
        /// whose slots are the keys "SoldierID1" to "SoldierID5". A positive TypeID places a type,
        /// 0 empties the slot, and a negative value is an error code. If the hero table is missing
        /// or lacks the slot key, nothing after the overlay removal happens.
        /// </summary>
        public void respSetSoldier(int HeroID, int SlotID, int TypeID)//设置士兵上阵下阵
        {
            // Runs before the hero lookup, so the overlay is cleared even when the hero or slot
            // key is not found.
            fn_ShowFullScreenBlack(false);
            Debug.Log("更改士兵：  SlotID:" + SlotID + "  TypeID:" + TypeID);
            Dictionary<string, int> HERO_INFO = fn_GetListInfo_Hero(HeroID);
            string str = "SoldierID" + SlotID;
            if (HERO_INFO != null && HERO_INFO.ContainsKey(str))
            {
                if (TypeID >= 0)//处理上阵士兵
                {
                    //如果要设置的士兵类表已经有了该兵种，则需要INFO表中预先修改已有兵位为0，再设置新增编程。
                    for (int i = 1; i <= 5; i++)
                    {
                        string str1 = "SoldierID" + i;
                        // A type may sit in only one slot of a hero, so any other slot already
                        // holding the same positive type is zeroed first. For example, with slot 1
                        // = 5, setting type 5 into slot 3 clears slot 1 and then writes 5 into
                        // slot 3. The TypeID > 0 test keeps an emptying request (0) from matching
                        // every empty slot.
                        if (HERO_INFO[str1] == TypeID && TypeID > 0 && SlotID != i)
                        {
                            HERO_INFO[str1] = 0;//预先删除兵种
                            // The data change above is made whether or not the panel exists; only
                            // the display and the notice depend on it.
                            if (Hero_SetParament.self)  //表现层删除该兵位士兵显示
                            {
                                Hero_SetParament.self.fn_SetSoldier_Show(HeroID, i, 0);
                                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get(getJsonSoldierName(TypeID)) + "前移", 3);
                            }
                        }
                    }
                    // On removal, a notice is shown when less than 0.2 seconds have passed since
                    // the last recorded change. The notice names the soldier still stored in the
                    // slot, which works because the slot is overwritten only at the assignment
                    // below.
                    if(TypeID == 0)//如果是下阵士兵 且时间过短则进入提示
                    {
                        if ((Time.time - CurTime_For_respSetSoldierDown) < 0.2f)
                        {
                            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_SoldierDownST").Replace("xxx", Localization.Get(getJsonSoldierName(HERO_INFO[str]))), 3);
                        }
                    }
                    // Recorded for every non-negative TypeID. respSetEquip writes the same
                    // timestamp, so a quick equipment change followed by a soldier removal also
                    // triggers the notice.
                    CurTime_For_respSetSoldierDown = Time.time;
                
                    // Must stay after the notice above, which reads the old type from this slot.
                    HERO_INFO[str] = TypeID;//修改
                }
                else //错误提示
                {
                    string ErrorStr = "";
                    // Only codes -1 to -7 have messages. Any other negative value leaves ErrorStr
                    // empty, so nothing is logged or shown.
                    switch (TypeID)
                    {
                        case -1:   ErrorStr = Localization.Get("IDS_DNYINFO_SoldierError1"); break;
                        case -2:   ErrorStr = Localization.Get("IDS_DNYINFO_SoldierError2"); break;
                        case -3:   ErrorStr = Localization.Get("IDS_DNYINFO_SoldierError3"); break;
                        case -4:   ErrorStr = Localization.Get("IDS_DNYINFO_SoldierError4"); break;
                        case -5:   ErrorStr = Localization.Get("IDS_DNYINFO_SoldierError5"); break;
                        case -6:   ErrorStr = Localization.Get("IDS_DNYINFO_SoldierError6"); break;
                        case -7:   ErrorStr = Localization.Get("IDS_DNYINFO_SoldierError7"); break;
                    }
                    if (ErrorStr != "")
                    {
                        Debug.Log("错误：" + TypeID + "  " + ErrorStr);
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(ErrorStr, 3);
                    }
                }
                // Runs for both success and error paths, passing TypeID as received.
                if(Hero_SetParament.self)//刷新显示
                {
                    Hero_SetParament.self.fn_SetSoldier_Show(HeroID, SlotID, TypeID);
                }

                // Tutorial step 6 advances to 7 on a removal, and step 7 advances to 8 on any
                // non-zero TypeID, since every value other than 0 takes the else branch.
                if (TypeID == 0)
                {
                    if (guide == 6)
                    {
                        reqSetTutorialID(7);
                        UI_ShowMode.self.fn_StartNewGuide();
                    }
                }
                else
                {
                    if (guide == 7)
                    {
                        reqSetTutorialID(8);
                        UI_ShowMode.self.fn_StartNewGuide();
                    }
                }


            }
        }

        /// <summary>
        /// Returns the first slot number (1 to 5) holding TypeID, or 0 when no slot holds it or
        /// TypeID is 0 or less. For example, with slot 2 = 4 and slot 4 = 4, asking for type 4
        /// returns 2. It indexes all five slot keys directly, so the hero table must exist and
        /// contain them.
        /// </summary>
        public int fn_GetSoldier_InLib(int HeroID, int TypeID)
        {
            Dictionary<string, int> HERO_INFO = fn_GetListInfo_Hero(HeroID);
            for (int i = 1; i <= 5; i++)
            {
                if (HERO_INFO["SoldierID" + i] == TypeID && TypeID > 0)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Looks only at slot 3. An empty or non-positive slot returns false without a table
        /// lookup; otherwise the result depends on the soldier type's "class" value in
        /// HeroSoldierList.
        /// </summary>
        public bool fn_HasMidSoldier(int HeroID)//是否有中级兵法
        {
            Dictionary<string, int> HERO_INFO = fn_GetListInfo_Hero(HeroID);
            int TypeID = HERO_INFO["SoldierID" + 3];
            if (TypeID <= 0)
            {
                return false;
            }
            // The table cell is converted to text and parsed, so a stored value of "2" gives 2,
            // and 2 >= 2 yields true.
            return (int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, TypeID, "class").ToString()) >= 2);
        }

        /// <summary>
        /// A type counts as owned only when it is present in SoldierID_CanUse with the value 1; an
        /// entry with any other value counts as not owned.
        /// </summary>
        public bool fn_HasSoldier(int TypeID)
        {
            return (SoldierID_CanUse.ContainsKey(TypeID) && SoldierID_CanUse[TypeID] == 1);
        }

        /// <summary>
        /// Same rule as fn_HasSoldier, applied to EquipID_CanUse.
        /// </summary>
        public bool fn_HasEquip(int EquipID)
        {
            return (EquipID_CanUse.ContainsKey(EquipID) && EquipID_CanUse[EquipID] == 1);
        }

        

        /// <summary>
        /// The overlay shown here stays until respSetEquip clears it.
        /// </summary>
        public void reqSetEquip(int HeroID , int EquipID)
        {
            fn_ShowFullScreenBlack(true);
            baseCall("reqSetEquip", HeroID, EquipID);
        }
        /// <summary>
        /// Each hero holds a single "EquipID". A value of 0 or more is written to it: 0 removes the
        /// item with a notice naming the hero, and a positive value while guide is 9 advances the
        /// tutorial to 10. Negative values are error codes. Nothing after the overlay removal
        /// happens if the hero table is missing.
        /// </summary>
        public void respSetEquip(int HeroID, int EquipID)
        {
            fn_ShowFullScreenBlack(false);
            Debug.Log("更改宝物：  HeroID:" + HeroID + "  EquipID:" + EquipID);
            Dictionary<string, int> HERO_INFO = fn_GetListInfo_Hero(HeroID);
            if (HERO_INFO != null)
            {
                if (EquipID >= 0)
                {
                    HERO_INFO["EquipID"] = EquipID;
                    if (EquipID == 0)
                    {
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_RemoveEquip").Replace("xxx" ,
                            Localization.Get(getJsonHeroName(HeroID))), 3);
                    }
                    else if(guide == 9)
                    {
                        reqSetTutorialID(10);
                        UI_ShowMode.self.fn_StartNewGuide();
                    }
                    // Shares the soldier-removal timestamp, which affects the 0.2-second notice in
                    // respSetSoldier.
                    CurTime_For_respSetSoldierDown = Time.time;

                    if (Hero_SetParament.self)//刷新显示
                    {
                        Hero_SetParament.self.fn_UpdateCurItem(HeroID);
                    }
                }
                else
                {
                    string ErrorStr = "";
                    switch (EquipID)
                    {
                        case -1: ErrorStr = Localization.Get("IDS_DNYINFO_HeroError1"); break;
                        case -2: ErrorStr = Localization.Get("IDS_DNYINFO_HeroError2"); break;
                        case -3: ErrorStr = Localization.Get("IDS_DNYINFO_HeroError3"); break;
                    }
                    if (ErrorStr != "")
                    {
                        Debug.Log("错误：" + EquipID +"  "+ ErrorStr);
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(ErrorStr, 3);
                    }
                }
                // Called on both success and error with the raw EquipID, after the success branch
                // may already have refreshed the current item.
                if (Hero_SetParament.self)//刷新显示
                {
                    Hero_SetParament.self.fn_respSetEquip(HeroID, EquipID );
                }
            }
        }


        #region 将领
        //将领

        // 寻找将领
        public void reqVisitHero(int useGold, int technicID)
        {
            // useGold is an int flag; the log shows it as true only when it equals 1.
            Debug.Log("寻访主将：  useGold:" + (useGold == 1) + "  秘技：" + technicID);
            baseCall("reqVisitHero", useGold, technicID);
        }
        /// <summary>
        /// VisitID selects the outcome of a hero search. Each case builds the message str and
        /// leaves in OtherID the id that Finding.self.respWaitingFinding should show, with category
        /// 1 for hero searches. Any exception, such as a missing "HeroID" key or a failed unboxing
        /// cast, is caught and reported through UI.inst.AddTestText_Error, so respWaitingFinding is
        /// then skipped.
        /// </summary>
        public void respVisitHero(int VisitID, Dictionary<string, object> HERO_INFO, int OtherID, int rata)
        {
            try
            {
                Debug.Log("寻将结果：1主将2老师3兵法：" + VisitID + "  OtherID:" + OtherID + "  rata:" + rata);
                int ResType = VisitID;
                string str = "";
                // Only outcome 4 sets this flag, which is passed as the last argument to
                // respWaitingFinding.
                bool isSuperS = (VisitID == 4);
                switch (VisitID) //0什么都没找到   1 什么将领  2老师   3兵法 
                {
                    case 0:
                        str = Localization.Get("IDS_INTERNAL_FindNone");
                        Debug.Log("一无所获，获得运气+2  幸运为：" + rata);
                        break;
                    case 1: //寻找到了主将
                        int hID = (int)HERO_INFO["HeroID"];
                        string HeroName = getJsonHeroName(hID);
                        // HeroID_LastDate holds both waiting heroes and recruited ones;
                        // fn_RecruitAddHero marks recruited heroes with -1. The message uses the
                        // incoming OtherID for "yyy" before OtherID is replaced by the hero id. No
                        // local table changes on this path.
                        if (HeroID_LastDate.ContainsKey(hID))//已有该主将
                        {
                            str = Localization.Get("IDS_INTERNAL_HaveStayHero").Replace("xxx", Localization.Get(HeroName)).Replace("yyy", OtherID.ToString());
                            OtherID = hID;
                            if (HeroID_LastDate[hID] != -1)
                            {
                                Debug.Log("寻得静候主将：" + hID + "  复位静候时间:" + HERO_INFO["lastDate"] + "  " + HeroName);
                            }
                        }
                        else
                        {
                            str = Localization.Get("IDS_INTERNAL_FindedHero").Replace("xxx", Localization.Get(HeroName));
                            // A new hero is converted to an int dictionary and added to the
                            // waiting list List_Hero_Still, and its lastDate is recorded. The
                            // ContainsKey check above keeps the Add from receiving a duplicate
                            // key.
                            Dictionary<string, int> HEROS_INFO = fn_Translate_Hero(HERO_INFO);
                            List_Hero_Still.Add(HEROS_INFO);
                            int ld = HEROS_INFO["lastDate"];
                            HeroID_LastDate.Add(hID, ld);
                            Debug.Log("寻得新主将：" + hID + "  " + HeroName);

                            if (StayHero_SetParament.self)
                            {
                                StayHero_SetParament.self.fn_AddItem();
                                StayHero_SetParament.self.fn_RefurbishItems();
                            }
                            if(Book1_Heros.self)
                            {
                                Book1_Heros.self.fn_RefurbishItems();
                            }
                        }
                        break;
                    // OtherID values 0 to 3 append a suffix to the message; any other value leaves
                    // only the base text.
                    case 2:
                        str = Localization.Get("IDS_INTERNAL_MasterDr");

                        Debug.Log("遇到礼仪老师：" + OtherID );
                        if (OtherID == 0) { str += Localization.Get("IDS_INTERNAL_MasterDr0"); }
                        else if (OtherID == 1) { str += Localization.Get("IDS_INTERNAL_MasterDr1"); }
                        else if (OtherID == 2) { str += Localization.Get("IDS_INTERNAL_MasterDr2"); }
                        else if (OtherID == 3) { str += Localization.Get("IDS_INTERNAL_MasterDr3"); }

                        break;
                    case 3:
                        // Finds the Book3_BaseList row whose "numId" equals OtherID as text, and
                        // uses that row's "introduce" key as the localized description.
                        LitJson.JsonData vInfo = JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.Book3_BaseList, "numId", OtherID.ToString());
                        string str2 = vInfo["introduce"].ToString();
                        str = Localization.Get("IDS_INTERNAL_FindedManual") + "\n" + Localization.Get(str2 );
                        // OtherID stays as the strategy id, so respWaitingFinding receives the
                        // strategy rather than a hero.
                        fn_AddStrategy(OtherID);//添加策略
                        if (Book3_Base.self)
                        {
                            Book3_Base.self.fn_RefurbishItems();
                        }

                        Debug.Log("寻得主将策略：" + OtherID);
                        break;
                    // On this path OtherID first carries a hero type: it selects the type name in
                    // the message and is passed to fn_SetAndAdd_Poetry. Only after that is it
                    // replaced by the hero id for display, so this order must be kept.
                    case 4:
                        string sHeroName = getJsonHeroName((int)HERO_INFO["HeroID"]);
                        str = Localization.Get("IDS_INTERNAL_HaveHero").Replace("xxx", Localization.Get(sHeroName)).Replace("yyy" , Localization.Get(UI_ShowMode.self.fn_GetHeroTypeKeyName(OtherID)));
                        int tempHeroId = (int)HERO_INFO["HeroID"];
                        Debug.Log(str);
                        fn_SetAndAdd_Poetry(OtherID, 1, 1);
                        OtherID = tempHeroId;
                        break;

                    default:
                        break;
                }
                // Reached for every VisitID, including unknown ones, which pass an empty message.
                Finding.self.respWaitingFinding(1, ResType, OtherID, str, isSuperS);
            }
            catch (Exception e)
            {
                UI.inst.AddTestText_Error(e);
            }
        }
        #endregion





        #region 宝物
        //宝物

        //寻找装备
        public void reqVisitEquip(int useGold, int technicID)
        {
            Debug.Log("寻访宝物：  useGold:" + (useGold == 1) + "  秘技：" + technicID);
            baseCall("reqVisitEquip", useGold, technicID);
        }
        /// <summary>
        /// Mirrors respVisitHero for treasure searches, reporting with category 2. The "equipID"
        /// entry is read for the log before the switch, so the payload must carry it even when
        /// nothing was found. Otherwise the exception is caught and the result is never forwarded.
        /// </summary>
        public void respVisitEquip(int VisitID, Dictionary<string, object> EQUIP_INFO, int OtherID_Count, int rata)//寻访结果
        {
            try
            {
                Debug.Log("寻宝结果：0一无所获1宝物2专家3兵法：" + VisitID + "  EQUIP_ID:" + (int)EQUIP_INFO["equipID"] + "  OtherID:" + OtherID_Count + "  rata" + rata);
                string str = "";
                int ResType = VisitID;
                int ResID = (int)EQUIP_INFO["equipID"];
                switch (VisitID)
                {
                    case 0:
                        str = Localization.Get("IDS_INTERNAL_FindNone");
                        Debug.Log("　　一无所获，获得运气+2");
                        break;
                    case 1:
                        string EqName = getJsonEquipName(ResID);
                        str = Localization.Get("IDS_INTERNAL_FindedEquip").Replace("xxx", Localization.Get(EqName));
                        // A known item changes nothing locally. A value of 1 means it is already
                        // owned; any other value means it is still waiting, and the log shows the
                        // reset waiting time.
                        if (EquipID_CanUse.ContainsKey(ResID))
                        {
                            if (EquipID_CanUse[ResID] == 1)//已有该宝物
                            {
                                Debug.Log("寻得已有宝物：" + ResID + "  返还铜币：" + OtherID_Count);
                            }
                            else
                            {
                                Debug.Log("寻得静候宝物：" + ResID + "  复位静候时间:" + EQUIP_INFO["lastDate"]);
                            }
                        }
                        else
                        {
                            // An unknown item joins the waiting list List_Equip_Still, and its
                            // canUse value is recorded in EquipID_CanUse before the panels and
                            // fn_CheckAddEquipStatus are updated.
                            Dictionary<string, int> EQ_INFO = fn_Translate_Equip(EQUIP_INFO);
                            List_Equip_Still.Add(EQ_INFO);

                            int canUse = EQ_INFO["canUse"];
                            Debug.Log("  equipID:  canUse:" + canUse);
                            EquipID_CanUse.Add(ResID, canUse);

                            Debug.Log("　　寻得新宝物：" + ResID);
                            if (StayEquip_SetParament.self)
                            {
                                StayEquip_SetParament.self.fn_AddItem();
                                StayEquip_SetParament.self.fn_RefurbishItems();
                            }
                            fn_CheckAddEquipStatus(ResID, 1);
                            if (Book2_Equips.self)
                            {
                                Book2_Equips.self.fn_RefurbishItems();
                            }
                        }
                        // Every path of case 1 replaces the count argument with the item id, so
                        // Finding shows the item.
                        OtherID_Count = ResID;
                        break;
                    case 2:
                        str = Localization.Get("IDS_INTERNAL_MasterBx");
                        Debug.Log("遇到礼仪老师：" + OtherID_Count + "  输入4个秘技方法");
                        if (OtherID_Count == 0) { str += Localization.Get("IDS_INTERNAL_MasterBx0"); }
                        else if (OtherID_Count == 1) { str += Localization.Get("IDS_INTERNAL_MasterBx1"); }
                        else if (OtherID_Count == 2) { str += Localization.Get("IDS_INTERNAL_MasterBx2"); }
                        else if (OtherID_Count == 3) { str += Localization.Get("IDS_INTERNAL_MasterBx3"); }
                        break;
                    case 3:
                        LitJson.JsonData vInfo = JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.Book3_BaseList, "numId", OtherID_Count.ToString());
                        string str2 = vInfo["introduce"].ToString();
                        str = Localization.Get("IDS_INTERNAL_FindedManual") + "\n\n" + Localization.Get(str2);
                        fn_AddStrategy(OtherID_Count);//添加策略
                        if (Book3_Base.self)
                        {
                            Book3_Base.self.fn_RefurbishItems();
                        }
                        Debug.Log("寻得兵法策略 第" + OtherID_Count + "篇：" + str2);
                        break;
                    case 4:
                        // Cases 4 and 5 differ only in their message key. Each adds OtherID_Count
                        // units of ResID with date 0, then replaces OtherID_Count with ResID for
                        // display.
                        str = Localization.Get("IDS_INTERNAL_GetRenShen");
                        Debug.Log(str);
                        fn_UpdateNewEquipOrUseItem(ResID, 0, OtherID_Count);
                        if (Book2_Equips.self)
                        {
                            Book2_Equips.self.fn_RefurbishItems();
                        }
                        OtherID_Count = ResID;
                        if (Eq_SetParament.self)
                        {
                            Eq_SetParament.self.fn_UpdateItem(ResID);
                        }
                        break;
                    case 5:
                        str = Localization.Get("IDS_INTERNAL_GetZhenCha");
                        Debug.Log(str);
                        fn_UpdateNewEquipOrUseItem(ResID, 0, OtherID_Count);
                        if (Book2_Equips.self)
                        {
                            Book2_Equips.self.fn_RefurbishItems();
                        }
                        OtherID_Count = ResID;
                        if (Eq_SetParament.self)
                        {
                            Eq_SetParament.self.fn_UpdateItem(ResID);
                        }
                        break;
                    case 6:
                        // The count is only placed in the message; no local data changes.
                        str = Localization.Get("IDS_INTERNAL_AllEquip").Replace("xxx", OtherID_Count.ToString());
                        Debug.Log(str);
                        break;
                    default:
                        break;
                }
                Finding.self.respWaitingFinding(2, ResType, OtherID_Count, str , false);
            }
            catch (Exception e)
            {
                UI.inst.AddTestText_Error(e);
            }
        }

        /// <summary>
        /// Adds num units of equipID to List_Equip. For a new entry, canUse is 1 only when date
        /// &gt; 0, and only then is the item registered in EquipID_CanUse, where Add would throw on
        /// an existing key. For an existing entry, lastDate is overwritten and num is added, so 2
        /// held plus 3 received gives 5. Both paths pass the entry to fn_UpdateShopList.
        /// </summary>
        void fn_UpdateNewEquipOrUseItem(int equipID, int date, int num)
        {
            string str = "fn_UpdateNewEquipOrUseItem:  ";
            // The result is used only for the log; the branch below repeats the same lookup.
            bool b1 = (fn_GetListInfo_Equip(equipID) == null);
            Debug.Log(str + b1.ToString());
            if (fn_GetListInfo_Equip(equipID) == null)//之前无该物品
            {
                Dictionary<string, int> vDic = new Dictionary<string, int>();

                vDic["equipID"] = equipID;
                
                vDic["lastDate"] = date;
                vDic["num"] = num;
                vDic["canUse"] = date > 0 ? 1 : 0;
                vDic["useRec1"] = 0;
                vDic["useRec2"] = 0;
                vDic["useCurr"] = 0;
                // showID comes from the HeroEquipList table, with the cell parsed from its text
                // form.
                vDic["showID"] = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, equipID, "showID").ToString());
                vDic["favorite"] = 0;
                // Gives -1 when List_EquipGetNum has no record for the item.
                int buyNum = Sub_GetCurBuyNum(equipID);
                vDic["buyNum"] = buyNum;

                if (date > 0)
                {
                    EquipID_CanUse.Add(equipID, 1);
                }

                List_Equip.Add(vDic);
                // The list is sorted after the append and before the panel is told an item was
                // added.
                fn_SortEquipList();
                if (Equip_SetParament.self)
                {
                    Equip_SetParament.self.fn_AddItem();
                    Equip_SetParament.self.fn_RefurbishItems();
                }
                fn_UpdateShopList(vDic);

            }
            else//之前有该物品
            {
                // The entry was just found by fn_GetListInfo_Equip, so this lookup is expected to
                // give a valid index.
                Dictionary<string, int> equipInfo = List_Equip[fn_GetListPosID_Equip(equipID)];
                equipInfo["lastDate"] = date;
                equipInfo["num"] += num;

                if (Equip_SetParament.self)
                {
                    Equip_SetParament.self.fn_UpdateItem(equipID);
                }
                fn_UpdateShopList(equipInfo);
            }

        }


        /// <summary>
        /// Linear search that returns the "num" of the first record matching equipID, or -1 when
        /// none matches.
        /// </summary>
        int Sub_GetCurBuyNum(int equipID)
        {
            foreach (Dictionary<string, int> v in List_EquipGetNum)
            {
                if (v["equipID"] == equipID)
                {
                    return v["num"];
                }
            }
            return -1;
        }
        #endregion






        public void reqUseItem(int itemID)
        {
            Debug.Log("请求使用物品：" + itemID);
            baseCall("reqUseItem", itemID);
        }
        /// <summary>
        /// errorCode 0 means the item was used; codes 1 to 4 open a tip, and any other code does
        /// nothing. Item 32 plays a sound and shows a notice. Items 33 and 34 fill LevelUpInfo as
        /// {hero, OldHeroLevel, current level, gain} and open the level-up display.
        /// </summary>
        public void respUseItem(int itemID, int errorCode)
        {
            Debug.Log("接收使用物品：" + itemID + "  errorCode:" + errorCode);
            string heroName = getJsonHeroName(CurHeroID_Base);
            switch (errorCode)//errorcode  0正确收回物品（当前将为空也收回）  1无该物品   2不需要使用  3js没有将军  4js看书错误
            {
                case 0:
                    // Read on every success, even for items that don't use it, so the current
                    // hero's table must exist.
                    int nowHeroLevel = fn_GetListInfo_Hero(CurHeroID_Base)["Level"];
                    if (itemID == 32 )
                    {
                        MainSound.self.Click_PlayEffectSound(MainSound.self.Sound_RenShen);       
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_OPENFRAME_UseRenShen").Replace("xxx", Localization.Get(heroName)), 3);
                    }
                    if (itemID == 33 )
                    {
                        LevelUpInfo = new int[] { CurHeroID_Base, OldHeroLevel, nowHeroLevel, 1 };
                        LevelUpQuestTips.self.Shell_ShowLevelUp(true);
                    }
                    if (itemID == 34 )
                    {
                        // The gain is the level difference; with OldHeroLevel 5 and current level
                        // 8 it is 3, while item 33 always reports 1.
                        LevelUpInfo = new int[] { CurHeroID_Base, OldHeroLevel, nowHeroLevel, nowHeroLevel - OldHeroLevel};
                        LevelUpQuestTips.self.Shell_ShowLevelUp(true);
                    }
                    break;
                case 1:
                    RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoItem"));
                    break;
                case 2:
                    RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NotUse"));
                    break;
                case 3:
                    RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoRenShen").Replace("xxx", Localization.Get(heroName)));
                    break;
                case 4:
                    RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoUpBook").Replace("xxx", Localization.Get(heroName)));
                    break;
            }
        }


        #region 主将操作

        //招募主将
        public void reqRecruitHero(int heroID, int useGold)
        {
            fn_ShowFullScreenBlack(true);
            Debug.Log("招募主将  useGold：" + useGold + "  ID:" + heroID);
            baseCall("reqRecruitHero", heroID , useGold);
        }


        /// <summary>
        /// Any positive errorID is logged, or shown as a notice for code 3, and the method returns
        /// with no data change. On success, the hero's entry moves from the waiting list into
        /// List_Hero through fn_RecruitAddHero, unless List_Hero already holds that hero.
        /// </summary>
        public void respRecruitHero(int heroID, int errorID, int recruitDate, int recruitPriceType, int recruitePrice)
        {
            fn_ShowFullScreenBlack(false);
            string instr = errorID == 0 ? "招募主将成功：" : "招募主将失败：";
            Debug.Log(instr + heroID + "  错误代码：" + errorID +"  查找列表："  + heroID );
            if (errorID > 0)
            {
                if (errorID == 1)
                {
                    Debug.Log("您并没有寻访到这位主将！");
                }
                else if (errorID == 2)
                {
                    Debug.Log("您用错了货币！");
                }
                else if (errorID == 3)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoMoney"), 3);
                }
                return;
            }
            foreach (Dictionary<string, int> item in List_Hero_Still)
            {
                if (item["HeroID"] == heroID)
                {
                    // The method returns right after Remove, because continuing a foreach over a
                    // List that was changed would throw InvalidOperationException.
                    List_Hero_Still.Remove(item);
                    StayHero_SetParament.self.fn_CheckRemoveOneItem();
                    if (fn_GetListPosID_Hero(heroID)== -1)
                    {
                        fn_RecruitAddHero(item, heroID, recruitDate, recruitPriceType, recruitePrice);
                    }
                    return;
                }
            }
        }



        /// <summary>
        /// Moves a waiting hero's table into List_Hero. recruitDate is stored relative to today's
        /// date number: a server value of 100 with DismissDayNum 3 on day 101 gives 2.
        /// </summary>
        void fn_RecruitAddHero(Dictionary<string, int> HEROS_INFO, int heroID, int recruitDate , int recruitPriceType, int recruitePrice)
        {
            HEROS_INFO["recruitDate"] = recruitDate + DismissDayNum - LocalTime.GetDateNum();
            HEROS_INFO["recruitPriceType"] = recruitPriceType;
            HEROS_INFO["recruitPrice"] = recruitePrice;
            List_Hero.Add(HEROS_INFO);
            // Setting -1 marks the hero as recruited, which respVisitHero checks. The indexer is
            // used instead of Add, so it works whether or not the key exists.
            HeroID_LastDate[heroID] = -1;
            if (Hero_SetParament.self)
            {
                Hero_SetParament.self.fn_AddItem();
                Hero_SetParament.self.fn_RefurbishItems();
                // Jumps to the hero's position after it is added. The tutorial step 2 check is
                // nested here, so it advances only while Hero_SetParament exists.
                HeroConfig.self.fn_GotoHeroPos(fn_GetListPosID_Hero(heroID), true);
            //到这里完成基本主将本地表
                if (guide == 2)
                {
                    reqSetTutorialID(3);
                    UI_ShowMode.self.fn_StartNewGuide();
                }
            }
            if (Dismiss_SetParament.self)
            {
                Dismiss_SetParament.self.fn_AddNewDictList(HEROS_INFO);
                Dismiss_SetParament.self.fn_AddItem();
                Dismiss_SetParament.self.fn_RefurbishItems();
            }
            if(Book1_Heros.self)
            {
                Book1_Heros.self.fn_RefurbishItems();

            }

        }


        void fn_GetNewHero(Dictionary<string, int> HEROS_INFO, int recruitDate = 0, int recruitPriceType = 0, int recruitePrice = 0)
        {
            List_Hero_Still.Contains(HEROS_INFO);
            int hID = HEROS_INFO["HeroID"];
        }

        /// <summary>
        /// Removes the first waiting hero with this id when its time runs out, then queues a
        /// "STILLHEROS" tip and asks UI_ShowMode to open the tip sequence after 2 seconds. As in
        /// respRecruitHero, it returns right after Remove to avoid continuing the enumeration.
        /// </summary>
        public void onRemoveHeroInfo(int heroID)//主将超时收回
        {
            foreach (Dictionary<string, int> item in List_Hero_Still)
            {
                if (item["HeroID"] == heroID)
                {
                    List_Hero_Still.Remove(item);
                    if (StayHero_SetParament.self)
                    {
                        StayHero_SetParament.self.fn_CheckRemoveOneItem();

                    }
                    fn_AddTips("STILLHEROS", heroID);
                    if (UI_ShowMode.self)
                    {
                        UI_ShowMode.self.fn_WaitOpenTipsSequence(2f);
                    }
                    return;
                }
            }
        }



        //解雇主将
        public void reqDismissHero(int heroID)
        {

            // Checked locally before the overlay is shown, so a refused request leaves no overlay
            // waiting for a reply.
            if (heroID == CurHeroID_Base)
            {
                Debug.Log("不能辞退当前使用的主将！");
                return;
            }
            fn_ShowFullScreenBlack(true);
            Debug.Log("辞退主将：" + heroID);
            baseCall("reqDismissHero", heroID);
        }
        /// <summary>
        /// On success, removes the first matching hero from List_Hero and breaks out of the loop at
        /// once after changing the list. Dismiss_SetParament's removal runs even if no entry
        /// matched. Errors 1 to 3 are only logged.
        /// </summary>
        public void respDismissHero(int heroID, int errorID)
        {
            fn_ShowFullScreenBlack(false);
            if (errorID == 0)
            {
                Debug.Log("已成功辞退主将：" + heroID);
                foreach (Dictionary<string, int> item in List_Hero)
                {
                    if (item["HeroID"] == heroID)
                    {
                        List_Hero.Remove(item);
                        if (Hero_SetParament.self)
                        {
                            Hero_SetParament.self.fn_CheckRemoveOneItem();
                        }

                        if(Book1_Heros.self)
                        {
                            Book1_Heros.self.fn_RefurbishItems();
                        }

                        break;
                    }
                }
                Dismiss_SetParament.self.fn_RemoveItem(heroID);
            }
            else
            {
                if (errorID == 1)
                {
                    Debug.Log("你作弊，并没有招募该主将");
                }
                else if (errorID == 2)
                {
                    Debug.Log("已过了辞退期");
                }
                else if (errorID == 3)
                {
                    Debug.Log("不能辞退当前使用的主将！");
                }
            }
        }
        #endregion



        #region 士兵操作
        public void reqRecruitBarrack(int sTypeID, int useGold)//训练小兵
        {
            fn_ShowFullScreenBlack(true);
            Debug.Log("训练士兵：  tID:" + sTypeID + "  useGold:" + useGold);
            baseCall("reqRecruitBarrack", sTypeID, useGold);
        }
        /// <summary>
        /// Any positive errorID leaves the data unchanged, and types absent from SoldierID_CanUse
        /// are ignored. A usable type only gets its remaining time refreshed. A waiting type moves
        /// from List_Soldier_Still into List_Soldier and becomes usable.
        /// </summary>
        public void respRecruitBarrack(int sTypeID, int lastDate, int errorID)
        {
            fn_ShowFullScreenBlack(false);
            Debug.Log("返回训练士兵：" + sTypeID + "  lastDate:" + lastDate + "  错误代码：" + errorID + "  查找列表：" + getJsonSoldierName(sTypeID) + "  ContType:" + SoldierID_CanUse.ContainsKey(sTypeID) + "  CanUse:" + (SoldierID_CanUse.ContainsKey(sTypeID) ? SoldierID_CanUse[sTypeID] : 0));

            if(errorID > 0)//错误，则数据不变
            {
                return;
            }
            if (SoldierID_CanUse.ContainsKey(sTypeID))//已有该小兵
            {
                if (SoldierID_CanUse[sTypeID] == 1)//可使用
                {
                    // -1 is kept as -1; any other value becomes days remaining, so lastDate 120 on
                    // day 115 gives 5.
                    List_Soldier[fn_GetListPosID_Soldier(sTypeID)]["lastDate"] = lastDate == -1 ? -1 : lastDate - LocalTime.GetDateNum(); //剩余时间
                    if (Soldier_SetParament.self)
                    {
                        Soldier_SetParament.self.fn_UpdateItem(sTypeID);	//由于数据发生了修改 所以显示的列表同样修改
                    }
                }
                else
                {
                    foreach (Dictionary<string, int> v in List_Soldier_Still)
                    {
                        if (v["typeID"] == sTypeID)
                        {
                            // The break that follows the move ends the enumeration right after the
                            // list is changed.
                            List_Soldier_Still.Remove(v);
                            if (StaySoldier_SetParament.self)
                            {
                                StaySoldier_SetParament.self.fn_CheckRemoveOneItem();
                            }
                            SoldierID_CanUse[sTypeID] = 1;
                            v["canUse"] = 1;
                            v["lastDate"] = lastDate == -1 ? -1 : lastDate - LocalTime.GetDateNum(); //剩余时间

                            List_Soldier.Add(v);
                            if (Soldier_SetParament.self)
                            {
                                Soldier_SetParament.self.fn_AddItem();
                                Soldier_SetParament.self.fn_RefurbishItems();
                                // The position is looked up after the soldier is added, so the
                                // list scrolls to the new entry.
                                Soldier_SetParament.self.fn_GotoListPos(fn_GetListPosID_Soldier(sTypeID), true);
                            }
                            break;
                        }
                    }
                }
            }
        }


        //租赁宝物
        public void reqRecruitEquip(int equipID, int useGold)
        {
            fn_ShowFullScreenBlack(true);
            Debug.Log("租赁宝物：" + useGold + "  eID:" + equipID);
            baseCall("reqRecruitEquip", equipID, useGold);
        }
        /// <summary>
        /// On success, the data update goes to sub_respRecruitEquip. The list then scrolls to the
        /// item only while the panel's parent is active, and tutorial step 8 advances to 9. Code 3
        /// shows a no-money notice, codes 4 and 5 are only logged, and other codes do nothing.
        /// </summary>
        public void respRecruitEquip(int equipID, int lastDate, int num, int errorID)
        {
            fn_ShowFullScreenBlack(false);
            Debug.Log("购买和租赁宝物成功：" + equipID + "  lastTime:" + lastDate + "  SubLast:" + (lastDate - LocalTime.GetDateNum()) + "  errorID:" + errorID + "  是否存在：" + EquipID_CanUse.ContainsKey(equipID) + "  num:" + num);
            if (errorID == 0)
            {
                sub_respRecruitEquip(equipID, lastDate , num);
                if (Equip_SetParament.self.transform.parent.gameObject.activeSelf)
                {
                    Equip_SetParament.self.fn_GotoListPos(fn_GetListPosID_Equip(equipID), true);
                }
                if(guide == 8)
                {
                    reqSetTutorialID(9);
                    UI_ShowMode.self.fn_StartNewGuide();
                }
            }
            else if (errorID == 4)
            {
                Debug.Log("能力或晋级之书购买次数不足  " + errorID);
            }
            else if (errorID == 3)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoMoney"), 3);
            }
            else if (errorID == 5)
            {
                Debug.Log("该宝物已经永久获得了  " + errorID);
            }
        }

        #endregion
    }
}
