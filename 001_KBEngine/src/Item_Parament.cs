/*
 * Holds the IDs of one list row and offers click handlers that pass ItemID, contentID or ulongID
 * to the matching panel or player request. Each handler stands alone. The list scripts that fill a
 * row write its IDs; the soldier lists, for example, set ItemID to the soldier type, and Icon_Drag
 * reads it to learn which item is dragged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
public class Item_Parament : MonoBehaviour
{
	//列表中的物件使用的參數 || 不需要判定的使用此物件，需要判定的使用覆寫
	public HeroConfig mainCoufig;		//直接連結此物件
	public int contentID;             //子類別ID
	public int ItemID;                //主類別ID
	/// <summary>
	/// Only Click_OpenMail reads this. The other handlers use ItemID, and the poetry handlers also
	/// use contentID.
	/// </summary>
	public ulong ulongID;							//13位數的長整數ID
	public bool isUseItem;							//道具是不是使用中
	public bool isFavorite;       //是不是最愛物件
	// Use this for initialization
	void Start()
	{

	}

	//開啟武將詳細屬性看板
	public void Click_OpenHeroInfo()
	{
		mainCoufig.pb_OpenHeroInfo(ItemID);
	}

	//開啟兵種詳細屬性看板
	public void Click_OpenSoldierInfo()
	{
		mainCoufig.pb_OpenSoldierInfo(ItemID);
	}

	//將裝備加入最愛
	public void Click_AddFavoriteEquip()
	{
		KBEngine.Avatar Player = UI.inst.player();
		Image Favorite_Btn = this.transform.Find("btn_Favorite").GetComponent<Image>();		//儲存自己的遮罩按紐

		
		// Adding is allowed only while the player's favorite count is below
		// HeroConfig.self.FavoriteMax; at the limit a notice is shown and the button stays
		// clickable. After an add or remove request the button stops taking raycasts, so it cannot
		// send a second request.
		if (!isFavorite)
        {
			MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_ListOpen,true);
			if (Player.GetFavoriteNum() < HeroConfig.self.FavoriteMax)
			{
				Player.reqAddEquipmentToFavorites(ItemID);
				Favorite_Btn.raycastTarget = false;
			}
            else
            {
				DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_CONFIG_FavoriteLimit"));
			}
			
		}
        else
        {
			MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_ListClose, true);
			Player.reqRemoveEquipmentFromFavorites(ItemID);
			Favorite_Btn.raycastTarget = false;
		}
		return;
	}

	//開啟武將技能看板
	public void Click_OpenHeroAbility()
	{
		HeroAbility.self.fn_OpenAbilityPanel_byHero(this.ItemID);
	}

	//使用道具
	public void Click_UseItem()
	{
		// Items can be used only while the extend list is closed; otherwise a notice is shown
		// instead.
		if (!mainCoufig.ExtendListIsOpen)
		{       //如果列表收起來才可以
			BuyManager.self.fn_OpenUseItemEnter(this.ItemID);
			return;
		}
		DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_ToEquipUseItem"));
		return;
	}

	//開啟武將放生提醒
	public void Click_OpenAskHeroDismiss()
	{
		DismissHero.self.fn_OpenDismissWindow(ItemID);
	}


	//領取月奉
	public void Click_LingShang()
    {
		#region 固定任務獎勵
		KBEngine.Avatar Player = UI.inst.player();
        // ItemID picks the fixed reward: 1 calls reqReceiveStateSalary, 2 calls
        // reqReceiveNoviceSalary, 3 calls reqGetMainQuestReward, and any other value does nothing.
        if (this.ItemID == 1)
        {
			Player.reqReceiveStateSalary();
			return;
		}
        if (this.ItemID == 2)
        {
			Player.reqReceiveNoviceSalary();
			return;
		}
        if (this.ItemID == 3)
        {
			Player.reqGetMainQuestReward();
			return;
		}
		#endregion

		return;
	}

	
	//任務獎勵
	public void Click_QuestAward()
	{
		KBEngine.Avatar Player = UI.inst.player();
		Player.reqGetQuestAwards(this.ItemID);
		return;
	}

	//開啟郵件
	public void Click_OpenMail()
	{
		KBEngine.Avatar Player = UI.inst.player();
		Player.reqOpenMail(this.ulongID);
	}

	
	/// <summary>
	/// 開啟上方詩集面板
	/// </summary>
	public void Click_SelectPoetryItem()
	{
		PoetryTrans.self.fn_SelectPoetryItem(ItemID);		//面板參考此物件
		return;
	}

	/// <summary>
	/// 開啟詩集轉換界面
	/// </summary>
	public void Click_OpenPoetryTransFrame()
	{
		KBEngine.Avatar Player = UI.inst.player();
		// The poetry entry is looked up by ItemID and contentID. A null result only logs;
		// otherwise the entry's "num" value is passed to the panel.
		Dictionary<string, int> PoetryClass = Player.fn_FindPoetryItem(ItemID, contentID);
        if (PoetryClass!=null)
        {
			PoetryTrans.self.fn_OpenPanel(this.ItemID, contentID, PoetryClass["num"]);		//開啟文選面板
		}
        else
        {
			Debug.Log("没有找到诗集 type：" + ItemID + "  class:" + contentID);
        }
		return;
	}

	//開啟詩集組合介面
	public void Click_OpenPoetryCombineFrame()
	{
		KBEngine.Avatar Player = UI.inst.player();
		// Same lookup as Click_OpenPoetryTransFrame, but it opens the combine panel instead.
		Dictionary<string, int> PoetryClass = Player.fn_FindPoetryItem(ItemID, contentID);
		if (PoetryClass != null)
		{
			PoetryCombine.self.fn_OpenPanel(this.ItemID,contentID, PoetryClass["num"]);		//開啟文選面板
		}
		else
		{
			Debug.Log("没有找到诗集 type：" + ItemID + "  class:" + contentID);
		}
		return;
	}

	//前往充值
	public void Click_Charge()
	{
		// Only logs the ID; no request is sent.
		Debug.Log("充值 " + ItemID);
	}

	//開啟募寶候補武將介面
	public void Click_OpenPublishHeroInfo()
    {
		heroPublish.self.fn_OpenPublishHeroPanel(ItemID);
	}
}
