/*
 * Holds the government tabs. Start calls fn_AddSetSalary with 2 and then with 1. Click_Label shows
 * only the child of List_ZhengWu at the given index, and hides every child when the index is out
 * of range.
 */
using UnityEngine;

public class ZhengWu_Main : MonoBehaviour {

    public static ZhengWu_Main self;

    void Awake() {
        self = this;
    }

    public RectTransform List_ZhengWu;

    void Start() {
        KBEngine.Avatar avatar = UI.inst.player();
        avatar.fn_AddSetSalary(2);
        avatar.fn_AddSetSalary(1);
    }

    public void Click_Label(int LabelId) {
        for (int i = 0; i < List_ZhengWu.childCount; i++) {
            List_ZhengWu.GetChild(i).gameObject.SetActive(LabelId == i);
        }

        switch (LabelId) {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
        }

    }
}
