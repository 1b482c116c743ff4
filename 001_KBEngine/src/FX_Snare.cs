/*
 * Runs a board trap that counts hits and rounds, shows the counts on TextMesh labels and spins a
 * child model each frame. Awake finds the model and the labels before anything else runs.
 * SetLifeNum sets both counters from outside, fn_SubductionRound uses up rounds, and
 * fn_DamageSnare uses up hits. Running out of either counter leads to fn_Destroy, which hands this
 * transform back to SelfSkillScript for removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FX_Snare : MonoBehaviour
{
    public enum SnareType
    {
        YIN,
        YANG
    }
    public SnareType snareType;

    public I_ZouYan SelfSkillScript;
    private TextMesh LifeTransHp;
    private TextMesh DmgTransHp;

    [HideInInspector]
    private Transform Sub;
    public Transform EffectFX_Ref;
    public int HitPoint = 3;
    [HideInInspector]
    public int LifeRound = 2;
    private float RotateSpeed = 1.0f;

    void Awake()
    {
        if (transform.childCount > 0)
        {
            // Takes the first child of the second child as the spinning model. A model whose name
            // contains "Yin" turns the other way.
            Sub = transform.GetChild(1).GetChild(0);
            if (Sub.name.Contains("Yin"))
            {
                RotateSpeed *= -1.0f;
            }
        }

        // This label shows rounds left, not hit points; SetLifeNum and fn_SubductionRound both
        // write it.
        LifeTransHp = transform.Find("NumberBottom").GetChild(0).GetComponent<TextMesh>();
        fn_SetYinDamageNum();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Sub)
        {
            Sub.Rotate(Vector3.up, RotateSpeed);
        }
    }

    public void SetLifeNum(int LifeNum, int RoundNum)
    {
        HitPoint = LifeNum;
        LifeRound = RoundNum;
        LifeTransHp.text = RoundNum.ToString();
    }

    public void fn_SubductionRound(int Value)
    {
        // Example: with LifeRound 2 and Value 1, the label shows 1; a second call drops it to 0
        // and the trap is removed.
        LifeRound -= Value;
        LifeTransHp.text = LifeRound.ToString();
        if (LifeRound <= 0)
        {
            fn_Destroy();
        }
    }

    public void fn_DamageSnare()
    {
        HitPoint--;

        // Only a YIN trap refreshes its damage label, and it does so after the decrement, so the
        // label shows the hits left.
        if (snareType == SnareType.YIN)
        {
            MainManager.self.fn_PlaySound(MainManager.self.Sound_SkillYin);
            fn_SetYinDamageNum();
        }
        
        // At zero hits a YIN trap goes at once; any other type plays a sound and is removed by the
        // effect coroutine after 0.5 seconds.
        if (HitPoint <= 0)
        {
            if (snareType == SnareType.YIN)
            {
                fn_Destroy();
            }
            else
            {
                MainManager.self.fn_PlaySound(MainManager.self.Sound_Bumb);
                StartCoroutine(IE_SnareEffect());
            }
        }
    }
    private void fn_SetYinDamageNum()
    {
        // The damage label is optional; without a "NumberBottom_Dmg" child nothing is written.
        Transform Trans_Dmg = transform.Find("NumberBottom_Dmg");
        if (Trans_Dmg)
        {
            Trans_Dmg.Find("hp").GetComponent<TextMesh>().text = HitPoint.ToString();
        }
    }

    IEnumerator IE_SnareEffect()
    {
        // Without an effect reference the coroutine ends at once and fn_Destroy is not reached
        // from here.
        if (EffectFX_Ref)
        {
            GameObject FX_Obj = (GameObject)Instantiate(EffectFX_Ref.gameObject, transform.position, Quaternion.identity);
            yield return new WaitForSeconds(0.5f);
            Destroy(FX_Obj);
            fn_Destroy();
        }
    }
    public void fn_Destroy()
    {
        // Removal goes through the owning skill script; this component does not destroy its own
        // GameObject here.
        Debug.Log("fn_Destroy:" + SelfSkillScript);
        SelfSkillScript.fn_RemoveSnare(transform);
    }
}
