using UnityEngine;

/// <summary>
/// One brush of VD_BrushManager (blue, red, green, brown, yellow or the eraser): the colour it paints
/// and the material its paint quads are drawn with. The material is a copy of brushMaterial made in
/// Initialize, whose texture is swapped for the world's brush texture by SetLevelBrushTexture.
/// The shape of the brush (which pixels of the brush box it paints) is the alpha mask of the brush
/// manager.
/// </summary>
public class VD_Brush : MonoBehaviour
{
	#region Editor variables
	public TerrainColor paintColor;
	public Material brushMaterial;
	#endregion

	#region Private variables
	private Material material;
	#endregion

	#region Initialization
	public void Initialize()
	{
		material = new Material(brushMaterial);
	}
	#endregion

	#region Level textures
	public void SetLevelBrushTexture(VD_LevelBrushes levelBrushes)
	{
		switch(paintColor)
		{
			case TerrainColor.Blue:
			{
				material.mainTexture = levelBrushes.blueBrushTexture;
				break;
			}
			case TerrainColor.Red:
			{
				material.mainTexture = levelBrushes.redBrushTexture;
				break;
			}
			case TerrainColor.Yellow:
			{
				material.mainTexture = levelBrushes.yellowBrushTexture;
				break;
			}
			case TerrainColor.Green:
			{
				material.mainTexture = levelBrushes.greenBrushTexture;
				break;
			}
			case TerrainColor.Brown:
			{
				material.mainTexture = levelBrushes.brownBrushTexture;
				break;
			}
			case TerrainColor.Black:
			{
				material.mainTexture = levelBrushes.eraserBrushTexture;
				break;
			}
			default:
			{
				print("Error: brush color without level texture " + paintColor);
				break;
			}
		}
	}

	public void ReleaseBrushMaterial()
	{
		material.mainTexture = null;
	}
	#endregion

	#region Getters
	public Material GetMaterial()
	{
		return material;
	}

	//'b' where the brush paints, 'w' where it does not; u and v go from 0 to 1 across the brush box
	public char GetAlphaMaskValue(float u, float v)
	{
		return VD_BrushManager.Instance.GetAlphaMaskValue(u, v);
	}
	#endregion
}
