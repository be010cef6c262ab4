/*
 * Builds state machines by reflection from a type or a type name, keeps each one in a list, and
 * calls its Init before returning it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EntityManagerEssential : MonoBehaviour
{
    protected Dictionary<Type, Dictionary<int, Queue<GameObject>>> m_ObjectPool = new Dictionary<Type, Dictionary<int, Queue<GameObject>>>();
    protected List<StateMachine> m_StateMachines = new List<StateMachine>();

    public StateMachine CreateStateMachine(string machineTypeName)
    {
        // An unresolvable name makes Type.GetType return null, which the overload below cannot
        // instantiate.
        return CreateStateMachine(Type.GetType(machineTypeName));
    }

    public StateMachine CreateStateMachine(Type type)
    {
        StateMachine newMachine = Activator.CreateInstance(type) as StateMachine;

        m_StateMachines.Add( newMachine );
        newMachine.Init();
        return newMachine;
    }
}
