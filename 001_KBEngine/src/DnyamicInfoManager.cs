/*
 * Shows queued text messages as bars that slide upward and fade in, wait two seconds, then slide
 * on and fade out. Callers reach the single instance through self and queue strings with
 * fn_AddShowDnyInfo. One loop coroutine drains the queue every 0.1 seconds. Each message gets its
 * own animation coroutine. AddCount is shared between them: it stacks each new bar 60 units lower
 * than the last, and it is reset only when no bars remain on screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DnyamicInfoManager : MonoBehaviour
{
    public static DnyamicInfoManager self;

    public RectTransform DnyInfoParent;
    public RectTransform Ref_DnyInfo;
    private ArrayList DnyInfoArray = new ArrayList();

    private int AddCount = 0;
    private const int MoveDistance = 200;

    
    void Start ()
    {
        self = this;
    }

    private bool isLoop = false;
    /// <summary>
    /// While a loop is already running, new text only joins the queue, so its soundID is ignored
    /// and the loop's original soundID is used instead.
    /// </summary>
    public void fn_AddShowDnyInfo(string AddInfo, int soundID = 3)
    {
        DnyInfoArray.Add(AddInfo);
        if(!isLoop)
        {
            StartCoroutine(fn_StartLoopShow(soundID));
        }
    }

    IEnumerator fn_StartLoopShow(int soundID)
    {
        isLoop = true;

        while (DnyInfoArray.Count > 0)
        {
            // This is the bar's resting height: the first bar rests at 200, the next at 140, then
            // 80, and so on.
            float KeepPos = MoveDistance - AddCount * 60;
            AddCount += 1;
            StartCoroutine(IE_MoveDnyamicInfoBar(DnyInfoArray[0].ToString(), KeepPos, soundID));
            DnyInfoArray.RemoveAt(0);
            // After more than ten bars, the queue stalls. It resumes only once every bar has left
            // and AddCount has been reset to zero.
            while (AddCount > 10)
                yield return null;
            yield return new WaitForSeconds(0.1f);
        }

        isLoop = false;
    }

    public IEnumerator IE_MoveDnyamicInfoBar(string AddInfo, float KeepPos, int soundID)
    {
        TutorialLevel.self.fn_PlayFX(soundID);
        GameObject DnyInfo = ((RectTransform)Instantiate(Ref_DnyInfo)).gameObject;
        CanvasGroup SelfCanvasGroup = DnyInfo.GetComponent<CanvasGroup>();
        RectTransform ThisRect = DnyInfo.GetComponent<RectTransform>();
        ThisRect.SetParent(DnyInfoParent);
        ThisRect.localScale = Vector3.one;
        ThisRect.GetChild(3).GetComponent<UnityEngine.UI.Text>().text = AddInfo;
        DnyInfo.SetActive(true);

        float StartPos = KeepPos - MoveDistance;
        float CurPos = StartPos;
        while (CurPos < KeepPos)
        {
            // Each slide covers MoveDistance (200 units) at 500 units per second, so it takes
            // about 0.4 seconds.
            CurPos += Time.deltaTime * 500f;
            if (CurPos > KeepPos)
                CurPos = KeepPos;
            ThisRect.anchoredPosition3D = new Vector3(0, CurPos, 0);
            SelfCanvasGroup.alpha = (CurPos - StartPos) / (KeepPos - StartPos);
            yield return null;
        }

        yield return new WaitForSeconds(2);
        float EndPos = KeepPos + MoveDistance;
        StartPos = CurPos;
        while (CurPos < EndPos)
        {
            CurPos += Time.deltaTime * 500f;
            if (CurPos > EndPos)
                CurPos = EndPos;
            ThisRect.anchoredPosition = new Vector2(0, CurPos);
            SelfCanvasGroup.alpha = 1f - (CurPos - StartPos) / (EndPos - StartPos);
            yield return null;
        }
        // The bar is moved out of DnyInfoParent before the count check, so it doesn't count
        // itself, since Destroy takes effect later.
        ThisRect.SetParent(Ref_DnyInfo.parent);
        if (DnyInfoParent.childCount == 0)
            AddCount = 0;
        Destroy(DnyInfo);
    }
}
