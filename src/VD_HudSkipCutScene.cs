/*
 * Text button that calls Skip on the current cut scene when the finger is released over it; the
 * instance is read again on each Reset and may be null, and in that case a release does nothing.
 */
using UnityEngine;

public class VD_HudSkipCutScene : VD_HudText
{
	VD_CutScene cutScene;
	
	public override void Reset ()
	{
		base.Reset ();

		cutScene = VD_CutScene.Instance;
	}

	public override void ApplyHudElementEffects ()
	{
		base.ApplyHudElementEffects ();

		if (isElementPressUpAndFingerReleased() && cutScene != null)
		{
			cutScene.Skip();
		}
	}
}
