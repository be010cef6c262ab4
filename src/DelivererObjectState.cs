/*
 * Base for a projectile's layer-0 states; SetParent caches the owning state machine as a
 * DelivererObject in m_Object for subclasses.
 */
using UnityEngine;

public class DelivererObjectState : State
{
    #region Member Variable

    public DelivererObject     m_Object;

    #endregion


    #region Constructor

    public DelivererObjectState() : base()
    {
        m_Layer = 0;
    }

    public override void SetParent( StateMachine stateMachine )
    {
        base.SetParent( stateMachine );

        m_Object    = stateMachine as DelivererObject;
    }
    #endregion
}
