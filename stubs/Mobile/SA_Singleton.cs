// Stand-in for the mobile services package's SA_Singleton: one component of type T on a kept object, created on first use.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T s_Instance;

    /// <summary>The instance, created on a new object kept by DontDestroyOnLoad when there is none (or it was destroyed).</summary>
    public static T Instance
    {
        get
        {
            if ((Object)s_Instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<T>();
            }
            return s_Instance;
        }
    }

    public static bool HasInstance
    {
        get { return (Object)s_Instance != null; }
    }
}
