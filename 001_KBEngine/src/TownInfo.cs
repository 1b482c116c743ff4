/*
 * Holds a town's ID, owner state and neighbour list, which CreateRoad fills, and handles clicks on
 * it. Clicks on town 0 or on the player's own towns are refused. Any other town opens the
 * expedition frame when it is unpassed or its isTown parameter is 1, and only if fn_isInStateRange
 * accepts its neighbours.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TownInfo : MonoBehaviour, IPointerClickHandler
{
	public int TownID;
	public int State;
	public byte isTown = 1;
	public List<int> ConnectTowns = new List<int> ();
	public List<Image> ConnectRoad = new List<Image> ();

	void Start ()
	{
	}

	public void fn_AddConnectTown (int townID)
	{
		ConnectTowns.Add (townID);
	}

	public bool fn_FindinConnect (int townID)
	{
		return ConnectTowns.Contains (townID);
	}

	/// <summary>
	/// Without a player this returns false, and the click then stops at the player check below.
	/// </summary>
	bool fn_isSelfState ()
	{
		KBEngine.Avatar player = UI.inst.player ();
		if (player == null) {
			return false;
		}
		return State == player.CurState_EX;
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if (TownID == 0) {
			DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get ("IDS_EXPEDITION_LuoYang"), 3);
			return;
		}

		if (fn_isSelfState ()) {
			Debug.Log ("本国城池 TownID:" + TownID);
			return;
		}

		KBEngine.Avatar player = UI.inst.player ();
		if (player == null) {
			return;
		}

		bool t_poss = (byte)player.fn_GetTownParament (TownID, "isTown") == 1;
		bool v_poss = player.fn_isPassTown (TownID);

		// This condition is equivalent to t_poss || !v_poss.
		if (t_poss || (!t_poss && !v_poss)) {
			if (M_ExpeditionScript.self.fn_isInStateRange (ConnectTowns)) {
				M_ExpeditionScript.self.fn_SetPlayerIconPos (this.GetComponent<RectTransform> ().anchoredPosition);
				M_ExpeditionScript.self.fn_OpenTownFrame (TownID);
			} else {
				DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get ("IDS_EXPEDITION_FarDistance"), 3);
			}
		} else {
			Debug.Log ("已经通过的据点 TownID:" + TownID);
		}
	}
}
