/*
 * Fills an equipment row from column i of Array2D_Base. Row 0 picks the icon, rows 1 and 2 give
 * the name and day text, and row 3 picks the quality frame. The dabao_Icon image is always hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using KBEngine;

public class Gd_SetParament : CopyItem.Root_SetParament {
	public GeneralResources ResourceScript;
	// Use this for initialization
	void Start () {
	}

	public override void fn_SetParament (int i, RectTransform CurItem = null)
	{
		if (i < CurStartPos) return; 
		if (CurItem == null) {
			CurItem = fn_GetItemRect (i);
		}
		Text Text_Name = CurItem.GetChild(0).GetComponent<Text>();
		Text Text_DayStr = CurItem.GetChild(1).GetComponent<Text>(); 
		Image Img_Eq = CurItem.GetChild(2).GetComponent<Image>();
		Image Img_Frame = Img_Eq.transform.GetChild(0).GetComponent<Image>();
		Image dabao_Icon = Img_Eq.transform.GetChild (1).GetComponent<Image>();

		Text_Name.text = Array2D_Base[1,i];
		Text_DayStr.text = Array2D_Base[2,i];
		// Row 0 is used as the EquipIcon index directly, through this class's own ResourceScript
		// field.
		Img_Eq.sprite = ResourceScript.EquipIcon [int.Parse(Array2D_Base[0,i])];
		// Row 3 is one-based: a value of 1 selects Icon_Frame[0].
		Img_Frame.sprite = ResourceScript.Icon_Frame[int.Parse(Array2D_Base[3,i]) - 1] ;
		dabao_Icon.gameObject.SetActive (false);
	}

}
