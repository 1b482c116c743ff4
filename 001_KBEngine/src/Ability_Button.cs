/*
 * One button of a hero ability panel: it fills its name and cost labels from the HeroAbilityList
 * table and localization, and on a short click acts on its STATE, showing a message or, when the
 * ability can be unlocked and is affordable, asking HeroAbility to open the unlock dialog. Presses
 * are timed through the shared delay field. OnPointerDown stores Time.time and starts a wait, and
 * OnPointerUp turns delay into the held duration and closes any tips; Unity delivers the click
 * after the up event. A press still held after ClickTimeRange opens the tips, and the click then
 * does nothing because the duration is no longer below ClickTimeRange.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class Ability_Button : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public enum STATE
    {
        STATE_OFF = 0,      // 没开
        STATE_ACTIVABLE,    // 可以解锁
        STATE_ON,           // 已解锁
        STATE_NOTLEARNABLE  // 不可学到的技能
    }


    public int AbilityID;       //这个按钮管的是哪个能力
    public int Level;          // 这个按钮管的等级能力
    public int AbilityType;    // 这个按钮的类型
    public int CostValue;      // 这个技能消耗值
    public STATE state;
    bool isDown = false;
    HeroConfig ConfigScript;
    float delay;

    UnityEngine.UI.Image NameLab;
    void Awake()
    {
        ConfigScript = HeroConfig.self;
        NameLab = transform.Find("NameLab").GetComponent<UnityEngine.UI.Image>();
        // Awake fills the labels from whatever AbilityID was set in the Inspector;
        // fn_SetSingleButtonValue refills them later.
        fn_SetAbilityName_Cost();
    }

    void Start()
    {

    }

    public void fn_SetAbilityName_Cost(bool isShowNextCost = false)
    {
        // The name is the text before the first full-width colon '：'; without one, the whole
        // localized string is used.
        string[] DelContentString = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AbilityID, "content").ToString()).Split('：');
        NameLab.transform.Find("Text_Name").GetComponent<UnityEngine.UI.Text>().text = DelContentString[0];
        // With isShowNextCost the cost comes from the row at AbilityID + 1, not from this button's
        // own row.
        int TempID = isShowNextCost ? AbilityID + 1 : AbilityID;
        CostValue = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, TempID, "costValue").ToString());
        transform.Find("Image_Cost/Text").GetComponent<UnityEngine.UI.Text>().text = CostValue.ToString();
    }
    /// <summary>
    /// 设置每个按钮的参数
    /// </summary>
    public void fn_SetSingleButtonValue(int abilityID, int level, int abilityType, int heroType)
    {
        AbilityID = abilityID;
        AbilityType = abilityType;
        Level = level;
        string[] DelContentString = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AbilityID, "content").ToString()).Split('：');
        int MaxLevel = HeroAbility.self.GetMaxLimit_ByHeroType(abilityType, heroType);

        string LvString = "";
        // Type 7 appends just the level, e.g. " 3". Type 8 appends level over max, e.g. Level 2
        // and MaxLevel 5 give " 2/5", and shows the next row's cost until Level reaches MaxLevel.
        // Other types get no suffix and keep the cost already shown.
        if (abilityType == 7)
        {
            LvString = " " + Level;
            fn_SetAbilityName_Cost();
        }
        else if (abilityType == 8)
        {
            LvString = " " + Level + "/" + MaxLevel;
            fn_SetAbilityName_Cost(Level < MaxLevel);
        }
        // Replaces the plain name written by fn_SetAbilityName_Cost with the name plus its level
        // suffix.
        NameLab.transform.Find("Text_Name").GetComponent<UnityEngine.UI.Text>().text = DelContentString[0] + LvString;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (delay < ConfigScript.ClickTimeRange)
        {
            Debug.Log("OnPointerClick 判断各种状态，显示信息或确定弹窗  ID:" + AbilityID);

            if (state == STATE.STATE_ON)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_HasAbility"), 3);
            }
            else if (state == STATE.STATE_ACTIVABLE)
            {
                // For a type 8 button below its max level, CostValue is the next row's cost set in
                // fn_SetSingleButtonValue.
                int HaveAbilityPoint = UI.inst.player().GetHeroInfoDict(HeroAbility.self.OpenHeroID)["AbilityPoint"];
                if (HaveAbilityPoint >= CostValue)
                {
                    Debug.Log("允许解锁能力(弹窗)");

                    HeroAbility.self.fn_OpenAddAbility(AbilityID, GetComponent<RectTransform>());
                }
                else
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NotEnoughAbility"), 3);
                }

            }
            else if (state == STATE.STATE_OFF)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NotOnAbility"), 3);
            }
            else if (state == STATE.STATE_NOTLEARNABLE)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NOTLEARNABLE"), 3);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        delay = Time.time;
        StartCoroutine(IE_WaitIconShowTime());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        delay = Time.time - delay;
        HeroAbility.self.fn_CloseAbilityTips();
    }

    IEnumerator IE_WaitIconShowTime()
    {
        yield return new WaitForSeconds(ConfigScript.ClickTimeRange);
        if (isDown)
        {
            int abilityID = AbilityID;
            // A type 8 button at its max level shows tips for the ID one below its own.
            if(AbilityType==8 && Level>0)
            {
                int cHeroType = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, HeroAbility.self.OpenHeroID, "heroType").ToString());
                int MaxLevel = HeroAbility.self.GetMaxLimit_ByHeroType(8, cHeroType);
                if(Level == MaxLevel)
                {
                    abilityID--;
                }
            }
            HeroAbility.self.fn_OpenAbilityTips(abilityID, GetComponent<RectTransform>().anchoredPosition, state);
        }
    }
}
