/*
 * Debug button that forces a level change once it is pressed and the finger is released;
 * Initialize and Reset only call the base button's versions.
 */
using UnityEngine;

public class VD_HudDebugPanel : VD_HudButton
{	
	public GameState nextGameState;
	protected VD_IphoneDebugPanel debugPanel;

	public override void Initialize()
	{	
		base.Initialize();
	}

	public override void Reset()
	{
		base.Reset();
	}

	public override void ApplyHudElementEffects()
	{		
		base.ApplyHudElementEffects();

		if(isElementPressUpAndFingerReleased())
		{
			VD_LogicChangeLevel.Instance.ForceChangeLevel();
		}
	}
}
