/*
 * Lets the hero take the opponent's equipment as its own second equipment and later hand it back,
 * moving both the game state and a copied UI slot. fn_SkillOut plays the taking: it clears the
 * opponent's slot, runs fn_AddEquip to slide a copy of the opponent's slot to just above the
 * hero's own, and moves the value into playerEquip2. fn_SkillOut_More with skillID 2 reverses this
 * through fn_RemoveAddEquip. fn_SetRelogin rebuilds the copy in place without animation.
 * isEquip2InSelfBody and CopyOppEquip are shared by all of these, and the flag disables the skill
 * button while the equipment is held.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class I_LvBuWei : HeroClass.Skill_Base
{
	/// <summary>
	/// True from the moment the opponent's equipment is taken until it is returned or the objects
	/// are cleared.
	/// </summary>
	bool isEquip2InSelfBody = false;
	/// <summary>
	/// The copied slot shown above the hero's own equipment slot; it exists only while the
	/// equipment is held.
	/// </summary>
	RectTransform CopyOppEquip;

	public override bool fn_isButtonabel_Special()
	{
		return !isEquip2InSelfBody;
	}
	public override void fn_UseClickSkill()
	{
		SEND_SERVER();
	}


	/// <summary>
	/// Duplicates the opponent's slot, blanks the original, and slides the duplicate to the
	/// position from getEquip2Pos.
	/// </summary>
	IEnumerator fn_AddEquip()
	{
		Image OppEquipPic = playerScript.oppScript.Img_EquipPic;
		RectTransform OppEquipRect = OppEquipPic.transform.parent.GetComponent<RectTransform>();
		RectTransform SelfEquipRect = playerScript.Img_EquipPic.transform.parent.GetComponent<RectTransform>();
		CopyOppEquip = Instantiate(OppEquipRect) as RectTransform;
		OppEquipPic.sprite = playerScript.EmptySlotSprite;
		CopyOppEquip.SetParent(playerScript.Img_HeroPic.transform.parent);
		CopyOppEquip.localScale = Vector2.one;

		Vector3 OppEquipPos = OppEquipRect.position;
		Vector3 SelfEquipPos = getEquip2Pos(SelfEquipRect);

		// Delay counts from 1 down to 0 at 1.5 per second, so the move takes about 0.67 s; at 60
		// fps each frame removes 0.025, which gives 40 frames.
		float Delay = 1;
		while (Delay > 0)
		{
			Delay -= (Time.deltaTime * 1.5f);
			if (Delay < 0)
			{
				Delay = 0;
			}
			// Adds a sideways swing of -100 times the curve value on top of the straight lerp,
			// which uses 1 - Delay so the copy starts at the opponent's slot.
			float Dex = (playerScript.MainScript.AnimCurve.Evaluate(Delay)) * -100;
			CopyOppEquip.position = Vector3.Lerp(OppEquipPos, SelfEquipPos, 1 - Delay) + new Vector3(Dex, 0, 0);
			yield return 0;
		}

		// Puts the copy right after the hero's slot among its siblings so it draws above it.
		CopyOppEquip.SetSiblingIndex(SelfEquipRect.GetSiblingIndex() + 1);
	}

	Vector3 getEquip2Pos(Transform equipTrans)
	{
		// The 50-unit lift is scaled by the canvas scale factor; with scaleFactor 2 the copy sits
		// 100 world units higher.
		float scale = GameObject.Find("Canvas").GetComponent<CanvasScaler>().scaleFactor;
		return equipTrans.position + new Vector3(0, 50, 0) * scale;
	}

	IEnumerator fn_RemoveAddEquip()
	{
		if (CopyOppEquip)
		{
			playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
			Image OppEquipPic = playerScript.oppScript.Img_EquipPic;

			RectTransform OppEquipRect = OppEquipPic.GetComponent<RectTransform>();
			Vector3 OppEquipPos = OppEquipRect.position;
			Vector3 SelfEquipPos = CopyOppEquip.position;

			float Delay = 1;
			while (Delay > 0)
			{
				Delay -= (Time.deltaTime * 1.5f);
				if (Delay < 0)
				{
					Delay = 0;
				}
				float Dex = (playerScript.MainScript.AnimCurve.Evaluate(Delay)) * -100 * 1;
				// Lerps with Delay itself, so the copy moves from where it rests back toward the
				// opponent's slot.
				CopyOppEquip.position = Vector3.Lerp(OppEquipPos, SelfEquipPos, Delay) + new Vector3(Dex, 0, 0);
				yield return 0;
			}
			// Gives the opponent its icon back from the copy's first child before the copy is
			// destroyed.
			OppEquipPic.sprite = CopyOppEquip.GetChild(0).GetComponent<Image>().sprite;
			Destroy(CopyOppEquip.gameObject);
		}
	}

	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
		PlayerScript.PlayerEquip OppEquip = playerScript.oppScript.playerEquip;
		if (OppEquip != PlayerScript.PlayerEquip.无)
		{
			// idList[0] holds the opponent's BaoZhuHp and idList[1] the hero's own.
			int oppBaoZhuHp = (int)idList[0];
			int BaoZhuHp = (int)idList[1];
			
			// Checked before the swap so the later test reflects the hero's first equipment only.
			bool FirstIsPearls = false;
			if (playerScript.fn_isUseBauZhu(playerScript.playerEquip))
			{
				FirstIsPearls = true;
			}


			playerScript.oppScript.fn_RemoveEquipEffect(true, OppEquip);
			yield return StartCoroutine(fn_AddEquip());

			playerScript.playerEquip2 = OppEquip;
			playerScript.oppScript.playerEquip = PlayerScript.PlayerEquip.无;

			// The effect of the taken equipment is added unless both the first and the taken
			// equipment pass fn_isUseBauZhu.
			if (!FirstIsPearls || (FirstIsPearls && !playerScript.fn_isUseBauZhu(playerScript.playerEquip2)))
			{
				Debug.Log("  FirstIsPearls:" + FirstIsPearls + "  BaoZhuHp:" + BaoZhuHp + "  oppBaoZhuHp:" + oppBaoZhuHp);
				if (!FirstIsPearls && playerScript.fn_isUseBauZhu(playerScript.playerEquip2))
				{
					playerScript.AVATAR.BaoZhuHp = BaoZhuHp;
				}
				playerScript.fn_AddEquipEffect_Init(false, playerScript.playerEquip2);
			}

			isEquip2InSelfBody = true;

			// If the opponent's own second equipment passes fn_isUseBauZhu, its hp is reset from
			// the server value and its effect is reapplied.
			if (playerScript.oppScript.fn_isUseBauZhu(playerScript.oppScript.playerEquip2))
			{
				playerScript.oppScript.AVATAR.BaoZhuHp = oppBaoZhuHp;
				playerScript.oppScript.fn_AddEquipEffect_Init(false, playerScript.oppScript.playerEquip2);
			}

			playerScript.skl_CheckHeroWarning();
		}
	}

	public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		// Only skillID 2 returns the equipment, and only while it is held.
		if (skillID == 2 && isEquip2InSelfBody)
		{
			int oppBaoZhuHp = (int)idList[0];
			Debug.Log("skillID - oppBaoZhuHp:" + oppBaoZhuHp + "  idList.count:" + idList.Count);
				
			bool FirstIsPearls = playerScript.fn_isUseBauZhu(playerScript.playerEquip);


			yield return StartCoroutine(fn_RemoveAddEquip());
			

			PlayerScript.PlayerEquip OppEquip = playerScript.playerEquip2;
			playerScript.oppScript.playerEquip = OppEquip;
			playerScript.playerEquip2 = PlayerScript.PlayerEquip.无;
			
			if (playerScript.oppScript.fn_isUseBauZhu(OppEquip))
			{
				playerScript.oppScript.AVATAR.BaoZhuHp = oppBaoZhuHp;
			}
			playerScript.oppScript.fn_AddEquipEffect_Init(true, OppEquip);


			// The hero drops the returned equipment's effect under the same rule that added it in
			// fn_SkillOut.
			if (!FirstIsPearls || (FirstIsPearls && !playerScript.fn_isUseBauZhu(OppEquip)))
			{
				playerScript.fn_RemoveEquipEffect(false, OppEquip);
			}

			isEquip2InSelfBody = false;

			// Both hp syncs start together, but only the opponent's is waited on.
			StartCoroutine(playerScript.Wait_SyncHeroHp(oID));
			yield return StartCoroutine(playerScript.oppScript.Wait_SyncHeroHp(oID));
		}
	}




	public override void fn_ClearObjects()
	{
		if (CopyOppEquip)
		{
			Destroy(CopyOppEquip.gameObject);
		}
		isEquip2InSelfBody = false;
	}

	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{
		int IDequip2 = (int)idList[0];
		Debug.Log("重载吕不韦技能： equip2ID:" + IDequip2 + "  CopyOppEquip:" + CopyOppEquip + "  idList.count:" + idList.Count);
		// A value above 0 means the hero held a second equipment when the session was rebuilt; it
		// also picks EquipIcon[IDequip2 - 1], so ID 3 uses index 2.
		if (IDequip2 > 0)
		{
			PlayerScript.PlayerEquip OppEquip = (PlayerScript.PlayerEquip)IDequip2;

			bool FirstIsPearls = false;
			if (playerScript.fn_isUseBauZhu(playerScript.playerEquip))
			{
				FirstIsPearls = true;
			}

			playerScript.oppScript.fn_RemoveEquipEffect(true, OppEquip);


			RectTransform SelfEquipRect = playerScript.Img_EquipPic.transform.parent.GetComponent<RectTransform>();
			// The copy is cloned from the hero's own slot and placed directly at the
			// second-equipment position.
			CopyOppEquip = Instantiate(SelfEquipRect) as RectTransform;
			CopyOppEquip.GetChild(0).GetComponent<Image>().sprite = playerScript.MainScript.EquipIcon[IDequip2 - 1];
			CopyOppEquip.position = getEquip2Pos(SelfEquipRect);
			CopyOppEquip.SetParent(playerScript.Img_HeroPic.transform.parent);



			playerScript.playerEquip2 = OppEquip;

			if (!FirstIsPearls || (FirstIsPearls && !playerScript.fn_isUseBauZhu(playerScript.playerEquip2)))
			{
				if (!FirstIsPearls && playerScript.fn_isUseBauZhu(playerScript.playerEquip2))
				{
					playerScript.AVATAR.BaoZhuHp = playerScript.oppScript.AVATAR.BaoZhuHp_Max;
				}
				playerScript.fn_AddEquipEffect_Init(false, playerScript.playerEquip2);
			}

			isEquip2InSelfBody = true;

			if (playerScript.oppScript.fn_isUseBauZhu(playerScript.oppScript.playerEquip2))
			{
				playerScript.oppScript.AVATAR.BaoZhuHp = playerScript.AVATAR.BaoZhuHp_Max;
				playerScript.oppScript.fn_AddEquipEffect_Init(false, playerScript.oppScript.playerEquip2);
			}
		}
	}
}
