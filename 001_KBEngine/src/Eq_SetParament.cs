/*
 * Builds the equipment shop rows. fn_Init_GetListData asks the player to refresh the shop list and
 * returns List_Shop, whose per-item dictionaries supply id, strength, num, lastDate, buyNum,
 * copper and gold. Static columns such as the name, useId, inShop, className and the buy limit
 * come from HeroEquipList by that id. fn_SetParament turns useId, lastDate and the two prices into
 * the labels, slider and buy mode a row shows. It then stores the id in Item_Parament.ItemID so
 * fn_UpdateItem can redraw one row later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using KBEngine;
using GameObject = UnityEngine.GameObject;

public class Eq_SetParament : CopyItem.Root_SetParament {
	public static Eq_SetParament self;
	void Awake(){
		// Every Icon_Drag under the item parent is turned off so shop rows cannot be dragged.
		foreach(Icon_Drag Drag in Scrooll_ItemParent.GetComponentsInChildren<Icon_Drag>())
		{
			Drag.enabled = false;
		}
	}
	public override List<Dictionary<string, int>> fn_Init_GetListData(){
		Avatar UIPlayer = UI.inst.player();
		Debug.Log ("------获取商店装备信息------  Country:"+UIPlayer.Country);
		self = this;
		// fn_onShopList is called before List_Shop is returned, so the caller gets whatever the
		// player holds after that call.
		UIPlayer.fn_onShopList ();

		return UIPlayer.List_Shop;
	}
	public override void fn_SetParament (int i, RectTransform CurItem = null)
	{
        // Indices before CurStartPos return at once.
        if (i < CurStartPos) return; 
        Avatar UIPlayer = UI.inst.player();
		if (CurItem == null) {
			CurItem = fn_GetItemRect (i);
		}
        int id = DictList[i]["id"];
        CurItem.GetChild(0).GetComponent<Text>().text =  Localization.Get (jsonScript.GetTableInfo(jsonScript.HeroEquipList, id, "equipName").ToString ());
        //----------显示隐藏"国宝"相关---------
        GameObject goImg_GuoBao = CurItem.Find("Img_GuoBao").gameObject;
        int inShop = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, id, "inShop").ToString()); //读取是否绝版，1-正常出售，2-绝版不可使用其他优惠券购买家（不可使用他人卖出的），3-绝版可以使用卖出的
        // The national treasure badge shows only for inShop 2.
        goImg_GuoBao.SetActive(inShop == 2);
        goImg_GuoBao.transform.GetChild(0).GetComponent<Text>().text =  Localization.Get("IDS_ITEM_GuoBao");
        //----------显示隐藏"国宝"相关---------
        CurItem.Find("Text_Introduce").GetComponent<Text>().text = Localization.Get( jsonScript.GetTableInfo(jsonScript.HeroEquipList, id, "equipIntroduce").ToString ());
        Transform Equip = CurItem.Find("Equip");
        Image EquipIcon = Equip.Find("Sprite_Icon").GetComponent<Image>();
        Image EquipIconFrame = Equip.Find("Sprite_Frame").GetComponent<Image>();
        // EquipIcon is indexed by id - 1, so item id 1 uses EquipIcon[0].
        EquipIcon.sprite = ResScript.EquipIcon[id-1];


        //----------体力相关UI--------
        int useId = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, id, "useId").ToString ());
        Transform Img_Strength = CurItem.Find("Img_Strength");
        LocalizationText Text_Str = Img_Strength.Find("Text_Str").GetComponent<LocalizationText>();
        Text Text_TiLiNum = Img_Strength.Find("Text_Num").GetComponent<Text>();
        // The strength block starts visible and is hidden again only for useId 2. Any useId other
        // than 0, 1 or 2 keeps whatever label key and number the row already had.
        Img_Strength.gameObject.SetActive(true);
        int equipStrength = DictList[i]["strength"];
        if(useId == 1) // 产生体力装备
        {
            Text_Str.KeyString = "IDS_ITEM_Strength";  // 获得
            Text_TiLiNum.text = equipStrength.ToString();
        }
        else if(useId == 0)// 消耗体力装备
        {
            Text_Str.KeyString = "IDS_ITEM_Have";  // 拥有
            int haveNum = DictList[i]["num"];
            Text_TiLiNum.text = haveNum.ToString();
        }
        else if(useId == 2) // 经验书 
        {
            Img_Strength.gameObject.SetActive(false);
        }
        // OnLocalize refreshes the label text after KeyString may have changed above.
        Text_Str.OnLocalize();
        //----------体力相关UI--------

        int Icon_Frame_Index = 0;// 显示品质框  绿色0 蓝色1 紫色2 金色 3 
        if (useId == 1) {
            // The frame index is ceil(strength / 3) - 1. Strength 5 gives ceil(1.67) = 2, so index
            // 1, and strengths 1 to 3 map to 0. Other useId values keep frame 0.
            Icon_Frame_Index = Mathf.CeilToInt ((float)equipStrength/3) - 1;
        }
        EquipIconFrame.sprite = ResScript.Icon_Frame [Icon_Frame_Index];
        //=================================进阶相关按钮显示=========================================   
        string className = jsonScript.GetTableInfo(jsonScript.HeroEquipList, id, "className").ToString();  //读取装备类型，能力还是经验/技艺
        GameObject Text_DayStrGo = CurItem.Find("Text_DayStr").gameObject;  //展示时间
        Text Text_DayUpTime = Text_DayStrGo.transform.GetChild(0).GetComponent<Text>(); //时间Text

        int lastDate = DictList[i]["lastDate"];   //最后使用时间，超过时间系统自动回收
        //取出商店的数据（进阶商店）
        if ( useId == 1 && lastDate > 0) {  //使用时间类道具，倒计时显示
            Text_DayStrGo.SetActive(true);
            Text_DayUpTime.text = lastDate.ToString ();
        }else {
            //如果是能力和经验书，有限购次数则Check
            if (useId == 0) {
                if (className == "NengLiZhiShu" || className == "JinJiZhiShu") {
                    Text_DayStrGo.SetActive (true);
                    Text_DayStrGo.GetComponent <LocalizationText> ().KeyString = "IDS_ITEM_BuyLimit";
                    if (className == "NengLiZhiShu") {
                        Text_DayUpTime.text = UIPlayer.Shop_AblityBookLimit.ToString ();
                    } else if (className == "JinJiZhiShu") {
                        Text_DayUpTime.text = UIPlayer.Shop_LevelBookLimit.ToString ();    
                    }
                } else { Text_DayStrGo.SetActive (false); }
            } else { 
                Text_DayStrGo.SetActive (false); 
            }
        }
        //=================================进阶相关按钮显示=========================================              
        //=================================购买数量显示=========================================
        GameObject Text_Naver = CurItem.Find("Text_Naver").gameObject;
        Slider slider = CurItem.Find ("Slider_buyNum").GetComponent<Slider> ();
        GameObject goBuyButton = CurItem.Find("BuyButton_Both").gameObject;
        GameObject goUseButton = CurItem.Find("UseButton").gameObject;
        // buyNum from HeroEquipList becomes the slider's maximum, while buyNum from DictList
        // becomes its current value.
        int buyId = int.Parse (JSonLoader.self.GetTableInfo (JSonLoader.self.HeroEquipList, id, "buyNum").ToString ());
        // lastDate == -1 marks a permanent item, and it decides between the Text_Naver label and
        // the buy button or slider below.
        bool canBuyMore = lastDate == -1;  //当前装备是否可购买，永久不消失装备：每次至多购一个（没有toggle数量显示，如限购药品）
        // For useId 1 with lastDate -1, Text_Naver is shown and the buy button hidden. In every
        // other combination the buy button is shown and Text_Naver hidden.
        Text_Naver.SetActive (useId == 1 && canBuyMore);
        goBuyButton.SetActive ( useId == 0 ||  (!(useId == 1 && canBuyMore)));
        goUseButton.SetActive (false);

        // The quantity slider appears only for useId 1 items that are not permanent and have a
        // buyNum limit above 0. For example, buyNum 5 with 2 recorded shows 2 of 5.
        bool isCanBuy = (useId == 1 && buyId > 0 && !canBuyMore);
        slider.gameObject.SetActive (isCanBuy);
        if (isCanBuy) {
            slider.maxValue = buyId;
            slider.value = DictList [i] ["buyNum"];
            slider.transform.Find ("Text_Max").GetComponent <Text> ().text = buyId.ToString ();
            slider.transform.Find ("Text_Cur").GetComponent <Text> ().text = slider.value.ToString ();
        }
        //=================================购买数量显示=========================================
        BuyButton_OpenWin tempBuyButton = goBuyButton.GetComponent<BuyButton_OpenWin>();
        int Buy_copper = DictList[i]["copper"];
        int Buy_gold = DictList[i]["gold"];
        // The price pair decides the mode: copper only gives 0, gold only gives 1, both zero gives
        // 3, and anything else, such as both positive, gives 2. For example, copper 0 and gold 50
        // give 1 and a GOLD button priced 50.
        int BuyType = Buy_copper > 0 && Buy_gold == 0 ? 0 :
                      Buy_copper == 0 && Buy_gold > 0 ? 1 :
                      Buy_copper == 0 && Buy_gold == 0 ? 3 : 2;
        // discountType is 2, which satisfies the inShop == 2 branch of the test below.
        int discountType = 2; // 2 无优惠劵可用
        if (inShop != 2 || (inShop == 2 && discountType > 1))
        {
            if (BuyType == 0)
            {
                tempBuyButton.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.COPPER, Buy_copper);
            }
            else if (BuyType == 1)
            {
                tempBuyButton.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GOLD, Buy_gold);
            }
            else if (BuyType == 2)
            {
                // BOTH mode is handed the gold price only.
                tempBuyButton.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.BOTH, Buy_gold);
            }
            else if (BuyType == 3)
            {
                // Free items switch to TRANSLATE when the player's Gold is at least Buy_gold;
                // otherwise they show GRAY carrying Buy_gold.
                if (UIPlayer.Gold >= Buy_gold)
                {
                    tempBuyButton.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.TRANSLATE, 0);
                }
                else
                {
                    tempBuyButton.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GRAY, Buy_gold);
                }
            }
        }
        else
        {
            tempBuyButton.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GRAY, Buy_gold);
        }
        //购买的时候可购买的限制
        CurItem.Find("Text_BuyLimit").gameObject.SetActive(false);
        //----------显示隐藏"使用"Hero的装备---------
        CurItem.Find ("Equip_UseHero").gameObject.SetActive (false);
        // The hero-use marker, the favorite button and the buy-limit text are always hidden on
        // shop rows.
        CurItem.Find ("btn_Favorite").gameObject.SetActive (false);
        CurItem.GetComponent<Item_Parament>().ItemID = id;
    }

    /// <summary>
    /// Works the same way as the charge list: the first row whose ItemID matches is refilled at the
    /// position fn_GetListPosID_Shop reports. When no row matches, all rows stay as they are.
    /// </summary>
    public void fn_UpdateItem(int itemID)
    {
        Avatar UIPlayer = UI.inst.player();
        foreach (RectTransform item in Scrooll_ItemParent)
        {
            if (item.GetComponent<Item_Parament>().ItemID == itemID)
            {
                fn_SetParament(UIPlayer.fn_GetListPosID_Shop(itemID), item);
                break;
            }
        }
    }
}
