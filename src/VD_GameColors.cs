using UnityEngine;

/// <summary>
/// VD_GameColors.
/// Colour tables of the game, on a child of the game world manager: the colour of each world's assets
/// (checkpoint frames, loading screen), the colour of the assets painted with each colour and the
/// colour of the Born's aura for each colour.
/// The aura of the eraser (Black, also the aura when no colour is selected) takes the colour of the
/// current world's assets; the other colours have their own aura colour in every world.
/// Worlds outside the table use world 0, as VD_GameWorldManager.GetWorldColor does.
/// </summary>
public class VD_GameColors : MonoBehaviour
{
#region Properties
	// By world number (level number / 100).
	public Color[] worldAssetColors = new Color[] {
		new Color(0.8f, 0.8f, 0.8f, 1.0f),		// World 0
		new Color(0.2f, 0.5f, 1.0f, 1.0f),		// World 1
		new Color(0.3f, 0.8f, 0.3f, 1.0f),		// World 2
		new Color(0.6f, 0.4f, 0.2f, 1.0f),		// World 3
		new Color(0.9f, 0.2f, 0.2f, 1.0f),		// World 4
		new Color(1.0f, 0.9f, 0.2f, 1.0f)		// World 5
	};

	// By TerrainColor.
	public Color[] assetColors = new Color[] {
		new Color(1.0f, 1.0f, 1.0f, 1.0f),		// White
		new Color(0.1f, 0.1f, 0.1f, 1.0f),		// Black
		new Color(0.2f, 0.5f, 1.0f, 1.0f),		// Blue
		new Color(0.9f, 0.2f, 0.2f, 1.0f),		// Red
		new Color(1.0f, 0.9f, 0.2f, 1.0f),		// Yellow
		new Color(0.3f, 0.8f, 0.3f, 1.0f),		// Green
		new Color(0.6f, 0.4f, 0.2f, 1.0f),		// Brown
		new Color(0.5f, 0.5f, 0.5f, 1.0f),		// NonTraspasableNonPaintable
		new Color(1.0f, 1.0f, 1.0f, 1.0f)		// Object
	};

	// By TerrainColor.
	public Color[] bornAuraColors = new Color[] {
		new Color(1.0f, 1.0f, 1.0f, 1.0f),		// White
		new Color(0.8f, 0.8f, 0.8f, 1.0f),		// Black (unused: the world's asset colour)
		new Color(0.3f, 0.6f, 1.0f, 1.0f),		// Blue
		new Color(1.0f, 0.3f, 0.3f, 1.0f),		// Red
		new Color(1.0f, 0.95f, 0.4f, 1.0f),		// Yellow
		new Color(0.4f, 0.9f, 0.4f, 1.0f),		// Green
		new Color(0.7f, 0.5f, 0.3f, 1.0f),		// Brown
		new Color(0.6f, 0.6f, 0.6f, 1.0f),		// NonTraspasableNonPaintable
		new Color(1.0f, 1.0f, 1.0f, 1.0f)		// Object
	};
#endregion

#region Getters
	public Color GetAssetColor(int world)
	{
		return worldAssetColors[GetWorldIndex(world)];
	}

	public Color GetAssetColor(TerrainColor color)
	{
		return assetColors[(int)color];
	}

	public Color GetBornAuraColor(int world, TerrainColor color)
	{
		if (color == TerrainColor.Black)
		{
			return worldAssetColors[GetWorldIndex(world)];
		}
		return bornAuraColors[(int)color];
	}

	private int GetWorldIndex(int world)
	{
		if (world < 0 || world >= worldAssetColors.Length)
		{
			return 0;
		}
		return world;
	}
#endregion
}
