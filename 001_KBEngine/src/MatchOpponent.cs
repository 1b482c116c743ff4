/*
 * Drives the matchmaking wait screen. Click_StartMatch checks the current hero, sends
 * reqAddLadderMate and starts IE_WaitMatch, which shows Black_MatchOpp with a looping strip
 * animation until fn_SetMatchedOpp stores a nonzero opponent hero ID. OppHeroId is the shared
 * signal between these methods, and zero means the search is still running. Click_CancelMatch acts
 * only while it is zero and the panel is open, and isMatchOK stays false from the start of the
 * wait until the fade after a match.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;

public class MatchOpponent : MonoBehaviour
{
	public static MatchOpponent self;
	public GameObject Black_MatchOpp;
	public RawImage sprite;
	public float gap = 0.1f;
	private int fps = 40;
	private int Count;

	[Header("Macht")]
	public Button Btn_Fight;
	public Button Btn_Cancel;
	private int OppHeroId = 0;

	private int CurPos = -1;
	private bool isPlayer = false;
	private float MachtTime;
	private float DelayLimit = 2f;
	public bool isMatchOK = true;
	public void fn_Init()
	{
		self = this;
	}
	void Start ()
	{
		self = this;
		// Number of strip frames: with gap 0.1 this is 10, so each frame shows a band one tenth of
		// the texture high.
		Count = Mathf.CeilToInt (1f/gap);
	}

	public void fn_OpenMatchOpp()
	{
		Black_MatchOpp.SetActive (true);
		isPlayer = true;
		StartCoroutine (StartPlaySprite ());
	}

	public void fn_CloseMatchOpp()
	{
		isPlayer = false;
		Black_MatchOpp.SetActive (false);
	}
	IEnumerator StartPlaySprite()
	{
		CurPos = -1;
		while (isPlayer) {
			CurPos++;
			if (CurPos >= Count) {
				CurPos = 0;
			}
			// Each step moves the visible band to CurPos/Count and waits 1/fps seconds. For
			// example, frame 3 of 10 starts at 0.3, frames change every 0.025 s, and the loop ends
			// once isPlayer is cleared.
			sprite.uvRect = new Rect (0, (float)CurPos/(float)Count, 1, gap);
			yield return new WaitForSeconds(1f/fps);
		}
	}

	public void Click_StartMatch()
	{
		try 
		{
			if(UI.inst)
			{
				KBEngine.Avatar Ar = UI.inst.player ();
				MainSound.self.fn_PlayEffectSound (MainSound.self.Sound_Drum, true);
				if (MatchScript.self.fn_GetShowRulerState() == 1) {
					DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get("IDS_MATCH_RulerOnTip"), 3);
				}

				int BaseHp = int.Parse (JSonLoader.self.GetTableInfo (JSonLoader.self.BaseSetting, 1, "BaseHp").ToString ());
				// When stamina is zero and the current hero's HP is above BaseHp, a warning is
				// shown, but the match request still goes ahead.
				if (Ar.Stamina == 0 && Ar.fn_GetListInfo_Hero (Ar.CurHeroID_Base) ["HeroHp"] >BaseHp) {
					DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get("IDS_DNYINFO_EnterDecHP"), 3);
				}


				if (Ar.CurHeroID_Base > 0) {
					OppHeroId = 0;
					Ar.reqAddLadderMate ();
					// The coroutine is started by name so that Click_CancelMatch can stop it with
					// StopCoroutine("IE_WaitMatch").
					StartCoroutine ("IE_WaitMatch");
				} else {
					DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get("IDS_DNYINFO_MustSetHero"), 3);
				}

			
			}
		} 
		catch (Exception e) 
		{
			UI.inst.AddTestText_Error (e);
		}

	}



	IEnumerator IE_WaitMatch()
	{

		fn_OpenMatchOpp ();
		fn_DissableCancelButton ();
		MachtTime = 0;
		isMatchOK = false;
		Debug.Log("OppHeroId:"+OppHeroId+"  isReloginSetting:");
		while (OppHeroId == 0) 
		{
            MachtTime += Time.deltaTime;
			if (UI.inst.isReloginSetting) 
			{
				UI.inst.isBeforeVS_Disconnected = true;
			}
			// The cancel button unlocks only after DelayLimit seconds of waiting, and not at all
			// once a disconnect before the fight has been flagged.
			if (MachtTime > DelayLimit&&!UI.inst.isBeforeVS_Disconnected) 
			{
				Btn_Cancel.interactable = true;
			}
			yield return null;
		}
		fn_DissableCancelButton ();
		MainSound.self.fn_PlayEffectSound (MainSound.self.Sound_Drum3, true);
		Debug.Log("找到敌方主将："+Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList,OppHeroId,"heroName").ToString())+"  Time:"+Time.time);
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (UI_ShowMode.self.fn_FullScreenBlack (1f));
		isMatchOK = true;

	}
	public void fn_SetMatchedOpp(int oppHeroId)
	{
		Debug.Log("SetMatchedOpp:"+oppHeroId);
		OppHeroId = oppHeroId;
		MatchScript.self.fn_RankFollowing (false);
	}

	public void fn_DissableCancelButton()
	{
		Btn_Cancel.interactable = false;
	}


	public void Click_CancelMatch()
	{
		
		if (UI.inst) {
            if (OppHeroId == 0 && Black_MatchOpp.activeSelf)
            {
                UI.inst.player().reqCancelLadderMate();
                StopCoroutine ("IE_WaitMatch");
                fn_CloseMatchOpp();
            }
		}
	}


}
