/*
 * When Start runs, the instance is published through the static self, so other code can reach its
 * List_Scrooll and ItemRef references.
 */
using UnityEngine;

public class BattleList_EX : MonoBehaviour {

    public static BattleList_EX self;

    public RectTransform List_Scrooll;
    public RectTransform ItemRef;
	// Use this for initialization
	void Start () {
        self = this;
	}

    void fn_CreateItem()
    {
      
    }

    public void fn_OpenBattleFrame()
    {
        
    }
}
