/*
 * Draws a two-point line between two transforms with a scrolling texture. fn_UpdateLinkPos sets
 * both ends and stores the transforms, fn_UpdateLinkLastPos refreshes only the far end from the
 * stored one, and Update scrolls the texture every frame.
 */
using UnityEngine;

public class LineRenderScript : MonoBehaviour
{
    public float Speed = 0.4f;
    private LineRenderer lr;

    public Transform firstSoldier;
    public Transform lastSoldier;

    void Awake()
    {
        lr = GetComponent<LineRenderer>();
    }

    public void fn_UpdateLinkPos(Transform FirstSoldier, Transform LastSoldier)
    {
        var pos = Vector3.up * 0.41f;
        lr.SetPosition(0, FirstSoldier.position - transform.position + pos);
        lr.SetPosition(1, LastSoldier.position - transform.position + pos); 
        lastSoldier = LastSoldier;
        firstSoldier = FirstSoldier;
        // Tiling grows with length so texture density stays constant, e.g. 4 units apart gives 5
        // repeats.
        lr.GetComponent<Renderer>().material.mainTextureScale = new Vector2(Vector3.Distance(LastSoldier.position, FirstSoldier.position) * 1.25f, 1f);
    }
    public void fn_UpdateLinkLastPos()
    {
        // Skips until a last transform was stored, or once it is destroyed; tiling is not
        // recomputed here.
        if (lastSoldier)
        {
            var pos = Vector3.up * 0.41f;
            lr.SetPosition(1, lastSoldier.position - transform.position + pos);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // With Speed 0.4, after 10 seconds the offset is -4.
        lr.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(Time.time * -Speed, 0);
    }
}
