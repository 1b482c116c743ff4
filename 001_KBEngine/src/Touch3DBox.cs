/*
 * Handles pointer input on a 3D treasure box shown through a RawImage and plays its opening
 * effects. A press records the start point. Dragging moves the box sideways and counts left and
 * right shakes. A release over this object opens the box at once, unless Finding's CurFindNum is
 * 0; in that case the third such release opens it in mode 2. Opening turns off picking, waits 0.1
 * s, checks money through Finding, requests the result and pulses the box scale.
 * Call_PlayAnimation plays the open animation forwards or backwards while driving bloom and a
 * light quad; fn_ResetAnimation restores the start state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Touch3DBox : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler 
{
	public MainSound SoundScript;
	public Finding FindScript;
	public Transform Box;
	public AudioClip Sound_OpenBox;
	public AudioClip Sound_Knock;
	private float ShakyRange = 0.05f;
	private float HighestLeft;
	private float HighestRight;
	private bool LeftOk;
	private bool RightOk;
	private int ShakyCount;
	private int KnockCount;
	private float BoxLimitPosX;
	private float HighestY;

	private float DownTime;
	private bool Box2Cancel;
	private bool Box3Cancel;

	void Awake ()
	{
		// OrgBoxPos is kept so that drags change only x and fn_ResetAnimation can put the box
		// back.
		OrgBoxPos = Box.GetChild (0).transform.localPosition;
		PS_Ray = Box.Find ("Body/PS_HolyRay").GetComponent<ParticleSystem> (); 	
		PlaneLightMat = Box.Find ("Body/Quad_Light").GetComponent<Renderer> ().material; 	
	}

	void Start () 
	{
		
	}
	public void fn_ShowRandomModel (int modelID)
	{
		// modelID is 1-based, so 1 shows child 0 after every other child is hidden.
		modelID--;
		Transform trans1 = Box.Find ("Body/ZheYe2/ZheYe");
		foreach(Transform child in trans1)
		{
			child.gameObject.SetActive (false);
		}
		trans1.GetChild (modelID).gameObject.SetActive (true);
	}

	void resetKnock ()
	{
		KnockCount = 0;
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		SoundScript.fn_PlayEffectSound (Sound_Knock, true);
		
		BoxLimitPosX = 0;
		Box2Cancel = false;
		Box3Cancel = false;
		
		// Both extremes start at the press x, so the first swing is measured from there.
		HighestLeft = eventData.position.x;
		HighestRight = eventData.position.x;
		ShakyCount = 0;
		LeftOk = false;
		RightOk = false;
	}

	IEnumerator IE_DelayOpen (int OpenMode)
	{
		fn_SetRawImagePickable (false);

		yield return new WaitForSeconds (0.1f);;

		fn_OpenBox (OpenMode);
	}
	void fn_KnockOpen2 ()
	{
		KnockCount++;
		// Only an exact count of 3 opens the box. resetKnock, called from fn_ResetAnimation, sets
		// the count back to 0.
		if(KnockCount == 3)
		{
			StartCoroutine (IE_DelayOpen (2));
			return;
		}
	}

	public void OnDrag (PointerEventData eventData)
	{
		// ShakyLimitX is 5% of the screen width, for example 54 px on a 1080-px-wide screen. It is
		// also the divisor for the box offset below.
		int ShakyLimitX = (int)(ShakyRange * Screen.width);
		float PosX = eventData.position.x;
		float PosY = eventData.position.y;

		if(PosY > HighestY)
		{
			HighestY = PosY;
		}
		// Box2Cancel is set by a drop of more than 5% of the screen height below the highest
		// point, or by a sideways move of more than 20% of the width from the press. Box3Cancel is
		// set by a move of more than 2% of the height.
		if((HighestY - PosY) / Screen.height > 0.05f || Mathf.Abs (PosX - eventData.pressPosition.x) / Screen.width > 0.2f)
		{
			Box2Cancel = true;
		}
		if(Vector2.Distance (eventData.position, eventData.pressPosition) / Screen.height > 0.02f)
		{
			Box3Cancel = true;
		}
		
		// The extremes widen as the pointer moves. Once a shake in one direction has counted, the
		// opposite extreme follows the pointer, so the next shake is measured from the turning
		// point.
		if(PosX < HighestLeft)
		{
			HighestLeft = PosX;
			if(LeftOk) HighestRight = PosX;
		}
		if(PosX > HighestRight)
		{
			HighestRight = PosX;
			if(RightOk) HighestLeft = PosX;
		}

		// The box follows only movement in a direction not yet counted. Its x is the summed delta
		// divided by ShakyLimitX, so a full shake width moves it one unit.
		if((eventData.delta.x < 0 && !LeftOk) || (eventData.delta.x > 0 && !RightOk))
		{
			BoxLimitPosX += eventData.delta.x;
			Box.GetChild (0).transform.localPosition = new Vector3 (BoxLimitPosX / ShakyLimitX, OrgBoxPos.y, OrgBoxPos.z);
		}
		
		// A left shake counts when the span reaches ShakyLimitX while moving left, and flips the
		// flags so the next shake must go right.
		if(HighestLeft - HighestRight <= -ShakyLimitX && eventData.delta.x < 0 && !LeftOk)
		{
			LeftOk = true;
			RightOk = false;
			ShakyCount++;
		}
		if(HighestRight - HighestLeft >= ShakyLimitX && eventData.delta.x > 0)
		{
			if(!RightOk)
			{
				LeftOk = false;
				RightOk = true;
				ShakyCount++;
			}
			HighestLeft = PosX;
		}
		// At seven shakes the count moves to 8 and both flags clear. Because the count is no
		// longer 7, this block runs only once per press.
		if(ShakyCount == 7)
		{
			ShakyCount += 1;
			LeftOk = false;
			RightOk = false;
		}

	}


	public void OnPointerUp (PointerEventData eventData)
	{
		
		// A release that ends off this object does nothing.
		if(eventData.pointerCurrentRaycast.gameObject != this.gameObject)
		{
			return;
		}
		if(Finding.self.CurFindNum == 0) 
		{
			fn_KnockOpen2 ();
			return;
		}
		StartCoroutine (IE_DelayOpen (0));
	}

	public void Click_Button_OpenBox ()
	{
		SoundScript.fn_PlayEffectSound (Sound_Knock, true);
		StartCoroutine (IE_DelayOpen (0));
	}
	void fn_OpenBox (int OpenMode)
	{
		if(!Finding.self.fn_CheckMoneyEnough ())
		{
			return;
		}
		FindScript.fn_reqFindResult (OpenMode);
		Debug.Log ("开箱模式：" + OpenMode);
		// Restarting by name stops any earlier pulse, so only one coroutine drives the scale.
		StopCoroutine ("IE_ZoomTrans");
		StartCoroutine ("IE_ZoomTrans", Box.GetChild (0));
	}

	IEnumerator IE_ZoomTrans (Transform trans)
	{
		trans.localScale = Vector3.one;
		float delay = 0;
		while (delay < 0.3f) 
		{
			delay += Time.deltaTime;
			// PingPong over 0.15 rises and falls within 0.3 s, so the scale peaks at 1 + 0.15 / 15
			// = 1.01.
			trans.localScale = Vector3.one * (1 + Mathf.PingPong (delay, 0.15f) / 15);
			yield return null;
		}
	}
	
	public Animation AnimBox;
	public PostEffectsBase BloomPEB;
	ParticleSystem PS_Ray;
	Material PlaneLightMat;
	Vector3 OrgBoxPos;


	public IEnumerator Call_PlayAnimation (float playSpeed, bool Front_Back = true)
	{
		AnimationState anim = AnimBox ["OpenBox"];
		BloomOptimized Bloom = BloomPEB.GetComponent<BloomOptimized> ();
		float posMulti = 1;
		if(Front_Back)
		{
			SoundScript.fn_PlayEffectSound (Sound_OpenBox, true);
			anim.speed = 0.15f * playSpeed;
		}
		else
		{
			// For the reverse play, the speed is negative and playback starts at 35/60 of the
			// clip. AnimPos divides by that same span, so the effects start near full and fall
			// toward 0.
			anim.speed = -0.1f * playSpeed;
			posMulti = 35f/60;
			anim.time = posMulti * anim.length;
		}
		AnimBox.Play ();
		PS_Ray.gameObject.SetActive (true);
		while (AnimBox.isPlaying) 
		{
			// Gives progress from 0 to 1 over the span being played.
			float AnimPos = anim.time / (anim.length * posMulti);
			Bloom.threshhold = Mathf.Lerp (0.8f, 0.3f, AnimPos);
			Bloom.intensity = Mathf.Lerp (0, 1, AnimPos);
			Bloom.blurSize = Mathf.Lerp (1f, 3f, AnimPos);
			PlaneLightMat.SetColor("_TintColor", new Color (1, 0.98f, 0.95f, AnimPos * 0.3f));
			yield return null;
		}
		PS_Ray.Stop ();
	}
	public void fn_PlayRayFX ()
	{
		PS_Ray.Stop ();
		PS_Ray.Play ();
	}
	
	public void fn_SetRawImagePickable (bool pick)
	{
		GetComponent<RawImage> ().raycastTarget = pick;
	}
	
	
	public void fn_ResetAnimation ()
	{
		resetKnock ();
		fn_SetRawImagePickable (true);
		AnimationState anim = AnimBox ["OpenBox"];
		BloomOptimized Bloom = BloomPEB.GetComponent<BloomOptimized> ();
		
		// Speed 0 together with Play and time 0 holds the animation on its first frame.
		anim.speed = 0;
		AnimBox.Play ();
		anim.time = 0;
		Bloom.threshhold = 0.9f;
		Bloom.intensity = 1;
		Bloom.blurSize = 1;
		Box.GetChild (0).transform.localPosition = OrgBoxPos;
	}

}
