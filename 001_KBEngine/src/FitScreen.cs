/*
 * Computes a UI scale factor and a camera orthographic size for the current screen against a
 * 720x1280 portrait design, then applies them to this object's CanvasScaler and to ortCamera.
 * Start applies them once and, when isStart is set, again one second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class FitScreen : MonoBehaviour {
    public bool isStart = false;
    //适配的版本下的宽高
    private const int SetHeight = 1280;
    private const int SetWidth = 720;

    public float ScaleRata = 1.0f;
    private float match = 1f;
    private int LastHeight = 0;
    private int LastWidth = 0;
    private float matchOrtSize = 0;
    private CanvasScaler canvasScaler;
    public Camera ortCamera;
    /// <summary>
    /// 这里按照所传设置分辨率的比例计算出屏幕实际适配后的新宽高
    /// </summary>
    private void fn_GetScreenWH2() {
        float s_w_h = (float)Screen.width / (float)Screen.height;
        // Screens wider than 9:16 scale by height; others scale by width. For example, 1080x1920
        // is exactly 9:16 and takes the else branch: sw = 720/9*16 = 1280, orthographic size 6.94,
        // ScaleRata 1080/720 = 1.5.
        if (s_w_h > 9f / 16f)
        {
            LastHeight = Mathf.Min(Screen.height, SetHeight);
            LastWidth = (int)(LastHeight * s_w_h);
            match = 1f;
            matchOrtSize = 6.95f; //宽度适配
            ScaleRata = (float)Screen.height / (float)SetHeight;
            
        }
        else {
            LastWidth = Mathf.Min(Screen.width, SetWidth);
            LastHeight = (int)(LastWidth / s_w_h);
            match = 0;
            int sw = LastWidth / 9 * 16;
            matchOrtSize = (float)LastHeight / (float)sw * 6.94f;
            ScaleRata = (float)Screen.width / (float)SetWidth;
            
        }
    }
    private void Awake()
    {
        
    }

    void Start ()
    {
        Init();
        if (isStart) StartCoroutine(IE_DelaySetRata());
    }
    private void Init()
    {
        canvasScaler = GetComponent<CanvasScaler>();
        fn_GetScreenWH2();
        if (canvasScaler)
        {
            canvasScaler.scaleFactor = ScaleRata;
        }
        if (ortCamera)
        {
            ortCamera.orthographicSize = matchOrtSize;
        }
    }
    //延时设置全局缩放比
    IEnumerator IE_DelaySetRata() {
        yield return new WaitForSeconds(1f);
        Init();
    }
}
