using UnityEngine;

/*
 * Reset-level button of the unfolded palette: it shows with the colour balls and leads to the
 * PauseHudPaletteConfirmResetLevel state, where the player confirms going back to the last
 * checkpoint. The palette adds and removes it with itself.
 */
public class VD_HudPaletteResetLevel : VD_HudButton
{
	public static VD_HudPaletteResetLevel Instance;

	VD_HudPalette hudPalette;
	VD_MenuManager menuManager;

	void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		hudPalette = VD_HudPalette.Instance;
		menuManager = VD_MenuManager.Instance;

		base.Initialize();
	}

	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();

		if (isElementPressUpAndFingerReleased())
		{
			menuManager.SetGameState(GameState.PauseHudPaletteConfirmResetLevel);
		}
	}

	public override void Update()
	{
		if (isAddedToHudManager)
		{
			bool visible = hudPalette.GetPaletteState() == PaletteState.ShowColors || hudPalette.GetPaletteState() == PaletteState.ChoosingColor;
			if (visible != IsEnabled())
			{
				if (visible)
				{
					Enable();
					Show();
				}
				else
				{
					Disable();
					Hide();
				}
			}
		}

		base.Update();
	}
}
