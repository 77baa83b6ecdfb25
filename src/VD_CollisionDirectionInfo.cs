/*
 * What a physics object touched on one of its sides (floor, roof, left or right) during the last
 * physics step: the terrain, at most once and with the colour of the pixel it met, and every other
 * physics object it met on that side.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_CollisionDirectionInfo
{
	#region Variables
	public VD_Collision collisionWithTerrain;
	public List<VD_Collision> collisionsWithObjects = new List<VD_Collision>();
	#endregion

	#region Checks
	public bool HasCollided()
	{
		return collisionWithTerrain.hasCollided || collisionsWithObjects.Count > 0;
	}
	#endregion
}
