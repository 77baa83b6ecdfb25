/*
 * Keeps one scene-wide brush manager that tracks the selected brush, the paint meter, the custom
 * mouse cursor and its particles, and the pool of paint objects used by the terrain painter. Awake
 * publishes Instance, and Initialize must run after the other managers exist, because it caches
 * their instances, builds the brush alpha mask and wires up the VD_TerrainPainter. InitializeLevel
 * then loads per-world brush textures and particle prefabs from Resources and derives the border
 * sprite-sheet sizes, and Reset restores per-level state. Update does nothing until the inherited
 * canStartUpdating flag is set; after that it flushes removing quads and runs the particle timer,
 * while UpdateMouse is driven from outside. UsePainting and ReloadPainting keep remainingPainting
 * within 0 to maxPainting and mirror it to the HUD palette.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class VD_BrushManager : VD_Manager
{
	private const int maxShowParticles = 20;

	/// <summary>
	/// Assigned in Awake, so other scripts can reach it only after this object has awoken.
	/// </summary>
	public static VD_BrushManager Instance;

	//system texture for faster alpha calculation
	public Texture2D brushPhysicsTexture;

	//brushes
	public VD_Brush blueBrush, redBrush, greenBrush, brownBrush, yellowBrush, eraserBrush;
	/// <summary>
	/// Selected by Initialize and again by ResetAddedPaletteColors.
	/// </summary>
	public TerrainColor defaultBrushColor = TerrainColor.Blue;
	/// <summary>
	/// Reset also passes this to SetSelectedBrushColor when the current brush has not been
	/// obtained, so it must be a color that GetBrushFromColor maps. The default Black maps to
	/// eraserBrush.
	/// </summary>
	public TerrainColor auraColorWhenNoPalette = TerrainColor.Black;
	/// <summary>
	/// lastBrush is set only in Reset, so GetLastBrushMaterial returns the brush that was selected
	/// at the last level reset.
	/// </summary>
	private VD_Brush selectedBrush, lastBrush;

	//components
	protected VD_HudPalette hudPalette;
	protected VD_GameWorldManager gameWorldManager;
	protected VD_PhysicsManager physicsManager;
	protected VD_GraphicsSprite sprite;
	protected VD_PaintingsCamera paintingsCamera;

	//painting particles
	protected UnityEngine.Object paintParticle, stickedFloorParticle;
	
	//terrain painter
	public float removingDistance = 3.0f; //distance in which changes to terrain are applied from painters
	/// <summary>
	/// Initialize doubles this before handing it to the terrain painter, so an inspector value of
	/// 1.0 runs at 2.0.
	/// </summary>
	public float removingSpeed = 1.0f;//how much paint the terrain painters apply for a second
	public int paintBetweenTerrainsMargin = 10; //configured to solve bug when painting borders between terrains
	public UnityEngine.Object paintPrefab;

	/// <summary>
	/// Starts at brushZ through ResetBrushZ and moves by zIncr on each IncrBrushZ. For a border,
	/// GetCurrentBrushZ adds borderZDisplacement: -5.7 + -0.095 = -5.795.
	/// </summary>
	protected float currentBrushZ;

	public float lineWidth = 1.0f; //dist between painting positions in line
	public int maxPaintsPerObject = 20;
	/// <summary>
	/// Upper bound for remainingPainting, and the divisor behind the HUD fraction in
	/// GetRemainingPaintingPercentage.
	/// </summary>
	public float maxPainting;
	[NonSerialized]
	public float remainingPainting;

	public float brushZ = -5.7f;
	public float zIncr = -0.00001f;
	public float borderZDisplacement = -0.095f; //ajused with graphics to the z expected with camera perspective
	public float permanentPaintingZDisplacement = -0.1f; //permanent sprite paintings are a little further so when drawn it is good
	public float brushParticleEffectZ = -9.5f;
	public float removedBrushZ = -13f;
	public float removingPaintingsZ = -8.9f;
	
	public float borderScale = 5.0f;
	/// <summary>
	/// brushWidth and brushHeight, multiplied by alphaMaskResolutionFactor, give the alpha mask
	/// size: 32 * 2 = 64, so the mask is 64 by 64, or 4096 chars.
	/// </summary>
	public int brushWidth = 32;
	public int brushHeight = 32;
	public int eraserHeight = 96;
	public int eraserWidth = 96;
	public float brushAlphaMaskMinAlpha = 0.1f;
	public float brushSeparationFactor = 0.5f;
	public float maxBrushDistancePerFrame = 120.0f;

	public float bounceTime = 0.6f;
	public float bounceCycles = 2.0f;
	public float bounceLength = 10;
	public float minRebounceTime = 0.1f;
	public float removeBordersExtraQuadSizeFactor = 2f;
	
	/// <summary>
	/// InitializeLevel divides the border texture size by these. With a 512-pixel-wide texture and
	/// 8, brushTextureRelativeWidth is 8/512 = 0.015625 and numSpritesU is 64.
	/// </summary>
	public int brushTextureWidth = 8;//horizontal num sprites
	public int brushTextureHeight = 8;//vert num sprites
	public float borderAnimationFrameRate = 15f;
	
	public bool paintBordersGraphicsActivated = true;
	[NonSerialized]
	public float brushTextureRelativeWidth;//percentage of the texture used for each sprite
	[NonSerialized]
	public float brushTextureRelativeHeight;//percentage of the texture used for each sprite
	[NonSerialized]
	public float numSpritesU, numSpritesV;
	public float borderVarianceX = 1f, borderVarianceY = 1f;
	
	protected Vector2 currentCoord;
		
	public bool interestingBorder = true;
	public float minPaintDisplacement = 2.0f;
	public float minRecentPaintedIncr = 0.05f;
	public float recentAddedExtraSizeFactorX = 1.0f;
	public float recentAddedExtraSizeFactorY = 1.0f;

	public float timeBetweenPaintParticles = 0.2f;

	public float erasingParticleRelativeSize = 1.3f;

	public float brushParticleSize = 50; //experimental
	public float brushParticlesSizeRandomization = 5; //experimental
	public float particlesMovingSpeed = 100;

	public int alphaMaskResolutionFactor = 2;//multiply with width and height brush to get alpha mask resolution
	
	[NonSerialized]
	public VD_PaintGeometry paintGeometry;
	/// <summary>
	/// Caps how many AddRemovingQuad calls actually paint in one frame. Update resets the count.
	/// </summary>
	public int maxNumberOfRemovingPaintingsAddedPerFrame = 6;

	public float flashingAmount = 0.5f;
	public float flashSpeed = 1f;

	/// <summary>
	/// Number of VD_Paint objects that each InitializeLevel creates into the pool.
	/// </summary>
	public int preCreatedPaintsForTerrainPainters = 10;
	public float flashAutoPaintOnVoidDistance = 620;
	public int maxNumRepaintsAutopaintPerFrame = 6;
	public int standardTerrainWidth;
	public int maxParticlesCreatedWhenRemovingQuad = 6;

	bool hasPaintedOnMagenta = false;

	/// <summary>
	/// Row-major grid of 'b' (alpha above threshold) and 'w' cells, built from brushPhysicsTexture;
	/// row 0 comes from the bottom row of the texture, because GetPixels starts at the bottom-left.
	/// </summary>
	[NonSerialized]
	protected char[] alphaMask;


	/// <summary>
	/// Copied from the physics manager at the start of every Update.
	/// </summary>
	bool hasTouchedPaintableLastFrame;
	/// <summary>
	/// Zeroed each Update. Both UsePainting and ReloadPainting add their amount to it.
	/// </summary>
	float amountPaintedThisFrame;

	public float recentAddedDecreaseSpeed;
	
	protected VD_TerrainPainter terrainPainter;

	/// <summary>
	/// Set by AddRemovingQuad and cleared only by Reset, so once any quad has been added, Update
	/// calls ApplyChanges every frame until the level resets.
	/// </summary>
	bool addedRemovingQuads;
	int currentNumberOfRemovingPaintingsAddedThisFrame;

	[NonSerialized]
	public float currentTimeBetweenPaintParticles;

	/// <summary>
	/// Holds every VD_Paint made by CreatePaint, including those made on demand after the initial
	/// batch.
	/// </summary>
	List<VD_Paint> preCreatedPaintsForTerrainPaintersPool;
	
	Transform colorBarTransform;

	VD_LevelBrushes levelBrushes;
	VD_MenuManager menuManager;
	VD_InputManager inputManager;

	/// <summary>
	/// Particles spawned at the cursor position by SpawnOneParticle. They are pruned when
	/// deactivated and finished in bulk by FinishAllParticles.
	/// </summary>
	List<VD_LogicParticle> mouseParticles;

	/// <summary>
	/// World-space offsets added to the mouse position: the game offset applies to mouse particles,
	/// and the others to the cursor in menus, pause or the two named minigames.
	/// </summary>
	public Vector3 mouseDisplacementGameCursor = Vector3.zero;
	public Vector3 mouseDisplacementMenuCursor = Vector3.zero;
	public Vector3 mouseDisplacementShyphonithCursor = Vector3.zero;
	public Vector3 mouseDisplacementVaccumoreCursor = Vector3.zero;


	public Shader brushMaterialShader;

	GameObject cursor;

	bool mForceWhite;
	bool mMouseVisible;
	bool mMouseChanged;
	Mesh cursorUnhold;
	Mesh cursorHold;
	/// <summary>
	/// When set together with mMouseChanged, UpdateMouse swaps the cursor between cursorHold and
	/// cursorUnhold on left-button press and release.
	/// </summary>
	bool mChangeMesh; // if it should change the cursor mesh

	VD_MiniGameController miniGameController;
	VD_InputManager mInputManager;

	void Awake()
	{
		Instance = this;
	}
	
	public void EndLevel()
	{
		FinishAllParticles();
	}
	
	/// <summary>
	/// The border texture size is taken from greenBrush's material, so that brush must have its
	/// level texture set before InitializeLevel computes the sprite sizes.
	/// </summary>
	public float GetBorderTextureWidth()
	{
		return greenBrush.GetMaterial().mainTexture.width;
	}

	public float GetBorderTextureHeight()
	{
		return greenBrush.GetMaterial().mainTexture.height;
	}

	public Transform GetPaletteTransform()
	{
		return hudPalette.transform;
	}
	
	public float GetBrushTextureRelativeWidth()
	{
		return brushTextureRelativeWidth;
	}

	public float GetBrushTextureRelativeHeight()
	{
		return brushTextureRelativeHeight;
	}
	
	public float GetRemainingPaintingPercentage() { return remainingPainting / maxPainting; }
	
	/// <summary>
	/// Border quads are drawn at an extra borderZDisplacement from the current brush depth.
	/// </summary>
	public float GetCurrentBrushZ(bool isBorder) 
	{
		if(isBorder)
		{
			return currentBrushZ + borderZDisplacement;
		}
		else
		{
			return currentBrushZ;
		}
	}

	/// <summary>
	/// Set by ShowPaintingParticleEffect and cleared by HideParticlesEffect and Reset. IsPainting
	/// and IsParticleEffectVisible both return it.
	/// </summary>
	bool particlesActive;
	TerrainColor nextParticlesColor;
	Vector3 nextParticlesPosition;

	/// <summary>
	/// Stops both palette effects on the palette object and on its first child, which must exist.
	/// </summary>
	public void HideParticlesEffect()
	{
		gameWorldManager.StopFx("Born_Paint", hudPalette.gameObject);
		gameWorldManager.StopFx("Born_Paint", hudPalette.transform.GetChild (0).gameObject);
		gameWorldManager.StopFx("Borrar", hudPalette.gameObject);
		gameWorldManager.StopFx("Borrar", hudPalette.transform.GetChild (0).gameObject);
		
		particlesActive = false;
	}
	
	public bool IsParticleEffectVisible()
	{
		return particlesActive;
	}

	public bool IsPainting()
	{
		return particlesActive;
	}

	public void ResetAddedPaletteColors()
	{
		hudPalette.ResetAddedPaletteColors();
		SetSelectedBrushColor(defaultBrushColor);		
	}
	
	/// <summary>
	/// Stores the color and position for CreateParticles, then plays "Born_Paint" for any color
	/// other than Black or the enum's zero value, and "Borrar" for those two, stopping the other
	/// effect in each case.
	/// </summary>
	public void ShowPaintingParticleEffect(Vector3 particlesPosition, TerrainColor particlesColor, bool resetLastParticlePosition = true)
	{
		particlesActive = true;
		nextParticlesColor = particlesColor;
		nextParticlesPosition = particlesPosition;
		
		if(nextParticlesColor != TerrainColor.Black && nextParticlesColor != default(TerrainColor))
		{
			gameWorldManager.PlayFx("Born_Paint", hudPalette.gameObject, true);
			gameWorldManager.PlayFx("Born_Paint", hudPalette.transform.GetChild (0).gameObject, true);
			
			gameWorldManager.StopFx("Borrar", hudPalette.gameObject);
			gameWorldManager.StopFx("Borrar", hudPalette.transform.GetChild (0).gameObject);
		}
		else
		{
			gameWorldManager.PlayFx("Borrar", hudPalette.gameObject, true);
			gameWorldManager.PlayFx("Borrar", hudPalette.transform.GetChild (0).gameObject, true);
			
			gameWorldManager.StopFx("Born_Paint", hudPalette.gameObject);
			gameWorldManager.StopFx("Born_Paint", hudPalette.transform.GetChild (0).gameObject);
		}
	}
	
	/// <summary>
	/// Called from ShowMouse. It spawns only while particles are active and the timer has reached
	/// the interval, then restarts the timer at zero.
	/// </summary>
	void CreateParticles()
    {
		if(particlesActive && currentTimeBetweenPaintParticles >= timeBetweenPaintParticles)
		{
			currentTimeBetweenPaintParticles = 0f;
			SpawnOneParticle(nextParticlesPosition, GetParticleAnimation(nextParticlesColor), CalculateMovingDirection(nextParticlesPosition, nextParticlesColor), IsErasingParticle(nextParticlesColor));
		}
	}

	/// <summary>
	/// Black, NonTraspasableNonPaintable and White count as erasing colors. Their particles do not
	/// move and are drawn larger.
	/// </summary>
	bool IsErasingParticle(TerrainColor particlesColor)
	{
		return particlesColor == TerrainColor.Black || particlesColor == TerrainColor.NonTraspasableNonPaintable || particlesColor == TerrainColor.White;
	}


	/// <summary>
	/// For a normal color, each component is 2 * (0.5 - random), which lies between -1 and 1, and
	/// the vector is normalized to unit length. For erasing colors the direction is zero.
	/// </summary>
	Vector3 CalculateMovingDirection(Vector3 particlesPosition, TerrainColor particlesColor)
	{
		Vector3 movingDir;
		if(IsErasingParticle(particlesColor))
		{
			movingDir = Vector3.zero;
		}
		else
		{
			movingDir = new Vector3((.5f - UnityEngine.Random.value) * 2, (.5f - UnityEngine.Random.value) * 2, 0);
			movingDir.Normalize();
		}

		return movingDir;
	}

	/// <summary>
	/// Any color without a case prints an error and returns an empty animation name.
	/// </summary>
	public string GetParticleAnimation(TerrainColor particlesColor)
	{
		string particleAnimation = string.Empty;
		
		switch(particlesColor)
		{
			case TerrainColor.Red:
			{
				particleAnimation = "Red";
				break;
			}
			case TerrainColor.Blue:
			{
				particleAnimation = "Blue";
				break;
			}
			case TerrainColor.Brown:
			{
				particleAnimation = "Brown";
				break;
			}
			case TerrainColor.Green:
			{
				particleAnimation = "Green";
				break;
			}
			case TerrainColor.Yellow:
			{
				particleAnimation = "Yellow";
				break;
			}
			case TerrainColor.Black:
			{
				particleAnimation = "Black";
				break;
			}
			case TerrainColor.White:
			{
				particleAnimation = "EraseWhite";
				break;
			}
			case TerrainColor.NonTraspasableNonPaintable:
			{
				particleAnimation = "NonTraspasableNonPaintable";
				break;
			}
			default:
			{
				print("Error: selected brush not found");
				break;
			}
		}

		return particleAnimation;
	}

	/// <summary>
	/// Spawns two particles. The first is at the effect position, jittered by up to half of
	/// brushParticleSize on each axis (±25 for 50). Its size runs from 45 to 50 with randomization
	/// 5, or is scaled by 1.3 to 58.5–65 for erasing. The second is at the mouse, sized 35 to 40,
	/// and is tracked in mouseParticles.
	/// </summary>
	public void SpawnOneParticle(Vector3 particlesPosition, string particleAnimation, Vector3 movingDirection, bool isErasingParticle)
	{
		Vector3 pos = particlesPosition;

		if(!isErasingParticle)
		{
			pos = new Vector3(particlesPosition.x + (.5f - UnityEngine.Random.value) * brushParticleSize,
			                  particlesPosition.y + (.5f - UnityEngine.Random.value) * brushParticleSize, 
			                  brushParticleEffectZ);
		}
		else
		{
			pos = new Vector3(pos.x,
			                  pos.y, 
			                  brushParticleEffectZ);
		}

		float size = brushParticleSize - UnityEngine.Random.value * brushParticlesSizeRandomization;
		if(isErasingParticle)
		{
			size *= erasingParticleRelativeSize;
		}

		Quaternion rot = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.value * 360.0f));


		// A forced-white state overrides the requested animation for both particles.
		if( mForceWhite )
		{
			particleAnimation = GetParticleAnimation(TerrainColor.White);
		}

		VD_LogicParticle p = gameWorldManager.InitParticle(ParticleType.Paint,
		                                                   TextAnchor.MiddleCenter, pos, rot, size,
		                                                   particleAnimation);
		p.SetMoving(movingDirection, particlesMovingSpeed);

		// Mouse particle
		rot = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.value * 360.0f));
		size = brushParticleSize * 0.8f - UnityEngine.Random.value * brushParticlesSizeRandomization;
		p = gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter,
		                                  inputManager.GetWorldMousePosition()+mouseDisplacementGameCursor,
		                                  rot, size, particleAnimation);
		mouseParticles.Add(p);
		RefreshMouseParticlesList();
	}

	public void ForceWhiteParticle(bool forceWhite)
	{
		mForceWhite = forceWhite;
	}

	/// <summary>
	/// ShowMouse calls this while the palette is on the HUD. It finishes every tracked mouse
	/// particle before CreateParticles may spawn a new one in the same call.
	/// </summary>
	void SpawnMouseParticle()
	{
		// Remove if drawing
		FinishAllParticles();
	}

	void RefreshMouseParticlesList()
	{
		// Walks backwards so that removing an entry does not shift the indices still to be
		// visited.
		for(int i=mouseParticles.Count-1; i>=0; i--)
		{
			if(mouseParticles[i].GetCurrentState()==LogicState.Disactivated)
			{
				mouseParticles.Remove(mouseParticles[i]);
			}
		}
	}

	/// <summary>
	/// Runs while the mouse is visible or the game is paused. On every path the cursor renderer is
	/// left disabled, so only the offset and the particles differ. The cursor is then placed at the
	/// world mouse position plus the chosen offset.
	/// </summary>
	void ShowMouse()
	{
		if(mMouseVisible || menuManager.IsPauseGameState(menuManager.GetGameState()))
		{
			Vector3 mouseDisplacement = Vector3.zero;
			if(menuManager.IsMenuMode(menuManager.GetGameState()) ||
			   menuManager.IsPauseGameState(menuManager.GetGameState()))
			{
				if(menuManager.IsLoadingScreenActive())
				{
					cursor.renderer.enabled = false;
					mouseDisplacement = mouseDisplacementMenuCursor;
				}
				else
				{
					cursor.renderer.enabled = false;
					mouseDisplacement = mouseDisplacementMenuCursor;
				}
			}
			else if(menuManager.GetGameState()==GameState.Minigame)
			{
				cursor.renderer.enabled = false;
				// Any other minigame name keeps a zero offset.
				if(miniGameController.GetMiniGameName().CompareTo("Vaccumore")==0)
				{
					mouseDisplacement = mouseDisplacementVaccumoreCursor;
				}
				else if(miniGameController.GetMiniGameName().CompareTo("Shyphonith")==0)
				{
					mouseDisplacement = mouseDisplacementShyphonithCursor;
				}
			}
			else if(hudPalette.isAddedToHudManager)
			{
				cursor.renderer.enabled = false;
				SpawnMouseParticle();
			}
			else
			{
				cursor.renderer.enabled = false;
			}
			cursor.transform.position = inputManager.GetWorldMousePosition()+mouseDisplacement;
			
			CreateParticles();
		}
		else
		{
			cursor.renderer.enabled = false;
		}
    }

	/// <summary>
	/// The renderer is enabled only when visible and not both (palette on HUD and playing).
	/// UpdateMouse runs only on a change from hidden to visible.
	/// </summary>
	public void ChangeMouseVisible( bool aVisible )
	{
		bool wasVisible = mMouseVisible;
		mMouseVisible = aVisible;
		cursor.renderer.enabled = aVisible && !(hudPalette.isAddedToHudManager && menuManager.IsPlayingGameState());

		if( !wasVisible )
		{
			UpdateMouse();
		}
	}

	public bool IsMouseVisisble()
	{
		return mMouseVisible;
	}

	/// <summary>
	/// Hides both the old and the new cursor and turns off mesh swapping. It also sets
	/// mMouseChanged, which UpdateMouse checks.
	/// </summary>
	public void ChangeMouseCursor( GameObject aNewCursor )
	{
		cursor.renderer.enabled = false;
		cursor = aNewCursor;
		cursor.renderer.enabled = false;
		mChangeMesh = false;
		mMouseChanged = true;
	}
	
	/// <summary>
	/// When aChangeMesh is set, the new cursor shows the unhold mesh at once, and UpdateMouse swaps
	/// meshes on later clicks.
	/// </summary>
	public void ChangeMouseCursor( GameObject aNewCursor, bool aChangeMesh, Mesh aUnholdMesh, Mesh aHoldMesh )
	{
		mChangeMesh = aChangeMesh;
		cursorUnhold = aUnholdMesh;
		cursorHold = aHoldMesh;
		cursor.renderer.enabled = false;
		cursor = aNewCursor;
		cursor.renderer.enabled = false;
		mMouseChanged = true;
		
		if( aChangeMesh ) 
		{
			cursor.GetComponent<MeshFilter>().mesh = cursorUnhold;
		}
	}

	/// <summary>
	/// Goes back to the "MousePointer" child and clears mMouseChanged, so mesh swapping stops.
	/// </summary>
	public void ResetMouseCursor()
	{
		cursor.renderer.enabled = false;
		cursor = transform.FindChild("MousePointer").gameObject;
		cursor.renderer.enabled = false;
		mMouseChanged = false;
	}

	/// <summary>
	/// Mouse particles are finished only when the flag was false before this call, whatever the new
	/// value is. The list itself is not cleared here.
	/// </summary>
	public void SetHasPaintedOnMagenta(bool has) 
	{
		if(!hasPaintedOnMagenta) 
		{
			for(int i = 0; i < mouseParticles.Count; i++) 
			{
				mouseParticles[i].FinishParticle();
			} 
		} 

		hasPaintedOnMagenta = has;
	}
	
	public bool HasPaintedOnMagenta() 
	{
		return hasPaintedOnMagenta;
	}

	/// <summary>
	/// u and v are expected in 0..1. With a 64 by 64 mask, u = v = 0.5 gives row (int)(0.5*63) = 31
	/// and column 31, so the index is 31*64 + 31 = 2015. The bounds check is on the flat index, and
	/// any index outside it returns 'w'.
	/// </summary>
	public char GetAlphaMaskValue(float u, float v)
	{
		int index = (int)(v * (brushHeight * alphaMaskResolutionFactor - 1)) * brushWidth * alphaMaskResolutionFactor + (int)(u * (brushWidth * alphaMaskResolutionFactor - 1));
		
		if(index >= 0 && index < alphaMask.Length)
		{
			return alphaMask[index];
		}

		return 'w';
	}

	/// <summary>
	/// Nearest-sample resampling: mask cell (h, w) reads the texel at (h/row * texHeight, w/col *
	/// texWidth). For a 128-pixel texture and a 64-cell mask, it reads every second texel.
	/// </summary>
	void CalculateAlphaMask()
	{
		int w, h;
		int row, col;
		Texture2D tex = brushPhysicsTexture;
		Color[] pixels = tex.GetPixels(0, 0, tex.width, tex.height);
		
		col = brushWidth * alphaMaskResolutionFactor;
		row = brushHeight * alphaMaskResolutionFactor;

		alphaMask = new char[col * row];
		
		for (h = 0; h < row; h++) 
		{
			for (w = 0; w < col ; w++) 
			{
				Color c = pixels[(int)(((float)h / (float)row) * tex.height) * tex.width + (int)(((float)w / (float)col) * (float)tex.width)];
				if(c.a > brushAlphaMaskMinAlpha)
				{
					alphaMask[h * col + w] = 'b';
				}
				else
				{
					alphaMask[h * col + w] = 'w';
				}
			}
		}
	}
	
	public void ResetBrushZ() { currentBrushZ = brushZ; }
	
	public void IncrBrushZ() { currentBrushZ += zIncr; }

	//Multiple initialization method because in some case other scripts need the Instance to be set
	//while this one needs their instances to be set already
	public override void Initialize()
	{
		base.Initialize();

		hudPalette = VD_HudPalette.Instance;
		colorBarTransform = VD_HudColorBarCounter.Instance.transform;
		physicsManager = VD_PhysicsManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		menuManager = VD_MenuManager.Instance;
		paintingsCamera = VD_PaintingsCamera.Instance;
		inputManager = VD_InputManager.Instance;

		preCreatedPaintsForTerrainPaintersPool = new List<VD_Paint>();
		mouseParticles = new List<VD_LogicParticle>();

		CalculateAlphaMask();

		Screen.showCursor = false;
		cursor = transform.FindChild("MousePointer").gameObject;

		// Initializes every VD_Brush found in the scene, not only the six assigned fields.
		object[] brushes = FindObjectsOfType(typeof(VD_Brush));
		foreach (object brush in brushes)
		{
			VD_Brush brushObj = (VD_Brush)brush;
			brushObj.Initialize();
		}

		SetSelectedBrushColor(defaultBrushColor);

		removingSpeed *= 2f;
		recentAddedDecreaseSpeed *= 2f;
		terrainPainter = GetComponent<VD_TerrainPainter>();
		// The painter's layer is resolved by name, so a missing "Paintings" layer gives
		// NameToLayer's -1.
		terrainPainter.paintLayer = LayerMask.NameToLayer("Paintings");
		terrainPainter.InitializeTerrainPainter(this, null, physicsManager,
		                                        removingSpeed, removingDistance, false, 0f);
		
		sprite = GetComponent<VD_GraphicsSprite>();

		mInputManager = VD_InputManager.Instance;
	}
	
	/// <summary>
	/// The instance's mesh is cleared and pre-initialized, and the paint is then added to the pool,
	/// so every paint made here can be reused.
	/// </summary>
	VD_Paint CreatePaint()
	{
		GameObject paintObject = (GameObject)Instantiate(paintPrefab);
		paintObject.GetComponent<MeshFilter>().mesh.Clear();
		VD_Paint paint = paintObject.GetComponent<VD_Paint>();

		paint.PreInitialize();
		preCreatedPaintsForTerrainPaintersPool.Add(paint);
		
		return paint;
	}

	void PreCreatePaintsForTerrainPainters()
	{
		preCreatedPaintsForTerrainPaintersPool.Clear();

		for(int i = 0; i < preCreatedPaintsForTerrainPainters; i++)
		{
			CreatePaint();
		}
	}

	/// <summary>
	/// Returns the first pooled paint whose AvailableForUse is true, without marking it. If none is
	/// available, the pool grows by one.
	/// </summary>
	public VD_Paint GetPaintFromPoolOrCreateNewOne()
	{
		for(int i = 0; i < preCreatedPaintsForTerrainPaintersPool.Count; i++)
		{
			if(preCreatedPaintsForTerrainPaintersPool[i].AvailableForUse())
			{
				return preCreatedPaintsForTerrainPaintersPool[i];
			}
		}
				
		return CreatePaint();
	}

	/// <summary>
	/// The flag is set even when this frame's cap is reached. Quads beyond the cap are dropped, not
	/// queued: with a cap of 6, the seventh call in a frame paints nothing.
	/// </summary>
	public void AddRemovingQuad(Vector3 position, TerrainColor color)
	{
		addedRemovingQuads = true;

		if(currentNumberOfRemovingPaintingsAddedThisFrame < maxNumberOfRemovingPaintingsAddedPerFrame)
		{
			terrainPainter.PaintRemovingQuad(color, false, position, colorBarTransform);
			currentNumberOfRemovingPaintingsAddedThisFrame++;
		}
	}

	public void SetBornWhenNoPalette()
	{
		gameWorldManager.GetBorn().GetAura().SetColor(auraColorWhenNoPalette);
	}

	/// <summary>
	/// The aura follows the selected brush only while the palette is on the HUD.
	/// </summary>
	public void UpdateBornAura()
	{
		if(hudPalette.isAddedToHudManager)
		{
			gameWorldManager.GetBorn().GetAura().SetColor(selectedBrush.paintColor);
		}
		else
		{
			gameWorldManager.GetBorn().GetAura().SetColor(auraColorWhenNoPalette);
		}
	}

	//Update method
	void Update()
	{
		Screen.showCursor = false;
		if(!canStartUpdating)
		{
			return;
		}

		if(addedRemovingQuads)
		{
			terrainPainter.ApplyChanges();
		}

		currentNumberOfRemovingPaintingsAddedThisFrame = 0;
		terrainPainter.UpdatePaintings();
		
		amountPaintedThisFrame = 0f; //will be updated when paint is applied
		hasTouchedPaintableLastFrame = physicsManager.HasTouchedPaintableLastFrame();
		
		currentTimeBetweenPaintParticles += Time.deltaTime;
		// With an interval of 0.2, a 0.5-second frame still leaves only 0.2, so at most one
		// particle is released.
		if(currentTimeBetweenPaintParticles > timeBetweenPaintParticles) //to avoid exploting everything with time per frame
		{
			currentTimeBetweenPaintParticles = timeBetweenPaintParticles;
		}
	}

	/// <summary>
	/// Driven from outside. The hold and unhold meshes are swapped only after a ChangeMouseCursor
	/// call that requested mesh changes.
	/// </summary>
	public void UpdateMouse()
	{
		ShowMouse();
		if( mChangeMesh && mMouseChanged) 
		{ 
			if( Input.GetMouseButtonDown(0) )
			{
				cursor.GetComponent<MeshFilter>().mesh = cursorHold;
			}
			
			if( Input.GetMouseButtonUp(0) )
			{
				cursor.GetComponent<MeshFilter>().mesh = cursorUnhold;
			}
		}
	}
	
	/// <summary>
	/// Reads the first two characters, so s must be at least two long, or Substring throws. A
	/// leading 'c' or 'C' yields "COMMON", "03_Level" yields "03", and "x3" yields empty.
	/// </summary>
	public static string ParseFirstNumber(string s)
	{
		int i;
		string num = s.Substring(0, 2);

		if(s[0] == 'c' || s[0] == 'C')
		{
			return "COMMON";
		}
		
		if(Int32.TryParse(num, out i))
		{
			return num;
		}
		
		return string.Empty; //there was no number
	}
	
	/// <summary>
	/// Splits on the literal pattern and parses what follows its first occurrence:
	/// "Level_World02_05" with "World" gives "02_05", then "02".
	/// </summary>
	public string ParseStringAndGetNumber(string pattern, string s)
	{
		string[] possbileNumbers;
		string result = string.Empty;
		
	    possbileNumbers = Regex.Split(s, Regex.Escape(pattern));

		if(possbileNumbers.Length > 1)
		{
			result = ParseFirstNumber(possbileNumbers[1]);
			if(result.CompareTo(string.Empty) != 0)
			{
				return result;
			}
		}

		return string.Empty;
	}
	
	/// <summary>
	/// "02" becomes 2. A missing pattern, a "COMMON" result or a non-numeric result all give -1.
	/// </summary>
	public int GetWorld(string levelName)
	{
		string world = ParseStringAndGetNumber("World", levelName);
		
		int worldNumber;
		if(world.CompareTo(string.Empty) != 0 && Int32.TryParse(world, out worldNumber))
		{
			return worldNumber;
		}
		
		return -1;
	}

	public void ReleaseBrushTextures()
	{
		blueBrush.ReleaseBrushMaterial();
		redBrush.ReleaseBrushMaterial();
		yellowBrush.ReleaseBrushMaterial();
		greenBrush.ReleaseBrushMaterial();
		brownBrush.ReleaseBrushMaterial();
		eraserBrush.ReleaseBrushMaterial();
	}
	
	/// <summary>
	/// 204 / 100 = 2 loads "BrushesWorld02", and a missing world falls back to world 01. The
	/// instance exists only so its VD_LevelBrushes can be read, and it is destroyed once all six
	/// brushes have taken their textures.
	/// </summary>
	void SetLevelBrushTextures(int levelNumber)
	{
		int world = levelNumber / 100; //Skipping the first zero
		UnityEngine.Object brushes = Resources.Load("BrushesWorld0" + world);
		
		if(brushes == null)
		{
			brushes = Resources.Load("BrushesWorld01");
		}

		UnityEngine.Object newBrushes = Instantiate(brushes, Vector3.zero, Quaternion.identity);
		GameObject newBrushesGO = (GameObject)newBrushes;
		VD_LevelBrushes levelBrushes = newBrushesGO.GetComponent<VD_LevelBrushes>();
		
		blueBrush.SetLevelBrushTexture(levelBrushes);
		redBrush.SetLevelBrushTexture(levelBrushes);
		yellowBrush.SetLevelBrushTexture(levelBrushes);
		greenBrush.SetLevelBrushTexture(levelBrushes);
		brownBrush.SetLevelBrushTexture(levelBrushes);
		eraserBrush.SetLevelBrushTexture(levelBrushes);
		
		paintParticle = Resources.Load("PaintParticleWorld0" + world);
		if(paintParticle == null)
		{
			paintParticle = Resources.Load("PaintParticleWorld01");
		}
		
		stickedFloorParticle = Resources.Load("StickedFloorParticleWorld0" + world);
		if(stickedFloorParticle == null)
		{
			stickedFloorParticle = Resources.Load("StickedFloorParticleWorld01");
		}
		
		DestroyImmediate(newBrushes);
	}

	public UnityEngine.Object GetPaintParticlePrefab()
	{
		return paintParticle;
	}

	public UnityEngine.Object GetStickedFloorParticlePrefab()
 	{
		return stickedFloorParticle;
	}
	
	void SetBornAura()
	{
		gameWorldManager.GetBorn().GetAura().SetColor(selectedBrush.paintColor);
		gameWorldManager.GetBorn().GetAura().ForceToTargetColor();
	}

	/// <summary>
	/// SetLevelBrushTextures must come before the paintParticle instantiation and the sprite-size
	/// math, because it loads that prefab and sets greenBrush's texture.
	/// </summary>
	public void InitializeLevel(int levelNumber)
	{
		PreCreatePaintsForTerrainPainters();
		SetLevelBrushTextures(levelNumber);
		
		if(gameWorldManager.GetBorn() != null)
		{
			SetBornAura();
		}


		// Each prefab is instantiated and immediately destroyed.
		GameObject paint = (GameObject)Instantiate(paintPrefab);
		DestroyImmediate(paint);
		paint = (GameObject)Instantiate(paintParticle);
		DestroyImmediate(paint);
		
		brushTextureRelativeWidth = ((float)brushTextureWidth / GetBorderTextureWidth());
		brushTextureRelativeHeight = ((float)brushTextureHeight / GetBorderTextureHeight());
		// The quotient is truncated: a 500-pixel texture with 8 gives 62.5, which is stored as 62.
		numSpritesU = (int)(GetBorderTextureWidth() / (float)brushTextureWidth);//may not work ok if textures are not power of two
		numSpritesV = (int)(GetBorderTextureHeight() / (float)brushTextureHeight);

		miniGameController = VD_MiniGameController.Instance;

		CreateBasicGeometry();

		FinishAllParticles();
	}

	/// <summary>
	/// Returns the camera's near clip distance negated, or -100000 when no paintings camera was
	/// found.
	/// </summary>
	public float GetPaintingsCameraMinZ()
	{
		if(paintingsCamera == null)
		{
			return -100000f;
		}

		return -paintingsCamera.camera.nearClipPlane;
	}

	void CreateBasicGeometry()
	{
		paintGeometry = new VD_PaintGeometry();
		paintGeometry.Initialize();
	}
	
		
	void CalculateGraphicsMaskColor(ref TerrainTextureReader reader, int index)
	{}
	
	//Method used in level reset
	public void Reset()
	{
		hasPaintedOnMagenta = false;
		addedRemovingQuads = false;
		particlesActive = false;

		currentNumberOfRemovingPaintingsAddedThisFrame = 0;
		terrainPainter.DeletePaintings();

		bool hasBrush = false;
		switch(selectedBrush.paintColor)
		{
			case TerrainColor.Red:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetRedColor);
				break;
			}
			case TerrainColor.Blue:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetBlueColor);
				break;
			}
			case TerrainColor.Brown:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetBrownColor);
				break;
			}
			case TerrainColor.Green:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetGreenColor);
				break;
			}
			case TerrainColor.Yellow:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetYellowColor);
				break;
			}
			case TerrainColor.Black:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetEraserColor);
				break;
			}
			// Colors without a case, such as White, print an error and count as not obtained.
			default:
			{
				print("Error: selected brush not found");
				break;
			}
		}

		if(hasBrush)
		{
			SetSelectedBrushColor(selectedBrush.paintColor);
		}
		else
		{
			SetSelectedBrushColor(auraColorWhenNoPalette);
		}

		// lastBrush is synced after the final selection, so both start the level equal.
		lastBrush = selectedBrush;

		RefillPainting();
		
		ResetBrushZ();
		
		if(gameWorldManager.GetBorn() != null)
		{
			gameWorldManager.GetBorn().GetAura().ForceToTargetColor();
		}
		
		ResetBorderAnimations();
		
		hasTouchedPaintableLastFrame = false;
		
		amountPaintedThisFrame = 0f;

		ForceWhiteParticle(false);
		mMouseVisible 		= true;
		mMouseChanged 	 	= false;
		mChangeMesh 		= false;

		HideParticlesEffect();
		
		// A full timer lets the first paint particle spawn on the next CreateParticles.
		currentTimeBetweenPaintParticles = timeBetweenPaintParticles;
		
		cursorUnhold = null;
		cursorHold = null;
	}
	
	void ResetBorderAnimations()
	{
		currentCoord = Vector2.zero;
	}
	
	public void RefillPainting()
	{
		remainingPainting = maxPainting;
		hudPalette.SetRemainingPainting(1f);
	}
	
	/// <summary>
	/// Adds the amount and clamps it at maxPainting: with a maximum of 100, 90 + 20 gives 100 and
	/// the HUD shows 1.0. The HUD is not updated while the palette's chosen color is Black.
	/// </summary>
	public void ReloadPainting(float amount)
	{
		if(amount != 0f)
		{
			amountPaintedThisFrame += amount;
			remainingPainting += amount;
			if(remainingPainting > maxPainting)
			{
				remainingPainting = maxPainting;
			}
			if( hudPalette.choosenColor != TerrainColor.Black )
			{
				hudPalette.SetRemainingPainting(GetRemainingPaintingPercentage());
			}
		}
	}

	/// <summary>
	/// Clamps at zero: 5 - 8 gives 0. The amount still counts toward amountPaintedThisFrame in
	/// full.
	/// </summary>
	public void UsePainting(float amount)
	{
		if(amount != 0f)
		{
			amountPaintedThisFrame += amount;
			remainingPainting -= amount;
			if(remainingPainting < 0)
			{
				remainingPainting = 0f;
			}
			if( hudPalette.choosenColor != TerrainColor.Black )
			{
				hudPalette.SetRemainingPainting(GetRemainingPaintingPercentage());
			}
		}
	}
	
	public bool HasTouchedPaintableLastFrame()
	{
		return hasTouchedPaintableLastFrame;
	}
	
	public bool IsRemovingPaintings()
	{
		return terrainPainter.IsEmpty();
	}
	
	/// <summary>
	/// The eraser (Black) can paint with an empty meter, but only while the palette is on the HUD.
	/// </summary>
	public bool CanPaint()
	{
		return (hudPalette.isAddedToHudManager && (remainingPainting > 0 || GetSelectedBrushTerrainColor()==TerrainColor.Black));
	}
	
	public VD_Brush GetSelectedBrush()
	{
		return selectedBrush;
	}

	public Material GetSelectedBrushMaterial()
	{
        return selectedBrush.GetMaterial();
	}

	public Material GetLastBrushMaterial()
    {
        return lastBrush.GetMaterial();
    }
	
	public VD_PaintGeometry GetBasicBrushGeometry()
	{
		return paintGeometry;
	}
	
	public float GetSelectedBrushSeparationFactor() { return brushSeparationFactor; }
	
	public TerrainColor GetSelectedBrushTerrainColor() { return selectedBrush.paintColor; }

	/// <summary>
	/// Colors other than the six mapped ones return null after printing an error.
	/// </summary>
	public VD_Brush GetBrushFromColor(TerrainColor color)
	{
		switch(color)
		{
			case TerrainColor.Red:
				{
					return redBrush;
				}
			case TerrainColor.Blue:
				{
					return blueBrush;
				}
			case TerrainColor.Brown:
				{
					return brownBrush;
				}
			case TerrainColor.Green:
				{
					return greenBrush;
				}
			case TerrainColor.Yellow:
				{
					return yellowBrush;
				}
			case TerrainColor.Black:
				{
					return eraserBrush;
				}
			default:
				{
					print("Error: selected brush not found " + color);
					break;
		}
        }

		return null;
	}

	/// <summary>
	/// The aura takes the requested color even when GetBrushFromColor returns null and
	/// selectedBrush becomes null.
	/// </summary>
	public void SetSelectedBrushColor(TerrainColor color)
	{
		selectedBrush = GetBrushFromColor(color);

		if(gameWorldManager.GetBorn() != null)
		{
			gameWorldManager.GetBorn().GetAura().SetColor(color);
		}
	}

	/// <summary>
	/// Finishes every non-null tracked particle and empties the list.
	/// </summary>
	public void FinishAllParticles()
	{
		for(int i=0; i<mouseParticles.Count; i++)
		{
			if(mouseParticles[i]!=null)
			{
				mouseParticles[i].FinishParticle();
			}
		}
		mouseParticles.Clear();
	}

	/// <summary>
	/// Uses the same color-to-event mapping as the switch in Reset, so the two must change
	/// together. Unmapped colors return false.
	/// </summary>
	public bool HasBrushColor(TerrainColor color)
	{
		bool hasBrush = false;

		switch(color)
		{
			case TerrainColor.Red:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetRedColor);
				break;
			}
			case TerrainColor.Blue:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetBlueColor);
				break;
			}
			case TerrainColor.Brown:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetBrownColor);
				break;
			}
			case TerrainColor.Green:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetGreenColor);
				break;
			}
			case TerrainColor.Yellow:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetYellowColor);
				break;
			}
			case TerrainColor.Black:
			{
				hasBrush = gameWorldManager.EventHappened(GameEvent.GetEraserColor);
				break;
			}
			default:
			{
				print("Error: selected brush not found");
				break;
			}
		}

		return hasBrush;
	}
}
