/*
 * Drives the hero release panel from the heroPublish table, where each row gives a notice window,
 * a publish window, hero ids and a text key. fn_CheckHeroPublish compares the corrected current
 * time with each row's windows and stores a panel-opening closure in openPublishHeroAction. It
 * runs that closure at once when forced or on first login, and fn_RunPublishHeroAction runs it
 * once and clears it. fn_SetPublishPanel fills the panel and calls fn_SetHeroPic for each hero
 * card. isOpenPublishPanel links the hero info view to the panel so closing that view brings the
 * panel back.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class heroPublish : MonoBehaviour
{
	public static heroPublish self;
	public GameObject HeroPublishIcon;
	public RectTransform Panel_HeroPublish;
	/// <summary>
	/// Set when the panel is hidden to show hero info; fn_CloseHeroInfoPanel reopens the panel and
	/// clears the flag.
	/// </summary>
	public bool isOpenPublishPanel;

	/// <summary>
	/// Copied from UI.inst in Awake; when true, fn_CheckHeroPublish opens the panel even if
	/// ForceOpen is false.
	/// </summary>
	private bool isFirstLogin;
	/// <summary>
	/// Holds at most one pending panel-opening call; fn_RunPublishHeroAction invokes it and then
	/// clears it.
	/// </summary>
	public Action openPublishHeroAction;

	private void Awake()
	{
		self = this;
		isFirstLogin = UI.inst.isFirstLogin;
	}


	private void Start()
	{

	}

	private int TestCount = -1;
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			// Starts at -1 so the first Space press shows row 0; each press moves to the next row
			// and wraps to 0 after the last.
			TestCount = ++TestCount % JSonLoader.self.heroPublish.Count;
			fn_TestHeroPublish(TestCount);
		}
	}

	//加载时或者角色洗点时，判断武将发布
	public void fn_CheckHeroPublish(bool ForceOpen = true)
	{
		KBEngine.Avatar player = UI.inst.player();
		// Now is formatted as year/month/day plus time, '/' becomes ':', and the space splits date
		// from time. The table times get the same treatment, so fn_Change2IntArray turns both into
		// comparable [day, seconds] pairs.
		int[] CurTime = fn_Change2IntArray(UI.inst.fn_GetCorrectNow().ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).Replace('/', ':').Split(' '));

		// Rows are checked in table order, and the first row whose notice or publish window
		// contains now decides the result; within a row the notice window is tested first.
		for (int i = 0; i < JSonLoader.self.heroPublish.Count; i++)
		{
			JsonData jd = JSonLoader.self.heroPublish;
			string notice_start = UI.inst.fn_GetTimeZoneOffset(jd[i]["noticeStart"].ToString());
			string notice_end = UI.inst.fn_GetTimeZoneOffset(jd[i]["noticeEnd"].ToString());
			string publish_start = UI.inst.fn_GetTimeZoneOffset(jd[i]["publishStart"].ToString());
			string publish_end = UI.inst.fn_GetTimeZoneOffset(jd[i]["publishEnd"].ToString());
			int[] N_Start = fn_Change2IntArray(notice_start.Replace('/', ':').Split(' '));
			int[] N_End = fn_Change2IntArray(notice_end.Replace('/', ':').Split(' '));
			int[] P_Start = fn_Change2IntArray(publish_start.Replace('/', ':').Split(' '));
			int[] P_End = fn_Change2IntArray(publish_end.Replace('/', ':').Split(' '));
			// The heroIdList text has its brackets removed and is split on commas, so "[3,5]"
			// gives {3, 5}; only the first two ids are checked.
			int[] HeroList = fn_ChangeIntArray(jd[i]["heroIdList"].ToString().Replace("[", "").Replace("]", "").Split(','));
			Debug.Log("curTime:" + UI.inst.fn_GetCorrectNow() + "  noticeStart:" + jd[i]["noticeStart"] + "  noticeEnd:" + jd[i]["noticeEnd"] + "  publishStart:" + jd[i]["publishStart"] + "  publishEnd:" + jd[i]["publishEnd"]);
			if (fn_InRange(CurTime, N_Start, N_End))
			{
				//当前时间在提示范围内
				Debug.Log(i + "  在提示范围  ForceOpen:" + ForceOpen + "  isFirstLogin:" + isFirstLogin);
				// false selects the notice layout; the closure captures the row so the panel can
				// also be opened later through fn_RunPublishHeroAction.
				openPublishHeroAction = () => fn_SetPublishPanel(false, jd[i]);
				player.fn_AddTips("HEROPUBLISH", 0);
				if (ForceOpen || isFirstLogin)
				{
					// Runs before the ownership check, so when the player already owns the heroes
					// the icon that fn_SetPublishPanel shows is hidden again.
					fn_RunPublishHeroAction();
				}
				// A hero counts as owned when its list position is 0 or more; this checks the
				// first id and, if listed, the second.
				if (player.fn_GetListPosID_Hero(HeroList[0]) > -1 && (HeroList.Length < 2 || player.fn_GetListPosID_Hero(HeroList[1]) > -1))
				{
					Debug.Log(i + "  提示期，都已获得");
					HeroPublishIcon.SetActive(false);
				}
				// Returning here means later rows are never considered once one row matches.
				return;

			}
			else if (fn_InRange(CurTime, P_Start, P_End))
			{
				//当前时间在发布范围内
				Debug.Log(i + "  在开放范围");
				openPublishHeroAction = () => fn_SetPublishPanel(true, jd[i]);
				player.fn_AddTips("HEROPUBLISH", 0);
				if (ForceOpen || isFirstLogin)
				{
					fn_RunPublishHeroAction();
				}
				if (player.fn_GetListPosID_Hero(HeroList[0]) > -1 && (HeroList.Length < 2 || player.fn_GetListPosID_Hero(HeroList[1]) > -1))
				{
					Debug.Log(i + "  开放期，都已获得");
					HeroPublishIcon.SetActive(false);
				}
				return;
			}
			else
			{
				//不在范围内
				Debug.Log(i + "  不在范围");
				continue;
			}
		}

		// Reached only when no row's windows contain now.
		HeroPublishIcon.SetActive(false);//不在范围直接关闭图标按钮
	}

	/// <summary>
	/// Runs the stored closure at most once; later calls do nothing until fn_CheckHeroPublish
	/// stores another.
	/// </summary>
	public void fn_RunPublishHeroAction()
	{
		Debug.Log("<color=#D7673FF>fn_RunPublishHeroAction</color>");
		if (openPublishHeroAction == null)
		{
			return;
		}
		openPublishHeroAction();
		openPublishHeroAction = null;
	}

	//设置武将待发布面板
	private void fn_SetPublishPanel(bool Notice_Publish, JsonData jdRow)
	{
		// Opening the panel also shows the icon, so a caller that wants it hidden must hide it
		// afterwards.
		HeroPublishIcon.SetActive(true);//顺便显示图标
		Panel_HeroPublish.gameObject.SetActive(true);//显示面板
		// Notice_Publish true means the publish window, with the main title and a buy button;
		// false means the notice window.
		string titleName = Notice_Publish ? "IDS_HEROPUBLISH_TitleMain" : "IDS_HEROPUBLISH_TitleNotice";
		string titleContent = jdRow["publishContentKey"].ToString();
		int[] HeroList = fn_ChangeIntArray(jdRow["heroIdList"].ToString().Replace("[", "").Replace("]", "").Split(','));

		Transform bottomFrame = Panel_HeroPublish.Find("Frame/BottomFrame");
		RectTransform Sprite_BG1 = bottomFrame.Find("Sprite_BG1").GetComponent<RectTransform>();
		RectTransform Sprite_BG2 = bottomFrame.Find("Sprite_BG2").GetComponent<RectTransform>();

		bottomFrame.Find("LabBottom/Text").GetComponent<Text>().text = Localization.Get(titleName);
		bottomFrame.Find("ContentBoard/Text_Content").GetComponent<Text>().text = Localization.Get(titleContent);

		// A single hero is centred at x 0. Otherwise two cards sit at x -160 and 160, both at the
		// first card's y, and any further ids are ignored.
		if (HeroList.Length == 1)
		{
			Sprite_BG2.gameObject.SetActive(false);
			Sprite_BG1.anchoredPosition = new Vector2(0, Sprite_BG1.anchoredPosition.y);
			fn_SetHeroPic(Sprite_BG1, HeroList[0], Notice_Publish, jdRow);
		}
		else
		{
			Sprite_BG2.gameObject.SetActive(true);
			Sprite_BG1.anchoredPosition = new Vector2(-160, Sprite_BG1.anchoredPosition.y);
			Sprite_BG2.anchoredPosition = new Vector2(160, Sprite_BG1.anchoredPosition.y);
			fn_SetHeroPic(Sprite_BG1, HeroList[0], Notice_Publish, jdRow);
			fn_SetHeroPic(Sprite_BG2, HeroList[1], Notice_Publish, jdRow);
		}
	}

	private void fn_SetHeroPic(RectTransform Sprite_BG, int heroID, bool Notice_Publish, JsonData jdRow)
	{
		// The icon and type sprite arrays are indexed by heroID - 1 and heroType - 1, so both ids
		// start at 1.
		JsonData jd = JSonLoader.self.GetTableRow(JSonLoader.self.HeroSkillList, heroID);
		Sprite_BG.Find("Sprite_Icon").GetComponent<Image>().sprite = GeneralResources.self.HeroIcon[heroID - 1];
		Sprite_BG.Find("NameLab/Text_Name").GetComponent<Text>().text = Localization.Get(jd["heroName"].ToString());
		int heroType = int.Parse(jd["heroType"].ToString());
		Sprite_BG.Find("NameLab/Icon_HeroType").GetComponent<Image>().sprite = GeneralResources.self.HeroType[heroType - 1];
		Sprite_BG.Find("Sprite_Strength/Text_Num").GetComponent<Text>().text = jd["strength"].ToString();
		Button btn_Buy = Sprite_BG.Find("BuyButton").GetComponent<Button>();
		#region 招募购买
		int OldGold = int.Parse(jd["gold"].ToString());
		int poetryClass = int.Parse(jd["poetryClass"].ToString());
		int poetryAmont = 0;
		KBEngine.Avatar player = UI.inst.player();
		if (player != null)
		{
			Dictionary<string, int> poetryItem = player.fn_FindPoetryItem(heroType, poetryClass);
			if (poetryItem != null)
			{
				poetryAmont = poetryItem["num"];
			}
		}
		// The price comes from BuyManager using the base gold, the poetry class and the player's
		// count of matching poetry items. That count is 0 when no player or no item is found.
		int showGold = BuyManager.self.fn_GetLastGold_SubPoetry(OldGold, poetryClass, poetryAmont);
		btn_Buy.GetComponent<BuyButton_OpenWin>().fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GOLD, showGold);
		#endregion
		// Three states: an unowned hero in the publish window shows the buy button; an unowned
		// hero in the notice window hides it and shows the publish dates; an owned hero hides it.
		if (player.fn_GetListInfo_Hero(heroID) == null)
		{//hero not owned
			if (Notice_Publish)
			{//show 招募按钮
				btn_Buy.gameObject.SetActive(true);
				btn_Buy.transform.Find("Text_Num").GetComponent<Text>().text = showGold.ToString();
				Sprite_BG.Find("Text_Tips").GetComponent<Text>().text = Localization.Get("IDS_HEROPUBLISH_Recruit");
			}
			else
			{//show 待发布
				btn_Buy.gameObject.SetActive(false);
				btn_Buy.transform.Find("Text_Num").GetComponent<Text>().text = showGold.ToString();
				string publish_start = UI.inst.fn_GetTimeZoneOffset(jdRow["publishStart"].ToString());
				string publish_end = UI.inst.fn_GetTimeZoneOffset(jdRow["publishEnd"].ToString());
				// Only the date part before the space of each publish time is shown, joined by
				// "~".
				Sprite_BG.Find("Text_Tips").GetComponent<Text>().text = Localization.Get("IDS_HEROPUBLISH_Waiting") + "\n" + publish_start.Split(' ')[0] + "~" + publish_end.Split(' ')[0];
			}
		}
		else
		{
			btn_Buy.gameObject.SetActive(false);
			btn_Buy.transform.Find("Text_Num").GetComponent<Text>().text = showGold.ToString();
			//hero now owned
			Sprite_BG.Find("Text_Tips").GetComponent<Text>().text = Localization.Get("IDS_HEROPUBLISH_Has");
		}

		//点击打开武将面板
		Sprite_BG.GetComponent<Item_Parament>().contentID = 1;
		// The card's Item_Parament gets contentID 1 and this hero id.
		Sprite_BG.GetComponent<Item_Parament>().ItemID = heroID;
	}

	//点击打开武将面板
	public void fn_OpenPublishHeroPanel(int heroID)
	{
		// The flag is set before hiding so fn_CloseHeroInfoPanel knows to bring the panel back.
		isOpenPublishPanel = true;
		Panel_HeroPublish.gameObject.SetActive(false);
		UI_ShowMode.self.K_HeroData.GetComponent<HeroInfo>().fn_SetHeroInfo(heroID);
		UI_ShowMode.self.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.K_HeroInfo, false);
	}

	//关闭武将面板时重新打开发布面板
	public void fn_CloseHeroInfoPanel()
	{
		//从武将发布面板打开武将面板后，关闭武将面板时要重开武将发布面板
		if (isOpenPublishPanel)
		{
			Panel_HeroPublish.gameObject.SetActive(true);
			isOpenPublishPanel = false;
		}
	}

	//判断当前时间点是否在发布时间范围
	private bool fn_InRange(int[] Cur, int[] A, int[] B)
	{
		// Treats each array as [day, seconds] and returns true when Cur is at or after A and
		// strictly before B. The branches cover Cur's day before B's day, Cur on B's day after A's
		// day, and all three on one day. Example: A = [100, 3600], B = [102, 0]; Cur = [101, 50]
		// is inside, while Cur = [102, 0] is not.
		bool flag = true;
		Debug.Log("Cur[0]:" + Cur[0] + "  A[0]:" + A[0] + "  B[0]:" + B[0] + "  Cur[1]:" + Cur[1] + "  A[1]:" + A[1] + "  B[1]:" + B[1]);
		if (Cur[0] >= A[0] && Cur[0] < B[0] && (Cur[0] > A[0] || Cur[1] >= A[1]))
		{
			Debug.Log(1);
			flag = true;
		}
		else if (Cur[0] > A[0] && Cur[0] == B[0] && Cur[1] < B[1])
		{
			Debug.Log(2);
			flag = true;
		}
		else if (Cur[0] == A[0] && Cur[0] == B[0] && Cur[1] >= A[1] && Cur[1] < B[1])
		{
			Debug.Log(3);
			flag = true;
		}
		else
		{
			flag = false;
		}
		return flag;
	}

	private int[] fn_Change2IntArray(string[] day_time)
	{
		int[] tempArray = new int[2];
		string[] tempDay = day_time[0].Split(':');
		// The day value is first part * 360 + second * 30 + third, so month 3 day 15 adds 3*30 +
		// 15 = 105.
		tempArray[0] = int.Parse(tempDay[0]) * 360 + int.Parse(tempDay[1]) * 30 + int.Parse(tempDay[2]);
		string[] tempTime = day_time[1].Split(':');
		// Time becomes seconds of the day, so 12:30:05 gives 12*3600 + 30*60 + 5 = 45005.
		tempArray[1] = int.Parse(tempTime[0]) * 3600 + int.Parse(tempTime[1]) * 60 + int.Parse(tempTime[2]);
		return tempArray;
	}

	private int[] fn_ChangeIntArray(string[] stringArray)
	{
		int[] intArray = new int[stringArray.Length];
		for (int i = 0; i < stringArray.Length; i++)
		{
			// int.Parse throws on any entry that is not a number.
			intArray[i] = int.Parse(stringArray[i]);
		}
		return intArray;
	}

	/// <summary>
	/// Space-key view that fills the panel from row i with the publish layout, whatever the current
	/// time, without changing whether the panel is active.
	/// </summary>
	private void fn_TestHeroPublish(int i)
	{
		KBEngine.Avatar player = UI.inst.player();


		JsonData jd = JSonLoader.self.heroPublish;
		string notice_start = UI.inst.fn_GetTimeZoneOffset(jd[i]["noticeStart"].ToString());
		string notice_end = UI.inst.fn_GetTimeZoneOffset(jd[i]["noticeEnd"].ToString());
		string publish_start = UI.inst.fn_GetTimeZoneOffset(jd[i]["publishStart"].ToString());
		string publish_end = UI.inst.fn_GetTimeZoneOffset(jd[i]["publishEnd"].ToString());
		int[] HeroList = fn_ChangeIntArray(jd[i]["heroIdList"].ToString().Replace("[", "").Replace("]", "").Split(','));

		Debug.Log("curTime:" + UI.inst.fn_GetCorrectNow() + "  noticeStart:" + jd[i]["noticeStart"] + "  noticeEnd:" + jd[i]["noticeEnd"] + "  publishStart:" + jd[i]["publishStart"] + "  publishEnd:" + jd[i]["publishEnd"]);

		string titleName = "IDS_HEROPUBLISH_TitleMain";
		string titleContent = jd[i]["publishContentKey"].ToString();

		Transform bottomFrame = Panel_HeroPublish.Find("Frame/BottomFrame");
		RectTransform Sprite_BG1 = bottomFrame.Find("Sprite_BG1").GetComponent<RectTransform>();
		RectTransform Sprite_BG2 = bottomFrame.Find("Sprite_BG2").GetComponent<RectTransform>();

		bottomFrame.Find("LabBottom/Text").GetComponent<Text>().text = Localization.Get(titleName);
		bottomFrame.Find("ContentBoard/Text_Content").GetComponent<Text>().text = Localization.Get(titleContent);

		if (HeroList.Length == 1)
		{
			Sprite_BG2.gameObject.SetActive(false);
			Sprite_BG1.anchoredPosition = new Vector2(0, Sprite_BG1.anchoredPosition.y);
			// With true, fn_SetHeroPic does not read its last argument.
			fn_SetHeroPic(Sprite_BG1, HeroList[0], true, jd);
		}
		else
		{
			Sprite_BG2.gameObject.SetActive(true);
			Sprite_BG1.anchoredPosition = new Vector2(-160, Sprite_BG1.anchoredPosition.y);
			Sprite_BG2.anchoredPosition = new Vector2(160, Sprite_BG1.anchoredPosition.y);
			fn_SetHeroPic(Sprite_BG1, HeroList[0], true, jd);
			fn_SetHeroPic(Sprite_BG2, HeroList[1], true, jd);
		}
	}
}
