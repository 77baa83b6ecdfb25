using UnityEngine;

/*
 * Button beside the folded palette that swaps at once between the eraser and the last colour used,
 * without unfolding the palette (what the E key does). It shows only while the palette is at rest
 * (Idle) and the eraser is owned; the palette adds and removes it with itself.
 */
public class VD_HudPaletteFastAccess : VD_HudButton
{
	public static VD_HudPaletteFastAccess Instance;

	VD_HudPalette hudPalette;
	VD_BrushManager brushManager;

	void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		hudPalette = VD_HudPalette.Instance;
		brushManager = VD_BrushManager.Instance;

		base.Initialize();
	}

	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();

		if (isElementPressUpAndFingerReleased())
		{
			if (hudPalette.GetCurrentColor() == TerrainColor.Black)
			{
				hudPalette.ActivateFastAccess(hudPalette.GetLastColor());
			}
			else
			{
				hudPalette.ActivateFastAccess(TerrainColor.Black);
			}
		}
	}

	public override void Update()
	{
		if (isAddedToHudManager)
		{
			bool visible = hudPalette.GetPaletteState() == PaletteState.Idle && brushManager.HasBrushColor(TerrainColor.Black);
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
