/*
 * Base for every block state: it runs on state layer 0 and, when attached, keeps the owning state
 * machine cast to Block in m_Block for subclasses to use.
 */
using UnityEngine;

public class BlockState : State {

    public Block m_Block;

    
    public BlockState()
    {
        m_Layer = 0;
    }

    public override void SetParent(StateMachine stateMachine)
    {
        base.SetParent(stateMachine);
        m_Block = stateMachine as Block;
    }

}
