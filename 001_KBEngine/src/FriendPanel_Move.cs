/*
 * Slides a friend list panel in and out with a coroutine while fading a black backdrop. The list's
 * buttons are toggled so they respond only once the panel is fully open. Start caches the backdrop
 * and the first child, so it must run before Click_MoveList.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FriendPanel_Move : MonoBehaviour {
	RectTransform ListFrame;
	Image BlackBottom;
	public RectTransform Scrooll_Parent;
	// Use this for initialization
	void Start () 
	{
		BlackBottom = GetComponent<Image>();
		ListFrame = transform.GetChild(0).GetComponent<RectTransform>();
	}

	public void Click_MoveList(bool ListOnOff)
	{
		StartCoroutine(IE_MoveList(ListOnOff));
	}
	IEnumerator IE_MoveList(bool ListOnOff)
	{
		// Open targets x 0 and closed targets x -230; at 10 units per frame, a full move takes 23
		// frames.
		int TargetValue = ListOnOff?0:-230;
		if (ListOnOff)
        {
            ListFrame.gameObject.SetActive(true);
            BlackBottom.enabled = true;
		}
		else
		{
			fn_SetButtonOnOff(false);
		}
		float MoveSpeed = 10;
		float CurPosX = ListFrame.anchoredPosition.x;
		// The exact comparison ends because MoveTowards returns the target itself once it is
		// within one step.
		while (CurPosX != TargetValue)
		{
			CurPosX = Mathf.MoveTowards(CurPosX, TargetValue, MoveSpeed);
			ListFrame.anchoredPosition = new Vector2(CurPosX, 0);
			// Alpha runs from 0 at x -230 up to 115/255, about 0.45, at x 0.
			BlackBottom.color = new Color(0, 0, 0, ((CurPosX+230)/2/255));
			yield return null;
		}
		if (ListOnOff)
		{
			fn_SetButtonOnOff(true);
			BlackBottom.GetComponent<Button>().enabled = true;
		}
		else
		{
            ListFrame.gameObject.SetActive(false);
            BlackBottom.enabled = false;
			BlackBottom.GetComponent<Button>().enabled = false;
		}
	}
	void fn_SetButtonOnOff(bool OnOff)
	{
		for (int i = 0; i < Scrooll_Parent.childCount; i++)
		{
			// Each row's first child must carry a Button.
			Scrooll_Parent.GetChild(i).GetChild(0).GetComponent<Button>().enabled = OnOff;
		}
	}
	//助战界面的求助按钮
	public void Click_SeekHelp(){
	}
}
