/*
 * Scales a colour ball HUD element toward a target size and can add a pulsing oscillation on top.
 * SetTargetScale sets the target and a random start delay. Update calls UpdateScale only while the
 * element is added to the hud manager. UpdateScale waits out the delay and then steps the scale by
 * the palette's grow speed each frame. While auto scaling is on, a value that swings between 0 and
 * 1 replaces that scale with normalScale plus a pulse proportional to the current scale. The
 * palette and brush manager singletons are fetched in Initialize and read by UpdateScale.
 */
using UnityEngine;

public class VD_HudColor : VD_HudElementTextured
{
	public TerrainColor color;
	private float targetScale;
	private float currentScale;
	private float targetAutoScalingScale;
	private float currentAutoScalingScale;
	private VD_BrushManager brushManager;
	protected VD_HudPalette hudPalette;

	private float waitTime;
	private float elapsedTime;

	private bool autoScaling;
	private float autoScalingFactor;
	private float autoScalingSpeed;
	private float scaleBeforeAutoScaling;

	public override void Initialize()
	{
		brushManager = VD_BrushManager.Instance;
		hudPalette = VD_HudPalette.Instance;

		base.Initialize();
	}

	public void SetAutoScaling(float autoScalingFactor, float autoScalingSpeed)
	{
		// The pulse restarts from zero and rises only when auto scaling was off, so a second call
		// while pulsing changes factor and speed without resetting the phase.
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
		autoScaling = false;
	}

	public void SetTargetScale(float scale)
	{
		this.targetScale = scale;

		//This makes ball spawning more natural
		waitTime = UnityEngine.Random.Range(0, hudPalette.maxBallRandomWaitTime);
		// Restarting elapsedTime keeps the ball at its current scale for a random time of up to
		// maxBallRandomWaitTime before it starts to grow or shrink.
		elapsedTime = 0;
	}

	public void ForceScale(float scale)
	{
		transform.localScale = Vector3.one * scale;
		// Setting both values makes HasFinishedChangingScale true at once, and UpdateScale then
		// has nothing to step; waitTime is left as is.
		currentScale = scale;
		targetScale = scale;
	}

	public VD_BrushManager GetBrushManager()
	{
		return brushManager;
	}

	public override void Reset()
	{                          
		base.Reset();

		// The pulse is switched off and its phase cleared, but currentScale and targetScale are
		// kept.
		autoScaling = false;
		currentAutoScalingScale = 0.0f;

		Disable();
		Hide();
	}

	public override void Enable()
	{
		Show();

		base.Enable();
	}

	public override void Disable()
	{
		Hide();

		base.Disable();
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
			// Hides the ball whenever the palette is missing or not on the hud manager, even
			// though its scale was still updated this frame.
			renderer.enabled = false;
		}
	}

	public bool HasFinishedChangingScale()
	{
		// Exact float equality holds because UpdateScale clamps currentScale to targetScale when a
		// step overshoots.
		return currentScale == targetScale;
	}

	private void UpdateScale()
	{
		if(elapsedTime > waitTime)
		{
			if(currentScale < targetScale)
			{
				currentScale += hudPalette.GetCurrentGrowSpeed() * Time.deltaTime;
				// Example: grow speed 2, deltaTime 0.05, current 0.95 and target 1 give 1.05,
				// which is clamped to 1.
				if(currentScale >= targetScale)
				{
					currentScale = targetScale;
				}
			}
			else if(currentScale > targetScale)
			{
				currentScale -= hudPalette.GetCurrentGrowSpeed() * Time.deltaTime;
				if(currentScale <= targetScale)
				{
					currentScale = targetScale;
				}
			}

			transform.localScale = Vector3.one * currentScale;
		}
		else
		{
			elapsedTime += Time.deltaTime;
		}

		if(autoScaling)
		{
			// The pulse value rises to 1 at autoScalingSpeed per second and then falls back to 0.
			// With speed 2, one full rise and fall takes one second.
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

			// Overwrites the scale set above. Example: normalScale 1, pulse 0.5, currentScale 2
			// and factor 0.2 give 1 + 0.5 * 2 * 0.2 = 1.2.
			transform.localScale = hudPalette.normalScale * Vector3.one + currentAutoScalingScale * Vector3.one * currentScale * autoScalingFactor;
		}
	}
}
