/*
 * On click hides CurPanel and shows NewPanel; both must be assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Button_GoBack : MonoBehaviour, IPointerClickHandler
{  
    public GameObject CurPanel;
    public GameObject NewPanel;
	void Start () {
	
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        CurPanel.SetActive(false) ;
        NewPanel.SetActive(true );
    }
}
