/*
 * Drives a hero's ability-tree screen: opening it reads the hero's level in each of eight ability
 * types from the player's hero info dictionary and paints one panel per type. A button's state
 * comes from the type level, from the prerequisite buttons' states and from a per-heroType enable
 * flag in the HeroAbilityList table. fn_SetButtonShow writes each computed state back onto its
 * Ability_Button, and fn_PreposeIsActive later reads those stored states, so a panel's result
 * depends on the panels painted before it. Clicks and confirm dialogs send activate or reset
 * requests through the player object, and fn_AbilityLevelUp repaints the affected panels and plays
 * a pulse effect on the button saved by fn_OpenAddAbility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;




public class HeroAbility : MonoBehaviour {

    /// <summary>
    /// Static instance, assigned only in fn_Init, so it stays null until fn_Init has run.
    /// </summary>
    public static HeroAbility      self;
    /// <summary>
    /// Hero whose tree is shown; fn_OpenAbilityPanel reads it as is, and the click, reset and
    /// update handlers all act on it.
    /// </summary>
    public int                     OpenHeroID;
    public Text                    Text_AbilityPoint;
    public Text                    Text_Title;               //技能名称 不同英雄 不同称呼
    public RectTransform           Panel_Equip;              //强攻Panel
    public RectTransform           Panel_Soldier;            //士兵Panel
    public RectTransform           Panel_BackSoldier;        //背水一战Panel
    public RectTransform           Panel_CallHelp;           //求援Panel
    public RectTransform           Panel_CallHelpPos;        //求援加强
    public RectTransform           Panel_MoraleAttack;       //斗志砍杀
    public RectTransform           Panel_SuperStamina;       //天赋Panel
    public RectTransform           Panel_FarMove;            //远行
    public RectTransform           Panel_AbilityTips;        //弹出Tips
    public RectTransform           Panel_HeroGroup;          //头像 名称
    public GameObject              Black_AddAbility;         //确认框
    public GameObject              Black_EnterResetAbility;  //确认框
    public Sprite                  SkillChosen;              //已点亮的技能形状
    public Sprite                  SkillLock;                //未点亮技能形状
    public Sprite                  SkillNotLern;             //没有学习技能形状
    public Sprite                  LineBright;               //技能之间的线点亮
    public Sprite                  LineDark;                 //技能之间的线暗
    [HideInInspector]
    public EventSystem             EvtSys;                   //插入点
    /// <summary>
    /// Set by fn_OpenAddAbility and sent, possibly adjusted, by Click_EnterAddAbility.
    /// </summary>
    int                            AddingAbilityID;          //正在加点的ID
    /// <summary>
    /// Also the source of sprite and position for IE_AddAbilityEffect; nothing in this class clears
    /// it, so later level-ups keep pulsing the last confirmed button.
    /// </summary>
    RectTransform                  AddingAbilityRect;        //自动加点的Rect

    //============================================================
    // 初始化
    //============================================================
    public void fn_Init ()
    {
        self   = this;
        EvtSys = EventSystem.current;
        // The tips panel starts hidden until fn_OpenAbilityTips shows it.
        fn_CloseAbilityTips ();
    }

    // Use this for initialization
    void Start () {
        
    }

    //============================================================
    // 打开主将技能系 面板
    //============================================================
    public void fn_OpenAbilityPanel_byHero (int HeroID)
    {
        // OpenHeroID must be set before painting, because fn_OpenAbilityPanel reads it rather than
        // taking a parameter.
        OpenHeroID = HeroID;
        fn_OpenAbilityPanel();
    }

    public void fn_OpenAbilityPanel ()
    {
        KBEngine.Avatar player = UI.inst.player ();
        this.gameObject.SetActive (true);
        MainSound.self.fn_PlayEffectSound (MainSound.self.Sound_Up, true);

        //获得英雄数据
        Dictionary<string,int> dic = player.GetHeroInfoDict (OpenHeroID);
        // heroType comes from the hero's HeroSkillList row; it picks the title and the
        // "heroType_N" enable column used for every button.
        int heroType = int.Parse (JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, OpenHeroID, "heroType").ToString());
        Debug.Log ("打开主将技能：" + OpenHeroID + "  Equip:" + player.GetAbilityName_ByType (1) + "  Soldier:" + player.GetAbilityName_ByType (2)
                    + "  SuperStamina:" + player.GetAbilityName_ByType (7) + "  " + dic [player.GetAbilityName_ByType (7)]);

        //外观
        fn_SetTitleName (heroType);
        fn_SetHeroImageName (OpenHeroID);
        fn_SetAbilityPointText (OpenHeroID);

        // Panels are painted in type order 1 to 8; a prerequisite check reads stored button
        // states, so a prerequisite in an earlier panel is seen at its new state and one in a
        // later panel at whatever state the last paint left.
        fn_SetAbilityPanle (Panel_Equip, dic [player.GetAbilityName_ByType (1)], heroType);
        fn_SetAbilityPanle (Panel_Soldier, dic [player.GetAbilityName_ByType (2)], heroType);
        fn_SetAbilityPanle (Panel_BackSoldier, dic [player.GetAbilityName_ByType (3)], heroType);
        fn_SetAbilityPanle (Panel_CallHelp, dic [player.GetAbilityName_ByType (4)], heroType);
        fn_SetAbilityPanle (Panel_CallHelpPos, dic [player.GetAbilityName_ByType (5)], heroType);
        fn_SetAbilityPanle (Panel_MoraleAttack, dic [player.GetAbilityName_ByType (6)], heroType);
        // Only the SuperStamina call passes HeroID, because only that branch reads the hero's
        // Level; the others leave it at 0.
        fn_SetAbilityPanle (Panel_SuperStamina, dic [player.GetAbilityName_ByType (7)], heroType,OpenHeroID);
        fn_SetAbilityPanle (Panel_FarMove, dic [player.GetAbilityName_ByType (8)], heroType);
        //新手指引
        UI_ShowMode.self.fn_StartNewGuide ();

    }

    //============================================================
    // 根据技能状态点亮或熄灭界面
    //============================================================
    void fn_SetAbilityPanle (RectTransform Panel, int Level, int heroType, int HeroID = 0)
    {
        // A panel left unassigned in the scene is skipped.
        if (Panel == null)
            return;

        // FarMove is one button that stands for the whole track; it gets the table row of type 8
        // at the current level.
        if (Panel == Panel_FarMove)        //远行特殊设置
        {
            int AbilityID  = GetAbility_ByTypeLevel (8, Level);      //远行为8
            Panel.GetChild (0).GetComponent<Ability_Button> ().fn_SetSingleButtonValue (AbilityID, Level, 8, heroType);
            // MaxLimit is the count of type-8 rows enabled for this heroType minus one; with 4
            // enabled rows it is 3, so Levels 0 to 2 show ACTIVABLE and Level 3 shows ON.
            int MaxLimit   = GetMaxLimit_ByHeroType (8, heroType);
            Ability_Button.STATE FarState = (Level < MaxLimit) ? Ability_Button.STATE.STATE_ACTIVABLE : Ability_Button.STATE.STATE_ON;
            fn_SetButtonShow (Panel.GetChild (0), FarState);
            return;
        }

        if (Panel == Panel_SuperStamina)  //天赋特殊设置
        {
            int AbilityID = GetAbility_ByTypeLevel (7, Level);   //天赋为7
            Panel.GetChild (0).GetComponent<Ability_Button> ().fn_SetSingleButtonValue (AbilityID, Level, 7, heroType);
            // Unlike FarMove, the cap is the highest type-7 level across all hero types; with a
            // highest level of 5, Level 5 is ON and lower levels are ACTIVABLE.
            bool isNewActivable = Level < GetMaxLevel_ByType (7);   //到达上限为亮
            // Below hero Level 30 the button is NOTLEARNABLE whatever its ability level.
            Ability_Button.STATE SuperStaminaState = (UI.inst.player().GetHeroInfoDict(HeroID)["Level"] >= 30)
                                                   ? (isNewActivable ? Ability_Button.STATE.STATE_ACTIVABLE : Ability_Button.STATE.STATE_ON)
                                                   : Ability_Button.STATE.STATE_NOTLEARNABLE;
            fn_SetButtonShow (Panel.GetChild (0), SuperStaminaState);
            return;
        }

        // index is raised before use, so the first child counts as 1.
        int index = 0;

        for (int i = 0; i < Panel.childCount; i++)
        {
            ++index;
            
            // Tiered buttons carry a preset AbilityID, unlike the single-button panels, which get
            // theirs from the table above.
            Ability_Button abilityButton = Panel.GetChild (i).GetComponent<Ability_Button> ();
            int ButtonAbilityID          = abilityButton.AbilityID;
 
            //根据等级确定当前按钮亮还是灭
            Ability_Button.STATE ShowState;
            // index counts from 1 and is compared with Level. For example, with Level 2 the first
            // two children are ON, the third can be ACTIVABLE (learnable) if its prerequisites are lit,
            // and every later child is NOTLEARNABLE.
            if (index > Level)  //段位大于当前等级
            {
                //当前等级未上满，且上一级已点亮则设置当前行为红，否则为灰色。
                ShowState = (index == (Level + 1) && fn_PreposeIsActive (ButtonAbilityID)) 
                            ? Ability_Button.STATE.STATE_ACTIVABLE 
                            : Ability_Button.STATE.STATE_NOTLEARNABLE;
            }
            else               //段位小于等于当前等级 激活状态
            {
                ShowState = Ability_Button.STATE.STATE_ON;
            }

            //特殊技能屏蔽 
            string heroTypeID = "heroType_" + heroType.ToString ();
            // A value other than 1 in the hero type's column forces NOTLEARNABLE, even for a level
            // already reached.
            if (int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, ButtonAbilityID, heroTypeID).ToString())!=1)
            {
                ShowState = Ability_Button.STATE.STATE_NOTLEARNABLE;
            }

            // Called with false on every tiered button before its display state is applied.
            abilityButton.fn_SetAbilityName_Cost (false);
            fn_SetButtonShow (Panel.GetChild (i), ShowState);
        }
    }
    //============================================================
    //获得某类型的最高级id
    //============================================================
    int GetMaxLevel_ByType (int typeID)
    {
        // Linear scan of the whole table; returns 0 when no row has the type.
        int max = 0;
        for (int i = 0; i < JSonLoader.self.HeroAbilityList.Count; i++)
        {
            JsonData Node = JSonLoader.self.HeroAbilityList [i];
            int type      = int.Parse(Node["type"].ToString());
            if ( type == typeID)
            {
                int level = int.Parse(Node["level"].ToString());
                max = (level > max) ? level : max;
            }
        }
        return max;
    }
    //============================================================
    //根据类型和等级返回技能ID
    //============================================================
    int GetAbility_ByTypeLevel (int typeID, int Level)
    {
        // Returns the first row matching both type and level, or 0 when none matches.
        for (int i = 0; i < JSonLoader.self.HeroAbilityList.Count; i++)
        {
            JsonData Node = JSonLoader.self.HeroAbilityList [i];
            int type = int.Parse(Node["type"].ToString());
            int level = int.Parse(Node["level"].ToString());
            if ( type == typeID && level==Level)
            {
                return int.Parse(Node["id"].ToString()); 
            }
        }
        return 0;
    }
    //============================================================
    //获得技能上限等级
    //============================================================
    public int GetMaxLimit_ByHeroType(int AbilityType,int heroType)
    {
        // Counts the rows of the type enabled for this heroType and returns the count minus one,
        // so it is -1 when none are enabled.
        int MaxLimit = 0;
        for (int i = 0; i < JSonLoader.self.HeroAbilityList.Count; i++)
        {
            JsonData Node = JSonLoader.self.HeroAbilityList[i];
            if(int.Parse(Node["type"].ToString())==AbilityType && int.Parse(Node["heroType_" + heroType.ToString()].ToString())==1)
            {
                MaxLimit++;
            }
        }
        return MaxLimit-1;
    }
    //============================================================
    bool fn_PreposeIsActive (int abilityID)
    {
        // The prepose cell is stripped of brackets and split on commas, so "[12,13]" gives "12"
        // and "13"; split always yields at least one entry, and an empty cell yields one empty
        // string.
        string[] PreposeIDs    = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, abilityID, "prepose").ToString().Replace ("[", "").Replace ("]", "").Split (',');

        if (PreposeIDs.Length == 0 || PreposeIDs [0] == "")
            return true;

        // An empty cell or a first ID of 0 means no prerequisite, so the button counts as
        // unlocked.
        int ID_Prepose1 = int.Parse (PreposeIDs [0]);
        if (ID_Prepose1 == 0)
            return true;

        bool isPrepose2Actived = true;

        int type_0             = int.Parse (JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, ID_Prepose1, "type").ToString());
        int level_0            = int.Parse (JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, ID_Prepose1, "level").ToString());
        // The prerequisite button is found as child level-1 of its type's panel, so tiered panels
        // must list their buttons in level order; prerequisite type 2, level 3 reads Panel_Soldier
        // child 2.
        bool isPrepose1Actived = GetPanel_ByType(type_0).GetChild (level_0 - 1).GetComponent<Ability_Button> ().state == Ability_Button.STATE.STATE_ON;

        // Only the first two IDs are checked, and a second ID of 0 or less is ignored.
        if (PreposeIDs.Length == 2)
        {
            int ID_Prepose2          = int.Parse (PreposeIDs [1]);
            if (ID_Prepose2 > 0)
            {
                int type_1           = int.Parse (JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, ID_Prepose2, "type").ToString());
                int level_1          = int.Parse (JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, ID_Prepose2, "level").ToString());
                isPrepose2Actived    = GetPanel_ByType(type_1).GetChild (level_1 - 1).GetComponent<Ability_Button> ().state == Ability_Button.STATE.STATE_ON;
            }
        }

        return isPrepose1Actived && isPrepose2Actived;
	}

    /// <summary>
    /// Finds the children NameLab/Text_Name, Image_Cost and TopOverlap by path; the three arrow
    /// images are optional.
    /// </summary>
    public void fn_SetButtonShow (Transform buttonTrans, Ability_Button.STATE ShowState)
    {
        Transform      Text_Name  = buttonTrans.Find ("NameLab/Text_Name");
        Text           NameText   = Text_Name.GetComponent<Text> ();
        // NOTLEARNABLE tints the button 0.3 grey and fades the name text to 0.3 alpha; every other
        // state shows at full colour.
        buttonTrans.GetComponent<Image> ().color = (ShowState == Ability_Button.STATE.STATE_NOTLEARNABLE) ? new Color (0.3f, 0.3f, 0.3f, 1) : new Color (1, 1, 1, 1);
        NameText.color = new Color (NameText.color.r, NameText.color.g, NameText.color.b, ShowState == Ability_Button.STATE.STATE_NOTLEARNABLE ? 0.3f : 1);    
        GameObject CostImagePlane = buttonTrans.Find ("Image_Cost").gameObject;
        Image      TopOverlap     = buttonTrans.Find ("TopOverlap").GetComponent <Image> ();

        // A reached level hides both the cost image and the overlay shape.
        if (ShowState == Ability_Button.STATE.STATE_ON)
        {
            CostImagePlane.SetActive (false);
            TopOverlap.gameObject.SetActive (false);
        }

        else
        {
            CostImagePlane.SetActive (true);
            TopOverlap.gameObject.SetActive (true);
            // A learnable (STATE_ACTIVABLE) button shows SkillChosen, any other locked one SkillLock.
            TopOverlap.sprite = (ShowState == Ability_Button.STATE.STATE_NOTLEARNABLE) ? SkillNotLern : (
                                (ShowState == Ability_Button.STATE.STATE_ACTIVABLE    ) ? SkillChosen  : SkillLock);
        }

        // Stores the state on the button; fn_PreposeIsActive reads exactly this value.
        buttonTrans.GetComponent<Ability_Button> ().state = ShowState;
        
        Transform Image_Arrow   = buttonTrans.Find ("Image_Arrow");
        Transform Image_ArrowDn = buttonTrans.Find ("Image_ArrowDn");
        Transform Image_ArrowDn2= buttonTrans.Find ("Image_ArrowDn2");

        // Unity's object-to-bool test skips arrows a button lacks; an arrow lights only when its
        // button is ON.
        if(Image_Arrow)
            Image_Arrow.GetComponent <Image> ().sprite   = (ShowState == Ability_Button.STATE.STATE_ON) ? LineBright : LineDark;
        if (Image_ArrowDn)
            Image_ArrowDn.GetComponent <Image> ().sprite = (ShowState == Ability_Button.STATE.STATE_ON) ? LineBright : LineDark;
        if (Image_ArrowDn2)
            Image_ArrowDn2.GetComponent <Image> ().sprite = (ShowState == Ability_Button.STATE.STATE_ON) ? LineBright : LineDark;
    }
    //============================================================
    // 加点
    //============================================================
    public void fn_AbilityLevelUp (int HeroID, int AbilityID)
    {
        KBEngine.Avatar player = UI.inst.player ();
        // The coroutine plays the sound first and only then stops if no button rect was saved.
        StartCoroutine (IE_AddAbilityEffect ());

        //主将页面下部跳码刷新
        fn_SetAbilityPointText (HeroID);

        // The activated ability's table row gives its type and level; the level becomes the
        // panel's new level, so an ID whose row has level 3 repaints its panel with Level 3.
        int type               = int.Parse (JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AbilityID, "type").ToString());
        int level              = int.Parse (JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AbilityID, "level").ToString());
        RectTransform curPanel = GetPanel_ByType (type);
        Debug.Log ("curPanel:" + curPanel.name + "  type:" + type + "  level:" + level);

        if (curPanel == null)
            return;

        int heroType           = int.Parse (JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, HeroID, "heroType").ToString());
        // The panel is repainted from the table level, not from the hero info dictionary.
        fn_SetAbilityPanle (curPanel, level, heroType, HeroID);

        Dictionary <string, int> dic = player.GetHeroInfoDict (HeroID);
        // After a Soldier change, BackSoldier and CallHelp are repainted so their prerequisite
        // checks read the new Soldier button states; a CallHelp change likewise refreshes
        // CallHelpPos.
        if (curPanel == Panel_Soldier)
        {
            fn_SetAbilityPanle (Panel_BackSoldier, dic [player.GetAbilityName_ByType (3)], heroType);
            fn_SetAbilityPanle (Panel_CallHelp   , dic [player.GetAbilityName_ByType (4)], heroType);
        }
        else if (curPanel == Panel_CallHelp)
        {
            fn_SetAbilityPanle (Panel_CallHelpPos, dic [player.GetAbilityName_ByType (5)], heroType);
        }

        // Uses OpenHeroID, not the HeroID argument.
        Hero_SetParament.self.fn_UpdateCurItem (OpenHeroID);

    }
    /// <summary>
    /// A copy of the button image fades in to 0.8 alpha while shrinking from scale 2 to 1; the step
    /// is 4 × deltaTime, so it lasts about 0.25 s, about 15 frames at 60 fps, and the copy is then
    /// destroyed.
    /// </summary>
    IEnumerator IE_AddAbilityEffect ()
    {
        MainSound.self.fn_PlayEffectSound (MainSound.self.Sound_Sharp, true);
        if (AddingAbilityRect == null)
            yield break;

        GameObject copy   = new GameObject ();
        RectTransform copyRect = copy.AddComponent<RectTransform> ();
        copy.AddComponent<Image> ();
        Image img = copyRect.GetComponent<Image> ();
        img.sprite = AddingAbilityRect.GetComponent <Image> ().sprite;
        img.color  = new Color (1, 1, 1, 0);

        // Placed under the button's grandparent at the button's world position, so it draws
        // outside the panel's own children.
        copyRect.SetParent (AddingAbilityRect.parent.parent);
        copyRect.position  = AddingAbilityRect.transform.position;
        float delay  = 0.0f;
        while (delay < 1)
        {
            delay = Mathf.Clamp01(delay+Time.deltaTime * 4);
            img.color          = new Color (1, 1, 1, delay * 0.8f);
            copyRect.localScale = Vector3.one * Mathf.Lerp (2f, 1, delay);
            yield return null;
        }
        Destroy (copyRect.gameObject);
    }

    /// <summary>
    /// Maps ability types 1 to 8 to the same panels that fn_OpenAbilityPanel fills; any other type
    /// gives null.
    /// </summary>
    RectTransform GetPanel_ByType (int type)
    {
        RectTransform curPanel = null;
        switch (type)
        {
            case 1:
                curPanel = Panel_Equip;
                break;
            case 2:
                curPanel = Panel_Soldier;
                break;
            case 3:
                curPanel = Panel_BackSoldier;
                break;
            case 4:
                curPanel = Panel_CallHelp;
                break;
            case 5:
                curPanel = Panel_CallHelpPos;
                break;
            case 6:
                curPanel = Panel_MoraleAttack;
                break;
            case 7:
                curPanel = Panel_SuperStamina;
                break;
            case 8:
                curPanel = Panel_FarMove;
                break;
            default:
                break;
        }
        return curPanel;
    }


    //============================================================
    // 点击加点事件 ，发送到该英雄
    //============================================================
    public void Click_ActivateAbility (int AbilityID)
    {
        // Sends the given ID unchanged, unlike Click_EnterAddAbility, which shifts types 7 and 8.
        UI.inst.player ().reqActivateHeroAbility (OpenHeroID, AbilityID);
    }
    
    //============================================================
    // 设置外观名称等 
    //============================================================

    void fn_SetTitleName (int heroType)
    {
        string KeyName = UI_ShowMode.self.fn_GetHeroTypeKeyName (heroType);
        string Title   = Localization.Get (KeyName);
        // The localized hero-type name replaces "xxx" in the title template.
        Text_Title.text       = Localization.Get ("IDS_TAGNAME_Ability").Replace ("xxx", Title);
    }

    void fn_SetHeroImageName (int HeroID)
    {
        JsonData     Data   = JSonLoader.self.GetTableRow (JSonLoader.self.HeroSkillList, HeroID);
        Image      Image_Pic   = Panel_HeroGroup.Find ("BG/Pic").GetComponent <Image> ();
        Text       Text_Name   = Panel_HeroGroup.Find ("Text_HeroName").GetComponent <Text> ();

        // Icons are indexed by HeroID - 1, so hero IDs start at 1 and the icon array follows ID
        // order.
        Image_Pic.sprite         = GeneralResources.self.HeroIcon[HeroID - 1];
        Text_Name.text           = Localization.Get (Data ["heroName"].ToString ());

    }
    
    void fn_SetAbilityPointText (int HeroID)
    {
        KBEngine.Avatar player = UI.inst.player ();
        Dictionary<string, int> dic = player.GetHeroInfoDict (HeroID);
        Text_AbilityPoint.text =  dic["AbilityPoint"].ToString ();
    }
    //============================================================
    // tips
    //============================================================

    public void fn_OpenAbilityTips (int abilityID, Vector3 pos, Ability_Button.STATE state)
    {
        Panel_AbilityTips.gameObject.SetActive (true);

        // The localized content is split on the full-width colon '：'; "A：B" gives the title A and
        // the description B.
        string[] Content = Localization.Get (JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, abilityID, "content").ToString()).Split ('：');
        Panel_AbilityTips.Find ("Text_Title").GetComponent <Text> ().text = Content [0];

        string LockContent = Localization.Get ("IDS_LEVELUP_NotLearnable").Replace("xxx", Content[0]);
        Text tex = Panel_AbilityTips.Find ("Text_Content").GetComponent <Text> ();
        // Locked buttons show the NotLearnable template, with the title put in place of "xxx",
        // instead of the description.
        tex.text = (state != Ability_Button.STATE.STATE_NOTLEARNABLE) ? Content[1] : LockContent;
        Debug.Log ("pos.y:" + tex.text);
        // Height is the text's preferred height plus 130, but at least 200; 50 gives 200 and 120
        // gives 250.
        Panel_AbilityTips.sizeDelta = new Vector2 (Panel_AbilityTips.sizeDelta.x, Mathf.Max (tex.preferredHeight + 130, 200));
        // A press above the centre (pos.y > 0) places the tips 160 below it, otherwise 160 above.
        Panel_AbilityTips.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, (pos.y>0)?-160:160);
    }

    public void fn_CloseAbilityTips ()
    {
        Panel_AbilityTips.gameObject.SetActive (false);
    }

    //============================================================
    //关闭,新手指导
    //============================================================
    public void Click_CloseAbilityPanel ()
    {
        this.gameObject.SetActive (false);

        // The new-player guide is restarted both on closing and on opening, so it can react to
        // either change.
        UI_ShowMode.self.fn_StartNewGuide();
    }

    //============================================================
    //自动加点
    //============================================================
    public void fn_OpenAddAbility (int abilitiID, RectTransform abilityRect)
    {
        MainSound.self.fn_ClickSound ();
        // Stores the ID and rect used later by the confirm click and by the pulse effect.
        AddingAbilityID   = abilitiID;
        AddingAbilityRect = abilityRect;
        Black_AddAbility.SetActive (true);
        Text detailText = Black_AddAbility.transform.Find ("Frame/Bottom/ContentBoard/Text_Content").GetComponent <Text> ();
        // Only the name label text before its first space is put into the confirm message.
        detailText.text = Localization.Get ("IDS_ABILITY_FrameContend").Replace ("xxx", abilityRect.Find ("NameLab/Text_Name").GetComponent <Text> ().text.Split (' ')[0]);

        //新手指引
        UI_ShowMode.self.fn_StartNewGuide();
    }

    public void Click_EnterAddAbility ()
    {
        

        int type             = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AddingAbilityID, "type").ToString());
        // For types 7 and 8 the request uses the ID one above AddingAbilityID, so those tables
        // need the next level at the next ID; other types send the ID unchanged.
        int abilityID        = (type==7 || type==8)? AddingAbilityID+1: AddingAbilityID; 

        UI.inst.player().reqActivateHeroAbility (OpenHeroID, abilityID);
        Black_AddAbility.SetActive (false);
    }

    //============================================================
    //洗点
    //============================================================
    public void Click_OpenResetAbility ()
    {
        // The hero's localized name fills "xxx" in the reset confirm message.
        string heroName      = Localization.Get (JSonLoader.self.GetTableInfo (JSonLoader.self.HeroSkillList, OpenHeroID, "heroName").ToString ());
        Text detailText      = Black_EnterResetAbility.transform.Find ("Frame/Bottom/ContentBoard/Text_Content").GetComponent <Text> ();
        detailText.text      = Localization.Get ("IDS_ABILITY_ResetEnter").Replace ("xxx",heroName);
        Black_EnterResetAbility.SetActive (true);
    }

    public void Click_EnterResetAbility ()
    {
        // The dialog closes as soon as the request is sent.
        UI.inst.player ().reqWashHeroAbilities (OpenHeroID);
        Black_EnterResetAbility.SetActive (false);
    }

    //============================================================
    //是否可被 Stone拾取
    //============================================================
    public bool fn_PickIsSuperStamina (RectTransform ButtonTrans)
    {
        // True only when the button's direct parent is the SuperStamina panel.
        return ButtonTrans.parent == Panel_SuperStamina;
    }
}
