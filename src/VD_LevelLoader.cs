/*
 * Sets up a scene. Start makes sure each long-lived manager exists, creating any missing one from
 * its prefab and keeping it across scene loads. It then initializes only the managers it just
 * created, so managers carried over from an earlier scene keep their state. TryInitializingGame
 * switches every manager to updating and spawns the player when the scene starts in Playing. It
 * then pushes this scene's settings into the managers: camera mode, temperature, terrain
 * connections, song and starting game state. The gameInitialized flag makes that work happen once
 * per loader.
 */
using UnityEngine;

public class VD_LevelLoader : MonoBehaviour {
	
	/// <summary>
	/// Manager prefabs are used by Start only when no live instance of the matching manager exists.
	/// Each copy is instantiated at the origin and kept alive across scene loads.
	/// </summary>
	public Object inputManagerPrefab;
	public Object gameCameraPrefab;
	public Object screenManagerPrefab;
	public Object menuManagerPrefab;
	public Object hudManagerPrefab;
	public Object debugPanelPrefab;
	public Object brushManagerPrefab;
	public Object physicsManagerPrefab;
	public Object textManagerPrefab;
	public Object gameWorldManagerPrefab;
	public Object profileManagerPrefab;
	public Object audioManagerPrefab;
	public Object inAppPurchaseManagerPrefab;
	public Object socialNetworkManagerPrefab;
	public Object addsManagerPrefab;
	/// <summary>
	/// Player prefabs chosen by CreateBornObject; both spawn at (0, 0, -6.5).
	/// </summary>
	public Object bornPrefab;
	public Object babyBornPrefab;
	public Object spriteAnimationPumpPrefab;
	public Object profilerPrefab;
	
	/// <summary>
	/// Scene's requested state. SetGameWorldManagerStuff reads it before SetInitialGameState can
	/// replace it with a pending next-level state.
	/// </summary>
	public GameState startingGameState;
	public CameraMode cameraMode;
	/// <summary>
	/// Requested player variant for each level flag value (Normal, Challenge, AfterTutorial), read
	/// in SetGameWorldManagerStuff.
	/// </summary>
	public BornType bornType;
	public BornType bornTypeChallenge;
	public BornType bornTypeAfterTutorial;
	public TerrainColor paintedOnMagentaSpriteColor = TerrainColor.NonTraspasableNonPaintable;
	public int levelNumber;
	public bool isTutorialLevel;
	public string song;
	public bool forceRestartSong;
	
	/// <summary>
	/// True only when this Start had to create the profile manager, which then gets initialized.
	/// </summary>
	bool createProfileManager = false;
	
	VD_InputManager inputManager;
	VD_GameCamera gameCamera;
	VD_PaintingsCamera paintingsCamera;
	VD_HudCamera hudCamera;
	VD_ScreenManager screenManager;
	VD_MenuManager menuManager;
	VD_HudManager hudManager;
	VD_IphoneDebugPanel debugPanel;
	VD_BrushManager brushManager;
	VD_PhysicsManager physicsManager;
	VD_TextManager textManager;
	VD_GameWorldManager gameWorldManager;
	VD_ProfileManager profileManager;
	VD_AudioManager audioManager;
	VD_Profiler profiler;
	VD_InAppPurchaseManager inAppPurchaseManager;
	VD_SocialNetworkManager socialNetworkManager;
	VD_AddsManager addsManager;
	
	//ENVIRONMENT TEMPERATURE
	public LevelTemperature levelTemperature;
	/// <summary>
	/// Both arrays are handed by reference to the physics manager in SetInitialGameState.
	/// </summary>
	public VD_Terrain[] levelDisabledTerrainConnectionsA;
	public VD_Terrain[] levelDisabledTerrainConnectionsB;
	
	/// <summary>
	/// Stays null unless the scene starts in Playing and the current level flags match one of the
	/// three handled cases.
	/// </summary>
	VD_LogicBorn born;
	public bool forceBlackBorders;
	
	protected int mCount = 0;
	
	/// <summary>
	/// Set at the top of TryInitializingGame, so any later call returns at once.
	/// </summary>
	bool gameInitialized = false;
	
	/// <summary>
	/// Set true at the end of Start so the first Update skips its own attempt.
	/// </summary>
	bool triedInitializingGame = false;
	
	private void OnLevelWasLoaded() {
		
	}
	
	// Use this for initialization
	void Start () {
		mCount = 0;
		gameInitialized = false;
		born = null;
		// Every missing manager is instantiated before any is initialized. The Instance lookups
		// below then find objects created in this pass.
		bool ceateSpriteAnimationPump = !(bool)SpriteAnimationPump.instance;
		if (ceateSpriteAnimationPump)
			DontDestroyOnLoad (Instantiate (spriteAnimationPumpPrefab, Vector3.zero, Quaternion.identity));
		
		bool createTextManager = !(bool)VD_TextManager.Instance;
		if (createTextManager)
			DontDestroyOnLoad (Instantiate (textManagerPrefab, Vector3.zero, Quaternion.identity));
		
		bool createAudioManager = !(bool)VD_AudioManager.Instance;
		if (createAudioManager)
			DontDestroyOnLoad (Instantiate (audioManagerPrefab, Vector3.zero, Quaternion.identity));
		
		bool createInputManager = !(bool)VD_InputManager.Instance;
		if (createInputManager)
			DontDestroyOnLoad (Instantiate(inputManagerPrefab, Vector3.zero, Quaternion.identity));		
		
		bool createInAppPurchaseManager = !(bool)VD_InAppPurchaseManager.Instance;
		if (createInAppPurchaseManager)
			DontDestroyOnLoad (Instantiate(inAppPurchaseManagerPrefab, Vector3.zero, Quaternion.identity));		
		
		// This manager is located by searching the scene for its type rather than through a static
		// instance, both here and when fetched below.
		bool createSocialNetworkManager = !(bool)GameObject.FindObjectOfType(typeof(VD_SocialNetworkManager));
		if (createSocialNetworkManager)
			DontDestroyOnLoad (Instantiate(socialNetworkManagerPrefab, Vector3.zero, Quaternion.identity));		
			
		bool createAddsManager = !(bool)VD_AddsManager.Instance;
		if (createAddsManager)
			DontDestroyOnLoad (Instantiate(addsManagerPrefab, Vector3.zero, Quaternion.identity));		
		
		bool createGameCamera = !(bool)VD_GameCamera.Instance;
		if (createGameCamera)
			DontDestroyOnLoad (Instantiate(gameCameraPrefab, Vector3.zero, Quaternion.identity));
		
		bool createScreenManager = !(bool)VD_ScreenManager.Instance;
		if(createScreenManager)
			DontDestroyOnLoad (Instantiate(screenManagerPrefab, Vector3.zero, Quaternion.identity));
		
		bool createHudManager = !(bool)VD_HudManager.Instance;
		if(createHudManager)
			DontDestroyOnLoad (Instantiate(hudManagerPrefab, Vector3.zero, Quaternion.identity));
		
		bool createMenuManager = !(bool)VD_MenuManager.Instance;
		if (createMenuManager)
			DontDestroyOnLoad (Instantiate(menuManagerPrefab, Vector3.zero, Quaternion.identity));
		
		bool createBrushManager = !(bool)VD_BrushManager.Instance;
		if (createBrushManager)
			DontDestroyOnLoad (Instantiate(brushManagerPrefab, Vector3.zero, Quaternion.identity));
		
		bool createPhysicsManager = !(bool)VD_PhysicsManager.Instance;
		if (createPhysicsManager)
			DontDestroyOnLoad (Instantiate(physicsManagerPrefab, Vector3.zero, Quaternion.identity));
		
		createProfileManager =  !(bool)VD_ProfileManager.Instance;
		if(createProfileManager)
			DontDestroyOnLoad(Instantiate(profileManagerPrefab, Vector3.zero, Quaternion.identity));
		
		bool createGameWorldManager = !(bool)VD_GameWorldManager.Instance;
		if (createGameWorldManager)
			DontDestroyOnLoad (Instantiate(gameWorldManagerPrefab, Vector3.zero, Quaternion.identity));
		
		bool createProfiler = !(bool)VD_Profiler.Instance;
		if (createProfiler)
            DontDestroyOnLoad (Instantiate(profilerPrefab, Vector3.zero, Quaternion.identity));
		
		// Initialize runs only for managers created above. A manager reused from an earlier scene
		// is fetched but not reinitialized.
		textManager = VD_TextManager.Instance;
		if (createTextManager)
			textManager.Initialize();
		
		audioManager = VD_AudioManager.Instance;
		if (createAudioManager)
			audioManager.Initialize();
		
		inputManager = VD_InputManager.Instance;
		if (createInputManager)
			inputManager.Initialize();
		
		inAppPurchaseManager = VD_InAppPurchaseManager.Instance;
		if (createInAppPurchaseManager)
			inAppPurchaseManager.Initialize();
		
		socialNetworkManager = GameObject.FindObjectOfType(typeof(VD_SocialNetworkManager)) as VD_SocialNetworkManager;
		if (createSocialNetworkManager)
			socialNetworkManager.Initialize();
		
		gameCamera = VD_GameCamera.Instance;
		if (createGameCamera)
			gameCamera.Initialize();
		
		screenManager = VD_ScreenManager.Instance;
		if (createScreenManager)
			screenManager.Initialize();
		
		hudManager = VD_HudManager.Instance;
		if (createHudManager)
			hudManager.Initialize();
		
		addsManager = VD_AddsManager.Instance;
		if (createAddsManager)
			addsManager.Initialize();
		
		menuManager = VD_MenuManager.Instance;
		if (createMenuManager)
			menuManager.Initialize();
		
		brushManager = VD_BrushManager.Instance;
		if(createBrushManager)
			brushManager.Initialize();
		
		physicsManager = VD_PhysicsManager.Instance;
		if (createPhysicsManager) 
			physicsManager.Initialize();
		
		gameWorldManager = VD_GameWorldManager.Instance;
		if (createGameWorldManager) {
			gameWorldManager.Initialize();
		}
		// Runs on every scene load, even for a reused world manager, so the level id always
		// matches the loaded level's name.
		gameWorldManager.SetLevelUNIQUEID(Application.loadedLevelName);
		
		profileManager = VD_ProfileManager.Instance;
		if (createProfileManager)
		profileManager.Initialize();
		
       	profiler = VD_Profiler.Instance;
        if (createProfiler) 
       		profiler.Initialize();
		
		TryInitializingGame();
		
		triedInitializingGame = true;
	}
	
	/// <summary>
	/// Spawns the baby variant only when it is requested and the ClearedLevelWithBabyBornTransform
	/// event has not happened. Otherwise it spawns the regular player, for example BabyBorn after
	/// that event becomes Born. finalBornType reports which one was actually spawned. The result is
	/// the VD_LogicBorn component of the new object.
	/// </summary>
	VD_LogicBorn CreateBornObject(BornType bornTypeToCreate, out BornType finalBornType) {
		GameObject bornPlayer = null;
		finalBornType = BornType.Born;
		if (bornTypeToCreate == BornType.BabyBorn && !gameWorldManager.EventHappened(GameEvent.ClearedLevelWithBabyBornTransform)) {
			bornPlayer = (GameObject)Instantiate(babyBornPrefab, new Vector3(0.0f, 0.0f, -6.5f), Quaternion.identity);
			finalBornType = BornType.BabyBorn;
		} else {
			bornPlayer = (GameObject)Instantiate(bornPrefab, new Vector3(0.0f, 0.0f, -6.5f), Quaternion.identity);
			finalBornType = BornType.Born;
		}
		return bornPlayer.GetComponent<VD_LogicBorn>();
	}
	
	/// <summary>
	/// Passes the tutorial flag and, for scenes starting in Playing, spawns the player variant
	/// configured for the current level flags. A flags value outside the three cases leaves born
	/// null and finalBornType Born, and both are still passed to SetBorn.
	/// </summary>
	void SetGameWorldManagerStuff() {
		gameWorldManager.SetIsTutorialLevel(isTutorialLevel);
		if (startingGameState == GameState.Playing) {
			BornType finalBornType = BornType.Born;
			switch(gameWorldManager.GetCurrentLevelFlags()) {
				case LevelFlags.Normal:
					born = CreateBornObject(bornType, out finalBornType);
				break;
				case LevelFlags.Challenge:
					born = CreateBornObject(bornTypeChallenge, out finalBornType);
				break;	
				case LevelFlags.AfterTutorial:
					born = CreateBornObject(bornTypeAfterTutorial, out finalBornType);
				break;
			}
			gameWorldManager.SetBorn(born, finalBornType);
		}
	}
	
	// Update is called once per frame
	public void Update () {
		// triedInitializingGame is true only on the first frame after Start, so that frame skips
		// the call. On later frames TryInitializingGame is called but returns immediately, because
		// gameInitialized is already set.
		if (!triedInitializingGame)
			TryInitializingGame();
		
		triedInitializingGame = false;
	}
	
	void TryInitializingGame() {
		// The flag is raised before any work, so a second call never restarts managers or spawns
		// another player.
		if (!gameInitialized) {
			gameInitialized = true;
			
			// Every manager fetched in Start is switched to updating here except the game camera.
			textManager.StartUpdating();
			audioManager.StartUpdating();
			inputManager.StartUpdating();
			inAppPurchaseManager.StartUpdating();
			socialNetworkManager.StartUpdating();
			screenManager.StartUpdating();
			addsManager.StartUpdating();
			hudManager.StartUpdating();
			menuManager.StartUpdating();
			brushManager.StartUpdating();
			physicsManager.StartUpdating();
			profileManager.StartUpdating();
			gameWorldManager.StartUpdating();
            profiler.StartUpdating();
			
			// Resolution is refreshed here and again in SetInitialGameState after the black-border
			// setting changes.
			VD_ConfigurationManager.GetInstance().UpdateResolution();
			
			// Player creation must come before SetInitialGameState, which may overwrite
			// startingGameState and then enter Playing.
			SetGameWorldManagerStuff();
			
			SetInitialGameState();
			
			if (mCount < 2)
			{
				mCount++;
			}
		}
	}
	
	/// <summary>
	/// Applies this scene's settings to the managers, then moves the menu manager into the starting
	/// state.
	/// </summary>
	void SetInitialGameState() {
		// Black borders are on if the screen manager's default asks for them or this level forces
		// them.
		screenManager.usingBlackBorders = screenManager.usingBlackBordersDefault || forceBlackBorders;
		VD_ConfigurationManager.GetInstance().UpdateResolution();
		
		gameWorldManager.SetCameraMode(cameraMode, false);
		gameWorldManager.SetHasPaintedOnMagentaSpriteColor(paintedOnMagentaSpriteColor);
		
		//ENVIRONMENT TEMPERATURE
		gameWorldManager.SetLevelTemperature(levelTemperature);
		
		physicsManager.SetLevelDisabledTerrainConnections( ref levelDisabledTerrainConnectionsA, ref levelDisabledTerrainConnectionsB);
		// The song is requested every load; forceRestartSong additionally restarts it.
		audioManager.PlaySong(song, true);
		
		if (forceRestartSong)
			audioManager.RestartSong();
		
		// A state queued by the game world manager for the next level overrides the inspector
		// value.
		if (gameWorldManager.HasToSetNextLevelStartingGameState())
			startingGameState =  gameWorldManager.GetNextLevelStartingGameState();
		
		// Each branch first puts the menu manager in a loading state and then in the target state.
		// Playing and Minigame also receive the level number.
		if (startingGameState == GameState.Playing || startingGameState == GameState.Minigame) {
			menuManager.SetCurrentLevelNumber(levelNumber);
			menuManager.SetGameState(GameState.LoadingPlayMode);
			menuManager.SetGameState(startingGameState);
		} else if (startingGameState == GameState.CutSceneStoryTelling) {
			menuManager.SetGameState(GameState.LoadingCutSceneStoryTelling);
			menuManager.SetGameState(startingGameState);
		} else if (startingGameState == GameState.MainMenu && !profileManager.hasSelectedDefaultLanguage) {
			menuManager.SetGameState(GameState.LoadingMenuMode);
			textManager.SetSelectedLanguage(GetLanguageBySystemLanguage(Application.systemLanguage.ToString()));
			profileManager.hasSelectedDefaultLanguage = true;
			profileManager.SaveMetaProfileData();
			menuManager.SetGameState(startingGameState);
			if (startingGameState == GameState.MainMenu) {
				menuManager.ForceMainMenuOutSideVoid();
				menuManager.StartingMenuForFirstTime();
			}
		} else if (menuManager.IsMenuMode(startingGameState)){
			menuManager.SetGameState(GameState.LoadingMenuMode);
			
			menuManager.SetGameState(startingGameState);
			if (startingGameState == GameState.MainMenu) {
				menuManager.ForceMainMenuOutSideVoid();
				menuManager.StartingMenuForFirstTime();
			}
		} else if (!menuManager.IsMenuMode(startingGameState)){
			menuManager.SetGameState(GameState.LoadingPlayMode);
			
			menuManager.SetGameState(startingGameState);
		}
	}
	
	/// <summary>
	/// Maps the name of Unity's system language to a Language value. Any name not listed, such as
	/// "Portuguese", falls back to English.
	/// </summary>
	Language GetLanguageBySystemLanguage(string aLanguage) {
		switch(aLanguage) {
			case "English":
				return Language.English;
			case "Catalan":
				return Language.Catalan;
			case "Spanish":
				return Language.Spanish;
			case "Chinese":
				return Language.Chinese;
			case "Galician":
				return Language.Galician;
			case "French":
				return Language.French;
			case "German":
				return Language.German;
			case "Italian":
				return Language.Italian;
			case "Japanese":
				return Language.Japanese;
			case "Korean":
				return Language.Korean;
			case "Polish":
				return Language.Polish;
			case "Russian":
				return Language.Russian;
			default:
				return Language.English;

		}
	}
}
