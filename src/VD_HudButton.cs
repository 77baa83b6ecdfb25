/*
 * Base HUD button that swaps its mesh between normal, selected and touched versions and plays a
 * click sound on press. Each frame, ApplyHudElementEffects feeds the activation state into
 * SetTouched, and focus changes drive SetSelected. The touched state wins over selection: a
 * selection change while touched only records the flag, and the matching mesh comes back on
 * release. Every swap to a non-null mesh recomputes the mesh dimensions and the HUD quad.
 */
using UnityEngine;

public class VD_HudButton : VD_HudElementTextured
{
	// ------------------------------
	// PUBLIC PARAMETERS
	// ------------------------------
	
	protected VD_AudioManager audioManager;

	public Mesh touchedMesh;
	public Mesh normalMesh;
	public Mesh selectedMesh;

	// ------------------------------
	// PROTECTED PARAMETERS
	// ------------------------------
	
	protected bool isTouched;
	protected bool isSelected;
	protected MeshFilter meshFilter;

	protected string soundOnPressed = "FxClick";

	// ------------------------------
	// INITIALIZING
	// ------------------------------

	public override void Initialize()
    {
		audioManager = VD_AudioManager.Instance;
		
		// meshFilter must exist before SetInitialMeshAndDimensions writes to it.
		meshFilter = GetComponent<MeshFilter>();

		VD_AudioComponent lAudioComponent = GetComponent<VD_AudioComponent>();
		// The sound name comes from a VD_AudioComponent's clip if one is attached, otherwise from
		// the game object's name. Initialize replaces the field's default in both cases.
		if (lAudioComponent != null)
		{
			soundOnPressed = lAudioComponent.clipName;
		}
		else
		{
			soundOnPressed = this.name;
		}

		SetInitialMeshAndDimensions();

		base.Initialize();
	}

	public override void Reset()
	{
        base.Reset();

		// Touch is released before selection is cleared because SetSelected ignores mesh changes
		// while the button is touched.
		SetTouched(false);
		SetSelected(false);
		
		isTouched  = false;
		isSelected = false;
	}

	/// <summary>
	/// Uses the normal mesh, falls back to the touched mesh, and hides the renderer when neither is
	/// assigned.
	/// </summary>
	protected virtual void SetInitialMeshAndDimensions()
	{
		if (normalMesh != null)
		{
			meshFilter.sharedMesh  = normalMesh;
		}
		else if (touchedMesh != null)
		{
			meshFilter.sharedMesh  = touchedMesh;
		}
		else
		{
			renderer.enabled = false;
		}
	}

    public override void OnFocus()
    {
        base.OnFocus();

        SetSelected(true);
    }

    public override void OnUnfocus()
    {
        base.OnUnfocus();

        SetSelected(false);
    }

	public virtual void SetTouched(bool touched)
	{
		if (touched)
		{
			// Meshes change only on state edges. A null touched mesh is still assigned, but
			// dimensions are recomputed only for a real mesh.
			if (isTouched == false)
			{
				meshFilter.sharedMesh  = touchedMesh;
				if (touchedMesh != null)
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
				// On release the selected mesh comes back if focus is still held, otherwise the
				// normal one.
				if (isSelected)
				{
					meshFilter.sharedMesh = selectedMesh;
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

	public virtual void SetSelected(bool selected)
	{
        // While touched, the mesh stays on the touched version and only the flag changes.
        // SetTouched(false) reads that flag later.
        if (!isTouched)
        {
            if (selected)
            {
                if (isSelected == false)
                {
                    meshFilter.sharedMesh = selectedMesh;
                    if (selectedMesh != null)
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
                    meshFilter.sharedMesh = normalMesh;
					if (normalMesh != null)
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
	// UPDATING
	// ------------------------------

	public override void ApplyHudElementEffects()
	{
		SetTouched(isElementActivated());

		if (isElementPressDown())
		{
			PlaySound();
		}
	}

	public virtual void PlaySound()
	{
		audioManager.PlayFx(soundOnPressed, gameObject, true);
	}

	// ------------------------------
	// ACTIONS IN THE INTRO
	// ------------------------------

	public override void DoLeftIntroAction()
	{
		// Intro navigation forwards a click to the left or right neighbour element instead of
		// acting on this button.
		mLeftIntroElement.DoClick(2);
	}

	public override void DoRightIntroAction()
	{
		mRightIntroElement.DoClick(2);
	}
}
