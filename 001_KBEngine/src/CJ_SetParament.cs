/*
 * Fills one entry of an inherited copy-item list from column i of Array2D_Base. Row 0 goes to the
 * top label and row 1 to the name; rows 2 and 3 are parsed as the required and unlocked counts
 * that drive the slider and its X/Y text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CJ_SetParament : CopyItem.Root_SetParament {
    [HideInInspector]
    public bool isSelf_Other;

    void Start() {
        
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null) {
        // Indices before CurStartPos are left as they are.
        if(i < CurStartPos) { return; }
        if(CurItem==null) {
            CurItem = fn_GetItemRect(i);
        }

        Text TopText = CurItem.GetChild(0).GetChild(0).GetComponent<Text>();
        TopText.text = Array2D_Base[0, i];

        //解鎖進度設置
        int MaxValue = int.Parse(Array2D_Base[2, i]);
        int Unlock = int.Parse(Array2D_Base[3, i]);
        Transform Slider = CurItem.GetChild(1);
        // For example, 3 unlocked of 4 gives a slider value of 0.75 and the text "3/4".
        Slider.GetComponent<Slider>().value = (float)Unlock / (float)MaxValue;
        Slider.GetChild(1).GetComponent<Text>().text = Unlock + "/" + MaxValue;

        Text NameText = CurItem.GetChild(2).GetComponent<Text>();
        NameText.text = Array2D_Base[1, i];

        GameObject MaskBoard = CurItem.GetChild(3).gameObject;
        GameObject DoneBoard = CurItem.GetChild(4).gameObject;

        // Only an exact match counts as complete. Otherwise the done board is hidden and the mask
        // follows isSelf_Other.
        if(Unlock == MaxValue) {
            MaskBoard.SetActive(false); DoneBoard.gameObject.SetActive(true);
        }
        else {
            MaskBoard.SetActive(isSelf_Other); DoneBoard.gameObject.SetActive(false);
        }
    }
}
