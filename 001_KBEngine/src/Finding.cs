/*
 * Runs the Unity finding screen, where the player spends copper or gold to search for a hero
 * (shown as a door) or for equipment (shown as a box). Click_Finding records the mode and checks
 * money. IE_StartFinding then slides the frame in, types the intro text, waits, and
 * Sub_ShowRawGroup reveals the door or box. Each open goes through fn_reqFindResult, which sends
 * the visit request. Each result comes back through respWaitingFinding, whose coroutine counts
 * attempts up to FindMax, zooms the found item in and re-enables opening. Shared fields such as
 * isHero_Equip, useGold_Copper, CurFindNum, TechID and LastIconRect carry one session's state
 * until Click_Close tears the screen down.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Finding : MonoBehaviour {

	/// <summary>
	/// Assigned only in fn_Init, not in Awake or Start, so fn_Init must run before any code reads
	/// Finding.self.
	/// </summary>
	public static Finding self = null; 
	
	public RectTransform Panel_FindHero;
	public RectTransform Panel_FindEquip;
	public AnimationCurve AnimCurve;

	public GameObject Plane_Finding;
	
	/// <summary>
	/// Limits opens per session: fn_reqFindResult returns early once CurFindNum equals it, and
	/// IE_WaitingFinding re-enables the open button only while below it.
	/// </summary>
	private int FindMax = 5 ;

	public GameObject Frame_Finding;

	public RectTransform IconsShowBottom;
	/// <summary>
	/// Icon of the last found hero or equipment that may be copied into the bottom strip; null when
	/// the result has no copyable icon, such as a book, map or a hero flagged hasHero.
	/// </summary>
	RectTransform LastIconRect = null;
	public GameObject Text_MoreFind ;
	/// <summary>
	/// Reset to 0 by IE_StartFinding and raised once per handled result, then shown as "(n/5)".
	/// </summary>
	public int CurFindNum = 0 ;
	public Toggle Toggle_Quickly;

	public GameObject Img_Finding;

	public GameObject DoorUIGroup;
	public GameObject BoxUIGroup;
	GameObject ButtonOpen;
	public GameObject LastButtons;
	public GameObject LastResult;
	public Text Text_Title;
	public Text Text_Content ;
	public Text Text_Tale ;
	public Text Text_MaxFindRange ;
	GameObject ContentBottom;
	GameObject PoetryIcon;
	public UI_ShowMode UIScript;
	public HeroConfig ConfigScript;
	public MainSound SoundScript;

	public GameObject DoorHierarchy;
	public GameObject BoxHierarchy;
	public Touch3DDoor DoorScript;
	public Touch3DBox BoxScript;
	RawImage RawImg_Door;
	RawImage RawImg_Box;
	public GameObject RenderCamera;
	/// <summary>
	/// Resting Y of the finding frame, captured in Start before any coroutine moves the frame.
	/// </summary>
	float InitPosY = 0;
	/// <summary>
	/// Set by Click_WaitingEnd so IE_StartFinding can stop waiting before the intro music part
	/// ends.
	/// </summary>
	bool WaitingEnd = false ;
	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so this is 1, 2 or 3; it picks the model
	/// variant, and an open choice equal to it gives TechID 1.
	/// </summary>
	int LuckRandom = 0 ;
	/// <summary>
	/// 0 for OpenMode 0, 1 when OpenMode matches LuckRandom, 2 otherwise, and -1 when OpenMode is
	/// -1; fn_OpenText maps it to a butler line and colour.
	/// </summary>
	int TechID = 0 ;
	bool isHero_Equip = false ; // 当前是寻访主将还是武器
	public int useGold_Copper = 0; //是否使用了金币或铜钱(0铜钱 1金币)
	/// <summary>
	/// Child index of LastResult that IE_ZoomFindedItem filled; IE_MoveToBottom reads it to find
	/// the icon to copy.
	/// </summary>
	public int FindResult = -1;
	public void fn_Init()
	{
		self = this;
	}
	// Use this for initialization
	void Start () {
        
		InitPosY = Frame_Finding.transform.localPosition.y ;
		RawImg_Door = DoorScript.GetComponent<RawImage> ();
		RawImg_Box = BoxScript.GetComponent<RawImage> ();
        ContentBottom = Text_Content.transform.parent.gameObject;
		PoetryIcon = ContentBottom.transform.Find ("PoetryIcon").gameObject ;
        // PlayerPrefs.GetString returns an empty string for a missing key, so the first run stores
        // the localized default text before the input field reads it.
        if (PlayerPrefs.GetString(keyStr) == "")
        {
            PlayerPrefs.SetString(keyStr, Localization.Get("IDS_INTERNAL_PaiBian"));
        }
        inputField.text = PlayerPrefs.GetString(keyStr);
        Toggle_Quickly.isOn = fn_GetQuicklyFind();
		fn_SetDistortPara();
        inputField.transform.Find("Text").GetComponent<Text>().horizontalOverflow = HorizontalWrapMode.Wrap;
        // Passing true adds a 0.5 second pause before the panels slide in.
        StartCoroutine(IE_MoveFrameIn(true));
	}

	/// <summary>
	/// GetInt returns 0 for a missing key, so 0 means never set and is turned into 1 (on); 2 means
	/// off. The getter therefore also writes the default.
	/// </summary>
	public bool fn_GetQuicklyFind()
	{
		if (PlayerPrefs.GetInt("QuicklyFind") == 0) {
			PlayerPrefs.SetInt("QuicklyFind",1);		
		}
		return PlayerPrefs.GetInt("QuicklyFind") == 1;
	}

	public void Click_ToggleQuicklyFind()
	{
		// Stores 2 rather than 0 for off, because fn_GetQuicklyFind would reset 0 back to on.
		PlayerPrefs.SetInt("QuicklyFind",Toggle_Quickly.isOn?1:2);
	}

	//寻访的背景
	void fn_SetDistortPara()
	{
		Img_Finding.GetComponent<Image> ().material.SetFloat ("_Distort",0.3f);
	}

	/// <summary>
	/// Places both panels at their slid-in ±155 positions with no animation whenever the last slide
	/// was inward.
	/// </summary>
	public void fn_CheckOpenMove()
	{
		if (isFrameMoveIn) {
			Panel_FindHero.anchoredPosition = new Vector2(-155,Panel_FindHero.anchoredPosition.y);
			Panel_FindEquip.anchoredPosition = new Vector2(155,Panel_FindEquip.anchoredPosition.y);
		}
	}
	bool isFrameMoveIn = false;
	/// <summary>
	/// Slides the hero panel from -550 to -155 and the equip panel from 550 to 155. delay grows by
	/// 1.2 per second, so the slide takes about 0.83 s, shaped by AnimCurve. The BGM panel is
	/// hidden first and the BGM button is shown at the end.
	/// </summary>
	public IEnumerator IE_MoveFrameIn(bool isDelay = false)
	{
		isFrameMoveIn = true;
		Panel_BGM.SetActive (false);
		float initX = 550;
		Panel_FindHero.anchoredPosition = new Vector2(-initX,Panel_FindHero.anchoredPosition.y);
		Panel_FindEquip.anchoredPosition = new Vector2(initX,Panel_FindEquip.anchoredPosition.y);
		if (isDelay)
			yield return new WaitForSeconds (0.5f);
		float delay = 0;
		while (delay < 1) {
			delay = Mathf.MoveTowards (delay, 1, Time.deltaTime * 1.2f);
			float nowX = Mathf.Lerp (initX, 155, AnimCurve.Evaluate(delay));
			Panel_FindHero.anchoredPosition = new Vector2(-nowX,Panel_FindHero.anchoredPosition.y);
			Panel_FindEquip.anchoredPosition = new Vector2(nowX,Panel_FindEquip.anchoredPosition.y);
			yield return null;
		}
		Button_BGM.SetActive (true);
	}
	
	/// <summary>
	/// Reverse slide from ±155 out to ±550 at 2 per second (0.5 s) with a quadratic ease-in. For
	/// example, delay 0.5 gives Pow 0.25, so x = 155 + 0.25 × 395 ≈ 253.75.
	/// </summary>
	public IEnumerator IE_MoveFrameOut()
	{
		isFrameMoveIn = false;
		Button_BGM.SetActive (false);
		float initX = 155;
		Panel_FindHero.anchoredPosition = new Vector2(-initX,Panel_FindHero.anchoredPosition.y);
		Panel_FindEquip.anchoredPosition = new Vector2(initX,Panel_FindEquip.anchoredPosition.y);
		float delay = 0;
		while (delay < 1) {
			delay = Mathf.MoveTowards (delay, 1, Time.deltaTime * 2);
			float nowX = Mathf.Lerp (initX, 550, Mathf.Pow(delay,2));
			Panel_FindHero.anchoredPosition = new Vector2(-nowX,Panel_FindHero.anchoredPosition.y);
			Panel_FindEquip.anchoredPosition = new Vector2(nowX,Panel_FindEquip.anchoredPosition.y);
			yield return null;
		}
		Panel_BGM.SetActive (true);
	}
	
	public bool fn_CheckCopperEnough()
	{
		// Copper cost threshold is 20; gold uses 10 below.
		return UI.inst.player ().Copper >= 20;
	}
	
	public bool fn_CheckGoldEnough()
	{
		return UI.inst.player ().Gold >= 10 ;
	}

	public bool fn_CheckMoneyEnough()
	{
		// Checks copper or gold according to useGold_Copper and shows a localized tip when the
		// player is short.
		bool money = useGold_Copper == 0 ? fn_CheckCopperEnough () : fn_CheckGoldEnough ();
		if (!money) {
			RandomMap.self.fn_OpenFrame_Tips (Localization.Get(useGold_Copper == 0 ?"IDS_OPENFRAME_NoCopper":"IDS_DNYINFO_NoMoney"), null);
		}
		return money;
	}

	//visitMode  1)铜钱寻访主将  2）元宝寻访主将  3）铜钱寻访武器  4）元宝寻访武器
	public void Click_Finding(int VisitMode)
	{
		// Gold hero search (mode 2) does nothing until the new-player guide is done. A mode
		// outside 1–4 leaves the previous isHero_Equip and useGold_Copper in place.
		if (VisitMode == 2 && UI.inst.player ().isDoneNewGuide() == false)
			return ;
		UI_ShowMode.self.fn_CloseAllGuidePanels ();
		switch (VisitMode) {
		case 1:isHero_Equip = true;useGold_Copper = 0;break;
		case 2:isHero_Equip = true;useGold_Copper = 1;break;
		case 3:isHero_Equip = false;useGold_Copper = 0;break;
		case 4:isHero_Equip = false;useGold_Copper = 1;break;
		}
		if (fn_CheckMoneyEnough () == false)
			return ;

		StartCoroutine (IE_StartFinding ());
	}

	void fn_SetMoneyPanelParent(bool toFind)
	{
		// Reparents the money info panel into the finding plane so it shows there; false returns
		// it to its usual parent.
		UI_ShowMode.self.IF_MoneyInfo.GetComponent<RectTransform> ().SetParent (toFind?Plane_Finding.transform:UI_ShowMode.self.IF_Parent.transform);
	}

	IEnumerator IE_StartFinding()
	{
		// Clears the attempt count and hides every leftover from a previous session before the
		// frame animates in.
		CurFindNum = 0 ;
		Text_MoreFind.SetActive (false);
		LastResult.SetActive (false);
		Text_Tale.transform.parent.gameObject.SetActive (false);
		fn_SetMoneyPanelParent (true);
		Plane_Finding.SetActive (true);
		Text_Title.text = Localization.Get (isHero_Equip ? "IDS_INTERNAL_FindHero" : "IDS_INTERNAL_FindEquip");
		KBEngine.Avatar Player = UI.inst.player ();
		if (Player != null) {
			Text_MaxFindRange.text = Localization.Get ("IDS_INTERNAL_MaxFindRange").Replace ("xxx",(isHero_Equip?Player.GetFindHeroMax():Player.GetFindEquipMax()).ToString());
		}

		// The frame starts 80 units below rest and rises at 80 per second (160 in quick mode),
		// which takes 1 s or 0.5 s.
		float MoveAmount = 80 ;
		float CurPosY = InitPosY - MoveAmount ;
		Frame_Finding.transform.localPosition = new Vector3 (0, CurPosY, 0);
		Img_Finding.GetComponent<Image> ().raycastTarget = false;
		Text_Tale.gameObject.SetActive (false);
		ContentBottom.gameObject.SetActive (false);
		PoetryIcon.SetActive (false);
		DoorUIGroup.SetActive (false);
		BoxUIGroup.SetActive (false);
		ButtonOpen = isHero_Equip ? DoorUIGroup.transform.Find ("Button_Open").gameObject : BoxUIGroup.transform.Find ("Button_Open").gameObject;
		ButtonOpen.SetActive (true);
		ButtonOpen.GetComponent<Image> ().raycastTarget = true;
		LastButtons.SetActive (false);
		fn_ShowViewButton (false,true);

		SoundScript.fn_SetCurBGM ();
		bool isQuickly = fn_GetQuicklyFind ();

		Img_Finding.SetActive (true);
		StartCoroutine (SoundScript.IE_PlayBGM_Part ());
		while (CurPosY < InitPosY) {
			CurPosY += Time.deltaTime * 80 * (isQuickly ? 2 : 1);
			if (CurPosY > InitPosY)
			{
				CurPosY = InitPosY;
			}
			float calcY = InitPosY - CurPosY;
			// calcY is the distance still to travel, so brightness grows from 0 to 1; at halfway
			// calcY is 40, giving 1 - 40/80 = 0.5.
			Img_Finding.GetComponent<Image> ().material.SetColor("_MainColor",new Vector4(1,1,1,1f) * (1-calcY/MoveAmount) );
			Frame_Finding.transform.localPosition = new Vector3 (0, CurPosY, 0);
			yield return null ;
		}

		fn_Start1by1StringShow (Localization.Get (isHero_Equip ? "IDS_INTERNAL_FindText1A" : "IDS_INTERNAL_FindText1B"));
		Img_Finding.GetComponent<Image> ().raycastTarget = true;
		WaitingEnd = false;
		// Continues when the music part stops or the player clicks (WaitingEnd), whichever comes
		// first.
		while (SoundScript.isPlayingPart && WaitingEnd == false)
		{
			yield return null;
		}

		Img_Finding.SetActive (false);
		Sub_ShowRawGroup ();

	}

	/// <summary>
	/// Typewriter that adds one character every 0.04 s and stops early if the finding plane is
	/// hidden. The tick sound plays for all but the last two characters; for a 10-character string
	/// it plays on lengths 1 to 7.
	/// </summary>
	IEnumerator IE_TextShow_OnebyOne(string AllString)
	{
		string CurString = "" ;
		while (CurString.Length != AllString.Length && Plane_Finding.activeSelf)
		{
			CurString += AllString[CurString.Length] ;
			Text_Content.text = CurString ;
			if (CurString.Length < AllString.Length - 2)
			{
				SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDaFast,true) ;
			}
			yield return new WaitForSeconds(0.04f) ;
		}
	}
	
	/// <summary>
	/// Same typewriter for any Text at 0.02 s per character, and it activates the Text first.
	/// </summary>
	IEnumerator Anim_DnyTextShow(Text text,string AllString)
	{
		text.gameObject.SetActive (true);
		string CurString = "" ;
		while (CurString.Length != AllString.Length && Plane_Finding.activeSelf)
		{
			CurString += AllString[CurString.Length] ;
			text.text = CurString ;
			if (CurString.Length < AllString.Length - 2)
			{
				SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDaFast,true);
			}
			yield return new WaitForSeconds(0.02f) ;
		}
	}

	void Sub_ShowRawGroup()
	{
		// Each session picks a fresh lucky variant before showing the door or box model.
		LuckRandom = Random.Range(1,4);
		if (isHero_Equip) {
			DoorScript.fn_ShowRandomModel (LuckRandom);
			RawImg_Door.color = Color.white ;
			BoxHierarchy.SetActive (false);
			DoorHierarchy.SetActive (true);
			DoorUIGroup.SetActive (true);
			DoorScript.fn_ResetAnimation ();
			fn_Start1by1StringShow (Localization.Get("IDS_INTERNAL_FindText2A"));
		} else {
			BoxScript.fn_ShowRandomModel (LuckRandom);
			RawImg_Box.color = Color.white ;
			DoorHierarchy.SetActive (false);
			BoxHierarchy.SetActive (true);
			BoxUIGroup.SetActive (true);
			BoxScript.fn_ResetAnimation ();
			fn_Start1by1StringShow (Localization.Get("IDS_INTERNAL_FindText2B"));
		}
		// The render camera draws the 3D door or box into the RawImages.
		RenderCamera.SetActive (true);
	}

	void fn_Start1by1StringShow(string AllString)
	{
		ContentBottom.gameObject.SetActive (true);
		// Stops by name before starting, so only one typewriter writes Text_Content at a time. The
		// string form of StartCoroutine is what lets StopCoroutine find it by name.
		StopCoroutine ("IE_TextShow_OnebyOne");
		StartCoroutine ("IE_TextShow_OnebyOne",AllString);
	}

	void fn_ShowViewButton(bool show,bool reset = false)
	{
		// Child 0 is the view button, and child 1 shifts 100 units right when it shows. Without
		// reset, a hide request is ignored while the view button is already visible.
		if (!show && !reset && LastButtons.transform.GetChild (0).gameObject.activeSelf)
			return;
		LastButtons.transform.GetChild (0).gameObject.SetActive (show);
		LastButtons.transform.GetChild (1).localPosition = show ? Vector3.right * 100 : Vector3.zero;
	}

	/// <summary>
	/// findResult 1 or 2 selects the LastResult child with that index and sets its Sprite_Icon; any
	/// other value uses child 3's own Image. The item then scales in as Delay² at 0.7 × playSpeed
	/// per second (about 1.43 s normally) while arcing up by sin(scale·π)·150.
	/// </summary>
	public IEnumerator IE_ZoomFindedItem(int findResult,Sprite sprite,float playSpeed, bool hasHero = false)
	{
		FindResult = findResult;
		SoundScript.fn_Play_BGM (SoundScript.BG_FindSucceed,false);
		LastResult.SetActive (true);
		Transform r = LastResult.transform.GetChild (3);
		if (findResult == 1 || findResult == 2) {		//主将1 武器 2
			r = LastResult.transform.GetChild(FindResult);
			Image image = r.Find("Sprite_Icon").GetComponent<Image>();
			image.sprite = sprite;
			if(!hasHero){
				LastIconRect = r.Find("Sprite_Icon").GetComponent<RectTransform>();
			}else{
				LastIconRect = null;
			}
			
		} else {
			r.GetComponent<Image>().sprite = sprite;
			LastIconRect = null;
		}
		r.gameObject.SetActive (true);

		ParticleSystem ps = LastResult.transform.Find("PS_HolyRay").GetComponent<ParticleSystem>();
		// Stop before Play restarts the holy-ray particles even if they were still running.
		ps.Stop ();
		ps.Play();

		RectTransform rectLastResult = LastResult.GetComponent<RectTransform> ();
		float posY = rectLastResult.anchoredPosition.y;
		float Delay = 0;
		while (Delay < 1) {
			Delay += Time.deltaTime * 0.7f * playSpeed;
			// Delay can pass 1 on the last frame; the clamp keeps the scale at 1, and sin(π) = 0
			// returns the item to posY.
			float curScale = Mathf.Clamp(Mathf.Pow(Delay,2),0,1) ;
			LastResult.transform.localScale = Vector3.one * curScale ;		
			rectLastResult.anchoredPosition = new Vector3(0, posY + Mathf.Sin(curScale * Mathf.PI) * 150);				
			yield return null ;
		}

		LastButtons.SetActive (true);

		UI_ShowMode.self.fn_StartNewGuide ();  //轮访新手引导的开启
	}

	/// <summary>
	/// 2 means no have-state was recorded this result; IE_WaitingFinding overwrites it for heroes
	/// and weapons.
	/// </summary>
	public int curIsHasHeroEquip = 2; // 因为参拜的那里要显示一些数据 所以需要一次赋值 此变量 0是新获取主将武器 1 不是  但是只是获得一次 并不是每次要显示
	public void fn_reqFindResult(int OpenMode)
	{
		// Extra opens after the fifth do nothing, so no request is sent.
		if (CurFindNum == FindMax) {
			return ;
		}
		KBEngine.Avatar Player = UI.inst.player ();


		Debug.Log("isHero_Equip:"+isHero_Equip+"  TechID:"+TechID);
		ButtonOpen.GetComponent<Image> ().raycastTarget = false;
		PoetryIcon.SetActive (false);
		ContentBottom.gameObject.SetActive (false);	
		if (OpenMode == 0) {
			TechID = 0 ;
		} else {
			if (OpenMode == LuckRandom) {
				TechID = 1;
			} else {
				TechID = 2 ;
			}
		}
		if (isHero_Equip) {
			// The first argument is the currency flag (0 copper, 1 gold). On guide step 1, a hero
			// visit advances the tutorial to 2.
			Player.reqVisitHero(useGold_Copper,0);
			if(Player.guide == 1){
				Player.reqSetTutorialID(2);
			}
		} else {
			Player.reqVisitEquip(useGold_Copper,0);
		}
		// Applied after the request, so -1 overrides the TechID chosen above.
		if (OpenMode == -1) {
			TechID = -1;
		}


		// Copies the previous icon into the strip only if the strip lacks the same sprite;
		// restarting by name keeps a single move animation.
		if(LastIconRect !=null && !fn_CheckHasEquip()){
			StopCoroutine("IE_MoveToBottom");
			StartCoroutine("IE_MoveToBottom");
		}

		// Hides the last result and its children 1–3 so the next response starts from a blank
		// display.
		LastResult.SetActive (false);
		LastResult.transform.GetChild (1).gameObject.SetActive (false);
		LastResult.transform.GetChild (2).gameObject.SetActive (false);
		LastResult.transform.GetChild (3).gameObject.SetActive (false);
	}

	bool fn_CheckHasEquip()
	{
		// Duplicates are judged by sprite identity only.
		foreach(RectTransform rect in IconsShowBottom){
			if(rect.GetComponent<Image>().sprite == LastIconRect.GetComponent<Image>().sprite){
				return true;
			}

		}
		return false ;
	}

	/// <summary>
	/// Clones the last result icon into the strip, then each frame grows every strip icon toward
	/// 100×100 and moves it toward its slot. The loop ends when the new icon reaches its slot or
	/// the strip is deactivated.
	/// </summary>
	IEnumerator IE_MoveToBottom()
	{
		IconsShowBottom.gameObject.SetActive(true);
		float playSpeed = fn_GetQuicklyFind () ? 2 : 1;
		RectTransform lastIcon = LastResult.transform.GetChild (FindResult).Find ("Sprite_Icon").GetComponent<RectTransform> ();
		RectTransform newIcon = Instantiate (lastIcon, lastIcon.position, Quaternion.identity, IconsShowBottom.transform);
		newIcon.localScale = Vector3.one;

		while (IconsShowBottom.gameObject.activeSelf && newIcon.anchoredPosition != GetPos (IconsShowBottom.childCount, newIcon)) {
			foreach (RectTransform rect in IconsShowBottom) {
				float movewid =Time.deltaTime * 100 * playSpeed;
				float wid = Mathf.MoveTowards(rect.sizeDelta.x,100,movewid) ;
				rect.sizeDelta = new Vector2(wid,wid);
				Vector2 targetPos = GetPos (IconsShowBottom.childCount, rect) ;
				rect.anchoredPosition = Vector2.MoveTowards(rect.anchoredPosition,targetPos,Time.deltaTime * 500 * playSpeed);
			}
			yield return null ;
		}
	}
	Vector2 GetPos(int ChildCount,RectTransform curRect)
	{
		// Centres a row with 160 spacing: with 3 children, sibling indices 0, 1, 2 give x = -160,
		// 0, 160; with 2 they give -80 and 80.
		return new Vector2 (((ChildCount - 1) * -1.0f / 2 + curRect.GetSiblingIndex()) * 160, 0);
	}

//	hero_equip   0 无 1 主将 2 武器
//	ResultType   结果 0 空 1 英雄 2 武器 3 诗集 4 地图 5 表证卷 6 钻石
//	OtherID      id 当结果为武器时 10种武器相应的id对应result
//	ResultText   结果 武器和英雄有独立的结果描述
	public void respWaitingFinding(int hero_equip,int ResultType,int OtherID,string ResultText, bool hasHero = false)
	{
		Debug.Log ("respWaitingFinding");
		StartCoroutine (IE_WaitingFinding (hero_equip, ResultType, OtherID, ResultText,hasHero));
	}

	IEnumerator IE_Nothing(int hero_equip,float playSpeed)
	{
		// Waits 0.3 / playSpeed seconds, then plays the door or box animation with a false flag.
		yield return new WaitForSeconds (0.3f/playSpeed);
		if (hero_equip == 1) {
			yield return StartCoroutine (DoorScript.Call_PlayAnimation (playSpeed,false));
		} else {
			yield return StartCoroutine (BoxScript.Call_PlayAnimation (playSpeed,false));
		}
	}

	void fn_OpenText()
	{
		// Chooses the butler line and tint from TechID; any other TechID keeps the previous text
		// and colour.
		if (TechID == 0) {
			Text_Tale.text = Localization.Get (isHero_Equip ? "IDS_INTERNAL_ButlerNormalA" : "IDS_INTERNAL_ButlerNormalB");
			Text_Tale.color = Color.white ;
		} else if (TechID == 1) {
			Text_Tale.text = Localization.Get (isHero_Equip ? "IDS_INTERNAL_ButlerHappyA" : "IDS_INTERNAL_ButlerHappyB");
			Text_Tale.color = new Color (0.58f,1f,0.5f,1f) ;
		}else if (TechID == 2) {
			Text_Tale.text = Localization.Get (isHero_Equip ? "IDS_INTERNAL_ButlerCoolA" : "IDS_INTERNAL_ButlerCoolB");
			Text_Tale.color = new Color (0.5f,0.7f,0.9f,1f) ;
		}
		else if (TechID == -1) {
			Text_Tale.text = Localization.Get (isHero_Equip ? "IDS_INTERNAL_ButlerAngryA" : "IDS_INTERNAL_ButlerAngryB");
			Text_Tale.color = new Color (0.9f,0.32f,0.32f,1f) ;
		}
		
		Text_Tale.transform.parent.gameObject.SetActive (true);
		Text_Tale.gameObject.SetActive (true);
		StartCoroutine (Anim_DnyTextShow(Text_Tale,Text_Tale.text));
	}

	int StrategyID = 0 ;
	IEnumerator IE_WaitingFinding(int hero_equip,int ResultType,int OtherID,string ResultText,bool hasHero)
	{
		Debug.Log ("IE_WaitingFinding  CurFindNum:"+CurFindNum);
		ButtonOpen.SetActive (false);
		yield return new WaitForSeconds (0.2f);
		// Cleared to 2 on each response so Click_OpenHeroSetting only sees a state set by this
		// result.
		this.curIsHasHeroEquip = 2;
		CurFindNum ++ ;
		Text_MoreFind.transform.GetChild(0).GetComponent<Text>().text = "("+CurFindNum+"/"+FindMax+")" ;
		Text_MoreFind.SetActive (true);

		float playSpeed = fn_GetQuicklyFind () ? 2 : 1;
		// The opening door or box animation plays only on the first result of a session.
		if (CurFindNum == 1) {
			if(isHero_Equip){
				StartCoroutine (DoorScript.Call_PlayAnimation (playSpeed,true));
			}else{
				StartCoroutine (BoxScript.Call_PlayAnimation (playSpeed,true));
			}
		}
		if (hero_equip == 1)
		{
			DoorScript.fn_PlayRayFX();
		}
		else if (hero_equip == 2)
		{
			BoxScript.fn_PlayRayFX();
		}


		Debug.Log("动画播放完就显示结果文字与出现动态物品");
		fn_Start1by1StringShow (ResultText);
		// Default result height is 134; heroes move it to 93 to make room for the view button.
		LastResult.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,134);
		// An empty (0) or diamond (6) result shows no item. It only waits 1.2 / playSpeed s, shows
		// the buttons and plays the fail or success music.
		if(ResultType == 0 || ResultType == 6) // 空 钻石
		{
			yield return new WaitForSeconds(1.2f/playSpeed);
			LastButtons.SetActive(true) ;		
			fn_ShowViewButton(false);
			if(ResultType == 0){
				Text_Tale.transform.parent.gameObject.SetActive (false);
				SoundScript.fn_Play_BGM (SoundScript.BG_FindFail,false);
			}else{
				SoundScript.fn_Play_BGM (SoundScript.BG_FindSucceed,false);
			}
		}
		else if(ResultType == 2 || ResultType == 3)  // 武器或 诗集
		{
			Debug.Log("ResultType:"+ResultType + "  OtherID:" + OtherID);
			// Types 2 and 3 both zoom the book icon through child 3, and only type 3 stores
			// OtherID as StrategyID.
			StrategyID = ResultType == 3 ? OtherID : 0;		//记录当前寻访的诗集ID
			fn_ShowViewButton(false);
			yield return StartCoroutine(IE_ZoomFindedItem(3,GeneralResources.self.IconBook,playSpeed)) ;
		}
		else
		{
			if(hero_equip == 2 )					//武器
			{
				if(ResultType == 4 || ResultType == 5)				// 武器地图 策略卷  （只有武器才有地图和策略卷掉落）
				{
					Debug.Log("ResultType:"+ResultType + "  OtherID:" + OtherID);
					fn_ShowViewButton(false);
					// OtherID is treated as 1-based, so ID 1 uses EquipIcon[0].
					Sprite ItemIcon = GeneralResources.self.EquipIcon[OtherID-1];			// 具体的物品ICON
					yield return StartCoroutine(IE_ZoomFindedItem(ResultType,ItemIcon,playSpeed)) ;
				}
			}

			if(hero_equip == 1)		// 主将
			{
				LastResult.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,93);	//显示隐藏按钮和不显示隐藏按钮的坐标
				fn_ShowViewButton(hasHero == false);
				// Records whether the player already had this hero, using the have-state returned
				// by the player.
				this.curIsHasHeroEquip = UI.inst.player ().fn_GetHeroHaveState (OtherID);
				yield return StartCoroutine(IE_ZoomFindedItem((int)hero_equip,GeneralResources.self.HeroIcon[OtherID-1],playSpeed,hasHero)) ;
				Debug.Log("判断是否已有主将并显示诗集图标:"+hasHero.ToString());
				PoetryIcon.SetActive(hasHero);
			}
			else if(hero_equip == 2 && ResultType != 4 && ResultType != 5)		// 武器
			{
				fn_ShowViewButton(true);	//因为武器没有隐藏 所以按钮就不需要移动位置了 但是要显示按钮
				this.curIsHasHeroEquip = UI.inst.player ().fn_GetEquipHaveState(OtherID);
				yield return StartCoroutine(IE_ZoomFindedItem((int)hero_equip,GeneralResources.self.EquipIcon[OtherID-1],playSpeed)) ;
			}
		}

		// Below the cap, the door or box and the open button accept input again for the next try.
		if (CurFindNum < FindMax) {
			if (isHero_Equip) {
				DoorScript.fn_SetRawImagePickable (true);
			} else {
				BoxScript.fn_SetRawImagePickable (true);
			}
			ButtonOpen.GetComponent<Image> ().raycastTarget = true;
		}
	}


	public void Click_WaitingEnd()
	{
		WaitingEnd = true;
		// Fades the music over 0.3 s along with ending the intro wait.
		StartCoroutine (SoundScript.IE_FadeBGM_Off(0.3f));
	}

	public void Click_OpenHeroSetting()
	{
		Debug.Log("Click_OpenHeroSetting childCount:"+ IconsShowBottom.childCount+"  curIsHasHeroEquip:"+curIsHasHeroEquip);
		// If the strip holds icons or this result set a have-state, the code goes to hero settings
		// on label 1 (heroes) or 3 (equipment). Otherwise it opens the guide scene scrolled to
		// StrategyID.
		if (IconsShowBottom.childCount > 0 || curIsHasHeroEquip != 2) {  //关闭按钮之前先判断这次是否获得了主将武器
			UIScript.fn_SwitchUIScene (UI_ShowMode.SwitchedScene.B_HeroSetting,false) ;
			ConfigScript.fn_ClickCurrentLabel(isHero_Equip?1:3);
		} else {
			UI_ShowMode.self.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.E_Guide, false);
		
			ZJ_ShareScript.self.fn_SetScrooll3Pos(StrategyID);
			ZJ_ShareScript.self.fn_MoveZhuJian(3);
		}
		// Always closes the finding screen afterwards.
		Click_Close ();
	}

	public void Click_Close()
	{
		Text_Tale.transform.parent.gameObject.SetActive (false);
		LastResult.SetActive (false);
		RenderCamera.SetActive (false);
		DoorHierarchy.SetActive (false);
		fn_SetMoneyPanelParent (false);		
		BoxHierarchy.SetActive (false);
		Plane_Finding.SetActive (false);
		// Iterates backwards because DestroyImmediate removes children at once and would shift
		// forward indices.
		for (int i = IconsShowBottom.childCount-1; i>=0 ; i--) {
			DestroyImmediate(IconsShowBottom.GetChild(i).gameObject);
		}

		LastIconRect = null ;
		IconsShowBottom.gameObject.SetActive (false);
		SoundScript.fn_PlayCurBGM ()  ;
	}

	readonly string keyStr = "PaiBianText";
    public InputField inputField;

	public void Click_InputPaiBian()
	{
		// Saves whatever the input field holds under the same key that Start seeds.
		PlayerPrefs.SetString(keyStr, inputField.text);
	}

	#region BGM
	[Header("BGM")]
	public GameObject Button_BGM ;
	public GameObject Panel_BGM ;
	public RectTransform Panel_Scroll ;

	public void Click_Play_BGM(AudioClip clip)
	{
		SoundScript.fn_ClickSound ();
		SoundScript.fn_Play_BGM (clip, true);
	}

	public void Click_SetCurPlayBGMColor(int id)
	{
		// Resets every row to the default tint, then highlights the chosen one; id is 1-based, so
		// id 1 is child 0.
		foreach (Transform t in Panel_Scroll) {
			Color def = new Color(1,0.92f,0.82f);
			t.Find("Image_Play").GetComponent<Image>().color = def ;
			t.Find("Text").GetComponent<Text>().color = def ;
		}
		Color color = new Color(0.9f,0.65f,0.4f);
		Panel_Scroll.GetChild(id-1).Find("Image_Play").GetComponent<Image>().color = color ;
		Panel_Scroll.GetChild(id-1).Find("Text").GetComponent<Text>().color = color ;

	}

	public void Click_OpenBGM()
	{
		StartCoroutine (IE_MoveFrameOut());
	}

	public void Click_Goback_BGMtoFind()
	{
		StartCoroutine (IE_MoveFrameIn());
	}
	#endregion
}
