/*
 * Shows the profile's points for one minigame, with dots every three digits. Each time it is added
 * to the HUD manager the minigame name is reset to its default and the text refreshed. SetMinigame
 * switches the minigame and refreshes.
 */
using UnityEngine;


public class VD_HudPuntuationExtras : VD_HudText
{
	public static VD_HudPuntuationExtras Instance;
	
	protected VD_ProfileManager mProfileManager;
	string mMinigameName;

	void Awake()
	{
		Instance = this;
	}
	
    public override void Initialize()
    {
		base.Initialize();
		mProfileManager = VD_ProfileManager.Instance;
    }

    public override void OnAddedToHudManager()
    {
		base.OnAddedToHudManager();
		mMinigameName = "Crawlaggar";
		SetText(MakeNumberFormat(mProfileManager.GetMinigamePoints(mMinigameName).ToString()));
		meshDimensions = CalculateMeshDimensions();
        RecalculateHudQuad();
        UpdateText();
    }
	
	public void SetMinigame(string aMinigame)
	{
		mMinigameName = aMinigame;
		UpdateText();
	}
	
	public override void UpdateText()
	{	
		if(!doNotLoadText)
		{
			SetText(MakeNumberFormat(mProfileManager.GetMinigamePoints(mMinigameName).ToString()));
			meshDimensions = CalculateMeshDimensions();
			RecalculateHudQuad();
		}	
	}
	
	/// <summary>
	/// Inserts dots from the right: 1234567 becomes 1234.567 and then 1.234.567, while three digits
	/// or fewer stay unchanged.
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
