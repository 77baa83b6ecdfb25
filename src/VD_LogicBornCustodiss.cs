/*
 * Drives the player character of the Custodiss minigame as a small state machine over Turn, Walk,
 * JumpStart, Landing and Die. Initialize finds the "BornAura", "BornPhysics" and "BornSprite"
 * children and the scene managers, and it must run before Reset or any update because nearly every
 * other method uses those references. Input arrives through Move, Jump and SetAutoMove as stored
 * flags and directions. UpdateBornMovements passes the chosen direction to the physics component,
 * and UpdateState turns the mJump and isDead flags into state changes. ChangeState sets the same
 * animation on the body and aura sprites, and KillIt reports a death to the minigame logic through
 * SetKillTarget.
 */
using UnityEngine;

public class VD_LogicBornCustodiss : VD_Logic 
{
	/// <summary>
	/// Minigame controller found at the end of Initialize; KillIt calls SetKillTarget on it.
	/// </summary>
	protected VD_MiniGameCustodissLogic mGameLogic;
	
	protected VD_HudLoading hudLoading;
	protected VD_PhysicsCharacter physicsComponent;
	protected VD_InputManager inputManager;
	protected VD_HudManager hudManager;
	protected VD_GraphicsSpriteWithMultipleAtlas sprite;
	protected VD_GraphicsSpriteWithMultipleAtlas bornAuraSprite;
	protected VD_LogicBornAura bornAura;
	
	protected bool learnColor;
	protected bool inStoryTellingMode;
	protected bool isDead;
	protected bool canControl;
	protected bool jumpButtonPressed;
	protected bool cancelBounce;		//Variable que nos permite no saltar al rebotar.
	protected bool lastSlideLoopWasRight;
	protected bool pushStartLookingRight;
	protected bool nextLandIsCrash;
	
	public float timeToActivateSlidingState = 0.2f;
	
	public Color subtractColor;

	protected float physicsHeightWhenNotSticked;
	/// <summary>
	/// Derived in Initialize as the physics height times physicsHeightWhenNotStickedRatio, e.g. a
	/// height of 40 with the default 0.5 gives 20.
	/// </summary>
	protected float physicsHeightWhenSticked;
	public float physicsHeightWhenNotStickedRatio = 0.5f;
	protected float timeSinceNotSticked;
	public float timeToChangeToNotStickedState;
	
	public Dying dieAnim;

	// Idle
	public float alternateIdle1Probability = 0.04f;
	public float alternateIdle2Probability = 0.04f;	// Doesn't affect to 1 frequency
	public float timeBetweenBlinks = 2.0f;
	public float timeBeforeTransform = 2.0f;
	public int minFrameToSwitchAnimationIdleToHot = 4;	// Min frame to switch animation from idle to idlehot
	
	protected VD_GraphicsDisplacementController graphicsDisplacementController;
	protected VD_GraphicsDisplacementController graphicsDisplacementControllerAura;
	
	protected bool allowMove;
	protected bool allowJump;
	
	protected bool lookingRightBeforeTurn;
	
	private bool autoMoveActivated;
	/// <summary>
	/// When auto-move is active, this direction replaces player input in UpdateBornMovements.
	/// </summary>
	private MoveDirection autoMoveDirection;
	private MoveDirection inputMoveDirection;

	protected bool enableDie;
	
	protected bool wasLookingRightWhenStartedLanding;
	protected bool doLookAnimation;
	protected bool doJump;
	protected bool doIdleHot;
	protected bool doIdleCold;
	protected bool doSneeze;
	protected float currentTimeBetweenLinksLeft;	// Blinking curretn time
	
	private bool hasTriedToMove;
	
	protected Direction stickedStartDirection;

	/// <summary>
	/// Pending jump request. Only the Turn and Walk branches of UpdateState read and clear it, so a
	/// request made in another state waits until one of those states is reached. Reset clears it.
	/// </summary>
	private bool mJump;

	public float widthPercToCenterParticle = 0.05f;
	
	public VD_LogicBornCustodiss()
	{
	}

	public void Burning(float perc)
	{
		// The same burn percentage is turned into one color that is applied to both the body and
		// the aura.
		sprite.SetColor(gameWorldManager.GetBurningColor(perc));
		bornAura.SetAuraBurningColor(gameWorldManager.GetBurningColor(perc));
	}

	public override void Initialize()
	{
		// The managers are looked up in the scene once and cached for the lifetime of this object.
		hudManager = FindObjectOfType(typeof(VD_HudManager)) as VD_HudManager;
		inputManager = FindObjectOfType(typeof(VD_InputManager)) as VD_InputManager;
		hudLoading = GameObject.Find("HudLoading").GetComponent(typeof(VD_HudLoading)) as VD_HudLoading;
		
		bornAuraSprite = transform.FindChild("BornAura").GetComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas)) as VD_GraphicsSpriteWithMultipleAtlas;
		bornAura = transform.FindChild("BornAura").GetComponent(typeof(VD_LogicBornAura)) as VD_LogicBornAura;
		// The aura and physics children are initialized before the displacement controllers are
		// built, because those controllers are handed these components.
		bornAura.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
		
		//State PlatformPlayerState physics initializes
		physicsComponent = transform.FindChild("BornPhysics").GetComponent(typeof(VD_PhysicsCharacter)) as VD_PhysicsCharacter;
		physicsComponent.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
		
		sprite = transform.FindChild("BornSprite").GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
		
		graphicsDisplacementController = new VD_GraphicsDisplacementController();
		graphicsDisplacementController.Initialize(physicsComponent, sprite);
		
		graphicsDisplacementControllerAura = new VD_GraphicsDisplacementController();
		// The aura follows the same physics body as the sprite, with an extra z offset of 0.2.
		graphicsDisplacementControllerAura.Initialize(physicsComponent, bornAuraSprite, new Vector3(0,0,0.2f));
		
		// The height is read only after the physics component's own Initialize has run.
		physicsHeightWhenNotSticked = physicsComponent.GetHeight();
		physicsHeightWhenSticked = physicsHeightWhenNotSticked * physicsHeightWhenNotStickedRatio;
		
		base.Initialize();
		
		// Only z is moved, to gameWorldManager.bornZ; x and y keep the scene placement.
		transform.position = new Vector3(transform.position.x, transform.position.y, gameWorldManager.bornZ);

		mGameLogic = FindObjectOfType(typeof(VD_MiniGameCustodissLogic)) as VD_MiniGameCustodissLogic;
	}

	/// <summary>
	/// Reset restores the flags and re-enables the sprite and the physics component, which the Die
	/// state disables.
	/// </summary>
	public override void Reset()
	{
		nextLandIsCrash = false;
		isDead = false;
		canControl = true;
		doLookAnimation = false;
		hasTriedToMove = false;
		
		physicsComponent.affectedByGravity = true;
		
		sprite.Enable();
		physicsComponent.Enable();
		
		inputMoveDirection = MoveDirection.Stop;
		
		graphicsDisplacementController.Reset();
		graphicsDisplacementControllerAura.Reset();
		
		SetAllowMove(true);
		SetAllowJump(true);
		SetEnableDie(true);
		
		// This also calls SetCanControl(true), so control and the Stop input are set again here.
		SetAutoMove(false, MoveDirection.Stop);
		mJump = false;

		base.Reset();
	}

	public void Jump()
	{
		mJump = true;
	}

	public void DoLookAnimation()
	{
		doLookAnimation = true;
		SetCanControl(false);
	}

	/// <summary>
	/// Turning auto-move on removes player control, which also clears the stored input direction.
	/// Turning it off gives control back.
	/// </summary>
	public void SetAutoMove(bool activated, MoveDirection direction)
	{
		SetCanControl(!activated);
		
		autoMoveActivated = activated;
		autoMoveDirection = direction;
	}

	public void SetEnableDie(bool activated)
	{
		enableDie = activated;
	}

	public void SetAllowMove(bool allow)
	{
		allowMove = allow;
	}
	
	public void SetAllowJump(bool allow)
	{
		allowJump = allow;
	}
	
	/// <summary>
	/// Losing control clears the stored input and sends Stop to physics at once, instead of waiting
	/// for the next UpdateBornMovements.
	/// </summary>
	public void SetCanControl(bool can)
	{
		canControl = can;

		if(!canControl)
		{
			inputMoveDirection = MoveDirection.Stop;
			physicsComponent.SetNextMovement(inputMoveDirection);
		}
	}
	
	public bool GetCanControl()
	{
		return canControl;
	}
	
	//GetPhysics
	public VD_PhysicsCharacter GetBornPhysics()
	{
		return physicsComponent;
	}

	//Pause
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
	/// Both sprites get the same animation, facing and direction, so the aura plays in step with
	/// the body.
	/// </summary>
	protected virtual void SetAnimation(string animation, bool isLookingRight, bool reverseAnimation)
	{
		sprite.SetAnimation(animation, isLookingRight, reverseAnimation);
		bornAuraSprite.SetAnimation(animation, isLookingRight, reverseAnimation);
	}
	
	protected virtual void SetAnimation(string animation, bool isLookingRight)
	{
		SetAnimation(animation, isLookingRight, false);
	}
	
	public VD_HudLoading isHudLoading()
	{
		return hudLoading;
	}

	public VD_LogicBornAura GetAura()
	{
		return bornAura;
	}

	public virtual void NextLandIsCrash()
	{
		nextLandIsCrash = true;
		// Also removes player control.
		SetCanControl(false);
	}
	
	public bool AcelerometerCanResetCancelJump()
	{
		// Returns false only while falling, at the jump top or bouncing.
		return currentState != LogicState.Fall && currentState != LogicState.JumpTop && currentState != LogicState.Bouncing;
	}

	/// <summary>
	/// Returns the next state. In Turn and Walk a pending death wins over a jump, and a jump wins
	/// over a turn or the end of the turn animation. Die never leaves; it only hides the first
	/// child renderer once the death animation is done.
	/// </summary>
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Turn:
			if(isDead)
			{
				return LogicState.Die;
			}
			if(mJump)
			{
				mJump = false;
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
			if(mJump)
			{
				mJump = false;
				return LogicState.JumpStart;
			}
			if(physicsComponent.HasChangedDirection())
			{
				return LogicState.Turn;
			}
			break;
		case LogicState.Die:
			if(sprite.IsAnimationDone())
			{
				GetComponentInChildren<Renderer>().enabled = false;
			}
			break;
		case LogicState.JumpStart:
			if(physicsComponent.IsGrounded())
			{
				return LogicState.Landing;
			}
			break;
		case LogicState.Landing:
			if(sprite.IsAnimationDone())
			{
				return LogicState.Walk;
			}
			break;
		default:
			break;
		}
		
		return currentState;
	}

	public override void UpdateLogic()
	{
		base.UpdateLogic();
		// Both sprite displacements are refreshed after the base update.
		graphicsDisplacementController.UpdateDisplacement();
		graphicsDisplacementControllerAura.UpdateDisplacement();
	}

	public void ForceDirection(MoveDirection direction)
	{
		if(canControl)
		{
			// Only works with control. Sends the direction straight to physics with a speed of 0,
			// and does not change the stored input direction.
			physicsComponent.SetNextMovement(direction, 0);
		}
	}

	/// <summary>
	/// Only records the direction; UpdateBornMovements applies it.
	/// </summary>
	public void Move(MoveDirection direction)
	{
		if(canControl)
		{
			inputMoveDirection = direction;
		}
	}

	/// <summary>
	/// Picks the movement in priority order: auto-move, then player input if allowMove is set,
	/// otherwise Stop with the stored input cleared. hasTriedToMove becomes true only in the input
	/// branch when the direction is not Stop.
	/// </summary>
	public void UpdateBornMovements()
	{
		hasTriedToMove = false;
		
		if(autoMoveActivated)
		{
			physicsComponent.SetNextMovement(autoMoveDirection);
		}
		else if(allowMove)
		{
			hasTriedToMove = inputMoveDirection != MoveDirection.Stop;
			physicsComponent.SetNextMovement(inputMoveDirection);
		}
		else
		{
			inputMoveDirection = MoveDirection.Stop;
			physicsComponent.SetNextMovement(inputMoveDirection);
		}
	}
	
	public bool HasTriedToMove()
	{
		return hasTriedToMove;
	}
	
	/// <summary>
	/// Zeroes the velocity and the stored input, but does not send a new next movement to physics.
	/// </summary>
	public void Stop()
	{
		inputMoveDirection = MoveDirection.Stop;
		physicsComponent.SetVelocity(Vector3.zero);
	}

	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Walk:
			SetAnimation("Walk", physicsComponent.isLookingRight);
			break;
		case LogicState.Turn:
			// The facing before the turn is saved, and the Turn animation is shown with the
			// opposite facing.
			lookingRightBeforeTurn = physicsComponent.isLookingRight;
			SetAnimation("Turn", !physicsComponent.isLookingRight);
			break;			
		case LogicState.Die:
			physicsComponent.SetForceUnattachAllParticles(true);
			gameWorldManager.PlayFx("Born_Die", GetFxGameObject(), true);
			SetAnimation("DieSmashed", physicsComponent.isLookingRight);
			// Physics is disabled after Stop, and then velocity and next movement are set to zero
			// again.
			Stop();		
			physicsComponent.Disable();
			physicsComponent.SetVelocity(Vector3.zero);
			physicsComponent.SetNextMovement(MoveDirection.Stop);
			break;
		case LogicState.JumpStart:
			SetAnimation("Fall", physicsComponent.isLookingRight);
			break;
		case LogicState.Landing:
			SetAnimation("Land", physicsComponent.isLookingRight);
			break;
		default:
			break;
		}
		
		ChangeBaseState(newState);
	}
	
	/// <summary>
	/// The base state change is reached through this virtual step, so an override decides what
	/// happens after the animation switch.
	/// </summary>
	protected virtual void ChangeBaseState(LogicState newState)
	{
		base.ChangeState(newState);
	}
	
	public void Paralize()
	{
		// Only acts while dying is enabled; it then disables global input and movement on the
		// physics body.
		if(enableDie)
		{
			inputManager.DisableControl();
			SetCanControl(false);
			physicsComponent.SetCanMove(false);
		}
	}
	
	//GetCurrentTerrain
	public VD_Terrain GetCurrentTerrain()
	{
		return physicsComponent.GetCurrentTerrain();
	}

	/// <summary>
	/// Ignored when already dead or during JumpStart or Landing. The call only marks the death and
	/// stores the way to die; the switch to Die happens in UpdateState the next time the state is
	/// Turn or Walk.
	/// </summary>
	public override void KillIt(Dying wayToDie)
	{
		if(!isDead && currentState != LogicState.JumpStart && currentState != LogicState.Landing)
		{
			isDead = true;
			dieAnim = wayToDie;

			mGameLogic.SetKillTarget();
		}
	}
}
