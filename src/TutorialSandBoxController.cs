using UnityEngine;

public class TutorialSandBoxController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// A value serialized in the inspector replaces this default of 2.
    /// </summary>
    public int m_ContentsIndex = 2;
    public TutorialSandBoxController()
    {
    }
}
