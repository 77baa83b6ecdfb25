/*
 * Text button whose touched look can be locked on. Deactivating navigation forces the touched
 * state and stops per-frame touch updates; activating it releases that state and resumes them.
 * Navigation is switched back on at Reset and each time the button joins the HUD manager. The
 * press sound plays in both modes.
 */
using UnityEngine;

public class VD_HudButtonDisplay : VD_HudButtonWithText
{
    private bool navigationActivated = false;

    // ------------------------------
    // INITIALIZATION
    // ------------------------------
    
    public override void Reset()
    {
        base.Reset();
        OnActivateNavigation();
    }

    public override void OnAddedToHudManager()
    {
        base.OnAddedToHudManager();
        OnActivateNavigation();
    }

    // ------------------------------
    // TURNING ON/OFF
    // ------------------------------

    public override void OnActivateNavigation()
    {
        base.OnActivateNavigation();
        SetTouched(false);
        navigationActivated = true;
    }
    
    public override void OnDeactivateNavigation()
    {
        base.OnDeactivateNavigation();
        SetTouched(true);
        navigationActivated = false;
    }

    // ------------------------------
    // UPDATE
    // ------------------------------
    
    public override void ApplyHudElementEffects()
    {
        if (navigationActivated)
        {
            SetTouched(isElementActivated());
        }

        if (isElementPressDown())
        {
            PlaySound();
        }
    }
}
