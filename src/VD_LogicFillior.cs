/*
 * Runs a creature's state machine that spawns minion mandakkars at intervals, kills whatever
 * touches its top or sides, and starts burning while it stands on fire-coloured paint. UpdateState
 * decides each update which of Idle, Spawn, Attack, Die or Disactivated to be in. ChangeState does
 * the one-off entry work, such as animations, sounds and SpawnMandakkars. Minions are pooled in
 * mandakkarList: disactivated entries are reused before new objects are created, and each minion's
 * index in the list picks its landing offset. Initialize must run before Reset, LateReset or any
 * update, since it fetches the sprite, physics and fire checker they all use.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(VD_Physics))]
[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicFillior: VD_Logic {
    VD_Physics physicsComponent;
	public float chaseVisualHeightRange = 100;	// The Fillior will chase an enemy within this height range
	public float chaseRangeFront = 50;		// Up to this much forward
	public float chaseRangeBack = 50;			// And up to this much in the back
	public float losingTarget = 1;					// Time to lose the target when it's out of sight
	public GameObject mandakkarPrefab;			// Mandakkars are the enemies spawned by the Fillior
	/// <summary>
	/// Caps how many entries of mandakkarList may be in a state other than Disactivated; both the
	/// Idle check and SpawnMandakkars stop at this number.
	/// </summary>
	public int mandakkarMax = 1;					// Max number of Mandakkars on the level at a time
	/// <summary>
	/// Delay in seconds, reloaded into timeBetweenSpawnNow each time Idle is entered, so it is
	/// measured from the end of the last Spawn or Attack animation.
	/// </summary>
	public float timeBetweenSpawn = 1;			// A timer that controls how often the Mandakkars are spawned
	
	/// <summary>
	/// Full width of the random offset added to each landing spot; the offset is centred, so the
	/// default 10 gives a shift between -5 and 5.
	/// </summary>
	public float positionRandomizerX = 10;	// Randomize the spawning position along x-axis
	public float positionRandomizerY = 10;		// Randomize the spawning position along y-axis
	public float zPosition = -5.9f;
	/// <summary>
	/// Limits a single call of SpawnMandakkars; with mandakkarMax 3 and this at 5, the real limit
	/// is still 3 minus the minions already active.
	/// </summary>
	public int mandakkarsCreatedPerSpawnMax = 5; // Maximum number of mandakkars created per spawn
	
	/// <summary>
	/// Entries are only ever added in this class, so an index stays tied to the same minion and
	/// also serves as its slot number for GetMandakkarAfterSpawnPosition.
	/// </summary>
	private List<VD_LogicMandakkar> mandakkarList;// Mandakkar slots. A mandakkar will be spawned in one of these slots
	VD_GraphicsSpriteWithMultipleAtlas sprite;
	VD_ColorChecker fireChecker;
	public bool soundIgnoresPosition = false;	
	private float timeBetweenSpawnNow;		// Elapsed time since last spawn
	/// <summary>
	/// Set by KillIt and checked at the top of Idle, Spawn and Attack, so death takes effect on the
	/// next update rather than at once.
	/// </summary>
	private bool isDead;
	
	public void Burning(float perc){
		sprite.SetColor(gameWorldManager.GetBurningColor(perc));	
	}
	
	public override void Initialize() {
		sprite = GetComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas)) as VD_GraphicsSpriteWithMultipleAtlas;
		// Forces the configured depth, so the creature is drawn at zPosition whatever z it was
		// placed at.
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		physicsComponent = GetComponent(typeof(VD_Physics)) as VD_Physics;
		
		mandakkarList = new List<VD_LogicMandakkar>();
		
		// Requires a child named FireChecker that carries a VD_ColorChecker; CheckBurning samples
		// it on every live update.
		fireChecker = transform.FindChild("FireChecker").GetComponent(typeof(VD_ColorChecker)) as VD_ColorChecker;
		
		base.Initialize();
	}

	// Find an empty slot for the next mandakkar
	VD_LogicMandakkar FindEmptyMandakkarSlot(out int slot){
		// Returns the first minion that is disactivated and not flagged as recently created, with
		// its index in slot; when none qualifies it returns null with slot -1, and SpawnMandakkars
		// then creates a new one.
		for (int i=0; i<mandakkarList.Count; i++){
			if (mandakkarList[i].GetCurrentState() == LogicState.Disactivated && mandakkarList[i].IsRecentCreated() == false){
				slot = i;
				return mandakkarList[i];
			}
		}
		slot = -1;
		return null;
	}
	
	public override void Reset() {
		// Re-enables what the Die and Disactivated transitions switch off, so a reused Fillior is
		// visible and collidable again.
		sprite.Enable();
		physicsComponent.Enable();
		
		isDead = false;
		timeBetweenSpawnNow = 0;
		base.Reset();
	}
		
	public void LateReset() {
		// Reset all the Mandakkars, and position them after they are spawned and ready to be thrown out
		for (int i=0; i<mandakkarList.Count; i++){
			// Every minion is disabled before spawning; after spawning, each one in the list is
			// forced straight to its target position.
			mandakkarList[i].Disable();
		}
		SpawnMandakkars();
		
		for (int i=0; i<mandakkarList.Count; i++){
			mandakkarList[i].ForceReachPosition();
		}
		
	}
	
	public void CheckBurning() {
		fireChecker.StartChecking();
		// While the sampled colour matches, burning is activated for this frame and the fire
		// particle is attached; otherwise the particle is removed, so burning lasts only as long
		// as the paint matches.
		if (fireChecker.IsPaintedOfRightColor()) {
			physicsComponent.ActivateBurnThisFrame();
			physicsComponent.AttachFireParticle();
		}else{
			physicsComponent.UnattachFireParticle(false);
		}
	}
	
	public override void Pause() {
		sprite.Pause();
		base.Pause();
	}
	
	// Unpause this logic component
	public override void Unpause() {
		sprite.Unpause();
		base.Unpause();
	}
	
	public void ActivateDieState() {
		isDead = true;
	}
	
	public override void KillIt(Dying wayToDie) {
		// The base handler runs for every way of dying, but a Box death does not set isDead, so it
		// does not move the state machine to Die.
		base.KillIt(wayToDie);
		if (wayToDie != Dying.Box){
			ActivateDieState();
		}
	}
	
	// Calculate the number of mandakkars currently spawned
	int CountMandakkars(){
		int count = 0;
		int i;
		for (i=0; i<mandakkarList.Count; i++){
			if (mandakkarList[i].GetCurrentState() != LogicState.Disactivated) count++;
		}		
		return count;
	}
	
	protected override LogicState UpdateState () {
		LogicState currentState = this.currentState;
		// In each live state the checks run in priority order: death first, then contact kills,
		// then the state's own work; CheckBurning runs only on updates that stay in the same
		// state.
		switch(this.currentState) {
			case LogicState.Idle:
				// If this Fillior has been killed, go to Die state
				if (isDead) {
					currentState = LogicState.Die;
					break;
				}
				
				// Check roof collision
				if (CheckRoofCollision()) {
					// By the time Attack is chosen, CheckRoofCollision has already sent KillIt to
					// everything touching; Attack itself only plays the eating animation.
					currentState = LogicState.Attack;
					break;
				}
				
				// Check whether its time to start spawning mandakkars
				if (CountMandakkars()<mandakkarMax && timeBetweenSpawnNow<=0) {
					currentState = LogicState.Spawn;
					break;
				}else if (timeBetweenSpawnNow>0){
					// The timer counts down only while it is what blocks spawning; when the minion
					// cap blocks instead, an expired timer stays at or below zero, so Spawn starts
					// as soon as a place frees up.
					timeBetweenSpawnNow -= Time.deltaTime;
				}
				
				CheckBurning();
				break;
			
			// Logic for the spawning behaviour
			case LogicState.Spawn:
				// If this Fillior has been killed, go to Die state
				if (isDead) {
					currentState = LogicState.Die;
					break;
				}
				
				// Check roof collision
				if (CheckRoofCollision()) {
					currentState = LogicState.Attack;
					break;
				}
				
				// Wait for animation to finish before changing to Idle state
				if (sprite.IsAnimationDone()){
					currentState = LogicState.Idle;
					break;
				}
				CheckBurning();
				break;
				
			// Logic for the death behaviour of the Fillior
			case LogicState.Die:
				// When the animation is done, disactivate this creature
				if (sprite.IsAnimationDone()) {
					currentState = LogicState.Disactivated;
					break;
				}
				break;
				
			// Logic for the empty state when this Fillior is disactivated
			case LogicState.Disactivated:
				break;
			
			// Logic for the attack behaviour, a short animation
			case LogicState.Attack:
				// If this Fillior has been killed, go to Die state
				if (isDead) {
					currentState = LogicState.Die;
					break;
				}
				
				// Wait for animation to finish before changing to Idle state
				if (sprite.IsAnimationDone()) currentState = LogicState.Idle;
				CheckBurning();
				break;
				
			default:
				break;
		}
		return currentState;
	}
	
	void SpawnMandakkars() {
		// Create or find a mandakkar in an empty slot, and reset it
		VD_LogicMandakkar targetMandakkar;
		int mandakkarSlot;
		Vector3 spawnPosition;
		int countSpawned = 0;
		int currentMandakkarCount = CountMandakkars();
		// Uses the count taken before the loop plus countSpawned instead of recounting, so it does
		// not depend on the state a just-enabled minion reports. Example: mandakkarMax 3 with 1
		// active spawns 2 in this call.
		while (currentMandakkarCount + countSpawned < mandakkarMax && countSpawned < mandakkarsCreatedPerSpawnMax){
			targetMandakkar = FindEmptyMandakkarSlot(out mandakkarSlot);
			// Every minion starts at the Fillior's position with z raised by 0.05, and is then
			// sent to its slot's landing spot.
			spawnPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.05f);
			
			if (targetMandakkar == null){
				// A new object is created only when no pooled minion is free; its slot is the
				// index it takes at the end of the list.
				GameObject mand = gameWorldManager.CreateGameObject(mandakkarPrefab, spawnPosition);
				targetMandakkar = mand.GetComponent<VD_LogicMandakkar>();
				mandakkarList.Add(targetMandakkar);
				mandakkarSlot = mandakkarList.Count - 1;
			}else{
				targetMandakkar.transform.position = spawnPosition;
				// A reused minion gets the PreReset, Reset and LateReset messages in that order; a
				// missing receiver is ignored.
				targetMandakkar.SendMessage("PreReset", SendMessageOptions.DontRequireReceiver);
				targetMandakkar.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
				targetMandakkar.SendMessage("LateReset", SendMessageOptions.DontRequireReceiver);
			}
			
			targetMandakkar.Enable();
			targetMandakkar.SetTargetPositionAfterSpawn(GetMandakkarAfterSpawnPosition(mandakkarSlot, spawnPosition));
			countSpawned++;
		}
		
	}
	
	protected override void ChangeState(LogicState newState) {
		switch(newState) {
			// Idle state, events that happen when the Fillior enters this state
			case LogicState.Idle:
				// Reloaded on every entry to Idle, including from Spawn and Attack, which restarts
				// the spawn delay each time.
				timeBetweenSpawnNow = timeBetweenSpawn;
				
				sprite.SetAnimation("Idle");
				break;
			// Spawn state events
			case LogicState.Spawn:
				sprite.SetAnimation("Spawn");
				gameWorldManager.PlayFx("Fillior_spawns", GetFxGameObject());
				
				// Minions appear when the Spawn animation starts, not when it ends.
				SpawnMandakkars();
				break;
			// The Die state event
			case LogicState.Die:
				// Physics is switched off at once, so the dying creature stops colliding while the
				// animation plays.
				physicsComponent.Disable();
				sprite.SetAnimation("Die");
				gameWorldManager.PlayFx("Fillior_dies", GetFxGameObject(), soundIgnoresPosition);
				
				break;
				
			// Disactivation state
			case LogicState.Disactivated:
				sprite.Disable();
				physicsComponent.Disable();
				break;
			
			// Attack events
			case LogicState.Attack:
				gameWorldManager.PlayFx("Fillior_eats", GetFxGameObject());
				sprite.SetAnimation("Eat");
				break;
				
			default:
				break;
			}
		base.ChangeState(newState);
	}
	
	Vector3 GetMandakkarAfterSpawnPosition(int mandakkarSlot, Vector3 spawnPosition) {
		
		// Slots 0 to 4 fan out above the Fillior: slot 0 goes 90 straight up, slots 1 and 2 go up
		// 70 and 50 to either side, and slots 3 and 4 go up 40 and 80 to either side. Any higher
		// slot lands on the spawn point itself, plus the jitter below. Example: slot 1 from (200,
		// 100) lands near (150, 170).
		switch (mandakkarSlot){
			case 0:
				spawnPosition.y += 90;
				break;
			case 1:
				spawnPosition.x -= 50;
				spawnPosition.y += 70;
				break;
			case 2:
				spawnPosition.x += 50;
				spawnPosition.y += 70;
				break;
			case 3:
				spawnPosition.x += 80;
				spawnPosition.y += 40;
				break;
			case 4:	
				spawnPosition.x -= 80;
				spawnPosition.y += 40;
				break;
		}
		spawnPosition.x += positionRandomizerX*Random.value - positionRandomizerX*0.5f;
		spawnPosition.y += positionRandomizerY*Random.value - positionRandomizerY*0.5f;
		return spawnPosition;
	}
	
	/// <summary>
	/// Despite its name, this checks the roof, left and right contact lists. Every object in them
	/// is sent KillIt with Dying.Normal up its hierarchy, and the result is true if any contact
	/// existed, so calling it kills on the spot.
	/// </summary>
	public bool CheckRoofCollision() {
		bool result = false;
		for (int i=0; i<physicsComponent.collisionInfo.Roof.collisionsWithObjects.Count; i++ ) {
			physicsComponent.collisionInfo.Roof.collisionsWithObjects[i].otherObject.SendMessageUpwards("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
			result = true;
		}
		for (int i=0; i<physicsComponent.collisionInfo.Left.collisionsWithObjects.Count; i++ ) {
			physicsComponent.collisionInfo.Left.collisionsWithObjects[i].otherObject.SendMessageUpwards("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
			result = true;
		}
		for (int i=0; i<physicsComponent.collisionInfo.Right.collisionsWithObjects.Count; i++ ) {
			physicsComponent.collisionInfo.Right.collisionsWithObjects[i].otherObject.SendMessageUpwards("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
			result = true;
		}
		return result;
	}
	
}
