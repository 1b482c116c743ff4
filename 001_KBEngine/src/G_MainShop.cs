/*
 * Switches the shop window between its shop and recharge tabs. It swaps the tab sprites, dims the
 * inactive tab's contents to 0.2 alpha and shows only the matching list. The shop tab is selected
 * on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class G_MainShop: MonoBehaviour {
	public GameObject BuyWindow;
	private int CurrentLabel;
	public RectTransform Label_Shop;
	public RectTransform Label_Charge;
	public RectTransform List_Shop;
	public RectTransform List_Charge;
	public Sprite LabSpriteHigh;
	public Sprite LabSpriteDark;
	// Use this for initialization
	void Start () {
		fn_ClickCurrentLabel (1);
	}

	//在加载界面即初始化时调用
	public void fn_ClickCurrentLabel(int LabelValue){
		// 1 selects the shop and 2 the recharge list; any other value changes nothing.
		switch (LabelValue) {
		case 1: //切换至商店
			Label_Shop.GetComponent<Image>().sprite = LabSpriteHigh;
			Label_Charge.GetComponent<Image>().sprite = LabSpriteDark;
			Label_Shop.GetChild(0).GetComponent<CanvasGroup>().alpha = 1f;
			Label_Charge.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;

			List_Shop.gameObject.SetActive(true);
			List_Charge.gameObject.SetActive(false);
			break;
		case 2://切换至充值
			Label_Shop.GetComponent<Image>().sprite = LabSpriteDark;
			Label_Charge.GetComponent<Image>().sprite = LabSpriteHigh;
			Label_Shop.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
			Label_Charge.GetChild(0).GetComponent<CanvasGroup>().alpha = 1f;

			List_Shop.gameObject.SetActive(false);
			List_Charge.gameObject.SetActive(true);
			break;
		default:
			break;
		}
	}

	public void fn_OpenBuyWindow(int EquipIndex){
		BuyWindow.SetActive (true);
	}
	public void fn_BuyEquip(int EquipIndex){
		// Buying here only runs UI_CostMotion, which prints a message to the console.
		UI_CostMotion (); //播放先申金币动画
	}
	public void UI_CostMotion()
	{
		//本类无动画
		print ("您花了很多钱");
	}
}
