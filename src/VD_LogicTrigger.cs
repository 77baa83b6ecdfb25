/*
 * Base trigger logic. The physics callbacks add and remove bodies in objectsThatActivatedTrigger,
 * and UpdateState flips between Activated and Disactivated according to whether that list is
 * empty. Each flip goes through ChangeState, which calls OnActivated or OnDisactivated. On frames
 * without a flip the matching OnUpdate hook runs instead. Subclasses customize behavior by
 * overriding these hooks, CanActivateTrigger and IsActivated.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (VD_PhysicsTrigger))]
public class VD_LogicTrigger : VD_Logic {
	protected List<VD_Physics> objectsThatActivatedTrigger;

	public override void Initialize() {
		base.Initialize();
		// IsActivated treats the list as empty until it is created here.
		objectsThatActivatedTrigger = new List<VD_Physics>();
	}
	
	public virtual bool IsActivated() {
		if (objectsThatActivatedTrigger != null) {
			return objectsThatActivatedTrigger.Count > 0;		
		}
		
		return false;
	}
	
	/// <summary>
	/// Pause and Unpause are empty and do not call the base versions.
	/// </summary>
	public override void	Pause() {
	}
	public override void Unpause () {
	}
	
	public override void Reset() {
		base.Reset();
		objectsThatActivatedTrigger.Clear();
	}
	
	public virtual void OnActivated() {
	}
	
	public virtual void OnDisactivated() {
	}
	
	public virtual void OnUpdateActivated() {
	}
	
	public virtual void OnUpdateDisactivated() {
	}
	
	/// <summary>
	/// On a flip the new state is returned right away, so that frame's OnUpdate hook is skipped.
	/// </summary>
	protected override LogicState UpdateState () {
		switch(currentState) {
			case LogicState.Activated: 
			if (!IsActivated()) {
				return LogicState.Disactivated;
			}	
			OnUpdateActivated();
			break;
			case LogicState.Disactivated:
			if (IsActivated()) {
				return LogicState.Activated;
			}
			OnUpdateDisactivated();
			break;
		}
		
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState) {
		switch(newState) {
			case LogicState.Activated: OnActivated(); break;
			case LogicState.Disactivated: OnDisactivated(); break;
		}
		
		base.ChangeState(newState);
	}
	
	protected virtual bool CanActivateTrigger(VD_Physics p) {
		return p.canActivateTriggers;
	}
	
	protected virtual void PhysicsTriggerExit(VD_Physics col)
	{
		objectsThatActivatedTrigger.Remove(col);
	}
	
	protected virtual void PhysicsTriggerStay(VD_Physics col)
	{
		// Contains keeps each body listed at most once, so a single Exit removes it. Stay re-adds
		// a body that now passes CanActivateTrigger.
		if (!objectsThatActivatedTrigger.Contains(col) && CanActivateTrigger(col)) {
			objectsThatActivatedTrigger.Add (col);
		}
	}

	protected virtual void PhysicsTriggerEnter (VD_Physics col)
	{		
		if (!objectsThatActivatedTrigger.Contains(col) && CanActivateTrigger(col)) {
			objectsThatActivatedTrigger.Add(col);
		}
	}
	
	/// <summary>
	/// This returns the list itself, so changes made by a caller affect the trigger.
	/// </summary>
	public List<VD_Physics> GetObjectsInsideTrigger() {
		return objectsThatActivatedTrigger;	
	}
}
