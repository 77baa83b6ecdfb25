/*
 * Full-screen backing behind the high-resolution image: releasing a finger on it plays its sound
 * and returns the gallery to the low view. With fixedScale, its width follows the game size while
 * height and depth are set to 1.
 */
using UnityEngine;

public class VD_HudButtonArtGalleryHighBackground : VD_HudButton
{
	VD_HudButtonArtGalleryLowResolution mLowHudElement;
	Vector3 initialLocalScaleUnit;
	
	protected override void SetScale () 
	{
		if(fixedScale)
		{
			transform.localScale = new Vector3(initialLocalScaleUnit.x * VD_ConfigurationManager.GetInstance().GetGameSize().x, 1, 1);
		}
	}
	
	public override void Initialize()
	{
		// Stores the x scale per unit of basic game width. For example, x scale 4 at basic width
		// 800 gives 0.005, and SetScale multiplies that by a game width of 1024 to get 5.12.
		initialLocalScaleUnit = new Vector3(transform.localScale.x / VD_ConfigurationManager.GetInstance().GetBasicGameSize().x, transform.localScale.y / VD_ConfigurationManager.GetInstance().GetBasicGameSize().y, transform.localScale.z);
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

    public override void ApplyHudElementEffects()
    {
		
		if(isElementPressUpAndFingerReleased()) 
		{
			PlaySound();
			mLowHudElement.HideHighRes();
		}
    }
}
