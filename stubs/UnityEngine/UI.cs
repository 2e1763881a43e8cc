// Stand-in for the Unity engine: UnityEngine.UI components (value holders, UI events, toggle groups, simple layout sizing).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    // The pointer events EngineHost.PointerDown, Drag and PointerUp deliver.
    public class PointerEventData
    {
        public Vector2 delta;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    // One event system for the whole app: the pointer is over UI while it is held down on a UI object.
    public class EventSystem
    {
        /// <summary>
        /// Always a non-null plain object here, not a component; in Unity, current stays null until
        /// an EventSystem component is enabled in a loaded scene.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();

        internal GameObject m_Pressed;

        public bool IsPointerOverGameObject()
        {
            return !Object.IsNull(m_Pressed) && m_Pressed.transform is RectTransform;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

        // Rough single-line width: full-width (CJK) characters one em, others about half an em; rich-text tags skipped.
        public virtual float preferredWidth
        {
            get
            {
                float w = 0f;
                bool inTag = false;
                foreach (char c in m_Text)
                {
                    if (c == '<') { inTag = true; continue; }
                    if (inTag) { if (c == '>') inTag = false; continue; }
                    w += c >= 0x2E80 ? m_FontSize : m_FontSize * 0.55f;
                }
                return w;
            }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }

        // Setting a group while this toggle is on (and active) switches the group's other toggles off.
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                ToggleGroup old = m_Group;
                m_Group = value;
                if (value != null && value != old && m_IsOn && IsActive()) value.NotifyToggleOn(this);
            }
        }

        // Raises onValueChanged synchronously, only when the value changes (as Unity's Toggle.Set).
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && IsActive())
                {
                    if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                    {
                        m_IsOn = true;
                        m_Group.NotifyToggleOn(this);
                    }
                }
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        // The group's members: active, enabled toggles whose group is this one (Unity registers them in OnEnable).
        internal List<Toggle> Members()
        {
            var list = new List<Toggle>();
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Toggle t in go.GetComponents<Toggle>())
                    if (t.enabled && t.group == this) list.Add(t);
            }
            return list;
        }

        public bool AnyTogglesOn()
        {
            foreach (Toggle t in Members())
                if (t.isOn) return true;
            return false;
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in Members())
                if (t != toggle) t.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }

        // Raises onValueChanged when the text changes; never onEndEdit.
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_Text == v) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    // A drag moves the content along the directions the list scrolls in.
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] float m_VerticalNormalizedPosition = 1f;
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        /// <summary>
        /// Adds the raw pointer delta to content.anchoredPosition with no clamping, elasticity or
        /// inertia, and without needing OnBeginDrag first; Unity's ScrollRect limits the content or
        /// springs it back at its bounds according to its movement type.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null) return;
            m_Content.anchoredPosition += new Vector2(m_Horizontal ? eventData.delta.x : 0f, m_Vertical ? eventData.delta.y : 0f);
        }

        /// <summary>
        /// A plain stored value that nothing in this stub updates; in Unity, the ScrollRect sets
        /// velocity itself from drags and inertia.
        /// </summary>
        public Vector2 velocity { get; set; }
        /// <summary>
        /// Only a stored, clamped number: setting it moves no content and drags do not change it,
        /// whereas Unity derives it from the content and viewport bounds and moves the content when
        /// it is set.
        /// </summary>
        public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = Mathf.Clamp01(value); } }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } }

        public abstract float preferredWidth { get; }
        public abstract float preferredHeight { get; }

        // Sizes of the active children: a LayoutElement's preferred width / min height where set, else the child's sizeDelta.
        internal List<Vector2> ChildSizes()
        {
            var sizes = new List<Vector2>();
            Transform t = transform;
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                if (!c.gameObject.activeSelf) continue;
                LayoutElement le = c.GetComponent<LayoutElement>();
                RectTransform rt = c as RectTransform;
                Vector2 s = rt != null ? rt.sizeDelta : Vector2.zero;
                if (le != null && le.enabled)
                {
                    if (le.preferredWidth >= 0) s.x = le.preferredWidth;
                    if (le.minHeight >= 0) s.y = Math.Max(s.y, le.minHeight);
                }
                sizes.Add(s);
            }
            return sizes;
        }
    }

    // The children stacked without spacing: the widest child's width, the sum of their heights.
    public class VerticalLayoutGroup : LayoutGroup
    {
        public override float preferredWidth
        {
            get
            {
                float max = 0f;
                foreach (Vector2 s in ChildSizes()) max = Math.Max(max, s.x);
                return max + padding.horizontal;
            }
        }

        public override float preferredHeight
        {
            get
            {
                float sum = 0f;
                foreach (Vector2 s in ChildSizes()) sum += s.y;
                return sum + padding.vertical;
            }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Math.Max(1, value); } }

        int Count { get { return ChildSizes().Count; } }

        // Columns as Unity's grid: the constraint, else what fits the current width (the square root for the width itself).
        int Columns(bool forWidth)
        {
            int n = Count;
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return Math.Max(1, (n + m_ConstraintCount - 1) / m_ConstraintCount);
            if (forWidth) return Math.Max(1, (int)Math.Ceiling(Math.Sqrt(n)));
            RectTransform rt = transform as RectTransform;
            float width = rt != null ? rt.rect.width : 0f;
            return Math.Max(1, (int)Math.Floor((width - padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        public override float preferredWidth
        {
            get
            {
                int cols = Columns(true);
                return padding.horizontal + (m_CellSize.x + m_Spacing.x) * cols - m_Spacing.x;
            }
        }

        public override float preferredHeight
        {
            get
            {
                int n = Count;
                int rows = m_Constraint == Constraint.FixedRowCount ? m_ConstraintCount : (n + Columns(false) - 1) / Columns(false);
                rows = Math.Max(1, rows);
                return padding.vertical + (m_CellSize.y + m_Spacing.y) * rows - m_Spacing.y;
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_MinHeight = -1f;
        [SerializeField] float m_PreferredWidth = -1f;

        public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        /// <summary>
        /// Unity's MinSize (1) is missing; LateUpdate below treats every mode other than
        /// Unconstrained as PreferredSize.
        /// </summary>
        public enum FitMode { Unconstrained = 0, PreferredSize = 2 }

        [SerializeField] FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

        // Unity's layout pass: the object's height follows its layout group's preferred height.
        void LateUpdate()
        {
            // Resizes on each LateUpdate, only vertically, by writing sizeDelta directly; Unity's
            // fitter has no LateUpdate and resizes during a layout rebuild, on the horizontal axis
            // as well.
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            Vector2 size = rt.sizeDelta;
            if (m_VerticalFit != FitMode.Unconstrained) size.y = LayoutUtility.GetPreferredHeight(rt);
            if (size != rt.sizeDelta) rt.sizeDelta = size;
        }
    }

    public static class LayoutUtility
    {
        // The largest preferred width the object's layout components report (LayoutElement, layout group, Text).
        public static float GetPreferredWidth(RectTransform rect)
        {
            return Preferred(rect, true);
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            return Preferred(rect, false);
        }

        static float Preferred(RectTransform rect, bool width)
        {
            if (rect == null) return 0f;
            LayoutElement le = rect.GetComponent<LayoutElement>();
            if (width && le != null && le.enabled && le.preferredWidth >= 0) return le.preferredWidth;
            float best = 0f;
            LayoutGroup g = rect.GetComponent<LayoutGroup>();
            if (g != null && g.enabled) best = Math.Max(best, width ? g.preferredWidth : g.preferredHeight);
            Text t = rect.GetComponent<Text>();
            // Text height is one line of 1.2 × fontSize whatever the length or wrapping, while
            // Unity's Text measures its laid-out lines with its font.
            if (t != null && t.enabled) best = Math.Max(best, width ? t.preferredWidth : t.fontSize * 1.2f);
            if (!width && le != null && le.enabled) best = Math.Max(best, le.minHeight);
            return best;
        }
    }
}
