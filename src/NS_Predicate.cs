/*
 * Declares an empty class that holds no state and has only a parameterless constructor.
 */
using UnityEngine;
public class NS_Predicate
{
    public NS_Predicate()
    {
    }
}
