/*
 * Fills the rows of the recharge list. fn_Init_GetListData turns each entry of JSonLoader's
 * ChargeList into a one-key dictionary holding its "id". fn_SetParament later reads that id back
 * from DictList to look up the name, price, gold, content and icon in jsonScript.ChargeList. Each
 * filled row keeps its charge id in Item_Parament.ItemID, and fn_UpdateItem matches on that to
 * redraw a single row. The static self is set when the list data is built.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using KBEngine;
using LitJson;
using GameObject = UnityEngine.GameObject;

public class Charge_SetParament : CopyItem.Root_SetParament {
	public static Charge_SetParament self;
	void Awake(){
		// Base setup runs first, then every Icon_Drag under the item parent is switched off so
		// rows in this list cannot be dragged.
		fn_SetInitParament();
		foreach(Icon_Drag Drag in Scrooll_ItemParent.GetComponentsInChildren<Icon_Drag>())
		{
			Drag.enabled = false;
		}
	}
	public override List<Dictionary<string, int>> fn_Init_GetListData(){
		self = this;
		List<Dictionary<string, int>> msgList = new List<Dictionary<string, int>>();
		for (int i = 0; i < JSonLoader.self.ChargeList.Count; i++) {
			Dictionary<string, int> d;
			d = new Dictionary<string, int>();
			JsonData msg = JSonLoader.self.ChargeList[i];
			// Only "id" is stored here; fn_SetParament fetches every other column from the table
			// by this id.
			d.Add ("id", int.Parse (msg["id"].ToString()));
			msgList.Add(d);
		}
		return msgList;
	}
	public override void fn_SetParament (int i, RectTransform CurItem = null)
	{
        // Indices below CurStartPos are skipped without touching any row.
        if (i < CurStartPos) return; 
        Avatar UIPlayer = UI.inst.player();
		if (CurItem == null) {
			CurItem = fn_GetItemRect (i);
		}
        int id = DictList[i]["id"];
        CurItem.Find("Text_Name").GetComponent<Text>().text = Localization.Get(jsonScript.GetTableInfo(jsonScript.ChargeList, id, "className").ToString());

        int rmb = int.Parse(jsonScript.GetTableInfo(jsonScript.ChargeList, id, "rmb").ToString());
        int gold = int.Parse(jsonScript.GetTableInfo(jsonScript.ChargeList, id, "gold").ToString());
        int ReChargeId = int.Parse(jsonScript.GetTableInfo(jsonScript.ChargeList, id, "id").ToString());  //获取充值ID
        // The "xxx" token in the template is replaced by the gold amount, so gold 60 puts 60 into
        // the text, followed by a newline and the localized content.
        CurItem.Find("Text_Introduce").GetComponent<Text>().text = Localization.Get("IDS_CHARGETABLE_Content").Replace("xxx", gold.ToString()) + "\n" + Localization.Get(jsonScript.GetTableInfo(jsonScript.ChargeList, id, "content").ToString());
        GameObject BuyButton = CurItem.Find("BuyButton").gameObject;
        BuyButton.SetActive(true);
        // rmb is the price label. Further down, the icon comes from ChargeIcon[ReChargeId - 1], so
        // id 1 uses index 0, and ItemID is set to ReChargeId so fn_UpdateItem can find this row.
        BuyButton.transform.Find("Text_Num").GetComponent<Text>().text = rmb.ToString();
        //=================================充值图标=========================================
        CurItem.Find("Equip").Find("Sprite_Icon").GetComponent<Image>().sprite = ResScript.ChargeIcon[ReChargeId-1];
        //=================================充值图标=========================================

        CurItem.GetComponent<Item_Parament>().ItemID = ReChargeId;
    }

    /// <summary>
    /// Redraws the row whose ItemID equals itemID, at the list position the player reports for that
    /// charge id. Only the first match is redrawn, and nothing happens when no row matches.
    /// </summary>
    public void fn_UpdateItem(int itemID)
    {
        Avatar UIPlayer = UI.inst.player();
        foreach (RectTransform item in Scrooll_ItemParent)
        {
            if (item.GetComponent<Item_Parament>().ItemID == itemID)
            {
                fn_SetParament(UIPlayer.fn_GetListPosID_Charge(itemID), item);
                break;
            }
        }
    }
}
