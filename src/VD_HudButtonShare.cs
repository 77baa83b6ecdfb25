/*
 * A share button that toggles a group of three HUD elements (rate, Facebook, Twitter) on and off
 * with each release. Its touched and selected hooks are disabled, so ApplyHudElementEffects alone
 * picks the mesh from the toggle state and the activation state.
 */
using UnityEngine;

public class VD_HudButtonShare : VD_HudButton 
{
	/// <summary>
	/// True while the three share buttons are shown; Reset clears it and restores the normal mesh.
	/// </summary>
	private bool mPulsado = false;
	public override void Initialize ()
	{
		base.Initialize ();
	}
    
    //Override para obtener ciertos datos necesarios al resetear el elemento.
    public override void Reset()
    {
        base.Reset();
        mPulsado = false;
		meshFilter.sharedMesh = normalMesh;
    }
	
	public override void SetTouched (bool touched)
	{
		//No need for this with that art
		return;
	}
	
	public override void SetSelected (bool selected)
	{
		//No needed either...
	}
	
	public override void ApplyHudElementEffects ()
	{
		base.ApplyHudElementEffects ();
		
		if(isElementPressUpAndFingerReleased() == true)
		{
			if(!mPulsado)
			{
				hudManager.AddHudElement("RateApplicationButton");
				hudManager.AddHudElement("FacebookButton");
				hudManager.AddHudElement("TwitterButton");
				meshFilter.sharedMesh = touchedMesh;

			}else{
				hudManager.RemoveHudElement("RateApplicationButton");
				hudManager.RemoveHudElement("FacebookButton");
				hudManager.RemoveHudElement("TwitterButton");
				meshFilter.sharedMesh = normalMesh;

			}
			// Flipped after the add or remove, so the next release does the opposite.
			mPulsado = !mPulsado;

		}
		else if(isElementActivated())
		{
			meshFilter.sharedMesh = touchedMesh;
		}
		else if(!mPulsado)
		{
			meshFilter.sharedMesh = normalMesh;
		}
		else
		{
			meshFilter.sharedMesh = touchedMesh;
		}
	}
}
