/*
 * Pause button on the HUD: each frame ApplyHudElementEffects shows the foil mesh while the element
 * is activated, plays soundOnPressed on press-down, and switches the menu manager to
 * GameState.PauseMainMenu when the finger is released over the button. Initialize caches the
 * manager singletons, so it must run after their Awake. Reset passes the press sound and this
 * object to PreventFxFromPausing after the base reset.
 */
using UnityEngine;

public class VD_HudPause : VD_HudHideByAlpha
{
	public static VD_HudPause Instance;

	VD_MenuManager menuManager;
	VD_GameWorldManager gameWorldManager;

	public Mesh foilMesh;
	public Mesh normalMesh;
	
	bool isFoil;

	public 	string  soundOnPressed 			= "FxClick";

	void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		menuManager 		= VD_MenuManager.Instance;
		gameWorldManager	= VD_GameWorldManager.Instance;

		base.Initialize();

		SetFoil(false);
	}

	public override void Reset()
	{
		base.Reset();
		
		gameWorldManager.PreventFxFromPausing(soundOnPressed, gameObject);
	}
					
	/// <summary>
	/// The mesh is swapped and the dimensions and hud quad are recomputed only when the foil state
	/// flips, so calling this every frame does no mesh work while the state holds.
	/// </summary>
	public void SetFoil(bool foil)
	{
		if (foil)
		{
			if (isFoil == false)
			{
				GetComponent<MeshFilter>().sharedMesh = foilMesh;
				meshDimensions = CalculateMeshDimensions();	
				RecalculateHudQuad();					
			}
		}
		else
		{					
			if (isFoil == true)
			{
				GetComponent<MeshFilter>().sharedMesh = normalMesh;
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}
		
		isFoil = foil;
	}

	public override void ApplyHudElementEffects()
	{
		if (isElementActivated())
		{
			SetFoil(true);
		}
		else
		{
			SetFoil(false);
		}

		if (isElementPressDown()) 	PlaySound();
		if (isElementPressUpAndFingerReleased()) 	
		{
			menuManager.SetGameState(GameState.PauseMainMenu);
		}
	}

	public void PlaySound()
	{
		gameWorldManager.PlayFx(soundOnPressed, gameObject, true);
	}
}
