/*
 * The body of the Born and of the creatures that walk. Its logic says each frame where it wants to
 * go (SetNextMovement; the speed defaults to maxVelocityDefault.x) and when to jump; the body
 * accelerates towards that speed and brakes with the factors of the floor colour (air, black, blue
 * ice, brown), turns to look where it goes, jumps at maxVelocityDefault.y when it has a floor under
 * it (or had one less than timeToStartFalling ago) and lands, bounces on green unless its logic
 * cancels the bounce, and tells when it stands at the border of a cliff, slides down a steep slope,
 * or pushes something.
 * Brown: the Born (collision layer Born) that hits a brown roof or wall, or walks into a brown wall
 * closer than the brown margins, sticks to it: no gravity, no walking, until UnStick (a jump away
 * from a wall; a drop from a roof) or until the brown under it is gone. Control comes back
 * timeUntilCanControlAfterUnsticked after unsticking.
 */
using UnityEngine;

public class VD_PhysicsCharacter : VD_PhysicsMovable
{
	#region Variables defined in script
	[System.NonSerialized]
	public bool isJumping;
	[System.NonSerialized]
	public bool isPushingSomething;
	[System.NonSerialized]
	public bool isAtBorderLeft;
	[System.NonSerialized]
	public bool isStickedToTop;
	[System.NonSerialized]
	public bool isStickedToLeft;
	[System.NonSerialized]
	public bool isStickedToRight;

	private MoveDirection nextMovement = MoveDirection.Stop;
	// Below zero: the speed is maxVelocityDefault.x.
	private float nextMovementSpeed = -1f;
	private bool inputMovementEnabled = true;
	private bool lookingRightBeforeMove = true;
	private bool isAtTerrainBorder;
	private bool cancelBounce;
	private bool cancelledBounce;
	private float timeSinceUnsticked;
	#endregion

	#region Reset
	public override void Reset()
	{
		base.Reset();
		isJumping = false;
		isPushingSomething = false;
		isAtTerrainBorder = false;
		isAtBorderLeft = false;
		isStickedToTop = false;
		isStickedToLeft = false;
		isStickedToRight = false;
		nextMovement = MoveDirection.Stop;
		nextMovementSpeed = -1f;
		inputMovementEnabled = true;
		lookingRightBeforeMove = isLookingRight;
		cancelBounce = false;
		cancelledBounce = false;
		timeSinceUnsticked = physicsManager.timeUntilCanControlAfterUnsticked;
	}
	#endregion

	#region Movement
	public void SetNextMovement(MoveDirection direction)
	{
		nextMovement = direction;
		nextMovementSpeed = -1f;
	}

	public void SetNextMovement(MoveDirection direction, float speed)
	{
		nextMovement = direction;
		nextMovementSpeed = speed;
	}

	private float GetNextMovementSpeed()
	{
		if (nextMovementSpeed < 0f)
			return maxVelocityDefault.x;
		return nextMovementSpeed;
	}

	public bool HasTriedToMove()
	{
		return inputMovementEnabled && nextMovement != MoveDirection.Stop && GetNextMovementSpeed() > 0f;
	}

	public bool HasChangedDirection()
	{
		return isLookingRight != lookingRightBeforeMove;
	}

	public void EnableInputMovement()
	{
		inputMovementEnabled = true;
	}

	public void DisableInputMovement()
	{
		inputMovementEnabled = false;
	}

	public override void Move()
	{
		timeSinceUnsticked += Time.deltaTime;
		lookingRightBeforeMove = isLookingRight;
		if (inputMovementEnabled)
		{
			if (nextMovement == MoveDirection.Right)
				isLookingRight = true;
			else if (nextMovement == MoveDirection.Left)
				isLookingRight = false;
		}

		if (IsStickedNotFloor())
		{
			velocity = Vector3.zero;
			return;
		}

		base.Move();
	}

	protected override void UpdateHorizontalVelocity(float deltaTime)
	{
		// The jump away from a brown wall keeps its speed until control comes back, and the bounce
		// off a green wall carries it, with the friction of after a green collision only.
		if (timeSinceUnsticked < physicsManager.timeUntilCanControlAfterUnsticked)
			return;
		if (timeSinceGreenSidesCollision < physicsManager.timeToNeglectFrictionAfterCollisionWithGreenSides)
		{
			ApplyFriction(GetFrictionFactor(), 0f, deltaTime);
			return;
		}

		float direction = 0f;
		if (HasTriedToMove() && !(isSliding && !IsOnAir()))
			direction = (nextMovement == MoveDirection.Right) ? 1f : -1f;

		float targetSpeed = GetNextMovementSpeed() * GetMaxVelocityFactor();
		if (direction != 0f)
		{
			if (velocity.x * direction < targetSpeed)
			{
				velocity.x += direction * targetSpeed * GetAccelerationFactor() * deltaTime;
				if (velocity.x * direction > targetSpeed)
					velocity.x = direction * targetSpeed;
			}
			else
				ApplyFriction(GetFrictionFactor(), targetSpeed, deltaTime);
		}
		else
			ApplyFriction(GetFrictionFactor(), 0f, deltaTime);
	}

	public void Jump()
	{
		if (IsOnAir() || IsStickedNotFloor())
			return;
		velocity.y = maxVelocityDefault.y;
		isJumping = true;
		SetOnAir();
	}

	public bool IsSliding()
	{
		return isSliding;
	}

	public bool IsOverIce()
	{
		return isOverIce;
	}

	public bool IsAtTerrainBorder()
	{
		return isAtTerrainBorder;
	}

	public override void UpdatePushingStuff()
	{
		base.UpdatePushingStuff();
		isPushingSomething = false;
	}
	#endregion

	#region Ground
	public bool IsGrounded()
	{
		return framesGrounded >= physicsManager.framesForGrounding;
	}

	public void SetGrounded(bool grounded)
	{
		if (grounded)
		{
			framesGrounded = physicsManager.framesForGrounding;
			timeOnAir = 0f;
		}
		else
			SetOnAir();
	}

	public void SetOnAir()
	{
		framesGrounded = 0;
		timeOnAir = Mathf.Max(physicsManager.timeToStartFalling, physicsManager.timeToStartFallingOnIce);
		isOverIce = false;
	}

	public void SetFramesForGrounding(int frames)
	{
		framesGrounded = frames;
	}

	public override void UpdateControlVars()
	{
		if (isJumping && velocity.y <= 0f)
			isJumping = false;
		base.UpdateControlVars();
	}
	#endregion

	#region Terrain collisions
	public override void CheckCollisionsWithTerrain()
	{
		base.CheckCollisionsWithTerrain();

		// At a border the middle of the body has no floor under it; the border is on the side
		// that has none either.
		isAtTerrainBorder = false;
		if (collisionInfo.Floor.collisionWithTerrain.hasCollided)
		{
			VD_Terrain terrain = currentTerrain;
			float epsilonX = 0.01f * terrain.terrainPixelToWorldFactor.x;
			int row = terrain.CalculatePixelY(GetBottomCenterPosition().y + 0.01f * terrain.terrainPixelToWorldFactor.y) - 1;
			int leftColumn = terrain.CalculatePixelX(transform.position.x + quad.leftBound + epsilonX);
			int centerColumn = terrain.CalculatePixelX(transform.position.x + quad.center.x);
			int angle;
			TerrainColor color;
			float terrainH;
			int pixelH;
			Vector2 colorPixel;
			if (!terrain.CheckFloor(centerColumn, centerColumn, row, row, 0, out angle, out color, out terrainH, out pixelH, out colorPixel))
			{
				isAtTerrainBorder = true;
				isAtBorderLeft = !terrain.CheckFloor(leftColumn, centerColumn, row, row, 0, out angle, out color, out terrainH, out pixelH, out colorPixel);
			}
		}
	}

	protected override void OnCollisionWithTerrain(Direction direction, TerrainColor color)
	{
		if (direction == Direction.Roof)
			isJumping = false;
		if (color == TerrainColor.Brown && direction != Direction.Floor && CanStick())
		{
			Stick(direction);
			return;
		}
		base.OnCollisionWithTerrain(direction, color);
	}

	public void SetCancelBounce(bool cancel)
	{
		cancelBounce = cancel;
	}

	public bool CancelledBounce()
	{
		return cancelledBounce;
	}

	protected override bool CanBounce()
	{
		if (cancelBounce)
		{
			cancelledBounce = true;
			return false;
		}
		return true;
	}

	public override void UpdateBounceStuff()
	{
		base.UpdateBounceStuff();
		cancelledBounce = false;
	}
	#endregion

	#region Object collisions
	public override void AddCollisionWithObject(Direction direction, VD_Physics other)
	{
		if (HasTriedToMove() && ((direction == Direction.Left && nextMovement == MoveDirection.Left) || (direction == Direction.Right && nextMovement == MoveDirection.Right)))
			isPushingSomething = true;
		base.AddCollisionWithObject(direction, other);
	}
	#endregion

	#region Brown
	public override bool IsStickedNotFloor()
	{
		return isStickedToTop || isStickedToLeft || isStickedToRight;
	}

	private bool CanStick()
	{
		return collisionLayer == CollisionLayer.Born && !IsStickedNotFloor() && IsEnabled()
			&& timeSinceUnsticked >= physicsManager.timeUntilCanControlAfterUnsticked;
	}

	private void Stick(Direction direction)
	{
		isStickedToTop = direction == Direction.Roof;
		isStickedToLeft = direction == Direction.Left;
		isStickedToRight = direction == Direction.Right;
		velocity = Vector3.zero;
		isJumping = false;
		isBouncing = false;
	}

	/// <summary>
	/// A jump away from the wall it sticks to, or a drop from the roof.
	/// </summary>
	public void UnStick()
	{
		if (isStickedToLeft)
		{
			velocity = new Vector3(maxVelocityDefault.x, maxVelocityDefault.y, 0f);
			isJumping = true;
			isLookingRight = true;
		}
		else if (isStickedToRight)
		{
			velocity = new Vector3(-maxVelocityDefault.x, maxVelocityDefault.y, 0f);
			isJumping = true;
			isLookingRight = false;
		}
		else
			velocity = Vector3.zero;

		isStickedToTop = false;
		isStickedToLeft = false;
		isStickedToRight = false;
		timeSinceUnsticked = 0f;
		SetOnAir();
	}

	/// <summary>
	/// While it sticks, the brown must still be there (within brownStickedPositionMargin); the body
	/// is kept against it. Otherwise it sticks to a brown wall it walks into that is closer than the
	/// margin (brownStickedPositionMarginFromGrounded when it stands on a floor).
	/// </summary>
	public override void UpdateBrownStuff()
	{
		if (!IsEnabled())
			return;

		if (IsStickedNotFloor())
		{
			if (!KeepSticked())
			{
				isStickedToTop = false;
				isStickedToLeft = false;
				isStickedToRight = false;
				SetOnAir();
			}
		}
		else if (CanStick() && HasTriedToMove())
		{
			float margin = IsOnAir() ? physicsManager.brownStickedPositionMargin : physicsManager.brownStickedPositionMarginFromGrounded;
			Direction direction = (nextMovement == MoveDirection.Right) ? Direction.Right : Direction.Left;
			if (FindBrown(direction, margin))
				Stick(direction);
		}
	}

	private bool KeepSticked()
	{
		if (isStickedToTop)
			return FindBrown(Direction.Roof, physicsManager.brownStickedPositionMargin);
		if (isStickedToLeft)
			return FindBrown(Direction.Left, physicsManager.brownStickedPositionMargin);
		return FindBrown(Direction.Right, physicsManager.brownStickedPositionMargin);
	}

	// Looks for brown terrain on one side of the body, no farther than margin; when found the body
	// is moved against it. The rows start where the feet were before this frame's fall, which has
	// sunk them into the floor.
	private bool FindBrown(Direction direction, float margin)
	{
		if (!IsOnReadedTerrain())
			return false;

		VD_Terrain terrain = currentTerrain;
		Vector3 position = transform.position;
		float epsilonX = 0.01f * terrain.terrainPixelToWorldFactor.x;
		float epsilonY = 0.01f * terrain.terrainPixelToWorldFactor.y;
		int bottomRow = terrain.CalculatePixelY(lastPosition.y + quad.bottomBound + epsilonY);
		int topRow = terrain.CalculatePixelY(position.y + quad.topBound - epsilonY);
		TerrainColor color;
		float terrainCoordinate;
		int pixel;
		Vector2 colorPixel;
		bool found;

		if (direction == Direction.Roof)
		{
			int marginRows = Mathf.CeilToInt(margin * terrain.worldToTerrainPixelFactor.y) + 1;
			int angle;
			found = terrain.CheckRoof(terrain.CalculatePixelX(position.x + quad.center.x), bottomRow, bottomRow + marginRows, quad.width, quad.height, out angle, out color, out terrainCoordinate, out pixel, out colorPixel);
			if (found && color == TerrainColor.Brown)
				position.y = terrainCoordinate - quad.bottomBound;
		}
		else
		{
			int marginColumns = Mathf.CeilToInt(margin * terrain.worldToTerrainPixelFactor.x) + 1;
			if (direction == Direction.Left)
			{
				int leftColumn = terrain.CalculatePixelX(position.x + quad.leftBound + epsilonX);
				found = terrain.CheckLeft(leftColumn - 1, leftColumn - marginColumns, bottomRow, topRow, out color, out terrainCoordinate, out pixel, out colorPixel);
				if (found && color == TerrainColor.Brown)
					position.x = terrainCoordinate - quad.leftBound;
			}
			else
			{
				int rightColumn = terrain.CalculatePixelX(position.x + quad.rightBound - epsilonX);
				found = terrain.CheckRight(rightColumn + 1, rightColumn + marginColumns, bottomRow, topRow, out color, out terrainCoordinate, out pixel, out colorPixel);
				if (found && color == TerrainColor.Brown)
					position.x = terrainCoordinate - quad.rightBound;
			}
		}

		if (!found || color != TerrainColor.Brown)
			return false;
		transform.position = position;
		return true;
	}
	#endregion

	#region Collider
	/// <summary>
	/// Changes the height of the body. side is the edge that moves (Floor: the bottom goes up or
	/// down and the top stays; Roof: the top moves and the bottom stays). restoreOffset puts the
	/// body back on its usual place instead, its bottom on transform.position. The transform does
	/// not move, so neither do the graphics that follow it.
	/// </summary>
	public void ChangeColliderHeight(float newHeight, Direction side, bool restoreOffset)
	{
		float centerY;
		if (restoreOffset)
			centerY = newHeight * 0.5f;
		else if (side == Direction.Floor)
			centerY = quad.topBound - newHeight * 0.5f;
		else
			centerY = quad.bottomBound + newHeight * 0.5f;
		quad.SetQuadParameters(new Vector3(quad.center.x, centerY, 0f), quad.width, newHeight);
	}
	#endregion
}
