/*
 * Swings two sword images in opposite directions while isActive. Each cycle has a swing followed
 * by a hold, and fn_SetOffset shifts the phase by a quarter of its value.
 */
using UnityEngine;

public class SwordRot:MonoBehaviour
{
	RectTransform Sword1,Sword2;
	const float speed=2f;
	float offset;
	public bool isActive;

	public void fn_SetOffset(float value)
	{
		offset=value*0.25f;
	}

	// Use this for initialization
	void Start ()
	{
		Sword1 = transform.Find("Sword1").GetComponent<RectTransform>();
		Sword2 = transform.Find("Sword2").GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(isActive)
		{
			// tempF runs from 0 to 3 every 1.5 s. While it is 2 or less, PingPong gives 0 to 0.5,
			// which swings Sword1 from -46° to -16° and Sword2 from 46° to 16°; above 2 the angles
			// hold.
			float tempF = (Time.time + offset) * speed % (3);
			if(tempF <= 2)
			{
				Sword1.localEulerAngles = new Vector3(0, 0, Mathf.PingPong(tempF, 0.5f) * 60f - 46f);
				Sword2.localEulerAngles = new Vector3(0, 0, Mathf.PingPong(tempF, 0.5f) * -60f + 46f);
			}
		}
	}
}
