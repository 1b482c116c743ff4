// Stand-in for the Unity engine (UnityEngine.UI widgets and their UIBehaviour base). Values are
// stored and read back; nothing is laid out or drawn. Button and Toggle react to a pointer click,
// ScrollRect to a drag, the way Unity's do.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // enabled and active in the hierarchy, as Unity's UIBehaviour.IsActive().
        internal bool IsActiveNow()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }
}

namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Wrap = 0
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        bool m_RaycastTarget = true;
        Material m_Material;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        public bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        // Unity hands out the default UI material when none is set; here each graphic makes a
        // blank one the first time it is asked.
        public Material material
        {
            get
            {
                if (m_Material == null)
                    m_Material = new Material();
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        int m_FontSize = 14;
        HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get { return m_HorizontalOverflow; }
            set { m_HorizontalOverflow = value; }
        }

        // Nothing is laid out, so the height the text would take is estimated: one line of
        // fontSize per line of text, long lines wrapped at the rect width when wrapping is on,
        // counting each character as fontSize wide.
        public float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0)
                    return 0;
                float width = 0;
                RectTransform rt = rectTransform;
                if (rt != null)
                    width = rt.sizeDelta.x;
                int perLine = (m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0 && m_FontSize > 0)
                    ? System.Math.Max(1, (int)(width / m_FontSize)) : int.MaxValue;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                    lines += line.Length == 0 ? 1 : (line.Length + perLine - 1) / perLine;
                return lines * m_FontSize;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        Sprite m_Sprite;
        float m_FillAmount = 1;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        Rect m_UVRect = new Rect(0, 0, 1, 1);

        public Rect uvRect
        {
            get { return m_UVRect; }
            set { m_UVRect = value; }
        }
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        // As Unity's Button: a click on an active, interactable button calls its listeners.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActiveNow() || !interactable)
                return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        bool m_IsOn;
        Graphic m_Graphic;

        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        // As Unity's Toggle: a change calls onValueChanged.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        // The check mark. Unity's default toggle holds it at Background/Checkmark.
        public Graphic graphic
        {
            get
            {
                if (m_Graphic == null)
                    m_Graphic = transform.Find("Background/Checkmark").GetComponent<Image>();
                return m_Graphic;
            }
            set { m_Graphic = value; }
        }

        // As Unity's Toggle: a click on an active, interactable toggle flips it.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActiveNow() || !interactable)
                return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        float m_MinValue;
        float m_MaxValue = 1;
        float m_Value;

        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();

        // Kept between minValue and maxValue, as Unity's Slider does; a change calls onValueChanged.
        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        void Set(float v)
        {
            v = ClampValue(v);
            if (v == m_Value)
                return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }

        float ClampValue(float v)
        {
            return Mathf.Clamp(v, m_MinValue, m_MaxValue);
        }
    }

    public class InputField : Selectable
    {
        string m_Text = "";
        Text m_TextComponent;
        int m_CharacterLimit;

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        // Cut to characterLimit when one is set; the text is also shown by textComponent. A change
        // calls onValueChanged.
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit)
                    v = v.Substring(0, m_CharacterLimit);
                bool changed = v != m_Text;
                m_Text = v;
                textComponent.text = v;
                if (changed)
                    onValueChanged.Invoke(v);
            }
        }

        // The Text that shows the input. Unity's default input field holds it in the child "Text".
        public Text textComponent
        {
            get
            {
                if (m_TextComponent == null)
                    m_TextComponent = transform.Find("Text").GetComponent<Text>();
                return m_TextComponent;
            }
            set { m_TextComponent = value; }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = value < 0 ? 0 : value;
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
                    text = m_Text;
            }
        }
    }

    // The game's lists scroll vertically: a drag moves the content up or down, and the view is the
    // ScrollRect's own rect.
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        MovementType m_MovementType = MovementType.Elastic;
        RectTransform m_Content;
        readonly ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_PrevPosition;
        Vector2 m_PrevContentSize;
        float m_PrevViewHeight;

        public MovementType movementType
        {
            get { return m_MovementType; }
            set { m_MovementType = value; }
        }

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        // As Unity's: the content follows the pointer; Clamped and Elastic keep it within the view
        // (where Elastic comes to rest once let go).
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActiveNow() || m_Content == null)
                return;
            float y = m_Content.anchoredPosition.y + eventData.delta.y;
            if (m_MovementType != MovementType.Unrestricted)
                y = Mathf.Clamp(y, 0, Mathf.Max(0, m_Content.sizeDelta.y - ViewHeight()));
            m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, y);
        }

        // As Unity's: content out of range (set by the code, or left past a shorter end) comes back
        // into it unless the movement is Unrestricted; when the content moved or the view's or the
        // content's size changed since the last frame, onValueChanged gets the normalized position
        // (1 at the top, 0 at the bottom).
        void LateUpdate()
        {
            if (m_Content != null && m_MovementType != MovementType.Unrestricted)
                m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, Mathf.Clamp(m_Content.anchoredPosition.y, 0, Mathf.Max(0, m_Content.sizeDelta.y - ViewHeight())));
            if (m_Content == null || (m_Content.anchoredPosition == m_PrevPosition && m_Content.sizeDelta == m_PrevContentSize && ViewHeight() == m_PrevViewHeight))
                return;
            m_PrevPosition = m_Content.anchoredPosition;
            m_PrevContentSize = m_Content.sizeDelta;
            m_PrevViewHeight = ViewHeight();
            float range = m_Content.sizeDelta.y - ViewHeight();
            m_OnValueChanged.Invoke(new Vector2(0, range > 0 ? 1 - m_PrevPosition.y / range : 0));
        }

        float ViewHeight()
        {
            return GetComponent<RectTransform>().sizeDelta.y;
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        float m_ScaleFactor = 1;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = System.Math.Max(0.01f, value); }
        }
    }

    public class Shadow : UIBehaviour
    {
        Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }
    }

    public class Outline : Shadow
    {
    }
}
