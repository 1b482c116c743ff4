/*
 * Fetches UI_ShowMode from the main camera at Start and toggles its guide each time Click_OnGuide
 * is invoked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickScroollGuide : MonoBehaviour
{
    public int GuideId;
    public int GuidePos;
    UI_ShowMode UIShowScript;
    public ZJ_ShareScript ZJ_Script;//动态预置体时注入

    void Start()
    {
        UIShowScript = Camera.main.GetComponent<UI_ShowMode>();
    }

    public void Click_OnGuide()
    {
        UIShowScript.fn_SwitchGuide();
    }
}
