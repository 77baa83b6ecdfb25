/*
 * Animates a shader every frame: a threshold window that oscillates over time, a pulsing additive
 * color, and two scrolling offsets. One offset drives "_VoidTexture" and the other is shared by
 * "_SkyTexture" and "_GrayScaleTexture".
 */
using UnityEngine;

public class VD_LogicShaderChangeThreshold : VD_Logic {
	
	public float mThresholdPoint;
	public float mThresholdDistance;
	public float mVelocity;
	public float mVelocityLava;
	float mOffsetLavaX;
	
	public float mVelocityRoca;
	float mOffsetRocasX;
	
	public override void Initialize ()
	{
		base.Initialize();
	}
	
	public override void Reset ()
	{
		base.Reset();
		mOffsetLavaX = 0;
		mOffsetRocasX = 0;
	}
	
	#region implemented abstract members of VD_Logic

	protected override LogicState UpdateState ()
	{
		// The center swings by ±mThresholdDistance around mThresholdPoint minus half the distance,
		// and the window extends half the distance to each side. With point 0.5 and distance 0.2,
		// the center ranges from 0.2 to 0.6.
		float threshold = Mathf.Sin (Time.time * mVelocity) * mThresholdDistance + mThresholdPoint - mThresholdDistance * 0.5f;
		float thresholdMinMax = mThresholdDistance / 2;
		
		Color aux = new Color(0.2f, 0.1f, 0, 0);
		// k runs from 0 to 2, so the added color pulses between black and (0.4, 0.2, 0, 0).
		float k = Mathf.Sin (Time.time * 2) + 1;
		aux.r *= k;
		aux.g *= k;
		renderer.material.SetFloat("_ThresholdMin", threshold - thresholdMinMax);
		renderer.material.SetFloat("_ThresholdMax", threshold + thresholdMinMax);
		renderer.material.SetFloat("_ThresholdDif", mThresholdDistance);
		renderer.material.SetColor("_AddColor", aux);
		
		// Offsets only ever decrease, and only the side below zero is wrapped back up by one.
		mOffsetLavaX -= Time.deltaTime * mVelocityLava;
		if (mOffsetLavaX < 0) {
			mOffsetLavaX++;	
		}
		
		renderer.material.SetTextureOffset("_VoidTexture", new Vector2(mOffsetLavaX, 0));
		
		mOffsetRocasX -= Time.deltaTime * mVelocityRoca;
		if (mOffsetRocasX < 0) {
			mOffsetRocasX++;	
		}
		renderer.material.SetTextureOffset("_SkyTexture", new Vector2(mOffsetRocasX, 0));
		renderer.material.SetTextureOffset("_GrayScaleTexture", new Vector2(mOffsetRocasX, 0));
		
		return currentState;
	}

	#endregion
}
