/*
 * A left or right arrow that, on release, steps the previewed resolution index held by the apply
 * button, wrapping at both ends.
 */
using UnityEngine;

public class VD_HudScreenResolutionButton : VD_HudButton
{
    public bool Left;
    private VD_HudScreenResolutionApply applyButton;

    public VD_HudScreenResolutionButton()
        : base()
    { }

    public override void Initialize()
    {
        base.Initialize();
        // The apply button's Awake must have run before this, or applyButton stays null.
        applyButton = VD_HudScreenResolutionApply.Instance;
    }

    public override void Reset()
    {
        base.Reset();
    }

    public override void ApplyHudElementEffects()
    {
        base.ApplyHudElementEffects();
        if (isElementPressUpAndFingerReleased()) 
        {
            if(Left)SetPreResolution();
            else SetNextResolution();
        }
    }

    public override void SetTouched(bool touched)
    {
        base.SetTouched(touched);
    }

    private void SetNextResolution()
    {
        // Wraps forward with modulo. With 5 resolutions, index 4 gives (4 + 1) % 5 = 0.
        int numRes = (applyButton.GetCurrentIndexResolution()+1)%VD_ConfigurationManager.GetInstance().GetResolutions().Length;
        applyButton.SetCurrentIndexResolution( numRes );
    }

    private void SetPreResolution()
    {
        int numRes = applyButton.GetCurrentIndexResolution()-1;
        // Wraps backward by hand because -1 % n stays negative in C#. With 5 resolutions, index 0
        // becomes 4.
        if ( numRes < 0 )
        {
            numRes = VD_ConfigurationManager.GetInstance().GetResolutions().Length - 1;
        }
        applyButton.SetCurrentIndexResolution(numRes);
    }
}
