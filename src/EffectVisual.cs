/*
 * Places an effect's view at its field position every frame once it is linked to an EffectObject.
 */
using UnityEngine;

public class EffectVisual : ObjectVisual
{
    #region Member Variable

    public EffectObject    m_Object;
    public SpriteRenderer   m_MainSprite;


    protected Vector3   m_LastPosition;

    #endregion


    #region Constructor

    #endregion


    #region Visual Function

    public void Init()
    {
    }
    #endregion


    #region UnityFunc Function

    private void Update()
    {
        if( m_Object == null )
        {
            return;
        }

        m_States    = m_Object.StateString;

        Vector3     worldPosition       = GetWorldPosition( m_Object.m_Position );
        // Depth is fixed rather than taken from position: 400 / 8 is integer division giving 50,
        // so z is always 49.5.
        worldPosition.z                 = 400 / 8 - 0.5f;
        transform.localPosition         = worldPosition;
    }

    #endregion
}
