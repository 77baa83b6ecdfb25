/*
 * Shows the colour bar as a singleton that spins around the z axis while the black brush colour is
 * selected, and that can pulse its scale. Awake publishes Instance. Initialize fetches the palette
 * and brush manager and enables the bar before running the base setup. SetRotation advances or
 * clears currentRotation from the brush state each time it is called. Update pulses the scale
 * while the bar is on the hud manager and hides the renderer when the palette is absent. Reset
 * keeps a bar visible if it was enabled before the reset.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class VD_HudColorBar : VD_HudHideByMoving
{
	public static VD_HudColorBar Instance;
	public float rotationSpeed = 4.5f;

	protected VD_BrushManager brushManager;
	protected VD_HudPalette hudPalette;
	private float currentRotation;

	private float targetAutoScalingScale;
	private float currentAutoScalingScale;

	private bool autoScaling;
	private float autoScalingFactor;
	private float autoScalingSpeed;
	private float scaleBeforeAutoScaling;

	private void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		hudPalette = VD_HudPalette.Instance;
		brushManager = VD_BrushManager.Instance;

		Enable();

		base.Initialize();
	}

	public virtual void SetTextureMesh(Mesh textureMesh)
	{
		GetComponent<MeshFilter>().sharedMesh = textureMesh;

		// The bar's size comes from its mesh, so a new mesh needs fresh dimensions, a zeroed
		// relative position and a rebuilt hud quad.
		meshDimensions = CalculateMeshDimensions();
		relativeElementPosition = Vector3.zero;

		RecalculateHudQuad();
	}

	public void ResetRotation()
	{
		currentRotation = 0;
		transform.RotateAround(new Vector3(0, 0, 1), currentRotation);
	}

	protected override void SetRotation()
	{
		base.SetRotation();

		// Any colour other than black clears the angle on every call.
		if(brushManager.GetSelectedBrushTerrainColor() != TerrainColor.Black)
		{
			currentRotation = 0;
			transform.RotateAround(new Vector3(0, 0, 1), currentRotation);
		}
		else if(!brushManager.IsRemovingPaintings())
		{
			// Example: rotationSpeed 4.5 and deltaTime 0.02 add 0.09 per frame, so one turn of 2π
			// takes about 1.4 seconds.
			currentRotation += Time.deltaTime * rotationSpeed;
			
			//Just clap it to 2PI all the time
			if(currentRotation >= 2 * Mathf.PI)
			{
				// Subtracting 2π rather than zeroing keeps the overshoot, so currentRotation stays
				// in the range 0 to 2π.
				currentRotation -= 2 * Mathf.PI;
			}
			
			transform.RotateAround(new Vector3(0, 0, 1), currentRotation);
		}
		else if(currentRotation != 0)
		{
			// While paintings are being removed, a bar already at zero stays still. A bar caught
			// mid-turn keeps spinning until it passes 2π, and is then set to 0 and stops.
			currentRotation += Time.deltaTime * rotationSpeed;
			if(currentRotation >= (2 * Mathf.PI))
			{
				currentRotation = 0;
				transform.RotateAround(new Vector3(0, 0, 1), currentRotation);
			}

			transform.RotateAround(new Vector3(0, 0, 1), currentRotation);
		}
	}

	public void SetAutoScaling(float autoScalingFactor, float autoScalingSpeed)
	{
		if(!autoScaling)
		{
			targetAutoScalingScale = 1.0f;
			currentAutoScalingScale = 0.0f;
		}
		
		autoScaling = true;
		
		this.autoScalingFactor = autoScalingFactor;
		this.autoScalingSpeed = autoScalingSpeed;
	}
	
	public void DisableAutoScaling()
	{
		// Snaps back to normalScale only if a pulse was running, so no leftover pulse size
		// remains.
		if(autoScaling)
		{
			transform.localScale = hudPalette.normalScale * Vector3.one;
		}
		
		autoScaling = false;
	}

	public override void Update()
	{
		if(isAddedToHudManager)
		{
			UpdateScale();
		}

		//Has to be the last one
		base.Update();

		//Check to see if I shouldn't draw this colorBall
		if(hudPalette == null || !hudPalette.isAddedToHudManager)
		{
			renderer.enabled = false;
		}
	}

	private void UpdateScale()
	{
		if(autoScaling)
		{
			if(targetAutoScalingScale >= currentAutoScalingScale)
			{							
				currentAutoScalingScale += Time.deltaTime * autoScalingSpeed;
				if(currentAutoScalingScale >= targetAutoScalingScale)
				{						
					currentAutoScalingScale = 1.0f;
					targetAutoScalingScale = 0.0f;			
				}
			}
			else if(targetAutoScalingScale <= currentAutoScalingScale)
			{
				currentAutoScalingScale -= Time.deltaTime * autoScalingSpeed;
				if(currentAutoScalingScale <= targetAutoScalingScale)
				{						
					currentAutoScalingScale = 0.0f;
					targetAutoScalingScale = 1.0f;			
				}	
			}

			// Unlike the colour ball, the pulse is not multiplied by a current scale. Example:
			// normalScale 1, pulse 0.5 and factor 0.2 give 1.1.
			transform.localScale = hudPalette.normalScale * Vector3.one + currentAutoScalingScale * Vector3.one * autoScalingFactor;
		}
	}

	public override void Reset()
	{
		bool wasEnabled = false;

		autoScaling = false;

		//Special reset for when it comes to colorBar	
		if(isAddedToHudManager)
		{
			// The enabled state is read before base.Reset, so the bar can be shown again
			// afterwards. A bar that is not on the hud manager always ends up disabled.
			wasEnabled = IsEnabled();

			currentRotation = 0;
			transform.RotateAround(new Vector3(0, 0, 1), currentRotation);
		}

		base.Reset();

		if(wasEnabled && isAddedToHudManager)
		{
			Enable();
		}
		else
		{
			Disable();
		}

	}

	public override void OnRemovedFromHudManager()
	{		
		// The renderer is hidden before the base removal runs.
		renderer.enabled = false;

		base.OnRemovedFromHudManager();
	}

	public override void Enable()
	{
		// Enable and Disable switch the renderer directly and then update the base element state.
		renderer.enabled = true;

		base.Enable();
	}

	public override void Disable()
	{
		renderer.enabled = false;

		base.Disable();
	}
}
