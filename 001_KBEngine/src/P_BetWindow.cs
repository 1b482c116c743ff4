using UnityEngine;

/// <summary>
/// Holds no behaviour; the bet window's logic lives in KXJ_SetParament.
/// </summary>
public class P_BetWindow : MonoBehaviour
{
    
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
