/*
 * Spins this object about local z by speed degrees per frame, copying its rotation onto the
 * optional shadow.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectArrowRotate : MonoBehaviour {
    public float speed = -1f;
    public RectTransform IconShadow;

    void Start()
    {
    }

    void Update()
    {
        transform.Rotate(0f, 0f, speed);
        if (IconShadow)
        {
            IconShadow.localEulerAngles = transform.localEulerAngles;
        }
    }
}
