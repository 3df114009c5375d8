// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform), its component life cycle, coroutines, the frame loop and
// scene loading (UnityEngine.SceneManagement). Host is this stand-in's own door for the program
// that plays the scenes: it registers scenes, steps frames and marks prefabs. No renderer, no editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// GameObjects join a shared list when built, each holding its Transform first and then its
    /// other components, and only those marked in the scene and not destroyed are seen by the find
    /// methods. Life-cycle messages such as Awake, OnEnable, Start, Update and OnDestroy are looked
    /// up by name through reflection and sent by Host. Host wakes objects as scenes load, copies
    /// are instantiated, components are added or objects turn active. Each Step runs Starts,
    /// Updates, coroutines and queued destroys in that order, and then any requested scene load.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        private string _name;
        public virtual string name { get => _name; set => _name = value; }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = Host.Clone(source, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            Host.Enter(copy);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj) Host.destroyQueue.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, isPrefab, inScene;
        private string _tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Host.all.Add(this);
            inScene = true;
            foreach (var t in components.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        internal GameObject(string name, Component transform)
        {
            this.name = name;
            Attach(transform);
            Host.all.Add(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
        }

        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws for a tag not defined in its
        /// tag list.
        /// </summary>
        public string tag { get => _tag; set => _tag = value; }
        public bool CompareTag(string t) => _tag == t;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Host.HierarchyChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            Host.Added(c);
            return c;
        }

        public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.Walk().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.comps.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.GetComponent<T>() is T c) return c;
            return default;
        }

        /// <summary>
        /// Only the object's own name is matched, so a path with slashes finds nothing here, where
        /// Unity walks the hierarchy along the path.
        /// </summary>
        public static GameObject Find(string name) =>
            Host.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.SceneObjects().Where(g => g.activeInHierarchy && g.CompareTag(tag)).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type t) => go.GetComponent(t);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        /// <summary>A copy for Instantiate: engine parts copy whole, scripts copy what Unity serializes.</summary>
        internal Component Duplicate()
        {
            Component d;
            if (GetType().Assembly == typeof(Component).Assembly) d = (Component)MemberwiseClone();
            else
            {
                d = (Component)Activator.CreateInstance(GetType());
                // Scripts copy each public or [SerializeField] field of their own classes,
                // readonly and [NonSerialized] ones included, whereas Unity copies only fields it
                // serializes. Lists and arrays not holding Objects are shared with the original
                // rather than copied. Fields of Behaviour are skipped, so a disabled script's copy
                // comes back enabled here, unlike Unity, which keeps the enabled state.
                for (var t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField))) f.SetValue(d, f.GetValue(this));
            }
            d.destroyed = false;
            d.go = null;
            if (d is MonoBehaviour b)
            {
                b.awoken = b.started = false;
                b.routines = new List<Coroutine>();
            }
            return d;
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Host.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
        }

        public void StopAllCoroutines()
        {
            foreach (var r in routines) r.done = true;
            routines.Clear();
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object { }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public new Transform transform => this;
        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (p != null)
                foreach (var t in Walk()) t.go.inScene = p.go.inScene;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p is null ? scale : Vector3.Divide(scale, p.lossyScale);
            }
            Host.HierarchyChanged(go, was);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
                if ((t = t?.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }

        /// <summary>
        /// A root object always reports index 0 here, and SetSiblingIndex on it does nothing, while
        /// Unity orders root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => _parent?.children.IndexOf(this) ?? 0;

        public void SetSiblingIndex(int index)
        {
            if (_parent is null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Math.Clamp(index, 0, _parent.children.Count), this);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var w = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent is null ? w : _parent.TransformPoint(w);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = _parent is null ? p : _parent.InverseTransformPoint(p);
            return Vector3.Divide(Quaternion.Inverse(localRotation) * (q - localPosition), localScale);
        }

        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position, Vector3.up);

        internal IEnumerable<Transform> Walk()
        {
            yield return this;
            foreach (var c in children.ToList())
            foreach (var t in c.Walk()) yield return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Anchors are not modelled: the rect's size is always sizeDelta and anchoredPosition is
        /// simply localPosition, which in Unity holds only when the anchors meet at the parent's
        /// pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
        public Vector2 offsetMin => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
        public Vector2 offsetMax => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; } = true;
        /// <summary>
        /// Progress jumps from 0 to 1 here, while Unity reports fractions as an operation runs, and
        /// a new AsyncOperation starts out already done.
        /// </summary>
        public virtual float progress => isDone ? 1 : 0;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }

    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public sealed class SerializeField : Attribute { }

    /// <summary>The stand-in's door for the host program: scenes, frames, prefabs.</summary>
    public static class Host
    {
        /// <summary>
        /// Every Step advances Time.time and sets Time.deltaTime by exactly this many seconds,
        /// where Unity measures each frame's real time.
        /// </summary>
        public const float FrameTime = 0.05f;
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly Dictionary<object, Action> scenes = new Dictionary<object, Action>();
        static object pendingScene;
        static bool loading;
        public static int frameCount { get; private set; }
        public static string activeScene { get; private set; }
        public static readonly List<string> errors = new List<string>();

        public static void RegisterScene(int index, string name, Action build)
        {
            scenes[index] = build;
            scenes[name] = build;
        }

        /// <summary>Marks a GameObject as a prefab: not in the scene until Instantiate copies it.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.isPrefab = true;
            foreach (var t in go.transform.Walk()) t.gameObject.inScene = false;
            return go;
        }

        internal static IEnumerable<GameObject> SceneObjects() => all.Where(g => g.inScene && !g.destroyed).ToList();

        internal static void RequestScene(object key) => pendingScene = key;

        /// <summary>Replaces the scene's objects with the registered scene's, then wakes them.</summary>
        public static void LoadScene(object key)
        {
            pendingScene = null;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            foreach (var g in SceneObjects().Where(g => g.transform.parent is null)) DestroyNow(g);
            destroyQueue.Clear();
            int first = all.Count;
            loading = true;
            try { scenes[key](); }
            finally { loading = false; }
            activeScene = key.ToString();
            foreach (var g in all.Skip(first).Where(g => g.inScene && g.activeInHierarchy).ToList())
                Wake(g);
        }

        /// <summary>One frame: Starts, Updates, coroutines, destroys, end of frame, scene load.</summary>
        public static void Step()
        {
            frameCount++;
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            var behaviours = SceneObjects().SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(b => b.awoken && !b.started && b.isActiveAndEnabled && !b.destroyed))
            {
                b.started = true;
                if (Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
            }
            // Only Start and Update are sent each frame; FixedUpdate and LateUpdate, which Unity
            // also calls, never run here.
            foreach (var b in behaviours.Where(b => b.started && b.isActiveAndEnabled && !b.destroyed))
                Call(b, "Update");
            foreach (var a in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<AudioSource>()))
                a.Tick(FrameTime);
            Resume(false);
            ProcessDestroys();
            Resume(true);
            Input.EndFrame();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static object Call(object target, string message)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
                messages[key] = m = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return m == null ? null : Guard(() => m.Invoke(target, null));
        }

        internal static object Guard(Func<object> f)
        {
            try { return f(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
                errors.Add(e.ToString());
                Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
                return null;
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            owner.routines.Add(c);
            running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            if (c.done) return;
            if (Guard(() => c.routine.MoveNext()) is bool more && more)
            {
                c.wait = c.routine.Current;
                c.frame = frameCount;
                if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
            }
            else
            {
                c.done = true;
                c.owner.routines.Remove(c);
            }
        }

        static void Resume(bool endOfFrame)
        {
            running.RemoveAll(c => c.done || !c.owner);
            foreach (var c in running.ToList())
            {
                if (c.done || !c.owner) continue;
                bool ready = c.wait switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    WaitForSeconds _ => !endOfFrame && Time.time >= c.until - 1e-4f,
                    AsyncOperation a => !endOfFrame && a.isDone,
                    Coroutine o => !endOfFrame && o.done,
                    _ => !endOfFrame && frameCount > c.frame,
                };
                if (ready) Advance(c);
            }
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var t in g.transform.children.ToList()) DestroyNow(t.gameObject);
                foreach (var c in g.comps.ToList()) Remove(c, g.activeInHierarchy);
                g.transform._parent?.children.Remove(g.transform);
                g.transform._parent = null;
                all.Remove(g);
            }
            else if (o is Component c) Remove(c, c.go.activeInHierarchy);
            o.destroyed = true;
        }

        static void Remove(Component c, bool active)
        {
            if (c is MonoBehaviour b)
            {
                if (b.awoken && b._enabled && active) Call(b, "OnDisable");
                if (b.awoken) Call(b, "OnDestroy");
                b.StopAllCoroutines();
            }
            c.destroyed = true;
            if (!(c is Transform)) c.go.comps.Remove(c);
        }

        static void Wake(GameObject g)
        {
            foreach (var b in g.comps.OfType<MonoBehaviour>().ToList()) Wake(b);
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b._enabled && !b.destroyed) Call(b, "OnEnable");
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b && !loading && c.go.inScene && c.go.activeInHierarchy) Wake(b);
        }

        internal static void EnabledChanged(Behaviour c)
        {
            if (!(c is MonoBehaviour b) || loading || !c.go.inScene || !c.go.activeInHierarchy) return;
            if (b._enabled) Wake(b);
            else if (b.awoken) Call(b, "OnDisable");
        }

        internal static void HierarchyChanged(GameObject g, bool wasActive)
        {
            bool now = g.activeInHierarchy;
            if (loading || !g.inScene || wasActive == now) return;
            foreach (var n in new[] { g }.Concat(g.transform.children.SelectMany(c => ActiveBranch(c.gameObject))).ToList())
            {
                if (now) Wake(n);
                else
                    foreach (var b in n.comps.OfType<MonoBehaviour>().ToList())
                    {
                        if (b.awoken && b._enabled) Call(b, "OnDisable");
                        b.StopAllCoroutines();
                    }
            }
        }

        static IEnumerable<GameObject> ActiveBranch(GameObject g) =>
            g.active ? new[] { g }.Concat(g.transform.children.SelectMany(c => ActiveBranch(c.gameObject))) : Enumerable.Empty<GameObject>();

        /// <summary>An instantiated copy joins the scene and wakes.</summary>
        internal static void Enter(GameObject copy)
        {
            foreach (var t in copy.transform.Walk()) t.gameObject.inScene = true;
            if (loading) return;
            foreach (var t in copy.transform.Walk().Where(t => t.gameObject.activeInHierarchy).ToList()) Wake(t.gameObject);
        }

        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static GameObject Clone(GameObject source, Dictionary<object, object> map)
        {
            var copies = new List<Component>();
            GameObject Copy(GameObject s, Transform parent)
            {
                var g = new GameObject(s.name, (Component)s.transform.Duplicate()) { active = s.active, tag = s.tag, layer = s.layer };
                map[s] = g;
                map[s.transform] = g.transform;
                g.transform.children = new List<Transform>();
                g.transform._parent = parent;
                parent?.children.Add(g.transform);
                copies.Add(g.transform);
                foreach (var c in s.comps.Skip(1))
                {
                    var d = c.Duplicate();
                    map[c] = d;
                    g.Attach(d);
                    copies.Add(d);
                }
                foreach (var child in s.transform.children) Copy(child.gameObject, g.transform);
                return g;
            }
            var root = Copy(source, null);
            foreach (var c in copies)
                for (var t = c.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields))
                        if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(c, Remap(f.GetValue(c), map));
            return root;
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Events.UnityEventBase e: return e.CopyFor(x => Remap(x, map));
                case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(Remap(x, map));
                    return list;
                default: return v;
            }
        }

        /// <summary>A finger on a 3D object: its scripts hear OnMouseDown, or OnMouseUp when it lifts.</summary>
        public static void Touch(GameObject g, bool down)
        {
            foreach (var b in g.comps.OfType<MonoBehaviour>().ToList()) Call(b, down ? "OnMouseDown" : "OnMouseUp");
        }

        /// <summary>Forgets every object, routine and input, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (var g in all.ToList().Where(g => g.transform.parent is null && g.inScene)) DestroyNow(g);
            all.Clear();
            running.Clear();
            destroyQueue.Clear();
            errors.Clear();
            pendingScene = null;
            Time.time = 0;
            Input.Reset();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// A scene never registered with Host throws KeyNotFoundException out of the next Step
        /// here, while Unity logs an error and keeps the current scene.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Host.RequestScene(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
    }
}
