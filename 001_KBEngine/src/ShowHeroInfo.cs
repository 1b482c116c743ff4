/*
 * Holding a press for more than 0.3 s shows the player info panel at height ShowPosY, and
 * releasing hides it; outside player 1's view a press also toggles block text on both avatars.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Avatar = KBEngine.Avatar;

public class ShowHeroInfo : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public int ShowPosY = -120;
	private float DownTime;
	private bool MouseDown =false;
	public PlayerScript playerScript;

	// Use this for initialization
	void Start () {
	}
	
		//显示玩家的属性
	public void OnPointerDown (PointerEventData eventData) {
		Avatar A = UI.inst.playerA();
		Avatar B = UI.inst.playerB();
		DownTime = Time.time;
        MouseDown = true;
		// Runs on every press, including short taps that never show the panel.
		if(!playerScript.fn_isPlayer1() && A!=null){
			A.fn_BlockText_OnOff();
			B.fn_BlockText_OnOff();
		}
	}
		//离开属性显示
	public void OnPointerUp (PointerEventData eventData) {
		playerScript.InfoShow_Player.gameObject.SetActive ( false );
		MouseDown = false;
	}

	// Update is called once per frame
	void Update () {
		// Checked each frame, so the panel appears once the hold passes 0.3 s, keeping its x and
		// forcing y to ShowPosY.
		if ( MouseDown && ! playerScript.InfoShow_Player.gameObject.activeSelf && Time.time - DownTime > 0.3f ) {
			RectTransform _Rect = playerScript.InfoShow_Player.GetComponent<RectTransform>();
			_Rect.gameObject.SetActive( true );
			_Rect.anchoredPosition = new Vector2(_Rect.anchoredPosition.x, ShowPosY);
		}
	}
}
