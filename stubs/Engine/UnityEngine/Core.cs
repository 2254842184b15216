// Stand-in for the Unity engine's API: objects, game objects, components, transforms, behaviours (written for this project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objName;
        static int nextId;
        [NonSerialized] readonly int id = ++nextId;

        public virtual string name { get => objName; set => objName = value; }
        internal Object ShallowCopy() => (Object)MemberwiseClone();
        public override string ToString() => string.Format("{0} ({1})", name, GetType().FullName);
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override int GetHashCode() => id;
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) { bool an = !a, bn = !b; return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) EngineLoop.QueueDestroy(obj, t); }
        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object alive when a new scene is
        /// loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) =>
            EngineLoop.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.comps).FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null);
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => Cloner.Clone(original, parent, worldPositionStays, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, Tuple.Create(position, rotation));
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, false, Tuple.Create(position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool self = true, template, building;
        /// <summary>
        /// This stub accepts any string as a tag, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool template)
        {
            this.name = name;
            this.template = template;
            // Every game object built here gets a RectTransform, including plain ones, where Unity
            // gives a plain game object an ordinary Transform.
            comps.Add(new RectTransform { go = this });
            if (!template) EngineLoop.Register(this);
        }

        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public bool activeSelf => self;
        internal bool ActiveChain => self && (transform.parent == null || transform.parent.gameObject.ActiveChain);
        public bool activeInHierarchy => !template && !destroyed && !building && ActiveChain;

        public void SetActive(bool value)
        {
            if (self == value) return;
            self = value;
            Lifecycle.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = Attach(type, true);
            Lifecycle.Sync(c);
            return c;
        }

        internal Component Attach(Type type, bool required)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            if (required) AddRequired(type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && !template) EngineLoop.behaviours.Add(mb);
            return c;
        }

        internal void AddRequired(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) == null) Lifecycle.Sync(Attach(t, true));
        }

        public T GetComponent<T>() => transform.GetComponent<T>();
        public Component GetComponent(Type type) => transform.GetComponent(type);
        public T[] GetComponents<T>() => transform.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        /// <summary>An active object by name (paths are not supported).</summary>
        public static GameObject Find(string name) => EngineLoop.Live().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, enabledState, started;

        internal virtual void Activated() { }
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }

        IEnumerable<Component> Own() => go.comps.Where(c => !c.destroyed);
        static IEnumerable<Component> Tree(Transform t, bool inactive)
        {
            if (!inactive && !t.go.ActiveChain) yield break;
            foreach (var c in t.Own()) yield return c;
            foreach (var ch in t.children.ToList()) foreach (var c in Tree(ch, inactive)) yield return c;
        }
        public T GetComponent<T>() => Own().OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => Own().FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => Own().OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(transform, includeInactive).OfType<T>().ToArray();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set { if (m_Enabled == value) return; m_Enabled = value; Lifecycle.Sync(this); } }
        public bool isActiveAndEnabled => m_Enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", name));
                return null;
            }
            return Scheduler.Start(this, routine);
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in routines.ToList()) if (c.root == routine) Scheduler.Stop(c); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) Scheduler.Stop(routine); }
        /// <summary>As in Unity, stops only coroutines started by name, which this stand-in does not offer: does nothing.</summary>
        public void StopCoroutine(string methodName) { }
        public void StopAllCoroutines() { foreach (var c in routines.ToList()) Scheduler.Stop(c); }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        /// <summary>
        /// A root object is left where it is in this stub, while Unity reorders it among the
        /// scene's root objects.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            var l = parentT.children; l.Remove(this); l.Insert(Mathf.Clamp(index, 0, l.Count), this);
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            Vector3 wp = position, sc = lossyScale; Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                rotation = wr; position = wp;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
            }
            Lifecycle.SyncTree(go);
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public virtual Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localPosition + lr * Vector3.Scale(ls, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            var v = Quaternion.Inverse(lr) * (p - localPosition);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }
        public void Rotate(Vector3 euler) => lr = lr * Quaternion.Euler(euler);
    }

    // Every GameObject's transform is a RectTransform; the anchored position is kept relative to the anchor reference point in the parent rect.
    public sealed class RectTransform : Transform
    {
        Vector2 ap, sd = new Vector2(100, 100), amin = new Vector2(0.5f, 0.5f), amax = new Vector2(0.5f, 0.5f), pv = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition { get => ap; set => ap = value; }
        public Vector2 sizeDelta { get => sd; set => sd = value; }
        public Vector2 anchorMin { get => amin; set => amin = value; }
        public Vector2 anchorMax { get => amax; set => amax = value; }
        public Vector2 pivot { get => pv; set => pv = value; }
        public Vector2 offsetMin
        {
            get => ap - Vector2.Scale(sd, pv);
            set { var d = value - offsetMin; sd -= d; ap += Vector2.Scale(d, Vector2.one - pv); }
        }
        public Vector2 offsetMax
        {
            get => ap + Vector2.Scale(sd, Vector2.one - pv);
            set { var d = value - offsetMax; sd += d; ap += Vector2.Scale(d, pv); }
        }
        static Rect ScreenRect => new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
        Rect ParentRect => parentT is RectTransform p ? p.rect : ScreenRect;
        /// <summary>A root object with a Canvas spans the screen.</summary>
        public Rect rect
        {
            get
            {
                if (parentT == null && go.GetComponent<Canvas>() != null) return ScreenRect;
                var size = sd + Vector2.Scale(amax - amin, ParentRect.size);
                return new Rect(-pv.x * size.x, -pv.y * size.y, size.x, size.y);
            }
        }
        Vector2 AnchorRef
        {
            get
            {
                if (parentT == null) return Vector2.zero;
                var r = ParentRect;
                return r.position + Vector2.Scale(r.size, amin + Vector2.Scale(amax - amin, pv));
            }
        }
        public override Vector3 localPosition
        {
            get { var p = AnchorRef + ap; return new Vector3(p.x, p.y, lp.z); }
            set { ap = (Vector2)value - AnchorRef; lp.z = value.z; }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t0) { m_Type0 = t0; }
        public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
        public RequireComponent(Type t0, Type t1, Type t2) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
}
