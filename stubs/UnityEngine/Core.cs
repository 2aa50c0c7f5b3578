// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, messages and coroutines, and the frame loop that the host (app/) drives.
// Only what the app's scripts use; one frame is 0.02 s of simulated time (shared/DESIGN.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Emulates Unity's object model on a simulated frame loop. The static Engine keeps the root
    /// objects, pending destroys, timed actions and coroutines. Frame runs Start, FixedUpdate,
    /// Update, timed actions, coroutines and OnGUI for active scripts, then applies deferred
    /// destroys and any requested level load. Messages and coroutine methods are found by
    /// reflection. A level is built inside LoadLevel, so every Awake runs after the level's builder
    /// and before any Start.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// Nothing reads this attribute here, so marked scripts run only in the simulated frames. In
    /// Unity they also receive Update and other calls in the editor outside play mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    public class Object
    {
        internal bool destroyed;
        public string name { get; set; } = string.Empty;

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t <= 0f) Engine.pendingDestroy.Add(obj);
            else Engine.Schedule(Time.time + t, () => Engine.pendingDestroy.Add(obj));
        }

        internal virtual void DestroyNow() { destroyed = true; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelf_ = true;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a script assigns a tag
        /// that is not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            var t = new Transform();
            Attach(t);
            Engine.roots.Add(this);
            foreach (Type type in types) AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelf_; } }
        public bool activeInHierarchy
        {
            get { return activeSelf_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            bool was = activeInHierarchy;
            activeSelf_ = value;
            Engine.ActivationChanged(this, was);
        }

        public void SetActiveRecursively(bool state)
        {
            bool was = activeInHierarchy;
            SetActiveTree(this, state);
            Engine.ActivationChanged(this, was);
        }

        private static void SetActiveTree(GameObject go, bool state)
        {
            go.activeSelf_ = state;
            foreach (Transform child in go.transform.children) SetActiveTree(child.gameObject, state);
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className) { return AddComponent(Engine.TypeByName(className)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string className)
        {
            Type type = Engine.TypeByName(className, false);
            return type == null ? null : GetComponent(type);
        }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject go in child.gameObject.Tree(includeInactive)) yield return go;
        }

        public Component GetComponentInChildren(Type type)
        {
            return Tree(false).Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Tree(includeInactive).SelectMany(go => go.GetComponents(type)).ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public static GameObject Find(string name)
        {
            string[] steps = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (steps.Length == 0) return null;
            foreach (GameObject root in Engine.roots.ToArray())
            {
                if (name.StartsWith("/") || steps.Length > 1)
                {
                    if (root.name != steps[0] || !root.activeInHierarchy) continue;
                    Transform t = root.transform.Find(string.Join("/", steps.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                else
                {
                    GameObject go = root.Tree(false).FirstOrDefault(g => g.name == name);
                    if (go != null) return go;
                }
            }
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!this || !activeInHierarchy) return;
            if (!Engine.Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!this || !activeInHierarchy) return;
            bool received = false;
            foreach (GameObject go in Tree(false).ToArray())
                if (go && go.activeInHierarchy) received |= Engine.Deliver(go, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// Destroying only marks the objects and stops their coroutines. No OnDisable or OnDestroy
        /// is sent to their scripts, unlike Unity, which calls both when a script's object is
        /// destroyed.
        /// </summary>
        internal override void DestroyNow()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components) { c.destroyed = true; Engine.StopCoroutinesOf(c); }
            transform.parent = null;
            Engine.roots.Remove(this);
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Animation animation { get { return gameObject.animation; } }
        public AudioSource audio { get { return gameObject.audio; } }
        public Camera camera { get { return gameObject.camera; } }
        public Collider collider { get { return gameObject.collider; } }
        public GUITexture guiTexture { get { return gameObject.guiTexture; } }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(string className) { return gameObject.GetComponent(className); }
        public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }

        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
        public void BroadcastMessage(string methodName) { gameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { gameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, parameter, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, options); }

        /// <summary>
        /// As with a whole object, removing a single component here sends it no OnDisable or
        /// OnDestroy, unlike Unity.
        /// </summary>
        internal override void DestroyNow()
        {
            destroyed = true;
            Engine.StopCoroutinesOf(this);
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled only stores the flag. The frame loop never sends OnEnable or OnDisable,
        /// unlike Unity, which calls them when a script becomes enabled or disabled.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal object waitingFor;
        internal float resumeAt;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.routine = routine; this.methodName = methodName;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.owner == this && c.routine == routine); }
        public void StopAllCoroutines() { Engine.StopCoroutinesOf(this); }
        public void Invoke(string methodName, float time)
        {
            // When no method of that name exists, FindMethod gives null and Call returns without a
            // word. Unity instead logs an error for an Invoke it can't call.
            Engine.Schedule(Time.time + time, () => { if (this) Engine.Call(this, Engine.FindMethod(GetType(), methodName, null), null); });
        }
        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>The stand-in's host side: levels, frames, input and output that app/ and the tests drive.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<float, Action>> scheduled = new List<KeyValuePair<float, Action>>();
        private static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
        private static readonly List<MonoBehaviour> awaiting = new List<MonoBehaviour>();
        private static int pendingLevel = -1;
        private static bool building;

        /// <summary>Base URL (scheme, host and port) that every http(s) request goes to; null sends requests as written.</summary>
        public static string ServerUrl = Environment.GetEnvironmentVariable("YOGA_SERVER_URL");
        /// <summary>Folder of PlayerPrefs and Application.persistentDataPath.</summary>
        public static string DataPath = Environment.GetEnvironmentVariable("YOGA_DATA_DIR")
            ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".backpain_yoga");
        /// <summary>The URL of the web page that hosts the player (Application.srcValue).</summary>
        public static string PageUrl = Environment.GetEnvironmentVariable("YOGA_PAGE_URL") ?? string.Empty;

        /// <summary>Every line the engine prints: Debug.Log, logged exceptions, opened URLs and external calls.</summary>
        public static event Action<string> Output = Console.WriteLine;
        public static bool QuitRequested;
        public static int loadedLevel { get; private set; } = -1;

        internal static void Print(string line) { Output?.Invoke(line); }

        public static void RegisterLevel(int index, Action build) { levels[index] = build; }

        /// <summary>Builds a level now: destroys the current one, runs its builder, then every Awake before any Start.</summary>
        public static void LoadLevel(int index)
        {
            foreach (GameObject root in roots.ToArray()) root.DestroyNow();
            coroutines.Clear();
            scheduled.Clear();
            awaiting.Clear();
            iTweenHost.Reset();
            loadedLevel = index;
            building = true;
            try { levels[index](); }
            finally { building = false; }
            foreach (MonoBehaviour mb in awaiting.ToArray()) AwakeIfActive(mb);
        }

        internal static void RequestLevel(int index) { pendingLevel = index; }

        /// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, OnGUI, then deferred Destroy and LoadLevel.</summary>
        public static void Frame()
        {
            foreach (MonoBehaviour mb in Live()) if (!mb.started && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy) { mb.started = true; Call(mb, "Start"); }
            // FixedUpdate runs exactly once per frame here. Unity runs it on its own fixed
            // timestep, which can mean zero or several calls within one rendered frame.
            foreach (MonoBehaviour mb in Live()) if (mb.started && mb.enabled) Call(mb, "FixedUpdate");
            foreach (MonoBehaviour mb in Live()) if (mb.started && mb.enabled) Call(mb, "Update");
            iTweenHost.Step();
            foreach (var s in scheduled.Where(s => s.Key <= Time.time + 1e-4f).ToArray()) { scheduled.Remove(s); s.Value(); }
            foreach (Coroutine c in coroutines.ToArray()) if (!c.done && Ready(c)) Step(c);
            // OnGUI gets one call per frame here. Unity calls it once per GUI event, which means
            // at least a layout pass and a repaint pass every frame, plus extra calls for input
            // events.
            foreach (MonoBehaviour mb in Live()) if (mb.started && mb.enabled) Call(mb, "OnGUI");
            GUI.EndPass();
            Input.EndFrame();
            Time.Advance();
            foreach (Object o in pendingDestroy.ToArray()) if (o) o.DestroyNow();
            pendingDestroy.Clear();
            if (pendingLevel >= 0) { int l = pendingLevel; pendingLevel = -1; LoadLevel(l); }
        }

        /// <summary>Runs frames for that much simulated time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.deltaTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Every object of the loaded level, active or not.</summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            return roots.ToArray().SelectMany(r => r.Tree(true));
        }

        private static IEnumerable<MonoBehaviour> Live()
        {
            return roots.ToArray().SelectMany(r => r.Tree(false)).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
        }

        internal static void Schedule(float at, Action action) { scheduled.Add(new KeyValuePair<float, Action>(at, action)); }

        internal static Type TypeByName(string name, bool required = true)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name, false) ?? a.GetType("UnityEngine." + name, false);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            }
            if (required) throw new ArgumentException("Can't add component because class '" + name + "' doesn't exist!");
            return null;
        }

        internal static void ComponentAdded(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            if (building) awaiting.Add(mb);
            else AwakeIfActive(mb);
        }

        private static void AwakeIfActive(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            mb.awoken = true;
            awaiting.Remove(mb);
            Call(mb, "Awake");
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (wasActive == now) return;
            foreach (GameObject g in go.Tree(true).ToArray())
            {
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (now && g.activeInHierarchy) { if (!building) AwakeIfActive(mb); }
                    else if (!now) StopCoroutinesOf(mb);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            MethodInfo fallback = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                    if (ps.Length == 0 && fallback == null) fallback = m;
                    if (ps.Length == 1 && fallback == null) fallback = m;
                }
                if (fallback != null) return fallback;
            }
            return null;
        }

        /// <summary>Sends a message to every script on the object; true when one had the method.</summary>
        internal static bool Deliver(GameObject go, string methodName, object value)
        {
            bool found = false;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), methodName, value);
                if (m == null) continue;
                found = true;
                Call(mb, m, value);
            }
            return found;
        }

        private static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, null);
            if (m != null && m.GetParameters().Length == 0) Call(mb, m, null);
        }

        internal static void Call(MonoBehaviour mb, MethodInfo m, object value)
        {
            if (m == null || mb.destroyed) return;
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { value };
                if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value))
                    throw new ArgumentException("Failed to call function " + m.Name + " of class " + mb.GetType().Name + ": the parameter does not fit");
                object result = m.Invoke(mb, args);
                if (result is IEnumerator routine) StartCoroutine(mb, routine, m.Name);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e) { Print(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine(owner, routine, methodName);
            if (routine == null) { c.done = true; return c; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Step(c);
            return c;
        }

        private static bool Ready(Coroutine c)
        {
            if (c.waitingFor is Coroutine inner) return inner.done;
            if (c.waitingFor is WWW www) return www.isDone;
            return Time.time + 1e-4f >= c.resumeAt;
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try { more = c.owner && c.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more) { c.done = true; coroutines.Remove(c); return; }
            object y = c.routine.Current;
            c.waitingFor = y;
            c.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : Time.time + Time.deltaTime;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines.Where(c => which(c)).ToArray()) { c.done = true; coroutines.Remove(c); }
        }
        internal static void StopCoroutinesOf(Component owner) { StopCoroutines(c => c.owner == owner); }
    }
}
