/*
 * Fills each row of a scrolling list of contests between two sides from the string table
 * Array2D_Base, and runs a bet window for one side of a chosen row. fn_SetParament writes names,
 * flags, win/loss counts and projected gains into a row, then picks each bet button's state from
 * those counts. It also stamps each button's P_ButtonIndex with the row index and side.
 * Click_OpenBetWindow reads the row back through the clicked button's parent, so it depends on the
 * same child layout. The slider, Drag_Slider and Click_AddMoney then share AddBetMoney, which
 * stays between MinNum and the room left under HighLimit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class KXJ_SetParament : CopyItem.Root_SetParament
{
    /// <summary>
    /// Indexed by fn_GetFlag, so it needs an entry for every index from 0 to 6.
    /// </summary>
    public Sprite[] FlagSprites = new Sprite[7];
    public Sprite[] ButtonSprites = new Sprite[4];
    public string[] ButtonTexts = new string[7];


    /// <summary>
    /// Smallest amount Click_AddMoney lets AddBetMoney drop to.
    /// </summary>
    int MinNum = 10;
    /// <summary>
    /// Cap on one side's total bet for the day; a side at or above it gets a disabled button, and
    /// the bet window offers only HighLimit minus what is already bet.
    /// </summary>
    int HighLimit = 200;

    public GameObject BetWindow;
    public Text Text_Country1;
    public Text Text_Country2;
    public Text Text_City;
    Text Text_BetCountry;
    public Text Text_BetMoney;
    public Text Text_MaxNum;
    public RectTransform GreenArrow;
    /// <summary>
    /// Captured in Start and mirrored on the x axis for the defender view, so Start must run before
    /// any bet window opens.
    /// </summary>
    Vector2 InitArrowPos;

    int BetMoney;
    int AddBetMoney;    
    int MaxNum;
    public Slider slider;
    public Text InputText;
    EventSystem EvtSys;

    // Use this for initialization
    void Start()
    {
        EvtSys = EventSystem.current;
        InitArrowPos = GreenArrow.anchoredPosition;
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        // Rows before CurStartPos are left untouched.
        if (i < CurStartPos)
        {
            return;
        }

        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }

        // Row layout relied on here and in Click_OpenBetWindow: child 1 is the attacker frame, 2
        // the defender frame, 3 the other info, and 5 and 6 the attack and defend buttons.
        Transform Frame_Att = CurItem.GetChild(1);
        Transform Frame_Def = CurItem.GetChild(2);
        Transform Frame_Other = CurItem.GetChild(3);
        Text t_Att = Frame_Att.GetChild(0).GetComponent<Text>();
        Text t_Att_Win = Frame_Att.GetChild(1).GetComponent<Text>();
        Text t_Def = Frame_Def.GetChild(0).GetComponent<Text>();
        Text t_Def_Win = Frame_Def.GetChild(1).GetComponent<Text>();
        Text t_Att_State = Frame_Other.GetChild(0).GetComponent<Text>();
        Text t_Win2 = Frame_Other.GetChild(1).GetComponent<Text>();
        Text t_Los2 = Frame_Other.GetChild(2).GetComponent<Text>();
        Text t_BetAtt = Frame_Other.GetChild(3).GetComponent<Text>();
        Text t_BetDef = Frame_Other.GetChild(4).GetComponent<Text>();
        Text t_Att_tmp = Frame_Other.GetChild(5).GetComponent<Text>();
        Text t_Def_tmp = Frame_Other.GetChild(6).GetComponent<Text>();
        // Array2D_Base rows used: 0 attacker name, 1 defender name, 4 state text; rows 2, 3, 5, 6,
        // 7 and 8 hold the numbers parsed below.
        t_Att.text = Array2D_Base[0, i];
        t_Def.text = Array2D_Base[1, i];
        t_Att_State.text = Array2D_Base[4, i];

        Frame_Att.GetComponent<Image>().sprite = FlagSprites[fn_GetFlag(t_Att.text)];
        Frame_Def.GetComponent<Image>().sprite = FlagSprites[fn_GetFlag(t_Def.text)];

        // int.Parse throws on a cell that is not a plain integer, so every numeric row must be
        // filled.
        int Win1 = int.Parse(Array2D_Base[2, i]);
        int Los1 = int.Parse(Array2D_Base[3, i]);
        int Win2 = int.Parse(Array2D_Base[5, i]);
        int Los2 = int.Parse(Array2D_Base[6, i]);
        int TodayAtt = int.Parse(Array2D_Base[7, i]);
        int TodayDef = int.Parse(Array2D_Base[8, i]);

        t_Att_Win.text = Win1.ToString();
        t_Def_Win.text = Los1.ToString();
        t_Win2.text = Win2.ToString();
        t_Los2.text = Los2.ToString();
        t_BetAtt.text = TodayAtt.ToString();
        t_BetDef.text = TodayDef.ToString();


        Button Btn_Att = CurItem.GetChild(5).GetComponent<Button>();
        Button Btn_Def = CurItem.GetChild(6).GetComponent<Button>();
        P_ButtonIndex T_Att = Btn_Att.GetComponent<P_ButtonIndex>();
        P_ButtonIndex T_Def = Btn_Def.GetComponent<P_ButtonIndex>();
        T_Att.ItemIndex = i;
        T_Def.ItemIndex = i;
        T_Att.Att_Def = true;
        T_Def.Att_Def = false;
        Text t_Att_Tmp = CurItem.GetChild(5).GetChild(0).GetComponent<Text>();
        Text t_Def_Tmp = CurItem.GetChild(6).GetChild(0).GetComponent<Text>();

        // A side with nothing bet today shows a gain of 0; the defender's call swaps the two
        // counts, so its own count becomes the Win argument.
        int Win_Att = 0;
        int Win_Def = 0; ;
        if (TodayAtt > 0)
        {
            Win_Att = fn_CalculateGain(Win2, Los2, TodayAtt);
        }
        if (TodayDef > 0)
        {
            Win_Def = fn_CalculateGain(Los2, Win2, TodayDef);
        }

        t_Att_tmp.text = Win_Att.ToString();
        t_Def_tmp.text = Win_Def.ToString();
        // Equal counts leave both sides open to bets until the day's bet reaches HighLimit.
        // Otherwise a side stays open only if it leads by 2 or more and already has a bet today,
        // and then the other side is locked. Example: Win1 3, Los1 1, TodayAtt 0 falls through to
        // the last branch and both buttons are disabled.
        if (Win1 == Los1)
        {
            if (TodayAtt >= HighLimit)
            {
                Btn_Att.interactable = false;
                Btn_Att.GetComponent<Image>().sprite = ButtonSprites[2];
                t_Att_Tmp.text = ButtonTexts[6];
            } else
            {
                Btn_Att.interactable = true;
                // Sprite and text 0 mean no bet yet today; 1 means a bet is already placed.
                Btn_Att.GetComponent<Image>().sprite = (TodayAtt == 0) ? ButtonSprites[0] : ButtonSprites[1];
                t_Att_Tmp.text = (TodayAtt == 0) ? ButtonTexts[0] : ButtonTexts[1];
            }

            if (TodayDef >= HighLimit)
            {
                Btn_Def.interactable = false;
                Btn_Def.GetComponent<Image>().sprite = ButtonSprites[2];
                t_Def_Tmp.text = ButtonTexts[6];
            }
            else
            {
                Btn_Def.interactable = true;
                Btn_Def.GetComponent<Image>().sprite = (TodayDef == 0) ? ButtonSprites[0] : ButtonSprites[1];
                t_Def_Tmp.text = (TodayDef == 0) ? ButtonTexts[0] : ButtonTexts[1];
            }
        } else if (Win1 - Los1 >= 2  && TodayAtt > 0)
        {
            Btn_Att.interactable = true;
            Btn_Def.interactable = false;
            Btn_Att.GetComponent<Image>().sprite = ButtonSprites[3];
            Btn_Def.GetComponent<Image>().sprite = ButtonSprites[2];

            t_Att_Tmp.text = ButtonTexts[3];
            t_Def_Tmp.text = ButtonTexts[4];
        } else if (Los1 - Win1 >= 2 && TodayDef > 0)
        {
            Btn_Att.interactable = false;
            Btn_Def.interactable = true;
            Btn_Att.GetComponent<Image>().sprite = ButtonSprites[2];
            Btn_Def.GetComponent<Image>().sprite = ButtonSprites[3];

            t_Att_Tmp.text = ButtonTexts[4];
            t_Def_Tmp.text = ButtonTexts[3];
        } else {
            Btn_Att.interactable = false;
            Btn_Def.interactable = false;
            Btn_Att.GetComponent<Image>().sprite = ButtonSprites[2];
            Btn_Def.GetComponent<Image>().sprite = ButtonSprites[2];
            t_Att_Tmp.text = ButtonTexts[2];
            t_Def_Tmp.text = ButtonTexts[2];
        }
        

        // Even rows are white and odd rows get a cream tint.
        if (i % 2 == 0)
        {
            CurItem.GetComponent<Image>().color = Color.white;
        } else if (i % 2 == 1)
        {
            CurItem.GetComponent<Image>().color = new Color(1, 0.95f, 0.85f);//米黄
        }
    }
    
    //Win大的一方。Lost小的一方。胜者1的本金 CurBet
    int fn_CalculateGain(int Win, int Lost, int CurBet) {

        // With no opposing count, the stake is paid ten times if Lost is positive, otherwise it is
        // returned as is. Otherwise the result is the stake plus 0.8 × stake × Lost/Win, keeping
        // only a fifth of anything above 5× stake, capped at 10×. Example with stake 10: Win 4,
        // Lost 2 gives 14; Win 1, Lost 20 gives 170, reduced to 50 + 24 = 74; Win 1, Lost 100
        // gives 810, reduced to 202, then capped at 100.
        if (Win <= 0) return (Lost > 0) ? CurBet * 10 : CurBet;
        int wins = (int)(((float)Lost / (float)Win) * CurBet * 0.8f + CurBet);
        int TopWins1 = CurBet * 5;//获胜
        if (wins > TopWins1) {
            wins = (int)((wins - TopWins1) * 0.2f) + TopWins1;
        }
        int TopWins2 = CurBet * 10;//获胜
        if (wins > TopWins2) {
            wins = TopWins2;
        }
        return wins;
    }

    /// <summary>
    /// Maps each of seven names to a flag index from 0 to 6; any other string yields 0.
    /// </summary>
    int fn_GetFlag(string CountryName) {
        int tmp = 0;
        switch (CountryName)
        {
            case "齐":
                tmp = 0;
                break;
            case "楚":
                tmp = 1;
                break;
            case "燕":
                tmp = 2;
                break;
            case "韩":
                tmp = 3;
                break;
            case "赵":
                tmp = 4;
                break;
            case "魏":
                tmp = 5;
                break;
            case "秦":
                tmp = 6;
                break;
        }
        return tmp;
    }

    public void Click_OpenBetWindow()
    {
        BetWindow.SetActive(true);
        // The clicked button must still be the EventSystem's selected object, and its parent must
        // be a row laid out as fn_SetParament expects.
        Transform CurItem = EvtSys.currentSelectedGameObject.transform.parent;
        Transform Frame_City = CurItem.GetChild(3);
        Text_Country1.text = CurItem.GetChild(1).GetChild(0).GetComponent<Text>().text + "国";
        Text_Country2.text = CurItem.GetChild(2).GetChild(0).GetComponent<Text>().text + "国";
        Text_City.text = Frame_City.GetChild(0).GetComponent<Text>().text;

        // Att_Def was set in fn_SetParament. Attackers read the attack bet from info child 3;
        // defenders read child 4 and have the green arrow mirrored to face the other way.
        if (EvtSys.currentSelectedGameObject.GetComponent<P_ButtonIndex>().Att_Def) {
            Text_BetCountry = CurItem.GetChild(1).GetChild(0).GetComponent<Text>();
            Text_BetMoney.text = Frame_City.GetChild(3).GetComponent<Text>().text;
            GreenArrow.anchoredPosition = InitArrowPos;
            GreenArrow.eulerAngles = Vector3.zero;
        } else {
            Text_BetCountry = CurItem.GetChild(2).GetChild(0).GetComponent<Text>();
            Text_BetMoney.text = Frame_City.GetChild(4).GetComponent<Text>().text;
            GreenArrow.anchoredPosition = Vector2.Scale(InitArrowPos, new Vector2(-1, 1));
            GreenArrow.eulerAngles = new Vector3(0, 180, 0);
        }
        // Works out the room left under the cap: with 60 already bet, MaxNum is 140, and the
        // slider and AddBetMoney both start at that maximum.
        BetMoney = int.Parse(Text_BetMoney.text);
        MaxNum = HighLimit - BetMoney;
        Text_MaxNum.text = MaxNum.ToString();
        slider.maxValue = MaxNum;
        slider.value = MaxNum;
        AddBetMoney = MaxNum;
        InputText.text = MaxNum.ToString();
    }

    public void Drag_Slider()
    {
        // AddBetMoney gets the slider value truncated to an int, while the input text shows the
        // slider value itself.
        AddBetMoney = (int)slider.value;
        InputText.text = slider.value.ToString();
    }

    public void Click_AddMoney(int value) {
        // Steps to a multiple of 10. A positive value rounds up to the next multiple (37 to 40, 40
        // to 50). Otherwise 37 rounds down to 30, and an exact multiple moves by the value passed
        // in, so -10 takes 40 to 30. The result is then clamped to MinNum..MaxNum.
        int remainder = AddBetMoney % 10;
        if (value > 0) {
            value = 10 - remainder;
        } else {
            if (remainder > 0) {
                value = -remainder;
            }
        }
        AddBetMoney = Mathf.Clamp(AddBetMoney + value, MinNum, MaxNum);
        slider.value = AddBetMoney;
        InputText.text = AddBetMoney.ToString();
    }
}
