/*
 * Holds a player id, a state id and a list index on a button, and sends its clicks on to
 * friend-reply, challenge or battle-watch requests.
 */
using UnityEngine;

public class Button_ParaIDs:MonoBehaviour
{
	public ulong pID;
	public int eID;
	public int ListID;

	// Use this for initialization
	void Start ()
	{
	}

	public void click_replyAddFriend_Yes(int Yes_No)
	{
		SendTalks_Friend.self.fn_replyAddFriend(pID,Yes_No);
	}

	public void Click_Req1V1Challenge()
	{
		Debug.Log("发送挑战:"+pID+"  eID:"+eID);
		// An eID of 1 sends a challenge and an eID of 2 asks to watch the player's battle; any
		// other value does nothing.
		if(eID==1)
		{
            OneVsOneMain.self.fn_ReqChallenge(pID);
        }
		else if(eID==2)
		{
			UI.inst.player().reqBattleWatch(pID);
			UI_ShowMode.self.fn_SetWatchBattlePara(2,pID);
		}
	}
}
