using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only empty Unity callbacks.
/// </summary>
public class CreateTown : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    
    }
}
