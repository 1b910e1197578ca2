// Stand-in for the Unity engine's object model: Object (with Unity's "fake null"), GameObject,
// Component, Transform, Behaviour and MonoBehaviour. It keeps a real hierarchy and runs the
// MonoBehaviour lifecycle through StandIn.Engine; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model with an in-memory hierarchy of game objects, components and
    /// transforms, in which a destroyed object compares equal to null. Lifecycle calls,
    /// destruction, cloning, activation changes and coroutines are handed to Engine and Coroutines.
    /// </summary>
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextInstanceID = 1;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] readonly int instanceID = nextInstanceID++;
        [NonSerialized] string m_Name = string.Empty;
        [NonSerialized] public HideFlags hideFlags;

        public virtual string name { get => m_Name; set => m_Name = value; }

        public int GetInstanceID() => instanceID;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// Unity's overloaded equality: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && IsNull(this));
        public override int GetHashCode() => instanceID;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        /// <summary>
        /// The allowDestroyingAssets flag is ignored, and the call behaves exactly as
        /// DestroyImmediate(obj), unlike Unity, which refuses to destroy an asset unless the flag
        /// is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => DestroyImmediate(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Engine.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Engine.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Engine.Clone(original, parent, false, position, rotation);
        public static Object Instantiate(Object original) => Engine.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, false, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        /// Components (or game objects) of the type on active objects of the loaded scenes; no assets.
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool keepOnLoad;
        /// A prefab stand-in: it is not in a scene, gets no lifecycle calls, and is found by no search.
        [NonSerialized] internal bool isAsset;
        [NonSerialized] public string tag = "Untagged";
        [NonSerialized] public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Transform.name = name;
            this.components.Add(m_Transform);
            Engine.Register(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public override string name
        {
            get => base.name;
            set { base.name = value; foreach (var c in components) c.BaseName(value); }
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        public bool isStatic { get; set; }
        /// <summary>
        /// Every object reports the active scene here, unlike Unity, where scene is the scene the
        /// object belongs to and a prefab asset has no valid scene.
        /// </summary>
        public UnityEngine.SceneManagement.Scene scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var before = Engine.ActiveStates(this);
            m_ActiveSelf = value;
            Engine.ActivationChanged(this, before);
        }

        /// <summary>
        /// Only the strings are compared, unlike Unity, which logs an error when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) Engine.MakeRectTransform(this);
                return m_Transform;
            }
            Component c = Engine.CreateComponent(this, type);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components)
                if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public T GetComponentInChildren<T>() => m_Transform.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_Transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_Transform.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_Transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_Transform.GetComponentInParent<T>();

        /// The first active object with this name, or with this path of names ("A/B").
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    string first = path.Split('/')[0];
                    if (go.m_Transform.m_Parent == null && go.name == first)
                    {
                        Transform t = go.m_Transform.Find(path.Substring(first.Length).TrimStart('/'));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                else if (go.name == name) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => Engine.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        internal void BaseName(string n) => base.name = n;
        public override string name
        {
            get => m_GameObject != null ? m_GameObject.name : base.name;
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string t) => m_GameObject.tag == t;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => transform.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => transform.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>() => transform.GetComponentsInParentImpl<T>();
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        [NonSerialized] Vector3 m_LocalPosition = Vector3.zero;
        [NonSerialized] Quaternion m_LocalRotation = Quaternion.identity;
        [NonSerialized] Vector3 m_LocalScale = Vector3.one;

        internal void CopyLocal(Transform from)
        {
            m_LocalPosition = from.m_LocalPosition;
            m_LocalRotation = from.m_LocalRotation;
            m_LocalScale = from.m_LocalScale;
        }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public int GetSiblingIndex() => m_Parent != null ? m_Parent.m_Children.IndexOf(this) : Engine.RootIndex(this);
        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, unlike Unity, where SetSiblingIndex on a root
            // object reorders it among the scene's root objects.
            if (m_Parent == null) return;
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }
        public void DetachChildren() { foreach (var c in m_Children.ToArray()) c.SetParent(null, true); }
        public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            var before = Engine.ActiveStates(m_GameObject);
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (p != null && m_GameObject.keepOnLoad) m_GameObject.keepOnLoad = false;
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ActivationChanged(m_GameObject, before);
        }
        static float Div(float a, float b) => b == 0f ? a : a / b;

        /// A child by name, or by a path of names ("a/b"), inactive ones included.
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in cur.m_Children) if (c.name == part && !c.destroyed) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }
        public Transform FindChild(string n) => Find(n);

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.normalized; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition;
            set => m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation;
            set => m_LocalRotation = (m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale;
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Matrix4x4 localToWorldMatrix
            => (m_Parent != null ? m_Parent.localToWorldMatrix : Matrix4x4.identity) * Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(l.x, s.x), Div(l.y, s.y), Div(l.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => rotation * Vector3.Scale(lossyScale, v);

        public void Translate(Vector3 t) => position += rotation * t;
        public void Translate(Vector3 t, Space relativeTo) => position += relativeTo == Space.World ? t : rotation * t;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
        public void Rotate(Vector3 euler, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1E-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            if (includeInactive || m_GameObject.activeInHierarchy)
            {
                var c = m_GameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            foreach (var child in m_Children)
            {
                var r = child.GetComponentInChildren<T>(includeInactive);
                if (r != null) return r;
            }
            return default;
        }
        internal T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !m_GameObject.activeInHierarchy) return;
            list.AddRange(m_GameObject.GetComponents<T>());
            foreach (var child in m_Children) child.Collect(list, includeInactive);
        }
        /// <summary>
        /// Every ancestor is checked, active or not, unlike Unity, whose GetComponentInParent
        /// without includeInactive returns only components on active game objects.
        /// </summary>
        internal T GetComponentInParent<T>()
        {
            for (var t = this; t != null; t = t.m_Parent)
            {
                var c = t.m_GameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default;
        }
        /// <summary>
        /// Inactive ancestors contribute their components too, unlike Unity's GetComponentsInParent
        /// without includeInactive, which skips inactive game objects.
        /// </summary>
        internal T[] GetComponentsInParentImpl<T>()
        {
            var list = new List<T>();
            for (var t = this; t != null; t = t.m_Parent) list.AddRange(t.m_GameObject.GetComponents<T>());
            return list.ToArray();
        }
    }

    public enum Space { World = 0, Self = 1 }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_Enabled = true;
        [NonSerialized] internal bool awoken, started, enabledCalled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && !destroyed && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
                throw new Exception("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return Coroutines.Start(this, routine);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var args = m.GetParameters().Length == 0 ? new object[0] : new[] { value };
            return StartCoroutine((IEnumerator)m.Invoke(this, args));
        }
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(string methodName) => Coroutines.StopByName(this, methodName);
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = string.Empty;
            // Only Awake is invoked on the new instance, unlike Unity, which also calls OnEnable
            // when a ScriptableObject is created.
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(so, null);
            return so;
        }
    }
}
