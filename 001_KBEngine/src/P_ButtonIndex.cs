/*
 * Row index and attack/defend side stored on each list bet button.
 */
using UnityEngine;

public class P_ButtonIndex : MonoBehaviour
{
    public int ItemIndex;
    public bool Att_Def;
    public bool isWiner;
}
