/*
 * Swings this rect about Z by up to 45 degrees either side of its starting angle, following a sine
 * of time.
 */
using UnityEngine;

public class RayRotate : MonoBehaviour
{
    public float RaySpeed = 0.25f;
    RectTransform Ray;
    float OrgAngles;
    void Start()
    {
        Ray = GetComponent<RectTransform>();
        OrgAngles = Ray.eulerAngles.z;
    }

    void Update()
    {
        Ray.eulerAngles = new Vector3(0, 0, OrgAngles + Mathf.Sin(Time.time * RaySpeed) * 45);
    }
}
