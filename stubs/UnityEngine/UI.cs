// Stand-in for Unity UI, its events and event system (not Unity's code): data-holding widgets whose events really fire.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners added while the player builds the scene are the scene's own (copied by Instantiate); later ones are runtime-only.
    public abstract class UnityEventBase
    {
        internal readonly List<(Delegate call, bool persistent)> calls = new List<(Delegate, bool)>();
        protected void Add(Delegate d) { if (d != null) calls.Add((d, Host.building)); }
        protected IEnumerable<T> Listeners<T>() => calls.Select(c => c.call).OfType<T>().ToArray();
        internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var (d, p) in calls)
                if (p) copy.calls.Add((d.Target is Object o && map.TryGetValue(o, out var n) ? Delegate.CreateDelegate(d.GetType(), n, d.Method) : d, true));
            return copy;
        }
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (var call in Listeners<UnityAction>()) call(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (var call in Listeners<UnityAction<T0>>()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }
    public class PointerEventData : BaseEventData { public GameObject pointerPress; public PointerEventData(EventSystem eventSystem) : base(eventSystem) { } }
    public class AxisEventData : BaseEventData { public AxisEventData(EventSystem eventSystem) : base(eventSystem) { } }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        void OnEnable() => current = this;
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData data)
        {
            if (selected == currentSelectedGameObject) return;
            if (currentSelectedGameObject) ExecuteEvents.Execute(currentSelectedGameObject, data, (IDeselectHandler h, BaseEventData d) => h.OnDeselect(d));
            currentSelectedGameObject = selected;
            if (selected) ExecuteEvents.Execute(selected, data, (ISelectHandler h, BaseEventData d) => h.OnSelect(d));
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = target.comps.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
            foreach (var h in handlers) functor(h, eventData);
            return handlers.Length > 0;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public static Material defaultGraphicMaterial { get; } = new Material();
        public Color color = Color.white;
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font = new Font { name = "Arial" };
        public int fontSize = 14;
        public FontStyle fontStyle;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10, resizeTextMaxSize = 40;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
        };
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Navigation navigation = Navigation.defaultNavigation;
        public Image image => GetComponent<Image>();
        // Only explicit navigation is followed: there is no layout to search.
        public Selectable FindSelectableOnUp() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnUp : null;
        /// <summary>
        /// Like FindSelectableOnUp, this gives null in Automatic mode, the default from
        /// Navigation.defaultNavigation, where Unity would search for the nearest selectable below.
        /// </summary>
        public Selectable FindSelectableOnDown() => navigation.mode == Navigation.Mode.Explicit ? navigation.selectOnDown : null;
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        internal bool Usable => isActiveAndEnabled && interactable;
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// eventData is ignored here, so any click invokes onClick, while Unity's Button reacts
        /// only to the left pointer button; both skip the call when the button is inactive or not
        /// interactable.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (Usable) onClick.Invoke(); }
        public virtual void OnSubmit(BaseEventData eventData) { if (Usable) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        ToggleGroup m_group;
        bool m_isOn;
        public ToggleGroup group
        {
            get => m_group;
            set { m_group = value; if (m_isOn) m_group?.TurnOthersOff(this); }
        }
        public bool isOn
        {
            get => m_isOn;
            set
            {
                if (m_isOn == value) return;
                m_isOn = value;
                if (value) m_group?.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!Usable) return;
            if (!isOn || m_group == null) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        Toggle[] Members => Host.behaviours.OfType<Toggle>().Where(t => t && t.group == this).ToArray();
        internal void TurnOthersOff(Toggle on) { foreach (var t in Members) if (t != on) t.isOn = false; }
        public void SetAllTogglesOff() { foreach (var t in Members) t.isOn = false; }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        /// <summary>
        /// Nothing in this stub invokes onEndEdit, not even on deselect; Unity's InputField fires
        /// it when editing ends, so handlers added here run only if other code calls Invoke.
        /// </summary>
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public Text textComponent;
        string m_text = "";
        public string text
        {
            get => m_text;
            set
            {
                value ??= "";
                if (m_text == value) return;
                m_text = value;
                if (textComponent) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
        public void ActivateInputField() { if (Usable && EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        int m_value;
        /// <summary>
        /// Unlike Unity's Dropdown, which clamps the value to its options and refreshes its label,
        /// this keeps any int, negative or too large, and passes it to onValueChanged; an unchanged
        /// value sends nothing in both.
        /// </summary>
        public int value { get => m_value; set { if (m_value == value) return; m_value = value; onValueChanged.Invoke(value); } }
    }

    public class Scrollbar : Selectable { }
    public class Mask : UIBehaviour { }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content, viewport;
        public float verticalNormalizedPosition;
    }

    public class LayoutElement : UIBehaviour { public float minHeight = -1, minWidth = -1, preferredWidth = -1; }
    public abstract class LayoutGroup : UIBehaviour { }
    public class VerticalLayoutGroup : LayoutGroup { public float spacing; }
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    public class Outline : UIBehaviour { public Color effectColor = new Color(0, 0, 0, 0.5f); }
}
