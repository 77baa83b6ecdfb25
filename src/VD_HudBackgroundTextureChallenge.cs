/*
 * Keeps the base fade behaviour and, after every base LateUpdate, rescales the quad to the game
 * size plus between one and three times scalingSize, pulsing with the sine of Time.time.
 */
using UnityEngine;

/// <summary>
/// Hud background texture challenge.
/// This class is used by the challenge to show an animated background
/// </summary>


public class VD_HudBackgroundTextureChallenge : VD_HudBackgroundTexture{
	
	public float scalingSize = 15f;
	
	protected override void SetScale() {
		transform.localScale = new Vector3(VD_ConfigurationManager.GetInstance().GetGameSize().x+2*scalingSize-scalingSize*Mathf.Sin(Time.time),VD_ConfigurationManager.GetInstance().GetGameSize().y+2*scalingSize-scalingSize*Mathf.Sin(Time.time),transform.localScale.z);
	}
	
	public override void LateUpdate() {
		base.LateUpdate();
		SetScale();
	}
}
