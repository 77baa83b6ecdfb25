/*
 * Runs the player character's per-frame state machine. UpdateState picks the next LogicState by
 * testing a priority-ordered list of request flags and physics queries for the current state.
 * ChangeState then plays the matching animation on both the body sprite and the aura sprite, fires
 * sounds and adjusts physics before handing the new state to the base class. Public methods such
 * as Jump, Move, DoTeleportAppear, KillIt or NextLandIsCrash mostly just raise flags, which
 * UpdateState, UpdateBornMovements or ChangeState consume on a later call. UpdateBornMovements
 * turns stored input into physics movement, and UpdateLogic advances the sprite displacement
 * controllers and the buffered-jump timer. Initialize must run before Reset or any update, because
 * it finds and wires the physics, sprite and aura children that every other method uses.
 */
using UnityEngine;

public class VD_LogicBorn : VD_Logic
{
	/// <summary>
	/// Assigned in Awake, so when several instances exist it refers to whichever woke last.
	/// </summary>
	public static VD_LogicBorn	Instance;
	
	/// <summary>
	/// Seconds that physicsComponent.timeSliding must exceed before CheckSliding lets any state
	/// switch to SlideLoop. With 0.2, a slide that has lasted 0.15 s keeps the current animation.
	/// </summary>
	public float	timeToActivateSlidingState = 0.2f;
	protected VD_HudLoading			hudLoading;
	protected VD_PhysicsCharacter	physicsComponent;
	protected VD_InputManager		inputManager;
	protected VD_HudManager			hudManager;
	/// <summary>
	/// Body sprite; SetAnimation always drives it and bornAuraSprite together with the same name
	/// and facing, so they stay in sync.
	/// </summary>
	protected VD_GraphicsSpriteWithMultipleAtlas	sprite;
	protected VD_GraphicsSpriteWithMultipleAtlas	bornAuraSprite;
	protected VD_LogicBornAura						bornAura;
	/// <summary>
	/// Raised by SetGetColorState. Nearly every state routes to LearnColor while it is true, and
	/// the LearnColor state returns to Idle only after it is cleared.
	/// </summary>
	protected bool learnColor;
	protected bool inStoryTellingMode;
	/// <summary>
	/// Set only by ActivateDieState. It is cleared by Reset, and also at the top of UpdateState
	/// whenever god mode is active.
	/// </summary>
	protected bool isDead;
	/// <summary>
	/// Gates Jump, Move, CancelBounce, ForceDirection and the consumption of doJump. SetCanControl
	/// keeps physics input in step with it.
	/// </summary>
	protected bool canControl;
	/// <summary>
	/// Buffered jump request. UpdateBornMovements sets it; entering JumpStart, JumpRising, JumpTop
	/// or Fall clears it, and so does UpdateLogic once the character is grounded or the buffer time
	/// has run out.
	/// </summary>
	protected bool jumpButtonPressed;
	/// <summary>
	/// One-shot flag. UpdateLogic forwards it to physics and clears it, so a CancelBounce call
	/// affects a single update.
	/// </summary>
	protected bool cancelBounce;
	/// <summary>
	/// Facing taken from the sign of the x velocity when SlideLoop is entered, so SlideStop faces
	/// the way the slide went.
	/// </summary>
	protected bool lastSlideLoopWasRight;
	/// <summary>
	/// Facing recorded on entering PushStart. PushLoop and PushEnd reuse it, and PushEnd compares
	/// against it to choose between Turn and Idle.
	/// </summary>
	protected bool pushStartLookingRight;
	/// <summary>
	/// Set by NextLandIsCrash and cleared when the Crash state is entered. JumpTop and Fall pick
	/// Crash over Landing on touchdown while it is true.
	/// </summary>
	protected bool nextLandIsCrash;
	/// <summary>
	/// Pushed into the "_SubstractFusionColor" property of the sprite materials once, during
	/// Initialize.
	/// </summary>
	public	Color	subtractColor;

	// Sticked STUFF
	protected float	physicsHeightWhenNotSticked;
	/// <summary>
	/// Collider height used while stuck. Initialize derives it as the normal height times
	/// physicsHeightWhenNotStickedRatio, for example 2.0 × 0.5 = 1.0.
	/// </summary>
	protected float	physicsHeightWhenSticked;
	public	float	physicsHeightWhenNotStickedRatio = 0.5f;
	protected float	timeSinceNotSticked;
	public	float	timeToChangeToNotStickedState;
	
	// OUTSIDE STUFF
	public	Dying dieAnim;
	
	/// <summary>
	/// Keeps the body sprite positioned against the physics body. The aura controller below does
	/// the same for the aura sprite, with a 0.2 z offset.
	/// </summary>
	protected VD_GraphicsDisplacementController graphicsDisplacementController;
	protected VD_GraphicsDisplacementController graphicsDisplacementControllerAura;
	/// <summary>
	/// When false, UpdateBornMovements sends Stop to physics and discards stored input, unless auto
	/// move is on.
	/// </summary>
	protected bool allowMove;
	/// <summary>
	/// When false, UpdateBornMovements drops a pending doJump instead of turning it into
	/// jumpButtonPressed.
	/// </summary>
	protected bool allowJump;
	/// <summary>
	/// Facing when a Turn began. The Turn state compares it with the current facing to decide
	/// whether to play a second turn.
	/// </summary>
	protected bool lookingRightBeforeTurn;
	/// <summary>
	/// While set, UpdateBornMovements drives physics with autoMoveDirection instead of player
	/// input, and landing from Fall goes straight to Walk.
	/// </summary>
	private   bool autoMoveActivated;
	private   MoveDirection autoMoveDirection;
	/// <summary>
	/// Last direction given to Move. It is reset to Stop whenever control is removed or movement is
	/// disallowed.
	/// </summary>
	private   MoveDirection inputMoveDirection;

	public	  float	alternateIdle1Probability = 0.04f;
	public	  float	alternateIdle2Probability = 0.04f;
	/// <summary>
	/// Sneeze cooldown in seconds. Entering Sneeze sets it to minimumTimeBetweenSneeze, UpdateIdle
	/// counts it down to zero, and automatic sneezes wait until it reaches zero.
	/// </summary>
	protected float	currentTimeBetweenSneeze;
	/// <summary>
	/// Chance per UpdateIdle evaluation of an automatic sneeze in cold levels. If UpdateIdle ran 60
	/// times a second, 0.01 would give about 0.6 tries per second, limited by the cooldown.
	/// </summary>
	public	  float	autoSneezePerc = 0.01f;
	public	  float	minimumTimeBetweenSneeze = 5.0f;
	/// <summary>
	/// When false, KillIt, Paralize and falling out of the terrain have no effect.
	/// </summary>
	protected bool	enableDie;
	protected bool	doTeleportAppear;
	protected bool	doTeleportDisappear;
	/// <summary>
	/// Facing recorded on entering Landing. When the landing animation ends, a different facing
	/// leads to Turn instead of Idle.
	/// </summary>
	protected bool	wasLookingRightWhenStartedLanding;
	protected bool	doTransform;
	protected bool	doLookAnimation;
	protected bool	doJump;
	/// <summary>
	/// Set by Reset from the level temperature (Hot) or by DoIdleHot. UpdateNormalIdle uses it to
	/// start the hot idle after the idle wait.
	/// </summary>
	protected bool	doIdleHot;
	/// <summary>
	/// Set by Reset for VeryCold levels or by DoIdleCold. It takes precedence over doIdleHot in
	/// UpdateNormalIdle.
	/// </summary>
	protected bool	doIdleCold;
	protected bool	doSneeze;
	public	float	timeBetweenBlinks = 2.0f;
	/// <summary>
	/// Countdown to the next blink. Entering Idle sets it to timeBetweenBlinks, and only the Idle
	/// state decrements it.
	/// </summary>
	protected float	currentTimeBetweenLinksLeft;
	/// <summary>
	/// Recomputed on every UpdateBornMovements call, so these two flags describe only the most
	/// recent input pass.
	/// </summary>
	private   bool	hasTriedToJump;
	private   bool	hasTriedToMove;
	public	  float	timeBeforeTransform = 2.0f;
	/// <summary>
	/// Frame of the IdleToHot animation from which walk input goes through HotToIdle. On earlier
	/// frames the character goes straight to WalkStart.
	/// </summary>
	public	  int	minFrameToSwitchAnimationIdleToHot = 4;
	/// <summary>
	/// Frame at which the first transform sound plays. All three flags are rearmed when the
	/// DoTransform state is entered.
	/// </summary>
	public	  int	transformFrameSound1;
	private   bool	hasDoneTransformSound1;
	public	  int	transformFrameSound2;
	private   bool	hasDoneTransformSound2;
	public	  int	transformFrameSound3;
	private   bool	hasDoneTransformSound3;
	
	// Let Born pass button before landing and reset jumping state, more confortable
	private   float currentTimeToPressJumpBeforeLand;
	/// <summary>
	/// A jump press stays buffered for this many seconds while airborne. For example, a press 0.15
	/// s before touchdown is still pending on landing, but one made 0.25 s before has already been
	/// cleared.
	/// </summary>
	public	  float timeToPressJumpBeforeLand = 0.2f;
	
	/// <summary>
	/// Surface the character stuck to when StickedStart began. When the start animation ends,
	/// StickedStart checks that this same side is still stuck.
	/// </summary>
	protected Direction	stickedStartDirection;
	
	private float	currentIdleTimeBeforeAlternateIdle;
	/// <summary>
	/// Seconds of uninterrupted Idle before the cold or hot idle variants may start.
	/// </summary>
	public  float	idleTimeBeforeAlternateIdle = 1.5f;
	/// <summary>
	/// Fraction of the physics width by which jump particles are placed below the character's
	/// bottom centre.
	/// </summary>
	public  float  widthPercToCenterParticle = 0.05f;
	
	// Awake
	void Awake()
	{
		// Runs before Initialize, so Instance is available to other objects early.
		Instance = this;
	}

	// Reset
	public override void Reset ()
	{
		// Clears every pending request so a respawn starts neutral. It needs Initialize to have
		// run, because it uses physicsComponent, sprite and both displacement controllers.
		doTeleportAppear = doTeleportDisappear = nextLandIsCrash = false;
		isDead = learnColor = cancelBounce = false;
		canControl = true;
		doTransform = false;
		doLookAnimation = false;
		inStoryTellingMode = false;
		hasTriedToJump = false;
		hasTriedToMove = false;
		// The level temperature decides which alternate idle plays. Hot and VeryCold are different
		// values, so at most one of the two flags is set here.
		doIdleHot = gameWorldManager.GetLevelTemperature() == LevelTemperature.Hot;
		doIdleCold = gameWorldManager.GetLevelTemperature() == LevelTemperature.VeryCold;
		doSneeze = false;
		// Die and the teleport states turn off gravity and physics, and DieByFalling hides the
		// sprite; these lines restore them.
		physicsComponent.affectedByGravity = true;
		sprite.Enable();
		physicsComponent.Enable();
		timeSinceNotSticked = 0.0f;
		jumpButtonPressed = false;
		doJump = false;
		inputMoveDirection = MoveDirection.Stop;
		graphicsDisplacementController.Reset();
		graphicsDisplacementControllerAura.Reset();
		SetAllowMove(true);
		SetAllowJump(true);
		SetEnableDie(true);
		// Turning auto move off also sets canControl back to true through SetCanControl.
		SetAutoMove(false, MoveDirection.Stop);
		// In god mode, object collisions stay ignored after every reset.
		SetIgnoreObjectCollisions(gameWorldManager.IsGodModeActivated());
		SetIgnoreTerrainCollisions(false);
		currentTimeToPressJumpBeforeLand = 0.0f;
		currentIdleTimeBeforeAlternateIdle = 0.0f;
		hasDoneTransformSound1 = hasDoneTransformSound2 = hasDoneTransformSound3 = false;
		// The base reset runs last, after all of this class's flags are cleared.
		base.Reset();
		}

	public void DoTransform()
	{
		// Only the states that check doTransform react: those handled by UpdateIdle, plus
		// IceStopLoop and IdleAfterBorder. Removing control at once sends Stop to physics so the
		// character halts while waiting.
		doTransform = true;
		SetCanControl(false);
	}
	
	public void DoIdleCold()
	{
		// Takes effect only from plain Idle, after idleTimeBeforeAlternateIdle seconds of it.
		doIdleCold = true;
	}
	
	public void DoIdleHot()
	{
		doIdleHot = true;
		}

	public void DoSneeze()
	{
		// Checked from Idle and IdleCold. It skips both the idle wait and the sneeze cooldown, and
		// entering Sneeze clears it.
		doSneeze = true;
	}

	public void DoLookAnimation()
	{
		// Picked up by UpdateIdle, IceStopLoop or IdleAfterBorder. Entering Look clears the flag,
		// and control returns when the Look animation finishes.
		doLookAnimation = true;
		SetCanControl(false);
		}

	public void SetIgnoreObjectCollisions(bool activated)
	{
		physicsComponent.SetIgnoreObjectsCollisions(activated);
		}

	public void SetIgnoreTerrainCollisions(bool activated)
	{
		physicsComponent.ignoreTerrainCollisions = activated;
	}
	
	public void SetAutoMove(bool activated, MoveDirection direction)
	{
		// canControl is set to the opposite of activated, so turning auto move off restores
		// control even if something else had removed it.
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

	// Do Teleport
	public void DoTeleportAppear(bool force)
	{
		// Without force, the flag waits for a state whose branch tests it; the states routed
		// through UpdateIdle do not. Entering TeleportAppearStart clears the flag, whether the
		// change is forced or not.
		doTeleportAppear = true;
		
		if (force)
		{
			ChangeState(LogicState.TeleportAppearStart);
		}
	}

	/// <summary>
	/// Same pattern as DoTeleportAppear: the flag is cleared when TeleportDisappear is entered.
	/// </summary>
	public void DoTeleportDisappear(bool force)
	{
		doTeleportDisappear = true;
		
		if (force)
		{
			ChangeState(LogicState.TeleportDisappear);
		}
	}

	// Set Color
	public void SetColor(Color c, string colorName)
	{
		// Sets the named shader property on the first material of the sprite's renderer and on the
		// first material of each direct child's renderer; deeper descendants are not visited.
		sprite.renderer.materials[0].SetColor(colorName, c);
		
		for (int i = 0; i < sprite.transform.GetChildCount(); ++i)
		{
			sprite.transform.GetChild(i).renderer.materials[0].SetColor(colorName, c);
		}
	}

	// Set Can Control
	public void SetCanControl(bool can)
	{
		// Removing control also resets stored input and pushes Stop to physics immediately, so the
		// character does not keep moving in the last input direction. Granting control does not
		// restore the old input.
		canControl = can;
		
		if (!canControl)
		{
			inputMoveDirection = MoveDirection.Stop;
			physicsComponent.SetNextMovement(inputMoveDirection);
		}
	}

	// Get Can Control
	public bool GetCanControl()
	{
		return canControl;
	}

	// Get Born Physics
	public VD_PhysicsCharacter GetBornPhysics()
	{
		return physicsComponent;
	}

	// Get Sprite Position
	public Vector3 GetSpritePosition()
	{
		// Returns the displaced sprite position from the controller, which can differ from the
		// physics body position.
		return graphicsDisplacementController.GetSpritePosition();
	}
	
	// Pause
	public override void Pause()
	{
		sprite.Pause();
		
		base.Pause();
	}
	
	// Unpause
	public override void Unpause()
	{
		sprite.Unpause();
		
		base.Unpause();
	}

	// Burning
	public void Burning(float perc)
	{
		// The same burning colour, from GetBurningColor(perc), is applied to both the body and the
		// aura.
		sprite.SetColor(gameWorldManager.GetBurningColor(perc));
		bornAura.SetAuraBurningColor(gameWorldManager.GetBurningColor(perc));
		}

	// Init
	public override void Initialize()
	{
		// The order matters. The BornAura, BornPhysics and BornSprite children are found and
		// initialised first, the displacement controllers are built from them, and the normal
		// height is read from the already-initialised physics.
		hudManager = VD_HudManager.Instance;
		inputManager = VD_InputManager.Instance;
		hudLoading = VD_HudLoading.Instance;
		bornAuraSprite = transform.FindChild("BornAura").GetComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas)) as VD_GraphicsSpriteWithMultipleAtlas;
		bornAura = transform.FindChild("BornAura").GetComponent(typeof(VD_LogicBornAura)) as VD_LogicBornAura;
		// SendMessage with DontRequireReceiver calls Initialize on the child if it has one, and is
		// silent otherwise.
		bornAura.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
		physicsComponent = transform.FindChild("BornPhysics").GetComponent(typeof(VD_PhysicsCharacter)) as VD_PhysicsCharacter;
		physicsComponent.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
		sprite = transform.FindChild("BornSprite").GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
		graphicsDisplacementController = new VD_GraphicsDisplacementController();
		graphicsDisplacementController.Initialize(physicsComponent, sprite);
		graphicsDisplacementControllerAura = new VD_GraphicsDisplacementController();
		// The aura follows the same physics body as the body sprite, offset by 0.2 along z.
		graphicsDisplacementControllerAura.Initialize(physicsComponent, bornAuraSprite, new Vector3(0.0f, 0.0f, 0.2f));
		SetColor(subtractColor, "_SubstractFusionColor");
		
		// For example, a physics height of 2.0 with the default ratio of 0.5 gives a stuck height
		// of 1.0.
		physicsHeightWhenNotSticked = physicsComponent.GetHeight();
		physicsHeightWhenSticked = physicsHeightWhenNotSticked * physicsHeightWhenNotStickedRatio;
		
		base.Initialize();
		// The z coordinate is forced to the world's bornZ after the base initialisation, keeping x
		// and y.
		transform.position = new Vector3(transform.position.x, transform.position.y, gameWorldManager.bornZ);
		}

	protected virtual void SetAnimation(string animation, bool isLookingRight, bool reverseAnimation)
	{
		// Both sprites always get the same animation, facing and direction, so the aura mirrors
		// the body.
		sprite.SetAnimation(animation, isLookingRight, reverseAnimation);
		bornAuraSprite.SetAnimation(animation, isLookingRight, reverseAnimation);
		}
	
	// Set Animation
	protected virtual void SetAnimation(string animation, bool isLookingRight)
	{
		// Plays forwards; the three-argument overload allows reversed playback.
		SetAnimation(animation, isLookingRight, false);
	}

	// Is Hud
	public VD_HudLoading isHudLoading()
	{
		return hudLoading;
	}

	// Set Position
	public void SetInitialPosition(Vector3 position)
	{
		// Moves the body without collision checks, so it can place the character at a spawn point
		// regardless of nearby geometry.
		physicsComponent.SetPositionWithoutDetectingCollisions(position);
	}

	// Get Aura
	public VD_LogicBornAura GetAura()
	{
		return bornAura;
	}

	// Set Get Color State
	public void SetGetColorState(bool activate)
	{
		// Enabling also stops the character. Disabling only clears the flag; the LearnColor state
		// then returns to Idle on its next update.
		learnColor = activate;
		
		if (learnColor)
		{
			Stop();
		}
	}
	
	// Set Story Telling State
	public void SetStoryTellingState(bool activate, bool force)
	{
		// Control is removed while the mode is active. Without force, the next state that checks
		// the flag switches to StoryTellingMode. On exit, that state turns gravity back on and
		// goes to Fall.
		inStoryTellingMode = activate;
		SetCanControl(!inStoryTellingMode);
		
		if (force)
		{
			ChangeState(LogicState.StoryTellingMode);
		}
    }
	
	// Next Land is Crash
	public virtual void NextLandIsCrash()
	{
		// Control is removed until the crash animation ends, where the Crash state restores it.
		nextLandIsCrash = true;
		SetCanControl(false);
	}
	
	// Acelerometer Can Reset Cancel Jump
	public bool AcelerometerCanResetCancelJump()
	{
		// False while airborne in Fall, JumpTop or Bouncing; true in every other state.
		return currentState != LogicState.Fall && currentState != LogicState.JumpTop && currentState != LogicState.Bouncing;
	}
	
	// Check Sliding
	private bool CheckSliding()
	{
		// Both conditions must hold: physics reports sliding, and it has lasted longer than
		// timeToActivateSlidingState.
		return physicsComponent.IsSliding() && physicsComponent.timeSliding > timeToActivateSlidingState;
	}
	
	// Update Idle
	protected LogicState UpdateIdle()
	{
		// The sneeze cooldown counts down on every call, before any early return, and is clamped
		// at zero rather than going negative.
		currentTimeBetweenSneeze -= Time.deltaTime;
		if (currentTimeBetweenSneeze <= 0.0f) currentTimeBetweenSneeze = 0.0f;
		
		// Checks run in priority order: death and removal requests come first, then sticking,
		// sliding and falling, then jump and move input, and finally the idle variations. The
		// first match wins.
		if (isDead)
		{
			return LogicState.Die;
		}
		
		if (doTransform)
		{
			return LogicState.DoTransformStart;
		}
		
		if (doLookAnimation)
		{
			return LogicState.Look;
		}
		
		// Falling out of the terrain kills only when dying is enabled. Otherwise the character
		// keeps evaluating the rest of the list.
		if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
		{
			return LogicState.DieByFalling;
		}
		
		if (learnColor)
		{
			return LogicState.LearnColor;
		}
		
		if (inStoryTellingMode)
		{
			return LogicState.StoryTellingMode;
		}
		
		if (physicsComponent.IsStickedNotFloor())
		{
			return LogicState.StickedStart;
		}
		
		if (CheckSliding())
		{
			return LogicState.SlideLoop;
		}
		
		// Airborne without having jumped means the character walked off an edge.
		if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
		{
			return LogicState.Fall;
		}
		
		if (jumpButtonPressed)
		{
			return LogicState.JumpStart;
		}
				
		// With move input, a direction change gives Turn and the same direction gives WalkStart.
		if (physicsComponent.HasTriedToMove() && physicsComponent.HasChangedDirection())
		{
			return LogicState.Turn;
		}
		
		if (physicsComponent.HasTriedToMove() && !physicsComponent.HasChangedDirection())
		{
			return LogicState.WalkStart;
		}
		
		if (physicsComponent.IsAtTerrainBorder())
		{
			return LogicState.IdleBorder;
		}
		
		// Still sliding on ice with non-zero x velocity plays the ice stopping loop instead of
		// standing idle.
		if (physicsComponent.IsOverIce())
		{
			if (physicsComponent.GetVelocity().x != 0.0f)
			{
				return LogicState.IceStopLoop;
			}
		}

		// A direction change without move input also turns.
		if (physicsComponent.HasChangedDirection())
		{
			return LogicState.Turn;
		}

		// CheckIfDoSneezeAuto is evaluated first, so a random number is drawn even while the
		// cooldown is still running.
		if (CheckIfDoSneezeAuto() && currentTimeBetweenSneeze <= 0.0f)
		{
			return LogicState.Sneeze;
		}
		
		// Idle means no change was requested. The idle variant states map it back to themselves.
		return LogicState.Idle;
	}
	
	private bool CheckIfDoSneezeAuto()
	{
		// True only in Cold or VeryCold levels, and then with probability autoSneezePerc, since
		// Random.value lies between 0 and 1.
		return (gameWorldManager.GetLevelTemperature () == LevelTemperature.VeryCold || 
		        gameWorldManager.GetLevelTemperature () == LevelTemperature.Cold) && 
		        Random.value < autoSneezePerc;
	}
	
	// Update Normal Idle
	protected virtual LogicState UpdateNormalIdle()
	{
		// Wraps UpdateIdle with the behaviour specific to plain Idle: the alternate-idle timer,
		// the cold and hot variants, requested sneezes and blinking.
		LogicState nextState = UpdateIdle ();
		
		if (nextState == LogicState.Idle)
		{
			currentIdleTimeBeforeAlternateIdle += Time.deltaTime;
			// The timer is clamped at its limit. With the default 1.5, it stops at 1.5 and the >=
			// test below holds from then on.
			if (currentIdleTimeBeforeAlternateIdle > idleTimeBeforeAlternateIdle)
			{
				currentIdleTimeBeforeAlternateIdle = idleTimeBeforeAlternateIdle;
			}
		}
		
		// Cold is tested before hot, so if both flags are set the cold idle plays.
		if (nextState == LogicState.Idle && doIdleCold && currentIdleTimeBeforeAlternateIdle >= idleTimeBeforeAlternateIdle)
		{
			return LogicState.IdleCold;
		}
		
		if (nextState == LogicState.Idle && doIdleHot && currentIdleTimeBeforeAlternateIdle >= idleTimeBeforeAlternateIdle)
		{
			return LogicState.IdleToHot;
		}
		
		// A requested sneeze needs neither the idle wait nor the sneeze cooldown.
		if (nextState == LogicState.Idle && doSneeze)
		{
			return LogicState.Sneeze;
		}
		
		if (nextState == LogicState.Idle)
		{
			// The blink countdown runs only while Idle is staying Idle. With timeBetweenBlinks at
			// 2.0, a blink starts after 2 s of uninterrupted idling.
			currentTimeBetweenLinksLeft -= Time.deltaTime;
			if (currentTimeBetweenLinksLeft <= 0.0f)
			{
				return LogicState.IdleBlink;
			}
		}
		
		return nextState;
	}

	// Update State
	protected override LogicState UpdateState()
	{
		// In god mode a death flag raised elsewhere is discarded before any state can act on it.
		if (isDead && gameWorldManager.IsGodModeActivated())
		{
			isDead = false;
		}
		
		// Each case returns the new state as soon as a test matches. Falling out of the switch
		// returns currentState, meaning no change.
		switch (currentState)
		{
			// JumpStart lasts while physics reports a jump. When the jump ends it goes to JumpTop;
			// when the start animation ends first it goes to JumpRising.
			case LogicState.JumpStart:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}

				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				// This is tested before the animation check, so a very short jump skips
				// JumpRising.
				if (!physicsComponent.isJumping)
				{
					return LogicState.JumpTop;
				}
				
				// The animation finished playing
				if (sprite.IsAnimationDone())
				{
					return LogicState.JumpRising;
				}
				
				// The character changed direction in mid-air while jumping
				if (physicsComponent.HasChangedDirection())
				{
					// Turning in mid-air replays the current animation with the new facing,
					// without leaving the state.
					SetAnimation("JumpStart", physicsComponent.isLookingRight);
				}
				
			break;
			
			// JumpTop is the apex and the landing phase. Bouncing is tested before touchdown, and
			// touchdown picks Crash or Landing from nextLandIsCrash.
			case LogicState.JumpTop:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}

				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.isBouncing)
				{
					return LogicState.Bouncing;
				}
				
				if (!physicsComponent.IsOnAir())
				{
					if (nextLandIsCrash)
					{
						return LogicState.Crash;
					}
					else
					{
						return LogicState.Landing;
					}
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}

				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}
				
				// The animation finished playing
				if (sprite.IsAnimationDone())
				{
					// If the apex animation ends while still airborne, the character moves to
					// Fall.
					return LogicState.Fall;
				}
				
				// The character changed direction in mid-air while jumping
				if (physicsComponent.HasChangedDirection())
				{
					SetAnimation("JumpTop", physicsComponent.isLookingRight);
				}
				
			break;
			
			// JumpRising has no landing test of its own; it hands over to JumpTop once physics
			// stops reporting a jump.
			case LogicState.JumpRising:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
				
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
								
				if (!physicsComponent.isJumping)
				{
					return LogicState.JumpTop;
				}
				
				// The character changed direction in mid-air while jumping
				if (physicsComponent.HasChangedDirection())
				{
					SetAnimation("JumpRising", physicsComponent.isLookingRight);
				}
				
			break;
			
			// Bouncing reuses the rising animation and returns to JumpTop when physics stops
			// bouncing.
			case LogicState.Bouncing:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}

				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (!physicsComponent.isBouncing)
				{
					return LogicState.JumpTop;
				}
				
				// The character changed direction in mid-air while jumping
				if (physicsComponent.HasChangedDirection())
				{
					SetAnimation("JumpRising", physicsComponent.isLookingRight);
				}
				
			break;
			
			// Turn waits for its animation before deciding. Jump and fall interrupt it
			// immediately.
			case LogicState.Turn:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}

				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}

				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				 
				// The animation finished playing
				if (sprite.IsAnimationDone() && lookingRightBeforeTurn != physicsComponent.isLookingRight)
				{
					// If the facing changed again during the turn, the turn animation restarts and
					// the state stays Turn. Like ChangeState, it passes the opposite of the
					// current facing.
					lookingRightBeforeTurn = physicsComponent.isLookingRight;
					SetAnimation("Turn", !physicsComponent.isLookingRight);
					return LogicState.Turn;
				}
				
				if (sprite.IsAnimationDone() && physicsComponent.HasTriedToMove() && !physicsComponent.HasChangedDirection())
				{
					return LogicState.WalkStart;
				}
				
				// After a turn on ice with leftover x velocity and no input, the character goes
				// into the ice stopping loop.
				if (sprite.IsAnimationDone() && !physicsComponent.HasTriedToMove() && physicsComponent.IsOverIce())
				{
					if (physicsComponent.GetVelocity().x != 0.0f)
					{
						return LogicState.IceStopLoop;
					}
				}
				
				if (sprite.IsAnimationDone() && !physicsComponent.HasTriedToMove())
				{
					return LogicState.Idle;
				}
				
			break;

			// Walk is the steady walking loop. Releasing input goes straight to Idle, and stepping
			// onto ice switches to IceWalkLoop.
			case LogicState.Walk:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
				
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				// Walking into something pushable starts the push sequence.
				if (physicsComponent.isPushingSomething)
				{
					return LogicState.PushStart;
				}
				
				if (physicsComponent.IsOverIce())
				{
					return LogicState.IceWalkLoop;
				}
				
				if (!physicsComponent.HasTriedToMove())
				{
					return LogicState.Idle;
				}
				
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
			break;
			
			// WalkStart plays the start-up animation and moves to Walk when it ends. Input release
			// and turns interrupt it.
			case LogicState.WalkStart:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
								
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				if (physicsComponent.isPushingSomething)
				{
					return LogicState.PushStart;
				}
				
				if (!physicsComponent.HasTriedToMove())
				{
					return LogicState.Idle;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				// The animation finished playing
				if (sprite.IsAnimationDone())
				{
					return LogicState.Walk;
				}
				
			break;
			
			// IceWalkStart is entered from IceStopLoop when input resumes. When its animation ends
			// it continues in IceWalkLoop if still on ice, otherwise in Walk.
			case LogicState.IceWalkStart:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
								
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				if (physicsComponent.isPushingSomething)
				{
					return LogicState.PushStart;
				}
				
				if (!physicsComponent.HasTriedToMove())
				{
					return LogicState.Idle;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				// The animation finished playing
				if (sprite.IsAnimationDone() && !physicsComponent.IsOverIce())
				{
					return LogicState.Walk;
				}
				
				if (sprite.IsAnimationDone())
				{
					return LogicState.IceWalkLoop;
				}				
				
			break;
			
			// WalkEnd ends in Idle once its animation finishes, unless input resumes or the
			// character is still sliding on ice.
			case LogicState.WalkEnd:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
								
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				if (physicsComponent.HasTriedToMove() && physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				if (physicsComponent.HasTriedToMove() && !physicsComponent.HasChangedDirection())
				{
					return LogicState.Walk;
				}
				
				if (physicsComponent.IsOverIce())
				{
					if (physicsComponent.GetVelocity().x != 0.0f)
					{
						return LogicState.IceStopLoop;
					}
				}
				
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				// The animation finished playing
				if (sprite.IsAnimationDone())
				{
					return LogicState.Idle;
				}
				
			break;

			// Leaving the ice or releasing input both go through IceWalkEnd, not straight to Idle.
			case LogicState.IceWalkLoop:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
								
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}

				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				if (physicsComponent.isPushingSomething)
				{
					return LogicState.PushStart;
				}
				
				if (!physicsComponent.IsOverIce())
				{
					return LogicState.IceWalkEnd;
				}
				
				if (!physicsComponent.HasTriedToMove())
				{
					return LogicState.IceWalkEnd;
				}
				
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
			break;

			// IceWalkEnd waits for its animation. Then, without input, it goes to Idle if off ice
			// or stationary, or to IceStopLoop if still sliding.
			case LogicState.IceWalkEnd:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
								
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}

				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				if (physicsComponent.isPushingSomething)
				{
					return LogicState.PushStart;
				}
				
				// The animation finished playing
				if (sprite.IsAnimationDone() && physicsComponent.HasTriedToMove() && physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				// The animation finished playing
				if (sprite.IsAnimationDone() && physicsComponent.HasTriedToMove() && !physicsComponent.HasChangedDirection())
				{
					return LogicState.Walk;
				}
				
				// With a stationary character on ice this branch returns Idle, so the branch below
				// only sees moving characters on ice.
				if (sprite.IsAnimationDone() && !physicsComponent.HasTriedToMove())
				{
					if (!physicsComponent.IsOverIce() || physicsComponent.GetVelocity().x == 0.0f)
					{
						return LogicState.Idle;
					}
				}
				
				if (sprite.IsAnimationDone() && !physicsComponent.HasTriedToMove() && physicsComponent.IsOverIce())
				{
					if (physicsComponent.GetVelocity().x != 0.0f)
					{
						return LogicState.IceStopLoop;
					}
				}
				
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
							
			break;

			// IceStopLoop also accepts transform and look requests, like UpdateIdle. It ends in
			// IceStopEnd once input is gone and the character is off the ice or stationary.
			case LogicState.IceStopLoop:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
				
				if (doTransform)
				{
					return LogicState.DoTransformStart;
				}
				
				if (doLookAnimation)
				{
					return LogicState.Look;
				}
				
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				if (physicsComponent.isPushingSomething)
				{
					return LogicState.PushStart;
				}
				
				if (physicsComponent.HasTriedToMove() && physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				// Resuming input in the same direction goes through IceWalkStart, not WalkStart.
				if (physicsComponent.HasTriedToMove() && !physicsComponent.HasChangedDirection())
				{
					return LogicState.IceWalkStart;
				}
				
				if (!physicsComponent.IsOverIce() && !physicsComponent.HasTriedToMove())
				{
					return LogicState.IceStopEnd;
				}
				
				if (!physicsComponent.HasTriedToMove())
				{
					if (physicsComponent.GetVelocity().x == 0.0f)
					{
						return LogicState.IceStopEnd;
					}
				}
				
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
			break;
			
			// IceStopEnd ends in Idle when its animation finishes. Pushing is tested here before
			// falling and jumping.
			case LogicState.IceStopEnd:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
				
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.isPushingSomething)
				{
					return LogicState.PushStart;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				if (physicsComponent.HasTriedToMove() && physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				if (physicsComponent.HasTriedToMove() && !physicsComponent.HasChangedDirection())
				{
					return LogicState.WalkStart;
				}
				
				if (sprite.IsAnimationDone())
				{
					return LogicState.Idle;
				}
				
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
			break;
			
			case LogicState.Idle:
				// Idle delegates all of its logic to UpdateNormalIdle.
				return UpdateNormalIdle();
			
			// IdleToHot keeps playing while UpdateIdle reports Idle, and moves on to IdleHot when
			// the animation ends.
			case LogicState.IdleToHot:
				LogicState nextState = UpdateIdle();
				
				if (nextState == LogicState.Idle)
				{
					if (sprite.IsAnimationDone())
					{
						return LogicState.IdleHot;
					}
					return LogicState.IdleToHot;
				}
				
				// Walk input during the transition goes through HotToIdle only once the animation
				// has reached minFrameToSwitchAnimationIdleToHot. With the default 4, input on
				// frame 3 goes straight to WalkStart, while input on frame 4 plays HotToIdle
				// first.
				if (nextState == LogicState.WalkStart && sprite.GetCurrentFrame() >= minFrameToSwitchAnimationIdleToHot)
				{
					return LogicState.HotToIdle;
				}
				
				return nextState;
			
			// HotToIdle works like WalkStart: when its animation ends the character is walking,
			// and releasing input returns to Idle.
			case LogicState.HotToIdle:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
				
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				if (physicsComponent.isPushingSomething)
				{
					return LogicState.PushStart;
				}
				
				if (!physicsComponent.HasTriedToMove())
				{
					return LogicState.Idle;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				// The animation finished playing
				if (sprite.IsAnimationDone())
				{
					return LogicState.Walk;
				}
				
			break;
			
			// Sneeze keeps playing while nothing else is requested and returns to Idle when the
			// animation ends.
			case LogicState.Sneeze:
				LogicState nextState2 = UpdateIdle();
				
				if (nextState2 == LogicState.Idle)
				{
					if (sprite.IsAnimationDone())
					{
						return LogicState.Idle;
					}
					return LogicState.Sneeze;
				}
				else
				{
					// Leaving the sneeze early stops its sound effect so it does not play on into
					// the next state.
					gameWorldManager.StopFx("BORN_SNEEZE", GetFxGameObject (), true);
				}
				
				return nextState2;
			
			// After a blink the character returns to Idle. Entering Idle from IdleBlink keeps the
			// alternate-idle timer, so blinks do not delay the cold or hot idle.
			case LogicState.IdleBlink:
				LogicState nextState3 = UpdateIdle();
				
				if (nextState3 == LogicState.Idle)
				{
					if (sprite.IsAnimationDone())
					{
						return LogicState.Idle;
					}
					return LogicState.IdleBlink;
				}
				
				return nextState3;
			
			// IdleHot has no end of its own. Walk input leaves through HotToIdle, and any other
			// UpdateIdle result is used as is.
			case LogicState.IdleHot:
				LogicState nextState4 = UpdateIdle();
				
				if (nextState4 == LogicState.Idle)
				{
					return LogicState.IdleHot;
				}
				
				if (nextState4 == LogicState.WalkStart)
				{
					return LogicState.HotToIdle;
				}
				
				return nextState4;
			
			
			// IdleCold stays until something else happens. A requested sneeze goes to Sneeze, then
			// to Idle, which resets the alternate-idle timer; after another 1.5 s by default,
			// IdleCold starts again.
			case LogicState.IdleCold:
				LogicState nextState5 = UpdateIdle();
				
				if (nextState5 == LogicState.Idle && doSneeze)
				{
					return LogicState.Sneeze;
				}
				
				if (nextState5 == LogicState.Idle)
				{
					return LogicState.IdleCold;
				}
				
				return nextState5;
			
			// IdleAfterBorder follows IdleBorder and plays the Idle animation. When that animation
			// ends it becomes plain Idle, which starts the blink and alternate-idle timers.
			case LogicState.IdleAfterBorder:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
				
				if (doTransform)
				{
					return LogicState.DoTransformStart;
				}
				
				if (doLookAnimation)
				{
					return LogicState.Look;
				}
				
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				if (physicsComponent.HasTriedToMove() && physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				if (physicsComponent.HasTriedToMove() && !physicsComponent.HasChangedDirection())
				{
					return LogicState.WalkStart;
				}
				
				if (physicsComponent.IsOverIce())
				{
					if (physicsComponent.GetVelocity().x != 0.0f)
					{
						return LogicState.IceStopLoop;
					}
				}
				
				if (physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				// The animation finished playing
				if (sprite.IsAnimationDone())
				{
					return LogicState.Idle;
				}
				
			break;
			
			// IdleBorder stays only while the character is at a terrain border and the border
			// animation is unfinished. Otherwise it always continues as IdleAfterBorder.
			case LogicState.IdleBorder:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
								
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				if (physicsComponent.HasTriedToMove() && physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				if (physicsComponent.HasTriedToMove() && !physicsComponent.HasChangedDirection())
				{
					return LogicState.WalkStart;
				}
				
				if (physicsComponent.IsAtTerrainBorder() && !sprite.IsAnimationDone())
				{
					return LogicState.IdleBorder;
				}
				
				return LogicState.IdleAfterBorder;
			
			// Landing allows an immediate jump or bounce. After the animation, a facing change
			// during the landing leads to Turn, and the same facing leads to Idle.
			case LogicState.Landing:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}

				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (physicsComponent.isBouncing)
				{
					return LogicState.Bouncing;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				// The animation finished playing and the character is looking in a diferent direction
				if (sprite.IsAnimationDone() && wasLookingRightWhenStartedLanding != physicsComponent.isLookingRight)
				{
					return LogicState.Turn;
				}
				
				if (sprite.IsAnimationDone() && physicsComponent.IsOverIce() && wasLookingRightWhenStartedLanding == physicsComponent.isLookingRight)
				{
					return LogicState.Idle;
				}
				
				// The animation finished playing and the character is looking the same
				if (sprite.IsAnimationDone() && wasLookingRightWhenStartedLanding == physicsComponent.isLookingRight)
				{
					return LogicState.Idle;
				}
				
			break;

			// Control, removed on entering Crash, comes back only once the crash animation has
			// finished. This check runs before every exit test.
			case LogicState.Crash:
				// Check if character died
				if (sprite.IsAnimationDone())
				{
					SetCanControl(true);
				}
				
				if (isDead)
				{
					return LogicState.Die;
				}

				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (physicsComponent.isBouncing)
				{
					return LogicState.Bouncing;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				// The animation finished playing and the character is looking in a diferent direction
				if (sprite.IsAnimationDone() && physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}

				if (sprite.IsAnimationDone() && physicsComponent.IsOverIce() && !physicsComponent.HasChangedDirection())
				{
					return LogicState.Idle;
				}
				
				// The animation finished playing not changed direction
				if (sprite.IsAnimationDone() && !physicsComponent.HasChangedDirection())
				{
					return LogicState.Idle;
				}
				
			break;
			
			// Fall lands only when physics reports ground and the bounce was not cancelled. With a
			// cancelled bounce the state stays Fall for that update.
			case LogicState.Fall:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}

				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (physicsComponent.isBouncing)
				{
					return LogicState.Bouncing;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (!physicsComponent.IsOnAir())
				{
					// A jump buffered shortly before touchdown is used at once, going straight
					// back into JumpStart without a landing animation.
					if (jumpButtonPressed && !physicsComponent.CancelledBounce())
					{
						return LogicState.JumpStart;
					}
					else if (!jumpButtonPressed && !physicsComponent.CancelledBounce())
					{
						if (autoMoveActivated)
						{
							return LogicState.Walk;
						}
						if (nextLandIsCrash)
						{
							return LogicState.Crash;
						}
						else
						{
							return LogicState.Landing;
						}
					}
				}
				
				// The character changed direction in mid-air while falling
				if (physicsComponent.HasChangedDirection())
				{
					SetAnimation("Fall", physicsComponent.isLookingRight);
				}
				
			break;
			
			// SlideLoop ends through SlideStop when physics stops sliding. Going airborne while
			// not jumping leads to Fall.
			case LogicState.SlideLoop:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
								
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}				
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (!physicsComponent.IsSliding())
				{
					return LogicState.SlideStop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				break;
			
			// SlideStop plays the stop animation in the direction recorded for the slide. When it
			// ends, it goes to Idle, or to Turn if the direction changed.
			case LogicState.SlideStop:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
								
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}				
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}

				if (physicsComponent.isBouncing)
				{
					return LogicState.Bouncing;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				if (physicsComponent.HasTriedToMove() && physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				
				if (physicsComponent.HasTriedToMove() && !physicsComponent.HasChangedDirection())
				{
					return LogicState.WalkStart;
				}
				
				if (sprite.IsAnimationDone() && physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}

				if (sprite.IsAnimationDone() && !physicsComponent.HasChangedDirection())
				{
					return LogicState.Idle;
				}
				
			break;
			
			// PushStart moves into PushLoop when its animation ends. If the character stops
			// pushing first, it goes to Turn or PushEnd.
			case LogicState.PushStart:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
								
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}

				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}

				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				// The character stopped pushing the box
				if (!physicsComponent.isPushingSomething && physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				if (!physicsComponent.isPushingSomething && !physicsComponent.HasChangedDirection())
				{
					return LogicState.PushEnd;
				}
				
				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				// The animation finished playing
				if (sprite.IsAnimationDone())
				{
					return LogicState.PushLoop;
				}
				
			break;

			// PushLoop ends at a terrain border, or when pushing stops. With a change of direction
			// it goes to Turn; otherwise it plays PushEnd.
			case LogicState.PushLoop:
				// Check if character died
				if (isDead)
				{
					return LogicState.Die;
				}
								
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					return LogicState.JumpStart;
				}
				
				// The character stopped pushing the box
				if (!physicsComponent.isPushingSomething && physicsComponent.HasChangedDirection())
				{
					return LogicState.Turn;
				}
				if (physicsComponent.IsAtTerrainBorder() || (!physicsComponent.isPushingSomething && !physicsComponent.HasChangedDirection()))
				{
					return LogicState.PushEnd;
				}
				
			break;
			
			// Entering PushEnd while grounded disables input movement. Every exit branch other
			// than the two teleport ones calls EnableInputMovement before leaving.
			case LogicState.PushEnd:
				// Check if character died
				if (isDead)
				{
					physicsComponent.EnableInputMovement();
					return LogicState.Die;
				}
								
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					physicsComponent.EnableInputMovement();
					return LogicState.DieByFalling;
				}

				if (learnColor)
				{
					physicsComponent.EnableInputMovement();
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					physicsComponent.EnableInputMovement();
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					physicsComponent.EnableInputMovement();
					return LogicState.StickedStart;
				}
				
				if (CheckSliding())
				{
					physicsComponent.EnableInputMovement();
					return LogicState.SlideLoop;
				}
				
				if (physicsComponent.IsOnAir() && !physicsComponent.isJumping)
				{
					physicsComponent.EnableInputMovement();
					return LogicState.Fall;
				}
				
				if (jumpButtonPressed)
				{
					physicsComponent.EnableInputMovement();
					return LogicState.JumpStart;
				}
				
				// The animation finished playing and the character is looking in a diferent direction
				if (sprite.IsAnimationDone() && physicsComponent.isLookingRight != pushStartLookingRight)
				{
					physicsComponent.EnableInputMovement();
					return LogicState.Turn;
				}
				
				// The animation finished playing and the character is looking the same
				if (sprite.IsAnimationDone() && physicsComponent.isLookingRight == pushStartLookingRight)
				{
					physicsComponent.EnableInputMovement();
					return LogicState.Idle;
				}
				
			break;
			
			// Die stays in place until its animation ends. Then the sprite is hidden and the world
			// is reset to the last checkpoint.
			case LogicState.Die:
				// Check if animations is done to restart
				if (sprite.IsAnimationDone())
				{
					sprite.Disable();
					gameWorldManager.ResetAndReturnToLastCheckPoint(true);
				}
				
			break;
			
			case LogicState.LearnColor:
				// LearnColor has no other exit. It waits for SetGetColorState(false).
				if (!learnColor)
				{
					return LogicState.Idle;
				}
				
			break;
			
			case LogicState.StoryTellingMode:
				// Gravity, switched off when the mode was entered, is restored before falling.
				if (!inStoryTellingMode)
				{
					physicsComponent.affectedByGravity = true;
					return LogicState.Fall;
				}
			break;
			
			case LogicState.DieByFalling:
				// DieByFalling requests the checkpoint reset on each update it spends in this
				// state.
				gameWorldManager.ResetAndReturnToLastCheckPoint(true);
			break;
			
			// StickedStart plays the sticking animation. The early exits restore the normal
			// collider height, passing Direction.Roof, undoing the reduction made when the state
			// was entered.
			case LogicState.StickedStart:			
				if (isDead)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.Die;
				}
				
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.DieByFalling;
				}
				
				if (doTeleportAppear)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.TeleportDisappear;
				}
				
				if (learnColor)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.LearnColor;
				}
				
				if (inStoryTellingMode)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.isJumping)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.JumpRising;
				}
								
				if (!physicsComponent.IsStickedNotFloor())
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.Fall;
				}
				
				// When the start animation ends, the side recorded on entry must still be stuck;
				// otherwise the character falls.
				if (sprite.IsAnimationDone())
				{
					switch (stickedStartDirection)
					{
							case Direction.Roof:
								if (!physicsComponent.isStickedToTop)
								{
									return LogicState.Fall;
								}
							break;

							case Direction.Left:
								if (!physicsComponent.isStickedToLeft)
								{
									return LogicState.Fall;
								}
							break;

							case Direction.Right:
								if (!physicsComponent.isStickedToRight)
								{
									return LogicState.Fall;
								}
							break;
					}

					return LogicState.StickedLoop;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					timeSinceNotSticked = 0.0f;
				}
				
			break;
			
			case LogicState.StickedLoop:
				// A jump press while stuck is handed to physics through UnStick. When physics
				// reports isJumping, the character leaves for JumpRising with the normal collider
				// height.
				if (jumpButtonPressed)
				{
					physicsComponent.UnStick();
				}
				
				if (isDead)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.Die;
				}
				
				if (physicsComponent.IsOverOutOfTerrainElapsedTime() && enableDie)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.DieByFalling;
				}
				
				if (learnColor)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.LearnColor;
				}
				
				if (doTeleportAppear)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.TeleportAppearStart;
				}
				
				if (doTeleportDisappear)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.TeleportDisappear;
				}
				
				if (inStoryTellingMode)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.StoryTellingMode;
				}
				
				if (physicsComponent.isJumping)
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.JumpRising;
				}
				
				if (!physicsComponent.IsStickedNotFloor())
				{
					physicsComponent.ChangeColliderHeight(physicsHeightWhenNotSticked, Direction.Roof, true);
					return LogicState.Fall;
				}
				
				if (physicsComponent.IsStickedNotFloor())
				{
					timeSinceNotSticked = 0.0f;
				}
				
			break;
			
			// TeleportDisappear has no exit of its own.
			case LogicState.TeleportDisappear:
			break;
			case LogicState.TeleportAppear:
				// Once the appear animation ends, physics, gravity and control come back together
				// and the character starts in Fall.
				if (sprite.IsAnimationDone())
				{
					physicsComponent.Enable();
					physicsComponent.affectedByGravity = true;
					SetCanControl(true);
					return LogicState.Fall;
				}
				
			break;
			case LogicState.TeleportAppearStart:
				// TeleportAppearStart moves on to TeleportAppear when its animation ends.
				if (sprite.IsAnimationDone())
				{
					return LogicState.TeleportAppear;
				}
			break;
			
			case LogicState.DoTransform:
				// The else-if chain plays at most one transform sound per update. With frames 3
				// and 6 for sounds 1 and 2, jumping straight to frame 7 plays sound 1 on that
				// update and sound 2 on the next.
				if (!hasDoneTransformSound1 && sprite.GetCurrentFrame() >= transformFrameSound1)
				{
					hasDoneTransformSound1 = true;
					gameWorldManager.PlayFx("Born_crash", GetFxGameObject (), true);
				}
				else if (!hasDoneTransformSound2 && sprite.GetCurrentFrame() >= transformFrameSound2)
				{
					hasDoneTransformSound2 = true;
					gameWorldManager.PlayFx("Born_crash", GetFxGameObject (), true);
				}
				else if (!hasDoneTransformSound3 && sprite.GetCurrentFrame() >= transformFrameSound3)
				{
					hasDoneTransformSound3 = true;
					gameWorldManager.PlayFx("Teleport", GetFxGameObject (), true);
				}
		
				if (sprite.IsAnimationDone())
				{
					return LogicState.TransformDone;
				}
			break;
			
			// DoTransformStart moves on to DoTransform when its animation ends.
			case LogicState.DoTransformStart:
				if (sprite.IsAnimationDone())
				{
					return LogicState.DoTransform;
				}
			break;
			
			// TransformDone has no exit.
			case LogicState.TransformDone:
			break;
			
			case LogicState.Look:
				// When the look animation ends, control returns and the character idles.
				if (sprite.IsAnimationDone())
				{
					SetCanControl(true);
					return LogicState.Idle;
				}
			break;
			
			default:
				Debug.Log ("ERROR " + name + " State not recognized!");
			break;
		}

		return (currentState);
	}
	
	// Update Logic
	public override void UpdateLogic()
	{
		// Runs the base update first, then lines the sprites up with the physics body.
		base.UpdateLogic();
		
		graphicsDisplacementController.UpdateDisplacement();
		graphicsDisplacementControllerAura.UpdateDisplacement();
		
		// The cancel-bounce request reaches physics for exactly one update.
		physicsComponent.SetCancelBounce(cancelBounce);
		cancelBounce = false;
		
		// The jump-buffer timer grows only up to its limit, so it cannot overflow while a jump is
		// not pending. A new press sets it back to zero.
		if (currentTimeToPressJumpBeforeLand <= timeToPressJumpBeforeLand)
		{
			currentTimeToPressJumpBeforeLand += Time.deltaTime;
		}
		
		// Reset button press
		if (physicsComponent.IsGrounded() || currentTimeToPressJumpBeforeLand >= timeToPressJumpBeforeLand || hudManager.GetHudMode () == HudMode.Accelerometer )
		{
			jumpButtonPressed = false;
		}
	}

	// Force Direction
	public void ForceDirection(MoveDirection direction)
	{
		// Ignored while control is off. Entering Idle, IdleBlink, IdleAfterBorder and Look uses it
		// to stop movement, and entering StickedStart uses it to set the facing.
		if (canControl)
		{
			physicsComponent.SetNextMovement(direction, 0.0f);
		}
	}

	// Move Character
	public void Move(MoveDirection direction)
	{
		if (canControl)
		{
			// Only stores the direction. UpdateBornMovements sends it to physics.
			inputMoveDirection = direction;
		}
	}
	
	/// <summary>
	/// Call it once per input pass. The tried-to flags describe only this call.
	/// </summary>
	public void UpdateBornMovements()
	{
		hasTriedToJump = false;
		hasTriedToMove = false;
		
		// Get Input direction
		if (autoMoveActivated)
		{
			physicsComponent.SetNextMovement(autoMoveDirection);
		}
		else if (allowMove)
		{
			hasTriedToMove = !(inputMoveDirection == MoveDirection.Stop);
			physicsComponent.SetNextMovement(inputMoveDirection);
		}
		else
		{
			inputMoveDirection = MoveDirection.Stop;
			physicsComponent.SetNextMovement(inputMoveDirection);
		}
		
		// Get Jump button
		if (doJump && canControl && allowJump)
		{
			jumpButtonPressed = true;
			hasTriedToJump = true;
			currentTimeToPressJumpBeforeLand = 0.0f;
			
			// This is only for debugging
			if (gameWorldManager.IsGodModeActivated())
			{
				physicsComponent.Jump();
			}
		}
		doJump = false;
	}
	
	// Spawn Jump Particles
	protected virtual void SpawnJumpParticles()
	{
		// The particle sits at the bottom centre, lowered by width × widthPercToCenterParticle, at
		// a fixed z of -6.65, with a size of half the width. For example, width 1.0 at bottom y =
		// 2.0 gives y = 1.95 and size 0.5.
		gameWorldManager.InitParticle(ParticleType.JumpStart, TextAnchor.UpperCenter, new Vector3(physicsComponent.GetBottomCenterPosition().x, physicsComponent.GetBottomCenterPosition().y - physicsComponent.GetWidth() * widthPercToCenterParticle, -6.65f), Quaternion.identity, physicsComponent.GetWidth() * 0.5f);
	}
	
	public bool HasTriedToJump()
	{
		return hasTriedToJump;
	}
	
	public bool HasTriedToMove()
	{
		return hasTriedToMove;
	}

	// Jump
	public void Jump()
	{
		// Only records the request; UpdateBornMovements checks it against canControl and
		// allowJump.
		if (canControl)
		{
			doJump = true;
		}
	}
	
	public void CancelBounce()
	{
		if (canControl)
		{
			cancelBounce = true;
		}
	}

	/// <summary>
	/// Clears the stored input and zeroes the physics velocity. It does not call SetNextMovement.
	/// </summary>
	public void Stop()
	{
		inputMoveDirection = MoveDirection.Stop;
		physicsComponent.SetVelocity(Vector3.zero);
	}
	
	// Reset Last Particle Position
	public virtual void ResetLastParticlesPosition()
	{
	}
	
	// Change State
	protected override void ChangeState(LogicState newState)
	{
		// The entry actions for newState run while currentState still holds the old state; the
		// Idle, JumpRising and Fall entries rely on that. ChangeBaseState is called last.
		switch (newState)
		{
			case LogicState.JumpStart:
				// Clearing the buffered press here stops one press from starting a second jump.
				jumpButtonPressed = false;
				SetAnimation("JumpStart", physicsComponent.isLookingRight);
				physicsComponent.Jump();
				SpawnJumpParticles();
				// The jump sound plays only if physics actually started the jump.
				if (physicsComponent.isJumping)
				{
					gameWorldManager.PlayFx("Born_Salto", GetFxGameObject (), true);	
				}
			break;

			case LogicState.JumpRising:
				jumpButtonPressed = false;
				// A jump out of a sticky surface plays the jump sound when the rise begins.
				if (currentState == LogicState.StickedLoop || currentState == LogicState.StickedStart)
				{
					gameWorldManager.PlayFx("Born_Salto", GetFxGameObject (), true);	
				}
				SetAnimation("JumpRising", physicsComponent.isLookingRight);
			break;

			case LogicState.JumpTop:
				jumpButtonPressed = false;
				SetAnimation("JumpTop", physicsComponent.isLookingRight);
			break;
			
			case LogicState.Bouncing:
				SetAnimation("JumpRising", physicsComponent.isLookingRight);
			break;

			case LogicState.Walk:
				SetAnimation("Walk", physicsComponent.isLookingRight);
			break;

			case LogicState.WalkStart:
				SetAnimation("WalkStart", physicsComponent.isLookingRight);
			break;
			
			case LogicState.IceWalkStart:
				// Ice walking starts with the IceStopEnd animation.
				SetAnimation("IceStopEnd", physicsComponent.isLookingRight);
			break;
			
			case LogicState.WalkEnd:
				SetAnimation("WalkEnd", physicsComponent.isLookingRight);
			break;

			case LogicState.Turn:
				lookingRightBeforeTurn = physicsComponent.isLookingRight;
				// The turn animation is played with the opposite of the current facing, and the
				// facing at the start of the turn is recorded.
				SetAnimation("Turn", !physicsComponent.isLookingRight);
			break;

			case LogicState.Idle:
				// Coming back from a blink keeps the alternate-idle timer. Arriving from any other
				// state restarts the 1.5 s wait.
				if (currentState != LogicState.IdleBlink)
				{
					currentIdleTimeBeforeAlternateIdle = 0.0f;
				}

				// Every entry into Idle restarts the blink countdown. With the default 2.0, the
				// next blink comes 2 s later unless something interrupts.
				currentTimeBetweenLinksLeft = timeBetweenBlinks;
				ForceDirection(MoveDirection.Stop);
				SetAnimation("Idle", physicsComponent.isLookingRight);
				break;
			
			case LogicState.IdleBlink:
				ForceDirection(MoveDirection.Stop);
				SetAnimation("IdleBlink", physicsComponent.isLookingRight);
			break;
			
			case LogicState.IdleCold:
				SetAnimation("ColdIdle", physicsComponent.isLookingRight);
			break;

			case LogicState.IdleHot:
				SetAnimation("HotIdle", physicsComponent.isLookingRight);
			break;
			
			case LogicState.Sneeze:
				// Starts the sneeze cooldown and consumes any sneeze request. With the default
				// 5.0, automatic sneezes are suppressed for 5 s.
				currentTimeBetweenSneeze = minimumTimeBetweenSneeze;
				
				doSneeze = false;
				SetAnimation("IdleSneeze", physicsComponent.isLookingRight);
				gameWorldManager.PlayFx("BORN_SNEEZE", GetFxGameObject (), true);
			break;
			
			case LogicState.IdleToHot:
				SetAnimation("IdleToHot", physicsComponent.isLookingRight);
			break;

			case LogicState.HotToIdle:
				SetAnimation("HotToIdle", physicsComponent.isLookingRight);
			break;

			case LogicState.IdleAfterBorder:
				ForceDirection(MoveDirection.Stop);
				SetAnimation("Idle", physicsComponent.isLookingRight);
			break;

			case LogicState.IdleBorder:
				// The border animation takes its facing from which border the character stands at,
				// not from isLookingRight.
				SetAnimation("IdleBorder", physicsComponent.isAtBorderLeft);
			break;

			case LogicState.Landing:
				wasLookingRightWhenStartedLanding = physicsComponent.isLookingRight;
				// The landing sound plays unless the floor under the character is Brown terrain.
				// With no terrain collision, it plays.
				if (!physicsComponent.collisionInfo.Floor.collisionWithTerrain.hasCollided || physicsComponent.collisionInfo.Floor.collisionWithTerrain.collisionColor != TerrainColor.Brown)
				{
					gameWorldManager.PlayFx("Born_Land", GetFxGameObject (), true);
				}
				SetAnimation("Land", physicsComponent.isLookingRight);
			break;
			
			case LogicState.Crash:
				nextLandIsCrash = false;
				if (!physicsComponent.collisionInfo.Floor.collisionWithTerrain.hasCollided || physicsComponent.collisionInfo.Floor.collisionWithTerrain.collisionColor != TerrainColor.Brown)
				{
					// The crash rumble is triggered only when the crash sound actually played. The
					// same Brown floor rule applies.
					if (gameWorldManager.PlayFx("Born_crash", GetFxGameObject (), true))
					{
						inputManager.ActivateRamble(RambleType.Crash, false, true, 0.0f);
					}
				}
				SetAnimation("BornCrash", physicsComponent.isLookingRight);
				SetCanControl(false);
			break;
			
			case LogicState.Fall:
				jumpButtonPressed = false;
				// Dropping off a sticky surface plays the jump sound.
				if (currentState == LogicState.StickedLoop || currentState == LogicState.StickedStart)
				{
					gameWorldManager.PlayFx("Born_Salto", GetFxGameObject (), true);
				}
				SetAnimation("Fall", physicsComponent.isLookingRight);
			break;
			
			case LogicState.SlideLoop:
				// Facing comes from the sign of the x velocity. Zero velocity counts as facing
				// left.
				SetAnimation("SlideLoop", (physicsComponent.GetVelocity().x > 0));
				lastSlideLoopWasRight = (physicsComponent.GetVelocity().x > 0);
			break;
			
			case LogicState.SlideStop:
				SetAnimation("SlideStop", lastSlideLoopWasRight);
			break;

			case LogicState.PushEnd:
				// Only a grounded PushEnd disables input and stops the character. UpdateState
				// re-enables input when it leaves the state.
				if (physicsComponent.IsGrounded())
				{
					physicsComponent.DisableInputMovement();
					Stop();
				}
				SetAnimation("PushEnd", pushStartLookingRight);
			break;

			case LogicState.PushStart:
				// PushLoop and PushEnd reuse this facing.
				pushStartLookingRight = physicsComponent.isLookingRight;
				SetAnimation("PushStart", pushStartLookingRight);
			break;
			
			case LogicState.PushLoop:
				SetAnimation("PushLoop", pushStartLookingRight);
			break;

			case LogicState.Die:
				// Smashed and Box share the smashed animation, and Sucked reuses the teleport-out
				// animation. Physics, gravity and control are all switched off until Reset.
				physicsComponent.SetForceUnattachAllParticles(true);
				gameWorldManager.PlayFx("Born_Die", GetFxGameObject (), true);
				switch (dieAnim)
				{
					case Dying.Sucked:
						SetAnimation("TeleportDisappear", physicsComponent.isLookingRight);
					break;
					
					case Dying.Smashed:
						SetAnimation("DieSmashed", physicsComponent.isLookingRight);
					break;
					
					case Dying.Box:
						SetAnimation("DieSmashed", physicsComponent.isLookingRight);
					break;
					
					default:
						SetAnimation("Die", physicsComponent.isLookingRight);
					break;
				}
				Stop();
				physicsComponent.Disable();
				physicsComponent.affectedByGravity = false;
				SetCanControl(false);
			break;
			
			case LogicState.LearnColor:
				Stop();
				SetAnimation("GetColor", physicsComponent.isLookingRight);
			break;
			
			case LogicState.StoryTellingMode:
				// Gravity is turned off and motion stopped for the duration of the mode.
				// StoryTellingMode turns gravity back on when it ends.
				SetAnimation("FallingCutScene", physicsComponent.isLookingRight);
				Stop();
				physicsComponent.affectedByGravity = false;
			break;
			
			case LogicState.DieByFalling:
				// Hiding the sprite here pairs with the checkpoint reset that DieByFalling
				// requests, and with Reset re-enabling the sprite.
				sprite.Disable();
			break;
			
			case LogicState.StickedStart:
				timeSinceNotSticked = 0.0f;
			
				// The roof is tested before left and before right. The side animations force a
				// direction through ForceDirection, which has no effect while control is off.
				if (physicsComponent.isStickedToTop)
				{
					SetAnimation("GlueTop", physicsComponent.isLookingRight);
					stickedStartDirection = Direction.Roof;
				}
				else if (physicsComponent.isStickedToLeft)
				{
					SetAnimation("GlueLeft", true);
					ForceDirection(MoveDirection.Left);
					stickedStartDirection = Direction.Left;
				}
				else if (physicsComponent.isStickedToRight)
				{
					SetAnimation("GlueRight", true);
					ForceDirection(MoveDirection.Right);
					stickedStartDirection = Direction.Right;
				}
				
				// The collider shrinks to physicsHeightWhenSticked, passing Direction.Floor. Exits
				// from the sticky states restore it, passing Direction.Roof.
				physicsComponent.ChangeColliderHeight(physicsHeightWhenSticked, Direction.Floor, false);
			break;
			
			case LogicState.StickedLoop:
				timeSinceNotSticked = 0.0f;
				// The loop animation matches whichever side physics currently reports, tested roof
				// first.
				if (physicsComponent.isStickedToTop)
				{
					SetAnimation("GlueTopLoop", physicsComponent.isLookingRight);
				}
				else if (physicsComponent.isStickedToLeft)
				{
					SetAnimation("GlueLeftLoop", true);
				}
				else if (physicsComponent.isStickedToRight)
				{
					SetAnimation("GlueRightLoop", true);
				}
			break;
			
			case LogicState.IceWalkLoop:
				SetAnimation("IceWalkLoop", physicsComponent.isLookingRight);
			break;
			
			case LogicState.IceWalkEnd:
				SetAnimation("IceWalkEnd", physicsComponent.isLookingRight);
			break;
			
			case LogicState.IceStopLoop:
				SetAnimation("IceStopLoop", physicsComponent.isLookingRight);
			break;
			
			case LogicState.IceStopEnd:
				SetAnimation("IceStopEnd", physicsComponent.isLookingRight);
			break;
			
			case LogicState.TeleportDisappear:
				// Physics is disabled and marked airborne, and control removed, until
				// TeleportAppear finishes. Clearing the flag here covers both forced and unforced
				// requests.
				gameWorldManager.PlayFx("Teleport", GetFxGameObject(), true);
				SetAnimation("TeleportDisappear", physicsComponent.isLookingRight);
				physicsComponent.affectedByGravity = false;
				Stop();
				physicsComponent.Disable();
				physicsComponent.SetOnAir();
				SetCanControl(false);
				doTeleportDisappear = false;
			break;
			case LogicState.TeleportAppearStart:
				gameWorldManager.PlayFx("Teleport", GetFxGameObject(), true);
				SetAnimation("TeleportAppearStart", physicsComponent.isLookingRight);
				physicsComponent.affectedByGravity = false;
				Stop();
				physicsComponent.Disable();
				physicsComponent.SetOnAir();
				SetCanControl(false);
				doTeleportAppear = false;
			break;
			case LogicState.TeleportAppear:
				SetAnimation("TeleportAppear", physicsComponent.isLookingRight);
			break;
			
			case LogicState.DoTransform:
				// The sound flags are rearmed so each of the three transform sounds plays once per
				// transform.
				hasDoneTransformSound1 = hasDoneTransformSound2 = hasDoneTransformSound3 = false;
				SetAnimation("TeleportDisappear", physicsComponent.isLookingRight);
				Stop();
				SetCanControl(false);
			break;
			case LogicState.DoTransformStart:
				// The transform start reuses the blink animation.
				SetAnimation("IdleBlink", physicsComponent.isLookingRight);
				Stop();
				SetCanControl(false);
			break;
			case LogicState.TransformDone:
			break;
			
			case LogicState.Look:
				// Consumes the look request and reuses the blink animation.
				doLookAnimation = false;
				ForceDirection(MoveDirection.Stop);
				SetAnimation("IdleBlink", physicsComponent.isLookingRight);
				break;
			
			default:
				Debug.Log ("ERROR " + name + " State not recognized! " + newState);
			break;
		}
		
		// The base state changes only after every entry action above has run.
		ChangeBaseState(newState);
	}
	
	/// <summary>
	/// Virtual so the final hand-off to the base class can be overridden.
	/// </summary>
	protected virtual void ChangeBaseState(LogicState	newState)
	{
		base.ChangeState(newState);
	}
	
	// Activate Die state
	private void ActivateDieState()
	{
		// Does nothing in god mode or while dying is disabled. Otherwise it marks death, which
		// UpdateState turns into Die, and blocks input manager control, own control and physics
		// movement.
		if (!gameWorldManager.IsGodModeActivated() && enableDie)
		{
			isDead = true;
			inputManager.DisableControl();
			SetCanControl(false);
			physicsComponent.SetCanMove(false);
		}
	}

	public void Paralize()
	{
		// Applies the same freeze as ActivateDieState without raising isDead, so the state machine
		// keeps its current state.
		if (!gameWorldManager.IsGodModeActivated() && enableDie)
		{
			inputManager.DisableControl();
			SetCanControl(false);
			physicsComponent.SetCanMove(false);
		}
	}

	public VD_Terrain GetCurrentTerrain()
	{
		return physicsComponent.GetCurrentTerrain();
		}

	// Kill Character
	public override void KillIt(Dying wayToDie)
	{
	// In god mode the whole kill is ignored, including the base call.
	if (!gameWorldManager.IsGodModeActivated())
	{
		// Dying.Box skips the death flag and dieAnim here but still reaches base.KillIt.
		if (wayToDie != Dying.Box)
		{
			ActivateDieState();
			// Stored for the Die entry in ChangeState, which runs later from UpdateState.
			dieAnim = wayToDie;
			}
		base.KillIt(wayToDie);
		}
	}
}
