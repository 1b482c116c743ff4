/*
 * Fills a row from column i of Array2D_Base, using the same layout as the opponent list: row 0
 * chooses the flag, and rows 1 to 4 supply the texts on children 1, 2, 3 and 5.
 */
using UnityEngine;
using UnityEngine.UI;
using KBEngine;

public class EncSelf_SetParament : CopyItem.Root_SetParament {
	public override void fn_SetParament (int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos) return; 
        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }
        //------展示国家图标与调正大小---------
        Image FlagImg = CurItem.GetChild(0).GetComponent<Image>();
        // int.Parse throws if row 0 is not a number, and the parsed value must fall inside
        // FlagSprites.
        FlagImg.sprite = ResScript.FlagSprites[int.Parse(Array2D_Base[0, i])];
        // Index 0 alone gets the 47 by 44 flag size.
        if (i == 0)
        {
            FlagImg.GetComponent<RectTransform>().sizeDelta = new Vector2(47, 44);
        }
        CurItem.GetChild(1).GetChild(0).GetComponent<Text>().text = Array2D_Base[1, i];
        CurItem.GetChild(2).GetComponent<Text>().text = Array2D_Base[2, i];
        CurItem.GetChild(3).GetComponent<Text>().text = Array2D_Base[3, i];
        CurItem.GetChild(5).GetChild(0).GetComponent<Text>().text = Array2D_Base[4, i];
    }
}
