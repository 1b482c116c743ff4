/*
 * Shows a soldier model in a UI view and reacts to touch. fn_CopyViewSoldier instantiates the
 * chosen prefab under SoldierParent and places it with a per-type offset. InitSetting then caches
 * the copy's Animator and, for JU and PAO, four Lun transforms. A quick tap toggles Lun spinning
 * for JU and PAO; for other types it switches between idle and a moving animation at a per-type
 * speed. A horizontal drag turns the model, and Update spins the Lun transforms while Ju_Playing
 * is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_TouchSoldierAnim : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IDragHandler {

    public GeneralResources ResScript;
    public Transform SoldierParent;
    SoldierScript SoldierScript;
    Animator Anim;    
    float OrgPoint;
    bool Down;
    float StartTime;

    /// <summary>
    /// Ju_Playing drives the per-frame spinning in Update; it is toggled only for JU and PAO, the
    /// only types whose Lun transforms get assigned.
    /// </summary>
    bool Ju_Playing;
    Transform Lun_01;
    Transform Lun_02;
    Transform Lun_03;
    Transform Lun_04;    
	// Use this for initialization
	void Start () {
        InitSetting();
	}

    /// <summary>
    /// Fixed child indices tie this to the prefab hierarchy: the Animator sits on the soldier's
    /// second child. Until fn_CopyViewSoldier sets SoldierScript, only the Ju_Playing reset takes
    /// effect.
    /// </summary>
    void InitSetting()
    {
        Ju_Playing = false;
        if (SoldierScript)
        {
            Anim = SoldierScript.transform.GetChild(1).GetComponent<Animator>();
            if (SoldierScript.soldierType == SoldierScript.SoldierType.JU)
            {
                Lun_01 = Anim.transform.GetChild(2).GetChild(2);
                Lun_02 = Anim.transform.GetChild(2).GetChild(5);
                Lun_03 = Anim.transform.GetChild(2).GetChild(3);
                Lun_04 = Anim.transform.GetChild(2).GetChild(4);
            }else if (SoldierScript.soldierType == SoldierScript.SoldierType.PAO)
            {
                Lun_01 = Anim.transform.GetChild(2);
                Lun_02 = Anim.transform.GetChild(4);
                Lun_03 = Anim.transform.GetChild(1);
                Lun_04 = Anim.transform.GetChild(3);
            }
        }              
    }

    public void fn_CopyViewSoldier(int SoldierId)
    {
        // SoldierId indexes ResScript.SoldierPrefabs directly.
        Transform copySoldier = Instantiate<Transform>(ResScript.SoldierPrefabs[SoldierId], SoldierParent);
        SoldierScript = copySoldier.GetComponent<SoldierScript>();
        // This must run after SoldierScript is assigned, so that Anim and the Lun transforms refer
        // to the new copy.
        InitSetting();

        Vector3 pos = Vector3.zero;

        // Each listed type gets its own local offset under SoldierParent; any other type stays at
        // the origin.
        switch (SoldierScript.soldierType)
        {
            case SoldierScript.SoldierType.QI:
                pos = new Vector3(0.12f, 0, -0.22f); 
                break;
            case SoldierScript.SoldierType.JU:
                pos = new Vector3(0, 0.05f, 0);
                break;
            case SoldierScript.SoldierType.MA:
                pos = new Vector3(0, 0, -0.05f);
                break;
            case SoldierScript.SoldierType.PAO:
                pos = new Vector3(0, 0, -0.05f);
                // ShapeModule is a struct, but its setters write through to the particle system,
                // so changing this local copy is enough.
                var ps = copySoldier.GetChild(1).GetChild(0).GetChild(0).GetComponent<ParticleSystem>().shape;
                ps.shapeType = ParticleSystemShapeType.HemisphereShell;
                break;            
        }
        copySoldier.localPosition = pos;       
        // Rotation and scale are reset, so the copy takes its pose from SoldierParent rather than
        // from the prefab's own transform.
        copySoldier.localEulerAngles = Vector3.zero;
        copySoldier.localScale = Vector3.one;         
    }

    // Update is called once per frame
    void Update()
    {
        if (Ju_Playing)
        {
            // Rates are per frame: Lun_01 and Lun_03 turn positively by 3 and 4 degrees, and
            // Lun_02 and Lun_04 turn negatively by the same amounts.
            Lun_01.Rotate(0, 0, 3);
            Lun_02.Rotate(0, 0, -3);
            Lun_03.Rotate(0, 0, 4);
            Lun_04.Rotate(0, 0, -4);
        }

        // Keys 2 and 3 set the idle and run states directly, bypassing the tap logic.
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SoldierScript.fn_SetAnimState(SoldierScript.AnimState.Idel);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SoldierScript.fn_SetAnimState(SoldierScript.AnimState.Run);
        }        
    }

    #region 接口实现
    public void OnPointerDown(PointerEventData eventData)
    {
        OrgPoint = 0;
        StartTime = Time.time;        
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A tap is a release within 10 pixels of the press point and within 0.3 seconds of it.
        // Example: a press at (100,100) released at (106,108) is exactly 10 away, so it does not
        // count.
        if (Vector3.Distance(Vector2.zero,eventData.position - eventData.pressPosition) < 10 && Time.time - StartTime < 0.3f)
        {
            if (SoldierScript.soldierType == SoldierScript.SoldierType.JU || SoldierScript.soldierType == SoldierScript.SoldierType.PAO)
            {
                Ju_Playing = !Ju_Playing;
            }else 
            if (SoldierScript.CurAnimState == SoldierScript.AnimState.Idel)
            {
                // QI plays RunAttack at speed 0.8, MA runs at 0.8, and the other types run at 0.6.
                if (SoldierScript.soldierType == SoldierScript.SoldierType.QI)
                {                    
                    Anim.speed = 0.8f;
                    SoldierScript.fn_SetAnimState(SoldierScript.AnimState.RunAttack);
                }else                
                {
                    
                    if (SoldierScript.soldierType == SoldierScript.SoldierType.MA)
                        Anim.speed = 0.8f;
                    else
                        Anim.speed = 0.6f;
                    SoldierScript.fn_SetAnimState(SoldierScript.AnimState.Run);
                }            
            }
            else
            {
                // Returning to idle restores normal animation speed.
                Anim.speed = 1f;
                SoldierScript.fn_SetAnimState(SoldierScript.AnimState.Idel);
            }
        }
        
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 delta = eventData.delta;
        OrgPoint += delta.y;
        // A horizontal drag turns the model about its Y axis by -0.2 degrees per pixel, so a
        // 50-pixel drag to the right turns it 10 degrees the other way.
        SoldierScript.transform.Rotate(0, delta.x * -0.2f, 0);
       
    }
    #endregion
}
