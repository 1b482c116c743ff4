/*
 * Handles presses on the door's raw image. Each press plays a knock. On the first find (CurFindNum
 * 0) the third press opens the door, and on later finds every press opens it. Opening goes through
 * IE_DelayOpen, which turns picking off, waits 0.1 s, then, if there is enough money, requests a
 * find result and pulses the gate's scale. fn_ResetAnimation turns picking back on and rewinds the
 * door animation and bloom. Call_PlayAnimation plays the door forward or backward while driving
 * bloom from its progress. The fn_Knock methods check knock rhythms over ring buffers of tap
 * times.
 */
using KBEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/*敲门（有钱拿钱）
3秒敲三次，每次时间不确定，0.1-1秒
*/
public class Touch3DDoor : MonoBehaviour,IPointerDownHandler
{
    public MainSound SoundScript;
    public Finding FindScript;
    public Transform Gate;
    public AudioClip Sound_Knock;
    public AudioClip Sound_OpenDoor;

    //Knock1暴击门专用
    float[] Knock1Taps = new float[5];
    //Knock2仙门专用
    float[] Knock2Taps = new float[6];
    //Knock3古门专用
    float[] Knock3Taps = new float[5];

    //Knock0仅用来显示查找次数
    float[] Knock0Taps = new float[7];

    /// <summary>
    /// The rhythm counters start at -1 so the first increment writes slot 0. Knock0Count counts
    /// presses from 0.
    /// </summary>
    int Knock0Count = 0;
    int Knock1Count = -1;
    int Knock2Count = -1;
    int Knock3Count = -1;

    bool Reset = true;
    float LastDownTime = 0;

    [HideInInspector]
    public Animation Temp_AnimDoor;
    public PostEffectsBase BloomPEB;
    ParticleSystem PS_Ray;

    void Start()
    {
        // Gate must have a child named PS_HolyRay; fn_PlayRayFX restarts this effect.
        PS_Ray = Gate.Find("PS_HolyRay").GetComponent<ParticleSystem>();
    }

    //显示任意一个门源  Finding.fn_InitRandomModel
    public void fn_ShowRandomModel(int modelID)
    {
        // modelID is 1-based. After the decrement, only child modelID of Door_L and of Door_R
        // stays active, e.g. modelID 2 shows child 1 on both sides.
        modelID--;
        Transform tempDoorL = Temp_AnimDoor.transform.Find("Door_L");
        foreach (Transform item in tempDoorL)
        {
            item.gameObject.SetActive(false);
        }
        tempDoorL.GetChild(modelID).gameObject.SetActive(true);

        Transform tempDoorR = Temp_AnimDoor.transform.Find("Door_R");
        foreach (Transform item in tempDoorR)
        {
            item.gameObject.SetActive(false);
        }
        tempDoorR.GetChild(modelID).gameObject.SetActive(true);
    }

    //由UGUI的RawImage3D button触发事件到这里
    public void OnPointerDown(PointerEventData eventData)
    {
        //10.12  策划需求改了，要求必须一次成功，改为策划都能触发的一样规则
        SoundScript.fn_PlayEffectSound(Sound_Knock);
        // On the first find only the third press opens; presses after that do nothing until
        // fn_ResetAnimation zeroes the count. The knock sound plays on every press either way.
        if (Finding.self.CurFindNum == 0)
        {
            Knock0Count++;
            if (Knock0Count == 3)
                StartCoroutine(IE_DelayOpen(0));
        }
        else
            StartCoroutine(IE_DelayOpen(0));
    }

    void fn_Knock0()
    {
        Knock0Count++;
        // Opens with mode -1 on exactly the sixth call.
        if (Knock0Count == 6)
            StartCoroutine(IE_DelayOpen(-1));
    }

    /// <summary>
    /// Records each tap in a 5-slot buffer and checks once five taps exist. Gaps are compared
    /// pairwise, newest to oldest, and each difference is divided by the newest gap, which must be
    /// 0.2–0.5 s; any ratio above 0.2 fails. E.g. taps at 0, 0.3, 0.6, 0.9, 1.2 give equal 0.3 s
    /// gaps, so mode 1 opens. Pass or fail, the buffer and counter are cleared.
    /// </summary>
    void fn_Knock1()
    {
        int tempCountNum = 5;
        Knock1Count++;
        int NowCount = Knock1Count % tempCountNum;
        //真实时间
        Knock1Taps[NowCount] = Time.time;
        //比较tempCountNum+1个时间点，判断tempCountNum个时间段(从第二次敲门开始判断，故-1)

        if (Knock1Count >= tempCountNum - 1)
        {
            bool Knocked = true;
            float Knock1TotleTime, TempTime, curTime;
            //总时间
            Knock1TotleTime = Knock1Taps[NowCount] - Knock1Taps[(NowCount + tempCountNum - 1) % tempCountNum];

            TempTime = 0;
            for (int i = tempCountNum - 1; i > 0; i--)
            {
                int nowTempNum = (NowCount + i) % tempCountNum;
                float StartTime = Knock1Taps[(nowTempNum + 1) % tempCountNum];
                float EndTime = Knock1Taps[nowTempNum];
                if (i < tempCountNum - 1)
                {
                    curTime = StartTime - EndTime;
                    //判断时间可容忍差 = 时间差/总时间
                    float fFrequency = Mathf.Abs(TempTime - curTime) / Knock1TotleTime;
                    //(可容忍差必须低于0.2 || 总间隔时间必须)&& Knock1Total时间段200毫秒至500毫秒
                    if (fFrequency > 0.2f || Knock1TotleTime < 0.2f || Knock1TotleTime > 0.5f)
                    {
                        Knocked = false;
                        break;
                    }
                }
                TempTime = StartTime - EndTime;
            }
            Knock1Count = -1;
            Knock1Taps = new float[tempCountNum];
            if (Knocked)
                StartCoroutine(IE_DelayOpen(1));
        }
    }

    /// <summary>
    /// Same check with six taps. The gap between the third and fourth taps is halved before
    /// comparing, so it must be twice the others, and the newest gap must be 0.15–0.5 s. E.g. taps
    /// at 0, 0.2, 0.4, 0.8, 1.0, 1.2 pass and open mode 2.
    /// </summary>
    void fn_Knock2()
    {
        int tempCountNum = 6;
        Knock2Count++;
        int NowCount = Knock2Count % tempCountNum;
        //真实时间
        Knock2Taps[NowCount] = Time.time;
        //比较tempCountNum+1个时间点，判断tempCountNum个时间段(从第二次敲门开始判断，故-1)

        if (Knock2Count >= tempCountNum - 1)
        {
            bool Knocked = true;
            float Knock2TotleTime, TempTime, curTime;
            //总时间
            Knock2TotleTime = Knock2Taps[NowCount] - Knock2Taps[(NowCount + tempCountNum - 1) % tempCountNum];
            TempTime = 0;
            for (int i = tempCountNum - 1; i > 0; i--)
            {
                int nowTempNum = (NowCount + i) % tempCountNum;
                float StartTime = Knock2Taps[(nowTempNum + 1) % tempCountNum];
                float EndTime = Knock2Taps[nowTempNum];
                if (i < tempCountNum - 1)
                {
                    curTime = StartTime - EndTime;
                    //间隔2时长是间隔1时长 * 2
                    if (i == 3)
                        curTime /= 2;
                    //判断时间可容忍差 = 时间差/总时间
                    float fFrequency = Mathf.Abs(TempTime - curTime) / Knock2TotleTime;
                    //(可容忍差必须低于0.2 || 总间隔时间必须)&& Knock2Total时间段150毫秒至500毫秒
                    if (fFrequency > 0.2f || Knock2TotleTime < 0.15f || Knock2TotleTime > 0.5f)
                    {
                        Knocked = false;
                        break;
                    }
                }
                TempTime = StartTime - EndTime;
                //间隔2时长是间隔1时长 * 2
                if (i == 3)
                    TempTime /= 2;
            }
            Knock2Count = -1;
            Knock2Taps = new float[tempCountNum];
            if (Knocked)
                StartCoroutine(IE_DelayOpen(2));
        }
    }

    /// <summary>
    /// Same check with five taps, a 0.3 tolerance and a newest gap of 0.15–0.8 s. The two middle
    /// gaps are doubled, so they must be half the outer ones. E.g. taps at 0, 0.4, 0.6, 0.8, 1.2
    /// pass and open mode 3.
    /// </summary>
    void fn_Knock3()
    {
        int tempCountNum = 5;
        Knock3Count++;
        int NowCount = Knock3Count % tempCountNum;
        //真实时间
        Knock3Taps[NowCount] = Time.time;
        //比较tempCountNum+1个时间点，判断tempCountNum个时间段(从第二次敲门开始判断，故-1)

        if (Knock3Count >= tempCountNum - 1)
        {
            bool Knocked = true;
            float Knock3TotleTime, TempTime, curTime;
            //总时间
            Knock3TotleTime = Knock3Taps[NowCount] - Knock3Taps[(NowCount + tempCountNum - 1) % tempCountNum];
            TempTime = 0;
            for (int i = tempCountNum - 1; i > 0; i--)
            {
                int nowTempNum = (NowCount + i) % tempCountNum;
                float StartTime = Knock3Taps[(nowTempNum + 1) % tempCountNum];
                float EndTime = Knock3Taps[nowTempNum];
                if (i < tempCountNum - 1)
                {
                    curTime = StartTime - EndTime;
                    //间隔3时长是间隔1时长 / 2
                    if (i == 2 || i == 3)
                        curTime *= 2;
                    //判断时间可容忍差 = 时间差/总时间
                    float fFrequency = Mathf.Abs(TempTime - curTime) / Knock3TotleTime;
                    //(可容忍差必须低于0.3 || 总间隔时间必须)&& Knock3Total时间段150毫秒至800毫秒
                    if (fFrequency > 0.3f || Knock3TotleTime < 0.15f || Knock3TotleTime > 0.8f)
                    {
                        Knocked = false;
                        break;
                    }
                }
                TempTime = StartTime - EndTime;
                //间隔3时长是间隔1时长 / 2
                if (i == 2 || i == 3)
                    TempTime *= 2;
            }
            Knock3Count = -1;
            Knock3Taps = new float[tempCountNum];
            if (Knocked)
                StartCoroutine(IE_DelayOpen(3));
        }
    }

    IEnumerator IE_DelayOpen(int OpenMode)
    {
        // Picking is turned off before the wait, so presses during the delay can't start a second
        // open. It stays off until fn_ResetAnimation, even when fn_OpenDoor returns early.
        fn_SetRawImagePickable(false);
        yield return new WaitForSeconds(0.1f);
        fn_OpenDoor(OpenMode);
    }

    //由调试界面button触发事件到这里
    public void Click_Button_KnockDoor()
    {
        // This debug path skips press counting and opens with mode 0 after the delay.
        SoundScript.fn_PlayEffectSound(Sound_Knock);
        StartCoroutine(IE_DelayOpen(0));
    }

    void fn_OpenDoor(int OpenMode)
    {
        // Without enough money, no result is requested and no pulse plays.
        if (!Finding.self.fn_CheckMoneyEnough())
            return;
        //发送请求结果
        FindScript.fn_reqFindResult(OpenMode);
        Debug.Log("敲门模式：" + OpenMode);
        // The coroutine is started by name so StopCoroutine(string) can find it. Stopping it first
        // restarts the pulse instead of running two at once.
        StopCoroutine("IE_ZoomTrans");
        StartCoroutine("IE_ZoomTrans", Gate);
    }

    IEnumerator IE_ZoomTrans(Transform trans)
    {
        trans.localScale = Vector3.one;
        float delay = 0;
        while (delay < 0.3f)
        {
            delay += Time.deltaTime;
            // PingPong over 0.15 s grows the scale to 1 + 0.15/15 = 1.01 at 0.15 s and brings it
            // back toward 1 at 0.3 s.
            trans.localScale = Vector3.one * (1 + Mathf.PingPong(delay, 0.15f) / 15);
            yield return null;
        }
    }

    /// <summary>
    /// Forward plays at 0.02×playSpeed with the door sound. Backward starts at the clip's end at
    /// -0.01×playSpeed, taking twice as long. Each frame, normalized time t drives bloom: at t=0.5,
    /// threshold is 0.7, intensity 1.25 and blur 2.25. It must be run through StartCoroutine.
    /// </summary>
    public IEnumerator Call_PlayAnimation(float playSpeed, bool Front_Back = true)
    {
        AnimationState Anim = Temp_AnimDoor["OpenDoor"];
        BloomOptimized Bloom = BloomPEB.GetComponent<BloomOptimized>();
        if (Front_Back)
        {
            SoundScript.fn_PlayEffectSound(Sound_OpenDoor, true);
            Anim.speed = 0.02f * playSpeed;
        }
        else
        {
            Anim.speed = -0.01f * playSpeed;
            Anim.time = Anim.length;
        }
        Temp_AnimDoor.Play();
        while (Temp_AnimDoor.isPlaying)
        {
            float time = Anim.time / Anim.length;
            Bloom.threshhold = Mathf.Lerp(0.9f, 0.5f, time);
            Bloom.intensity = Mathf.Lerp(0f, 2.5f, time);
            Bloom.blurSize = Mathf.Lerp(1, 3.5f, time);
            yield return null;
        }
    }

    public void fn_PlayRayFX()
    {
        // Stopping first makes Play restart the effect from the beginning even if it is still
        // running.
        PS_Ray.Stop();
        PS_Ray.Play();
    }
    public void fn_SetRawImagePickable(bool pick)
    {
        GetComponent<RawImage>().raycastTarget = pick;
    }
    /// <summary>
    /// Rearms the door: clears the first-find press count, turns picking back on and holds the open
    /// animation at time 0 with speed 0. Bloom is set to threshold 0.9, intensity 1 and blur 1.
    /// </summary>
    public void fn_ResetAnimation()
    {
        Knock0Count = 0;
        fn_SetRawImagePickable(true);
        AnimationState Anim = Temp_AnimDoor["OpenDoor"];
        BloomOptimized Bloom = BloomPEB.GetComponent<BloomOptimized>();
        Anim.speed = 0;
        Temp_AnimDoor.Play();
        Anim.time = 0;
        Bloom.threshhold = 0.9f;
        Bloom.intensity = 1f;
        Bloom.blurSize = 1f;
    }
}
