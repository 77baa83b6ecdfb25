/*
 * Moves an eye sprite inside an ellipse around its starting position, either following a target
 * transform or going back to the center. The returnToCenter flag chooses between them: Idle
 * follows and switches to ReturningToCenter when the flag is set; ReturningToCenter steps toward
 * the center until it arrives and enters Center; Center and ReturningToCenter go back to Idle when
 * the flag is cleared. All movement is at moveSpeed units per second in x and y only.
 */
using UnityEngine;

public class VD_LogicCustodissEyeCustodiss : VD_Logic 
{
	/// <summary>
	/// Set in Initialize to keep the ellipse proportions, e.g. 150 * (20 / 40) = 75.
	/// </summary>
	private float maxEyeMovementDistanceY;
	private bool returnToCenter;
	private Vector3 center;
	private Transform targetTransform;

	public float elipseX = 40;
	public float elipseY = 20;
	public float maxEyeMovementDistanceX = 150;
	public float moveSpeed = 1;
	public float zPosition = -4.65f;

	public VD_LogicCustodissEyeCustodiss()
    {
    }

	public override void Initialize()
    {
		base.Initialize();
		
		// The center keeps the starting x and y, with z forced to zPosition.
		center = new Vector3(transform.position.x, transform.position.y, zPosition);

		maxEyeMovementDistanceY = maxEyeMovementDistanceX * (elipseY / elipseX);
		
		// The target is this object's own transform.
		targetTransform = transform;
		transform.position = new Vector3(transform.position.x, transform.position.y, zPosition);
    }
	
	public override void Reset ()
	{
		base.Reset();
		
		ForceToCenter();
	}

	/// <summary>
	/// Steps toward the target at moveSpeed per second in x and y only, then clamps each axis that
	/// passed the target. For example, at x = 0 going to 0.5 with a step of 1, x lands on 0.5 and
	/// not 1. Returns true once the position matches the target exactly.
	/// </summary>
	private bool MoveToWantedPosition(Vector3 wantedPosition)
	{
		if(transform.position != wantedPosition)
		{		
		    Vector3 prevPosition = transform.position;
		   	Vector3 desiredDir = (wantedPosition - transform.position);
			desiredDir.z = 0;
			desiredDir.Normalize();
			transform.position = transform.position + (desiredDir * moveSpeed * Time.deltaTime);
			
			if(prevPosition.x >= wantedPosition.x && transform.position.x < wantedPosition.x)
			{
				transform.position = new Vector3(wantedPosition.x, transform.position.y, transform.position.z);
			}
			else if(prevPosition.x <= wantedPosition.x && transform.position.x > wantedPosition.x)
			{
				transform.position = new Vector3(wantedPosition.x, transform.position.y, transform.position.z);
			}

			if(prevPosition.y >= wantedPosition.y && transform.position.y < wantedPosition.y)
			{
				transform.position = new Vector3(transform.position.x, wantedPosition.y, transform.position.z);
			}
			else if(prevPosition.y <= wantedPosition.y && transform.position.y > wantedPosition.y)
			{
				transform.position = new Vector3(transform.position.x, wantedPosition.y, transform.position.z);
			}

			return transform.position == wantedPosition;
		}

		return true;
	}

	private bool UpdateReturnToCenter()
	{
		return MoveToWantedPosition(center);
	}

	/// <summary>
	/// Atan2(x, y) measures the angle from the +y axis, so Sin gives the x part and Cos the y part.
	/// Each axis is scaled by the target's distance over its maximum, capped at 1. For example, dir
	/// = (300, 0) gives angle π/2, wantedX = 1 and wantedY = 0, so the offset is (40, 0).
	/// </summary>
	private void UpdateFollow()
	{
		Vector3 dir = targetTransform.position - center;
		float angle = Mathf.Atan2(dir.x, dir.y);
		
		float wantedX = Mathf.Min(1,Mathf.Abs(dir.x) / maxEyeMovementDistanceX);
		float wantedY = Mathf.Min(1, Mathf.Abs(dir.y) / maxEyeMovementDistanceY);
		
		Vector3 wantedPosition = center + new Vector3 (wantedX * elipseX * Mathf.Sin(angle), wantedY * elipseY * Mathf.Cos(angle), 0);
		
		MoveToWantedPosition(wantedPosition);
	}

	protected override LogicState UpdateState()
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
        		// The follow step runs before the flag check, so the eye moves once more on the
        		// update that leaves Idle.
        		UpdateFollow();
        		if (returnToCenter)
        		{
					return LogicState.ReturningToCenter;
				}
        		break;
        }
        
        return currentState;
	}

    ///<summary>
    ///ChangeState. Cambiar el estado del finite automaton.
    ///</summary>
    protected override void ChangeState(LogicState newState)
    {
        switch(newState)
        {
        case LogicState.Center:
			// Entering Center snaps the position and sets the flag, so the eye stays there until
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
        
         base.ChangeState(newState);
    }

	public bool IsAtCenter()
	{
		return currentState == LogicState.Center;
	}

	/// <summary>
	/// Snaps at once, but the state still changes over updates: Idle goes to ReturningToCenter,
	/// which finds the eye already there and enters Center.
	/// </summary>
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
		// Only the renderer changes; position and state keep updating while hidden.
		renderer.enabled = false;
	}

	public void Show()
	{
		renderer.enabled = true;
	}
}
