/*
 * Spawns floating combat numbers: each call clones a template text at a screen point converted
 * from the given position, colours and labels it, drifts it for one second, then destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Text2DMove : MonoBehaviour {

	public Text RefText, RefTextBig;
	// Use this for initialization
	void Start () {
	}
	
	public enum DamageState{
		None,			// 一般伤
		Pierce,			// 破甲伤
		Angry,			// 怒怼
		NoDamage,		// 免伤
		Block			// 格挡
	}

	/// <summary>
	/// A zoom of exactly 1 picks the small template; any other value, including the default 1.5,
	/// picks the big one.
	/// </summary>
	public void fn_NumTextShow(Vector2 pos3D, Vector2 offsetPos2D, NumberColor ColorId, int Num , int DirIndex , float zoom = 1.5f, string damageState = "") {
		Vector2 Pos2D = UI.inst.fn_GetRealPos(pos3D, true) + offsetPos2D;
		StartCoroutine( IE_NumTextShow(Pos2D, ColorId, Num, DirIndex, zoom, damageState) );
	}
	public enum NumberColor {
		White,
		Red_Normal,
		Green_AddHp,
		Blue_AP
	};
	IEnumerator IE_NumTextShow(Vector2 Pos2D, NumberColor ColorId, int Num , int DirIndex, float zoom, string damageState) {
		Text RefT = zoom==1f? RefText : RefTextBig;
		
		Text ShowText = Instantiate(RefT) as Text;
		switch(ColorId) {
		case NumberColor.White: ShowText.color = Color.white; break;
		case NumberColor.Red_Normal: ShowText.color = new Color(1, 0.2f, 0.15f); break;
		case NumberColor.Green_AddHp: ShowText.color = new Color(0.2f, 1, 0.15f); break;
		case NumberColor.Blue_AP: ShowText.color = new Color(0.2f, 0.5f, 1); break;
		}

		RectTransform RT = ShowText.GetComponent<RectTransform>();
		// Reparented under the template's parent so the clone shares its canvas layout.
		RT.SetParent(RefT.transform.parent, true);
		RT.anchoredPosition = Pos2D;
		RT.localScale = Vector3.one;

		ShowText.gameObject.SetActive(true);

		ShowText.text = Num.ToString();

		// Positive numbers get a plus sign and a damage label is put in front, so 12 with "Block"
		// becomes "Block +12".
		if ( Num > 0) ShowText.text = "+" + ShowText.text;
		if(damageState!="") ShowText.text = damageState + " " +ShowText.text;
		// DirIndex below 1 drifts down, 2 down-left, 3 up-right, and any other value straight up.
		int DirY = DirIndex<1?-1:1;
		int DirX = 0;
		if (DirIndex==2) { DirX = -1; DirY = -1; }
        else if (DirIndex == 3) DirX = 1;
		
		// The drift moves both anchors together, in anchor units, starting from the original
		// anchor.
		Vector2 OrgPos = RT.anchorMin;
		float ShowTime = 1f;
		float Delay =  ShowTime;
		bool isBattleView = Camera.main == MainManager.self.Player1.battleCamera;
		float size = isBattleView?1f:0.8f;
		while (Delay>0) {
			Delay -= Time.deltaTime;
			
			// Ease-in with _t = (1 - Delay)^3; by the end the offset is about ratio vertically and
			// half of ratio horizontally, for example (0.04, 0.08) up-right in battle view.
			float _t = Mathf.Pow(1-Delay/ShowTime, 3);
			float ratio = isBattleView? 0.08f : 0.05f;
			RT.anchorMin = RT.anchorMax = OrgPos 
				+ new Vector2(Mathf.Pow(_t, 1.5f) * 0.5f*ratio*DirX
				              ,_t *ratio*DirY);
			// Scale holds at size until the last 0.3 s, then shrinks to 80% of it.
			float sizeRelay = Mathf.Clamp01(Delay/0.3f);
			RT.localScale = Vector3.one * Mathf.Lerp(size*0.8f, size, sizeRelay);
			yield return null;
		}
		
		DestroyImmediate(RT.gameObject);
	}

}
