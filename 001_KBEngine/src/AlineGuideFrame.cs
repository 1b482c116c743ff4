/*
 * Sizes Image_Up's height to span the vertical gap between the two center rects on start, and
 * resets that height to 1500 when disabled.
 */
using UnityEngine;

public class AlineGuideFrame : MonoBehaviour
{
    public RectTransform Image_Center;
    public RectTransform Image_Center2;
    public RectTransform Image_Up;

    void Start ()
    {
        fn_Aline();
    }
    void OnDisable()
    {
        Image_Up.sizeDelta = new Vector2(Image_Up.sizeDelta.x, 1500f);
    }

    void fn_Aline()
    {
        // The height is Image_Center2's lower edge offset minus Image_Center's upper edge offset.
        Image_Up.sizeDelta = new Vector2(Image_Up.sizeDelta.x, Image_Center2.offsetMin.y - Image_Center.offsetMax.y);
    }
}
