/*
 * Lets a UI icon be dragged onto a hero portrait, a soldier slot or an equipment slot, or dragged
 * out of a slot to clear it, and turns each drop into a request on Hero_SetParament.self. A press
 * starts the drag. For hero and soldier icons a hold delay comes first, then fn_ShowDragIcon
 * checks the item and shows the shared PickIcon found under HeroConfig. OnDrag moves PickIcon and
 * lights the halo over a valid target, and OnPointerUp hides it, sends the request and turns the
 * target lights off. The isDraging flag ties these handlers together. Each instance acts as a drag
 * source by dragMode and as a drop target by dropMode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using CopyItem;

//滑鼠拖曳物件
public class Icon_Drag : MonoBehaviour , IPointerDownHandler , IDragHandler , IPointerUpHandler, IPointerExitHandler
{
	//掛在可移動icon中，此物件拖曳可以觸發功能

	private GameObject Hero_Portrait;			//主角頭像
	private GameObject Hero_Frame_Light;		//主角頭像框警示
	private HeroConfig ConfigScript;//編輯武將腳本
	private RectTransform PickIcon;		//拖曳中顯示的Icon
	private Image Sprite_Icon;		//子類別 實際顯示的Icon
	private Image PickIconLight;		//子類別 拖曳中Icon隨附的光暈
	private Image PickIconFrame;		//子類別 Icon 的外框
	/// <summary>
	/// Set on a valid press and cleared on release, or when fn_ShowDragIcon refuses the item.
	/// OnDrag, OnPointerUp, OnPointerExit and the hold coroutine do nothing while it is false.
	/// </summary>
	private bool isDraging;		//是否目前正在拖曳中

	/// <summary>
	/// Gates only the two remove modes: a slot icon can be dragged out only while this is true. A
	/// soldier drop onto the fourth slot or later, or any equipment drop, sets it on the target,
	/// and dragging out clears it.
	/// </summary>
	public bool PickableOn;		//是不是可以拖曳放下
	/// <summary>
	/// Describes this instance as a drag source; the dropMode of the instance under the pointer
	/// decides whether it accepts the drop.
	/// </summary>
	public DragMode dragMode;		//角色這個物件能拖曳的類別
	public DropMode dropMode;		//角色這個物件可放置的類別

	private MainSound SoundScript;	//音效腳本
	private GeneralResources ResourceScript;	//參考用腳本

	public enum DropMode
    {
		NONE,
		DROP_HERO,     //可被放置武將指定
		DROP_SOLDIER,     //可被放置佈陣指定
		DROP_EQUIP,     //可被放置裝備指定
	}
	
	public enum DragMode
    {
		NONE,
		DRAG_HERO,     //武將指定
		DRAG_SOLDIER,     //佈陣指定
		DRAG_SOLDIERREMOVE,     //佈陣移除
		DRAG_EQUIP,     //裝備指定
		DRAG_EQUIPREMOVE,     //裝備移除
	}

	// Use this for initialization
	void Start()
	{
		// Only hero icons look up the portrait and its warning frame, so both stay null in other
		// modes and are used only inside DRAG_HERO branches.
		if(this.dragMode == DragMode.DRAG_HERO)
        {
			Hero_Portrait = GameObject.Find("Hero_Portrait");
			Hero_Frame_Light=Hero_Portrait.transform.parent.Find("Hero_Frame_Light").gameObject;	//主角頭像框警示
		}
		SoundScript = Camera.main.GetComponent<MainSound>();
		ConfigScript = SoundScript.GetComponent<UI_ShowMode>().B_HeroSetting.GetComponent<HeroConfig>();//編輯武將腳本

		// PickIcon is one floating icon under the hero-config panel, and every Icon_Drag instance
		// writes its sprite, frame and position into it.
		PickIcon = (ConfigScript.transform.Find("PickIcon") as Transform).GetComponent<RectTransform>();		//拖曳中顯示的Icon
		Sprite_Icon = (PickIcon.Find("Sprite_Icon")).GetComponent<Image>();		//子類別 實際顯示的Icon
		PickIconLight = (PickIcon.Find("Slot_Light")).GetComponent<Image>();		//子類別 拖曳中Icon隨附的光暈
		PickIconFrame = (PickIcon.Find("Sprite_Frame")).GetComponent<Image>();		//子類別 Icon 的外框

		ResourceScript = GameObject.Find("UIManager").GetComponent<GeneralResources>();		//參考用腳本
	}

	//滑鼠指標點擊圖片會呼叫
	public void OnPointerDown(PointerEventData eventData)
	{
		Image Icon = this.GetComponent<Image>();

		if (Icon.sprite != null && Icon.GetComponent<Icon_Drag>())
		{
			// Assign modes start on any press; the remove modes start only while PickableOn is
			// set.
			if (dragMode == DragMode.DRAG_HERO || dragMode == DragMode.DRAG_SOLDIER || dragMode == DragMode.DRAG_EQUIP 
				|| ( (dragMode == DragMode.DRAG_SOLDIERREMOVE || dragMode == DragMode.DRAG_EQUIPREMOVE) && this.PickableOn))
            {
				isDraging = true;

                #region 取得未啟動狀態下能使用的被拖曳物件數值

				// The item ID is read from the Item_Parament on the raycast target's parent, or
				// failing that its grandparent. If neither has one, no coroutine starts, and the
				// pick icon can only appear through OnPointerExit.
				Transform eventParent = eventData.pointerCurrentRaycast.gameObject.transform.parent;
				Item_Parament idGet;
				idGet = eventParent.GetComponent<Item_Parament>();
				if (idGet== null)
                {
					idGet = eventParent.parent.GetComponent<Item_Parament>();
				}
				if (idGet)
                {
					// For equip and remove modes the coroutine never waits, so its body runs
					// fn_ShowDragIcon inside this call, before the sprite assignments below. Hero
					// and soldier icons appear only after the hold time.
					StartCoroutine(IE_WaitIconShowTime(idGet.ItemID));
				}
				#endregion

				Sprite_Icon.sprite = Icon.sprite;
                // Hero, equip and equip-remove drags show PickIcon's own background image and copy
                // the frame from a Sprite_Frame sibling. Soldier and soldier-remove drags hide
                // that background and take the frame from this icon's own child.
                switch (this.GetComponent<Icon_Drag>().dragMode)
                {
					case DragMode.DRAG_HERO:
						PickIcon.GetComponent<Image>().enabled = true;
						PickIconFrame.sprite = this.transform.parent.Find("Sprite_Frame").GetComponent<Image>().sprite;
						break;
					case DragMode.DRAG_SOLDIER:
						PickIcon.GetComponent<Image>().enabled = false;
						PickIconFrame.sprite =this.transform.GetChild(0).GetComponent<Image>().sprite;
						break;
					case DragMode.DRAG_EQUIP:
						PickIcon.GetComponent<Image>().enabled = true;
						PickIconFrame.sprite = this.transform.parent.Find("Sprite_Frame").GetComponent<Image>().sprite;
						break;
					case DragMode.DRAG_SOLDIERREMOVE:
						PickIcon.GetComponent<Image>().enabled = false;
						PickIconFrame.sprite = this.transform.Find("Sprite_Frame").GetComponent<Image>().sprite;
						break;
					case DragMode.DRAG_EQUIPREMOVE:
						PickIcon.GetComponent<Image>().enabled = true;
						PickIconFrame.sprite = this.transform.parent.Find("Sprite_Frame").GetComponent<Image>().sprite;
						break;
				}
				
				// Positions the pick icon at the press point even while it is hidden, so it is
				// already in place when fn_ShowDragIcon activates it.
				PickIcon.localPosition = UI.inst.fn_GetRealPos(eventData.position);
			}
		}
	}

	//滑鼠指標放開圖片後會呼叫
	public void OnPointerUp(PointerEventData eventData)
	{
		if (isDraging)
        {
			isDraging = false;
			// The pick icon hides on every release. A drop counts only when the raycast hits some
			// object other than this icon, so releasing over empty space or over the source does
			// nothing.
			PickIcon.gameObject.SetActive(false);

			GameObject getObj = eventData.pointerCurrentRaycast.gameObject;
			if (getObj && getObj != this.gameObject)
			{
				Icon_Drag Icon_Drag = getObj.GetComponent<Icon_Drag>();

				switch (this.dragMode)
				{
					case DragMode.DRAG_HERO:
                        if (eventData.pointerCurrentRaycast.gameObject.Equals(Hero_Portrait))
                        {
							// The hero ID is read from the grandparent of the selected object, not
							// from the portrait that was hit.
							Item_Parament getParament = eventData.selectedObject.transform.parent.parent.GetComponent<Item_Parament>();
							Hero_SetParament.self.fn_reqChangeHero(getParament.ItemID);		//瞄準武將頭像，變更生效武將
                        }
						break;
					case DragMode.DRAG_SOLDIER:
						if (Icon_Drag && Icon_Drag.dropMode == DropMode.DROP_SOLDIER)
						{
							Transform Slot_Num = getObj.transform;
							Item_Parament HeroParament = Slot_Num.parent.parent.GetComponent<Item_Parament>();
							Item_Parament SoldierParament = eventData.selectedObject.transform.parent.GetComponent<Item_Parament>();

							// Sibling index is zero-based while the request uses a one-based slot,
							// so the first slot (index 0) is sent as 1. From index 3, the fourth
							// slot, the target is also marked PickableOn so it can later be
							// dragged out.
							if (Slot_Num.GetSiblingIndex() >= 3)
							{
								Icon_Drag.PickableOn = true;
							}
							Debug.Log("HeroID:" + HeroParament.ItemID + "  Slot:" + (Slot_Num.GetSiblingIndex() + 1) + "  TypeID:" + SoldierParament.ItemID);
							Hero_SetParament.self.fn_reqSetSoldier(HeroParament.ItemID, Slot_Num.GetSiblingIndex() + 1, SoldierParament.ItemID);
						}
						break;
					case DragMode.DRAG_EQUIP:
						if (Icon_Drag && Icon_Drag.dropMode == DropMode.DROP_EQUIP)
						{
							// PickableOn is set even when no request follows. The request is sent
							// only when the pressed icon and the target show different sprites, so
							// dropping onto a slot that already shows the same sprite sends
							// nothing.
							Icon_Drag.PickableOn = true;
							Item_Parament HeroParament = eventData.pointerCurrentRaycast.gameObject.transform.parent.parent.GetComponent<Item_Parament>();
							Item_Parament EquipParament = eventData.rawPointerPress.transform.parent.parent.GetComponent<Item_Parament>();
							if (eventData.rawPointerPress.GetComponent<Image>().sprite != eventData.pointerCurrentRaycast.gameObject.GetComponent<Image>().sprite)
							{
								Hero_SetParament.self.fn_reqSetEquip(HeroParament.ItemID,EquipParament.ItemID);
							}
						}
						break;
                    case DragMode.DRAG_SOLDIERREMOVE:
						// A remove drag needs only a release over some other object. The slot is
						// cleared by sending soldier type 0 for the same one-based slot, or
						// equipment 0, and the slot loses PickableOn.
						this.PickableOn = false;
						Transform Slot_xx = eventData.pointerDrag.gameObject.transform;
						Item_Parament HeroParament_xx = Slot_xx.parent.parent.GetComponent<Item_Parament>();
						Hero_SetParament.self.fn_reqSetSoldier(HeroParament_xx.ItemID, Slot_xx.GetSiblingIndex() + 1, 0);
						break;
					case DragMode.DRAG_EQUIPREMOVE:
						this.PickableOn = false;
						Item_Parament HeroParament_eee = eventData.pointerDrag.gameObject.transform.parent.parent.GetComponent<Item_Parament>();
						Hero_SetParament.self.fn_reqSetEquip(HeroParament_eee.ItemID, 0);
						break;
				}
			}

			// Runs whether or not the drop was accepted, turning off the lights that
			// fn_ShowDragIcon turned on. Remove modes light nothing, so they have no case here.
			switch (this.dragMode)
            {
				case DragMode.DRAG_HERO:
					Hero_Frame_Light.SetActive(false);
					break;
				case DragMode.DRAG_SOLDIER:
					ConfigScript.fn_ShowSoldierSlotLight(false);
					break;
				case DragMode.DRAG_EQUIP:
					ConfigScript.fn_ShowEquipLight(false);
					break;
			}
		}
	}

	/// <summary>
	/// 拖曳時要按住落點的光暈顯示與否
	/// </summary>
	/// <param name="OnOff">顯示或關閉</param>
	/// <param name="LightSprite">落點光暈圖要使用的Sprite</param>
	void fn_ShowDragIconLight(bool OnOff,Sprite LightSprite=null)
    {
		// Acts only when the state changes, so calling it on every drag event is cheap. The sprite
		// is replaced only when switching on; switching off keeps the old one.
		if(PickIconLight.enabled!=OnOff)
        {
			PickIconLight.enabled = OnOff;
			if (OnOff)
			{
				PickIconLight.sprite = LightSprite;
			}
		}
	}

	//滑鼠指標按住物件移動
	public void OnDrag(PointerEventData eventData)
	{
		if (isDraging)
		{
			// Moves the pick icon on every drag event, then decides the halo from the object under
			// the pointer; remove modes never change the halo.
			PickIcon.localPosition = UI.inst.fn_GetRealPos(eventData.position);

			GameObject getObj = eventData.pointerCurrentRaycast.gameObject;
			if (getObj && getObj != this.gameObject)
			{
				Icon_Drag Icon_Drag = getObj.GetComponent<Icon_Drag>();
				switch (dragMode)
				{
					case DragMode.DRAG_HERO:
						if (getObj.Equals(Hero_Portrait))
						{
							// The halo over the portrait shows only while the warning frame is
							// lit, which fn_ShowDragIcon does once the hero is accepted.
							if (Hero_Frame_Light.gameObject.activeSelf)
                            {
								fn_ShowDragIconLight(true,ResourceScript.SlotLight_Enable);
							}
						}
                        else
                        {
							fn_ShowDragIconLight(false);
						}
						break;
					case DragMode.DRAG_SOLDIER:
						if (Icon_Drag && Icon_Drag.dropMode == DropMode.DROP_SOLDIER)
						{
							// The halo copies the target slot's own Slot_Light sprite, and only
							// while that light is enabled; a matching slot with its light off
							// leaves the halo unchanged.
							Image Spot_Light = getObj.transform.Find("Slot_Light").GetComponent<Image>();
                            if (Spot_Light.enabled)
                            {
								fn_ShowDragIconLight(true, Spot_Light.sprite);
                            }
						}
						else
						{
							fn_ShowDragIconLight(false);
						}
						break;
					case DragMode.DRAG_EQUIP:
						if (Icon_Drag && Icon_Drag.dropMode == DropMode.DROP_EQUIP)
						{
							// Equipment targets keep Slot_Light beside them under their parent,
							// while soldier slots hold it as a child.
							Image Spot_Light = getObj.transform.parent.Find("Slot_Light").GetComponent<Image>();
							if (Spot_Light.enabled)
							{
								fn_ShowDragIconLight(true, Spot_Light.sprite);
							}
						}
						else
						{
							fn_ShowDragIconLight(false);
						}
						break;
				}
			}
            else
            {
				fn_ShowDragIconLight(false);
			}
		}
	}

    #region 長按時間達到才能出現教學與快捷提示
    /// <summary>
	/// 長按時間達到才能出現教學與快捷提示
	/// </summary>
	/// <param name="itemID">被拖曳物件的ID</param>
	private IEnumerator IE_WaitIconShowTime(int itemID)
    {
        // Hero and soldier icons must be held for ConfigScript.ClickTimeRange seconds. If the
        // press ends first, isDraging is false and nothing is shown.
        if (dragMode == DragMode.DRAG_HERO || dragMode == DragMode.DRAG_SOLDIER)
        {
			yield return new WaitForSeconds(ConfigScript.ClickTimeRange);
        }

		if (isDraging)
        {
			fn_ShowDragIcon(itemID);
		}
	}

	//滑鼠指標移出圖片後會呼叫
	public void OnPointerExit(PointerEventData eventData)
	{
		if (isDraging)
		{
			// Leaving the source icon while it is still pressed shows the pick icon at once and
			// skips the rest of the hold wait. If the icon is already showing, fn_ShowDragIcon
			// ignores the call.
			if (eventData.selectedObject)
            {
				Transform eventParent = eventData.selectedObject.gameObject.transform.parent;
				Item_Parament idGet;
				idGet = eventParent.GetComponent<Item_Parament>();
				if (idGet == null)
				{
					idGet = eventParent.parent.GetComponent<Item_Parament>();
				}
				if (idGet)
				{
					fn_ShowDragIcon(idGet.ItemID);
				}
			}
		}
	}
	#endregion

	#region 更新拖曳中的圖片物件
	/// <summary>
	/// 更新拖曳中的圖片物件
	/// </summary>
	/// <param name="itemID">被拖曳物件的ID</param>
	void fn_ShowDragIcon(int itemID)
	{
		KBEngine.Avatar player = UI.inst.player();
		// Only the first call per drag does anything, because that call ends by activating
		// PickIcon; later calls from the coroutine or OnPointerExit fall through.
		if (!PickIcon.gameObject.activeSelf)
		{		//拖曳物件隱藏中才進行
			switch (dragMode)
			{
				case DragMode.DRAG_HERO:
					// Dragging the hero already in use is refused: the drag is cancelled and a
					// notice is shown, so PickIcon stays hidden and the later release does
					// nothing.
					if (itemID == player.CurHeroID_Base)
					{
						isDraging = false;
						DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_EarlySetHero"));
						return;
					}
					Hero_Frame_Light.SetActive(true);      //主角頭像框警示
					break;
				case DragMode.DRAG_SOLDIER:
					// A soldier type the current hero already holds (count above 0) is refused in
					// the same way.
					if (player.fn_GetSoldier_InLib(ConfigScript.CurHeroID, itemID) > 0)
					{
						isDraging = false;
						DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_EarlySetSoldier"));
						return;
					}
					ConfigScript.fn_ShowSoldierSlotLight(true, itemID);      //編輯武將腳本顯示佈陣位置光暈警示
					break;
				case DragMode.DRAG_EQUIP:
					ConfigScript.fn_ShowEquipLight(true, itemID);      //編輯武將腳本顯示裝備位置光暈警示
					break;
			}
			
			PickIcon.gameObject.SetActive(true);      //拖曳物件顯示
			// The halo starts each drag switched off; OnDrag turns it on only over a valid target.
			PickIconLight.enabled = false;
			SoundScript.fn_PlayEffectSound(SoundScript.Sound_Up,true);      //播放聲音
		}
	}
    #endregion
}
