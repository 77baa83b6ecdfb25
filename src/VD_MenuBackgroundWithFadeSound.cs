/*
 * Plays the "Rain" effect on this background's game object while it is shown and stops it when
 * hidden. Fades pass true as the last PlayFx/StopFx argument, and instant visibility changes pass
 * false.
 */
using UnityEngine;

public class VD_MenuBackgroundWithFadeSound : VD_MenuBackground
{
	/// <summary>
	/// Set only in Initialize, so Initialize must run before any fade or visibility call.
	/// </summary>
	private VD_AudioManager audioManager;
	
	public override void Initialize()
	{
		base.Initialize();
		audioManager = VD_AudioManager.Instance;
	}
	
	public override void FadeIn()
	{
		base.FadeIn();
		
		audioManager.PlayFx("Rain", gameObject, true, true);
	}
	
	public override void FadeOut()
	{
		base.FadeOut();
	
		audioManager.StopFx("Rain", gameObject, true);
	}
	
	public override void SetVisible()
	{
		base.SetVisible();
		
		audioManager.PlayFx("Rain", gameObject, true, false);
	}
	
	public override void SetInvisible()
	{
		base.SetInvisible();
		
		audioManager.StopFx("Rain", gameObject, false);
	}
}
