/*
 * A voice volume slider that completes the trio with the music and SFX bars. It registers as the
 * static Instance in Awake and finds the other two in Initialize. While activated it plays the
 * shared test sounds. It stops them on removal, on Reset, or when no bar is activated. Its value
 * is read from and written to the audio manager's voice volume. It also caches the menu manager so
 * it can name the back button for the current mode.
 */
using UnityEngine;

public class VD_HudSlidingBarVoice : VD_HudSlidingBar 
{
	public static VD_HudSlidingBarVoice Instance;

    private VD_HudSlidingBarMusic musicBar;
    private VD_HudSlidingBarSFX fxBar;

    private VD_Text voiceTest;
	
    public Mesh NotSelectedBall;
    public Mesh SelectedBall;
    protected VD_MenuManager menuManager;

    public VD_HudSlidingBarVoice():base(){}
    
    void Awake()
    {
        Instance = this;
    }
	
	public override void Initialize() 
	{
		base.Initialize();
        musicBar = VD_HudSlidingBarMusic.Instance;
        fxBar = VD_HudSlidingBarSFX.Instance;

		VD_TextManager mTextManager = VD_TextManager.Instance;
		voiceTest = mTextManager.GetText("Menu","voice");

        menuManager = VD_MenuManager.Instance;
	}

    public override void OnAddedToHudManager()
    {
        // The voice volume is loaded before the base class finishes adding the bar.
        SetSlidingBarValue(audioManager.GetVoiceVolume());
        base.OnAddedToHudManager();
    }

	public override void OnRemovedFromHudManager()
    {
        audioManager.StopFx("Born_Paint", this.gameObject);
        // The bar needs at least one child; GetChild(0) carries the second test effect.
        audioManager.StopFx("Born_Paint", this.gameObject.transform.GetChild(0).gameObject);
        if (audioManager.IsSongPaused()) audioManager.PauseSong();
        if (voiceTest.GetVoice() != null)
        {
            audioManager.StopVoice(voiceTest.GetVoice().clipName, voiceTest.GetVoice().gameObject);
        }

        base.OnRemovedFromHudManager();
    }

    protected override void OnUpdateSlidingBarValue(float slidingValue)
    {
        audioManager.SetVoiceVolume(slidingValue);	
    }

    public override void Reset()
    {
        base.Reset();

        // Stop test sounds
        audioManager.StopFx("Born_Paint", this.gameObject);
        audioManager.StopFx("Born_Paint", this.gameObject.transform.GetChild(0).gameObject);
        if (voiceTest.GetVoice() != null)
        {
            audioManager.StopVoice(voiceTest.GetVoice().clipName, voiceTest.GetVoice().gameObject);
        }
    }

    public override void ApplyHudElementEffects()
    {
        if (mForceSelectedMesh)
        {
            // mForceSelectedMesh overrides touch, keeping the selected ball shown.
            transform.FindChild("HudSlidingBarValue").gameObject.GetComponent<MeshFilter>().sharedMesh = SelectedBall;
        }
        else
        {
            if (isTouched)transform.FindChild("HudSlidingBarValue").gameObject.GetComponent<MeshFilter>().sharedMesh = SelectedBall;
            else transform.FindChild("HudSlidingBarValue").gameObject.GetComponent<MeshFilter>().sharedMesh = NotSelectedBall;
        }

        if (isElementActivated())
        {
            audioManager.PlayFx("Born_Paint", this.gameObject);
            audioManager.PlayFx("Born_Paint", this.gameObject.transform.GetChild(0).gameObject);
            if (audioManager.IsSongPaused()) audioManager.PlayCurrentSong();
			VD_AudioComponent test = voiceTest.GetVoice();
			// This check is stricter than in the other bars. The voice is played only if it
			// exists, its clip name is not empty, and its game object is still alive.
			if (test != null && test.clipName != string.Empty && test.gameObject != null) 
				audioManager.PlayVoice(test.clipName, test.gameObject, true);
            
        }
        else
        {
            // Sounds stop only when neither the music nor the SFX bar is activated.
            if (!musicBar.isElementActivated() && !fxBar.isElementActivated())
            {
                VD_AudioComponent test = voiceTest.GetVoice();
				// The same three conditions guard stopping, so a missing clip or object is
				// skipped.
				if (test != null && test.clipName != string.Empty && test.gameObject != null) 
					audioManager.StopVoice(test.clipName, test.gameObject);
				
                audioManager.StopFx("Born_Paint", this.gameObject);
                audioManager.StopFx("Born_Paint", this.gameObject.transform.GetChild(0).gameObject);
                if (audioManager.IsSongPaused()) audioManager.PauseSong();
            }
        }

        base.ApplyHudElementEffects();
    }

    private string GetPauseName()
    {
        // Menu mode names the main-menu back button; any other state names the pause one.
        if (menuManager.IsMenuMode(menuManager.GetGameState()))
        {
            return "SettingsBackToMainMenu";
        }

        return "PauseSettingsBackToPauseMainMenu";
    }
}
