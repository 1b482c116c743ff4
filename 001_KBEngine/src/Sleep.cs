/*
 * Shows a countdown on a sleep button, based on time elapsed since the player's
 * lastTakeResetTimestamp, and asks the server for a reset. Awake reads SleepTime from the base
 * settings table and SleepMaxNum from the player. Shell_StartShowSleep restarts IE_ShowSleepTime2,
 * which updates every 0.2 s while the home panel is active. It shows how many sleeps are stored,
 * fills the time bar through the current period and enables the button once one full period has
 * passed. IE_EnterSleep fades to black, shows an advert for two seconds, fades back and restarts
 * the home music.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Sleep : MonoBehaviour 
{
	public static Sleep self;

	public CanvasGroup BlackFade;
	public MainSound SoundScript;
	public GameObject Text_Sleep;
	public GameObject ADV;
	public Button Button_Sleep;
	Image TimeBar;
	Text Text_CountDown;
	private int SleepTime = 60;
	public int SleepMaxNum;

	private void Awake ()
	{
		self = this;

		SleepTime = int.Parse (JSonLoader.self.GetTableInfo (JSonLoader.self.BaseSetting, 1, "SleepTime").ToString ());
		TimeBar = Button_Sleep.transform.Find ("TimeBar").GetComponent<Image> ();
		Text_CountDown = Button_Sleep.transform.Find ("Text_CountDown").GetComponent<Text> ();
		fn_SetSleepMaxNum ();
	}

	void Start () 
	{

	}
	public void fn_SetSleepMaxNum ()
	{
		// Without a player entity, SleepMaxNum keeps its previous value.
		if(UI.inst.player () == null) 
		{
			return;
		}
		SleepMaxNum = UI.inst.player ().GetSleepMax ();
	}
	public void Shell_StartShowSleep (float delay = 0f)
	{
		// The coroutine is stopped by name first so that only one countdown loop runs. The string
		// form of StartCoroutine is what lets StopCoroutine(string) find it.
		StopCoroutine ("IE_ShowSleepTime2");
		StartCoroutine ("IE_ShowSleepTime2", delay);
	}
	IEnumerator IE_ShowSleepTime ()
	{
		float scd = fn_GetModTime ();
		Button_Sleep.interactable = false;
		Debug.Log ("ShowSleepTime:" + LocalTime.GetLongTime() + "  " + GetResetTime () + "  " + scd);
		Text_CountDown.text = (SleepTime - scd).ToString ();
		Text_CountDown.gameObject.SetActive (true);
		while(UI_ShowMode.self.D_Home.activeSelf && scd < SleepTime)
		{
			scd = fn_GetModTime ();
			// Lerp maps progress 0 to 1 onto a fill of 0.112 to 0.888.
			TimeBar.fillAmount = Mathf.Lerp (0.112f, 0.888f, scd / SleepTime); 
			Text_CountDown.text = Mathf.CeilToInt (SleepTime - scd).ToString ();
			yield return new WaitForSeconds (0.2f);
		}
		Text_CountDown.text = (SleepTime - fn_GetModTime ()).ToString ();
		Text_CountDown.gameObject.SetActive (false);
		TimeBar.fillAmount = 0.888f;
		Button_Sleep.interactable = true;
	}
	IEnumerator IE_ShowSleepTime2 (float delay)
	{
		yield return new WaitForSeconds (delay);
		float scd = fn_GetModTime ();
		uint resettime = GetResetTime ();
		Debug.Log ("ShowSleepTime:" + LocalTime.GetLongTime() + "  ResetTime:" + resettime + "  scd:" + scd + "  SleepTime:" + SleepTime + "  SleepMaxNum:" + SleepMaxNum);
		Text_CountDown.gameObject.SetActive (true);
		// Loops until every sleep is stored. With SleepTime 60 and SleepMaxNum 3, it runs until
		// scd reaches 180.
		while (UI_ShowMode.self.D_Home.activeSelf && scd < SleepTime * SleepMaxNum)
		{
			scd = fn_GetModTime ();
			Button_Sleep.interactable = scd >= SleepTime;
			// Fills for the current period only. At scd 75 with SleepTime 60, 15 / 60 = 0.25 gives
			// a fill of 0.112 + 0.25 × 0.776 ≈ 0.306.
			TimeBar.fillAmount = Mathf.Lerp (0.112f, 0.888f, (scd % SleepTime) / SleepTime);
			Text_CountDown.text = GetSleepNum (scd).ToString ();
			yield return new WaitForSeconds (0.2f);
		}
		Text_CountDown.text = GetSleepNum (fn_GetModTime ()).ToString ();
		Button_Sleep.interactable = GetSleepNum (fn_GetModTime ()) > 0;
		TimeBar.fillAmount = 0.888f;
	}
	public int GetSleepNum (float scd)
	{
		// At scd 130 with SleepTime 60, 2.17 is clamped to SleepMaxNum and truncated to 2.
		return (int)Mathf.Clamp (scd / SleepTime, 0, SleepMaxNum);
	}
	public float fn_GetModTime ()
	{
		// The elapsed time since lastTakeResetTimestamp is divided by 60, and SleepTime is counted
		// in these same units.
		return (LocalTime.GetLongTime () - (uint)UI.inst.player ().getDefinedProperty ("lastTakeResetTimestamp")) / 60;
	}
	uint GetResetTime ()
	{
		return (uint)UI.inst.player ().getDefinedProperty ("lastTakeResetTimestamp") / 60u;
	}

	public void Click_EnterSleep ()
	{
		UI.inst.player ().reqTakeReset ();
	}

	IEnumerator IE_EnterSleep ()
	{
		Text_Sleep.SetActive (true);

		BlackFade.gameObject.SetActive (true);
		BlackFade.alpha = 0;
		float delay = 0;

		StartCoroutine (SoundScript.IE_FadeBGM_Off (0.6f));

		while(delay < 1)
		{
			// Fades in over about one second, with alpha clamped so it never passes 1.
			delay = Mathf.Clamp01 (delay + Time.deltaTime);
			BlackFade.alpha = delay;
			yield return null;
		}
		ADV.SetActive (true);
		yield return new WaitForSeconds (2);
		ADV.SetActive (false);
		Text_Sleep.SetActive (false);
		while(delay > 0)
		{
			// Scaling the step by 0.666 makes the fade-out last about 1.5 seconds.
			delay = Mathf.Clamp01 (delay - Time.deltaTime * 0.666f);
			BlackFade.alpha = delay;
			yield return null;
		}
		BlackFade.gameObject.SetActive (false);
		SoundScript.fn_Play_BGM (SoundScript.BG_Home, true);
	}

}
