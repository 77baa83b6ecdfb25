using UnityEngine;

/// <summary>
/// The geometry every paint quad is made of: the corners of a unit quad and its two triangles.
/// VD_BrushManager builds it once a level (GetBasicBrushGeometry) and the terrain painters use it to
/// write their quads into the mesh arrays of their paints.
/// </summary>
public class VD_PaintGeometry
{
	#region Variables
	//corners of the unit quad: bottom left, bottom right, top left, top right
	public Vector3[] quadVertices;
	//clockwise seen from the camera (looking towards +z)
	public int[] quadTriangles;
	#endregion

	#region Initialization
	public void Initialize()
	{
		quadVertices = new Vector3[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) };
		quadTriangles = new int[] { 0, 2, 1, 2, 3, 1 };
	}
	#endregion

	#region Mesh building
	/// <summary>
	/// Writes quad number quadIndex (4 vertices, 6 triangle indices) into the arrays: the rectangle
	/// from (minX, minY) of size w x h at depth z, with the texture rectangle (minU, minV)-(maxU, maxV).
	/// </summary>
	public void SetQuad(int quadIndex, Vector3[] vertices, Vector2[] uv, Color[] colors, int[] triangles, float minX, float minY, float w, float h, float z, float minU, float minV, float maxU, float maxV, Color color)
	{
		int firstVertex = quadIndex * 4;
		
		for(int i = 0; i < 4; i++)
		{
			vertices[firstVertex + i] = new Vector3(minX + quadVertices[i].x * w, minY + quadVertices[i].y * h, z);
			uv[firstVertex + i] = new Vector2(minU + quadVertices[i].x * (maxU - minU), minV + quadVertices[i].y * (maxV - minV));
			colors[firstVertex + i] = color;
		}
		
		for(int i = 0; i < 6; i++)
		{
			triangles[quadIndex * 6 + i] = firstVertex + quadTriangles[i];
		}
	}
	#endregion
}
