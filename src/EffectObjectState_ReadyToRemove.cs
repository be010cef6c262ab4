/*
 * Terminal effect state; on entry it returns the visual's GameObject to the entity manager under
 * the effect's profile index.
 */
using UnityEngine;

public class EffectObjectState_ReadyToRemove : EffectObjectState
{
    #region Member Variable

    #endregion


    #region Constructor

    #endregion


    #region State Function

    public override void OnBegin()
    {
        base.OnBegin();

        ManagerEssential.Entity.ReturnEffectVisual( m_Object.ProfileIndex, m_Object.Visual.gameObject );
    }

    #endregion
}
