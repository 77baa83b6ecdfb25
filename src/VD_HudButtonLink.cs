/*
 * Menu button that opens the link field's address on release; the field is public and serialized,
 * so a value set in the inspector replaces the default.
 */
using UnityEngine;

///---------------------------------------------------------------------------------------
/// <summary>
/// Hub button Link.
/// Opens the configured link.
/// </summary>
//----------------------------------------------------------------------------------------
public class VD_HudButtonLink : VD_HudMenuButton 
{
	public string link = "https://twitter.com/#!/ExampleStudio";

	//---------------------- Public Methods --------------------//
	public override void Initialize()
	{
		base.Initialize();
	}

	public override void Reset()
	{
		base.Reset();

	}

	public override void ApplyHudElementEffects ()
	{
		base.ApplyHudElementEffects ();
		if(isElementPressUpAndFingerReleased())
		{
			Application.OpenURL(link);	
		}
	}
}
