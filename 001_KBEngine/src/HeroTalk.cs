/*
 * Runs the battle chat and exit menus around the hero portrait. A quick tap fans out the phrase
 * buttons, or, in watch mode and space types 4 and 5, the exit and applaud buttons; they slide
 * back after five idle seconds or a click elsewhere. Picking a phrase sends it to the server and
 * shows an animated speech bubble, while phrase 5 and the exit button open a confirm window.
 * Update polls two timers each frame: one lets a robot opponent post at most one random phrase per
 * round, the other shows thinking dots while the opponent is slow, and both read OppTalkLastTime.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using KBEngine;
using System;
using Avatar = KBEngine.Avatar;
using GameObject = UnityEngine.GameObject;

public class HeroTalk : MonoBehaviour, IPointerDownHandler, IPointerClickHandler {

	/// <summary>
	/// Set in Start, so other scripts can reach this instance only after Start has run.
	/// </summary>
	public static HeroTalk self;

	public PlayerScript playerScript;
	public RectTransform[] TalkArray = new RectTransform[5];
	public RectTransform GuZhang1, GuZhang2, TalkExit;
	/// <summary>
	/// Start-time anchored positions of the phrase buttons; TalkExit animates with slot 4 and the
	/// applaud buttons with slots 0 and 2.
	/// </summary>
	private Vector2[] TalkOrgPosArray = new Vector2[5];

	/// <summary>
	/// True from the start of a show until a hide begins; the show coroutines' idle wait stops as
	/// soon as it turns false.
	/// </summary>
	private bool isTalkOn =false;
	/// <summary>
	/// Idle seconds before an open menu retracts itself; OnPointerClick refills it to 5 before each
	/// open.
	/// </summary>
	private float AutoHideTime_Talks = 5f;
	public AnimationCurve ShowCurve;

	public GameObject SurrenderWindow;
	public GameObject TalkFrameSelf, TalkFrameOpp, TalkThinkOpp;
	private Vector2 TalkFrameSelf_OrgPos, TalkFrameOpp_OrgPos;
	private float DownTime;
	/// <summary>
	/// Time of the last reset of the opponent timers; read both by the thinking-dots check and by
	/// the robot auto-talk delay.
	/// </summary>
	public float OppTalkLastTime = 0;
	private float RandomWaitTime = 8;
	private bool CheckTalkWait = false;

	private Avatar avatarA;
	/// <summary>
	/// Set once the robot has had its talk roll this round; cleared with isRoundStart set by
	/// fn_StartRandomAIAutoTalk.
	/// </summary>
	private bool isShowed =false;
	private bool isRoundStart =false;
	private float AutoAIWaitTime = 6;
	/// <summary>
	/// Time of the last accepted applaud; starting at 0 means applause is refused until Time.time
	/// passes 10.
	/// </summary>
	private float GuZhangTime = 0;
	// Use this for initialization
	void Start () {
		// The show and hide animations interpolate from these recorded positions, so this must run
		// before either.
		for(int i=0; i<TalkArray.Length; i++) {
			TalkOrgPosArray[i] = TalkArray[i].anchoredPosition;
		}
		TalkFrameSelf_OrgPos = TalkFrameSelf.GetComponent<RectTransform>().anchoredPosition;
		TalkFrameOpp_OrgPos = TalkFrameOpp.GetComponent<RectTransform>().anchoredPosition;

		Button btnOk = SurrenderWindow.transform.Find("Surrender/Button_Ok").GetComponent<Button>();
		Button btnCancel = SurrenderWindow.transform.Find("Surrender/Button_Cancel").GetComponent<Button>();
		btnOk.onClick.AddListener(Click_ExitButton);
		btnCancel.onClick.AddListener(Click_CancelButton);

		HeroTalk.self = this;
	}
	//弹出
	IEnumerator IE_ShowTalks () {
		isTalkOn =true;

		float Delay = 1f;
		for(int i=0; i<TalkArray.Length; i++) {
			TalkArray[i].gameObject.SetActive(true);
		}

		// Delay drops faster each frame because the subtraction is followed by a power of 1.4;
		// with 0.1 s frames it goes 1, 0.863, 0.685, 0.472 and so on, and each button sits at a
		// ShowCurve-weighted point between its rest position and 70% of it.
		while ( Delay > 0 ) {
			Delay = UnityEngine.Mathf.Clamp01( Delay - Time.deltaTime );
			Delay = Mathf.Pow(Delay, 1.4f);
			for(int i=0; i<TalkArray.Length; i++) {
				TalkArray[i].anchoredPosition = Vector2.Lerp(TalkOrgPosArray[i], TalkOrgPosArray[i]*0.7f, ShowCurve.Evaluate(Delay));
			}
            yield return null;
        }

		// Idle wait; if a hide starts elsewhere, isTalkOn goes false, the loop ends and no second
		// hide is queued.
		while(AutoHideTime_Talks > 0  && isTalkOn) {
			AutoHideTime_Talks -= Time.deltaTime;
			if(AutoHideTime_Talks<0) AutoHideTime_Talks =0;
			yield return null;
		}
		if (isTalkOn) StartCoroutine(IE_HideTalks());
	}
	IEnumerator IE_ShowTalkExit () {
		isTalkOn =true;
		
		float Delay = 1f;
		// The applaud buttons appear only for spectators; their activeSelf later decides whether
		// the animations move them.
		if(World.self.isWatchMode){
			GuZhang1.gameObject.SetActive(true);
			GuZhang2.gameObject.SetActive(true);
		}
		TalkExit.gameObject.SetActive(true);
		
		while ( Delay > 0 ) {
			Delay = UnityEngine.Mathf.Clamp01( Delay - Time.deltaTime );
			Delay = Mathf.Pow(Delay, 1.4f);
			TalkExit.anchoredPosition = Vector2.Lerp(TalkOrgPosArray[4], TalkOrgPosArray[4]*0.7f, ShowCurve.Evaluate(Delay));

			if(GuZhang1.gameObject.activeSelf){
				GuZhang2.anchoredPosition = Vector2.Lerp(TalkOrgPosArray[0], TalkOrgPosArray[0]*0.7f, ShowCurve.Evaluate(Delay));
				GuZhang1.anchoredPosition = Vector2.Lerp(TalkOrgPosArray[2], TalkOrgPosArray[2]*0.7f, ShowCurve.Evaluate(Delay));
			}
			
			yield return null;
		}
		
		while(AutoHideTime_Talks > 0  && isTalkOn) {
			AutoHideTime_Talks -= Time.deltaTime;
			if(AutoHideTime_Talks<0) AutoHideTime_Talks =0;
			yield return null;
		}
		if (isTalkOn) StartCoroutine(IE_HideTalks());
	}
	//收回
	IEnumerator IE_HideTalks () {
		// Cleared first so any running show coroutine's idle wait exits without queueing another
		// hide.
		isTalkOn =false;

		float Delay = 1f;
		while ( Delay > 0 ) {
			Delay = UnityEngine.Mathf.Clamp01( Delay - Time.deltaTime );
			// The cubic power makes the retract quicker; positions move from the rest position
			// toward 80% of it as Delay falls to 0, then everything is deactivated.
			Delay = Mathf.Pow(Delay, 3);
			for(int i=0; i<TalkArray.Length; i++) {
				TalkArray[i].anchoredPosition = Vector2.Lerp(TalkOrgPosArray[i]*0.8f, TalkOrgPosArray[i], Delay);
			}

			TalkExit.anchoredPosition = Vector2.Lerp(TalkOrgPosArray[4]*0.8f, TalkOrgPosArray[4], Delay);

			if(GuZhang1.gameObject.activeSelf){
				GuZhang2.anchoredPosition = Vector2.Lerp(TalkOrgPosArray[0]*0.8f, TalkOrgPosArray[0], Delay);
				GuZhang1.anchoredPosition = Vector2.Lerp(TalkOrgPosArray[2]*0.8f, TalkOrgPosArray[2], Delay);
			}
			
			yield return null;
		}
		
		for(int i=0; i<TalkArray.Length; i++) {
			TalkArray[i].gameObject.SetActive(false);
		}

		// Exit and applaud buttons are deactivated on every hide, whichever menu was open.
		GuZhang1.gameObject.SetActive(false);
		GuZhang2.gameObject.SetActive(false);
		TalkExit.gameObject.SetActive(false);
	}

	public void OnPointerDown (PointerEventData eventData) {
		DownTime = Time.time;
	}
		//短按时显示弹出对话框
	public void OnPointerClick (PointerEventData eventData) {
		// Tap versus hold: only a release within 0.3 s of OnPointerDown counts, and it is ignored
		// while the menu is already open.
		if (Time.time-DownTime<=0.3f) {
			AutoHideTime_Talks = 5;
			if (!isTalkOn) {
				playerScript.MainScript.fn_PlaySound( playerScript.MainScript.Sound_DaDa );
				// Regular battles get the phrase buttons; space types 4 and 5 and watch mode get
				// the exit menu.
				if(playerScript.spaceType != 4 && playerScript.spaceType != 5 && !World.self.isWatchMode)
					 StartCoroutine(IE_ShowTalks());
                else
                    StartCoroutine(IE_ShowTalkExit());
				// Hides both bubbles at once; their timed hide coroutines may still run later and
				// deactivate them again.
				TalkFrameSelf.SetActive(false);
				TalkFrameOpp.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Reference comparison against the phrase buttons; Update uses it to tell clicks on the menu
	/// from clicks elsewhere.
	/// </summary>
	private bool fn_IsInArray(RectTransform Rect) {
		bool _Is =false;
		for(int i=0; i<TalkArray.Length; i++) {
			if (Rect == TalkArray[i]) { _Is =true; break; }
		}
		return _Is;
	}

	private void fn_ShowSurrenderWindow(bool OnOff) {
		SurrenderWindow.SetActive( OnOff );
		// The same window serves surrender and spectator exit; only its localization keys are
		// switched.
		if(OnOff){
			LocalizationText _Text0 = SurrenderWindow.transform.Find("Surrender/Bottom/LabBottom/Text").GetComponent<LocalizationText>();
			LocalizationText _Text1 = SurrenderWindow.transform.Find("Surrender/Bottom/ContentBoard/Text_Content").GetComponent<LocalizationText>();
			LocalizationText _Text2 = SurrenderWindow.transform.Find("Surrender/Button_Ok/Text").GetComponent<LocalizationText>();

			_Text0.KeyString = _Text2.KeyString = World.self.isWatchMode?"IDS_BATTLE_WatchExit":"IDS_BATTLE_Surrender";
			_Text1.KeyString = World.self.isWatchMode?"IDS_BATTLE_WatchExitText":"IDS_BATTLE_SurrenderText";
		}
	}
	

	public void Click_SendTalk(int id) {
		// Id 5 is surrender: it opens the confirm window instead of sending a phrase, and the menu
		// retracts either way.
		if (id==5) {
			fn_ShowSurrenderWindow( true );
		} else {
			fn_ShowTalk_Me( id );
		}
		StartCoroutine(IE_HideTalks());
	}

	public void Click_LeaveNovice() {
		Avatar player = UI.inst.player();
		// Space 4, or space 5 above tutorial level 100, leaves the tutorial straight away; every
		// other case asks for surrender confirmation.
		if (playerScript.spaceType == 4 || (playerScript.spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() > 100)) {
			TutorialBattle.self.Shell_LeaveNovice();	
			player.reqLeaveNovice();
		} else {
			fn_ShowSurrenderWindow( true );
		}
	}

	// 说话显示
	public void fn_ShowTalk_Me( int talkID ) {
		Avatar player = UI.inst.player();
        // Phrase 0 is shown locally but never sent, and nothing is sent when there is no player
        // avatar.
        if (player != null && talkID != 0 )
			player.reqBattleTalk( talkID );
		exe_ShowTalk_Me (talkID);
	}
	public void exe_ShowTalk_Me(int talkID){
		StartCoroutine(IE_ShowTalk_Big(true, talkID));
		// Stopped and started by name because Unity can only stop by name a coroutine started by
		// name; this restarts the 2-second countdown so the bubble stays 2 s after the latest
		// phrase.
		StopCoroutine("IE_HideTalk_Me");
		StartCoroutine("IE_HideTalk_Me");
	}
	
	public void fn_ShowTalk_Opp( int id ) {
		// Hiding the dots and resetting the wait timer keeps the thinking frame from appearing
		// right after the opponent speaks.
		fn_HideThinkFrame();
		fn_SetWaitTime();
		StartCoroutine(IE_ShowTalk_Big(false, id));
		StopCoroutine("IE_HideTalk_Opp");
		StartCoroutine("IE_HideTalk_Opp");
	}

	IEnumerator IE_ShowTalk_Big(bool me_opp, int id) {
		string TextKey = "";
		// Ids -1 to 15 map to receive-text keys; any other id gets no key from the switch.
		switch(id) {
			case -1: TextKey = "IDS_BATTLE_TalkReceiveLeave"; break;
			case 0 : TextKey = "IDS_BATTLE_TalkReceive0"; break;
			case 1 : TextKey = "IDS_BATTLE_TalkReceive1"; break;
			case 2 : TextKey = "IDS_BATTLE_TalkReceive2"; break;
			case 3 : TextKey = "IDS_BATTLE_TalkReceive3"; break;
			case 4 : TextKey = "IDS_BATTLE_TalkReceive4"; break;
			case 5 : TextKey = "IDS_BATTLE_TalkReceive5"; break;
			case 6 : TextKey = "IDS_BATTLE_TalkReceive6"; break;
			case 7 : TextKey = "IDS_BATTLE_TalkReceive7"; break;
			case 8 : TextKey = "IDS_BATTLE_TalkReceive8"; break;
			case 9 : TextKey = "IDS_BATTLE_TalkReceive9"; break;
			case 10 : TextKey = "IDS_BATTLE_TalkReceive10"; break;
			case 11 : TextKey = "IDS_BATTLE_TalkReceive11"; break;
			case 12 : TextKey = "IDS_BATTLE_TalkReceive12"; break;
			case 13 : TextKey = "IDS_BATTLE_TalkReceive13"; break;
			case 14 : TextKey = "IDS_BATTLE_TalkReceive14"; break;
			case 15 : TextKey = "IDS_BATTLE_TalkReceive15"; break;
		}
		// Id 0 is shown without the bubble sound.
		if(id != 0)	playerScript.MainScript.fn_PlaySound(playerScript.MainScript.Sound_Bubble);
		RectTransform CurTalkFrame = (me_opp? TalkFrameSelf : TalkFrameOpp).GetComponent<RectTransform>();

		Vector2 OrgPos = me_opp? TalkFrameSelf_OrgPos : TalkFrameOpp_OrgPos;
		CurTalkFrame.gameObject.SetActive(true);
		CurTalkFrame.GetChild(0).GetComponent<Text>().text = Localization.Get( TextKey );

		float Delay = 1f;
		// Same shrinking-Delay scheme as the menus with power 1.3; position and scale move between
		// 40% and 30% of their rest values and the rest values, weighted by ShowCurve.
		while ( Delay > 0 ) {
			Delay = UnityEngine.Mathf.Clamp01( Delay - Time.deltaTime );
			Delay = Mathf.Pow(Delay, 1.3f);
			CurTalkFrame.anchoredPosition = Vector2.Lerp(OrgPos, OrgPos*0.4f, ShowCurve.Evaluate(Delay));
			CurTalkFrame.localScale = Vector2.Lerp(Vector2.one, Vector2.one*0.3f, ShowCurve.Evaluate(Delay));
			yield return null;
		}
	}
	IEnumerator IE_HideTalk_Me(){
		float AutoHideTime_Big = 2;
		// Counts 2 s of frame time down before hiding the bubble.
		while(AutoHideTime_Big>0){
			AutoHideTime_Big -= Time.deltaTime;
			yield return null;
		}
		TalkFrameSelf.SetActive(false);
	}
	IEnumerator IE_HideTalk_Opp(){
		float AutoHideTime_Big = 2;
		while(AutoHideTime_Big>0){
			AutoHideTime_Big -= Time.deltaTime;
			yield return null;
		}
		TalkFrameOpp.SetActive(false);
	}

	public void Click_ExitButton () {
		Debug.Log(">> 投降退出");

		playerScript.MainScript.fn_PlaySound( playerScript.MainScript.Sound_DaDa );
		fn_ShowSurrenderWindow( false );
		// Spectators simply leave the battle; players are flagged as surrendering and send exit
		// request 1.
		if(World.self.isWatchMode){
			MainManager.self.fn_ExitBattle();
		}else{
			Avatar player = UI.inst.player();
			player.isSurrender = true;
			player.reqExitBattle( 1 );
			// In regular battles a phrase-5 bubble announces the surrender; in space 5 below
			// tutorial level 100 the result screen is shown locally, Illusory when CurAttackTown
			// is 0 and Expedition otherwise.
			if ( playerScript.spaceType != 4 && playerScript.spaceType != 5 ) {
				fn_ShowTalk_Me( 5 );
            } else if ( playerScript.spaceType==5) {
				if(TutorialLevel.self.fn_GetCurLevel() < 100){
					if(UI.inst.player().CurAttackTown == 0)
						IllusoryBattle.self.shell_ShowResult_Illusory(playerScript.oppScript, 0.2f);
					else
						ExpeditionBattle.self.shell_ShowResult_Expedition(playerScript.oppScript, 0.2f);
				}
			}
		}
	}
	public void Click_CancelButton () {
		playerScript.MainScript.fn_PlaySound( playerScript.MainScript.Sound_DaDa );
		fn_ShowSurrenderWindow( false );
	}
	
	private void fn_CheckShowOppTalk_Wait() {
		// Retried each frame until playerA is found, then cached.
		if(avatarA == null && UI.inst) {
			avatarA = UI.inst.playerA();
		}
		// Once this fires, IE_ShowThinkFrame resets the wait timer, so it does not restart every
		// frame; the next show can come only 5 to 15 s later.
		if (avatarA!=null && !avatarA.isSelfRound && !MainManager.self.EndPanel.activeSelf && CheckTalkWait && Time.time - OppTalkLastTime > RandomWaitTime ) {
			StopCoroutine("IE_ShowThinkFrame");
			StartCoroutine("IE_ShowThinkFrame");
		}
	}

	IEnumerator IE_ShowThinkFrame() {
		fn_SetWaitTime();
		TalkThinkOpp.SetActive(true);
		Text Text_Think = TalkThinkOpp.transform.GetChild(0).GetComponent<Text>();

		int count=0;
		Text_Think.text = "";
		// Nine 0.3 s steps show ".", "..", "...", "...", "", ".", "..", "...", "...", about 2.7 s
		// in all; the loop ends early if the frame is hidden, for example when the opponent talks.
		while(count<9 && TalkThinkOpp.activeSelf) {
			int temp = count%5;
			Text_Think.text = temp!=4? ( temp<3? Text_Think.text+ "." : "...") : "";
			yield return new WaitForSeconds( 0.3f );
			count++;
		}
		fn_HideThinkFrame();
	}
	public void fn_HideThinkFrame() {
		TalkThinkOpp.SetActive(false);
	}

	/// <summary>
	/// Enabling also restarts the wait, so the dots never appear at once.
	/// </summary>
	public void fn_StartCheckTalkWait(bool Check ) {
		CheckTalkWait = Check;
		if (Check) {
			fn_SetWaitTime();
		}
	}

	private void fn_SetWaitTime() {
		OppTalkLastTime = Time.time;
		// Integer overload with an exclusive max, so 5 to 15 whole seconds.
		RandomWaitTime = UnityEngine.Random.Range(5,16);
	}
	public void fn_StartRandomAIAutoTalk() {
		isRoundStart = true;
		isShowed = false;
		OppTalkLastTime = Time.time;
		// Round text "1" gives a delay of 2 or 3 s; later rounds 4 to 7 s.
		if(MainManager.self.Text_DecRound.text == "1")
			AutoAIWaitTime = UnityEngine.Random.Range(2, 4);
		else
			AutoAIWaitTime = UnityEngine.Random.Range(4, 8);
	}
	public void fn_RandomAIAutoTalk_Wait() {
		// Runs only for robot opponents outside spaces 4 and 5, once per round after the delay,
		// and is skipped while it is this side's round but it is not the active player.
		if (playerScript.oppScript.AVATAR==null || playerScript.spaceType==4 ||  playerScript.spaceType==5 || 
		    !playerScript.oppScript.AVATAR.fn_isRobot() || isShowed || !isRoundStart || (Time.time - OppTalkLastTime < AutoAIWaitTime )
		    || (playerScript.AVATAR.isSelfRound && ! playerScript.ActivePlayer)) return;
		
		int ranRate = UnityEngine.Random.Range(0, 100);
		// First round: a 20% chance of phrase 1, and the roll is used up either way.
		if(MainManager.self.Text_DecRound.text == "1"){
			 if(ranRate < 20){
				fn_ShowTalk_Opp(1);
			}
			isShowed = true;
			return;
		}
		// Later rounds: a 5% chance; Random.Range(1, 4) gives 1 to 3 and 3 becomes 4, so phrase 1,
		// 2 or 4. While the end panel is open isShowed stays false and the roll is retried each
		// frame.
		if (!MainManager.self.EndPanel.activeSelf){
			isShowed = true;
			if(ranRate < 5){
					int temp = ranRate = UnityEngine.Random.Range(1, 4);
					if(temp == 3)
						temp = 4;
					fn_ShowTalk_Opp(temp);
			}
		}
	}


	public void Click_Applaud(int me_opp) {
		Debug.Log(GuZhangTime+ "  time:"+ Time.time);
		// 10-second cooldown; a refused press shows a wait message and does not restart the
		// cooldown.
		if(Time.time - GuZhangTime < 10){
			DnyamicInfoManager.self.fn_AddShowDnyInfo( Localization.Get("IDS_DNYINFO_WaitPleace"), 3);
			return;
		}else{
			GuZhangTime = Time.time;

			Avatar player = UI.inst.player();
			// 1 applauds playerA and 2 playerB; any other value starts the cooldown but sends
			// nothing.
			if (me_opp==1) {
				player.reqApplaudForPlayer(UI.inst.playerA().id);
			} else if(me_opp==2) {
				player.reqApplaudForPlayer(UI.inst.playerB().id);
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// A press with nothing selected, or on anything other than this portrait and its menu
		// buttons while the menu is open, retracts the menu; with nothing selected the hide runs
		// even when the menu is closed.
		if ( Input.GetMouseButtonDown(0) ){
			GameObject CurSelectObj = playerScript.EvtSys.currentSelectedGameObject;
			if( CurSelectObj == null || (CurSelectObj != this.gameObject && CurSelectObj &&
				!fn_IsInArray( CurSelectObj.GetComponent<RectTransform>() ) && CurSelectObj!=TalkExit.gameObject &&
				CurSelectObj!=GuZhang1.gameObject && CurSelectObj!=GuZhang2.gameObject && isTalkOn) )
				StartCoroutine(IE_HideTalks());
		}

		// Both opponent timers are polled every frame.
		fn_RandomAIAutoTalk_Wait();
		fn_CheckShowOppTalk_Wait();
	}
}
