/*
 * Pulses the object's scale between 1 and 1.04 every 0.4 seconds.
 */
using UnityEngine;

public class BombScale : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {
        transform.localScale = Vector3.one *
                                (1 + (Mathf.PingPong(Time.time, 0.2f) * 0.2f));
    }
}
