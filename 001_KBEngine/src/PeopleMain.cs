using System.Collections;
using UnityEngine;

/// <summary>
/// The townsfolk walking across the main city. Each child is one figure; a figure walks the way
/// it faces (a negative x scale walks left) and comes back in on the other side of the screen.
/// </summary>
public class PeopleMain : MonoBehaviour
{
    public static PeopleMain self;
    public float Speed = 30f;           // canvas units per second
    public float HalfWidth = 400f;      // a figure past this distance from the centre wraps round

    void Awake()
    {
        self = this;
    }

    /// <summary>
    /// Starts the walk again when the main city is shown.
    /// </summary>
    public void fn_Run()
    {
        StopCoroutine("IE_Run");
        StartCoroutine("IE_Run");
    }

    IEnumerator IE_Run()
    {
        while (true)
        {
            foreach (Transform people in transform)
            {
                RectTransform rect = people.GetComponent<RectTransform>();
                if (rect == null || !people.gameObject.activeSelf)
                    continue;
                float dir = people.localScale.x < 0 ? -1f : 1f;
                float x = rect.anchoredPosition.x + Speed * dir * Time.deltaTime;
                if (x > HalfWidth)
                    x = -HalfWidth;
                else if (x < -HalfWidth)
                    x = HalfWidth;
                rect.anchoredPosition = new Vector2(x, rect.anchoredPosition.y);
            }
            yield return null;
        }
    }
}
