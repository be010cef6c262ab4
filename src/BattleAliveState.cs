/*
 * Base for states of living battle objects, all placed on m_Layer 1.
 */
using UnityEngine;

public class BattleAliveState : BattleObjectState
{
    public BattleAliveState() {
        m_Layer = 1;
    }
}
