/*
 * Drives the opening country-choice screen. When it opens, it reads each country's salary from the
 * player avatar and writes it into the list. Countries with a zero salary are greyed out, and the
 * open country with the lowest salary is preselected. Clicking a country moves the cursor and
 * frame onto it and loads its name and introduction from the JSON table. Entering sends the chosen
 * ID to the player avatar, and fn_CloseSelectCountry records the final country, hides the screen
 * and opens the next prompt.
 */
using KBEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 开局选择国家
/// 驱动方式：事件驱动
/// </summary>
public class Z_SelectCountry : MonoBehaviour
{
    /// <summary>
    /// Set only in fn_Init, so fn_Init must run before other code reaches this panel through self.
    /// </summary>
    public static Z_SelectCountry self;

    /// <summary>
    /// 当前选择国家ID
    /// </summary>
    [HideInInspector]
    public int SelectCountry;
    /// <summary>
    /// 已选择国家ID
    /// </summary>
    [HideInInspector]
    public int Country;

    public Text Text_Name;//国家名称
    public Text Text_Introduce;//国家介绍

    public RectTransform SelectCountryParent;//国家父物体
    public RectTransform CountryListParent;//国家列表父物体
    public RectTransform Cursor;//光标
    public RectTransform Frame;//框

    public Button EnterButton;//进入游戏按钮

    void Start()
    {
    }

    public void fn_Init()
    {
        self = this;
    }

    /// <summary>
    /// 打开选择国家
    /// </summary>
    public void fn_OpenSelectedCountry()
    {
        gameObject.SetActive(true);
        int[] StatesSalary = UI.inst.player().StatesSalary;
        // The minimum starts at the first salary with country ID 1; if that salary is 0, the first
        // positive salary found replaces it.
        int minCountries = StatesSalary[0];
        int minCountriesIndex = 1;
        // Array index i is list child i and country ID i+1. For example, salaries [0,5,3] close
        // the first country, take 5 (ID 2), then 3 (ID 3) as the new minimum, so ID 3 is
        // preselected.
        for (int i = 0; i < StatesSalary.Length; i++)
        {
            fn_SetSalary(i, StatesSalary[i]);
            if (StatesSalary[i] == 0)
            {
                fn_CloseCountry(i);
            }
            else
            {
                if (minCountries == 0 && StatesSalary[i] > 0)
                {
                    minCountries = StatesSalary[i];
                    minCountriesIndex = i + 1;
                }
                // The strict comparison keeps the earliest country when salaries tie; if every
                // salary is 0, ID 1 stays selected.
                if (StatesSalary[i] < minCountries)
                {
                    minCountries = StatesSalary[i];
                    minCountriesIndex = i + 1;
                }
            }
        }
        Click_SelectCountry(minCountriesIndex);
    }

    /// <summary>
    /// 关闭国家
    /// </summary>
    /// <param name="CountryID">国家序号（ChildID+1）</param>
    void fn_CloseCountry(int CountryID)
    {
        // Takes the child index as given and disables its Button so the greyed country cannot be
        // clicked.
        var _image = SelectCountryParent.GetChild(CountryID).GetComponent<Image>();
        _image.color = Color.gray;
        _image.GetComponent<Button>().enabled = false;
    }

    /// <summary>
    /// 设置国家工资
    /// </summary>
    /// <param name="ChildID">国家ID</param>
    /// <param name="salary">工资</param>
    void fn_SetSalary(int ChildID, int salary)
    {
        CountryListParent.GetChild(ChildID).Find("Text_Num").GetComponent<Text>().text = salary.ToString();
    }

    /// <summary>
    /// 光标到指定国家
    /// </summary>
    /// <param name="CountryID">国家ID</param>
    void fn_CursorPos(int CountryID)
    {
        // List children are zero-based, so the one-based country ID is reduced by 1.
        var _rect = CountryListParent.GetChild(CountryID - 1).GetComponent<RectTransform>();
        Cursor.position = _rect.position;
        // Shifts the cursor 110 units left of the row after it is snapped onto the row's position.
        Cursor.anchoredPosition += new Vector2(-110f, 0f);
    }
    /// <summary>
    /// 框到指定国家
    /// </summary>
    /// <param name="CountryID">国家ID</param>
    void fn_FramePos(int CountryID)
    {
        Frame.position = SelectCountryParent.GetChild(CountryID - 1).position;
    }

    /// <summary>
    /// 国家介绍
    /// </summary>
    /// <param name="CountryID">国家ID</param>
    void fn_CountryIntroduce(int CountryID)
    {
        Text_Name.text = JSonLoader.self.GetTableInfo(JSonLoader.self.CountryIntroduce, CountryID, "countryName").ToString();
        Text_Introduce.text = JSonLoader.self.GetTableInfo(JSonLoader.self.CountryIntroduce, CountryID, "countryIntroduce").ToString();
    }

    #region 点击
    /// <summary>
    /// 点击可选国家
    /// </summary>
    /// <param name="CountryID">国家ID</param>
    public void Click_SelectCountry(int CountryID)
    {
        Debug.Log("点击可选国家：" + CountryID);
        // SelectCountry holds the highlighted choice until Click_Enter sends it; Country is only
        // set later in fn_CloseSelectCountry.
        SelectCountry = CountryID;
        fn_CursorPos(CountryID);
        fn_FramePos(CountryID);
        fn_CountryIntroduce(CountryID);
    }
    /// <summary>
    /// 点击进入游戏
    /// </summary>
    public void Click_Enter()
    {
        Avatar player = UI.inst.player();
        // Sends the highlighted ID as it stands; this method neither hides the panel nor sets
        // Country.
        player.reqChooseState(SelectCountry);//选择国家
        player.reqSetTutorialID(1);//设置是否显示新手引导,向导循环分支数
    }
    #endregion

    /// <summary>
    /// 关闭选择国家（同时显示下一步引导界面）
    /// </summary>
    public void fn_CloseSelectCountry(int CountryID)
    {
        // Stores the ID passed in, which may differ from SelectCountry, then refreshes the player
        // info UI, asks for confirmation and requests the shop list.
        Country = CountryID;
        gameObject.SetActive(false);
        Debug.Log("关闭选择国家");
        UI_ShowMode.self.fn_SetPlayerInfoUI();
        UI_ShowMode.self.fn_OpenFrame_AskOk(CountryID);
        UI.inst.player().fn_onShopList();
    }

    /// <summary>
    /// 获取国家名称
    /// </summary>
    /// <param name="country">国家ID</param>
    /// <returns></returns>
    public string fn_GetStateKeyName(int country)
    {
        string countryName = "";
        // Maps IDs 1 to 7 to localization keys; any other ID falls through with the key left
        // empty.
        switch (country)
        {
            case 1:
                countryName = "IDS_STATES_1Qi";
                break;
            case 2:
                countryName = "IDS_STATES_2Chu";
                break;
            case 3:
                countryName = "IDS_STATES_3Yan";
                break;
            case 4:
                countryName = "IDS_STATES_4Han";
                break;
            case 5:
                countryName = "IDS_STATES_5Zhao";
                break;
            case 6:
                countryName = "IDS_STATES_6Wei";
                break;
            case 7:
                countryName = "IDS_STATES_7Qin";
                break;
        }
        return Localization.Get(countryName);
    }
}
