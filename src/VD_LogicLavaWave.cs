/*
 * Moves a lava surface up and down between its placed height and moveDistance below it, slowing
 * near each end, resting there for a set time, and scrolling two texture layers. UpdateState
 * drives the Idle, StoppedAtMaxY and StoppedAtMinY cycle through MoveWave, and ChangeState only
 * resets the rest timer. Anything that stays in its physics trigger is sent KillIt, except on slow
 * frames and during the first updates after Reset. Paint under the wave is erased each time it
 * reaches the top.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(VD_PhysicsTrigger))]
[RequireComponent(typeof(MeshFilter))]
public class VD_LogicLavaWave: VD_Logic {
	/// <summary>
	/// Seconds spent resting at a bound; zeroed on entering either stopped state.
	/// </summary>
	private float currentTimeStopped;
	
	public float moveDistance = 100;
	public float moveSpeed = 1;
	/// <summary>
	/// Lowest speed fraction MoveWave uses near the ends, so the wave keeps moving until it reaches
	/// a bound.
	/// </summary>
	public float bouncyFactor = 0.05f;
	public float timeStoppedAtMaxY = 1;
	public float timeStoppedAtMinY = 1;
	
	private float minY;		// It's calculated at the initialization
	private float maxY; // It's calculated at the initialization
	private float totalMovement;
	private float centerY;
	
	// Moving info
	private bool movingUp;
	
	// Physics
	private VD_PhysicsManager physicsManager;
	private VD_PhysicsTrigger physicsComponent;
		
	
	// Graphics
	public float graphicsMoveSpeedBackground = 0.5f;
	public float graphicsMoveSpeedMain = 0.3f;
	
	Vector2 currentOffsetMain;
	Vector2 currentOffsetBackground;
	
	/// <summary>
	/// Number of UpdateState calls after Reset during which the trigger does not kill.
	/// </summary>
	public int skipKillFramesAtReset = 2;
	protected int currentKillFramesAtReset = 0;
	
	
	// MOVEMENT
	
	// Update the graphics texture offset
	void UpdateTextureOffset() {
		// Each offset is applied before it advances, and wraps by subtracting 1 once it passes 1.
		renderer.material.SetTextureOffset("_MainTex", currentOffsetMain);
		currentOffsetMain = new Vector2(currentOffsetMain.x + graphicsMoveSpeedMain*Time.deltaTime, currentOffsetMain.y);
		if (currentOffsetMain.x > 1) currentOffsetMain = new Vector2(currentOffsetMain.x - 1, currentOffsetMain.y);
		
		renderer.material.SetTextureOffset("_BackgroundTex", currentOffsetBackground);
		currentOffsetBackground = new Vector2(currentOffsetBackground.x + graphicsMoveSpeedBackground*Time.deltaTime, currentOffsetBackground.y);
		if (currentOffsetBackground.x > 1) currentOffsetBackground = new Vector2(currentOffsetBackground.x - 1, currentOffsetBackground.y);
	}
	
	public override void Initialize() {
		base.Initialize();
		// The placed position is the top of the travel. Example: placed at y 0 with moveDistance
		// 100 gives minY -100, maxY 0, centerY -50 and totalMovement 100.
		minY = transform.position.y - moveDistance;
		maxY = transform.position.y;
		totalMovement = maxY - minY;
		centerY = (maxY + minY) * 0.5f;
		physicsComponent = GetComponent<VD_PhysicsTrigger>();
		physicsManager = VD_PhysicsManager.Instance;
		removPaintsFrame = gameWorldManager.GetInitialToughUpdateFrame();
	}
	
	// Reset this logic component
	public override void Reset() {
		base.Reset();
		currentKillFramesAtReset = skipKillFramesAtReset;
	}
	
	// Set the Y-component of this component's 3D position
	void SetPosition(float y) {
		physicsComponent.MoveToPosition(new Vector3(transform.position.x, y, transform.position.z));
	}
	
	protected override LogicState UpdateState() {
		// Decremented once per update and held at 0; with skipKillFramesAtReset 2, kills stay
		// blocked until the second update after Reset.
		currentKillFramesAtReset --;
		if (currentKillFramesAtReset < 0) currentKillFramesAtReset = 0;
		UpdateToughUpdateFrame();
		LogicState currentState = this.currentState;
		
		switch (this.currentState) {
			// In the Idle state, the lava is moving up or down
			case LogicState.Idle:
				UpdateTextureOffset();
				MoveWave();
				
				// Change state to stopped at the maximum and minimum position
				if (movingUp){
					if (transform.position.y == maxY){
						currentState = LogicState.StoppedAtMaxY;
						break;
					}
				}
				if (!movingUp){
					if (transform.position.y == minY){
						currentState = LogicState.StoppedAtMinY;
						break;
					}
				}
				break;
			// In the StoppedAtMaxY state, the lava is static at the top for a while
			case LogicState.StoppedAtMaxY:
				UpdateTextureOffset();
				currentTimeStopped += Time.deltaTime;
				// Example: timeStoppedAtMaxY 1 keeps the wave at the top for just over one second
				// before it starts down.
				if (currentTimeStopped > timeStoppedAtMaxY){
					movingUp = false;
					currentState = LogicState.Idle;
					break;
				}
				break;
			// In the StoppedAtMinY state, the lava is static at the bottom for a while
			case LogicState.StoppedAtMinY:
				UpdateTextureOffset();
				currentTimeStopped += Time.deltaTime;
				if (currentTimeStopped > timeStoppedAtMinY){
					movingUp = true;
					currentState = LogicState.Idle;
					break;
				}
				break;
			case LogicState.Disactivated:
				break;
			default:
				break;
		}
		return currentState;
	}
	
	protected override void ChangeState(LogicState newState) {
		switch (newState) {
		case LogicState.Idle:
			break;
		case LogicState.StoppedAtMaxY:
			currentTimeStopped = 0;
			break;
		case LogicState.StoppedAtMinY:
			currentTimeStopped = 0;
			break;
		case LogicState.Disactivated:
			break;
		default:
			break;
			
		}
		
		base.ChangeState(newState);
	}
	
	
	int removPaintsFrame = 0;
	
	void EraseCoveredPaintings() {
		physicsManager.RemovePaintingsInsideQuad(RemovePaintingsMode.GraphicsAndPhysics, new VD_Quad(physicsComponent.quad.center + transform.position, physicsComponent.quad.width, physicsComponent.quad.height), true, false, -1, this, false);
	}
	
	void MoveWave() {
		float percent;
		// With moveDistance 0 the bounds coincide and percent 0 keeps the wave still.
		if (totalMovement == 0){ 
			percent = 0;		
		}else{
			// percent is 1 at centerY and 0 at either bound, and is then remapped to run from
			// bouncyFactor to 1. Example: totalMovement 100, centerY -50 and y -10 give 1 - 40/50
			// = 0.2, then 0.2 * 0.95 + 0.05 = 0.24 of moveSpeed units per second.
			percent = 1 - (Mathf.Abs(
				(centerY - transform.position.y) ) / (totalMovement*0.5f));
			
			percent = percent*(1 - bouncyFactor) + bouncyFactor;
		}
		if (movingUp) {
			SetPosition(transform.position.y + Time.deltaTime * moveSpeed *percent);
			// Overshoot is snapped onto the bound itself, which lets the exact equality tests in
			// UpdateState fire; paint is erased only on this upward arrival.
			if (transform.position.y >= maxY) {
				SetPosition(maxY);
				EraseCoveredPaintings();
			}
		} else {
			SetPosition(transform.position.y - Time.deltaTime * moveSpeed *percent);
			if (transform.position.y <= minY) {
				SetPosition(minY);
			}
		}
	}
	
	void UpdateToughUpdateFrame() {
		removPaintsFrame ++;
		removPaintsFrame = removPaintsFrame % gameWorldManager.numberOfToughUpdateFrames;
	}
	
	protected void PhysicsTriggerStay(VD_Physics col) {
		// Kills are skipped on frames longer than maximumTimeToUpdatePhysics and while the reset
		// counter is above 0.
		if (Time.deltaTime <= physicsManager.maximumTimeToUpdatePhysics && currentKillFramesAtReset <= 0){
			col.SendMessageUpwards("KillIt",  Dying.Normal);
		}
	}
}
