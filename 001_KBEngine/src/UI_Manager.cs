/*
 * Keeps the current UI scene mode and the tutorial reopen parameters on a static instance, and
 * runs the switch from BattleLand to MainUI behind the BlackFade overlay. IE_EnterUIScene first
 * darkens the screen with IE_FadeOut over BattleLand's Canvas, takes the overlay back, unloads
 * BattleLand, loads MainUI additively, then clears the screen with IE_FadeIn.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class UI_Manager : MonoBehaviour
{
    public static UI_Manager self;
    public UI_ShowMode.SwitchedScene CurSceneMode = UI_ShowMode.SwitchedScene.NONE;
    public CanvasGroup BlackFade;
    [HideInInspector]
    public bool ListOnOff;
    public int openStateFlagID;
    public int openStateLabBigID;
    public float openScrollPosY;

    public void fn_SetTutOpenState_Para(int flagID, int LabID, float posY)
    {
        this.openStateFlagID = flagID;
        this.openStateLabBigID = LabID;
        this.openScrollPosY = posY;
    }

    void Awake()
    {
        // Set in Awake, so other scripts can reach it from their own Start onwards.
        self = this;
        Debug.Log(self);
    }

    void Start()
    {

    }
    /// <summary>
    /// True when CurSceneMode is one of these five modes.
    /// </summary>
    public bool fn_isInFightUI(UI_ShowMode.SwitchedScene Scene)
    {
        return CurSceneMode == UI_ShowMode.SwitchedScene.H_Encounter ||
        CurSceneMode == UI_ShowMode.SwitchedScene.I_Contend ||
        CurSceneMode == UI_ShowMode.SwitchedScene.I2_Contend_GJ ||
        CurSceneMode == UI_ShowMode.SwitchedScene.J_Match ||
        CurSceneMode == UI_ShowMode.SwitchedScene.F_Friends;
    }

    public void fn_SetCurrentScene(UI_ShowMode.SwitchedScene Scene)
    {
        CurSceneMode = Scene;
    }
    /// <summary>
    /// Despite its name it darkens: alpha rises from 0 to 1 over about one second. The overlay is
    /// parented under the scene's root object named Canvas so it draws over it; with no such root
    /// it stays where it is.
    /// </summary>
    public IEnumerator IE_FadeOut(string SceneName)
    {
        var scene = SceneManager.GetSceneByName(SceneName);
        foreach (GameObject obj in scene.GetRootGameObjects())
            if (obj.name == "Canvas")
            {
                BlackFade.transform.SetParent(obj.transform);
                break;
            }
        BlackFade.gameObject.SetActive(true);
        BlackFade.alpha = 0;
        float delay = 0;
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime);
            BlackFade.alpha = delay;
            yield return null;
        }
    }
    public IEnumerator IE_FadeIn()
    {
        float delay = 1f;
        while (delay > 0f)
        {
            // Twice the fade-out speed, so the overlay clears in about half a second and is then
            // hidden.
            delay = Mathf.Clamp01(delay - Time.deltaTime * 2);
            BlackFade.alpha = delay;
            yield return null;
        }
        BlackFade.gameObject.SetActive(false);
    }

    public void fn_EnterUIScene()
    {
        StartCoroutine(IE_EnterUIScene());
    }
    IEnumerator IE_EnterUIScene()
    {
        yield return StartCoroutine(IE_FadeOut("BattleLand"));
        // Under BattleLand's canvas the fade belongs to that scene; it comes back under this
        // persistent object first, or the unload destroys it with the scene.
        BlackFade.transform.SetParent(transform, false);
        SceneManager.UnloadSceneAsync("BattleLand");
        SceneManager.LoadScene("MainUI", LoadSceneMode.Additive);
        yield return StartCoroutine(IE_FadeIn());
    }
}
