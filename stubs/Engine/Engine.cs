// Stand-in for the Unity engine's player loop, level loading, Application and Instantiate's
// cloning, with the scene files replaced by builders that a host registers (see player/).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host-facing part of the engine: levels, frames, messages.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> s_TimedDestroy = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<int, Action> s_Levels = new Dictionary<int, Action>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        internal static List<Component> s_Building;
        static int s_PendingLevel = -1;
        static AsyncOperation s_PendingOperation;

        public static int loadedLevel { get; private set; } = -1;
        public static bool isLoadingLevel { get { return s_PendingLevel >= 0; } }
        public static bool quitRequested { get; internal set; }

        /// <summary>Registers the code that builds level n (the stand-in for a scene file).</summary>
        public static void RegisterLevel(int level, Action builder) { s_Levels[level] = builder; }

        /// <summary>A prefab: an asset object outside every scene, only ever instantiated.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_IsPrefab = true;
            return go;
        }

        /// <summary>Destroys everything and forgets levels and time, as a new process has it.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToList())
                if (go.transform.parent == null)
                    DestroyNow(go);
            s_Objects.Clear();
            s_Components.Clear();
            s_Coroutines.Clear();
            s_ToDestroy.Clear();
            s_TimedDestroy.Clear();
            s_Levels.Clear();
            s_Building = null;
            s_PendingLevel = -1;
            loadedLevel = -1;
            quitRequested = false;
            Time.time = 0f;
            Time.deltaTime = 0f;
        }

        /// <summary>Loads level n now, as the player does with the first scene at start.</summary>
        public static void LoadLevelNow(int level)
        {
            foreach (GameObject go in s_Objects.ToList())
                if (go.transform.parent == null && !go.m_Kept && !go.m_IsPrefab && !go.m_Destroyed)
                    DestroyNow(go);
            s_PendingLevel = -1;
            loadedLevel = level;
            s_Building = new List<Component>();
            s_Levels[level]();
            List<Component> built = s_Building;
            s_Building = null;
            foreach (Component c in built)
                FillSerializedFields(c);
            foreach (Component c in built)
                if (!c.m_Destroyed && c.gameObject.activeInHierarchy)
                    Awaken(c);
            SendToAll("OnLevelWasLoaded", level);
            if (s_PendingOperation != null)
                s_PendingOperation.isDone = true;
            s_PendingOperation = null;
        }

        internal static AsyncOperation RequestLevel(int level)
        {
            s_PendingLevel = level;
            s_PendingOperation = new AsyncOperation();
            return s_PendingOperation;
        }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, end of frame, destroys, level load.</summary>
        public static void Frame(float deltaTime)
        {
            // No FixedUpdate or physics step runs in this loop. Queued destroys also happen only
            // after the end-of-frame coroutines, whereas Unity's player loop calls FixedUpdate and
            // removes destroyed objects before rendering, ahead of WaitForEndOfFrame.
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (Behaviour b in Behaviours())
                if (!b.m_Started && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    Call(b, "Start", null);
                }
            foreach (Behaviour b in Behaviours())
                if (b.m_Started && b.isActiveAndEnabled)
                    Call(b, "Update", null);
            ResumeCoroutines(false);
            foreach (Behaviour b in Behaviours())
                if (b.m_Started && b.isActiveAndEnabled)
                    Call(b, "LateUpdate", null);
            ResumeCoroutines(true);
            foreach (KeyValuePair<float, Object> timed in s_TimedDestroy.ToList())
                if (timed.Key <= Time.time)
                {
                    s_TimedDestroy.Remove(timed);
                    s_ToDestroy.Add(timed.Value);
                }
            List<Object> doomed = s_ToDestroy.ToList();
            s_ToDestroy.Clear();
            foreach (Object o in doomed)
                DestroyNow(o);
            if (s_PendingLevel >= 0)
                LoadLevelNow(s_PendingLevel);
            Input.EndFrame();
        }

        /// <summary>Runs frames of a fixed length for the given time.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            for (float t = 0f; t < seconds - deltaTime * 0.5f && !quitRequested; t += deltaTime)
                Frame(deltaTime);
        }

        /// <summary>Sends a message to every component of every active object (OnApplicationPause, OnApplicationQuit).</summary>
        public static void SendToAll(string message, object value = null)
        {
            foreach (Component c in s_Components.ToList())
                if (c is MonoBehaviour && !c.m_Destroyed && c.gameObject.activeInHierarchy)
                    Call(c, message, value);
        }

        static List<Behaviour> Behaviours() { return s_Components.OfType<Behaviour>().ToList(); }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToList())
                if (!c.m_Done && c.EndOfFrame == endOfFrame && c.Ready)
                    c.Step();
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (type == typeof(GameObject))
                return s_Objects.Where(g => g.activeInHierarchy).ToList();
            return s_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).ToList();
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
                foreach (Transform child in list[i].transform.m_Children)
                    list.Add(child.gameObject);
            return list;
        }

        internal static IEnumerable<Type> RequiredTypes(Attribute requirement)
        {
            return requirement.GetType().GetFields().Where(f => f.FieldType == typeof(Type)).Select(f => (Type)f.GetValue(requirement))
                .Concat(requirement.GetType().GetProperties().Where(p => p.PropertyType == typeof(Type)).Select(p => (Type)p.GetValue(requirement)))
                .Where(t => t != null).Distinct();
        }

        /// <summary>A component was added: while a level is built it waits; otherwise it is filled and awoken now.</summary>
        internal static void Added(Component c)
        {
            s_Components.Add(c);
            if (s_Building != null)
            {
                s_Building.Add(c);
                return;
            }
            FillSerializedFields(c);
            if (c.gameObject.activeInHierarchy)
                Awaken(c);
        }

        static void Awaken(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.m_Awoken)
                return;
            b.m_Awoken = true;
            Call(b, "Awake", null);
            if (b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
                Call(b, "OnEnable", null);
        }

        /// <summary>Makes a change that may activate or deactivate root's hierarchy, then sends what changed.</summary>
        internal static void ChangeActivation(GameObject root, Action change)
        {
            List<GameObject> subtree = Subtree(root);
            bool[] before = subtree.Select(g => g.activeInHierarchy).ToArray();
            change();
            ActivationChanged(subtree, before);
        }

        internal static void ActivationChanged(List<GameObject> subtree, bool[] before)
        {
            for (int i = 0; i < subtree.Count; i++)
            {
                bool now = subtree[i].activeInHierarchy;
                if (now == before[i])
                    continue;
                foreach (Behaviour b in subtree[i].m_Components.OfType<Behaviour>().ToList())
                {
                    if (b.m_Destroyed)
                        continue;
                    if (now && !b.m_Awoken)
                        Awaken(b);
                    else if (b.m_Enabled && b.m_Awoken)
                        Call(b, now ? "OnEnable" : "OnDisable", null);
                }
                if (!now)
                    foreach (Coroutine c in s_Coroutines)
                        if (c.m_Owner.gameObject == subtree[i])
                            c.m_Done = true;
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null))
                return;
            if (delay > 0f)
                s_TimedDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
            else if (!s_ToDestroy.Contains(obj))
                s_ToDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
                return;
            if (obj is GameObject go)
            {
                List<GameObject> subtree = Subtree(go);
                foreach (GameObject g in subtree)
                    foreach (Component c in g.m_Components.ToList())
                        DestroyComponent(c, g.activeInHierarchy);
                foreach (GameObject g in subtree)
                {
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
                if (go.transform.m_Parent != null)
                    go.transform.m_Parent.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Component comp)
            {
                // Unity refuses to destroy a Transform and logs an error, but in this stub the
                // whole object and its children go instead.
                if (comp is Transform)
                    DestroyNow(comp.gameObject);
                else
                {
                    DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                    comp.gameObject.m_Components.Remove(comp);
                }
            }
            else
                obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.m_Destroyed)
                return;
            if (c is Behaviour b && b.m_Awoken)
            {
                if (active && b.m_Enabled)
                    Call(b, "OnDisable", null);
                Call(b, "OnDestroy", null);
            }
            c.m_Destroyed = true;
            s_Components.Remove(c);
            foreach (Coroutine co in s_Coroutines)
                if (co.m_Owner == c)
                    co.m_Done = true;
        }

        /// <summary>Calls a message method by name (any visibility, base classes too); logs what it throws.</summary>
        internal static object Call(Component target, string methodName, object value)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName);
            if (method == null)
                return null;
            try
            {
                ParameterInfo[] ps = method.GetParameters();
                return method.Invoke(target, ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string methodName)
        {
            string key = type.FullName + ":" + methodName;
            if (s_Methods.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == methodName && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            s_Methods[key] = found;
            return found;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f))
                        yield return f;
        }

        /// <summary>
        /// The stand-in for the scene and prefab files: a serialized list left null becomes empty, a
        /// string empty, and a reference to a GameObject or Component a blank placeholder child named
        /// after the field (a component of that type on this object or an ancestor is reused first).
        /// </summary>
        internal static void FillSerializedFields(Component c)
        {
            if (c.m_Destroyed || c is Transform)
                return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Engine).Assembly && f.DeclaringType.Namespace == "UnityEngine")
                    continue;
                object value = f.GetValue(c);
                if (value is Object o ? o != null : value != null)
                    continue;
                Type type = f.FieldType;
                // An unassigned reference gets a new placeholder object here where Unity would
                // leave it null, so code that tests such a field for null never finds it empty.
                if (type == typeof(GameObject))
                    f.SetValue(c, Child(f.Name, c.transform));
                else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    Component found = FindInParents(c.transform, type);
                    if (found == null)
                    {
                        GameObject child = Child(f.Name, c.transform);
                        found = type == typeof(Transform) ? child.transform : child.AddComponent(type);
                    }
                    f.SetValue(c, found);
                }
                else if (!typeof(Object).IsAssignableFrom(type))
                    f.SetValue(c, EmptyValue(type, 0));
            }
        }

        /// <summary>A blank object under parent (at the root when parent is null).</summary>
        internal static GameObject Child(string name, Transform parent)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child;
        }

        static Component FindInParents(Transform t, Type type)
        {
            for (; t != null; t = t.parent)
            {
                Component found = t.gameObject.GetComponent(type);
                if (found != null)
                    return found;
            }
            return null;
        }

        static object EmptyValue(Type type, int depth)
        {
            if (type == typeof(string))
                return string.Empty;
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            if (type.IsClass && type.IsSerializable && depth < 4 && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object value = Activator.CreateInstance(type);
                foreach (FieldInfo f in SerializedFields(type))
                    if (f.GetValue(value) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                        f.SetValue(value, EmptyValue(f.FieldType, depth + 1));
                return value;
            }
            return null;
        }
    }

    /// <summary>Instantiate: clones a hierarchy and points references inside it at the clones.</summary>
    static class Cloner
    {
        /// <summary>A clone of original's hierarchy under parent; a missing (null) prefab gives a blank object.</summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            // Unity's Instantiate throws ArgumentException for a null original, but this stub
            // returns a blank object instead.
            if (original == null)
                return Engine.Child("New Game Object", parent);
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> sources = Engine.Subtree(original);
            List<Component> created = new List<Component>();
            foreach (GameObject src in sources)
            {
                GameObject copy = new GameObject(src == original ? src.name + "(Clone)" : src.name);
                copy.m_ActiveSelf = src.m_ActiveSelf;
                copy.hideFlags = src.hideFlags;
                map[src] = copy;
                map[src.transform] = copy.transform;
                if (src != original)
                {
                    Transform p = (Transform)map[src.transform.parent];
                    copy.transform.m_Parent = p;
                    p.m_Children.Add(copy.transform);
                }
                foreach (Component c in src.m_Components)
                {
                    if (c is Transform || c.m_Destroyed)
                        continue;
                    Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.m_GameObject = copy;
                    copy.m_Components.Add(cc);
                    Engine.s_Components.Add(cc);
                    map[c] = cc;
                    created.Add(cc);
                }
            }
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map, 0);
            GameObject root = (GameObject)map[original];
            // Only the original root's local position, rotation and scale were copied. With a null
            // parent, a clone of a nested original therefore sits at those local values in world
            // space, whereas Unity's Instantiate(original) keeps the original's world position and
            // rotation.
            root.transform.SetParent(parent, false);
            if (Engine.s_Building != null)
                Engine.s_Building.AddRange(created);
            else if (root.activeInHierarchy)
            {
                List<GameObject> subtree = Engine.Subtree(root);
                Engine.ActivationChanged(subtree, subtree.Select(g => false).ToArray());
            }
            return root;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Engine.SerializedFields(from.GetType()))
                if (Copyable(f.FieldType))
                    f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        /// <summary>What the engine serializes; other fields keep the clone's own initial value.</summary>
        static bool Copyable(Type type)
        {
            if (type.IsArray)
                return type.GetArrayRank() == 1 && Copyable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Copyable(type.GetGenericArguments()[0]);
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || (type.IsClass && type.IsSerializable && !type.IsGenericType);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsValueType || value is string)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (type.IsSerializable && depth < 8)
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map, depth + 1);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!Engine.IsSerialized(f) && f.DeclaringType == type)
                        f.SetValue(copy, f.GetValue(value));
                return copy;
            }
            return value;
        }
    }

    public static class Application
    {
        static string s_DataPath;

        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always LinuxPlayer whatever the host system, unlike Unity, which reports the running
        /// platform, so isMobilePlatform is always false here.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static int loadedLevel { get { return Engine.loadedLevel; } }
        public static bool isLoadingLevel { get { return Engine.isLoadingLevel; } }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only Korean and Japanese are told apart, and every other culture gives English,
                // whereas Unity reports the device's own language or Unknown.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ko": return SystemLanguage.Korean;
                    case "ja": return SystemLanguage.Japanese;
                    default: return SystemLanguage.English;
                }
            }
        }

        /// <summary>A folder beside the program, or the one GAME_DATA_PATH names.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(AppContext.BaseDirectory, "SaveData");
                if (path != s_DataPath)
                {
                    Directory.CreateDirectory(path);
                    s_DataPath = path;
                }
                return path;
            }
        }

        /// <summary>
        /// No index check is made here. An index with no registered builder throws
        /// KeyNotFoundException when the frame ends and LoadLevelNow runs, whereas Unity logs an
        /// error and loads nothing.
        /// </summary>
        public static void LoadLevel(int index) { Engine.RequestLevel(index); }
        public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLevel(index); }
        /// <summary>
        /// Only logs the address, whereas Unity's player hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            // Nothing shuts down in this stub. The message goes out and the flag only stops Run,
            // while later calls to Frame still run, whereas Unity's player ends.
            Engine.SendToAll("OnApplicationQuit");
            Engine.quitRequested = true;
        }
    }
}
