using UnityEngine;
using UnityEngine.UI;

public class FX_HeroSkillRay : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Turns 0.1 degrees per frame, so the speed depends on frame rate.
        this.transform.Rotate(0f, 0f, 0.1f);
    }
}

public class FX_LavaFlow : MonoBehaviour
{
    Material mat;

    // Use this for initialization
    void Start()
    {
        mat = GetComponent<MeshRenderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        if (mat)
        {
            mat.mainTextureOffset = new Vector2(0f, -Time.time * 0.05f);
        }
    }
}

public class FX_LightShake : MonoBehaviour
{
    float Speed = 60.0f;
    public float Range = 0.05f;
    // Use this for initialization
    void Start()
    {
        // Random.Range with int arguments returns an int from 40 to 69; the max is exclusive, so
        // Speed never reaches 70.
        Speed = Random.Range(40, 70);
    }

    // Update is called once per frame
    void Update()
    {
        // Scale swings between 1-Range and 1+Range times the base, so 0.95 to 1.05 by default; z
        // stays 1.2 times larger.
        transform.localScale = new Vector3(1, 1f, 1.2f) * (Mathf.Sin(Time.time * Speed) * Range + 1);
    }

}
