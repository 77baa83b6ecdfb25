using UnityEngine;

/// <summary>
/// VD_GameLoader.
/// This file must be attached in the first scene that loads and this scene
/// must only contain a VD_GameCamera.
/// This scene is first loaded without anything except a camera. Then, the rest
/// of the game is loaded (managers, garbage collection, etc.) and after that
/// the loader loads the desired scene (or the main menu, by default).
/// </summary>
public class VD_GameLoader : MonoBehaviour
{
#region Properties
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
	public Object bornPrefab;
	public Object spriteAnimationPumpPrefab;
	public Object profilerPrefab;

	private VD_InputManager inputManager;
	private VD_GameCamera gameCamera;
	private VD_PaintingsCamera paintingsCamera;
	private VD_HudCamera hudCamera;
	private VD_ScreenManager screenManager;
	private VD_MenuManager menuManager;
	private VD_HudManager hudManager;
	private VD_IphoneDebugPanel debugPanel;
	private VD_BrushManager brushManager;
	private VD_PhysicsManager physicsManager;
	private VD_TextManager textManager;
	private VD_GameWorldManager gameWorldManager;
	private VD_ProfileManager profileManager;
	private VD_AudioManager audioManager;
	private VD_Profiler profiler;
	private VD_InAppPurchaseManager inAppPurchaseManager;
	private VD_SocialNetworkManager socialNetworkManager;
	private VD_AddsManager addsManager;

	// Load step.
	private int loadStep;
#endregion

#region Initializers
	// --------------------------------------------------------
	// UNITY : Start
	// --------------------------------------------------------
	void Start()
	{
		// Initialize steps.
		loadStep = 0;

		// Initialize basic objects.
		DontDestroyOnLoad(Object.Instantiate(gameCameraPrefab, Vector3.zero, Quaternion.identity) as Object);
		DontDestroyOnLoad(Object.Instantiate(screenManagerPrefab, Vector3.zero, Quaternion.identity) as Object);

		// This object is created directly, not waiting for singleton instantiation.
		gameCamera = VD_GameCamera.Instance;
		gameCamera.Initialize();
		gameCamera.UpdateCamera();
	}
#endregion

#region Updaters
	/// <summary>
	/// Generic update to avoid freezing the screen while loading the game.
	/// </summary>
	private void Update()
	{
		switch (loadStep)
		{
			case 0:
				// Preload all.
				DontDestroyOnLoad(Object.Instantiate(textManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 1:
				DontDestroyOnLoad(Object.Instantiate(audioManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 2:
				DontDestroyOnLoad(Object.Instantiate(inputManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 3:
				DontDestroyOnLoad(Object.Instantiate(inAppPurchaseManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 4:
				DontDestroyOnLoad(Object.Instantiate(socialNetworkManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 5:
				DontDestroyOnLoad(Object.Instantiate(addsManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				DontDestroyOnLoad(Object.Instantiate(hudManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 6:
				DontDestroyOnLoad(Object.Instantiate(menuManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 8:
				DontDestroyOnLoad(Object.Instantiate(brushManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 9:
				DontDestroyOnLoad(Object.Instantiate(physicsManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 10:
				DontDestroyOnLoad(Object.Instantiate(profileManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 11:
				DontDestroyOnLoad(Object.Instantiate(gameWorldManagerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 12:
				DontDestroyOnLoad(Object.Instantiate(spriteAnimationPumpPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			case 13:
				DontDestroyOnLoad(Object.Instantiate(profilerPrefab, Vector3.zero, Quaternion.identity) as Object);
				break;
			// Initialize all.
			case 14:
				// Configure singleton instances here, to force creation in correct order.
				textManager = VD_TextManager.Instance;
				textManager.Initialize();
				break;
			case 15:
				audioManager = VD_AudioManager.Instance;
				audioManager.Initialize();
				break;
			case 16:
				inputManager = VD_InputManager.Instance;
				inputManager.Initialize();
				break;
			case 17:
				inAppPurchaseManager = VD_InAppPurchaseManager.Instance;
				inAppPurchaseManager.Initialize();

				paintingsCamera = VD_PaintingsCamera.Instance;
				paintingsCamera.Initialize();
				break;
			case 18:
				socialNetworkManager = FindObjectOfType(typeof(VD_SocialNetworkManager)) as VD_SocialNetworkManager;
				socialNetworkManager.Initialize();
				break;
			case 19:
				screenManager = VD_ScreenManager.Instance;
				screenManager.Initialize();
				break;
			case 20:
				addsManager = VD_AddsManager.Instance;
				addsManager.Initialize();
				hudManager = VD_HudManager.Instance;
				hudManager.Initialize();
				break;
			case 21:
				menuManager = VD_MenuManager.Instance;
				menuManager.Initialize();
				break;
			case 22:
				brushManager = VD_BrushManager.Instance;
				brushManager.Initialize();
				break;
			case 23:
				physicsManager = VD_PhysicsManager.Instance;
				physicsManager.Initialize();
				break;
			case 24:
				gameWorldManager = VD_GameWorldManager.Instance;
				gameWorldManager.Initialize();
				break;
			case 25:
				profileManager = VD_ProfileManager.Instance;
				profileManager.Initialize();
				break;
			case 26:
				profiler = VD_Profiler.Instance;
				profiler.Initialize();
				break;
				// Start updating the managers once all are initialized.
			case 27:
				textManager.StartUpdating();
				audioManager.StartUpdating();
				inputManager.StartUpdating();
				inAppPurchaseManager.StartUpdating();
				socialNetworkManager.StartUpdating();
				screenManager.StartUpdating();
				hudManager.StartUpdating();
				menuManager.StartUpdating();
				brushManager.StartUpdating();
				physicsManager.StartUpdating();
				profileManager.StartUpdating();
				gameWorldManager.StartUpdating();
				profiler.StartUpdating();

				// At the end of the initialization, update with the right resolution.
				VD_ConfigurationManager.GetInstance().UpdateResolution();
				break;
			case 28:
				VD_HudLoading tHudLoading = VD_HudLoading.Instance;
				tHudLoading.Initialize();
				tHudLoading.Reset();
				tHudLoading.Show(true, true);
				tHudLoading.ForceShow();

				// Loads the initial level.
				Application.LoadLevelAsync(gameWorldManager.startingLevel);
				break;
			default:
				break;
		}

		loadStep++;
	}
#endregion

#region Commands
#endregion

#region Helpers
#endregion
}

/// <summary>
/// VD_GameObjectLevelFlags.
/// Objects attached to this component are deactivated but not deleted
/// when a scene is loaded.
/// To let this object know when it should be active and how to configure
/// itself is done through VD_GameworldManager, VD_ProfileManager, VD_HudManager
/// and InformationRecord.
/// </summary>
public class VD_GameObjectLevelFlags : MonoBehaviour
{
	public LevelFlags[] disabledLevelFlags;
	public GameEvent[] disabledUnlessEventHappened;
	public GameEvent[] disabledIfEventHappened;


	/// <summary>
	/// Sets the game mode layer: normal or challenge mode.
	/// </summary>
	private void SetGameModeLayer()
	{
		// Calculate what game modes this instance should belong to.
		bool isInChallengeMode = true;
		bool isInNormalMode = true;
		bool isAfterTutoral = true;

		if (disabledLevelFlags != null)
		{
			for (int i = 0; i < disabledLevelFlags.Length; i++)
			{
				if (disabledLevelFlags[i] == LevelFlags.Normal)
				{
					// This object is disabled for normal mode.
					isInNormalMode = false;
				}
				else if (disabledLevelFlags[i] == LevelFlags.Challenge)
				{
					isInChallengeMode = false;
				}
				else if (disabledLevelFlags[i] == LevelFlags.AfterTutorial)
				{
					isAfterTutoral = false;
				}
			}
		}

		// Set appropiate layer to this object.
		LayerMask m = (LayerMask)gameObject.layer;
		if (isInNormalMode && isInChallengeMode)
		{
			m = (LayerMask)LayerMask.NameToLayer("Default");
		}
		else if (isInNormalMode)
		{
			m = (LayerMask)LayerMask.NameToLayer("NormalMode");
		}
		else if (isInChallengeMode)
		{
			m = (LayerMask)LayerMask.NameToLayer("ChallengeMode");
		}
		else if (isAfterTutoral)
		{
			m = (LayerMask)LayerMask.NameToLayer("AfterTutorialMode");
		}

		// Finally, propagate the right layer throughout all children.
		if (gameObject.layer != m.value)
		{
			SetGameObjectLayer(gameObject, m);
		}
	}

	public static void SetGameObjectLayer(GameObject go, LayerMask layerMask)
	{
		go.layer = layerMask.value;
		for (int i = 0; i < go.transform.GetChildCount(); i++)
		{
			SetGameObjectLayer(go.transform.GetChild(i).gameObject, layerMask);
		}
	}
}
