/*
 * Represents one rectangular terrain tile. Its collision data lives in a pixel grid held by a
 * TerrainTextureReader, and its visible paint is drawn by a VD_TerrainPainter on the same
 * GameObject. Initialize must run first: it caches the manager singletons, derives the pixel/world
 * scale factors and the world quad, and registers the tile with the physics manager. Touch input
 * goes from PaintTouch to PaintLine to PaintBrush, which rewrites pixel colours and emits paint
 * quads. Stamps that cross an edge are forwarded to connected tiles through
 * CalculateProperTerrainPositions. Removal methods clear pixels and graphics before RepaintAll
 * rebuilds, and collision queries read per-column colour runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(MeshRenderer)),
RequireComponent(typeof(MeshFilter))]
public partial class VD_Terrain : MonoBehaviour {
		
		/// <summary>
		/// Filled by PrecalculateNearestTerrains with this tile first, followed by tiles reached
		/// through terrainConnections; null until that call.
		/// </summary>
		[NonSerialized]
		public List<VD_Terrain> nearestTerrains;
		/// <summary>
		/// Neighbouring tiles added through AddConnection. PrecalculateNearestTerrainsRec expands
		/// through them, and CalculateProperTerrainPositions searches them in list order, so the
		/// first qualifying neighbour wins.
		/// </summary>
		[NonSerialized]
		public List<VD_Terrain> terrainConnections = new List<VD_Terrain>();
		
		/// <summary>
		/// Starts at -1. PaintBrush compares it with the reader id returned by
		/// CalculateProperTerrainPositions to tell whether a forwarded position landed on a
		/// different tile.
		/// </summary>
		[NonSerialized]
		public int id = -1;
		
		/// <summary>
		/// Raised at the end of Initialize; Update returns immediately until then.
		/// </summary>
		private bool isInitialized = false;
		
		private VD_HudTerrainPainter hudTerrainPainter;
		
		/// <summary>
		/// When null, GetWidthInPixels and GetHeightInPixels fall back to the material texture
		/// size. Painting, removal and collision queries read it directly, so SetTextureReader must
		/// have supplied it before they run.
		/// </summary>
		public TerrainTextureReader terrainReader;
		
		protected VD_BrushManager brushManager;
		
		protected VD_PhysicsManager physicsManager;
		
		protected VD_ScreenManager screenManager;
		
		protected VD_GameWorldManager gameWorldManager;
		
		protected  VD_Profiler profiler;
		
		[NonSerialized]
		protected  VD_TerrainPainter terrainPainter;
		
		/// <summary>
		/// Pixels per world unit, the reciprocal of terrainPixelToWorldFactor; both are derived in
		/// Initialize.
		/// </summary>
		[NonSerialized]
		public Vector2 worldToTerrainPixelFactor;
		[NonSerialized]
		public Vector2 terrainPixelToWorldFactor;
		
		private float lastframeTime;
		
		/// <summary>
		/// Scratch quads created in Initialize and overwritten with SetQuadParameters on each
		/// PaintBrush call: the brush box for the electricity check, the box handed to
		/// CheckPaintingStuff, and the erase box.
		/// </summary>
		private VD_Quad newPaintingQuad;
		
		private VD_Quad paintingStuffQuad;
		
		private VD_Quad removePaintsQuad;
		
		/// <summary>
		/// Scratch position used by PaintBrush when forwarding a stamp across a tile edge;
		/// CalculateProperTerrainPositions replaces its value each time.
		/// </summary>
		TerrainPosition p;
		
		/// <summary>
		/// Pixel of the previous PaintTouch call, used as the start of the next line segment and to
		/// detect a repeated position.
		/// </summary>
		private int lastX;
		
		private int lastY;
		
		/// <summary>
		/// Last pixel where a stamp touched a paintable zone. PaintTouch paints again only after
		/// the cursor moves more than minPaintDisplacement from it on one axis, unless another
		/// trigger applies.
		/// </summary>
		private int lastPaintableX;
		
		private int lastPaintableY;
		
		private bool paintedLastFrame = false;
		
		
		/// <summary>
		/// Seconds accumulated while the physics debug view is on; compared with updateDebugTime
		/// before regenerating the debug texture.
		/// </summary>
		protected float elapsedTimeSinceLastDebugUpdate;
		/// <summary>
		/// Raised by painting, erasing, removal, repainting and DeletePaintings; UpdateDebugStuff
		/// clears it after regenerating the debug texture.
		/// </summary>
		protected bool terrainModifiedSinceLastDebugUpdate;
		
		private bool startRead = false;
		
		private bool completeRead = false;
		
		/// <summary>
		/// Distance the tile is moved toward negative z when the physics debug view is turned on,
		/// and moved back by when it is turned off.
		/// </summary>
		public float debugDisplacement = 1.88f;
		
		/// <summary>
		/// Minimum seconds between debug texture regenerations.
		/// </summary>
		public float updateDebugTime = 5f;
		
		
		protected int removedPaintsThisFrame;
		
		/// <summary>
		/// Material main texture captured in Initialize; its pixel size, together with localScale,
		/// sets the scale factors.
		/// </summary>
		private Texture2D physicsTexture;
		
		/// <summary>
		/// World rectangle of the tile. The pixel mappings, overlap tests and neighbour searches
		/// all measure against it.
		/// </summary>
		[NonSerialized]
		public VD_Quad quad;
		
		
		private bool isDebuggingPhysics = false;
		
		/// <summary>
		/// Region of erased graphics, passed by reference to the painter's removal calls;
		/// PaintTouch and RepaintAll(bool, bool) use it as the repaint area.
		/// </summary>
		private VD_Quad totalRemovePaintQuad;
		
		/// <summary>
		/// Set true by PaintTouch before painting and cleared after the first erase stamp, so only
		/// the first RemovePaints call of a touch receives true.
		/// </summary>
		private bool firstRemovePaintThisFrame;
		
		/// <summary>
		/// Whether the last PaintTouch recoloured pixels with the Brown brush; Update copies it
		/// into hasPaintedBrownLastFrame and clears it every frame.
		/// </summary>
		private bool hasPaintedBrown = false;
		
		private bool hasPaintedBrownLastFrame = false;
		
		/// <summary>
		/// Set when PaintBrush recolours physics pixels and cleared by DeletePaintings; both
		/// removal methods return false at once while it is false.
		/// </summary>
		private bool hasBeenPainted;
		
		private bool hasFinishedRemovingAllPaintings = true;
		
		public List<VD_Terrain> GetNearestTerrains() {
			return nearestTerrains;
		}
		
		
		// Indica si se ha pintado en el anterior frame
		public bool GetIfPaintedLastFrame() {
			return paintedLastFrame;
		}
		
		public bool DebuggingPhysics() {
			return isDebuggingPhysics;
		}
		
		public bool HasPaintedBrownLastFrame() {
			return hasPaintedBrownLastFrame;
		}

		public void PreReset() {
				DeletePaintings(gameWorldManager);
				hasBeenPainted = false;
		}
		
		public void Reset() {
				hasPaintedBrownLastFrame = false;
				hasPaintedBrown = false;
		}
		
		public bool HasBeenPainted() {
				return hasBeenPainted;
		}
		
		/**
		 * Calcula la posicion del cursor en un pixel del terreno
		 */
		public bool IsInsideTerrain(Vector3 position, ref Vector2 terrainPixel) {
			Vector2 terrainPosition = Vector2.zero;
			bool inside = quad.IsPointInsideQuad(new Vector2(position.x, position.y), ref terrainPosition);
			// quad.width times worldToTerrainPixelFactor.x equals the texture width in pixels
			// (localScale.x times width over localScale.x). The value IsPointInsideQuad writes is
			// therefore scaled as a fraction of the tile and then truncated: 0.25 on a 1024-pixel
			// tile gives 256. The pixel is written even when the point lies outside.
			terrainPixel.x = (int)(terrainPosition.x * quad.width * worldToTerrainPixelFactor.x);
			terrainPixel.y = (int)(terrainPosition.y * quad.height * worldToTerrainPixelFactor.y);
			return inside;
		}
		
		
		/// <summary>
		/// Grows the list outward from this tile. It adds itself, then its connections while the
		/// list holds fewer than totalN, then recurses into the entry at index totalN - n with one
		/// level less, so list entries are expanded in order. Example: totalN 3 and a tile A linked
		/// to B, C and D gives [A, B, C]; D is never added because the cap is already reached.
		/// </summary>
		public void PrecalculateNearestTerrainsRec(ref List<VD_Terrain> nNearestTerrains, int n, int totalN) {
			if (!nNearestTerrains.Contains(this))
				nNearestTerrains.Add(this);
			
			for(int i = 0; i < terrainConnections.Count; i++) {
				if (!nNearestTerrains.Contains(terrainConnections[i]) && nNearestTerrains.Count < totalN) {
					nNearestTerrains.Add(terrainConnections[i]);
				}
			}
			
			// Recursion stops at n == 1, or when the next index to expand does not exist yet. An
			// isolated tile with totalN 4 therefore ends with a one-entry list.
			if ((n > 1) && ((totalN - n) < nNearestTerrains.Count)) {
				if (nNearestTerrains[totalN - n] != null)
					nNearestTerrains[totalN - n].PrecalculateNearestTerrainsRec(ref nNearestTerrains, n - 1, totalN);
				else
					if (!nNearestTerrains.Contains(this))
						nNearestTerrains.Add(this);
			}
		}
		
		
		public bool StartRead() {
			return startRead;
		}
		
		public bool CompleteRead() {
			return completeRead;
		}
		
		public bool HasFinishedRemovingAllPaintings() {
			return hasFinishedRemovingAllPaintings;
		}
		
		/// <summary>
		/// Caps the list at the smaller of the level's tile count and terrainCacheSize;
		/// physicsManager must already be cached by Initialize.
		/// </summary>
		public void PrecalculateNearestTerrains() {
				nearestTerrains = new List<VD_Terrain>();
				
				if (physicsManager.levelTerrains.Count < physicsManager.terrainCacheSize)
					PrecalculateNearestTerrainsRec(ref nearestTerrains, physicsManager.levelTerrains.Count, physicsManager.levelTerrains.Count);
				else
					PrecalculateNearestTerrainsRec(ref nearestTerrains, physicsManager.terrainCacheSize, physicsManager.terrainCacheSize);
						
		}
		
		/**
		 * Devuelve la textura fisica con la que se calculan las colisiones con el terreno
		 */
		public Texture2D GetPhysicsTexture() {
			return physicsTexture;
		}
		
		/**
		 * Inicializa el terreno.
		 * Registra el terreno en el physicsManager.
		 */

		public void Initialize() {
				p = new TerrainPosition();
				newPaintingQuad = new VD_Quad();
				paintingStuffQuad = new VD_Quad();
				removePaintsQuad = new VD_Quad();
				
				// Every other method that uses these singletons depends on Initialize having
				// cached them here.
				hudTerrainPainter = VD_HudTerrainPainter.Instance;
				// Read before the scale factors, which depend on this texture's size.
				physicsTexture = renderer.material.mainTexture as Texture2D;
				screenManager = VD_ScreenManager.Instance;
				physicsManager = VD_PhysicsManager.Instance;
				brushManager = VD_BrushManager.Instance;
				gameWorldManager = VD_GameWorldManager.Instance;
				profiler = VD_Profiler.Instance;
				
				terrainPixelToWorldFactor = new Vector2();
	
				// World units per pixel. With localScale.x 10 and a 1024-pixel texture it is about
				// 0.00977, making worldToTerrainPixelFactor.x 102.4; a zero texture size leaves
				// the factor at zero.
				if (physicsTexture.width != 0)
					terrainPixelToWorldFactor.x = transform.localScale.x / (float)physicsTexture.width;
				else terrainPixelToWorldFactor.x = 0;
				if (physicsTexture.height != 0)
					terrainPixelToWorldFactor.y = transform.localScale.y / (float)physicsTexture.height;
				else terrainPixelToWorldFactor.x = 0;
				
				worldToTerrainPixelFactor = new Vector2();
				// Float division by a zero factor yields infinity rather than an exception.
				worldToTerrainPixelFactor.x = 1 / terrainPixelToWorldFactor.x;
				worldToTerrainPixelFactor.y = 1 / terrainPixelToWorldFactor.y;
				
				isDebuggingPhysics = false;
				
				// The painter must be a component on the same GameObject. It receives this tile
				// plus the brush manager's removing speed and distance.
				terrainPainter = GetComponent<VD_TerrainPainter>();
				terrainPainter.InitializeTerrainPainter(brushManager, this, physicsManager, brushManager.removingSpeed, brushManager.removingDistance, false, 0);
				
				// Uses localScale as the tile's world width and height, the same values the scale
				// factors were derived from.
				quad = new VD_Quad(transform.position, transform.localScale.x, transform.localScale.y);
				
				// isInitialized is raised only after registration, so Update stays idle until the
				// tile is complete.
				physicsManager.AddTerrain(this);
				
				isInitialized = true;
		}
		
		public void AddConnection(VD_Terrain connectedTerrain) {
			terrainConnections.Add(connectedTerrain);
		}

		public int GetWidthInPixels() {
			
			// With a reader, its currentWidth is used; without one, the material texture width is
			// read, so this also works before SetTextureReader.
			if (terrainReader == null) {
				Texture2D physicsTexture = renderer.material.mainTexture as Texture2D;
				return physicsTexture.width;
			}
			else {
				return terrainReader.currentWidth;
			}
		}
		
		public int GetHeightInPixels() {
			
			if (terrainReader == null) {
				Texture2D physicsTexture = renderer.material.mainTexture as Texture2D;
				return physicsTexture.height;
			}
			else {
				return terrainReader.currentHeight;
			}
		}
		
		/// <summary>
		/// Clamps into [0, width - 1]; with 512 pixels, -3 becomes 0 and 600 becomes 511.
		/// </summary>
		private int CorrectX(int x) {
			if (x < 0) 
				x = 0;
			if (x > GetWidthInPixels() - 1) 
				x = (int)GetWidthInPixels() - 1;
			return x;
		}
		
		private int CorrectY(int y) {
			if (y < 0) 
				y = 0;
			if (y > GetHeightInPixels() - 1)
				y = (int)GetHeightInPixels() - 1;
			return y;
		}
		
		public bool IsReaded() {
			return terrainReader != null && terrainReader.IsReaded();
		}
		
		/// <summary>
		/// Returns the index of the first run in row y whose end is not before x. If none qualifies
		/// it returns the last index, and for an empty row it returns -1. Unlike the column
		/// variant, x and y are not clamped, so y must be a valid row.
		/// </summary>
		private int FindCurrentRowsBlock(int x, int y) {
			int i;
			int j;
			bool checkBlock = false;
			
			i = 0;
			while (!checkBlock && i < terrainReader.terrainInfo.rows[y].l.Length) {
				j = terrainReader.terrainInfo.rows[y].l[i].end - x;
				checkBlock = (j >= 0);
				i += 1;
			}
			
			return i - 1;
		}
		
		/// <summary>
		/// Shorthand for a stamp that is not itself forwarded from another tile.
		/// </summary>
		public int PaintBrush(int x,int y,VD_Brush brush,bool doRecentVertexAnimation,bool usePainting, out bool hasTouchedPaintableZone, bool ignoreBackgorunds, ref TerrainColor paintSpriteColor) {
			return PaintBrush(x, y, brush, doRecentVertexAnimation, usePainting, out hasTouchedPaintableZone, ignoreBackgorunds, ref paintSpriteColor, false);
		}
		
		/// <summary>
		/// Shorthand that draws with this tile's own painter.
		/// </summary>
		public int PaintBrush(int x, int y, VD_Brush brush, bool doRecentVertexAnimation, bool usePainting, out bool hasTouchedPaintableZone, bool ignoreBackgorunds, ref TerrainColor paintSpriteColor, bool isBetweenTerrainPaint) {
			return PaintBrush(x, y, brush, doRecentVertexAnimation, usePainting, out hasTouchedPaintableZone, ignoreBackgorunds, ref paintSpriteColor, isBetweenTerrainPaint, null);
		}
		
		/// <summary>
		/// Stamps one brush centred on pixel (x, y): it recolours the physics grid, emits paint
		/// quads and repeats the stamp on a connected tile when it spills past an edge. A Black
		/// brush erases instead. hasTouchedPaintableZone reports whether any covered pixel was
		/// paintable, and paintSpriteColor is updated at the end. The return value counts
		/// recoloured Border or Terrain pixels, or in erase mode whatever RemovePhysicsColors
		/// reports.
		/// </summary>
		public int PaintBrush(int x, int y, VD_Brush brush, bool doRecentVertexAnimation, bool usePainting, out bool hasTouchedPaintableZone, bool ignoreBackgorunds, ref TerrainColor paintSpriteColor, bool isBetweenTerrainPaint, VD_TerrainPainter autoPaintToUseInstead) {
			int i;
			int j;
			float originalBrushWidth;
			float originalBrushHeight;
			VD_TerrainPainter currentPainter;
			
			// A supplied auto-paint painter receives all graphics output in place of this tile's
			// painter, and its presence is also reported to CheckPaintingStuff.
			if (autoPaintToUseInstead != null)
				currentPainter = autoPaintToUseInstead;
			else
				currentPainter = terrainPainter;
			
			hasTouchedPaintableZone = false;
	
				
			// Black selects the eraser dimensions; every other colour uses the brush dimensions.
			if (brush.paintColor != TerrainColor.Black)
			{
				originalBrushWidth = brushManager.brushWidth;
				originalBrushHeight = brushManager.brushHeight;				
			}
			else {
				originalBrushWidth = brushManager.eraserWidth;
				originalBrushHeight = brushManager.eraserHeight;
			}
			
			int removedColors = 0;
			
			
			// Sizes are truncated to whole pixels and converted back, so the box snaps to the
			// grid: 0.5 world units at 102.4 pixels per unit gives 51 pixels, or about 0.498
			// units.
			int brushWidthInPixels = (int)(originalBrushWidth * worldToTerrainPixelFactor.x);
			int brushHeightInPixels = (int)(originalBrushHeight * worldToTerrainPixelFactor.y);
				
			float brushWidth = brushWidthInPixels * terrainPixelToWorldFactor.x;
			float brushHeight = brushHeightInPixels * terrainPixelToWorldFactor.y;
			
			// World x of the box's left edge: the pixel offset from the tile centre (plus one) is
			// scaled to world units and added to the tile position, then half the brush width is
			// subtracted.
			float terrainTexturePaintBoxWorldX = (x - GetWidthInPixels() / 2 + 1) * terrainPixelToWorldFactor.x + transform.position.x - (brushWidth * .5f);
			float terrainTexturePaintBoxWorldY = (y - GetHeightInPixels() / 2 + 1) * terrainPixelToWorldFactor.y + transform.position.y - (brushHeight * .5f);
			
			// Bounds are inclusive, so a 51-pixel brush centred at x 100 covers columns 75 to 125.
			// Near an edge they can fall outside the grid.
			int topBoundPixel = x - brushWidthInPixels / 2;
			int rightBoundPixel = x + brushWidthInPixels / 2;
			int bottomBoundPixel = y - brushHeightInPixels / 2;
			int leftBoundPixel = y + brushHeightInPixels / 2;
			
			int x0 = topBoundPixel;
			int x1 = rightBoundPixel;
			int y0 = bottomBoundPixel;
			int y1 = leftBoundPixel;
	
			
			Vector3 pointerPosition = new Vector3(terrainTexturePaintBoxWorldX + brushWidth * .5f, terrainTexturePaintBoxWorldY  + brushHeight * .5f, 0);
			brushWidth -= (Mathf.Abs(topBoundPixel - x0) + Mathf.Abs(rightBoundPixel - x1)) * terrainPixelToWorldFactor.x;
			brushHeight -= (Mathf.Abs(bottomBoundPixel - y0) + Mathf.Abs(leftBoundPixel - y1)) * terrainPixelToWorldFactor.y;
			
			terrainTexturePaintBoxWorldX += Mathf.Abs(topBoundPixel - x0) * terrainPixelToWorldFactor.x;
			terrainTexturePaintBoxWorldY += Mathf.Abs(bottomBoundPixel - y0) * terrainPixelToWorldFactor.y;
			
			float textMinX, textMinY, textMaxX, textMaxY;
	
			// The painter supplies the texture rectangle of the current brush image. The row
			// coordinates below span brushTextureRelativeWidth and brushTextureRelativeHeight from
			// its minimum corner.
			currentPainter.CalculateTextureCoords(false, out textMinX, out textMinY, out textMaxX, out textMaxY);
			
			float textMinXLine = textMinX + brushManager.brushTextureRelativeWidth * ((float)Mathf.Abs(topBoundPixel - x0) / (float)brushWidthInPixels);
			float textMaxXLine = textMinX + brushManager.brushTextureRelativeWidth * (1 - ((float)Mathf.Abs(rightBoundPixel - x1) / (float)brushWidthInPixels));
			float textMinYLine = textMinY + brushManager.brushTextureRelativeHeight * ((float)Mathf.Abs(bottomBoundPixel - y0) / (float)brushHeightInPixels);
			
			bool ignoredPaint = false;
			bool hasIgnoredPaint = false;
			
			// gameWorldManager decides whether this box may be painted at all. When it refuses, no
			// pixel or graphic changes, and the final sprite-colour step finds nothing touched,
			// leaving paintSpriteColor as it was.
			paintingStuffQuad.SetQuadParameters(new Vector3(terrainTexturePaintBoxWorldX + 0.5f * brushWidth, terrainTexturePaintBoxWorldY + 0.5f * brushHeight, 0), brushWidth, brushHeight);
			bool isPainting = gameWorldManager.CheckPaintingStuff(brushManager.GetSelectedBrushTerrainColor(), paintingStuffQuad, (autoPaintToUseInstead != null), ref paintSpriteColor, ignoreBackgorunds); 
			
			if (isPainting) {
				if (brush.paintColor != TerrainColor.Black) {
					
					// Quads emitted between StartPack and EndPack are followed by either
					// ApplyChanges or RevertChanges below.
					currentPainter.StartPack();
					// Every colour except Yellow checks whether its box cuts an electricity path.
					if (brush.paintColor != TerrainColor.Yellow) {
						
						newPaintingQuad.SetQuadParameters(new Vector3(terrainTexturePaintBoxWorldX + brushWidth*0.5f, terrainTexturePaintBoxWorldY + brushHeight*0.5f, 0), brushWidth, brushHeight);
						physicsManager.CheckIfElectricityPathHasBeenCut(newPaintingQuad);
					}
					// Counts consecutive unbroken rows that are waiting to be drawn as one block
					// quad. The counter below grows only for such rows whose pixels all already
					// match the brush colour, and any difference between the two later sets
					// ignoredPaint.
					int currentQuadHeight = 0;
	
					//Almacenan los cuadrados que están sin pintar seguidos
					int currentWidthToPaint = 0;
	
					
					// Rows are scanned bottom index to top, pixels left to right. colorPaintWidth
					// tracks the open run of graphics-paintable pixels, and colorNonePaintWidth
					// counts how many of those already have the brush colour.
					for (j = y0; j <= y1; j++) {
						bool hasPaintedSomething = false;
						int colorPaintWidth = 0;
						int colorNonePaintWidth = 0;
						
						
	
						
						for (i =x0; i <= x1; i++) {	
							// Pixels outside the grid are sampled at the nearest edge pixel so
							// their colour still counts, but they are never written.
							bool validPixel = !(i < 0 || i > terrainReader.currentWidth - 1 || j < 0 || j > terrainReader.currentHeight - 1);
							
							
							// The mask is sampled at the pixel's fraction across the box; only
							// pixels where it returns 'b' can be recoloured or count as touched.
							char paint = brush.GetAlphaMaskValue((float)(i - x0) / (float)brushWidthInPixels, (float)(j - y0) / (float)brushHeightInPixels);
							
							TerrainColor terrainColor;
							TerrainBorder border;
							
							if (validPixel) {
								terrainColor = terrainReader.GetTerrainColorAndBorder(i, j, out border);
							}
							else {
								int k = i;
								int l = j;
								
								if (i < 0)
									k = 0;
								else if (i > terrainReader.currentWidth - 1)
									k = terrainReader.currentWidth - 1;
								
								
								if (j < 0)
									l = 0;
								else if (j > terrainReader.currentHeight - 1)
									l = terrainReader.currentHeight - 1;
								
								terrainColor = terrainReader.GetTerrainColorAndBorder(k, l, out border);
							}
							
							// Touching a NonTraspasableNonPaintable pixel, even through a clamped
							// edge sample, lets the sprite colour switch to the manager's magenta
							// colour when nothing paintable was touched.
							if (!hasIgnoredPaint && terrainColor == TerrainColor.NonTraspasableNonPaintable)
								hasIgnoredPaint = true;
							
							bool isPaintable = TerrainTextureReader.IsPhysicsPaintable(terrainColor, border) && validPixel;
							
							hasTouchedPaintableZone = hasTouchedPaintableZone || (isPaintable && paint == 'b');
							 
							
							// A pixel is rewritten only when it lies in the grid, is
							// physics-paintable, sits under the mask and differs from the brush
							// colour. Only Border and Terrain pixels add to the returned count.
							if (validPixel && brush.paintColor != terrainColor && isPaintable && paint == 'b') {
								hasTouchedPaintableZone = true;
								
								terrainReader.SetTerrainColor(i, j, brush.paintColor);
								
								if (border == TerrainBorder.Border || border == TerrainBorder.Terrain) {
									removedColors += 1;
								}
							}
							
							bool graphicsPaintable = TerrainTextureReader.IsGraphicsPaintable(terrainColor, border);
							
							// A graphics-paintable pixel extends the open run. Border pixels under
							// the mask also get a quad of their own, one pixel enlarged by
							// borderScale and centred on it, when paintBordersGraphicsActivated is
							// on.
							if (graphicsPaintable) {
								colorPaintWidth += 1;
								
								if (terrainColor == brush.paintColor)
									colorNonePaintWidth++;
								
								if (TerrainTextureReader.IsBorderOrTerrainEnd(border) && terrainColor !=  brush.paintColor && paint == 'b' && brushManager.paintBordersGraphicsActivated) {
									currentPainter.PaintBorder(brush.paintColor, doRecentVertexAnimation, terrainPixelToWorldFactor, pointerPosition, terrainTexturePaintBoxWorldX + (i - x0) * terrainPixelToWorldFactor.x - .5f * brushManager.borderScale, terrainTexturePaintBoxWorldY + (j - y0) * terrainPixelToWorldFactor.y - .5f * brushManager.borderScale, terrainPixelToWorldFactor.x + brushManager.borderScale, terrainPixelToWorldFactor.y + brushManager.borderScale, false);
								}	
							}
							else {
								
								// A non-graphics-paintable pixel closes the open run, drawn as a
								// quad from the run's first pixel to just before this one when
								// paintBordersGraphicsActivated is on. It also marks the row as
								// broken through hasPaintedSomething.
								if (colorPaintWidth > 0) {
									
									// ignoredPaint becomes true once any run holds a pixel whose
									// colour differs from the brush; it later decides between
									// applying and reverting the pack.
									ignoredPaint = ignoredPaint || colorPaintWidth != colorNonePaintWidth;
									
									if (brushManager.paintBordersGraphicsActivated)
										currentPainter.PaintQuad(brush.paintColor, false, pointerPosition, terrainTexturePaintBoxWorldX + (i - colorPaintWidth - x0) * terrainPixelToWorldFactor.x, terrainTexturePaintBoxWorldY + (j - y0) * terrainPixelToWorldFactor.y, colorPaintWidth * terrainPixelToWorldFactor.x, terrainPixelToWorldFactor.y, ((float)(i - x0 - colorPaintWidth) / (float)brushWidthInPixels) * brushManager.brushTextureRelativeWidth + textMinXLine, ((float)(j - y0) / (float)brushHeightInPixels) * brushManager.brushTextureRelativeHeight + textMinYLine, ((float)(i - x0 )/ (float)brushWidthInPixels) * brushManager.brushTextureRelativeWidth + textMinXLine, ((float)(j - y0 + 1) / (float)brushHeightInPixels) *  brushManager.brushTextureRelativeHeight + textMinYLine);
									colorPaintWidth = 0;
									colorNonePaintWidth = 0;
								}
								
								hasPaintedSomething = true;
							}
						}
						
						// After the row loop i equals x1 + 1, so a run still open at the right end
						// of a broken row is drawn ending at textMaxXLine.
						if (hasPaintedSomething && colorPaintWidth > 0) {
							
							ignoredPaint = ignoredPaint || colorPaintWidth != colorNonePaintWidth;
							if (brushManager.paintBordersGraphicsActivated)
								currentPainter.PaintQuad(brush.paintColor, false, pointerPosition, terrainTexturePaintBoxWorldX + (i - colorPaintWidth - x0) * terrainPixelToWorldFactor.x, terrainTexturePaintBoxWorldY + (j - y0) * terrainPixelToWorldFactor.y, (colorPaintWidth - 1) * terrainPixelToWorldFactor.x, terrainPixelToWorldFactor.y, ((float)(i - x0 - colorPaintWidth) / (float)brushWidthInPixels) * brushManager.brushTextureRelativeWidth + textMinXLine, ((float)(j - y0) / (float)brushHeightInPixels) * brushManager.brushTextureRelativeHeight + textMinYLine, textMaxXLine, ((float)(j - y0 + 1) / (float)brushHeightInPixels) *  brushManager.brushTextureRelativeHeight + textMinYLine);
						
						
						} 
						
						// A broken row flushes the block of unbroken rows before it as one quad
						// spanning the full brush width. For example, unbroken rows y0 to y0 + 9
						// followed by a broken row y0 + 10 give one 10-row quad starting at y0.
						if (hasPaintedSomething && currentQuadHeight > 0) {
							
							ignoredPaint = ignoredPaint || currentQuadHeight != currentWidthToPaint;
							if (brushManager.paintBordersGraphicsActivated)
								currentPainter.PaintQuad(brush.paintColor, false, pointerPosition, terrainTexturePaintBoxWorldX, terrainTexturePaintBoxWorldY + ((j - currentQuadHeight - y0)*terrainPixelToWorldFactor.y), brushWidth, currentQuadHeight*terrainPixelToWorldFactor.y, textMinXLine, ((float)(j - y0 - currentQuadHeight)/(float)brushHeightInPixels)*brushManager.brushTextureRelativeHeight + textMinYLine, textMaxXLine, ((float)(j - y0)/(float)brushHeightInPixels)*brushManager.brushTextureRelativeHeight + textMinYLine);
	
							currentWidthToPaint = 0;
							currentQuadHeight = 0;
						} 
						
						else if (!hasPaintedSomething) {
							currentQuadHeight++;
							if (colorNonePaintWidth == colorPaintWidth)
								currentWidthToPaint++;
						}						
					}
					
					// After the loop j equals y1 + 1, so the final block ends at the last row. It
					// is drawn even with border graphics off when it covers the whole box. It is
					// animated only when its height equals brushHeightInPixels, for example 51
					// rows for a 51-pixel brush.
					if (currentQuadHeight > 0) {
						
						ignoredPaint = ignoredPaint || currentQuadHeight != currentWidthToPaint;
						
						if (currentQuadHeight == y1 - y0 + 1 || brushManager.paintBordersGraphicsActivated)	
							currentPainter.PaintQuad(brush.paintColor, (doRecentVertexAnimation && currentQuadHeight == brushHeightInPixels), pointerPosition, terrainTexturePaintBoxWorldX, terrainTexturePaintBoxWorldY + ((j - currentQuadHeight - y0)*terrainPixelToWorldFactor.y), brushWidth, currentQuadHeight*terrainPixelToWorldFactor.y, textMinXLine, ((float)(j - y0 - currentQuadHeight)/(float)brushHeightInPixels)*brushManager.brushTextureRelativeHeight + textMinYLine, textMaxXLine, ((float)(j - y0)/(float)brushHeightInPixels)*brushManager.brushTextureRelativeHeight + textMinYLine);
					
						currentQuadHeight = 0;
						currentWidthToPaint = 0;
					}
					
					terrainModifiedSinceLastDebugUpdate = true;
					
					currentPainter.EndPack();
					
					// A stamp that changes no graphic colour is reverted and UsePainting is not
					// called, so repeated stamps over same-coloured paint add nothing.
					if (ignoredPaint) {
						if (usePainting)
							brushManager.UsePainting(currentPainter.GetNumberOfPaintedQuads());
						
						currentPainter.ApplyChanges();
					}
					else {
						currentPainter.RevertChanges();
					}
					
					
					if (removedColors > 0)
						physicsManager.ActivateRefreshYellow();
					
					
					// Forwarding happens only from the originating call, because forwarded calls
					// pass true, and only when physics pixels changed. For each edge the box
					// crosses, the centre is pushed paintBetweenTerrainsMargin pixels outward and
					// mapped by CalculateProperTerrainPositions. The stamp is then repeated on the
					// tile owning the resulting reader, if that tile is not this one.
					if (!isBetweenTerrainPaint && removedColors > 0 ) {
						bool tmp;
						
						if (x0 < 0) {
							p.SetTerrainPositionParameters(x - brushManager.paintBetweenTerrainsMargin, y, terrainReader, 0);
							p = CalculateProperTerrainPositions(p);
							
							if (p.reader.GetTerrainId() != id)
								physicsManager.GetLevelTerrain(p.reader.GetTerrainId()).PaintBrush(p.x, p.y, brush, doRecentVertexAnimation, usePainting, out tmp, ignoreBackgorunds, ref paintSpriteColor, true);
						}
						if (x1 > terrainReader.currentWidth - 1) {
							p.SetTerrainPositionParameters(x + brushManager.paintBetweenTerrainsMargin, y, terrainReader, 0);
							p = CalculateProperTerrainPositions(p);
							
							if (p.reader.GetTerrainId() != id)
								physicsManager.GetLevelTerrain(p.reader.GetTerrainId()).PaintBrush(p.x, p.y, brush, doRecentVertexAnimation, usePainting, out tmp, ignoreBackgorunds, ref paintSpriteColor, true);
						}
						if (y0 < 0) {
							p.SetTerrainPositionParameters(x, y - brushManager.paintBetweenTerrainsMargin, terrainReader, 0);
							p = CalculateProperTerrainPositions(p);
							
							if (p.reader.GetTerrainId() != id)
								physicsManager.GetLevelTerrain(p.reader.GetTerrainId()).PaintBrush(p.x, p.y, brush, doRecentVertexAnimation, usePainting, out tmp, ignoreBackgorunds, ref paintSpriteColor, true);
						}
						if (y1 > terrainReader.currentHeight - 1) {
							p.SetTerrainPositionParameters(x, y + brushManager.paintBetweenTerrainsMargin, terrainReader, 0);
							p = CalculateProperTerrainPositions(p);
							
							if (p.reader.GetTerrainId() != id)
								physicsManager.GetLevelTerrain(p.reader.GetTerrainId()).PaintBrush(p.x, p.y, brush, doRecentVertexAnimation, usePainting, out tmp, ignoreBackgorunds, ref paintSpriteColor, true);
						}
													
					}
					
					// Once set by any recolouring stamp, it stays set until DeletePaintings clears
					// it.
					hasBeenPainted |= removedColors > 0;
					
				}
				else {
					
					// The erase box is centred on the world position of pixel (x, y) and uses the
					// eraser size chosen above.
					float quadX = (x - GetWidthInPixels()/2) * terrainPixelToWorldFactor.x + transform.position.x;
					float quadY = (y - GetHeightInPixels()/2) * terrainPixelToWorldFactor.y + transform.position.y;

					removePaintsQuad.SetQuadParameters(new Vector3(quadX, quadY, 0), brushWidth, brushHeight);
					
					// Physics pixels in the box are cleared first. The painter then removes
					// graphics, with firstRemovePaintThisFrame marking only the first erase stamp
					// of a touch.
					removedColors = terrainReader.RemovePhysicsColors(x0, x1, y0, y1);
					
					int paintsRemoved = 0;
					
					paintsRemoved = currentPainter.RemovePaints(true, firstRemovePaintThisFrame, ref totalRemovePaintQuad, removePaintsQuad);
					// Erasing always reports a paintable touch, whatever lies under the box.
					hasTouchedPaintableZone = true;
					
					firstRemovePaintThisFrame = false;
					
					terrainModifiedSinceLastDebugUpdate = true;
					
					// The number of removed graphics is handed back to the brush manager.
					if (usePainting)
						brushManager.ReloadPainting(paintsRemoved);
					
					if (removedColors > 0) {
						physicsManager.ActivateRefreshYellow();
					}
					
					// Unlike painting, erase forwarding needs no recoloured pixels and pushes the
					// centre only one pixel past the edge.
					if (!isBetweenTerrainPaint) {
						bool tmp;
						
						if (x0 < 0) {
							p.SetTerrainPositionParameters(x - 1, y, terrainReader, 0);
							p = CalculateProperTerrainPositions(p);
							
							if (p.reader.GetTerrainId() != id)
								physicsManager.GetLevelTerrain(p.reader.GetTerrainId()).PaintBrush(p.x, p.y, brush, doRecentVertexAnimation, usePainting, out tmp, ignoreBackgorunds, ref paintSpriteColor, true);
						}
						if (x1 > terrainReader.currentWidth - 1) {
							p.SetTerrainPositionParameters(x + 1, y, terrainReader, 0);
							p = CalculateProperTerrainPositions(p);
							
							if (p.reader.GetTerrainId() != id)
								physicsManager.GetLevelTerrain(p.reader.GetTerrainId()).PaintBrush(p.x, p.y, brush, doRecentVertexAnimation, usePainting, out tmp, ignoreBackgorunds, ref paintSpriteColor, true);
						}
						if (y0 < 0) {
							p.SetTerrainPositionParameters(x, y - 1, terrainReader, 0);
							p = CalculateProperTerrainPositions(p);
							
							if (p.reader.GetTerrainId() != id)
								physicsManager.GetLevelTerrain(p.reader.GetTerrainId()).PaintBrush(p.x, p.y, brush, doRecentVertexAnimation, usePainting, out tmp, ignoreBackgorunds, ref paintSpriteColor, true);
						}
						if (y1 > terrainReader.currentHeight - 1) {
							p.SetTerrainPositionParameters(x, y + 1, terrainReader, 0);
							p = CalculateProperTerrainPositions(p);
	
							if (p.reader.GetTerrainId() != id)
								physicsManager.GetLevelTerrain(p.reader.GetTerrainId()).PaintBrush(p.x, p.y, brush, doRecentVertexAnimation, usePainting, out tmp, ignoreBackgorunds, ref paintSpriteColor, true);
						}
														
					}
				}
				
			}
			
			// The selected colour becomes the sprite colour when something paintable was touched,
			// except when an eraser is selected and the sprite colour is not Black. Otherwise,
			// touching a non-paintable pixel selects the magenta colour and flags it on the brush
			// manager.
			if ((brushManager.GetSelectedBrushTerrainColor() != TerrainColor.Black || paintSpriteColor == TerrainColor.Black) && hasTouchedPaintableZone) {
				paintSpriteColor = brushManager.GetSelectedBrushTerrainColor();
			}
			else if (hasIgnoredPaint) {
				paintSpriteColor = gameWorldManager.GetHasPaintedOnMagentaSpriteColor();
				brushManager.SetHasPaintedOnMagenta(true);
			}
			
			return removedColors;
		}
		
		/// <summary>
		/// Pixel offset between the top edges of two tiles in the neighbour's scale, truncated. It
		/// matches the true row offset when both tiles share height and pixel density. Example:
		/// tops at 10 and 12 with 100 pixels per unit give -200.
		/// </summary>
		int CalculateTerrainPixelDisplacementY(VD_Terrain currentTerrain, VD_Terrain nearTerrain) {
			
			return (int)((currentTerrain.quad.topBound - nearTerrain.quad.topBound) * nearTerrain.worldToTerrainPixelFactor.y);
			
			
		}
		
		/// <summary>
		/// The same offset along x, taken from the right edges.
		/// </summary>
		int CalculateTerrainPixelDisplacementX(VD_Terrain currentTerrain, VD_Terrain nearTerrain) {
				
			return (int)((currentTerrain.quad.rightBound - nearTerrain.quad.rightBound) * nearTerrain.worldToTerrainPixelFactor.x);
				
				
		}
		
		/// <summary>
		/// Maps a pixel that has left its reader's grid onto a connected tile, handling x first. A
		/// loaded neighbour lying further out on that side is accepted when the shifted row falls
		/// strictly between 0 and its height. The result then sits on that neighbour's adjacent
		/// edge column and returns at once. Without such a neighbour, x is clamped into this grid
		/// and y is handled the same way. Example: x -3, y 40 beside an equal left neighbour gives
		/// its last column, row 40.
		/// </summary>
		public TerrainPosition CalculateProperTerrainPositions(TerrainPosition terrainPosition) {
			int i;
			VD_Terrain currentTerrain;
			
			/* Choca en el eje X */
			int lastYPosition;
			if (terrainPosition.x < 0) {
				
				currentTerrain = physicsManager.GetLevelTerrain(terrainPosition.reader.GetTerrainId());
				
				
				i = 0;
				while (i < currentTerrain.terrainConnections.Count) {
					// Candidates are tested in terrainConnections order; a shifted row of exactly
					// 0 is rejected by the strict comparison.
					if (currentTerrain.terrainConnections[i].IsReaded() && currentTerrain.terrainConnections[i].quad.leftBound < currentTerrain.quad.leftBound) {
						
						lastYPosition = terrainPosition.y + CalculateTerrainPixelDisplacementY(currentTerrain, currentTerrain.terrainConnections[i]);
						
						if (lastYPosition > 0 && lastYPosition < currentTerrain.terrainConnections[i].terrainReader.currentHeight) {
	
							
							terrainPosition.y = lastYPosition;
							terrainPosition.x = currentTerrain.terrainConnections[i].terrainReader.currentWidth - 1;
							terrainPosition.reader = currentTerrain.terrainConnections[i].terrainReader;
												
							return terrainPosition;
						}
					}
					i++;
				}
				
				// De ser asi, lo hace chocar si no
				terrainPosition.x = 0;
			}
			else if (terrainPosition.x >= terrainPosition.reader.currentWidth) {
				currentTerrain = physicsManager.GetLevelTerrain(terrainPosition.reader.GetTerrainId());
				
				
				i = 0;
				while (i < currentTerrain.terrainConnections.Count) {
					if (currentTerrain.terrainConnections[i].IsReaded() && currentTerrain.terrainConnections[i].quad.rightBound > currentTerrain.quad.rightBound) {
						
						lastYPosition = terrainPosition.y + CalculateTerrainPixelDisplacementY(currentTerrain, currentTerrain.terrainConnections[i]);
						
						if (lastYPosition > 0 && lastYPosition < currentTerrain.terrainConnections[i].terrainReader.currentHeight) {
							
							terrainPosition.y = lastYPosition;
							terrainPosition.x = 0;
							terrainPosition.reader = currentTerrain.terrainConnections[i].terrainReader;
												
							return terrainPosition;
						}
					}
					i++;
				}
				
				// De ser asi, lo hace chocar si no
				terrainPosition.x = terrainPosition.reader.currentWidth - 1;
			}
			
			
			/* Choca en el eje Y */
			int lastXPosition;
			// Reached with x inside the grid or clamped into it; a position already moved to a
			// neighbour on the x side has returned with y unchecked.
			if (terrainPosition.y < 0) {
				
				currentTerrain = physicsManager.GetLevelTerrain(terrainPosition.reader.GetTerrainId());
				
				
				i = 0;
				while (i < currentTerrain.terrainConnections.Count) {
					if (currentTerrain.terrainConnections[i].IsReaded() && currentTerrain.terrainConnections[i].quad.bottomBound < currentTerrain.quad.bottomBound) {
						
						lastXPosition = terrainPosition.x + CalculateTerrainPixelDisplacementX(currentTerrain, currentTerrain.terrainConnections[i]);
						
						if (lastXPosition > 0 && lastXPosition < currentTerrain.terrainConnections[i].terrainReader.currentWidth) {
							
							terrainPosition.x = lastXPosition;
							terrainPosition.y = currentTerrain.terrainConnections[i].terrainReader.currentHeight - 1;
							terrainPosition.reader = currentTerrain.terrainConnections[i].terrainReader;
												
							return terrainPosition;
						}
					}
					i++;
				}
				
				// De ser asi, lo hace chocar si no
				terrainPosition.y = 0;
			}
			else if (terrainPosition.y >= terrainPosition.reader.currentHeight) {
				currentTerrain = physicsManager.GetLevelTerrain(terrainPosition.reader.GetTerrainId());
				
				
				i = 0;
				while (i < currentTerrain.terrainConnections.Count) {
					if (currentTerrain.terrainConnections[i].IsReaded() && currentTerrain.terrainConnections[i].quad.topBound > currentTerrain.quad.topBound) {
						
						lastXPosition = terrainPosition.x + CalculateTerrainPixelDisplacementX(currentTerrain, currentTerrain.terrainConnections[i]);
						
						
						if (lastXPosition > 0 && lastXPosition < currentTerrain.terrainConnections[i].terrainReader.currentWidth) {
							
							terrainPosition.x = lastXPosition;
							terrainPosition.y = 0;
							terrainPosition.reader = currentTerrain.terrainConnections[i].terrainReader;
												
							return terrainPosition;
						}
					}
					i++;
				}
				
				// De ser asi, lo hace chocar si no
				terrainPosition.y = terrainPosition.reader.currentHeight - 1;
			}
			
			return terrainPosition;
			
		}
		
		public bool HasPaintingInsideRadium(Vector3 center, float radium) {
			return terrainPainter.HasPaintingInsideRadium(center, radium);
		}
		
		/// <summary>
		/// Keeps paint inside removeQuad and removes it everywhere else on this tile. Graphics
		/// modes ask the painter to remove paints outside the quad, and physics modes clear four
		/// strips around the quad's pixel rectangle. Physics and GraphicsAndPhysics then repaint
		/// the whole tile. The result is true when graphics were removed or the repaint reported
		/// borders.
		/// </summary>
		public bool RemovePaintingsOutside(RemovePaintingsMode removePaintingsMode, VD_Quad removeQuad, bool usePainting, bool brushSizeMargin, float radiumToUseInsteadQuad, VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad) {
				if (!hasBeenPainted)
						return false;
				
				int removedColors = 0;
				int paintsRemoved = 0;
				Vector2 pixel = Vector2.zero;
				Vector2 topRight, bottomLeft;
				
				int x0, x1, y0, y1;
				
				// Widens removeQuad by the brush width and height before either removal uses it.
				if (brushSizeMargin) {
					removeQuad.SetQuadParameters(removeQuad.center, removeQuad.width + brushManager.brushWidth, removeQuad.height + brushManager.brushHeight); 
				}
											
				if (removePaintingsMode == RemovePaintingsMode.Graphics || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysicsNotRepaint || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics) {
					
					paintsRemoved = terrainPainter.RemovePaintsOutside(false, ref totalRemovePaintQuad, removeQuad, radiumToUseInsteadQuad, logicToRemovePaints, createParticleWhenRemovingQuad);
					
					terrainModifiedSinceLastDebugUpdate = true;
				}
				
				if (removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics || removePaintingsMode == RemovePaintingsMode.Physics || removePaintingsMode == RemovePaintingsMode.Default) {
					// Corners are converted to pixels as in IsInsideTerrain and clamped, so a quad
					// reaching past the tile still yields a rectangle inside the grid.
					quad.IsPointInsideQuad(new Vector2(removeQuad.bottomLeft.x, removeQuad.bottomLeft.y), ref pixel);
	
					bottomLeft.x = (int)(pixel.x * quad.width * worldToTerrainPixelFactor.x);
					bottomLeft.y = (int)(pixel.y * quad.height * worldToTerrainPixelFactor.y);
						
					quad.IsPointInsideQuad(new Vector2(removeQuad.topRight.x, removeQuad.topRight.y), ref pixel);
					
					topRight.x = (int)(pixel.x * quad.width * worldToTerrainPixelFactor.x);
					topRight.y = (int)(pixel.y * quad.height * worldToTerrainPixelFactor.y);
					
					x0 = CorrectX((int)bottomLeft.x);
					x1 = CorrectX((int)topRight.x);
					y0 = CorrectY((int)bottomLeft.y);
					y1 = CorrectY((int)topRight.y);
					
					removedColors = 0;
					// Columns 0 to x0, columns x1 to the last, rows 0 to y0 and rows y1 to the
					// last, each across the whole grid; the strips overlap at the corners.
					removedColors += terrainReader.RemovePhysicsColors(0, x0, 0, terrainReader.currentHeight - 1);
					removedColors += terrainReader.RemovePhysicsColors(x1, terrainReader.currentWidth - 1, 0, terrainReader.currentHeight - 1);
					removedColors += terrainReader.RemovePhysicsColors(0, terrainReader.currentWidth - 1, 0, y0);
					removedColors += terrainReader.RemovePhysicsColors(0, terrainReader.currentWidth - 1, y1, terrainReader.currentHeight - 1);
					
					if (removedColors > 0) {
						physicsManager.ActivateRefreshYellow();
						
							
					}
				}
				
				// In physics modes, removed graphics also mark the tile modified and trigger the
				// refresh.
				if (paintsRemoved > 0) {
					if (removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics || removePaintingsMode == RemovePaintingsMode.Physics || removePaintingsMode == RemovePaintingsMode.Default) {
						terrainModifiedSinceLastDebugUpdate = true;
						physicsManager.ActivateRefreshYellow();
					}
				}
				
				// Default clears physics without repainting; the border count from RepaintAll is
				// added to the result.
				if (removePaintingsMode == RemovePaintingsMode.Physics || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics)
					paintsRemoved += RepaintAll(usePainting, false);
				
				
				return paintsRemoved > 0;
		}
		
		
		/// <summary>
		/// Removes paint inside removeQuad, optionally of one colour only. It returns false at once
		/// when that colour has no paintings, the tile was never painted, or the quad misses the
		/// tile. Physics pixels are cleared before graphics, and Physics or GraphicsAndPhysics then
		/// repaint only within removeQuad. The result is true when graphics were removed or the
		/// repaint reported borders.
		/// </summary>
		public bool RemovePaintings(RemovePaintingsMode removePaintingsMode, VD_Quad removeQuad, bool usePainting, bool brushSizeMargin, float radiumToUseInsteadQuad, VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad, bool removeOnlyOneColor, TerrainColor colorToRemove) {
			
			if (removeOnlyOneColor && !terrainPainter.HasPaintingsOfColor(colorToRemove))
				return false;
			
			if (!hasBeenPainted || !quad.Overlaps(removeQuad, 0, 0))
					return false;
			
			int removedColors = 0;
			int paintsRemoved = 0;
			Vector2 pixel = Vector2.zero;
			Vector2 topRight, bottomLeft;
			
			int x0, x1, y0, y1;
			
			if (brushSizeMargin) {
				removeQuad.SetQuadParameters(removeQuad.center, removeQuad.width + brushManager.brushWidth, removeQuad.height + brushManager.brushHeight); 
			}
			
			if (removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics || removePaintingsMode == RemovePaintingsMode.Physics || removePaintingsMode == RemovePaintingsMode.Default) {
				quad.IsPointInsideQuad(new Vector2(removeQuad.bottomLeft.x, removeQuad.bottomLeft.y), ref pixel);

				bottomLeft.x = (int)(pixel.x * quad.width * worldToTerrainPixelFactor.x);
				bottomLeft.y = (int)(pixel.y * quad.height * worldToTerrainPixelFactor.y);
					
				quad.IsPointInsideQuad(new Vector2(removeQuad.topRight.x, removeQuad.topRight.y), ref pixel);
				
				topRight.x = (int)(pixel.x * quad.width * worldToTerrainPixelFactor.x);
				topRight.y = (int)(pixel.y * quad.height * worldToTerrainPixelFactor.y);
				
				x0 = CorrectX((int)bottomLeft.x);
				x1 = CorrectX((int)topRight.x);
				y0 = CorrectY((int)bottomLeft.y);
				y1 = CorrectY((int)topRight.y);
				
				removedColors = terrainReader.RemovePhysicsColors(x0, x1, y0, y1, removeOnlyOneColor, colorToRemove);
				
				if (removedColors > 0) {
					physicsManager.ActivateRefreshYellow();
	
				}
			}
			
			if (removePaintingsMode == RemovePaintingsMode.Graphics || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysicsNotRepaint || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics) {
				
				// Only GraphicsAndPhysicsNotRepaint passes false as the painter's second flag;
				// removed paint returns to the brush manager when usePainting is set.
				paintsRemoved = terrainPainter.RemovePaints(false, removePaintingsMode != RemovePaintingsMode.GraphicsAndPhysicsNotRepaint, ref totalRemovePaintQuad, removeQuad, radiumToUseInsteadQuad, logicToRemovePaints, createParticleWhenRemovingQuad, removeOnlyOneColor, colorToRemove);
				terrainModifiedSinceLastDebugUpdate = true;
				if (usePainting)
					brushManager.ReloadPainting(paintsRemoved);
			}
			
			if (removePaintingsMode == RemovePaintingsMode.Physics || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics)
				paintsRemoved += RepaintAll(usePainting, true, removeQuad);
			
			return paintsRemoved > 0;
					
		}
		
		/**
		 * Cuenta cuantos pixeles de un determinado color se encuentran en el cuadrado pasado 
		 * por parametros, muestreando cada 'spacing' pixeles. Devuelve si se alcanza 
		 * el numero de pixeles requerido.
		 */
		public bool CountNumberOfPaintings(int requiredNumberOfPaintings, TerrainColor colorToCheck, Vector2 terrainPixel, ref VD_Quad checkPaintingQuad, int spacing) {
			int i,j;
			int counter;
			
			int checkPaintingQuadWidth = (int)(checkPaintingQuad.width * worldToTerrainPixelFactor.x);
			int checkPaintingQuadHeight = (int)(checkPaintingQuad.height * worldToTerrainPixelFactor.y);
			
			int x0 = CorrectX((int)(terrainPixel.x - (checkPaintingQuadWidth) / 2));
			int x1 = CorrectX((int)(terrainPixel.x + (checkPaintingQuadWidth) / 2));
			int y0 = CorrectY((int)(terrainPixel.y - (checkPaintingQuadHeight) / 2));
			int y1 = CorrectY((int)(terrainPixel.y + (checkPaintingQuadHeight) / 2));
		
			counter = 0;
			for (j = y0; j <= y1; j = j + spacing) {
				
				for (i = x0; i <= x1; i = i + spacing) {
					if (terrainReader.GetTerrainColor(i, j) == colorToCheck) {
						counter = counter + spacing * spacing;
						
						if (counter >= requiredNumberOfPaintings)
							return true;
					}
				}
			}
			return false;
			
		}
		
		/** Devuelve el bloque de la columna en la que se debe 
		 * encontrar la posición x y con una coordenada y de 
		 * la textura y.
		 */
		private int FindCurrentColumnsBlock(int x, int y) {
			int i;
			int j;
			bool checkBlock = false;
			
			if (x < 0)
				x = 0;
			if (x > GetWidthInPixels() - 1)
				x = GetWidthInPixels() - 1;
			if (y < 0)
				y = 0;
			if (y > GetHeightInPixels() - 1)
				y = GetHeightInPixels() - 1;
			
			// Runs in the column are scanned in order until one ends at or beyond y. If none does,
			// the last index is returned, and an empty column gives -1.
			i = 0;
			while (!checkBlock && i < terrainReader.terrainInfo.columns[x].l.Length) {
				j = terrainReader.terrainInfo.columns[x].l[i].end - y;
				checkBlock = (j >= 0);
				i += 1;
			}
			
			return i - 1;
		}
		
		public Vector3 GetMaxPosition() {
			return quad.topRight;
		}
		
		public Vector3 GetMinPosition() {
			return quad.bottomLeft;
		}
		
		/// <summary>
		/// Scans rows y0 to y1, both shifted by the object's height in pixels and clamped, testing
		/// a line around x with FitsTerrainLine. pixelH advances one row per fitting row until the
		/// first failure, after which the remaining rows are skipped; true means a row failed.
		/// Example: y0 100, height 20 pixels, rows 120 to 124 fit and 125 fails. The angle is then
		/// read at row 126, which GetTerrainAngleBottom turns into 125, and pixelH returns as 104.
		/// </summary>
		public bool CheckRoof(int x, int y0, int y1,float objectWidth, float objectHeight, out int roofTerrainAngle, out TerrainColor colorCollision, out float terrainH, out int pixelH, out Vector2 colorCollisionPixel) {
			Vector2 initCollisionPixel = Vector2.zero;
			colorCollisionPixel = initCollisionPixel;
			
			int i;
			int aux;
			
			int objectHeightInPixels = (int)(objectHeight * worldToTerrainPixelFactor.y);
			
			
			
			x = CorrectX(x);
	
			y0 = CorrectY(y0 + objectHeightInPixels);
			y1 = CorrectY(y1 + objectHeightInPixels);
			colorCollision = TerrainColor.White;
			
			// The test width is two pixels less than the object: a 10-pixel object gives aux 8,
			// with x0 and x1 at x - 4 and x + 4. A negative result becomes 1, while zero stays 0.
			aux = (int)(objectWidth * worldToTerrainPixelFactor.x) - 2;
			if (aux < 0) aux = 1;
				
			int x0, x1;
			x0 = x - aux/2;
			x1 = x + aux/2;
			
			int startX = CorrectX(x - aux/2);
			int finalX = startX;
	
			pixelH = y0;
			
			
			bool checkRoof = false;
			for(i = y0; i <= y1; i++) {
				
				if (!checkRoof && 0 <= i && i < terrainReader.currentHeight ) {
					checkRoof = !FitsTerrainLine(startX, i, aux, x0, x1, out colorCollision, out colorCollisionPixel);
					
	
					
					if (!checkRoof) {
						pixelH = pixelH + 1;
						
					}
				}
			}
			
			// The angle is read at the left end of the test line, one row past the last fitting
			// row.
			roofTerrainAngle = GetTerrainAngleBottom(finalX, pixelH + 1);
			pixelH = pixelH - objectHeightInPixels - 1;
			terrainH = CalculateTerrainH(pixelH);
			return checkRoof;
		}
		
		/// <summary>
		/// Samples nearAnglesUsedToDetectSliding columns around x; with 4 samples, Left reads x + 2
		/// down to x - 1. Left needs every top angle at or below -maxTerrainAngle, and Right every
		/// one at or above maxTerrainAngle. Any other direction, or a zero sample count, returns
		/// true.
		/// </summary>
		public bool NearAnglesAreSlope(Direction direction, int x, int y) {
			int i;
			int terrainAngle;
			
			if (direction == Direction.Left) {
				i = 0;
				while (i < physicsManager.nearAnglesUsedToDetectSliding) {
					terrainAngle = GetTerrainAngleTopSearchingForBlack(x + (physicsManager.nearAnglesUsedToDetectSliding / 2) - i, y);
					
					if (terrainAngle > -physicsManager.maxTerrainAngle) {
						return false;
					}
					
					i++;
				}
			}
			else if (direction == Direction.Right) {
				i = 0;
				while (i < physicsManager.nearAnglesUsedToDetectSliding) {
					terrainAngle = GetTerrainAngleTopSearchingForBlack(x - (physicsManager.nearAnglesUsedToDetectSliding / 2) + i, y);
					
					if (terrainAngle < physicsManager.maxTerrainAngle) {
						return false;
					}
					
					i++;
				}
			}
			return true;
		}
		
		/** Obtiene el angulo del borde inferior del terreno en la 
		 * posición de la textura (x,y).
		 */
		private int GetTerrainAngleBottom(int x, int y) {
			// Reads the column run containing row y - 1 after clamping; a run whose colour is 'w'
			// yields 0.
			x = CorrectX(x);
			y = CorrectY(y - 1);
			
			int block = FindCurrentColumnsBlock(x, y);
			TerrainBit tb = terrainReader.terrainInfo.columns[x].l[block];

			if (tb.color == 'w')
				return 0;
			return tb.angleBottom;
		}
		
		/** Obtiene el angulo del borde superior del terreno en la 
		 * posición de la textura (x,y).
		 */
		private int GetTerrainAngleTop(int x, int y) {
			x = CorrectX(x);
			y = CorrectY(y - 1);
			
			int block = FindCurrentColumnsBlock(x, y);
			TerrainBit tb = terrainReader.terrainInfo.columns[x].l[block];

			if (tb.color == 'w')
				return 0;
			return tb.angleTop;
		}
		
		/// <summary>
		/// Like GetTerrainAngleTop, except that when the run at the point is 'w' the top angle of
		/// the preceding run in the column is used. It returns 0 only when no run precedes it.
		/// </summary>
		private int GetTerrainAngleTopSearchingForBlack(int x, int y) {
			x = CorrectX(x);
			y = CorrectY(y - 1);
			
			int block = FindCurrentColumnsBlock(x, y);
			TerrainBit tb = terrainReader.terrainInfo.columns[x].l[block];

			if (tb.color == 'w') {
				if (block == 0)
					return 0;
				
				tb = terrainReader.terrainInfo.columns[x].l[block - 1];
				return tb.angleTop;
			}
			
			return tb.angleTop;
		}
		
		// Convert coordinates x on the terrain to real coordinates
		
		public float CalculateTerrainX(int pixelX) {
			// Inverse of the pixel mapping around the tile centre: with 1024 pixels, position x 5
			// and 0.01 units per pixel, pixel 612 maps to 6.
			return transform.position.x + ( pixelX - GetWidthInPixels()/2) * terrainPixelToWorldFactor.x;
		}
		
		// Convert coordinates y on the terrain to real coordinates
		
		public float CalculateTerrainH(int pixelH) {
			return transform.position.y + ( pixelH - GetHeightInPixels()/2) * terrainPixelToWorldFactor.y;
		}
		
		public TerrainColor GetColor(int x, int y) {
			return terrainReader.GetTerrainColor(x, y);
		}
		   
		public void ForceLoadEntireTerrain() {
				// Logs only while the game world manager is debugging; without a reader nothing is
				// loaded.
				if (gameWorldManager.debugging)
						print(" FORCE LOAD ENTIRE TERRAIN "+ id  + " terrainReader " + terrainReader);
				if (terrainReader != null) {
						terrainReader.ForceLoadEntireTerrain();
				}
		}
		
		
		public void SetTextureReader(TerrainTextureReader reader) {
			terrainReader = reader;
		}
		
		#region Debugging update
		/// <summary>
		/// Each frame runs the painter update first, then shifts the brown flag so
		/// HasPaintedBrownLastFrame reports the previous frame's PaintTouch, then handles debug
		/// input and display when debugging.
		/// </summary>
		void Update() {

			if (!isInitialized)
				return;
			
	
			
			terrainPainter.UpdatePaintings();
			
			hasPaintedBrownLastFrame = hasPaintedBrown;
			
			hasPaintedBrown = false;
			
			if(gameWorldManager.debugging) {
				ProcessDebugInput();
				UpdateDebugStuff();
			}			
		}
		
		private void UpdateDebugStuff() {
		
			if (isDebuggingPhysics 
				&& terrainReader != null 
				&& terrainReader.IsReaded()) // You can add here conditions to force an update 
			{			
				// Regeneration needs both the interval and a change; the timer advances only while
				// the physics view is on and the reader is loaded.
				if (elapsedTimeSinceLastDebugUpdate > updateDebugTime)
					if (terrainModifiedSinceLastDebugUpdate) {
					
						renderer.material.mainTexture = terrainReader.GeneratePhysicsDebugTexture();
						
						
						// Restart elapsedtime to debug 
						elapsedTimeSinceLastDebugUpdate = 0.0f;
						
						terrainModifiedSinceLastDebugUpdate = false;
					}
				
				elapsedTimeSinceLastDebugUpdate += Time.deltaTime;
			}
			
			if (!terrainPainter.IsVisible() && terrainModifiedSinceLastDebugUpdate)
				terrainPainter.SetVisible(false);
			
		}
	
		private void ProcessDebugInput() {
			
			// Toggling the physics view moves the tile by debugDisplacement along z, negative when
			// entering. It also flips the renderer and sets the timer to updateDebugTime.
			// UpdateDebugStuff runs later in the same frame and needs the timer to exceed that
			// value, so the texture is regenerated on the next frame if the tile changed.
			if (Input.GetKeyDown(KeyCode.I) || Input.GetKeyDown(KeyCode.Joystick1Button2)) {
				
				if (!isDebuggingPhysics) {
					transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - debugDisplacement);
				}
				else {
					transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + debugDisplacement);
				}
				
				isDebuggingPhysics = !isDebuggingPhysics;
				elapsedTimeSinceLastDebugUpdate = updateDebugTime;
				renderer.enabled = !renderer.enabled;	
			}
			else if (Input.GetKeyDown(KeyCode.O) || Input.GetKeyDown(KeyCode.Joystick1Button3)) {			
				if (isDebuggingPhysics)
					elapsedTimeSinceLastDebugUpdate = updateDebugTime;
			}
			
			// P toggles painter visibility whether or not the physics view is on.
			if (Input.GetKeyDown(KeyCode.P)) {
				terrainPainter.SetVisible(!terrainPainter.IsVisible());
			}
		}
		#endregion
	
	public void DeletePaintings() {
		DeletePaintings(false);
	}
	
	/// <summary>
	/// The reader restores its colours only if the tile was painted or force is set; the modified
	/// flag is raised in every case.
	/// </summary>
	public void DeletePaintings(bool force) {
		if (terrainReader != null) {
			if (hasBeenPainted || force) {
				terrainReader.RestoreTerrainColor();
					hasBeenPainted = false;
			}
		}
		terrainModifiedSinceLastDebugUpdate = true;
	}
	
	
	/// <summary>
	/// Paints when backgrounds were activated last frame or a HUD element is pressed. It also
	/// paints when the pixel changed, the reader is loaded and the cursor moved more than
	/// minPaintDisplacement on either axis from the last paintable touch. Otherwise nothing is
	/// drawn, paintSpriteColor is set to lastSpriteColor unless newLine is set, and the previous
	/// touch result is returned.
	/// </summary>
	public bool PaintTouch(int x, int y, bool newLine, bool hasTouchedPaintableZoneLastTimePaintedThisTerrain, ref TerrainColor paintSpriteColor, TerrainColor lastSpriteColor) {
			
			int removedColors = 0;
			bool hasTouchedPaintableZone = false;
			
			if (gameWorldManager.HasActivatedBackGorundsLastFrame() || hudTerrainPainter.isElementPressDown() || 
				(((lastX != x || lastY != y)
				&& IsReaded()
				&& (Mathf.Abs(lastPaintableX - x) > brushManager.minPaintDisplacement || Mathf.Abs(lastPaintableY - y) > brushManager.minPaintDisplacement)))
				) {
				
				firstRemovePaintThisFrame = true;
				
				// A jump longer than maxBrushDistancePerFrame in world units starts a new line. At
				// 0.01 units per pixel, moving from (100, 100) to (160, 180) covers 1.0 unit, so
				// with a limit of 0.5 only the new point is stamped.
				newLine |= Vector2.Distance(new Vector2(x * terrainPixelToWorldFactor.x, y * terrainPixelToWorldFactor.y), new Vector2(lastX * terrainPixelToWorldFactor.x, lastY * terrainPixelToWorldFactor.y)) > brushManager.maxBrushDistancePerFrame;
					
				if (newLine)
					removedColors = PaintLine(x, y, x, y, out hasTouchedPaintableZone, ref paintSpriteColor);
				else {
					removedColors = PaintLine(lastX, lastY, x, y, out hasTouchedPaintableZone, ref paintSpriteColor);
				}
				
				// After erasing, changed physics triggers a repaint limited to the area erased
				// during this touch. Otherwise only marked auto paints in that area are repainted,
				// through a local passed by reference.
				if (brushManager.GetSelectedBrush().paintColor == TerrainColor.Black) {
					if (removedColors > 0) {
						RepaintAll(true, true);
					}
					else {
						VD_Quad tmpPaintQuad = totalRemovePaintQuad;
						gameWorldManager.RepaintMarkedAutoPaints(this, ref tmpPaintQuad);
					}
				}
				
				hasPaintedBrown = brushManager.GetSelectedBrush().paintColor == TerrainColor.Brown && removedColors > 0;
				
			}
			else {
				if (!newLine)
					paintSpriteColor = lastSpriteColor;
				
				return hasTouchedPaintableZoneLastTimePaintedThisTerrain;
			}
			
			//Update last position
			if (hasTouchedPaintableZone) { 
					lastPaintableX = x;
					lastPaintableY = y;
			}
			
			bool samePosition = lastX == x && lastY == y;
			lastX = x;
			lastY= y;
			
			// A repeated position keeps reporting the earlier touch result.
			return hasTouchedPaintableZone || (hasTouchedPaintableZoneLastTimePaintedThisTerrain && samePosition);
	}
	
	
	

	

	public int RepaintAll(bool usePaintings, bool onlyRemovedPaintQuad) {
		return RepaintAll(usePaintings, onlyRemovedPaintQuad, totalRemovePaintQuad);
	}
	
	/// <summary>
	/// Repaints this tile over totalRemovePaintQuadToRepaint when onlyRemovedPaintQuad is set,
	/// otherwise over the whole tile. Marked auto paints are repainted first with an uninitialised
	/// quad. With a reader, the painter repaints, the tile's auto paints follow, and then borders
	/// and overlapped paints are reviewed from the tile's bottom-left world corner. It returns the
	/// RemoveBorders count, or 0 without a reader.
	/// </summary>
	public int RepaintAll(bool usePaintings, bool onlyRemovedPaintQuad, VD_Quad totalRemovePaintQuadToRepaint) {
		
			VD_Quad removedPaintQuad;
			
			int borders = 0;
			if (onlyRemovedPaintQuad) {
					removedPaintQuad = totalRemovePaintQuadToRepaint;
			}
			else {
					removedPaintQuad = quad;
			}
			
			VD_Quad zeroQuad = VD_Quad.NotInitialized;
			
			gameWorldManager.RepaintMarkedAutoPaints(this, ref zeroQuad);
			
				
			if (terrainReader != null) {
				VD_Quad onlyRepaintQuad;
					
				// For a whole-tile repaint, the painter and auto paints receive
				// VD_Quad.NotInitialized instead of the tile quad, while the border review below
				// still uses the tile quad.
				if (onlyRemovedPaintQuad)
					onlyRepaintQuad = removedPaintQuad;
				else
					onlyRepaintQuad = VD_Quad.NotInitialized;
				
				terrainPainter.RepaintPaintings(worldToTerrainPixelFactor, terrainPixelToWorldFactor, quad, ref terrainReader, ref onlyRepaintQuad);
				terrainModifiedSinceLastDebugUpdate = true;
				
				gameWorldManager.RepaintAutoPaintsOfTerrain(this, ref onlyRepaintQuad);
			
				VD_Quad quadImportantToReviewBorders;
			
				if (onlyRemovedPaintQuad)
					quadImportantToReviewBorders = removedPaintQuad;	
				else
					quadImportantToReviewBorders = quad;
				
				borders = terrainPainter.RemoveBorders(worldToTerrainPixelFactor, terrainPixelToWorldFactor, new Vector2(transform.position.x - transform.localScale.x * 0.5f, transform.position.y - transform.localScale.y * 0.5f), ref terrainReader, quadImportantToReviewBorders, false);
				terrainPainter.RemoveOverlappedPaints(usePaintings, worldToTerrainPixelFactor, terrainPixelToWorldFactor, new Vector2(transform.position.x - transform.localScale.x * 0.5f, transform.position.y - transform.localScale.y * 0.5f), ref terrainReader, quadImportantToReviewBorders, false);
				
			}
			return borders;
	}
	
		
	public void EndCurrentPaint() {
		terrainPainter.EndCurrentPaint(true);
	}
	
	/// <summary>
	/// Walks a Bresenham line from (x0, y0) to (x1, y1), one pixel per step with diagonal moves
	/// allowed. It stamps the selected brush every separationFactor steps, starting at the first
	/// point. The end point is stamped only if the counter reaches separationFactor there. Returns
	/// the summed recoloured-pixel counts.
	/// </summary>
	public int PaintLine(int x0, int y0, int x1, int y1, out bool hasTouchedPaintableZone, ref TerrainColor paintSpriteColor) {
			hasTouchedPaintableZone = false;
		
			// Spacing scales with brush width and the reader's share of maxTerrainTextureSize,
			// truncated: 0.25 × 40 × (1024 / 2048) gives 5, one stamp every fifth step. A result
			// of zero or less stamps every pixel.
			int separationFactor = (int)((brushManager.GetSelectedBrushSeparationFactor() * brushManager.brushWidth) * ((float)terrainReader.currentWidth / (float)physicsManager.maxTerrainTextureSize));
			bool hasTouchedPaintableZonePixel;
			
			int removedColors = 0;
			
					float dx;
			float dy;
			float stepX;
			float stepY;
			float fraction;
			int cont;
			
			dx = Mathf.Abs (x1 - x0);
			dy = Mathf.Abs (y1 - y0);
			
			if (x0 < x1) stepX = 1; else stepX = -1;
			if (y0 < y1) stepY = 1; else stepY = -1;
			
			// fraction holds the Bresenham error dx - dy; doubling it decides whether x, y or both
			// advance on each step.
			fraction = dx - dy;
			
			cont = separationFactor;
			while (true) {
						
				
				if (cont >= separationFactor) {
					
					hasTouchedPaintableZonePixel = false;
					removedColors += PaintBrush(x0, y0, brushManager.GetSelectedBrush(), true, true, out hasTouchedPaintableZonePixel, false, ref paintSpriteColor) ;
					hasTouchedPaintableZone = hasTouchedPaintableZone || hasTouchedPaintableZonePixel;
					cont = 0;
				}
				
				if (x0 == x1 && y0 == y1) {
					break;
				}
				
				float doubleFraction = 2 *fraction;
				
				if ( doubleFraction > -dy) {
						fraction = fraction - dy;
						x0 += (int)stepX;
				}
				
				if ( doubleFraction < dx) {
						fraction = fraction + dx;
						y0 += (int)stepY;
				}
				
				
				
				cont += 1;
			}
			
			return removedColors;
	}
}
