// Stand-in for the 3D engine (not the engine itself): user-interface components, events, the
// event system and the on-screen keyboard. Nothing is drawn; the components hold what is set.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectOffset
    {
        internal readonly int left, right, top, bottom;

        public RectOffset(int left, int right, int top, int bottom) { (this.left, this.right, this.top, this.bottom) = (left, right, top, bottom); }
    }

    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        /// <summary>Whether the keyboard shows; nothing is drawn.</summary>
        public bool active = true;

        public TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline,
            bool secure, bool alert, string textPlaceholder, int characterLimit) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>Calls the listeners added so far, in order (the host calls this for a click).</summary>
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) { foreach (var call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        internal BaseEventData() { }
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public class EventSystem
    {
        EventSystem() { }

        public static EventSystem current { get; } = new EventSystem();

        /// <summary>True while the host says the pointer is on the interface (EngineHost.PointerOverUI).</summary>
        public bool IsPointerOverGameObject() => EngineHost.PointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => EngineHost.PointerOverUI;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        public bool isOn = true;
    }

    public class InputField : Behaviour
    {
        public string text = "";
        /// <summary>Invoked by the host with the text when editing ends (submit or focus lost).</summary>
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        internal bool focused;

        /// <summary>Selects the field: calls OnSelect of each ISelectHandler on its object.</summary>
        public void Select()
        {
            var data = new BaseEventData();
            foreach (var c in gameObject.components.ToArray()) if (c is ISelectHandler handler) handler.OnSelect(data);
        }

        public void ActivateInputField() => focused = true;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Keeps the namespace, which the scripts only name in using lines.</summary>
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Playables
{
    /// <summary>Keeps the namespace, which the scripts only name in using lines.</summary>
    internal static class NamespaceMarker { }
}
