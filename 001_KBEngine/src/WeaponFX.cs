/*
 * Plays short attack effects for a soldier's weapon by moving, rotating or scaling an effect
 * transform in coroutines for a fixed time. Start finds the parent SoldierScript and the LightFX
 * child, swapping in a cloned stone for PAO soldiers when UI_ShowMode.self is null; each weapon
 * method starts a coroutine that shows the effect, animates it and hides it again. The reset
 * methods return LightFX to its starting pose between shots.
 */
using UnityEngine;
using System.Collections;

public class WeaponFX : MonoBehaviour
{

	/// <summary>
	/// Length of most effects in seconds; the Ju effect adds 0.1.
	/// </summary>
	private float ShowTime = 0.2f;
	private float ArrowSpeed = 0.05f;
	private Transform LightFX = null;

	public Transform GetLightFX()
	{
		return LightFX;
	}

	[HideInInspector]
	public float Gong_ShootRange = 3f;	//弓箭射程

	[HideInInspector]
	public bool Qiang_HPGrt2 = false;	//槍-血量大於2
	[HideInInspector]
	public bool Ji_UseFX = false;		//使用FX

	private SoldierScript soldierScript;

	void Start()
	{

		if (transform.parent)
		{
			soldierScript = transform.parent.GetComponent<SoldierScript>();
		}

		LightFX = transform.Find("LightFX");
		if (soldierScript && soldierScript.soldierType == SoldierScript.SoldierType.PAO && UI_ShowMode.self == null)
		{
			Transform orgStone = soldierScript.get_PaoOrgStone().transform;
			// PAO soldiers animate a clone of the stone, while the original stays in place as the
			// position fn_ResetStonePos returns to.
			LightFX = (Transform)Instantiate(orgStone, orgStone.position, Quaternion.identity);
			LightFX.parent = orgStone.transform.parent;
		}
	}

	//槍,攻擊飛行FX
	void Qiang_FX()
    {
		// Skipped when the soldier isn't attacking; Gong_FX and ZhuJiang_FX have no such check.
		if (soldierScript.isAttacking)
		{
			StartCoroutine(IE_QiangFX());
		}
		
	}

	//槍,攻擊飛行FX
	IEnumerator IE_QiangFX()
	{
		if (LightFX && Qiang_HPGrt2)
		{
			LightFX.localPosition = new Vector3(-0.08f, 0.5f, 0.5f);
			LightFX.localEulerAngles = new Vector3(90, 0, 0);

			LightFX.gameObject.SetActive(true);

			float delay = 0;
			// Moves 0.05 units along local -z per frame for 0.2 s, so the distance depends on
			// frame rate: about 12 frames and 0.6 units at 60 fps.
			while (delay < ShowTime)
			{
				delay += Time.deltaTime;
				delay = Mathf.Clamp(delay, 0, ShowTime);
				LightFX.Translate(0, 0, -ArrowSpeed);
				yield return null;
			}

			LightFX.gameObject.SetActive(false);
		}
	}

	//箭,攻擊飛行FX
	void Gong_FX()
	{
		StartCoroutine(IE_Gong());
	}

	//箭,攻擊飛行FX
	IEnumerator IE_Gong()
	{
		LightFX.gameObject.SetActive(true);

		float Distance = Gong_ShootRange;
		// Range 3 or less gives speed 10, range 6 or more gives 20, and range 4.5 gives 15 units
		// per second.
		float Speed	= Mathf.Lerp(10f, 20f, Mathf.InverseLerp(3f, 6f, Gong_ShootRange));
		// The step comes from the first frame's deltaTime and is reused; range 3 at 1/60 s steps
		// of about 0.167 units takes about 18 frames.
		float ArrowSpeed = Time.deltaTime * Speed;

		while (Distance > 0)
		{
			LightFX.Translate(-Vector3.forward * ArrowSpeed, Space.Self);
			Distance -= ArrowSpeed;
			yield return null;
		}

		LightFX.gameObject.SetActive(false);
	}

	//弓,重置FX位置
	public void fn_ResetGongPos()
	{
		LightFX.localPosition = new Vector3(0f, 0.2f, 0.5f);
		LightFX.localEulerAngles = new Vector3(90, 0, 0);	
	}

	//炮,重置FX位置
	public void  fn_ResetStonePos()
    {
		LightFX.position = soldierScript.get_PaoOrgStone().transform.position;
	}

	void Dao_FX()
    {
		if (soldierScript.isAttacking)
		{
			//刀
			float MinAg = -15f;
			float MaxAg = -115f;
			StartCoroutine(IE_BladeRotateFX(MinAg, MaxAg));
		}
	}

	void Jian_FX()
    {
		if (soldierScript.isAttacking)
		{
			StartCoroutine(IE_BladeRotateFX(20f, -120f));
		}
	}

	void ZhuJiang_FX()
	{
		StartCoroutine(IE_BladeRotateFX(20f, -120f));
	}

	IEnumerator IE_BladeRotateFX(float MinAg, float MaxAg)
	{
		float delay = 0f;
		LightFX.gameObject.SetActive(true);
		while (delay < ShowTime)
		{
			delay += Time.deltaTime;		
			// Clamping makes the last frame land exactly on MaxAg before the loop ends; for Dao,
			// halfway through at 0.1 s the angle is -65.
			delay = Mathf.Clamp(delay, 0, ShowTime);

			float angel = Mathf.Lerp(MinAg, MaxAg, delay / ShowTime);
			LightFX.localEulerAngles = new Vector3(0, 0, angel);
			yield return null;
		}
		LightFX.gameObject.SetActive(false);
	}

	void Ju_FX()
	{
		StartCoroutine(IE_JuStartFX());
	}

	IEnumerator IE_JuStartFX()
	{
		// Both icon transforms come from a fixed child path under the soldier.
		Transform Start1 = soldierScript.transform.GetChild(1).GetChild(2).GetChild(0).GetChild(0);
		Transform Start2 = soldierScript.transform.GetChild(1).GetChild(2).GetChild(1).GetChild(0);
		Start1.gameObject.SetActive(true);
		Start2.gameObject.SetActive(true);

		//枸的ICON會亂轉
		float RandomAngel1 = UnityEngine.Random.Range(0, 90);
		float RandomAngel2 = UnityEngine.Random.Range(0, 90);

		float delay = 0f;
		float ShowTime2 = ShowTime + 0.1f;

		while (delay < ShowTime2)
		{
			delay += Time.deltaTime;
			delay = Mathf.Clamp(delay, 0, ShowTime2);

			float Progress = delay / ShowTime2;
			Start1.localEulerAngles = new Vector3(Mathf.Lerp(RandomAngel1, RandomAngel1 +20, Progress), -90, -90);
			Start2.localEulerAngles = new Vector3(Mathf.Lerp(RandomAngel2, RandomAngel2 +20, Progress), -90, -90);

			// Turns progress into a triangle peaking at the midpoint, so icon scale goes from 0.3
			// up to 0.4 and back to 0.3.
			Progress = 1 - Mathf.Abs(Progress * 2 - 1);
			float ICONSize = Mathf.Lerp(0.3f, 0.4f, Progress);
			Start1.localScale = Vector3.one * ICONSize;
			Start2.localScale = Vector3.one * ICONSize;
			yield return null;
		}

		Start1.gameObject.SetActive(false);
		Start2.gameObject.SetActive(false);
	}

	public IEnumerator IE_Shake_Ma(Transform DestBlock = null)
	{
		float delay = 0f;
		// Clones the third child at the target block and schedules its destruction after ShowTime;
		// the loop also stops once the clone is gone.
		Transform LightFX = (Transform)Instantiate(transform.GetChild(2), DestBlock.position, Quaternion.identity);
		LightFX.gameObject.SetActive(true);
		Destroy(LightFX.gameObject, ShowTime);

		while (delay < ShowTime && LightFX)
		{
			delay += Time.deltaTime;
			delay = Mathf.Clamp(delay, 0, ShowTime);
			// Scale grows from 0.8 to 2.0 over the effect.
			float ShockResult = Mathf.Lerp(0.8f, 2.0f, delay / ShowTime);
			LightFX.localScale = Vector3.one * ShockResult;
			yield return null;
		}
	}
}
