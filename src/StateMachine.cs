/*
 * Runs states as a stack indexed by layer: each State reports its own layer, and a machine holds
 * at most one state per layer, with layer 0 at the bottom. SetState either pushes a state onto the
 * next free layer or replaces a layer and ends everything above it. Ended state objects are
 * recycled through a pool per type; the pool is static, so every machine shares it. OnUpdate lets
 * each active state request a transition by returning a type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
public class State
{
    public int m_Layer;
    protected StateMachine m_Parent;

    public int Layer { get { return m_Layer; } }

    public virtual void SetParent( StateMachine stateMachine )
    {
        m_Parent = stateMachine;
    }

    public virtual void OnBegin() { }
    public virtual Type OnState() { return null; }
    public virtual void OnEnd() { }
}

public class StateMachine
{
    public bool m_TraceLog = false;
    static Dictionary<Type, Queue<State>> m_StatePools = new Dictionary<Type, Queue<State>>();
    protected List<State> m_CurrentStates;

    public virtual void Init()
    {
        if (m_CurrentStates == null)
        {
            m_CurrentStates = new List<State>();
        }
        m_CurrentStates.Clear();
        if (m_StatePools == null)
        {
            m_StatePools = new Dictionary<Type, Queue<State>>();
        }
    }

    /// <summary>
    /// Returns null when no state occupies the layer.
    /// </summary>
    public Type CurrentState(int layer = 0)
    {
        if (m_CurrentStates.Count <= layer)
        {
            return null;
        }
        return m_CurrentStates[layer].GetType();
    }

    protected List<string> m_StateStrings = new List<string>();
    public List<string> StateString
    {
        get { return m_StateStrings; }
    }

    public void SetState(Type nextStateType, bool force = false)
    {
        if (m_StatePools.ContainsKey(nextStateType) == false)
        {
            m_StatePools.Add(nextStateType, new Queue<State>());
        }
        if (m_StatePools[nextStateType].Count == 0)
        {
            m_StatePools[nextStateType].Enqueue(Activator.CreateInstance(nextStateType) as State);
        }
        // Pooled instances are reused as they are; only SetParent and OnBegin run before a reused
        // state becomes active.
        State nextState = m_StatePools[nextStateType].Dequeue();

        int nextLayer = nextState.Layer;
        Type currentStateType = null;

        // A state whose layer equals the current count is pushed on top without ending anything.
        if (m_CurrentStates.Count == nextLayer)
        {
            m_CurrentStates.Add(nextState);

            m_CurrentStates[nextLayer].SetParent(this);
            m_CurrentStates[nextLayer].OnBegin();

        }
        else if (m_CurrentStates.Count > nextLayer)
        {
            currentStateType = m_CurrentStates[nextLayer].GetType();
            // Re-entering the active type on the same layer is ignored unless force is set.
            if (currentStateType == nextStateType && force == false)
            {
                return;
            }

            // Ends the target layer and every higher one, returning each to its type's pool. The
            // higher slots are nulled and removed, and the target slot is overwritten below. For
            // example, with three layers, setting a layer-1 state ends layers 1 and 2 and leaves
            // two layers.
            for (int i = nextLayer; i < m_CurrentStates.Count; i++)
            {
                if (m_CurrentStates[i] != null)
                {
                    
                    m_CurrentStates[i].OnEnd();
                    Type stateType = m_CurrentStates[i].GetType();
                    if (m_StatePools.ContainsKey(stateType) == false)
                    {
                        m_StatePools.Add(stateType, new Queue<State>());
                    }
                    m_StatePools[stateType].Enqueue(m_CurrentStates[i]);
                }
                
                if (nextLayer < i)
                {
                    m_CurrentStates[i] = null;
                }
            }
            m_CurrentStates.RemoveAll(obj => obj == null);

            m_CurrentStates[nextLayer] = nextState;
            m_CurrentStates[nextLayer].SetParent(this);
            m_CurrentStates[nextLayer].OnBegin();

            if (m_TraceLog)
            {
                Debug.Log(string.Format("{0} StateChange [ {1} -> {2} ]", this.GetType().ToString(), currentStateType.ToString(), nextStateType.ToString()));
            }
        }
        else
        {
            // A layer above the current count cannot be reached without the layers below it, so
            // the stack is left as is and logged.
            string log = nextStateType.Name + " is Called via unmatched States.\n";
            List<string> stateStrings = StateString;
            for (int i = 0; i < stateStrings.Count; i++)
            {
                log += stateStrings[i] + "\n";
            }
            Debug.LogError(log);
        }

        // Resizes the debug strings to the layer count and rewrites each one as layer:type.
        if (m_StateStrings.Count > m_CurrentStates.Count)
        {
            m_StateStrings.RemoveRange(m_CurrentStates.Count, m_StateStrings.Count - m_CurrentStates.Count);
        }
        else
        {
            while (m_StateStrings.Count < m_CurrentStates.Count)
            {
                m_StateStrings.Add(string.Empty);
            }
        }

        for (int i = 0; i < m_CurrentStates.Count; i++)
        {
            m_StateStrings[i] = string.Format("{0}:{1}", i, m_CurrentStates[i].GetType());
        }
    }

    public virtual void ProfileAfterWorks()
    {
    }

    public virtual void OnUpdate()
    {
        // Runs from the top layer down, and after a transition i is clamped to the new count. If
        // layer 2 switches layer 0, the stack shrinks to one, i becomes 1, and the new layer-0
        // state also runs in this update.
        for (int i = m_CurrentStates.Count - 1; i >= 0; i--)
        {
            Type state = m_CurrentStates[i].OnState();
            if (state != null)
            {
                SetState(state);
                i = Math.Min(i, m_CurrentStates.Count);
            }
        }
    }
}
