/*
 * The crawling creature of the story levels. It crawls along the nodes of its VD_Patrol, moving
 * only on the frames minMovingWalkFrame to maxMovingWalkFrame of its walk cycle, turns back at a
 * terrain border in front of it, bites the Born when it meets it head on and kills it on any other
 * contact. It falls when the floor goes, dies when it falls out of the terrain, and dies when
 * KillIt reaches it. Its helpers (UpdateIsAtBorder, StopIfBorder, DoWalkMovement,
 * HasCollidedWithBornFront, KillBornIfCollided) are what VD_LogicKlimeth builds its own states on.
 * The minigame copy is VD_LogicCrawlaggarCustodiss.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_LogicCrawlaggar : VD_LogicWithGraphicsDisplacementController
{
	#region ATTRIBUTES
	protected VD_PhysicsCharacter physicsComponent;
	protected VD_PhysicsManager physicsManager;
	protected VD_GraphicsSpriteWithMultipleAtlas sprite;
	protected VD_Patrol patrol;

	protected bool isDead;

	public float walkSpeed = 30.0f;
	public int maxMovingWalkFrame = 3;
	public int minMovingWalkFrame;
	public int framesToStartMoving = 2;
	public float zPositionRespawnWhenDeadParticles = -6.65f;

	private bool hasPlayedWalkFxThisCycle;
	private int currentFramesToStartMoving;
	/// <summary>
	/// True while a terrain border lies in front of the creature, in the direction it looks.
	/// </summary>
	private bool isAtBorder;
	#endregion

	#region INITIALIZATION
	public override void Initialize()
	{
		physicsComponent = GetComponentInChildren(typeof(VD_PhysicsCharacter)) as VD_PhysicsCharacter;
		physicsManager = VD_PhysicsManager.Instance;
		sprite = transform.GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>();
		patrol = transform.GetComponentInChildren<VD_Patrol>();

		base.Initialize();
	}

	public override void Reset()
	{
		sprite.Enable();
		physicsComponent.Enable();

		hasPlayedWalkFxThisCycle = false;
		isAtBorder = false;
		isDead = false;

		base.Reset();

		currentFramesToStartMoving = framesToStartMoving;

		sprite.SetRandomFrame();

		physicsComponent.SetIgnoreObjectsCollisions(false);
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

	#region MOVEMENT
	protected void UpdateIsAtBorder()
	{
		// The border counts only when it is on the side the creature looks to.
		isAtBorder = physicsComponent.IsAtTerrainBorder() && physicsComponent.isAtBorderLeft != physicsComponent.isLookingRight;
	}

	protected void StopIfBorder()
	{
		if (isAtBorder)
		{
			physicsComponent.SetNextMovement(MoveDirection.Stop);
			physicsComponent.SetVelocity(new Vector3(0, physicsComponent.GetVelocity().y, 0));
		}
	}

	/// <summary>
	/// Crawls: moves toward the patrol's node (or back from a border in front) only on the moving
	/// frames of the walk cycle, and stands still on the others. The walk sound plays once a cycle.
	/// </summary>
	protected void DoWalkMovement()
	{
		if (currentFramesToStartMoving > 0)
		{
			return;
		}

		if (sprite.GetCurrentFrame() <= maxMovingWalkFrame && sprite.GetCurrentFrame() >= minMovingWalkFrame)
		{
			MoveDirection direction;
			if (isAtBorder)
			{
				direction = physicsComponent.isLookingRight ? MoveDirection.Left : MoveDirection.Right;
			}
			else
			{
				direction = patrol.FGetDirectionFromPosition(physicsComponent.transform.position, physicsComponent.isLookingRight);
			}
			Move(direction, walkSpeed);

			if (!hasPlayedWalkFxThisCycle)
			{
				hasPlayedWalkFxThisCycle = true;
				PlayWalkFx();
			}
		}
		else
		{
			Move(MoveDirection.Stop, walkSpeed);
			hasPlayedWalkFxThisCycle = false;
		}
	}

	protected virtual void PlayWalkFx()
	{
		gameWorldManager.PlayFx("Crawlaggar_walk", GetFxGameObject());
	}

	protected void Move(MoveDirection direction, float speed)
	{
		physicsComponent.SetNextMovement(direction, speed);
	}
	#endregion

	#region BORN
	protected bool HasCollidedWithBornFront()
	{
		if (physicsComponent.isLookingRight)
		{
			return HasCollidedWithBorn(physicsComponent.collisionInfo.Right.collisionsWithObjects);
		}
		return HasCollidedWithBorn(physicsComponent.collisionInfo.Left.collisionsWithObjects);
	}

	protected void KillBornIfCollided()
	{
		if (HasCollidedWithBorn(physicsComponent.collisionInfo.Left.collisionsWithObjects)
			|| HasCollidedWithBorn(physicsComponent.collisionInfo.Right.collisionsWithObjects)
			|| HasCollidedWithBorn(physicsComponent.collisionInfo.Roof.collisionsWithObjects)
			|| HasCollidedWithBorn(physicsComponent.collisionInfo.Floor.collisionsWithObjects))
		{
			KillBorn();
		}
	}

	private bool HasCollidedWithBorn(List<VD_Collision> collisions)
	{
		for (int i = 0; i < collisions.Count; i++)
		{
			if (gameWorldManager.IsBorn(collisions[i].otherObject))
			{
				return true;
			}
		}
		return false;
	}

	private void KillBorn()
	{
		if (gameWorldManager.GetBorn().GetCurrentState() != LogicState.Die)
		{
			gameWorldManager.GetBorn().SendMessageUpwards("KillIt", Dying.Normal);
		}
	}
	#endregion

	#region LOGIC
	public override void UpdateLogic()
	{
		base.UpdateLogic();

		currentFramesToStartMoving--;
		if (currentFramesToStartMoving < 0)
		{
			currentFramesToStartMoving = 0;
		}
	}

	protected override LogicState UpdateState()
	{
		switch (currentState)
		{
			case LogicState.Walk:
				UpdateIsAtBorder();
				StopIfBorder();
				DoWalkMovement();

				if (isDead)
				{
					return LogicState.Die;
				}
				if (physicsComponent.IsOverOutOfTerrainElapsedTime())
				{
					return LogicState.DieByFalling;
				}
				if (physicsComponent.IsOnAir())
				{
					return LogicState.Fall;
				}
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				if (HasCollidedWithBornFront())
				{
					return LogicState.Attack;
				}
				KillBornIfCollided();
				break;
			case LogicState.Turn:
				if (isDead)
				{
					return LogicState.Die;
				}
				if (sprite.IsAnimationDone())
				{
					return LogicState.Walk;
				}
				KillBornIfCollided();
				break;
			case LogicState.Attack:
				UpdateIsAtBorder();
				StopIfBorder();
				if (isDead)
				{
					return LogicState.Die;
				}
				if (sprite.IsAnimationDone())
				{
					return LogicState.Walk;
				}
				break;
			case LogicState.Fall:
				if (isDead)
				{
					return LogicState.Die;
				}
				if (physicsComponent.IsOverOutOfTerrainElapsedTime())
				{
					return LogicState.DieByFalling;
				}
				if (!physicsComponent.IsOnAir())
				{
					return LogicState.Landing;
				}
				break;
			case LogicState.Landing:
				if (isDead)
				{
					return LogicState.Die;
				}
				if (sprite.IsAnimationDone())
				{
					return LogicState.Walk;
				}
				KillBornIfCollided();
				break;
			case LogicState.DieByFalling:
				return LogicState.Disactivated;
			case LogicState.Die:
				if (sprite.IsAnimationDone())
				{
					return LogicState.Disactivated;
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
			case LogicState.Walk:
				sprite.SetAnimation("Walk", physicsComponent.isLookingRight);
				// Coming back from another state, the patrol goes on from the next node ahead.
				if (currentState != LogicState.Walk)
				{
					patrol.SetNodeWithCurrentDirection(physicsComponent.transform.position, physicsComponent.isLookingRight);
				}
				break;
			case LogicState.Turn:
				sprite.SetAnimation("Turn", !physicsComponent.isLookingRight);
				break;
			case LogicState.Attack:
				gameWorldManager.PlayFx("Crawlaggar_bite", GetFxGameObject());
				sprite.SetAnimation("Attack", physicsComponent.isLookingRight);
				physicsComponent.SetNextMovement(MoveDirection.Stop);
				KillBorn();
				break;
			case LogicState.Fall:
				sprite.SetAnimation("FallUnmorphed", physicsComponent.isLookingRight);
				break;
			case LogicState.Landing:
				sprite.SetAnimation("LandingUnmorphed", physicsComponent.isLookingRight);
				break;
			case LogicState.Die:
				gameWorldManager.PlayFx("Crawlaggar_dies", GetFxGameObject());
				sprite.SetAnimation("DieUnmorphed", physicsComponent.isLookingRight);
				physicsComponent.SetForceUnattachAllParticles(true);
				physicsComponent.SetVelocity(Vector3.zero);
				physicsComponent.SetNextMovement(MoveDirection.Stop);
				physicsComponent.Disable();
				break;
			case LogicState.Disactivated:
				sprite.Disable();
				physicsComponent.Disable();
				break;
		}

		base.ChangeState(newState);
	}

	public override void KillIt(Dying wayToDie)
	{
		if (!isDead)
		{
			base.KillIt(wayToDie);
			isDead = true;
		}
	}
	#endregion
}
