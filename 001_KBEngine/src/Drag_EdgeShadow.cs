/*
 * Fades two shadow images at the ends of a scroll list by how far it has scrolled. fn_DragShadow
 * runs once in Start and must be called again each time the list moves.
 */
using UnityEngine;
using UnityEngine.UI;

public class Drag_EdgeShadow : MonoBehaviour 
{
	RectTransform MainList;
	RectTransform ScrollList;
	Image ShadowUP;
	Image ShadowDN;
	private int ShowDistance=150;
	private float AlphaValue;
	public bool HorV;

	void Awake()
	{
		MainList=GetComponent<RectTransform>();
		ScrollList=MainList.GetChild(0).GetComponent<RectTransform>();
		ShadowUP=MainList.Find("Shadow_UP").GetComponent<Image>();
		ShadowDN=MainList.Find("Shadow_DN").GetComponent<Image>();
		AlphaValue=ShadowUP.color.a;
	}

	// Use this for initialization
	void Start () 
	{
		fn_DragShadow();
	}

	public void fn_DragShadow()
	{
		// In a horizontal list (HorV true) the content moves left as it scrolls, so x is negated
		// to make the scrolled distance positive.
		float DragDistance= HorV?ScrollList.anchoredPosition.x*-1:ScrollList.anchoredPosition.y;
		float ScrollListSize= HorV?ScrollList.sizeDelta.x:ScrollList.sizeDelta.y;
		float MainListSize = HorV ? MainList.sizeDelta.x:MainList.sizeDelta.y;

		// The top shadow follows the distance scrolled and the bottom one follows the hidden
		// content that remains, both capped at ShowDistance; for example, 75 of 150 gives half the
		// starting alpha.
		ShadowUP.color=new Color(ShadowUP.color.r,ShadowUP.color.g,ShadowUP.color.b,Mathf.Clamp(DragDistance,0,ShowDistance)/ShowDistance*AlphaValue);
		ShadowDN.color=new Color(ShadowDN.color.r,ShadowDN.color.g,ShadowDN.color.b,Mathf.Clamp(ScrollListSize-MainListSize-DragDistance,0,ShowDistance)/ShowDistance*AlphaValue);
	}
}
