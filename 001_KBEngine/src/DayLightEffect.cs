/*
 * Tints the background images and the cloud particle material toward night blue, following the
 * corrected current time of day.
 */
using UnityEngine;
using UnityEngine.UI;

public class DayLightEffect : MonoBehaviour
{
	public Image[] BG_Group = new Image[3];
	public ParticleSystem[] PS_Cloud = new ParticleSystem[2];
	public Material psMat;
	public Slider slider;
	float backValue = -1f;

	void Awake ()
	{
	}

	// Use this for initialization
	void Start ()
	{
		slider.gameObject.SetActive (false);
	}

	// Update is called once per frame
	void Update ()
	{
		System.DateTime dt = UI.inst.fn_GetCorrectNow ();
		int H = dt.Hour;
		int M = dt.Minute;
		float value = H + M / 60f;
		float TintValue = 0f;

		// After noon the tint rises from 0 at 18:00 to 1 at 19:00. Otherwise it is 1 until 6:00
		// and falls to 0 at 7:00; for example, 6:30 gives 0.5.
		if (value > 12) {
			TintValue = Mathf.Clamp (value - 18f, 0f, 1f);
		} else {
			TintValue = Mathf.Clamp (1f - (value - 6f), 0f, 1f);
		}

		// backValue starts at -1, so the first frame always paints, and later frames repaint only
		// when the tint changes.
		if (TintValue != backValue) {
			foreach (Image ig in BG_Group) {
				ig.color = Color.Lerp (Color.white, new Color (0.175f, 0.225f, 0.58f, 1f), TintValue);
			}
        
			psMat.SetColor ("_TintColor", Color.Lerp (new Color (1f, 1f, 1f, 0.5f), new Color (0.175f, 0.225f, 0.58f, 0.5f) + new Color (0.05f, 0.05f, 0.05f, 0f), TintValue));
			backValue = TintValue;
		}
	}
}
