/*
 * A pressure button. Activation swaps in the pressed mesh and plays the "Pisar boton" sound, and
 * deactivation restores the released mesh. DoRambleIfBorn starts a Connect rumble when the born is
 * among the bodies inside.
 */
using UnityEngine;

public class VD_LogicTriggerButton : VD_LogicTrigger
{
	public Mesh mfilterActivated;
	public Mesh mfilterDisactivated;
	
	public MeshFilter thisMFilter;
	
	public override void OnActivated ()
	{
		thisMFilter.mesh = mfilterActivated;
		if (gameWorldManager.PlayFx("Pisar boton", GetFxGameObject())) {
		}
		
		base.OnActivated ();
	}
	
	public override void OnDisactivated ()
	{
		thisMFilter.mesh = mfilterDisactivated;
		base.OnDisactivated ();
	}
	
	void DoRambleIfBorn() {
		for(int i = 0; i < GetObjectsInsideTrigger().Count; i++) {
			// The loop returns at the first match, so each call starts at most one rumble.
			if (GetObjectsInsideTrigger()[i] == gameWorldManager.GetBorn().GetBornPhysics()) {
				gameWorldManager.ActivateRamble(RambleType.Connect, true, true, 0);		
				return;
			}
		}
	}
}
