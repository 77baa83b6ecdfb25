/*
 * Base of every physics object. The body is a box (quad) given relative to the transform: width by
 * height with its bottom centre on transform.position (its centre with centeredQuad, for the bodies
 * that their logic places by their centre). VD_PhysicsManager keeps the enabled objects
 * and steps them once a frame: UpdateBounceStuff, Move, CalculateCurrentTerrain and the other
 * Update...Stuff calls, then CheckCollisionsWithTerrain, then the collisions between objects
 * (AddCollisionWithObject, NotifyOverlaping for triggers), then UpdateControlVars and
 * UpdateGraphicsDisplacement. What was met in the step is kept in collisionInfo until the next one.
 * A plain VD_Physics does not move by itself: it is a solid that its logic may move by its
 * transform (the collisions still see how far it went since the last step); the objects that move
 * by velocity are VD_PhysicsMovable and its subclasses.
 * Initialize (sent by the logic of the object, or run by the first Enable of a body that no logic
 * initialized) reads the managers, resets the object and enables it; Reset does not change whether
 * the object is enabled, the logic decides that.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_Physics : MonoBehaviour
{
	#region Editor variables
	public float width = 20f;
	public float height = 30f;
	public CollisionLayer collisionLayer = CollisionLayer.Standard;
	public List<CollisionLayer> doNotCollisionWith = new List<CollisionLayer>();
	public bool canActivateTriggers = true;
	public bool ignoreObjectCollisions;
	public bool ignoreTerrainCollisions;
	public bool disableCollisionsFromFloor;
	public bool disableAutoSleeping;
	public bool spawnParticles = true;
	public bool centeredQuad;
	#endregion

	#region Variables defined in script
	[System.NonSerialized]
	public int id = -1;
	[System.NonSerialized]
	public bool marked;
	[System.NonSerialized]
	public bool enabledThisFrame;
	[System.NonSerialized]
	public VD_Quad quad;
	[System.NonSerialized]
	public VD_CollisionInfo collisionInfo;

	protected VD_PhysicsManager physicsManager;
	protected VD_GameWorldManager gameWorldManager;
	protected VD_Terrain currentTerrain;
	protected Vector2 currentTerrainPixel;
	protected Vector3 velocity;
	protected Vector3 lastPosition;
	protected Vector3 lastMovement;
	protected float timeOutOfTerrain;
	protected bool canMove = true;

	private bool isEnabled;
	private bool isInitialized;
	private float redCounter;
	private bool burnThisFrame;
	private bool forceUnattachAllParticles;
	private VD_LogicParticle fireParticle;
	private Vector3 fireParticleDisplacement;
	#endregion

	#region Initialization
	void Awake()
	{
		physicsManager = VD_PhysicsManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		quad = new VD_Quad(GetQuadCenter(), width, height);
		collisionInfo = new VD_CollisionInfo();
		lastPosition = transform.position;
	}

	public virtual void Initialize()
	{
		isInitialized = true;
		physicsManager = VD_PhysicsManager.Instance;
		gameWorldManager = VD_GameWorldManager.Instance;
		quad.SetQuadParameters(GetQuadCenter(), width, height);
		Reset();
		Enable();
	}

	// The box's centre relative to the transform: above the position, or on it with centeredQuad.
	private Vector3 GetQuadCenter()
	{
		return new Vector3(0f, centeredQuad ? 0f : height * 0.5f, 0f);
	}

	public virtual void Reset()
	{
		velocity = Vector3.zero;
		lastPosition = transform.position;
		lastMovement = Vector3.zero;
		canMove = true;
		enabledThisFrame = false;
		timeOutOfTerrain = 0f;
		burnThisFrame = false;
		forceUnattachAllParticles = false;
		UnattachFireParticle(false);
		if (redCounter > 0f)
		{
			redCounter = 0f;
			SendMessageUpwards("Burning", 0f, SendMessageOptions.DontRequireReceiver);
		}
		collisionInfo.ResetCollisionsWithObjects();
		collisionInfo.ResetCollisionsWithTerrain();
		CalculateCurrentTerrain();
	}
	#endregion

	#region Enable
	public virtual void Enable()
	{
		// A body that no logic initialized (a trigger on a child of the logic it tells) starts here.
		if (!isInitialized)
		{
			Initialize();
			return;
		}
		if (!isEnabled)
			lastPosition = transform.position;
		isEnabled = true;
		physicsManager.EnablePhysicsObject(this);
	}

	public virtual void Disable()
	{
		isEnabled = false;
		physicsManager.DisablePhysicsObject(this);
		physicsManager.RemoveCollisionsWithThisObjectFromOtherObjects(this);
		collisionInfo.ResetCollisionsWithObjects();
		collisionInfo.ResetCollisionsWithTerrain();
	}

	public bool IsEnabled()
	{
		return isEnabled;
	}

	public bool IsSleeping()
	{
		return physicsManager.IsSleeping(this);
	}

	public bool CanMove()
	{
		return canMove;
	}

	public void SetCanMove(bool can)
	{
		canMove = can;
	}

	public void SetIgnoreObjectsCollisions(bool ignore)
	{
		ignoreObjectCollisions = ignore;
		physicsManager.SetIDAndPrecalculateCollisions(this);
	}
	#endregion

	#region Virtuals of the physics step
	public virtual bool HasToCheckCollisions()
	{
		return true;
	}

	public virtual bool IsTrigger()
	{
		return false;
	}

	public virtual bool IsOnAir()
	{
		return false;
	}

	public virtual bool IsStickedNotFloor()
	{
		return false;
	}

	public virtual Color GetDebugLinesColor()
	{
		return Color.green;
	}

	// A plain physics object is moved by its logic, not by the physics step.
	public virtual void Move()
	{
	}

	// The effects of the paint (bounce, brown, pushing, ice) are for the objects that move:
	// VD_PhysicsMovable and VD_PhysicsCharacter.
	public virtual void UpdateBounceStuff()
	{
	}

	public virtual void UpdateBrownStuff()
	{
	}

	public virtual void UpdatePushingStuff()
	{
	}

	public virtual void UpdateIceStuff()
	{
	}

	// A plain physics object does not collide with the terrain.
	public virtual void CheckCollisionsWithTerrain()
	{
		ResetAllCollisionsWithTerrain();
	}

	public void ResetAllCollisionsWithTerrain()
	{
		collisionInfo.ResetCollisionsWithTerrain();
	}

	/// <summary>
	/// Records that this object met the other one on the given side, and the other one records it on
	/// the opposite side (once this one has moved out of it, the other no longer meets it in its own
	/// turn). Subclasses that move also separate themselves from it.
	/// </summary>
	public virtual void AddCollisionWithObject(Direction direction, VD_Physics other)
	{
		RecordCollisionWithObject(direction, other);
		other.RecordCollisionWithObject(GetOppositeDirection(direction), this);
	}

	// Keeps the contact once a step, whichever of the two found it, and tells the components of this
	// object (ApplyObjectEffect).
	public void RecordCollisionWithObject(Direction direction, VD_Physics other)
	{
		List<VD_Collision> collisions = collisionInfo.GetDirectionInfo(direction).collisionsWithObjects;
		for (int i = 0; i < collisions.Count; i++)
		{
			if (collisions[i].otherObject == other)
				return;
		}
		VD_Collision collision = new VD_Collision();
		collision.hasCollided = true;
		collision.collisionColor = TerrainColor.Object;
		collision.otherObject = other;
		collision.direction = direction;
		collisions.Add(collision);
		SendMessage("ApplyObjectEffect", collision, SendMessageOptions.DontRequireReceiver);
	}

	static Direction GetOppositeDirection(Direction direction)
	{
		switch(direction)
		{
			case Direction.Floor: return Direction.Roof;
			case Direction.Roof: return Direction.Floor;
			case Direction.Left: return Direction.Right;
			default: return Direction.Left;
		}
	}

	public virtual void NotifyOverlaping(VD_Physics overlappingObject)
	{
	}

	// Lower objects are resolved first, so what stands on them lands on their final position.
	public float CalculateCheckCollisionsOrder()
	{
		return GetBottomCenterPosition().y;
	}

	public virtual void UpdateControlVars()
	{
		lastMovement = transform.position - lastPosition;
		lastPosition = transform.position;
		UpdateRedCounter();
	}

	// The attached graphics (the fire) keep the displacement from the body they had when attached.
	public void UpdateGraphicsDisplacement()
	{
		if (fireParticle != null)
			fireParticle.transform.position = transform.position + fireParticleDisplacement;
	}

	public virtual void LateUpdate()
	{
	}
	#endregion

	#region Terrain
	public void CalculateCurrentTerrain()
	{
		Vector2 terrainPixel = Vector2.zero;
		currentTerrain = physicsManager.CalculateCurrentTerrain(transform.position, currentTerrain, ref terrainPixel);
		if (currentTerrain != null)
			currentTerrainPixel = terrainPixel;
	}

	public VD_Terrain GetCurrentTerrain()
	{
		return currentTerrain;
	}

	public Vector2 GetCurrentTerrainPixel()
	{
		return currentTerrainPixel;
	}

	public bool IsOnReadedTerrain()
	{
		return currentTerrain != null && currentTerrain.IsReaded();
	}

	public bool IsOnNotReadedTerrain()
	{
		return currentTerrain != null && !currentTerrain.IsReaded();
	}

	public bool IsNotOnTerrain()
	{
		return currentTerrain == null;
	}

	public void UpdateOutSideTerrainStatus()
	{
		if (IsNotOnTerrain())
			timeOutOfTerrain += Time.deltaTime;
		else
			timeOutOfTerrain = 0f;
	}
	#endregion

	#region Red
	public void ActivateBurnThisFrame()
	{
		burnThisFrame = true;
	}

	/// <summary>
	/// While the object burns (red terrain touched or ActivateBurnThisFrame) the counter grows, else
	/// it cools down at the same pace. The logic hears Burning(counter / redKillTime) while it is
	/// above zero, and KillIt(Dying.Fire) when it reaches redKillTime.
	/// </summary>
	public void UpdateRedCounter()
	{
		float lastRedCounter = redCounter;
		if (burnThisFrame && isEnabled)
		{
			redCounter = Mathf.Min(redCounter + Time.deltaTime, physicsManager.redKillTime);
			AttachFireParticle();
		}
		else
		{
			redCounter = Mathf.Max(redCounter - Time.deltaTime, 0f);
			UnattachFireParticle(false);
		}
		burnThisFrame = false;

		if (redCounter > 0f || lastRedCounter > 0f)
			SendMessageUpwards("Burning", redCounter / physicsManager.redKillTime, SendMessageOptions.DontRequireReceiver);

		if (redCounter >= physicsManager.redKillTime && lastRedCounter < physicsManager.redKillTime)
			SendMessageUpwards("KillIt", Dying.Fire, SendMessageOptions.DontRequireReceiver);
	}

	public void AttachFireParticle()
	{
		if (fireParticle == null && spawnParticles && !forceUnattachAllParticles)
		{
			fireParticle = gameWorldManager.InitParticle(ParticleType.Fire, TextAnchor.LowerCenter, GetBottomCenterPosition(), Quaternion.identity, quad.width);
			fireParticleDisplacement = fireParticle.transform.position - transform.position;
		}
	}

	// letItEnd: the fire stops following the body and ends with its animation, instead of at once.
	public void UnattachFireParticle(bool letItEnd)
	{
		if (fireParticle != null)
		{
			if (!letItEnd)
				fireParticle.FinishParticle();
			fireParticle = null;
		}
	}

	public void ForceUnAttachAllParticles()
	{
		UnattachFireParticle(false);
	}

	public void SetForceUnattachAllParticles(bool force)
	{
		forceUnattachAllParticles = force;
		if (force)
			ForceUnAttachAllParticles();
	}
	#endregion

	#region Getters and setters
	public CollisionLayer GetCollisionLayer()
	{
		return collisionLayer;
	}

	public Vector3 GetVelocity()
	{
		return velocity;
	}

	public void SetVelocity(Vector3 newVelocity)
	{
		velocity = newVelocity;
	}

	public void SetPositionWithoutDetectingCollisions(Vector3 position)
	{
		transform.position = position;
		lastPosition = position;
		CalculateCurrentTerrain();
	}

	public float GetWidth()
	{
		return quad.width;
	}

	public float GetHeight()
	{
		return quad.height;
	}

	public Vector3 GetPosition()
	{
		return transform.position;
	}

	public Vector3 GetLastPosition()
	{
		return lastPosition;
	}

	public Vector3 GetCenterPosition()
	{
		return transform.position + quad.center;
	}

	public Vector3 GetBottomCenterPosition()
	{
		return transform.position + new Vector3(quad.center.x, quad.bottomBound, 0f);
	}

	public Vector3 GetTopCenterPosition()
	{
		return transform.position + new Vector3(quad.center.x, quad.topBound, 0f);
	}

	public Vector3 GetCenterLeftPosition()
	{
		return transform.position + new Vector3(quad.leftBound, quad.center.y, 0f);
	}

	public Vector3 GetCenterRightPosition()
	{
		return transform.position + new Vector3(quad.rightBound, quad.center.y, 0f);
	}

	public Vector3 GetLastBottomCenterPosition()
	{
		return lastPosition + new Vector3(quad.center.x, quad.bottomBound, 0f);
	}

	public Vector3 GetLastTopCenterPosition()
	{
		return lastPosition + new Vector3(quad.center.x, quad.topBound, 0f);
	}

	public Vector3 GetLastCenterLeftPosition()
	{
		return lastPosition + new Vector3(quad.leftBound, quad.center.y, 0f);
	}

	public Vector3 GetLastCenterRightPosition()
	{
		return lastPosition + new Vector3(quad.rightBound, quad.center.y, 0f);
	}
	#endregion
}
