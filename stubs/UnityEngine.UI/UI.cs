// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and
// RectTransform: the components hold their values and raise their events, and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [NonSerialized] public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        [NonSerialized] public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        [NonSerialized] public Vector2 pivot = new Vector2(0.5f, 0.5f);
        [NonSerialized] public Vector2 sizeDelta = new Vector2(100f, 100f);

        internal void CopyRect(RectTransform o) { anchorMin = o.anchorMin; anchorMax = o.anchorMax; pivot = o.pivot; sizeDelta = o.sizeDelta; }

        /// <summary>
        /// Unity measures anchoredPosition from the anchors' reference point to the pivot; this
        /// stub uses localPosition's x and y, which agree only when that point is the parent's
        /// origin.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        /// The rectangle in local space: sizeDelta (the anchors are taken as together), placed by the pivot.
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // Unity derives sizeDelta from the parent's size and the anchors; this stub stores the
            // size in sizeDelta, which matches Unity only when the anchors coincide.
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y); else sizeDelta = new Vector2(sizeDelta.x, size);
        }
        public enum Axis { Horizontal = 0, Vertical = 1 }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public Camera worldCamera;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// The calls set in the inspector (the start program's scene builders set them): a target
        /// object and the name of a method of it; copied and re-pointed by Instantiate.
        [Serializable]
        public class PersistentCall
        {
            public Object target;
            public string methodName;
            public Object argument;
        }
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddPersistentCall(Object target, string methodName, Object argument = null)
            => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public void RemoveAllListeners() => ClearRuntime();
        protected abstract void ClearRuntime();

        protected void InvokePersistent(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                var m = call.target.GetType().GetMethod(call.methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (m == null) throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                var ps = m.GetParameters();
                object[] a = ps.Length == 0 ? new object[0] : (call.argument != null ? new object[] { call.argument } : args);
                try { m.Invoke(call.target, a); }
                catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        protected override void ClearRuntime() => calls.Clear();
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var c in calls.ToArray()) c();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        protected override void ClearRuntime() => calls.Clear();
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (var c in calls.ToArray()) c(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class AbstractEventData
    {
        public bool used { get; private set; }
        public void Use() => used = true;
        public void Reset() => used = false;
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = null; this.eventSystem = eventSystem; }
        public EventSystem eventSystem { get; }
        public object currentInputModule { get; }
        public GameObject selectedObject { get => eventSystem?.currentSelectedGameObject; set => eventSystem?.SetSelectedGameObject(value); }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    /// Keeps the selected object and sends it the select, deselect and submit events.
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        GameObject selected;
        public GameObject currentSelectedGameObject => selected;
        public GameObject firstSelectedGameObject;

        protected override void OnEnable() { current = this; }

        public void SetSelectedGameObject(GameObject go) => SetSelectedGameObject(go, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject go, BaseEventData data)
        {
            if (selected == go) return;
            var old = selected;
            selected = go;
            if (old != null) ExecuteEvents.Execute<IDeselectHandler>(old, data, (h, d) => h.OnDeselect(d));
            if (go != null) ExecuteEvents.Execute<ISelectHandler>(go, data, (h, d) => h.OnSelect(d));
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);

        /// <summary>
        /// Unity catches and logs an exception thrown by a handler and goes on to the next one;
        /// here the exception leaves Execute and the remaining handlers are skipped.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool any = false;
            foreach (var h in target.GetComponents<T>())
            {
                if (h is Behaviour b && !b.isActiveAndEnabled) continue;
                functor(h, eventData);
                any = true;
            }
            return any;
        }

        public static EventFunction<ISubmitHandler> submitHandler => (h, d) => h.OnSubmit(d);
        public static EventFunction<ISelectHandler> selectHandler => (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler => (h, d) => h.OnDeselect(d);
        public static EventFunction<ICancelHandler> cancelHandler => (h, d) => h.OnCancel(d);
    }
}

namespace UnityEngine.UI
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Material material;
        public bool raycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        /// <summary>
        /// Unity fades the CanvasRenderer's alpha over the duration and leaves color alone; this
        /// stub sets color's alpha at once and ignores the duration and ignoreTimeScale.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = m_Color; c.a = alpha; m_Color = c; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
        public bool supportRichText = true;
        public bool resizeTextForBestFit;
        public float lineSpacing = 1f;
        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
        /// The longest line at half the font size a character.
        public float preferredWidth => m_Text.Split('\n').Max(l => l.Length) * fontSize * 0.5f;
        /// The lines, with the long ones wrapped at the rectangle's width, at 1.2 times the font size a line.
        public float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width, charWidth = fontSize * 0.5f;
                int lines = m_Text.Split('\n').Sum(l => width > 0f ? Math.Max(1, (int)Math.Ceiling(l.Length * charWidth / width)) : 1);
                return lines * fontSize * 1.2f;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite sprite;
        public Sprite overrideSprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
        public bool preserveAspect;
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f), pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f
        };
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic;
        /// <summary>
        /// Unity also deselects the object when interactable is turned off while it is selected;
        /// this setter only stores the flag.
        /// </summary>
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        /// <summary>
        /// Unity also answers false under a parent CanvasGroup with interactable off; CanvasGroups
        /// are ignored here.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, ISubmitHandler, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        /// <summary>
        /// Unity clicks only with the left button; this PointerEventData has no button, so any
        /// click counts.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = string.Empty;
        public Text textComponent;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        /// <summary>
        /// Unity returns early when the text is unchanged; this setter raises onValueChanged on
        /// every assignment. Nothing in the stub raises onEndEdit.
        /// </summary>
        public string text { get => m_Text; set { m_Text = value ?? string.Empty; if (textComponent != null) textComponent.text = m_Text; onValueChanged.Invoke(m_Text); } }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] int m_Value;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        /// <summary>
        /// Unity clamps value to the range of the options; here, with three options, a value of 7
        /// is kept and sent to onValueChanged.
        /// </summary>
        public int value { get => m_Value; set { if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); } }
        public void AddOptions(List<string> opts) { foreach (var o in opts) options.Add(new OptionData(o)); }
        public void ClearOptions() { options.Clear(); m_Value = 0; }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true;
        /// <summary>
        /// The positions are only stored: content never moves, and nothing clamps them or derives
        /// them from the content as Unity does.
        /// </summary>
        public float verticalNormalizedPosition = 1f;
        public float horizontalNormalizedPosition;
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }
        public void StopMovement() { }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment;
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
    }

    public static class LayoutUtility
    {
        /// <summary>
        /// Unity takes the highest-priority layout element on the object (Image, layout groups,
        /// LayoutElement and others); this stub uses the Text alone, else the rectangle's current
        /// size.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect) { var t = rect.GetComponent<Text>(); return t != null ? t.preferredWidth : rect.rect.width; }
        public static float GetPreferredHeight(RectTransform rect) { var t = rect.GetComponent<Text>(); return t != null ? t.preferredHeight : rect.rect.height; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Layout groups never place or size their children in this stub, so children keep the
        /// positions and sizes code gives them.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}
