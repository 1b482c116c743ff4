/*
 * Plays the pre-battle title sequence and the black screen fades. Init sets the static instance,
 * and Start looks up the compass, its arrow and both title blocks, so the coroutines depend on
 * Start having run. fn_PlayTitel_Front runs the intro animation with timed sounds. If the panel is
 * still active, it then starts a hero voice line and spins the compass arrow to show who attacks
 * first. fn_PlayTitel_Last plays the exit animation and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;

public class BattleTitle : MonoBehaviour
{
    public static BattleTitle self;
    public Sprite[] Img_Offensive;

    RectTransform SiNan, Arrow, Titel_me, Titel_opp;
    GameObject Talk_me, Talk_opp;
    public AnimationCurve AnimCurve;
    public AnimationCurve TalkCurve;
    float RandomOffset;
    public Image Titel_BlackHide;
    void Awake()
    {
    }

    public void Init()
    {
        self = this;
    }

    void Start()
    {
        SiNan = transform.Find("SiNan").GetComponent<RectTransform>();
        Arrow = SiNan.Find("SiNan_Arrow").GetComponent<RectTransform>();
        Titel_me = transform.Find("TitelInfoShow_me").GetComponent<RectTransform>();
        Titel_opp = transform.Find("TitelInfoShow_opp").GetComponent<RectTransform>();
    }

    public IEnumerator PlaySiNan(bool offensive)
    {
        Sprite OffensiveP = offensive ? Img_Offensive[0] : Img_Offensive[1];
        transform.Find("Img_Offensive").GetComponent<Image>().sprite = OffensiveP;
        yield return new WaitForSeconds(0.5f);
        // With int arguments this returns 3, 4 or 5. The offensive side adds half a turn, then
        // 0.01 to 0.49 of a turn is added. So the fractional turn lies below one half for one side
        // and above it for the other; offensive with 4 and 0.2 gives 4.7 turns.
        float random = UnityEngine.Random.Range(3, 6);
        RandomOffset = (offensive ? random + 0.5f : random) + UnityEngine.Random.Range(0.01f, 0.49f);
        float ShowTime = 5;
        float Delay = 0;
        int SoundCount = 0;
        while (Delay < ShowTime)
        {
            Delay += Time.deltaTime;
            if (Delay > ShowTime)
                Delay = ShowTime;
            // Counts how many 0.04 steps the curve value has passed. A tick sound plays each time
            // that count changes.
            int soundCount = (int)(AnimCurve.Evaluate(Delay / ShowTime) / 0.04f);
            if (soundCount != SoundCount)
                MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_FastDaDa);
            SoundCount = soundCount;
            // The angle is negative, so the arrow turns clockwise by RandomOffset full turns
            // scaled by the curve value.
            float A = -360 * RandomOffset * AnimCurve.Evaluate(Delay / ShowTime);
            Arrow.localEulerAngles = new Vector3(0, 0, A);
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_EndRound);

        SiNan.gameObject.SetActive(false);
    }

    private IEnumerator fn_PlayVoice(bool me_opp)
    {
        yield return new WaitForSeconds(0.2f);
        // me_opp picks the player's title block, otherwise the opponent's. The same flag chooses
        // playerA or playerB for the hero id.
        RectTransform HeroPic = ((me_opp ? Titel_me : Titel_opp).transform.Find("HeroGroup/HeroPic")).GetComponent<RectTransform>();
        GameObject TalkObj = HeroPic.transform.Find("Talk").gameObject;
        TalkObj.SetActive(true);
        float delay = 0;

        int heroID = (int)(me_opp ? UI.inst.playerA() : UI.inst.playerB()).getDefinedProperty("heroID");
        string ClassName = heroID + JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, heroID, "className").ToString();
        // The clip path is "Voices/" followed by the hero id and that hero's className from the
        // skill table.
        AudioClip HeroEnter = Resources.Load<AudioClip>("Voices/" + ClassName);
        MainManager.self.fn_PlaySound(HeroEnter);
        float PicHeight = HeroPic.sizeDelta.y;
        // The picture pulses while the voice plays. delay cycles from 0 to 1 twice a second and
        // sets the height from TalkCurve, and the loop only ends once audio has stopped and the
        // height is back at its starting value.
        while (MainManager.self.audioSource.isPlaying || HeroPic.sizeDelta.y != PicHeight)
        {
            if (delay == 1)
                delay = 0;
            delay += Time.deltaTime * 2;
            if (delay > 1)
                delay = 1;
            HeroPic.sizeDelta = new Vector2(PicHeight, PicHeight * TalkCurve.Evaluate(delay));
            yield return null;
        }
        TalkObj.SetActive(false);
    }

    public IEnumerator fn_PlayTitel_Front(bool offensive)
    {
        gameObject.SetActive(true);
        Animation Anim = GetComponent<Animation>();
        Anim.Play("TitleAnim_In1");
        MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_DrumLong);
        yield return new WaitForSeconds(0.25f);
        MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_Blade);
        yield return new WaitForSeconds(0.75f);
        MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_Drum);
        while (Anim && Anim.isPlaying)
            yield return null;
        // The panel may have been hidden by CheckHideTitlePanel_ForRelogin during the intro. In
        // that case the voice and the compass spin are skipped.
        if (gameObject.activeSelf)
        {
            // Random.Range(0, 100) gives 0 to 99, so values 0 to 20 (21 of 100) choose the
            // player's own voice and the rest the opponent's.
            StartCoroutine(fn_PlayVoice(UnityEngine.Random.Range(0, 100) <= 20));
            yield return StartCoroutine(PlaySiNan(offensive));
            Anim.Play("TitleAnim_Mid1");
            while (Anim && Anim.isPlaying)
                yield return null;
        }
    }

    public IEnumerator fn_PlayTitel_Last()
    {
        Animation Anim = GetComponent<Animation>();
        Anim.Play("TitleAnim_Out1");
        while (Anim && Anim.isPlaying)
            yield return null;
        gameObject.SetActive(false);
    }

    public IEnumerator fn_BlackIn()
    {
        Titel_BlackHide.gameObject.SetActive(true);
        float delay = 0;
        // Alpha rises from 0 to 0.5 over half a second. fn_BlackOut runs the same ramp in reverse.
        while (delay < 1)
        {
            delay += Time.deltaTime * 2;
            if (delay > 1)
                delay = 1;
            Titel_BlackHide.color = new Color(0, 0, 0, delay / 2);
            yield return null;
        }
    }

    public void fn_ShowBlackHide()
    {
        Titel_BlackHide.gameObject.SetActive(true);
    }

    public IEnumerator fn_BlackOut()
    {
        Titel_BlackHide.gameObject.SetActive(true);
        float delay = 1;
        // Titel_BlackHide is checked on each frame and again after the loop, so the fade stops if
        // the overlay object is destroyed.
        while (Titel_BlackHide && delay > 0)
        {
            delay -= Time.deltaTime * 2;
            if (delay < 0)
                delay = 0;
            Titel_BlackHide.color = new Color(0, 0, 0, delay / 2);
            yield return null;
        }
        if (Titel_BlackHide)
            Titel_BlackHide.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sometimes it is possible that you are kicked out when you are watching battle
    /// </summary>
    public void CheckHideTitlePanel_ForRelogin()
    {
        if (gameObject.activeSelf)
            gameObject.SetActive(false);
    }

}
