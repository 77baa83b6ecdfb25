using UnityEngine;


///---------------------------------------------------------------------------------------
/// <summary>
/// Art Gallery Page Selector.
/// Manages the meshes of each page selector corresponding to each page.
/// </summary>
//---------------------------------------------------------------------------------------- 
public class VD_HudArtGalleryPageSelector : VD_HudElementTextured
{
	//---------------------- Public Atributes --------------------//
	public Mesh selectedMesh;
	public Mesh nonSelectedMesh;
	public int mPage;//page number
	//---------------------- Atributes --------------------//
	private MeshFilter mMeshFilter;
	//---------------------- Public Methods --------------------//
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Initialize the mesh filter and non selected mesh.
	/// Invoked after Awake()
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public override void Initialize()
	{
		base.Initialize();
		mMeshFilter = GetComponent<MeshFilter>();
		mMeshFilter.sharedMesh = nonSelectedMesh;
	}

	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Activates the page selector.
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public void Activate()
	{
		mMeshFilter.sharedMesh = selectedMesh;
		CalculateMeshDimensions();
		RecalculateHudQuad();
	}

	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Disactivates the page selector.
	/// </summary>
	//---------------------------------------------------------------------------------------- 
	public void Disactivate()
	{
		mMeshFilter.sharedMesh = nonSelectedMesh;
		CalculateMeshDimensions();
		RecalculateHudQuad();
	}
}
