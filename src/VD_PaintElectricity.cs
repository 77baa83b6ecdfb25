/*
 * The current of one receiver: a ribbon mesh from the receiver, through the cells of the yellow
 * path that the generator found, to the generator, with its texture scrolling along it. It keeps
 * the world position of every path cell, so that a stroke painted over the path (or paint removed
 * around it) can tell the receiver that its current has been cut.
 * The object is made from the game world manager's paintElectricityPrefab at the origin, with no
 * rotation, and needs a MeshFilter and a MeshRenderer.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter)),
RequireComponent(typeof(MeshRenderer))]
public class VD_PaintElectricity : VD_Logic
{
	#region Fields
	/// <summary>
	/// World width of the ribbon.
	/// </summary>
	public float electricityWidth = 4f;
	/// <summary>
	/// World length covered by one repetition of the texture.
	/// </summary>
	public float textureLength = 16f;
	/// <summary>
	/// Texture repetitions per second running from the generator to the receiver.
	/// </summary>
	public float flowSpeed = 2f;
	
	VD_PhysicsManager physicsManager;
	Mesh mesh;
	
	/// <summary>
	/// World positions of the path cells, receiver end first.
	/// </summary>
	List<Vector3> pathPoints;
	
	List<Vector3> verticesList;
	List<Vector2> uvList;
	List<int> triangleList;
	
	float uvOffset;
	#endregion
	
	#region Initialization
	/// <summary>
	/// Called once, right after the object is made.
	/// </summary>
	public void PreInitialize()
	{
		physicsManager = VD_PhysicsManager.Instance;
		
		mesh = new Mesh();
		GetComponent<MeshFilter>().sharedMesh = mesh;
		
		pathPoints = new List<Vector3>();
		verticesList = new List<Vector3>();
		uvList = new List<Vector2>();
		triangleList = new List<int>();
	}
	#endregion
	
	#region Path
	/// <summary>
	/// path holds the cells from the receiver's end to the generator's; z is the depth of the
	/// ribbon.
	/// </summary>
	public void SetElectricityPath(ref List<TerrainPosition> path, Vector3 recieverPosition, Vector3 generatorPosition, float z)
	{
		pathPoints.Clear();
		for(int i = 0; i < path.Count; i++)
		{
			VD_Terrain terrain = physicsManager.GetLevelTerrain(path[i].reader.GetTerrainId());
			pathPoints.Add(new Vector3(terrain.CalculateTerrainX(path[i].x), terrain.CalculateTerrainH(path[i].y), z));
		}
		
		List<Vector3> ribbonPoints = new List<Vector3>();
		ribbonPoints.Add(new Vector3(recieverPosition.x, recieverPosition.y, z));
		ribbonPoints.AddRange(pathPoints);
		ribbonPoints.Add(new Vector3(generatorPosition.x, generatorPosition.y, z));
		
		BuildGeometry(ribbonPoints);
	}
	
	/// <summary>
	/// True when a cell of the path lies inside electricityRemoved.
	/// </summary>
	public bool CheckIfPathHasBeenDisconnected(VD_Quad electricityRemoved)
	{
		for(int i = 0; i < pathPoints.Count; i++)
		{
			if(electricityRemoved.IsPointInsideQuad(new Vector2(pathPoints[i].x, pathPoints[i].y)))
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// True when a cell of the path lies outside electricityRemoved.
	/// </summary>
	public bool CheckIfPathHasBeenDisconnectedOutside(VD_Quad electricityRemoved)
	{
		for(int i = 0; i < pathPoints.Count; i++)
		{
			if(!electricityRemoved.IsPointInsideQuad(new Vector2(pathPoints[i].x, pathPoints[i].y)))
				return true;
		}
		return false;
	}
	
	public void ClearGeometry()
	{
		pathPoints.Clear();
		mesh.Clear();
	}
	#endregion
	
	#region Geometry
	/// <summary>
	/// One quad per segment, electricityWidth wide, with u growing with the length travelled from
	/// the receiver.
	/// </summary>
	void BuildGeometry(List<Vector3> points)
	{
		verticesList.Clear();
		uvList.Clear();
		triangleList.Clear();
		
		float length = 0f;
		for(int i = 0; i < points.Count - 1; i++)
		{
			Vector3 a = points[i] - transform.position;
			Vector3 b = points[i + 1] - transform.position;
			Vector3 direction = (b - a).normalized;
			Vector3 side = new Vector3(-direction.y, direction.x, 0f) * (electricityWidth * 0.5f);
			float segmentLength = Vector3.Distance(a, b);
			
			int first = verticesList.Count;
			verticesList.Add(a + side);
			verticesList.Add(a - side);
			verticesList.Add(b + side);
			verticesList.Add(b - side);
			
			uvList.Add(new Vector2(length / textureLength, 1f));
			uvList.Add(new Vector2(length / textureLength, 0f));
			uvList.Add(new Vector2((length + segmentLength) / textureLength, 1f));
			uvList.Add(new Vector2((length + segmentLength) / textureLength, 0f));
			
			triangleList.Add(first);
			triangleList.Add(first + 2);
			triangleList.Add(first + 1);
			triangleList.Add(first + 1);
			triangleList.Add(first + 2);
			triangleList.Add(first + 3);
			
			length += segmentLength;
		}
		
		mesh.Clear();
		mesh.vertices = verticesList.ToArray();
		mesh.uv = uvList.ToArray();
		mesh.triangles = triangleList.ToArray();
		mesh.RecalculateBounds();
	}
	
	/// <summary>
	/// While a current runs, scrolls the texture towards the receiver: a growing offset moves the
	/// pattern to lower u, which is the receiver's end. The copy that VD_EnergyReciever's
	/// RequireComponent puts on the receiver itself is never pre-initialized and stays idle.
	/// </summary>
	protected override LogicState UpdateState()
	{
		if(pathPoints != null && pathPoints.Count > 0)
		{
			uvOffset += flowSpeed * Time.deltaTime;
			if(uvOffset >= 1f)
				uvOffset -= 1f;
			renderer.material.SetTextureOffset("_MainTex", new Vector2(uvOffset, 0f));
		}
		
		return base.UpdateState();
	}
	#endregion
}
