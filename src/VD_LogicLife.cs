/*
 * Shows a life icon that plays Idle until SetDisabled flags a crash. UpdateState then moves Idle
 * to Crash, which plays Explode and an effect and hides the icon once that animation is done.
 * SetEnabled shows it again and forces Idle.
 */
using UnityEngine;

public class VD_LogicLife : VD_Logic
{
	
	VD_GraphicsSprite sprite;
	private bool mCrash;
	
	public override void Initialize ()
	{
		sprite = GetComponent(typeof(VD_GraphicsSprite)) as VD_GraphicsSprite;
		sprite.Initialize();
		
		mCrash = false;
		
		base.Initialize ();
	}

	public override void Pause ()
	{
			sprite.Pause();
		
		base.Pause ();
	}

	public override void Unpause ()
	{
			sprite.Unpause();
		
		base.Unpause ();
	}
	
	public void SetEnabled()
	{
		renderer.enabled = true;
		ChangeState(LogicState.Idle);
	}
	
	public void SetDisabled()
	{
		mCrash = true;
	}
	
	protected override LogicState UpdateState ()
	{
		switch(currentState)
		{
		case LogicState.Idle:
			if(mCrash)
			{
				return LogicState.Crash;
			}
			break;
			
		case LogicState.Crash:
			if(sprite.IsAnimationDone())
			{
				renderer.enabled = false;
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
			sprite.SetAnimation("Idle");
			break;
		case LogicState.Crash:
			sprite.SetAnimation("Explode");
			gameWorldManager.PlayFx("Mandakkar crash", GetFxGameObject());
			// Clearing the flag here means that going back to Idle through SetEnabled does not
			// trigger another crash straight away.
			mCrash = false;
			break;
		case LogicState.Spawn:
			sprite.SetAnimation("Idle");
			break;
		}
		base.ChangeState (newState);
	}
}
