using UnityEngine;

/// <summary>
/// A two-state settings toggle with a third, disabled look. It stores isOn and isDisabled, and each
/// state loads one of three mesh sets into the base class's touched, selected and normal slots.
/// UpdateMeshes then shows the slot that matches the current touch or selection state and refits
/// the quad to it. Subclasses pick the starting state through ResetIsOn and ResetIsDisabled, and
/// react to flips through SetOn and SetOff. While disabled, presses, touch and selection are
/// ignored and the text is grey.
/// </summary>
public class VD_HudOnOffToggle : VD_HudButtonWithText
{
    public Mesh touchedMeshOn;
    public Mesh normalMeshOn;
    public Mesh selectedMeshOn;
    
    public Mesh touchedMeshOff;
    public Mesh normalMeshOff;
    public Mesh selectedMeshOff;
    
    public Mesh disabledMesh;
    
    /// <summary>
    /// Mid grey, fully opaque. It is applied to the text only by DisableToggle.
    /// </summary>
    public Color textColorDisabled = new Color( 0.5f, 0.5f, 0.5f, 1f );
    
    protected VD_GameWorldManager mGameWorldManager;
    protected VD_MenuManager mMenuManager;
    
    private bool isOn;
    private bool isDisabled;

    public VD_HudOnOffToggle():base(){}

    public override void Initialize()
    {
        base.Initialize();
        mGameWorldManager = VD_GameWorldManager.Instance;
        mMenuManager = VD_MenuManager.Instance;
    }

    public override void Reset()
    {
        base.Reset();
        // Reset reloads both flags from the virtual hooks. When choosing meshes, disabled wins
        // over on/off. Reset does not change the text colour.
        isOn = ResetIsOn();
        isDisabled = ResetIsDisabled();

        if (IsDisabled())
        {
            SetDisabledMeshes();
        }
        else if (IsOn())
        {
            SetOnMeshes();
        }
        else
        {
            SetOffMeshes();
        }
    }

    public bool IsDisabled()
    {
        return isDisabled;
    }

    public void DisableToggle()
    {
        isDisabled = true;
        SetDisabledMeshes();
        textMesh.renderer.material.color = textColorDisabled;
    }

    public void EnableToggle()
    {
        isDisabled = false;
        textMesh.renderer.material.color = textColor;

        if (IsOn())
        {
            SetOnMeshes();
        }
        else
        {
            SetOffMeshes();
        }
    }

    private void UpdateMeshes()
    {

        // Priority order is touched, then selected, then normal.
        if (isTouched)
        {
            meshFilter.sharedMesh = touchedMesh;
        }
        else if (isSelected)
        {
            meshFilter.sharedMesh = selectedMesh;
        }
        else
        {
            meshFilter.sharedMesh = normalMesh;
        }

        // Dimensions are recomputed only when a mesh was assigned. A null slot, for example an
        // unset disabledMesh, keeps the previous quad size.
        if (meshFilter.sharedMesh != null)
        {
            meshDimensions = CalculateMeshDimensions();
            RecalculateHudQuad();
        }
    }

    public bool IsOn()
    {
        return isOn;
    }

    protected virtual bool ResetIsDisabled() { return false; }

    /// <summary>
    /// Default is enabled and on. Subclasses override these to change the state that Reset
    /// restores.
    /// </summary>
    protected virtual bool ResetIsOn() { return true; }

    protected virtual void SetOn() { SetOnMeshes(); }

    protected virtual void SetOff() { SetOffMeshes(); }

    public override void ApplyHudElementEffects()
    {
        if (!isDisabled)
        {
            // The toggle flips on press down, not on release, so one press toggles exactly once.
            // The SetTouched call below still follows the finger on every update.
            if (isElementPressDown())
            {
                PlaySound();
                // After the flip, the virtual SetOn or SetOff runs so subclasses can apply the
                // setting as well as swap meshes.
                isOn = !IsOn();

                if (IsOn())
                {
                    SetOn();
                }
                else
                {
                    SetOff();
                }
            }

            SetTouched(isElementActivated());
        }
    }

    private void SetOffMeshes()
    {
        touchedMesh = touchedMeshOff;
        selectedMesh = selectedMeshOff;
        normalMesh = normalMeshOff;
        UpdateMeshes();
    }

    private void SetOnMeshes()
    {
        touchedMesh = touchedMeshOn;
        selectedMesh = selectedMeshOn;
        normalMesh = normalMeshOn;
        UpdateMeshes();
    }

    private void SetDisabledMeshes()
    {
        touchedMesh = disabledMesh;
        selectedMesh = disabledMesh;
        normalMesh = disabledMesh;
        UpdateMeshes();
    }
    
    public override void SetTouched(bool touched)
    {
        // While disabled, the base class is skipped so the disabled meshes and grey text stay.
        // Otherwise the text colour is reset to textColor on every call.
        if (!IsDisabled())
        {
            base.SetTouched(touched);
            textMesh.renderer.material.color = textColor;
        }
    }

    public override void SetSelected(bool selected)
    {
        if (!IsDisabled())
        {
            base.SetSelected(selected);
            textMesh.renderer.material.color = textColor;
        }
    }
}
