/*
 * Drives one skill button in either click mode, where a completed click fires the skill at once,
 * or toggle mode, where each release over the button turns skill mode on or off.
 * fn_SetInitParament must run before any pointer event, since the handlers use the player, skill
 * and sprites it stores. Turning skill mode on enables the player's skill mode and shows drag
 * text; turning it off cancels the skill, clears both picks and redraws the blocks. In tutorial
 * battles each press is first checked against the current tutorial step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Button_Skill : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{

    private Button SklButton;
    private Image ButtonImage;

    /// <summary>
    /// Toggle-mode state: true while skill mode is on from this button.
    /// </summary>
    private bool Switch;
    private PlayerScript Player;
    private bool Click_or_Down;
    private HeroClass.Skill_Base SkillScript;

    private Sprite Sprite_Normal;
    private Sprite Sprite_Trigger;
    private Sprite Sprite_Disable;

    public Text SkillDragText;

    void Awake()
    {
        SklButton = GetComponent<Button>();
        ButtonImage = GetComponent<Image>();
    }

    void Start()
    {

    }

    public void fn_SetInitParament(PlayerScript player, HeroClass.Skill_Base skillScript, bool click_drag)
    {
        Debug.Log(player.name + "  ------------------fn_SetInitParament---------------------");
        Player = player;
        Click_or_Down = click_drag;
        SkillScript = skillScript;

        // Sprite slots 0 and 1 are normal and pressed for click mode, 2 and 3 for toggle mode, and
        // slot 4 is the shared disabled sprite.
        Sprite_Normal = Click_or_Down ? Player.MainScript.SkillButtonSprites[0] : Player.MainScript.SkillButtonSprites[2];
        Sprite_Trigger = Click_or_Down ? Player.MainScript.SkillButtonSprites[1] : Player.MainScript.SkillButtonSprites[3];
        Sprite_Disable = Player.MainScript.SkillButtonSprites[4];

        ButtonImage.sprite = Sprite_Normal;
    }

    private void fn_ShrinkText(bool Small_Big)
    {
        // The first child's text drops to 22 while pressed or toggled on and returns to 24
        // otherwise.
        transform.GetChild(0).GetComponent<Text>().fontSize = Small_Big ? 22 : 24; //22 or 24
    }

    public void fn_ResetButton()
    {
        // Clears the toggle without the exit steps of fn_SwitchtEvent_Up, so no cancel, redraw or
        // sound happens here.
        Switch = false;
        fn_HideSkillDragText();
    }

    private void fn_HideSkillDragText()
    {
        if (SkillDragText && SkillDragText.gameObject.activeSelf)
        {
            SkillDragText.gameObject.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (SklButton.interactable)
        {
            // During the tutorial a press is ignored silently unless the current step allows
            // skills.
            if (fn_TestTutorial_mode() && !fn_TestTutorial_ctrl())
            {
                return;
            }

            ButtonImage.sprite = Sprite_Trigger;
            fn_ShrinkText(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (SklButton.interactable)
        {
            // Kept so a release refused by the tutorial can put back the sprite shown before it.
            Sprite CurrSprite = ButtonImage.sprite;
            ButtonImage.sprite = Sprite_Normal;

            // Toggle mode flips only when the pointer is released over this same button; a release
            // elsewhere, or any release in click mode, only restores the font size.
            if (Click_or_Down == false && eventData.pointerCurrentRaycast.gameObject == SklButton.gameObject)
            {
                if (!Switch)
                {
                    if (fn_TestTutorial_mode())
                    {
                        if (fn_TestTutorial_ctrl())
                        {
                            // Turning skill mode on at the expected tutorial step moves on to the
                            // next tip.
                            TutorialBattle.self.Click_NextTip();
                        }
                        else
                        {
                            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep"), 3);
                            ButtonImage.sprite = CurrSprite;
                            return;
                        }
                    }
                }
                else
                {
                    // The check passes when the step is skillDown or the tutorial is done, and in
                    // those cases turning skill mode off is refused.
                    if (fn_TestTutorial_mode() && fn_TestTutorial_ctrl("skillDown"))
                    {
                        //該冷卻倒數的技能
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep"), 3);
                        ButtonImage.sprite = CurrSprite;
                        return;
                    }
                }
                fn_Switch();
            }
            else
            {
                fn_ShrinkText(false);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (SklButton.interactable && Click_or_Down)
        {
            if (fn_TestTutorial_mode() && !fn_TestTutorial_ctrl())
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep"), 3);
                return;
            }

            SkillScript.fn_UseClickSkill();

            // After firing, the button stays usable only if the skill still reports it can be
            // pressed.
            if (SkillScript.fn_isButtonabel_Special() == false)
            {
                fn_ButtonDisabled();
            }
        }
    }

    private void fn_Switch()
    {
        Switch = !Switch;

        if (Switch)
        {
            fn_SwitchtEvent_Down();
            fn_ShrinkText(true);
        }
        else
        {
            fn_SwitchtEvent_Up();
            fn_ShrinkText(false);
        }
    }

    private bool fn_TestTutorial_mode()
    {
        // Tutorial rules apply only for space type 4 and tutorial levels above 100.
        return (Player.spaceType == 4 && TutorialLevel.self.fn_GetCurLevel() > 100);
    }

    private bool fn_TestTutorial_ctrl(string skill = "skill")
    {
        // Passes when the step's Next field equals the given key or the tutorial is finished;
        // passing also stops the hand tip.
        if ((string)TutorialBattle.self.CurTutRow["Next"] != skill && !TutorialBattle.self.isDoneTut)
        {
            return false;
        }
        TutorialBattle.self.fn_StopHandTips();

        return true;    
    }

    private void fn_SwitchtEvent_Down()
    {
        ButtonImage.sprite = Sprite_Trigger;
        Player.fn_SetSkillMode(true);
        Player.fn_ActiveCallHelpBtn(false);

        SkillScript.fn_SkillMode_Reset();
        Player.MainScript.fn_PlaySound(Player.MainScript.Sound_ButtonDown);
        fn_ShowDragText();
    }

    public void fn_ShowDragText()
    {
        // HeroSkillData supplies a localization key; the text is shown only when it resolves to
        // non-empty text.
        string ConstStr = (string)Player.HeroSkillData["skillDragText"];
        string aStr = Localization.Get(ConstStr);
        if (aStr != "")
        {
            TutorialBattle.self.shell_Anim_DnyTextShow(SkillDragText, aStr);
        }
    }

    private void fn_SwitchtEvent_Up()
    {
        Debug.Log("取消技能");
        ButtonImage.sprite = Sprite_Normal;

        Player.fn_SetSkillMode(false);
        Player.fn_ActiveCallHelpBtn(true);
        SkillScript.fn_SkillCancel();
        SkillScript.fn_SetPick1(null);
        SkillScript.fn_SetPick2(null);
        // Every block's display is wiped and then recomputed so no skill target highlights remain.
        Player.fn_ClearAllShow();
        Player.fn_CheckAllBlocksShow();
        Player.MainScript.fn_PlaySound(Player.MainScript.Sound_ButtonUp);

        fn_HideSkillDragText();
    }

    public void fn_ButtonDisabled()
    {
        SklButton.interactable = false;
        ButtonImage.sprite = Sprite_Disable;

        fn_HideSkillDragText();
    }

    /// <summary>
    /// Unlike fn_ButtonDisabled, keeps the current sprite and drag text.
    /// </summary>
    public void fn_OffInteract()
    {
        SklButton.interactable = false;
    }

    public void fn_ActivateSkillButton(bool AP_OK)
    {
        // Enabling needs AP_OK and the skill's own permission; failing either gives the disabled
        // sprite and hides the drag text.
        if (AP_OK && SkillScript.fn_isButtonabel_Special())
        {
            SklButton.interactable = true;
            ButtonImage.sprite = Sprite_Normal;
        }
        else
        {
            fn_ButtonDisabled();
        }
    }

    public void fn_UseActionPoint()
    {
        if (SkillScript != null)
        {
            SkillScript.fn_UseActionPoint();
        }
    }

    public void fn_CallAdditional()
    {
        SkillScript.fn_CallAdditional();
    }
}
