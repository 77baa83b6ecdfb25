/*
 * The Klimeth of the Klimeth minigame. It stays Idle, turns Alert when the intro Klimeth shows up
 * (VD_LogicIntroKlimeth calls ActivateAlertState), and dies when a falling box hits it
 * (VD_LogicKlimethBox calls KillIt()), which ends the minigame. Its sprite is drawn looking the
 * other way, as the story Klimeth's is, so the animations get the inverse of isLookingRight.
 */
using UnityEngine;

public class VD_LogicPlayerKlimeth : VD_LogicWithGraphicsDisplacementController
{
	#region ATTRIBUTES
	public static VD_LogicPlayerKlimeth Instance;

	protected VD_PhysicsCharacter physicsComponent;
	protected VD_GraphicsSpriteWithMultipleAtlas sprite;

	private VD_MiniGameController minigameController;
	#endregion

	#region INITIALIZATION
	void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		physicsComponent = (VD_PhysicsCharacter)transform.GetComponentInChildren(typeof(VD_PhysicsCharacter));
		sprite = (VD_GraphicsSpriteWithMultipleAtlas)transform.GetComponentInChildren(typeof(VD_GraphicsSpriteWithMultipleAtlas));
		minigameController = VD_MiniGameController.Instance;

		base.Initialize();
	}

	public override void Reset()
	{
		sprite.Enable();
		physicsComponent.Enable();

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
	public void ActivateAlertState()
	{
		if (currentState != LogicState.Die)
		{
			ChangeState(LogicState.Alert);
		}
	}

	/// <summary>
	/// Killed by a falling box.
	/// </summary>
	public void KillIt()
	{
		KillIt(Dying.Box);
	}

	public override void KillIt(Dying wayToDie)
	{
		if (currentState != LogicState.Die)
		{
			base.KillIt(wayToDie);
			ChangeState(LogicState.Die);
		}
	}
	#endregion

	#region LOGIC
	protected override LogicState UpdateState()
	{
		switch (currentState)
		{
			case LogicState.Alert:
				if (sprite.IsAnimationDone())
				{
					return LogicState.Idle;
				}
				break;
			case LogicState.Die:
				if (sprite.IsAnimationDone())
				{
					sprite.Disable();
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
				sprite.SetAnimation("Idle", !physicsComponent.isLookingRight);
				break;
			case LogicState.Alert:
				sprite.SetAnimation("Alert", !physicsComponent.isLookingRight);
				break;
			case LogicState.Die:
				gameWorldManager.PlayFx("Klimeth_dies", GetFxGameObject());
				sprite.SetAnimation("Die", !physicsComponent.isLookingRight);
				physicsComponent.SetVelocity(Vector3.zero);
				physicsComponent.Disable();
				minigameController.FinishMinigame();
				break;
		}

		base.ChangeState(newState);
	}
	#endregion
}
