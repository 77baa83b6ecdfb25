/*
 * An on/off HUD toggle kept as a singleton; ResetIsDisabled and ResetIsOn both return false.
 */
using UnityEngine;

public class VD_VSyncSettings : VD_HudOnOffToggle
{

    public static VD_VSyncSettings Instance;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    public override void OnAddedToHudManager()
    {
        base.OnAddedToHudManager();

        // Down and right both lead to the back button, and that button's up and left lead back
        // here. The button's name depends on whether the game is in menu mode or in pause.
        mDownHudElement = hudManager.GetHudElement(GetBackToSettingsName());
        hudManager.GetHudElement(GetBackToSettingsName()).mUpHudElement = this;

        mRightHudElement = hudManager.GetHudElement(GetBackToSettingsName());
        hudManager.GetHudElement(GetBackToSettingsName()).mLeftHudElement = this;
    }

    protected override bool ResetIsDisabled()
    {
        return false;
    }

    protected override bool ResetIsOn()
    {
        return false;
    }

    protected override void SetOn()
    {
        base.SetOn();
    }

    protected override void SetOff()
    {
        base.SetOff();
    }

    string GetBackToSettingsName()
    {
        if (mMenuManager.IsMenuMode(mMenuManager.GetGameState()))
        {
            return "QualitySettingsBackToSettings";
        }
        else
        {
            return "PauseQualityOptionsBackToPauseSettings";
        }
    }
}
