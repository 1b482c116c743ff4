/*
 * Pans and zooms the map rect. A pinch or a right-button drag scales it between 0.5 and 1, a
 * left-button drag pans it, and the arrow keys start a horizontal glide. OnDrag only stores the
 * delta, which Update consumes and then clears. A glide overrides all input until it stops, and a
 * new press cancels it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapZoom : MonoBehaviour, IDragHandler,IPointerDownHandler,IPointerUpHandler
{
	public static MapZoom self;

	public float ZoomSpeed = 0.003f;
	public float Zoom = 1f;
	public float Value = 1f;
	public RectTransform MapRect;
	bool isStart = false;
	float initDist = 0f;
	int screenWidth;
	float AutoSpeed = 1f;
	Vector2 edDelta;
	public float TargetX = 0;
	float BackPosX;

	void Awake ()
	{
		self = this;
		screenWidth = Screen.width;
	}

	// Use this for initialization
	void Start ()
	{
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		// Clearing TargetX here cancels any glide that is in progress.
		TargetX = 0;
		if (Input.touchCount == 2) {
			isStart = true;
			initDist = Vector2.Distance (Input.touches [0].position, Input.touches [1].position);
		}
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		isStart = false;
	}

	public void OnDrag (PointerEventData eventData)
	{
		edDelta = eventData.delta;
	}

	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.LeftArrow)) {
			fn_AutoMoveToCenter (new Vector2 (100f, 0f));
		}
		if (Input.GetKeyDown (KeyCode.RightArrow)) {
			fn_AutoMoveToCenter (new Vector2 (-150f, 0f));
		}
		if (Input.GetKeyDown (KeyCode.UpArrow)) {
			fn_AutoMoveToCenter (new Vector2 (500f, 0f));
		}
		if (Input.GetKeyDown (KeyCode.DownArrow)) {
			fn_AutoMoveToCenter (new Vector2 (-700f, 0f));
		}
		Vector2 Pos = MapRect.anchoredPosition;

		if (TargetX != 0) {
			MapRect.anchoredPosition = new Vector2 (Mathf.MoveTowards (Pos.x, TargetX, Time.deltaTime * AutoSpeed), Pos.y);
			// BackPosX holds last frame's x, so the glide ends once the position moves less than
			// 0.1 in a frame.
			if (Mathf.Abs (MapRect.anchoredPosition.x - BackPosX) < 0.1f) {
				TargetX = 0;
			}
			BackPosX = MapRect.anchoredPosition.x;
			return;
		}
		if (Input.touchCount == 2) {
			// Finger spread is measured against the previous frame. For example, 200 more pixels
			// on a 1000-wide screen adds 0.1 to the scale.
			float promat = ((Vector2.Distance (Input.touches [0].position, Input.touches [1].position) - initDist) / screenWidth) / 2f;

			Value = Mathf.Clamp (Value + promat, 0.5f, 1f);
			MapRect.localScale = Vector3.one * Value;
			initDist = Vector2.Distance (Input.touches [0].position, Input.touches [1].position);
		} else {
			if (Input.GetMouseButton (1)) {
				Zoom += edDelta.y * ZoomSpeed;
				Zoom = Mathf.Clamp (Zoom, 0.5f, 1.0f);
				MapRect.localScale = Vector3.one * Zoom;
			}

			if (Input.GetMouseButton (0)) {
				Pos += edDelta * 0.6f;
			}

			edDelta = Vector2.zero;
		}

		Vector2 PosExtends = MapRect.sizeDelta / 2f;
		// At scale 0.5 no horizontal pan is allowed, and at scale 1 the limit reaches half the
		// rect width. The vertical limit falls from 80 to 0 over the same range.
		float Maxposx = (MapRect.localScale.x - 0.5f) * PosExtends.x;
		float Maxposy = Mathf.Lerp (160f, 0, MapRect.localScale.y);

		MapRect.anchoredPosition = new Vector2 (Mathf.Clamp (Pos.x, -Maxposx, Maxposx), Mathf.Clamp (Pos.y, -Maxposy, Maxposy));
	}

	public void fn_AutoMoveToCenter (Vector2 movePos)
	{
		float zoomSc = (MapRect.localScale.x - 0.5f) * 2f;
		TargetX = Mathf.Clamp (movePos.x * -1f, -360f, 360f) * zoomSc;
		// The speed makes each glide last about 0.72 × zoomSc seconds. At scale 1, moving from 0
		// to -100 runs at about 139 units per second.
		AutoSpeed = Mathf.Abs (MapRect.anchoredPosition.x - TargetX) / 360f / zoomSc * 500f;

		BackPosX = 10000f;
	}
}
