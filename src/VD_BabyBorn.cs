/*
 * Drives the baby character: on every state update it lays a trail of paint particles behind a
 * child node, and on each state change it picks the animation, sound and vertical offset of that
 * trail. The offset rises through a jump and drops back on landing, so the trail follows the body.
 * SpawnParticles fills gaps when the character moves fast, under a per-frame limit and a global
 * particle cap. The DoTransformStart, DoTransform and TransformDone states form a cutscene that
 * takes away input, darkens the HUD around a focus point and grows the collider.
 */
using System;
using UnityEngine;

public class VD_BabyBorn : VD_LogicBorn
{
	public float timeBetweenSpawnParticles = 0.03f;
	public float maxDistanceSpawnParticles = 2f;
	public float particlesScale = 20;
	public float particlesDisplacementYWhenJumping = 8;
	public float transformDarknessSpeed = 1f;
	public int   maxParticlesCreatedPerFrame = 3;
	
	private float currentTimeSinceLastSpawn;
	private float currentParticlesNodeDisplacementY;
	public int   maxNumberOfPaintParticlesToSpawnMore;
	
	private VD_Node  particlesNode;
	private Vector3  lastParticlePosition;
	private VD_HudFocusPointDarkness hudFocusDarkness;
	
	public override void Initialize()
	{
		base.Initialize();
		// The trail follows the first VD_Node among the physics component's children, so one must
		// exist before Reset or SpawnParticles run.
		particlesNode = physicsComponent.GetComponentInChildren<VD_Node>();
		hudFocusDarkness = VD_HudFocusPointDarkness.Instance;
	}
	
	/// <summary>
	/// Left empty, so calls to spawn jump particles do nothing for this character.
	/// </summary>
	protected override void SpawnJumpParticles()
	{
	}
	
	public override void Reset()
	{
		base.Reset();
		
		currentTimeSinceLastSpawn = 0;
		// The offset is cleared before the start point is computed, so the trail after a respawn
		// starts at the node's resting height above the checkpoint.
		currentParticlesNodeDisplacementY = 0;
		lastParticlePosition = GetParticlesCorrectedPosition(gameWorldManager.GetCurrentCheckPointRespawnPosition() + particlesNode.transform.localPosition);
		
		// Restores the 30-unit collider height; DoTransform raises it to 48.
		physicsComponent.ChangeColliderHeight(30.0f, Direction.Roof, false);
	}
	
	protected override void SetAnimation(String animation, bool isLookingRight, bool reverseAnimation = false)
	{
		sprite.SetAnimation(animation, isLookingRight, reverseAnimation);
		// The aura sprite always plays Idle and only mirrors the facing and reverse flags.
		bornAuraSprite.SetAnimation("Idle", isLookingRight, reverseAnimation);
	}
	
	public override void ResetLastParticlesPosition()
	{
		lastParticlePosition = GetParticlesCorrectedPosition(particlesNode.transform.position);
	}
	
	/// <summary>
	/// Lifts the point by the state's trail offset and pushes it 0.05 along z, which keeps paint
	/// slightly off the node's own depth.
	/// </summary>
	private Vector3 GetParticlesCorrectedPosition(Vector3 particlesPosition)
	{
		return new Vector3(particlesPosition.x, particlesPosition.y + currentParticlesNodeDisplacementY, 
		                   particlesPosition.z + 0.05f);
	}
	
	private void SpawnOneParticle(Vector3 particlesPosition)
	{
		// The start of the trail moves even when the cap blocks the spawn, so gap filling measures
		// from here either way.
		lastParticlePosition = particlesPosition;
		
		// A particle is spawned only while the world's paint particle count is at most
		// maxNumberOfPaintParticlesToSpawnMore. The timer resets only on a real spawn, so while
		// capped a spawn is tried every frame.
		if(maxNumberOfPaintParticlesToSpawnMore >= gameWorldManager.GetNumberOfPaintParticles())
		{
			Quaternion rotation = Quaternion.Euler(new Vector3 (0, 0, UnityEngine.Random.value * 360));
			gameWorldManager.InitParticle (
				ParticleType.Paint, TextAnchor.MiddleCenter, particlesPosition, rotation, particlesScale, "EraseWhite");
			currentTimeSinceLastSpawn = 0;
		}
	}
	
	/// <summary>
	/// Spawns at a fixed interval while moving, fills long gaps in steps of
	/// maxDistanceSpawnParticles, and keeps the trail start on the node while standing still.
	/// </summary>
	private void SpawnParticles()
	{
		currentTimeSinceLastSpawn += Time.deltaTime;
		Vector3 nodePosition = GetParticlesCorrectedPosition(particlesNode.transform.position); 
		
		if(physicsComponent.GetLastMovement() != Vector3.zero)
		{
			float distance = Vector3.Distance(lastParticlePosition, nodePosition);
			// With the last particle at x 0, the node at x 7, a step of 2 and a limit of 3,
			// particles land at 2, 4 and 6, then at 7. A 20-unit jump still gets only 2, 4, 6 and
			// 20, which leaves a gap.
			if(distance > maxDistanceSpawnParticles)
			{
				Vector3 diff = nodePosition - lastParticlePosition;
				diff.Normalize();
				float i = maxDistanceSpawnParticles;
				Vector3 currentInitialPosition = lastParticlePosition;
				for(int j = 0 ; i < distance && j < maxParticlesCreatedPerFrame ; j++)
				{
					SpawnOneParticle(currentInitialPosition + (diff * i));
					i += maxDistanceSpawnParticles;
				}
				SpawnOneParticle(nodePosition);
			}
			else if(currentTimeSinceLastSpawn >= timeBetweenSpawnParticles)
			{
				SpawnOneParticle(nodePosition);
			}
		}
		else
		{
			// Tracking the node while idle stops a fake gap fill when movement starts again.
			lastParticlePosition = nodePosition;
		}
	}

	/// <summary>
	/// Idle from UpdateIdle means there is no transition, so the blink countdown runs and triggers
	/// IdleBlink at zero. A Sneeze result is turned into Idle, so this character never sneezes from
	/// normal idle.
	/// </summary>
	protected override LogicState UpdateNormalIdle()
	{
		LogicState state = UpdateIdle();
		switch(state)
		{
		case LogicState.Idle:
			currentTimeBetweenLinksLeft -= Time.deltaTime;
			if(currentTimeBetweenLinksLeft <= 0)
			{
				return LogicState.IdleBlink;
			}
			break;
		case LogicState.Sneeze:
			return LogicState.Idle;
		default:
			break;
		}
		return state;
	}
	
	protected override LogicState UpdateState()
	{
		// The trail is laid before the base update, so it uses the offset set by the latest state
		// change.
		SpawnParticles();
		return base.UpdateState();
	}
	
	/// <summary>
	/// Each state sets the trail offset as a fraction of particlesDisplacementYWhenJumping. With 8,
	/// these are 3.2 at JumpStart, 6.4 when rising or bouncing, 8 at the top, when falling or when
	/// stuck, 1.6 on landing and 0 on the ground. States without a case are logged and still passed
	/// on to ChangeBaseState.
	/// </summary>
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{			
		case LogicState.JumpStart:
			gameWorldManager.PlayFx("Born_Salto", GetFxGameObject(), true);
			SetAnimation("JumpStart", physicsComponent.isLookingRight);
			physicsComponent.Jump();
			currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping * 0.4f;
			break;
		
		case LogicState.JumpRising:
			// The jump sound is replayed only when leaving a wall or ceiling, since a normal jump
			// already played it at JumpStart.
			if(currentState == LogicState.StickedLoop || currentState == LogicState.StickedStart)
			{
				gameWorldManager.PlayFx("Born_Salto", GetFxGameObject(), true);
			}
			SetAnimation("JumpRising", physicsComponent.isLookingRight);
			currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping * 0.8f;
			break;
		
		case LogicState.JumpTop:
			SetAnimation("JumpTop", physicsComponent.isLookingRight);
			currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping;
			break;
			
		case LogicState.Bouncing:
			SetAnimation("JumpRising", physicsComponent.isLookingRight);//I don't have yet a bouncing animation
			currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping * 0.8f;
			break;

		case LogicState.Walk:
			SetAnimation("Walk", physicsComponent.isLookingRight);
			currentParticlesNodeDisplacementY = 0;
			break;
			
		case LogicState.WalkStart:
			SetAnimation("Walk", physicsComponent.isLookingRight);
			currentParticlesNodeDisplacementY = 0;
			break;

		case LogicState.IceWalkStart:
			SetAnimation("Walk", physicsComponent.isLookingRight);
			currentParticlesNodeDisplacementY = 0;
			break;
		
		case LogicState.WalkEnd:
			SetAnimation("Walk", physicsComponent.isLookingRight);			
			currentParticlesNodeDisplacementY = 0;
			break;

		case LogicState.Turn:
			// The facing before the turn is stored, and the turn clip is shown facing the opposite
			// way.
			lookingRightBeforeTurn = physicsComponent.isLookingRight;
			SetAnimation("Turn", !physicsComponent.isLookingRight);
			currentParticlesNodeDisplacementY = 0;
			break;
		
		case LogicState.Idle:
			currentTimeBetweenLinksLeft = timeBetweenBlinks;
			ForceDirection(MoveDirection.Stop);
			SetAnimation("Idle", physicsComponent.isLookingRight);
			currentParticlesNodeDisplacementY = 0;
			break;
		
		case LogicState.IdleBlink:
			ForceDirection(MoveDirection.Stop);
			SetAnimation("IdleBlink", physicsComponent.isLookingRight);
			currentParticlesNodeDisplacementY = 0;
			break;

		case LogicState.IdleAfterBorder:
			ForceDirection(MoveDirection.Stop);
			SetAnimation("Idle", physicsComponent.isLookingRight);
			currentParticlesNodeDisplacementY = 0;
			break;
		
		case LogicState.IdleBorder:
			// At a ledge the idle pose faces by isAtBorderLeft rather than by the current facing.
			SetAnimation("Idle", physicsComponent.isAtBorderLeft);
			currentParticlesNodeDisplacementY = 0;
			break;
		
		case LogicState.Landing:
			wasLookingRightWhenStartedLanding = physicsComponent.isLookingRight;
			currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping * 0.2f;
			
			// No landing sound plays when the floor hit is brown terrain.
			if (physicsComponent.collisionInfo.Floor.collisionWithTerrain.hasCollided
			    && physicsComponent.collisionInfo.Floor.collisionWithTerrain.collisionColor == TerrainColor.Brown)
			{}
			else
				gameWorldManager.PlayFx("Born_Land", GetFxGameObject(), true);
			SetAnimation("Land", physicsComponent.isLookingRight);
			break;
		
		case LogicState.Fall:
			currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping;
			if(currentState == LogicState.StickedLoop || currentState == LogicState.StickedStart)
			{
				gameWorldManager.PlayFx("Born_Salto", GetFxGameObject(), true);
			}
			SetAnimation("Fall", physicsComponent.isLookingRight);
			break;
		
		case LogicState.SlideLoop:
			currentParticlesNodeDisplacementY = 0;
			SetAnimation("Walk", physicsComponent.isSlidingRight);
			lastSlideLoopWasRight = physicsComponent.isSlidingRight;
			break;
			
		case LogicState.SlideStop:
			currentParticlesNodeDisplacementY = 0;
			currentParticlesNodeDisplacementY = 0;
			SetAnimation("Idle", lastSlideLoopWasRight);
			break;
			
		case LogicState.PushEnd:
			currentParticlesNodeDisplacementY = 0;
			if(physicsComponent.IsGrounded())
			{
				// Input movement is stopped and velocity cleared only when on the ground, so a
				// push that ends in midair keeps its motion.
				physicsComponent.DisableInputMovement();
				physicsComponent.SetVelocity(Vector3.zero);
			}
			SetAnimation("IdleBlink", pushStartLookingRight);
			break;
			
		case LogicState.PushStart:
			currentParticlesNodeDisplacementY = 0;
			pushStartLookingRight = physicsComponent.isLookingRight;
			SetAnimation("IdleBlink", pushStartLookingRight);
			break;
		
		case LogicState.PushLoop:
			currentParticlesNodeDisplacementY = 0;
			SetAnimation("Walk", pushStartLookingRight);
			break;
			
		case LogicState.Die:
			currentParticlesNodeDisplacementY = 0;
			// Dying releases all attached particles, clears velocity, disables physics and gravity
			// and removes control, so nothing moves until a later reset.
			physicsComponent.SetForceUnattachAllParticles(true);			
			gameWorldManager.PlayFx("Born_Die", GetFxGameObject(), true);
			SetAnimation("Land", physicsComponent.isLookingRight);
			physicsComponent.SetVelocity(Vector3.zero);
			//Disable physics, and graphics and everything
			physicsComponent.Disable();
			physicsComponent.affectedByGravity = false;
			canControl = false;
			break;
			
		case LogicState.LearnColor:
			currentParticlesNodeDisplacementY = 0;
			SetAnimation("Blink", physicsComponent.isLookingRight);
			break;
		
		case LogicState.StoryTellingMode:
			currentParticlesNodeDisplacementY = 0;
			SetAnimation("Idle", physicsComponent.isLookingRight);
			physicsComponent.SetVelocity(Vector3.zero);
			// Story mode freezes the character in place without disabling physics.
			physicsComponent.affectedByGravity = false;
			canControl = false;
			break;

		case LogicState.DieByFalling:
			currentParticlesNodeDisplacementY = 0;
			break;
			
		case LogicState.StickedStart:
			currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping;
			timeSinceNotSticked = 0;
			if (physicsComponent.isStickedToTop)
			{
				SetAnimation("JumpRising", true);
			}
			else if (physicsComponent.isStickedToLeft)
			{
				SetAnimation("JumpRising", true);
				// On a wall the character is forced to face into it, left or right.
				ForceDirection(MoveDirection.Left);
			}
			else if (physicsComponent.isStickedToRight)
			{
				SetAnimation("JumpRising", true);
				ForceDirection(MoveDirection.Right);
			}
			break;
			
		case LogicState.StickedLoop:
			currentParticlesNodeDisplacementY = particlesDisplacementYWhenJumping;
			timeSinceNotSticked = 0;
			if (physicsComponent.isStickedToTop)
			{
				SetAnimation("JumpRising", true);
			}
			else if (physicsComponent.isStickedToLeft)
			{
				SetAnimation("JumpRising", true);
			}
			else if (physicsComponent.isStickedToRight)
			{
				SetAnimation("JumpRising", true);
			}
			break;
			
		case LogicState.IceWalkLoop:
			currentParticlesNodeDisplacementY = 0;
			SetAnimation("Walk", physicsComponent.isLookingRight);
			break;
			
		case LogicState.IceWalkEnd:
			currentParticlesNodeDisplacementY = 0;
			SetAnimation("Blink", physicsComponent.isLookingRight);
			break;
		
		case LogicState.IceStopLoop:
			currentParticlesNodeDisplacementY = 0;
			SetAnimation("Walk", physicsComponent.isLookingRight);
			break;
		
		case LogicState.IceStopEnd:
			currentParticlesNodeDisplacementY = 0;
			SetAnimation("Idle", physicsComponent.isLookingRight);
			break;

		case LogicState.TeleportDisappear:
			// Teleport and crash states run another state's setup straight away. The nested call's
			// ChangeBaseState runs first, and this call's ChangeBaseState with the original state
			// runs after it.
			doTeleportDisappear = false;
			this.ChangeState(LogicState.Fall);
			break;

		case LogicState.TeleportAppear:
			this.ChangeState(LogicState.JumpTop);
			break;

		case LogicState.TeleportAppearStart:
			doTeleportAppear = false;
			this.ChangeState(LogicState.JumpTop);
			break;

		case LogicState.Crash:
			nextLandIsCrash = false;
			// A crash gives control back before it is treated as a normal landing.
			SetCanControl(true);
			this.ChangeState(LogicState.Landing);
			break;
			
		case LogicState.DoTransform:
			Stop();
			SetCanControl(false);
			currentParticlesNodeDisplacementY = 0;
			SetAnimation("Transform2", physicsComponent.isLookingRight);
			physicsComponent.ChangeColliderHeight(48.0f, Direction.Roof, false);
			break;
		
		case LogicState.DoTransformStart:
			Stop();
			SetCanControl(false);
			// The cutscene takes input away through the input manager until TransformDone. The
			// darkness overlay is force-hidden and then shown, so it restarts from hidden even if
			// it was already up.
			inputManager.DisableControl();
			currentParticlesNodeDisplacementY = 0;
			gameWorldManager.PlayFx("Born_Salto", GetFxGameObject(), true);
			SetAnimation("Look", physicsComponent.isLookingRight);
			ForceDirection(MoveDirection.Right);
			hudFocusDarkness.SetFocusPoint( DarknessType.FullDarkness, 
			                               new Vector2(0.55f, 0.5f), 
			                               -1f, HudAlignment.BottomLeft, transformDarknessSpeed, true,
			                               new Vector3(1400f, 1400f, 1f), new Vector3(10000f, 10000f, 1f), 0.75f, false);
			hudFocusDarkness.ForceHide();
			hudFocusDarkness.Show();
			break;
		
		case LogicState.TransformDone:
			currentParticlesNodeDisplacementY = 0;
			inputManager.EnableControl();
			// Restores the input that DoTransformStart disabled and hides the darkness overlay.
			hudFocusDarkness.Hide();
			break;
			
		case LogicState.IdleCold:
			break;
			
		case LogicState.IdleHot:
			break;
			
		case LogicState.Sneeze:
			doSneeze = false;
			// Each sneeze restarts the wait before the next one at its minimum.
			currentTimeBetweenSneeze = minimumTimeBetweenSneeze;
			break;

		case LogicState.IdleToHot:
			break;

		case LogicState.HotToIdle:
			break;
			
		case LogicState.Look:			
			doLookAnimation = false;
			ForceDirection(MoveDirection.Stop);
			SetAnimation("Look", physicsComponent.isLookingRight);
			break;

		default:			
			Debug.Log("ERROR " + name + " State not recognized! " + newState );	
			break;
		}
		
		ChangeBaseState(newState);
	}	
}
