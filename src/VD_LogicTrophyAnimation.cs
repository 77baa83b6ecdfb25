/*
 * Plays a one-shot flag flash on request. Flash only sets a flag; on the next UpdateOutside call
 * Idle moves to Walk, which shows the renderer and starts the Flash animation. When that animation
 * is done it returns to Idle and hides again, and CancelFlash hides it at once.
 */
using UnityEngine;

public class VD_LogicTrophyAnimation : VD_Logic
{
	protected VD_GraphicsSprite sprite;
	
	private bool mFlash;
	
	// Use this for initialization
	public override void Initialize ()
	{
		sprite = GetComponent<VD_GraphicsSprite>();
		base.Initialize();
	}
	
	public override void Reset ()
	{
		sprite.Enable();
		
		base.Reset();
	}
	
	/// <summary>
	/// Pause and Unpause are empty and do not call the base, so pausing leaves this sprite
	/// untouched.
	/// </summary>
	public override void Pause ()
	{
	}
	
	public override void Unpause ()
	{
	}
	
	public bool GetAnimationDone()
	{
		return sprite.IsAnimationDone();
	}
	
	public void Flash()
	{
		mFlash = true;
	}
	
	public void CancelFlash()
	{
		renderer.enabled = false;
		ChangeState(LogicState.Idle);
	}
	
	public void UpdateOutside()
	{
		UpdateLogic();
	}
	
	protected override LogicState UpdateState ()
	{
		switch(currentState)
		{
		case LogicState.Idle:
			if(mFlash)
			{
				return LogicState.Walk;
			}
			break;
			
		case LogicState.Walk: //Flash
			if(sprite.IsAnimationDone())
			{
				mFlash = false;
				return LogicState.Idle;
			}
			break;
		}
		return currentState;
	}
	
	protected override void ChangeState (LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Idle:
			renderer.enabled = false;
			mFlash = false;
			break;
			
		case LogicState.Walk:
			renderer.enabled = true;
			mFlash = false;
			sprite.SetAnimation("Flash",true);
			break;
		}
		base.ChangeState (newState);
	}
	
}
