/*
 * Cutscene plane whose visibility and alpha go through a VD_GraphicsSprite on the same object
 * instead of the renderer, setting spriteAnimation whenever it is shown or starts hiding while
 * visible.
 */
using UnityEngine;

/// <summary>
/// Clase padre de las pantallas que contengan sprites de la cutscene del inicio del juego.
/// </summary>
[RequireComponent(typeof(VD_GraphicsSprite))]
public class VD_CutSceneScreenWithSprite : VD_CutSceneScreen  
{
	#region ATTRIBUTES
	/// <summary>
	/// Referencia del sprite del plano.
	/// </summary>
	protected VD_GraphicsSprite sprite;
	
	/// <summary>
	/// Fichero de animaciones del sprite del plano.
	/// </summary>
	public string spriteAnimation = "Idle";
	#endregion

	#region METHODS
	public override void Initialize()
	{
		base.Initialize();

		// The sprite is fetched only here, so Reset, SetCurrentAlpha and the show and hide methods
		// need Initialize to have run first.
		sprite = GetComponent<VD_GraphicsSprite>();
	}

	public override void Reset()
	{
		base.Reset();
		
		sprite.SetAnimation(spriteAnimation);
	}
	
	/// <summary>
	/// The tint is always white; only alpha varies.
	/// </summary>
	protected override void SetCurrentAlpha(float alpha)
	{
		Color color = Color.white;
		sprite.SetColor(new Color(color.r, color.g, color.b, alpha));
	}
	
	public override void ForceShow()
	{
		sprite.Enable();
		sprite.SetAnimation(spriteAnimation);
		hidden = false;
		currentAlpha = alphaWhenShow;
		SetCurrentAlpha(alphaWhenShow);
		isAnimationDone = true;
		isHidingCompletely = false;
	}
	
	public override void Show()
	{
		sprite.Enable();
		sprite.SetAnimation(spriteAnimation);
		hidden = false;
		isHiding = false;
		isAnimationDone = false;
		isHidingCompletely = false;
	}	
	
	public override void Hide()
	{
		// A visible sprite is enabled and given spriteAnimation so the fade is seen; one already
		// hidden at alpha 0 is disabled.
		if(!hidden)
		{
			sprite.Enable();
			sprite.SetAnimation(spriteAnimation);
		}
		else if(hidden && currentAlpha == 0f)
			sprite.Disable();
		
		isAnimationDone = hidden;
		isHiding = true;
		isHidingCompletely = false;
	}
	
	public override void HideCompletely()
	{
		if(!hidden)
		{
			sprite.Enable();
			sprite.SetAnimation(spriteAnimation);
		}
		else if(hidden && currentAlpha == 0f)
			sprite.Disable();
		
		isAnimationDone = hidden && currentAlpha == 0f;
		isHiding = false;
		isHidingCompletely = true;
	}
	
	public override void ForceHideCompletely()
	{
		hidden = true;
		currentAlpha = 0f;
		SetCurrentAlpha(0f);
		isAnimationDone = true;
		isHiding = false;
		isHidingCompletely = true;
		if(currentAlpha == 0f)
			sprite.Disable();
	}
	
	public override void ForceHide()
	{
		hidden = true;
		currentAlpha = alphaWhenHidden;
		SetCurrentAlpha(alphaWhenHidden);
		isAnimationDone = true;
		isHiding = false;
		isHidingCompletely = false;
		// The sprite is disabled only when alphaWhenHidden is exactly 0.
		if(currentAlpha == 0f)
			sprite.Disable();
	}
	#endregion
}
