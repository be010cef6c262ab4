/*
 * Builds a curved line from a pool of prefab copies placed along two joined cubic Bézier segments,
 * in edit mode and at runtime. Draw resizes the pool to m_SegmentCount, creates any missing handle
 * or anchor objects, then places every copy through UpdateLineShape. Update polls both VectorPoint
 * anchors and re-places the copies only when one reports a change. All positions are local to the
 * line's transform, and a VectorPoint's control points are its center plus its handles' local
 * offsets.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[ExecuteInEditMode]
public class VectorLine : MonoBehaviour
{
    public GameObject m_SegementPrefab;
    public GameObject m_FirstHandle;
    public VectorPoint m_MidPoint;
    public VectorPoint m_EndPoint;

    /// <summary>
    /// Half of the copies go to each segment; zero or less makes Draw destroy the whole pool.
    /// </summary>
    public int m_SegmentCount = 100;

    [HideInInspector]
    public List<GameObject> m_LineCircles = new List<GameObject>();

    public void Draw()
    {
        // Unity's == reports destroyed objects as null, so entries deleted elsewhere are dropped
        // before resizing.
        m_LineCircles.RemoveAll(
            delegate (GameObject obj) //AOT-friendly null object removal method
            {
                return obj == null;
            });
        while (m_LineCircles.Count > m_SegmentCount)//destroy redundant circles
        {
			DestroyImmediate(m_LineCircles[ m_LineCircles.Count - 1]);
            m_LineCircles.RemoveAt(m_LineCircles.Count - 1);
        }


        if (m_FirstHandle == null)//init new cirlce points
        {
            m_FirstHandle = new GameObject("Handle");
            m_FirstHandle.transform.SetParent(transform);
            m_FirstHandle.transform.localScale = Vector3.one;
            m_FirstHandle.transform.localPosition = Vector3.zero;
        }
        // The midpoint gets both handles and the end point only a left one; with every handle at
        // zero offset each control point sits on an anchor, so each half starts out straight.
        if (m_MidPoint == null)
        {
            GameObject temp = new GameObject("MidPoint");
            m_MidPoint = temp.AddComponent<VectorPoint>();
            m_MidPoint.transform.SetParent(transform);
            m_MidPoint.transform.localScale = Vector3.one;
            // A Vector2 leaves z at 0, so the anchors stay in the line's plane.
            m_MidPoint.transform.localPosition = new Vector2(.15f, -.15f);
            m_MidPoint.Init(true);
        }
        if (m_EndPoint == null)
        {
            GameObject temp = new GameObject("EndPoint");
            m_EndPoint = temp.AddComponent<VectorPoint>();
            m_EndPoint.transform.SetParent(transform);    
            m_EndPoint.transform.localScale = Vector3.one;
            m_EndPoint.transform.localPosition = new Vector2(0f, -.3f);

            m_EndPoint.Init (false);
        }


        while (m_LineCircles.Count < m_SegmentCount)//init request new circles
        {
            GameObject circle = GameObject.Instantiate(m_SegementPrefab) as GameObject;
            circle.hideFlags = HideFlags.HideInHierarchy;
            circle.transform.SetParent(transform);
            circle.transform.localScale = Vector3.one;
            m_LineCircles.Add(circle);
        }
        UpdateLineShape();
    }

    [ExecuteInEditMode]
    void Update()
    {
        if (m_MidPoint == null || m_EndPoint == null)
            return;
        // IsModified refreshes its snapshot when read, and || skips the end point when the
        // midpoint changed, so an end-point change in that frame is reported again on a later
        // frame, giving one extra rebuild.
        bool doRebuild = m_MidPoint.IsModified || m_EndPoint.IsModified;
        if (doRebuild)
            UpdateLineShape();
    }

    void UpdateLineShape()
    {
        // The loop runs over the pool while t is scaled by m_SegmentCount, so the two agree only
        // after Draw has resized the pool.
        for (int i = 0; i < m_LineCircles.Count; i++)
        {
            float t = 0;
            Vector3 pos = Vector3.zero;
            // With 100 copies, i 0..49 gives t 0 to 0.98 on the first segment and i 50..99 the
            // same t values on the second, so t never reaches 1; with 5 copies t runs 0, 0.4, 0.8,
            // then 0.2, 0.6.
            if (i < m_SegmentCount * .5f)
            {
                t = i / (m_SegmentCount * .5f);
                // Runs from the line's origin, through the first handle and the midpoint's left
                // control point, to the midpoint center.
                pos = GetBezierPoint(t, Vector2.zero, m_FirstHandle.transform.localPosition, m_MidPoint.Left, m_MidPoint.Center);
            }
            else
            {
                float k = i - m_SegmentCount * .5f;
                t = k / (m_SegmentCount * .5f);
                // Runs from the midpoint center through its right control point and the end
                // point's left one to the end center.
                pos = GetBezierPoint(t, m_MidPoint.Center, m_MidPoint.Right, m_EndPoint.Left, m_EndPoint.Center);
            }
            m_LineCircles[i].transform.localPosition = pos;
        }
    }
    /// <summary>
    /// Power form of the cubic: a, b, c (d, e, f for y) multiply t, t squared and t cubed, so t 0
    /// gives p0 and t 1 gives p3. With x values 0, 1, 1, 0: a is 3, b is -3, c is 0, and x at t 0.5
    /// is 0.75.
    /// </summary>
    Vector2 GetBezierPoint(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
    {
        float a = 3 * (p1.x - p0.x);
        float b = 3 * (p2.x - p1.x) - a;
        float c = p3.x - p0.x - a - b;
        float d = 3 * (p1.y - p0.y);
        float e = 3 * (p2.y - p1.y) - d;
        float f = p3.y - p0.y - d - e;


        float tpow3 = t * t * t;
        float tpow2 = t * t;
        float x = c * tpow3 + b * tpow2 + a * t + p0.x;//cubic spline in x
        float y = f * tpow3 + e * tpow2 + d * t + p0.y;//cubic spline in y
        return new Vector2(x, y);
    }
}
[ExecuteInEditMode]
public class VectorPoint : MonoBehaviour
{
    public GameObject m_LeftHandle;
    public GameObject m_RightHandle;
    protected float m_Rotation;
    /// <summary>
    /// Last seen center, left handle and right handle positions, in that order, compared in x and y
    /// only.
    /// </summary>
    protected Vector2[] m_LastPositions = new Vector2[3];

    /// <summary>
    /// Compares against the snapshot and then overwrites it, so a second read in one frame returns
    /// false; m_LeftHandle must already exist, as Init ensures. Turning the point about z also
    /// counts as a change.
    /// </summary>
    public bool IsModified
    {
        get
        {
            bool changed = m_LastPositions[0].x != transform.localPosition.x || m_LastPositions[0].y != transform.localPosition.y || m_LastPositions[1].x != m_LeftHandle.transform.localPosition.x || m_LastPositions[1].y != m_LeftHandle.transform.localPosition.y || m_Rotation != transform.localRotation.eulerAngles.z;
            if (m_RightHandle != null)
            {
                changed = changed || m_LastPositions[2].x != m_RightHandle.transform.localPosition.x || m_LastPositions[2].y != m_RightHandle.transform.localPosition.y;
                m_LastPositions[2] = m_RightHandle.transform.localPosition;
            }

            m_Rotation = transform.localRotation.eulerAngles.z;
            m_LastPositions[0] = transform.localPosition;
            m_LastPositions[1] = m_LeftHandle.transform.localPosition;

            return changed;
        }
    }
    public Vector2 Center
    {
        get
        {
            return transform.localPosition;
        }
    }
    public Vector2 Right
    {
        get
        {
            if (m_RightHandle == null)
                return Vector2.zero;
            return (Vector2)transform.localPosition + (Vector2)m_RightHandle.transform.localPosition;
        }
    }
    public Vector2 Left
    {
        get
        {
            if (m_LeftHandle == null)
                return Vector2.zero;
            return (Vector2)transform.localPosition + (Vector2)m_LeftHandle.transform.localPosition;
        }
    }

    /// <summary>
    /// Creates fresh handle children at zero offset, so Left and Right equal Center until the
    /// handles are moved.
    /// </summary>
    public void Init(bool needAllHandles = false)
    {
        m_LeftHandle = new GameObject("Left_Handle");
        m_LeftHandle.transform.SetParent(transform);
        m_LeftHandle.transform.localScale = Vector3.one;
        m_LeftHandle.transform.localPosition = Vector3.zero;
        if (needAllHandles)
        {
            m_RightHandle = new GameObject("Right_Handle");
            m_RightHandle.transform.SetParent(transform);
            m_RightHandle.transform.localScale = Vector3.one;
            m_RightHandle.transform.localPosition = Vector3.zero;
        }
    }



    void OnDrawGizmos()
    {
        Gizmos.DrawSphere(transform.position, .001f);//center
        if (m_LeftHandle != null)
        {
            Gizmos.DrawCube(m_LeftHandle.transform.position, Vector3.one * .005f);
            Gizmos.DrawLine(m_LeftHandle.transform.position, transform.position);
        }
        if (m_RightHandle != null)
        {
            Gizmos.DrawCube(m_RightHandle.transform.position, Vector3.one * .005f);
            Gizmos.DrawLine(m_RightHandle.transform.position, transform.position);
        }
    }




}
