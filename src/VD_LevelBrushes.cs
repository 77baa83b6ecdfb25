using UnityEngine;

/// <summary>
/// Brush textures of one world. It sits on the prefab Resources "BrushesWorld0N" that
/// VD_BrushManager instantiates at level start; each VD_Brush takes the texture of its colour.
/// A texture is a grid of brush sprites of brushManager.brushTextureWidth x brushTextureHeight pixels.
/// </summary>
public class VD_LevelBrushes : MonoBehaviour
{
	#region Editor variables
	public Texture blueBrushTexture;
	public Texture redBrushTexture;
	public Texture yellowBrushTexture;
	public Texture greenBrushTexture;
	public Texture brownBrushTexture;
	public Texture eraserBrushTexture;
	#endregion
}
