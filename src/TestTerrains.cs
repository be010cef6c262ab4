/*
 * Places m_Count copies of m_LinePrefab under this object at start, spaced m_Size apart along
 * local x from zero.
 */
using UnityEngine;

public class TestTerrains : MonoBehaviour {

    public GameObject m_LinePrefab;
    public float m_Size;
    public int m_Count;

	void Start () {
        for(int i = 0; i < m_Count; i++)
        {
            GameObject go = GameObject.Instantiate(m_LinePrefab);
            go.transform.SetParent(transform);
            go.transform.localPosition = Vector3.right * m_Size * i;
        }
    }
	
	void Update () {
	
	}
}
