/*
 * Forwards activation and deactivation to a receiver by method name via SendMessage. While canEat
 * is set, it also sends "KillIt" with Dying.Sucked upward from every body staying in the trigger.
 * EatAll and UnEatAll toggle that flag.
 */
using UnityEngine;

public class VD_LogicTriggerActFunc : VD_LogicTrigger {
	public VD_LogicSkeltogoth reciever;
	public string funcToActivate;
	public string funcToDisactivate;
	
	public bool canEat;
	
	public override void OnActivated() {
		reciever.SendMessage(funcToActivate, SendMessageOptions.DontRequireReceiver);
	}
	public override void OnDisactivated() {
		reciever.SendMessage(funcToDisactivate, SendMessageOptions.DontRequireReceiver);
	}
	
	protected override void PhysicsTriggerStay(VD_Physics col)
	{
		// The kill message goes to any staying body, including ones that CanActivateTrigger would
		// reject, and it is sent before the base bookkeeping runs.
		if (canEat) {
			Debug.Log ("KILLING ANYTHING INSIDE");
			col.SendMessageUpwards("KillIt", Dying.Sucked, SendMessageOptions.DontRequireReceiver);
		}
		
		base.PhysicsTriggerStay(col);
	}
	
	public virtual void EatAll() {
		canEat = true;
	}
	
	public virtual void UnEatAll() {
		canEat = false;
	}
}
