/*
 * Plays interface sound effects and scene background music through two AudioSources, one on this
 * object and one on its first child, reached from other code through the static self reference. A
 * scene value is mapped to a clip by fn_SelectBGM and handed to fn_Play_BGM, which resets volume
 * to the global setting before each change. To play a short one-shot track, fn_SetCurBGM snapshots
 * the current clip, IE_PlayBGM_Part plays the finding track once, and fn_PlayCurBGM fades out and
 * resumes the snapshot looping.
 */
using System.Collections;
using UnityEngine;

public class MainSound : MonoBehaviour
{

    static public MainSound self;
	AudioSource Audio_Effect;
    AudioSource Audio_BGM;

    [Header("Back Ground Music")]
    public AudioClip BG_City, BG_Court, BG_Home, BG_Shop, BG_Arena, BG_Map, BG_Tut, BG_Encounter;
    [Header("Back Ground Music Part")]
    public AudioClip BG_Finding, BG_FindSucceed, BG_FindFail;

    [Header("Effect Sound")]
    public AudioClip Sound_Click,Sound_Close, Sound_Gate, Sound_DaDa, Sound_DaDaFast, Sound_Dong
    , Sound_Enter
    , Sound_Down
    , Sound_Up
    , Sound_Cancel  ,Sound_ListOpen, Sound_ListClose , Sound_Tips, Sound_Tips_Talks, Sound_Coin, Sound_Gold
    , Sound_Drum, Sound_Drum3, Sound_CollisionDB
    ,Sound_Awards
    ,Sound_Bubble
    ,Sound_OppVoice_1
    ,Sound_OppVoice_3
    ,Sound_Sharp
    ,Sound_RenShen
    ,Sound_Strength
    ,Sound_Weaken
    ,Sound_Xiao;
	

	void Awake()
	{
        self = this;
		// Effects use the AudioSource on this object and music the one on child 0, so the prefab
		// needs both.
		Audio_Effect = GetComponent<AudioSource>();
        Audio_BGM = transform.GetChild(0).GetComponent<AudioSource>();

        fn_SetVolume();

        Audio_BGM.Play();
    }

    public void fn_SetVolume()
    {
        Audio_Effect.volume = Audio_BGM.volume  = UI.inst.fn_GetGlobalVolume();
    }
    
    public void Click_PlayEffectSound(AudioClip CurSound)
    {
        fn_PlayEffectSound(CurSound);
    }
    public void fn_PlayEffectSound(AudioClip CurSound, bool AllowRepeat = true)
    {
        // Only skips when AllowRepeat is false and the same clip is already playing; every other
        // case restarts the source with the new clip.
        if (AllowRepeat || !Audio_Effect.isPlaying
            || ((!AllowRepeat)&& Audio_Effect.isPlaying && Audio_Effect.clip != CurSound))
        {
            Audio_Effect.Stop();
            Audio_Effect.clip = CurSound;
            Audio_Effect.Play();
        }
    }
    public void fn_ClickSound()
	{
        // PlayOneShot layers the click over whatever is playing without replacing the source's
        // clip.
        Audio_Effect.PlayOneShot(Sound_Click);
	}
	public void fn_ClickDaDa()
	{
        Audio_Effect.PlayOneShot(Sound_DaDa);
    }

    public void fn_CloseSound()
    {
        Audio_Effect.clip = Sound_Close;
        Audio_Effect.Play();
    }

    public AudioClip fn_SelectBGM(UI_ShowMode.SwitchedScene Scene)
    {
        // Scenes with no case keep null, which fn_Play_BGM ignores, so the current music carries
        // on.
        AudioClip CurBGM = null;
        switch (Scene)
        {
            case UI_ShowMode.SwitchedScene.A_MainCity:      // 메인화면
                CurBGM = BG_City;
                break;
            case UI_ShowMode.SwitchedScene.C_Court:      // 전하전
                CurBGM = BG_Court;
                break;
            case UI_ShowMode.SwitchedScene.D_Home:      // 가정생활
                CurBGM = BG_Home;
                break;
            case UI_ShowMode.SwitchedScene.G_Shop:
                CurBGM = BG_Shop;
                break;
            case UI_ShowMode.SwitchedScene.J_Match:
                CurBGM = BG_Arena;
                break;
            case UI_ShowMode.SwitchedScene.M_Map:
                CurBGM = BG_Map;
                break;
            case UI_ShowMode.SwitchedScene.M_Illusory:
                CurBGM = BG_Tut;
                break;
            case UI_ShowMode.SwitchedScene.T_Tutorial:
                CurBGM = BG_Tut;
                break;
            case UI_ShowMode.SwitchedScene.M_Expedition:      // 탐색전
                CurBGM = BG_Map;
                break;
            case UI_ShowMode.SwitchedScene.H_Encounter:
                CurBGM = BG_Encounter;
                break;

            case UI_ShowMode.SwitchedScene.P_KeXiangJu:
                break;

            case UI_ShowMode.SwitchedScene.B_HeroSetting:
                break;

            case UI_ShowMode.SwitchedScene.E_Guide:
                break;
            case UI_ShowMode.SwitchedScene.F_Friends:
                break;
        }
        return CurBGM;
    }

    public IEnumerator IE_FadeBGM_Off(float FadeTime)
    {
        float FadeVolume = 1;
        while (FadeVolume > 0)
        {
            FadeVolume = Mathf.Clamp01(FadeVolume - (Time.deltaTime / FadeTime));
            // The multiplier shrinks linearly, but it compounds on the volume. With FadeTime 0.3
            // and 0.1 s frames, the factors are 0.667, 0.333 and 0, so volume goes 1 to 0.667,
            // 0.222 and 0. The clip is left playing, silent.
            Audio_BGM.volume *= FadeVolume;
            yield return null;
        }
    }
    public void fn_Play_BGM(AudioClip CurSound, bool isLoop = false)
    {
        // The volume is restored before the early return, which also undoes a previous fade-out.
        Audio_BGM.volume = UI.inst.fn_GetGlobalVolume();
        // A looping request for the clip already playing is left alone; non-looping calls always
        // restart.
        if (CurSound == null || (isLoop && CurSound == Audio_BGM.clip && Audio_BGM.isPlaying))
            return;

            Audio_BGM.Stop();
            Audio_BGM.clip = CurSound;
            Audio_BGM.loop = isLoop;
            Audio_BGM.Play();

        
    }


    AudioClip CurBGM;
    public void fn_SetCurBGM()
    {
        CurBGM = Audio_BGM.clip;
    }

    /// <summary>
    /// True while the finding track plays, for callers to poll.
    /// </summary>
    public bool isPlayingPart;

    public IEnumerator IE_PlayBGM_Part()
    {
        isPlayingPart = true;

        // 페이드아웃
        yield return StartCoroutine(IE_FadeBGM_Off( 0.05f));
        Audio_BGM.Stop();
        Audio_BGM.loop = false;
        fn_Play_BGM(BG_Finding);
      

        // Waits for the non-looping clip to end before clearing the flag.
        while (Audio_BGM.isPlaying)
        {
            yield return null;
        }

        isPlayingPart = false;
    }
    public void fn_PlayCurBGM()
    {
        Audio_BGM.loop = true;
        StartCoroutine(IE_PlayCurBGM());
    }

    public void fn_StopCurBGM()
    {
        Audio_BGM.Stop();
    }

    public IEnumerator IE_PlayCurBGM()
    {
        yield return StartCoroutine(IE_FadeBGM_Off( 0.3f));
        // CurBGM must be set by fn_SetCurBGM first. If it is null, the faded clip simply becomes
        // audible again at global volume.
        fn_Play_BGM(CurBGM,true);
    }


}
