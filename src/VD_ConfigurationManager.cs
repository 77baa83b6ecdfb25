using UnityEngine;


/// <summary>
/// VD_ConfigurationManager.
/// Handles graphics configuration changes and keeps it saved
/// for the next game.
/// </summary>
public class VD_ConfigurationManager
{
#region Properties
	//Singleton instance.
	private static VD_ConfigurationManager mInstance;

	// Screen properties.
	private bool mFullscreen;
	private Vector2 mViewport;
	private Resolution[] mResolutions;
	private int mCurrentResolutionIndex;

	// Other managers.
	private VD_HudManager hudManager;
	private VD_ScreenManager screenManager;
	private VD_GameCamera gameCamera;
	private VD_InputManager inputManager;
	private VD_GameWorldManager gameWorldManager;

	private float mAspectRatio;
#endregion

#region Getters/Setters
	// --------------------------------------------------------
	// PRIVATE CONSTRUCTOR (SINGLETON)
	// --------------------------------------------------------
	private VD_ConfigurationManager()
	{
		// Initialize the configuration singleton which it will control
		// from aplication start.
		mFullscreen = true;
		mViewport = new Vector2(Screen.width, Screen.height);
		mAspectRatio = (float)Screen.height / (float)Screen.width;

		// Get all required managers to update.
		hudManager = VD_HudManager.Instance;
		screenManager = VD_ScreenManager.Instance;
		gameCamera = VD_GameCamera.Instance;
		inputManager = VD_InputManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;

		// Get system resolutions.
		mResolutions = Screen.resolutions;
	}
#endregion

#region Initializers
	// --------------------------------------------------------
	// GET INSTANCE
	// --------------------------------------------------------
	public static VD_ConfigurationManager GetInstance()
	{
		if (mInstance == null)
		{
			mInstance = new VD_ConfigurationManager();
		}
		return mInstance;
	}

	// --------------------------------------------------------
	// INITIALIZATION
	// --------------------------------------------------------
	public void SetDefaults()
	{
		mCurrentResolutionIndex = mResolutions.Length - 1;
		if (mResolutions.Length > 0)
		{
			SetResolution(mResolutions[mCurrentResolutionIndex].width,
							mResolutions[mCurrentResolutionIndex].height);
		}
		else
		{
			SetResolution(Screen.width, Screen.height);
		}
	}

	/// <summary>
	/// Initialize the specified aWidth, aHeight and aFullscreen.
	/// It initially tries to set a custom resolution defined in game options
	/// and if it doesn't exists, it set the best one.
	/// </summary>
	/// <param name="aWidth">A width.</param>
	/// <param name="aHeight">A height.</param>
	/// <param name="aFullscreen">If set to <c>true</c> a fullscreen.</param>
	public void Initialize(int aWidth, int aHeight, bool aFullscreen)
	{
		mFullscreen = aFullscreen;
		int i = 0;
		bool found = false;
		foreach (Resolution res in mResolutions)
		{
			mCurrentResolutionIndex = i;
			if (res.width == aWidth && res.height == aHeight)
			{
				// We find our desired resolution.
				found = true;
				SetResolution(aWidth, aHeight);
				break;
			}
			i++;
		}

		if (!found)
		{
			SetDefaults();
		}
	}
#endregion

#region Resolution
	/// <summary>
	/// Updates the resolution.
	/// Updates cameras, menu, hud, etc.
	/// </summary>
	public void UpdateResolution()
	{
		// Update desired aspect ratio.
		mAspectRatio = (float)Screen.height / (float)Screen.width;

		// The singleton is made with the camera, before the other managers exist.
		hudManager = VD_HudManager.Instance;
		screenManager = VD_ScreenManager.Instance;
		gameCamera = VD_GameCamera.Instance;
		inputManager = VD_InputManager.Instance;

		// Update all cameras to use new aspect ratio (width/height) and call
		// to update listeners.
		gameCamera.UpdateResolution();
		screenManager.UpdateResolution();
		inputManager.UpdateResolution();
		hudManager.UpdateResolution();
	}

	/// <summary>
	/// Sets the resolution.
	/// </summary>
	/// <param name="aWidth">A width.</param>
	/// <param name="aHeight">A height.</param>
	private void SetResolution(int aWidth, int aHeight)
	{
		if (aWidth != Screen.width || aHeight != Screen.height ||
			Screen.fullScreen != mFullscreen)
		{
			// Changing it only if it's needed.
			Screen.SetResolution(aWidth, aHeight, mFullscreen);

			// Update cameras.
			UpdateResolution();
		}
	}

	/// <summary>
	/// Gets the black border x.
	/// </summary>
	/// <returns>The black border x.</returns>
	public float GetBlackBorderX()
	{
		return (Screen.width - GetScreenWithoutBordersWidth()) * 0.5f;
	}
	/// <summary>
	/// Gets the black border y.
	/// </summary>
	/// <returns>The black border y.</returns>
	public float GetBlackBorderY()
	{
		return (Screen.height - GetScreenWithoutBordersHeight()) * 0.5f;
	}

	public Vector2 GetGamePlusBordersSize()
	{
		float gameAspectRatio = GetBasicGameResolution().y / GetBasicGameResolution().x + 0.01f;

		if (mAspectRatio > gameAspectRatio)
		{
			return new Vector2(GetBasicGameSize().x, GetBasicGameSize().x * mAspectRatio);
		}
		else
		{
			return new Vector2(GetBasicGameSize().y / mAspectRatio, GetBasicGameSize().y);
		}
	}

	public Vector2 GetGameSize()
	{
		if (screenManager == null)
		{
			screenManager = VD_ScreenManager.Instance;
		}

		// Get the ratio between width and height for the current screen.
		float gameAspectRatio = GetBasicGameResolution().y / GetBasicGameResolution().x + 0.01f;

		// If using black borders, it doesn't matter the size of the screen,
		// game size will be the basic.
		// Also, if the resolution is smaller than the game resolution,
		// return only the needed resolution, ignoring the black borders.
		if (screenManager.usingBlackBorders ||
			mAspectRatio > gameAspectRatio)
		{
			// It doesn't matter the ratio: game size is kept in 16:9.
			return GetBasicGameSize();
		}
		else
		{
			return new Vector2(GetBasicGameSize().y / mAspectRatio, GetBasicGameSize().y);
		}
	}

	public Vector2 GetBasicGameSize()
	{
		float defaultSize = 480;
		return new Vector2(defaultSize, defaultSize * GetBasicGameResolution().y / GetBasicGameResolution().x);
	}
	public Vector2 GetBasicGameResolution()
	{
		if (screenManager == null)
		{
			screenManager = VD_ScreenManager.Instance;
		}
		return screenManager.gameResolution;
	}
#endregion

#region Options
	//----------------
	// Resolution configuration.
	//----------------
	public int GetCurrentIndexResolution()
	{
		return mCurrentResolutionIndex;
	}

	/// <summary>
	/// Gets the resolutions available for current system.
	/// </summary>
	/// <returns>The resolutions.</returns>
	public Resolution[] GetResolutions()
	{
		return mResolutions;
	}

	/// <summary>
	/// Sets the screen resolution to the desired one..
	/// </summary>
	public void ApplyResolution(int mIndexResolution)
	{
		// Set the resolution base on index (the index refers to the
		// resolutions stored in Screen)
		mCurrentResolutionIndex = mIndexResolution;
		SetResolution(mResolutions[mIndexResolution].width,
						mResolutions[mIndexResolution].height);

		// Reset the camera to new resolution.
		UpdateResolution();
	}

	//----------------
	// Fullscreen handling.
	//----------------
	public void SetFullScreen(bool aFullscreen)
	{
		mFullscreen = aFullscreen;

		SetResolution(Screen.width, Screen.height);
	}
	public bool GetFullscreen()
	{
		return mFullscreen;
	}
#endregion

#region Getters/Setters
	/// <summary>
	/// Gets the width of the screen.
	/// </summary>
	/// <returns>The screen width.</returns>
	public float GetScreenWidth()
	{
		return Screen.width;
	}

	/// <summary>
	/// Gets the height of the screen.
	/// </summary>
	/// <returns>The screen height.</returns>
	public float GetScreenHeight()
	{
		return Screen.height;
	}

	/// <summary>
	/// Gets the width of the screen without borders.
	/// If black borders are active, it returns the basic 4:3 aspect ratio
	/// calculation.
	/// </summary>
	/// <returns>The screen without borders width.</returns>
	public float GetScreenWithoutBordersWidth()
	{
		if (screenManager == null)
		{
			screenManager = VD_ScreenManager.Instance;
		}
		if (screenManager.usingBlackBorders)
		{
			return mViewport.x;
		}
		return GetScreenWidth();
	}
	/// <summary>
	/// Gets the height of the screen without borders.
	/// If black borders are active, it returns the basic 4:3 aspect ratio
	/// calculation.
	/// </summary>
	/// <returns>The screen without borders height.</returns>
	public float GetScreenWithoutBordersHeight()
	{
		if (screenManager == null)
		{
			screenManager = VD_ScreenManager.Instance;
		}
		if (screenManager.usingBlackBorders)
		{
			return mViewport.y;
		}
		return GetScreenHeight();
	}

	/// <summary>
	/// Gets the aspect ratio (width/height).
	/// </summary>
	/// <returns>The aspect ratio.</returns>
	public float GetAspectRatio()
	{
		return mAspectRatio;
	}
#endregion
}
