/*
 * Touch surface for painting terrain. While it is touched it folds an open palette, converts the
 * touch to screen coordinates and passes it to physicsManager.PaintNextTouch if the brush manager
 * allows painting, and hides the pause, jump and slider controls when it is the only clicked
 * element. On release it clears the painted-on-magenta and auto-paint flashing state, hides the
 * brush particles and shows those controls again. Adding it to the HUD also adds "HudPalette", and
 * removing it removes the palette. Initialize reads singletons that the other HUD classes set in
 * Awake.
 */
using UnityEngine;

public class VD_HudTerrainPainter : VD_HudElement
{
	VD_PhysicsManager 	physicsManager;
	VD_BrushManager		brushManager;
	VD_GameWorldManager gameWorldManager;

	VD_HudPalette hudPalette;

	/// <summary>
	/// Touch id held on the previous frame while locked with the palette idle, or -1; comparing it
	/// with lockedTouchId separates a new stroke from a continuing one.
	/// </summary>
	int lastLockedTouchId;

	bool isFirstPaint;

	VD_HudPause hudPause;
	VD_HudJump hudJump;
	VD_HudSlider hudSlider;

	public static VD_HudTerrainPainter Instance;

	void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		base.Initialize();

		hudPause			= VD_HudPause.Instance;
		hudJump				= VD_HudJump.Instance;
		hudSlider			= VD_HudSlider.Instance;

		gameWorldManager	= VD_GameWorldManager.Instance;
		physicsManager		= VD_PhysicsManager.Instance;
		brushManager		= VD_BrushManager.Instance;

		hudPalette			= VD_HudPalette.Instance;
	}

	public override void OnAddedToHudManager ()
	{		
		hudManager.AddHudElement("HudPalette");

		base.OnAddedToHudManager ();
	}

	public override void OnRemovedFromHudManager()
	{
		brushManager.HideParticlesEffect();
		hudManager.RemoveHudElement("HudPalette");

		brushManager.SetHasPaintedOnMagenta(false);

		base.OnRemovedFromHudManager();
	}

	public override void Reset()
	{
		// Set before base.Reset so the first touch after a reset counts as a new stroke.
		lastLockedTouchId = -1;
		base.Reset ();
	}

	public Vector2 GetRelativeClickPosition()
	{
		return relativeClickPosition;
	}

	public override void ApplyHudElementEffects()
	{		
		gameWorldManager.UpdateBackGorunds();

		bool hasSelectedEmptyBrush = false;
		
		if (isElementActivated())
		{
			if (hudPalette.GetPaletteState() != PaletteState.Idle)
			{
				hudPalette.AutoFoldPalette();
			}		
			
			if (brushManager.CanPaint())
			{	
				bool hasMovedFinger;
				// A stroke restarts on press-down or when the touch id changed; after the palette
				// was open, lastLockedTouchId is -1, so the next paint also starts fresh.
				if (isElementPressDown() || lastLockedTouchId != lockedTouchId)
				{
					hasMovedFinger = true;
				}
				else
				{
					hasMovedFinger = false;
				}
				
				// The relative click position is multiplied by this element's local scale before
				// HudToScreenClickX and HudToScreenClickY convert it.
				physicsManager.PaintNextTouch(hudManager.HudToScreenClickX(relativeClickPosition.x * transform.localScale.x),
										      hudManager.HudToScreenClickY(relativeClickPosition.y * transform.localScale.y), hasMovedFinger);
			}
			else
			{
				hasSelectedEmptyBrush = true;
				brushManager.HideParticlesEffect();
			}	
			
			// Controls are hidden only when no other element is clicked at the same time.
			if (hudManager.GetNumberOfClickedElements() == 1)
			{
				HideHud();
			}
		}
		else
		{
			brushManager.SetHasPaintedOnMagenta(false);
			gameWorldManager.SetAllAutoPaintsFlashing(false);

			brushManager.HideParticlesEffect();
			ShowHud();
		}

		if (locked && hudPalette.GetPaletteState() == PaletteState.Idle)
		{
			lastLockedTouchId = lockedTouchId;
		}
		else
		{
			lastLockedTouchId = -1;
		}

		// The empty-brush message shows only on a frame where painting was refused and the palette
		// is idle; every other frame turns it off.
		hudPalette.ShowNoMorePaintingsLeft(hasSelectedEmptyBrush && hudPalette.GetPaletteState() == PaletteState.Idle, false);
	}

	void HideHudElement(string name)
	{
		if (hudManager.HasHudElement(name))
		{
			VD_HudElement hudElement = hudManager.GetHudElement(name);
			hudElement.Hide();
		}
	}

	void ShowHudElement(string name)
	{
		if (hudManager.HasHudElement(name))
		{
			VD_HudElement hudElement = hudManager.GetHudElement(name);
			hudElement.Show();
		}
	}

	void HideHud()
	{		
		// The slider is handled only in TwoFingers mode, the jump button in any mode but
		// Accelerometer, and pause always; elements whose IsHidingCompletely returns true are
		// skipped.
		if (hudSlider.IsHidingCompletely() == false && hudManager.GetHudMode() == HudMode.TwoFingers)
		{
			hudSlider.Hide();
		}

		if (hudJump.IsHidingCompletely() == false && hudManager.GetHudMode() != HudMode.Accelerometer)
		{
			hudJump.Hide();	
		}

		if (hudPause.IsHidingCompletely() == false)
		{
			hudPause.Hide();
		}
	}

	void ShowHud()
	{
		if (hudSlider.IsHidingCompletely() == false && hudManager.GetHudMode() == HudMode.TwoFingers)
		{
			hudSlider.Show();
		}

		if (hudJump.IsHidingCompletely() == false && hudManager.GetHudMode() != HudMode.Accelerometer)
		{		
			hudJump.Show();
		}

		if (hudPause.IsHidingCompletely() == false)
		{
			hudPause.Show();
		}

	}
}
