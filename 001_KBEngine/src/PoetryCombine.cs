/*
 * Drives a panel that chooses how many next-class pieces to combine from one hero type's poetry
 * fragments, and sends that count to the player entity. fn_Init stores the instance in the static
 * self field. fn_OpenPanel fills the texts, sets the slider range from the held count and shows
 * the panel. Slider drags and step buttons keep InputValue and the slider in step. Click_SendOK
 * sends the request and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///   Poetry 2.0诗魂碎片2.0功能
/// </summary>
public class PoetryCombine : MonoBehaviour 
{
	public static PoetryCombine self;

	public LocalizationText Text_Introduce;
	public Text Text_Poetry;
	public Text Text_ToPoetry;
	public Text Text_MinNum;
	public Text Text_MaxNum;
	public Text InputText;
	public int InputValue;
	public Slider slider;
	public int CurHeroType;
	
	public int MinNum = 1;
	public int MaxNum = 100;
	int ClassLV = 1;

	public void fn_Init()
	{
		self = this;
	}

	void Start ()
	{

	}

	int fn_GetMaxGlodLimit (int classLv, int poetryNum)
	{
		// Class 1 costs five fragments per result and other classes cost two, so 23 class-1
		// fragments give 23 / 5 = 4 by integer division.
		int value = (classLv == 1)? poetryNum / 5 : poetryNum /2;
		slider.maxValue = value;

		Text_MaxNum.text = value.ToString ();
		return value;
	}

	public void fn_OpenPanel (int heroType, int classLv, int poetryNum)
	{
		// ClassLV holds the target class, one above the class being opened, and it is the value
		// that Click_SendOK sends.
		ClassLV = classLv + 1;
		CurHeroType = heroType;
		string ClassKey = (classLv == 1)? "IDS_FRAMEINFO_ComPoetIntroduce1" : "IDS_FRAMEINFO_ComPoetIntroduce2";
		Text_Introduce.KeyString = ClassKey;

		string ClassKey2 = (classLv == 1)? "IDS_FRAMEINFO_HasPoetry1" : "IDS_FRAMEINFO_HasPoetry2";
		string ClassKeyTo = (classLv == 1)? "IDS_FRAMEINFO_HasPoetry2" : "IDS_FRAMEINFO_HasPoetry3";
		string name = Localization.Get (UI_ShowMode.self.fn_GetHeroTypeKeyName(heroType));
		
		Text_Poetry.text = Localization.Get (ClassKey2).Replace ("xxx", name) + ": " + poetryNum;
		Text_ToPoetry.text = Localization.Get (ClassKeyTo).Replace ("xxx", name);
		
		Text_MinNum.text = MinNum.ToString ();
		slider.minValue = MinNum;

		MaxNum = fn_GetMaxGlodLimit (classLv, poetryNum);
		// Min keeps the start value from passing MaxNum. With fewer than five class-1 fragments
		// MaxNum is 0, so the start value is 0, which Click_SendOK does not send.
		slider.value = Mathf.Min (MinNum, MaxNum);
		InputValue = Mathf.Min (MinNum, MaxNum);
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

	public void Click_SendOK()
	{
		if(InputValue > 0)
		{
			UI.inst.player().reqPoetryCombine(CurHeroType, ClassLV, InputValue);
		}
		transform.gameObject.SetActive(false);
		
	}

}
