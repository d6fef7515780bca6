// Stand-in for Unity's rendering, animation and camera types (UnityEngine): plain holders of their
// values; an Animator keeps its state and time in frame time and fires its animation events by
// SendMessage. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
    }

    /// <summary>A blank placeholder: only its name.</summary>
    public class Sprite : Object
    {
        Sprite()
        {
        }

        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class ParticleSystem : Component
    {
        public float startSpeed = 5f;
        public float startLifetime = 5f;
        public float startSize = 1f;
        public Color startColor = Color.white;
        [NonSerialized] bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        // Unity's default play-on-awake: a system plays when its object becomes active.
        void OnEnable()
        {
            playing = true;
        }

        void OnDisable()
        {
            playing = false;
        }
    }

    /// <summary>
    /// Records the state it plays and the time spent in it (advanced by deltaTime * speed), and fires
    /// each animation event of that state once, by SendMessage, when the state time reaches it.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>An animation event: an empty state means defaultState.</summary>
        [Serializable]
        public class Event
        {
            public string state;
            public float time;
            public string functionName;
        }

        public float speed = 1f;
        public string defaultState = "";
        public List<Event> events = new List<Event>();
        [NonSerialized] string state;
        [NonSerialized] float stateTime;
        [NonSerialized] int entry;
        [NonSerialized] bool live, playedBeforeEnable;
        [NonSerialized] List<Event> fired;

        /// <summary>The state last entered (for the host and the tests).</summary>
        public string currentState { get { return state; } }

        /// <summary>The time in the current state, in seconds scaled by speed.</summary>

        public void Play(string stateName)
        {
            Enter(stateName);
            // Played by a component woken before this one in the same activation: keep it on enable.
            playedBeforeEnable = !live && enabled && gameObject.activeInHierarchy;
        }

        void Enter(string stateName)
        {
            state = stateName;
            stateTime = 0f;
            entry++;
            if (fired == null) fired = new List<Event>();
            fired.Clear();
        }

        void OnEnable()
        {
            live = true;
            if (!playedBeforeEnable) Enter(defaultState);
            playedBeforeEnable = false;
        }

        void OnDisable()
        {
            live = false;
        }

        void Update()
        {
            stateTime += Time.deltaTime * speed;
            if (events == null) return;
            int current = entry;
            foreach (Event e in events.ToArray())
            {
                if (e == null || string.IsNullOrEmpty(e.functionName) || fired.Contains(e)) continue;
                string eventState = string.IsNullOrEmpty(e.state) ? defaultState : e.state;
                if (eventState != state || stateTime < e.time) continue;
                fired.Add(e);
                SendMessage(e.functionName);
                if (entry != current || !live) return;
            }
        }
    }

    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float orthographicSize = 320f;

        /// <summary>The first enabled, active Camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        /// <summary>Orthographic, unrotated: screen pixels through the viewport rect to world units.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = rect.x * Screen.width, vy = rect.y * Screen.height;
            float vw = rect.width * Screen.width, vh = rect.height * Screen.height;
            Vector3 eye = transform.position;
            if (vh <= 0f) return eye;
            float scale = 2f * orthographicSize / vh;
            return new Vector3(eye.x + (position.x - (vx + vw / 2f)) * scale, eye.y + (position.y - (vy + vh / 2f)) * scale, eye.z);
        }
    }
}
