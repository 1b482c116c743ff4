/*
 * Fills one pooled list row from the inherited two-dimensional string table: entries 0 to 2 for
 * index i go into the first three child texts.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class AddFriends : CopyItem.Root_SetParament
{
    void Start()
    {
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos) return;
        if (CurItem == null) CurItem = fn_GetItemRect(i); ;
        CurItem.GetChild(0).GetComponent<Text>().text =  Array2D_Base[0, i];
        CurItem.GetChild(1).GetComponent<Text>().text = Array2D_Base[1, i];
        CurItem.GetChild(2).GetComponent<Text>().text = Array2D_Base[2, i];
        // The button under the fourth child always gets the same fixed label.
        CurItem.GetChild(3).GetChild(0).GetComponent<Text>().text = "建 设";
    }
}
