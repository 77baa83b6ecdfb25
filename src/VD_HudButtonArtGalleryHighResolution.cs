/*
 * Shows the high-resolution image of the selected gallery entry and registers itself as a
 * singleton in Awake. The gallery passes material and mesh through SetMesh, which resizes the
 * quad. Releasing a finger or OnESCAction returns to the low view, and only the release plays a
 * sound.
 */
using UnityEngine;

public class VD_HudButtonArtGalleryHighResolution : VD_HudButton
{
	public static VD_HudButtonArtGalleryHighResolution Instance;
	
	VD_HudButtonArtGalleryLowResolution mLowHudElement;
	
	void Awake()
	{
		Instance = this;
	}
	
	public override void Initialize()
	{
		base.Initialize ();
		mLowHudElement = VD_HudButtonArtGalleryLowResolution.Instance;
	}
	
    public override void Reset()
    {
		base.Reset ();
    }

    public override void SetTouched(bool touched)
    {

    }

    public override void SetSelected(bool selected)
    {

    }
	
	public void SetMesh(Material aAtlas, Mesh aMesh)
	{		
		renderer.material = aAtlas;
        meshFilter.sharedMesh = aMesh;
		meshDimensions = CalculateMeshDimensions();
        RecalculateHudQuad();
	}
	
    public override void ApplyHudElementEffects()
    {
		
		if(isElementPressUpAndFingerReleased()) 
		{
			PlaySound();
			mLowHudElement.HideHighRes();
		}
    }
	
	public void OnESCAction()
	{
		mLowHudElement.HideHighRes();
	}
}
