/*
 * Holds a font with its material and texture as inspector-assigned fields; it has no behaviour of
 * its own.
 */
using UnityEngine;

public class VD_FontResources : MonoBehaviour 
{
#region Properties
	public Font NormalFont;
	public Material NormalMaterial;
	public Texture NormalTexture;
#endregion

#region Initializers
#endregion

#region Updaters
#endregion

#region Commands
#endregion

#region Helpers
#endregion
}
