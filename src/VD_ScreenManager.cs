using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// VD_ScreenManager.
/// A level is a row of camera screens (VD_Screen objects of the scene). This manager finds them when
/// a level starts, numbers them from left to right, tells which screen holds a position and which
/// screens are the current and the last one (the one the camera comes from), and, in the normal
/// camera mode, moves the camera to the screen the player walks into.
/// It also keeps the game resolution, the size of one screen in world units and whether black
/// borders are used, which VD_ConfigurationManager and the HUD read.
/// </summary>
public class VD_ScreenManager : VD_Manager
{
#region Properties
	public static VD_ScreenManager Instance;

	// Resolution the game is made for: VD_ConfigurationManager takes the aspect ratio of the basic
	// game size from it.
	public Vector2 gameResolution = new Vector2(1280.0f, 720.0f);
	public bool usingBlackBordersDefault = false;
	public bool usingBlackBorders;

	// Width and height of one screen (the basic game size) in world units.
	[System.NonSerialized]
	public float screenWidthFactorInPixels;
	[System.NonSerialized]
	public float screenHeightFactorInPixels;

	// Screens of the current level, sorted by x: levelScreens[i].id == i.
	[System.NonSerialized]
	public List<VD_Screen> levelScreens;
	// Camera centers of those screens, sorted by x.
	[System.NonSerialized]
	public List<Vector3> screenCentersSortedByX;

	private VD_Screen currentScreen;
	private VD_Screen lastScreen;

	private VD_GameCamera gameCamera;
	private VD_GameWorldManager gameWorldManager;
#endregion

#region Initializers
	private void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		base.Initialize();

		gameCamera = VD_GameCamera.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;

		usingBlackBorders = usingBlackBordersDefault;
		levelScreens = new List<VD_Screen>();
		screenCentersSortedByX = new List<Vector3>();
		currentScreen = null;
		lastScreen = null;

		UpdateScreenFactors();
	}

	/// <summary>
	/// Finds the screens of the loaded level, sorts them by x (then from top to bottom), numbers them
	/// and makes the one the camera is looking at the current one.
	/// </summary>
	public void InitializeLevelScreens()
	{
		levelScreens.Clear();
		Object[] screenObjects = FindObjectsOfType(typeof(VD_Screen));
		foreach (Object screenObject in screenObjects)
		{
			levelScreens.Add((VD_Screen)screenObject);
		}
		levelScreens.Sort(CompareScreenPositions);

		for (int i = 0; i < levelScreens.Count; i++)
		{
			levelScreens[i].Initialize(i, screenWidthFactorInPixels, screenHeightFactorInPixels);
		}
		CalculateScreenCenters();

		currentScreen = CalculateScreenByPosition(gameCamera.transform.position, true);
		lastScreen = currentScreen;
	}

	private static int CompareScreenPositions(VD_Screen screenA, VD_Screen screenB)
	{
		if (screenA.transform.position.x != screenB.transform.position.x)
		{
			return screenA.transform.position.x.CompareTo(screenB.transform.position.x);
		}
		return screenB.transform.position.y.CompareTo(screenA.transform.position.y);
	}

	private void CalculateScreenCenters()
	{
		screenCentersSortedByX.Clear();
		for (int i = 0; i < levelScreens.Count; i++)
		{
			screenCentersSortedByX.Add(levelScreens[i].GetCameraCenter());
		}
		screenCentersSortedByX.Sort(delegate(Vector3 centerA, Vector3 centerB) { return centerA.x.CompareTo(centerB.x); });
	}

	private void UpdateScreenFactors()
	{
		Vector2 basicGameSize = VD_ConfigurationManager.GetInstance().GetBasicGameSize();
		screenWidthFactorInPixels = basicGameSize.x;
		screenHeightFactorInPixels = basicGameSize.y;
	}
#endregion

#region Updaters
	/// <summary>
	/// Called by VD_ConfigurationManager when the resolution or the black borders change: the view
	/// width changes the camera centers of the screens.
	/// </summary>
	public void UpdateResolution()
	{
		UpdateScreenFactors();

		// After a scene change the list still holds the destroyed screens of the last level until
		// InitializeLevelScreens runs.
		for (int i = 0; i < levelScreens.Count; i++)
		{
			if (levelScreens[i] != null)
			{
				levelScreens[i].UpdateScreen();
			}
		}
		CalculateScreenCenters();

		if (currentScreen != null && gameCamera.GetCameraMode() == CameraMode.CameraNormal && !gameCamera.IsTransitioning())
		{
			gameCamera.ChangeTargetCamPos(currentScreen.GetCameraCenter());
			gameCamera.ForceCameraPos(currentScreen.GetCameraCenter());
		}
	}

	/// <summary>
	/// Called by VD_PhysicsManager after each physics step: when the player has walked into another
	/// screen, that screen becomes the current one, the camera starts its transition to it (normal
	/// camera mode only) and the game world is told.
	/// </summary>
	public void UpdateCurrentScreen()
	{
		VD_Screen screen = CalculateScreenByPosition(gameWorldManager.GetBornPosition(), true);
		if (screen != null && screen != currentScreen)
		{
			if (currentScreen != null)
			{
				lastScreen = currentScreen;
			}
			else
			{
				lastScreen = screen;
			}
			currentScreen = screen;

			if (gameCamera.GetCameraMode() == CameraMode.CameraNormal)
			{
				gameCamera.SetCameraTransition(currentScreen.GetCameraCenter());
			}
			gameWorldManager.OnScreenChange(currentScreen);
		}
	}

	/// <summary>
	/// Called when the level is reset to a checkpoint, before the player is placed again: restores
	/// the camera mode the checkpoint was saved with (the camera's Reset then creates or removes the
	/// void objects of that mode).
	/// </summary>
	public void ReturnToLastCheckPoint(CameraMode cameraMode)
	{
		gameCamera.ChangeCameraMode(cameraMode, false);
	}

	/// <summary>
	/// Called at the end of a reset: the screen of the checkpoint's respawn position becomes the
	/// current and the last screen, and in the normal camera mode the camera is placed on it at once.
	/// </summary>
	public void ResetCameraPosition()
	{
		currentScreen = CalculateScreenByPosition(gameWorldManager.GetCurrentCheckPointRespawnPosition(), true);
		lastScreen = currentScreen;
		if (currentScreen != null && gameCamera.GetCameraMode() == CameraMode.CameraNormal)
		{
			gameCamera.ChangeTargetCamPos(currentScreen.GetCameraCenter());
			gameCamera.ForceCameraPos(currentScreen.GetCameraCenter());
		}
	}
#endregion

#region Getters
	/// <summary>
	/// The screen whose quad holds the position (x and y). Outside every screen, the screen with the
	/// nearest center when nearestIfOutside is set, else null. Null when the level has no screens.
	/// </summary>
	public VD_Screen CalculateScreenByPosition(Vector3 position, bool nearestIfOutside)
	{
		VD_Screen nearestScreen = null;
		float nearestDistance = float.PositiveInfinity;

		for (int i = 0; i < levelScreens.Count; i++)
		{
			if (levelScreens[i].quad.IsPointInsideQuad(position))
			{
				return levelScreens[i];
			}

			float distance = Vector2.Distance(new Vector2(position.x, position.y), new Vector2(levelScreens[i].quad.center.x, levelScreens[i].quad.center.y));
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearestScreen = levelScreens[i];
			}
		}

		if (nearestIfOutside)
		{
			return nearestScreen;
		}
		return null;
	}

	public VD_Screen GetScreen(int id)
	{
		if (id >= 0 && id < levelScreens.Count)
		{
			return levelScreens[id];
		}
		return null;
	}

	public VD_Screen GetCurrentScreen()
	{
		return currentScreen;
	}

	public VD_Screen GetLastScreen()
	{
		return lastScreen;
	}

	public int GetCurrentScreenNumber()
	{
		if (currentScreen != null)
		{
			return currentScreen.id;
		}
		return -1;
	}

	public ScreenCenterDisplacement GetCurrentScreenCenterDisplacement()
	{
		if (currentScreen != null)
		{
			return currentScreen.centerDisplacement;
		}
		return ScreenCenterDisplacement.None;
	}

	public ScreenCenterDisplacement GetLastScreenCenterDisplacement()
	{
		if (lastScreen != null)
		{
			return lastScreen.centerDisplacement;
		}
		return ScreenCenterDisplacement.None;
	}
#endregion
}
