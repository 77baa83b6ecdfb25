/*
 * The collision information a physics object gathers in a physics step, one
 * VD_CollisionDirectionInfo per side. The terrain part is cleared when the object checks the
 * terrain again; the objects part when the physics manager starts a new step.
 */
using UnityEngine;

public class VD_CollisionInfo
{
	#region Variables
	public VD_CollisionDirectionInfo Floor = new VD_CollisionDirectionInfo();
	public VD_CollisionDirectionInfo Roof = new VD_CollisionDirectionInfo();
	public VD_CollisionDirectionInfo Left = new VD_CollisionDirectionInfo();
	public VD_CollisionDirectionInfo Right = new VD_CollisionDirectionInfo();
	#endregion

	#region Getters
	public VD_CollisionDirectionInfo GetDirectionInfo(Direction direction)
	{
		switch(direction)
		{
			case Direction.Floor: return Floor;
			case Direction.Roof: return Roof;
			case Direction.Left: return Left;
			default: return Right;
		}
	}

	public bool HasAnyCollision()
	{
		return Floor.HasCollided() || Roof.HasCollided() || Left.HasCollided() || Right.HasCollided();
	}

	public bool HasCollisionsWithObjects()
	{
		return Floor.collisionsWithObjects.Count > 0 || Roof.collisionsWithObjects.Count > 0 || Left.collisionsWithObjects.Count > 0 || Right.collisionsWithObjects.Count > 0;
	}
	#endregion

	#region Reset
	public void ResetCollisionsWithObjects()
	{
		Floor.collisionsWithObjects.Clear();
		Roof.collisionsWithObjects.Clear();
		Left.collisionsWithObjects.Clear();
		Right.collisionsWithObjects.Clear();
	}

	public void ResetCollisionsWithTerrain()
	{
		Floor.collisionWithTerrain = new VD_Collision();
		Roof.collisionWithTerrain = new VD_Collision();
		Left.collisionWithTerrain = new VD_Collision();
		Right.collisionWithTerrain = new VD_Collision();
	}
	#endregion
}
