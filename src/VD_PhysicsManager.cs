/*
 * Runs a custom 2D physics step each frame for the game's physics objects and turns touch and
 * paint requests into pixels on terrain textures. Terrain data streams through a fixed pool of
 * texture readers, and the pool is reassigned to the current terrain's neighbours whenever the
 * born's terrain changes. Each physics object sits in an enabled, sleeping or disabled list.
 * UpdatePhysics moves the enabled objects, sorts them, tests them against terrain, then against
 * each other, then updates their control state. Whether a pair of objects may collide is computed
 * once and stored in a dictionary keyed by both ids. Initialize must run before InitializeLevel,
 * and InitializeLevel must run before painting or stepping a level.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VD_PhysicsManager : VD_Manager
{
	/// <summary>
	/// Set in Awake, so it points at whichever instance woke last.
	/// </summary>
	public static VD_PhysicsManager Instance;
	
	/// <summary>
	/// Upper limit on Time.deltaTime for a frame to run the physics step. Frames with a longer
	/// delta skip the step and count toward raising this limit by 0.1. Initialize and Reset restore
	/// it to maximumTimeToUpdatePhysics.
	/// </summary>
	private float mCurrentTimeToUpdatePhysics;
	/// <summary>
	/// Counts frames skipped for a long delta; more than mFramesToChangeTime of them raise the
	/// limit by 0.1 and reset this count. Example: with a limit of 0.2 and a steady 0.25 s delta,
	/// the 21st skipped frame raises it to 0.3, and the step runs again.
	/// </summary>
	private float mCurrentFrames;
	
	/// <summary>
	/// When true, each stage of UpdatePhysics in the playing state is wrapped in a named profiler
	/// section.
	/// </summary>
	public bool debuggingPhysics = true;
	
	public float whiteFrictionFactor;
	public float blueFrictionFactor;
	public float blackFrictionFactor;
	public float brownFrictionFactor;
	public float afterGreenCollisionFrictionFactor;
	
	public float whiteAccelerationFactor;
	public float blueAccelerationFactor;
	public float blackAccelerationFactor;
	public float brownAccelerationFactor;
	
	public float blueMaxVelocityFactor;
	public float blackMaxVelocityFactor;
	public float brownMaxVelocityFactor;
	
	/// <summary>
	/// Starting value of the per-frame delta limit that decides whether the physics step runs.
	/// </summary>
	public float maximumTimeToUpdatePhysics = 0.2f;
	
	/// <summary>
	/// Tolerance in world units used when deciding from which side two solid objects met; it lets a
	/// contact count as floor, roof or side even when the previous edges overlapped slightly.
	/// </summary>
	public float objectCollisionMargin = 1f;
	
	public float displacementSpeedScale = 4f;
	public float displacementAmortiguation = 1.8f;
	
		
	public int fingerWidth = 1;
	public int fingerHeight = 1;
		
	public int framesForGrounding = 2;
	
	public float minVelocityToBounceY = 20f;
	public float bounceExtraHeight = 2f;
	public float maxFrictionModifierFactorByAngle = 10f;
	public float slopePushPower = 0.1f;
	public float gravity = 4.5f;
	public int widthUsedToCalculateAngle = 10;
	public int maxAngleHeight = 50;
	
	/// <summary>
	/// Number of consecutive over-limit frames needed before the delta limit is raised.
	/// </summary>
	private float mFramesToChangeTime = 20f;
	
	public float timeToStartFalling = 0.05f;
	public float timeToStartFallingOnIce = 0.12f;
	
	/// <summary>
	/// Id of the terrain that the reader pool was last arranged around; -1 means none yet. A
	/// mismatch with the born's current terrain triggers reallocation in
	/// UpdateDynamicTerrainLoading.
	/// </summary>
	private int lastTerrainId = -1;
	
	public float initYVelocity = 10f;
	
	public int blockSize = 1;
	
	/// <summary>
	/// Copy of hasTouchedPaintable taken at the start of each Update, so readers see the result of
	/// the previous frame's touch.
	/// </summary>
	private bool hasTouchedPaintableLastFrame = false;
	
	public float timeUntilCanControlAfterUnsticked = 0.2f;
	
	private bool hadPaintedOnMagentaLastFrame;
	
	/// <summary>
	/// Set by PaintNextTouch from the terrain's answer; Update moves it into
	/// hasTouchedPaintableLastFrame and clears it.
	/// </summary>
	private bool hasTouchedPaintable = false;
	/// <summary>
	/// Screen position of the previous touch. Reset sets both to -1, so the first touch keeps the
	/// magenta flag only if it lands exactly there.
	/// </summary>
	private float lastScreenX = 0f;
	private float lastScreenY = 0f;
	
	private VD_ScreenManager screenManager;
	private VD_GameWorldManager gameWorldManager;
	private VD_HudManager hudManager;
	private VD_BrushManager brushManager;
	private VD_MenuManager menuManager;
	private VD_GameCamera gameCamera;
	private VD_InputManager inputManager;
	private VD_HudTerrainPainter hudTerrainPainter;
	private VD_Profiler pro;
	
	/// <summary>
	/// Fixed pool of terrainCacheSize readers. Each slot is either empty or assigned to one
	/// terrain, and only terrains holding a slot get their texture data read.
	/// </summary>
	private TerrainTextureReader[] terrainTextArray;
	
	[System.NonSerialized]
	public List<VD_Terrain> levelTerrains = new List<VD_Terrain>();
	[System.NonSerialized]
	private List<VD_Physics> enabledPhysicsObjects;
	[System.NonSerialized]
	private List<VD_Physics> disabledPhysicsObjects;
	[System.NonSerialized]
	private List<VD_Physics> sleepingPhysicsObjects;
	
	[System.NonSerialized]
	private Dictionary<int, bool> canCollisionDictonary;
	
	/// <summary>
	/// Extra margin passed to the quad overlap test in AddTerrain; terrains whose quads come this
	/// close become connected neighbours.
	/// </summary>
	public float connectionBorder = 20f;
	
	public float physicsObjectsBorderY = 3f;
	public float physicsObjectsBorderX = 3f;
	
	private bool destroyedonetime = true;
	
	/// <summary>
	/// Real time stamped at the end of UpdateFrameRateVars; CanContinueReading measures the current
	/// frame's reading time from it.
	/// </summary>
	private float lastFrameTime;
	
	
	public int maxTerrainTextureSize = 128;
	/// <summary>
	/// Reading budget per frame in seconds, always kept as 1/currentMinFramerate by
	/// SetMinFramerate.
	/// </summary>
	private float maxTimePerFrame = 0.033f;
	
	/// <summary>
	/// Subtracted from Application.targetFrameRate to get the starting minimum frame rate. Example:
	/// a target of 30 gives 27, so about 0.037 s of budget.
	/// </summary>
	public float framesForTerrainLoadingFramerate = 3f;
	
	/// <summary>
	/// Bounds on the share of reading frames that finished their reading within the budget; outside
	/// them the minimum frame rate moves by 1 after each window of numSamples frames.
	/// </summary>
	public float minReadFramesRatio = 0.2f;
	public float maxReadFramesRatio = 0.9f;
	public int numSamples = 100;
	
	private float currentMinFramerate;
		
	
	private int numConnec = 0;
	
	/// <summary>
	/// Counters for the current sampling window; they are cleared once currentSamples reaches
	/// numSamples.
	/// </summary>
	private int currentSamplesThatCouldRead = 0;
	private int currentSamplesThatHadToRead = 0;
	private int currentSamples =  0;
	
	/// <summary>
	/// Share of the last window's reading frames that kept reading within the budget; -1 means no
	/// frame in that window needed reading.
	/// </summary>
	private float readRatio;
	
	
	/// <summary>
	/// Distance from the born beyond which UpdateSleepingObjects puts objects to sleep, and within
	/// which it wakes them.
	/// </summary>
	public float physicsUpdateRadium = 1000f;
	
	public float terrainDistanceMargin = 5f;
	
	public float maxElapsedTimeOutOfTerrain = 1.5f;
	
	public float minBounceHeight = 5f;
	
	public Vector3 autoPushWhenCantStackForce = new Vector3(100f, 100f, 0f);
	
	public int minTerrainBounceAngle = 20;
	public int maxTerrainBounceAngle = 70;
	public float maxTerrainAngle = 60f;
	public float maxSlidingAngleIfNotBorder = 89f;
	public int nearAnglesUsedToDetectSliding = 3;
	
	public int maxYellowIterationsPerFrame = 5;
	
	public int pathfindingReduction = 2;
	
	public float minGreenSidesBounceVelocity = 50f;
	
	public float timeToNeglectFrictionAfterCollisionWithGreenSides = 0.5f;
	
	public float brownStickedPositionMargin = 2f;
	public float brownStickedPositionMarginFromGrounded = 2f;
	
	public float maxPositionCorrectionIfChangedTerrain = 10f;
	
	public float redKillTime = 5f;
	
	/// <summary>
	/// Size of the reader pool; set by CalculateTerrainCacheSize before InitTextureReaders
	/// allocates the pool.
	/// </summary>
	[System.NonSerialized]
	public int terrainCacheSize;
	[System.NonSerialized]
	public int startingCacheTerrains;
	
	
	//terrain caches platform values
	//UNITY-EDITOR
	public int unityEditor_Size = 6;
	public int unityEditor_Preloaded = 4;
	
	//IPhone 2
	public int iPhone2_Size = 6;
	public int iPhone2_Preloaded = 4;
	
	//IPhone 3G
	public int iPhone3G_Size = 6;
	public int iPhone3G_Preloaded = 4;
	
	//IPhone 3GS
	public int iPhone3GS_Size = 6;
	public int iPhone3GS_Preloaded = 4;
	
	//IPhone 4
	public int iPhone4_Size = 10;
	public int iPhone4_Preloaded = 7;
	
	//IPhone 4S
	public int iPhone4S_Size = 10;
	public int iPhone4S_Preloaded = 7;
	
	//IPad 1
	public int iPad1_Size = 10;
	public int iPad1_Preloaded = 7;
	
	//IPad 2
	public int iPad2_Size = 10;
	public int iPad2_Preloaded = 7;
	
	//IPad 3
	public int iPad3_Size = 10;
	public int iPad3_Preloaded = 7;
	
	//Ipod touch 1
	public int iTouch1_Size = 6;
	public int iTouch1_Preloaded = 4;
	
	//Ipod touch 2
	public int iTouch2_Size = 6;
	public int iTouch2_Preloaded = 4;
	
	//Ipod touch 3
	public int iTouch3_Size = 6;
	public int iTouch3_Preloaded = 4;
	
	//Ipod touch 4
	public int iTouch4_Size = 10;
	public int iTouch4_Preloaded = 7;
	
	
	
	//don't change this
	private int minReservedID = 1000;
	private int maxKey = 10000;
	
	/// <summary>
	/// Terrain hit by the previous touch. PaintNextTouch uses it as a lookup hint and to detect a
	/// stroke that crosses into another terrain.
	/// </summary>
	private VD_Terrain lastTerrainPainted = null;
	/// <summary>
	/// World point of the previous touch; the start of the walk that finds terrain borders when a
	/// stroke crosses terrains.
	/// </summary>
	private Vector3 lastWorldPoint;
	
	/// <summary>
	/// Created in Initialize and reset per level in InitializeLevel; receives the pathfinding and
	/// electricity cut requests.
	/// </summary>
	public VD_PathfindingModule pfModule;
	
	
	private void Awake()
	{
		Instance = this;
	}
	
	/// <summary>
	/// Reads only the editor pair of values. It must run before InitTextureReaders, because the
	/// pool size comes from terrainCacheSize.
	/// </summary>
	private void CalculateTerrainCacheSize()
	{
		//set unity-editor cache by default
		terrainCacheSize = unityEditor_Size;
		startingCacheTerrains = unityEditor_Preloaded;
	}
	
	/// <summary>
	/// The cache size is computed first because InitTextureReaders, further down, sizes the reader
	/// pool from it. Manager singletons are cached here, so they must already exist.
	/// </summary>
	public override void Initialize ()
	{
		CalculateTerrainCacheSize();
		
		base.Initialize();
		// Created here; SetLevelDisabledTerrainConnections and AddTerrain both use this list, so
		// both need Initialize to have run first.
		levelDisabledTerrainConnections = new List<TerrainPair>();
		screenManager = VD_ScreenManager.Instance;
		gameCamera = VD_GameCamera.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		brushManager = VD_BrushManager.Instance;
		inputManager = VD_InputManager.Instance;
		hudTerrainPainter = VD_HudTerrainPainter.Instance;
		menuManager = VD_MenuManager.Instance;
		hudManager = VD_HudManager.Instance;
		pro = VD_Profiler.Instance;
		
		enabledPhysicsObjects = new List<VD_Physics>();
		disabledPhysicsObjects = new List<VD_Physics>();
		sleepingPhysicsObjects = new List<VD_Physics>();
		canCollisionDictonary = new Dictionary<int, bool>();
		
		pfModule = new VD_PathfindingModule();
		// Scales the tuned value by the screen factor in place, so each further call of Initialize
		// multiplies it again.
		slopePushPower = slopePushPower*screenManager.screenWidthFactorInPixels;
		
		InitTextureReaders();
		lastWorldPoint = Vector3.zero;
		
		SetElectricityCanBeCut(true);
		
		mCurrentTimeToUpdatePhysics = maximumTimeToUpdatePhysics;
	}
	
	
	private List<TerrainPair> levelDisabledTerrainConnections;
	
	/// <summary>
	/// Pairs the two arrays by index, and the shorter one sets the count. Example: lengths 3 and 2
	/// give two pairs, and the third A entry is ignored. The arrays are only read. Pairs only
	/// affect terrains added through AddTerrain after this call.
	/// </summary>
	public void SetLevelDisabledTerrainConnections(ref VD_Terrain[] disabledTerrainConnectionsA, ref VD_Terrain[] disabledTerrainConnectionsB)
	{
		levelDisabledTerrainConnections.Clear();
		for(int i=0;i<disabledTerrainConnectionsA.Length && i < disabledTerrainConnectionsB.Length;i++)
		{
			TerrainPair pair = new TerrainPair();
			pair.terrainPairA = disabledTerrainConnectionsA[i];	
			pair.terrainPairB = disabledTerrainConnectionsB[i];
			
			levelDisabledTerrainConnections.Add(pair);
		}
	}

	
	/// <summary>
	/// Adds the object to the enabled list unless it is already enabled or sleeping. Unlike
	/// EnablePhysicsObject, it neither removes it from the disabled list nor computes its collision
	/// entries.
	/// </summary>
	public void AddPhysicsObject(VD_Physics p)
	{
		if(!enabledPhysicsObjects.Contains(p) && !sleepingPhysicsObjects.Contains(p))
			enabledPhysicsObjects.Add(p);
	}
	
	private int currentID = 0;
	
	/// <summary>
	/// Pre-increments and then wraps. Example: currentID 9999 becomes 10000, which reaches maxKey,
	/// so 1000 is returned. The first id handed out is 1.
	/// </summary>
	private int GetNextID()
	{
		currentID++;
		if(currentID >= maxKey)
		{
			currentID = minReservedID;
		}
		return currentID;
	}
	
	/// <summary>
	/// An existing id is kept, and only -1 gets a new one. The self key is written from
	/// CanCollisionPrecalculate(p, p), which returns false for the same instance.
	/// EnablePhysicsObject uses that entry as the sign that p is registered. Each pair with an
	/// object in any of the three lists is stored in both key orders with the same value. That
	/// value is true only if both argument orders allow the collision.
	/// </summary>
	public void SetIDAndPrecalculateCollisions(VD_Physics p)
	{
		if(p.id == -1)
			p.id = GetNextID();
		
		canCollisionDictonary[p.id*maxKey+p.id] = CanCollisionPrecalculate(p, p);
		
		for(int i=0;i<enabledPhysicsObjects.Count;i++)
		{
			bool isPossible = CanCollisionPrecalculate(p, enabledPhysicsObjects[i]) && CanCollisionPrecalculate(enabledPhysicsObjects[i], p);
			canCollisionDictonary[p.id*maxKey+enabledPhysicsObjects[i].id] = isPossible;
			canCollisionDictonary[enabledPhysicsObjects[i].id*maxKey+p.id] = isPossible;
		}
		
		for(int i=0;i<disabledPhysicsObjects.Count;i++)
		{
			bool isPossible = CanCollisionPrecalculate(p, disabledPhysicsObjects[i]) && CanCollisionPrecalculate(disabledPhysicsObjects[i], p);
			canCollisionDictonary[p.id*maxKey+disabledPhysicsObjects[i].id] = isPossible;
			canCollisionDictonary[disabledPhysicsObjects[i].id*maxKey+p.id] = isPossible;
		}
		
		for(int i=0;i<sleepingPhysicsObjects.Count;i++)
		{
			bool isPossible = CanCollisionPrecalculate(p, sleepingPhysicsObjects[i]) && CanCollisionPrecalculate(sleepingPhysicsObjects[i], p);
			canCollisionDictonary[p.id*maxKey+sleepingPhysicsObjects[i].id] = isPossible;
			canCollisionDictonary[sleepingPhysicsObjects[i].id*maxKey+p.id] = isPossible;
		}
	}

	public void ActivateRefreshYellow(int generatorId)
	{
			pfModule.ReactivatePathfinding(generatorId);
	}
	
	public void ActivateRefreshYellow()
	{
			pfModule.ReactivatePathfinding();
	}
	
	public bool GetDestroyedOneTime()
	{
		return destroyedonetime;
	}
	

	/// <summary>
	/// Restores the minimum frame rate from the target and starts a new sampling window. readRatio
	/// starts at 1 until the first window completes.
	/// </summary>
	private void InitFrameRateVars()
	{
		int frameRate = Application.targetFrameRate;
		SetMinFramerate(frameRate - framesForTerrainLoadingFramerate);
		
		currentSamples = 0;
		currentSamplesThatCouldRead = 0;
		currentSamplesThatHadToRead = 0;
		readRatio = 1f;
	}
	
	/// <summary>
	/// Example: minFrame 27 gives a budget of 1/27, about 0.037 s; 28 gives about 0.0357 s. Float
	/// division by zero yields infinity rather than throwing.
	/// </summary>
	private void SetMinFramerate(float minFrame)
	{
		maxTimePerFrame = 1f/minFrame;
		currentMinFramerate = minFrame;
	}
	
	/// <summary>
	/// One reader is created for each cache slot, and each reader is given this manager.
	/// </summary>
	private void InitTextureReaders()
	{
		terrainTextArray = new TerrainTextureReader[terrainCacheSize];
		for(int i=0;i<terrainTextArray.Length;i++)
		{
			terrainTextArray[i] = new TerrainTextureReader();
			terrainTextArray[i].Initialize(this);
		}
	}
	
	public void ClearTerrains()
	{
		levelTerrains.Clear();
	}
	
	private VD_TerrainPainter[] terrainPainterObjects;
	
	bool electricityCanBeCut;
	
	/// <summary>
	/// Sets up a level in a fixed order. Painters are captured, the physics lists and collision
	/// table cleared, pathfinding and readers reset, and the terrains initialized and linked.
	/// Electricity cutting is enabled throughout the setup. At the end it stays on only if the
	/// brush has the yellow colour.
	/// </summary>
	public void InitializeLevel()
	{
		SetElectricityCanBeCut(true);
		
		// The captured painter array is what DeleteAllPaintingObjects walks later, so painters
		// created after this call are not reached by it.
		UnityEngine.Object[] allTerrainPainters = GameObject.FindObjectsOfType(typeof(VD_TerrainPainter));
		
		terrainPainterObjects = new VD_TerrainPainter[allTerrainPainters.Length];
		int i = 0;
		foreach(UnityEngine.Object obj in allTerrainPainters)
		{
			terrainPainterObjects[i] = (VD_TerrainPainter)obj;
			i++;
		}
		
		enabledPhysicsObjects.Clear();
		sleepingPhysicsObjects.Clear();
		disabledPhysicsObjects.Clear();
		
		canCollisionDictonary.Clear();
		
		// The table was just cleared. Writing the born's self key marks it as registered, so
		// EnablePhysicsObject will not recompute its pairs unless its id is -1.
		if(gameWorldManager.GetBorn() != null)
			canCollisionDictonary[gameWorldManager.GetBorn().GetBornPhysics().id*maxKey+gameWorldManager.GetBorn().GetBornPhysics().id] = false;
		
		pfModule.InitializeLevel();
		
		for(int i2=0;i2<terrainTextArray.Length;i2++)
		{
			terrainTextArray[i2].SetEmpty();	
		}
		
		// Forces the next PaintNextTouch to start a new stroke instead of continuing from the
		// previous level's terrain.
		firstTouch = true;
		ClearTerrains();
		
		UnityEngine.Object[] allTerrains = GameObject.FindObjectsOfType(typeof(VD_Terrain));
		
		foreach(UnityEngine.Object obj in allTerrains)
		{
			VD_Terrain ter = (VD_Terrain) obj;
			ter.Initialize();
		}
		
		// Runs after every terrain has been initialized, so the neighbour lists see all terrains
		// that were added to levelTerrains.
		for(int i2=0;i2<levelTerrains.Count;i2++)
		{
			levelTerrains[i2].PrecalculateNearestTerrains();	
		}
		
		currentAccelerationModifierId = 0;
		
		SetElectricityCanBeCut(brushManager.HasBrushColor(TerrainColor.Yellow));
	}
	
	
	private int currentAccelerationModifierId;
	
	/// <summary>
	/// Post-increments, so the first call after InitializeLevel returns 0, then 1, and so on.
	/// </summary>
	public int GetAccelerationModifierId()
	{
		int id = currentAccelerationModifierId;
		currentAccelerationModifierId++;
		return id;
	}
	
	private bool hasDeletedAllPaintingsThisFrame = false;
	private bool hasDeletedAllPaintingsLastFrame = false;
	
	
	/// <summary>
	/// Depends on terrainPainterObjects from InitializeLevel. Permanent paintings are kept unless
	/// deletePermanentPaintings is true. The flag set at the end is shifted by the next Update, so
	/// HasDeletedAllPaintings reports it during the following frame.
	/// </summary>
	public void DeleteAllPaintingObjects(bool deletePermanentPaintings)
	{
		int i = 0;
		for(;i<terrainPainterObjects.Length;i++)
		{
			if(!terrainPainterObjects[i].IsPermanentPainting() || deletePermanentPaintings)
				terrainPainterObjects[i].DeletePaintings();
		}
		
		brushManager.ResetBrushZ();
		brushManager.RefillPainting();
				
		hasDeletedAllPaintingsThisFrame = true;
	}
	
	/// <summary>
	/// Returns the flag as shifted by Update, so it is one Update behind the deletion.
	/// </summary>
	public bool HasDeletedAllPaintings()
	{
		return hasDeletedAllPaintingsLastFrame;
	}
	
	/// <summary>
	/// Clears every painting, permanent ones included, and starts a new stroke. It then finds the
	/// terrain under the respawn point, falling back to the terrain with the nearest centre.
	/// Setting lastTerrainId stops UpdateDynamicTerrainLoading from reallocating the pool again.
	/// Only the first startingCacheTerrains neighbours are force-loaded here, and the rest load
	/// over later frames. If no terrain exists, nothing is loaded.
	/// </summary>
	public void ReturnToLastCheckPoint()
	{
		Vector2 terrainPixel = Vector2.zero;
		DeleteAllPaintingObjects(true);
		firstTouch = true;
		VD_Terrain terrain = CalculateCurrentTerrain(gameWorldManager.GetCurrentCheckPointRespawnPosition(), null, ref terrainPixel);
		
		if(terrain == null)
		{
			terrain = CalculateNearestTerrain(gameWorldManager.GetCurrentCheckPointRespawnPosition());
		}
		
		if(terrain != null)
		{
			lastTerrainId = terrain.id;
			lastTerrainPainted = terrain;
			
			List<VD_Terrain> newTerrains = terrain.GetNearestTerrains();
			
			ReAllocateTerrainTextureReaders(newTerrains);
			
			for(int i=0;i<newTerrains.Count && i<startingCacheTerrains;i++)
			{
				newTerrains[i].ForceLoadEntireTerrain();
			}
		}	
	}
	
	/// <summary>
	/// The same removeQuad is passed by reference to every read terrain, starting as
	/// NotInitialized, so whatever one call writes into it is seen by the next.
	/// </summary>
	public void RepaintAllAutoPaints()
	{
		VD_Quad removeQuad = VD_Quad.NotInitialized;
		for(int i=0;i<levelTerrains.Count;i++)
		{
			if(levelTerrains[i].IsReaded())
			{
				gameWorldManager.RepaintAutoPaintsOfTerrain(levelTerrains[i], ref removeQuad);	
			}	
		}
	}
	
	/// <summary>
	/// Freeing slots first matters, because the allocation pass assigns only empty slots to
	/// terrains that had none.
	/// </summary>
	private void ReAllocateTerrainTextureReaders(List<VD_Terrain> newTerrains)
	{
		DisallocateTextureReadersSlots(newTerrains);
		AllocateTextureReadersSlots(newTerrains);
	}
	
	/// <summary>
	/// The first pass returns a slot already holding this terrain, so its read progress is kept.
	/// The second pass claims the first empty slot. If neither exists, it prints an error and
	/// returns null. Example: with a pool of 6 and 7 neighbour terrains, the seventh gets null.
	/// </summary>
	private TerrainTextureReader FindTextureReaderSlot(VD_Terrain terrain)
	{
		bool hasFoundSlot = false;
		TerrainTextureReader returnReader = null;
		
		for(int i=0;i<terrainTextArray.Length && !hasFoundSlot;i++)
		{
			if(terrainTextArray[i].IsAssignedToTerrain(terrain))
			{
				hasFoundSlot = true;
				returnReader = terrainTextArray[i];
				break;
			}
		}
		for(int i=0;i<terrainTextArray.Length && !hasFoundSlot;i++)
		{
			if(terrainTextArray[i].IsEmpty())
			{
				hasFoundSlot = true;
				returnReader = terrainTextArray[i];
				terrainTextArray[i].SetCurrentTerrain(terrain);
				break;
			}
		}
		if(!hasFoundSlot)
		{
			print("Error: did not find an empty slot for terrain "+terrain.name);
		}
		
		return returnReader;
	}
	
	/// <summary>
	/// A slot whose terrain is not in the new list is emptied, and that terrain's terrainReader is
	/// cleared through levelTerrains by id. This relies on id equalling the list index.
	/// </summary>
	private void DisallocateTextureReadersSlots(List<VD_Terrain> newTerrains)
	{
		
		for(int i=0;i<terrainTextArray.Length;i++)
		{
			bool hasFoundInNew = false;
			int j;
			for(j=0;j<newTerrains.Count && !hasFoundInNew;j++)
			{
				if(terrainTextArray[i].IsAssignedToTerrain(newTerrains[j]))
				{
					hasFoundInNew = true;	
				}
			}
			
			if(!hasFoundInNew)
			{
				if(!terrainTextArray[i].IsEmpty())
					levelTerrains[terrainTextArray[i].GetTerrainId()].terrainReader = null;
				
				terrainTextArray[i].SetEmpty();
			}
		}
	}
	
	/// <summary>
	/// Builds a multi-line debug text with the born's terrain, the read budget and ratio, and each
	/// slot's state and progress.
	/// </summary>
	public string GetTerrainInfo()
	{
		string info = string.Empty;
		
		if(gameWorldManager.GetCurrentTerrain() != null)
			info += "Current Born Terrain "+gameWorldManager.GetCurrentTerrain().id+"\n";
		else
			info += "Current Born Terrain -NONE-\n";
		
		if(readRatio != -1)
			info += "Min Read FrameRate "+(currentMinFramerate)+" Read Ratio "+((int)(readRatio*100f))+" %\n";
		else
			info += "Min Read FrameRate "+(currentMinFramerate)+" Read Ratio -ALL READ-\n";
		
		for(int i=0;i<terrainTextArray.Length;i++)
		{
			if(terrainTextArray[i].GetCurrentState() == TerrainReaderState.Empty)
			{
				info += "TextureReader "+i+" <-> Empty\n";
			}
			else
			{
				info += "TextureReader "+i+" <-> Terrain "+terrainTextArray[i].GetTerrainId()+" "+terrainTextArray[i].GetCurrentState()+" "+terrainTextArray[i].GetReadingPercentage()+"\n";
			}
		}
		return info;
	}
	
	/// <summary>
	/// Each terrain in the list receives its slot, or null when the pool has no free slot.
	/// </summary>
	private void AllocateTextureReadersSlots(List<VD_Terrain> newTerrains)
	{
		for(int i=0;i<newTerrains.Count;i++)
		{
			newTerrains[i].SetTextureReader( FindTextureReaderSlot(newTerrains[i]) );	
		}
	}
	
	/// <summary>
	/// Terrain ids equal indexes in levelTerrains, so an id from AddTerrain can be used directly.
	/// </summary>
	public VD_Terrain GetLevelTerrain(int terrainId)
	{
		return levelTerrains[terrainId];	
	}
	
	public void PrepareTerrainPaintingsMatrix(int terrainId)
	{
		levelTerrains[terrainId].RepaintAll(false, false);
	}
	
	public void SetElectricityCanBeCut(bool canBeCut)
	{
		electricityCanBeCut = canBeCut;
	}
	
	public void CheckIfElectricityPathHasBeenCut(VD_Quad electricityRemoved)
	{
		if(electricityCanBeCut)
			pfModule.CheckIfElectricityPathHasBeenCut(electricityRemoved);
	}
	
	public void CheckIfElectricityPathHasBeenCutOutside(VD_Quad electricityRemoved)
	{
		if(electricityCanBeCut)
			pfModule.CheckIfElectricityPathHasBeenCutOutside(electricityRemoved);
	}
	
	/// <summary>
	/// On a change of the born's terrain, the pool is rearranged around the new neighbours and the
	/// new terrain is read in full at once. After that, slots advance in order until one reports it
	/// could not continue. allTerrainsReaded is checked before each ContinueReading, so a slot that
	/// finishes during this call still counts as unread this frame. Only slots visited before the
	/// loop stopped affect the flag.
	/// </summary>
	private void UpdateDynamicTerrainLoading()
	{
		VD_Terrain currentTerrain = gameWorldManager.GetCurrentTerrain();
		if(currentTerrain && lastTerrainId != currentTerrain.id)
		{
			List<VD_Terrain> newTerrains = currentTerrain.GetNearestTerrains();	
			
			ReAllocateTerrainTextureReaders(newTerrains);
			
			if(!currentTerrain.IsReaded())
				currentTerrain.ForceLoadEntireTerrain();
				
			lastTerrainId = currentTerrain.id;
		}
		
		bool couldReadThisFrame = true;
		bool allTerrainsReaded = true;
		
		// The loop is also bounded by levelTerrains.Count, so a level with fewer terrains than
		// slots visits only that many slots.
		for(int i=0;i<terrainTextArray.Length && couldReadThisFrame && i<levelTerrains.Count;i++)
		{
			if(allTerrainsReaded)
				allTerrainsReaded = terrainTextArray[i].IsReaded();
			couldReadThisFrame = terrainTextArray[i].ContinueReading();
		}
		
		UpdateFrameRateVars(couldReadThisFrame, allTerrainsReaded);
	}
	
	/// <summary>
	/// Compares the real time since the last UpdateFrameRateVars with the budget. Example: with a
	/// budget of 0.037 s and 0.030 s elapsed it returns true; at 0.040 s it returns false.
	/// </summary>
	public bool CanContinueReading()
	{
		return (Time.realtimeSinceStartup - lastFrameTime) <= maxTimePerFrame;
	}
	
	/// <summary>
	/// Adapts the reading budget to how often reading kept up. Only frames with unread terrain are
	/// sampled. After numSamples frames the ratio of frames that could keep reading is compared
	/// with the bounds. Example: 80 reading frames of which 75 kept up give about 0.94, above 0.9,
	/// so the minimum rate goes from 27 to 28 and the budget shrinks. Under 0.2 the rate drops by 1
	/// and the budget grows.
	/// </summary>
	private void UpdateFrameRateVars(bool couldReadThisFrame, bool isAllReaded)
	{
		currentSamples++;
		
		if(!isAllReaded)
		{
			currentSamplesThatHadToRead++;
			
			if(couldReadThisFrame)
				currentSamplesThatCouldRead++;
		}
		else
		{
			// While everything is read, the minimum rate is reset every frame, undoing earlier
			// adjustments.
			int frameRate = Application.targetFrameRate;
			SetMinFramerate(frameRate - framesForTerrainLoadingFramerate);
		}
		
		if(currentSamples >= numSamples)
		{
			if(currentSamplesThatHadToRead != 0)
			{
				readRatio = (float)currentSamplesThatCouldRead/currentSamplesThatHadToRead;
				if(readRatio > maxReadFramesRatio)
				{
					SetMinFramerate(currentMinFramerate + 1f);
				}
				else if(readRatio < minReadFramesRatio)
				{
					SetMinFramerate(currentMinFramerate - 1f);
				}
				
			}
			else
				readRatio = -1f;
			
			currentSamples = 0;
			currentSamplesThatCouldRead = 0;
			currentSamplesThatHadToRead = 0;
		}
		
		lastFrameTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Ends the stroke on the terrain painted last, if that terrain still exists.
	/// </summary>
	private void EndCurrentPaint()
	{
		if(lastTerrainPainted)
			lastTerrainPainted.EndCurrentPaint();	
	}
	
	/// <summary>
	/// Clears the per-frame touch and deletion flags and restores the stroke colour from the brush.
	/// It also re-enables brown updates and restores the physics delta limit. The screen position
	/// goes to -1 so the next touch is not taken as the same spot.
	/// </summary>
	public void Reset()
	{
		lastScreenX = -1f;
		lastScreenY = -1f;
		hasTouchedPaintable = false;
		hasTouchedPaintableLastFrame = false;
		hasTouchedPaintableLastTimePainted = false;
		lastSpriteColor = brushManager.GetSelectedBrushTerrainColor();
		
		hasDeletedAllPaintingsThisFrame = false;
		hasDeletedAllPaintingsLastFrame = false;
		
		numberOfYellowIterationsThisFrame = 0;
		SetCanUpdateBrownStuff(true);
		
		mCurrentTimeToUpdatePhysics = maximumTimeToUpdatePhysics;
	}
	
	/// <summary>
	/// Rebalances sleeping objects before the frame-rate window restarts.
	/// </summary>
	public void LateReset()
	{
		UpdateSleepingObjects();
		
		InitFrameRateVars();
	}
	
	public bool PaintPoint(Vector3 worldPoint, TerrainColor color, bool doRecentVertexAnimation)
	{
		return PaintPoint(worldPoint, color, doRecentVertexAnimation, null, false, false);
	}
	public bool PaintPoint(Vector3 worldPoint, TerrainColor color, bool doRecentVertexAnimation, VD_TerrainPainter terrainPainter)
	{
		return PaintPoint(worldPoint, color, doRecentVertexAnimation, terrainPainter, false, false);
	}
	/// <summary>
	/// Finds the terrain with a full search, with no hint. Paint is applied only when the terrain
	/// is read, or when readTerrainPainting allows it, and only when it holds a reader. In every
	/// other case it returns false. terrainColor2 only receives the colour written back by
	/// PaintBrush and is discarded.
	/// </summary>
	public bool PaintPoint(Vector3 worldPoint, TerrainColor color, bool doRecentVertexAnimation, VD_TerrainPainter terrainPainter, bool readTerrainPainting, bool ignoreBackgorunds)
	{
		TerrainColor terrainColor2 = TerrainColor.White;
		Vector2 terrainPixel = Vector2.zero;
		VD_Terrain terrain = CalculateCurrentTerrain(worldPoint, null, ref terrainPixel);
		bool changedColor = false;
		
		if(terrain != null)
		{
			if(readTerrainPainting || terrain.IsReaded())
			{
				if(terrain.terrainReader != null)
				{
					terrain.PaintBrush((int)terrainPixel.x, (int)terrainPixel.y, brushManager.GetBrushFromColor(color), doRecentVertexAnimation, false, out changedColor, ignoreBackgorunds, ref terrainColor2, false, terrainPainter);
				}
			}
		}
		
		return changedColor;
	}
	
	/// <summary>
	/// The terrain call comes before the OR, so every read terrain is processed even after one has
	/// reported a removal.
	/// </summary>
	public bool RemovePaintingsOutsideQuad(RemovePaintingsMode removePaintingMode, VD_Quad removeQuad, bool usePainting, bool brushSizeMargin, float radiumToUseInsteadQuad, VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad)
	{
		int i = 0;
		
		bool removed = false;
		
		for(i = 0;i<levelTerrains.Count;i++)
		{
			if(levelTerrains[i].IsReaded())
			{
				bool auxRemove = levelTerrains[i].RemovePaintingsOutside(
						removePaintingMode, 
						removeQuad, 
						usePainting, 
						brushSizeMargin, 
						radiumToUseInsteadQuad, 
						logicToRemovePaints,
						createParticleWhenRemovingQuad
					);
				
				removed = removed || auxRemove;
			}
		}
		
		return removed;
	}
	
	/// <summary>
	/// Forwards with removeOnlyOneColor false and a colour argument of Black.
	/// </summary>
	public bool RemovePaintingsInsideQuad(RemovePaintingsMode removePaintingMode, VD_Quad removeQuad, bool usePainting, bool brushSizeMargin, float radiumToUseInsteadQuad, VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad)
	{
		return RemovePaintingsInsideQuad(removePaintingMode, removeQuad, usePainting, brushSizeMargin, radiumToUseInsteadQuad, logicToRemovePaints, createParticleWhenRemovingQuad, false, TerrainColor.Black);
	}
	
	/// <summary>
	/// Skips terrains that are unread or have never been painted; every eligible terrain is still
	/// processed because the call is evaluated before the OR.
	/// </summary>
	public bool RemovePaintingsInsideQuad(RemovePaintingsMode removePaintingMode, VD_Quad removeQuad, bool usePainting, bool brushSizeMargin, float radiumToUseInsteadQuad, VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad, bool removeOnlyOneColor, TerrainColor colorToRemove)
	{
		int i = 0;
		
		bool removed = false;
		
		for(i = 0;i<levelTerrains.Count;i++)
		{
			if(
					levelTerrains[i].IsReaded() &&
					levelTerrains[i].HasBeenPainted()
				)
			{
				bool auxRemove = levelTerrains[i].RemovePaintings(
						removePaintingMode, 
						removeQuad, 
						usePainting, 
						brushSizeMargin, 
						radiumToUseInsteadQuad, 
						logicToRemovePaints, 
						createParticleWhenRemovingQuad, 
						removeOnlyOneColor, 
						colorToRemove
					);
				
				removed = removed || auxRemove;
			}
		}
		
		return removed;
	}
	
	/// <summary>
	/// Stops at the first read and painted terrain that reports paint within the radius.
	/// </summary>
	public bool HasPaintingInsideRadium(Vector3 center, float radium)
	{
		int i = 0;
		bool has = false;
		
		for(i = 0;i<levelTerrains.Count && !has;i++)
		{
			if(
					levelTerrains[i].IsReaded() &&
					levelTerrains[i].HasBeenPainted()
				)
			{
				has = levelTerrains[i].HasPaintingInsideRadium(center, radium);
			}
		}
		
		return has;
	}

	
	/// <summary>
	/// The new colour only reaches lastSpriteColor when the colour of the current stroke is neither
	/// NonTraspasableNonPaintable nor Black.
	/// </summary>
	public void FastAccessChangeColor(TerrainColor terrainColor)
	{
		//painting rule
		if(spritePaintedColor != TerrainColor.NonTraspasableNonPaintable && spritePaintedColor != TerrainColor.Black)
			lastSpriteColor = terrainColor;	
	}
	
	/// <summary>
	/// True until the first touch after level start or a checkpoint return; it forces that touch to
	/// begin a new stroke.
	/// </summary>
	bool firstTouch;
	
	/// <summary>
	/// Paints one touch sample of a stroke. The magenta flag is kept only when the finger has not
	/// moved since the previous sample.
	/// </summary>
	public void PaintNextTouch(float screenX, float screenY, bool newLine)
	{
		Vector2 terrainPixel = Vector2.zero; 
		
		brushManager.SetHasPaintedOnMagenta(screenX == lastScreenX && screenY == lastScreenY && brushManager.HasPaintedOnMagenta());
		
		spritePaintedColor = brushManager.GetSelectedBrushTerrainColor();
		
		lastScreenX = screenX;
		lastScreenY = screenY;
		hasTouchedPaintable = false;
		
		Camera currentCamera = gameCamera.GetComponent<Camera>();
		Vector3 worldPoint = currentCamera.ScreenToWorldPoint(new Vector3(screenX, screenY, 0));
		
		if(newLine)
		{
			EndCurrentPaint();
		}
		
		// The previous terrain is passed as a hint so that terrain and its connections are tested
		// first. A stroke is treated as new when asked, when there was no previous terrain, or on
		// the first touch.
		VD_Terrain terrain = CalculateCurrentTerrain((Vector3)worldPoint, lastTerrainPainted, ref terrainPixel);
		newLine = (newLine || lastTerrainPainted == null || firstTouch);
		
		// The previous touch's result is carried only while the stroke stays on the same terrain.
		hasTouchedPaintableLastTimePainted = (hasTouchedPaintableLastTimePainted && lastTerrainPainted != null && lastTerrainPainted == terrain);
		
		// A touched terrain that is not yet read is read in full at once, so the paint below can
		// apply in the same call.
		if(terrain != null && !terrain.IsReaded())
		{
			terrain.ForceLoadEntireTerrain();
		}
		
		if(terrain != null && terrain.IsReaded())
		{
			if(newLine || lastTerrainPainted == terrain)
			{
					hasTouchedPaintable = terrain.PaintTouch((int)terrainPixel.x, (int)terrainPixel.y, newLine, hasTouchedPaintableLastTimePainted, ref spritePaintedColor, lastSpriteColor);
			}
			else
			{
				//we need to find the bounds between terrains

				TerrainColor terrainColor = brushManager.GetSelectedBrushTerrainColor();
				
				// The stroke moved from lastTerrainPainted into another terrain. It is split into
				// the end of the old stroke at the old border, a new stroke at the new border, and
				// then the current point.
				Vector2 terrainPixelInLastTerrain = Vector2.zero;
				Vector2 terrainPixelInTerrain = Vector2.zero;
				
				Vector3 dir = worldPoint - lastWorldPoint;
				dir.Normalize();
				
				Vector3 currentWorldPoint2 = lastWorldPoint;
				
				// Walks from the previous point in steps of one world unit along the stroke, then
				// steps back once to land inside the old quad. Example: from (0,0) toward (5,0)
				// with the old quad ending at x 2.5, the walk stops at 3 and backs up to 2. The
				// zero-direction check stops the walk when both points coincide.
				while(lastTerrainPainted.quad.IsPointInsideQuad(currentWorldPoint2) && dir != Vector3.zero)
				{
					currentWorldPoint2 += dir;
				}
				
				currentWorldPoint2 -= dir;
				
				Vector3 lastTerrainBorderWorldPoint = currentWorldPoint2;
				
				CalculateCurrentTerrain(lastTerrainBorderWorldPoint, lastTerrainPainted, ref terrainPixelInLastTerrain);
				
				// Continues until the point lies inside the new terrain's quad, then steps one
				// more unit to land clearly inside it.
				while(!terrain.quad.IsPointInsideQuad(currentWorldPoint2) && dir != Vector3.zero)
				{
					currentWorldPoint2 += dir;
				}
				
				currentWorldPoint2 += dir;
				
				Vector3 terrainBorderWorldPoint = currentWorldPoint2;
				
				CalculateCurrentTerrain(terrainBorderWorldPoint, terrain, ref terrainPixelInTerrain);
				
				// All three calls share terrainColor by reference, and spritePaintedColor is not
				// updated in this branch.
				hasTouchedPaintable = lastTerrainPainted.PaintTouch((int)terrainPixelInLastTerrain.x, (int)terrainPixelInLastTerrain.y, false, hasTouchedPaintableLastFrame, ref terrainColor, lastSpriteColor);
				terrain.PaintTouch((int)terrainPixelInTerrain.x, (int)terrainPixelInTerrain.y, true, hasTouchedPaintableLastTimePainted, ref terrainColor, lastSpriteColor);
				terrain.PaintTouch((int)terrainPixel.x, (int)terrainPixel.y, false, hasTouchedPaintableLastFrame, ref terrainColor, lastSpriteColor);
			}
		}
		
		// Stored after painting so the next call can detect a crossing and walk from this point.
		lastWorldPoint = worldPoint;
		
		lastTerrainPainted = terrain;
		
		firstTouch = false;
		
		brushManager.ShowPaintingParticleEffect(new Vector3(worldPoint.x, worldPoint.y, 0f), spritePaintedColor, newLine);
		
		hasTouchedPaintableLastTimePainted = hasTouchedPaintable;
		lastSpriteColor = spritePaintedColor;
	}
	
	/// <summary>
	/// The caller's list is cleared first, then filled in levelTerrains order with every terrain
	/// whose quad overlaps the given quad.
	/// </summary>
	public void CalculateOverlappingTerrains(VD_Quad quad, ref List<VD_Terrain> listOfTerrains)
	{
		listOfTerrains.Clear();
		for(int i=0;i<levelTerrains.Count;i++)
		{
			if(quad.Overlaps(levelTerrains[i].quad))
			{	
				listOfTerrains.Add(levelTerrains[i]);
			}
		}
	}
	
	/// <summary>
	/// Compares distances to quad centres; on a tie the lower index wins. It returns null when the
	/// level has no terrains.
	/// </summary>
	public VD_Terrain CalculateNearestTerrain(Vector3 position)
	{
		int res = -1;
		float currentClosestDistance = float.PositiveInfinity;
		
		float dist;
		for(int i=0;i<levelTerrains.Count;i++)
		{
			dist = Vector3.Distance(position, levelTerrains[i].quad.center);
			if(dist < currentClosestDistance)
			{
				currentClosestDistance = dist;
				res = i;
			}
		}
		
		if(res != -1)
		{
			return levelTerrains[res];	
		}
		else
			return null;
	}
	
	/// <summary>
	/// With a hint, it tests the hint, then the hint's connections, then falls back to a full scan
	/// through a single recursive call with null. Without a hint, it returns the first terrain in
	/// list order that contains the point. terrainPixel is written only when a terrain is found, so
	/// callers should initialize it.
	/// </summary>
	public VD_Terrain CalculateCurrentTerrain(Vector3 position, VD_Terrain currentTerrain, ref Vector2 terrainPixel)
	{
		VD_Terrain res = null;
		Vector2 aux = Vector2.zero;
		
		
		if(currentTerrain == null)
		{
			bool foundTerrain = false;
			for(int i=0;i<levelTerrains.Count && !foundTerrain;i++)
			{
				foundTerrain = levelTerrains[i].IsInsideTerrain(position, ref aux);
				if(foundTerrain)
					res = levelTerrains[i];
			}
		}
		else
		{
			bool foundTerrain = false;
			
			foundTerrain = currentTerrain.IsInsideTerrain(position, ref aux);
			if(foundTerrain)
				res = currentTerrain;
			
			for(int i=0;i<currentTerrain.terrainConnections.Count && !foundTerrain;i++)
			{
				foundTerrain = currentTerrain.terrainConnections[i].IsInsideTerrain(position, ref aux);
				if(foundTerrain)
					res = currentTerrain.terrainConnections[i];
			}
			
			if(!foundTerrain)
				res = CalculateCurrentTerrain(position, null, ref aux);
		}
		// Uses Unity's object truth test, so a destroyed terrain is returned as null.
		if(!res)
			res = null;
		else
			terrainPixel = aux;
		
		return res;
	}

	private TerrainColor lastSpriteColor;
	private bool hasTouchedPaintableLastTimePainted = false;
	
	/// <summary>
	/// Returns a unit z vector pointing toward the manager's own z plane. A point exactly on that
	/// plane gets -z.
	/// </summary>
	public Vector3 CalculateRaycastDirection(Vector3 position)
	{
		Vector3 res;
		
		if(position.z < transform.position.z)
			res = new Vector3(0f,0f, 1f);
		else
			res = new Vector3(0f,0f, -1f);
		return res;
	}
	
	
    /// <summary>
    /// Links the new terrain both ways with each existing terrain whose quad is within
    /// connectionBorder of it, unless the pair is listed as disabled. The id is the index the
    /// terrain is about to take.
    /// </summary>
    public void AddTerrain(VD_Terrain terrain)
	{
		for(int i=0;i<levelTerrains.Count;i++)
		{
			if(TerrainConnectionIsPossible(levelTerrains[i], terrain) && levelTerrains[i].quad.Overlaps(terrain.quad, connectionBorder, connectionBorder))
			{
				terrain.AddConnection(levelTerrains[i]);
				levelTerrains[i].AddConnection(terrain);
			}
		}
		
		terrain.id = levelTerrains.Count;
		
		levelTerrains.Add(terrain);
	}
	
	/// <summary>
	/// Any matching entry in the disabled list forbids the connection; with an empty list every
	/// pair is allowed.
	/// </summary>
	private bool TerrainConnectionIsPossible(VD_Terrain terrain1, VD_Terrain terrain2)
	{
		bool isPossible = true;
		for(int i=0;i<levelDisabledTerrainConnections.Count && isPossible;i++)
		{
			if(levelDisabledTerrainConnections[i].IsTerrainPair(terrain1, terrain2))
					isPossible = false;
		}
		return isPossible;
	}
	
	public bool HasTouchedPaintableLastFrame()
	{
		return hasTouchedPaintableLastFrame;
	}
	
	/// <summary>
	/// Objects enabled this frame keep the collisions added by CheckCollisionsForNewEnabledObject
	/// until the next object pass clears their flag.
	/// </summary>
	private void ResetAllCollisionsWithObjects()
	{
		for(int i=0;i<enabledPhysicsObjects.Count;i++)
		{
			if(!enabledPhysicsObjects[i].enabledThisFrame)
				enabledPhysicsObjects[i].collisionInfo.ResetCollisionsWithObjects();	
		}
	}
	
	public void UnMarkAllPhysicsObjects()
	{
		for(int i=0;i<enabledPhysicsObjects.Count;i++)
		{
			enabledPhysicsObjects[i].marked = false;
		}
	}
	
	/// <summary>
	/// Refuses when either object ignores object collisions and neither is a trigger, when either
	/// lists the other's layer as excluded, or when both are the same instance. The checks cover
	/// both objects.
	/// </summary>
	private bool CanCollisionPrecalculate(VD_Physics obj1, VD_Physics obj2)
	{
		bool can = true;
		if(obj1.ignoreObjectCollisions && !obj1.IsTrigger() && !obj2.IsTrigger())
			return false;
		
		if(obj1.doNotCollisionWith.Contains(obj2.GetCollisionLayer()))
			return false;
		
		if(obj1.GetInstanceID() == obj2.GetInstanceID())
			return false;
		
		if(obj2.ignoreObjectCollisions && !obj2.IsTrigger() && !obj1.IsTrigger())
			return false;
			
		if(obj2.doNotCollisionWith.Contains(obj1.GetCollisionLayer()))
			return false;
		
		if(obj2.GetInstanceID() == obj1.GetInstanceID())
			return false;
		
		return can;
	}
	
	/// <summary>
	/// Only mainP receives the collision it finds; c records its own when it is the outer object.
	/// Self pairs are skipped through the false self key. Solid pairs are tested only when neither
	/// object was enabled this frame. A trigger mainP is told about each overlapping solid c. No
	/// other pairing of trigger and solid is tested.
	/// </summary>
	private void CheckPhysicsObjectsCollisionsAndResolve()
	{
		for(int i=0;i<enabledPhysicsObjects.Count;i++)
		{
			VD_Physics mainP = enabledPhysicsObjects[i];
			if(mainP.HasToCheckCollisions() && mainP.IsEnabled())
			{
				for(int j=0;j<enabledPhysicsObjects.Count;j++)
				{
					VD_Physics c = enabledPhysicsObjects[j];
					
					if(!c.IsEnabled() || !canCollisionDictonary[mainP.id*maxKey+c.id])
						continue;
					
					if(!mainP.IsTrigger() && !c.IsTrigger())
					{
						if(!mainP.enabledThisFrame && !c.enabledThisFrame)
						{
							bool OverlapsFull = false;
							
							if(
								!OverlapsFull && 
								mainP.quad.Overlaps(c.quad, 0f, 0f, mainP.transform.position, c.transform.position)
							)
							{
								// Movement since the last step, used to tell which object
								// approached from which side.
								Vector3 distVecMainP = mainP.transform.position - mainP.GetLastPosition();
								Vector3 distVecC = c.transform.position - c.GetLastPosition();
								
								// Floor when mainP moved down at least as much as c, and its
								// previous bottom plus the margin was at or above c's current top.
								// Example: margin 1, previous bottom 8, c's top 7, so 9 >= 7 and
								// this is a floor contact. Each continue jumps to the next c.
								if(
									(distVecMainP.y <= distVecC.y) && 
									mainP.GetLastPosition().y + mainP.quad.bottomBound + objectCollisionMargin >= c.quad.topBound + c.transform.position.y
								)
								{
									if(!mainP.disableCollisionsFromFloor)
										mainP.AddCollisionWithObject(Direction.Floor, c);
									OverlapsFull = true;
									continue;
								}
								// Roof case; it is the mirror of the floor test, and here c's
								// floor-disable flag decides whether it is recorded.
								if(
									(distVecMainP.y >= distVecC.y) && 
									mainP.GetLastPosition().y + mainP.quad.topBound - objectCollisionMargin <= c.quad.bottomBound + c.transform.position.y
								)
								{
									if(!c.disableCollisionsFromFloor)
										mainP.AddCollisionWithObject(Direction.Roof, c);
									OverlapsFull = true;
									continue;
								}
								if(
									(distVecMainP.x <= distVecC.x) && 
									mainP.GetLastPosition().x + mainP.quad.leftBound + objectCollisionMargin >= c.quad.rightBound + c.transform.position.x
								)
								{
									mainP.AddCollisionWithObject(Direction.Left, c);
									OverlapsFull = true;
									continue;
								}
								if(
									(distVecMainP.x >= distVecC.x) && 
									mainP.GetLastPosition().x + mainP.quad.rightBound - objectCollisionMargin <= c.quad.leftBound + c.transform.position.x
								)
								{
									mainP.AddCollisionWithObject(Direction.Right, c);
									OverlapsFull = true;
									continue;
								}
							}
							
							// Reached when no side was decided from the current overlap. These
							// swept tests accept contacts where the edges crossed between steps
							// with overlap on the other axis at both positions, which catches fast
							// objects that passed the overlap test.
							if(!OverlapsFull)
							{
								if(mainP.quad.OverlapsX(c.quad, 0f, 0f, mainP.GetLastPosition(), c.GetLastPosition()) && 
									mainP.quad.OverlapsX(c.quad, 0f, 0f, mainP.transform.position, c.transform.position) && 
									mainP.GetLastBottomCenterPosition().y + objectCollisionMargin >= c.GetLastTopCenterPosition().y && 
									mainP.GetBottomCenterPosition().y - objectCollisionMargin <= c.GetTopCenterPosition().y && 
									mainP.GetVelocity().y <= c.GetVelocity().y
								)
								{
									if(!mainP.disableCollisionsFromFloor)
										mainP.AddCollisionWithObject(Direction.Floor, c);
								}
								else if(
									mainP.quad.OverlapsX(c.quad, 0f, 0f, mainP.GetLastPosition(), c.GetLastPosition()) && 
									mainP.quad.OverlapsX(c.quad, 0f, 0f, mainP.transform.position, c.transform.position) && 
									c.GetLastBottomCenterPosition().y + objectCollisionMargin >= mainP.GetLastTopCenterPosition().y && 
									c.GetBottomCenterPosition().y - objectCollisionMargin <= mainP.GetTopCenterPosition().y && 
									c.GetVelocity().y <= mainP.GetVelocity().y
								)
								{
									if(!c.disableCollisionsFromFloor)
										mainP.AddCollisionWithObject(Direction.Roof, c);
								}
								else if(
									mainP.quad.OverlapsY(c.quad, 0f, 0f, mainP.GetLastPosition(), c.GetLastPosition()) && 
									mainP.quad.OverlapsY(c.quad, 0f, 0f, mainP.transform.position, c.transform.position)
								)
								{
									// Left when mainP's left edge was right of c's right edge last
									// step and is now left of it; Right is the mirror. Otherwise
									// nothing is recorded.
									if(mainP.GetLastCenterLeftPosition().x >= c.GetLastCenterRightPosition().x && mainP.GetCenterLeftPosition().x < c.GetCenterRightPosition().x)
										mainP.AddCollisionWithObject(Direction.Left, c);
									else if(c.GetLastCenterLeftPosition().x >= mainP.GetLastCenterRightPosition().x && c.GetCenterLeftPosition().x < mainP.GetCenterRightPosition().x)
										mainP.AddCollisionWithObject(Direction.Right, c);	
								}
							}
						}
					}
					else if(mainP.IsTrigger() && !c.IsTrigger())
					{
						if(mainP.quad.Overlaps(c.quad, 0f, 0f, mainP.transform.position, c.transform.position))
							mainP.NotifyOverlaping(c);
					}
						
				}
			}
			
			// Cleared after this object's own pass, so objects later in the sorted order already
			// treat it as an ordinary solid this step.
			enabledPhysicsObjects[i].enabledThisFrame = false;
		}
	}
	
	/// <summary>
	/// Every list is scanned, so a removed or disabled object leaves no stale contact on any other
	/// object.
	/// </summary>
	public void RemoveCollisionsWithThisObjectFromOtherObjects(VD_Physics physics)
	{
		for(int i=0;i<enabledPhysicsObjects.Count;i++)
		{
			RemoveCollisionsWithThisObjectFromObject(enabledPhysicsObjects[i], physics);
		}
		for(int i=0;i<disabledPhysicsObjects.Count;i++)
		{
			RemoveCollisionsWithThisObjectFromObject(disabledPhysicsObjects[i], physics);
		}
		for(int i=0;i<sleepingPhysicsObjects.Count;i++)
		{
			RemoveCollisionsWithThisObjectFromObject(sleepingPhysicsObjects[i], physics);
		}
	}
	
	/// <summary>
	/// Only sides reporting a collision are scanned. The index steps back after each RemoveAt so
	/// the element that shifted into place is still checked.
	/// </summary>
	private void RemoveCollisionsWithThisObjectFromObject(VD_Physics t, VD_Physics physics)
	{
		if(t.collisionInfo != null)
		{
			if(t.collisionInfo.Floor != null && t.collisionInfo.Floor.HasCollided())
			{
				for(int i=0;i<t.collisionInfo.Floor.collisionsWithObjects.Count;i++)
				{
					if(t.collisionInfo.Floor.collisionsWithObjects[i].otherObject == physics)
					{
						t.collisionInfo.Floor.collisionsWithObjects.RemoveAt(i);
						i--;
					}
				}
			}
			if(t.collisionInfo.Roof != null && t.collisionInfo.Roof.HasCollided())
			{
				for(int i=0;i<t.collisionInfo.Roof.collisionsWithObjects.Count;i++)
				{
					if(t.collisionInfo.Roof.collisionsWithObjects[i].otherObject == physics)
					{
						t.collisionInfo.Roof.collisionsWithObjects.RemoveAt(i);
						i--;
					}
				}
			}
			if(t.collisionInfo.Left != null && t.collisionInfo.Left.HasCollided())
			{
				for(int i=0;i<t.collisionInfo.Left.collisionsWithObjects.Count;i++)
				{
					if(t.collisionInfo.Left.collisionsWithObjects[i].otherObject == physics)
					{
						t.collisionInfo.Left.collisionsWithObjects.RemoveAt(i);
						i--;
					}
				}
			}
			if(t.collisionInfo.Right != null && t.collisionInfo.Right.HasCollided())
			{
				for(int i=0;i<t.collisionInfo.Right.collisionsWithObjects.Count;i++)
				{
					if(t.collisionInfo.Right.collisionsWithObjects[i].otherObject == physics)
					{
						t.collisionInfo.Right.collisionsWithObjects.RemoveAt(i);
						i--;
					}
				}
			}
			
		}
	}
	
	/// <summary>
	/// True only for an object in the sleeping list that also reports itself enabled.
	/// </summary>
	public bool IsSleeping(VD_Physics p)
	{
		return sleepingPhysicsObjects.Contains(p) && p.IsEnabled();
	}
	
	/// <summary>
	/// Registration runs when the object has no id or its self key is missing. An object already
	/// enabled or sleeping stays where it is. Otherwise it leaves the disabled list and is appended
	/// to the enabled list.
	/// </summary>
	public void EnablePhysicsObject(VD_Physics p)
	{
		// InitializeLevel forgets the collisions of the objects made before it (a minigame's pools).
		if(p.id == -1 || !canCollisionDictonary.ContainsKey(p.id*maxKey+p.id))
		{
			SetIDAndPrecalculateCollisions(p);
		}
		
		if(!enabledPhysicsObjects.Contains(p) && !sleepingPhysicsObjects.Contains(p))
		{
			disabledPhysicsObjects.Remove(p);
			enabledPhysicsObjects.Add(p);
		}
	}
	
	/// <summary>
	/// Records mutual side contacts with each enabled solid the new object already overlaps. The
	/// object whose centre is further left gets Right, and an equal x counts p as the left one.
	/// Setting enabledThisFrame keeps these contacts through the next reset and skips the usual
	/// solid tests for p until its own pass.
	/// </summary>
	public void CheckCollisionsForNewEnabledObject(VD_Physics p)
	{
		for(int j=0;j<enabledPhysicsObjects.Count;j++)
		{
			VD_Physics mainP = p;
			VD_Physics c = enabledPhysicsObjects[j];
			
			if(!c.IsEnabled() || !canCollisionDictonary[mainP.id*maxKey+c.id])
				continue;
			
			if(!mainP.IsTrigger() && !c.IsTrigger())
			{
				if(mainP.quad.Overlaps(c.quad, 0f, 0f, mainP.transform.position, c.transform.position))
				{
					if(mainP.GetCenterPosition().x <= c.GetCenterPosition().x)
					{
						c.AddCollisionWithObject(Direction.Left, mainP);
						mainP.AddCollisionWithObject(Direction.Right, c);
					}
					else
					{
						c.AddCollisionWithObject(Direction.Right, mainP);
						mainP.AddCollisionWithObject(Direction.Left, c);
					}
				}
			}
		}
		
		p.enabledThisFrame = true;
	}
	
	/// <summary>
	/// Moves the object into the disabled list from whichever other list held it; an object already
	/// disabled is left alone.
	/// </summary>
	public void DisablePhysicsObject(VD_Physics p)
	{
		if(!disabledPhysicsObjects.Contains(p))
		{
			disabledPhysicsObjects.Add(p);
			
			enabledPhysicsObjects.Remove(p);
			sleepingPhysicsObjects.Remove(p);
			
		}
	}
	
	/// <summary>
	/// Gates brown updates in DoNextMovement and UpdateDisabledObjects; Reset turns it on.
	/// </summary>
	private bool canUpdateBrownStuff = false;
	
	public void SetCanUpdateBrownStuff(bool canUpdate)
	{
		canUpdateBrownStuff = canUpdate;	
	}
	
	/// <summary>
	/// The move is skipped on unread terrain, but the status updates still run. The terrain is
	/// recalculated only when the position differs from the last stored position.
	/// </summary>
	public void DoNextMovement(VD_Physics p)
	{
		p.UpdateBounceStuff();
		if(!p.IsOnNotReadedTerrain())
		{
			p.Move();
		}
		if(p.transform.position != p.GetLastPosition())
		{
			p.CalculateCurrentTerrain();	
		}
		
		p.UpdateOutSideTerrainStatus();
		if(canUpdateBrownStuff)
			p.UpdateBrownStuff();
		p.UpdatePushingStuff();
		p.UpdateIceStuff();
	}
	
	/// <summary>
	/// Disabled objects still advance their red counter and, when allowed, brown state; particles
	/// are detached from them each frame.
	/// </summary>
	private void UpdateDisabledObjects()
	{
		for(int i=0;i<disabledPhysicsObjects.Count;i++)
		{
			disabledPhysicsObjects[i].UpdateRedCounter();
			
			if(canUpdateBrownStuff)
				disabledPhysicsObjects[i].UpdateBrownStuff();
			
			disabledPhysicsObjects[i].ForceUnAttachAllParticles();
		}
	}
	
	/// <summary>
	/// Removes the object from all three lists; its collision entries remain in the table.
	/// </summary>
	public void RemovePhysicsObjectFromManager(VD_Physics physicsToRemove)
	{
		enabledPhysicsObjects.Remove(physicsToRemove);	
		sleepingPhysicsObjects.Remove(physicsToRemove);	
		disabledPhysicsObjects.Remove(physicsToRemove);	
	}
	
	public void EndLevel()
	{
		enabledPhysicsObjects.Clear();
		disabledPhysicsObjects.Clear();
		sleepingPhysicsObjects.Clear();
	}
	
	/// <summary>
	/// First pass puts an enabled object to sleep when it is on unread terrain or at least
	/// physicsUpdateRadium from the born, unless it disables auto sleeping. Second pass wakes any
	/// sleeper within the radius, or with auto sleep disabled, after recalculating its terrain.
	/// Example: with radius 1000 an object at 1000 sleeps and one at 999.9 wakes. An object moved
	/// for unread terrain but within the radius therefore wakes in the same call, now at the end of
	/// the enabled list.
	/// </summary>
	private void UpdateSleepingObjects()
	{
		int i=0;
		for(;i<enabledPhysicsObjects.Count;i++)
		{
			if(!enabledPhysicsObjects[i].disableAutoSleeping)
			{
				if(enabledPhysicsObjects[i].IsOnNotReadedTerrain() || Vector3.Distance(enabledPhysicsObjects[i].transform.position, gameWorldManager.GetBornPosition()) >= physicsUpdateRadium)
				{
					sleepingPhysicsObjects.Add(enabledPhysicsObjects[i]);
					enabledPhysicsObjects.RemoveAt(i);
					i--;
				}
			}
		}
		
		i=0;
		
		for(;i<sleepingPhysicsObjects.Count;i++)
		{
			// Sleepers that are off every terrain still update their outside-terrain state.
			if(sleepingPhysicsObjects[i].IsNotOnTerrain())
			{
				sleepingPhysicsObjects[i].UpdateOutSideTerrainStatus();	
			}
			
			if(sleepingPhysicsObjects[i].disableAutoSleeping || Vector3.Distance(sleepingPhysicsObjects[i].transform.position, gameWorldManager.GetBornPosition()) < physicsUpdateRadium)
			{
				sleepingPhysicsObjects[i].CalculateCurrentTerrain();
				
				enabledPhysicsObjects.Add(sleepingPhysicsObjects[i]);
				sleepingPhysicsObjects.RemoveAt(i);
				i--;
			}
		}
	}
	
	/// <summary>
	/// Called at the end of each UpdatePhysics, so the yellow count covers the work done between
	/// two physics calls.
	/// </summary>
	public void UpdateYellowPaintingsStuff()
	{
		numberOfYellowIterationsThisFrame = 0;
	}
	
	/// <summary>
	/// Shifts this frame's touch and deletion flags into their last-frame copies before new
	/// painting can set them.
	/// </summary>
	public void Update()
	{		
		if(!canStartUpdating)
			return;
		
		hasTouchedPaintableLastFrame = hasTouchedPaintable;
		hasTouchedPaintable = false;
		
		hasDeletedAllPaintingsLastFrame = hasDeletedAllPaintingsThisFrame;
		hasDeletedAllPaintingsThisFrame = false;
	}
	
	private TerrainColor spritePaintedColor;
	
	private int numberOfYellowIterationsThisFrame = 0;

	public void IncreaseYellowIterationsThisFrame()
	{
		numberOfYellowIterationsThisFrame++;
	}
	
	public int GetNumberOfYellowIterationsThisFrame()
	{
		return (numberOfYellowIterationsThisFrame);
	}
	
	/// <summary>
	/// The order matters. Stale object contacts are cleared first, then the lists are rebalanced.
	/// The born is moved before terrain loading so the pool follows its new terrain this same step.
	/// Then the other objects are moved, sorted and tested against terrain, and only then against
	/// each other. Control state is updated last. Frames over the delta limit skip the step and
	/// count toward raising the limit.
	/// </summary>
	public void UpdatePhysics()
	{
		if(menuManager.IsPlayingGameState())
		{
			if(Time.deltaTime <= mCurrentTimeToUpdatePhysics )
			{
				if(debuggingPhysics)
					pro.StartSection("PMU");
				
				if(debuggingPhysics)
					pro.StartSection("PMU - ResetAllCollisionsWithObjects");
				ResetAllCollisionsWithObjects();
				if(debuggingPhysics)
					pro.EndSection("PMU - ResetAllCollisionsWithObjects");
				
				if(debuggingPhysics)
					pro.StartSection("PMU - UpdateSleepingObjects");
				UpdateSleepingObjects();
				UpdateDisabledObjects();
				if(debuggingPhysics)
					pro.EndSection("PMU - UpdateSleepingObjects");
				
				if(debuggingPhysics)
					pro.StartSection("PMU - UpdateBorn");
				// In the playing state the born is assumed to exist; it is moved alone here and
				// excluded by instance id from the loop below.
				if(gameWorldManager.GetBorn().GetBornPhysics().CanMove())
					DoNextMovement(gameWorldManager.GetBorn().GetBornPhysics());
				if(debuggingPhysics)
					pro.EndSection("PMU - UpdateBorn");
				
				if(debuggingPhysics)
					pro.StartSection("PMU - UpdateDynamicTerrainLoading");
				UpdateDynamicTerrainLoading();
				if(debuggingPhysics)
					pro.EndSection("PMU - UpdateDynamicTerrainLoading");
				
				if(debuggingPhysics)
					pro.StartSection("PMU - Move and Calculate Terrain");
				for(int i=0;i<enabledPhysicsObjects.Count;i++)
				{
					if(enabledPhysicsObjects[i].CanMove() && enabledPhysicsObjects[i].GetInstanceID() != gameWorldManager.GetBorn().GetBornPhysics().GetInstanceID())
					{
						if(enabledPhysicsObjects[i].IsOnReadedTerrain() || enabledPhysicsObjects[i].IsNotOnTerrain())
							DoNextMovement(enabledPhysicsObjects[i]);
					}
				}
				if(debuggingPhysics)
					pro.EndSection("PMU - Move and Calculate Terrain");
				
				if(debuggingPhysics)
					pro.StartSection("PMU - Sort");
				// Objects are checked in ascending CalculateCheckCollisionsOrder. List.Sort is not
				// stable, so objects with equal keys can swap places between frames. The key is
				// recomputed on each comparison.
				enabledPhysicsObjects.Sort(
					delegate(VD_Physics e1, VD_Physics e2)
					{ 
						return e1.CalculateCheckCollisionsOrder().CompareTo(e2.CalculateCheckCollisionsOrder());	
					});
				if(debuggingPhysics)
					pro.EndSection("PMU - Sort");
				
				if(debuggingPhysics)
					pro.StartSection("PMU - CheckCollisionsWithTerrain");
				for(int i=0;i<enabledPhysicsObjects.Count;i++)
				{
					// Objects on unread terrain, or set to ignore terrain, have their terrain
					// contacts cleared instead of checked.
					if((enabledPhysicsObjects[i].IsOnReadedTerrain() || enabledPhysicsObjects[i].IsNotOnTerrain()) && !enabledPhysicsObjects[i].ignoreTerrainCollisions)
						enabledPhysicsObjects[i].CheckCollisionsWithTerrain();
					else
						enabledPhysicsObjects[i].ResetAllCollisionsWithTerrain();
				}
				if(debuggingPhysics)
					pro.EndSection("PMU - CheckCollisionsWithTerrain");
				
				if(debuggingPhysics)
					pro.StartSection("PMU - Object Collisions");
				CheckPhysicsObjectsCollisionsAndResolve();
				if(debuggingPhysics)
					pro.EndSection("PMU - Object Collisions");
				
				if(debuggingPhysics)
					pro.StartSection("PMU - Update Control Vars");
				for(int i=0;i<enabledPhysicsObjects.Count;i++)
				{
					if(enabledPhysicsObjects[i].IsOnReadedTerrain() || enabledPhysicsObjects[i].IsNotOnTerrain())
					{
						enabledPhysicsObjects[i].UpdateControlVars();
						enabledPhysicsObjects[i].UpdateGraphicsDisplacement();
					}
				}
				if(debuggingPhysics)
					pro.EndSection("PMU - Update Control Vars");
				
				// Only the playing state advances the current screen after the step.
				screenManager.UpdateCurrentScreen();
			}
			else
			{
				mCurrentFrames++;
	            if(mCurrentFrames > mFramesToChangeTime)
	            {
	                mCurrentTimeToUpdatePhysics += 0.1f;
	                mCurrentFrames = 0;
	            }
			}
			
		}
		else if(menuManager.GetGameState() == GameState.Minigame)
		{
			// The minigame step skips sleeping, born handling, terrain loading and the screen
			// update, and moves every enabled object that can move, the born included.
			if(Time.deltaTime <= mCurrentTimeToUpdatePhysics)
			{
				ResetAllCollisionsWithObjects();
				
				for(int i=0;i<enabledPhysicsObjects.Count;i++)
				{
					if(enabledPhysicsObjects[i].CanMove())
					{
						if(enabledPhysicsObjects[i].IsOnReadedTerrain() || enabledPhysicsObjects[i].IsNotOnTerrain())
							DoNextMovement(enabledPhysicsObjects[i]);	
					}
				}
				
				enabledPhysicsObjects.Sort(
					delegate(VD_Physics e1, VD_Physics e2)
					{ 
						return e1.CalculateCheckCollisionsOrder().CompareTo(e2.CalculateCheckCollisionsOrder());	
					}
				);
				
				for(int i=0;i<enabledPhysicsObjects.Count;i++)
				{
					if((enabledPhysicsObjects[i].IsOnReadedTerrain() || enabledPhysicsObjects[i].IsNotOnTerrain()) && !enabledPhysicsObjects[i].ignoreTerrainCollisions)
					{
						enabledPhysicsObjects[i].CheckCollisionsWithTerrain();
					}
					else
						enabledPhysicsObjects[i].ResetAllCollisionsWithTerrain();
				}
				
				CheckPhysicsObjectsCollisionsAndResolve();
				
				for(int i=0;i<enabledPhysicsObjects.Count;i++)
				{
					if(enabledPhysicsObjects[i].IsOnReadedTerrain() || enabledPhysicsObjects[i].IsNotOnTerrain())
					{
						enabledPhysicsObjects[i].UpdateControlVars();
						enabledPhysicsObjects[i].UpdateGraphicsDisplacement();
					}
				}
			}
			else
			{
				mCurrentFrames++;
	            if(mCurrentFrames > mFramesToChangeTime)
	            {
	                mCurrentTimeToUpdatePhysics += 0.1f;
	                mCurrentFrames = 0;
	            }
			}
		}
		
		// Runs even when the step was skipped or the game is in neither state, so the yellow
		// counter is reset on every call.
		UpdateYellowPaintingsStuff();
	}
}
