/*
 * Runs a draw that cycles localized item names on ButtonQian's label. The table is chosen from
 * player.MapParamArray[6], and its row depends on whether the super button was used. fn_StartRun
 * starts the name loop, which starts a decelerator that shortens the step delay from 0.3 s to 0.1
 * s and then enables the stop button. Stopping ends the loop and sends the index of the name on
 * show to RandomMap.self.fn_reqEntryBattle. The power slider mirrors RandomMap's power texts and
 * enables the super button only when full.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class LevelAffect : MonoBehaviour
{
    public static LevelAffect self;


    public Button Button_Super;
    public Button ButtonQian;
    public Button ButtonCancel;

    public Slider Slider_Power;
    public RectTransform ChouQuText;


    Text Qian;


    float CurSpeed = 0f;
    const float MinSpeed = 0.1f;
    bool isRun = false;

    bool isPower = false;
    int Loop_i = -1;
    public int affectID = 0;
    public string affectText = "";

    void Start()
    {
        // The static self is set here, so it is null until this component's Start has run.
        self = this;
        Button_Super.onClick.AddListener(Click_UseSuper);
        ButtonQian.onClick.AddListener(Click_StopQian);

        Qian = ButtonQian.transform.GetChild(0).GetComponent<Text>();
    }

    void fn_Init()
    {
        var player = UI.inst.player();

        // 当前奖池物品为空
        ChouQuText.gameObject.SetActive(false);
        ButtonQian.interactable = false;
        Qian.text = Localization.Get("IDS_ILLUSORY_Nothing");
        isPower = false;


        // 能量槽
        Slider_Power.maxValue = int.Parse(RandomMap.self.Text_MaxPower.text);
        Slider_Power.value = int.Parse(RandomMap.self.Text_Power.text);
        Slider_Power.transform.Find("Text_MaxPower").GetComponent<Text>().text = Slider_Power.maxValue+"";
        Slider_Power.transform.Find("Text_Power").GetComponent<Text>().text = Slider_Power.value+"";

        // 设置超级概率按钮
        Button_Super.interactable = Slider_Power.value == Slider_Power.maxValue;


        Debug.Log("fn_Init  GodType:" + player.MapParamArray[6]);
        // 根据神职类型选择物品数组
        switch (player.MapParamArray[6])
        {
            case 1:
                CurItem_Array = type1HP_Array;
                break;
            case 2:
                CurItem_Array = type2AP_Array;
                break;
            case 3:
                CurItem_Array = type3PW_Array;
                break;
            case 4:
                CurItem_Array = type4SK_Array;
                break;
            case 5:
                CurItem_Array = type5CB_Array;
                break;
            case 6:
                CurItem_Array = type6SD_Array;
                break;
            case 7:
                CurItem_Array = type7CP_Array;
                break;
        }
    }



    // 正式开始抽签
    public void fn_StartRun()
    {
        fn_Init();
        // Started by name so the string form of StopCoroutine in Click_CancelQian can stop it.
        StartCoroutine("IE_LoopTypeText");
    }

    public void Click_UseSuper()
    {
        StopCoroutine("IE_DecSpeed");
        // Restarting resets the step delay to 0.3 s; the pool text hidden below reappears when it
        // again reaches 0.1 s.
        StartCoroutine("IE_DecSpeed");
        // With isPower on, -1 makes the next step show index 0 of the super row, keeping Loop_i in
        // range for a shorter row.
        Loop_i = -1;

        isPower = true;
        Button_Super.interactable = false;

        ChouQuText.gameObject.SetActive(false);
    }

    public void Click_StopQian()
    {
        // The loop leaves after its current wait, keeping Loop_i as the chosen index.
        isRun = false;
        ButtonQian.interactable = false;
    }

    public void Click_CancelQian()
    {
        // Cancelling stops both coroutines and sends nothing.
        StopCoroutine("IE_DecSpeed");
        StopCoroutine("IE_LoopTypeText");
        isRun = false;
    }




    // 循环物品，从快速到减速
    IEnumerator IE_LoopTypeText()
    {
        isRun = true;

        StartCoroutine("IE_DecSpeed");

        Loop_i = -1;
        while (isRun)
        {
            string[] curArray = CurItem_Array[isPower?1:0];
            Loop_i = (Loop_i + 1) % curArray.Length;
            Qian.text = Localization.Get(curArray[Loop_i]);

            // 字符串偏移
            float offset = (((float)(curArray.Length - 1) / 2f) - ((float)Loop_i)) * -20f;
            Qian.rectTransform.anchoredPosition = new Vector2(offset, 0f);

            // 播放声音                    
            MainSound.self.fn_ClickDaDa();

            yield return new WaitForSeconds(CurSpeed);
        }

        // 发送选中的物品ID
        affectID = isPower? CurItem_Array[0].Length + Loop_i : Loop_i;
        affectText = CurItem_Array[isPower ? 1 : 0][Loop_i];
        fn_LastAffectID();
    }

    // 减速器
    IEnumerator IE_DecSpeed()
    {
        CurSpeed = 0.3f;
        while (CurSpeed > MinSpeed)
        {
            // Falls by 0.1 per second, so from 0.3 it reaches 0.1 after about 2 s.
            CurSpeed -= Time.deltaTime * MinSpeed;
            
            if (CurSpeed < MinSpeed)
            {
                // 奖池显示控制
                CurSpeed = MinSpeed;
                // The stop button and pool text appear only once the delay reaches its floor.
                ButtonQian.interactable = true;
                ChouQuText.gameObject.SetActive(true);
            }

            yield return null;
        }
    }


    // fn_LastAffectID  最后选中物品ID
    void fn_LastAffectID()
    {
        Debug.Log("最终结果：" + affectID);
        Button_Super.interactable = false;
        ButtonCancel.interactable = false;

        RandomMap.self.fn_reqEntryBattle(affectID);
    }


    /// <summary>
    /// Each table holds a normal row, led by the IDS_ILLUSORY_Nothing key, then a super row.
    /// </summary>
    string[][] type1HP_Array = new string[][] {
        new string[] {
            "IDS_ILLUSORY_Nothing",
            "IDS_ILLUSORY_type1HP_1",
            "IDS_ILLUSORY_type1HP_2",
            "IDS_ILLUSORY_type1HP_3",
            "IDS_ILLUSORY_type1HP_4"
        },
        new string[] {
            "IDS_ILLUSORY_type1HP_s1",
            "IDS_ILLUSORY_type1HP_s2",
            "IDS_ILLUSORY_type1HP_s3"
        }
    };

    string[][] type2AP_Array = new string[][] {
        new string[] {
            "IDS_ILLUSORY_Nothing",
            "IDS_ILLUSORY_type2AP_1",
            "IDS_ILLUSORY_type2AP_2",
            "IDS_ILLUSORY_type2AP_3"
        },
        new string[] {
            "IDS_ILLUSORY_type2AP_s1",
            "IDS_ILLUSORY_type2AP_s2",
            "IDS_ILLUSORY_type2AP_s3"
        }
    };

    string[][] type3PW_Array = new string[][] {
        new string[] {
            "IDS_ILLUSORY_Nothing",
            "IDS_ILLUSORY_type3PW_1",
            "IDS_ILLUSORY_type3PW_2",
            "IDS_ILLUSORY_type3PW_3"
        },
        new string[] {
            "IDS_ILLUSORY_type3PW_s1",
            "IDS_ILLUSORY_type3PW_s2",
            "IDS_ILLUSORY_type3PW_s3"
        }
    };

    string[][] type4SK_Array = new string[][] {
        new string[] {
            "IDS_ILLUSORY_Nothing",
            "IDS_ILLUSORY_type4SK_1",
            "IDS_ILLUSORY_type4SK_2",
            "IDS_ILLUSORY_type4SK_3",
            "IDS_ILLUSORY_type4SK_4"
        },
        new string[] {
            "IDS_ILLUSORY_type4SK_s1",
            "IDS_ILLUSORY_type4SK_s2",
            "IDS_ILLUSORY_type4SK_s3"
        }
    };

    string[][] type5CB_Array = new string[][] {
        new string[] {
            "IDS_ILLUSORY_Nothing",
            "IDS_ILLUSORY_type5CB_1",
            "IDS_ILLUSORY_type5CB_2"
        },
        new string[] {
            "IDS_ILLUSORY_type5CB_s1",
            "IDS_ILLUSORY_type5CB_s2",
            "IDS_ILLUSORY_type5CB_s3"
        }
    };

    string[][] type6SD_Array = new string[][] {
        new string[] {
            "IDS_ILLUSORY_Nothing",
            "IDS_ILLUSORY_type6SD_1",
            "IDS_ILLUSORY_type6SD_2",
            "IDS_ILLUSORY_type6SD_3",
        },
        new string[] {
            "IDS_ILLUSORY_type6SD_s1",
            "IDS_ILLUSORY_type6SD_s2",
            "IDS_ILLUSORY_type6SD_s3"
        }
    };

    string[][] type7CP_Array = new string[][] {
        new string[] {
            "IDS_ILLUSORY_Nothing",
            "IDS_ILLUSORY_type7CP_1",
            "IDS_ILLUSORY_type7CP_2",
            "IDS_ILLUSORY_type7CP_3"
        },
        new string[] {
            "IDS_ILLUSORY_type7CP_s1",
            "IDS_ILLUSORY_type7CP_s2",
            "IDS_ILLUSORY_type7CP_s3"
        }
    };

    /// <summary>
    /// Replaced in fn_Init by one of the seven tables.
    /// </summary>
    string[][] CurItem_Array = new string[][] { }; // 默认是无物品数组


    void Update()
    {
    }
}
