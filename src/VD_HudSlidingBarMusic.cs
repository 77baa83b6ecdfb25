/*
 * A music volume slider, one of three linked audio sliders (music, SFX and voice). Each registers
 * as the static Instance in Awake and looks up the other two in Initialize, so all three Awake
 * calls must run before any Initialize. While a bar is activated it plays test sounds so the
 * player hears the levels: Born_Paint on itself and its first child, the current song if it is
 * paused, and the voice of the Menu/voice text. The sounds stop on Reset, on removal, and when no
 * bar is activated.
 */
using UnityEngine;

public class VD_HudSlidingBarMusic : VD_HudSlidingBar 
{
    public static VD_HudSlidingBarMusic Instance;

    private VD_HudSlidingBarSFX fxBar;
    private VD_HudSlidingBarVoice voiceBar;

    public Mesh NotSelectedBall;
    public Mesh SelectedBall;

    /// <summary>
    /// The voice of this text may be null, so every use checks it.
    /// </summary>
    private VD_Text voiceTest;
	
    public VD_HudSlidingBarMusic():base(){}
    
    void Awake()
    {
        Instance = this;
    }
	
	public override void Initialize() 
	{
		base.Initialize();
		fxBar = VD_HudSlidingBarSFX.Instance;
		voiceBar = VD_HudSlidingBarVoice.Instance;

		VD_TextManager mTextManager = VD_TextManager.Instance;
		voiceTest = mTextManager.GetText("Menu","voice");	
	}

    public override void Reset()
    {
        base.Reset();

        // Stop test sounds
        audioManager.StopFx("Born_Paint", this.gameObject);
        // The bar needs at least one child; GetChild(0) carries the second test effect.
        audioManager.StopFx("Born_Paint", this.gameObject.transform.GetChild(0).gameObject);
        if (voiceTest.GetVoice() != null)
        {
            audioManager.StopVoice(voiceTest.GetVoice().clipName, voiceTest.GetVoice().gameObject);
        }
    }

    public override void OnAddedToHudManager()
    {
        // The song volume is loaded before the base class finishes adding the bar.
        SetSlidingBarValue( audioManager.GetSongVolume() );
        base.OnAddedToHudManager();
    }

    public override void OnRemovedFromHudManager()
    {
        // Stop test sounds
        audioManager.StopFx("Born_Paint", this.gameObject);
        audioManager.StopFx("Born_Paint", this.gameObject.transform.GetChild(0).gameObject);
        // Uses the same IsSongPaused check as the activated branch, which calls PlayCurrentSong.
        if (audioManager.IsSongPaused()) audioManager.PauseSong();
        if (voiceTest.GetVoice() != null)
        {
            audioManager.StopVoice(voiceTest.GetVoice().clipName, voiceTest.GetVoice().gameObject);
        }

        base.OnRemovedFromHudManager();
    }

    protected override void OnUpdateSlidingBarValue(float slidingValue)
    {
        audioManager.SetSongVolume(slidingValue);	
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
            // Sounds stop only when neither other bar is activated, so this bar does not cut off
            // the test sounds while the SFX or voice bar is being dragged.
            if ( !fxBar.isElementActivated() && !voiceBar.isElementActivated() )
            {
                audioManager.StopFx("Born_Paint", this.gameObject);
                audioManager.StopFx("Born_Paint", this.gameObject.transform.GetChild(0).gameObject);
                if (audioManager.IsSongPaused()) audioManager.PauseSong();
                if (voiceTest.GetVoice() != null)
                {
                    audioManager.StopVoice(voiceTest.GetVoice().clipName, voiceTest.GetVoice().gameObject);
                }
            }
        }

        base.ApplyHudElementEffects();
    }
}
