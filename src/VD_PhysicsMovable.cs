/*
 * A physics object that moves by its velocity. Gravity takes physicsManager.gravity times
 * maxVelocityDefault.y from the vertical velocity each second, and the object falls no faster than
 * maxVelocityDefault.y; the floor it stands on brakes it with the friction factor of its colour.
 * Each step it sweeps the terrain from where it was to where it moved, sideways first and then up
 * or down: walls, floor and roof stop it; while it stands on the terrain it climbs and follows
 * slopes up to maxTerrainAngle and slides down steeper ones. Paint: a green floor bounces it back
 * up (a little higher than it fell from), green walls and roofs bounce it away, blue ice and brown
 * have their own friction, red burns it. Against other objects it stands on them, stops under them
 * and beside them; when it walks into a movable that is not a character it pushes it, and the
 * pushed one moves against the terrain (a brown floor holds it in place).
 * A reset (of the level, or of the object by its logic) puts it back where it was when the Born
 * reached the last checkpoint (SaveState), or where the scene put it before that.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_PhysicsMovable : VD_Physics
{
	#region Editor variables
	public bool affectedByGravity = true;
	public Vector2 maxVelocityDefault = new Vector2(100f, 400f);
	#endregion

	#region Variables defined in script
	[System.NonSerialized]
	public bool isLookingRight = true;
	[System.NonSerialized]
	public bool isBouncing;
	[System.NonSerialized]
	public bool isSlidingRight;
	[System.NonSerialized]
	public float timeSliding;

	protected Vector3 velocityLastFrame;
	protected Vector3 velocityTwoFramesAgo;
	protected float timeOnAir;
	protected int framesGrounded;
	protected bool floorWasTerrain;
	protected TerrainColor groundColor = TerrainColor.Black;
	protected bool isOverIce;
	protected bool isSliding;
	protected bool bouncedThisFrame;
	protected bool beingPushedLeft;
	protected bool beingPushedRight;
	protected float timeSinceGreenSidesCollision;

	private Vector3 savedPosition;
	private bool hasSavedPosition;
	#endregion

	#region Reset
	// Sent to every object when the Born reaches a checkpoint.
	public virtual void SaveState()
	{
		savedPosition = transform.localPosition;
		hasSavedPosition = true;
	}

	// The first reset (the level starting, or the object made) saves the place it was given.
	public override void Reset()
	{
		if (hasSavedPosition)
			transform.localPosition = savedPosition;
		else
			SaveState();
		base.Reset();
		velocityLastFrame = Vector3.zero;
		velocityTwoFramesAgo = Vector3.zero;
		timeOnAir = 0f;
		framesGrounded = 0;
		floorWasTerrain = false;
		groundColor = TerrainColor.Black;
		isOverIce = false;
		isSliding = false;
		timeSliding = 0f;
		isBouncing = false;
		bouncedThisFrame = false;
		beingPushedLeft = false;
		beingPushedRight = false;
		timeSinceGreenSidesCollision = physicsManager.timeToNeglectFrictionAfterCollisionWithGreenSides;
	}
	#endregion

	#region Move
	public override void Move()
	{
		base.Move();

		float deltaTime = Time.deltaTime;
		float lastVelocityY = velocity.y;
		if (affectedByGravity)
		{
			velocity.y -= physicsManager.gravity * maxVelocityDefault.y * deltaTime;
			if (velocity.y < -maxVelocityDefault.y)
				velocity.y = -maxVelocityDefault.y;
		}

		UpdateHorizontalVelocity(deltaTime);

		if (isSliding && !IsOnAir())
		{
			float slideDirection = isSlidingRight ? 1f : -1f;
			if (velocity.x * slideDirection < physicsManager.slopePushPower)
				velocity.x = slideDirection * physicsManager.slopePushPower;
		}

		// The mean velocity of the step, so that a jump reaches the height of the tuning whatever the frame time.
		transform.position = transform.position + new Vector3(velocity.x, (lastVelocityY + velocity.y) * 0.5f, velocity.z) * deltaTime;
	}

	protected virtual void UpdateHorizontalVelocity(float deltaTime)
	{
		ApplyFriction(GetFrictionFactor(), 0f, deltaTime);
	}

	// Brakes the horizontal velocity down to limitSpeed: maxVelocityDefault.x times the factor per second.
	protected void ApplyFriction(float frictionFactor, float limitSpeed, float deltaTime)
	{
		float decrease = maxVelocityDefault.x * frictionFactor * deltaTime;
		if (velocity.x > limitSpeed)
			velocity.x = Mathf.Max(limitSpeed, velocity.x - decrease);
		else if (velocity.x < -limitSpeed)
			velocity.x = Mathf.Min(-limitSpeed, velocity.x + decrease);
	}

	// White is the air; black is the factor of every floor without an effect of its own.
	protected float GetFrictionFactor()
	{
		if (timeSinceGreenSidesCollision < physicsManager.timeToNeglectFrictionAfterCollisionWithGreenSides)
			return physicsManager.afterGreenCollisionFrictionFactor;
		if (IsOnAir())
			return physicsManager.whiteFrictionFactor;
		switch(groundColor)
		{
			case TerrainColor.Blue: return physicsManager.blueFrictionFactor;
			case TerrainColor.Brown: return physicsManager.brownFrictionFactor;
			default: return physicsManager.blackFrictionFactor;
		}
	}

	protected float GetAccelerationFactor()
	{
		if (IsOnAir())
			return physicsManager.whiteAccelerationFactor;
		switch(groundColor)
		{
			case TerrainColor.Blue: return physicsManager.blueAccelerationFactor;
			case TerrainColor.Brown: return physicsManager.brownAccelerationFactor;
			default: return physicsManager.blackAccelerationFactor;
		}
	}

	// In the air the object keeps the top speed of the floor it left.
	protected float GetMaxVelocityFactor()
	{
		switch(groundColor)
		{
			case TerrainColor.Blue: return physicsManager.blueMaxVelocityFactor;
			case TerrainColor.Brown: return physicsManager.brownMaxVelocityFactor;
			default: return physicsManager.blackMaxVelocityFactor;
		}
	}
	#endregion

	#region Terrain collisions
	public override void CheckCollisionsWithTerrain()
	{
		ResetAllCollisionsWithTerrain();
		if (currentTerrain == null || !currentTerrain.IsReaded())
			return;

		VD_Terrain terrain = currentTerrain;
		Vector3 position = transform.position;
		int stepPixels = 0;
		if (floorWasTerrain && framesGrounded > 0)
			stepPixels = CalculateStepPixels(terrain, position.x - lastPosition.x);

		CheckHorizontalCollisionWithTerrain(terrain, lastPosition, ref position, stepPixels);

		float epsilonX = 0.01f * terrain.terrainPixelToWorldFactor.x;
		float epsilonY = 0.01f * terrain.terrainPixelToWorldFactor.y;
		int lastBottomRow = terrain.CalculatePixelY(lastPosition.y + quad.bottomBound + epsilonY);
		int bottomRow = terrain.CalculatePixelY(position.y + quad.bottomBound + epsilonY);
		int leftColumn = terrain.CalculatePixelX(position.x + quad.leftBound + epsilonX);
		int rightColumn = terrain.CalculatePixelX(position.x + quad.rightBound - epsilonX);
		int centerColumn = terrain.CalculatePixelX(position.x + quad.center.x);
		int angle;
		TerrainColor color;
		float terrainH;
		int pixelH;
		Vector2 colorPixel;

		if (position.y <= lastPosition.y)
		{
			// Down to where it moved; standing on the terrain it also follows a slope going down.
			if (terrain.CheckFloor(leftColumn, rightColumn, lastBottomRow, bottomRow, stepPixels, out angle, out color, out terrainH, out pixelH, out colorPixel)
				|| (stepPixels > 0 && terrain.CheckFloor(leftColumn, rightColumn, bottomRow - 1, bottomRow - stepPixels, 0, out angle, out color, out terrainH, out pixelH, out colorPixel)))
			{
				position.y = terrainH - quad.bottomBound;
				SetCollisionWithTerrain(Direction.Floor, color, angle);

				float absAngle = Mathf.Abs(angle);
				isSliding = absAngle > physicsManager.maxTerrainAngle
					&& absAngle < physicsManager.maxSlidingAngleIfNotBorder && terrain.NearAnglesAreSlope(angle < 0 ? Direction.Left : Direction.Right, (int)colorPixel.x, pixelH);
				isSlidingRight = angle < 0;
			}
		}
		else if (terrain.CheckRoof(centerColumn, lastBottomRow, bottomRow, quad.width, quad.height, out angle, out color, out terrainH, out pixelH, out colorPixel))
		{
			position.y = terrainH - quad.bottomBound;
			SetCollisionWithTerrain(Direction.Roof, color, angle);
		}

		transform.position = position;

		for (int i = 0; i < 4; i++)
		{
			VD_Collision collision = collisionInfo.GetDirectionInfo((Direction)i).collisionWithTerrain;
			if (collision.hasCollided)
				OnCollisionWithTerrain(collision.direction, collision.collisionColor);
		}
	}

	// Moves position.x from fromPosition.x up to the first wall; the lowest stepPixels rows are left
	// to the floor test, which climbs them. True when a wall stopped it.
	private bool CheckHorizontalCollisionWithTerrain(VD_Terrain terrain, Vector3 fromPosition, ref Vector3 position, int stepPixels)
	{
		TerrainColor color;
		float terrainX;
		int pixelX;
		Vector2 colorPixel;
		float epsilonX = 0.01f * terrain.terrainPixelToWorldFactor.x;
		float epsilonY = 0.01f * terrain.terrainPixelToWorldFactor.y;
		int bottomRow = terrain.CalculatePixelY(fromPosition.y + quad.bottomBound + epsilonY) + stepPixels;
		int topRow = terrain.CalculatePixelY(fromPosition.y + quad.topBound - epsilonY);

		if (position.x > fromPosition.x)
		{
			int fromColumn = terrain.CalculatePixelX(fromPosition.x + quad.rightBound - epsilonX) + 1;
			int toColumn = terrain.CalculatePixelX(position.x + quad.rightBound - epsilonX);
			if (terrain.CheckRight(fromColumn, toColumn, bottomRow, topRow, out color, out terrainX, out pixelX, out colorPixel))
			{
				position.x = terrainX - quad.rightBound;
				SetCollisionWithTerrain(Direction.Right, color, 0);
				return true;
			}
		}
		else if (position.x < fromPosition.x)
		{
			int fromColumn = terrain.CalculatePixelX(fromPosition.x + quad.leftBound + epsilonX) - 1;
			int toColumn = terrain.CalculatePixelX(position.x + quad.leftBound + epsilonX);
			if (terrain.CheckLeft(fromColumn, toColumn, bottomRow, topRow, out color, out terrainX, out pixelX, out colorPixel))
			{
				position.x = terrainX - quad.leftBound;
				SetCollisionWithTerrain(Direction.Left, color, 0);
				return true;
			}
		}
		return false;
	}

	// Rows a step of movementX may climb or go down: the rise of a slope of maxTerrainAngle, at most
	// half the height of the object.
	protected int CalculateStepPixels(VD_Terrain terrain, float movementX)
	{
		float maxAngle = physicsManager.maxTerrainAngle * Mathf.Deg2Rad;
		int stepPixels = Mathf.CeilToInt(Mathf.Abs(movementX) * terrain.worldToTerrainPixelFactor.x * Mathf.Sin(maxAngle) / Mathf.Cos(maxAngle)) + 1;
		return Mathf.Min(stepPixels, (int)(quad.height * terrain.worldToTerrainPixelFactor.y * 0.5f));
	}

	protected void SetCollisionWithTerrain(Direction direction, TerrainColor color, int terrainAngle)
	{
		VD_Collision collision = new VD_Collision();
		collision.hasCollided = true;
		collision.collisionColor = color;
		collision.direction = direction;
		collision.paramI = terrainAngle;
		collisionInfo.GetDirectionInfo(direction).collisionWithTerrain = collision;
	}

	// The effect of the terrain met on one side, once the object is back out of it.
	protected virtual void OnCollisionWithTerrain(Direction direction, TerrainColor color)
	{
		if (color == TerrainColor.Red)
			ActivateBurnThisFrame();

		switch(direction)
		{
			case Direction.Floor:
				groundColor = color;
				if (color == TerrainColor.Green && affectedByGravity && -velocity.y >= physicsManager.minVelocityToBounceY && CanBounce())
				{
					float gravityAcceleration = physicsManager.gravity * maxVelocityDefault.y;
					float bounceVelocity = Mathf.Sqrt(velocity.y * velocity.y + 2f * gravityAcceleration * physicsManager.bounceExtraHeight);
					if (bounceVelocity * bounceVelocity / (2f * gravityAcceleration) >= physicsManager.minBounceHeight)
					{
						velocity.y = bounceVelocity;
						isBouncing = true;
						bouncedThisFrame = true;
						break;
					}
				}
				if (velocity.y < 0f)
					velocity.y = 0f;
				break;

			case Direction.Roof:
				isBouncing = false;
				if (color == TerrainColor.Green)
					velocity.y = -Mathf.Abs(velocity.y);
				else if (velocity.y > 0f)
					velocity.y = 0f;
				break;

			default:
				float towards = (direction == Direction.Right) ? 1f : -1f;
				if (velocity.x * towards > 0f)
				{
					if (color == TerrainColor.Green && Mathf.Abs(velocity.x) >= physicsManager.minGreenSidesBounceVelocity)
					{
						velocity.x = -velocity.x;
						timeSinceGreenSidesCollision = 0f;
					}
					else
						velocity.x = 0f;
				}
				break;
		}
	}

	protected virtual bool CanBounce()
	{
		return true;
	}

	public bool HasCollidedWithGreenFloor()
	{
		return collisionInfo.Floor.collisionWithTerrain.hasCollided && collisionInfo.Floor.collisionWithTerrain.collisionColor == TerrainColor.Green;
	}

	public bool IsOverOutOfTerrainElapsedTime()
	{
		return timeOutOfTerrain >= physicsManager.maxElapsedTimeOutOfTerrain;
	}
	#endregion

	#region Object collisions
	/// <summary>
	/// The one that moved towards the other resolves the collision (both do when both did, and what
	/// rests on something resolves its floor); a plain VD_Physics never moves itself out, so against
	/// it this object always does. On the floor it stands on the other
	/// (a character or a flyer can not be stood on: it also pushes this object off), under the
	/// roof it stops, and beside it it stops after pushing the other as far as it goes.
	/// </summary>
	public override void AddCollisionWithObject(Direction direction, VD_Physics other)
	{
		base.AddCollisionWithObject(direction, other);

		Vector3 movement = transform.position - lastPosition;
		bool otherResolves = other is VD_PhysicsMovable;
		Vector3 position = transform.position;

		switch(direction)
		{
			case Direction.Floor:
				if (otherResolves && movement.y > 0f)
					return;
				position.y = other.transform.position.y + other.quad.topBound - quad.bottomBound;
				if (other is VD_PhysicsCharacter || other is VD_PhysicsFlyingCharacter)
				{
					float side = (GetCenterPosition().x < other.GetCenterPosition().x) ? -1f : 1f;
					velocity = new Vector3(side * physicsManager.autoPushWhenCantStackForce.x, physicsManager.autoPushWhenCantStackForce.y, 0f);
				}
				else if (velocity.y < other.GetVelocity().y)
					velocity.y = other.GetVelocity().y;
				break;

			case Direction.Roof:
				if (otherResolves && movement.y <= 0f)
					return;
				position.y = other.transform.position.y + other.quad.bottomBound - quad.topBound;
				if (velocity.y > other.GetVelocity().y)
					velocity.y = other.GetVelocity().y;
				isBouncing = false;
				break;

			default:
				float towards = (direction == Direction.Right) ? 1f : -1f;
				float approach = movement.x * towards;
				if (otherResolves && approach <= 0f)
					return;
				float penetration;
				if (direction == Direction.Right)
					penetration = position.x + quad.rightBound - (other.transform.position.x + other.quad.leftBound);
				else
					penetration = other.transform.position.x + other.quad.rightBound - (position.x + quad.leftBound);
				if (penetration <= 0f)
					return;
				if (approach > 0f && other is VD_PhysicsMovable && !(other is VD_PhysicsCharacter) && !(other is VD_PhysicsFlyingCharacter))
					penetration -= ((VD_PhysicsMovable)other).Push(towards * penetration, this);
				if (penetration > 0f)
				{
					position.x -= towards * penetration;
					if (velocity.x * towards > 0f)
						velocity.x = 0f;
				}
				break;
		}

		transform.position = position;
	}

	// Moves this object by amount because pusher walked into it (which recorded the contact for both);
	// returns how far it went.
	private float Push(float amount, VD_Physics pusher)
	{
		if (amount > 0f)
			beingPushedLeft = true;
		else
			beingPushedRight = true;

		if (!IsOnAir() && groundColor == TerrainColor.Brown)
			return 0f;

		Vector3 position = transform.position + new Vector3(amount, 0f, 0f);
		if (IsOnReadedTerrain() && !ignoreTerrainCollisions)
		{
			int stepPixels = 0;
			if (floorWasTerrain && framesGrounded > 0)
				stepPixels = CalculateStepPixels(currentTerrain, amount);
			CheckHorizontalCollisionWithTerrain(currentTerrain, transform.position, ref position, stepPixels);
		}
		float moved = position.x - transform.position.x;
		transform.position = position;

		// On ice what is pushed goes on sliding.
		if (isOverIce)
			velocity.x = pusher.GetVelocity().x;

		return Mathf.Abs(moved);
	}

	public bool HasCollidedWithObject(VD_Physics physics)
	{
		for (int i = 0; i < 4; i++)
		{
			List<VD_Collision> collisions = collisionInfo.GetDirectionInfo((Direction)i).collisionsWithObjects;
			for (int j = 0; j < collisions.Count; j++)
			{
				if (collisions[j].otherObject == physics)
					return true;
			}
		}
		return false;
	}

	public bool IsBeingPushedLeft()
	{
		return beingPushedLeft;
	}

	public bool IsBeingPushedRight()
	{
		return beingPushedRight;
	}
	#endregion

	#region Control vars
	public override void UpdateBounceStuff()
	{
		if (isBouncing && velocity.y <= 0f)
			isBouncing = false;
	}

	public override void UpdatePushingStuff()
	{
		beingPushedLeft = false;
		beingPushedRight = false;
	}

	public override void UpdateIceStuff()
	{
		isOverIce = !IsOnAir() && groundColor == TerrainColor.Blue;
	}

	/// <summary>
	/// Ground bookkeeping of the step. On air counts from the last step with a floor (a bounce is
	/// not one); leaving a floor without jumping starts the fall at initYVelocity.
	/// </summary>
	public override void UpdateControlVars()
	{
		float deltaTime = Time.deltaTime;
		if (collisionInfo.Floor.HasCollided() && !bouncedThisFrame)
		{
			timeOnAir = 0f;
			if (framesGrounded < 1000)
				framesGrounded++;
			floorWasTerrain = collisionInfo.Floor.collisionWithTerrain.hasCollided;
			if (!floorWasTerrain)
				groundColor = TerrainColor.Object;
		}
		else
		{
			if (framesGrounded > 0 && affectedByGravity && velocity.y <= 0f && velocity.y > -physicsManager.initYVelocity)
				velocity.y = -physicsManager.initYVelocity;
			timeOnAir += deltaTime;
			framesGrounded = 0;
			floorWasTerrain = false;
		}

		if (IsOnAir())
			isSliding = false;
		if (isSliding)
			timeSliding += deltaTime;
		else
			timeSliding = 0f;

		bouncedThisFrame = false;
		timeSinceGreenSidesCollision += deltaTime;
		velocityTwoFramesAgo = velocityLastFrame;
		velocityLastFrame = velocity;

		base.UpdateControlVars();
	}

	public override bool IsOnAir()
	{
		if (isOverIce)
			return timeOnAir >= physicsManager.timeToStartFallingOnIce;
		return timeOnAir >= physicsManager.timeToStartFalling;
	}

	public Vector3 GetLastMovement()
	{
		return lastMovement;
	}

	public Vector3 GetVelocityTwoFramesAgo()
	{
		return velocityTwoFramesAgo;
	}
	#endregion
}
