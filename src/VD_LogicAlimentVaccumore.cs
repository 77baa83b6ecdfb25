/*
 * Drives a draggable food item through a small state cycle. Activate registers its renamed child
 * HUD element and enables physics. ComerAlimento freezes physics and flags a crash, after which
 * UpdateState steps Activated to Crash to Die, where the item is hidden and its HUD element
 * removed. From Die it returns to Activated once the renderer is switched on again. Initialize
 * must run first, because every other method uses the cached physics, HUD manager and HUD element.
 */
using UnityEngine;

public class VD_LogicAlimentVaccumore : VD_Logic
{
	public string alimentoName;
	
	private VD_PhysicsMovable physics;
	private VD_HudManager hudManager;
	private VD_HudElementDragable hudElement;

	private bool doCrash;
	
	public override void Initialize ()
	{
		hudElement = (VD_HudElementDragable) transform.GetComponentInChildren(typeof(VD_HudElementDragable));
		// The instance ID suffix gives each copy its own HUD element name, so AddHudElement and
		// RemoveHudElement only touch this item's element.
		hudElement.name = hudElement.name + "-" + GetInstanceID().ToString(); 
		
		physics = GetComponent<VD_PhysicsMovable>();
		
		hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		
		base.Initialize ();
		
		renderer.enabled = false;
	}
	
	public override void Reset ()
	{
		physics.affectedByGravity = true;
		doCrash = false;
		base.Reset ();
	}
	
	public override void Pause ()
	{
		base.Pause ();
	}
	
	public override void Unpause ()
	{
		base.Unpause ();
	}
	
	public void ComerAlimento()
	{
		if(currentState != LogicState.Crash && renderer.enabled)
		{
			physics.Disable();
			doCrash = true;
		}
	}
	
	public void Activate()
	{
		ChangeState(LogicState.Activated);
	}
	
	protected override LogicState UpdateState ()
	{
		switch(currentState)
		{
		case LogicState.Idle:
			break;
			
		case LogicState.Activated:
			if(doCrash)
			{
				return LogicState.Crash;
			}
			break;
			
		case LogicState.Crash:
			return LogicState.Die;
			
		case LogicState.Die:
			if(renderer.enabled)
			{
				physics.Enable();
				return LogicState.Activated;
			}
			break;
		}
		
		return currentState;
	}
	
	protected override void ChangeState (LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Idle:
			physics.Enable();
			doCrash = false;
			break;
		
		case LogicState.Activated:
			hudManager.AddHudElement(hudElement.name);
			physics.Enable();
			doCrash = false;
			break;
		
		case LogicState.Crash:
			break;
			
		case LogicState.Die:
			renderer.enabled = false;
			hudManager.RemoveHudElement(hudElement.name);	
			break;
			
		}
		base.ChangeState (newState);
	}
	
	public void LevelEnd()
	{
		hudManager.RemoveHudElement(hudElement.name);	
	}
}
