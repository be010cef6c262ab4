/*
 * Terminal projectile state; on entry it returns the visual's GameObject to the entity manager
 * under the projectile's profile index.
 */
using UnityEngine;

public class DelivererObjectState_ReadyToRemove : DelivererObjectState
{
    #region Member Variable

    #endregion


    #region Constructor

    #endregion


    #region State Function

    public override void OnBegin()
    {
        base.OnBegin();

        ManagerEssential.Entity.ReturnDelivererVisual( m_Object.m_ProfileIndex, m_Object.Visual.gameObject );
    }

    #endregion
}
