/*
 * Fills a soldier detail panel from the soldier's row in HeroSoldierList. fn_SetSoldierInfo stores
 * the id and writes the icon, class frame, stats, stars, guide target and texts.
 * fn_Update2LocationText re-applies only the level name and the introduction whenever
 * LocalizationManager.OnLocalize fires. The introduction, which joins two localized texts with a
 * blank line, is sized through HeroInfoScript.SetRectText, so a HeroInfo reference must be
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;


public class SoldierInfo : MonoBehaviour {
	public GeneralResources ResScript;
	public HeroInfo HeroInfoScript;
	public RectTransform InfoGroup;
	public RectTransform Icon_BG;
	public Text Text_Class;
	public Text Text_Level;
	public Text Text_HP;
	public Text Text_AP;

	public Text Text_Introduce;//士兵简介
	public Text Text_Speciality;//士兵特长
	public Text Text_Sologen; //士兵箴言
	public RectTransform Text_Restrain;//判断特殊攻防
	public ClickScroollGuide GuideButton; //战场作战提示相关按钮控制
	/// <summary>
	/// Stays zero until fn_SetSoldierInfo runs, and the localization refresh does nothing before
	/// then.
	/// </summary>
	int curSoldierId;
	public UI_TouchSoldierAnim TouchScript;
	void Awake () {
	}
	public void fn_SetSoldierInfo(int SoldierId)
	{ curSoldierId = SoldierId;
		var SoldierInfoRow = JSonLoader.self.GetTableRow (JSonLoader.self.HeroSoldierList, SoldierId);

		Icon_BG.GetComponent<Image> ().sprite = ResScript.SoldierIcon[SoldierId - 1];
		int ClassVal = int.Parse (SoldierInfoRow ["class"].ToString ());

		//设置兵种等级和图片
		string TextKey = "IDS_CONFIG_SoldierBas";
		// Class 2 and class 3 pick the mid and advanced names, and any other value picks the basic
		// one. The frame uses class - 1, so class 1 takes Icon_Frame[0].
		if (ClassVal == 2)
			TextKey = "IDS_CONFIG_SoldierMid";
		else if (ClassVal == 3)
			TextKey = "IDS_CONFIG_SoldierAdv";
		Text_Level.text = Localization.Get (TextKey);
		Icon_BG.GetChild (0).GetComponent<Image> ().sprite = ResScript.Icon_Frame [ClassVal - 1];
		//设置生命和耗能
		Text_Class.text = Localization.Get(SoldierInfoRow ["name"].ToString ());
		Text_HP.text = SoldierInfoRow ["maxHP"].ToString ();
		Text_AP.text = SoldierInfoRow ["cost"].ToString ();


		//设置攻防便捷的星星
		InfoGroup.Find ("Text_AttLv").GetChild (0).GetComponent<Text> ().text = "".PadRight (int.Parse (SoldierInfoRow ["AttLv"].ToString ()), '★').PadRight (5, '☆');
		InfoGroup.Find ("Text_DefLv").GetChild (0).GetComponent<Text> ().text = "".PadRight (int.Parse (SoldierInfoRow ["DefLv"].ToString ()), '★').PadRight (5, '☆');
		InfoGroup.Find ("Text_EasLv").GetChild (0).GetComponent<Text> ().text = "".PadRight (int.Parse (SoldierInfoRow ["EasLv"].ToString ()), '★').PadRight (5, '☆');

		//设置兵种简介
		HeroInfoScript.SetRectText(Text_Introduce ,Localization.Get (SoldierInfoRow ["soldierIntroduce"].ToString ()) + "\n\n" + Localization.Get (SoldierInfoRow ["specialIntroduce"].ToString ()));
		//判断特殊攻防
		UI.fn_SetTextKey (Text_Restrain.transform, SoldierInfoRow ["Restrain"].ToString ());
		//设置作战提示按钮参数
		GuideButton.GuideId = 4;
		GuideButton.GuidePos = int.Parse (SoldierInfoRow ["tacticsID"].ToString ());
		// The verse text is shown as stored, without a localization lookup.
		Text_Sologen.text = SoldierInfoRow ["verseIntroduce"].ToString ();
		RectTransform rect = Text_Introduce.GetComponent<RectTransform> ();
		rect.anchoredPosition =  Vector2.zero;
		// Replaces the extra height that SetRectText added, leaving exactly the preferred height.
		// The localization refresh does not repeat this step, so after a language change the
		// height keeps that extra.
		rect.sizeDelta = new Vector2 (rect.sizeDelta.x, Text_Introduce.preferredHeight);
	}
	public void fn_Update2LocationText(){
		if (curSoldierId == 0) {
			return;
		}
		var SoldierInfoRow = JSonLoader.self.GetTableRow (JSonLoader.self.HeroSoldierList, curSoldierId);
		int ClassVal = int.Parse (SoldierInfoRow ["class"].ToString ());
		//设置兵种等级和图片
		string TextKey = "IDS_CONFIG_SoldierBas";
		if (ClassVal == 2)
			TextKey = "IDS_CONFIG_SoldierMid";
		else if (ClassVal == 3)
			TextKey = "IDS_CONFIG_SoldierAdv";
		Text_Level.text = Localization.Get (TextKey);
		//设置兵种简介
		HeroInfoScript.SetRectText(Text_Introduce , Localization.Get (SoldierInfoRow ["soldierIntroduce"].ToString ()) + "\n\n" + Localization.Get (SoldierInfoRow ["specialIntroduce"].ToString ()));
	}

	#region 本地化文本处理协议
	public void OnLocalize()
	{
		fn_Update2LocationText();
	}
	protected void OnEnable()
	{
		LocalizationManager.OnLocalize += OnLocalize;
		// Refreshes right away to pick up any language change made while the component was
		// disabled and unsubscribed.
		OnLocalize();
	}
	protected void OnDisable()
	{
		if (LocalizationManager.OnLocalize != null)
		{
			LocalizationManager.OnLocalize -= OnLocalize;
		}
	}
	#endregion

}
