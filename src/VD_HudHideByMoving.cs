/*
 * Slides a textured HUD element off-screen toward its aligned corner and back.
 * CalculateHideDisplacement sizes the offset from the element's scaled mesh plus its click-quad
 * margins, and CalculateDisplacementSpeed turns that offset into a speed. Show and Hide set a
 * target offset and a direction. Each LateUpdate, after the base class has positioned the element,
 * UpdateDisplacement advances currentDisplacement and the result is added to the position; Center
 * alignment has a zero offset and never moves.
 */
using UnityEngine;

public class VD_HudHideByMoving : VD_HudElementTextured 
{
	protected Vector3 displacementDirection;
	protected Vector3 currentDisplacement;
	protected Vector3 targetDisplacement;
	private bool isAnimationDone;
	[System.NonSerialized]
	public float elapsedTime = 0.25f;
	[System.NonSerialized]
	public Vector3 hideDisplacement;
	[System.NonSerialized]
	public float displacementSpeed;
	public bool hideByRotation;

	public bool IsAnimationDone ()
	{
		return isAnimationDone;
	}
	
	public override void Initialize ()
	{
		base.Initialize ();
		CalculateHideDisplacement();
		CalculateDisplacementSpeed();

		VD_HudManager hudManager = VD_HudManager.Instance;
		elapsedTime = hudManager.DefaultHideElapsedTime;
	}
	
	public override void Reset ()
	{
		base.Reset();
		if(isAddedToHudManager)
		{
			ForceShow();
		}
	}

	public void CalculateDisplacementSpeed()
	{
		// Speed that covers the hide offset in elapsedTime: an offset of (-100, 50) has a length
		// of about 111.8, so 0.25 s gives about 447 units per second.
		displacementSpeed = Vector3.Distance(hideDisplacement , Vector3.zero) / elapsedTime;
	}
	
	public virtual void ForceShow()
	{
		hidden = false;
		// Direction back from the hide offset to zero. ForceShow clears the offset, so the element
		// is in place at the next LateUpdate.
		displacementDirection =  Vector3.zero - hideDisplacement;
		displacementDirection.Normalize();
		targetDisplacement = Vector3.zero;
		currentDisplacement = Vector3.zero;
		isAnimationDone = true;
	}
	
	public override void Show ()
	{
		// Acts only when hidden. The hidden flag flips at the start of the slide rather than at
		// its end, so isAnimationDone is what tracks completion.
		if(hidden)
		{
			hidden = false;
			displacementDirection =  Vector3.zero - hideDisplacement;
			displacementDirection.Normalize();
			
			targetDisplacement = Vector3.zero;
			
			isAnimationDone = false;
		}
	}
	
	public override void Hide ()
	{
		if(!hidden)
		{
			hidden = true;
			displacementDirection =  hideDisplacement - Vector3.zero;
			displacementDirection.Normalize();

			targetDisplacement = hideDisplacement;
			isAnimationDone = false;
		}
	}

	public override void ForceHide ()
	{
		currentDisplacement = hideDisplacement;
		targetDisplacement = hideDisplacement;
		// SetPosition puts the element at its base place, then the full offset is applied at once.
		SetPosition();
		transform.position += currentDisplacement;
		hidden = true;
	}

	public virtual void CalculateHideDisplacement()
	{
		// The full footprint includes the click margins, so a 100-wide mesh at scale 1 with
		// 10-unit margins on each side moves 120 units.
		float width = transform.localScale.x*meshDimensions.x + clickQuadOffsetLeft + clickQuadOffsetRight;
		float height = transform.localScale.y*meshDimensions.y + clickQuadOffsetBottom + clickQuadOffsetTop;
		hideDisplacement = Vector3.zero;
		switch (alignment) 
		{
		case HudAlignment.TopLeft:
			hideDisplacement.x = -width;
			hideDisplacement.y = height;
			break;
		case HudAlignment.TopRight:
			hideDisplacement.x = width;
			hideDisplacement.y = height;
			break;
		case HudAlignment.BottomLeft:
			hideDisplacement.x = -width;
			hideDisplacement.y = -height;
			break;
		case HudAlignment.BottomRight:
			hideDisplacement.x = width;
			hideDisplacement.y = -height;
			break;
		case HudAlignment.Center:
			break;		
		default:
			break;
		}
	}
	
	public override void LateUpdate ()
	{
		// The base update runs first, so the offset is added on top of the freshly computed
		// position.
		base.LateUpdate ();
		if (isAddedToHudManager)
		{
			UpdateDisplacement();
			transform.position += currentDisplacement;
		}
	}

	public bool HasReachedEnd ()
	{
		bool hasReachedEnd;
		switch (alignment) 
		{
		case HudAlignment.TopRight:
			if(hidden)
			{
				// The element moves diagonally, so crossing the target on either axis counts as
				// arriving. The comparisons flip with the corner and with whether the element is
				// heading out (hidden) or back.
				hasReachedEnd = currentDisplacement.x >= targetDisplacement.x || currentDisplacement.y >= targetDisplacement.y;
			}
			else
			{
				hasReachedEnd = currentDisplacement.x <= targetDisplacement.x  || currentDisplacement.y <= targetDisplacement.y;
			}
			break;
		case HudAlignment.TopLeft:
			if(hidden)
			{
				hasReachedEnd = currentDisplacement.x <= targetDisplacement.x  || currentDisplacement.y >= targetDisplacement.y;
			}
			else
			{
				hasReachedEnd = currentDisplacement.x >= targetDisplacement.x  || currentDisplacement.y <= targetDisplacement.y;
			}
			break;
		case HudAlignment.BottomRight:
			if(hidden)
			{
				hasReachedEnd = currentDisplacement.x >= targetDisplacement.x || currentDisplacement.y <= targetDisplacement.y;
			}
			else
			{
				hasReachedEnd = currentDisplacement.x <= targetDisplacement.x  || currentDisplacement.y >= targetDisplacement.y;
			}
			break;
		case HudAlignment.BottomLeft:
			if(hidden)
			{
				hasReachedEnd = currentDisplacement.x <= targetDisplacement.x  || currentDisplacement.y <= targetDisplacement.y;
			}
			else
			{
				hasReachedEnd = currentDisplacement.x >= targetDisplacement.x || currentDisplacement.y >= targetDisplacement.y;
			}
			break;
		case HudAlignment.Center:
			hasReachedEnd = true;
			break;		
		default:
			hasReachedEnd = true;
			break;
		}
		return hasReachedEnd;
	}

	public virtual void UpdateDisplacement()
	{
		if(currentDisplacement != targetDisplacement)
		{
			if(!HasReachedEnd())
			{
				// Step along the unit direction; if this step crosses the target, snap to it and
				// mark the animation done.
				currentDisplacement += displacementDirection * Time.deltaTime * displacementSpeed;
				if(HasReachedEnd())
				{
					currentDisplacement = targetDisplacement;
					isAnimationDone = true;
				}
			}
		}
		else
		{
			isAnimationDone = true;
		}
	}
}
