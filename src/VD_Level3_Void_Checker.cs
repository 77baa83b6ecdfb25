/*
 * When a body whose name contains "Crawlaggar" enters this trigger, it is moved to the first
 * VD_Node found on this object or its children, without collision detection, and its velocity is
 * zeroed so it restarts at rest there. The states pass through unchanged.
 */
using UnityEngine;
using System;

public class VD_Level3_Void_Checker : VD_LogicTrigger {
    public override void Initialize ()
    {
        base.Initialize();
    }

    public override void OnActivated ()
    {

    } // OnActivated

    protected override void PhysicsTriggerEnter (VD_Physics col)
    {
        if (col.name.Contains("Crawlaggar"))
        {
            // Unity's GetComponentInChildren also checks this object itself before its children.
            col.SetPositionWithoutDetectingCollisions(transform.GetComponentInChildren<VD_Node>().transform.position);
            col.SetVelocity(Vector3.zero);
        }

        base.PhysicsTriggerEnter(col);
    }

    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            case LogicState.Idle :
                break;
            default: 
                break;
        }
        return currentState;
    } // updateState

    protected override void ChangeState (LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Idle :
                break;
            default :
                break;
        }
        
        base.ChangeState(newState);
    } // ChangeState
}
