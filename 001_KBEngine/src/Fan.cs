/*
 * Runs a spin wheel whose three coroutines share only CurSpeed: one ramps it up, one decays it
 * after the stop click, and one turns TransFans by it each frame until it reaches zero. The
 * resting angle then picks one of ten sectors, a fixed table turns that into the value sent to
 * RandomMap, and the wheel is reset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Fan : MonoBehaviour
{
    public RectTransform TransFans;
    public Button ButtonRun;
    public Button ButtonStop;
    float MaxSpeed = 8.0f;


    public float CurSpeed = 0.0f;


    void Start()
    {
        fn_Init();
    }

    void fn_Init()
    {
        ButtonRun.interactable = true;
        ButtonStop.interactable = true;
        ButtonRun.gameObject.SetActive(true);
        ButtonStop.gameObject.SetActive(false);
        TransFans.localEulerAngles = Vector3.zero;
    }

    // 加速
    IEnumerator IE_AddSpeed()
    {
        while (CurSpeed < MaxSpeed)
        {
            // Adding 0.05 per frame reaches the cap of 8 after 160 frames, and only then is the
            // stop button shown.
            CurSpeed = Mathf.Clamp(CurSpeed + 0.05f, 0f, MaxSpeed);
            yield return null;
        }
        // 切换显示
        ButtonRun.gameObject.SetActive(false);
        ButtonStop.gameObject.SetActive(true);
    }

    // 减速
    IEnumerator IE_DecSpeed()
    {
        while (CurSpeed > 0)
        {
            // From 8, multiplying by 0.985 per frame falls below 0.05 after about 336 frames,
            // where it snaps to zero so both this loop and the rotation end.
            CurSpeed = Mathf.Clamp(CurSpeed * 0.985f, 0f, MaxSpeed);
            if (CurSpeed < 0.05f)
            {
                CurSpeed = 0;
            }
            yield return null;
        }
        
    }

    // 转动
    IEnumerator IE_Rotate()
    {
        while (CurSpeed > 0)
        {
            TransFans.Rotate(0, 0, -CurSpeed);
            yield return null;
        }

        // 转动结束，输出结果
        ButtonStop.interactable = false;
        int rotatePosID = fn_TransGapID(TransFans.localEulerAngles.z);
        Debug.Log("Stop2:" + rotatePosID);
        yield return new WaitForSeconds(1.0f);

        RandomMap.self.fn_reqIllusoryOpenMystery(fn_MappingSendID(rotatePosID));
        // 设回，供下一个神秘房间转动
        fn_Init();
    }

    public void Click_StartRotate()
    {
        // The speed coroutine must start first: StartCoroutine runs it to its first yield at once,
        // so CurSpeed is already 0.05 when IE_Rotate checks it. Started at zero, the rotation
        // would end immediately.
        StartCoroutine(IE_AddSpeed());
        StartCoroutine(IE_Rotate());

        ButtonRun.interactable = false;
    }

    public void Click_StopRotate()
    {
        StartCoroutine(IE_DecSpeed());
        ButtonStop.interactable = false;
    }


    // 根据旋转角度判断数字块位
    int fn_TransGapID(float rotZ)
    {
        // Shifting by 18 degrees centres ten 36-degree sectors on multiples of 36: z 350 gives 368
        // % 360 / 36 = 0, and z 100 gives 118 / 36 = 3.
        return ( (int)rotZ + 18 ) % 360 / 36;
    }

    // 将缺口位置映射至发送ID
    int fn_MappingSendID(int rotatePosID)
    {
        // Sector ids outside 0 to 9 keep this 0.
        int map = 0;

        switch (rotatePosID)
        {
            case 0:
                map = 7;
                break;
            case 1:
                map = 3;
                break;
            case 2:
                map = 2;
                break;
            case 3:
                map = 5;
                break;
            case 4:
                map = 8;
                break;
            case 5:
                map = 4;
                break;
            case 6:
                map = 1;
                break;
            case 7:
                map = 3;
                break;
            case 8:
                map = 6;
                break;
            case 9:
                map = 8;
                break;
                
        }

        return map;
    }



    // DEBUG
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            if (CurSpeed == 0)
            {
                fn_Init();
            }
        }
    }
}
