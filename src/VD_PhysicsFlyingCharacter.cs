/*
 * A movable that flies: no gravity and no friction; its logic sets the velocity it flies at each
 * frame, and a velocity modifier (a drift added on top of it) until it is set again. It looks the
 * way it moves. The terrain and the other objects stop it as they stop any movable, and its logic
 * reads what it met in collisionInfo.
 */
using UnityEngine;

public class VD_PhysicsFlyingCharacter : VD_PhysicsMovable
{
	#region Variables defined in script
	private Vector3 velocityModifier;
	#endregion

	#region Methods
	public override void Initialize()
	{
		affectedByGravity = false;
		base.Initialize();
	}

	// A flyer is placed by its logic (a Fillior sends its minions out from itself each time): it
	// saves no place to go back to on a reset.
	public override void SaveState()
	{
	}

	public override void Reset()
	{
		base.Reset();
		velocityModifier = Vector3.zero;
	}

	public void SetVelocityModifier(Vector3 modifier)
	{
		velocityModifier = modifier;
	}

	public override void Move()
	{
		Vector3 movement = (velocity + velocityModifier) * Time.deltaTime;
		transform.position = transform.position + movement;

		if (movement.x > 0f)
			isLookingRight = true;
		else if (movement.x < 0f)
			isLookingRight = false;
	}
	#endregion
}
