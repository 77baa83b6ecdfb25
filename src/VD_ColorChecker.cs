using UnityEngine;

/// <summary>
/// Tells whether the terrain under this object is painted with colorToCheck: between StartChecking
/// and StopChecking, IsPaintedOfRightColor counts the pixels of that colour in the terrain physics
/// inside a checkingWidth x checkingHeight quad centred on the object (sampling every spacing
/// pixels) and is true when there are at least requiredNumberOfPaintings. It is false while not
/// checking, and out of any read terrain.
/// </summary>
public class VD_ColorChecker : MonoBehaviour
{
	#region Editor variables
	public TerrainColor colorToCheck = TerrainColor.Red;
	public float checkingWidth = 32f;
	public float checkingHeight = 32f;
	public int requiredNumberOfPaintings = 1;
	public int spacing = 1;
	#endregion

	#region Private variables
	private bool isChecking;
	private VD_Quad checkingQuad = new VD_Quad();
	#endregion

	#region Checking
	public void StartChecking()
	{
		isChecking = true;
	}

	public void StopChecking()
	{
		isChecking = false;
	}

	public bool IsPaintedOfRightColor()
	{
		if(!isChecking)
		{
			return false;
		}

		Vector2 terrainPixel = Vector2.zero;
		VD_Terrain terrain = VD_PhysicsManager.Instance.CalculateCurrentTerrain(transform.position, null, ref terrainPixel);

		if(terrain == null || !terrain.IsReaded())
		{
			return false;
		}

		checkingQuad.SetQuadParameters(transform.position, checkingWidth, checkingHeight);
		return terrain.CountNumberOfPaintings(requiredNumberOfPaintings, colorToCheck, terrainPixel, ref checkingQuad, spacing);
	}
	#endregion
}
