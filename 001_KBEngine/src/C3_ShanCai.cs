/*
 * Keeps a money amount and a count in step with two sliders and their labels, and the count's
 * upper limit depends on the money. Button steps go through fn_AddMoney and fn_AddCount, and drags
 * go through the Drag_ methods. Every money change ends in fn_SetMaxCount, so the count slider's
 * maximum follows the money.
 */
using UnityEngine;
using UnityEngine.UI;

public class C3_ShanCai : MonoBehaviour {

    const int MinMoney = 100;
    const int MaxMoney = 50000;
    const int MinCount = 10;

    const int LimitMoney = 1000;

    int CurMoney = 0;
    int CurCount = 50;
    int MaxCount = 100;

    public Slider Slider_Money;
    public Slider Slider_Count;

    public Text Text_CurMoney;
    public Text Text_MinMoney;
    public Text Text_MaxMoney;

    public Text Text_CurCount;
    public Text Text_MinCount;
    public Text Text_MaxCount;

    void Start() {
        fn_InitOpenValue();
    }

    public void fn_InitOpenValue() {
        // At the starting amount of 100, fn_SetMaxCount gives a maximum of 10, which equals
        // MinCount, so the count starts pinned at 10.
        CurMoney = MinMoney;
        Text_CurMoney.text = CurMoney.ToString();
        Slider_Money.minValue = MinMoney;
        Slider_Money.maxValue = MaxMoney;
        Slider_Money.value = CurMoney;

        CurCount = MinCount;
        Text_CurCount.text = CurCount.ToString();
        Slider_Count.minValue = MinCount;
        //最大值设置根据银两值来改变
        fn_SetMaxCount();
        Slider_Count.value = CurCount;
    }

    /// <summary>
    /// 增加银两
    /// </summary>
    /// <param name="value"></param>
    public void fn_AddMoney(int value) {
        // Steps snap to multiples of MinMoney. Any positive value moves up to the next multiple,
        // so 250 with +1 becomes 300. A zero or negative value with a remainder drops to the
        // multiple below, so 250 becomes 200. On an exact multiple a negative value is applied as
        // passed, so 300 with -100 becomes 200.
        int yushu = CurMoney % MinMoney;
        if (value > 0)
            value = MinMoney - yushu;
        else if (yushu > 0)
            value = -yushu;

        CurMoney = Mathf.Clamp(CurMoney + value, MinMoney, MaxMoney);
        Slider_Money.value = CurMoney;
        Text_CurMoney.text = CurMoney.ToString();

        fn_SetMaxCount();
    }

    void fn_SetMaxCount() {
        // Below 1000 the maximum count is 10 for each 100 of money, so 500 gives 50. From 1000 up
        // it is fixed at MinMoney, which is 100.
        if (CurMoney < LimitMoney) {
            MaxCount = (CurMoney / MinMoney) * MinCount;
        }
        else {
            MaxCount = MinMoney;
        }
        Slider_Count.maxValue = MaxCount;
        Text_MaxCount.text = MaxCount.ToString();
    }

    /// <summary>
    /// 拖动银两改变
    /// </summary>
    public void Drag_Slider_Money() {
        CurMoney = (int)Slider_Money.value;
        Text_CurMoney.text = CurMoney.ToString();

        fn_SetMaxCount();
    }

    public void fn_AddCount(int value) {

        CurCount = Mathf.Clamp(CurCount + value, MinCount, MaxCount);
        Slider_Count.value = CurCount;
        Text_CurCount.text = CurCount.ToString();
    }

    public void Drag_Slider_Count() {
        CurCount = (int)Slider_Count.value;
        Text_CurCount.text = CurCount.ToString();
    }
}
