/*
 * Terminal unit state; on entry it returns the visual's GameObject to the entity manager under the
 * unit's profile index.
 */
using UnityEngine;

public class BattleObjectState_ReadyToRemove : BattleObjectState
{
    #region Member Variable

    #endregion


    #region Constructor

    #endregion


    #region State Function

    public override void OnBegin()
    {
        base.OnBegin();

        ManagerEssential.Entity.ReturnCharacterVisual( m_Object.m_ProfileIndex, m_Object.Visual.gameObject );
    }

    #endregion
}
