// Stand-in for NGUI's NGUITools helpers used by the scripts.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Instantiates the prefab (a blank object when it is missing) as a child of parent, with local position, rotation and scale reset.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject child = Object.Instantiate(prefab, parent.transform);
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;
        child.transform.localScale = Vector3.one;
        return child;
    }

    public static T AddMissingComponent<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if ((Object)component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    public static void DestroyChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(parent.GetChild(i).gameObject);
        }
    }
}
