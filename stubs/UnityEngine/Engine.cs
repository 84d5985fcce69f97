// Stand-in for the Unity engine (UnityEngine): only the members that the museum's scripts call, and a
// plain player loop (PlayerLoop) that the host drives in place of Unity's. Not the engine: there is
// no rendering, physics or walking here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        // As in Unity, a destroyed object (here: one of a scene that was reset) tests as null.
        static bool Alive(Object o) => !(o is null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!Alive(a) && !Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static Object FindObjectOfType(Type type) =>
            PlayerLoop.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);

        /// <summary>
        /// Does nothing here, while Unity keeps the object alive across a scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            this.AddComponent<Transform>();
            PlayerLoop.Objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform { get; private set; }
        public bool activeSelf => this.active;
        public bool activeInHierarchy => this.active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag; Unity also calls OnEnable or OnDisable on the object's behaviours.
        /// </summary>
        public void SetActive(bool value) => this.active = value;

        public T GetComponent<T>() where T : Component => this.components.OfType<T>().FirstOrDefault();

        /// <summary>Adding a RectTransform replaces the Transform, as on a UI object.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            if (component is Transform transform)
            {
                this.components.Remove(this.transform);
                this.transform = transform;
            }
            this.components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => this.gameObject.transform;
        public T GetComponent<T>() where T : Component => this.gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// Delay is measured in real seconds from a stopwatch, while Unity uses scaled game time.
        /// </summary>
        public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add((PlayerLoop.Now + time, this, methodName));

        public void StartCoroutine(IEnumerator routine)
        {
            PlayerLoop.coroutines.Add(routine);
            PlayerLoop.Step(routine);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Transform parent { get; private set; }
        public void SetParent(Transform parent) => this.parent = parent;
    }

    /// <summary>Anchors are left out: the rect is the box between the two offsets, around the pivot.</summary>
    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(this.offsetMax.x - this.offsetMin.x, this.offsetMax.y - this.offsetMin.y);
    }

    public struct Rect
    {
        public float width, height;
        public Rect(float width, float height) { this.width = width; this.height = height; }
        public Vector2 size => new Vector2(this.width, this.height);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        internal static bool mouseDown;
        internal static KeyCode keyDown;
        public static Vector3 mousePosition => new Vector3(0, 0, 0);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetKeyDown(KeyCode key) => key == keyDown;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectOfType(typeof(Camera)) as Camera;
        /// <summary>
        /// Ignores the position and returns an empty ray, while Unity computes one from the camera.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray();
    }

    public struct Ray { }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
    }

    /// <summary>The ray always hits the object that the host put under the crosshair, if any.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit { transform = PlayerLoop.Target ? PlayerLoop.Target.transform : null };
            // Ignores the ray and maxDistance, unlike Unity.
            return PlayerLoop.Target;
        }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Application
    {
        /// <summary>
        /// Only sets a flag for the host, while Unity ends the player.
        /// </summary>
        public static void Quit() => PlayerLoop.QuitRequested = true;
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => this.fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    /// <summary>Posts the form for real; a coroutine that yields it waits until the request has ended.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task request;

        public WWW(string url, WWWForm form) { this.request = this.Post(url, form); }

        public bool isDone => this.request.IsCompleted;
        public string error { get; private set; }
        public string text { get; private set; } = string.Empty;

        async Task Post(string url, WWWForm form)
        {
            try
            {
                using (HttpResponseMessage answer = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
                {
                    this.text = await answer.Content.ReadAsStringAsync();
                    if (!answer.IsSuccessStatusCode) this.error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                this.error = e.Message;
            }
        }
    }

    /// <summary>
    /// The host's side: the scene's objects, the input of the next frame, and what the scripts asked
    /// the engine to do. Each frame calls Awake and then Start once on the behaviours of active
    /// objects, Update on the enabled ones, the Invoke'd methods that are due, and the coroutines
    /// that are not waiting on a request. Exceptions are logged and the loop goes on, as in Unity.
    /// </summary>
    public static class PlayerLoop
    {
        public static readonly List<GameObject> Objects = new List<GameObject>();
        /// <summary>The object under the crosshair.</summary>
        public static GameObject Target;
        public static string RequestedScene { get; internal set; }
        public static bool QuitRequested { get; internal set; }

        static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static double Now => clock.Elapsed.TotalSeconds;
        internal static readonly List<(double time, MonoBehaviour behaviour, string method)> invokes = new List<(double, MonoBehaviour, string)>();
        internal static readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        /// <summary>Unloads the scene: its objects test as null from now on.</summary>
        public static void Reset()
        {
            foreach (GameObject g in Objects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            Objects.Clear();
            invokes.Clear();
            coroutines.Clear();
            Target = null;
            RequestedScene = null;
            QuitRequested = false;
        }

        public static void Click(GameObject target)
        {
            Target = target;
            Input.mouseDown = true;
            Frame();
            Input.mouseDown = false;
        }

        public static void Press(KeyCode key)
        {
            Input.keyDown = key;
            Frame();
            Input.keyDown = KeyCode.None;
        }

        /// <summary>Plays frames for the given seconds of real time.</summary>
        public static void Run(double seconds)
        {
            double end = Now + seconds;
            while (Now < end)
            {
                Frame();
                Thread.Sleep(10);
            }
        }

        public static void Frame()
        {
            List<MonoBehaviour> behaviours = Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started && b.enabled).ToList())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList())
            {
                Call(b, "Update");
            }
            foreach (var due in invokes.Where(i => i.time <= Now).ToList())
            {
                invokes.Remove(due);
                Call(due.behaviour, due.method);
            }
            foreach (IEnumerator routine in coroutines.ToList())
            {
                if (!(routine.Current is WWW www) || www.isDone) Step(routine);
            }
        }

        static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                info?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        internal static void Step(IEnumerator routine)
        {
            bool more = false;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            if (!more) coroutines.Remove(routine);
        }

        static void LogException(Exception e) => Debug.LogError(e.GetType().Name + ": " + e.Message);
    }
}
