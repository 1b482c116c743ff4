/*
 * Tracks the current tutorial level and plays its music and sound effects. Start registers self,
 * takes the music source from the same object, applies the global volume and plays the title
 * music. fn_EntryLevel records the level, stops the music and asks the player object to enter that
 * level; it is blocked while isEntering is set until fn_Set_isEntering(false) clears it.
 * fn_GetNextLevel reads the current level's nextLevel from the JSON table and makes it the current
 * level.
 */
using UnityEngine;
using System.Collections;
using KBEngine;

public class TutorialLevel : MonoBehaviour
{
	public static TutorialLevel self = null;
	int CurLevel = 0;

	public AudioClip TitleBGM,StoryBGM;
	public AudioClip Sound_Click,Sound_DaDa,Sound_Flag,Sound_Tips,Sound_Copper,Sound_Gold,Sound_Award;
	AudioSource audioSourceBGM;
	public AudioSource audioSourceFX;
	private float GlobalVolume=1;
	bool isEntering =false;

	// Use this for initialization
	void Start()
	{
        self = this;
        audioSourceBGM = gameObject.GetComponent<AudioSource>();
		fn_SetVolume();
		fn_PlayBGM(TitleBGM); 
	}

	public void fn_SetVolume()
	{
		// Applies the UI's global volume to both the music and effect sources and keeps a copy of
		// it.
		audioSourceFX.volume=audioSourceBGM.volume=GlobalVolume=UI.inst.fn_GetGlobalVolume();
	}

	public int fn_GetNextLevel()
    {
		// Also moves CurLevel on to the next level as a side effect.
		int temp = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, this.CurLevel, "nextLevel").ToString());
		fn_SetCurLevel(temp);
		return temp; 
	}
	
	public int fn_GetCurLevel()
    {
		return this.CurLevel;
	}

	public int fn_SetCurLevel(int value)
	{
		return this.CurLevel=value;
	}
    
	public void fn_Set_isEntering(bool enter)
	{
		isEntering=enter;
	}

	public void fn_EntryLevel(int level)
	{
		Debug.Log("进入关卡 CurLevel:" + level + "  isEntering:"+ isEntering);
		if(isEntering) return;
		fn_Set_isEntering(true);
		fn_SetCurLevel(level);
		// For a level of 0 or less, only the level and the entering flag are set, and no request
		// is sent.
		if (level > 0)
		{
			fn_PlayBGM(null);
			UI.inst.player().reqEnterNovice(CurLevel);
		}
	}

	public void fn_PlayBGM(AudioClip bgm)
	{
		if(bgm!=null)
		{
			// The clip is restarted only when it differs or has stopped, so asking again for the
			// playing clip lets it carry on.
			if(audioSourceBGM.clip != bgm || (!audioSourceBGM.isPlaying))
			{
				audioSourceBGM.clip=bgm;
				audioSourceBGM.Play();
			}
		}
		else
		{
			audioSourceBGM.Stop();
		}
	}

	public void fn_PlayFX(int soundID)
	{
		// An id outside 0–6 leaves the clip unchanged and plays the previous clip again.
		if(soundID==0)
		{
			audioSourceFX.clip=Sound_Click;
		}
		else if(soundID==1)
		{
			audioSourceFX.clip=Sound_DaDa;
		}
		else if(soundID==2)
		{
			audioSourceFX.clip=Sound_Flag;
		}
		else if(soundID==3)
		{
			audioSourceFX.clip=Sound_Tips;
		}
		else if(soundID==4)
		{
			audioSourceFX.clip=Sound_Copper;
		}
		else if(soundID==5)
		{
			audioSourceFX.clip=Sound_Gold;
		}
		else if(soundID==6)
		{
			audioSourceFX.clip=Sound_Award;
		}

		audioSourceFX.Play();
	}

	
	/// <summary>
	/// Waits one frame and ends.
	/// </summary>
	public IEnumerator IE_EntryTutorial(bool OnStory=false,int picID=0)
	{
            yield return null;
    }
}
