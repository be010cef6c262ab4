// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, ScriptableObject and coroutines. Does the real work (hierarchy,
// cloning with reference remapping, destroyed-is-null, messages by name); Engine.cs runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        internal bool m_Destroyed;
        internal string m_Name = string.Empty;

        public string name { get { return GetName(); } set { SetName(value); } }
        public HideFlags hideFlags { get; set; }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        /// <summary>
        /// Returns identity hash codes, which, unlike Unity's instance IDs, are not guaranteed to
        /// differ between two live objects.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return GetInstanceID(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static GameObject Instantiate(GameObject original) { return Cloner.Clone(original, null); }
        public static GameObject Instantiate(GameObject original, Transform parent) { return Cloner.Clone(original, parent); }

        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.m_Kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll(typeof(T)).Cast<T>().ToArray(); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Kept;
        internal bool m_IsPrefab;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            m_Name = name;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            transform = t;
            Engine.s_Objects.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf)
                    return false;
                Transform p = transform.parent;
                return p == null ? !m_IsPrefab : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            Engine.ChangeActivation(this, () => m_ActiveSelf = value);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Engine.Subtree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in Engine.RequiredTypes(req))
                    if (GetComponent(needed) == null)
                        AddComponent(needed);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.Added(c);
            return c;
        }

        /// <summary>
        /// The options argument is ignored here, so nothing is logged when no component has the
        /// method, whereas Unity logs an error under RequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour && !c.m_Destroyed)
                    Engine.Call(c, methodName, value);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }

        internal override string GetName() { return m_GameObject.name; }
        internal override void SetName(string value) { m_GameObject.name = value; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal bool m_Awoken;
        internal bool m_Started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (m_Awoken && gameObject.activeInHierarchy)
                {
                    Engine.Call(this, value ? "OnEnable" : "OnDisable", null);
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.s_Coroutines.Add(c);
            c.Step();
            return c;
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            // When no method of that name exists, Call gives null and a coroutine that is already
            // finished comes back silently, while Unity logs an error that the coroutine could not
            // be started.
            return StartCoroutine((IEnumerator)Engine.Call(this, methodName, value));
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs in this stub, whereas Unity's CreateInstance also calls Awake
        /// and OnEnable on the new object.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    public class Transform : Component
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = (m_Parent == null ? point : m_Parent.InverseTransformPoint(point)) - m_LocalPosition;
            p = Quaternion.Inverse(m_LocalRotation) * p;
            return new Vector3(Divide(p.x, m_LocalScale.x), Divide(p.y, m_LocalScale.y), Divide(p.z, m_LocalScale.z));
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        /// <summary>
        /// No OnTransformParentChanged or OnTransformChildrenChanged message is sent from here,
        /// unlike Unity, which sends them when a parent changes.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (m_Parent == newParent)
                return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Engine.ChangeActivation(gameObject, () =>
            {
                if (m_Parent != null)
                    m_Parent.m_Children.Remove(this);
                m_Parent = newParent;
                if (newParent != null)
                    newParent.m_Children.Add(this);
                if (worldPositionStays)
                {
                    position = pos;
                    rotation = rot;
                    Vector3 ps = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                    m_LocalScale = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
                }
            });
        }

        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up); }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>One running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;
        internal float m_WakeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Done = routine == null;
            if (routine != null)
                m_Stack.Push(routine);
        }

        internal bool EndOfFrame { get { return m_Wait is WaitForEndOfFrame; } }

        internal bool Ready
        {
            get
            {
                if (m_Wait is WaitForSeconds)
                    return Time.time >= m_WakeTime;
                if (m_Wait is Coroutine c)
                    return c.m_Done;
                if (m_Wait is AsyncOperation op)
                    return op.isDone;
                return true;
            }
        }

        internal void Step()
        {
            while (!m_Done)
            {
                if (m_Owner.m_Destroyed || !m_Owner.gameObject.activeInHierarchy)
                {
                    m_Done = true;
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                        m_Done = true;
                    continue;
                }
                m_Wait = top.Current;
                if (m_Wait is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (m_Wait is WaitForSeconds w)
                    m_WakeTime = Time.time + w.m_Seconds;
                return;
            }
        }
    }
}
