/*
 * One of a pair of toggle buttons that choose between new and old song sets; this one picks the
 * new set. Touching it clears the other button's state, shows the selected-touched mesh and calls
 * SetSongs. SetSongs stores the choice in the profile and audio managers, clears a pending
 * unviewed marker, and puts OtherSongButton back on its normal mesh. While new songs are chosen,
 * ending touch or focus leaves this button on the selected-touched or touched mesh rather than the
 * normal or selected one.
 */
using UnityEngine;

public class VD_HudButtonNewSongs :  VD_HudButtonSongs
{
    public static VD_HudButtonNewSongs Instance;

    VD_HudButtonOldSongs oldSongsButton;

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

        oldSongsButton = VD_HudButtonOldSongs.Instance;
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
                // The other button is reset directly so it stops showing as chosen.
                oldSongsButton.SetNotSelectedNotTouched();

                // Sets both flags true; the final isTouched assignment keeps touched true here.
                SetTouchedAndSelected();
                if (meshFilter.sharedMesh != null)
                {
                    meshDimensions = CalculateMeshDimensions();
                    RecalculateHudQuad();
                }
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
				// When released, the chosen button keeps the selected-touched mesh, and isSelected
				// stays true even without focus. Otherwise it drops to the normal mesh.
				if (mProfileManager.GetNewSongs() == true)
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
					
					// Gaining focus shows selected-touched while chosen; losing it falls back to
					// the touched mesh rather than the normal one.
					if (mProfileManager.GetNewSongs() == true)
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
					if (mProfileManager.GetNewSongs() == true)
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
		
		// The marker is cleared and the badge hidden only while the unviewed event is still
		// pending.
		if (mGameWorldManager.UnviewedSettingsHappened(UnviewedEvent))
        {
            mGameWorldManager.RemoveUnviewedSettingsHappened(UnviewedEvent);
            mNewContent.renderer.enabled = false;
        }
		
		mProfileManager.SetNewSongs(true);
		audioManager.SetNewSongs(true);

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

		// This button always hides its badge on appearing; the old-songs button shows it for
		// unlocked, unviewed content.
		mNewContent.renderer.enabled = false;

		// The resting mesh reflects the stored choice: selected-touched if new songs are chosen,
		// normal otherwise.
		if (mProfileManager.GetNewSongs() == true)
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
