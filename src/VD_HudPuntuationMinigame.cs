/*
 * Shows the current minigame score with the SetTextPre prefix in front. It refreshes when added to
 * the HUD manager and on every UpdateText, without checking doNotLoadText.
 */
using UnityEngine;


public class VD_HudPuntuationMinigame : VD_HudText
{
	VD_MiniGameController mGameLogic;
	string mText;

    public override void Initialize()
    {
		base.Initialize();
		mGameLogic = VD_MiniGameController.Instance;
		mText = string.Empty;
    }

    public override void OnAddedToHudManager()
    {
		base.OnAddedToHudManager();
		SetText(mText + MakeNumberFormat(mGameLogic.GetPuntuation().ToString()));
		meshDimensions = CalculateMeshDimensions();
        RecalculateHudQuad();
    }
	
	public override void UpdateText()
	{	
		SetText(mText + MakeNumberFormat(mGameLogic.GetPuntuation().ToString()));
		meshDimensions = CalculateMeshDimensions();
        RecalculateHudQuad();
	}
	
	/// <summary>
	/// Only stores the prefix, which appears on the next refresh.
	/// </summary>
	public void SetTextPre(string aText)
	{
		mText = aText;
	}
	
	/// <summary>
	/// Groups digits with dots from the right, so 45000 becomes 45.000.
	/// </summary>
	private string MakeNumberFormat(string text)
	{
		for(int i = text.Length - 3; i > 0; i -= 3)
		{
			text = text.Insert(i, ".");
		}
		return text;
	}
}
