/*
 * Holds only a public contents index, two by default, and has no behaviour.
 */
using UnityEngine;

public class TutorialSandBoxController : MonoBehaviour
{
    public int m_ContentsIndex = 2;
}
