/*
 * Pulses the background's x and y scale every frame around the configured game size, leaving z
 * untouched.
 */
using UnityEngine;

public class VD_BackgroundUnlockChallengeMode : VD_MenuBackground 
{
	// Public
	public float scalingSize = 15;
	
	protected void SetScale()
	{
		// The offset 2s minus s times sin(t) stays between s and 3s; with scalingSize 15 and a
		// game width of 100, the x scale swings from 115 to 145.
		transform.localScale = new Vector3(VD_ConfigurationManager.GetInstance().GetGameSize().x + 2 * scalingSize - scalingSize * Mathf.Sin(Time.time),
			VD_ConfigurationManager.GetInstance().GetGameSize().y + 2 * scalingSize - scalingSize * Mathf.Sin(Time.time),
			transform.localScale.z);
	}
	
	public override void LateUpdate ()
	{
		base.LateUpdate ();
		SetScale();
	}
}
