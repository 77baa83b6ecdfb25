/*
 * Runs each gameplay scene from one long-lived component. Initialize caches the other managers'
 * static instances and must run before any level call. After a scene loads, InitializeLevel or
 * InitializeMenuMode sets up checkpoints, physics, brushes, logic objects, audio, particles and
 * camera in a fixed order, then resets the level to its checkpoint. Update advances camera,
 * physics, input, the player character ("born") and the sorted list of logic objects, and
 * LateUpdate carries out a level change that LoadLevel only schedules. Particles are pooled per
 * type and marked persistent so the pools survive scene changes, and game events go through the
 * profile manager, whose first-time events trigger follow-up unlocks in OnEventHappened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class VD_GameWorldManager : VD_Manager {

	/// <summary>
	/// Set in Awake, so it holds whichever instance woke most recently; nothing in this class
	/// clears it.
	/// </summary>
	public static VD_GameWorldManager Instance;
	
	public bool isJapaneseVersion = true;
	
	//Checkpoint
	protected VD_LogicCheckPoint currentCheckPoint;	
	
	//Born
	protected VD_LogicBorn born;
	
	//Managers
	protected VD_PhysicsManager physicsManager;
	/// <summary>
	/// This and the other manager references here are filled from each manager's static Instance in
	/// Initialize and stay null until then.
	/// </summary>
	protected VD_ScreenManager screenManager;
	protected VD_MenuManager menuManager;
	protected VD_HudManager hudManager;
	protected VD_BrushManager brushManager;
	protected VD_GameCamera gameCamera;
	protected VD_HudLoading hudLoading;
	protected VD_TextManager textManager;
	protected VD_ProfileManager profileManager;
	protected VD_InputManager inputManager;
	protected VD_AudioManager audioManager;
	protected VD_InAppPurchaseManager inAppPurchaseManager;
	protected VD_HudPalette hudPalette;
	protected VD_HudBetaDebug hudBetaDebug;
	protected VD_AddsManager adsManager;
	/// <summary>
	/// Built in Initialize with this manager passed in, then reset per level and ticked from Update
	/// only while the game is not paused.
	/// </summary>
	private AchievementChecker achievementChecker;
	
	//Debugging
	public bool debugging = true;
	public bool isBeta = true;
	public bool checkingZ = true;
	public bool allowCheats = true;
	public bool hideCursor = true;
	public bool forceNoSoundsBetweenLoads = true;
	public bool debuggingSounds = true;
	/// <summary>
	/// Copied into currentPhysicsFramesToSkip by ResetLevel. Update decrements first and runs
	/// physics only once the counter is zero, so with 2 the first Update after a reset skips
	/// physics and the second runs it.
	/// </summary>
	public int skipPhysicsFramesAtReset = 2;
	
	//Levels
	private String levelname = String.Empty;
	public bool autochangelevels;
	/// <summary>
	/// Picked by LoadLevel for the next scene, with tutorial taking precedence over challenge, or
	/// copied from debuggingLevelFlags in Initialize when debugging. CheckLevelFlags compares each
	/// flagged object's disabled list against it.
	/// </summary>
	LevelFlags currentLevelFlag;
	LevelTemperature levelTemperature;

	//Menus
	[NonSerialized] public bool isMenuMode;
	
	//Level Reset
	int currentPhysicsFramesToSkip;
	
	//Pause
	private bool isPaused;
	
	//Demo
	public bool isDemo;
	/// <summary>
	/// When set, Update compares the local clock with maxDate, which is built from day, month and
	/// year, and once it is past calls Application.Quit and clears canStartUpdating.
	/// </summary>
	public bool hasMaxDate;
	public bool autoChangeScreens;

	//Sound Volume
	public bool disableSoundVolumeModifications;

	//Max date
	public int day;
	public int month;
    public int year;
    private DateTime maxDate;
	
	//Flags for debugging
	public LevelFlags debuggingLevelFlags;
	
	//Happening stuff
	bool godModeActivated;
	bool isReturningToLastCheckPoint;
	bool isBornEnabled;
	private bool playedCocorainShotThisFrame;
	
	//Changing the level to challenge/normal mode
	bool activateChangeMode;

	/// <summary>
	/// A deferred sort request: AddLogicObject can set it, and UpdateLogic sorts once and clears
	/// it, so several additions in one frame cost a single sort.
	/// </summary>
	bool hasToSortLogicObjects;

	//Stuff created when we load the level
	public UnityEngine.Object paintElectricityPrefab;
	/// <summary>
	/// Each particle list is a pool holding every particle ever created for that type. Slots are
	/// reused when IsActive is false, and a new object is appended only when none is free.
	/// </summary>
	List<VD_LogicParticle> paintParticles;
	/// <summary>
	/// Count created once by InitializeLevelParticles on the first level initialized; the other
	/// preCreated counts below work the same way.
	/// </summary>
	public int preCreatedPaintParticles = 20;
	public UnityEngine.Object iceParticlePrefab;
	List<VD_LogicParticle> iceParticles;
	public int preCreatedIceParticles = 1;
	List<VD_LogicParticle> stickedFloorParticles;
	public int preCreatedStickedFloorParticles = 1;
	public UnityEngine.Object bounceParticlePrefab;
	List<VD_LogicParticle> bounceParticles;
	public int preCreatedBounceParticles = 1;
	public UnityEngine.Object stickedStartParticlePrefab;
	List<VD_LogicParticle> stickedParticles;
	public int preCreatedStickedParticles = 1;
	public UnityEngine.Object fireParticlePrefab;
	List<VD_LogicParticle> fireParticles;
	public int preCreatedFireParticles = 1;
	public UnityEngine.Object sparkParticlePrefab;
	List<VD_LogicParticle> sparkParticles;
	public int preCreatedSparkParticles = 0;
	public UnityEngine.Object jumpParticlePrefab;
	List<VD_LogicParticle> jumpParticles;
	public int preCreatedJumpParticles = 1;
	public UnityEngine.Object cursorParticlePrefab;
	List<VD_LogicParticle> cursorParticles;
	public int preCreatedCursorParticles = 10;	
	List<VD_Logic> logicObjects;
	/// <summary>
	/// loadAnotherLevel and endedSoundsAndEffects are set by LoadLevel and consumed by LateUpdate.
	/// addPalette is consumed by Update. changeSongAfterLoadLevel decides whether the song stops
	/// while objects are destroyed between levels.
	/// </summary>
	bool addPalette, loadAnotherLevel, endedSoundsAndEffects, changeSongAfterLoadLevel;
	/// <summary>
	/// Depth forced onto the born in InitializeLevel and used for the respawn position in
	/// ResetLevel.
	/// </summary>
	public float bornZ = -6.5f;
	public String firstLevel = "World00-Level01";
	public String lastLevel = "World05-LevelVoid";
	public String endDemoCutSceneLevel = "EndDemoCutScene";
	string loadLevelName;
	
	//Levels
	public String startingLevel = "Menu", addLevel = "AddsScreen";
	/// <summary>
	/// Toggled by UpdateChangeMode and read by LoadLevel to choose the flag the reloaded scene will
	/// use.
	/// </summary>
	bool challengeModeActivated;
	/// <summary>
	/// The hundreds part selects the world: 304 / 100 gives world 3 through integer division in
	/// GetWorld, GetWorldColor and the colour lookups.
	/// </summary>
	int currentLevelNumber;
    bool isTutorialLevel;
	/// <summary>
	/// demoLevels is scanned in Initialize for its largest entry, and IsDemoLevel checks it for
	/// membership.
	/// </summary>
	public int[] levelNumbers, demoLevels;
	public string[] levelNames;
	private string lastLevelPlayed;
    private int maxDemoLevel;

	bool hasPaintedOnMagenta;
	
	//Music
	bool isLoadingLevelAsync;
	
	//Next Level Starting GameState
	bool setNextLevelStartingGameState;
	/// <summary>
	/// Only meaningful while setNextLevelStartingGameState is true; the three-argument LoadLevel
	/// sets both.
	/// </summary>
	GameState nextLevelStartingGameState;
	
	/// <summary>
	/// Multiplied by a percentage in GetBurningColor, so 0.5 gives (0.3, 0, 0, 0).
	/// </summary>
	public Color burnColor = new Color(0.6f, 0f, 0f, 0f);
	
	/// <summary>
	/// Captured in SetBorn before god mode is applied, so SetGodMode triples and restores from the
	/// unboosted value instead of compounding on repeated toggles.
	/// </summary>
	float initialBornMaxSpeedX;
	
	/// <summary>
	/// Round-robin counter behind GetInitialToughUpdateFrame; numberOfToughUpdateFrames must be at
	/// least 1, because the modulo by zero would throw.
	/// </summary>
	int currentToughUpdateFrame;
	public int numberOfToughUpdateFrames = 5;
	
	//Backgorunds
	VD_LogicBackgorundManager backGorundManager;
	
	//Auto paints
	VD_LogicAutoPaintManager autoPaintManager;

	VD_SpawnerMagentaManager spawnerMagentaManager;
	
	//Game Colors
	VD_GameColors gameColors;
	
	//Pulse time to reset itself
	public float pulseTime;
	
	//Pulse Stuff
	float currentPulseTime = 0;
	/// <summary>
	/// True on the frame the accumulated time reaches pulseTime and right after ResetPulseTime.
	/// </summary>
	bool isPulseFrame;
	VD_Profiler pro;
	
	//Born types
	BornType currentBornType;
	
	//Time played
	float currentProfileTimePlayed = 0;
	
	//Rate App
	bool hasPromptedRateApplication;

	/// <summary>
	/// Starts as NonTraspasableNonPaintable in Initialize; this class only stores and returns it
	/// for other code.
	/// </summary>
	TerrainColor hasPaintedOnMagentaSpriteColor;
	
	//For the checkpoints effect
	bool checkPointIsPerformingRemovingAllPaintings; 
	int checkPointPerformingAllPaintingsId; 
	VD_LogicCheckPoint checkPointPerformingRemoveAllPaintings; 

    //Cleared all levels until last in challenge mode
    private bool doClearedLevelInChallengeModeAnimation;
    private bool doLastChallengeModeLevelAnimation;
    private int clearedLevelInChallengeModeAnimationNumber;
	
	//Last Born Reused.
	GameObject reusedBorn;
	BornType reusedBornType;

	public bool canPause;
	bool mFullscreen;
    bool hasToDoUnclockLastLevelAnimation;
    private VD_HudAchievementUnlocked hudAchievement;
	void Awake() {
		Instance = this;
	}
	
	public String GetLevelUNIQUEID() {
		return levelname;
	}
	
	public void SetLevelUNIQUEID(String id) {
		levelname = id;
	}

    private bool hasCreatedPersistentParticles;
	private Material worldPaintParticleMaterial;
	
    /// <summary>
    /// Needs the other managers' Awake to have set their static Instance first. Per-session state
    /// is reset here, helper managers are built, the expiry date is clamped into a valid calendar
    /// date, and the resolution benchmark is primed when no earlier result is stored.
    /// </summary>
    public override void Initialize () {
		
		base.Initialize();
		
		physicsManager = VD_PhysicsManager.Instance;
		screenManager = VD_ScreenManager.Instance;
		hudManager = VD_HudManager.Instance;
		brushManager = VD_BrushManager.Instance;
		hudLoading = VD_HudLoading.Instance;
		gameCamera = VD_GameCamera.Instance;
		menuManager = VD_MenuManager.Instance;
		textManager = VD_TextManager.Instance;
		profileManager = VD_ProfileManager.Instance;
		inputManager = VD_InputManager.Instance;
		audioManager = VD_AudioManager.Instance;
		inAppPurchaseManager = VD_InAppPurchaseManager.Instance;
		hudBetaDebug = VD_HudBetaDebug.Instance;
		adsManager = VD_AddsManager.Instance;
		hasToSortLogicObjects = false;
		hasCreatedPersistentParticles = false;
		
		hudBetaDebug.Initialize();
		
		hudPalette = VD_HudPalette.Instance;
        hudAchievement = VD_HudAchievementUnlocked.Instance;

		doClearedLevelInChallengeModeAnimation = false;
        doLastChallengeModeLevelAnimation = false;

        isBornEnabled = true;
        // Starts at 0, so an empty demoLevels leaves it 0 and CheckIfDemoEnded then treats any
        // positive level as beyond the demo.
        maxDemoLevel = 0;
        for (int i = 0; i < demoLevels.Length; i++)
        {
            if (maxDemoLevel < demoLevels[i])
            {
                maxDemoLevel = demoLevels[i];
            }
        }

        // Clamping keeps the DateTime constructor from throwing: month 13 becomes 12, and a day of
        // 31 in a 30-day month becomes 30.
        if (year<=0)
        {
            year = 1;
        }
        if (month<=0)
        {
            month = 1;
        }else if(month>12)
        {
            month = 12;
        }
        if(day<=0)
        {
            day = 1;
        }else if(day > DateTime.DaysInMonth(year, month))
        {
            day = DateTime.DaysInMonth(year, month);
        }
        // The constructed value is midnight at the start of that day, so Update's DateTime.Now >
        // maxDate becomes true from the first moment of the configured day.
        maxDate = new DateTime(year, month, day);

        isLoadingLevelAsync = false;
		hasPaintedOnMagentaSpriteColor = TerrainColor.NonTraspasableNonPaintable;
		gameColors = GetComponentInChildren<VD_GameColors>();
		currentBornType = BornType.Born;
		pro = VD_Profiler.Instance;
		achievementChecker = new AchievementChecker();
		achievementChecker.Initialize(this);
		
		logicObjects = new List<VD_Logic>();
		logicObjects.Clear();

		// In debugging the inspector's debuggingLevelFlags decides the first level's flag instead
		// of LoadLevel.
		if (debugging) {
			currentLevelFlag = debuggingLevelFlags;	
		}		
		
		checkPointIsPerformingRemovingAllPaintings = false;
		SetChallengeModeActivated(false);
		currentProfileTimePlayed = 0;
		hasPromptedRateApplication = false;

		setNextLevelStartingGameState = false;
		isReturningToLastCheckPoint = false;
		addPalette = false;
		isPaused = false;		
		iceParticles = new List<VD_LogicParticle>();
		stickedFloorParticles = new List<VD_LogicParticle>();
		bounceParticles = new List<VD_LogicParticle>();
		stickedParticles = new List<VD_LogicParticle>();
		fireParticles = new List<VD_LogicParticle>();
		sparkParticles = new List<VD_LogicParticle>();
		paintParticles = new List<VD_LogicParticle>();
		jumpParticles = new List<VD_LogicParticle>();
		cursorParticles = new List<VD_LogicParticle>();

		backGorundManager = new VD_LogicBackgorundManager();
		backGorundManager.Initialize(brushManager, this, physicsManager, gameCamera, screenManager);

		autoPaintManager = new VD_LogicAutoPaintManager();
		autoPaintManager.Initialize(brushManager, gameCamera, this, screenManager);

		spawnerMagentaManager = new VD_SpawnerMagentaManager();
		spawnerMagentaManager.Initialize();

		currentToughUpdateFrame = 0;


		//harcodeo
		UpdateQualityMode(0);

        // A stored "WidthBenchmark" key means an earlier session already lowered the resolution;
        // InitializeGameObjects reapplies it. Otherwise the native size is recorded with factor 1
        // so UpdateCheckFramerateToChangeResolution can scale down from it.
        if (PlayerPrefs.HasKey ("WidthBenchmark"))
        {
            mAlreadyBenchmarked = true;
        }
        else
        {
            mAlreadyBenchmarked = false;
            mNativeWidth = Screen.width;
            mNativeHeight = Screen.height;
            mScreenFactor = 1f;

            mFPSFrames = 0f;
            mFPSFramesAvg = 0f;
            mFPSCounter = 0;
            mFPSLastScreenNumber = -1;
            mCorrectSceneToBenchmark = false;
            mFPSTimer = 2f;
            mFPSCheckResolutionTimer = 0f;


            // Physical diagonal in inches, pixel diagonal over dpi: 2560x1440 at 490 dpi gives
            // about 2937 / 490 ≈ 6.0 inches. Later resolution steps are compared against DPI
            // limits using this size.
            mSizeInches = Mathf.Sqrt((mNativeWidth * mNativeWidth) + (mNativeHeight * mNativeHeight)) / Screen.dpi;
        }
        SetHasToDoUnclockLastLevelAnimation(false);
    }
	
	/// <summary>
	/// One-to-one map from achievement to its unlock event; any value not listed returns
	/// GameEvent.Error.
	/// </summary>
	public GameEvent AchievementToEvent(Achievements achievement)
		{
		    switch (achievement)
		    {
		    	case Achievements.CHAPTER_1_NORMAL:
					return GameEvent.UnlockAchievement_CHAPTER_1_NORMAL; 
		    	case Achievements.CHAPTER_2_NORMAL:
					return GameEvent.UnlockAchievement_CHAPTER_2_NORMAL;
		    	case Achievements.CHAPTER_3_NORMAL:
					return GameEvent.UnlockAchievement_CHAPTER_3_NORMAL;
		    	case Achievements.CHAPTER_4_NORMAL:
					return GameEvent.UnlockAchievement_CHAPTER_4_NORMAL;
		    	case Achievements.CHAPTER_5_NORMAL:
					return GameEvent.UnlockAchievement_CHAPTER_5_NORMAL;
		    	case Achievements.CHAPTER_1_VOID:
					return GameEvent.UnlockAchievement_CHAPTER_1_VOID;
		    	case Achievements.CHAPTER_2_VOID:
					return GameEvent.UnlockAchievement_CHAPTER_2_VOID;
		    	case Achievements.CHAPTER_3_VOID:
					return GameEvent.UnlockAchievement_CHAPTER_3_VOID;
		    	case Achievements.CHAPTER_4_VOID:
					return GameEvent.UnlockAchievement_CHAPTER_4_VOID;
		    	case Achievements.CHAPTER_5_VOID:
					return GameEvent.UnlockAchievement_CHAPTER_5_VOID;
		    	case Achievements.BEAT_STORY:
					return GameEvent.UnlockAchievement_BEAT_STORY;
		    	case Achievements.BEAT_VOID:
					return GameEvent.UnlockAchievement_BEAT_VOID;
		    	case Achievements.EASTER_EGG:
					return GameEvent.UnlockAchievement_EASTER_EGG;
		    	case Achievements.SECRET_LANGUAGE:
					return GameEvent.UnlockAchievement_SECRET_LANGUAGE;
		    	case Achievements.MASTER_OF_COLORS:
					return GameEvent.UnlockAchievement_MASTER_OF_COLORS;
		    	case Achievements.VOID_IS_HARD:
					return GameEvent.UnlockAchievement_VOID_IS_HARD;
		    	case Achievements.SNAIL_SLAYER:
					return GameEvent.UnlockAchievement_SNAIL_SLAYER;
		    	case Achievements.DEATH_BRINGER:
					return GameEvent.UnlockAchievement_DEATH_BRINGER;
		    	case Achievements.REBOUND_KING:
					return GameEvent.UnlockAchievement_REBOUND_KING;
		    	case Achievements.AGAINST_THE_CURRENT:
					return GameEvent.UnlockAchievement_AGAINST_THE_CURRENT;
		    	case Achievements.CAROM_SHOT:
					return GameEvent.UnlockAchievement_CAROM_SHOT;
		    	case Achievements.FEED_ME_SEYMOUR:
					return GameEvent.UnlockAchievement_FEED_ME_SEYMOUR;
		    	case Achievements.YOU_ARE_BORN:
					return GameEvent.UnlockAchievement_YOU_ARE_BORN;
		    	case Achievements.PACIFIST:
					return GameEvent.UnlockAchievement_PACIFIST;
				default:
					return GameEvent.Error;
		    }
		}
	/// <summary>
	/// The achievement is recorded as a game event through SetGameEventHappened. The HUD popup
	/// appears only when the profile reports the event as new, so repeat unlocks return false and
	/// show nothing.
	/// </summary>
	public bool SetAchievement(Achievements achievement)
	{
		bool isNew = SetGameEventHappened(AchievementToEvent(achievement));
		
		if(isNew)
		{
	        hudAchievement.SetAchievement(achievement);
		}
		
		return isNew;
	}
	
    public void ActivateRamble(RambleType ramble, bool gamepadIf2players, bool controller2, float timeToPlay)
    {
        inputManager.ActivateRamble(ramble, gamepadIf2players, controller2, timeToPlay);
    }

    /// <summary>
    /// Linear scan of demoLevels for an exact match.
    /// </summary>
    public bool IsDemoLevel(int level)
    {
        for (int i = 0; i < demoLevels.Length; i++)
        {
            if (demoLevels[i] == level)
            {
                return true;
            }
        }
        return false;
    }
    
    public bool HasToDoUnclockLastLevelAnimation()
    {
        return hasToDoUnclockLastLevelAnimation;
    }
    public void SetHasToDoUnclockLastLevelAnimation(bool activate)
    {
        hasToDoUnclockLastLevelAnimation = activate;
    }
	
	public Orientation GetOrientation() {
		return gameCamera.GetOrientation();	
	}
	
	public bool IsWideScreen() {
		return true;
	}
	
	/// <summary>
	/// Pairs with EndPerformingCheckPointRemoveAllPaintings; StartCheckPointEffect calls it
	/// together with the auto-paint effect.
	/// </summary>
	public void StartPerformingCheckPointRemoveAllPaintings(int checkPointId, VD_LogicCheckPoint checkpoint) {
		checkPointIsPerformingRemovingAllPaintings = true;
		checkPointPerformingAllPaintingsId = checkPointId;
		checkPointPerformingRemoveAllPaintings = checkpoint;
	}
	
	/// <summary>
	/// Clears the flag only when the id matches the checkpoint that started it, so a stale end call
	/// from another checkpoint leaves the active one running.
	/// </summary>
	public void EndPerformingCheckPointRemoveAllPaintings(int checkPointId) {
		if(checkPointId == checkPointPerformingAllPaintingsId) {
			checkPointIsPerformingRemovingAllPaintings = false;
		}
	}

    /// <summary>
    /// True only while the last-level animation is pending and no cleared-level animation is
    /// queued, so the cleared-level animation plays first.
    /// </summary>
    public bool DoLastChallengeModeLevelAnimation()
    {
        return doLastChallengeModeLevelAnimation && !doClearedLevelInChallengeModeAnimation;
    }

    public void SetHasDoneLastChallengeModeLevelAnimation()
    {
        doLastChallengeModeLevelAnimation = false;
    }
	
	public bool IsPerformingCheckPointRemoveAllPaintings() {
		return checkPointIsPerformingRemovingAllPaintings;
	}
	
	public void SetHasPaintedOnMagentaSpriteColor(TerrainColor spriteColor) {
		hasPaintedOnMagentaSpriteColor = spriteColor;
	}
	 
	public bool IsBornEnabled() {
		return isBornEnabled;
	}
	
	public TerrainColor GetHasPaintedOnMagentaSpriteColor() {
		return hasPaintedOnMagentaSpriteColor;
	}
	
	/// <summary>
	/// World index is the level number's hundreds part, e.g. level 207 asks the colour table for
	/// world 2.
	/// </summary>
	public Color GetBornAuraColor(TerrainColor color) {
		int world = currentLevelNumber / 100;
		return gameColors.GetBornAuraColor(world, color);
	}
	
	public int GetWorld()
	{
		return currentLevelNumber / 100;
	}
	
	public Color GetWorldAssetColor() {
		int world = currentLevelNumber / 100;
		return gameColors.GetAssetColor(world);
	}
	
	public Color GetAssetColor(TerrainColor color) {
		return gameColors.GetAssetColor(color);
	}
	
	public void RepaintMarkedAutoPaints(VD_Terrain terrain, ref VD_Quad totalRemovedPaintQuad)
	{
		autoPaintManager.RepaintMarkedAutoPaints(terrain, ref totalRemovedPaintQuad);
	}
	
	public void OnScreenChange(VD_Screen newScreen) {
		backGorundManager.RemovePossiblePaintings(newScreen);
	}
	
	/// <summary>
	/// Returns whether the quad may be painted. It runs up to three checks, each only if the
	/// previous allowed painting: backgrounds (skipped for Black or when ignoreBackgorunds), auto
	/// paints (unless ignoreAutoPaints, which may also set spritePaintingColor), and the active
	/// checkpoint effect.
	/// </summary>
	public bool CheckPaintingStuff(TerrainColor paintingColor, VD_Quad paintQuad, bool ignoreAutoPaints, ref TerrainColor spritePaintingColor, bool ignoreBackgorunds) {
		bool canBePainted = true;
		
		if(!ignoreBackgorunds) {
			if(paintingColor != TerrainColor.Black) { //Si estoy pintando no caspable puedo llegar a marcar el BG con la casilla de activado y luego piso las cosas sin querer, prefiero eliminar siempre el cuadrado cuando replintar
				//Check if painting is on a background
				if(backGorundManager.CheckBackgorunds(paintingColor, paintQuad)) {
					canBePainted = false;
				}
			}
		}
		
		if(canBePainted && !ignoreAutoPaints) {
			//Check if painting is on a autoPaint
			canBePainted = autoPaintManager.CheckAutoPaints(paintingColor, paintQuad, ref spritePaintingColor);
		}
		
		// The checkpoint check applies only during a remove-all-paintings effect started by
		// StartCheckPointEffect.
		if(canBePainted && checkPointIsPerformingRemovingAllPaintings) {
			//Check if painting is on the non paintable part that the checkpoint makes for a turret for example
			canBePainted = checkPointPerformingRemoveAllPaintings.CanPaintQuadWhenRemovingAllPaintings(paintQuad);
		}
		
		return canBePainted;
	}
	
	public BornType GetBornType() {
		return currentBornType;
	}

    public void DoClearedLevelInChallengeModeAnimation(int levelNumber)
    {
        doClearedLevelInChallengeModeAnimation = true;
        clearedLevelInChallengeModeAnimationNumber = levelNumber;
    }

    public void DoneClearedLevelInChallengeModeAnimation()
    {
        doClearedLevelInChallengeModeAnimation = false;
    }

    public bool IsDoingClearedLevelInChallengeModeAnimation()
    {
        return doClearedLevelInChallengeModeAnimation;
    }

    public bool HasToDoClearedInChallengeModeAnimation(int levelNumber)
    {
        return (doClearedLevelInChallengeModeAnimation && (clearedLevelInChallengeModeAnimationNumber == levelNumber));
    }

    /// <summary>
    /// The new born receives Initialize through SendMessage, its default maximum X speed is
    /// captured as the god-mode baseline, and the current god-mode state is reapplied so a replaced
    /// born keeps the same speed and collision setting. A null born leaves the baseline at 0.
    /// </summary>
    public void SetBorn(VD_LogicBorn b, BornType bornType)
    {
		born = b;	
		currentBornType = bornType;	
		if(born != null) {
			born.SendMessage ("Initialize", SendMessageOptions.DontRequireReceiver);
		}
        if (born != null)
        {
            initialBornMaxSpeedX = born.GetBornPhysics().maxVelocityDefault.x;
        }
        else
        {
            initialBornMaxSpeedX = 0;
        }
        SetGodMode(godModeActivated);
    }

    public void SetBornType(BornType bornType)
    {
        SetBornType(bornType, null);
    }

    public void SetReusedBorn(GameObject reusedBornGameObject, BornType reusedBornTypeParam)
    {
        reusedBorn = reusedBornGameObject;
        reusedBornType = reusedBornTypeParam;
    }

    /// <summary>
    /// Swaps the active born for one of another type, keeping its place. The new object comes from
    /// newBornGameObject, else from the stored spare of the same type (moved to the old born and
    /// reset), else from a Resources prefab. A born must already be set, since the outgoing one is
    /// stored as the next spare.
    /// </summary>
    public void SetBornType(BornType bornType, GameObject newBornGameObject)
    {
        if (currentBornType != bornType)
		{
            // Returns before currentBornType changes, so once ClearedLevelWithBabyBornTransform
            // has happened the baby form is refused and the current type stays.
            if (bornType == BornType.BabyBorn)
            {
                if (EventHappened(GameEvent.ClearedLevelWithBabyBornTransform))
                {
                    return;
                }
            }

			VD_LogicBorn oldBorn = GetBorn();
			BornType oldType = GetBornType();
			
			currentBornType = bornType;	
			
			//Disable active born
			if (born != null) 
			{
				SetBornEnabled(false);	
			}

			//Activate next born
			VD_LogicBorn oldBorn2 = born;

			if(newBornGameObject == null) {
				if(reusedBorn != null && reusedBornType == bornType)
				{
					RecycleGameObject(reusedBorn, oldBorn2.transform.position, oldBorn2.transform.rotation);
					newBornGameObject = reusedBorn;
				}
				else
				{
					// The prefab path is the enum member's name, so BornType.BabyBorn loads the
					// resource "BabyBorn"; CreateGameObject then initializes and resets it.
					newBornGameObject = CreateGameObject(Resources.Load (bornType.ToString()), Vector3.zero, Quaternion.identity);
				}
			}
                
			born = newBornGameObject.GetComponent<VD_LogicBorn>();		
			// SetBornEnabled leaves the physics disabled, so it is enabled explicitly and
			// registered with the physics manager afterwards.
			SetBornEnabled(true, born);
			born.GetBornPhysics().Enable();
			physicsManager.AddPhysicsObject (born.GetBornPhysics());
			audioManager.RemoveGameObjectFx(oldBorn2.gameObject);
			
			if(oldBorn2 != null)
			{
				// Position is copied without collision detection and the born marked grounded, so
				// the swap does not start a fall or a collision response; the aura is moved to
				// match.
				born.GetBornPhysics().SetPositionWithoutDetectingCollisions(oldBorn2.GetBornPhysics().GetPosition());
				born.GetBornPhysics().SetGrounded (true);
				born.GetAura().transform.position = oldBorn2.GetAura().transform.position;
				born.Reset();
				
                physicsManager.RemovePhysicsObjectFromManager(oldBorn2.GetBornPhysics());
                SetBornEnabled(false, oldBorn2);
			}
			
			// The outgoing born becomes the only stored spare, replacing any earlier one.
			SetReusedBorn(oldBorn.gameObject, oldType);
		}
	}
	
	public void SetAllAutoPaintsFlashing(bool flashing) {
		autoPaintManager.SetAllAutoPaintsFlashing(flashing);
	}
	
	public bool HasActivatedBackGorundsLastFrame()
	{
		return backGorundManager.HasActivatedBackGorundsLastFrame ();
	}
	
	/// <summary>
	/// Increments before wrapping, so with 5 frames successive calls return 1, 2, 3, 4, 0, 1,
	/// spreading callers across update frames.
	/// </summary>
	public int GetInitialToughUpdateFrame() {
		currentToughUpdateFrame++;
		currentToughUpdateFrame %= numberOfToughUpdateFrames;
		return currentToughUpdateFrame;
	}
	
	public string GetFirstLevel() {
		return firstLevel;
	}
	
	public bool HasToSetNextLevelStartingGameState() {
		return setNextLevelStartingGameState;
	}
	
	public Color GetBurningColor(float perc) {
		return perc * burnColor;
	}
	
	public GameState GetNextLevelStartingGameState() {
		return nextLevelStartingGameState;
	}
	
	/// <summary>
	/// The two-argument overload clears setNextLevelStartingGameState, so the starting state and
	/// its flag must be set after calling it.
	/// </summary>
	public void LoadLevel (String level, bool changeSong, GameState startingGameState) 
	{
		LoadLevel(level, (changeSong || forceNoSoundsBetweenLoads));
		nextLevelStartingGameState = startingGameState;
		setNextLevelStartingGameState = true;
	}
	
	public CameraMode GetCameraMode()
	{
		return gameCamera.GetCameraMode ();
	}
	
	/// <summary>
	/// Returns -1 when there is no screen manager; UpdateCheckFramerateToChangeResolution also uses
	/// -1 as "no screen seen yet".
	/// </summary>
	public int GetCurrentScreenNumber() {
		if(screenManager != null) {
			return screenManager.GetCurrentScreenNumber();
		}
		
		return -1;
	}
	
	/// <summary>
	/// Only schedules the change: LateUpdate unloads objects and starts the asynchronous load.
	/// Because endedSoundsAndEffects is already true, LateUpdate goes straight to the unload step
	/// in the same frame. The next level's flag is taken from the current tutorial and challenge
	/// state.
	/// </summary>
	public void LoadLevel (String level, bool changeSong) {
		setNextLevelStartingGameState = false;
		loadAnotherLevel = true;
		endedSoundsAndEffects = true;
		loadLevelName = level;
		
		if(debugging) {
			print (" ----- LOAD NEXT LEVEL STARTING... ----- " + level + " changeSongAfterLoadLevel " + changeSongAfterLoadLevel);
		}
		
		changeSongAfterLoadLevel = changeSong || forceNoSoundsBetweenLoads;	

        if (IsTutorialLevel())
        {
		    currentLevelFlag = LevelFlags.AfterTutorial;
        }else if(IsChallengeModeActivated())
        {
            currentLevelFlag = LevelFlags.Challenge;
        }
        else
        {
		    currentLevelFlag = LevelFlags.Normal;
        }

    }

    /// <summary>
    /// True when the current screen index is the last in levelScreens; a -1 index from a missing
    /// screen manager never matches.
    /// </summary>
    public bool IsLastScreen()
    {
        return (GetCurrentScreenNumber() == (screenManager.levelScreens.Count - 1));
    }

	/// <summary>
	/// Wraps to the first screen: with 4 screens, from index 3 the target is (3 + 1) % 4 = 0.
	/// </summary>
	public void TeleportToNextScreen() {	
		TeleportToScreen ((GetCurrentScreenNumber () + 1) % screenManager.levelScreens.Count);
	}
	
	/// <summary>
	/// An unknown id does nothing. Otherwise auto-move stops, the born is placed at the screen's
	/// camera centre without collision checks, and the camera is snapped there.
	/// </summary>
	public void TeleportToScreen(int id) {
		VD_Screen screen = screenManager.GetScreen(id);
		if(screen != null) {
			born.SetAutoMove(false, MoveDirection.Stop);
			born.GetBornPhysics().SetPositionWithoutDetectingCollisions(screen.GetCameraCenter());
			gameCamera.ForceCameraPos(screen.GetCameraCenter());
		}
	}

    public void SetIsTutorialLevel(bool isTutorial)
    {
        this.isTutorialLevel = isTutorial;
    }

    public bool IsTutorialLevel()
    {
        return isTutorialLevel;
    }
	
	public void SetLevelTemperature(LevelTemperature temperature) {
		levelTemperature = temperature;
	}
	
	public LevelTemperature GetLevelTemperature() {
		return levelTemperature;
	}
	
	public void SetChallengeModeActivated(bool activated) {
		challengeModeActivated = activated;
	}
	
	public void SetTimePlayed(float timePlayed) {
		currentProfileTimePlayed = timePlayed;
	}
	
	public float GetTimePlayed() {
		return currentProfileTimePlayed;
	}
	
	public void SetHasPromptedRateApplication(bool hasPrompted) {
		hasPromptedRateApplication = hasPrompted;
	}
	
	public bool GetHasPromptedRateApplication() {
		return hasPromptedRateApplication;
	}
	
	public bool IsChallengeModeActivated() {
		return challengeModeActivated;
	}
	
	/// <summary>
	/// Exact ordinal comparison of the loaded scene name with lastLevel.
	/// </summary>
	public bool IsLastLevel() {
		return Application.loadedLevelName.CompareTo(lastLevel) == 0;
	}
	
	/// <summary>
	/// On, the born's default maximum X speed becomes three times the value captured in SetBorn and
	/// object collisions are ignored; a pending palette add is also cancelled. Off restores both.
	/// With no born only the flag changes.
	/// </summary>
	public void SetGodMode(bool activated) {		
		godModeActivated = activated;
		
		if(godModeActivated) {
			addPalette = false;
			if(born != null) {							
				born.GetBornPhysics().maxVelocityDefault.x = initialBornMaxSpeedX * 3f;
               	born.SetIgnoreObjectCollisions (true);
			}
		} else {
			if(born != null) {
				born.GetBornPhysics().maxVelocityDefault.x = initialBornMaxSpeedX;
				born.SetIgnoreObjectCollisions (false);
			}									
		}
	}
	
	public bool IsGodModeActivated() {
		return godModeActivated;
	}
	
	public bool IsFxPlaying(String fXName, GameObject gameObjectWhereFxComesFrom) {
		return audioManager.IsFxPlaying(fXName, gameObjectWhereFxComesFrom);
	}
	
	public void PreventFxFromPausing(String fxname, GameObject gameObjectWhereFxComesFrom) {
		audioManager.PreventFxFromPausing(fxname, gameObjectWhereFxComesFrom);
	}
	
	public void StopVoice(String voice, GameObject gameObjectWhereFxComesFrom)
	{
		audioManager.StopVoice(voice, gameObjectWhereFxComesFrom);
	}
	
	public bool PlayFx(String fXName, GameObject gameObjectWhereFxComesFrom) {
		return audioManager.PlayFx(fXName, gameObjectWhereFxComesFrom, false);
	}
	
	public bool PlayFx(String fXName, GameObject gameObjectWhereFxComesFrom, bool ignorePosition)
	{
		return audioManager.PlayFx(fXName, gameObjectWhereFxComesFrom, ignorePosition);
	}
	
	public bool PlayFx(String fXName, GameObject gameObjectWhereFxComesFrom, bool ignorePosition, bool fadeIn) {
		return audioManager.PlayFx (fXName, gameObjectWhereFxComesFrom, ignorePosition, fadeIn);
	}
	
	public void StopFx(String fXName, GameObject gameObjectWhereFxComesFrom) {
		audioManager.StopFx(fXName, gameObjectWhereFxComesFrom);
	}
	
	public void StopFx(String fXName, GameObject gameObjectWhereFxComesFrom, bool fadeOut) {
		audioManager.StopFx(fXName, gameObjectWhereFxComesFrom, fadeOut);
	}
	
	/// <summary>
	/// Maps the world index to a colour: level 250 gives world 2 and Green. World 0 and any index
	/// outside 1 to 5 give Black.
	/// </summary>
	public TerrainColor GetWorldColor() {
		TerrainColor worldColor;
		switch(currentLevelNumber / 100) {
			case 0:
				worldColor = TerrainColor.Black;
				break;
			case 1:
				worldColor = TerrainColor.Blue;
				break;	
			case 2:
				worldColor = TerrainColor.Green;
				break;	
			case 3:
				worldColor = TerrainColor.Brown;
				break;
			case 4:
				worldColor = TerrainColor.Red;
				break;	
			case 5:
				worldColor = TerrainColor.Yellow;
				break;	
			default:
				worldColor = TerrainColor.Black;
				break;
		}
		return worldColor;
	}
	
	/// <summary>
	/// Returns the first inactive particle's object, or null when every slot is busy so the caller
	/// creates a new one.
	/// </summary>
	GameObject FindEmptySlot(ref List<VD_LogicParticle> particleList) {
		for(int i = 0; i < particleList.Count; i++) {
			if(!particleList[i].IsActive()) {
				return particleList[i].gameObject;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Moves the object, then runs the full reset message sequence over its hierarchy so a pooled
	/// or spare object starts clean.
	/// </summary>
	public void RecycleGameObject(GameObject go, Vector3 position, Quaternion rotation) {
		go.transform.position = position;
		go.transform.rotation = rotation;
		SendMessageReset(go);
	}
	
	/// <summary>
	/// Depth-first with children handled before the parent, and each object gets PreReset, Reset
	/// and LateReset in a row. ResetLevel instead sends each phase to all objects before starting
	/// the next.
	/// </summary>
	public void SendMessageReset(GameObject go) {
		for(int i = 0; i < go.transform.childCount; i++) {
			SendMessageReset(go.transform.GetChild(i).gameObject);			
		}
		
		go.SendMessage("PreReset", SendMessageOptions.DontRequireReceiver);
		go.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		go.SendMessage("LateReset", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Children are initialized before their parent, matching the order of SendMessageReset.
	/// </summary>
	public void SendMessageInitialize(GameObject go) {
		for(int i = 0; i < go.transform.childCount; i++) {
			SendMessageInitialize(go.transform.GetChild(i).gameObject);			
		}
		
		go.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Does nothing without a component. A non-empty animation name overrides the prefab's. Scale
	/// is clamped into minScale..maxScale, where maxScale of 0 or less means no upper bound. Sprite
	/// height is multiplied by scale with width kept at the old aspect ratio (0 when height was 0).
	/// The object is then shifted by half its scaled size toward the anchor.
	/// </summary>
	void SetParticleParameters(ref GameObject particleObj, ref VD_LogicParticle particleComponent, UnityEngine.Object particlePrefab, TextAnchor particleAnchor, Vector3 position, Quaternion rotation, float scale, String particleAnimation) {		
		if(particleComponent != null) {	
			if(particleAnimation.CompareTo(String.Empty) != 0) {
				particleComponent.particleAnimation = particleAnimation;
			}
			
			particleComponent.StartParticle();
			
			if(particleComponent.maxScale > 0 && scale > particleComponent.maxScale) {
				scale = particleComponent.maxScale;
			} else if(scale < particleComponent.minScale){ 
				scale = particleComponent.minScale;
			}
			
			float aspect;
			PackedSprite ps = particleObj.GetComponent<PackedSprite>();
			if(ps.height != 0) {
				aspect = ps.width / ps.height;
			} else {
				aspect = 0;
			}
			
			ps.height = ps.height * scale;
			ps.width = aspect * ps.height;
			
			// For example LowerCenter with a scaled height of 2 moves the object down by 1;
			// MiddleCenter leaves it where it was placed.
			switch(particleAnchor) {
				case TextAnchor.LowerCenter:
					particleObj.transform.position = new Vector3(particleObj.transform.position.x, particleObj.transform.position.y - ps.height * 0.5f, particleObj.transform.position.z);
					break;
				case TextAnchor.LowerLeft:
					particleObj.transform.position = new Vector3(particleObj.transform.position.x - ps.width * 0.5f, particleObj.transform.position.y - ps.height * 0.5f, particleObj.transform.position.z);
					break;
				case TextAnchor.LowerRight:
					particleObj.transform.position = new Vector3(particleObj.transform.position.x + ps.width * 0.5f, particleObj.transform.position.y - ps.height * 0.5f, particleObj.transform.position.z);
					break;
				case TextAnchor.MiddleCenter:
					break;
				case TextAnchor.MiddleLeft:
					particleObj.transform.position = new Vector3(particleObj.transform.position.x - ps.width * 0.5f, particleObj.transform.position.y, particleObj.transform.position.z);
					break;
				case TextAnchor.MiddleRight:
					particleObj.transform.position = new Vector3(particleObj.transform.position.x + ps.width * 0.5f, particleObj.transform.position.y, particleObj.transform.position.z);
					break;
				case TextAnchor.UpperCenter:
					particleObj.transform.position = new Vector3(particleObj.transform.position.x, particleObj.transform.position.y + ps.height * 0.5f, particleObj.transform.position.z);
					break;
				case TextAnchor.UpperLeft:
					particleObj.transform.position = new Vector3(particleObj.transform.position.x - ps.width * 0.5f, particleObj.transform.position.y + ps.height * 0.5f, particleObj.transform.position.z);
					break;
				case TextAnchor.UpperRight:
					particleObj.transform.position = new Vector3(particleObj.transform.position.x + ps.width * 0.5f, particleObj.transform.position.y + ps.height * 0.5f, particleObj.transform.position.z);
					break;
			}
		}
	}
	
	/// <summary>
	/// Always instantiates and appends to the pool without starting or sizing the particle;
	/// InitParticle uses it with forceCreate to fill pools in advance.
	/// </summary>
	VD_LogicParticle CreateNewParticle(ref List<VD_LogicParticle> particleList, UnityEngine.Object particlePrefab, TextAnchor particleAnchor, Vector3 position, Quaternion rotation, float scale, String particleAnimation) {
		GameObject newSlot = null;
		VD_LogicParticle particleComponent = null;
		newSlot = CreateGameObject (particlePrefab, position, rotation);
		particleComponent = newSlot.GetComponent<VD_LogicParticle>();
		particleList.Add (particleComponent);
		
		return particleComponent;
	}
	
	/// <summary>
	/// Reuses the first inactive slot through RecycleGameObject, otherwise instantiates and
	/// appends, then starts, scales and anchors the result.
	/// </summary>
	VD_LogicParticle FindEmptyParticleSlotOrCreateNewParticle(ref List<VD_LogicParticle> particleList, UnityEngine.Object particlePrefab, TextAnchor particleAnchor, Vector3 position, Quaternion rotation, float scale, String particleAnimation) {
		GameObject newSlot = null;
		VD_LogicParticle particleComponent = null;
		
		newSlot = FindEmptySlot (ref particleList);
		if(newSlot == null) {
			newSlot = CreateGameObject (particlePrefab, position, rotation);
			particleComponent = newSlot.GetComponent<VD_LogicParticle>();
			particleList.Add (particleComponent);
		} else if(newSlot != null) {
			RecycleGameObject(newSlot, position, rotation);
			particleComponent = newSlot.GetComponent<VD_LogicParticle>();
			particleComponent.transform.rotation = rotation;
		}
		
		SetParticleParameters(ref newSlot, ref particleComponent, particlePrefab, particleAnchor, position, rotation, scale, particleAnimation);
		return particleComponent;
	}
	
	public VD_LogicParticle InitParticle(ParticleType type, TextAnchor particleAnchor, Vector3 position, Quaternion rotation, float scale) {
		return InitParticle(type, particleAnchor, position, rotation, scale, String.Empty, false);
	}
	
	public VD_LogicParticle InitParticle(ParticleType type, TextAnchor particleAnchor, Vector3 position, Quaternion rotation, float scale, String particleAnimation) {
		return InitParticle(type, particleAnchor, position, rotation, scale, particleAnimation, false);
	}
	
	/// <summary>
	/// forceCreate always adds a new unstarted particle (used for pre-creation); otherwise a free
	/// pooled one is reused. Paint and StickedFloor prefabs come from the brush manager, the rest
	/// from inspector fields.
	/// </summary>
	public VD_LogicParticle InitParticle(ParticleType type, TextAnchor particleAnchor, Vector3 position, Quaternion rotation, float scale, String particleAnimation, bool forceCreate) {
		VD_LogicParticle particleObj = null;
		
		if(forceCreate) {
			switch (type)
			{
				case ParticleType.Ice:
					particleObj = CreateNewParticle(ref iceParticles, iceParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.StickedFloor:
					particleObj = CreateNewParticle(ref stickedFloorParticles, brushManager.GetStickedFloorParticlePrefab(), particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Bounce:
					particleObj = CreateNewParticle(ref bounceParticles, bounceParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Paint:
					particleObj = CreateNewParticle(ref paintParticles, brushManager.GetPaintParticlePrefab(), particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Sticked:
					particleObj = CreateNewParticle(ref stickedParticles, stickedStartParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Fire:
					particleObj = CreateNewParticle(ref fireParticles, fireParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Spark:
					particleObj = CreateNewParticle(ref sparkParticles, sparkParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.JumpStart:
					particleObj = CreateNewParticle(ref jumpParticles, jumpParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Cursor:
					particleObj = CreateNewParticle(ref cursorParticles, cursorParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				default:
					print ("Particle " + type + " not recognized");
					break;
			}
		} else {
			switch (type)
			{
				case ParticleType.Ice:
					particleObj = FindEmptyParticleSlotOrCreateNewParticle(ref iceParticles, iceParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.StickedFloor:
					particleObj = FindEmptyParticleSlotOrCreateNewParticle(ref stickedFloorParticles, brushManager.GetStickedFloorParticlePrefab(), particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Bounce:
					particleObj = FindEmptyParticleSlotOrCreateNewParticle(ref bounceParticles, bounceParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Paint:
					particleObj = FindEmptyParticleSlotOrCreateNewParticle(ref paintParticles, brushManager.GetPaintParticlePrefab(), particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Sticked:
					particleObj = FindEmptyParticleSlotOrCreateNewParticle(ref stickedParticles, stickedStartParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Fire:
					particleObj = FindEmptyParticleSlotOrCreateNewParticle(ref fireParticles, fireParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Spark:
					particleObj = FindEmptyParticleSlotOrCreateNewParticle(ref sparkParticles, sparkParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.JumpStart:
					particleObj = FindEmptyParticleSlotOrCreateNewParticle(ref jumpParticles, jumpParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				case ParticleType.Cursor:
					particleObj = FindEmptyParticleSlotOrCreateNewParticle(ref cursorParticles, cursorParticlePrefab, particleAnchor, position, rotation, scale, particleAnimation);	
					break;
				default:
					print ("Particle " + type + " not recognized");
					break;
			}	
		}
		
		// Every particle returned is marked to survive scene loads and flagged persistent, which
		// IsParticle checks so DestroyAllNonPersistentGameObjects keeps the pools.
		DontDestroyOnLoad(particleObj.gameObject);
		particleObj.MakePersistent();
		return particleObj;
	}
	
	/// <summary>
	/// Every checkpoint first records the current born type and camera mode. Then the first one
	/// flagged startingCheckPoint, in FindObjectsOfType order, is returned, or null if none is
	/// flagged.
	/// </summary>
	public VD_LogicCheckPoint FindStartingCheckPoint() {
		object[] allCheckpoints = FindObjectsOfType(typeof(VD_LogicCheckPoint));
		foreach(var checkpoint in allCheckpoints) {
			VD_LogicCheckPoint checkpointLogic = (VD_LogicCheckPoint) checkpoint;
			checkpointLogic.SetBornTypeWhenSaved(currentBornType);
			checkpointLogic.SetCameraModeWhenSaved(gameCamera.GetCameraMode());
		}
		
		foreach(var checkpoint in allCheckpoints) {
			VD_LogicCheckPoint checkpointLogic = (VD_LogicCheckPoint) checkpoint;
			if(checkpointLogic.startingCheckPoint) {
				return checkpointLogic;
			}
		}
		
		return null;
	}
	
	public void FinishAllCursorParticles() {
		for(int i = 0; i < cursorParticles.Count; i++) {
			cursorParticles[i].FinishParticle();
		}
	}
	
	public GameObject CreateGameObject(UnityEngine.Object prefab) {
		return CreateGameObject (prefab, Vector3.zero, Quaternion.identity);	
	}
	
	public GameObject CreateGameObject(UnityEngine.Object prefab, Vector3 pos) {
		return CreateGameObject (prefab, pos, Quaternion.identity);	
	}
	
	/// <summary>
	/// Creation through this overload always sends the reset sequence after Initialize.
	/// </summary>
	public GameObject CreateGameObject(UnityEngine.Object prefab, Vector3 pos, Quaternion rot) {
		return CreateGameObject(prefab, pos, rot, true);
	}

    /// <summary>
    /// Runs only when canStartUpdating is set. It registers the object and each descendant for
    /// voices and effects, and adds any VD_Logic with a sort request so it is ordered before the
    /// next UpdateLogic.
    /// </summary>
    void AddGameWorldManagerStuff(GameObject go)
    {
        if (canStartUpdating)
        {
            audioManager.AddGameObjectVoice(go);
            audioManager.AddGameObjectFx(go);
            VD_Logic logic = go.GetComponent<VD_Logic>();
            if (logic != null)
            {
                AddLogicObject(logic, true);
            }

            for(int i = 0; i < go.transform.childCount; i++)
            {
                AddGameWorldManagerStuff(go.transform.GetChild(i).gameObject);
            }
        }
    }
	
	/// <summary>
	/// Instantiates, turns off shadow casting and receiving on the root renderer only, sends
	/// Initialize through the hierarchy, optionally the reset sequence, and then registers the
	/// objects with audio and the logic list.
	/// </summary>
	public GameObject CreateGameObject (UnityEngine.Object prefab, Vector3 pos, Quaternion rot, bool reset) {        
		GameObject go = (GameObject)Instantiate(prefab, pos, rot) as GameObject;		
        

        if (go.renderer != null)
        {
            go.renderer.castShadows = false;
            go.renderer.receiveShadows = false;
        }

        SendMessageInitialize(go);
		if(reset) {
			SendMessageReset(go);
		}		

        AddGameWorldManagerStuff(go);
		return go;
	}
	
	/// <summary>
	/// Children are handled first. Each object is removed from physics, the logic list and audio
	/// before being destroyed, either at once or at the end of the frame. Null is ignored.
	/// </summary>
	public void DestroyGameObject(GameObject go, bool immediate) {
		if(go != null) {
			for(int i = 0; i < go.transform.childCount; i++) {
				DestroyGameObject(go.transform.GetChild(i).gameObject, immediate);
			}
			physicsManager.RemovePhysicsObjectFromManager(go.GetComponent<VD_Physics>());
			RemoveLogicObject (go.GetComponent<VD_Logic>());
			audioManager.RemoveGameObjectFx(go);
			audioManager.RemoveGameObjectVoice(go);
			if(immediate) {
				DestroyImmediate(go);
			} else {
				Destroy (go);
			}
		}
	}
	
	/// <summary>
	/// The active flag is set false on the object and then, through recursion, on every descendant.
	/// </summary>
	void DisactivateGameObject(GameObject go) {
        go.active = false;
        for (int i = 0; i < go.transform.GetChildCount(); i++) {
            DisactivateGameObject(go.transform.GetChild(i).gameObject);
		}
	}
	
	public LevelFlags GetCurrentLevelFlags() {
		return currentLevelFlag;
	}
	
	/// <summary>
	/// An object is deactivated, not destroyed, when the current level flag is in its disabled
	/// list, when any event it requires has not happened, or when any event that blocks it has
	/// happened. Each loop stops as soon as one condition holds.
	/// </summary>
	public void CheckLevelFlags() {
		object[] allThingsWithFlags = FindObjectsOfType(typeof(VD_GameObjectLevelFlags));
		foreach(var thing in allThingsWithFlags) {
			VD_GameObjectLevelFlags objectLevelFlags = (VD_GameObjectLevelFlags) thing;
			
			bool shouldBeDestroyed = false;
			
			for(int i = 0; i < objectLevelFlags.disabledLevelFlags.Length && !shouldBeDestroyed; i++) {
				shouldBeDestroyed = (objectLevelFlags.disabledLevelFlags[i] == currentLevelFlag);
			}
			
			for(int i = 0; i < objectLevelFlags.disabledUnlessEventHappened.Length && !shouldBeDestroyed; i++) {
				shouldBeDestroyed = !EventHappened(objectLevelFlags.disabledUnlessEventHappened[i]);
            }
            
            for (int i = 0; i < objectLevelFlags.disabledIfEventHappened.Length && !shouldBeDestroyed; i++)
            {
                shouldBeDestroyed = EventHappened(objectLevelFlags.disabledIfEventHappened[i]);
            }

            if (shouldBeDestroyed) {
				DisactivateGameObject(objectLevelFlags.gameObject);
			}
		}
	}

    void ClearUnusedParticles()
    {
    }

    void CreateParticlesUntilMax(ParticleType particleType, int maxParticles, ref List<VD_LogicParticle> createdParticles)
    {
        CreateParticlesUntilMax(particleType, maxParticles, ref createdParticles, String.Empty);
    }

    /// <summary>
    /// Adds maxParticles force-created particles at the origin with scale 0 and MiddleLeft anchor.
    /// They go into createdParticles in addition to their type pool, so the caller can finish them
    /// all afterwards.
    /// </summary>
    void CreateParticlesUntilMax(ParticleType particleType, int maxParticles, ref List<VD_LogicParticle> createdParticles, String additionalParameter)
    {
        for (int i = 0; i < maxParticles; i++)
        {
            if (additionalParameter == String.Empty)
            {
                createdParticles.Add(InitParticle(particleType, TextAnchor.MiddleLeft, Vector3.zero, Quaternion.identity, 0, String.Empty, true));
            }
            else
            {
                createdParticles.Add(InitParticle(particleType, TextAnchor.MiddleLeft, Vector3.zero, Quaternion.identity, 0, additionalParameter, true));
            }
        }
    }

	public bool IsPlayFXEnabled() {
		return audioManager.IsPlayFXEnabled();
	}	
	
	/// <summary>
	/// Effects playback is off while particles are made, so their start-up does not play sounds.
	/// The pools are filled once per manager lifetime and every new particle is finished at once,
	/// leaving it free for reuse. Paint particles get InitializeLevel on every level.
	/// </summary>
	void InitializeLevelParticles()
    {

        CalculateWorldPaintParticleMaterial();

		audioManager.DisablePlayFX();

        if (!hasCreatedPersistentParticles)
        {
            hasCreatedPersistentParticles = true;
            List<VD_LogicParticle> createdParticles = new List<VD_LogicParticle>();
            CreateParticlesUntilMax(ParticleType.Ice, preCreatedIceParticles, ref createdParticles);
            CreateParticlesUntilMax(ParticleType.StickedFloor, preCreatedStickedFloorParticles, ref createdParticles);
            CreateParticlesUntilMax(ParticleType.Bounce, preCreatedBounceParticles, ref createdParticles);
            CreateParticlesUntilMax(ParticleType.Paint, preCreatedPaintParticles, ref createdParticles);
            CreateParticlesUntilMax(ParticleType.Sticked, preCreatedStickedParticles, ref createdParticles);
            CreateParticlesUntilMax(ParticleType.Fire, preCreatedFireParticles, ref createdParticles);
            CreateParticlesUntilMax(ParticleType.Spark, preCreatedSparkParticles, ref createdParticles);
            CreateParticlesUntilMax(ParticleType.JumpStart, preCreatedJumpParticles, ref createdParticles);
            CreateParticlesUntilMax(ParticleType.Cursor, preCreatedCursorParticles, ref createdParticles);

            for (int i = 0; i < createdParticles.Count; i++)
            {
                createdParticles[i].FinishParticle();
            }
        }
		for(int i = 0; i < paintParticles.Count; i++) {
			paintParticles[i].InitializeLevel();
		}
    
		audioManager.EnablePlayFX();
	}
	
	/// <summary>
	/// Casts the brush manager's paint prefab to GameObject and keeps its shared material, so the
	/// prefab must be a GameObject with a renderer.
	/// </summary>
	void CalculateWorldPaintParticleMaterial() {
		UnityEngine.Object prefab = brushManager.GetPaintParticlePrefab();
		GameObject go = (GameObject)prefab;
		worldPaintParticleMaterial = go.renderer.sharedMaterial;
	}
	
	public Material GetWorldPaintParticleMaterial() {
		return worldPaintParticleMaterial;
	}
	
	public void FinishAllParticles() {
		for(int i = 0; i < iceParticles.Count; i++) {
			iceParticles[i].FinishParticle();
		}
		for(int i = 0; i < stickedFloorParticles.Count; i++) {
			stickedFloorParticles[i].FinishParticle();
		}
		for(int i = 0; i < bounceParticles.Count; i++) {
			bounceParticles[i].FinishParticle();
		}
		for(int i = 0; i < paintParticles.Count; i++) {
			paintParticles[i].FinishParticle();
		}
		for(int i = 0; i < stickedParticles.Count; i++) {
			stickedParticles[i].FinishParticle();
		}
		for(int i = 0; i < fireParticles.Count; i++) {
			fireParticles[i].FinishParticle();
		}
		for(int i = 0; i < sparkParticles.Count; i++) {
			sparkParticles[i].FinishParticle();
		}
		for(int i = 0; i < jumpParticles.Count; i++) {
			jumpParticles[i].FinishParticle();
		}
		for(int i = 0; i < cursorParticles.Count; i++) {
			cursorParticles[i].FinishParticle();
		}
	}

    /// <summary>
    /// True only in demo builds and past the highest demo level: with demoLevels {101, 104}, level
    /// 105 ends the demo and 104 does not.
    /// </summary>
    public bool CheckIfDemoEnded(int levelNumber)
    {
        return ((levelNumber > maxDemoLevel) && isDemo);
    }
	
	/// <summary>
	/// Order matters: the starting checkpoint is found before the reset that uses it, physics is
	/// initialized before the born is registered, brushes are ready before logic objects
	/// initialize, and particle pools exist before the reset finishes particles. Camera and HUD
	/// follow the reset.
	/// </summary>
	void InitializeGameObjects(bool isCutSceneStoryTelling) {
		isLoadingLevelAsync = false;
		
		if(debugging) {
			print (" *FindStartingCheckPoint ");
		}
		currentCheckPoint = FindStartingCheckPoint();
		
		if(debugging) {
			print (" *inputManager.InitializeLevel() ");
		}
		inputManager.InitializeLevel();
		
		if(debugging) {
			print (" *menuManager.InitializeLevel() ");
		}
		menuManager.InitializeLevel();
		
		if(debugging) {
			print (" *screenManager.InitializeLevel() ");
		}
		screenManager.InitializeLevelScreens();
		
		if(debugging) {
			print (" *physicsManager.InitializeLevel() ");
		}
		physicsManager.InitializeLevel();
		
		if(born != null) {
			physicsManager.AddPhysicsObject(born.GetBornPhysics());
		}
		
		if(debugging) {
			print (" *brushManager.InitializeLevel() ");
		}
		brushManager.InitializeLevel(currentLevelNumber);//Start this before logic. Some objects may need brushes						
		
		InitializeAllLogicGameObjects();//Initialize all logic objects.
		
		if(debugging) {
			print (" *audioManager.InitializeLevelFx() ");
		}
		audioManager.InitializeLevelFx();
		
		if(debugging) {
			print (" *audioManager.InitializeLevelVoices() ");
		}
		audioManager.InitializeLevelVoices();
		
		if(debugging) {
			print (" *backGorundManager.InitializeLevel() ");
		}
		backGorundManager.InitializeLevel();
		
		if(debugging) {
			print (" *autoPaintManager.InitializeLevel() ");
		}
		autoPaintManager.InitializeLevel();

		if(debugging) {
			print (" *spawnerMagentaManager.InitializeLevel() ");
		}
		spawnerMagentaManager.InitializeLevel();

		InitializeLevelParticles();

		if(isCutSceneStoryTelling) {
			SetBornEnabled(false);
		}
		
		if(debugging) {
			print (" *achievementChecker.InitializeLevel() ");
		}
		achievementChecker.InitializeLevel();

        adsManager.InitializeLevel();
	
		if(debugging) {
			print (" *ResetAndReturnToLastCheckPoint() ");
		}
		// Without fading this resets synchronously through ResetLevel, which ends by unpausing.
		ResetAndReturnToLastCheckPoint(false);
		
		
		
		if(debugging) {
			print (" *gameCamera.InitializeLevel() ");
		}
		gameCamera.InitializeLevel();   
		gameCamera.UpdateCamera ();
		
		if(debugging) {
			print (" *hudManager.InitializeLevel() ");
		}
		hudManager.InitializeLevel();
		
        GameObject primePersistentGameObject = GameObject.Find("prime[31]");
        if (primePersistentGameObject != null)
        {
            DontDestroyOnLoad(primePersistentGameObject);
		}
		
		// The frame-rate benchmark runs only in the scene named by mFPSLevelNameToBenchmark.
		if(Application.loadedLevelName == mFPSLevelNameToBenchmark)
        {
            mCorrectSceneToBenchmark = true;
        }
        else
        {
            mCorrectSceneToBenchmark = false;
        }

        // Reapplies the resolution saved by an earlier benchmark, fullscreen, on every level.
        if (mAlreadyBenchmarked)
        {
            Screen.SetResolution(PlayerPrefs.GetInt("WidthBenchmark"), PlayerPrefs.GetInt("HeightBenchmark"), true);
        }
		
		
		if(debugging) {
			print (" LEVEL INITIALIZED " + Application.loadedLevelName);
		}
		
		CheckZ();
		
		if(debuggingSounds) {
			object[] audioSources = FindObjectsOfType(typeof(AudioSource));
			print(audioSources.Length + " SIZE ");
			int i = 0;
			foreach(AudioSource audio in audioSources) {
				if(audio.gameObject.name.CompareTo("AudioSourceHandler(Clone)") != 0) {
				}
				i++;
			}
		}
	}
	
	/// <summary>
	/// Diagnostic only: logs every non-HUD object whose z is below -9.5.
	/// </summary>
	void CheckZ() {
		if(checkingZ) {
			object[] allOptions = FindObjectsOfType(typeof(GameObject));
			foreach(var thing in allOptions) {
				GameObject go = (GameObject) thing;
                float minZ = -9.5f;
				if(go.transform.position.z < minZ && go.GetComponent<VD_HudElement>() == null){
					print (" POSITION < " + -minZ + " - " + go.name + " " + go.transform.position);
				}
			}	
		}
	}
	
	/// <summary>
	/// Entry point after a scene finishes loading. Clearing isLoadingLevelAsync lets Update run
	/// again. Time scale and menu mode are reset, the level number is stored and written to the
	/// profile, and level-flag filtering runs before logic objects are initialized so deactivated
	/// objects are skipped.
	/// </summary>
	public void InitializeLevel (int levelNumber, bool isCutSceneStoryTelling) {
		if(debugging) {
			print (" Initialize Level " + Application.loadedLevelName + " " + levelNumber + " " + currentLevelFlag + "--------------------------------------------------------");
		}
		isLoadingLevelAsync = false;
		
		Time.timeScale = 1f;
		isMenuMode = false;
		currentLevelNumber = levelNumber;
		
		if(debugging) {
			print (" *UpdateSelectedProfileLevel ");
		}
		profileManager.UpdateSelectedProfileLevel(currentLevelNumber, true);
		
		if(born != null) {
			born.transform.position = new Vector3(born.transform.position.x, born.transform.position.y, bornZ);
		}
		
		if(debugging) {
			print (" *CHECK LEVEL FLAGS ");
		}
		CheckLevelFlags();
		
		if(debugging) {
			print (" *LOAD TEXT PACK ");
		}
		// The text pack is loaded by scene name; LateUpdate unloads all but the menu pack before
		// the next load.
		textManager.LoadTextPack(Application.loadedLevelName);
		
		InitializeGameObjects(isCutSceneStoryTelling);
		hudManager.SetFocus(String.Empty);
	}
	
	/// <summary>
	/// Same set-up as a level but in menu mode, with the camera snapped to the screen containing
	/// the current checkpoint's respawn point.
	/// </summary>
	public void InitializeMenuMode() {
		isLoadingLevelAsync = false;
		
		isMenuMode = true;
		InitializeGameObjects(false);
		gameCamera.ForceCameraPos(screenManager.CalculateScreenByPosition(GetCurrentCheckPointRespawnPosition(), true).CalculateCamPos());
		hudManager.SetFocus(String.Empty);
	}

	public bool GetUnlockedOldSongs()
	{
		return profileManager.GetUnlockedOldSongs();

	}
	/// <summary>
	/// Runs only for events newly recorded by SetGameEventHappened, so each chain fires once per
	/// profile. Cases can record further events, which run their own cases in turn; for example
	/// GetBlueColor also grants GetEraserColor.
	/// </summary>
	private void OnEventHappened(GameEvent e) {
		switch(e) {
			case GameEvent.YouAreBorn: 
				SetAchievement(Achievements.YOU_ARE_BORN);
				break;
			case GameEvent.GetBlueColor:
				SetGameEventHappened(GameEvent.GetEraserColor);
				break;
			case GameEvent.GetYellowColor:
				physicsManager.SetElectricityCanBeCut(true);
				break;
			// The old-songs unviewed marker is checked before SetUnlockedOldSongs, so it is set
			// only on the first clear.
			case GameEvent.GameCleared:
				profileManager.UpdateSelectedProfileLevel(101, true);

                SetGameEventHappened(GameEvent.UnlockedChallengeMode);

				if(!profileManager.GetUnlockedOldSongs()) {
					SetUnviewedSettings(SettingsUnviewedElements.HasViewedOldSongs);
				}

				SetAchievement(Achievements.BEAT_STORY);

                profileManager.SetUnlockedOldSongs();
				profileManager.SaveMetaProfileData();
                
                break;
			case GameEvent.GameClearedInChallengeMode:
				profileManager.UpdateSelectedProfileLevel(101, true);

                SetGameEventHappened(GameEvent.UnlockedNewBackground);

				SetAchievement(Achievements.BEAT_VOID);

				// Checked before the event is recorded, so the settings marker appears only on the
				// first unlock; recording the event then runs the UnlockedInternetLanguage case
				// below.
				if(!EventHappened(GameEvent.UnlockedInternetLanguage)) {
				   	SetUnviewedSettings(SettingsUnviewedElements.HasViewedInternetLanguage);
				}
				SetGameEventHappened (GameEvent.UnlockedInternetLanguage);

                break;
            case GameEvent.ClearedAllLevelsInChallengeModeExceptLast:
                doLastChallengeModeLevelAnimation = true;
                break;
            case GameEvent.AutoActivateChallengeModeAnimationDone:
                SetGameEventHappened(GameEvent.HasDoneUnlockedChallengeModeCutScene);
                SetGameEventHappened(GameEvent.HasShownUnlockedChallengeModeLabel);
                break;
			case GameEvent.AutoActivateInternetLanguageDone:
				SetGameEventHappened(GameEvent.HasDoneUnlockedInternetLanguageCutScene);
				SetGameEventHappened(GameEvent.HasShownUnlockedInternetLanguageLabel);
				break;
			case GameEvent.UnlockedInternetLanguage:
				// If the text manager already reports the language as unlocked, its label is
				// marked as shown.
				if(textManager.HasUnlockedInternetLanguage()) {
					SetGameEventHappened(GameEvent.HasShownUnlockedInternetLanguageLabel);
				}
				textManager.SetHasUnlockedInternetLanguage(true);
				profileManager.SaveMetaProfileData();
				break;
            default:
                break;
		}
	}
	
	/// <summary>
	/// The profile manager returns true only when the event was not yet recorded. Only then do the
	/// follow-up actions run; duplicates return false and change nothing here.
	/// </summary>
	public bool SetGameEventHappened(GameEvent e) {
		if(profileManager.SetGameEventHappened(e)) {
			OnEventHappened(e);
			return true;
		}
		
		return false;
	}
	
	public bool EventHappened(GameEvent e) {
		return profileManager.EventHappened(e);
	}

	public bool SetUnlockedMinigameHappened(UnlockedMinigames e)
	{
		return profileManager.SetUnlockedMinigameHappened(e);
	}

	public bool UnlockedMinigameHappened(UnlockedMinigames e)
	{
		return profileManager.UnlockedMinigameHappened(e);
	}

	public int GetUnlockedMinigameCount()
	{
		return profileManager.GetUnlockedMinigameCount();
	}

	public void RemoveUnlockedMinigameHappened(UnlockedMinigames e)
	{
		profileManager.RemoveUnlockedMinigameHappened(e);
	}

	public bool SetUnlockedArtGalleryHappened(UnlockedArtGallery e)
	{
		return profileManager.SetUnlockedArtGalleryHappened(e);
	}
	
	public bool UnlockedArtGalleryHappened(UnlockedArtGallery e)
	{
		return profileManager.UnlockedArtGalleryHappened(e);
	}
	
	public int GetUnlockedArtGalleryCount()
	{
		return profileManager.GetUnlockedArtGalleryCount();
	}

	public void RemoveUnlockedArtGalleryHappened(UnlockedArtGallery e)
	{
		profileManager.RemoveUnlockedArtGalleryHappened(e);
	}


	public bool SetUnviewedMinigame(ExtrasUnviewedMinigameEvents e)
	{
		return profileManager.SetUnviewedMinigame(e);
	}
	
	public bool UnviewedMinigameHappened(ExtrasUnviewedMinigameEvents e)
	{
		return profileManager.UnviewedMinigameHappened(e);
	}

	public void RemoveUnviewedMinigameHappened(ExtrasUnviewedMinigameEvents e)
	{
		profileManager.RemoveUnviewedMinigameHappened(e);
	}

	public int GetUnviewedMinigameCount()
	{
		return profileManager.GetUnviewedMinigameCount();
	}


	public bool SetUnviewedArtGallery(ExtrasUnviewedArtGalleryEvents e)
	{
		return profileManager.SetUnviewedArtGallery(e);
	}
	public int GetUnviewedArtGalleryCount()
	{
		return profileManager.GetUnviewedArtGalleryCount();
	}
	
	public bool UnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents e)
	{
		return profileManager.UnviewedArtGalleryHappened(e);
	}
	
	/// <summary>
	/// Saves only when the profile reports something was actually removed.
	/// </summary>
	public void RemoveUnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents e)
	{
		if(profileManager.RemoveUnviewedArtGalleryHappened(e)) {
			profileManager.SaveGame();
		}
	}


	public bool SetUnviewedSettings(SettingsUnviewedElements e)
	{
		return profileManager.SetUnviewedSettings(e);
	}
	
	public bool UnviewedSettingsHappened(SettingsUnviewedElements e)
	{
		return profileManager.UnviewedSettingsHappened(e);
	}
	
	public void RemoveUnviewedSettingsHappened(SettingsUnviewedElements e)
	{
		profileManager.RemoveUnviewedSettings(e);
	}

	public int GetUnviewedSettingsCount()
	{
		return profileManager.GetUnviewedSettingsCount();
	}


	/// <summary>
	/// Duplicates are ignored. A sort request stays pending until UpdateLogic even if later
	/// additions pass false.
	/// </summary>
	public void AddLogicObject(VD_Logic logic, bool hasToSort) {
		if(!logicObjects.Contains(logic)) {
			logicObjects.Add(logic);
			hasToSortLogicObjects = hasToSortLogicObjects || hasToSort;
		}
	}
	
	void RemoveLogicObject(VD_Logic logic) {
		logicObjects.Remove(logic);	
	}
	
	/// <summary>
	/// Rebuilds the logic list from the scene. Persistent objects were set up earlier and are not
	/// initialized again. Initialized objects and HUD elements that are copies or already
	/// initialized are skipped too. One sort at the end applies VD_Logic's own ordering.
	/// </summary>
	void InitializeAllLogicGameObjects()
	{
		if(debugging) {
			print ("---------------------------START initialize logic objects --------------------------------------------------");
		}
		logicObjects.Clear();
		object[] allLogicObjects = FindObjectsOfType(typeof(VD_Logic));
		foreach(VD_Logic logicObject in allLogicObjects) {
			AddLogicObject(logicObject, false);
			
			//Persistent logic objects already initialized, not initialize them again
			if(!IsPersistent(logicObject.gameObject)) {
				VD_HudElement logicObjectHud = logicObject.GetComponent<VD_HudElement>();
				if(!logicObject.IsInitialized()) {
					if(logicObjectHud == null || (logicObjectHud != null && !logicObjectHud.isInitialized && !logicObjectHud.isCopy)) {
						logicObject.SendMessage ("Initialize", SendMessageOptions.DontRequireReceiver);						
					}
				}				
			}
		}
		logicObjects.Sort();
	}
	
	public void SetBornEnabled(bool bornEnabled) {
		SetBornEnabled(bornEnabled, born);
	}
	
	/// <summary>
	/// Returns at once when no current born is set, even if logicBorn is given. It needs children
	/// named "BornPhysics", "BornSprite" and "BornAura" under the born. Enabling activates them and
	/// registers five logic objects; disabling removes them and deactivates the whole hierarchy.
	/// </summary>
	public void SetBornEnabled(bool bornEnabled, VD_LogicBorn logicBorn) {
        if(born == null) {
			return;
		}
		
		VD_Logic logicBornLogic = logicBorn.GetComponent<VD_Logic>();
		VD_Physics logicBornPhysics = (VD_Physics)logicBornLogic.transform.FindChild("BornPhysics").GetComponent(typeof(VD_Physics));
		VD_GraphicsComponent logicBornGraphicsSide = (VD_GraphicsSpriteWithMultipleAtlas)logicBornLogic.transform.FindChild("BornSprite").GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		VD_GraphicsComponent auraGraphicsSide = (VD_GraphicsSpriteWithMultipleAtlas)logicBorn.GetAura().GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
			
		isBornEnabled = bornEnabled;
			
		if(bornEnabled) {
			logicBorn.gameObject.active = true;
			logicBorn.transform.FindChild("BornAura").gameObject.active = true;
			
			logicBornGraphicsSide.Enable ();//Sideview
			logicBornGraphicsSide.gameObject.active = true;
			
			auraGraphicsSide.Enable ();
			auraGraphicsSide.gameObject.active = true;
			
			// Physics stays disabled even when enabling; SetBornType enables it explicitly
			// afterwards.
			logicBornPhysics.Disable();
			logicBornPhysics.gameObject.active = true;
			
			AddLogicObject(logicBorn, false);
			AddLogicObject(logicBornPhysics.GetComponent<VD_Logic>(), false);
			AddLogicObject (logicBornGraphicsSide.GetComponent<VD_Logic>(), false);			
			AddLogicObject (auraGraphicsSide.GetComponent<VD_Logic>(), false);
			AddLogicObject (logicBorn.GetAura(), false);
			logicObjects.Sort();
			audioManager.AddGameObjectFx(logicBorn.gameObject);
		} else {
			logicBornPhysics.Disable();
			logicBornGraphicsSide.Disable ();//Sideview
			auraGraphicsSide.Disable ();
			RemoveLogicObject (logicBorn);
			RemoveLogicObject (logicBornPhysics.GetComponent<VD_Logic>());
			RemoveLogicObject (logicBornGraphicsSide.GetComponent<VD_Logic>());
			RemoveLogicObject (auraGraphicsSide.GetComponent<VD_Logic>());
			RemoveLogicObject (logicBorn.GetAura());
            DisactivateGameObject(logicBorn.gameObject);
		}
	}
	
	void ResetPulseTime() {
		currentPulseTime = 0;
		isPulseFrame = true;
	}
	
	bool IsPulseFrame() {
		return isPulseFrame;
	}
	
	/// <summary>
	/// Accumulates frame time and fires when the total reaches pulseTime, dropping any remainder:
	/// with pulseTime 0.5 and frames of 0.2 the totals are 0.2, 0.4 and 0.6, so the third frame
	/// pulses and the count restarts at 0.
	/// </summary>
	void UpdatePulse() {
		currentPulseTime += Time.deltaTime;
		isPulseFrame = (currentPulseTime >= pulseTime);
		if(isPulseFrame) {
			currentPulseTime = 0;
		}
	}
	
	/// <summary>
	/// With fading the black loading screen is shown, and Update calls ResetLevel once it is opaque
	/// and ads are ready; without fading the reset happens now.
	/// </summary>
	public void ResetAndReturnToLastCheckPoint(bool fading){
		if(fading) {
			isReturningToLastCheckPoint = true;
			hudLoading.SetColor (LoadingColor.Black);
			hudLoading.Show(true, false);
		} else {
			ResetLevel();
		}
	}

	/// <summary>
	/// Compares instance ids of the given physics object's GameObject and the current born's
	/// physics GameObject, so a born must be set.
	/// </summary>
	public bool IsBorn(VD_Physics phys)
	{
		return phys.gameObject.GetInstanceID ()  == GetBorn().GetBornPhysics().gameObject.GetInstanceID();
	}
	
	/// <summary>
	/// Resets particles, brushes, backgrounds, auto paints, magenta spawners and the pulse. Then
	/// three passes over one snapshot of all GameObjects send PreReset, Reset and LateReset, so
	/// each phase reaches every object before the next starts. HUD elements are included only once
	/// initialized.
	/// </summary>
	void ResetLevel(){
		currentPhysicsFramesToSkip = skipPhysicsFramesAtReset;
		FinishAllParticles();
		brushManager.Reset();		
		activateChangeMode = false;			
		backGorundManager.Reset();
		autoPaintManager.Reset();
		spawnerMagentaManager.Reset();
		ResetPulseTime();
		isReturningToLastCheckPoint = false;
		
		if(born != null) {
			SetBornEnabled(true);
		}
		
		if(currentCheckPoint != null) {
			screenManager.ReturnToLastCheckPoint (currentCheckPoint.GetCameraModeWhenSaved());
		}
		
		physicsManager.ReturnToLastCheckPoint();
		
		object[] allObjects = FindObjectsOfType(typeof(GameObject));
		
		foreach(var o in allObjects) {
			GameObject go = (GameObject) o;
			if(go != null) {
				VD_HudElement goHud = go.GetComponent<VD_HudElement>();
				if(goHud == null || (goHud != null && goHud.isInitialized)){
					go.SendMessage("PreReset", SendMessageOptions.DontRequireReceiver);	
				}
			}
		}
		
		foreach(var o in allObjects) {
			GameObject go = (GameObject) o;
			if(go != null) {
				VD_HudElement goHud = go.GetComponent<VD_HudElement>();
				if(goHud == null || (goHud != null && goHud.isInitialized)){
					go.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);	
				}
			}
		}
		
		foreach(var o in allObjects) {
			GameObject go = (GameObject) o;
			if(go != null) {
				VD_HudElement goHud = go.GetComponent<VD_HudElement>();
				if(goHud == null || (goHud != null && goHud.isInitialized)){
					go.SendMessage("LateReset", SendMessageOptions.DontRequireReceiver);	
				}
			}
		}
		
		
		// The respawn point keeps the checkpoint's x and y but uses bornZ, so the born always
		// returns to the same depth.
		Vector3 respawnPosition = GetCurrentCheckPointRespawnPosition();
		if(born != null) {
			born.SetInitialPosition (new Vector3(respawnPosition.x, respawnPosition.y, bornZ));
			
			if(currentCheckPoint != null) {
				currentCheckPoint.RespawnBorn();
			}
		}
		
		hudLoading.Hide();
		if(currentCheckPoint != null) {
			screenManager.ResetCameraPosition();
		}
		achievementChecker.Reset();
		
		Unpause();
    }
	
	public void SetCameraMode(CameraMode cameraMode, bool createStuffForCameraMode){
		gameCamera.ChangeCameraMode(cameraMode, createStuffForCameraMode);	
	}
	
	public void StartCheckPointEffect(int checkPointId, VD_LogicCheckPoint checkpoint){
		StartPerformingCheckPointRemoveAllPaintings(checkPointId, checkpoint);
		autoPaintManager.StartCheckPointEffect();
	}
	
	public void UpdateCheckPointEffect(){
		autoPaintManager.UpdateCheckPointEffect();
	}
	
	public void EndCheckPointEffect(int checkPointId){
		EndPerformingCheckPointRemoveAllPaintings(checkPointId);
		autoPaintManager.EndCheckPointEffect();	
	}
	
	public VD_LogicBorn GetBorn(){
		return born;	
	}
	
	/// <summary>
	/// Zero in menu mode or with no born. UpdateLogic measures radius checks from this value, so in
	/// menu mode distances are taken from the origin.
	/// </summary>
	public Vector3 GetBornPosition(){
		if(!isMenuMode && born != null) {
			return born.GetBornPhysics().transform.position;
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// With no checkpoint the level counts as being at its start.
	/// </summary>
	public bool IsCurrentCheckPointStartingCheckPoint(){
		if(currentCheckPoint != null) {
			return currentCheckPoint.startingCheckPoint;	
		}
		
		return true;
	}
	
	public Vector3 GetCurrentCheckPointRespawnPosition(){
		if(currentCheckPoint != null) {
			return currentCheckPoint.GetRespawnPosition();
		}
		
		return Vector3.zero;
	}
	
	public bool HasPermanentAutoPaints(VD_Terrain terrain) {
		return autoPaintManager.HasPermanentAutoPaints(terrain);
	}
	
	public VD_LogicCheckPoint GetCurrentCheckPoint(){
		return currentCheckPoint;	
	}
	
	public VD_Terrain GetCurrentTerrain() {
		return born.GetCurrentTerrain();
	}
	
	/// <summary>
	/// Requires a non-null checkpoint. It records born type and camera mode, then sends SaveState
	/// to every GameObject in the scene.
	/// </summary>
	public void SetCurrentCheckPoint(VD_LogicCheckPoint newCheckPoint){
		currentCheckPoint = newCheckPoint;
		currentCheckPoint.SetBornTypeWhenSaved(currentBornType);
		currentCheckPoint.SetCameraModeWhenSaved(gameCamera.GetCameraMode());
		
		object[] allObjects = FindObjectsOfType(typeof(GameObject));
		
		foreach(var item in allObjects) {
			GameObject go = (GameObject) item;
			go.SendMessage ("SaveState", SendMessageOptions.DontRequireReceiver);	
		}
	}
	
	public bool IsPaused(){
		return isPaused;	
	}
	
	/// <summary>
	/// The camera is paused only on the change from unpaused, but control is disabled and Pause is
	/// sent to logic objects on every call.
	/// </summary>
	public void Pause(){		
        if (!isPaused)
        {
            gameCamera.Pause();
        }
		isPaused = true;
		inputManager.DisableControl();
		inputManager.SetCanControlMouseLeft(true);
		for(int i = 0; i < logicObjects.Count; i++) {
			logicObjects[i].SendMessage ("Pause", SendMessageOptions.DontRequireReceiver);
		}
		audioManager.Pause ();
	}
	
	public void Unpause() {
		isPaused = false;
		inputManager.EnableControl();
		for(int i = 0; i < logicObjects.Count; i++) {
			logicObjects[i].SendMessage ("Unpause", SendMessageOptions.DontRequireReceiver);
		}
		audioManager.Unpause ();
		gameCamera.Unpause();
	}
	
	/// <summary>
	/// Objects flagged updateOnlyIfInsidePhysicsRadium update only near the born: with a radius of
	/// 20 and an offset of 5, one 24 units away updates and one 26 away does not.
	/// </summary>
	void UpdateLogic() {
		if(hasToSortLogicObjects) {
			logicObjects.Sort();
			hasToSortLogicObjects = false;
		}

        for(int i =0; i < logicObjects.Count; i++) {
            bool updateInThis_i = true;
            if (logicObjects[i].updateOnlyIfInsidePhysicsRadium)
            {
                float distanceDifference = Vector3.Distance(GetBornPosition(), logicObjects[i].GetPositionToCheckPhysicsRadium());
                updateInThis_i = distanceDifference <= (physicsManager.physicsUpdateRadium + logicObjects[i].radiumOffset);
            }
            if (updateInThis_i)
            {
                logicObjects[i].UpdateLogic();
            }
        }
	}
	
	public int GetLevelNumber() {
		return currentLevelNumber;
	}
	
	public void UpdateBackGorunds() {
		backGorundManager.UpdateBackgorunds();
	}
	
	/// <summary>
	/// Starts a white fade and fades out effects. UpdateChangeMode, called from LateUpdate, waits
	/// for the fade to become opaque before switching.
	/// </summary>
	public void ActivateChangeMode() {
        hudLoading.Show(true,true);
		hudLoading.SetColor(LoadingColor.White); 			
		audioManager.FadeOutAllFxSounds();

		activateChangeMode = true;
	}
	
	/// <summary>
	/// Once the fade is opaque, challenge mode is toggled (in debugging, debuggingLevelFlags is
	/// flipped along with it) and the current scene reloads without a song change. LoadLevel then
	/// picks the level flag from the new state.
	/// </summary>
	public void UpdateChangeMode() {
		if(activateChangeMode) {
			//Wait until white transiton ends to load new Level
			if(hudLoading.IsOpaque()) {
				activateChangeMode = false;

				if(!debugging) {
					SetChallengeModeActivated(!IsChallengeModeActivated());					
				} else {
					if(debuggingLevelFlags == LevelFlags.Challenge) {
						debuggingLevelFlags = LevelFlags.Normal;
						SetChallengeModeActivated(false);
					} else {
						debuggingLevelFlags = LevelFlags.Challenge;
						SetChallengeModeActivated(true);
					}
				}
                
                LoadLevel (Application.loadedLevelName, false);
			}
		}
	}
	
	public void RepaintAutoPaintsOfTerrain(VD_Terrain terrain, ref VD_Quad totalRemovedPaintQuad) {
		autoPaintManager.RepaintAutoPaintsOfTerrain(terrain, ref totalRemovedPaintQuad);
	}
	
	public void FadeOutSong() {
		audioManager.FadeOutSong();
	}
	
	public void SetPlayedCocorainShotThisFrame(bool played) {
		playedCocorainShotThisFrame = played;
	}
	
	public bool GetPlayedCocorainShotThisFrame() {
		return playedCocorainShotThisFrame;
	}

	
	/// <summary>
	/// Frame order: stop while loading or expired, then camera, pulse and play time, physics, input
	/// and mouse, born and logic, audio, the pending checkpoint reset, palette and benchmark.
	/// Camera, input and audio update even while paused; physics also needs Playing or Minigame
	/// state and a nonzero frame time.
	/// </summary>
	void Update () {
		if(isLoadingLevelAsync) {
			return;
		}
		SetPlayedCocorainShotThisFrame(false);
		float timeDeltaTime = Time.deltaTime;
		if(hasMaxDate)
        {
            if (System.DateTime.Now > maxDate)
            {
                Application.Quit();
                canStartUpdating = false;
            }
        }
        if (!canStartUpdating)
        {
            return;
        }
		autoPaintManager.ResetNumRepaintsThisFrame();
		
		gameCamera.UpdateCamera();
		
		if(!IsPaused()) {		
			UpdatePulse();

			if(!isMenuMode) {
				currentProfileTimePlayed += timeDeltaTime;
                // Play time counts only outside menu mode and unpaused, and is capped at 5000.
                if (currentProfileTimePlayed > 5000)
                {
                    currentProfileTimePlayed = 5000;
                }
            }
		}
		
		// The skip counter decreases every frame, paused or not, so a reset's skip can run out
		// during a pause.
		if(currentPhysicsFramesToSkip > 0) {
			currentPhysicsFramesToSkip--;
		}
		
		if(!IsPaused() && timeDeltaTime > 0) {
			if(menuManager.GetGameState() == GameState.Playing || menuManager.GetGameState() == GameState.Minigame) {
				if(currentPhysicsFramesToSkip <= 0) {
					physicsManager.UpdatePhysics();
				}
			}
		}
		
		inputManager.UpdateInput();
		brushManager.UpdateMouse();
		
		if(!IsPaused() && timeDeltaTime > 0) {
			if(born != null) {
				GetBorn().UpdateBornMovements();												
			}
			UpdateLogic ();
			achievementChecker.Update();
		}
		
		audioManager.UpdateAudio();
		
		if(isReturningToLastCheckPoint) {
			if(hudLoading.IsOpaque()) {
                // The reset waits for both the opaque fade and ad readiness, and is retried every
                // frame until both hold.
                if (adsManager.CheckForAdsReady())
                {
                    ResetLevel();
                    GC.Collect();
                }
				
			}
		}
		
		if(addPalette) {
			hudManager.AddHudElement("HudTerrainPainter");	
			addPalette = false;
		}
		
		UpdateRateApp();

		if(mCorrectSceneToBenchmark)
		{
			UpdateCheckFramerateToChangeResolution();
		}
	}
	
	/// <summary>
	/// Depth-first; when a child is destroyed at once it leaves the child list, so the index steps
	/// back to visit the child that moved into its place. Minigame controllers are destroyed even
	/// if persistent, and the object with the hardcoded name checked here, and its direct children,
	/// are kept. Returns true when the object was destroyed.
	/// </summary>
	bool DestroyGameObjectAndSonsIfNotPersistent(GameObject go) {
		if(go != null) {
			for(int i = 0; i < go.transform.childCount; i++) {
				if(DestroyGameObjectAndSonsIfNotPersistent(go.transform.GetChild(i).gameObject)) {
					i--;
				}
			}
			
			if(go != null) {
				if(!IsPersistent(go) || IsMiniGameController(go)) {
					bool ignoreGameObject = false;
					
					if(go.name == "prime[31]" || (go.transform.parent != null && go.transform.parent.name == "prime[31]")) {
						ignoreGameObject = true;	
					}
					
					if(!ignoreGameObject) {
						DestroyImmediate(go);
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	bool IsMiniGameController(GameObject go)
	{
		VD_Manager manager = go.GetComponent<VD_Manager>();
		if(manager != null) {
			return manager.IsMinigameController();
		}
		return false;
	}

	void UpdateRateApp ()
	{
	}
	
	/// <summary>
	/// Frame-rate benchmark state. Averages are collected per screen, and a slow screen lowers the
	/// resolution in steps of a tenth of native size.
	/// </summary>
	private const string mFPSLevelNameToBenchmark = "World00-Level01";
	private bool mCorrectSceneToBenchmark = false;

    /// <summary>
    /// Below 28 fps the resolution may drop while density stays above 170 DPI; below 20 fps it may
    /// drop further, down to 130 DPI.
    /// </summary>
    private const float mFPSLimit = 28.0f;
    private const float mDPILowLimit = 170.0f;
    private const float mFPSLowestLimit = 20.0f;
    private const float mDPILowestLimit = 130.0f;

    private int mNativeWidth;
    private int mNativeHeight;
    private float mScreenFactor;
    private int mFPSLastScreenNumber;
    private long mFPSCounter;
    private float mFPSFramesAvg;
    private float mFPSTimer;
    private float mFPSCheckResolutionTimer;

    private float mFPSFrames;

    private float mSizeInches;

    private bool mAlreadyBenchmarked;
	/// <summary>
	/// Evaluated when the screen changes, if a previous screen was seen and was measured for at
	/// least 3 seconds. A low average lowers mScreenFactor by 0.1 and applies and saves the
	/// resolution only if its DPI stays above the matching limit. The average restarts on every
	/// screen change.
	/// </summary>
	private void UpdateCheckFramerateToChangeResolution()
    {
        int lNewScreenNumber = GetCurrentScreenNumber();
        if (lNewScreenNumber != mFPSLastScreenNumber)
        {
            if (mFPSLastScreenNumber != -1 && mFPSCheckResolutionTimer >= 3f)
            {
		        if (mFPSFramesAvg < mFPSLowestLimit)
		        {  
		            mScreenFactor -= 0.1f;
                    // With 2560x1440 on a 6-inch screen, factor 0.9 gives 2304x1296, about 2643 px
                    // diagonal and 440 DPI, so the new size is applied and saved.
                    int lResWidth = (int)(mNativeWidth * mScreenFactor);
                    int lResHeight = (int)(mNativeHeight * mScreenFactor);
                    float lDpi = Mathf.Sqrt((lResWidth * lResWidth) + (lResHeight * lResHeight)) / mSizeInches;
                    if (lDpi > mDPILowestLimit)
                    {
                        Screen.SetResolution(lResWidth, lResHeight, true);
                        PlayerPrefs.SetInt("WidthBenchmark", lResWidth);
                        PlayerPrefs.SetInt("HeightBenchmark", lResHeight);
                        PlayerPrefs.Save();
                    }
                }
                else if (mFPSFramesAvg < mFPSLimit)
                {
                    mScreenFactor -= 0.1f;
                    int lResWidth = (int)(mNativeWidth * mScreenFactor);
                    int lResHeight = (int)(mNativeHeight * mScreenFactor);
                    float lDpi = Mathf.Sqrt((lResWidth * lResWidth) + (lResHeight * lResHeight)) / mSizeInches;
                    if (lDpi > mDPILowLimit)
                    {
                        Screen.SetResolution(lResWidth, lResHeight, true);
                        PlayerPrefs.SetInt("WidthBenchmark", lResWidth);
                        PlayerPrefs.SetInt("HeightBenchmark", lResHeight);
                        PlayerPrefs.Save();
                    }
                }
            }

            mFPSCheckResolutionTimer = 0f;
            mFPSCounter = 0;
            mFPSFramesAvg = 0f;
        }

        //Calculate avg fps
        int lNewFramerate = Mathf.RoundToInt(1.0f / Time.deltaTime);
        mFPSCounter++;
        // Running mean without storing samples: an average of 30 over two frames plus a new 24 as
        // the third gives 30 + (24 - 30) / 3 = 28.
        mFPSFramesAvg += ((lNewFramerate - mFPSFramesAvg) / mFPSCounter);

        mFPSTimer += Time.deltaTime;
        mFPSCheckResolutionTimer += Time.deltaTime;
        if (mFPSTimer >= 0.1f)
        {
            mFPSTimer = 0f;
            mFPSFrames = lNewFramerate;
        }

        mFPSLastScreenNumber = lNewScreenNumber;
        mAlreadyBenchmarked = true;
	}
	
	/// <summary>
	/// Runs between levels. The logic list is emptied, brush textures are released, the song is
	/// stopped when requested, and painting and void objects are deleted before the scene sweep.
	/// The null checks matter because Unity reports objects already destroyed in the sweep as null.
	/// </summary>
	private void DestroyAllNonPersistentGameObjects(){
		logicObjects.Clear();
		ClearUnusedParticles();	
		brushManager.ReleaseBrushTextures();
		if((changeSongAfterLoadLevel || forceNoSoundsBetweenLoads) ) {
			audioManager.StopSong();
		}
		physicsManager.DeleteAllPaintingObjects(true);
		gameCamera.DestroyVoidObjects();
		
		object[] allObjects = FindObjectsOfType(typeof(GameObject));
		foreach(var objectPair in allObjects) {
			if(objectPair != null) {
				GameObject go = (GameObject) objectPair;
				
				if(go != null) {
					DestroyGameObjectAndSonsIfNotPersistent(go);
				}
			}
		}
	
	}
	
	private void SendEndLevelMessageToAllGameObjects(){
		object[] allObjects = FindObjectsOfType(typeof(GameObject));
		foreach(var objectPair in allObjects) {
			if(objectPair != null) {
				GameObject go = (GameObject) objectPair;
				go.SendMessage("EndLevel", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// An object is kept across level changes if any one of these tests holds; most of them look at
	/// the root of its hierarchy.
	/// </summary>
	public bool IsPersistent(GameObject go){
		return (BelongsToCamera(go) || BelongsToPersistentManager(go) || IsSong(go) || IsVoice(go) || IsSpriteAnimationPump(go) || IsHudElementCloneFromPersistent(go) || IsAudioHandler(go) || IsParticle(go));	
	} 
	
	/// <summary>
	/// Walks up to the root. A root HUD copy is persistent exactly when the element it was synced
	/// from is persistent.
	/// </summary>
	bool IsHudElementCloneFromPersistent(GameObject go) {
		if(go.transform.parent == null) {
			VD_HudElement hudElementCopy = go.GetComponent<VD_HudElement>();
			if(hudElementCopy != null) {
				if(hudElementCopy.isCopy) {
					return IsPersistent(hudElementCopy.GetHudElementSyncedFrom().gameObject);
				}
				
				return false;
			}
			
			return false;
		}
		return IsHudElementCloneFromPersistent(go.transform.parent.gameObject);
	}
	
	bool IsSpriteAnimationPump(GameObject go){
		if(go.GetComponent<SpriteAnimationPump>()!=null){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Walks up to the root and defers to the root particle's own persistence flag, which
	/// InitParticle sets for every pooled particle.
	/// </summary>
	bool IsParticle(GameObject go) {
		if(go.transform.parent == null) {
			VD_LogicParticle particle = go.GetComponent<VD_LogicParticle>();
			if(particle != null) {
				return particle.IsPersistent();
			}
			return false;
		}
		return IsParticle(go.transform.parent.gameObject);
	}
	
	bool IsAudioHandler(GameObject go) {
		if(go.transform.parent == null) {
			return go.GetComponent<VD_AudioSourceHandler>()!=null;
		}
		return IsAudioHandler(go.transform.parent.gameObject);
	}
	
	bool IsPaint(GameObject go){
		if(go.transform.parent == null) {
			return go.GetComponent<VD_Paint>()!=null;
		}
		return IsPaint(go.transform.parent.gameObject);
	}
	
	bool IsSong(GameObject go){
		if(go.transform.parent == null) {
			return go.GetComponent<VD_Song>()!=null;
		}
		return IsSong(go.transform.parent.gameObject);
	}
	
	bool IsVoice(GameObject go){
		if(go.transform.parent == null) {
			return go.GetComponent<VD_Voice>()!=null;
		}
		return IsVoice(go.transform.parent.gameObject);
	}
	
	bool BelongsToCamera(GameObject go){
		if(go.transform.parent == null) {
			return go.GetComponent<VD_GameCamera>()!=null || go.GetComponent<VD_PaintingsCamera>()!=null;
		}
		return BelongsToCamera(go.transform.parent.gameObject);
	}
	
	bool BelongsToPersistentManager(GameObject go){
		if(go.transform.parent == null) {
			return go.GetComponent<VD_Manager>() != null;
		}
		return BelongsToPersistentManager(go.transform.parent.gameObject);
	}
	
	bool BelongsToBorn(GameObject go){
		if(go.transform.parent == null) {
			return go.GetComponent<VD_LogicBorn>() != null;
		}
		return BelongsToBorn(go.transform.parent.gameObject);
	}
	
	/// <summary>
	/// Counts paint particles in any state except Disactivated.
	/// </summary>
	public int GetNumberOfPaintParticles() {
		int num = 0;
		for(int i = 0; i < paintParticles.Count; i++) {
			if(paintParticles[i].GetCurrentState() != LogicState.Disactivated) {
				num++;	
			}
		}
		
		return num;
	}
	
	public bool IsLoadingAnotherLevel() {
		return loadAnotherLevel;	
	}
	
	/// <summary>
	/// Per the existing note the change-mode switch runs first. A scheduled load then sets the
	/// LoadingNextLevel state, saves the profile, sends EndLevel, re-enables the born, ends audio,
	/// destroys non-persistent objects, frees memory, unloads text packs and starts the
	/// asynchronous load, which blocks Update until InitializeLevel or InitializeMenuMode runs.
	/// </summary>
	void LateUpdate () {
		// UpdateChangeMode takes effect instantlly, but the WHITE FADE should be first.
		UpdateChangeMode();
		if(loadAnotherLevel && !endedSoundsAndEffects) {
			audioManager.EndLevel();
			endedSoundsAndEffects = true;
		}
		
		if(loadAnotherLevel && endedSoundsAndEffects) {
			lastLevelPlayed = Application.loadedLevelName;
			menuManager.SetGameState (GameState.LoadingNextLevel);
			
			profileManager.SaveIfNeeded();
		}
		
		if(loadAnotherLevel && endedSoundsAndEffects){
			loadAnotherLevel = false;
			
			SendEndLevelMessageToAllGameObjects();
			
			if(born != null) {
				SetBornEnabled(true);
			}
			
			audioManager.EndLevel();
			
			DestroyAllNonPersistentGameObjects();		
			
			Resources.UnloadUnusedAssets();
			
			GC.Collect();
			if(debugging) {
				print (" ----- LOAD NEXT LEVEL ----- " + loadLevelName);	
			}
			textManager.UnLoadAllTextPacksExceptMenu();
			if(debugging) {
				print (" UnLoadTextPack... DONE");	
			}
			isLoadingLevelAsync = true;
			Application.LoadLevelAsync(loadLevelName);
			if(debugging) {
				print (" ----- START LOAD LEVEL ASYNC ----- " + loadLevelName);	
			}
			GC.Collect();
			if(debugging) {
				print (" System.GC.Collect ()... DONE");	
			}
		}
	}
	
	/// <summary>
	/// Steps forward through Blue, Green, Brown, Red, Yellow, but only into a colour whose unlock
	/// event has happened; otherwise it falls back to Blue. On Green without Brown unlocked the
	/// result is Blue. Black returns the palette's last colour.
	/// </summary>
	public TerrainColor GetNextColor() {
		TerrainColor actualColor = hudPalette.GetCurrentColor();
		TerrainColor newColor = actualColor;
		switch(actualColor) {
			case TerrainColor.Black:
				newColor = hudPalette.GetLastColor();
				break;
			
			case TerrainColor.Blue:
				if(EventHappened(GameEvent.GetGreenColor)) {
					newColor = TerrainColor.Green;
				} else {
					newColor = TerrainColor.Blue;
				}
				break;	
			case TerrainColor.Green:
				if(EventHappened(GameEvent.GetBrownColor)) {
					newColor = TerrainColor.Brown;
				} else {
					newColor = TerrainColor.Blue;
				}
				break;
			case TerrainColor.Brown:
				if(EventHappened(GameEvent.GetRedColor)) {
					newColor = TerrainColor.Red;
				} else {
					newColor = TerrainColor.Blue;
				}
				break;
			case TerrainColor.Red:
				if(EventHappened(GameEvent.GetYellowColor)) {
					newColor = TerrainColor.Yellow;
				} else {
					newColor = TerrainColor.Blue;
				}
				break;
			case TerrainColor.Yellow:
				newColor = TerrainColor.Blue;
				break;
		}
		
		return newColor;
	}
	
	/// <summary>
	/// From Blue it jumps to the highest unlocked colour, checked from Yellow downward; every other
	/// colour steps back one place unconditionally, and Black returns the palette's last colour.
	/// </summary>
	public TerrainColor GetPreviousColor() {
		TerrainColor actualColor = hudPalette.GetCurrentColor();
		TerrainColor newColor = actualColor;
		switch(actualColor) {
			case TerrainColor.Black:
				newColor = hudPalette.GetLastColor();
				break;
			
			case TerrainColor.Blue:
				if(EventHappened(GameEvent.GetYellowColor)) {
					newColor = TerrainColor.Yellow;
				} else if(EventHappened(GameEvent.GetRedColor)) {
						newColor = TerrainColor.Red;
				} else if(EventHappened(GameEvent.GetBrownColor)) {
						newColor = TerrainColor.Brown;
				} else if(EventHappened(GameEvent.GetGreenColor)) {
						newColor = TerrainColor.Green;
				} else {
					newColor = TerrainColor.Blue;
				}
				break;	
			case TerrainColor.Green:
				newColor = TerrainColor.Blue;
				break;
			case TerrainColor.Brown:
				newColor = TerrainColor.Green;
				break;
			case TerrainColor.Red:
				newColor = TerrainColor.Brown;
				break;
			case TerrainColor.Yellow:
				newColor = TerrainColor.Red;
				break;
		}
		
		return newColor;
	}
	
	public void SetMouseVisible(bool visible) {
		brushManager.ChangeMouseVisible(visible);
	}

	public int GetCurrentQuality()
	{
		return QualitySettings.GetQualityLevel();
	}

	public bool GetFullscreen()
	{
		return mFullscreen;
	}

	/// <summary>
	/// Tells the configuration manager only when the value actually changes; ActivateFullscreen
	/// does the same.
	/// </summary>
	public void DeactivateFullscreen()
	{
		if(mFullscreen) {
			mFullscreen = false;
			VD_ConfigurationManager.GetInstance().SetFullScreen(mFullscreen);
		}
	}

	public void ActivateFullscreen()
	{
		if(!mFullscreen) {
			mFullscreen = true;
			VD_ConfigurationManager.GetInstance().SetFullScreen(mFullscreen);
		}
	}

	/// <summary>
	/// Passes false for applyExpensiveChanges, so Unity skips the costly changes that a quality
	/// switch would otherwise apply.
	/// </summary>
	private void UpdateQualityMode (int aLevel)
	{
		QualitySettings.SetQualityLevel(aLevel, false);
	}

	public int GetQualityMode()
	{
		return QualitySettings.GetQualityLevel();
	}
}
