/*
 * Switches a VD_Physics component on or off once a single linked trigger has activated this object
 * and a countdown has run out. Reset puts the physics into its starting state and reloads the
 * timer, and the base class then starts the object Disactivated. colliderAdd picks the direction:
 * true starts disabled and later enables, false starts enabled and later disables.
 */
using UnityEngine;

public class VD_ColliderFade : VD_LogicActivableByTriggers
{
	public float timeToFade;
	private float currentTimeToFade;
	public VD_LogicTrigger logicTrigger;
	
	public bool colliderAdd;
	public VD_Physics physicsComponent;
	
	public override void Initialize ()
	{
		physicsComponent =  GetComponent(typeof(VD_Physics)) as VD_Physics;
		
		base.Initialize();
	}

	public override void Reset()
	{
		currentTimeToFade = timeToFade;
		if(colliderAdd)
		{
			physicsComponent.Disable();
		}
		else
		{
			physicsComponent.Enable();
		}
		
		base.Reset();
	}
	
	/// <summary>
	/// This replaces the trigger-list logic of the base class. Only logicTrigger is read, and once
	/// Activated nothing here leads back to Disactivated except Reset.
	/// </summary>
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Activated:
			// The physics test runs before the decrement, so with timeToFade 2 the switch happens
			// on the first frame after about 2 seconds. Each check only passes while the physics
			// is still in its starting state, so RemoveCollider acts once.
			if(physicsComponent.IsEnabled() && currentTimeToFade <= 0 && !colliderAdd)
			{
				RemoveCollider();
			}
			if(!physicsComponent.IsEnabled() && currentTimeToFade <= 0 && colliderAdd)
			{
				RemoveCollider();
			}
			
			currentTimeToFade -= Time.deltaTime;
			break;
		case LogicState.Disactivated:
			if(logicTrigger.IsActivated())
			{
				return LogicState.Activated;
			}
			break;
		default:
			break;
		}
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Activated:
			break;
		case LogicState.Disactivated:
			break;
		default:
			break;
		}
		base.ChangeState(newState);
	}
	
	public void RemoveCollider()
	{
		if(colliderAdd)
		{
			physicsComponent.Enable();
		}
		else
		{
			physicsComponent.Disable();	
		}
	}
}
