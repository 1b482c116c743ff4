/*
 * Lets a pointer collapse or expand a message bar. A tap toggles it. A drag builds up a damped
 * vertical amount between pointer down and up, and on release an amount beyond 5 in either
 * direction forces the bar open (upward) or closed (downward). Each change restarts a coroutine
 * that swaps the single-line and full-message objects and animates the bar's height toward
 * ExpandHight or toward the height captured in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MessageBar : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerClickHandler, IDragHandler, IPointerUpHandler {
    public RectTransform Message_Bar;
    public RectTransform Button_Expand;
    public GameObject MainLine;
    public GameObject AllMessage;
    float OrgHight;
    bool MessageIsExpand;

    public int ExpandHight = 500;

    float InitTouchPosY = -1;
    private float SliderAmount;

    void Start() {
        OrgHight = Message_Bar.sizeDelta.y;
    }

    public void OnPointerDown(PointerEventData eventData) {
        InitTouchPosY = eventData.position.y;
        SliderAmount = 0;
    }

    public void OnDrag(PointerEventData eventData) {
        if(InitTouchPosY != eventData.position.y) {
            // The drag delta is scaled by 100/1280, and the running sum is multiplied by 0.9 on
            // each event so older motion fades. For example, one 64-unit upward event gives 5 ×
            // 0.9 = 4.5, which is not yet enough to expand.
            SliderAmount += eventData.delta.y / 1280 * 100;
            SliderAmount *= 0.9f;
        }
        else {
            InitTouchPosY = -1;
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if(SliderAmount > 5) {
            MessageIsExpand = true;
            fn_MessageExpand();
        }
        else if(SliderAmount < -5) {
            MessageIsExpand = false;
            fn_MessageExpand();
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        MessageIsExpand = !MessageIsExpand;
        fn_MessageExpand();
    }

    void fn_MessageExpand() {
        // Stopping by name first keeps a single height animation running, so a new toggle replaces
        // one already under way.
        StopCoroutine("IE_MessageExpand");
        StartCoroutine("IE_MessageExpand");
    }

    IEnumerator IE_MessageExpand() {
        float DestHight = 0;
        if(MessageIsExpand) {
            MainLine.SetActive(false);
            AllMessage.SetActive(true);
            DestHight = ExpandHight;
        }
        else {
            MainLine.SetActive(true);
            AllMessage.SetActive(false);
            DestHight = OrgHight;
        }

        while(Message_Bar.sizeDelta.y!=DestHight) {
            // MoveTowards moves at most 1500 units per second and lands exactly on DestHight,
            // which lets the inequality loop end. The width is always written as 720.
            float Pos = Mathf.MoveTowards(Message_Bar.sizeDelta.y, DestHight, Time.deltaTime * 1500);
            Message_Bar.sizeDelta = new Vector2(720, Pos);
            yield return null;
        }
    }
}
