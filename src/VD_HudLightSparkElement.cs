/*
 * A HUD sprite that eases its scale between 0 and a configured maximum, wobbles it with a sine and
 * spins about z. Show and Hide set the target scale, and LateUpdate moves currentScale toward it
 * at separate show and hide speeds. Reaching 0 triggers ForceHide, which turns the renderer off.
 */
using UnityEngine;

public class VD_HudLightSparkElement : VD_HudElementTextured 
{
	private float currentScale;
	private float targetScale;
	private float scalingTransitionSpeedShow;
	private float scalingTransitionSpeedHide;
	private float autoScalingAmount;
	private float currentMaxScale;
	private float currentRotation;
	private float rotationSpeed;
	private VD_GameWorldManager gameWorldManager;

	public override void Initialize ()
	{
		base.Initialize();
		gameWorldManager = VD_GameWorldManager.Instance;
	}
	
	public override void Reset ()
	{
		base.Reset();
		currentRotation = 0.0f;
		ForceHide();
	}
	
	public override void Show ()
	{
		base.Show();
		targetScale = currentMaxScale;
		renderer.enabled = true;
	}

	public void ForceShow ()
	{
		base.Show();
		targetScale = currentMaxScale;
		currentScale = targetScale;
		renderer.enabled = true;
		UpdateScale();
	}
	
	public override void Hide ()
	{
		base.Hide();
		renderer.enabled = true;
		// hidden stays false unless the scale is already at zero, so that LateUpdate, which skips
		// hidden elements, can run the shrink.
		hidden = currentScale == 0.0f;
		targetScale = 0.0f;
	}
	
	public override void ForceHide ()
	{
		base.ForceHide();
		targetScale = 0.0f;
		currentScale = 0.0f;
		renderer.enabled = false;
	}

	public void SetParameters(VD_HudLightSparkElementParameters parameters)
	{
		rotationSpeed = parameters.rotationSpeed;
		currentMaxScale = parameters.baseScale;
		scalingTransitionSpeedShow = parameters.scalingTransitionSpeedShow;
		scalingTransitionSpeedHide = parameters.scalingTransitionSpeedHide;
		autoScalingAmount = parameters.autoScalingAmount;
	}

	private void UpdateScale()
	{
		// Scale is currentScale × (1 + autoScalingAmount × sin(time)): currentScale 2 with an
		// amount of 0.1 ranges from 1.8 to 2.2, and z stays 1.
		Vector3 scale = Vector3.one * currentScale + Vector3.one * currentScale * autoScalingAmount * Mathf.Sin(Time.time);
		scale.z = 1.0f;
		transform.localScale = scale;
	}
	
	protected override void SetScale ()
	{
		// Reapplies this element's own scale after the base class has set its scale.
		base.SetScale();
		UpdateScale();
	}

	public override void LateUpdate ()
	{
		base.LateUpdate ();
		if (isAddedToHudManager && !gameWorldManager.IsPaused())
		{
			// Rotation runs on every unpaused frame, even while the element is hidden.
			currentRotation += rotationSpeed * Time.deltaTime;
			transform.Rotate(new Vector3(0.0f , 0.0f , currentRotation));
		}
		if (isAddedToHudManager && !gameWorldManager.IsPaused() && !hidden)
		{
			// Shrink or grow toward the target, clamping so the scale never crosses it.
			if(currentScale > targetScale)
			{
				currentScale -= scalingTransitionSpeedHide * Time.deltaTime;
				if(currentScale < targetScale)
				{
					currentScale = targetScale;
				}
				UpdateScale();
			}
			else if (currentScale < targetScale)
			{
				currentScale += scalingTransitionSpeedShow * Time.deltaTime;
				if(currentScale > targetScale)
				{
					currentScale = targetScale;
				}
				UpdateScale();
			}
			
			if (currentScale == 0.0f)
			{
				ForceHide();
			}
		}
	}
}
