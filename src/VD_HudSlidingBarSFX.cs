/*
 * An effects volume slider that mirrors the music bar. It registers as the static Instance in
 * Awake and looks up the music and voice bars in Initialize. While activated it plays the same
 * test sounds, and it stops them on removal, on Reset, or once none of the three bars is
 * activated. Its value is read from and written to the audio manager's FX volume.
 */
using UnityEngine;

public class VD_HudSlidingBarSFX : VD_HudSlidingBar 
{
	public static VD_HudSlidingBarSFX Instance;

    private VD_HudSlidingBarMusic musicBar;
    private VD_HudSlidingBarVoice voiceBar;

    private VD_Text voiceTest;
	
    public Mesh NotSelectedBall;
    public Mesh SelectedBall;

    public VD_HudSlidingBarSFX():base(){}
    
    void Awake()
    {
        Instance = this;
    }
	
	public override void Initialize() 
	{
		base.Initialize();
        musicBar=VD_HudSlidingBarMusic.Instance;
        voiceBar = VD_HudSlidingBarVoice.Instance;

		VD_TextManager mTextManager = VD_TextManager.Instance;
		voiceTest = mTextManager.GetText("Menu","voice");	
	}

    public override void OnAddedToHudManager()
    {
        // The FX volume is loaded before the base class finishes adding the bar.
        SetSlidingBarValue( audioManager.GetFXVolume() );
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
		audioManager.SetFXVolume(slidingValue);	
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
			// These calls repeat on every update while the bar is activated.
			audioManager.PlayFx("Born_Paint", this.gameObject);
			audioManager.PlayFx("Born_Paint", this.gameObject.transform.GetChild(0).gameObject);
            if (audioManager.IsSongPaused()) audioManager.PlayCurrentSong();
			if (voiceTest.GetVoice()!=null) audioManager.PlayVoice(voiceTest.GetVoice().clipName, voiceTest.GetVoice().gameObject, true);
		}
		else
		{
            // Sounds stop only when neither the music nor the voice bar is activated, so moving
            // between the three bars keeps the test sounds going.
            if (!musicBar.isElementActivated() && !voiceBar.isElementActivated())
            {
                if (voiceTest.GetVoice() != null) audioManager.StopVoice(voiceTest.GetVoice().clipName, voiceTest.GetVoice().gameObject);
                audioManager.StopFx("Born_Paint", this.gameObject);
		        audioManager.StopFx("Born_Paint", this.gameObject.transform.GetChild(0).gameObject);
                if (audioManager.IsSongPaused()) audioManager.PauseSong();
            }
		}

	    base.ApplyHudElementEffects();
	}
}
