/*
 * Short-lived visual effect at a field position. Init initialises its visual and starts the Init,
 * Alive, Dying, ReadyToRemove chain, which returns the visual under ProfileIndex at the end.
 */
using UnityEngine;

public class EffectObject : LogicObject
{
    #region Member Variable

    protected EffectVisual      m_Visual;

    public Vector2  m_Position;


    /// <summary>
    /// Stays -1 until set through ProfileIndex.
    /// </summary>
    protected int           m_ProfileIndex  = -1;

    #endregion


    #region Property

    public EffectVisual Visual
    {
        get { return m_Visual; }
        set
        {
            m_Visual    = value;
            m_Visual.m_Object = this;
        }
    }

    public int ProfileIndex
    {
        get { return m_ProfileIndex; }
        set { m_ProfileIndex = value; }
    }
    #endregion

    #region Logic Function

    public override void Init()
    {
        base.Init();

        m_Visual.Init();

        SetState( typeof( EffectObjectState_Init ), false );
    }
    #endregion
}
