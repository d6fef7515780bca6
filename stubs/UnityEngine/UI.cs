// Stand-in for Unity's uGUI types (UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems):
// plain holders of their values. UnityEvent is a real event with persistent calls by method name,
// and the EventSystem takes the clicks and presses queued by the host or a test. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A call wired in the scene: a zero-argument method, by name, on a component.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
    }

    [Serializable]
    public class UnityEvent
    {
        public List<PersistentCall> calls = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> listeners;

        List<UnityAction> Listeners
        {
            get
            {
                if (listeners == null) listeners = new List<UnityAction>();
                return listeners;
            }
        }

        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        /// <summary>Calls the persistent calls, then the runtime listeners.</summary>
        public void Invoke()
        {
            if (calls != null)
            {
                foreach (PersistentCall call in calls.ToArray())
                {
                    if (call == null || call.target == null || string.IsNullOrEmpty(call.method)) continue;
                    MethodInfo m = FindMethod(call.target.GetType(), call.method);
                    if (m == null)
                    {
                        Engine.LogError("UnityEvent: no method " + call.method + "() on " + call.target);
                        continue;
                    }
                    try
                    {
                        m.Invoke(call.target, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
            foreach (UnityAction action in Listeners.ToArray()) action();
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public struct ColorBlock
    {
        public Color normalColor;
        public Color pressedColor;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        // Unity's default block.
        public ColorBlock colors = new ColorBlock
        {
            normalColor = Color.white,
            pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f),
        };
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : Behaviour
    {
        public Vector2 velocity;
    }

    public class GraphicRaycaster : Behaviour
    {
        /// <summary>
        /// Fixed at int.MinValue here, unlike Unity's GraphicRaycaster, which returns the canvas's
        /// sorting order when the canvas renders as a screen-space overlay.
        /// </summary>
        public virtual int sortOrderPriority { get { return int.MinValue; } }
    }
}

namespace UnityEngine.EventSystems
{
    using UnityEngine.Events;
    using UnityEngine.UI;

    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit,
        PointerDown,
        PointerUp,
        PointerClick,
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            /// <summary>
            /// The callback takes no event data here, while in Unity it is an
            /// EventTrigger.TriggerEvent that passes BaseEventData to each listener.
            /// </summary>
            public UnityEvent callback = new UnityEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }

    /// <summary>
    /// Handles the pointer events queued by Click, Press and Release in its own Update, only while
    /// it is enabled and active; what was last clicked or pressed is currentSelectedGameObject.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        struct Pending
        {
            public EventTriggerType type;
            public GameObject target;
        }

        [NonSerialized] List<Pending> queue;
        [NonSerialized] GameObject selected;

        /// <summary>The EventSystem enabled last.</summary>
        public static EventSystem current { get; set; }

        /// <summary>What became of the last event: "click NAME: taken", or "...: dropped, REASON" (for the host).</summary>
        public static string lastResult;

        public GameObject currentSelectedGameObject { get { return selected; } }

        List<Pending> Queue
        {
            get
            {
                if (queue == null) queue = new List<Pending>();
                return queue;
            }
        }

        /// <summary>Queues a click on target's Button; false (dropped) when no EventSystem is enabled.</summary>
        public static bool Click(GameObject target)
        {
            return Post(EventTriggerType.PointerClick, target);
        }

        /// <summary>Queues a pointer down on target's EventTriggers; false when no EventSystem is enabled.</summary>
        public static bool Press(GameObject target)
        {
            return Post(EventTriggerType.PointerDown, target);
        }

        /// <summary>Queues a pointer up on target's EventTriggers; false when no EventSystem is enabled.</summary>
        public static bool Release(GameObject target)
        {
            return Post(EventTriggerType.PointerUp, target);
        }

        static bool Post(EventTriggerType type, GameObject target)
        {
            EventSystem es = current;
            if (es == null || !es.enabled || !es.gameObject.activeInHierarchy)
            {
                lastResult = Describe(type, target) + ": dropped, no enabled EventSystem";
                return false;
            }
            es.Queue.Add(new Pending { type = type, target = target });
            lastResult = Describe(type, target) + ": queued";
            return true;
        }

        static string Describe(EventTriggerType type, GameObject target)
        {
            string kind = type == EventTriggerType.PointerClick ? "click" : type == EventTriggerType.PointerDown ? "press" : "release";
            return kind + " " + (target == null ? "null" : target.name);
        }

        void OnEnable()
        {
            // Each enable takes over current, unlike Unity, where the first enabled system stays
            // current until it is disabled.
            current = this;
        }

        void OnDisable()
        {
            // Disabling the current system leaves current null even when another EventSystem is
            // still enabled, so Click, Press and Release are dropped until one is enabled again.
            // Unity keeps a list of enabled systems whose first entry is current, and falls back
            // to the next one.
            if (current == this) current = null;
            Queue.Clear();
        }

        void Update()
        {
            List<Pending> now = new List<Pending>(Queue);
            Queue.Clear();
            foreach (Pending p in now)
            {
                if (!enabled || !gameObject.activeInHierarchy) return;
                try
                {
                    lastResult = Describe(p.type, p.target) + ": " + Handle(p);
                }
                catch (Exception e)
                {
                    Engine.LogError(Describe(p.type, p.target) + ": " + e);
                }
            }
        }

        string Handle(Pending p)
        {
            GameObject go = p.target;
            if (go == null || !go.activeInHierarchy) return "dropped, not active";
            if (p.type == EventTriggerType.PointerClick)
            {
                Button button = go.GetComponent<Button>();
                if (button == null || !button.enabled) return "dropped, no enabled Button";
                if (!button.interactable) return "dropped, not interactable";
                selected = go;
                lastResult = Describe(p.type, go) + ": taken";
                button.onClick.Invoke();
                return "taken";
            }
            selected = go;
            int fired = 0;
            foreach (EventTrigger trigger in go.GetComponents<EventTrigger>())
            {
                if (!trigger.enabled || trigger.triggers == null) continue;
                foreach (EventTrigger.Entry entry in trigger.triggers.ToArray())
                {
                    if (entry == null || entry.eventID != p.type || entry.callback == null) continue;
                    fired++;
                    entry.callback.Invoke();
                }
            }
            return fired > 0 ? "taken" : "selected, no " + p.type + " trigger";
        }
    }
}
