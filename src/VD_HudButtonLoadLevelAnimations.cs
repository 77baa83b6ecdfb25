/*
 * Wraps a sprite that plays named animations on a level button. It stays hidden until the first
 * ChangeAnimation and sizes the sprite 120 for ClearLevel and 50 for anything else. It starts at a
 * random frame only when the animation name actually changes. The owning button polls
 * IsAnimationDone to chain its sequences.
 */
using UnityEngine;

public class VD_HudButtonLoadLevelAnimations : VD_Logic
{
	VD_GraphicsSprite sprite;

	string mAnimationToPlay;
	
					 
	public override void	Initialize()				
	{
		sprite						=	GetComponent<VD_GraphicsSprite>();
		mAnimationToPlay			=	string.Empty;
		renderer.enabled			=	false;
		
        base.Initialize();
		// Called after base.Initialize, and the sprite must exist on the same object or this line
		// throws.
		sprite.Initialize();
	}
								
	public override	void	Reset()
	{
		renderer.enabled			=	false;
		
		base.Reset();
	}

	public override	void	Pause()
	{
		if(sprite)
		{
			sprite.Pause();
		}

		base.Pause();
	}

	public override	void	Unpause()											
	{
		if(sprite)
		{
			sprite.Unpause();
		}

		base.Unpause();
	}
	
	public void ChangeAnimation(string aAnimation)
	{
		ChangeAnimation(aAnimation, true);
	}
	
	/// <summary>
	/// Calling again with the same name keeps the current frame, so repeated state refreshes do not
	/// restart a loop.
	/// </summary>
	public void ChangeAnimation(string aAnimation, bool randomize)
	{
		bool animDifferenceDetected = mAnimationToPlay != aAnimation;

		if(aAnimation == "ClearLevel")
		{
			sprite.SetWidth(120);
			sprite.SetHeight(120);
		}
		else 
		{
			sprite.SetWidth(50);
			sprite.SetHeight(50);
		}
		
		mAnimationToPlay			=	aAnimation;
		renderer.enabled			= 	true;
		sprite.SetAnimation(mAnimationToPlay, true);
		if(randomize && animDifferenceDetected)
		{
			sprite.SetRandomFrame();
		}
	}
	
	public bool IsAnimationDone()
	{
		return sprite.IsAnimationDone();
	}
	
	public string GetAnimation()
	{
		return sprite.GetCurrentAnimation();
	}
	
	public void DisableAnimation()
	{
		// Clearing the name makes the next ChangeAnimation count as a change and randomize again.
		mAnimationToPlay			=	string.Empty;
		renderer.enabled			= 	false;
	}
}
