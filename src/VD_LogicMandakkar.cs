/*
 * Drives a reusable flying enemy through a state machine: Disactivated, Spawn, ReachedPosition,
 * Patrolling, Attack, Crash, and back to Disactivated. UpdateState picks the next state each tick
 * from flags and sensors, and ChangeState runs the entry actions for the new state. All motion
 * goes through Move, which writes a velocity to the flying physics component. Enable marks the
 * object as recently enabled, and the Disactivated state uses that flag to start a new Spawn.
 * SetTargetPositionAfterSpawn must be called before that Spawn, because Spawn reads the target
 * position when it starts.
 */
using UnityEngine;

[RequireComponent(typeof(VD_PhysicsFlyingCharacter))]
[RequireComponent(typeof(VD_GraphicsSprite))]

public class VD_LogicMandakkar : VD_Logic {
	
	private VD_PhysicsFlyingCharacter physicsComponent;
	private VD_GraphicsSprite 		  sprite;
	private VD_PhysicsCharacter       physicsBorn;
	private VD_GameCamera	          cam;
	private VD_ScreenManager          screenManager;
		
	//Sas parameters
	
	public float chaseRangeFront = 50f;
	public float chaseRangeBack = 50f;
	public float chaseVisualHeightRange = 50f;
	
	private float moveToPositionSpeed;
	public float walkSpeed;
	public float moveToPositionSpeedBase = 80f;
	public float moveToPositionSpeedVariancePerc = 0.25f;
	private Vector3 spawnPosition;
	private Vector3 positionAfterSpawn;
	private VD_Quad bounds;
	private bool kamikazed;
	private Vector3 kamikazedDir;
	public float kamikazedSpeed = 40f;
	/// <summary>
	/// timeToDie counts down during Attack. Initialize copies its starting value, 3, into
	/// timeToDieNow, and each new Attack restores timeToDie from that copy.
	/// </summary>
	private float timeToDie = 3f;
	private float timeToDieNow;
	public float losingTarget = 1f;
	private VD_LogicMandakkar manLog;
	public float patrollingSpeed = 1f;
	/// <summary>
	/// Set by Enable and cleared on the first Spawn tick. While Disactivated, this flag is what
	/// triggers a respawn.
	/// </summary>
	private bool recentEnabled = true;
	private bool forceReachPosition;
	public float moveToPositionMargin;
	public float timeToAttack = 0.5f;
	private float totHeight;
	
	private float currentTimeToAttack = 0;
	
	public float zPosition = -5.85f;
	
	private VD_Quad seeRangeQuad;
	

	private bool isDead = false;

	/// <summary>
	/// Straight-line distance from spawn to target, taken once when Spawn starts.
	/// MoveToPositionAfterSpawn uses it as the reference for its slowdown.
	/// </summary>
	private float distanceBetweenTargetAndSpawn;
	
	private VD_RandomMove randomMove;
		
	public override void Initialize(){
		this.sprite = this.GetComponent(typeof(VD_GraphicsSprite)) as VD_GraphicsSprite;
		// Forces the sprite onto the configured depth, whatever z it was placed at.
		this.sprite.transform.position = new Vector3(this.sprite.transform.position.x, this.sprite.transform.position.y, this.zPosition);
		this.physicsComponent = this.GetComponent(typeof(VD_PhysicsFlyingCharacter)) as VD_PhysicsFlyingCharacter;
		this.cam = VD_GameCamera.Instance;
		this.screenManager = VD_ScreenManager.Instance;
		this.seeRangeQuad = new VD_Quad();
		this.RecalculateSeeRangeQuad();
		this.timeToDieNow = this.timeToDie;
		this.randomMove = this.GetComponent(typeof(VD_RandomMove)) as VD_RandomMove;
		base.Initialize();
		// The player physics is read last, after base.Initialize, from gameWorldManager.
		physicsBorn = this.gameWorldManager.GetBorn().GetBornPhysics();
	}
	
	public void SetTargetPositionAfterSpawn(Vector3 pos){
		this.positionAfterSpawn = pos;
	}
	
	public override void Pause() {
		this.sprite.Pause();
		this.randomMove.Pause();
		base.Pause();
	}
	
	public override void Unpause() {
		this.sprite.Unpause();
		this.randomMove.Unpause();
		base.Unpause();
	}
	
	/// <summary>
	/// The box is tested against the enemy position minus the player position, so a player to the
	/// right gives a negative x. Width is back + front, and the centre is shifted toward the facing
	/// side. Example: front 60, back 20, facing right: centre (20-60)/2 = -20, width 80. The box is
	/// only rebuilt here, in Initialize and in Enable, so turning around mid-flight does not update
	/// it.
	/// </summary>
	private void RecalculateSeeRangeQuad(){
		if ( !this.physicsComponent.isLookingRight ){
			this.seeRangeQuad.SetQuadParameters(new Vector3((-this.chaseRangeBack+this.chaseRangeFront) * 0.5f, 0, 0), this.chaseRangeBack+this.chaseRangeFront, this.chaseVisualHeightRange);
		} else {
			this.seeRangeQuad.SetQuadParameters(new Vector3(( this.chaseRangeBack-this.chaseRangeFront) * 0.5f, 0, 0), this.chaseRangeBack+this.chaseRangeFront, this.chaseVisualHeightRange);
		}
	}
	
	public void ActivateDieState(){
		this.isDead = true;
	}
	
	/// <summary>
	/// Returns true once the target is reached on both axes. The direction is fixed from spawn to
	/// target, not from the current position. When an axis passes its target, the enemy snaps to it
	/// and that axis is zeroed; the vector is not renormalised. Speed eases out: with s = 80 at
	/// half the distance, the modulator is 0.5² = 0.25, giving 8 + 18 = 26. At the start the speed
	/// is 80, and near the end it is 8.
	/// </summary>
	private bool MoveToPositionAfterSpawn() {
		if (Mathf.Abs(this.distanceBetweenTargetAndSpawn) < moveToPositionMargin){
			return true;
		}
		
		Vector3 dir = this.positionAfterSpawn - this.spawnPosition;
		dir.z = 0;
		dir.Normalize();
		
		bool xReached = false;
		bool yReached = false;
		
		float moveModulator;
		// Avoids dividing by a near-zero distance when moveToPositionMargin is zero or smaller.
		if (this.distanceBetweenTargetAndSpawn < 0.001f && this.distanceBetweenTargetAndSpawn > -0.001f){
			moveModulator = 0;
		}else{
			moveModulator = Vector3.Distance(this.positionAfterSpawn, this.transform.position)/this.distanceBetweenTargetAndSpawn;
		}
		
		moveModulator*=moveModulator;
      	
		
		if ((this.positionAfterSpawn.x >= this.spawnPosition.x && this.transform.position.x >= this.positionAfterSpawn.x)
		 || (this.positionAfterSpawn.x <= this.spawnPosition.x && this.transform.position.x <= this.positionAfterSpawn.x)){
			xReached = true;
			dir.x = 0;
			this.transform.position = new Vector3(this.positionAfterSpawn.x, this.transform.position.y, this.transform.position.z);
		}
		
		if ((this.positionAfterSpawn.y >= this.spawnPosition.y && this.transform.position.y >= this.positionAfterSpawn.y)
		 || (this.positionAfterSpawn.y <= this.spawnPosition.y && this.transform.position.y <= this.positionAfterSpawn.y)){
			yReached = true;
			dir.y = 0;
			this.transform.position = new Vector3(this.transform.position.x, this.positionAfterSpawn.y, this.transform.position.z);
		}
		
		this.Move(dir, this.moveToPositionSpeed*0.1f + (this.moveToPositionSpeed*moveModulator)*0.9f);
		
		return xReached && yReached;
		
	}
	
	private bool IsAtCameraScreen(){
		return this.screenManager.GetCurrentScreen().quadWithAddedSides.IsPointInsideQuad(new Vector2(this.transform.position.x, this.transform.position.y));
	}
	
	private bool IsCloseToCamera(){
		// Only the horizontal distance counts. The enemy is "close" when within half of
		// screenWidthFactorInPixels of the camera x.
		return Mathf.Abs(this.transform.position.x - this.cam.transform.position.x) <= this.screenManager.screenWidthFactorInPixels*0.5f;
	}
	
	public void ForceReachPosition(){
		this.forceReachPosition = true;
	}
	
	/// <summary>
	/// Returns the state for this tick. A state that differs from currentState is the one
	/// ChangeState handles.
	/// </summary>
	protected override LogicState UpdateState(){
		switch (this.currentState){
			case LogicState.Spawn:
				this.recentEnabled = false;
				if (this.isDead) return LogicState.Crash;
				// A collision during the flight in explodes the enemy. The rotation is set before
				// Crash so the explosion is oriented.
				if ( this.physicsComponent.collisionInfo.HasAnyCollision()) {RotateByDirection();return LogicState.Crash;}
				// forceReachPosition skips the remaining flight. Velocity and modifier are cleared
				// so the enemy does not drift past the target.
				if (this.forceReachPosition || this.MoveToPositionAfterSpawn()){
					this.physicsComponent.SetVelocity(Vector3.zero);
					this.physicsComponent.SetVelocityModifier(Vector3.zero);
					this.Move(Vector3.zero, 0);
					return LogicState.ReachedPosition;
				}
				break;
			case LogicState.Patrolling:
				if (isDead) return LogicState.Crash;
				// The attack timer only grows while the player stays in sight. Leaving sight
				// resets it, so 0.5 s of continuous sight is needed. Collisions are only checked
				// while the player is not seen.
				if (this.IsInSawRange(this.gameWorldManager.GetBornPosition())){
					this.currentTimeToAttack += Time.deltaTime;
					if (this.currentTimeToAttack >= this.timeToAttack){
						this.randomMove.enabled = false;
						return LogicState.Attack;
					}
				}else{
						if ( this.physicsComponent.collisionInfo.HasAnyCollision()) {RotateByDirection();return LogicState.Crash;}
					currentTimeToAttack = 0;
				}
				this.Move(this.randomMove.GetMoveDirection(), this.patrollingSpeed);
				break;
			case LogicState.Crash:
				if (this.sprite.IsAnimationDone()){
					return LogicState.Disactivated;
				}
				break;
			case LogicState.Attack:
				this.Move(this.kamikazedDir, this.kamikazedSpeed);
				// The charge lasts timeToDieNow seconds at most. Example: 3 s at 60 fps is about
				// 180 ticks before Crash.
				this.timeToDie = this.timeToDie - Time.deltaTime;
				if (this.isDead || this.timeToDie <= 0 || (this.physicsComponent.collisionInfo.HasAnyCollision())) {return LogicState.Crash; }
				// ChargeStart plays once, then ChargeLoop repeats whenever an animation finishes.
				if (this.sprite.IsAnimationDone()){
					this.sprite.SetAnimation("ChargeLoop");
				}
				break;
			case LogicState.ReachedPosition:
				// ReachedPosition lasts a single tick. Its entry action snaps the position, then
				// patrolling begins.
				return LogicState.Patrolling;
			case LogicState.Disactivated:
				// Waits here until Enable sets recentEnabled. The approach speed is re-rolled for
				// each respawn.
				if (this.recentEnabled){
					this.CalculateMoveToPositionSpeed();
					this.recentEnabled = false;
					this.randomMove.enabled = false;
					return LogicState.Spawn;
				}
				break;
		}
		return this.currentState;
	}

	protected override void ChangeState(LogicState newState){
		switch (newState){
			case LogicState.Attack:
				this.sprite.SetAnimation("ChargeStart");
				this.gameWorldManager.PlayFx("Mandakkar charges", this.GetFxGameObject());
				this.timeToDie = this.timeToDieNow;
				// The charge direction is fixed at attack start. The enemy does not steer toward
				// the player afterwards.
				this.kamikazedDir = CalculateMoveDirKamikazed();
			break;
			case LogicState.Crash:
				this.sprite.SetAnimation("Explode");
				this.gameWorldManager.PlayFx("Mandakkar crash", this.GetFxGameObject());
				// Physics is stopped so the explosion animation plays in place. Spawn turns it
				// back on.
				this.physicsComponent.Disable();
				this.physicsComponent.SetCanMove(false);
				this.physicsComponent.SetVelocity(Vector3.zero);
				break;
			case LogicState.Patrolling:
				this.currentTimeToAttack = 0;
				this.sprite.SetAnimation("Idle");
				this.randomMove.enabled = true;
				this.randomMove.Activate();
				break;
			case LogicState.ReachedPosition:
				this.forceReachPosition = false;
				this.sprite.SetAnimation("Idle");
				// Each arrival also lowers z by 0.1 from its current value.
				this.transform.position = new Vector3(positionAfterSpawn.x, positionAfterSpawn.y, this.transform.position.z-0.1f);
				break;
			case LogicState.Disactivated:
				this.SetDesactivated();
				break;
			case LogicState.Spawn:
				this.sprite.SetAnimation("Idle");
				this.kamikazed = false;
				// The current position becomes the start of the flight. positionAfterSpawn must
				// already hold the target.
				this.spawnPosition = this.transform.position;
				this.distanceBetweenTargetAndSpawn = Vector3.Distance(this.positionAfterSpawn, this.spawnPosition);
				this.randomMove.enabled = false;
				this.physicsComponent.SetCanMove(true);
				this.physicsComponent.Enable();
				break;
			default:
				break;
		}
		base.ChangeState (newState);
	}
	
	public void Move(Vector3 direction, float speed){
		// The factor 10 scales every speed. Example: patrollingSpeed 1 with a unit direction gives
		// a velocity of 10.
		this.physicsComponent.SetVelocity(direction*speed*10f);
	}
	
	/// <summary>
	/// The kamikazed flag makes the direction computed only once per life. Spawn, Enable and Reset
	/// clear it. The rotation turns the sprite's down side toward the player.
	/// </summary>
	public Vector3 CalculateMoveDirKamikazed(){
		
		if (!kamikazed){
			Vector3 playerDir;
			Vector3 positionPlayer = this.physicsBorn.GetCenterPosition();
			playerDir = positionPlayer - this.transform.position;
			playerDir.z = 0;
			playerDir.Normalize ();
			this.kamikazed = true;
				// FromToRotation from down to straight up has no unique axis, so a fixed 180° turn
				// about z is used instead.
				if(playerDir == Vector3.up){
					this.transform.rotation = Quaternion.Euler(new Vector3(0,0,180));
				}else{
					this.transform.rotation =Quaternion.FromToRotation(Vector3.down, playerDir);
				}
			return playerDir;
		}else{
			return kamikazedDir;
		}
	}
		
	/// <summary>
	/// Always false while the player is in the Die state. In camera modes other than the two
	/// checked, the camera test counts as passed, so only the sight box decides.
	/// </summary>
	private bool IsInSawRange (Vector3 preyPosition)
	{
		if (this.gameWorldManager.GetBorn().GetCurrentState() == LogicState.Die) return false;
		bool sawCamera = true;
		
		if (this.cam.GetCameraMode() == CameraMode.CameraNormal) sawCamera = this.IsAtCameraScreen();
		else if (this.cam.GetCameraMode() == CameraMode.CameraVoid) sawCamera = this.IsCloseToCamera();
		
		bool sawPlayer = this.seeRangeQuad.IsPointInsideQuad(this.transform.position-preyPosition);
		
		return sawCamera && sawPlayer;
	}
	
	/// <summary>
	/// Hides the enemy and stops its physics, but leaves isDead and the other flags for Reset or
	/// Enable.
	/// </summary>
	private void SetDesactivated(){
		this.renderer.enabled = false;
		this.physicsComponent.Disable();
		this.kamikazedDir = Vector3.zero;
	}
	
	public void Disable(){
		this.ChangeState(LogicState.Disactivated);
	}
	
	public bool IsRecentCreated(){
		return this.recentEnabled;
	}
	
	/// <summary>
	/// Readies a deactivated enemy for reuse. The physics position is synced without collision
	/// checks, and the sight box is rebuilt. Spawning only starts on the next Disactivated update.
	/// </summary>
	public void Enable(){
		
		this.kamikazedDir = Vector3.zero;
		
		this.renderer.enabled = true;
		this.physicsComponent.SetVelocityModifier(Vector3.zero);
		this.physicsComponent.SetPositionWithoutDetectingCollisions(this.transform.position);
		this.RecalculateSeeRangeQuad();
		this.recentEnabled = true;
		this.kamikazed = false;
		this.randomMove.enabled = false;
		this.physicsComponent.Enable();
		
	}
	
	public void ApplyObjectEffect(VD_Collision col){
		VD_Logic otherLogic = (col.otherObject.GetComponent(typeof(VD_Logic))) as VD_Logic;
		// Sends KillIt upward from the other object's logic, and ignores objects that have no
		// receiver.
		otherLogic.SendMessageUpwards("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Clears the death and charge flags and re-rolls the approach speed before the base reset.
	/// </summary>
	public override void Reset ()
	{
		this.randomMove.Reset();
		this.forceReachPosition = false;
		this.recentEnabled = false;
		this.randomMove.enabled = false;
		this.isDead = false;
		this.kamikazed = false;
		this.CalculateMoveToPositionSpeed();
		base.Reset ();
	}
	
	private void CalculateMoveToPositionSpeed(){
		// Random.value lies in [0, 1], so the speed is base ± base·variance/2. Example: base 80
		// with variance 0.25 gives a speed between 70 and 90.
		this.moveToPositionSpeed = this.moveToPositionSpeedBase - (0.5f-Random.value) * this.moveToPositionSpeedBase * this.moveToPositionSpeedVariancePerc;
	}
	
	public override void KillIt(Dying wayToDie){
		base.KillIt(wayToDie);
		// The flag only takes effect on the next UpdateState. Spawn, Patrolling and Attack all
		// route it to Crash.
		this.isDead = true;
	}
	
	/// <summary>
	/// Orients the enemy by the side it hit. A floor hit turns down into down, which clears the
	/// rotation. A roof hit writes fixed quaternion components. A side hit leaves the rotation
	/// unchanged.
	/// </summary>
	public void RotateByDirection(){
		if(physicsComponent.collisionInfo.Floor.HasCollided()){
			transform.rotation = Quaternion.FromToRotation(new Vector3(0,-1,0), new Vector3(0,-1,0));
        }else if(physicsComponent.collisionInfo.Roof.HasCollided()){
			transform.rotation = new Quaternion(0f, 0f, 90f, 0f);
		}else if(physicsComponent.collisionInfo.Left.HasCollided() || physicsComponent.collisionInfo.Right.HasCollided()){
			
		}
	}
}
