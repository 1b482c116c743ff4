/*
 * Pressing this control opens the expedition ability tip at the parent row's sibling index and
 * vertical anchored position; releasing it closes the tip again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AbilityButton_EX : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	// Use this for initialization
	void Start () {
	
	}	

    public void OnPointerDown(PointerEventData eventData)
    {
        // The index and height come from the parent row, not from this button.
        RectTransform rect = transform.parent.GetComponent<RectTransform>();
        int index = rect.GetSiblingIndex();
        M_ExpeditionScript.self.fn_OpenAbilityTips(index, rect.anchoredPosition.y);      
    }

    public void OnPointerUp(PointerEventData eventData)
    {        
        M_ExpeditionScript.self.fn_CloseAbilityTips();        
    }
}
