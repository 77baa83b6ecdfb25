/*
 * Draws the colour bar as a mesh built at run time: a quad cropped to the fraction of paint
 * remaining, using either the touched or the untouched artwork of the given colour. Initialize
 * reads each colour's pair of template meshes into an info entry holding the vertex extents and
 * both UV ranges. It also stores the default position offsets and draws a full bar.
 * SetTextureCounter picks the touched or untouched UV set and refreshes the bar with the brush
 * manager's remaining percentage, which is always full for black. UpdateRemainingPainting rewrites
 * the four vertices and UVs and moves the position offset by half the height that was removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_HudColorBarCounter : VD_HudColorBar {

	public static VD_HudColorBarCounter Instance;

	public float eraserPositionOffsetY = 6.25f;
	public float eraserPositionOffsetX = 6.25f;

	private List<Vector3> verticesList;
	private List<Vector2> uvList;
	private List<int> triangleList;

	private MeshFilter m;
	public Mesh redTextureTouched;
	public Mesh blueTextureTouched;
	public Mesh greenTextureTouched;
	public Mesh blackTextureTouched;
	public Mesh brownTextureTouched;
	public Mesh yellowTextureTouched;

	public Mesh redTextureUntouched;
	public Mesh blueTextureUntouched;
	public Mesh greenTextureUntouched;
	public Mesh blackTextureUntouched;
	public Mesh brownTextureUntouched;
	public Mesh yellowTextureUntouched;

	private bool isTouchedMeshActive;

	private VD_HudElementTextured noMorePaintingsTexture;

	private float defaultPositionOffsetY;
	private float defaultPositionOffsetX;

	/// <summary>
	/// SetRemainingPainting indexes this dictionary directly, so any colour not added in Initialize
	/// throws KeyNotFoundException.
	/// </summary>
	private Dictionary<TerrainColor, ColorBarminInfo> colorMeshes;

    /// <summary>
    /// For one colour, holds the size of the centred quad taken from the touched mesh and two UV
    /// rectangles: the suffix t marks the touched artwork and u the untouched one.
    /// </summary>
    private class ColorBarminInfo
    {
        public float minVertexX;
		public float minVertexY;
		public float meshHeight;
		public float meshWidth;

		public float minCoordUt;
		public float minCoordVt;
		public float texCoordsHeightt;
		public float texCoordsWidtht;

		public float minCoordUu;
		public float minCoordVu;
		public float texCoordsHeightu;
		public float texCoordsWidthu;

		public void InitializeMeshAndInfo(Mesh touchedMesh, Mesh untouchedMesh)
		{
			//Initialize all variables according to given mesh
			minCoordUt = touchedMesh.uv[0].x;
			// Template meshes need at least three vertices and two UVs in a fixed corner order.
			// uv[0].x gives the minimum U and uv[1].y the minimum V. Example: uv[0] (0.2, 0.8) and
			// uv[1] (0.5, 0.6) give minU 0.2, width 0.3, minV 0.6 and height 0.2.
			texCoordsWidtht = Mathf.Abs(touchedMesh.uv[1].x - touchedMesh.uv[0].x);

			minCoordVt = touchedMesh.uv[1].y;
			texCoordsHeightt = Mathf.Abs(touchedMesh.uv[0].y - touchedMesh.uv[1].y);

			minCoordUu = untouchedMesh.uv[0].x;
			texCoordsWidthu = Mathf.Abs(untouchedMesh.uv[1].x - untouchedMesh.uv[0].x);

			minCoordVu = untouchedMesh.uv[1].y;
			texCoordsHeightu = Mathf.Abs(untouchedMesh.uv[0].y - untouchedMesh.uv[1].y);

			// Only the touched mesh's vertices set the size, which is centred on the origin: a
			// width of 4 gives minVertexX -2.
			meshWidth = Mathf.Abs(touchedMesh.vertices[1].x - touchedMesh.vertices[2].x);
			minVertexX = -meshWidth * 0.5f;

			meshHeight = Mathf.Abs(touchedMesh.vertices[1].y - touchedMesh.vertices[0].y);
			minVertexY = -meshHeight * 0.5f;
		}
    }
	
	private void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		Mesh mesh = new Mesh();
		m = GetComponent<MeshFilter>();
		// A new mesh is assigned as sharedMesh, so later vertex edits change only this bar and not
		// the template meshes.
		m.sharedMesh = mesh;
		
		//Initialize all lists
		verticesList = new List<Vector3>();
		uvList = new List<Vector2>();
		triangleList = new List<int>();

		colorMeshes = new Dictionary<TerrainColor, ColorBarminInfo>();

		ColorBarminInfo redInfo = new ColorBarminInfo();
		redInfo.InitializeMeshAndInfo(redTextureTouched, redTextureUntouched);
		colorMeshes.Add(TerrainColor.Red, redInfo);

		ColorBarminInfo blueInfo = new ColorBarminInfo();
		blueInfo.InitializeMeshAndInfo(blueTextureTouched, blueTextureUntouched);
		colorMeshes.Add(TerrainColor.Blue, blueInfo);

		ColorBarminInfo greenInfo = new ColorBarminInfo();
		greenInfo.InitializeMeshAndInfo(greenTextureTouched, greenTextureUntouched);
		colorMeshes.Add(TerrainColor.Green, greenInfo);

		ColorBarminInfo yellowInfo = new ColorBarminInfo();
		yellowInfo.InitializeMeshAndInfo(yellowTextureTouched, yellowTextureUntouched);
		colorMeshes.Add(TerrainColor.Yellow, yellowInfo);

		ColorBarminInfo blackInfo = new ColorBarminInfo();
		blackInfo.InitializeMeshAndInfo(blackTextureTouched, blackTextureUntouched);
		colorMeshes.Add(TerrainColor.Black, blackInfo);

		ColorBarminInfo brownInfo = new ColorBarminInfo();
		brownInfo.InitializeMeshAndInfo(brownTextureTouched, brownTextureUntouched);
		colorMeshes.Add(TerrainColor.Brown, brownInfo);

		// The inspector offsets are captured before UpdateRemainingPainting changes them, so each
		// refresh starts from the original offsets and shifts do not add up.
		defaultPositionOffsetY = positionOffsetY;
		defaultPositionOffsetX = positionOffsetX;
		
		base.Initialize();
		
		// Runs after base.Initialize, because the base sets hudPalette, which is read here.
		SetRemainingPainting(hudPalette.choosenColor, 1.0f);
	}
	
	public void SetRemainingPainting(TerrainColor color, float percRemainingPainting)
	{
		// When the bar is not on the hud manager, nothing is redrawn and the mesh keeps its
		// previous shape.
		if(isAddedToHudManager)
		{
			if(isTouchedMeshActive)
	        {
				UpdateRemainingPainting(color, colorMeshes[color].minVertexX, colorMeshes[color].minVertexY, colorMeshes[color].meshHeight, colorMeshes[color].meshWidth, colorMeshes[color].minCoordUt, colorMeshes[color].minCoordVt, colorMeshes[color].texCoordsHeightt, colorMeshes[color].texCoordsWidtht, percRemainingPainting);           	
			}
	        else
	        {    
	        	UpdateRemainingPainting(color, colorMeshes[color].minVertexX, colorMeshes[color].minVertexY, colorMeshes[color].meshHeight, colorMeshes[color].meshWidth, colorMeshes[color].minCoordUu, colorMeshes[color].minCoordVu, colorMeshes[color].texCoordsHeightu, colorMeshes[color].texCoordsWidthu, percRemainingPainting);
	        }
		}
	}
	
	protected void UpdateRemainingPainting(TerrainColor color, float minVertexX, float minVertexY, float meshHeight, float meshWidth, float minCoordU, float minCoordV, float texCoordsHeight, float texCoordsWidth, float percRemainingPainting)
	{
		Mesh mesh = m.sharedMesh;
		if(hudPalette != null)
		{
			// Clamping keeps fractions outside 0 to 1 from stretching the quad past its artwork.
			percRemainingPainting = Mathf.Clamp01(percRemainingPainting);
			
			//Clear all lists
			verticesList.Clear();
			uvList.Clear();
			triangleList.Clear();
			
			// Corners run bottom-left, bottom-right, top-right, top-left. The top edge sits at
			// minVertexY + meshHeight * perc, so the bar shrinks from the top down. Example:
			// height 10, minY -5 and perc 0.4 put the top at -1.
			verticesList.Add(new Vector3(minVertexX, minVertexY));
			verticesList.Add(new Vector3(minVertexX + meshWidth, minVertexY, 0.0f));
			verticesList.Add(new Vector3(minVertexX + meshWidth, minVertexY + meshHeight * percRemainingPainting, 0.0f));
			verticesList.Add(new Vector3(minVertexX, minVertexY + meshHeight * percRemainingPainting, 0.0f));
			
			uvList.Add(new Vector2(minCoordU, minCoordV));
			uvList.Add(new Vector2(minCoordU + texCoordsWidth, minCoordV));
			// The UVs are cropped by the same fraction, so the texture is cut off rather than
			// squashed.
			uvList.Add(new Vector2(minCoordU + texCoordsWidth, minCoordV + texCoordsHeight * percRemainingPainting));
			uvList.Add(new Vector2(minCoordU, minCoordV + texCoordsHeight * percRemainingPainting));
			
			// The two triangles (0,1,3) and (2,3,1) together cover the quad.
			triangleList.Add(0);
			triangleList.Add(1);
			triangleList.Add(3);
			triangleList.Add(2);
			triangleList.Add(3);
			triangleList.Add(1);
			
			// Vertices are assigned before triangles so the indices point at vertices that already
			// exist in the mesh.
			mesh.vertices = verticesList.ToArray();
			mesh.uv = uvList.ToArray();
			mesh.triangles = triangleList.ToArray();
	
			mesh.Optimize();
			mesh.RecalculateBounds();
	
			if(color == TerrainColor.Black)
			{
				positionOffsetX = eraserPositionOffsetX;
				// Adds half the removed height to the offset. Example: height 10 and perc 0.4 add
				// 3.
				positionOffsetY = eraserPositionOffsetY + meshHeight * (1.0f - percRemainingPainting) * 0.5f;
			}
			else
			{
				positionOffsetX = defaultPositionOffsetX;
				positionOffsetY = defaultPositionOffsetY + meshHeight * (1.0f - percRemainingPainting) * 0.5f;
			}
	
			// Dimensions are recomputed from the reshaped mesh.
			meshDimensions = CalculateMeshDimensions();
		}
	}
	
	private float GetRemainingPerc(TerrainColor color)
	{
		float remainingPaintingPerc;
	
		//Black color must be handled as unique case, because all of the other colors are affected by the brushManager
		if(color != TerrainColor.Black)
		{
			remainingPaintingPerc = brushManager.GetRemainingPaintingPercentage();
		}
		else
		{
			remainingPaintingPerc = 1.0f;
		}
		
		return remainingPaintingPerc;
	}
	
	public void SetTextureCounter(TerrainColor color, bool touched, bool forceUpdate)
	{	
		if(touched)
		{	
			// The bar is rebuilt only when the touched state changes or forceUpdate is set, so
			// repeated calls with the same state do nothing.
			if(!isTouchedMeshActive || forceUpdate)
			{
				isTouchedMeshActive = true;		
				SetRemainingPainting(color, GetRemainingPerc(color));
			}
		}
		
		if(!touched)
	    {
			if(isTouchedMeshActive || forceUpdate)
			{
				isTouchedMeshActive = false;
				SetRemainingPainting(color, GetRemainingPerc(color));                            	
			}
		} 
	}
}
