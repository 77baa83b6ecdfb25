using UnityEngine;

public class VD_HudMenuButtonLoadLevelWithNewContent : VD_HudMenuButtonLoadLevel {

	//The sprite that display a "new content" gameobject.
	private GameObject mNewContent;
	//Mode - Don't show "new content" texture

	protected bool mBlocked;
	protected bool mHasBlocked;

	/// <summary>
    /// Initialize this instance.
    /// </summary>
	public override void Initialize ()
	{
		base.Initialize ();
		mNewContent = transform.FindChild("NewContent").gameObject;
	}

	public override void SetTouched (bool touched)
	{
		if(mBlocked)
		{
			if(!mHasBlocked)
			{
				mHasBlocked = true;
				SetBlocked();
			}
		}else
		{
			base.SetTouched(touched);
		}
	}

	public override void SetSelected (bool selected)
	{
		if(mBlocked)
		{
			if(!mHasBlocked)
			{
				mHasBlocked = true;
				SetBlocked ();
			}
		}else
		{
			base.SetSelected(selected);
		}
	}

	private void SetBlocked ()
	{
		ForceHide();
	}

	//Register the necessary data on the HudManager.
	public override void OnAddedToHudManager()
	{
        base.OnAddedToHudManager();
        
		//Check if has to be visible...
		if(mWorldManager.GetUnlockedArtGalleryCount() > 0 && !mWorldManager.isDemo)
		{
			if(mWorldManager.GetUnviewedArtGalleryCount() > 0)
			{
				mNewContent.renderer.enabled = true;
			}
			else
			{
				mNewContent.renderer.enabled = false;
			}
			
			mBlocked = false;
			mHasBlocked = true;
			isTouchable = true;
		}else
		{
			mHasBlocked = false;
			mBlocked = true;
			isTouchable = false;
			mNewContent.renderer.enabled = false;
		}
	}
    
    public override void OnRemovedFromHudManager()
    {
        base.OnRemovedFromHudManager();
        mNewContent.renderer.enabled = false;

    }
}
