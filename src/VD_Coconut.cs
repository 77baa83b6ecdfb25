/*
 * A coconut thrown by VD_CocoRain. It waits Disactivated (hidden, no physics) until the launcher
 * activates it; it then flies under its physics until it hits anything, kills the objects it hit
 * (with fire when it was burning) and breaks. When the break animation ends, or when it falls out
 * of the terrain, it is Disactivated again and the launcher may reuse it.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_Coconut : VD_Logic
{
	#region ATTRIBUTES
	private VD_PhysicsCharacter physicsComponent;
	private VD_GraphicsSprite sprite;

	private bool isBurning;
	#endregion

	#region INITIALIZATION
	public override void Initialize()
	{
		physicsComponent = transform.GetComponentInChildren<VD_PhysicsCharacter>();
		sprite = transform.GetComponentInChildren<VD_GraphicsSprite>();

		base.Initialize();
	}

	/// <summary>
	/// A reset coconut is never in flight: it waits for ActivateCoconut.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		Disable();
	}

	public override void Pause()
	{
		sprite.Pause();
		base.Pause();
	}

	public override void Unpause()
	{
		sprite.Unpause();
		base.Unpause();
	}
	#endregion

	#region METHODS
	public VD_PhysicsCharacter GetPhysics()
	{
		return physicsComponent;
	}

	public void SetBurning(bool burning)
	{
		isBurning = burning;
	}

	public void ActivateCoconut()
	{
		ChangeState(LogicState.Activated);
	}

	public void Disable()
	{
		ChangeState(LogicState.Disactivated);
	}

	/// <summary>
	/// Sends KillIt to every object hit from any side; a burning coconut kills with fire.
	/// </summary>
	private void KillCollidedObjects()
	{
		Dying wayToDie = isBurning ? Dying.FireCocorain : Dying.Normal;
		KillCollidedObjects(physicsComponent.collisionInfo.Floor.collisionsWithObjects, wayToDie);
		KillCollidedObjects(physicsComponent.collisionInfo.Roof.collisionsWithObjects, wayToDie);
		KillCollidedObjects(physicsComponent.collisionInfo.Left.collisionsWithObjects, wayToDie);
		KillCollidedObjects(physicsComponent.collisionInfo.Right.collisionsWithObjects, wayToDie);
	}

	private void KillCollidedObjects(List<VD_Collision> collisions, Dying wayToDie)
	{
		for (int i = 0; i < collisions.Count; i++)
		{
			collisions[i].otherObject.SendMessageUpwards("KillIt", wayToDie, SendMessageOptions.DontRequireReceiver);
		}
	}
	#endregion

	#region LOGIC
	protected override LogicState UpdateState()
	{
		switch (currentState)
		{
			case LogicState.Activated:
				if (physicsComponent.collisionInfo.HasAnyCollision())
				{
					KillCollidedObjects();
					return LogicState.Crash;
				}
				if (physicsComponent.IsOverOutOfTerrainElapsedTime())
				{
					return LogicState.Disactivated;
				}
				break;
			case LogicState.Crash:
				if (sprite.IsAnimationDone())
				{
					return LogicState.Disactivated;
				}
				break;
			default:
				break;
		}
		return currentState;
	}

	protected override void ChangeState(LogicState newState)
	{
		switch (newState)
		{
			case LogicState.Activated:
				sprite.Enable();
				physicsComponent.Enable();
				if (isBurning)
				{
					sprite.SetAnimation("FlyFire");
					physicsComponent.AttachFireParticle();
				}
				else
				{
					sprite.SetAnimation("Fly");
				}
				break;
			case LogicState.Crash:
				physicsComponent.Disable();
				physicsComponent.UnattachFireParticle(false);
				if (isBurning)
				{
					sprite.SetAnimation("CrashFire");
				}
				else
				{
					sprite.SetAnimation("Crash");
				}
				break;
			case LogicState.Disactivated:
				physicsComponent.UnattachFireParticle(false);
				physicsComponent.Disable();
				sprite.Disable();
				break;
		}

		base.ChangeState(newState);
	}
	#endregion
}
