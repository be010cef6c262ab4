/*
 * Declares an empty class that holds no state and has only a parameterless constructor.
 */
using UnityEngine;

public class CK_Query
{
    public CK_Query()
    {
    }
}
