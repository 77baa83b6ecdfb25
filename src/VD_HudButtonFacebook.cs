/*
 * Menu button that opens a fixed web page on release and passes focus onward while it is not
 * drawn.
 */
using UnityEngine;

public class VD_HudButtonFacebook : VD_HudMenuButton 
{
	//---------------------- Public Methods --------------------//
	public override void Initialize()
	{
		base.Initialize();
	}

	public override void Reset()
	{
		base.Reset();

	}
	
	public override void OnFocus ()
	{
		// A hidden button reached with no move direction passes focus to the right; when reached
		// by a directional move, it skips the base focus behaviour.
		if(!renderer.enabled)
		{
			if(hudManager.GetLastDirectionMove() == THudDirections.Undefined)
			{
				hudManager.MoveFocus(THudDirections.Right);
			}
		}
		else
		{
			base.OnFocus();
		}
	}
	
	public override void ApplyHudElementEffects ()
	{
		base.ApplyHudElementEffects ();
		if(isElementPressUpAndFingerReleased())
		{
			Application.OpenURL("https://www.facebook.com/ExampleStudio");	
		}
	}
}
