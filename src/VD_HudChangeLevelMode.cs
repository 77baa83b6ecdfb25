/*
 * Button that toggles challenge mode and reloads the current level. On release it shows the white
 * loading screen, fades out effect sounds and flags itself activated. Each LateUpdate after that
 * waits until the loading overlay is opaque. It then flips challenge mode, or while debugging
 * flips the debug level flags between Normal and Challenge to match, and loads the level again.
 */
using UnityEngine;

public class VD_HudChangeLevelMode : VD_HudButton
{
    public GameState nextGameState;

    protected VD_GameWorldManager gameWorldManager;
    protected VD_HudLoading       hudLoading;
	
	bool hasBeenActivated;

    public override void Initialize()
    {
        base.Initialize();
        gameWorldManager = VD_GameWorldManager.Instance;
		hudLoading       = VD_HudLoading.Instance;
    }

	public override void Reset()
	{
		base.Reset();
		
		// A pending activation is cleared on reset only while the button is on the HUD.
		if (isAddedToHudManager)
		{
			hasBeenActivated = false;
		}
	}

    // ------------------------------
    // CALLED EVERY FRAME
    // ------------------------------
    
    public override void ApplyHudElementEffects()
    {
        base.ApplyHudElementEffects();
		
		if (isElementPressUpAndFingerReleased())
		{
			DoEndLevelStuff();
			hasBeenActivated = true;
		}
    }
	
	private void DoEndLevelStuff()
	{	
		hudLoading.Show(true, true);
		hudLoading.SetColor(LoadingColor.White);
        audioManager.FadeOutAllFxSounds();
	}

    public override void LateUpdate()
    {
		base.LateUpdate();
		
		if (hasBeenActivated)
		{
			if (hudLoading.IsOpaque())
			{
				// Cleared first so the reload is requested only once.
				hasBeenActivated = false;
				
				if (!gameWorldManager.debugging)
				{
		            gameWorldManager.SetChallengeModeActivated(!gameWorldManager.IsChallengeModeActivated());
				}
				else
				{
					if (gameWorldManager.debuggingLevelFlags == LevelFlags.Challenge)
					{
						gameWorldManager.debuggingLevelFlags = LevelFlags.Normal;
		            	gameWorldManager.SetChallengeModeActivated(false);
					}
					else
					{
						gameWorldManager.debuggingLevelFlags = LevelFlags.Challenge;
		            	gameWorldManager.SetChallengeModeActivated(true);
					}
				}
		        gameWorldManager.LoadLevel(Application.loadedLevelName, false);
			}
		}
    }
}
