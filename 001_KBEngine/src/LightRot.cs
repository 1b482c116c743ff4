/*
 * Rocks the object around its local Z axis on a sine wave, with each instance picking its own
 * random amplitude, speed and phase at start.
 */
using UnityEngine;

public class LightRot : MonoBehaviour {

    float range = 5;
    float speed = 1;
    float offset = 1;
	void Start () {
        range = Random.Range(3.0f, 4.0f);
        speed = Random.Range(1.6f, 2.0f);
        offset = Random.Range(1f, 3f);
    }
	
	// Update is called once per frame
	void Update () {
        transform.localEulerAngles = new Vector3(0, 0, Mathf.Sin((Time.time + offset) * speed) * range);
    }
}
