// Stand-in for Unity's object model (not Unity's code): objects, game objects, components, transforms, lifecycle, Instantiate/Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_name = "";
        internal bool destroyed;
        public virtual string name { get => m_name; set => m_name = value; }

        // Unity's fake null: a destroyed object compares equal to null and is false.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) { bool an = !a, bn = !b; return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && !this;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static Object Instantiate(Object original)
        {
            if (original is Component c) return Clone.Hierarchy(c.gameObject)[c];
            if (original is GameObject g) return Clone.Hierarchy(g)[g];
            var copy = (Object)Clone.New(original.GetType());
            Clone.Fields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }
        public static void Destroy(Object o) { if (o && !Host.pendingDestroy.Contains(o)) Host.pendingDestroy.Add(o); }
        public static void DestroyImmediate(Object o) => DestroyNow(o);
        /// <summary>
        /// DontDestroyOnLoad does nothing in this stub, whereas Unity keeps the object's root alive
        /// when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }
        public static Object FindObjectOfType(Type t) =>
            Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).FirstOrDefault(c => t.IsInstanceOfType(c) && c);

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) GameObject.Deactivate(g);
                g.transform.m_parent?.children.Remove(g.transform);
                g.transform.m_parent = null;
                GameObject.Kill(g);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour b) { b.Disable(); Host.StopCoroutines(b); if (b.awoken) b.Send("OnDestroy"); Host.behaviours.Remove(b); }
                c.gameObject.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool m_active = true;
        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity rejects a tag that is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.m_parent == null || transform.m_parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every game object gets a RectTransform here, whereas in Unity a plain game object
            // has a Transform and only UI objects have a RectTransform.
            transform = new RectTransform { m_go = this };
            comps.Add(transform);
            Host.objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public void SetActive(bool value)
        {
            if (m_active == value || destroyed) return;
            bool was = activeInHierarchy;
            m_active = value;
            if (was != activeInHierarchy) { if (value) Activate(this); else Deactivate(this); }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t)) return transform;
            var c = (Component)Activator.CreateInstance(t, true);
            c.m_go = this;
            comps.Add(c);
            if (c is MonoBehaviour b) { Host.behaviours.Add(b); if (activeInHierarchy) Activate(this); }
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeInHierarchy) return;
                found.AddRange(g.comps.OfType<T>());
                foreach (var ch in g.transform.children) Walk(ch.gameObject);
            }
            Walk(this);
            return found.ToArray();
        }
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.m_parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.comps.OfType<T>());
            return found.ToArray();
        }

        public void BroadcastMessage(string method, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool got = false;
            foreach (var b in GetComponentsInChildren<MonoBehaviour>()) got |= b.Send(method, arg);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + method + " has no receiver!");
        }

        // Awake (once) and OnEnable for every behaviour that is now active in the hierarchy, parents first.
        internal static void Activate(GameObject g)
        {
            if (Host.building) return;
            foreach (var c in g.comps.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (c is MonoBehaviour b && b)
                {
                    if (!b.awoken) { b.awoken = true; b.Send("Awake"); }
                    if (b.m_enabled && g.activeInHierarchy && b) b.Enable();
                }
            }
            foreach (var ch in g.transform.children.ToArray()) if (ch.gameObject.m_active) Activate(ch.gameObject);
        }

        // OnDisable for live behaviours; their coroutines stop, as Unity stops them on deactivation.
        internal static void Deactivate(GameObject g)
        {
            foreach (var b in g.comps.OfType<MonoBehaviour>().ToArray()) { b.Disable(); Host.StopCoroutines(b); }
            foreach (var ch in g.transform.children.ToArray()) Deactivate(ch.gameObject);
        }

        internal static void Kill(GameObject g)
        {
            foreach (var ch in g.transform.children.ToArray()) Kill(ch.gameObject);
            foreach (var c in g.comps.ToArray())
            {
                if (c is MonoBehaviour b) { Host.StopCoroutines(b); if (b.awoken) b.Send("OnDestroy"); Host.behaviours.Remove(b); }
                c.destroyed = true;
            }
            Host.objects.Remove(g);
            g.destroyed = true;
            g.m_active = false;
        }
    }

    public class Component : Object
    {
        internal GameObject m_go;
        public GameObject gameObject => m_go;
        public Transform transform => m_go.transform;
        public override string name { get => m_go.name; set => m_go.name = value; }
        public string tag { get => m_go.tag; set => m_go.tag = value; }
        public T GetComponent<T>() => m_go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_go.GetComponentsInParent<T>(includeInactive);
        public void BroadcastMessage(string method, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_go.BroadcastMessage(method, arg, options);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// Position, scale and rotation are plain fields here, so assigning them runs no code,
        /// whereas in Unity they are properties.
        /// </summary>
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get => m_parent; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        /// <summary>
        /// lossyScale is private here but public in Unity.
        /// </summary>
        Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

        // World position ignores rotation (nothing is drawn): parent position plus the scaled local offset.
        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Vector3 InverseTransformPoint(Vector3 p) => Vector3.Scale(p - position, Inverse(lossyScale));
        static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            Vector3 world = position, scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            m_parent?.children.Remove(this);
            m_parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { localScale = Vector3.Scale(scale, Inverse(p == null ? Vector3.one : p.lossyScale)); position = world; }
            bool now = gameObject.activeInHierarchy;
            if (was != now) { if (now) GameObject.Activate(gameObject); else GameObject.Deactivate(gameObject); }
        }
        /// <summary>
        /// A transform without a parent is left where it is here, whereas Unity moves a root object
        /// to the end of the scene's root order.
        /// </summary>
        public void SetAsLastSibling() { if (m_parent == null) return; m_parent.children.Remove(this); m_parent.children.Add(this); }

        // A name, or a path of names separated by '/', below this transform.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
        // The pivot is the centre, so the lower-left offset is half the size below the position.
        public Vector2 offsetMin
        {
            get => anchoredPosition - sizeDelta * 0.5f;
            set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += d * 0.5f; }
        }
        public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy) { if (value) b.Enable(); else b.Disable(); }
            }
        }
        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy && (!(this is MonoBehaviour b) || b.awoken);
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine);
            Host.coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Host.coroutines) if (ReferenceEquals(c.owner, this) && c.root == routine) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null && ReferenceEquals(routine.owner, this)) routine.done = true; }

        internal void Enable() { if (live) return; live = true; Send("OnEnable"); }
        internal void Disable() { if (!live) return; live = false; Send("OnDisable"); }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Calls a message method by name (any visibility, most derived first); an IEnumerator result runs as a coroutine.
        internal bool Send(string message, object arg = null)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == message);
                    m = ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 1);
                }
                messages[key] = m;
            }
            if (m == null) return false;
            try
            {
                var r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e) StartCoroutine(e);
            }
            catch (Exception ex) { Debug.LogException(ex is TargetInvocationException ? ex.InnerException : ex); }
            return true;
        }
    }

    public class ScriptableObject : Object { }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int steppedFrame;
        internal bool done;

        // Runs the routine up to its next yield; a yielded IEnumerator runs nested, at once.
        internal void Step()
        {
            steppedFrame = Host.frameCount;
            while (!done && stack.Count > 0)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                wait = e.Current;
                if (wait is IEnumerator nested && !(wait is CustomYieldInstruction)) { stack.Push(nested); continue; }
                if (wait is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
            done = true;
        }

        internal bool Ready => wait switch
        {
            WaitForSeconds _ => Time.time >= resumeAt,
            Coroutine c => c.done,
            CustomYieldInstruction y => !y.keepWaiting,
            AsyncOperation op => op.isDone,
            _ => true,
        };
    }

    // Instantiate: a deep copy of a hierarchy whose references into the copied hierarchy point at the copies.
    static class Clone
    {
        internal static Dictionary<Object, Object> Hierarchy(GameObject original)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool building = Host.building;
            Host.building = true;
            GameObject Copy(GameObject src, Transform parent)
            {
                var g = new GameObject(src.name) { m_active = src.m_active, tag = src.tag };
                RectTransform from = (RectTransform)src.transform, to = (RectTransform)g.transform;
                (to.localPosition, to.localScale, to.localRotation, to.sizeDelta, to.anchoredPosition) = (from.localPosition, from.localScale, from.localRotation, from.sizeDelta, from.anchoredPosition);
                map[src] = g;
                map[from] = to;
                if (parent != null) { to.m_parent = parent; parent.children.Add(to); }
                foreach (var c in src.comps) if (!(c is Transform)) map[c] = g.AddComponent(c.GetType());
                foreach (var ch in src.transform.children) Copy(ch.gameObject, g.transform);
                return g;
            }
            var root = Copy(original, null);
            root.name = original.name + "(Clone)";
            foreach (var pair in map.ToArray()) if (pair.Key is Component c && !(c is Transform)) Fields(c, pair.Value, map);
            Host.building = building;
            if (root.activeInHierarchy) GameObject.Activate(root);
            return map;
        }

        // Copies the fields Unity serializes (all fields of the stand-in's own types, whose state Unity keeps natively).
        internal static void Fields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)) break;
                bool own = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!own && !Serialized(f)) continue;
                    f.SetValue(dst, Value(f.GetValue(src), map, depth));
                }
            }
        }

        internal static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        internal static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);

        internal static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // Nested collections such as a list of lists pass this check, though Unity does not
            // serialize them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Assembly == typeof(Object).Assembly || !(t.Namespace ?? "").StartsWith("System"));
        }

        static object Value(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Events.UnityEventBase e: return e.CopyFor(map);
                case string _: return v;
                case Array a:
                    var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) copy.SetValue(Value(a.GetValue(i), map, depth), i);
                    return copy;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(Value(x, map, depth));
                    return list;
            }
            var t = v.GetType();
            // Past ten levels of nesting a value is shared with the original rather than copied,
            // whereas Unity stops serializing at that depth instead of sharing the object.
            if (t.IsPrimitive || t.IsEnum || depth > 10 || !t.IsValueType && !Serializable(t)) return v;
            var n = t.IsValueType ? v : New(t);
            Fields(v, n, map, depth + 1);
            return n;
        }
    }
}
