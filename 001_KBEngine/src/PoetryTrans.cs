/*
 * Drives a panel that converts fragments of one hero type into fragments of another type and sends
 * the request. fn_OpenPanel fills a drop-down list with types 1 to 10 except the current one,
 * takes the first entry as the default target, sets the slider range and shows the panel with the
 * list closed. Picking an entry updates the target text and moves the highlight. The slider and
 * step buttons keep InputValue and the slider in step. Click_SendOK sends the source type, target
 * type, class and count, then hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///   Poetry 2.0诗魂碎片2.0功能
/// </summary>
public class PoetryTrans : MonoBehaviour 
{
	public static PoetryTrans self;

	public Text Text_Poetry;
	public Text Text_ToPoetry;
	public Text Text_MinNum;
	public Text Text_MaxNum;
	public Text InputText;
	public int InputValue;
	public int CurHeroType;
	public Slider slider;
	public int MinNum = 1;
	public int MaxNum = 100;
	public RectTransform TransItem_Scroll;
	public int TargetHeroType = 1;
	int ClassLV = 1;
	string ClassKeyTo = "";
	public void fn_Init ()
	{
		self = this;
	}

	void Start ()
	{
		
	}

	int fn_GetMaxGlodLimit (int CurPoetryNum)
	{
		// Each converted piece costs two fragments, so holding 7 gives a maximum of 3.
		int value = CurPoetryNum / 2;
		slider.maxValue = value;
		Text_MaxNum.text = value.ToString ();
		return value;
	}

	public void fn_OpenPanel (int heroType, int classLv, int CurPoetryNum)
	{
		ClassLV = classLv;

		// ClassKeyTo must be set before fn_SetDownList runs, because it labels every list entry
		// with this key.
		ClassKeyTo = (classLv == 1)? "IDS_FRAMEINFO_HasPoetry1" : "IDS_FRAMEINFO_HasPoetry2";
		
		CurHeroType = heroType;
		Text_Poetry.text = UI_ShowMode.self.fn_GetPoetryTypeKeyName (heroType, classLv) + ": " + CurPoetryNum;
		fn_SetDownList (heroType);
		// Both list loops start at child index 1, so child 1 holds the first type other than the
		// current one. For heroType 1 that is type 2.
		TargetHeroType = TransItem_Scroll.GetChild (1).GetComponent<Item_Parament>().ItemID;
		string name = Localization.Get (UI_ShowMode.self.fn_GetHeroTypeKeyName (TargetHeroType));
		Text_ToPoetry.text = Localization.Get (ClassKeyTo).Replace ("xxx", name);
		
		Text_MinNum.text = MinNum.ToString ();
		slider.minValue = MinNum;
		MaxNum = fn_GetMaxGlodLimit (CurPoetryNum);
		// The start value is MinNum without a check against MaxNum, so with fewer than two
		// fragments it can exceed the computed maximum.
		InputValue = MinNum;
		slider.value = InputValue;
		Click_CloseDownList ();
		transform.gameObject.SetActive (true);
	}
	
	void fn_UpdateInOutShow ()
	{
		InputText.text = InputValue.ToString ();
	}
	
	public void Drag_Slider ()
	{
		InputValue = (int)slider.value;
		fn_UpdateInOutShow ();
	}
	
	public void Click_AddMoney (int value)
	{
		InputValue = Mathf.Clamp(InputValue + value, MinNum, MaxNum);
		slider.value = InputValue;
		fn_UpdateInOutShow ();
	}

	/// 下拉菜单
	void fn_SetDownList (int RemoveHeroType)
	{
		// TargetIndex counts only the kept types, so the skipped type leaves no gap. With
		// RemoveHeroType 3, types 1, 2 and 4 to 10 fill children 1 to 9, so the scroll needs at
		// least ten children.
		int TargetIndex = 0;
		for (int i = 1; i <= 10; i++) 
		{
			if(i == RemoveHeroType) 
			{
				continue;
			}
			else
			{
				TargetIndex++;
				string name = Localization.Get (UI_ShowMode.self.fn_GetHeroTypeKeyName (i));
				Transform trans1 = TransItem_Scroll.GetChild (TargetIndex);
				trans1.GetComponent<Item_Parament> ().ItemID = i;
				trans1.Find ("Text_Poetry").GetComponent<Text>().text = Localization.Get (ClassKeyTo).Replace ("xxx", name);
			}
		}
	}
	public void Click_OpenDownList()
	{
		fn_SetDownListSelectPos ();
		TransItem_Scroll.gameObject.SetActive (true);
	}
	public void fn_SelectPoetryItem(int ItemID)
	{
		TargetHeroType = ItemID;
		string name = Localization.Get (UI_ShowMode.self.fn_GetHeroTypeKeyName (TargetHeroType));
		Text_ToPoetry.text = Localization.Get (ClassKeyTo).Replace ("xxx", name);
		fn_SetDownListSelectPos ();
		Click_CloseDownList ();
	}
	void fn_SetDownListSelectPos ()
	{
		// Moves SelectingItem onto the first child whose ItemID equals TargetHeroType. If no child
		// matches, the highlight stays where it was.
		for (int i = 1; i < TransItem_Scroll.childCount; i++) 
		{
			if(TransItem_Scroll.GetChild (i).GetComponent<Item_Parament>().ItemID == TargetHeroType)
			{
				TransItem_Scroll.Find ("SelectingItem").GetComponent<RectTransform>().anchoredPosition = TransItem_Scroll.GetChild (i).GetComponent<RectTransform>().anchoredPosition;
				return;
			}
		}
	}


	public void Click_CloseDownList()
	{
		TransItem_Scroll.gameObject.SetActive (false);
	}


	public void Click_SendOK()
	{
		if(InputValue > 0)
		{
			UI.inst.player().reqPoetryTranslate(CurHeroType, TargetHeroType, ClassLV, InputValue);
		}
		transform.gameObject.SetActive(false);
		
	}

}
