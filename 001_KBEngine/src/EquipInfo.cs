using UnityEngine;
using UnityEngine.UI;

public class EquipInfo : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Does nothing; the id passed in is ignored.
    /// </summary>
    public void fn_SetEquipInfo(int EquipId)
    {
    }
}
