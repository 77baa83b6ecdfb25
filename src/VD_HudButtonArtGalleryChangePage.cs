/*
 * Paging button for the art gallery. On press down it calls NextPage or PreviousPage on the
 * low-resolution gallery singleton, depending on mNextPage. Each time it gains focus it records
 * its object name there as the last paging button, and its z rotation is forced to mRotationZ.
 */
using UnityEngine;


public class VD_HudButtonArtGalleryChangePage : VD_HudButton
{
	VD_HudButtonArtGalleryLowResolution mLowHudElement;
	
	public float mRotationZ;
	public bool mNextPage;
	bool keyUp = false;
	
    public override void Initialize()
    {
		base.Initialize ();
		// This is read in Initialize, so the gallery's Awake must already have run.
		mLowHudElement = VD_HudButtonArtGalleryLowResolution.Instance;
	}
	
	protected override void SetRotation () 
	{
		base.SetRotation();
		Vector3 rotations = transform.rotation.eulerAngles;
		rotations.z = mRotationZ;
		transform.rotation = Quaternion.Euler(rotations.x, rotations.y, rotations.z);
	}
	
	public override void OnFocus ()
	{
		base.OnFocus ();
		mLowHudElement.SetLastChangePageButton(name);
	}
	
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		if(isElementPressDown())
		{
			if(mNextPage)
			{
				mLowHudElement.NextPage();
			}
			else
			{
				mLowHudElement.PreviousPage();
			}
		}
	}
}
