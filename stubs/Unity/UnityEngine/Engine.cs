// Stand-in for the Unity player loop: scene roots, life cycle order, frames, coroutines, timers, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> enabledCalled = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Queue<Action> mainThreadQueue = new Queue<Action>();
        internal static bool BuildingAsset;

        /// <summary>Called once a frame before Update by stand-in plug-ins (tweens, web requests).</summary>
        public static event Action OnFrame;
        public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }
        public static int FrameCount { get; private set; }

        /// <summary>Runs an action on the engine's main thread at the next frame.</summary>
        public static void Post(Action action) { lock (mainThreadQueue) mainThreadQueue.Enqueue(action); }

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

        internal static MethodInfo Method(Type type, string name)
        {
            var key = (type, name);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(Any | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().All(p => p.IsOptional || x.GetParameters().Length == 1));
                methods[key] = m;
            }
            return m;
        }

        internal static object Call(Component c, string name, params object[] args)
        {
            MethodInfo m = Method(c.GetType(), name);
            if (m == null) return null;
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] actual = ps.Select((p, i) => i < args.Length ? args[i] : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
                object result = m.Invoke(c, actual);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Update included, where Unity does so for Start and some event messages but
                // reports an error for an Update, LateUpdate or FixedUpdate coroutine.
                if (result is IEnumerator routine && c is MonoBehaviour mb && !c.destroyed) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        static bool Live(Component c) { return !c.destroyed && !c.gameObject.isAsset && c.gameObject.activeInHierarchy; }
        static bool Enabled(Component c) { return !(c is Behaviour b) || b.enabled; }

        static void Activate(Component c)
        {
            if (!Live(c)) return;
            if (awoken.Add(c)) Call(c, "Awake");
            if (Live(c) && Enabled(c) && enabledCalled.Add(c)) Call(c, "OnEnable");
        }

        static void Deactivate(Component c)
        {
            if (enabledCalled.Remove(c)) Call(c, "OnDisable");
        }

        internal static void ComponentAdded(Component c) { Activate(c); }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled) Activate(b); else Deactivate(b);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform t in go.transform.children.ToArray())
                foreach (GameObject g in Tree(t.gameObject)) yield return g;
        }

        internal static void HierarchyActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || go.isAsset) return;
            foreach (GameObject g in Tree(go))
            {
                if (now && !g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (now) Activate(c);
                    else
                    {
                        Deactivate(c);
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                }
            }
        }

        /// <summary>Makes an object built as an asset part of the scene, running Awake and OnEnable as a scene load does.</summary>
        public static void Spawn(GameObject go)
        {
            foreach (GameObject g in Tree(go)) g.isAsset = false;
            if (go.transform.parent == null) AddRoot(go);
            HierarchyActivationChanged(go, false);
        }

        internal static void Destroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                // As in Unity: the whole hierarchy is disabled, then told it is destroyed, and only then compares equal to null.
                List<Component> all = Tree(go).SelectMany(g => g.components.ToArray()).ToList();
                foreach (Component c in all) Deactivate(c);
                foreach (Component c in all) DestroyComponent(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                foreach (Component c in all) c.destroyed = true;
                foreach (GameObject g in Tree(go)) g.destroyed = true;
            }
            else if (obj is Component c)
            {
                // Destroying a Transform destroys its whole object in this stub, where Unity
                // refuses to destroy a Transform component and logs an error instead.
                if (c is Transform) DestroyNow(c.gameObject);
                else { Deactivate(c); DestroyComponent(c); c.destroyed = true; c.gameObject.components.Remove(c); }
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (awoken.Remove(c)) Call(c, "OnDestroy");
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
            started.Remove(c);
        }

        /// <summary>Destroys every scene root that is not kept across scene loads, at once.</summary>
        public static void UnloadScene()
        {
            foreach (GameObject root in roots.ToArray()) if (!root.dontDestroyOnLoad) DestroyNow(root);
        }

        internal static void After(float seconds, Action action) { timers.Add(new Timer(action, seconds)); }

        public class Timer
        {
            internal readonly string methodName;
            internal readonly Action action;
            internal float due;
            internal Timer(string methodName, float delay) { this.methodName = methodName; due = Time.time + delay; }
            internal Timer(Action action, float delay) { this.action = action; due = Time.time + delay; }
        }

        /// <summary>One frame of the player loop: Start, FixedUpdate (one step a frame), Update, coroutines, timers, LateUpdate, end of frame, destruction.</summary>
        public static void Frame()
        {
            Time.Advance();
            FrameCount++;
            List<Action> posted;
            lock (mainThreadQueue) { posted = mainThreadQueue.ToList(); mainThreadQueue.Clear(); }
            foreach (Action a in posted) Guard(a);
            OnFrame?.Invoke();

            List<Component> live = roots.ToArray().SelectMany(Tree).Where(g => g.activeInHierarchy && !g.isAsset)
                .SelectMany(g => g.components.ToArray()).ToList();
            foreach (Component c in live)
                if (Live(c) && Enabled(c) && started.Add(c)) Call(c, "Start");
            // Unity runs FixedUpdate on its fixed timestep, none or several times in one frame
            // depending on the elapsed time, so code that counts fixed steps sees a different
            // number here.
            foreach (Component c in live) if (Live(c) && Enabled(c)) Call(c, "FixedUpdate");
            foreach (Component c in live) if (Live(c) && Enabled(c)) Call(c, "Update");

            foreach (Timer t in timers.ToArray()) if (Time.time >= t.due) { timers.Remove(t); Guard(t.action); }
            foreach (MonoBehaviour mb in live.OfType<MonoBehaviour>())
            {
                foreach (Coroutine co in mb.coroutines.ToArray()) if (co.Ready(false)) co.Step();
                foreach (Timer t in mb.invokes.ToArray())
                {
                    if (Time.time < t.due || mb.destroyed) continue;
                    mb.invokes.Remove(t);
                    Call(mb, t.methodName);
                }
            }
            foreach (Component c in live) if (Live(c) && Enabled(c)) Call(c, "LateUpdate");
            foreach (MonoBehaviour mb in live.OfType<MonoBehaviour>())
                foreach (Coroutine co in mb.coroutines.ToArray()) if (co.Ready(true)) co.Step();

            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            Input.EndFrame();
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Sends OnApplicationPause / OnApplicationQuit to every live component.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (Component c in roots.ToArray().SelectMany(Tree).SelectMany(g => g.components.ToArray()).ToList())
                if (Live(c)) Call(c, message, args);
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // An original that is neither a GameObject nor a Component comes back as the same
            // object in this stub, where Unity's Instantiate returns a new copy of it.
            if (source == null) return original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasBuilding = BuildingAsset;
            BuildingAsset = true;
            GameObject copy;
            try { copy = CloneTree(source, map); }
            finally { BuildingAsset = wasBuilding; }
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component oc) CopyFields(oc, (Component)pair.Value, map);
            copy.isAsset = true;
            if (parent != null) copy.transform.SetParent(parent, false);
            if (parent == null || !parent.gameObject.isAsset) Spawn(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.SetActiveQuiet(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1)) map[c] = copy.AddComponentInternal(c.GetType());
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            return copy;
        }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) return false;
            // Any public or SerializeField field passes here whatever its type, while Unity skips
            // types it cannot serialize, such as dictionaries; such a value is then shared by
            // reference with the copy here, where Unity's copy keeps the value its own initializer
            // gives.
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Any | BindingFlags.DeclaredOnly)) yield return f;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform ft)
            {
                Transform tt = (Transform)to;
                tt.localPosition = ft.localPosition; tt.localRotation = ft.localRotation; tt.localScale = ft.localScale;
                if (from is RectTransform fr && to is RectTransform tr)
                {
                    tr.anchorMin = fr.anchorMin; tr.anchorMax = fr.anchorMax; tr.pivot = fr.pivot; tr.sizeDelta = fr.sizeDelta;
                }
                return;
            }
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
            foreach (FieldInfo f in Fields(from.GetType()).Where(Serialized))
            {
                object v = f.GetValue(from);
                if (v is Events.UnityEventBase e)
                {
                    if (f.GetValue(to) is Events.UnityEventBase copy)
                        foreach ((Object target, string method) in e.Persistent) copy.Persistent.Add(((Object)Remap(target, null, map), method));
                    continue;
                }
                f.SetValue(to, Remap(v, f.FieldType, map));
            }
        }

        static object Remap(object v, Type type, Dictionary<Object, Object> map, int depth = 0)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), null, map, depth + 1), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(Remap(item, null, map, depth + 1));
                return copy;
            }
            // A null field of a serializable class type stays null in the copy here, where Unity's
            // serializer, which keeps no null for such fields, gives the copy a new instance.
            Type t = v?.GetType();
            if (t != null && t.IsClass && t != typeof(string) && depth < 10 && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && !(v is Events.UnityEventBase))
            {
                // Unity serializes such objects by value (ten levels deep at most): each copy gets its own.
                object copy = t.GetConstructor(Any, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in Fields(t).Where(Serialized))
                {
                    object fv = f.GetValue(v);
                    if (!(fv is Events.UnityEventBase e)) f.SetValue(copy, Remap(fv, f.FieldType, map, depth + 1));
                    else if (f.GetValue(copy) is Events.UnityEventBase copied)
                        foreach ((Object target, string method) in e.Persistent) copied.Persistent.Add(((Object)Remap(target, null, map), method));
                }
                return copy;
            }
            return v;
        }

        internal static GameObject FindChildByPath(GameObject from, string path)
        {
            GameObject current = from;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                current = Named(current.transform.children.Select(t => t.gameObject), part);
                if (current == null) return null;
            }
            return current;
        }

        /// <summary>The object a path segment names among siblings: "name", "name[k]" for the k-th of that name (from 0); "(Clone)" may be left out.</summary>
        static GameObject Named(IEnumerable<GameObject> siblings, string part)
        {
            int index = 0, open = part.LastIndexOf('[');
            if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index)) part = part.Substring(0, open);
            else index = 0;
            List<GameObject> list = siblings.ToList();
            return list.Where(g => g.name == part).ElementAtOrDefault(index) ?? list.Where(g => g.name == part + "(Clone)").ElementAtOrDefault(index);
        }

        /// <summary>A path segment that reaches this object: its name, with its index among same-named siblings after the first.</summary>
        static string Segment(GameObject go)
        {
            IEnumerable<GameObject> siblings = go.transform.parent == null ? roots : go.transform.parent.children.Select(t => t.gameObject);
            int index = siblings.Where(g => g.name == go.name).TakeWhile(g => g != go).Count();
            return index == 0 ? go.name : go.name + "[" + index + "]";
        }

        internal static GameObject FindByPath(GameObject root, string path)
        {
            string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
            if (root.name != parts[0] && root.name != parts[0] + "(Clone)") return null;
            return parts.Length == 1 ? root : FindChildByPath(root, parts[1]);
        }

        /// <summary>The object at a path from its root, among active objects first.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
            if (parts[0].EndsWith("]"))
            {
                GameObject root = Named(roots.ToArray(), parts[0]);
                return root == null || parts.Length == 1 ? root : FindChildByPath(root, parts[1]);
            }
            GameObject inactive = null;
            foreach (GameObject root in roots.ToArray())
            {
                GameObject found = FindByPath(root, path);
                if (found != null && found.activeInHierarchy) return found;
                inactive = inactive ?? found;
            }
            return inactive;
        }

        public static string PathOf(GameObject go)
        {
            string path = Segment(go);
            for (Transform t = go.transform.parent; t != null; t = t.parent) path = Segment(t.gameObject) + "/" + path;
            return path;
        }

        /// <summary>Every active object in hierarchy order, for the screen.</summary>
        public static IEnumerable<GameObject> ActiveObjects()
        {
            return roots.ToArray().SelectMany(Tree).Where(g => g.activeInHierarchy && !g.isAsset);
        }
    }
}
