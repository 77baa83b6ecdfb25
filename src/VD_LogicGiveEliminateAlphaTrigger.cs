/*
 * Drives an AnimatedUV fade as the born enters or leaves. The first entry switches it to giving
 * alpha, and every exit switches it to eliminating alpha. Initialize picks the material according
 * to the HUD mode.
 */
using UnityEngine;

public class VD_LogicGiveEliminateAlphaTrigger : VD_LogicBornTrigger {
	public AnimatedUV aUV;
	bool oneTimeTrigger;
	
	public Material accelerometerMat;
	public Material normalMat;
	
	public VD_LogicGiveEliminateAlphaTrigger() {}
	
	protected override void PhysicsTriggerExit(VD_Physics col) {
		// The fade time is 5 minus timeToReach. For example, timeToReach 2 gives 3. A timeToReach
		// of exactly 5 keeps the fade at 5 instead of 0.
		if (aUV.timeToReach == 5) {
			aUV.timeToFade = 5;	
		}
		else {
			aUV.timeToFade = 5 - aUV.timeToReach;
		}
		
		aUV.GIVEALPHA = false;
		aUV.ELIMINATEALPHA = true;
		aUV.SETCOLOR = false;
		
		base.PhysicsTriggerExit(col);
	}
	
	protected override void PhysicsTriggerEnter(VD_Physics col) {
			// oneTimeTrigger is private and nothing in this class clears it, Reset included, so
			// only the first entry gives alpha.
			if (!oneTimeTrigger) {
				aUV.GIVEALPHA = true;
				aUV.ELIMINATEALPHA = false;
				aUV.SETCOLOR = false;
				aUV.timeToFade = 5 - aUV.timeToReach;
				oneTimeTrigger = true;
			}
		
		base.PhysicsTriggerEnter(col);
	}

	public override void Initialize ()
	{
		VD_HudManager hudManager = VD_HudManager.Instance;
		if (hudManager.GetHudMode() == HudMode.Accelerometer) {
			renderer.material = accelerometerMat;		
		}
		else {
			renderer.material = normalMat;	
		}
		base.Initialize();
	}
	
	public override void Reset ()
	{
		base.Reset ();
	}
}
