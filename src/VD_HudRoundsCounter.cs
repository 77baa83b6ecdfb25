/*
 * Shows the controller's round count after a prefix, or nothing while the count is 0 or less. The
 * text is refit to the HUD quad on every update.
 */
using UnityEngine;

public class VD_HudRoundsCounter : VD_HudText
{
	private VD_MiniGameController mGameLogic;
	
	string mPreText;
	
	public override void Initialize()
	{
		base.Initialize();
		
		mGameLogic = FindObjectOfType(typeof(VD_MiniGameController)) as VD_MiniGameController;
		// Starts empty, so the count shows bare until SetPreText supplies a prefix for the next
		// UpdateText.
		mPreText = string.Empty;
	}
	
	public override void UpdateText()
	{
		if (!doNotLoadText)
		{
			int lValue = mGameLogic.GetRoundCount();
			
			if (lValue > 0)
			{
				SetText(mPreText + lValue.ToString());
			}
			else
			{
				SetText(string.Empty);
			}
			
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}
	}
	
	public void SetPreText(string aText)
	{
		mPreText = aText;
	}
}
