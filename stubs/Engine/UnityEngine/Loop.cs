// Stand-in for the Unity engine's API: the frame loop, life cycle, coroutines, cloning, Time and Input (written for this project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Not Unity API: drives frames for the player and the tests.</summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        static readonly List<Task> tasks = new List<Task>();

        public static bool QuitRequested;
        /// <summary>Messages of every Debug.LogError / LogException since the last Reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        internal static void Register(GameObject g) => objects.Add(g);
        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed);
        /// <summary>The live scene objects in creation order.</summary>
        public static List<GameObject> Objects => Live().ToList();

        /// <summary>Clicks the first active, clickable Button or Toggle with that object name (see EventSystem.Click).</summary>
        public static bool Click(string name)
        {
            var s = Live().Where(g => g.activeInHierarchy && g.name == name).Select(g => g.GetComponent<UI.Selectable>()).FirstOrDefault(EventSystems.EventSystem.CanClick);
            return s != null && EventSystems.EventSystem.Click(s.gameObject);
        }

        /// <summary>Background work (e.g. an HTTP request) that the next frame waits for (up to 30 s) before running coroutines.</summary>
        public static void Track(Task task) { lock (tasks) tasks.Add(task); }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Ceiling(seconds / Time.step - 1e-6); i < n; i++) Step();
        }

        public static void Step()
        {
            Task[] pending;
            lock (tasks) { pending = tasks.ToArray(); tasks.Clear(); }
            try { Task.WaitAll(pending, TimeSpan.FromSeconds(30)); } catch (AggregateException) { }
            Time.Advance();
            bool tap = Input.BeginFrame();
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (b.destroyed || b.started || !b.enabledState) continue;
                b.started = true;
                if (Lifecycle.Call(b, "Start") is IEnumerator e && b.go.activeInHierarchy) b.StartCoroutine(e);
            }
            var hit = tap && Camera.main ? Physics2D.MouseHit(Camera.main.ScreenToWorldPoint(Input.mousePosition)) : null;
            if (hit)
                foreach (var b in hit.GetComponents<MonoBehaviour>()) if (b.enabledState) Lifecycle.Call(b, "OnMouseDown");
            for (int i = 0, n = behaviours.Count; i < n; i++)
            {
                var b = behaviours[i];
                if (!b.destroyed && b.started && b.enabledState) Lifecycle.Call(b, "Update");
            }
            Scheduler.Run();
            Scheduler.EndOfFrame();
            foreach (var d in doomed.Where(d => d.Value <= Time.timeD + 1e-6).ToList())
            {
                doomed.Remove(d);
                Lifecycle.Kill(d.Key);
            }
            Input.EndFrame();
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            PlayerPrefs.Flush();
        }

        internal static void QueueDestroy(Object o, float t) => doomed.Add(new KeyValuePair<Object, double>(o, Time.timeD + t));

        internal static void SendToAll(string message)
        {
            foreach (var b in behaviours.ToList()) if (!b.destroyed && b.awoken && b.gameObject.activeInHierarchy) Lifecycle.Call(b, message);
        }

        /// <summary>Drops every object and clears engine state so a test starts fresh.</summary>
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); doomed.Clear(); Errors.Clear();
            lock (tasks) tasks.Clear();
            Scheduler.all.Clear(); Scheduler.endOfFrame.Clear();
            QuitRequested = false;
            Time.Reset(); Input.Reset(); Screen.Reset(); Resources.cache.Clear(); PlayerPrefs.Reset();
            EventSystems.EventSystem.active = null;
        }
    }

    static class Lifecycle
    {
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> hooks = new Dictionary<Tuple<Type, string>, MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            var key = Tuple.Create(type, name);
            if (hooks.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return hooks[key] = m;
        }

        internal static object Call(Component c, string name)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        internal static void Sync(Component c)
        {
            var g = c.go;
            if (c.destroyed || g.template) return;
            if (!(c is MonoBehaviour mb))
            {
                if (g.activeInHierarchy && !c.enabledState) c.Activated();
                c.enabledState = g.activeInHierarchy;
                return;
            }
            if (g.activeInHierarchy && !c.awoken) { c.awoken = true; Call(c, "Awake"); }
            bool want = g.activeInHierarchy && mb.enabled && !c.destroyed;
            if (want != c.enabledState) { c.enabledState = want; Call(c, want ? "OnEnable" : "OnDisable"); }
            if (!g.activeInHierarchy) mb.StopAllCoroutines();
        }

        internal static void SyncTree(GameObject g)
        {
            foreach (var c in g.comps.ToList()) Sync(c);
            foreach (var ch in g.transform.children.ToList()) SyncTree(ch.go);
        }

        internal static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var ch in g.transform.children.ToList()) Kill(ch.go);
                foreach (var c in g.comps.AsEnumerable().Reverse().ToList()) KillComponent(c);
                g.destroyed = true;
                g.transform.parentT?.children.Remove(g.transform);
            }
            else if (o is Component c)
            {
                // A request to destroy a Transform is ignored here without any message, whereas
                // Unity logs an error and keeps the component.
                if (c is Transform) return;
                KillComponent(c);
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void KillComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (c.enabledState) { c.enabledState = false; Call(c, "OnDisable"); }
                mb.StopAllCoroutines();
                if (c.awoken) Call(c, "OnDestroy");
            }
            c.destroyed = true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    /// <summary>
    /// No branch of the stub's scheduler handles this type, so a coroutine that yields it resumes
    /// in the next frame's coroutine pass; Unity resumes it after the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; }
        public virtual float progress { get; protected set; }
    }

    static class Scheduler
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        internal static readonly List<Coroutine> endOfFrame = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator e)
        {
            var c = new Coroutine { owner = owner, root = e };
            c.stack.Push(e);
            owner.routines.Add(c);
            all.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c.done = true;
            c.owner.routines.Remove(c);
        }

        static void Advance(Coroutine c)
        {
            c.wait = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    Stop(c);
                    foreach (var w in c.waiters.ToList()) if (!w.done && w.wait == c) Advance(w);
                    return;
                }
                var y = top.Current;
                c.frame = Time.frameCount;
                if (y is Coroutine other) { if (other.done) continue; other.waiters.Add(c); }
                else if (y is WaitForSeconds ws) c.until = Time.timeD + ws.seconds;
                else if (y is WaitForEndOfFrame) endOfFrame.Add(c);
                else if (!(y is CustomYieldInstruction) && y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.done || Time.frameCount <= c.frame) return false;
            switch (c.wait)
            {
                case Coroutine _: case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return Time.timeD + 1e-6 >= c.until;
                case CustomYieldInstruction ci: return !ci.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void Run()
        {
            for (int i = 0; i < all.Count; i++) if (Ready(all[i])) Advance(all[i]);
            all.RemoveAll(c => c.done);
        }

        internal static void EndOfFrame()
        {
            var list = endOfFrame.ToList();
            endOfFrame.Clear();
            foreach (var c in list) if (!c.done) Advance(c);
        }
    }

    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldStays, Tuple<Vector3, Quaternion> at)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.go;
            if (src == null) { var copy = original.ShallowCopy(); copy.name = original.name + "(Clone)"; return copy; }
            var map = new Dictionary<Object, Object>();
            var root = Build(src, map);
            foreach (var kv in map) if (kv.Key is Component sc) CopyFields(sc, kv.Value, map);
            root.name = src.name + "(Clone)";
            var rt = root.transform;
            if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
            if (at != null) { rt.position = at.Item1; rt.rotation = at.Item2; }
            else if (parent != null && worldStays) { rt.position = src.transform.position; rt.rotation = src.transform.rotation; }
            foreach (var g in map.Values.OfType<GameObject>()) g.building = false;
            Lifecycle.SyncTree(root);
            return map[original];
        }

        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, false) { building = true, self = src.self, tag = src.tag, layer = src.layer };
            map[src] = g;
            foreach (var c in src.comps) if (!c.destroyed) map[c] = c is Transform ? g.transform : g.Attach(c.GetType(), false);
            foreach (var ch in src.transform.children)
            {
                var cg = Build(ch.go, map);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Storable(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        internal static bool Storable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray ? Storable(t.GetElementType())
                : t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) && Storable(t.GetGenericArguments()[0])
                : !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false));

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
                case IList l:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(Copy(e, map));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            var d = Activator.CreateInstance(t, true);
            CopyFields(v, d, map);
            return d;
        }
    }

    public static class Time
    {
        /// <summary>
        /// In this stub every frame advances game time by exactly 1/30 s, and there is no time
        /// scale. So deltaTime and unscaledDeltaTime stay constant, while in Unity they follow the
        /// real length of each frame.
        /// </summary>
        internal const float step = 1f / 30f;
        internal static double timeD;
        static int frames;
        public static float deltaTime => step;
        public static float unscaledDeltaTime => step;
        public static float time => (float)timeD;
        public static int frameCount => frames;
        internal static void Advance() { frames++; timeD += step; }
        internal static void Reset() { frames = 0; timeD = 0; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Mouse and keys; a tap is a mouse click and a one-finger touch that begins in that frame, as on Android.</summary>
    public static class Input
    {
        static bool tapPending, pressPending, down;
        static Vector2 tapPos;
        static Vector3 pos;
        static HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        internal static bool overUI, pendingOverUI;

        /// <summary>Mouse button 0 is down in the next frame at screenPos; OnMouseDown goes to the collider under it.</summary>
        public static void SimulateTap(Vector2 screenPos) { tapPending = true; tapPos = screenPos; }
        /// <summary>The key reads as up and any key in the next frame.</summary>
        public static void SimulateKeyDown(KeyCode key) => keysPending.Add(key);
        internal static void SimulateUIPress() { pressPending = true; pendingOverUI = true; }

        internal static bool BeginFrame()
        {
            bool tap = tapPending;
            if (tap) pos = tapPos;
            down = tap || pressPending;
            overUI = pendingOverUI && !tap;
            tapPending = pressPending = pendingOverUI = false;
            var k = keys; keys = keysPending; keysPending = k; keysPending.Clear();
            return tap;
        }
        internal static void EndFrame() { down = overUI = false; keys.Clear(); }
        internal static void Reset() { EndFrame(); tapPending = pressPending = pendingOverUI = false; keysPending.Clear(); pos = Vector3.zero; }

        public static Vector3 mousePosition => pos;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        /// <summary>
        /// This matches GetMouseButtonDown here, so the button reads as held only in the frame it
        /// goes down. In Unity, GetMouseButton stays true until the button is released.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && down;
        public static bool anyKeyDown => down || keys.Count > 0;
        public static bool GetKeyUp(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// This is fixed to true in this stub, while Unity reports whether the device has touch
        /// input.
        /// </summary>
        public static bool touchSupported => true;
        /// <summary>
        /// The mouse press doubles as one touch here. In Unity, on a device without touch, a mouse
        /// click gives a touch count of 0.
        /// </summary>
        public static int touchCount => down ? 1 : 0;
        /// <summary>
        /// The touch always has phase Began and a zero deltaPosition in this stub, while Unity
        /// reports Moved, Stationary and Ended as a real touch goes on.
        /// </summary>
        public static Touch GetTouch(int index) => index < touchCount ? new Touch { position = pos, phase = TouchPhase.Began } : throw new ArgumentException("Index out of bounds.");
    }
}
