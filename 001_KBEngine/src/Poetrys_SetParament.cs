/*
 * Supplies the player's poetry fragment list to a scrolling list and fills each visible row.
 * fn_Init_GetListData stores the static instance and initialises both panel scripts so their self
 * fields are set. It then returns player.List_Poetrys, whose dictionaries hold "type", "class" and
 * "num". fn_SetParament reads DictList[i] to set a row's texts, icons and its combine and convert
 * buttons, and stores the type and class in the row's Item_Parament.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CopyItem;

public class Poetrys_SetParament : Root_SetParament 
{

	public static Poetrys_SetParament self;
	public List<Dictionary<string, int> > Temp_Poetrys = new List<Dictionary<string, int>> (); 
	public PoetryCombine poetryCombineScritp;
	public PoetryTrans poetryTransScript;


	public override List<Dictionary<string,int>> fn_Init_GetListData ()
	{
		KBEngine.Avatar player = UI.inst.player ();

		self = this;
		poetryCombineScritp.fn_Init ();
		poetryTransScript.fn_Init ();

		
		return player.List_Poetrys;
	}

	public override void fn_SetParament (int i, RectTransform CurItem = null)
	{
		// Indices below CurStartPos are left untouched.
		if(i < CurStartPos)
		{
			return ;
		}
		if(CurItem == null)
		{
			CurItem = fn_GetItemRect (i);
		}
		
		Text Text_Name = CurItem.Find ("Text_Name").GetComponent<Text> ();
		Text Text_Introduce = CurItem.Find ("Text_Introduce").GetComponent<Text> ();
		Transform trans1 = CurItem.Find ("BG");
		Image PoetryIcon = trans1.Find ("Sprite_Icon").GetComponent<Image> ();
		Image Board = trans1.Find ("Sprite_Frame").GetComponent<Image> ();
		Image HeroTypeIcon = trans1.Find ("Icon_HeroType").GetComponent<Image> ();
		Text Text_Poetry = CurItem.Find ("Img_Number/Text_Num").GetComponent<Text> ();
		Button ButtonCombine = CurItem.Find ("ButtonCombine").GetComponent<Button> ();
		Button ButtonTrans = CurItem.Find ("ButtonTrans").GetComponent<Button> ();

		int PoetryType = DictList [i] ["type"];
		int PoetryLv = DictList [i] ["class"];
		int PoetryNum = DictList [i] ["num"];
		string ClassKey;
		switch(PoetryLv)
		{
		case 1:
			ClassKey = "IDS_POETRYLIST_Introduce1";
			break;
		case 2:
			ClassKey = "IDS_POETRYLIST_Introduce2";
			break;
		default:
			ClassKey = "IDS_POETRYLIST_Introduce3";
			break;
		}
		Text_Name.text = UI_ShowMode.self.fn_GetPoetryTypeKeyName (PoetryType, PoetryLv);
		Text_Introduce.text = Localization.Get (ClassKey).Replace ("xxx", Localization.Get (UI_ShowMode.self.fn_GetHeroTypeKeyName (PoetryType)));
		// The sprite arrays are indexed by class minus one, so class 1 uses index 0 and class 3
		// uses index 2. The class must therefore be at least 1.
		PoetryIcon.sprite = ResScript.PoetryIcon [PoetryLv - 1];
		Board.sprite = ResScript.Icon_Frame [PoetryLv - 1];
		// A type of 0 or less leaves the hero type icon as it was.
		if(PoetryType > 0)
		{
			HeroTypeIcon.sprite = ResScript.HeroType [PoetryType - 1];
		}
		Text_Poetry.text = PoetryNum.ToString ();
		// Combine is enabled at 5 or more class-1 fragments or 2 or more class-2 fragments, which
		// matches the combine panel's costs. Class 3 never combines, and its button is hidden
		// below. Convert needs 2 fragments of any class.
		ButtonCombine.enabled = (PoetryLv == 1? (PoetryNum >= 5): (PoetryLv == 2?  PoetryNum >= 2: false));
		ButtonTrans.enabled = (PoetryNum >= 2);
		// BuyButtons index 0 is used for a disabled button. Index 2 is the enabled combine look
		// and index 1 the enabled convert look.
		ButtonCombine.GetComponent<Image>().sprite = ResScript.BuyButtons [ButtonCombine.enabled? 2 : 0];
		ButtonCombine.gameObject.SetActive (PoetryLv < 3);
		ButtonTrans.GetComponent<Image>().sprite = ResScript.BuyButtons [ButtonTrans.enabled? 1 : 0];
		ButtonCombine.transform.Find ("Text").GetComponent<Text> ().text = Localization.Get ("IDS_FRAMEINFO_ButtonCombine") + "(" + (PoetryLv == 1? 5 : 2)  + ")";
		ButtonTrans.transform.Find ("Text").GetComponent<Text> ().text = Localization.Get ("IDS_FRAMEINFO_ButtonTrans") + "(2)";
		// The panels read these two values back as the hero type and class of the row.
		CurItem.GetComponent<Item_Parament> ().ItemID = PoetryType;
		CurItem.GetComponent<Item_Parament> ().contentID = PoetryLv;

	}

}
