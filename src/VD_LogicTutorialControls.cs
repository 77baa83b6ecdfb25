/*
 * Base class for control tutorials tied to a Born trigger. It tracks whether the tutorial is
 * enabled and whether the trigger has been activated and then deactivated. SetupTutorial picks one
 * of nine virtual setup hooks from the HUD mode and that phase, and subclasses supply the hooks.
 * An optional BoxStatic child physics object is enabled before activation and disabled afterwards.
 * UpdateLogic runs a delayed light-spark reveal, fades the child sprite in or out, and in
 * two-finger mode keeps the spark on the focus position.
 */
using UnityEngine;

public class VD_LogicTutorialControls : VD_LogicBornTrigger 
{	
	public float timeUntilShowFocusPoint = 0.5f;
	public bool defaultEnabled = true;
	
	public float zPosition = -9.5f;
	public float alphaTransitionSpeed = 1.0f;
	
	protected VD_HudManager hudManager;
	protected VD_HudFocusPointLightSpark hudFocusLightSpark;
	private VD_MenuManager menuManager;
	protected VD_GraphicsSprite accelerometerSprite;
	protected VD_HudSlider hudSlider;
	protected VD_HudJump hudJump;
	protected bool hasBeenActivated;
	protected bool hasBeenDisactivated;
	protected bool isEnabled;
	/// <summary>
	/// Subclasses arm this flag. UpdateLogic then counts currentTime up to timeUntilShowFocusPoint
	/// and calls ShowLightSpark once.
	/// </summary>
	protected bool activateDealyedFocusPoint;
	protected float currentTime;
	protected float currentAlpha;
	protected bool hideSpriteAlpha;
	protected bool showSpriteAlpha;
	private VD_Physics boxStatic;
	
	public override void Initialize()
	{
		hudManager = VD_HudManager.Instance;
		menuManager = VD_MenuManager.Instance;
		hudFocusLightSpark = VD_HudFocusPointLightSpark.Instance;
		hudSlider = VD_HudSlider.Instance;
		hudJump = VD_HudJump.Instance;
		accelerometerSprite = GetComponentInChildren<VD_GraphicsSprite>();
		// Only the depth changes to zPosition; x and y stay where the sprite was placed.
		accelerometerSprite.transform.position = new Vector3(accelerometerSprite.transform.position.x, accelerometerSprite.transform.position.y, zPosition);
		boxStatic = null;
		// BoxStatic is optional. When the child is missing, boxStatic stays null and every use
		// checks for that.
		if(transform.FindChild("BoxStatic") != null)
		{
			boxStatic = transform.FindChild("BoxStatic").GetComponent<VD_Physics>();
		}
		base.Initialize();
	}
	
	/// <summary>
	/// Clears the phase flags and returns the alpha to fully opaque. isEnabled is left unchanged;
	/// LateReset applies defaultEnabled afterwards.
	/// </summary>
	public override void Reset()
	{
		hideSpriteAlpha = false;
		showSpriteAlpha = false;
		currentTime = 0.0f;
		currentAlpha = 1.0f;
		activateDealyedFocusPoint = false;
		hasBeenActivated = false;
		hasBeenDisactivated = false;
		base.Reset();
	}
	
	/// <summary>
	/// Enable and Disable call SetupTutorial only when the enabled flag actually changes.
	/// </summary>
	public void LateReset()
	{
		if(defaultEnabled)
		{
			Enable();
		}
		else
		{
			Disable();
		}
	}
	
	public override void Pause()
	{
		base.Pause();
		hudFocusLightSpark.ForceHide();
		accelerometerSprite.Disable();
	}
	
	public override void Unpause()
	{
		base.Unpause();
		// The tutorial is not set up again while the pause is confirming a return to the main
		// menu.
		if(menuManager.GetGameState() != GameState.PauseConfirmBackToMainMenu)
		{
			SetupTutorial();
		}
	}
	
	/// <summary>
	/// Clears any pending delayed spark first, so only the hook chosen now can arm it again. HUD
	/// modes other than these three change nothing.
	/// </summary>
	private void SetupTutorial()
	{
		activateDealyedFocusPoint = false;
		switch(hudManager.GetHudMode())
		{
			case HudMode.TwoFingers:
				// When disabled or never activated, the NotInitialized hook runs and the blocker
				// is enabled. When activated but not yet deactivated, the Active hook runs. After
				// deactivation, the Disactivated hook runs. The blocker is disabled in both of the
				// later cases.
				if(!isEnabled || (!hasBeenActivated && !hasBeenDisactivated))
				{
					if(boxStatic != null)
					{
						boxStatic.Enable();
					}
					SetupNotInitializedTwoFingers();
				}
				else if(hasBeenActivated && !hasBeenDisactivated)
				{
					if(boxStatic != null)
					{
						boxStatic.Disable();
					}
					SetupActiveTwoFingers();
				}
				else if(hasBeenDisactivated)
				{
					if(boxStatic != null)
					{
						boxStatic.Disable();
					}
					SetupDisactivatedTwoFingers();
				}
			break;
			case HudMode.Accelerometer:
				if(!isEnabled || (!hasBeenActivated && !hasBeenDisactivated))
				{
					if(boxStatic != null)
					{
						boxStatic.Enable();
					}
					SetupNotInitializedAccelerometer();
				}
				else if(hasBeenActivated && !hasBeenDisactivated)
				{
					if(boxStatic != null)
					{
						boxStatic.Disable();
					}
					SetupActiveAccelerometer();
				}
				else if(hasBeenDisactivated)
				{
					if(boxStatic != null)
					{
						boxStatic.Disable();
					}
					SetupDisactivatedAccelerometer();
				}
			break;
			case HudMode.AccelerometerWithJump:
				if(!isEnabled || (!hasBeenActivated && !hasBeenDisactivated))
				{
					if(boxStatic != null)
					{
						boxStatic.Enable();
					}
					SetupNotInitializedAccelerometerWithJump();
				}
				else if(hasBeenActivated && !hasBeenDisactivated)
				{
					if(boxStatic != null)
					{
						boxStatic.Disable();
					}
					SetupActiveAccelerometerWithJump();
				}
				else if(hasBeenDisactivated)
				{
					if(boxStatic != null)
					{
						boxStatic.Disable();
					}
					SetupDisactivatedAccelerometerWithJump();
				}
			break;
		}
	}
	
	/// <summary>
	/// The nine hooks are empty by default, so a subclass overrides only the combinations it needs.
	/// </summary>
	protected virtual void SetupNotInitializedTwoFingers()
	{
		
	}
	
	protected virtual void SetupNotInitializedAccelerometer()
	{
		
	}
	
	protected virtual void SetupNotInitializedAccelerometerWithJump()
	{
		
	}
	
	protected virtual void SetupActiveTwoFingers()
	{
		
	}
	
	protected virtual void SetupActiveAccelerometer()
	{
		
	}
	
	protected virtual void SetupActiveAccelerometerWithJump()
	{
		
	}
	
	protected virtual void SetupDisactivatedTwoFingers()
	{
		
	}
	
	protected virtual void SetupDisactivatedAccelerometer()
	{
		
	}
	
	protected virtual void SetupDisactivatedAccelerometerWithJump()
	{
		
	}
	
	/// <summary>
	/// SetupTutorial runs while isEnabled is still false, so enabling a disabled tutorial takes the
	/// NotInitialized branch.
	/// </summary>
	public void Enable()
	{
		if(!isEnabled)
		{
			SetupTutorial();
		}
		isEnabled = true;
	}
	
	/// <summary>
	/// The flag is cleared before SetupTutorial so that the dispatch takes the NotInitialized
	/// branch.
	/// </summary>
	public void Disable()
	{
		if(isEnabled)
		{
			isEnabled = false;
			SetupTutorial();
		}
		isEnabled = false;
	}
	
	public bool HasBeenActivated()
	{
		return hasBeenActivated;
	}
	
	public bool HasBeenDisActivated()
	{
		return hasBeenDisactivated;
	}
	
	/// <summary>
	/// Activation is counted once, and only while enabled and never deactivated.
	/// </summary>
	public override void OnUpdateActivated()
	{
		base.OnUpdateActivated();
		
		if(isEnabled && !hasBeenActivated && !hasBeenDisactivated)
		{
			hasBeenActivated = true;
			SetupTutorial();
		}
	}
	
	/// <summary>
	/// Deactivation counts only after an activation. In Accelerometer mode, the spark is first set
	/// with all-zero parameters and force-hidden.
	/// </summary>
	public override void OnUpdateDisactivated()
	{
		base.OnUpdateDisactivated();
		
		if(isEnabled && hasBeenActivated && !hasBeenDisactivated)
		{
			hasBeenDisactivated = true;
			if(hudManager.GetHudMode() == HudMode.Accelerometer)
			{
				VD_HudLightSparkElementParameters lightSparkParams;
				lightSparkParams.rotationSpeed = 0.0f;
				lightSparkParams.baseScale = 0.0f;
				lightSparkParams.scalingTransitionSpeedShow = 0.0f;
				lightSparkParams.scalingTransitionSpeedHide = 0.0f;
				lightSparkParams.autoScalingSpeed = 0.0f;
				lightSparkParams.autoScalingAmount = 0.0f;
				VD_HudLightSparkElementParameters emptyLightSpark;
				emptyLightSpark.rotationSpeed = 0.0f;
				emptyLightSpark.baseScale = 0.0f;
				emptyLightSpark.scalingTransitionSpeedShow = 0.0f;
				emptyLightSpark.scalingTransitionSpeedHide = 0.0f;
				emptyLightSpark.autoScalingSpeed = 0.0f;
				emptyLightSpark.autoScalingAmount = 0.0f;
				hudFocusLightSpark.SetFocusPoint(CalculateFocusPosition(), 0.05f,
												HudAlignment.BottomLeft, lightSparkParams, emptyLightSpark);
				hudFocusLightSpark.ForceHide();
			}
			SetupTutorial();
		}
	}
	
	/// <summary>
	/// The base scale is 200, multiplied by iPadHudFactor on iPad. The spark's first parameter set
	/// uses 10% more, 220 against 200 off iPad, and rotates where the second does not.
	/// </summary>
	protected void ShowLightSpark()
	{
		float baseScale = 200.0f;
		if(hudManager.GetDevice() == VD_Device.IPad)
		{
			baseScale *= hudManager.iPadHudFactor;
		}
		VD_HudLightSparkElementParameters lightSparkParams;
		lightSparkParams.rotationSpeed = 35.0f;
		lightSparkParams.baseScale = baseScale * 1.1f;
		lightSparkParams.scalingTransitionSpeedShow = 500.0f;
		lightSparkParams.scalingTransitionSpeedHide = 500.0f;
		lightSparkParams.autoScalingSpeed = 40.0f;
		lightSparkParams.autoScalingAmount = 0.1f;
		VD_HudLightSparkElementParameters emptyLightSpark;
		emptyLightSpark.rotationSpeed = 0.0f;
		emptyLightSpark.baseScale = baseScale;
		emptyLightSpark.scalingTransitionSpeedShow = 500.0f;
		emptyLightSpark.scalingTransitionSpeedHide = 500.0f;
		emptyLightSpark.autoScalingSpeed = 2.5f;
		emptyLightSpark.autoScalingAmount = 0.15f;
		hudFocusLightSpark.SetFocusPoint(CalculateFocusPosition(), 0.05f,
										HudAlignment.BottomLeft, lightSparkParams, emptyLightSpark);
		hudFocusLightSpark.ForceHide();
		hudFocusLightSpark.Show();
	}
	
	/// <summary>
	/// Returns the origin by default; subclasses give the real focus position.
	/// </summary>
	protected virtual Vector2 CalculateFocusPosition()
	{
		return Vector2.zero;
	}
	
	private void SetCurrentSpriteAlpha(float alpha)
	{
		accelerometerSprite.SetColor(new Color(1.0f, 1.0f, 1.0f, alpha));
	} 
	
	public override void UpdateLogic()
	{
		base.UpdateLogic();
		
		if(activateDealyedFocusPoint && currentTime < timeUntilShowFocusPoint)
		{
            currentTime += Time.deltaTime;
			if(currentTime >= timeUntilShowFocusPoint)
			{
				activateDealyedFocusPoint = false;
				currentTime = 0.0f;
				ShowLightSpark();
			}
		}
		
		// The fade changes the alpha by Time.deltaTime × alphaTransitionSpeed, so a speed of 1
		// goes from 0 to 1 in about one second. When both flags are set, showing wins. Once the
		// alpha passes its end it is clamped and the flag is cleared. A finished hide also
		// disables the sprite.
		if(showSpriteAlpha && currentAlpha != 1.0f)
		{
            currentAlpha += Time.deltaTime * alphaTransitionSpeed;
			if(currentAlpha > 1.0f)
			{
				currentAlpha = 1.0f;
				showSpriteAlpha = false;
			}
			SetCurrentSpriteAlpha(currentAlpha);
		}
		else if(hideSpriteAlpha && currentAlpha != 0.0f)
		{
            currentAlpha -= Time.deltaTime * alphaTransitionSpeed;
			if(currentAlpha < 0.0f)
			{
				currentAlpha = 0.0f;
				hideSpriteAlpha = false;
				accelerometerSprite.Disable();
			}
			SetCurrentSpriteAlpha(currentAlpha);
		}
		
		// In two-finger mode the spark follows the focus position every frame while the tutorial
		// is active.
		if(hudManager.GetHudMode() == HudMode.TwoFingers && hasBeenActivated && !hasBeenDisactivated)
		{
			Vector2 pos = CalculateFocusPosition();
			hudFocusLightSpark.UpdateFocusPosition(pos);
		}
	}
}
