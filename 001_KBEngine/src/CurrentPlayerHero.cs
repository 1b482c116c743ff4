/*
 * Publishes the scene's instance through the static self field, assigned in Start, along with
 * references to the portrait parent and a full-screen black image.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 这个类主要是负责场上主角的立绘的效果，包括默认的UI效果和独立出来的个别UI效果。
/// </summary>
public class CurrentPlayerHero : MonoBehaviour
{

    [Header("RectTransformRef")]
    public static CurrentPlayerHero self = null;
    public RectTransform HeroPortrait_Parent;
    // 立绘位置
    public Image FullScreenBlack;    // 为了解决当在全屏的立绘中对立绘进行遮黑的时候还有地方要显示出立绘的问题。

    void Start()
    {
        self = this;
    }

}
