/*
 * Drives a firefly light that turns on when its VD_ColorChecker reports the right paint and turns
 * off when it no longer does. In each state it fades the alpha of the DarknessDisappearing child's
 * material toward 0 (on) or 1 (off), then keeps that alpha flickering along a sine wave. Each
 * logic tick also eases the flies sprite's colour toward targetColor. ChangeState picks that
 * colour, and while lit it pulses between the two activated colours. ChangeState also swaps the
 * sprite animation and plays the Flame effect on activation.
 */
using UnityEngine;

public class VD_FireflyLight : VD_Logic
{

	private VD_ColorChecker colorChecker;
	private VD_GraphicsSprite fliesSprite;
	private Material alphaFade;
	
	public float fadeSpeed = 1;
	private float currentAlpha;
	
	/// <summary>
	/// These hold the current flicker alpha and the sine phase, in seconds, that produces it.
	/// ChangeState seeds the next fade and phase from them.
	/// </summary>
	private float mAlphaTorchEffect;
	private float mCounterTorchEffect;

	public Color activatedColorMax1 = Color.red;
	public Color activatedColorMin1 = Color.yellow; //activated

	public Color disactivatedColor1 = Color.white; //disactivated

	public float changeColorSpeed = 1;
	
	private Color currentColor;
	private Color targetColor;
	
	public override void Initialize ()
	{
		fliesSprite = GetComponentInChildren<VD_GraphicsSprite>();
		alphaFade = this.transform.FindChild("DarknessDisappearing").renderer.material;
		
		colorChecker = GetComponentInChildren<VD_ColorChecker>();
		base.Initialize();
	}
	
	public override void Reset ()
	{
		base.Reset ();
		ForceToTargetColor();
		mAlphaTorchEffect = 0;
		mCounterTorchEffect = 0;
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Activated:
			// Exact comparison works because the clamp below lands currentAlpha on exactly 0.
			if(currentAlpha != 0)
			{				
				currentAlpha -= Time.deltaTime * fadeSpeed;
				
				if(currentAlpha < 0)
				{
					currentAlpha = 0;
				}
				SetAlpha(currentAlpha);
			}
			else
			{
				// This flickers between 0 and 0.4. The phase of -π/2 set on activation gives sin =
				// -1, so the flicker starts at 0, where the fade ended.
				mAlphaTorchEffect = (Mathf.Sin(mCounterTorchEffect)+1)*0.2f;
				SetAlpha(mAlphaTorchEffect);
				mCounterTorchEffect += Time.deltaTime;
			}
			
			colorChecker.StartChecking();
			
			// Once the eased colour has reached one activated colour, aim at the other, so the
			// flies pulse between the two.
			if(currentColor == activatedColorMin1)
				targetColor = activatedColorMax1;
			else if(currentColor == activatedColorMax1)
				targetColor = activatedColorMin1;
			
			if(!colorChecker.IsPaintedOfRightColor()/* has been disabled */)
			{
				return LogicState.Disactivated;
			}
			break;
		case LogicState.Disactivated:
			if(currentAlpha != 1)
			{				
				currentAlpha += Time.deltaTime * fadeSpeed;
				
				if(currentAlpha > 1)
				{
					currentAlpha = 1;
				}
				SetAlpha(currentAlpha);
			}
			else
			{
				// This flickers between 0.9 and 1.0. The phase of π/2 set on deactivation gives
				// sin = 1, so the flicker starts at 1.0, where the fade ended.
				mAlphaTorchEffect = (Mathf.Sin(mCounterTorchEffect)+1)*0.05f+0.9f;
				SetAlpha(mAlphaTorchEffect);
				mCounterTorchEffect += Time.deltaTime;
			}
			
			colorChecker.StartChecking();
					
			if(colorChecker.IsPaintedOfRightColor()/*The color has been painted right*/)
			{
				return LogicState.Activated;
			}
			
			break;
		default:
			break;
		}
		return currentState;
	}


	/// <summary>
	/// Replaces only the alpha of the material's _Color and keeps its RGB.
	/// </summary>
	private void SetAlpha(float alpha)
	{
		Color realColor = alphaFade.GetColor("_Color");
		realColor.a = alpha;
		alphaFade.SetColor("_Color", realColor);
	}
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Activated:
			fliesSprite.SetAnimation("OnFire");
			targetColor = activatedColorMin1;
			
			gameWorldManager.PlayFx("Flame", GetFxGameObject());
			
			// The new fade starts from whatever flicker value was showing, so the alpha does not
			// jump.
			currentAlpha = mAlphaTorchEffect;
			mCounterTorchEffect = -Mathf.PI/2;
			
			gameWorldManager.ActivateRamble(RambleType.Fire, true, false, 0);
			
			break;
		case LogicState.Disactivated:
			fliesSprite.SetAnimation("Idle");
			targetColor = disactivatedColor1;
			
			currentAlpha = mAlphaTorchEffect;
			mCounterTorchEffect = Mathf.PI/2;
			break;
		default:
			break;
		}
		base.ChangeState (newState);
	}
	
	/// <summary>
	/// The colour easing runs after the base call and outside its CanUpdate check, so it continues
	/// even while the logic is paused.
	/// </summary>
	public override void UpdateLogic ()
	{
		base.UpdateLogic();
		
		UpdateFirefliesColor();
	}
	
	/// <summary>
	/// Moves each channel toward targetColor by deltaTime * changeColorSpeed and clamps it so it
	/// never overshoots. With speed 1 and a 0.1 s frame, r of 0.5 heading for 1.0 becomes 0.6.
	/// Landing exactly on the target is what lets UpdateState's equality checks flip the pulse.
	/// </summary>
	private void UpdateFirefliesColor()
	{
		if(currentColor.r > targetColor.r)
		{
			currentColor = new Color(currentColor.r - Time.deltaTime * changeColorSpeed,
									 currentColor.g,
									 currentColor.b,
									 currentColor.a);
			
			if(currentColor.r < targetColor.r)
			{
				currentColor.r = targetColor.r;
			}
		}
		else if(currentColor.r < targetColor.r)
		{
			currentColor = new Color(currentColor.r + Time.deltaTime * changeColorSpeed,
									 currentColor.g,
									 currentColor.b,
									 currentColor.a);
			
			if(currentColor.r > targetColor.r)
			{
				currentColor.r = targetColor.r;
			}
		}
		
		if(currentColor.g > targetColor.g)
		{
			currentColor = new Color(currentColor.r,
									 currentColor.g - Time.deltaTime * changeColorSpeed,
									 currentColor.b,
									 currentColor.a);
			
			if(currentColor.g < targetColor.g)
			{
				currentColor.g = targetColor.g;
			}
		}
		else if(currentColor.g < targetColor.g)
		{
			currentColor = new Color(currentColor.r,
									 currentColor.g + Time.deltaTime * changeColorSpeed,
									 currentColor.b,
									 currentColor.a);
			
			if(currentColor.g > targetColor.g)
			{
				currentColor.g = targetColor.g;
			}
		}
		
		if(currentColor.b > targetColor.b)
		{
			currentColor = new Color(currentColor.r,
									 currentColor.g,
									 currentColor.b - Time.deltaTime * changeColorSpeed,
									 currentColor.a);
			
			if(currentColor.b < targetColor.b)
			{
				currentColor.b = targetColor.b;
			}
		}
		else if(currentColor.b < targetColor.b)
		{
			currentColor = new Color(currentColor.r,
									 currentColor.g,
									 currentColor.b + Time.deltaTime * changeColorSpeed,
									 currentColor.a);
			
			if(currentColor.b > targetColor.b)
			{
				currentColor.b = targetColor.b;
			}
		}
		
		if(currentColor.a > targetColor.a)
		{
			currentColor = new Color(currentColor.r,
									 currentColor.g,
									 currentColor.b,
									 currentColor.a - Time.deltaTime * changeColorSpeed);
			
			if(currentColor.a < targetColor.a)
			{
				currentColor.a = targetColor.a;
			}
		}
		else if(currentColor.a < targetColor.a)
		{
			currentColor = new Color(currentColor.r,
									 currentColor.g,
									 currentColor.b,
									 currentColor.a + Time.deltaTime * changeColorSpeed);
			
			if(currentColor.a > targetColor.a)
			{
				currentColor.a = targetColor.a;
			}
		}
		
		fliesSprite.SetColor(currentColor);
	}
	
	/// <summary>
	/// Reset calls this after base.Reset has run ChangeState, so the sprite snaps to the colour of
	/// the initial state instead of easing there.
	/// </summary>
	private void ForceToTargetColor()
	{
		currentColor = targetColor;
		fliesSprite.SetColor(currentColor);
	}
	
}
