/*
 * Steps a sprite to its next animation on request. SetNextAnimation raises a flag, and UpdateState
 * then moves Idle to Activated. Entering Activated calls the sprite's SetNextAnimation and clears
 * the flag, and the following update returns to Idle. Pause and Unpause are forwarded to the
 * sprite.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSprite))]
public class VD_LogicSpriteTesting : VD_Logic
{
	private VD_GraphicsSprite sprite;
	private bool setNextAnimation;
	
	#region Initialization
	public override void Initialize()
	{
		sprite = GetComponent<VD_GraphicsSprite>();
		base.Initialize();
	}
	#endregion	
	#region Update
	protected override LogicState UpdateState()
	{
		switch (currentState)
		{
		case LogicState.Activated:
			// Activated lasts a single update.
			return LogicState.Idle;
			
		case LogicState.Idle:
			if (setNextAnimation)
				return LogicState.Activated;
			break;
		}
		return currentState;
	}
	
	public override void Pause()
	{
		sprite.Pause();
		base.Pause();
	}
	
	public override void Unpause()
	{
		sprite.Unpause();
		base.Unpause();
	}
	#endregion
	#region State change
	protected override void ChangeState (LogicState newState)
	{
		switch (newState)
		{
		case LogicState.Activated:
			sprite.SetNextAnimation();
			setNextAnimation = false;
			break;
			
		case LogicState.Idle:
			break;
		}
		
		base.ChangeState(newState);
	}
	public void SetNextAnimation()
	{
		setNextAnimation = true;
	}
	#endregion
}
