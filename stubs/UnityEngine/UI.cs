// Stand-in for UnityEngine.UI: graphics, selectables (Button, Toggle, InputField, Dropdown, Slider, Scrollbar), ScrollRect, layout, masks, effects.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public static Material defaultGraphicMaterial = new Material();

        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        public bool raycastTarget = true;
        float crossFadeAlpha = 1f;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public virtual Material material { get { return m_Material != null ? m_Material : defaultGraphicMaterial; } set { m_Material = value; } }

        public virtual Material materialForRendering { get { return material; } }

        public virtual Texture mainTexture { get { return null; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var cr = GetComponent<CanvasRenderer>();
                return cr != null ? cr : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public int depth { get { return transform.GetSiblingIndex(); } }

        public float shownAlpha { get { return color.a * crossFadeAlpha; } }

        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void SetNativeSize() { }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { crossFadeAlpha = alpha; }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha);
        }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return raycastTarget && isActiveAndEnabled; }
    }

    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable = true;
        public bool isMaskingGraphic;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }
        public enum OriginHorizontal { Left = 0, Right = 1 }
        public enum OriginVertical { Bottom = 0, Top = 1 }
        public enum Origin360 { Bottom = 0, Right = 1, Top = 2, Left = 3 }

        [SerializeField] Sprite m_Sprite;
        Sprite m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1f;
        public Type type;
        public FillMethod fillMethod = FillMethod.Radial360;
        public bool fillClockwise = true;
        public int fillOrigin;
        public bool fillCenter = true;
        public bool preserveAspect;
        public bool useSpriteMesh;
        public float alphaHitTestMinimumThreshold;
        public float pixelsPerUnitMultiplier = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        public bool hasBorder { get { return false; } }

        public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }

        public float preferredWidth { get { return overrideSprite != null ? overrideSprite.rect.width : 0f; } }

        public float preferredHeight { get { return overrideSprite != null ? overrideSprite.rect.height : 0f; } }

        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }

        public override Texture mainTexture { get { return m_Texture; } }

        public override void SetNativeSize()
        {
            if (m_Texture == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
        }
    }

    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool alignByGeometry;
        public bool supportRichText = true;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;
        public float lineSpacing = 1f;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (var line in m_Text.Split('\n')) widest = Math.Max(widest, line.Length * fontSize * 0.5f);
                return widest;
            }
        }

        public float preferredHeight { get { return m_Text.Split('\n').Length * fontSize * lineSpacing; } }

        public float pixelsPerUnit { get { return 1f; } }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color(1f, 1f, 1f, 1f),
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                    selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite selectedSprite;
        public Sprite disabledSprite;
    }

    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode;
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;

        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

        public static readonly List<Selectable> allSelectablesArray = new List<Selectable>();

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public Transition transition = Transition.ColorTint;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public SpriteState spriteState;
        public Navigation navigation = Navigation.defaultNavigation;
        protected bool isPointerDown;
        protected bool isPointerInside;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        public Animator animator { get { return GetComponent<Animator>(); } }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            foreach (var g in GetComponentsInParent<CanvasGroup>())
            {
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        protected override void OnEnable() { if (!allSelectablesArray.Contains(this)) allSelectablesArray.Add(this); }

        protected override void OnDisable() { allSelectablesArray.Remove(this); isPointerDown = false; isPointerInside = false; }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData) { if (IsInteractable()) { isPointerDown = true; Select(); } }
        public virtual void OnPointerUp(PointerEventData eventData) { isPointerDown = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }

        public Selectable FindSelectableOnUp() { return navigation.selectOnUp; }
        public Selectable FindSelectableOnDown() { return navigation.selectOnDown; }
        public Selectable FindSelectableOnLeft() { return navigation.selectOnLeft; }
        public Selectable FindSelectableOnRight() { return navigation.selectOnRight; }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        [SerializeField] Graphic m_Graphic;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public Graphic graphic { get { return m_Graphic; } set { m_Graphic = value; PlayEffect(); } }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                }
            }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            PlayEffect();
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        void PlayEffect()
        {
            if (m_Graphic != null) m_Graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null)
            {
                m_Group.RegisterToggle(this);
                if (m_IsOn) m_Group.NotifyToggleOn(this);
            }
            PlayEffect();
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] List<Toggle> toggles = new List<Toggle>();

        List<Toggle> Toggles()
        {
            if (toggles == null) toggles = new List<Toggle>();
            toggles.RemoveAll(t => t == null || t.group != this);
            return toggles;
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!Toggles().Contains(toggle)) toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) { Toggles().Remove(toggle); }

        public void NotifyToggleOn(Toggle toggle) { NotifyToggleOn(toggle, true); }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var t in Toggles().ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return Toggles().Exists(t => t.isOn); }

        public IEnumerable<Toggle> ActiveToggles() { return Toggles().FindAll(t => t.isOn); }

        public Toggle GetFirstActiveToggle() { return Toggles().Find(t => t.isOn); }

        public void SetAllTogglesOff() { SetAllTogglesOff(true); }

        public void SetAllTogglesOff(bool sendCallback)
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in Toggles().ToArray())
            {
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
            allowSwitchOff = old;
        }

        public void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && Toggles().Count != 0) toggles[0].isOn = true;
        }
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] string m_Text = "";
        [SerializeField] Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] int m_CharacterLimit;
        public InputType inputType;
        public CharacterValidation characterValidation;
        public LineType lineType;
        public TouchScreenKeyboardType keyboardType;
        public bool readOnly;
        public bool shouldHideMobileInput;
        public char asteriskChar = '*';
        public int caretPosition;
        public int selectionAnchorPosition;
        public int selectionFocusPosition;
        public float caretBlinkRate = 0.85f;
        public Color selectionColor = new Color(0.66f, 0.8f, 1f, 0.75f);
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public OnValidateInput onValidateInput;
        bool focused;

        public OnChangeEvent onValueChange { get { return onValueChanged; } set { onValueChanged = value; } }

        public SubmitEvent onSubmit { get { return onEndEdit; } set { onEndEdit = value; } }

        public bool isFocused { get { return focused; } }

        public bool multiLine { get { return lineType != LineType.SingleLine; } }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); SetText(m_Text, true); }
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                m_ContentType = value;
                switch (value)
                {
                    case ContentType.IntegerNumber: case ContentType.Pin: characterValidation = CharacterValidation.Integer; break;
                    case ContentType.DecimalNumber: characterValidation = CharacterValidation.Decimal; break;
                    case ContentType.Alphanumeric: characterValidation = CharacterValidation.Alphanumeric; break;
                    case ContentType.Name: characterValidation = CharacterValidation.Name; break;
                    case ContentType.EmailAddress: characterValidation = CharacterValidation.EmailAddress; break;
                    case ContentType.Custom: break;
                    default: characterValidation = CharacterValidation.None; break;
                }
                if (value == ContentType.Password || value == ContentType.Pin) inputType = InputType.Password;
                else if (value != ContentType.Custom) inputType = InputType.Standard;
                UpdateLabel();
            }
        }

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }

        public Graphic placeholder
        {
            get
            {
                if (m_Placeholder == null && gameObject != null)
                {
                    var go = new GameObject("Placeholder");
                    go.transform.SetParent(transform, false);
                    m_Placeholder = go.AddComponent<Text>();
                    UpdateLabel();
                }
                return m_Placeholder;
            }
            set { m_Placeholder = value; UpdateLabel(); }
        }

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        public void SetTextWithoutNotify(string value) { SetText(value, false); }

        void SetText(string value, bool sendCallback)
        {
            if (value == null) value = "";
            if (lineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            if (characterValidation != CharacterValidation.None || onValidateInput != null)
            {
                var sb = new StringBuilder();
                foreach (char c in value)
                {
                    char v = onValidateInput != null ? onValidateInput(sb.ToString(), sb.Length, c) : Validate(sb.ToString(), sb.Length, c);
                    if (v != 0) sb.Append(v);
                }
                value = sb.ToString();
            }
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            caretPosition = selectionAnchorPosition = selectionFocusPosition = value.Length;
            UpdateLabel();
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        protected char Validate(string text, int pos, char ch)
        {
            switch (characterValidation)
            {
                case CharacterValidation.Integer:
                    if (char.IsDigit(ch)) return ch;
                    return ch == '-' && pos == 0 && !text.Contains("-") ? ch : (char)0;
                case CharacterValidation.Decimal:
                    if (char.IsDigit(ch)) return ch;
                    if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
                    return (ch == '.' || ch == ',') && !text.Contains(".") && !text.Contains(",") ? ch : (char)0;
                case CharacterValidation.Alphanumeric:
                    return char.IsLetterOrDigit(ch) && ch < 128 ? ch : (char)0;
                case CharacterValidation.Name:
                    if (char.IsLetter(ch)) return (pos == 0 || text[pos - 1] == ' ') ? char.ToUpper(ch) : char.ToLower(ch);
                    return (ch == ' ' || ch == '\'') && pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'' ? ch : (char)0;
                case CharacterValidation.EmailAddress:
                    if (char.IsLetterOrDigit(ch) && ch < 128) return ch;
                    if (ch == '@') return text.Contains("@") ? (char)0 : ch;
                    return "!#$%&'*+-/=?^_`{|}~.".IndexOf(ch) >= 0 ? ch : (char)0;
                default:
                    return ch;
            }
        }

        void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        public void ActivateInputField()
        {
            if (readOnly || !IsInteractable()) return;
            focused = true;
        }

        public void DeactivateInputField()
        {
            if (!focused) return;
            focused = false;
            onEndEdit.Invoke(m_Text);
        }

        public void ForceLabelUpdate() { UpdateLabel(); }

        public void MoveTextEnd(bool shift) { caretPosition = m_Text.Length; }

        public void MoveTextStart(bool shift) { caretPosition = 0; }

        public void EnterText(string value)
        {
            ActivateInputField();
            if (!focused) return;
            text = value;
            DeactivateInputField();
        }

        public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }

        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }

        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }

        public virtual void OnSubmit(BaseEventData eventData) { DeactivateInputField(); }

        protected override void OnDisable() { focused = false; base.OnDisable(); }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }

            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] RectTransform m_Template;
        [SerializeField] Text m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] Text m_ItemText;
        [SerializeField] Image m_ItemImage;
        [SerializeField] int m_Value;
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        public DropdownEvent onValueChanged = new DropdownEvent();
        public float alphaFadeSpeed = 0.15f;
        bool expanded;

        public RectTransform template { get { return m_Template; } set { m_Template = value; } }
        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public Image captionImage { get { return m_CaptionImage; } set { m_CaptionImage = value; RefreshShownValue(); } }
        public Text itemText { get { return m_ItemText; } set { m_ItemText = value; } }
        public Image itemImage { get { return m_ItemImage; } set { m_ItemImage = value; } }

        public List<OptionData> options
        {
            get { return m_Options.options; }
            set { m_Options.options = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        public int value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        public bool IsExpanded { get { return expanded; } }

        public void SetValueWithoutNotify(int input) { Set(input, false); }

        void Set(int input, bool sendCallback)
        {
            int v = options.Count == 0 ? 0 : Mathf.Clamp(input, 0, options.Count - 1);
            if (m_Value == v) return;
            m_Value = v;
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            OptionData data = options.Count > 0 && m_Value >= 0 && m_Value < options.Count ? options[m_Value] : null;
            if (m_CaptionText != null) m_CaptionText.text = data != null && data.text != null ? data.text : "";
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data != null ? data.image : null;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var o in options) this.options.Add(new OptionData(o));
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (var o in options) this.options.Add(new OptionData(o));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void Show() { if (IsActive() && IsInteractable()) expanded = true; }

        public void Hide() { expanded = false; }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }

        public virtual void OnSubmit(BaseEventData eventData) { Show(); }

        protected override void Start() { RefreshShownValue(); }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] int m_NumberOfSteps;
        public Direction direction;
        public ScrollEvent onValueChanged = new ScrollEvent();

        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }

        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }

        public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = value; Set(m_Value, true); } }

        public float value { get { return m_Value; } set { Set(value, true); } }

        public void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp01(input);
            if (m_NumberOfSteps > 1) v = Mathf.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_FillRect;
        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] float m_Value;
        public Direction direction;
        public SliderEvent onValueChanged = new SliderEvent();

        public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }

        public float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        public void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool sendCallback)
        {
            float v = m_MinValue <= m_MaxValue ? Mathf.Clamp(input, m_MinValue, m_MaxValue) : Mathf.Clamp(input, m_MaxValue, m_MinValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public float scrollSensitivity = 1f;
        public ScrollbarVisibility horizontalScrollbarVisibility;
        public ScrollbarVisibility verticalScrollbarVisibility;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { m_VerticalScrollbar = value; } }

        RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

        float Range(int axis)
        {
            if (m_Content == null || ViewRect == null) return 0f;
            var c = m_Content.rect;
            var v = ViewRect.rect;
            return axis == 0 ? c.width - v.width : c.height - v.height;
        }

        public float horizontalNormalizedPosition
        {
            get
            {
                float range = Range(0);
                if (m_Content == null || range <= 0f) return 0f;
                return Mathf.Clamp01(-m_Content.anchoredPosition.x / range);
            }
            set { SetNormalized(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get
            {
                float range = Range(1);
                if (m_Content == null || range <= 0f) return 1f;
                return Mathf.Clamp01(1f - m_Content.anchoredPosition.y / range);
            }
            set { SetNormalized(value, 1); }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            float range = Math.Max(0f, Range(axis));
            var p = m_Content.anchoredPosition;
            if (axis == 0) p.x = -Mathf.Clamp01(value) * range;
            else p.y = (1f - Mathf.Clamp01(value)) * range;
            if (p.x == m_Content.anchoredPosition.x && p.y == m_Content.anchoredPosition.y) return;
            m_Content.anchoredPosition = p;
            if (axis == 0 && m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(value);
            if (axis == 1 && m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(value);
            onValueChanged.Invoke(normalizedPosition);
        }

        public void StopMovement() { velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null || eventData == null) return;
            var p = m_Content.anchoredPosition;
            if (horizontal) p.x += eventData.delta.x;
            if (vertical) p.y += eventData.delta.y;
            m_Content.anchoredPosition = p;
            onValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        public virtual void OnScroll(PointerEventData eventData)
        {
            if (m_Content == null || eventData == null) return;
            var p = m_Content.anchoredPosition;
            if (vertical) p.y -= eventData.scrollDelta.y * scrollSensitivity;
            else if (horizontal) p.x -= eventData.scrollDelta.y * scrollSensitivity;
            m_Content.anchoredPosition = p;
            onValueChanged.Invoke(normalizedPosition);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Graphic graphic { get { return GetComponent<Graphic>(); } }

        public virtual bool MaskEnabled() { return IsActive() && graphic != null; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
        public Vector4 padding;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Rect canvasRect { get { return rectTransform != null ? rectTransform.rect : new Rect(); } }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
        public bool useGraphicAlpha = true;
    }

    public class Outline : Shadow { }

    public class PositionAsUV1 : BaseMeshEffect { }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }

        public ScaleMode uiScaleMode;
        public float referencePixelsPerUnit = 100f;
        public float scaleFactor = 1f;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;
        public Unit physicalUnit = Unit.Points;
        public float fallbackScreenDPI = 96f;
        public float defaultSpriteDPI = 96f;
        public float dynamicPixelsPerUnit = 1f;
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

        public bool ignoreReversedGraphics = true;
        public BlockingObjects blockingObjects;
    }

    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }

    public interface ILayoutSelfController : ILayoutController { }

    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1f;
        [SerializeField] float m_MinHeight = -1f;
        [SerializeField] float m_PreferredWidth = -1f;
        [SerializeField] float m_PreferredHeight = -1f;
        [SerializeField] float m_FlexibleWidth = -1f;
        [SerializeField] float m_FlexibleHeight = -1f;
        [SerializeField] int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
        public virtual int layoutPriority { get { return m_LayoutPriority; } set { m_LayoutPriority = value; } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    public static class LayoutUtility
    {
        public static float GetMinWidth(RectTransform rect) { return Get(rect, e => e.minWidth, 0f); }
        public static float GetMinHeight(RectTransform rect) { return Get(rect, e => e.minHeight, 0f); }
        public static float GetFlexibleWidth(RectTransform rect) { return Get(rect, e => e.flexibleWidth, 0f); }
        public static float GetFlexibleHeight(RectTransform rect) { return Get(rect, e => e.flexibleHeight, 0f); }

        public static float GetPreferredWidth(RectTransform rect)
        {
            return Math.Max(GetMinWidth(rect), Get(rect, e => e.preferredWidth, rect != null ? rect.rect.width : 0f));
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            return Math.Max(GetMinHeight(rect), Get(rect, e => e.preferredHeight, rect != null ? rect.rect.height : 0f));
        }

        public static float GetPreferredSize(RectTransform rect, int axis) { return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect); }

        static float Get(RectTransform rect, Func<ILayoutElement, float> property, float fallback)
        {
            if (rect == null) return 0f;
            float best = fallback;
            int priority = int.MinValue;
            foreach (var e in rect.GetComponents<ILayoutElement>())
            {
                var b = e as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                float v = property(e);
                if (v < 0f) continue;
                if (e.layoutPriority > priority) { priority = e.layoutPriority; best = v; }
                else if (e.layoutPriority == priority && v > best) best = v;
            }
            return best;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        protected float totalMinWidth, totalMinHeight, totalPreferredWidth, totalPreferredHeight;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }

        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }

        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                if (rectTransform == null) return list;
                for (int i = 0; i < transform.childCount; i++)
                {
                    var rt = transform.GetChild(i) as RectTransform;
                    if (rt == null || !rt.gameObject.activeInHierarchy) continue;
                    var ignorer = rt.GetComponent<ILayoutIgnorer>();
                    if (ignorer != null && ignorer.ignoreLayout) continue;
                    list.Add(rt);
                }
                return list;
            }
        }

        public virtual float minWidth { get { return totalMinWidth; } }
        public virtual float preferredWidth { get { return totalPreferredWidth; } }
        public virtual float flexibleWidth { get { return 0f; } }
        public virtual float minHeight { get { return totalMinHeight; } }
        public virtual float preferredHeight { get { return totalPreferredHeight; } }
        public virtual float flexibleHeight { get { return 0f; } }
        public virtual int layoutPriority { get { return 0; } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float available = axis == 0 ? rectTransform.rect.width : rectTransform.rect.height;
            float surplus = available - required;
            int a = (int)childAlignment;
            float alignment = axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
            return (axis == 0 ? padding.left : padding.top) + surplus * alignment;
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            rect.anchorMin = new Vector2(axis == 0 ? 0f : rect.anchorMin.x, axis == 1 ? 1f : rect.anchorMin.y);
            rect.anchorMax = new Vector2(axis == 0 ? 0f : rect.anchorMax.x, axis == 1 ? 1f : rect.anchorMax.y);
            var sd = rect.sizeDelta;
            if (axis == 0) sd.x = size; else sd.y = size;
            rect.sizeDelta = sd;
            var parentRect = rectTransform.rect;
            var ap = rect.anchoredPosition;
            if (axis == 0) ap.x = parentRect.xMin + pos + size * rect.pivot.x;
            else ap.y = parentRect.yMax - pos - size * (1f - rect.pivot.y);
            rect.anchoredPosition = ap;
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            float size = axis == 0 ? rect.sizeDelta.x : rect.sizeDelta.y;
            SetChildAlongAxis(rect, axis, pos, size);
        }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            if (axis == 0) { totalMinWidth = totalMin; totalPreferredWidth = totalPreferred; }
            else { totalMinHeight = totalMin; totalPreferredHeight = totalPreferred; }
        }

        public void Rebuild()
        {
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;
        public bool childControlWidth = true;
        public bool childControlHeight = true;
        public bool childScaleWidth;
        public bool childScaleHeight;
        public bool reverseArrangement;

        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            bool along = (axis == 1) == isVertical;
            float total = pad;
            var children = rectChildren;
            foreach (var c in children)
            {
                float size = axis == 0 ? LayoutUtility.GetPreferredWidth(c) : LayoutUtility.GetPreferredHeight(c);
                if (along) total += size + spacing;
                else total = Math.Max(total, size + pad);
            }
            if (along && children.Count > 0) total -= spacing;
            SetLayoutInputForAxis(total, total, 0f, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            var children = rectChildren;
            if (reverseArrangement) children.Reverse();
            bool along = (axis == 1) == isVertical;
            bool control = axis == 0 ? childControlWidth : childControlHeight;
            bool expand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
            float available = (axis == 0 ? rectTransform.rect.width : rectTransform.rect.height) - (axis == 0 ? padding.horizontal : padding.vertical);
            if (!along)
            {
                foreach (var c in children)
                {
                    float pref = axis == 0 ? LayoutUtility.GetPreferredWidth(c) : LayoutUtility.GetPreferredHeight(c);
                    float size = control ? (expand ? Math.Max(pref, available) : Math.Min(pref, Math.Max(available, 0f))) : (axis == 0 ? c.sizeDelta.x : c.sizeDelta.y);
                    float start = GetStartOffset(axis, size);
                    SetChildAlongAxis(c, axis, start, size);
                }
                return;
            }
            float pos = axis == 0 ? padding.left : padding.top;
            float totalPref = (axis == 0 ? preferredWidth : preferredHeight) - (axis == 0 ? padding.horizontal : padding.vertical);
            float extra = expand && children.Count > 0 ? Math.Max(0f, available - totalPref) / children.Count : 0f;
            if (!expand) pos = GetStartOffset(axis, totalPref);
            foreach (var c in children)
            {
                float pref = axis == 0 ? LayoutUtility.GetPreferredWidth(c) : LayoutUtility.GetPreferredHeight(c);
                float size = control ? pref + extra : (axis == 0 ? c.sizeDelta.x : c.sizeDelta.y);
                SetChildAlongAxis(c, axis, pos, size);
                pos += size + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { CalcAlongAxis(0, false); }
        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, false); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, false); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, false); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { CalcAlongAxis(0, true); }
        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, true); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        public Corner startCorner;
        public Axis startAxis;
        public Constraint constraint;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Math.Max(1, value); } }

        int Columns(int count)
        {
            if (count == 0) return 0;
            if (constraint == Constraint.FixedColumnCount) return Math.Min(m_ConstraintCount, count);
            if (constraint == Constraint.FixedRowCount) return (count + m_ConstraintCount - 1) / m_ConstraintCount;
            float width = rectTransform != null ? rectTransform.rect.width : 0f;
            int fit = (int)Math.Floor((width - padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x));
            return Math.Max(1, Math.Min(fit, count));
        }

        public override void CalculateLayoutInputHorizontal()
        {
            int count = rectChildren.Count;
            int cols = Columns(count);
            float w = padding.horizontal + cols * m_CellSize.x + Math.Max(0, cols - 1) * m_Spacing.x;
            SetLayoutInputForAxis(w, w, 0f, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            int count = rectChildren.Count;
            int cols = Columns(count);
            int rows = cols == 0 ? 0 : (count + cols - 1) / cols;
            float h = padding.vertical + rows * m_CellSize.y + Math.Max(0, rows - 1) * m_Spacing.y;
            SetLayoutInputForAxis(h, h, 0f, 1);
        }

        public override void SetLayoutHorizontal() { SetCells(0); }

        public override void SetLayoutVertical() { SetCells(1); }

        void SetCells(int axis)
        {
            var children = rectChildren;
            int cols = Columns(children.Count);
            if (cols == 0) return;
            int rows = (children.Count + cols - 1) / cols;
            float start = GetStartOffset(axis, axis == 0 ? cols * m_CellSize.x + (cols - 1) * m_Spacing.x : rows * m_CellSize.y + (rows - 1) * m_Spacing.y);
            for (int i = 0; i < children.Count; i++)
            {
                int x = startAxis == Axis.Horizontal ? i % cols : i / rows;
                int y = startAxis == Axis.Horizontal ? i / cols : i % rows;
                if (startCorner == Corner.UpperRight || startCorner == Corner.LowerRight) x = cols - 1 - x;
                if (startCorner == Corner.LowerLeft || startCorner == Corner.LowerRight) y = rows - 1 - y;
                if (axis == 0) SetChildAlongAxis(children[i], 0, start + x * (m_CellSize.x + m_Spacing.x), m_CellSize.x);
                else SetChildAlongAxis(children[i], 1, start + y * (m_CellSize.y + m_Spacing.y), m_CellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        public FitMode horizontalFit;
        public FitMode verticalFit;

        public void SetLayoutHorizontal() { Fit(0, horizontalFit); }

        public void SetLayoutVertical() { Fit(1, verticalFit); }

        void Fit(int axis, FitMode mode)
        {
            var rt = transform as RectTransform;
            if (rt == null || mode == FitMode.Unconstrained) return;
            float size = mode == FitMode.MinSize
                ? (axis == 0 ? LayoutUtility.GetMinWidth(rt) : LayoutUtility.GetMinHeight(rt))
                : (axis == 0 ? LayoutUtility.GetPreferredWidth(rt) : LayoutUtility.GetPreferredHeight(rt));
            rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        public AspectMode aspectMode;
        public float aspectRatio = 1f;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            for (int i = 0; i < layoutRoot.childCount; i++)
            {
                var child = layoutRoot.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeInHierarchy) ForceRebuildLayoutImmediate(child);
            }
            foreach (var e in layoutRoot.GetComponents<ILayoutElement>()) e.CalculateLayoutInputHorizontal();
            foreach (var c in layoutRoot.GetComponents<ILayoutController>()) if (c is ILayoutSelfController) c.SetLayoutHorizontal();
            foreach (var c in layoutRoot.GetComponents<ILayoutController>()) if (!(c is ILayoutSelfController)) c.SetLayoutHorizontal();
            foreach (var e in layoutRoot.GetComponents<ILayoutElement>()) e.CalculateLayoutInputVertical();
            foreach (var c in layoutRoot.GetComponents<ILayoutController>()) if (c is ILayoutSelfController) c.SetLayoutVertical();
            foreach (var c in layoutRoot.GetComponents<ILayoutController>()) if (!(c is ILayoutSelfController)) c.SetLayoutVertical();
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null) return;
            var root = rect;
            for (var p = rect.parent as RectTransform; p != null && p.GetComponent<ILayoutGroup>() != null; p = p.parent as RectTransform) root = p;
            ForceRebuildLayoutImmediate(root);
        }
    }
}
