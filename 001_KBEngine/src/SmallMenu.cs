/*
 * A pop-up context menu for player entries. Click_OpenMenu reads the ids from the clicked button's
 * Button_ParaIDs, uses the mode to choose which buttons show, and lays them out. It then waits
 * ClickTimeRange: a second click in that time, while the chat panel is active, opens chat instead,
 * and otherwise the menu appears beside the clicked element inside a per-mode limit rect.
 * Positions are mapped into a 720×1280 logical space, using corners sampled from a helper
 * RectTransform half a second after Start. A press outside the open menu closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class SmallMenu : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it points to the most recently awakened instance.
	/// </summary>
	public static SmallMenu self;
	public RectTransform MenuRect,ArrowRect,MenuPosHelper;
	public List<RectTransform> ButtonArray=new List<RectTransform>(); 
	/// <summary>
	/// Limit rects that the menu must stay within, chosen per mode in fn_SetMenuMode.
	/// </summary>
	public RectTransform[] RectBottomArray = new RectTransform[7];
	/// <summary>
	/// One show flag per ButtonArray index; it has 11 entries, so ButtonArray can hold at most 11
	/// buttons.
	/// </summary>
	bool[] SwitchArray;
	RectTransform CurLimitRect;
	int ButtonHeight,ArrowHeight;
	private const int TopBottomHeitht=12,CapV=10;
	private const float ClickTimeRange=0.3f;
	/// <summary>
	/// Time of a pending first click; 0 means no click is pending.
	/// </summary>
	private float ClickTolerance_Time;
	EventSystem EvtSys;
	/// <summary>
	/// World positions of the corners of the 720×1280 logical area, and the difference between
	/// them.
	/// </summary>
	Vector3 Pos3DMin,Pos3DMax,ScreenSize3D;
	public ulong pID;
	public int eID;
	public int tID;

	void Awake()
	{
		self = this; 
		Debug.Log("SmallMenu Awake");
	}

	// Use this for initialization
	void Start ()
	{
		SwitchArray=new bool[11];
		ButtonHeight=(int)ButtonArray[0].sizeDelta.y;
		ArrowHeight=(int)ArrowRect.sizeDelta.y;
		EvtSys = EventSystem.current;
		ClickTolerance_Time=0;
		StartCoroutine(fn_DelayInit());
	}

	IEnumerator fn_DelayInit()
	{
		// fn_Pos3DtoScreenPos relies on the values sampled here, so it gives no usable result
		// until this has run.
		yield return new WaitForSeconds(0.5f);
		fn_Get3DScreenDate();
	}
    
    bool InClickTimeRange()
    {
        return (Time.time - ClickTolerance_Time < ClickTimeRange);
    }

	public bool fn_GetMenuShow()
	{
		return MenuRect.gameObject.activeSelf;
	}

	public void fn_SetMenuShow(bool show)
	{
		MenuRect.gameObject.SetActive(show);
	}

	void fn_Get3DScreenDate()
	{
		// Moves the helper to the logical corners (-360,-640) and (360,640) and reads its world
		// position at each; the helper is left at the top-right corner.
		MenuPosHelper.anchoredPosition=new Vector2(-360f,-640f);
		Pos3DMin=MenuPosHelper.position;
		MenuPosHelper.anchoredPosition=new Vector2(360f,640f);
		Pos3DMax=MenuPosHelper.position;
		ScreenSize3D=Pos3DMax-Pos3DMin;
	}

	void fn_ResetSwitchFalse()
	{
		for(int i=0;i<SwitchArray.Length;i++)
		{
			SwitchArray[i]=false;
		}
	}

	/// <summary>
	/// If neither the selected object nor its parent has Button_ParaIDs, the ids keep their earlier
	/// values. Modes without a case keep the previous flags and limit rect.
	/// </summary>
	void fn_SetMenuMode(int ModeId)
	{
		// 获取点击方块的信息
		GameObject clickedObj = EvtSys.currentSelectedGameObject;
		Button_ParaIDs bParaIDs = clickedObj.GetComponent<Button_ParaIDs>();
		if (bParaIDs == null)
            {
			bParaIDs = clickedObj.transform.parent.GetComponent<Button_ParaIDs>();
		}
		if(bParaIDs)
		{
			pID = bParaIDs.pID;
			tID = bParaIDs.ListID;
			eID = bParaIDs.eID;
        }
		switch(ModeId)
		{
		case 0: // 查看好友详情
			CurLimitRect=RectBottomArray[0];
			fn_ResetSwitchFalse();
			SwitchArray[0]=true;
			SwitchArray[2]=true;
			break;
		case 1: // 非好友查看：查看玩家_添加好友
			CurLimitRect=RectBottomArray[1];
			fn_ResetSwitchFalse();
			SwitchArray[0]=true;
			SwitchArray[2]=true;
			break;
		case 2: // 非好友查看：查看玩家_添加好友_战斗围观
			CurLimitRect=RectBottomArray[2];
			fn_ResetSwitchFalse();
			SwitchArray[0]=true;
			SwitchArray[2]=true;
			SwitchArray[4]=true;
			SwitchArray[6]=true;
			SwitchArray[7]=true;
			break;
		case 3: // 弹出_添加好友申请
			CurLimitRect=RectBottomArray[3];
			fn_ResetSwitchFalse();
			SwitchArray[0]=true;
			SwitchArray[3]=true;
			break;
		case 7: // 添加好友申请_战斗围观
			CurLimitRect=RectBottomArray[3];
			fn_ResetSwitchFalse();
			SwitchArray[0]=true;
			SwitchArray[2]=true;
			SwitchArray[5]=true;
			// Greys out the watch button unless eID is 2, meaning the player is in battle.
			fn_SetWatchBattleShow(eID);
			break;
		case 4: // 好友查看_战斗围观
			CurLimitRect=RectBottomArray[4];
			fn_ResetSwitchFalse();
			SwitchArray[0]=true;
			SwitchArray[2]=true;
			SwitchArray[5]=true;
			break;
		case 5:// 查看自己
			CurLimitRect=RectBottomArray[5];
			fn_ResetSwitchFalse();
			SwitchArray[0]=true;
			SwitchArray[1]=true;
			SwitchArray[3]=true;
			SwitchArray[8]=true;
			if(bParaIDs)
			{
				// In mode 5, eID is replaced with the local player's id.
				eID=UI.inst.player().id;
			}
			break;
		case 6:// 好友禁言、解除禁言
			CurLimitRect=RectBottomArray[6];
			fn_ResetSwitchFalse();
			SwitchArray[0]=true;
			SwitchArray[9]=true;
			break;
		}
		// Stacks the active buttons from the top. For example, with ButtonHeight 60 and three
		// active buttons, SpaceStep is 70, the positions are -12, -82 and -152, and the menu
		// height is 70×3+24-10 = 224.
		int BtnIndex=0;
		int SpaceStep = ButtonHeight+CapV;
		for(int i=0;i<ButtonArray.Count;i++)
        {
			if(SwitchArray[i])
            {
				ButtonArray[i].gameObject.SetActive(true);
				ButtonArray[i].anchoredPosition = new Vector2(0,-(SpaceStep*BtnIndex+TopBottomHeitht));
				BtnIndex ++;
			}else{ 
				ButtonArray[i].gameObject.SetActive(false);
			}
		}

		MenuRect.sizeDelta=new Vector2(MenuRect.sizeDelta.x,SpaceStep * BtnIndex+TopBottomHeitht*2- CapV);
    }

	public void fn_SetWatchBattleShow(int eid)
	{
		eID=eid;
		ButtonArray[5].GetComponent<Image>().color=(eid==2)?Color.white:Color.gray;
	}

	/// <summary>
	/// Returns the rect's bounds in logical coordinates. The minimum is set back from the converted
	/// position by pivot × size, and the maximum extends by pivot.x and 1-pivot.y of the size.
	/// </summary>
	Rect fn_GetRectRange(RectTransform RefRect)
	{
		Vector2 CenterPos=(Vector2)fn_Pos3DtoScreenPos(RefRect.position);
		Vector2 Min= CenterPos-Vector2.Scale(RefRect.pivot,RefRect.sizeDelta);
		Vector2 Max= CenterPos+Vector2.Scale(new Vector2(RefRect.pivot.x,1-RefRect.pivot.y),RefRect.sizeDelta);
		return Rect.MinMaxRect(Min.x,Min.y,Max.x,Max.y);
	}

	/// <summary>
	/// The first call starts the timer and the delayed show. A call made while a click is pending
	/// counts as a double click only if the chat panel is active and the window has not run out;
	/// otherwise the pending menu still appears.
	/// </summary>
	public void Click_OpenMenu(int ModeId)
	{
		fn_SetMenuMode(ModeId);

		if(ClickTolerance_Time ==0)
		{
			ClickTolerance_Time=Time.time;
			StartCoroutine(IE_WaitTime_ShowMenu());
		}
		else
		{
			if(SendTalks_Friend.self.gameObject.activeSelf && InClickTimeRange())
			{
				Click_OpenFriendTalk();
				ClickTolerance_Time=0;
			}
		}
    }

	/// <summary>
	/// Shows the menu only if no double click has cleared the pending time meanwhile.
	/// </summary>
	IEnumerator IE_WaitTime_ShowMenu()
	{
		yield return new WaitForSeconds(ClickTimeRange);
		if(ClickTolerance_Time !=0)
		{
			ClickTolerance_Time =0;
			fn_ShowMenus();
		}
	}

	void fn_ShowMenus()
	{
		// Reads the current selection 0.3 s after the click, so the clicked element must still be
		// selected.
		RectTransform SelectRect=EvtSys.currentSelectedGameObject.GetComponent<RectTransform>();
		Vector3 ClickedPos=fn_Pos3DtoScreenPos(SelectRect.position);
		// 判断点击菜单按钮点击 菜单的位置
		// 获取菜单面板移动极限 （逻辑原点-640 - 逻辑原点+640）
		Rect m_LimitRange=fn_GetRectRange(CurLimitRect);
		float MenuHigh=MenuRect.sizeDelta.y;
		// Distance from the click down to the bottom of the limit rect (logical y grows upward).
		float SpaceUPLimitDis= ClickedPos.y - m_LimitRange.yMin; 
		//点击位置上下移动至少动态计算
		int offsetL1=TopBottomHeitht + ButtonHeight/2;
		// Starts from -1280 so that a logical y becomes the anchored y; for example, a click at y
		// 600 with offsetL1 42 (12+60/2) gives -638.
		float y = -1280;
		// Keeps the click-aligned position when there is more than half a menu height of room
		// below the click. Otherwise the menu is pinned to the limit's bottom edge when more room
		// lies below, or pushed up by the menu height when more room lies above.
		if (SpaceUPLimitDis> MenuHigh/2)//当上方空间足够放下
        {
			y+=ClickedPos.y+offsetL1;
        }
        else
        {
			float SpaceDownLimitDis = m_LimitRange.yMax - ClickedPos.y; //下方空间有多大
			if(SpaceUPLimitDis > SpaceDownLimitDis)// 下方空间不够时重新计算上方摆放方式
            {
				y+=m_LimitRange.yMin + MenuHigh;
			}
			else// 上方空间不够放下下方改置上方
            {
				y+=ClickedPos.y+MenuHigh-offsetL1;
			}
		}

		//点击按钮左右移动至少动态计算
		bool LeftSpace =(ClickedPos.x > 360f);
		float xOffset=SelectRect.sizeDelta.x/2+24+MenuRect.sizeDelta.x/2;
		float x=ClickedPos.x+xOffset*(LeftSpace?-1:1);
		MenuRect.anchoredPosition=new Vector2(x-360, y);

		// 摆放箭头位置和角度
		float Angle = LeftSpace?0:180;
		float arrowX= LeftSpace?88:-88;
		ArrowRect.position = SelectRect.position;
		ArrowRect.anchoredPosition=new Vector2(arrowX,ArrowRect.anchoredPosition.y);
		ArrowRect.eulerAngles=new Vector3(0,Angle,0);
        fn_SetMenuShow(true);
	}
	 
	/// <summary>
	/// Maps a world position linearly into 720×1280 logical space, where Pos3DMin becomes (0,0).
	/// </summary>
	Vector3 fn_Pos3DtoScreenPos(Vector3 OrgPos)
	{
		Vector3 Pos1 =OrgPos-Pos3DMin;
		Pos1.x=(Pos1.x/ScreenSize3D.x)*720;
		Pos1.y=(Pos1.y/ScreenSize3D.y)*1280;
		Pos1.z=0;
		return Pos1;
	}

	/// <summary>
	/// Scales pixel coordinates to the 720×1280 logical space by the ratio to the screen size.
	/// </summary>
	Vector2 fn_ChangeRealPos2D(Vector2 OrgPos)
	{
		return new Vector2(OrgPos.x/Screen.width*720,OrgPos.y/Screen.height*1280);
	}

	// 查看玩家详情
	public void Click_ViewPlayerInfo()
	{
		Debug.Log("打开查看玩家信息！");
		UI.inst.player().reqPlayerDetailsInfo(pID);
		// 显示玩家详情
		fn_SetMenuShow(false);
	}
	// 打开聊天界面
	public void Click_OpenFriendTalk()
	{
		if(UI.inst.player().curTalkID!= pID)
		{
			SendTalks_Friend.self.fn_OpenNewTalk(pID);
		}
		// 关闭菜单
		fn_SetMenuShow(false);
	}

	// 申请添加好友
	public void Click_reqAddFriend_byID()
	{
		UI.inst.player().reqAddFriend(pID,"");
		fn_SetMenuShow(false);
	}

	// 围观战斗
	public void Click_reqBattleWatch()
	{
		// eID codes: 0 offline, 1 not in battle, 2 in battle (watch is requested), 3 busy. The
		// menu closes only in case 2.
		if(eID==2)// 当前玩家战斗中
		{
			UI.inst.player().reqBattleWatch(pID);
			UI_ShowMode.self.fn_SetWatchBattlePara(1,pID);
			fn_SetMenuShow(false);
		}
		else if(eID==0) // 玩家不在线
        {
			DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NotOnLine"),3);
		}
		else if(eID==1) // 玩家未开战
        {
			DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NotBattle"),3);
		}
		else if(eID==3) // 对方繁忙
		{
			DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_PlayerBusy"),3);
		}
    }

	public void Click_ChallengeFriend()
    {
		KBEngine.Avatar player = UI.inst.player();
		// A challenge is sent only once the local player has a hero set (CurHeroID_Base above 0).
		if (player.CurHeroID_Base > 0)
		{
			string PlayerName = player.fn_GetFriendName(pID);
			player.reqFreeChallenge(pID, PlayerName);
			ChallengeFriend.self.OpenFrame(1, PlayerName, Localization.Get("IDS_FRIEND_WaitChallenge"));
			Debug.Log("name:" + PlayerName + "  pID:" + pID);
		}
		else
        {
			DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_MustSetHero"), 3);
		}
	}
	
	public void Click_OpenBreakWindow()
	{
		// tID comes from the button's ListID and is used as the index into FriendList_Info.
		string NameTemp=UI.inst.player().FriendList_Info[tID].name;
		MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Dong,true);
		SendTalks_Friend.self.fn_OpenBreakWindow(NameTemp);
		fn_SetMenuShow(false);
	}

	// 解除好友关系
	public void Click_BreakFriend()
	{
		UI.inst.player().reqRemoveFriend(pID);
		fn_SetMenuShow(false);
	}

	void LateUpdate()
	{
        // Acts only on a fresh primary press with at most one touch, and only while the menu is
        // open.
        if (!(Input.GetMouseButtonDown(0) && Input.touchCount <= 1))
			return;
		if(!MenuRect.gameObject.activeSelf)
			return;
		// The outside-click check runs 0.01 s later instead of in this frame.
		Invoke("fn_CheckCancelMenu",0.01f);	
	}

	void fn_CheckCancelMenu()
	{
		// Any press outside the menu's logical bounds closes it; presses inside leave it to the
		// menu's buttons.
		Vector2 RealPos=UI.inst.fn_GetRealPos(Input.mousePosition,true);
		Rect MenuShowRange=fn_GetRectRange(MenuRect);
        if (RealPos.x < MenuShowRange.xMin || RealPos.y  < MenuShowRange.yMin || RealPos.x > MenuShowRange.xMax || RealPos.y  > MenuShowRange.yMax)
        {
			fn_SetMenuShow(false);
        }
	}
}
