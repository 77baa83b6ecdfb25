/*
 * A trigger that reacts when a physics body whose name contains "Coconut" enters it: it sends
 * KillIt with Dying.Normal upward from each object in CheckToKill, and receivers lacking that
 * method are skipped without error. Its state update and state change add nothing, since every
 * state keeps the current one and ChangeState defers to the base.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VD_Level3_4_Checker : VD_LogicTrigger
{
    public List<GameObject> CheckToKill;

    public override void Initialize ()
    {
        base.Initialize();
    }

    public override void OnActivated ()
    {

    } // OnActivated

    protected override void PhysicsTriggerEnter (VD_Physics col)
    {
        if (col.name.Contains("Coconut"))
        {
            for (int i = 0; i < CheckToKill.Count; i++)
            {
                CheckToKill[i].SendMessageUpwards("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Base trigger handling runs for every entering body, whether or not its name matched.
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
