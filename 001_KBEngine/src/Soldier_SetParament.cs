/*
 * Fills each row of a soldier list from the player's List_Soldier. fn_Init_GetListData registers
 * the instance in self and supplies the data. fn_SetParament reads the row's typeID and looks up
 * name, introduction, class, cost, HP and prices in jsonScript.HeroSoldierList. Rows show
 * remaining days and a buy button only for entries with a day limit, and they store the type in
 * Item_Parament.ItemID. fn_UpdateItem refreshes a row already on screen for a given soldier type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CopyItem;

//本用腳本
public class Soldier_SetParament : Root_SetParament
{      //每格物件設定

	/// <summary>
	/// Set by fn_Init_GetListData, so it stays null until the list first loads.
	/// </summary>
	public static Soldier_SetParament self;    //靜態變數，確保有這個變數

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;        //類別本身
        return UI.inst.player().List_Soldier;   //List_Soldier 花名冊的所有兵種
    }

    public override void fn_SetParament(int i,RectTransform CurItem =null)
	{      //儲存對應種類的兵種初始數值
		// Indexes before CurStartPos are ignored. When no row is passed in, fn_GetItemRect
		// supplies the row for index i.
		if (i< CurStartPos)
        {
			return;
        }
        if (CurItem == null)
        {       //如果沒有值進來，則自己取得
			CurItem = fn_GetItemRect(i);		//取得此物件
		}

		int type = DictList[i]["typeID"];		//每一項的類別編號

		GameObject Text_DayStr = CurItem.Find("Text_DayStr").gameObject;		//"剩餘天數:"的物件
		
		#region 名稱和介紹
		CurItem.Find("Text_Name").GetComponent<Text>().text=Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSoldierList, type, "name").ToString());		//名稱
		CurItem.Find("Text_Introduce").GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSoldierList, type, "soldierIntroduce").ToString());		//介紹
		#endregion

		#region 大頭照
		Image Sprite_Icon = CurItem.Find("Sprite_Icon").GetComponent<Image>();		//大頭照的image

		// Soldier types are one-based while the icon and frame arrays are zero-based: type 1 uses
		// SoldierIcon[0], and class 2 uses Icon_Frame[1].
		Sprite_Icon.sprite = ResScript.SoldierIcon[type - 1];		//讀取對應的圖片

		Image Sprite_Frame = Sprite_Icon.transform.GetChild(0).GetComponent<Image>();       //讀取Sprite_Frame(原本是Sprite_Class)

		int SoldierClass = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSoldierList, type, "class").ToString());        //讀取此兵種是基礎/中/高
		Sprite_Frame.sprite = ResScript.Icon_Frame[SoldierClass - 1];         //配合對應的顯示外框

		Text Text_Class = CurItem.Find("Img_Class").GetChild(0).GetComponent<Text>();     //讀取Img_Class

        // Classes 1 and 2 get their own label; any other class value, not just 3, is labelled
        // advanced.
        switch (SoldierClass)
        {
			case 1:
				Text_Class.text = Localization.Get("IDS_CONFIG_SoldierBas");        //如果為基礎兵種
				break;
			case 2:
				Text_Class.text = Localization.Get("IDS_CONFIG_SoldierMid");        //如果為中級兵種
				break;
			default:
				Text_Class.text = Localization.Get("IDS_CONFIG_SoldierAdv");        //如果為高級兵種
				break;
		}        
		#endregion

		#region 使用期限和收購
		int Soldier_lastDate = DictList[i]["lastDate"];		//顯示剩餘時間
		// A lastDate of 0 or more is shown as the day count, so 0 still shows; a negative value
		// hides the text.
		if(Soldier_lastDate >= 0)
        {		//如果有大於0的值
			Text_DayStr.SetActive(true);
			Text_DayStr.transform.GetChild(0).GetComponent<Text>().text = Soldier_lastDate.ToString();		//每一格設定時的天數
		}
        else
        {
			Text_DayStr.SetActive(false);
		}

		//剩餘天數和購買金額
		CurItem.Find("Sprite_AP").GetChild(0).GetComponent<Text>().text = jsonScript.GetTableInfo(jsonScript.HeroSoldierList, type, "cost").ToString();		//兵種需求點數
		CurItem.Find("Sprite_HP").GetChild(0).GetComponent<Text>().text = jsonScript.GetTableInfo(jsonScript.HeroSoldierList, type, "maxHP").ToString();		//兵種血量

		GameObject Text_Naver = CurItem.Find("Text_Naver").gameObject;
		BuyButton_OpenWin BuyButton = CurItem.Find("BuyButton_Both").GetComponent<BuyButton_OpenWin>();		//金錢和銅幣購買按鈕物件
		int BuyCopper = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSoldierList, type, "copper").ToString());		//讀取設定買銅錢
		int BuyGold = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSoldierList, type, "gold").ToString());		//讀取設定買金錢
		// The buy button appears only for a priced entry that also has a day limit. A free entry,
		// or a priced one with a negative lastDate, shows Text_Naver instead.
		if (BuyCopper > 0 || BuyGold > 0)
		{		//如果銅錢或金錢有大於0的值
			if (Soldier_lastDate >= 0)
			{		//如果有天數限制
				BuyButton.gameObject.SetActive(true);
				Text_Naver.SetActive(false);

				// Copper only gives 0 (COPPER with the copper price), gold only gives 1 (GOLD),
				// and both prices give 2 (BOTH, passed the gold price). For example, copper 500
				// and gold 0 selects COPPER with 500.
				int BuyWhat = BuyCopper > 0 && BuyGold == 0 ? 0 :
					BuyCopper == 0 && BuyGold > 0 ? 1 : 2;
				switch (BuyWhat)
				{
					case 0:
						BuyButton.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.COPPER, BuyCopper);
						break;
					case 1:
						BuyButton.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GOLD, BuyGold);
						break;
					case 2:
						BuyButton.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.BOTH, BuyGold);
						break;
				}
			}
            else
            {
				BuyButton.gameObject.SetActive(false);
				Text_Naver.SetActive(true);
			}
		}
        else
        {
			BuyButton.gameObject.SetActive(false);
			Text_Naver.SetActive(true);
		}
		#endregion
		
		// Icon_Drag and the Item_Parament click handlers later read the stored type as ItemID.
		CurItem.GetComponent<Item_Parament>().ItemID = type;
		// A row is dragged to a hero only while the extension is open.
		Sprite_Icon.GetComponent<Icon_Drag>().enabled = HeroConfig.self.ExtendListIsOpen;
	}

    /// <summary>
    /// 當有招募新的兵種時，去觸發滾輪將新兵種移動進來
    /// </summary>
    /// <param name="itemID">兵種類別編號</param>
    public void fn_UpdateItem(int itemID)
    {
        KBEngine.Avatar Player = UI.inst.player();
        // Scans only the row objects currently under Scrooll_ItemParent. The first row showing
        // itemID is refilled at that type's list position from the player; a type with no row is
        // left alone.
        foreach (RectTransform item in Scrooll_ItemParent)
        {
            Item_Parament getParament = item.GetComponent<Item_Parament>();
            if (getParament.ItemID == itemID)
            {
                fn_SetParament(Player.fn_GetListPosID_Soldier(itemID), item);
                break;
            }
        }
    }
}
