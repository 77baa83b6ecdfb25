/*
 * Jump button that fades by alpha. A press makes the player jump once, holding it cancels bounces
 * (and in god mode jumps every frame), and its mesh switches to a foil version while held.
 */
using UnityEngine;

public class VD_HudJump : VD_HudHideByAlpha 
{
	public static VD_HudJump Instance;
	private VD_GameWorldManager gameWorldManager;
	public Mesh foilMesh;
	public Mesh normalMesh;
	public Vector3 oneFingerLeftModePosition;
	public Vector3 oneFingerRightModePosition;
	public Vector3 twoFingerModePosition;
	public float iPadPositionYDisplacement = 10.0f;
	private bool canJump;
	private bool isFoil;

	private void Awake()
	{
		Instance = this;
	}
	
	public override void Initialize()
	{
		gameWorldManager = VD_GameWorldManager.Instance;
		hudManager = VD_HudManager.Instance;
		if (hudManager.GetDevice() == VD_Device.IPad || hudManager.GetDevice() == VD_Device.AndroidTablet) 
		{
			// Tablets raise the button and extend its click area downward by the same amount,
			// before base.Initialize runs.
			positionOffsetY += iPadPositionYDisplacement;
			clickQuadOffsetBottom += iPadPositionYDisplacement;
		}
		base.Initialize();
	}

	//@Override
	public override void SetHudMode (HudMode mode)
	{
	}

	public override void Reset ()
	{
		// Set before base.Reset, which may call ForceShow.
		canJump = true;
		base.Reset();
	}

	public override void ApplyHudElementEffects ()
	{
		// canJump latches after one jump and is cleared again only once the button is no longer
		// activated, so holding the button doesn't repeat jumps.
		if (canJump && isElementPressDown())
		{
			gameWorldManager.GetBorn().Jump();
			canJump = false;
		}
		
		if (isElementActivated())
		{
			gameWorldManager.GetBorn().CancelBounce();
		}
		else if( !isElementActivated())
		{
			canJump = true;
		}
		if (isElementActivated() && gameWorldManager.IsGodModeActivated())
		{
			gameWorldManager.GetBorn().Jump();
		}
		SetFoil(isElementActivated());
	}

	/// <summary>
	/// The mesh and HUD quad are rebuilt only when the state changes, not every frame.
	/// </summary>
	public void SetFoil(bool foil)
	{
		if(foil)
		{
			if(!isFoil)
			{
				GetComponent<MeshFilter>().sharedMesh = foilMesh;
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}
		else
		{
			if(isFoil)
			{
				GetComponent<MeshFilter>().sharedMesh = normalMesh;
				meshDimensions = CalculateMeshDimensions();
				RecalculateHudQuad();
			}
		}
		isFoil = foil;
	}
}
