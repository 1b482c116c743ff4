/*
 * Converts gold into copper at a fixed 1 to 10 rate through a slider window. fn_Init must run
 * first, because it sets self and TransWindow and primes the slider. The slider and buttons then
 * change InputGold, and Click_SendTranslateCopper sends it to the player's exchange request and
 * closes the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransCopper : MonoBehaviour
{
    public static TransCopper self;

    GameObject TransWindow;
    public int MinNum = 1;
    public int MaxNum = 100;
    public Text Text_MinNum;
    public Text Text_MaxNum;
    public Text InputText;
    public Text OutputText;
    public int InputGold;
    const int TransMulti = 10;         //股比
    public Slider slider;
    void Start()
    {
    }
    int fn_GetMaxGlodLimit()            //判定当前金元
    {
        // The cap is the smaller of MaxNum and the player's Gold, or MaxNum when there is no UI.
        // For example, MaxNum 100 with 35 gold gives 35.
        int tempGold = Mathf.Min(MaxNum, UI.inst==null?MaxNum:UI.inst.player().Gold);  
        slider.maxValue = tempGold;
        Text_MaxNum.text = tempGold.ToString();
        return tempGold;
    }
    public void fn_Init()  //初始化
    {
        self = this;
        TransWindow = transform.gameObject;
        Text_MinNum.text = MinNum.ToString();
        slider.minValue = MinNum;
        fn_GetMaxGlodLimit();
        InputGold = MinNum;
        slider.value = InputGold;
    }
    public void fn_OpenTransWindow() //界面开启
    {
        fn_GetMaxGlodLimit();
        TransWindow.SetActive(true);
    }

    void fn_UpdateInOutShow()  
    {
        InputText.text = InputGold.ToString();
        // The copper shown is gold times TransMulti, so 35 gold shows 350.
        OutputText.text = (InputGold * TransMulti).ToString();  
    }

	public void Drag_Slider(){  
		InputGold = (int)slider.value;
		fn_UpdateInOutShow ();
	}

    public void Click_AddMoney(int value)  
    {
        // Button steps are clamped between MinNum and the slider's current maximum.
        InputGold = Mathf.Clamp(InputGold + value, MinNum, (int)slider.maxValue);
        slider.value = InputGold;
    }

    public void Click_SendTranslateCopper()  //转化铜钱
    {
        // A value of zero or less sends nothing, but the window still closes.
        if (InputGold > 0)
        {
			UI.inst.player().reqExchangeCoin(InputGold);
        }
        TransWindow.SetActive(false);
    }

}
