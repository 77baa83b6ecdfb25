/*
 * Shows the current round's score from the minigame logic and refits the HUD quad to the new text
 * whenever loading text is allowed.
 */
using UnityEngine;

public class VD_HudPointsInRound : VD_HudText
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
			SetText(mGameLogic.GetPointsInRound().ToString());
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}
}
