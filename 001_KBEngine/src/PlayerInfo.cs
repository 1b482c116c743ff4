/*
 * Shows a player profile and handles renaming. fn_ViewPlayerInfo fills the bottom area from a
 * details dictionary, refreshes achievements and switches the UI to the player info scene.
 * Click_ViewSelfPlayerInfo asks the server for the player's own details by selfID. Renaming needs
 * at least 50 gold, checked when the panel opens and again on submit; fn_respMoidName then
 * refreshes the shown name. The static self is set only by fn_Init and stays null until that call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour
{
    /// <summary>
    /// Assigned in fn_Init, not in Awake or Start.
    /// </summary>
    public static PlayerInfo self = null;
    public UI_ShowMode ShowScript;
    public CJ_SetParament CJScript;
    public GeneralResources ResScript;
    //------UIGameObject-------
    public GameObject ModifButton;
    public GameObject Black_ModifName;
    public InputField inputField_Rename;

    public string PlayerName = "东方霸主";
    public GeneralResources.CountryName PlayerCountry = GeneralResources.CountryName.秦;
    public int ComandNum = 2;
    public int ComandNumMax = 3;
    public bool RevoltOk = false;

    public void fn_Init() {
        self = this;
    }
    // Use this for initialization
    void Start()
    {
        fn_InitPlaceholderText();
    }

    private void fn_InitPlaceholderText() {
        inputField_Rename.transform.Find("Placeholder").GetComponent<Text>().text = Localization.Get("IDS_LOGIN_PlayerName");
    }

    public void Click_FightList(bool Self_Other)
    {
        // Walks the rows under the state list's first grandchild, showing child 1 of each row when
        // Self_Other is true and hiding it otherwise.
        Transform tran_ToggleTable = transform.Find("ScroollList_State").GetChild(0).GetChild(0);
        int Num = tran_ToggleTable.childCount;
        for (int i=0; i<Num; i++)
        {
            if(tran_ToggleTable.GetChild(i).GetChild(1) != null)
            {
                tran_ToggleTable.GetChild(i).GetChild(1).gameObject.SetActive(Self_Other);
            }
        }
    }
    public void fn_ViewPlayerInfo(Dictionary<string, object> PLAYER_DETAILS_INFO) { 
        KBEngine.Avatar player = UI.inst.player();

        int official = (int)PLAYER_DETAILS_INFO["official"];

        Transform TB= transform.Find("Bottom");
        Text t_playerName = TB.Find("PlayerName/Text_Name").GetComponent<Text>();
        Text t_playerDBID = TB.Find("PlayerName/Text_DBID").GetComponent<Text>();
        Text t_Image_Level = TB.Find("Image_Level/Text_Value").GetComponent<Text>();
        Slider s_Image_Exp = TB.Find("Slider_Exp").GetComponent<Slider>();
        Text t_SliderValueCur = s_Image_Exp.transform.Find("Text_Cur").GetComponent<Text>();
        Text t_NationalityValue = TB.Find("Image_Country/Text_Value").GetComponent<Text>();
        Text t_OfficialValue = TB.Find("Image_Official/Text_Value").GetComponent<Text>();
        Text t_HerosNumValue = TB.Find("Image_Heros/Text_Value").GetComponent<Text>();
        Text t_LoginDayValue = TB.Find("Image_LoginDay/Text_Value").GetComponent<Text>();
        Text t_BattleScoreValue = TB.Find("Image_IllusoryNum/Text_Value").GetComponent<Text>();
        Text t_MatchWinValue = TB.Find("Image_MatchWin/Text_Value").GetComponent<Text>();
        Text t_ComboNumValue = TB.Find("Image_ComboNum/Text_Value").GetComponent<Text>();
        Text t_QunYingWinValue = TB.Find("Image_QunYingWin/Text_Value").GetComponent<Text>();

        Text t_TallyTrans3NumValue = TB.Find("Image_DianFeng3Num/Text_Value").GetComponent<Text>();
        Text t_TallyNumValue = TB.Find("Image_DianFeng1Num/Text_Value").GetComponent<Text>();
        Text t_ExWinNumValue = TB.Find("Image_WinCount_EX/Text_Value").GetComponent<Text>();

        t_playerName.text = PLAYER_DETAILS_INFO["name"].ToString();
        t_playerDBID.text = "ID:" + PLAYER_DETAILS_INFO["id"].ToString();
        // Level is exp/100 + 1 and the bar shows exp mod 100, so 250 exp gives level 3 with 50 on
        // the bar. The value is unboxed with a direct cast, so it must be boxed as an int or the
        // cast throws InvalidCastException.
        int Image_Exp = (int)PLAYER_DETAILS_INFO["playerExp"];
        t_Image_Level.text = ((Image_Exp / 100 + 1).ToString());
        s_Image_Exp.value = Image_Exp % 100;
        t_SliderValueCur.text = s_Image_Exp.value.ToString();//SliderValue
        // Z_SelectCountry turns the state number into a display name.
        t_NationalityValue.text = Z_SelectCountry.self.fn_GetStateKeyName((int)PLAYER_DETAILS_INFO["state"]);
        t_OfficialValue.text = "士1";
        t_HerosNumValue.text = PLAYER_DETAILS_INFO["herosNum"].ToString();
        t_LoginDayValue.text = PLAYER_DETAILS_INFO["loginAccDateNum"].ToString();
        t_BattleScoreValue.text = PLAYER_DETAILS_INFO["illusoryFinishTimes"].ToString();
        t_MatchWinValue.text = PLAYER_DETAILS_INFO["winCount"].ToString();
        t_ComboNumValue.text = PLAYER_DETAILS_INFO["maxComboWin"].ToString();
        t_QunYingWinValue.text = PLAYER_DETAILS_INFO["ladderLevelMax"].ToString();

        t_TallyTrans3NumValue.text = PLAYER_DETAILS_INFO["ladderSeniorTopThreeTimes"].ToString();
        t_TallyNumValue.text = PLAYER_DETAILS_INFO["ladderSeniorChampionTimes"].ToString();
        t_ExWinNumValue.text = PLAYER_DETAILS_INFO["expeditionWinCount"].ToString();

        // The rename button appears only when the shown id, unboxed as a ulong, matches the local
        // player's selfID.
        bool isShowModif = ((ulong)PLAYER_DETAILS_INFO["id"] == player.selfID) ? true : false;
        ModifButton.SetActive(isShowModif);
        CJScript.fn_SetInitParament(); //成就

        ShowScript.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.N_PlayerInfo, false);

        // A record list that is open is closed after the profile scene is shown.
        if (RecordLists.self && RecordLists.self.fn_isOpen())
        {
            RecordLists.self.fn_OpenPanel(false);
        }
    }

    public void Click_ViewSelfPlayerInfo() {
        KBEngine.Avatar player = UI.inst.player();
        player.reqPlayerDetailsInfo(player.selfID);
    }

    public void Click_OpenModifNamePanel() {
        // Gold is read from the avatar's defined properties and must be at least 50;
        // Click_ModifName repeats the same check.
        if ((int)UI.inst.player().getDefinedProperty("gold") >= 50) {
            int num = UI.inst.fn_GetLanguageLimitNum();
            // The limit from UI is doubled when it exceeds LimitNum_Cn, then set on the rename
            // field before the panel opens.
            if (num > UI.inst.LimitNum_Cn) { num *= 2; }
            Black_ModifName.transform.Find("Frame/Input_FindbyName/InputField").GetComponent<InputField>().characterLimit = num;
            Black_ModifName.SetActive(true);

        } else {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_PLAYERINFO_NotGold"), 3);
        }
    }

    public void Click_ModifName() {
        KBEngine.Avatar player = UI.inst.player();
        if ((int)player.getDefinedProperty("gold") >= 50) {
            // Rejects a blank name and one whose trimmed text equals the current avatarName. The
            // request sends the untrimmed input, and the panel closes without waiting for a reply.
            if (inputField_Rename.text.Trim() != "") {
                if (inputField_Rename.text.Trim() != player.avatarName) {
                    player.reqChangeName(inputField_Rename.text);
                    Black_ModifName.SetActive(false);
                } else {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_PLAYERINFO_SameName"), 3);
                }
            } else {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_MustInputName"), 3);
            }
        } else {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_PLAYERINFO_NotGold"), 3);
        }
    }

    public void fn_respMoidName() {
        KBEngine.Avatar player = UI.inst.player();
        // Copies the avatar's current name into the same label that fn_ViewPlayerInfo fills.
        transform.Find("Bottom/PlayerName/Text_Name").GetComponent<Text>().text = player.avatarName;
    }
}
