/*
 * Base for a unit's layer-0 lifecycle states; SetParent caches the owning state machine as a
 * BattleObject so subclasses reach the unit through m_Object.
 */
using UnityEngine;

public class BattleObjectState : State
{
    #region Member Variable

    public BattleObject     m_Object;

    #endregion


    #region Constructor

    public BattleObjectState() : base()
    {
        m_Layer = 0;
    }

    public override void SetParent( StateMachine stateMachine )
    {
        base.SetParent( stateMachine );

        m_Object    = stateMachine as BattleObject;
    }
    #endregion
}
