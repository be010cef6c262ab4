/*
 * Keeps a portal's 2D position and converts it to a local position through GetWorldPosition, but
 * only in frames where the battle camera moved.
 */
using UnityEngine;

public class PortalVisual : ObjectVisual
{
    public Vector2 m_PortalPosition;

    public void SetPosition(Vector2 pos)
    {
        this.m_PortalPosition = pos;
    }

    private void Update()
    {
        if (Manager.Battle.IsCameraPositionChanged)
        {
            this.transform.localPosition = this.GetWorldPosition(this.m_PortalPosition);
        }
    }
}
