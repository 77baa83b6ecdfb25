/*
 * Keeps the graphics of a logic object on its physics body. The physics moves its own transform;
 * the graphics is a separate object that follows it at the offset the two had when Initialize ran
 * (as laid out in the prefab), plus an extra displacement (the Born's aura uses it to sit a little
 * behind the Born's sprite).
 */
using UnityEngine;

public class VD_GraphicsDisplacementController
{
	#region ATTRIBUTES
	private VD_PhysicsMovable		physics;
	private VD_GraphicsComponent	graphics;
	/// <summary>
	/// Graphics position minus physics position.
	/// </summary>
	private Vector3					displacement;
	#endregion

	#region METHODS
	public void Initialize(VD_PhysicsMovable physics, VD_GraphicsComponent graphics)
	{
		Initialize(physics, graphics, Vector3.zero);
	}

	public void Initialize(VD_PhysicsMovable physics, VD_GraphicsComponent graphics, Vector3 extraDisplacement)
	{
		this.physics = physics;
		this.graphics = graphics;
		displacement = graphics.transform.position - physics.transform.position + extraDisplacement;
	}

	/// <summary>
	/// Puts the graphics back on the physics at once (after a respawn, for example).
	/// </summary>
	public void Reset()
	{
		UpdateDisplacement();
	}

	public void UpdateDisplacement()
	{
		graphics.transform.position = physics.transform.position + displacement;
	}

	public Vector3 GetSpritePosition()
	{
		return graphics.transform.position;
	}
	#endregion
}
