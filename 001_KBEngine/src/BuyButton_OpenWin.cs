/*
 * Shows a price button whose look depends on a buy mode. When clicked, it either explains why
 * buying is blocked, opens a translation window, or hands the parent item's contentID and ItemID
 * to BuyManager.fn_OpenBuyWindow. fn_SetBuyButtonMode stores the mode and price that
 * OnPointerClick later checks, and it uses the references Awake finds, so it has to run after
 * Awake. Pointer down, up, enter and exit each restart one IE_FadeToValue coroutine, which dims
 * the button to 0.8 while pressed and restores 1 otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuyButton_OpenWin : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler, IPointerClickHandler
{
    private Image Img;
    private Image Img2;

    private bool isDown;

    public Color TextColor_Copper;
    public Color TextColor_Gold;
    public Sprite Sprite_CopperBut;
    public Sprite Sprite_GoldBut;
    public Sprite Sprite_GrayBut;
    public Sprite Sprite_Copper;
    public Sprite Sprite_Gold;

    public TransCopper TransCopperScript;

    /// <summary>
    /// Brightness factor shared by every fade; 1 is full and 0.8 is pressed.
    /// </summary>
    private float ColorValue = 1f;
    /// <summary>
    /// Per-frame step, not scaled by time: fading from 1 to 0.8 takes ceil(0.2 / 0.03) = 7 frames.
    /// </summary>
    private float Speed = 0.03f;
    private RectTransform Rect_TextNum;
    private RectTransform Rect_IconMoney;
    private GameObject Cover;

    private int ButtonMoneyNum;

    /// <summary>
    /// Supplies ItemID and contentID for the click; Awake reads it once from the parent.
    /// </summary>
    private Item_Parament ParentItem;
    public BuyButtonMode BuyButton_Mode;

    public enum BuyButtonMode
    {
        COPPER = 0,
        GOLD = 1,
        BOTH = 2,
        GRAY = 3,
        TRANSLATE = 4
    }

    private void Awake()
    {
        Img = base.GetComponent<Image>();
        // Text_Num and Icon_Money must exist as direct children, since GetComponent is called
        // straight on the result of Find.
        Rect_TextNum = base.transform.Find("Text_Num").GetComponent<RectTransform>();
        Rect_IconMoney = base.transform.Find("Icon_Money").GetComponent<RectTransform>();
        // Cover may be null, and Img2 is only set when it exists. Every mode checks Cover before
        // calling Cover.SetActive, so a button without a ButtonCover child works in any mode.
        Cover = fn_FindCover();
        if (Cover)
        {
            Img2 = base.transform.Find("ButtonCover").GetComponent<Image>();
        }

        ParentItem = base.transform.parent.GetComponent<Item_Parament>();
    }

    private void Start()
    {
    }

    private GameObject fn_FindCover()
    {
        Transform transform = base.transform.Find("ButtonCover");
        if (transform)
        {
            return transform.gameObject;
        }
        return null;
    }

    public void fn_SetBuyButtonMode(BuyButtonMode Mode, int MoneyNum)
    {
        // Mode and price are stored before the switch, so a value matching no case is still kept
        // while the visuals stay unchanged.
        BuyButton_Mode = Mode;
        ButtonMoneyNum = MoneyNum;
        switch (Mode)
        {
            case BuyButtonMode.COPPER:
                Img.sprite = Sprite_CopperBut;
                Rect_TextNum.GetComponent<Text>().color = TextColor_Copper;
                Rect_IconMoney.GetComponent<Image>().sprite = Sprite_Copper;
                if (Cover) Cover.SetActive(false);
                Rect_TextNum.GetComponent<Text>().text = MoneyNum.ToString();
                break;
            case BuyButtonMode.GOLD:
                Img.sprite = Sprite_GoldBut;
                Rect_TextNum.GetComponent<Text>().color = TextColor_Gold;
                Rect_IconMoney.GetComponent<Image>().sprite = Sprite_Gold;
                if (Cover)
                {
                    Cover.SetActive(false);
                }

                Rect_TextNum.GetComponent<Text>().text = MoneyNum.ToString();
                break;
            case BuyButtonMode.BOTH:
                Img.sprite = Sprite_GoldBut;
                Rect_TextNum.GetComponent<Text>().color = TextColor_Gold;
                Rect_IconMoney.GetComponent<Image>().sprite = Sprite_Gold;
                // BOTH is the only mode that turns the cover on, over the gold styling.
                if (Cover) Cover.SetActive(true);
                Rect_TextNum.GetComponent<Text>().text = MoneyNum.ToString();
                break;
            case BuyButtonMode.GRAY: //认可按钮灰色
                Img.sprite = Sprite_GrayBut;
                Rect_TextNum.GetComponent<Text>().color = TextColor_Gold;
                Rect_IconMoney.GetComponent<Image>().sprite = Sprite_Gold;
                if (Cover) Cover.SetActive(false);
                Rect_TextNum.GetComponent<Text>().text = MoneyNum.ToString();
                break;
            case BuyButtonMode.TRANSLATE:
                Img.sprite = Sprite_GoldBut;
                Rect_TextNum.GetComponent<Text>().color = TextColor_Gold;
                Rect_IconMoney.GetComponent<Image>().sprite = Sprite_Gold;
                if (Cover) Cover.SetActive(false);
                // The price is still stored but shown as "..." in this mode.
                Rect_TextNum.GetComponent<Text>().text = "...";
                break;
            default:
                return;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        var avatar = UI.inst.player();
        // Checks run in order: gray, translate, items 33 and 34, then funds; each branch that
        // shows a message or opens a window returns.
        if (BuyButton_Mode == BuyButtonMode.GRAY) //灰色时不可点击
        {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OnlyKingBuy"), 3);
            return;
        }

        if (BuyButton_Mode == BuyButtonMode.TRANSLATE) //翻译
        {
            TransCopperScript.fn_OpenTransWindow();
            return;
        }

        // Items 33 and 34 skip the funds check and rely on the avatar's remaining purchase limits:
        // Shop_AblityBookLimit for 33 and Shop_LevelBookLimit for 34. A limit of 0 or less shows
        // the empty message.
        if (ParentItem.ItemID == 33 || ParentItem.ItemID == 34)
        {
            if (ParentItem.ItemID == 33 && avatar.Shop_AblityBookLimit > 0
                || ParentItem.ItemID == 34 && avatar.Shop_LevelBookLimit > 0)
            {
                BuyManager.self.fn_OpenBuyWindow(BuyButton_Mode, ParentItem.contentID, ParentItem.ItemID);
            }
            else
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_ITEM_BuyEmpty"), 3);
            }

            return;
        }

        // BOTH passes neither check here; funds are checked in BuyManager.click_BuyOK once the
        // currency is chosen. Example: 90 copper against a price of 100 shows the no-copper
        // message, and no window opens.
        if (BuyButton_Mode == BuyButtonMode.COPPER)
        {
            if (avatar.Copper < ButtonMoneyNum)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_OPENFRAME_NoCopper"), 3);
                return;
            }
        }
        else if (BuyButton_Mode == BuyButtonMode.GOLD)
        {
            if (avatar.Gold < ButtonMoneyNum)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoMoney"), 3);
                return;
            }
        }

        BuyManager.self.fn_OpenBuyWindow(BuyButton_Mode, ParentItem.contentID, ParentItem.ItemID);
    }


    public IEnumerator IE_FadeToValue(float TargetValue)
    {
        // The loop ends on exact equality, which holds because MoveTowards returns the target once
        // it is within one step.
        while (ColorValue != TargetValue)
        {
            ColorValue = Mathf.MoveTowards(ColorValue, TargetValue, Speed);
            // RGB is scaled equally toward grey while alpha stays at 1.
            Img.color = new Color(1f * ColorValue, 1f * ColorValue, 1f * ColorValue, 1f);
            if (Cover)
            {
                Img2.color = new Color(1f * ColorValue, 1f * ColorValue, 1f * ColorValue, 1f);
            }

            yield return null;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        // Stopping by name works because every start also uses the string form; stopping first
        // keeps two fades from pushing ColorValue in opposite directions.
        StopCoroutine("IE_FadeToValue");
        StartCoroutine("IE_FadeToValue", 0.8f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        StopCoroutine("IE_FadeToValue");
        StartCoroutine("IE_FadeToValue", 1f);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Dims again only if the pointer is still held, as when a press leaves the button and
        // comes back.
        if (isDown)
        {
            StopCoroutine("IE_FadeToValue");
            StartCoroutine("IE_FadeToValue", 0.8f);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Exit always restores full brightness, whether or not the button is held.
        StopCoroutine("IE_FadeToValue");
        StartCoroutine("IE_FadeToValue", 1f);
    }
}
