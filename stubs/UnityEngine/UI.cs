// Stand-in for UnityEngine.UI: graphics (Image, Text), selectables (Button, Toggle, InputField, Dropdown), ToggleGroup, ScrollRect, grid layout.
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
        [SerializeField] protected Color m_Color = Color.white;
        float crossFadeAlpha = 1f;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>
        /// Only stores the target alpha at once, ignoring duration and time scale, and color is
        /// left unchanged; Unity tweens the rendered alpha over the duration.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { crossFadeAlpha = alpha; }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public static readonly List<Selectable> allSelectablesArray = new List<Selectable>();

        [SerializeField] bool m_Interactable = true;
        protected bool isPointerDown;
        protected bool isPointerInside;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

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
    }

    public class Button : Selectable, IPointerClickHandler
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
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] Graphic m_Graphic;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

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
            // Always snaps the graphic's alpha with zero duration; Unity fades it unless
            // toggleTransition is None.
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

        /// <summary>
        /// There is no check that toggle belongs to this group; Unity throws an ArgumentException
        /// when it does not.
        /// </summary>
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
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public enum InputType { Standard, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] string m_Text = "";
        [SerializeField] Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] int m_CharacterLimit;
        public InputType inputType;
        public CharacterValidation characterValidation;
        public LineType lineType;
        public bool readOnly;
        public char asteriskChar = '*';
        public int caretPosition;
        public int selectionAnchorPosition;
        public int selectionFocusPosition;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public OnValidateInput onValidateInput;
        bool focused;

        public Graphic placeholder
        {
            get
            {
                // A missing placeholder is created here as a child Text on first read; Unity's
                // getter just returns null.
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
            // Only sets a flag: no caret, selection or on-screen keyboard is started, unlike
            // Unity.
            focused = true;
        }

        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }

        protected override void OnDisable() { focused = false; base.OnDisable(); }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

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
        [SerializeField] Text m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] int m_Value;
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        public DropdownEvent onValueChanged = new DropdownEvent();
        bool expanded;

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

        public void AddOptions(List<string> options)
        {
            foreach (var o in options) this.options.Add(new OptionData(o));
            RefreshShownValue();
        }

        /// <summary>
        /// Only sets expanded; no option list is built, whereas Unity instantiates the list from
        /// its template.
        /// </summary>
        public void Show() { if (IsActive() && IsInteractable()) expanded = true; }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }

        protected override void Start() { RefreshShownValue(); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public bool vertical = true;
    }

    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        protected float totalMinWidth, totalMinHeight, totalPreferredWidth, totalPreferredHeight;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }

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

        public virtual void CalculateLayoutInputHorizontal() { }

        /// <summary>
        /// totalFlexible is dropped here; Unity stores it as the flexible size for that axis.
        /// </summary>
        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            if (axis == 0) { totalMinWidth = totalMin; totalPreferredWidth = totalPreferred; }
            else { totalMinHeight = totalMin; totalPreferredHeight = totalPreferred; }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        public Constraint constraint;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        /// <summary>
        /// Here FixedColumnCount is capped at the child count and Flexible fits as many cells as
        /// the rect width allows, e.g. width 350, no padding, cell 100 and spacing 10 give
        /// floor(360.001 / 110) = 3 columns; Unity uses the constraint count unchanged, and for
        /// Flexible a minimum of 1 and a preferred ceil(sqrt(count)) columns.
        /// </summary>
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
            // Min and preferred width get this one value and flexible is 0; Unity passes separate
            // min and preferred widths and a flexible of -1.
            SetLayoutInputForAxis(w, w, 0f, 0);
        }
    }
}
