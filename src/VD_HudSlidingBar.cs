/*
 * Horizontal slider built on a button: while it is activated, the click x is mapped through
 * PositionToValue to a 0..1 value, which is stored clamped, and the child "HudSlidingBarValue"
 * knob is placed at the matching point across the quad. Subclasses react by overriding
 * OnUpdateSlidingBarValue. margin leaves a dead zone at each end, so touches near either edge give
 * exactly 0 or 1.
 */
using UnityEngine;

public class VD_HudSlidingBar : VD_HudButton
{
	GameObject slidingBarValue;

	protected float currentSlidingBarValue;

	public float margin = 0.2f;
	protected bool mForceSelectedMesh = false;

	public override void Initialize()
	{
		base.Initialize();

		slidingBarValue 	= transform.FindChild("HudSlidingBarValue").gameObject;		
	}

	public override void Reset()
	{
		base.Reset ();
		mForceSelectedMesh = false;
	}

	/// <summary>
	/// While the flag is set, ApplyHudElementEffects shows touchedMesh whether or not the bar is
	/// touched; Reset clears it.
	/// </summary>
	public override void ForceSelectedClickMesh (bool aForce)
	{
		mForceSelectedMesh = aForce;
		isTouched = true;
		SetTouched(false);
	}

	/// <summary>
	/// Values are clamped to 0..1. OnUpdateSlidingBarValue fires only when the clamped value
	/// differs from the previous one, so dragging past an end does not repeat it.
	/// </summary>
	public void SetSlidingBarValue(float slidingBarValue)
	{
		float previousValue = currentSlidingBarValue;

		currentSlidingBarValue = slidingBarValue;			
		
		if (currentSlidingBarValue < 0) 	currentSlidingBarValue = 0;
		if (currentSlidingBarValue > 1) 	currentSlidingBarValue = 1;									

		UpdateSlidingBarValuePosition();

		if (previousValue != currentSlidingBarValue)
		{
			OnUpdateSlidingBarValue(currentSlidingBarValue);
		}
	}

	public override void OnAddedToHudManager()
	{	
		base.OnAddedToHudManager();
		
		slidingBarValue.renderer.enabled = true;
		UpdateSlidingBarValuePosition();
	}

	public override void OnRemovedFromHudManager()
	{
		base.OnRemovedFromHudManager();

		slidingBarValue.renderer.enabled = false;
	}

	protected virtual void OnUpdateSlidingBarValue(float slidingValue){ }

	/// <summary>
	/// Example with margin 0.2, which leaves a span of 0.6: x 0.5 gives (0.5 - 0.2) / 0.6 = 0.5, x
	/// 0.1 gives 0, and x 0.85 gives 0.65 &gt; 0.6, so 1. A margin of 0.5 makes the span zero and
	/// skips the division.
	/// </summary>
	float PositionToValue(float newPos) 
	{			
		float value = newPos;
		value -= margin;
		
		if (value < 0) 										value = 0;
		else if (value > 1.0f - (margin*2.0f)) 				value = 1;
		else if ((1.0f - (margin*2.0f)) != 0) 				value /= (1.0f - (margin * 2.0f));

		return value;
	}

	/// <summary>
	/// Inverse of PositionToValue: with margin 0.2, value 0 maps to 0.2, value 0.5 maps to 0.5 and
	/// value 1 maps to 0.8.
	/// </summary>
	float ValueToPosition(float slidingValue)
	{
		float value = slidingValue;

		float remapValue = 1.0f;
		if ((1.0f - (margin*2.0f)) != 0)					remapValue = 1.0f / (1.0f - (margin*2.0f));

		value = (value / remapValue) + margin;

		return value;
	}

	protected void UpdateSlidingBarValuePosition()
	{
		// Local x = width * (0.5 - position), so position 0.2 puts the knob at +0.3 width and 0.8
		// puts it at -0.3 width; higher values move it toward negative local x.
		slidingBarValue.transform.localPosition = new Vector3(-quad.width * ValueToPosition(currentSlidingBarValue) + (quad.width * 0.5f),
													slidingBarValue.transform.localPosition.y, 
													slidingBarValue.transform.localPosition.z);
	}

	public float GetSliderValue()
	{
		return currentSlidingBarValue;
	}

	public override void ApplyHudElementEffects()
	{
		if (mForceSelectedMesh)
		{
			meshFilter.sharedMesh = touchedMesh;
		}
		else
		{
			SetTouched(isElementActivated());
		}

		if (isElementActivated())
		{
			float clickPosX = relativeClickPosition.x;

			SetSlidingBarValue(PositionToValue(clickPosX));	
		}
	}
		
	/// <summary>
	/// Steps down by half the margin (0.1 for a margin of 0.2). The explicit callback after
	/// SetSlidingBarValue means subclasses hear a change twice, and still get one call when the
	/// value is already at an end.
	/// </summary>
	public override void DoLeftIntroAction()
	{
		float value = currentSlidingBarValue - margin*0.5f;
		if (value > 1.0f)
		{	
			value = 1.0f;
		}
		
		SetSlidingBarValue(value);
		OnUpdateSlidingBarValue(currentSlidingBarValue);
	}

	public override void DoRightIntroAction()
	{
		float value = currentSlidingBarValue + margin*0.5f;
		if (value < 0)
		{	
			value = 0;
		}		
		
		SetSlidingBarValue(value);
		OnUpdateSlidingBarValue(currentSlidingBarValue);
	}
}
