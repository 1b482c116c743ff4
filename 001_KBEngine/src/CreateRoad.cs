/*
 * Builds the road network of the town map once, at startup. For each town under TownsParent it
 * reads a comma list of neighbour indices from the map table and records the link on both towns.
 * It then draws one half-transparent road image per linked pair under RoadParent. Towns are
 * addressed by child index, so the table rows, the child order and the IDs in each list must
 * match.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateRoad : MonoBehaviour
{
	public int Segments = 50;
	public float LineWidth = 10f;
	public float CurveRate = 0.3f;
	public Material Mat;
	public Sprite RoadSprite;
	public RectTransform TownsParent;
	public RectTransform RoadParent;

	public void fn_Init ()
	{
	}

	void Awake ()
	{
		// Scales the inspector width against a 720-pixel reference screen width; for example, 10
		// on a 1440-wide screen becomes 20.
		LineWidth = Screen.width / 720.0f * LineWidth;

		fn_Init ();
		CreateAllRoad ();
	}
    
	// Use this for initialization
	void Start ()
	{
        
	}

	void CreateAllRoad ()
	{
		// The loop starts at index 1, so child 0 gets links only when another town lists it.
		for (int A = 1; A < TownsParent.childCount; A++) {
			TownInfo A_info = TownsParent.GetChild (A).GetComponent<TownInfo> ();

			string[] GetConnectStrs = JSonLoader.self.GetTableInfo (JSonLoader.self.mapTownsList, A, "roadRange").ToString ().Replace ("[", "").Replace ("]", "").Split (',');

			foreach (string otherown in GetConnectStrs) {
				int otherID = int.Parse (otherown);
				TownInfo obj_info = TownsParent.GetChild (otherID).GetComponent<TownInfo> ();

				if (!A_info.fn_FindinConnect (otherID)) {
					A_info.fn_AddConnectTown (otherID);
				}

				// This reverse check draws each pair only once. When B's own pass reaches A, A
				// already holds B, so no second line is made.
				if (!obj_info.fn_FindinConnect (A)) {
					obj_info.fn_AddConnectTown (A);
					CreateLine (A_info.GetComponent<RectTransform> (), obj_info.GetComponent<RectTransform> ());
				}
			}
		}
	}

	void CreateLine (RectTransform A, RectTransform B)
	{
		Vector2 A_pos = A.anchoredPosition;
		Vector2 B_pos = B.anchoredPosition;
		Image lie = new GameObject ().AddComponent<Image> ();

		RectTransform road = lie.GetComponent<RectTransform> ();

		road.pivot = new Vector2 (0.5f, 0f);

		// Vector2.Angle is unsigned, so the sign is flipped when B lies right of A. With a
		// bottom-centre pivot, A=(0,0) and B=(100,0), the angle 90 becomes -90, and the rect turns
		// clockwise to point at B.
		float an = Vector2.Angle (Vector2.up, B_pos - A_pos);

		if (A_pos.x < B_pos.x) {
			an *= -1;
		}

		road.sizeDelta = new Vector2 (8f, Vector2.Distance (A_pos, B_pos));

		road.localEulerAngles = new Vector3 (0, 0, an);

		road.SetParent (RoadParent);
		road.anchoredPosition3D = A_pos;
		road.localScale = Vector3.one;
		lie.raycastTarget = false;

		lie.sprite = RoadSprite;
		lie.color = new Color (1f, 1f, 1f, 0.5f);

		A.GetComponent<TownInfo> ().ConnectRoad.Add (lie);
		B.GetComponent<TownInfo> ().ConnectRoad.Add (lie);
	}

	Vector2 MappingScreenScale (Vector2 Value2D)
	{
		return Vector2.Scale (new Vector2 (Screen.width / 720.0f, Screen.height / 1280.0f), Value2D);
	}

	// Update is called once per frame
	void Update ()
	{
    
	}
}
