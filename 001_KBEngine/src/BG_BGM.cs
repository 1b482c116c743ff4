/*
 * Sets up the battle arena and its music. For a map id it picks a ground texture and turns on one
 * randomly chosen particle object from that map's set. It loads a music clip into the attached
 * AudioSource and plays or stops it, and at the end it plays a win or lose clip. audioSource is
 * only fetched in fn_SetBattleBGM, so that call must come before fn_SetVolume, fn_PlayBattleBGM,
 * fn_StopBattleBGM, fn_SwitchEndSound or the S key check in Update.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Assertions;

public class BG_BGM : MonoBehaviour
{
    public static BG_BGM self;
    public Texture[] BGs = new Texture[5];
    public GameObject[] PSs = new GameObject[5];
    public AudioClip WinBGM, LoseBGM;
    public AudioClip[] BGMs = new AudioClip[3];

    /// <summary>
    /// Kept in step with the AudioSource volume by fn_SetVolume, so the end clip uses the user's
    /// level even after fn_SwitchEndSound lowers the music.
    /// </summary>
    float GlobalVolume = 1;
    public MeshRenderer LandMesh;
    AudioSource audioSource;
    public void fn_SetVolume()
    {
        audioSource.volume = GlobalVolume = UI.inst.fn_GetGlobalVolume();
    }
    void Start()
    {
        self = this;
    }
    public void fn_SetBattleLandMap(int id)
    {
        // Ids past the end of BGs are ignored. Otherwise every particle object is switched off
        // first, so only one stays active. Ids 1 and 3 use the same set.
        if (id > BGs.Length - 1) return;
        foreach (GameObject go in PSs)
            go.SetActive(false);
        LandMesh.material.mainTexture = BGs[id];
        List<GameObject> BattleLandPS = new List<GameObject>();
        if (id == 0)
        {
            BattleLandPS = new List<GameObject> { PSs[0], PSs[2], PSs[3], PSs[4] };
        }
        else if (id == 1)
        {
            BattleLandPS = new List<GameObject> { PSs[0], PSs[1], PSs[3] };
        }
        else if (id == 2)
        {
            BattleLandPS = new List<GameObject> { PSs[2], PSs[3], PSs[4] };
        }
        else if (id == 3)
        {
            BattleLandPS = new List<GameObject> { PSs[0], PSs[1], PSs[3] };
        }
        else if (id == 4)
        {
            BattleLandPS = new List<GameObject> { PSs[0], PSs[1], PSs[3], PSs[4] };
        }
        // The int overload excludes its upper bound, so _r runs from 0 to Count-1. For example, id
        // 2 gives a one-in-three chance each for PSs[2], PSs[3] and PSs[4].
        int _r = UnityEngine.Random.Range(0, BattleLandPS.Count);
        BattleLandPS[_r].SetActive(true);
    }
    public void fn_SetBattleBGM(int id)
    {
        if (id > BGMs.Length - 1) return;
        audioSource = GetComponent<AudioSource>();
        audioSource.clip = BGMs[id];
        fn_SetVolume();
    }
    public void fn_PlayBattleBGM()
    {
        Debug.Log("Play BGM:" + audioSource.clip);
        // Requires a clip and no current playback, so calling it again does not restart the track.
        if (audioSource.clip && !audioSource.isPlaying)
            audioSource.Play();
    }
    public void fn_StopBattleBGM()
    {
        if (audioSource.clip)
            audioSource.Stop();
    }
    public void fn_SwitchEndSound(bool Win_Lose)
    {
        // Halves the music under the result clip. The clip plays at Player1's camera position at
        // GlobalVolume, so the halving does not affect it.
        audioSource.volume *= 0.5f;
        AudioSource.PlayClipAtPoint(Win_Lose ? WinBGM : LoseBGM, MainManager.self.Player1.mainCamera.transform.position, GlobalVolume);
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
            audioSource.Stop();
    }
}
