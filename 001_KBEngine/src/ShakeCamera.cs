/*
 * Jitters the camera's viewport origin for delayTime seconds after shakeCamera is called or Space
 * is pressed, then restores the full viewport.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour {
    public float delayTime = 0.3f;
    public float shakeTime;

    /// <summary>
    /// Time since the last jitter; a new offset is applied once it exceeds 1/fps, about every 0.033
    /// s.
    /// </summary>
    private float frameTime = 0.03f;
    private float fps = 30f;
    public bool isshakeCamera = false;
    private float shakeDelta = 0.01f;
    private Camera cam;

	// Use this for initialization
	void Start () {
        shakeTime = delayTime;
        cam = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update () {
        if (isshakeCamera && cam && shakeTime > 0)
        {
            shakeTime -= Time.deltaTime;
            if (shakeTime <= 0)
            {
                // When time runs out, the viewport resets and the timers reload, ready for the
                // next shake.
                cam.rect = new Rect(0f, 0f, 1f, 1f);
                isshakeCamera = false;
                shakeTime = delayTime;
                frameTime = 0.03f;
            }
            else
            {
                frameTime += Time.deltaTime;
                if (frameTime > 1.0 / fps)
                {
                    frameTime = 0;
                    cam.rect = new Rect(shakeDelta * (-1 + 2 * Random.value),
                        shakeDelta * (-1 + 2 * Random.value), 1f, 1f);
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            shakeCamera();
        }
    }

    public void shakeCamera(float shakeMul = 1f)
    {
        if (shakeMul == 0)
        {
            shakeMul = 1f;
        }
        // The amplitude grows by half the multiplier's excess over 1; for example, shakeMul 3
        // gives 0.01 × 2 = 0.02. A multiplier of 0 is treated as 1.
        shakeDelta = 0.01f * (1f + (shakeMul - 1f) / 2);
        isshakeCamera = true;
    }
}
