/*
 * Controls a crawler creature in the Custodiss minigame as a state machine over Walk, Turn,
 * JumpStart, Landing and Die. Its states are driven by what the child physics component reports:
 * changes of direction, being in the air, and whether animations have finished. A short countdown
 * after Reset delays the walk sound, which is played once per pass of the walk animation through a
 * frame window. KillIt marks the creature dead and tells the minigame logic through SetKillFriend.
 */
using UnityEngine;

public class VD_LogicCrawlaggarCustodiss : VD_LogicWithGraphicsDisplacementController 
{
	VD_MiniGameCustodissLogic mGameLogic;

	protected VD_PhysicsCharacter physicsComponent;
	protected VD_PhysicsManager physicsManager;
	protected VD_GraphicsSpriteWithMultipleAtlas sprite;
	
	protected bool isDead;

	public int maxMovingWalkFrame = 3;
	/// <summary>
	/// The walk sound frame window is minMovingWalkFrame to maxMovingWalkFrame inclusive; the
	/// minimum defaults to 0.
	/// </summary>
	public int minMovingWalkFrame;
	public int framesToStartMoving = 2;

	/// <summary>
	/// Keeps the walk sound to one play per pass through the frame window.
	/// </summary>
	private bool hasPlayedWalkFxThisCycle;
	private int currentFramesToStartMoving;

	public VD_LogicCrawlaggarCustodiss()
	{
	}

	//Initialize
	public override void Initialize()
	{
		physicsComponent = GetComponentInChildren(typeof(VD_PhysicsCharacter)) as VD_PhysicsCharacter;
        physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
		sprite = transform.GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>();
		mGameLogic = FindObjectOfType(typeof(VD_MiniGameCustodissLogic)) as VD_MiniGameCustodissLogic;
		
		base.Initialize();
	}

	/// <summary>
	/// Reset re-enables the sprite and physics, restarts the movement countdown after the base
	/// reset, and starts the animation at a random frame.
	/// </summary>
	public override void Reset()
	{
		sprite.Enable();
		physicsComponent.Enable();
		
		hasPlayedWalkFxThisCycle = false;
		
		base.Reset();
		
		currentFramesToStartMoving = framesToStartMoving;
		
		sprite.SetRandomFrame();


		// Re-enables object collisions on the physics component and clears the death flag.
		physicsComponent.SetIgnoreObjectsCollisions(false);
		isDead = false;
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

	/// <summary>
	/// Works only from the ground. The state is changed directly here rather than through
	/// UpdateState.
	/// </summary>
	public void Jump()
	{
		if(!physicsComponent.IsOnAir())
		{
			physicsComponent.Jump();
			ChangeState(LogicState.JumpStart);
		}
	}

	//CheckIfCrash
	private bool CheckIfCrash()
	{
		return physicsComponent.collisionInfo.HasCollisionsWithObjects();
	}

	/// <summary>
	/// Does nothing until the countdown reaches 0. It then plays "Crawlaggar_walk" on the first
	/// frame inside the window and re-arms once the frame leaves it. For example, with min 0 and
	/// max 3, frames 0 to 3 give one play and frame 4 resets the flag.
	/// </summary>
	protected void DoWalkMovement()
	{
		if (currentFramesToStartMoving <= 0)
		{
			if (sprite.GetCurrentFrame() <= maxMovingWalkFrame && sprite.GetCurrentFrame() >= minMovingWalkFrame)
			{
				if (!hasPlayedWalkFxThisCycle)
				{
					hasPlayedWalkFxThisCycle = true;
					gameWorldManager.PlayFx("Crawlaggar_walk", GetFxGameObject());
				}
			}
			else
			{
				hasPlayedWalkFxThisCycle = false;
			}
		}
	}

	///<summary>
	///UpdateState. Actualiza el estado del juego.
	///</summary>
	protected override LogicState UpdateState()
	{
		// In Landing and Walk the order of priority is death, then a turn, then being in the air.
		// JumpStart ends when physics is no longer in the air. Die never leaves; it only hides the
		// renderer once the death animation is done.
		switch(currentState)
		{
			case LogicState.Landing:
				if(isDead)
				{
					return LogicState.Die;
				}
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				if(physicsComponent.IsOnAir())
				{
					return LogicState.JumpStart;
				}
				if(sprite.IsAnimationDone())
				{
					return LogicState.Walk;
				}
				break;
			case LogicState.Walk:
				if(isDead)
				{
					return LogicState.Die;
				}
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				if(physicsComponent.IsOnAir())
				{
					return LogicState.JumpStart;
				}
				break;
			case LogicState.JumpStart:
				if (!physicsComponent.IsOnAir())
				{
					return LogicState.Landing;
				}
				break;
			case LogicState.Turn:
				if(isDead)
				{
					return LogicState.Die;
				}
				if(sprite.IsAnimationDone())
				{
					return LogicState.Walk;
				}
				break;
			case LogicState.Die:
				if(sprite.IsAnimationDone())
				{
					GetComponentInChildren<Renderer>().enabled = false;
				}
				break;
		}
		
		return currentState;
	}

	public override void UpdateLogic()
	{
		base.UpdateLogic();
		
		// Counts down once per update and is clamped at 0. With the default of 2, DoWalkMovement
		// becomes active after two updates.
		currentFramesToStartMoving--;
		if (currentFramesToStartMoving < 0)
		{
			currentFramesToStartMoving = 0;
		}
	}

	/// <summary>
	/// Enables the physics first, so that the manager checks collisions for an already active body.
	/// </summary>
	private void EnablePhysicsAndCheckPossibleCollisions()
	{
		physicsComponent.Enable();
		physicsManager.CheckCollisionsForNewEnabledObject(physicsComponent);
	}

	///<summary>
	///ChangeState. Cambiar el estado del finite automaton.
	///</summary>
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Walk:
			sprite.SetAnimation("Walk", physicsComponent.isLookingRight);
			break;
		case LogicState.JumpStart:
			sprite.SetAnimation("FallUnmorphed", physicsComponent.isLookingRight);
			break;
		case LogicState.Landing:
			sprite.SetAnimation("LandingUnmorphed", physicsComponent.isLookingRight);
			break;
		case LogicState.Turn:
			sprite.SetAnimation("Turn", !physicsComponent.isLookingRight);
			break;
		case LogicState.Die:
			gameWorldManager.PlayFx("Crawlaggar_dies", GetFxGameObject());
			// The death animation always uses the right-facing version, whatever the physics
			// facing.
			sprite.SetAnimation("DieUnmorphed", true);
			physicsComponent.SetVelocity(Vector3.zero);
			physicsComponent.SetNextMovement(MoveDirection.Stop);
			break;
		}
		
		base.ChangeState(newState);
	}

	protected void Move(MoveDirection direction, float speed)
	{
		physicsComponent.SetNextMovement(direction, speed);
	}

   	/// <summary>
   	/// Ignored when already dead or in JumpStart. The Die state follows in UpdateState from
   	/// Landing, Walk or Turn.
   	/// </summary>
   	public override void KillIt(Dying wayToDie)
    {
        if(!isDead && currentState != LogicState.JumpStart)
        {
            isDead = true;

            mGameLogic.SetKillFriend();
        }
    }
}
