// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and pointer interfaces
// (UnityEngine.EventSystems): the components' state, no drawing.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        // calls set in the scene: a target object and the name of its method
        private List<(Object target, string method)> persistentCalls = new List<(Object, string)>();

        public int GetPersistentEventCount() => persistentCalls.Count;
        public Object GetPersistentTarget(int index) => persistentCalls[index].target;
        public string GetPersistentMethodName(int index) => persistentCalls[index].method;

        /// <summary>What the editor does when a method is picked for the event in the scene.</summary>
        public void AddPersistentListener(Object target, string methodName) => persistentCalls.Add((target, methodName));

        internal UnityEventBase CloneRemapped(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var (target, method) in persistentCalls) copy.persistentCalls.Add((remap(target), method));
            return copy;
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (var (target, method) in persistentCalls)
            {
                if (target == null) continue;
                foreach (var m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (m.Name != method) continue;
                    int count = m.GetParameters().Length;
                    if (count == 0) { Player.Call(target, m, null); break; }
                    if (count == args.Length) { Player.Call(target, m, args); break; }
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void Invoke() => InvokePersistent(new object[0]);
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => InvokePersistent(new object[] { arg0 });
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// The position is taken from Input.mousePosition when the event is built; Unity's
        /// constructor leaves it unset for the event system to fill.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { position = Input.mousePosition; }
        public Vector2 position;
    }

    public interface IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
        public bool fillClockwise = true;

        public void SetNativeSize()
        {
            if (sprite != null) ((RectTransform)transform).sizeDelta = sprite.rect.size;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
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
        [SerializeField] private bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // Turning a grouped toggle off always succeeds here. In Unity, a group that does not
            // allow switching off keeps its last toggle on. The other toggles in the group are
            // found only among active scene objects, and each one notifies as this one does.
            if (value && group != null)
            {
                foreach (var other in Player.FindActive(typeof(Toggle)))
                {
                    var toggle = (Toggle)other;
                    if (toggle != this && toggle.group == group) toggle.Set(false, notify);
                }
            }
            if (notify) onValueChanged.Invoke(value);
        }
    }

    public class ToggleGroup : Behaviour
    {
    }

    public class ScrollRect : Behaviour
    {
        public float horizontalNormalizedPosition;
        public float verticalNormalizedPosition = 1;
    }
}
