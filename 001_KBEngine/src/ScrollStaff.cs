/*
 * Runs a staff credits panel. Start picks one of two scroll contents by PanelID and derives the
 * scroll limit from its height, which overwrites the inspector value of LimitPos. Opening the
 * panel shows that content, hides the other and resets its position. Update then scrolls it upward
 * until it reaches the limit.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollStaff : MonoBehaviour {
    public static ScrollStaff self;
    public RectTransform Panel_Staff;
    public int PanelID;
    public int LimitPos = 3200;

    RectTransform Scroll_Parent;
    RectTransform Scroll_Parent2;

    void Start()
    {
        self = this;
        Scroll_Parent = Panel_Staff.Find(PanelID == 0 ? "Scroll_Parent" : "PlayerScroll_Parent").GetComponent<RectTransform>();
        Scroll_Parent2 = Panel_Staff.Find(PanelID == 1 ? "Scroll_Parent" : "PlayerScroll_Parent").GetComponent<RectTransform>();
        // The limit is the content height minus 1280, so a 3200-tall content gives 1920.
        LimitPos = (int)Scroll_Parent.sizeDelta.y - 1280;
    }

    public void Click_OpenStaff()
    {
        Panel_Staff.gameObject.SetActive(true);
        Panel_Staff.GetComponent<ScrollRect>().content = Scroll_Parent;
        Scroll_Parent.gameObject.SetActive(true);
        Scroll_Parent2.gameObject.SetActive(false);
        // Resetting to zero restarts the automatic scroll each time the panel opens.
        Scroll_Parent.anchoredPosition = Vector2.zero;
        if (TutorialLevel.self)
        {
            TutorialLevel.self.fn_PlayFX(0);
        }
    }
    public void Click_CloseStaff()
    {
        Panel_Staff.gameObject.SetActive(false);
        if (TutorialLevel.self)
        {
            TutorialLevel.self.fn_PlayFX(0);
        }
    }

    public void fn_ShowStaffButton(bool OnOff)
    {
        transform.gameObject.SetActive(OnOff);
    }

    void Update()
    {
        if (Panel_Staff.gameObject.activeSelf && Scroll_Parent.anchoredPosition.y < LimitPos)
        {
            // The speed is the height divided by 80 per second, so 3200 tall moves 40 units per
            // second and reaches 1920 in 48 seconds. The clamp stops it exactly at the limit.
            float p = Scroll_Parent.anchoredPosition.y + Time.deltaTime * Scroll_Parent.sizeDelta.y / 80;
            if (p > LimitPos)
                p = LimitPos;
            Scroll_Parent.anchoredPosition = new Vector2(0, p);
        }
    }
}
