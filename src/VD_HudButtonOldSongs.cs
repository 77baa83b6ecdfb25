/*
 * Old-songs counterpart of the new-songs toggle. It keeps the same touch, selection and
 * badge-clearing logic, but every profile check is inverted, so the chosen look applies when new
 * songs are not selected. Touching it resets the new-songs button, shows the selected-touched mesh
 * and stores false as the new-songs choice. OtherSongButton is then put back on its normal mesh.
 * When the button appears, its badge can show, unlike the new-songs button's.
 */
using UnityEngine;

public class VD_HudButtonOldSongs : VD_HudButtonSongs
{
    public static VD_HudButtonOldSongs Instance;

    VD_HudButtonNewSongs newSongsButton;

	// ------------------------------
	// INITIALIZATION
	// ------------------------------

    new void Awake()
    {
        Instance = this;
    }
	
	public override void Initialize()
	{
		base.Initialize();
        newSongsButton = VD_HudButtonNewSongs.Instance;
    }
	
	// ------------------------------
	// TURNING ON/OFF
	// ------------------------------
	
	public override void SetTouched(bool touched)
	{
		if (touched)
		{
			if (isTouched == false)
			{
                // The partner button's flags and mesh are reset directly so it stops showing as
                // chosen.
                newSongsButton.SetNotSelectedNotTouched();

                SetTouchedAndSelected();
                if (meshFilter.sharedMesh != null)
                {
                    meshDimensions = CalculateMeshDimensions();
                    RecalculateHudQuad();
                }
                // The choice is stored as soon as touch begins, on top of the release handling in
                // ApplyHudElementEffects.
                SetSongs();
                if (meshFilter.sharedMesh != null)
                {
                    meshDimensions = CalculateMeshDimensions();
                    RecalculateHudQuad();
                }
            }
		}
		else
		{
			if (isTouched == true)
			{
                // While the old set is chosen, release keeps the selected-touched mesh and leaves
                // isSelected true.
                if (mProfileManager.GetNewSongs() == false)
                {
                    SetTouchedAndSelected();
                }
                else
                {
                    meshFilter.sharedMesh = normalMesh;
                }

                if (meshFilter.sharedMesh != null)
                {
                    meshDimensions = CalculateMeshDimensions();
                    RecalculateHudQuad();
                }
			}
		}
		
		isTouched = touched;
	}

	public override void SetSelected(bool selected)
	{
        if (!isTouched)
        {
            if (selected)
            {
                if (isSelected == false)
                {
                    // Gaining focus shows selected-touched while the old set is chosen. Losing
                    // focus then falls back to the touched mesh rather than the normal one.
                    if (mProfileManager.GetNewSongs() == false)
                    {
                        meshFilter.sharedMesh = SelectedTouchedMesh;
                    }
                    else
                    {
                        meshFilter.sharedMesh = selectedMesh;
                    }

                    if (meshFilter.sharedMesh != null)
                    {
                        meshDimensions = CalculateMeshDimensions();
                        RecalculateHudQuad();
                    }
                }
            }
            else
            {
                if (isSelected == true)
                {
                    if (mProfileManager.GetNewSongs() == false)
                    {
                        meshFilter.sharedMesh = touchedMesh;
                    }
                    else
                    {
                        meshFilter.sharedMesh = normalMesh;
                    }

                    if (meshFilter.sharedMesh != null)
                    {
                        meshDimensions = CalculateMeshDimensions();
                        RecalculateHudQuad();
                    }
                }
            }
        }
		
		isSelected = selected;
	}
	
	// ------------------------------
	// SELECT SONGS
	// ------------------------------
	
	void SetSongs()
	{
		
        if (mGameWorldManager.UnviewedSettingsHappened(UnviewedEvent))
        {
            mGameWorldManager.RemoveUnviewedSettingsHappened(UnviewedEvent);
            mNewContent.renderer.enabled = false;
        }
		
		// Storing false in both managers is what marks the old set as chosen.
		mProfileManager.SetNewSongs(false);
		audioManager.SetNewSongs(false);

		OtherSongButton.ForceNormalMesh();
		
	}
	
	// ------------------------------
	// UPDATE
	// ------------------------------
	
	public override void ApplyHudElementEffects()
	{
		// SetSongs runs before the base effects update the touch state; repeated calls store the
		// same choice again.
		if (isElementPressUpAndFingerReleased())
		{
			SetSongs();
		}

        base.ApplyHudElementEffects();
	}
	
	// ------------------------------
	// ON SHOW DO STUFF
	// ------------------------------
	
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();

		// The badge shows only when old songs are unlocked and the HasViewedOldSongs event is
		// still pending; every other case hides it.
		if (mProfileManager.GetUnlockedOldSongs() == true)
		{
			if (mGameWorldManager.UnviewedSettingsHappened(SettingsUnviewedElements.HasViewedOldSongs))
			{
				mNewContent.renderer.enabled = true;
			}
			else
			{
				mNewContent.renderer.enabled = false;
			}
		}
		else
		{
			mNewContent.renderer.enabled = false;
		}

		// The resting mesh reflects the stored choice: selected-touched if old songs are chosen,
		// normal otherwise.
		if (mProfileManager.GetNewSongs() == false)
		{
			SetTouchedAndSelected();
		}
		else
		{
			meshFilter.sharedMesh = normalMesh;
		}
		if (meshFilter.sharedMesh != null)
		{
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}
}
