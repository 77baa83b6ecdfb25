/*
 * Shows the remaining round time as whole seconds, or nothing outside 0 to 30, then refits the HUD
 * quad.
 */
using UnityEngine;

public class VD_HudRoundCounter : VD_HudText
{
	private VD_MiniGameCustodissLogic mGameLogic;
	
	public override void Initialize()
	{
		base.Initialize();
		
		mGameLogic = FindObjectOfType(typeof(VD_MiniGameCustodissLogic)) as VD_MiniGameCustodissLogic;
	}
	
	public override void UpdateText()
	{
		if (!doNotLoadText)
		{
			int lValue = (int)mGameLogic.GetRoundTimer();
			
			// Truncation toward zero turns a small overshoot such as -0.4 into 0, and the starting
			// 31 stays blank until the first tick.
			if ((lValue <= 30)&&(lValue >= 0))
			{
				SetText(lValue.ToString());
			}
			else
			{
				SetText(string.Empty);
			}
			
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}
}
