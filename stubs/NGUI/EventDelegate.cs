// Stand-in for NGUI's EventDelegate: a method on a target component, named so a scene can wire it, or a callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [NonSerialized] Callback mCallback;

    public EventDelegate()
    {
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public EventDelegate(Callback callback)
    {
        mCallback = callback;
    }

    /// <summary>Runs the callback, or the target's parameterless method of that name (any visibility); a destroyed target does nothing.</summary>
    public void Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName))
        {
            return;
        }
        for (Type type = mTarget.GetType(); type != null; type = type.BaseType)
        {
            MethodInfo method = type.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (method != null)
            {
                ((Action)Delegate.CreateDelegate(typeof(Action), mTarget, method))();
                return;
            }
        }
        Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate eventDelegate = new EventDelegate(callback);
        list.Add(eventDelegate);
        return eventDelegate;
    }

    public static void Execute(List<EventDelegate> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Execute();
        }
    }
}
