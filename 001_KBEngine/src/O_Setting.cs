/*
 * Mirrors battle display options and the global volume to and from PlayerPrefs, and sends player
 * feedback messages under a daily limit. fn_Init must run first: it finds the toggles and slider
 * by path, loads each option into its toggle, and sets up the message counter. The Click_ and
 * Drag_ handlers then write changes back. Each option is stored as an int where 0 means never set,
 * 1 on and 2 off; a getter that finds 0 stores its default before reading.
 */
using UnityEngine;
using UnityEngine.UI;

public class O_Setting : MonoBehaviour
{
    Toggle Toggle_ShowGrid;
    Toggle Toggle_ShowOutline;
    Toggle Toggle_ShowView;
    Toggle Toggle_ShowShadow;
    Toggle Toggle_Shake;
    Toggle Toggle_UseBlackFade;
    Slider Slider_Volume;

    public InputField InputField_Message;
    public InputField InputField_Email;
    public Text Text_NumShow;

    /// <summary>
    /// Daily message limit; fn_Init replaces it with the MessageNum value from the BaseSetting
    /// table.
    /// </summary>
    int MessageNum=3;
    /// <summary>
    /// Last message sent by this instance, used to reject the same text twice in a row; it lives
    /// only in memory and starts empty for each new instance.
    /// </summary>
    string backMessage = "";
    // Use this for initialization
    void Start()
    {
      
    }

    public void fn_Init() {
        Toggle_ShowGrid = transform.Find("Frame/Bottom/Group1/Toggle_ShowGrid").GetComponent<Toggle>();
        Toggle_ShowOutline = transform.Find("Frame/Bottom/Group1/Toggle_ShowOutline").GetComponent<Toggle>();
        Toggle_ShowShadow = transform.Find("Frame/Bottom/Group1/Toggle_ShowShadow").GetComponent<Toggle>();
        Toggle_ShowView = transform.Find("Frame/Bottom/Group1/Toggle_ShowView").GetComponent<Toggle>();
        Toggle_Shake = transform.Find("Frame/Bottom/Group1/Toggle_Shake").GetComponent<Toggle>();
        Toggle_UseBlackFade = transform.Find("Frame/Bottom/Group1/Toggle_UseBlackFade").GetComponent<Toggle>();
        Slider_Volume = transform.Find("Frame/Bottom/Group1/Slider_Volume/Slider").GetComponent<Slider>();


        Toggle_ShowGrid.isOn = fn_GetShowBattleGrid();
        Toggle_ShowOutline.isOn = fn_GetShowBattleOutline();
        Toggle_ShowShadow.isOn = fn_GetShowBattleShadow();
        Toggle_ShowView.isOn = fn_GetShowBattleView();
        Toggle_Shake.isOn = fn_GetUseAttackShake();
        Toggle_UseBlackFade.isOn = fn_GetUseBlackFade();
        Slider_Volume.value = UI.inst.fn_GetGlobalVolume();

        MessageNum = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "MessageNum").ToString());
        // On the first login of a new day, the sent-message count in PlayerPrefs restarts at 0.
        if (UI.inst.isChangeDay_Login)
        {
            PlayerPrefs.SetInt("MessageNum", 0);
        }
        fn_SetNumShow();
    }

    void fn_SetNumShow() {
        // Shows sent count over limit, for example 1/3.
        Text_NumShow.text = PlayerPrefs.GetInt("MessageNum") + "/" + MessageNum;
    }

    bool fn_GetShowBattleGrid()
    {
        // The grid defaults to off (2), unlike the other options, which default to on (1).
        if (PlayerPrefs.GetInt("ShowBattleGrid") == 0)
        {
            PlayerPrefs.SetInt("ShowBattleGrid", 2);
        }
        return PlayerPrefs.GetInt("ShowBattleGrid") == 1;
    }
    public void Click_ToggleChange_Grid()
    {
        // Writes only 1 or 2, never 0, so the default is applied just once.
        PlayerPrefs.SetInt("ShowBattleGrid", Toggle_ShowGrid.isOn ? 1 : 2);
    }

    bool fn_GetShowBattleOutline()
    {
        if (PlayerPrefs.GetInt("ShowBattleOutline") == 0)
        {
            PlayerPrefs.SetInt("ShowBattleOutline", 1);
        }
        return PlayerPrefs.GetInt("ShowBattleOutline") == 1;
    }
    public void Click_ToggleChange_Outline()
    {
        PlayerPrefs.SetInt("ShowBattleOutline", Toggle_ShowOutline.isOn ? 1 : 2);
    }

    bool fn_GetShowBattleShadow()
    {
        if (PlayerPrefs.GetInt("ShowBattleShadow") == 0)
        {
            PlayerPrefs.SetInt("ShowBattleShadow", 1);
        }
        return PlayerPrefs.GetInt("ShowBattleShadow") == 1;
    }
    public void Click_ToggleChange_Shadow()
    {
        PlayerPrefs.SetInt("ShowBattleShadow", Toggle_ShowShadow.isOn ? 1 : 2);
    }

    bool fn_GetShowBattleView()
    {
        if (PlayerPrefs.GetInt("ShowBattleView") == 0)
        {
            PlayerPrefs.SetInt("ShowBattleView", 1);
        }
        return PlayerPrefs.GetInt("ShowBattleView") == 1;
    }
    public void Click_ToggleChange_View()
    {
        PlayerPrefs.SetInt("ShowBattleView", Toggle_ShowView.isOn ? 1 : 2);
    }

    bool fn_GetUseAttackShake()
    {
        if (PlayerPrefs.GetInt("UseAttackShake") == 0)
        {
            PlayerPrefs.SetInt("UseAttackShake", 1);
        }
        return PlayerPrefs.GetInt("UseAttackShake") == 1;
    }
    public void Click_ToggleUseAttackShake()
    {
        PlayerPrefs.SetInt("UseAttackShake", Toggle_Shake.isOn ? 1 : 2);
    }

    public bool fn_GetUseBlackFade()
    {
        if (PlayerPrefs.GetInt("UseBlackFade") == 0)
        {
            PlayerPrefs.SetInt("UseBlackFade", 1);
        }
        return PlayerPrefs.GetInt("UseBlackFade") == 1;
    }
    public void Click_ToggleUseBlackFade()
    {
        PlayerPrefs.SetInt("UseBlackFade", Toggle_UseBlackFade.isOn ? 1 : 2);
    }

    public void Drag_SliderVolume() {
        // Stores the new volume through UI, then lets MainSound reapply it when an instance
        // exists.
        UI.inst.fn_SetGlobalVolume(Slider_Volume.value);
        if (MainSound.self) { MainSound.self.fn_SetVolume(); }
    }

    public void Input_StringLimit(bool isTipsEnd) {
        // When the text no longer fits the field's height, the last character is removed. Each
        // call removes at most one, and isTipsEnd decides whether the length tip is shown.
        if (InputField_Message.textComponent.preferredHeight > InputField_Message.textComponent.rectTransform.rect.height) {
            string str = InputField_Message.text;
            if (str != "") {
                InputField_Message.text = InputField_Message.textComponent.text = str.Substring(0, str.Length - 1);
                if (isTipsEnd) { DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_SETTINGS_StrLimit"), 3); }
            }
        }
    }

    public void Click_SendMessage() {
        int CurMessageNum = PlayerPrefs.GetInt("MessageNum");
        // Checks run in order: blank or whitespace text is only logged, then the daily count is
        // checked, then repeated text. Only a message passing all three is counted and sent.
        if (InputField_Message.text.Trim() == "") {
            Debug.Log("不能发送空内容");
        } else {
            if (CurMessageNum < MessageNum) {
                if (InputField_Message.text != backMessage) {
                    // The count goes up before the request is made, and both fields are cleared
                    // after it.
                    PlayerPrefs.SetInt("MessageNum", CurMessageNum + 1);
                    backMessage = InputField_Message.text;

                    UI.inst.player().reqSendSuggest(InputField_Message.text, InputField_Email.text);
                    InputField_Message.text = "";
                    InputField_Email.text = "";
                    RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_SETTINGS_SendSuccess"), null);
                    fn_SetNumShow();
                } else {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_SETTINGS_SameText"), 3);
                }
            } else {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_SETTINGS_NumLimit"), 3);
            }
        }
    }

    public void Click_GoBackLogin() {
        // Returns to the title first, then asks the server to leave the game.
        UI.inst.fn_ReloginTitle();
        UI.inst.player().reqExitGame();
    }
    public void Click_OpenGameExit() {
        UI.inst.fn_GameExitShow(true);
    }
}
