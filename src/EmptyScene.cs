/*
 * Immediately loads the scene at build index 1 when started.
 */
using UnityEngine;

public class EmptyScene : MonoBehaviour
{
    void Start()
    {
        Application.LoadLevel(1);
    }
}
