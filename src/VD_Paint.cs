using UnityEngine;

/// <summary>
/// A paint object: the mesh that one terrain painter draws the quads of one colour with. Paints are
/// made from VD_BrushManager.paintPrefab (a GameObject with a MeshFilter, a renderer and this
/// component) and pooled by the brush manager; a painter takes a free one (AvailableForUse), draws
/// with it and gives it back when its paintings are deleted.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class VD_Paint : MonoBehaviour
{
	#region Private variables
	private MeshFilter meshFilter;
	private bool availableForUse;
	#endregion

	#region Initialization
	public void PreInitialize()
	{
		meshFilter = GetComponent<MeshFilter>();
		availableForUse = true;
		gameObject.active = false;
	}
	#endregion

	#region Use by a painter
	public bool AvailableForUse()
	{
		return availableForUse;
	}

	public void StartUsing(Material material, int layer, bool visible)
	{
		availableForUse = false;
		renderer.material = material;
		if(layer > 0)
		{
			gameObject.layer = layer;
		}
		renderer.enabled = visible;
		gameObject.active = true;
	}

	public void StopUsing()
	{
		meshFilter.mesh.Clear();
		availableForUse = true;
		gameObject.active = false;
	}

	public void SetGeometry(Vector3[] vertices, Vector2[] uv, Color[] colors, int[] triangles)
	{
		Mesh mesh = meshFilter.mesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
	}

	public void SetVisible(bool visible)
	{
		renderer.enabled = visible;
	}
	#endregion
}
