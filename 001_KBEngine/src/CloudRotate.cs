/*
 * Sways each child about Z by one shared sine of time; child i swings (i + 1) times as far, so
 * later children move most.
 */
using UnityEngine;

public class CloudRotate : MonoBehaviour
{

    public float speed = 0.2f;
    public float range = 1f;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        float Angle = Mathf.Sin(Time.time * speed);
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).localEulerAngles = new Vector3(0, 0, Angle * range * (i + 1));
        }

    }
}
