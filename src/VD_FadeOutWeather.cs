/*
 * Fades a set of animated-UV fog layers, and toggles an optional lightning bolt, as the trigger's
 * state changes. fadeOut picks the direction: when it is set, the effect starts visible and fades
 * away while activated; otherwise it starts hidden and fades in. SaveState stores the alpha to
 * return to, LateReset reapplies it, and UpdateLogic pushes currentAlpha to every fog each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_FadeOutWeather : VD_LogicBornTrigger
{
	//fog
	public List<AnimatedUV> fogsToFade;
	float startAlpha;
	public bool fadeOut = false;
	float currentAlpha = 1.0f;
	public float fadeOutSpeed = 1.0f;
	float resetAlpha = 1.0f;
	public VD_LightningBolt lightingbolt;
	
	bool mIsActive;
	
	public override void Initialize()
	{
		base.Initialize();
		
		ResetAlpha();
		
		if(fadeOut)
		{	
			currentAlpha = 1.0f;
		}
		else
		{
			currentAlpha = 0.0f;
		}
	}
	
	/// <summary>
	/// Stores the alpha that matches the state at save time; for example, a fadeOut weather saved
	/// while Activated has already faded, so it resets to 0.
	/// </summary>
	public override void SaveState()
	{
		if(fadeOut)
		{	
			if(currentState == LogicState.Activated)
			{
				resetAlpha = 0.0f;
			}
			else
			{
				resetAlpha = 1.0f;
			}
		}
		else
		{
			if(currentState == LogicState.Activated)
			{
				resetAlpha = 1.0f;
			}
			else
			{
				resetAlpha = 0.0f;
			}
		}
	}
	
	void ResetAlpha()
	{
		if(fadeOut)
		{
			currentAlpha = 1.0f;
			for(int i = 0; i < fogsToFade.Count; ++i)
			{
				if(fogsToFade[i] != null)
				{
					fogsToFade[i].gameObject.SetActive(true);
				}
			}
			
			if(lightingbolt != null)
			{
				lightingbolt.Enable();
			}
			
			mIsActive = true;
		}
		else
		{
			currentAlpha = 0.0f;
			for(int i = 0; i < fogsToFade.Count; ++i)
			{
				if(fogsToFade[i] != null)
				{
					fogsToFade[i].gameObject.SetActive(false);
				}
			}

			if(lightingbolt != null)
			{
				lightingbolt.Disable();
			}

			mIsActive = false;
		}
	}
	
	public void LateReset()
	{
		base.Reset();
		currentAlpha = resetAlpha;
		for(int i = 0; i < fogsToFade.Count; ++i)
		{
			if(fogsToFade[i] != null)
			{
				fogsToFade[i].SetAlpha(currentAlpha);
			}
		}
	}
	
	/// <summary>
	/// Lowers alpha by fadeOutSpeed per second, so a speed of 1 empties full alpha in one second.
	/// At 0 it hides the fogs and the bolt and clears mIsActive.
	/// </summary>
	void UpdateFadeIn()
	{
		//fog
		currentAlpha -= fadeOutSpeed * Time.deltaTime;
		if(currentAlpha < 0.0f)
		{
			currentAlpha = 0.0f;
			
			if(lightingbolt != null)
			{
				lightingbolt.Disable();
			}
			
			for(int i = 0; i < fogsToFade.Count; ++i)
			{
				if(fogsToFade[i] != null)
				{
					fogsToFade[i].gameObject.SetActive(false);
				}
			}
			
			mIsActive = false;
		}
	}
	void UpdateFadeOut()
	{
		currentAlpha += fadeOutSpeed * Time.deltaTime;
		// The fogs are re-enabled on the first step up, because a finished fade down deactivated
		// their objects.
		if(!mIsActive)
		{
			mIsActive = true;
			for(int i = 0; i < fogsToFade.Count; ++i)
			{
				if(fogsToFade[i] != null)
				{
					fogsToFade[i].gameObject.SetActive(true);
				}
			}
		}
		if(currentAlpha > 1.0f)
		{
			currentAlpha = 1.0f;
			
			if(lightingbolt != null)
			{
				lightingbolt.Enable();
			}
		}
	}
	
	public override void OnUpdateActivated()
	{
		base.OnUpdateActivated();
		
		if(fadeOut)
		{
			UpdateFadeIn();
		}
		else
		{
			UpdateFadeOut();
		}
	}
	
	public override void OnUpdateDisactivated()
	{
		base.OnUpdateDisactivated();
		
		// Reverse fading is held while Born is dying or teleporting in.
		if(gameWorldManager.GetBorn().GetCurrentState() != LogicState.Die &&
			gameWorldManager.GetBorn().GetCurrentState() != LogicState.TeleportAppear &&
			gameWorldManager.GetBorn().GetCurrentState() != LogicState.TeleportAppearStart)
		{
			if(fadeOut)
			{
				UpdateFadeOut();
			}
			else
			{
				UpdateFadeIn();
			}
		}
	}
	
	public override void UpdateLogic()
	{
		base.UpdateLogic();
		for(int i = 0; i < fogsToFade.Count; ++i)
		{
			if(fogsToFade[i] != null)
			{
				fogsToFade[i].SetAlpha(currentAlpha);
			}
		}
	}
}
