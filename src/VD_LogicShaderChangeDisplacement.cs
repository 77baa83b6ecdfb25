/*
 * Scrolls the material's "_NoiseTex" offset every frame, decreasing x and increasing y by their
 * factors per second and wrapping both back into 0..1. Reset restarts the offset from zero.
 */
using UnityEngine;

public class VD_LogicShaderChangeDisplacement : VD_Logic
{
	Vector2 mCounter;
	public float mMovementFactorX;
	public float mMovementFactorY;
	
	public override void Initialize ()
	{
		base.Initialize();
	}
	
	public override void Reset ()
	{
		base.Reset();
		mCounter = Vector2.zero;
	}
	
	#region implemented abstract members of VD_Logic

	protected override LogicState UpdateState ()
	{		
		mCounter.x -= Time.deltaTime * mMovementFactorX;
		mCounter.y += Time.deltaTime * mMovementFactorY;
		
		// Each wrap adds or subtracts exactly one, which keeps the value in range only while a
		// single frame's step is below 1. For example, x at 0.05 stepping by 0.1 becomes 0.95.
		if (mCounter.x < 0) {
			mCounter.x++;	
		}
		
		if (mCounter.x > 1) {
			mCounter.x--;	
		}
		
		if (mCounter.y < 0) {
			mCounter.y++;	
		}
		
		if (mCounter.y > 1) {
			mCounter.y--;	
		}
		
		renderer.material.SetTextureOffset("_NoiseTex", mCounter);
		
		return currentState;
	}

	#endregion
}
