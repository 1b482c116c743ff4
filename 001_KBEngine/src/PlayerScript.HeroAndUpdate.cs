/*
 * Moves the player's hero, applies and animates damage to it, and handles per-frame battle input
 * and block highlighting for this part of PlayerScript. Update reads mouse and touch every frame.
 * For the active player it passes each press, drag and release through one of three modes:
 * standard drag, call-for-help placement or skill mode. The fields PickBlock_1, PickBlock_2 and
 * MouseDown carry state between frames: a press sets them, each dragged frame refreshes them and a
 * release uses them up. Short coroutines animate the hero, its portrait and the light wall with
 * Time.deltaTime. The highlight helpers reset blocks to NORMAL and then raise chosen blocks to
 * HIGHLIGHT or SELFSELECT.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using KBEngine;

public partial class PlayerScript : MonoBehaviour
{
	/// <summary>
	/// Board columns HeroPos1 and HeroPos2 change before the slide starts, so board state runs
	/// ahead of the visual. For "Player2" only the world offset is negated: with dir = 1, both
	/// columns go up by 1 while the hero slides -1 along world x.
	/// </summary>
	public IEnumerator fn_MoveHero(int oID, int dir, bool isSkill = false)
	{
		if (!isSkill)
		{
			if (skl_GetAddAP_XC_Hero() > 0)
			{
				MainScript.fn_PlayGlobalSound(MainScript.Sound_SkillWeaken);
			}
		}
            
		MainScript.fn_PlaySound(MainScript.Sound_WoodShaky);
		fn_ClearQuarters();
		HeroPos1 += dir;
		HeroPos2 += dir;

		if (Player.name == "Player2")
		{
			dir *= -1;
		}

		print("移动主将：" + Player.name + "  方向：" + dir);

		// Only for a non-local avatar making a normal move: a hand animation runs from half a unit
		// beside the hero toward the destination, and the hero waits out the hand zoom time before
		// moving.
		if (AVATAR.isPlayer() == false && !isSkill)
		{
			var TargetWorldPos = HeroTrans.position + new Vector3(dir > 0 ? 0.5f : -0.5f, 0, 0);
			StartCoroutine(MainScript.IE_HandMotion(TargetWorldPos, TargetWorldPos + new Vector3(dir, 0, 0)));
			yield return StartCoroutine(MainScript.Wait_HandZoomTime());
		}

		var DestPos = HeroTrans.position + new Vector3(dir, 0, 0);
		// The exact equality check still ends the loop, because MoveTowards lands on the target
		// once the remaining distance is no more than one step (5 units per second). The call-help
		// button and warning mark follow the hero every frame.
		while (HeroTrans.position != DestPos)
		{
			HeroTrans.position = Vector3.MoveTowards(HeroTrans.position, DestPos, Time.deltaTime * 5);
			fn_CallHelpBtn_Follow();
			fn_TanHao_Follow();
			yield return null;
		}
		skl_CheckHeroWarning();
	}

	//主将召唤援军技能按钮设置
	private void fn_SetCallHelpButton_Init()
	{
		// When calling is active, a positive value for ability type 5 on the current hero selects
		// the positional button instead of the plain one. The cancel button always starts hidden.
		var isActiveCall = fn_GetActiveCall();
		print("fn_SetCallHelpButton_Init  isActiveCall:" + isActiveCall);
		if (isActiveCall)
		{
			var isPosCloumbRange = (AVATAR.GetHeroInfoDict(AVATAR.CurHeroID_Base)[AVATAR.GetAbilityName_ByType(5)]) > 0;

			Button_CallForHel_Parent.SetActive(true);
			Button_CallForHel_Parent.transform.Find("Button_CallForHelp").gameObject.SetActive(!isPosCloumbRange);				//召唤援军
			Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Pos").gameObject.SetActive(isPosCloumbRange);			//召唤支援Pos
			Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Cancel").gameObject.SetActive(false);							//取消
		}
		else
		{
			Button_CallForHel_Parent.SetActive(false);
		}
	}

	//仅仅显示幽灵CallHelpBtn按钮的跟随
	private void fn_CallHelpBtn_Follow()
	{
		if (fn_isPlayer1() && Button_CallForHel_Parent != null)
		{
			// Only player 1's button follows the hero. The hero's screen position is converted by
			// UI.inst.fn_GetRealPos and then offset by (360, 545) before it is used as the anchor.
			var heroButtonPos = (Vector2)mainCamera.WorldToScreenPoint(HeroTrans.position);
			Button_CallForHel_Parent.GetComponent<RectTransform>().anchoredPosition = UI.inst.fn_GetRealPos(heroButtonPos, true) - new Vector2(360, 545);
		}
	}

	public void fn_SetHeroBlockColor(BlockScript.DisplayState State)
	{
		// The hero stands on row 6 and covers the two columns HeroPos1 and HeroPos2.
		Blocks[HeroPos1, 6].fn_ChangeDisplayState(State);
		Blocks[HeroPos2, 6].fn_ChangeDisplayState(State);
	}

	public void fn_ShowQuartersSide()
	{
		// Highlights the column just outside each side of the hero, kept within columns 0 to 5.
		// With HeroPos1 = 0 and HeroPos2 = 1, only column 2 lights up.
		if (HeroPos1 > 0)
		{
			Blocks[HeroPos1 - 1, 6].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
		}
		if (HeroPos2 < 5)
		{
			Blocks[HeroPos2 + 1, 6].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
		}
	}

	/// <summary>
	/// Only predicts a kill and does not apply damage. Returns false when the hero is already at 0
	/// HP or below. On a predicted kill it slows time and starts the line wave at the hero.
	/// </summary>
	public bool fn_KillHeroSelf_SlowTime(int HeroDamage)
	{
		bool BoolResult=false;
		if (HitPoint > 0)
		{
			BoolResult = fn_TestKillHero(HeroDamage);
			print("KillHero1:" + BoolResult);
			if (BoolResult)
			{
				fn_OnSlowTime(true);
				MainScript.shell_StartLineWave(HeroTrans);
			}
		}
		return BoolResult;
	}

	public void fn_OnSlowTime(bool OnOff)
	{
		// A timeScale of 0.1 makes every deltaTime-driven coroutine here run ten times slower;
		// passing false restores normal speed.
		Time.timeScale = OnOff ? 0.1f : 1;

	}

	public bool fn_TestKillHero(int Damage)
	{
		// Damage equal to the remaining HP counts as a kill: HitPoint 5 with Damage 5 gives true.
		return HitPoint - Damage <= 0;
	}

	public void fn_SoldierAttackHero(int Damage, bool FrontAttack)
	{
		// Damage is applied first; only a front attack also knocks the hero back.
		fn_GeneralHeroDamage(Damage, FrontAttack);

		if (FrontAttack)
		{
			StartCoroutine(IE_HeroBeatBack());
		}
	}

	void fn_SmokeShow()
	{
		// Turns the dirt effect to a random yaw from 0 to 180, then calls Stop before Play so the
		// burst restarts even if it is still playing.
		var trans = HeroTrans.Find("PS_Dirt");
		trans.Rotate(0,UnityEngine.Random.Range(0, 180),0);

		var ps = trans.GetComponent<ParticleSystem>();
		ps.Stop();
		ps.Play();
	}

	public IEnumerator IE_HeroBeatBack()
	{
		print("IE_HeroBeatBack");
		fn_SmokeShow();
		// The sign of the starting z sets the push direction at 1.5 units per second. Delay is
		// clamped to 0.08 s, so the hero ends exactly 0.12 units from StartZ. IE_ResetOppPos moves
		// it back.
		var StartZ = HeroTrans.position.z;
		float MultiAmount = StartZ > 0 ? 1.5f : -1.5f;
		var Delay = 0.0f;
		float ShowTime = 0.08f;
		while (Delay < ShowTime)
		{
			Delay += Time.deltaTime;
			if (Delay > ShowTime)
			{
				Delay = ShowTime;
			}
			HeroTrans.position = new Vector3(HeroTrans.position.x, HeroTrans.position.y, StartZ + MultiAmount * Delay);
			yield return null;
		}
	}

	public IEnumerator IE_ResetOppPos()
	{
		// Moves z back to HeroInitZ at 2 units per second; the exact comparison ends because
		// MoveTowards clamps at the target.
		while (HeroTrans.position.z != HeroInitZ)
		{
			HeroTrans.position = new Vector3(HeroTrans.position.x, HeroTrans.position.y, Mathf.MoveTowards(HeroTrans.position.z, HeroInitZ, Time.deltaTime * 2));
			yield return null;
		}
	}

	private IEnumerator IE_ShowPearlDef()
	{
		float delay = 0;
		float ShowTime = 0.2f;
		while (delay < ShowTime)
		{
			delay += Time.deltaTime;
			delay = Mathf.Clamp(delay, 0, ShowTime);
			// multi traces a triangle: 0 at the start, 1 at 0.1 s and 0 again at 0.2 s, so the
			// wall dips 0.5 units and comes back to WallBasePos.
			var multi = 1 - Mathf.Abs((delay / ShowTime) * 2 - 1);
			PS_LightWall.transform.position = WallBasePos + new Vector3(0, multi * -0.5f, 0);
			yield return null;
		}
	}

	public void fn_GeneralHeroDamage(int Damage, bool isFrontAttack)
	{
		// HP is reduced before logging, so the logged HitPoint is already the value after damage.
		fn_UpdatePlayerHP(-Damage);
		print("--伤害主将--  血量：" + HitPoint + "  伤害：" + Damage + "  击杀：" + ((HitPoint - Damage) <= 0) + "  剩余HitPoint:" + HitPoint);

		var HeroPos = fn_GetObjectViewCoord(HeroTrans);
		var PowerPos = fn_GetRectViewCoord(BT_Power);
		// In skill power mode the hero gains twice the damage as power; 3 damage adds 6. The gain
		// is shown travelling from the hero to the power button.
		if (isSkillPowerMode)
		{
			fn_UpdatePower(Localization.Get("IDS_BATTLE_PowerDamage"), Damage * 2, true, HeroPos, PowerPos);
		}

		// Zero damage skips the portrait flash.
		if (Damage != 0)
		{
			fn_DamageHeroShow();
		}

		// Shake feedback fires on a front attack or once HP has reached zero or below.
		if (isFrontAttack || HitPoint <= 0)
		{
			StartCoroutine(fn_VibrateFX());
		}
	}


	/// <summary>
	/// The phone vibrates only when the setting is on. After one frame the camera shakes, but only
	/// while the wave plane is inactive.
	/// </summary>
	IEnumerator fn_VibrateFX()
	{
		//震动
		if (MainScript.isUseAttackShake)
		{
			Handheld.Vibrate();
		}

		yield return null;

		//给主相机增加进出屏幕震动
		if (MainScript.WavePlane.gameObject.activeSelf == false)
		{
			Camera.main.GetComponent<ShakeCamera>().shakeCamera(oppScript.AttackHeroOderID);
		}

	}


	private void fn_DamageHeroShow()
	{
		// Stopping the named coroutine before starting it again keeps only one flash running.
		// Because curHeroDamageColorValue is a field, a restarted flash carries on from the
		// current blend instead of jumping back to white.
		StopCoroutine("IE_DamageHeroShow");
		StartCoroutine("IE_DamageHeroShow");
	}

	IEnumerator IE_DamageHeroShow()
	{
		Color lastColor = new Color(1, 0.3f, 0.2f, 1);
		float x = 0;
		float y = Img_HeroPic.rectTransform.anchoredPosition.y;
		float rz = 0;
		// The flash rises at 20 per second (about 0.05 s to full), holds for 0.05 s, then fades at
		// 10 per second (about 0.1 s). Lerp clamps t, so overshooting past 1 or 0 still gives the
		// end colours. At its peak the portrait is shifted 5 units in x and tilted -1 degree.
		while (curHeroDamageColorValue < 1)
		{
			curHeroDamageColorValue += Time.deltaTime * 20;
			Img_HeroPic.color = Color.Lerp(Color.white, lastColor, curHeroDamageColorValue);
			Img_HeroPic.rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(x, 5, curHeroDamageColorValue), y);
			Img_HeroPic.rectTransform.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(rz, -1, curHeroDamageColorValue));
			yield return null;
		}
		yield return new WaitForSeconds(0.05f);
		while (curHeroDamageColorValue > 0)
		{
			curHeroDamageColorValue -= Time.deltaTime * 10;
			Img_HeroPic.color = Color.Lerp(Color.white, lastColor, curHeroDamageColorValue);
			Img_HeroPic.rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(x, 5, curHeroDamageColorValue), y);
			Img_HeroPic.rectTransform.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(rz, -1, curHeroDamageColorValue));
			yield return null;
		}
	}

	void fn_DragArrow_Scale()
	{
		// Draws the drag arrow from the first picked block's screen position to the pointer.
		fn_DragArrow(Camera.main.WorldToScreenPoint(PickBlock_1.position), Input.mousePosition);
	}


	#region//Update
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.D)&& !fn_isPlayer1())
		{
			fn_AddShowDny_GuZhang("aaa");
		}

		// Player 1 re-picks PickBlock_1 on every single-touch left press, before the active-player
		// handling below reads it.
		if (fn_isPlayer1())
		{
			//放土兵
			if (Input.GetMouseButtonDown(0) && Input.touchCount <= 1)
			{
				PickBlock_1 = RayPick();
			}
		}

		// While this player is active, the keypad, Space and several letter and digit keys send
		// debug requests to the avatar.
		if (ActivePlayer)
		{
			if (Input.GetKeyDown(KeyCode.Keypad0))
			{
				AVATAR.reqDebugAISimulation(0);
			}
			if (Input.GetKeyDown(KeyCode.Keypad1))
			{
				AVATAR.reqDebugAISimulation(1);
			}
			if (Input.GetKeyDown(KeyCode.Keypad2))
			{
				AVATAR.reqDebugAISimulation(2);
			}
			if (Input.GetKeyDown(KeyCode.Keypad3))
			{
				AVATAR.reqDebugAISimulation(3);
			}

			if (Input.GetKeyDown(KeyCode.Keypad4))
			{
				AVATAR.reqDebugAISimulation(4);
			}
			if (Input.GetKeyDown(KeyCode.Keypad5))
			{
				AVATAR.reqDebugAISimulation(5);
			}
			if (Input.GetKeyDown(KeyCode.Keypad6))
			{
				AVATAR.reqDebugAISimulation(6);
			}
			if (Input.GetKeyDown(KeyCode.Keypad7))
			{
				AVATAR.reqDebugAISimulation(7);
			}
			if (Input.GetKeyDown(KeyCode.Space))
			{
				AVATAR.reqDebugResetBarrack();
			}

			if (Input.GetKeyDown(KeyCode.P))
			{
				Debug.Log("作弊气力20");
				AVATAR.reqDebugHeroPowerAdd();
			}
			if (Input.GetKeyDown(KeyCode.A))
			{
				AVATAR.reqDebugResetActionPoint();
			}

			if (Input.GetKeyDown(KeyCode.BackQuote))
			{
				AVATAR.reqDebugAlignment("TempCreateArray0");
			}

			if (Input.GetKeyDown(KeyCode.Alpha1))
			{
				AVATAR.reqDebugAlignment("TempCreateArray");
			}
			if (Input.GetKeyDown(KeyCode.Alpha2))
			{
				AVATAR.reqDebugAlignment("TempCreateArray2");
			}

			if (Input.GetKeyDown(KeyCode.Alpha3))
			{
				AVATAR.reqDebugAlignment("TempCreateArray3");
			}

			if (Input.GetKeyDown(KeyCode.Alpha4))
			{
				AVATAR.reqDebugAlignment("TempCreateArray4");
			}

			if (Input.GetKeyDown(KeyCode.Alpha5))
			{
				AVATAR.reqDebugAlignment("TempCreateArray5");
			}

			if (Input.GetKeyDown(KeyCode.Alpha6))
			{
				AVATAR.reqDebugAlignment("TempCreateArray6");
			}

			if (Input.GetKeyDown(KeyCode.Alpha7))
			{
				AVATAR.reqDebugAlignment("TempCreateArray7");
			}


			if (Input.GetKeyDown(KeyCode.Alpha8))
			{
				AVATAR.reqDebugAlignment("TempCreateArray5Err");
			}
			if (Input.GetKeyDown(KeyCode.Alpha9))
			{
				AVATAR.reqDebugAlignment("TempCreateArray_CrossBug");
			}
			if (Input.GetKeyDown(KeyCode.Q))
			{
				Debug.Log("快捷键Q");
				AVATAR.reqDebugAlignment("TempCreateArray3x3");
			}
			if (Input.GetKeyDown(KeyCode.W))
			{
				AVATAR.reqDebugAlignment("TempCreateArray3x3H");
			}

			if (Input.GetKeyDown(KeyCode.E))
			{
				AVATAR.reqDebugAlignment("TempCreateArray_An1");
			}

			if (Input.GetKeyDown(KeyCode.R))
			{
				AVATAR.reqDebugAlignment("TempCreateArray_An2");
			}

			if (Input.GetKeyDown(KeyCode.T))
			{
				AVATAR.reqDebugAlignment("TempCreateArray_An4");
			}

			if (Input.GetKeyDown(KeyCode.Y))
			{
				AVATAR.reqDebugAlignment("TempCreateArray_An4B");
			}

			if (Input.GetKeyDown(KeyCode.Z))
			{
				AVATAR.reqDebugAlignment("TempCreateArray_TeamZ");
			}

			if (Input.GetKeyDown(KeyCode.X))
			{
				AVATAR.reqDebugAlignment("TempCreateArray_TeamZ2");
			}

			if (Input.GetKeyDown(KeyCode.C))
			{
				AVATAR.reqDebugAlignment("TempCreateArrayCT");
			}

			if (Input.GetKeyDown(KeyCode.G))
			{
				AVATAR.reqDebugAlignmentNow();
			}

			#region//按下鼠标
			// A press is ignored when the 2D UI raycast hits something. Standard mode hands off to
			// fn_StandardDown, and call-help mode simply starts a drag. Skill mode starts a drag
			// only on a pickable block, but always passes the pick to SkillScript.
			if (Input.GetMouseButtonDown(0) && Input.touchCount <= 1)
			{
				try
				{

					var pickBlock = PickBlock_1 ? PickBlock_1.GetComponent<BlockScript>() : null;
					//检测UI阻挡
					if (RayPick2D() == null)
					{
						if (isSkillMode == false)
						{
							if (isCallHelpPosMode == false)
							{
								fn_StandardDown();
							}
							else
							{
								MouseDown = true;
							}
						}
						else
						{
							if (fn_IsBlockPickable(pickBlock))
							{
								MouseDown = true;
							}
							SkillScript.fn_SetPick1(PickBlock_1);
							SkillScript.fn_SkillMode_PickDown();
						}
						//指引按下后 消失
						if (MouseDown && spaceType == 4)
						{
							TutorialBattle.self.fn_StopHandTips();
						}
					}

				}
				catch (Exception ex)
				{
					UI.inst.AddTestText_Error(ex);
				}
			}
			#endregion

			#region//放松鼠标
			// A release acts only if a press was accepted. The arrow, pick frame and MouseDown are
			// cleared first. With no block under the pointer, all highlights are cleared, the
			// skill or block display is reset, and the method returns.
			if (Input.GetMouseButtonUp(0) && Input.touchCount <= 1)
			{
				try
				{
					if (MouseDown)
					{

						fn_DragArrowShow(false, new Vector3());
						MouseDown = false;

						fn_SetPickFrameShow(0, null);

						if (PickBlock_2 == null)
						{
							fn_ClearAllShow();
							if (isSkillMode)
							{
								SkillScript.fn_SkillMode_Reset();
							}
							else
							{
								fn_ResetBlockShow();
							}
							return;
						}

						var pickBlock_2 = PickBlock_2.GetComponent<BlockScript>();

						if (isSkillMode == false)
						{

							if (isCallHelpPosMode == false)
							{
								//释放拖拽点
								StopCoroutine("fn_StandardUp");
								// Restarting fn_StandardUp by name keeps one instance running.
								StartCoroutine("fn_StandardUp");
							}
							//释放拖拽召唤援军位置点
							else
							{
								// A call-help release summons help into the released block's
								// column, but only if that block is pickable.
								if (fn_IsBlockPickable(pickBlock_2))
								{
									Click_CallForHelp(pickBlock_2.Coord_X);
								}
							}
						}
						else
						{
							// On tutorial step 4, a skill release must land on a pickable block in
							// the tutorial's area2, in the column of slfBlocks[pos2]. Otherwise
							// the method returns without checking the skill.
							if (RayPick2D() == null || playerHero == PlayerHero.魏冉)
							{
								//指引模式下限制自己点击位置
								if (spaceType == 4)
								{
									var CoordX = slfBlocks[TutorialBattle.self.pos2].Coord_X;

									//检测点击位置
									if (!(fn_IsBlockPickable(pickBlock_2) &&
										pickBlock_2.AreaID == TutorialBattle.self.area2 &&
										pickBlock_2.Coord_X == CoordX))
									{
										return;
									}
									//检测通过后 ，跳广播
									TutorialBattle.self.fn_StartHandTips();
								}
								SkillScript.fn_isSkillUseable();
							}
						}
					}
				}
				catch (Exception ex)
				{
					UI.inst.AddTestText_Error(ex);
				}
			}
			#endregion

			#region//按下后移动
			// Each dragged frame raycasts again. Standard drag updates PickBlock_2 only when a
			// first block exists. Call-help redraws only when the pointer reaches a different
			// non-null block. Skill drag forwards every frame and draws the arrow only when
			// pickOne_DragTow is 2.
			if (MouseDown)
			{
				Transform pickTrans = RayPick();
				if (isSkillMode == false)
				{
					if (isCallHelpPosMode == false)
					{
						if (PickBlock_1)
						{
							PickBlock_2 = pickTrans;
							fn_StandardDrag();
						}
						fn_DragArrow_Scale();
					}
					//召唤援军时 的可行位置提示
					else
					{
						//如果Pos2不同的时候  再检测  
						if (pickTrans != null && PickBlock_2 != pickTrans)
						{
							PickBlock_2 = pickTrans;
							fn_CallHelpPickShow(pickTrans);
						}
					}
				}

				//移动鼠标进行技能判定
				else
				{
					PickBlock_2 = pickTrans;
					SkillScript.fn_SetPick2(PickBlock_2);
					SkillScript.fn_SkillMode_Drag();
					if (pickOne_DragTow == 2)
					{
						fn_DragArrow_Scale();
					}
				}
			}
			else
			{
				// With no drag in progress, the attack arrow is hidden unless isHidding is set.
				if (isHidding == false && AttackArrow.activeSelf == true)
				{
					AttackArrow.SetActive(false);
				}
			}
			#endregion

		}

		#region//点击详情按钮
		if (fn_isPlayer1())
		{
			//鼠标左键按下
			if (Input.GetMouseButtonDown(0) && Input.touchCount <= 1)
			{
				//检测召唤士兵详情面板的按钮点击
				if (PickInSoldierInfoOut())
				{
					InfoShow_Soldier.gameObject.SetActive(false);
					//没有拖拽区域
					if (PickBlock_1 && isSkillMode == false)
					{
						DoubleClickCount += 1;

						if (InClickTimeRange())
						{
							//二次连击
							if (DoubleClickCount == 2)
							{
								DoubleClickCount = 0;
								var TempBlockScript = PickBlock_1.GetComponent<BlockScript>();
								if (TempBlockScript && TempBlockScript.soldierScript)
								{
									fn_OpenSoldierInfo(TempBlockScript.soldierScript.OrgSoldierType);
								}
							}
						}
						else
						{
							if (DoubleClickCount == 2)
							{
								DoubleClickCount = 1;
							}
						}
					}

				}

				// Every player-1 left press stamps the time, including ignored ones, so the window
				// is always measured from the last press.
				ClickTolerance_Time = Time.time;
			}
		}
		#endregion
	}
	#endregion

	//远点指引  区域时间判定
	private bool InClickTimeRange()
	{
		//如果距离上次点击时间小于0.3f
		if (Time.time - ClickTolerance_Time < 0.3f)
		{
			return true;
		}
		//距离上次操过0.3f
		else
		{
			return false;
		}
	}

	//士兵详情面板的按钮点击
	private bool PickInSoldierInfoOut()
	{
		// Returns false when the UI raycast hits something, or during tutorial step 4 before the
		// tutorial is done. Otherwise the hit is compared against the panel, its close button and
		// the tutorial black frame.
		var Temp = RayPick2D();

		//检测UI阻挡
		if (RayPick2D() == null)
		{

			if ((spaceType != 4 || TutorialBattle.self.isDoneTut == true))
			{
				return Temp != InfoShow_Soldier.transform && Temp != InfoShow_Soldier.Find("Button_Close") && Temp != TutorialBattle.self.TipFrame_Black.transform;
			}
		}

		return false;
	}

	public void fn_ClearAllShow()
	{
		try
		{
			// Argument 0 resets both boards. Exceptions are swallowed, so a failure can leave the
			// clear half done.
			fn_ClearBlocksShow(0);
			fn_ClearBarrackBlockShow();
			fn_ClearQuarters();
			fn_ShowBattleLine(false);

			if (isSkillMode == false && SkillDragText != null && SkillDragText.gameObject.activeSelf)
			{
				SkillDragText.gameObject.SetActive(false);
			}
		}
		catch (Exception) { }
	}

	//召唤援军放手后对战区显示高亮
	public void fn_CallHelpBackShow()
	{
		// For each hero column, the first empty row counting up from row 0 is highlighted. A full
		// column gets no highlight. With rows 0 and 1 taken in column 2, Blocks[2,2] lights up.
		for (int x = HeroPos1; x <= HeroPos2; x++)
		{
			//去决定列
			for (int y = 0; y < LISTNUM_Y; y++)
			{
				//如果当前位置为空
				if (Blocks[x, y].soldierScript == null)
				{
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
					break;
				}
			}
		}
	}

	public void fn_CallHelpPickShow(Transform blockTrans)
	{
		if(blockTrans == null)
		{
			return;
		}

		// Redraws the column highlights, then marks the block under the pointer SELFSELECT if it
		// is pickable.
		var blockScript = blockTrans.GetComponent<BlockScript>();
		fn_CallHelpBackShow();
		//判定高亮点
		if (fn_IsBlockPickable(blockScript))
		{
			blockScript.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
		}
	}

	public void fn_BarrackShow()
	{
		try
		{
			// If the board has no empty cell, the barrack is cleared. Otherwise each unlocked slot
			// is lit when it holds a soldier whose ActionConsume fits within ActionPoints. For
			// example, 3 AP against a cost of 4 leaves the slot NORMAL.
			int blockCount = 0;
			for (byte x = 0; x < LISTNUM_X; x++)
			{
				for (byte y = 0; y < LISTNUM_Y; y++)
				{
					if (Blocks[x, y].soldierScript == null)
					{
						blockCount += 1;
					}
				}
			}
			if (blockCount > 0)
			{
				for (int i = 0; i < SoldierSlotNum; i++)
				{
					var blockScript = Barrack.GetChild(i).GetComponent<BlockScript>();
					//不是锁定状态
					if (blockScript.displayState != BlockScript.DisplayState.LOCK)
					{
						if (Barrack.GetChild(i).childCount > 0 && ActionPoints >= blockScript.soldierScript.ActionConsume)
						{
							blockScript.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
						}
						else
						{
							blockScript.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
						}
					}
				}
			}
			else
			{
				fn_ClearBarrackBlockShow();
			}

		}
		catch (Exception ex)
		{
			UI.inst.AddTestText_Error(ex);
		}
	}

	//PlayerSelect  =0||1||2
	public void fn_ClearBlocksShow(int PlayerSelect)
	{
		byte y = 0;
		while (y < 7)
		{
			for (byte x = 0; x < LISTNUM_X; x++)
			{
				if (PlayerSelect == 0 || PlayerSelect == 1)
				{
					Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
				}
				if (PlayerSelect == 0 || PlayerSelect == 2)
				{
					oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
				}
			}
			y += 1;
		}
	}

	public void fn_ClearBarrackBlockShow()
	{
		for (int i = 0; i < SoldierSlotNum; i++)
		{
			var blockScript = Barrack.GetChild(i).GetComponent<BlockScript>();
			//不是锁定状态
			if (blockScript.displayState != BlockScript.DisplayState.LOCK)
			{
				blockScript.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
			}
		}
	}

	private void Sub_ShowNearBlock(BlockScript CurBlock, BlockScript NearBlock)
	{
		var Soldier = NearBlock.soldierScript;
		//需要显示高亮处理
		if (Soldier)
		{
			// A neighbour lights up only if its soldier has no team (Team_Index 0), passes both
			// flag checks and is of a different type from the current soldier. CurBlock must hold
			// a soldier.
			if (NearBlock.soldierScript.Team_Index == 0 && Soldier.fn_NotFlag_Captivate() && Soldier.fn_NotTraitor())
			{
				//不同类型
				if (CurBlock.soldierScript.soldierType != NearBlock.soldierScript.soldierType)
				{
					NearBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}
	/// <summary>
	/// Checks the four orthogonal neighbours within 0 to 5 on both axes; block (0,5) checks only
	/// its right and lower neighbours.
	/// </summary>
	public void fn_NearBlockShow(BlockScript CurBlock)
	{
		int x = CurBlock.Coord_X;
		int y = CurBlock.Coord_Y;

		//显示左边
		if (x - 1 >= 0)
		{
			Sub_ShowNearBlock(CurBlock, Blocks[x - 1, y]);
		}
		//显示右边
		if (x + 1 <= 5)
		{
			Sub_ShowNearBlock(CurBlock, Blocks[x + 1, y]);
		}
		//显示下边
		if (y - 1 >= 0)
		{
			Sub_ShowNearBlock(CurBlock, Blocks[x, y - 1]);
		}
		//显示上边
		if (y + 1 <= 5)
		{
			Sub_ShowNearBlock(CurBlock, Blocks[x, y + 1]);
		}
	}
	public void fn_SelectedTeamShow(BlockScript PickScript)
	{
		int team = PickScript.soldierScript.Team_Index;
		//棋子是横向派发的，那竖向的队伍就是选中的队伍
		if (team % 2 == 0)
		{
			for (int x = 0; x < LISTNUM_X; x++)
			{
				if (Blocks[x, PickScript.Coord_Y].soldierScript)
				{
					if (Blocks[x, PickScript.Coord_Y].soldierScript.Team_Index == team)
					{
						Blocks[x, PickScript.Coord_Y].fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
					}
				}
			}
		}
		else
		{
			for (int y = 0; y < LISTNUM_Y; y++)
			{
				if (Blocks[PickScript.Coord_X, y].soldierScript)
				{
					if (Blocks[PickScript.Coord_X, y].soldierScript.Team_Index == team)
					{
						Blocks[PickScript.Coord_X, y].fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
					}
				}
			}
		}
	}
	private void Sub_TeamMoveBlockShow(BlockScript Block, int TeamNum)
	{
		var Soldier = Block.soldierScript;

		// Lights an empty block, or one whose soldier has no team, is not TeamNum and passes
		// fn_Not_FCT.
		if (Soldier == null || (Soldier && Soldier.Team_Index == 0 && Soldier.Team_Index != TeamNum && Soldier.fn_Not_FCT()))
		{
			Block.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
		}
	}

	//检测兵类该死不能去的条件
	private bool Sub_isTeamSideNotMove(SoldierScript Soldier)
	{
		// A null soldier gives false. Otherwise returns true when the soldier is already in a team
		// or fails fn_Not_FCT.
		return Soldier && (Soldier.Team_Index > 0 || Soldier.fn_Not_FCT() == false);
	}

	private bool Test_Team_NotJiHua(SoldierScript CurSoldierScript, int TeamNum)
	{
		// True only for a non-null soldier in team TeamNum whose bf_JiHua is false.
		return CurSoldierScript && CurSoldierScript.Team_Index == TeamNum && CurSoldierScript.bf_JiHua == false;
	}
}
