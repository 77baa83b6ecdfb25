/*
 * A trigger that, on entry, sends PinchitoMoruno up the colliding object's hierarchy, which puts
 * the player into Die. DontRequireReceiver lets other objects enter without error. Its state
 * methods add no behaviour of their own.
 */
using UnityEngine;

public class VD_LogicSpikesCrawlaggar : VD_LogicTrigger
{
    public override void Initialize()
    {
        base.Initialize();
    }

    protected override void PhysicsTriggerEnter(VD_Physics col)
    {
        col.SendMessageUpwards("PinchitoMoruno", SendMessageOptions.DontRequireReceiver);
        base.PhysicsTriggerEnter(col);
    }
    //METODOS DEL LOGIC
    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            default:
                break;
        }
        return currentState;
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {

            default:
                break;
        }

        base.ChangeState(newState);
    }
}
