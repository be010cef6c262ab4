/*
 * Base for an effect's layer-0 states; SetParent caches the owning state machine as an
 * EffectObject in m_Object.
 */
using UnityEngine;

public class EffectObjectState : State
{
    #region Member Variable

    public EffectObject     m_Object;

    #endregion


    #region Constructor

    public EffectObjectState() : base()
    {
        m_Layer = 0;
    }

    public override void SetParent( StateMachine stateMachine )
    {
        base.SetParent( stateMachine );

        m_Object    = stateMachine as EffectObject;
    }
    #endregion
}
