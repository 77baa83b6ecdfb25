/*
 * Text button that, each time it is shown, plays the clip named by an optional VD_AudioComponent
 * on the same object; with no such component, Show does only what the base does.
 */
using UnityEngine;

public class VD_HudUnlockMode : VD_HudButtonWithText 
{ 
	VD_AudioComponent soundToPlayWhenShow; 

	public override void Initialize()
	{
		soundToPlayWhenShow = GetComponent<VD_AudioComponent>();
		base.Initialize();
	}

	public override void Show()
	{
		base.Show();
		if (soundToPlayWhenShow != null)
		{
			audioManager.PlayFx(soundToPlayWhenShow.clipName, gameObject, true);
		}
	}
}
