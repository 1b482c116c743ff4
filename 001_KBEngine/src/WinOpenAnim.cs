/*
 * Plays an open animation each time the window is enabled while UI.inst exists. A CanvasGroup on
 * this object fades in from 0, and the first child, or this object when UseChild is off, grows
 * from 0.7 scale along UI.inst.AnimCurve.
 */
using UnityEngine;
using System.Collections;

public class WinOpenAnim : MonoBehaviour
{
    public bool UseChild = true;
    private CanvasGroup cg;
	void Start () {
		
	}

    void OnEnable()
    {
        if (UI.inst)
        {
            StartCoroutine(IE_FadeShowWindow());
        }
    }
    IEnumerator IE_FadeShowWindow()
    {
        Transform trans = UseChild ? transform.GetChild(0) : transform;
        if (!transform.GetComponent<CanvasGroup>())
        {
            transform.gameObject.AddComponent<CanvasGroup>();
        }
        cg = transform.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        // Alpha gains 4 per second, so the animation lasts about a quarter of a second.
        while (cg.alpha < 1)
        {
            cg.alpha += Time.deltaTime * 4;
            trans.localScale = Vector3.one * Mathf.Clamp01(0.7f + UI.inst.AnimCurve.Evaluate(cg.alpha) * 0.3f);
            yield return null;
        }
    }
}
