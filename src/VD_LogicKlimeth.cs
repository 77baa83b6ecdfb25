/*
 * Drives a crawler that walks and turns along its patrol, wipes paint in a box in front of it,
 * spatters black paint particles where it wiped, and attacks the hero returned by GetBorn on
 * contact. It builds on VD_LogicCrawlaggar, reusing its movement, border and collision helpers,
 * and replaces UpdateState and ChangeState. UpdateState picks the next state each update, while
 * ChangeState plays the matching sounds and animations and recomputes the wipe box on entering
 * Walk. Paint wiping runs only on every numberOfToughUpdateFrames-th update, counted by a private
 * counter that is advanced at the start of each UpdateState.
 */
using System.Linq;
using UnityEngine;

public class VD_LogicKlimeth : VD_LogicCrawlaggar {

	/// <summary>
	/// Cycles from 0 to numberOfToughUpdateFrames minus 1, and DeleteAPaint works only when it is
	/// 0; the start value comes from the manager in Initialize.
	/// </summary>
	int currentToughUpdateFrame = 0;
	VD_BrushManager brushManager;
	/// <summary>
	/// Frame of the Kill animation from which the attack kills the hero; earlier frames do not
	/// kill.
	/// </summary>
	public int killBornFrame = 8;
	public float removePaintQuadSizeX;
	public float removePaintQuadSizeY;
	/// <summary>
	/// Offset of the wipe box from the creature, written for facing right; CalculateRemoveQuad
	/// mirrors its x when facing left.
	/// </summary>
	public Vector3 removePaintQuadSizeDisplacement;
	public int numParticlesCreated = 3;

	/// <summary>
	/// Local wipe box, set only on entering Walk, so during Turn it still faces the direction of
	/// the last walk.
	/// </summary>
	VD_Quad removePaintingsQuad = VD_Quad.NotInitialized;
	public override void Initialize () {
		base.Initialize ();
		currentToughUpdateFrame = gameWorldManager.GetInitialToughUpdateFrame();
		brushManager = VD_BrushManager.Instance;
	}

	void PlayWalkSound () {
		// Starts the walk loop only when it is not already playing, so calling this every update
		// does not restart it.
		if (gameWorldManager.IsFxPlaying ("Klimeth_walk", this.GetFxGameObject ()) == false) {
			gameWorldManager.PlayFx("Klimeth_walk", this.GetFxGameObject());
		}	
	}

	public override void KillIt(Dying wayToDie) {
		// Only fire, FireCocorain and void deaths reach the base handler; every other way of dying
		// is ignored, so ordinary contact kills leave it alive.
		if (wayToDie == Dying.FireCocorain || wayToDie == Dying.Void || wayToDie == Dying.Fire) base.KillIt(wayToDie);
	}
	
	/// <summary>
	/// Left empty so the inherited walk effect is not played; walk audio comes from PlayWalkSound.
	/// </summary>
	protected override void PlayWalkFx() {
	}
	
	VD_Quad CalculateRemoveQuad(bool lookingRight){
		if (lookingRight){
			// Example: displacement (20, 5, 0) gives a box centred at (20, 5, 0) facing right and
			// at (-20, 5, 0) facing left; width and height stay the same.
			return new VD_Quad(new Vector3(removePaintQuadSizeDisplacement.x, removePaintQuadSizeDisplacement.y, removePaintQuadSizeDisplacement.z), removePaintQuadSizeX, removePaintQuadSizeY);
		}else{
			return new VD_Quad(new Vector3(-removePaintQuadSizeDisplacement.x, removePaintQuadSizeDisplacement.y, removePaintQuadSizeDisplacement.z), removePaintQuadSizeX, removePaintQuadSizeY);
		}
	}
	
	protected override LogicState UpdateState() {	
		// Advanced before anything else, so the wipe counter moves on every update whatever the
		// state.
		UpdateToughUpdateFrame();
		LogicState currentState = this.currentState;
		switch (this.currentState) {
		case LogicState.Disactivated:
			break;
			
			// Logic for the Walk behaviour state
		case LogicState.Walk:
			// Movement and wiping run before the transition checks, so they still happen on the
			// update where the state changes. The checks then go in order death, falling, turn,
			// attack, and KillBornIfCollided runs only when none of them fires.
			UpdateIsAtBorder();
			StopIfBorder();
			DoWalkMovement();
			DeleteAPaint();
			PlayWalkSound();
			
			// Check death, then die
			if (isDead) {
				currentState = LogicState.Die;
				break;
			}
			
			// Check whether the Klimeth has fell off from a platform, and start falling behaviour
			if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
				currentState = LogicState.DieByFalling;
				break;
			}
			
			// Check whether the borders have been reached, then, shift the turn behaviour
			if (physicsComponent.HasChangedDirection()) {
				currentState = LogicState.Turn;			
				break;
			}
			
			// Check Born collision
			if (HasCollidedWithBornFront()) {
				currentState = LogicState.Attack;
				break;
			}
			KillBornIfCollided();
			break;
			
			// Logic for the Turn behaviour state
		case LogicState.Turn:
			DeleteAPaint();
			PlayWalkSound();
			// Check death, then die
			if (isDead) {
				currentState = LogicState.Die;
				break;
			}
			// Check whether the Klimeth has fell off from a platform, and start falling behaviour
			if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
				currentState = LogicState.DieByFalling;
				break;
			}
			
			// When the animation is done, go to Walk behaviour state
			if (sprite.IsAnimationDone()) {
				currentState = LogicState.Walk;
				break;
			}
			
			// Check Born collision
			if (HasCollidedWithBornFront()) {
				currentState = LogicState.Attack;
				break;
			}
			KillBornIfCollided();
			break;
		
		// Logic for the Attack behaviour state
		case LogicState.Attack:
			UpdateIsAtBorder();
			StopIfBorder();
			// Check collision with born and kill it
			if (gameWorldManager.GetBorn().GetCurrentState() != LogicState.Die && sprite.GetCurrentFrame() >= killBornFrame) {
				gameWorldManager.GetBorn().SendMessageUpwards("KillIt",  Dying.Normal);
			}
			
			// Check death, then die
			if (isDead) {
				currentState = LogicState.Die;
				break;
			}
			
			// Check whether the Klimeth has fell off from a platform, and start falling behaviour
			if (physicsComponent.IsOverOutOfTerrainElapsedTime()) {
				currentState = LogicState.DieByFalling;
				break;
			}
			
			// When the animation is done, walk again
			if (sprite.IsAnimationDone()) {
				currentState = LogicState.Walk;
				break;
			}
			break;
			
		// Logic for the falling behaviour state
		case LogicState.DieByFalling:
			// This state is just a little hack to call the physics in order that the 
			// Klimeth can fall down, so we set the next state right away to disactivated
			currentState = LogicState.Disactivated;
			break;
		
		// Logic for the death behaviour state
		case LogicState.Die:
			// When the animation is done, disactivate this creature
			if (sprite.IsAnimationDone()) {
				currentState = LogicState.Disactivated;
				break;
			}
			break;
			
		// Defaul state logic; if the state is not recognized, print an error
		default:
			Debug.Log("ERROR " + name + " State not recognized! " + this.currentState);
			break;
		}
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState) {
		switch(newState) {
			case LogicState.Walk:
				// Recomputed on each entry to Walk because facing may have changed during Turn.
				removePaintingsQuad = CalculateRemoveQuad(physicsComponent.isLookingRight);
				// Stopping and then calling PlayWalkSound restarts the walk loop from the
				// beginning on each change.
				gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
				PlayWalkSound();
			sprite.SetAnimation("Walk", !physicsComponent.isLookingRight);
			
				// currentState still holds the old state here, because it is assigned only at the
				// end, so the patrol node is reset only when coming from another state.
				if (currentState != LogicState.Walk){
					patrol.SetNodeWithCurrentDirection(physicsComponent.transform.position, physicsComponent.isLookingRight);
				}
			break;
			
			case LogicState.Turn:
				gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
				PlayWalkSound();
			// Turn passes the facing flag as it is, while Walk, Kill and Die pass its inverse.
			sprite.SetAnimation("Turn", physicsComponent.isLookingRight);
			break;
			
			case LogicState.Attack:
				gameWorldManager.PlayFx("Klimeth_attack", GetFxGameObject());
				gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
				sprite.SetAnimation("Kill", !physicsComponent.isLookingRight);
				// An airborne hero is killed at once; a grounded one is paralysed and then killed
				// by UpdateState once the animation reaches killBornFrame.
				if (!gameWorldManager.GetBorn().GetBornPhysics().IsGrounded()){
					gameWorldManager.GetBorn().SendMessageUpwards("KillIt",  Dying.Normal);
				}else{
					gameWorldManager.GetBorn().Paralize();
				}
			break;
			
			case LogicState.DieByFalling:
				// No special event, as this state is really fast to change
			gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
			break;
			
			case LogicState.Die:
				physicsComponent.SetForceUnattachAllParticles(true);

				physicsComponent.Disable();
			sprite.SetAnimation("Die", !physicsComponent.isLookingRight);
			gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
			gameWorldManager.PlayFx("Klimeth_dies", GetFxGameObject());
			break;
			
			case LogicState.Disactivated:
			gameWorldManager.StopFx("Klimeth_walk", GetFxGameObject());
			sprite.Disable();
			physicsComponent.Disable();
			break;
		}
		// Assigns the state directly instead of calling base.ChangeState, so whatever the base
		// class does on a state change is not run for this creature.
		base.currentState = newState;
	}
	
	// Same feature as updating tough frame in VD_PhysicsManager, but this was causing problems when
	// only one frame happened between two updates
	void UpdateToughUpdateFrame() {
		currentToughUpdateFrame ++;
		currentToughUpdateFrame = currentToughUpdateFrame % gameWorldManager.numberOfToughUpdateFrames;
	}
	
	public void DeleteAPaint(){
		// Example: with numberOfToughUpdateFrames 4 the counter goes 1, 2, 3, 0, so wiping runs on
		// every fourth update, and not while the physics is sleeping.
		if (currentToughUpdateFrame == 0 && physicsComponent.IsSleeping() == false){
		// The box is stored relative to the creature and is moved to world space here by adding
		// its position.
		bool painted = physicsManager.RemovePaintingsInsideQuad(RemovePaintingsMode.GraphicsAndPhysics, new VD_Quad(removePaintingsQuad.center + physicsComponent.transform.position, removePaintingsQuad.width, removePaintingsQuad.height), false, false, -1, this, false);
		if (painted){
			for (int i=0; i<numParticlesCreated; i++){
			// Each particle size lies between brushParticleSize minus
			// brushParticlesSizeRandomization and brushParticleSize.
			float size = brushManager.brushParticleSize - Random.value*brushManager.brushParticlesSizeRandomization;
			// Create Paint Particle
				
			Vector3 position = new Vector3(physicsComponent.GetPosition().x + removePaintingsQuad.leftBound + (removePaintingsQuad.width-size)/numParticlesCreated*i + size, removePaintingsQuad.center.y + removePaintingsQuad.height*0.3f + physicsComponent.GetPosition().y, zPositionRespawnWhenDeadParticles);
			Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, Random.value*360));
			// Particles are spaced along the box: x steps by (width - size) / numParticlesCreated
			// from leftBound + size, so width 30, size 6 and 3 particles give offsets leftBound +
			// 6, + 14 and + 22, all set 0.3 of the box height above its centre.
			gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter, position, rotation, size, "Black");
			}
			}
		}
	}
}
