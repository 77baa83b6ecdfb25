/*
 * A text-only button that loads another level behind a black loading overlay. A release, unless
 * that level is already loaded, resets time scale, stops voice and effects, fades out the song and
 * shows the overlay. Once the overlay is opaque, Update hides the focus effects, saves the profile
 * and loads the level in mStateToLoad.
 */
using UnityEngine;

//Esta clase controla las transiciones de menú

public class VD_HudMenuButtonOnlyTextLoadLevel : VD_HudText {

	protected VD_GameWorldManager gameWorldManager;
	//State to load
	public GameState mStateToLoad;
	public string LevelToLoad;
    private VD_HudLoading hudLoading;
    private VD_ProfileManager profileManager;
    private VD_HudFocusPointDarkness hudFocusDarkness;
    private VD_HudFocusPointLightSpark hudFocusLightSpark;
    private bool hasBeenActivated;
    
	public override void Initialize ()
	{
        hudFocusDarkness = VD_HudFocusPointDarkness.Instance;
        hudFocusLightSpark = VD_HudFocusPointLightSpark.Instance;
        hudLoading = VD_HudLoading.Instance;
        profileManager = VD_ProfileManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		base.Initialize ();
	}

	public override void Reset ()
	{
		base.Reset ();
		// Keeps this button's press sound playing if the game pauses effects.
		gameWorldManager.PreventFxFromPausing(this.soundOnPressed, this.gameObject);
        hasBeenActivated = false;
	}

	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		
		// Releasing while already in LevelToLoad does nothing.
		if(isElementPressUpAndFingerReleased() == true && Application.loadedLevelName != LevelToLoad)
		{
			// Time scale goes back to 1, so the overlay and the game run at normal speed even
			// after a pause.
			Time.timeScale = 1f;
			audioManager.StopAllVoiceAndFx();
			
			//Activate the loading (MyCircularTransitionPlane-GO)
			hudLoading.SetColor(LoadingColor.Black);
		    hudLoading.Show(true,true);
            hasBeenActivated = true;
			
			//Fadeout song also
			gameWorldManager.FadeOutSong();
		}
	}
    
    public override void Update()
    {
        // Skips the base Update until initialization has happened.
        if(!IsInitialized())
            return;
    	base.Update();
        
        if(hasBeenActivated && hudLoading.IsOpaque())
        {
           // Cleared first, so the load in this branch happens once.
           hasBeenActivated = false;
           
           hudFocusDarkness.ForceHide();
           hudFocusLightSpark.ForceHide();
            
           //Guardar y cambiar el color de todas las cosas que lo necesitan
           profileManager.CheckColorEventsClearedLevelsAndGetColors();
           profileManager.SaveGame();
           
           gameWorldManager.LoadLevel(LevelToLoad, false, mStateToLoad);
        }
    }
}
