// The engine stand-in's own driver (not a Unity API): it keeps the live objects, runs the
// MonoBehaviour lifecycle (Awake/OnEnable, Start, Update, coroutines, LateUpdate, OnDisable,
// OnDestroy), loads scenes through the builders that the host registers, and steps fixed 1/60 s
// frames. The host program plays the part of Unity's player and scene files through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>
    /// Frame runs Start, Update, invocations, coroutines and LateUpdate in turn, then end-of-frame
    /// coroutines, timed destruction and any requested scene load; FixedUpdate is never called,
    /// unlike Unity, which calls it on its physics step.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        class SceneEntry { public int index; public string name; public Action build; }

        static readonly List<SceneEntry> scenes = new List<SceneEntry>();
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Behaviour> deferred = new List<Behaviour>();
        static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static SceneEntry pendingScene;
        static int building;

        /// The number of frames run since the stand-in was reset.
        public static int frame { get; private set; }
        /// Set by Application.Quit.
        public static bool quitRequested { get; internal set; }
        /// Raised after a scene's builder has run and its objects are awake.
        public static event Action<Scene> sceneLoaded;
        internal static Scene activeScene;

        /// Registers the builder that creates a scene's objects, under its build index (or -1) and
        /// name, in place of the scene that had either.
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            scenes.RemoveAll(s => s.name == name || (buildIndex >= 0 && s.index == buildIndex));
            scenes.Add(new SceneEntry { index = buildIndex, name = name, build = build });
        }

        /// Destroys every object, kept or not, and clears time, input and the scene list's state.
        public static void Reset()
        {
            foreach (var go in live.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            live.Clear(); behaviours.Clear(); deferred.Clear(); pendingDestroy.Clear(); invocations.Clear();
            Coroutines.Clear();
            pendingScene = null; building = 0; frame = 0; quitRequested = false;
            activeScene = default;
            Time.Reset();
            Input.Reset();
        }

        /// Loads a scene at once (the boot scene; Unity's SceneManager.LoadScene waits for the end of the frame).
        public static void LoadSceneNow(int buildIndex) { RequestScene(buildIndex, null); ProcessSceneLoad(); }
        public static void LoadSceneNow(string name) { RequestScene(-1, name); ProcessSceneLoad(); }

        internal static void RequestScene(int index, string name)
        {
            SceneEntry e = name != null ? scenes.FirstOrDefault(s => s.name == name) : scenes.FirstOrDefault(s => s.index == index);
            if (e == null)
                throw new ArgumentException("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
            pendingScene = e;
        }

        static void ProcessSceneLoad()
        {
            SceneEntry e = pendingScene;
            pendingScene = null;
            foreach (var go in live.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad && !go.isAsset) DestroyNow(go);
            activeScene = new Scene(e.index, e.name);
            Time.timeSinceLevelLoadStart = Time.time;
            Build(e.build);
            sceneLoaded?.Invoke(activeScene);
        }

        /// Runs code that creates objects as a scene file would: the inspector values it sets are in
        /// place before the objects' Awake and OnEnable, which run when it returns.
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0) FlushDeferred();
        }

        static void FlushDeferred()
        {
            while (deferred.Count > 0)
            {
                var list = deferred.ToList();
                deferred.Clear();
                foreach (var b in list) Awaken(b);
            }
        }

        /// Creates an inactive-in-scene prefab stand-in: it gets no lifecycle and is found by no search,
        /// and Instantiate makes live copies of it.
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            building++;
            try
            {
                var go = new GameObject(name, components);
                go.isAsset = true;
                deferred.RemoveAll(b => b.gameObject == go);
                return go;
            }
            finally { building--; }
        }

        public static void MakeAsset(GameObject go)
        {
            foreach (var t in go.GetComponentsInChildren<Transform>(true)) { t.gameObject.isAsset = true; live.Remove(t.gameObject); }
            deferred.RemoveAll(b => b.gameObject.isAsset);
        }

        internal static void Register(GameObject go) { if (!go.isAsset) live.Add(go); }

        internal static IEnumerable<GameObject> LiveObjects() => live.Where(g => !g.destroyed && !g.isAsset).ToList();

        internal static int RootIndex(Transform t) => live.Where(g => g.transform.parent == null).ToList().IndexOf(t.gameObject);

        static bool IsAsset(GameObject go) { for (var t = go.transform; t != null; t = t.parent) if (t.gameObject.isAsset) return true; return false; }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.GetComponent(t) == null) go.AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.components.Add(c);
            if (c is Behaviour b) behaviours.Add(b);
            return c;
        }

        internal static void MakeRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            var rt = new RectTransform { m_GameObject = go };
            rt.CopyLocal(old);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            foreach (var c in rt.m_Children) c.m_Parent = rt;
            go.components[0] = rt;
            go.m_Transform = rt;
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (building > 0 || IsAsset(c.gameObject)) { if (!IsAsset(c.gameObject)) deferred.Add(b); return; }
            Awaken(b);
        }

        static void Awaken(Behaviour b)
        {
            if (b.destroyed || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.m_Enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                Call(b, "OnEnable");
            }
        }

        static void Disable(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            Call(b, "OnDisable");
        }

        internal static Dictionary<GameObject, bool> ActiveStates(GameObject root)
        {
            var d = new Dictionary<GameObject, bool>();
            foreach (var t in root.transform.GetComponentsInChildren<Transform>(true)) d[t.gameObject] = t.gameObject.activeInHierarchy;
            return d;
        }

        internal static void ActivationChanged(GameObject root, Dictionary<GameObject, bool> before)
        {
            foreach (var t in root.transform.GetComponentsInChildren<Transform>(true))
            {
                var go = t.gameObject;
                bool was = before.TryGetValue(go, out bool w) && w, now = go.activeInHierarchy;
                if (was == now || IsAsset(go)) continue;
                foreach (var b in go.components.OfType<Behaviour>().ToList())
                {
                    if (now)
                    {
                        if (building > 0) { if (!deferred.Contains(b)) deferred.Add(b); }
                        else Awaken(b);
                    }
                    else
                    {
                        Disable(b);
                        if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.destroyed || b.gameObject == null || !b.gameObject.activeInHierarchy || IsAsset(b.gameObject)) return;
            if (b.m_Enabled)
            {
                if (building > 0) { if (!deferred.Contains(b)) deferred.Add(b); }
                else Awaken(b);
            }
            else Disable(b);
        }

        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                go.destroyed = true;
                live.Remove(go);
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.gameObject?.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                Disable(b);
                if (b is MonoBehaviour mb) { Coroutines.StopAll(mb); CancelInvoke(mb, null); }
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        // ---- lifecycle message dispatch ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            methods[(type, name)] = m;
            return m;
        }

        static void Call(Behaviour b, string message)
        {
            MethodInfo m = Method(b.GetType(), message);
            if (m == null) return;
            object result;
            // An exception thrown by a message is rethrown with its own stack trace and stops the
            // frame, unlike Unity, which logs it and runs the remaining scripts.
            try { result = m.Invoke(b, null); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            // Any message returning IEnumerator, Awake or Update included, is started as a
            // coroutine, unlike Unity, which does this only for Start and a few event messages.
            if (result is IEnumerator routine && b is MonoBehaviour mb && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, routine);
        }

        // ---- Invoke / InvokeRepeating ----
        class Invocation { public MonoBehaviour target; public string method; public float time; public float repeat; }

        internal static void Invoke(MonoBehaviour mb, string method, float delay, float repeat)
            => invocations.Add(new Invocation { target = mb, method = method, time = Time.time + delay, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method)
            => invocations.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method)
            => invocations.Any(i => i.target == (object)mb && i.method == method);

        static void RunInvocations()
        {
            foreach (var inv in invocations.Where(i => i.time <= Time.time).ToList())
            {
                if (!invocations.Contains(inv)) continue;
                if (inv.repeat > 0f) inv.time += inv.repeat; else invocations.Remove(inv);
                if (inv.target == null || !inv.target.isActiveAndEnabled) continue;
                MethodInfo m = Method(inv.target.GetType(), inv.method);
                // A method name that isn't found is skipped silently, unlike Unity, which logs an
                // error.
                try { m?.Invoke(inv.target, null); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        // ---- the frame ----
        static bool Runs(Behaviour b) => !b.destroyed && b.m_Enabled && b.awoken && b.gameObject.activeInHierarchy;

        /// One frame: Start for the new scripts, Update, Invoke, coroutines, LateUpdate, end of frame
        /// (WaitForEndOfFrame, destruction, the scene that was asked for).
        public static void Frame()
        {
            frame++;
            Time.Advance();
            Input.BeginFrame();
            for (int pass = 0; pass < 10; pass++)
            {
                var toStart = behaviours.Where(b => !b.started && Runs(b)).ToList();
                if (toStart.Count == 0) break;
                foreach (var b in toStart)
                {
                    if (b.started || !Runs(b)) continue;
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (var b in behaviours.ToList()) if (b.started && Runs(b)) Call(b, "Update");
            RunInvocations();
            Coroutines.Step(false);
            foreach (var b in behaviours.ToList()) if (b.started && Runs(b)) Call(b, "LateUpdate");
            Coroutines.Step(true);
            foreach (var d in pendingDestroy.Where(p => p.time <= Time.time).ToList())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingScene != null) ProcessSceneLoad();
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // Copies every field shallowly, non-serialized ones included, unlike Unity, which
                // copies only serialized data.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            building++;
            try
            {
                root = CloneHierarchy(src, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(pair.Key is Transform)) CopySerialized(sc, (Component)pair.Value, map);
                root.name = src.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldStays);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally { building--; }
            if (building == 0) FlushDeferred();
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.transform.CopyLocal(src.transform);
            if (src.transform is RectTransform sr) ((RectTransform)go.transform).CopyRect(sr);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = CreateComponent(go, c.GetType());
                if (copy is Behaviour cb) { cb.m_Enabled = ((Behaviour)c).m_Enabled; deferred.Add(cb); }
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                if (child.destroyed) continue;
                var cc = CloneHierarchy(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        static bool Serialized(FieldInfo f)
            => !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
               && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        static void CopySerialized(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (!t.IsSerializable) return v;
            object clone = t.IsValueType ? v
                : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in SerializedFields(t)) f.SetValue(clone, CloneValue(f.GetValue(v), map, depth + 1));
            return clone;
        }
    }
}
