/*
 * Tests whether a shot from a source transform reaches a target physics object by moving the
 * VD_PhysicsMovable probes found among this object's direct children and watching their
 * collisions. Each UpdateProbe call lets UpdateState advance one step through InitializeProbe,
 * DoingProbeShot, CalculatingResults and ResultsCalculated. In slow mode the probes are launched
 * one after another and travel toward the target by a fixed amount per step; otherwise probe 0 is
 * placed on the target. SetProbeParameters must be called first, since launching and result
 * calculation read fromObject and toObject.
 */
using UnityEngine;

public class VD_ProbeShot : VD_Logic
{
	/// <summary>
	/// Probe 0 is launched first and is the one snapped onto the target.
	/// </summary>
	VD_PhysicsMovable [] physicsComponents;
	bool destroyCoconut;
	bool isBurning;
	
	
	/// <summary>
	/// Distance each enabled probe moves per slow-mode step.
	/// </summary>
	public float incrPerFrameWhenSlow = 10;
	public float distanceBetweenParticles = 30;
	public float particleSize = 30;
	/// <summary>
	/// Slow-mode travel after which the shot stops even without a collision.
	/// </summary>
	public float maxDistance = 1000;
	public float minDistanceBetweenPhysicsLaunched = 30;
	
	bool probeResult;
	Transform fromObject;
	VD_Physics toObject;
	
	bool canUpdateProbeThisFrame;
	Vector3 direction;
	Vector3 transformDisplacement;
	float currentDistance;
	/// <summary>
	/// Once any probe touches toObject this stays true until InitProbeShot clears it.
	/// </summary>
	bool hasCollidedWithTarget;
	Vector3 initialRayPosition;
	Vector3 finalRayPosition;
	
	/// <summary>
	/// Once set, UpdateState returns Disactivated on every tick until Reset clears it.
	/// </summary>
	bool disactivate;
	
	int currentDrawnParticle;
	Vector3 initShotPosition;
	float distanceSinceLastPhysicsLaunched;
	int currentPhysicsLaunched;
	float distanceBetweenPhysicsLaunched;
	Vector3 lastCollisionPosition;
	
	bool isSlowModeActivated;

    public void SetSlowMode(bool slowMode)
	{
		isSlowModeActivated = slowMode;
	}

	private void InitializePhysicsComponent()
	{
		VD_PhysicsMovable auxPhysicsComponent;
		int numberOfPhysics = 0;
		// Busco y asigno todos los componentes con la entidad
		for (int i = 0; i < transform.childCount; i++)
		{
			  auxPhysicsComponent = transform.GetChild(i).GetComponent(typeof(VD_PhysicsMovable)) as VD_PhysicsMovable;
			if (auxPhysicsComponent != null)
			{
				numberOfPhysics ++;
			}
		}
		physicsComponents = new VD_PhysicsMovable[numberOfPhysics];
		numberOfPhysics=0;
		
		for (int i = 0; i < transform.childCount; i++)
		{
			  auxPhysicsComponent = transform.GetChild(i).GetComponent(typeof(VD_PhysicsMovable)) as VD_PhysicsMovable;
			if (auxPhysicsComponent != null)
			{
				physicsComponents[numberOfPhysics] = auxPhysicsComponent;
				// Probes are created with spawnParticles turned off.
				physicsComponents[numberOfPhysics].spawnParticles = false;
				numberOfPhysics += 1;
			}
		}
	}
	
	public override void Initialize()
	{
		InitializePhysicsComponent();
		SetFromTransformDisplacement(Vector3.zero);	
		base.Initialize ();
	}
	
	public Vector3 GetInitialRayPosition()
	{
		return initialRayPosition;
	}
	
	public Vector3 GetFinalRayPosition()
	{
		return finalRayPosition;
	}
	
	public Vector3 GetTargetPosition()
	{
		return toObject.GetCenterPosition();
	}


    public override void Reset()
    {
        disactivate = false;
        probeResult = false;
        canUpdateProbeThisFrame = false;
        currentPhysicsLaunched = 0;
		SetSlowMode(false);
        base.Reset();
    }

    public void LateReset()
    {
        // Disables every probe and rewinds the launch index, whereas Reset only rewinds the index.
        DisableAllPhysicComponents();
    }
	
	public bool GetProbeResult()
	{
		// Reported only in ResultsCalculated, so a value from an earlier shot is hidden once a new
		// probe starts.
		return currentState == LogicState.ResultsCalculated && probeResult;
	}
	
	bool CheckCollisions()
	{
		for (int i = 0; i < physicsComponents.Length; i++)
		{	
			// Stops at the first probe with any contact and records its position, so later probes
			// are not checked for a target hit on this pass.
			if (CheckCollisions(i))
			{
				lastCollisionPosition = physicsComponents[i].transform.position;
				return true;
			}
			
		}
		return false;
	}
	
	bool CheckCollisions (int physNumber)
	{	
		// count the total number of collisions
		int numCollisions = 0;
		if(physicsComponents[physNumber].collisionInfo.Floor.collisionWithTerrain.hasCollided)
			numCollisions ++;
		if(physicsComponents[physNumber].collisionInfo.Roof.collisionWithTerrain.hasCollided)
			numCollisions ++;
		if(physicsComponents[physNumber].collisionInfo.Left.collisionWithTerrain.hasCollided)
			numCollisions ++;
		if(physicsComponents[physNumber].collisionInfo.Right.collisionWithTerrain.hasCollided)
			numCollisions ++;
		
		// Any contact counts, terrain or object, target or not; a hit on the target is tracked
		// separately.
		numCollisions += physicsComponents[physNumber].collisionInfo.Right.collisionsWithObjects.Count +
						 physicsComponents[physNumber].collisionInfo.Roof.collisionsWithObjects.Count +
						 physicsComponents[physNumber].collisionInfo.Left.collisionsWithObjects.Count +
						 physicsComponents[physNumber].collisionInfo.Floor.collisionsWithObjects.Count;
		
		hasCollidedWithTarget = hasCollidedWithTarget || physicsComponents[physNumber].HasCollidedWithObject (toObject);
		
		return numCollisions > 0;
	}
	
	public void InitProbeShot()
	{
		InitNextProbeShotPhysics();
		
		probeResult = false;
		Vector3 position = fromObject.position + transformDisplacement;
		// Z is dropped from the start point used for aiming.
		initShotPosition = new Vector3(position.x, position.y, 0);
		
		distanceSinceLastPhysicsLaunched = 0;
		currentDistance = 0;
		// Spreads the launches along the path: e.g. 600 units with 4 probes gives a spacing of
		// 150, while 60 units gives 15, raised to the minimum of 30.
		distanceBetweenPhysicsLaunched = Mathf.Max(minDistanceBetweenPhysicsLaunched, Vector3.Distance(position, toObject.GetCenterPosition()) / physicsComponents.Length);
		
		hasCollidedWithTarget = false;
	}
	
	void InitNextProbeShotPhysics()
	{
		// Once every probe has been launched, further calls do nothing.
		if (currentPhysicsLaunched < physicsComponents.Length)
		{
			physicsComponents[currentPhysicsLaunched].Enable();
			Vector3 position = fromObject.position + transformDisplacement;
			physicsComponents[currentPhysicsLaunched].SetPositionWithoutDetectingCollisions(position);
			currentPhysicsLaunched ++;
		}
	}
	
	void UpdatePhysicsLaunched(float incr)
	{
		distanceSinceLastPhysicsLaunched += incr;
		if (distanceSinceLastPhysicsLaunched >= distanceBetweenPhysicsLaunched)
		{
			// The counter restarts at 0 rather than keeping the overshoot, so a spacing of 25 with
			// steps of 10 launches after every 30 units.
			distanceSinceLastPhysicsLaunched = 0;
			InitNextProbeShotPhysics();
		}
	}

	public bool DoProbeShot()
	{
		bool reachedMaxDistance = false;
		
		if (isSlowModeActivated)
		{
			// The direction is recomputed from the fixed start point each step, so it follows a
			// moving target within the z = 0 plane.
			this.direction = toObject.GetCenterPosition() - initShotPosition; 
			direction.z = 0;
			this.direction.Normalize();
			Vector3 displacement = incrPerFrameWhenSlow * direction;

			UpdatePhysicsLaunched(incrPerFrameWhenSlow);
			currentDistance += incrPerFrameWhenSlow;
			
			for (int i = 0; i < physicsComponents.Length; i++)
			{
				if (physicsComponents[i].IsEnabled())
					physicsComponents[i].transform.position = physicsComponents[i].transform.position + displacement;
			}
			// E.g. with steps of 10 and maxDistance 1000, this is reached on the 100th step, and
			// probe 0 is then snapped onto the target.
			reachedMaxDistance = currentDistance >= maxDistance;
			if (reachedMaxDistance)
				physicsComponents[0].transform.position = toObject.GetCenterPosition();
		}
		else
		{
			// Without slow mode no further probes launch; probe 0 goes straight to the target.
			physicsComponents[0].transform.position = toObject.GetCenterPosition();
		}
		
		// Past maxDistance the collision scan is skipped.
		return reachedMaxDistance || CheckCollisions();
	}
	
	void DisableAllPhysicComponents()
	{
		for (int i = 0; i < physicsComponents.Length; i++)
		{
			physicsComponents[i].Disable();
		}
		
		currentPhysicsLaunched = 0;
	}
	
	void CalculateProbeResults()
	{
		// Scans once more so contacts from the last step reach hasCollidedWithTarget and
		// lastCollisionPosition before the probes are disabled.
		CheckCollisions();
		probeResult = hasCollidedWithTarget;
		DisableAllPhysicComponents();
		Vector3 initialRayPosition = fromObject.position + transformDisplacement;
		this.initialRayPosition=initialRayPosition;
		// A hit ends the ray at the target centre; a miss ends it at the last recorded contact.
		if (probeResult)
		{
			this.finalRayPosition = GetTargetPosition();	
		}
		else
		{
			this.finalRayPosition = lastCollisionPosition;
		}
	}
	
	protected override LogicState UpdateState ()
	{
		// Deactivation overrides the step gate and every other state.
		if (disactivate)
			return LogicState.Disactivated;
		// Each UpdateProbe call allows exactly one step, and the flag is consumed here.
		if (canUpdateProbeThisFrame)
		{
			canUpdateProbeThisFrame = false;
			
			switch (currentState)
			{
			case LogicState.InitializeProbe:
				return LogicState.DoingProbeShot;
			
			case LogicState.DoingProbeShot:
				if (DoProbeShot())
					return LogicState.CalculatingResults;
				break;
			case LogicState.CalculatingResults:
				return LogicState.ResultsCalculated;
			case LogicState.ResultsCalculated:
				return LogicState.InitializeProbe;
			case LogicState.Disactivated:
				DisableAllPhysicComponents();
				break;
			}			
		}
		else
		{
			// A tick without UpdateProbe forces ResultsCalculated, skipping CalculatingResults if
			// a shot was running; the next UpdateProbe then starts a new shot through
			// InitializeProbe.
			return LogicState.ResultsCalculated;
		}
			
		return currentState;
	}
	
	public void UpdateProbe()
	{
		this.canUpdateProbeThisFrame = true;
	}
	
	public void SetProbeParameters(Transform fo, VD_Physics to)
	{
		fromObject = fo;
		toObject = to;
	}
	
	public void SetFromTransformDisplacement(Vector3 displacement)
	{
		transformDisplacement = displacement;
	}
	
	protected override void ChangeState (LogicState newState)
	{
		switch(newState)
		{
		// Entering InitializeProbe launches the first probe and sets up the distances,
		// CalculatingResults fills in the result and ray ends, and Disactivated retracts every
		// probe.
		case LogicState.InitializeProbe: 	  InitProbeShot();				break;
		case LogicState.DoingProbeShot:		  							    break;
		case LogicState.CalculatingResults:	  CalculateProbeResults();		break;
		case LogicState.ResultsCalculated:	   							    break;
			
		case LogicState.Disactivated: 		   DisableAllPhysicComponents();break;

		}
		
		base.ChangeState(newState);
	}
	
	public void Disactivate()
	{
		disactivate = true;
	}
}
