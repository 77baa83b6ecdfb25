/*
 * Slides an intro object sideways as an alpha value runs from 0 to 1 and back, shifting it up to
 * displacement units from its starting x. FadeIn waits activationDelay seconds in Activated, then
 * eases in to Idle. It holds there for idleTime seconds, then fades out to Disactivated.
 * ForceFadeIn jumps straight to Idle, and entering Idle also puts the player object into its alert
 * state.
 */
using UnityEngine;

public class VD_LogicIntroKlimeth : VD_Logic
{
	float currentAlpha;
	float currentIdleTime;
	public float fadeSpeed = 1;
	public float idleTime = 4;
	public float activationDelay = 3;
	public float displacement = 100;
	float initDisplacement;
	
	VD_GraphicsSprite sprite;
	VD_LogicPlayerKlimeth klimeth;
	
	public override void Initialize ()
	{
		base.Initialize ();
		klimeth = VD_LogicPlayerKlimeth.Instance;
		// The x at Initialize is the base, so alpha 0 puts the object back where it started.
		initDisplacement = transform.position.x;
		sprite = GetComponent<VD_GraphicsSprite>();
		sprite.SetAnimation("Idle", false, true);
	}
	
	public void FadeOut() {
		ChangeState(LogicState.FadeOut);
	}
	
	public void FadeIn() {
		ChangeState(LogicState.Activated);
	}
	
	public void ForceFadeIn() {
		ChangeState(LogicState.Idle);
	}
	
	/// <summary>
	/// Alpha is a position factor. With a start x of 200 and displacement 100, alpha 0.5 places the
	/// object at x 250.
	/// </summary>
	public void SetAlpha(float alpha) {
		transform.position = new Vector3(initDisplacement + alpha * displacement, transform.position.y, transform.position.z);
	}
	
	protected override LogicState UpdateState ()
	{
		switch(currentState) {
			case LogicState.FadeIn:
			// fadeSpeed is measured per second, so fadeSpeed 1 takes about one second to go from 0
			// to 1. Any overshoot is clamped to 1 before the switch to Idle.
			currentAlpha += Time.deltaTime * fadeSpeed;
			SetAlpha(currentAlpha);
			
			if (currentAlpha > 1) {
				currentAlpha = 1;
				SetAlpha(currentAlpha);
				return LogicState.Idle;	
			}
			break;
			case LogicState.FadeOut:
			currentAlpha -= Time.deltaTime * fadeSpeed;
			SetAlpha(currentAlpha);
			
			if (currentAlpha < 0) {
				currentAlpha = 0;
				SetAlpha(currentAlpha);
				return LogicState.Disactivated;	
			}
			break;
			case LogicState.Idle:
			currentIdleTime += Time.deltaTime;
			if (currentIdleTime > idleTime) {
				return LogicState.FadeOut;	
			}
			break;
			case LogicState.Activated:
			// Activated and Idle share currentIdleTime, and ChangeState zeroes it on entry to
			// each.
			currentIdleTime += Time.deltaTime;
			if (currentIdleTime > activationDelay) {
				return LogicState.FadeIn;	
			}
			break;
		}
		
		return currentState;
	}

	protected override void ChangeState (LogicState newState)
	{
		switch(newState) {
			case LogicState.FadeIn:
			break;
			case LogicState.FadeOut:
			break;
			case LogicState.Activated:
			currentIdleTime = 0;	
			break;
			// Idle pins alpha to 1, so ForceFadeIn shows the object fully in a single step.
			case LogicState.Idle:
			currentAlpha = 1;
			currentIdleTime = 0;
			SetAlpha(currentAlpha);
			klimeth.ActivateAlertState();
			break;
			case LogicState.Disactivated:
			currentAlpha = 0;
			SetAlpha(currentAlpha);
			break;
		}
		
		base.ChangeState (newState);
	}
}
