/*
 * Fills a list row's first child text from row 0 of Array2D_Base, skipping rows before
 * CurStartPos.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZK_SetParament : CopyItem.Root_SetParament
{
    // Use this for initialization
    new void Start()
    {
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos)
        {
            return;
        }
        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }
        CurItem.GetChild(0).GetComponent<Text>().text = Array2D_Base[0,i];        
    }
}
