// Stand-in for the game engine's UI components (UnityEngine.UI) and events
// (UnityEngine.Events): the state the code sets and reads; drawing is the renderer's.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // the inspector's listeners: a method of an object, with the argument set there (or the
        // event's value); they are serialized, so a copy calls the copy's objects
        readonly List<(Object target, string method, object argument)> persistent = new List<(Object, string, object)>();
        public void AddPersistentListener(Object target, string method, object argument = null) { persistent.Add((target, method, argument)); }
        protected void InvokePersistent(object[] value)
        {
            foreach (var (target, method, argument) in persistent.ToList())
            {
                var m = Engine.Method(target.GetType(), method, argument != null ? 1 : -1);
                try { m.Invoke(target, argument != null ? new[] { argument } : m.GetParameters().Length == 0 ? new object[0] : value); }
                catch (System.Reflection.TargetInvocationException ex) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
            }
        }
        internal UnityEventBase CloneFor(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var (target, method, argument) in persistent)
                copy.persistent.Add(((Object)(map.TryGetValue(target, out object t) ? t : target), method, argument != null && map.TryGetValue(argument, out object a) ? a : argument));
            return copy;
        }
    }

    // listeners added in code stay with their object, as in the engine (they are not serialized)
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) { listeners.Add(a); }
        public void Invoke() { InvokePersistent(new object[0]); foreach (UnityAction a in listeners.ToList()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
        public void Invoke(T0 arg) { InvokePersistent(new object[] { arg }); foreach (UnityAction<T0> a in listeners.ToList()) a(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() { return isActiveAndEnabled; }
    }

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// The setter ignores its value and the getter reads the object's Image component. In Unity
        /// both go through the selectable's targetGraphic.
        /// </summary>
        public Image image { get { return GetComponent<Image>(); } set { } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool on;
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (on && group != null) group.TurnOffOthers(this);
                onValueChanged.Invoke(on);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        /// <summary>
        /// The body is empty; Unity adds the toggle to the group's list. Here TurnOffOthers instead
        /// finds members by their group field.
        /// </summary>
        public void RegisterToggle(Toggle toggle) { }
        internal void TurnOffOthers(Toggle on)
        {
            foreach (Toggle t in transform.root.gameObject.GetComponentsInChildren<Toggle>(true))
                if (t.group == this && t != on) t.isOn = false;
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string value = "";
        public string text
        {
            get { return value; }
            set
            {
                string v = value ?? "";
                if (this.value == v) return;
                this.value = v;
                onValueChanged.Invoke(v);
            }
        }
        /// <summary>
        /// Both methods do nothing here, while in Unity they give the field focus and selection.
        /// </summary>
        public void ActivateInputField() { }
        public void Select() { }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup { }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight = -1, minWidth = -1, preferredHeight = -1, preferredWidth = -1;
    }
}
