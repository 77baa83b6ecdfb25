/*
 * Holds the resolution index being previewed, shows it as "width x height" in the DisplayLabel
 * element, and applies it through the configuration manager on release. The arrow buttons read and
 * change the index through the static Instance set in Awake. Reset reloads the index from the
 * configuration currently in use, so a preview that was never applied is dropped.
 */
using UnityEngine;

public class VD_HudScreenResolutionApply : VD_HudButtonWithText
{
    public static VD_HudScreenResolutionApply Instance;

    protected VD_MenuManager menuManager;
    private bool mInit;
    private VD_HudElement mResolutionText = null;
    /// <summary>
    /// Index into the configuration manager's resolutions array. The arrow buttons keep it between
    /// 0 and Length - 1.
    /// </summary>
    private int mIndexResolution;

    public VD_HudScreenResolutionApply()
        : base()
    { }

    void Awake()
    {
        Instance = this;
    }

    public override void Initialize()
    {
        menuManager = VD_MenuManager.Instance;
        base.Initialize();
    }

    public override void Reset()
    {
        base.Reset();
        mInit = false;
        mIndexResolution = VD_ConfigurationManager.GetInstance().GetCurrentIndexResolution();
        
        // The label lives in the HUD manager, so it is refreshed only once this element has been
        // added.
        if(isAddedToHudManager) UpdateResolutionLabel();
    }

    public override void ApplyHudElementEffects()
    {
        // One-time navigation setup after each Reset. Outside menu mode nothing is linked. In menu
        // mode, every state except PauseMinigameSettingsMenu links the right aux neighbour to the
        // quality screen's back button.
        if (!mInit)
        {
            if (menuManager.IsMenuMode(menuManager.GetGameState()))
            {
                if (menuManager.GetGameState() == GameState.PauseMinigameSettingsMenu)
                {
                    print("ERRRRROOROROROR");
                }
                else
                {
                    mRightAuxHudElement = hudManager.GetHudElement("QualitySettingsBackToSettings");
                }
            }

            mInit = true;
        }
        base.ApplyHudElementEffects();
        if (isElementPressUpAndFingerReleased())
        {
            // Only a release here applies the resolution; the arrows only change the preview.
            VD_ConfigurationManager.GetInstance().ApplyResolution(mIndexResolution);
        }
    }

    public int GetCurrentIndexResolution()
    {
        return mIndexResolution;
    }

    public void SetCurrentIndexResolution( int index )
    {
        mIndexResolution = index;
        UpdateResolutionLabel();
    }

    public override void SetTouched(bool touched)
    {
        base.SetTouched(touched);
    }

    private void UpdateResolutionLabel()
    {
        if ( hudManager.HasHudElement("DisplayLabel") )
        {
            // The element is cached after the first lookup. The Unity bool check also fetches it
            // again if the cached object was destroyed.
            if(!mResolutionText)
            {
                 mResolutionText = hudManager.GetHudElement("DisplayLabel");
            }
           
                // For a 1280 by 720 entry the label reads "1280 x 720". This relies on
                // mIndexResolution being inside the array.
                mResolutionText.GetComponent<VD_HudButtonWithText>().SetText
                (
                    VD_ConfigurationManager.GetInstance().GetResolutions()[mIndexResolution].width 
                    + " x " + VD_ConfigurationManager.GetInstance().GetResolutions()[mIndexResolution].height
                    
                );
        }
    }
}
