/*
 * Shared base for the two song-set buttons. It holds the profile and world managers, the
 * NewContent child used as a badge, the unviewed event tied to the button and the partner button.
 * Its helpers set the mesh and state flags directly, skipping the edge checks in SetTouched and
 * SetSelected.
 */
using UnityEngine;

public class VD_HudButtonSongs : VD_HudButton
{
    protected VD_ProfileManager mProfileManager;

    protected GameObject		mNewContent;
    protected VD_GameWorldManager mGameWorldManager;

    public SettingsUnviewedElements UnviewedEvent;
    public Mesh SelectedTouchedMesh;

	public VD_HudButtonSongs OtherSongButton;
	

    // ------------------------------
    // INITIALIZING
    // ------------------------------
    
    public override void Initialize()
    {
        base.Initialize();
		
        mProfileManager = VD_ProfileManager.Instance;

        // A child named NewContent is required; without one, FindChild returns null and reading
        // gameObject throws.
        mNewContent = transform.FindChild("NewContent").gameObject;
        mGameWorldManager = VD_GameWorldManager.Instance;
    }

    public override void OnRemovedFromHudManager()
    {
        base.OnRemovedFromHudManager();
        // The badge is hidden whenever the button leaves the HUD.
        mNewContent.renderer.enabled = false;
    }

    public void ForceNormalMesh()
    {
        meshFilter.sharedMesh = normalMesh;
        if (meshFilter.sharedMesh != null)
        {
            meshDimensions = CalculateMeshDimensions();
            RecalculateHudQuad();
        }
    }

    /// <summary>
    /// Unlike ForceNormalMesh, this does not recompute dimensions.
    /// </summary>
    public void SetNotSelectedNotTouched()
    {
        isSelected = false;
        isTouched = false;
        meshFilter.sharedMesh = normalMesh;
    }

    public void SetTouchedAndSelected()
    {
        isSelected = true;
        isTouched = true;
        meshFilter.sharedMesh = SelectedTouchedMesh;
    }
}
