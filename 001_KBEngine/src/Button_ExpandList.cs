/*
 * Slides a side list panel between an open x of 0 and a closed x of 720 when the button is
 * clicked. During the move it plays a sound, runs an animator on the challenge button and shows a
 * blocking overlay. OnPointerClick flips ListOnOff first and then starts IE_MoveList, which reads
 * that flag to pick the sound, curve and speed. isListMove drops further clicks until the
 * coroutine finishes. People_Talk, set from outside, decides whether CourtButtons stays visible
 * and which sibling slot it takes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class Button_ExpandList : MonoBehaviour, IPointerClickHandler
{
    //展开收起右边列表工具按钮，主要用于：民间讲课
    public MainSound SoundScript;

    public AudioClip OpenSound;
    public AudioClip CloseSound;
    public RectTransform ListFrame;
    public RectTransform CourtButtons;

    public RectTransform ChallengeButton; //挑战界面改动
    private Animator ChallengeButtonAnim;
    public GameObject Shelter_Rect;
    [HideInInspector]
    public bool ListOnOff;

    public AnimationCurve MoveCurveOpen = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public AnimationCurve MoveCurveClose = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    private bool isListMove;

    private bool People_Talk = true;

    public void Click_SetPeopleTalk(bool SetValue)
    {
        People_Talk = SetValue;
    }

    private void Awake()
    {
        if (ChallengeButton)
        {
            ChallengeButtonAnim = ChallengeButton.GetComponent<Animator>();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!isListMove)
        {
            ListOnOff = !ListOnOff;
            // ListOnOff is already flipped here, so true means open toward x 0 and false means
            // close toward x 720.
            StartCoroutine(IE_MoveList(ListOnOff ? 0 : 720));
        }
    }

    /// 新手开门后，再自动打开门侧边菜单
    public void fn_SetListOn()
    {
        // Only the flag and the frame's visibility change; anchoredPosition stays as it is, so the
        // next click closes from wherever the panel sits.
        ListOnOff = true;
        ListFrame.gameObject.SetActive(true);
    }

    public IEnumerator IE_MoveList(int TargetValue)
    {
        isListMove = true;
        Shelter_Rect.SetActive(true);
        ListFrame.gameObject.SetActive(true);
        float MoveSpeed = 0f;
        AnimationCurve CurCurve;
        if (ListOnOff) //打开列表
        {
            SoundScript.fn_PlayEffectSound(OpenSound, true);
            if (ChallengeButton)
            {
                ChallengeButtonAnim.Play("Base Layer.OpenButton");
            }

            if (CourtButtons) // 在主页面，跳到上层显示
            {
                if (People_Talk)
                {
                    CourtButtons.SetSiblingIndex(2);
                }
                else
                {
                    CourtButtons.SetSiblingIndex(1);
                }
            }

            CurCurve = MoveCurveOpen;
            // TimeProceed advances by deltaTime times this speed, so opening takes 1 / 1.25 = 0.8
            // s and closing 1 / 2 = 0.5 s.
            MoveSpeed = 1.25f;
        }
        else
        {
            SoundScript.fn_PlayEffectSound(CloseSound, true);
            if (ChallengeButton)
            {
                ChallengeButtonAnim.Play("Base Layer.CloseButton");
            }

            if (CourtButtons && !People_Talk) // 在主页面
            {
                CourtButtons.gameObject.SetActive(true);
                CourtButtons.SetSiblingIndex(1);
            }

            CurCurve = MoveCurveClose;
            MoveSpeed = 2f;
        }

        // The start x is read once, so every frame lerps from the same origin with the curve
        // output as the fraction of the way.
        float CurPosX = ListFrame.anchoredPosition.x;
        float TimeProceed = 0f;
        while (TimeProceed < 1f)
        {
            TimeProceed = Mathf.MoveTowards(TimeProceed, 1f, Time.deltaTime * MoveSpeed);
            float NewPosX = Mathf.Lerp(CurPosX, TargetValue, CurCurve.Evaluate(TimeProceed));
            ListFrame.anchoredPosition = new Vector2(NewPosX, 0f);
            yield return null;
        }

        // Snaps to the exact target in case the curve does not end at 1.
        ListFrame.anchoredPosition = new Vector2(TargetValue, 0f);
        if (ListOnOff)
        {
            // When People_Talk is false, the court buttons are hidden once the list is open and
            // shown again in slot 1 when it closes.
            if (CourtButtons && !People_Talk) // 不是讲课状态
            {
                CourtButtons.gameObject.SetActive(false);
                CourtButtons.SetSiblingIndex(2);
            }
        }
        else
        {
            ListFrame.gameObject.SetActive(false);
        }

        Shelter_Rect.SetActive(false);
        isListMove = false;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            fn_SetListOn();
        }
    }
}
