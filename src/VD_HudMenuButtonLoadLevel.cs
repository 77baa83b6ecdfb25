/*
 * A button that loads a named level once a black loading overlay has fully covered the screen. A
 * release starts the overlay and raises hasBeenActivated. Update then polls the overlay and calls
 * LoadLevel exactly once when it turns opaque.
 */
using UnityEngine;

public class VD_HudMenuButtonLoadLevel : VD_HudButton {

	//Managers
	protected VD_GameWorldManager mWorldManager;
	protected VD_TextManager mTextManager;
	//Level to load
	public string mLevelToLoad;
    private bool hasBeenActivated;
    private VD_HudLoading hudLoading;

	//Inicialization methods

	public override void Initialize ()
	{
		base.Initialize ();
		mWorldManager = VD_GameWorldManager.Instance;
		mTextManager = VD_TextManager.Instance;
        hudLoading = VD_HudLoading.Instance;
	}

	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		
		// hasBeenActivated blocks repeat releases while the overlay is still fading in.
		if(isElementPressUpAndFingerReleased() == true && !hasBeenActivated)
		{
			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show(true, true);
            hasBeenActivated = true;
		}
	}
    
    public override void Update()
    {
    	base.Update();
        
        if(hasBeenActivated && hudLoading.IsOpaque())
        {
           // Cleared before loading, so a later Update cannot load the level twice.
           hasBeenActivated = false;
           mWorldManager.LoadLevel(mLevelToLoad, true);
        }
    }
}
