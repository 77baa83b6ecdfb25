/*
 * A big creature that stays at its place and eats what comes in front of it. The VD_LogicTriggerActFunc
 * triggers whose reciever it is wake it: their funcToActivate and funcToDisactivate are Activate
 * and Disactivate. While activated it is in Attack, with its mouths open: it tells those triggers
 * to EatAll, so they kill with Dying.Sucked whatever stays inside them; back in Idle they UnEatAll.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_LogicSkeltogoth : VD_Logic
{
	#region ATTRIBUTES
	private VD_GraphicsSpriteWithMultipleAtlas sprite;
	private List<VD_LogicTriggerActFunc> mouthTriggers;

	private bool isActivated;
	#endregion

	#region INITIALIZATION
	public override void Initialize()
	{
		sprite = transform.GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>();

		mouthTriggers = new List<VD_LogicTriggerActFunc>();
		Object[] triggers = FindObjectsOfType(typeof(VD_LogicTriggerActFunc));
		foreach (Object o in triggers)
		{
			VD_LogicTriggerActFunc trigger = (VD_LogicTriggerActFunc) o;
			if (trigger.reciever == this)
			{
				mouthTriggers.Add(trigger);
			}
		}

		base.Initialize();
	}

	public override void Reset()
	{
		isActivated = false;
		base.Reset();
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

	#region METHODS
	public void Activate()
	{
		isActivated = true;
	}

	public void Disactivate()
	{
		isActivated = false;
	}

	private void SetMouthsEating(bool eating)
	{
		for (int i = 0; i < mouthTriggers.Count; i++)
		{
			if (eating)
			{
				mouthTriggers[i].EatAll();
			}
			else
			{
				mouthTriggers[i].UnEatAll();
			}
		}
	}
	#endregion

	#region LOGIC
	protected override LogicState UpdateState()
	{
		switch (currentState)
		{
			case LogicState.Idle:
				if (isActivated)
				{
					return LogicState.Attack;
				}
				break;
			case LogicState.Attack:
				if (!isActivated)
				{
					return LogicState.Idle;
				}
				break;
			default:
				break;
		}
		return currentState;
	}

	protected override void ChangeState(LogicState newState)
	{
		switch (newState)
		{
			case LogicState.Idle:
				sprite.SetAnimation("Idle");
				SetMouthsEating(false);
				break;
			case LogicState.Attack:
				sprite.SetAnimation("Eat");
				SetMouthsEating(true);
				break;
		}

		base.ChangeState(newState);
	}
	#endregion
}
