/*
 * Fills a hero detail panel from the hero's row in JSonLoader's HeroSkillList. fn_SetHeroInfo
 * stores the hero id and writes the fixed values: icon, strength, stars, class image and guide
 * target. It then calls fn_Update2LocationText for the texts that depend on the language. That
 * same refresh runs whenever LocalizationManager.OnLocalize fires while the component is enabled,
 * and it re-reads the row by the stored id. SetRectText is shared with SoldierInfo so that long
 * localized texts grow their RectTransform to fit.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroInfo : MonoBehaviour {
	public RectTransform InfoGroup;
	public Text Text_Name;
	public Text Text_SkillName;
	public Text Text_StrNum;
	public Image Image_Class;
	public Text Text_Introduce;
	public Text Text_Skill;
	public ClickScroollGuide GuideButton; //战场作战提示相关按钮控制
	public RectTransform PickFrame;//用于选中时出现的框
	// Use this for initialization
	void Start () {
	}
	#region 文本自动调整高度
	// 设置文本并自动调节高度
	public void SetRectText(Text TextComp, string String)
	{
		TextComp.text = "";
		float OldHeight = TextComp.preferredHeight;
		TextComp.text = String;
		RectTransform rect = TextComp.GetComponent<RectTransform>();
		// The new height is the preferred height plus the height measured with empty text. With an
		// empty height of 30 and a text height of 120, the result is 30 * (120 / 30 + 1) = 150.
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, OldHeight * (TextComp.preferredHeight / OldHeight + 1f));
	}
	#endregion
	/// <summary>
	/// Zero means no hero has been shown yet, and fn_Update2LocationText returns early until
	/// fn_SetHeroInfo sets it.
	/// </summary>
	int curHeroID;
	public void fn_SetHeroInfo(int HeroId) //设置当前的英雄信息显示 HeroId 代表英雄Id
	{	curHeroID = HeroId;
		var HeroInfoRow = JSonLoader.self.GetTableRow (JSonLoader.self.HeroSkillList, HeroId);

		InfoGroup.Find ("Sprite_BG/Sprite_Icon").GetComponent<Image> ().sprite = GeneralResources.self.HeroIcon [HeroId - 1];		
		Text_StrNum.text = HeroInfoRow ["strength"].ToString ();

		LocalizationText Text_PW_CD = InfoGroup.Find ("Text_PW_CD").GetComponent<LocalizationText> ();
		int Power = int.Parse (HeroInfoRow ["power"].ToString ());
		// Only the label is chosen here. fn_Update2LocationText fills the matching value: the
		// power when it is above zero, otherwise the cooldown.
		Text_PW_CD.KeyString = Power > 0 ? "IDS_HEROINFO_MaxPower" : "IDS_HEROINFO_CoolDown";

		InfoGroup.Find ("Text_AP").GetChild (0).GetComponent<Text> ().text = HeroInfoRow ["actionCost"].ToString ();
		InfoGroup.Find ("Text_SkillNum").GetChild (0).GetComponent<Text> ().text = HeroInfoRow ["useNum"].ToString ();

		// This must come after curHeroID is set, because the refresh reloads the row by that
		// field.
		fn_Update2LocationText ();

		int EffectStrength = int.Parse (HeroInfoRow ["effectStrength"].ToString ());
		int HowEasy = int.Parse (HeroInfoRow ["howEasy"].ToString ());
		int UseFrequent = int.Parse (HeroInfoRow ["useFrequent"].ToString ());

		// Filled stars come first, then hollow stars up to a width of five, so 3 gives ★★★☆☆. A
		// value over 5 gives that many filled stars and no hollow ones.
		InfoGroup.Find ("Text_EffectLV").GetChild (0).GetComponent<Text> ().text = "".PadRight (EffectStrength, '★').PadRight (5, '☆');
		InfoGroup.Find ("Text_EaseUseLV").GetChild (0).GetComponent<Text> ().text = "".PadRight (HowEasy, '★').PadRight (5, '☆');
		InfoGroup.Find ("Text_UseRateLV").GetChild (0).GetComponent<Text> ().text = "".PadRight (UseFrequent, '★').PadRight (5, '☆');

		Text_Name.text = Localization.Get(HeroInfoRow ["heroName"].ToString ());
		Image_Class.sprite = GeneralResources.self.HeroType [int.Parse (HeroInfoRow ["heroType"].ToString ()) - 1];

		GuideButton.GuideId = 3;
		GuideButton.GuidePos = int.Parse (HeroInfoRow ["tacticsID"].ToString ());
		Text_Introduce.GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
		Text_Skill.GetComponent<RectTransform> ().anchoredPosition =  Vector2.zero;
	}
	public void fn_Update2LocationText(){
		if (curHeroID == 0) {
			return;
		}
		var HeroInfoRow = JSonLoader.self.GetTableRow (JSonLoader.self.HeroSkillList, curHeroID);
		int Power = int.Parse (HeroInfoRow ["power"].ToString ());
		string[] str = Localization.Get("IDS_HEROINFO_SoldierLevelFull").Split('|');
		int CoolDown = int.Parse (HeroInfoRow ["coolDown"].ToString ());
		// A cooldown of 0 or 1 shows the first '|' segment of the localized
		// IDS_HEROINFO_SoldierLevelFull text instead of the number.
		string CDValue = CoolDown > 1 ? CoolDown.ToString () : str[0];
		InfoGroup.Find ("Text_PW_CD").GetChild (0).GetComponent<Text> ().text = Power > 0 ? Power.ToString () : CDValue;


		// classLimit indexes the same split segments, so it must stay below their count.
		InfoGroup.Find ("Text_SolLV").GetChild (0).GetComponent<Text> ().text = str [int.Parse (HeroInfoRow ["classLimit"].ToString ())];

		Text_SkillName.text = Localization.Get(HeroInfoRow ["skillName"].ToString ());

		SetRectText (Text_Skill, Localization.Get(HeroInfoRow ["skillSpecial"].ToString ()));
		SetRectText (Text_Introduce, Localization.Get(HeroInfoRow ["heroIntroduce"].ToString ()));
	}


	#region 本地化文本处理协议
	public void OnLocalize()
	{
		fn_Update2LocationText();
	}
	protected void OnEnable()
	{
		LocalizationManager.OnLocalize += OnLocalize;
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
