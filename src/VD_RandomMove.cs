/*
 * Wanders around a home point. It picks a random target inside a box, computes a unit direction
 * toward it, and each frame produces a step scaled by Spd that shrinks with distance from home. It
 * only computes the step; other code reads it through GetMoveDirection and applies it. A new
 * target is chosen when the position crosses the target on either axis or leaves the box, and
 * Pause stops the updates.
 */
using UnityEngine;

public class VD_RandomMove : MonoBehaviour {
	
	public int maxHeightDifference;
	
	public int maxLateralDifference;
	
	public int Spd;
	
	public bool activated;
	
	Vector3 initPos = new Vector3();
	
	Vector3 antPos = new Vector3();
	Vector3 targetPos = new Vector3();
	Vector3 vecDir = new Vector3();

	bool paused;
	
	Vector3 currentMoveDirection = new Vector3();
	
	void Start () {
		
		initPos = transform.position;
		TakeNewDir();
		
		paused = false;
	}
	
	public void Reset() {
		paused = false;
	}
	
	public void Pause() {
		paused = true;
	}
	
	public void Unpause() {
		paused = false;
	}
	
	void Update () {
		
		if (activated && !paused) {
			// Passing is detected by comparing the previous and current positions against the
			// target on each axis, in either direction.
			if (	(antPos.x > targetPos.x && transform.position.x <= targetPos.x) ||
					(antPos.y > targetPos.y && transform.position.y <= targetPos.y) ||
					(antPos.x < targetPos.x && transform.position.x >= targetPos.x) ||
				(antPos.y < targetPos.y && transform.position.y >= targetPos.y)) {
				TakeNewDir();	
			}
		
			// maxHeightDifference bounds x here and maxLateralDifference bounds y.
			if (transform.position.x > initPos.x + maxHeightDifference ||
					transform.position.x < initPos.x - maxHeightDifference ||
					transform.position.y > initPos.y + maxLateralDifference ||
					transform.position.y < initPos.y - maxLateralDifference) {	
				TakeNewDir();	
			}
			
			CalculateMoveDirection();
			
			antPos = transform.position;
		}
	}
	
	void CalculateMoveDirection() {
		// The step is divided by 1 plus the Manhattan distance from home. With Spd 10, standing 4
		// units away in x and 0 in y, the step is 10 × dir × dt / 5.
		currentMoveDirection = Spd*vecDir*Time.deltaTime/(Mathf.Abs(initPos.x - transform.position.x) + Mathf.Abs(initPos.y - transform.position.y) + 1);
	}
	
	public void TakeNewDir() {
		
		// Random.Range with ints excludes the maximum, so a max of 5 gives offsets from −5 to 4.
		targetPos.x = initPos.x + Random.Range(-maxHeightDifference, maxHeightDifference);
		targetPos.y = initPos.y + Random.Range(-maxLateralDifference, maxLateralDifference);
		
		Vector3 direction;
		// Vector de direccion unitario
		float denominator = Mathf.Sqrt((targetPos.x-transform.position.x)*(targetPos.x-transform.position.x) + (targetPos.y-transform.position.y)*(targetPos.y-transform.position.y));
		// When the target lies within 0.001 of the current position, the direction is set to zero
		// rather than dividing by a near-zero length.
		if(denominator < 0.001f && denominator > -0.001f) {
			denominator = 0;
			direction.x = 0;
			direction.y = 0;
		} else {
			direction.x = (targetPos.x-transform.position.x) / denominator;
			direction.y = (targetPos.y-transform.position.y) / denominator;
		}
		direction.z = 0;
		
		vecDir.x = direction.x;
		vecDir.y = direction.y;
		
		
	}
	
	public Vector3 GetMoveDirection() {
		return currentMoveDirection; 	
	}
	
	/// <summary>
	/// The box is re-centered on the current position before a target is chosen.
	/// </summary>
	public void Activate() {
		initPos = transform.position;
		TakeNewDir();	
		activated = true;
	}
}
