/*
 * Fills a five-column row from a 2D string table. Column i of rows 0 to 4 goes to the item's first
 * five children, and the first of these is nested one level deeper. Rows before CurStartPos are
 * skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class Court_SetParament : CopyItem.Root_SetParament {
	void Start () {
		
	}

    public override void fn_SetParament(int i, RectTransform CurItem = null) {
        if (i < CurStartPos)
            return;

        if (CurItem == null)
            CurItem = fn_GetItemRect(i);

        CurItem.GetChild(0).GetChild(0).GetComponent<Text>().text = Array2D_Base[0, i];
        CurItem.GetChild(1).GetComponent<Text>().text = Array2D_Base[1, i];
        CurItem.GetChild(2).GetComponent<Text>().text = Array2D_Base[2, i];
        CurItem.GetChild(3).GetComponent<Text>().text = Array2D_Base[3, i];
        CurItem.GetChild(4).GetComponent<Text>().text = Array2D_Base[4, i];
    }

}
