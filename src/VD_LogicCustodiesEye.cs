/*
 * Moves an eye within an ellipse around its starting point so that it looks toward the Born, or
 * draws it back to that point on request. The returnToCenter flag drives a three-state machine:
 * ForceToCenter and ReturnToCenter set it, and SetFree clears it. In Idle the eye follows the
 * target, in ReturningToCenter it steps back toward the center, and in Center it holds there until
 * the flag is cleared.
 */
using UnityEngine;

public class VD_LogicCustodiesEye : VD_Logic
{
	public float elipseX = 40.0f;
	public float elipseY = 20.0f;
	public float maxEyeMovementDistanceX = 150.0f;
	float maxEyeMovementDistanceY;
	public float moveSpeed = 1.0f;
	
	bool returnToCenter = false;
	Vector3 center;
	Transform targetTransform;
	public float zPosition = -4.65f;
	
	public override void Initialize ()
	{
		base.Initialize ();
		center = transform.position;
		// Keeps the vertical range in the ellipse's proportions: 150 * (20 / 40) gives 75.
		maxEyeMovementDistanceY = maxEyeMovementDistanceX * (elipseY / elipseX);
		targetTransform = gameWorldManager.GetBorn().GetBornPhysics().transform;
		transform.position = new Vector3(transform.position.x, transform.position.y, zPosition);
	}
	
	public override void Reset ()
	{
		base.Reset ();
		ForceToCenter();
	}
	
	/// <summary>
	/// Steps in the XY plane at moveSpeed units per second, then snaps any axis that crossed its
	/// target onto it so the eye never overshoots; returns true once the position equals the
	/// target.
	/// </summary>
	bool MoveToWantedPosition(Vector3 wantedPosition)
	{	
		if (transform.position != wantedPosition)
		{
			Vector3 prevTransformPos = transform.position;
			Vector3 d = wantedPosition - transform.position;
			d.z = 0;
			d.Normalize();
			transform.position += d * moveSpeed * Time.deltaTime;
			
			if(prevTransformPos.x >= wantedPosition.x && transform.position.x < wantedPosition.x){
				transform.position = new Vector3(wantedPosition.x, transform.position.y, transform.position.z);
			}else if(prevTransformPos.x <= wantedPosition.x && transform.position.x > wantedPosition.x){
				transform.position = new Vector3(wantedPosition.x, transform.position.y, transform.position.z);
			}
			if(prevTransformPos.y >= wantedPosition.y && transform.position.y < wantedPosition.y){
				transform.position = new Vector3(transform.position.x, wantedPosition.y, transform.position.z);
			}else if(prevTransformPos.y <= wantedPosition.y && transform.position.y > wantedPosition.y){
				transform.position = new Vector3(transform.position.x, wantedPosition.y, transform.position.z);
			}
			
			return (transform.position == wantedPosition);
		}
		else
		{
			return true;
		}
	}
	
	bool UpdateReturnToCenter ()
	{
		return MoveToWantedPosition(center);
	}
	
	void UpdateFollow ()
	{	
		Vector3 distanceToTarget = targetTransform.position - center;
		
		// Atan2 takes x first, so the angle is measured from the +Y axis; Sin then gives the X
		// offset and Cos the Y offset.
		float angle = Mathf.Atan2(distanceToTarget.x, distanceToTarget.y);
		
		// Each axis is scaled by how far away the target is, capped at 1. For a target 75 units
		// right of and level with the center, the angle is 90 degrees and factorX is 0.5, so the
		// wanted point is 20 units right of center.
		float factorX = Mathf.Min(1, Mathf.Abs(distanceToTarget.x) / maxEyeMovementDistanceX);
		float factorY = Mathf.Min(1, Mathf.Abs(distanceToTarget.y) / maxEyeMovementDistanceY);
		
		Vector3 wantedPosition = center + new Vector3(factorX * elipseX * Mathf.Sin(angle), factorY * elipseY * Mathf.Cos(angle), 0.0f);
		
		MoveToWantedPosition(wantedPosition);
	}
	
	protected override LogicState UpdateState ()
	{
		switch (currentState)
		{
		case LogicState.Center:
			if (!returnToCenter)
			{
				return LogicState.Idle;
			}
			break;
		case LogicState.ReturningToCenter:
			if (!returnToCenter)
			{
				return LogicState.Idle;
			}
			if (UpdateReturnToCenter())
			{
				return LogicState.Center;
			}
			break;
		case LogicState.Idle:
			UpdateFollow ();
			if (returnToCenter)
			{
				return LogicState.ReturningToCenter;
			}
			break;
		}
		
		return currentState;
	}
	
	protected override void ChangeState (LogicState newState)
	{
		switch (newState)
		{
		case LogicState.Center:
			// Entering Center snaps the eye there and keeps returnToCenter set, so it stays until
			// SetFree is called.
			transform.position = center;
			ForceToCenter();
			break;
		case LogicState.ReturningToCenter:
			ReturnToCenter();
			break;
		case LogicState.Idle:
			SetFree();
			break;
		}
		
		base.ChangeState (newState);
	}
	
	/// <summary>
	/// True only once the eye has reached and entered Center, not merely when a return has been
	/// requested.
	/// </summary>
	public bool IsAtCenter()
	{
		return currentState == LogicState.Center;
	}
	
	public void ForceToCenter()
	{
		transform.position = center;
		returnToCenter = true;
	}
	
	public void ReturnToCenter()
	{
		returnToCenter = true;
	}
	
	public void SetFree()
	{
		returnToCenter = false;	
	}
	
	public void Hide()
	{
		renderer.enabled = false;
	}
	
	public void Show()
	{
		renderer.enabled = true;
	}
}
