// Part of the plain stand-in for the Unity engine: replaces Unity's native core - the object
// registry, message sending by reflection, activation, deferred Destroy, Instantiate's deep copy,
// and the player loop (EngineLoop, a stand-in-only entry the host and tests call).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// The frame loop. Not part of Unity: the host and tests drive frames with it.
    public static class EngineLoop
    {
        /// Invoked once per Tick, after the Update calls.
        public static event Action OnFrame;
        /// Exceptions thrown by messages and coroutines (they are logged and the frame goes on,
        /// as in Unity). Cleared by Reset.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// One frame: time, Start, Update, OnFrame, coroutines, 2D triggers, LateUpdate,
        /// deferred destroys, end-of-frame coroutines, destroys they made.
        public static void Tick(float dt)
        {
            // The dt passed in is used as given, with no cap, unlike Unity, which clamps deltaTime
            // to Time.maximumDeltaTime after a long frame.
            Time.deltaTime = dt * Time.timeScale;
            Time.timeD += Time.deltaTime;
            Time.unscaledTimeD += dt;
            Time.frameCount++;
            Engine.RunStarts();
            Engine.RunMessage("Update");
            OnFrame?.Invoke();
            Engine.ResumeCoroutines(false);
            // Physics is stepped once per Tick, after Update and the coroutines have run, unlike
            // Unity, which steps its physics on a fixed timestep before Update.
            Physics2DEngine.Step();
            Engine.RunMessage("LateUpdate");
            // Unity destroys before rendering and runs WaitForEndOfFrame after it, so a coroutine
            // waiting for the end of the frame no longer finds what was destroyed this frame.
            Engine.ProcessDestroys();
            Engine.ResumeCoroutines(true);
            Engine.ProcessDestroys();
        }

        /// Until EndLoad, new components get no Awake (a scene being built).
        public static void BeginLoad() { Engine.loading = true; }

        /// Awake (then OnEnable) on every component not yet awake whose GameObject is active in
        /// the hierarchy, in creation order; inactive ones wake when first activated.
        public static void EndLoad()
        {
            Engine.loading = false;
            foreach (var go in Engine.gameObjects.ToArray()) go.lastActive = go.activeInHierarchy;
            Engine.WakeNew(new List<Component>(Engine.components));
        }

        /// The player quits: OnApplicationQuit to the live behaviours that define it.
        public static void Quit()
        {
            foreach (var c in Engine.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken && Engine.IsLive(mb.gameObject)) Engine.Send(mb, "OnApplicationQuit");
        }

        /// Forgets every object (they compare equal to null afterwards), coroutine, time, pending
        /// destroy, registered resource, input, screen and random state.
        public static void Reset() => Engine.Reset();
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<(Object obj, double time)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loading;
        static long yieldStamp;
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static void Reset()
        {
            foreach (var go in gameObjects) go.destroyed = true;
            foreach (var c in components) c.destroyed = true;
            foreach (var c in coroutines) c.done = true;
            gameObjects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            loading = false;
            Time.ResetState();
            Resources.ResetState();
            Input.mousePosition = Vector3.zero;
            Screen.width = Screen.DefaultWidth;
            Screen.height = Screen.DefaultHeight;
            Random.InitState(Random.DefaultSeed);
            Physics2DEngine.Reset();
            EngineLoop.Exceptions.Clear();
        }

        // ---------------------------------------------------------------- registry

        internal static void RegisterGameObject(GameObject go) => gameObjects.Add(go);

        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("Cannot add component of type " + type);
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go.components.Add(c);
            components.Add(c);
            if (c is Collider2D col) Physics2DEngine.colliders.Add(col);
            return c;
        }

        /// Replaces the GameObject's Transform with a RectTransform, keeping values and hierarchy.
        internal static RectTransform MakeRectTransform(GameObject go)
        {
            Transform old = go._transform;
            var rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rt._gameObject = go;
            rt._localPosition = old._localPosition;
            rt._localRotation = old._localRotation;
            rt._localScale = old._localScale;
            rt.parentInternal = old.parentInternal;
            if (old.parentInternal != null) old.parentInternal.children[old.parentInternal.children.IndexOf(old)] = rt;
            rt.children = old.children;
            foreach (var ch in rt.children) ch.parentInternal = rt;
            old.children = new List<Transform>();
            old.parentInternal = null;
            go.components[go.components.IndexOf(old)] = rt;
            components[components.IndexOf(old)] = rt;
            go._transform = rt;
            old.destroyed = true;
            return rt;
        }

        internal static bool IsLive(GameObject go) => go != null && !go.destroyed && !go.isAsset;

        internal static IEnumerable<T> FindLive<T>()
        {
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
                foreach (var go in gameObjects.ToArray())
                    if (IsLive(go) && go.activeInHierarchy && go is T t) yield return t;
            foreach (var c in components.ToArray())
                if (c is T t && !c.destroyed && IsLive(c._gameObject) && c._gameObject.activeInHierarchy) yield return t;
        }

        internal static IEnumerable<T> InChildren<T>(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            foreach (var c in go.components.ToArray()) if (c is T t) yield return t;
            foreach (var ch in go._transform.children.ToArray())
                foreach (var t in InChildren<T>(ch.gameObject, includeInactive)) yield return t;
        }

        static void CollectSubtree(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (var ch in t.children) CollectSubtree(ch, into);
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methodCache.TryGetValue(key, out var mi)) return mi;
            for (Type t = type; t != null && mi == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { mi = m; break; }
            methodCache[key] = mi;
            return mi;
        }

        internal static bool HasMessage(Component c, string name) => FindMethod(c.GetType(), name) != null;

        /// Calls the named method if the component's class defines it; logs what it throws.
        internal static object Send(Component c, string name, object arg = null)
        {
            var mi = FindMethod(c.GetType(), name);
            if (mi == null) return null;
            try
            {
                return mi.Invoke(c, mi.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e, c, name); }
            catch (Exception e) { Report(e, c, name); }
            return null;
        }

        internal static void Report(Exception e, Object where, string what)
        {
            EngineLoop.Exceptions.Add(e);
            Console.Error.WriteLine("Exception in " + (where != null ? where.GetType().Name + "." : "") + what + ": " + e);
        }

        static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Send(mb, "Awake");
        }

        /// Awake, then OnEnable, for new components on GameObjects active in the hierarchy,
        /// unless a scene is loading (EndLoad does it then).
        internal static void WakeNew(List<Component> list)
        {
            if (loading) return;
            foreach (var c in list)
            {
                if (c is not MonoBehaviour mb || mb.awoken || mb.destroyed || !IsLive(mb._gameObject) || !mb._gameObject.activeInHierarchy) continue;
                Awake(mb);
                if (mb.enabled && !mb.destroyed && mb._gameObject.activeInHierarchy) Send(mb, "OnEnable");
            }
        }

        /// Compares activeInHierarchy of the subtree with what was last seen and sends the
        /// messages of the change: Awake (first time) / OnEnable on activation, OnDisable and
        /// stopping the coroutines on deactivation.
        internal static void RefreshActive(GameObject root)
        {
            var list = new List<GameObject>();
            CollectSubtree(root._transform, list);
            foreach (var go in list)
            {
                bool now = go.activeInHierarchy;
                if (now == go.lastActive) continue;
                go.lastActive = now;
                if (loading || !IsLive(go)) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (c is not MonoBehaviour mb || mb.destroyed) continue;
                    if (now)
                    {
                        if (!mb.awoken) Awake(mb);
                        if (mb.enabled && go.activeInHierarchy) Send(mb, "OnEnable");
                    }
                    else
                    {
                        if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                        StopCoroutines(mb, co => true);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (loading || b is not MonoBehaviour mb || !mb.awoken || !IsLive(mb._gameObject) || !mb._gameObject.activeInHierarchy) return;
            Send(mb, mb.enabled ? "OnEnable" : "OnDisable");
        }

        static bool Runnable(MonoBehaviour mb) =>
            !mb.destroyed && mb.awoken && mb.enabled && IsLive(mb._gameObject) && mb._gameObject.activeInHierarchy;

        // Components are only removed at the end of a frame (ProcessDestroys), so the passes
        // below walk the list by index; ones added meanwhile wait for the next frame's Start.
        internal static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                for (int i = 0, n = components.Count; i < n && i < components.Count; i++)
                {
                    if (components[i] is not MonoBehaviour mb || mb.started || !Runnable(mb)) continue;
                    mb.started = true;
                    any = true;
                    if (Send(mb, "Start") is IEnumerator e) StartCoroutine(mb, e, "Start");
                }
            }
        }

        internal static void RunMessage(string name)
        {
            for (int i = 0, n = components.Count; i < n && i < components.Count; i++)
                if (components[i] is MonoBehaviour mb && mb.started && HasMessage(mb, name) && Runnable(mb)) Send(mb, name);
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, float delay)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is Transform) { Console.Error.WriteLine("Can't destroy a Transform; destroy its GameObject."); return; }
            obj.pendingDestroy = true;
            pendingDestroys.Add((obj, Time.timeD + delay));
        }

        internal static void ProcessDestroys()
        {
            while (true)
            {
                var now = new List<Object>();
                for (int i = 0; i < pendingDestroys.Count; i++)
                    if (pendingDestroys[i].time <= Time.timeD + 1e-6) { now.Add(pendingDestroys[i].obj); pendingDestroys.RemoveAt(i--); }
                if (now.Count == 0) return;
                foreach (var o in now) DestroyNow(o);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var list = new List<GameObject>();
                CollectSubtree(go._transform, list);
                go._transform.parentInternal?.children.Remove(go._transform);
                go._transform.parentInternal = null;
                foreach (var g in list)
                {
                    foreach (var c in g.components.ToArray()) DestroyComponent(c);
                    g.destroyed = true;
                    gameObjects.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                c._gameObject?.components.Remove(c);
                DestroyComponent(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && mb.enabled && IsLive(mb._gameObject) && mb._gameObject.activeInHierarchy) Send(mb, "OnDisable");
                StopCoroutines(mb, co => true);
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
            components.Remove(c);
            if (c is Collider2D col) Physics2DEngine.colliders.Remove(col);
        }

        // ---------------------------------------------------------------- instantiate

        internal static Object Instantiate(Object original, Transform parent, bool worldStays)
        {
            if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?._gameObject;
            if (srcGo == null)
            {
                // A plain asset such as a Material is cloned only by a shallow memberwise copy, so
                // its reference fields stay shared. For example, SetFloat on a cloned Material
                // writes into the original's dictionary. Unity's Instantiate gives an independent
                // copy.
                var clone = (Object)MemberwiseCloneOf(original);
                clone.destroyed = false;
                clone.pendingDestroy = false;
                clone.instanceId = Object.NextId();
                clone.name = original.name + "(Clone)";
                return clone;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            GameObject root = CopyStructure(srcGo._transform, null, map, pairs);
            // Every instance field is written over the freshly constructed clone, private and
            // unserialized ones included; only fields marked NoCopy are skipped. Unity copies only
            // serialized fields and leaves the rest as the clone's constructor and field
            // initializers set them.
            foreach (var (src, dst) in pairs) CopyFields(src, dst, src.GetType(), typeof(Object), map);

            Transform srcT = srcGo._transform, t = root._transform;
            root.name = srcGo.name + "(Clone)";
            Vector3 wp = srcT.position;
            Quaternion wr = srcT.rotation;
            if (parent != null)
            {
                t.parentInternal = parent;
                parent.children.Add(t);
                if (worldStays) { t.position = wp; t.rotation = wr; }
            }
            else if (worldStays) { t.position = wp; t.rotation = wr; }

            var goList = new List<GameObject>();
            CollectSubtree(t, goList);
            foreach (var g in goList) g.lastActive = g.activeInHierarchy;
            var newComps = new List<Component>();
            foreach (var g in goList) newComps.AddRange(g.components);
            WakeNew(newComps);
            return map.TryGetValue(original, out var r) ? (Object)r : root;
        }

        static GameObject CopyStructure(Transform src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject s = src.gameObject;
            var g = new GameObject(s.name, bare: true);
            g.tag = s.tag;
            g.layer = s.layer;
            g._activeSelf = s._activeSelf;
            map[s] = g;
            foreach (var c in s.components)
            {
                Component d;
                if (c is Transform)
                {
                    d = (Component)Activator.CreateInstance(c.GetType(), true);
                    d._gameObject = g;
                    g._transform = (Transform)d;
                    g.components.Add(d);
                    components.Add(d);
                }
                else d = CreateComponent(g, c.GetType());
                map[c] = d;
                pairs.Add((c, d));
            }
            if (parent != null) { g._transform.parentInternal = parent; parent.children.Add(g._transform); }
            foreach (var ch in src.children) CopyStructure(ch, g._transform, map, pairs);
            return g;
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        /// Instance fields of type and its bases, stopping before stopAt.
        static List<FieldInfo> AllFields(Type type, Type stopAt)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var list)) return list;
                list = new List<FieldInfo>();
                for (Type t = type; t != null && t != stopAt; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NoCopyAttribute), false)) list.Add(f);
                fieldCache[type] = list;
                return list;
            }
        }

        static void CopyFields(object src, object dst, Type type, Type stopAt, Dictionary<object, object> map)
        {
            foreach (var f in AllFields(type, stopAt))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static bool IsUserSerializable(Type t) =>
            t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
            && !(t.Assembly.GetName().Name ?? "").StartsWith("System", StringComparison.Ordinal);

        /// Objects inside the copied hierarchy are re-pointed at their copies; [Serializable]
        /// classes, arrays and List<T> are copied by value; everything else as is.
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
            Type t = v.GetType();
            // Delegates, event backing fields among them, are kept as they are, so a clone carries
            // the original's subscribers. Unity does not serialize C# delegates, so its clone
            // starts with none.
            if (t.IsValueType || v is string || v is Delegate) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a && a.Rank == 1)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t, src.Count);
                map[v] = nl;
                foreach (var item in src) nl.Add(CopyValue(item, map));
                return nl;
            }
            if (IsUserSerializable(t))
            {
                object n = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                CopyFields(v, n, t, typeof(object), map);
                return n;
            }
            // Any other reference object, a Dictionary for one, ends up shared by the original and
            // the clone. Unity does not serialize such fields, so each of its clones keeps the
            // instance its own field initializer made.
            return v;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object MemberwiseCloneOf(object o) => memberwiseClone.Invoke(o, null);

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour mb, string methodName, object value, bool hasValue)
        {
            var mi = FindMethod(mb.GetType(), methodName);
            if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
            {
                Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started: no such method on " + mb.GetType().Name);
                return null;
            }
            if (!IsLive(mb._gameObject) || !mb._gameObject.activeInHierarchy || mb.destroyed)
            {
                Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            object[] args = null;
            var ps = mi.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                object arg = hasValue ? value : null;
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                args = new[] { arg };
            }
            IEnumerator e;
            try { e = (IEnumerator)mi.Invoke(mb, args); }
            catch (TargetInvocationException ex) { Report(ex.InnerException ?? ex, mb, methodName); return null; }
            return StartCoroutine(mb, e, methodName);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!IsLive(mb._gameObject) || !mb._gameObject.activeInHierarchy || mb.destroyed)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Run(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            var stopped = new List<Coroutine>();
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)mb && !c.done && which(c)) { Finish(c); stopped.Add(c); }
            // Those waiting on a stopped coroutine go on from the next frame.
            foreach (var c in stopped)
                foreach (var w in c.waiters)
                    if (!w.done) SetWait(w, Coroutine.Wait.NextFrame);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static void SetWait(Coroutine c, Coroutine.Wait w)
        {
            c.wait = w;
            c.waitFrame = Time.frameCount;
            c.stamp = ++yieldStamp;
        }

        /// Advances the coroutine until it waits or ends.
        static void Run(Coroutine c)
        {
            c.wait = Coroutine.Wait.Running;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e, c.owner, "coroutine " + (c.methodName ?? "")); Complete(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Complete(c); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case null:
                        SetWait(c, Coroutine.Wait.NextFrame); return;
                    case WaitForSeconds ws:
                        SetWait(c, Coroutine.Wait.Seconds); c.until = Time.timeD + ws.seconds; return;
                    case WaitForEndOfFrame:
                        SetWait(c, Coroutine.Wait.EndOfFrame); return;
                    case Coroutine child:
                        if (child.done) continue;
                        SetWait(c, Coroutine.Wait.Coroutine); child.waiters.Add(c); return;
                    case IEnumerator nested:
                        c.stack.Push(nested); continue;
                    default:
                        SetWait(c, Coroutine.Wait.NextFrame); return;
                }
            }
        }

        /// Normal end: those waiting on it go on at once.
        static void Complete(Coroutine c)
        {
            Finish(c);
            foreach (var w in c.waiters)
            {
                if (w.done || w.wait != Coroutine.Wait.Coroutine) continue;
                if (!OwnerRunnable(w)) { Finish(w); continue; }
                Run(w);
            }
        }

        static bool OwnerRunnable(Coroutine c) =>
            !c.owner.destroyed && IsLive(c.owner._gameObject) && c.owner._gameObject.activeInHierarchy;

        internal static void ResumeCoroutines(bool endOfFrame)
        {
            long limit = yieldStamp;
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.stamp > limit) continue;
                if (!OwnerRunnable(c)) { Finish(c); continue; }
                bool go = endOfFrame
                    ? c.wait == Coroutine.Wait.EndOfFrame
                    : c.waitFrame < Time.frameCount && (c.wait == Coroutine.Wait.NextFrame
                        || (c.wait == Coroutine.Wait.Seconds && Time.timeD >= c.until - 1e-5));
                if (go) Run(c);
            }
        }
    }
}
