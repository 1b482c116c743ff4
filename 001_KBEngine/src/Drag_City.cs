/*
 * Drives a parallax city map and its sign buttons. Drags and sideways gyroscope acceleration feed
 * Damp, which Update decays and passes to OnDragRun to shift CurRata between two extreme poses of
 * the sky, city and gate layers. Each frame the sign buttons follow their parents, and the outline
 * image under the picked parent brightens while the rest fade. The signs can be faded in or out
 * together, revealed one at a time, or clicked to enter a scene through UIShowScript.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Drag_City : MonoBehaviour, IDragHandler, IDropHandler
{
    //=============== 城市旋转
    public float MaxPos = 2;
    /// <summary>
    /// MaxPos and MaxRot are the x offset and z rotation reached at either end of CurRata's 0..1
    /// range.
    /// </summary>
    public float MaxRot = 0.6f;
    public float SkyMotion = 1.0f;
    public float GateMotion = 0.5f;
    public bool ReduceGateWarp = true;
    public RectTransform CityUp;
    public RectTransform CityDown;
    public RectTransform CityGate;
    static Gyroscope gyro;
    RectTransform CityPlane;
    float PosY1;
    float PosY2;
    float PosY3;
    float SkyPosOffset;
    float CityPosOffset;
    float GatePosOffset;
    /// <summary>
    /// Blend between the two extreme poses; 0.5 is the centred pose, where both offsets are 0, and
    /// Start applies it at once.
    /// </summary>
    float CurRata = 0.5f;

    /// <summary>
    /// Horizontal velocity fed by drags and the gyroscope, decayed each frame in Update.
    /// </summary>
    [HideInInspector]
    public float Damp;


    //============= 大地图UI
    public RectTransform[] ButtonParentArray = new RectTransform[7];
    /// <summary>
    /// Indexed in step with ButtonParentArray, so both need the same length; each button is moved
    /// to its parent's position.
    /// </summary>
    public RectTransform[] ButtonArray = new RectTransform[7];
    /// <summary>
    /// Base colour of the outline images; its alpha is also the floor that fn_SetOutlineAlpha fades
    /// them down to.
    /// </summary>
    Color LineColor = new Color(1, 0.95f, 0.85f, 0f);
    public AnimationCurve ShowCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(3, 1));

    bool Button_OnOff = true;
    float CurValue = 1;
    public UI_ShowMode UIShowScript;
    public MainSound SoundScript;

    public GameObject ArenaLock;

    void Start()
    {
        PosY1 = CityUp.anchoredPosition.y;
        PosY2 = CityDown.anchoredPosition.y;
        PosY3 = CityGate.anchoredPosition.y;
        SkyPosOffset = CityUp.anchoredPosition.x;
        CityPosOffset = CityDown.anchoredPosition.x;
        GatePosOffset = CityGate.anchoredPosition.x;
        gyro = Input.gyro;
        gyro.enabled = true;
        OnDragRun(0);
        fn_ResetOutlineAlpha();
    }
    public GameObject pickObj;

    public GameObject backObj;
    public void OnDrag(PointerEventData eventData)
    {
        pickObj = eventData.pointerCurrentRaycast.gameObject;
        // Leaving every button parent clears backObj, so coming back onto one plays its jump
        // animation again.
        if (pickObj == null || !ButtonParentArray.Contains(pickObj.GetComponent<RectTransform>()))
        {
            backObj = null;
        }
        if (eventData.delta.x != 0)
        {
            // Replaces Damp rather than adding to it: a 10 px drag gives Damp 3, which Update then
            // decays and applies.
            Damp = eventData.delta.x * 0.3f;
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        pickObj = null;
        backObj = null;
    }

    void fn_ResetOutlineAlpha()
    {
        for (int i = 0; i < ButtonParentArray.Length; i++)
        {
            Transform Temp = ButtonParentArray[i];
            if (Temp.childCount > 0)
            {
                Temp.GetChild(0).GetComponent<Image>().color = LineColor;
            }
        }
    }
    void fn_SetOutlineAlpha()
    {
        for (int i = 0; i < ButtonParentArray.Length; i++)
        {
            Transform Temp = ButtonParentArray[i];
            if (Temp.childCount > 0)
            {
                Image LineImg = Temp.GetChild(0).GetComponent<Image>();
                // The picked outline gains 0.1 alpha per frame up to 1, about 10 frames from 0;
                // the others lose 0.05 per frame down to LineColor.a.
                if (pickObj != null && pickObj.transform == Temp)
                {
                    LineImg.color = new Color(LineColor.r, LineColor.g, LineColor.b, Mathf.Clamp(LineImg.color.a + 0.1f, LineColor.a, 1));
                    // Text_Jump plays only on the frame the picked object changes, not on every
                    // frame it stays picked.
                    if (pickObj != backObj)
                    {
                        ButtonArray[i].GetComponent<Animator>().Play("Text_Jump");
                    }
                    backObj = pickObj;
                }
                else
                {
                    LineImg.color = new Color(LineColor.r, LineColor.g, LineColor.b, Mathf.Clamp(LineImg.color.a - 0.05f, LineColor.a, 1));
                }
            }
        }
    }
    void OnDragRun(float DtX)
    {
        // Example: DtX 2.76 moves CurRata by 0.00552; at CurRata 1 the layers sit at +MaxPos and
        // +MaxRot, at 0 at the negatives.
        CurRata += DtX * 0.002f;
        CurRata = Mathf.Clamp01(CurRata);
        float SinX = Mathf.Lerp(-MaxPos, MaxPos, CurRata);
        float CosX = Mathf.Lerp(-MaxRot, MaxRot, CurRata);
        CityUp.anchoredPosition = new Vector2(SinX + SkyPosOffset, PosY1);
        // The sky turns opposite to the city, scaled by SkyMotion, and the gate shifts by
        // GateMotion of the offset.
        CityUp.eulerAngles = new Vector3(0, 0, -CosX * SkyMotion);
        CityDown.anchoredPosition = new Vector2(SinX + CityPosOffset, PosY2);
        CityDown.eulerAngles = new Vector3(0, 0, CosX);
        CityGate.anchoredPosition = new Vector2(SinX * GateMotion + GatePosOffset, PosY3);
        for (int i = 0; i < ButtonParentArray.Length; i++)
        {
            ButtonArray[i].position = ButtonParentArray[i].position;
        }
        if (ReduceGateWarp)
        {
            // eulerAngles.z reads back in 0..360, so 359.4 becomes -0.6 and is halved to -0.3,
            // tilting the gate half as much as the city.
            float AngleY = CityDown.eulerAngles.z;
            float AdjustAngle = (AngleY > 180 ? AngleY - 360 : AngleY) * 0.5f;
            CityGate.eulerAngles = Vector3.forward * AdjustAngle;
        }
    }

    public void fn_ShowAllButtons(Text ButtonText)
    {
        Button_OnOff = !Button_OnOff;
        ButtonText.text = Button_OnOff ? "隐藏路标" : "显示路标";
        // Both fades were started by name, so they can be stopped by name before the new fade
        // begins.
        StopCoroutine("IE_ShowButtons");
        StopCoroutine("IE_ShowOneButton");
        StartCoroutine("IE_ShowButtons", Button_OnOff ? 1 : 0);
    }
    /// <summary>
    /// 显示所有按钮
    /// </summary>
    public IEnumerator IE_ShowButtons(float TargetValue)
    {
        // MoveTowards lands exactly on the target, so the loop ends; at 5 per second a full fade
        // takes 0.2 seconds. Line alpha is CurValue scaled by LineColor.a.
        while (CurValue != TargetValue)
        {
            CurValue = Mathf.MoveTowards(CurValue, TargetValue, Time.deltaTime * 5);
            for (int i = 0; i < ButtonArray.Length; i++)
            {
                ButtonArray[i].GetComponent<CanvasGroup>().alpha = CurValue;
            }
            for (int i = 0; i < ButtonParentArray.Length; i++)
            {
                if (ButtonParentArray[i].childCount > 0)
                {
                    ButtonParentArray[i].GetChild(0).GetComponent<Image>().color = new Color(LineColor.r, LineColor.g, LineColor.b, CurValue * LineColor.a);
                }
            }
            yield return null;
        }
    }
    /// <summary>
    /// 显示单个按钮
    /// </summary>
    public IEnumerator IE_ShowOneButton(int ButtonIndex)
    {
        // Expects the parent at ButtonIndex to have at least one child holding the outline image;
        // the reveal follows ShowCurve over 3 seconds.
        CanvasGroup Bt_Canvas = ButtonArray[ButtonIndex].GetComponent<CanvasGroup>();
        Image LineImg = ButtonParentArray[ButtonIndex].GetChild(0).GetComponent<Image>();
        float Delay = 0;
        float TargetValue = 3;
        while (Delay != TargetValue)
        {
            Delay = Mathf.MoveTowards(Delay, TargetValue, Time.deltaTime);
            Bt_Canvas.alpha = ShowCurve.Evaluate(Delay);
            LineImg.color = new Color(LineColor.r, LineColor.g, LineColor.b, ShowCurve.Evaluate(Delay) * LineColor.a);
            yield return null;
        }
    }

    public void fn_ResetButtonAll()
    {
        Damp = 0;
        pickObj = null;
        fn_ResetOutlineAlpha();
        for (int i = 0; i < ButtonArray.Length; i++)
        {
            ButtonArray[i].localScale = Vector3.one;
        }

        // While signs are hidden, alpha is forced back to 0, undoing any single reveal made by
        // fn_ClickMainButton.
        if (!Button_OnOff)
        {
            for (int i = 0; i < ButtonArray.Length; i++)
            {
                ButtonArray[i].GetComponent<CanvasGroup>().alpha = 0;
            }
            for (int i = 0; i < ButtonParentArray.Length; i++)
            {
                if (ButtonParentArray[i].childCount > 0)
                {
                    ButtonParentArray[i].GetChild(0).GetComponent<Image>().color = new Color(LineColor.r, LineColor.g, LineColor.b, 0);
                }
            }
        }
    }

    public void fn_ClickMainButton(int ButtonIndex)
    {
        CanvasGroup Bt_Canvas = ButtonArray[ButtonIndex].GetComponent<CanvasGroup>();
        // Alpha below 0.2 counts as hidden and is revealed; above 0.5 counts as shown and is
        // entered; clicks in between, mid-fade, are ignored.
        if (Bt_Canvas.alpha < 0.2f)
        {
            SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDa, true);
            StartCoroutine("IE_ShowOneButton", ButtonIndex);
        }
        else if (Bt_Canvas.alpha > 0.5f)
        {
            // Indices 0 to 5 enter a scene, 5 with the gate sound; 6 and above open the settings
            // scene.
            if (ButtonIndex < 6)
            {
                if (ButtonIndex != 5)
                {
                    SoundScript.fn_PlayEffectSound(SoundScript.Sound_Enter, true);
                }
                else
                {
                    SoundScript.fn_PlayEffectSound(SoundScript.Sound_Gate, true);
                }
                UIShowScript.Click_QuickEnterScene(ButtonIndex);
            }
            else
            {
                SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDa, true);
                UIShowScript.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.O_Setting, false);
            }
        }
    }
    void Update()
    {
        if (this)
        {
            // Sideways gyro acceleration adds to Damp each frame; while |Damp| exceeds 0.001 it
            // shrinks by 0.92 per frame, e.g. 3, 2.76, 2.54, and moves the city.
            Damp += gyro.userAcceleration.x * 2;
            if (Mathf.Abs(Damp) > 0.001f)
            {
                Damp *= 0.92f;
                OnDragRun(Damp);
            }
            if (Input.GetMouseButtonDown(0))
            {
                pickObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            }
            if (Input.GetMouseButtonUp(0))
            {
                pickObj = null;
                backObj = null;
            }
            fn_SetOutlineAlpha();
        }
    }
}
