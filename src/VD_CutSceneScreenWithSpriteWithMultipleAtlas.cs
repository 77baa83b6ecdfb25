/*
 * Cutscene plane like the single-sprite one, but it drives a VD_GraphicsSpriteWithMultipleAtlas,
 * and whenever it is shown or starts hiding it reapplies the sprite's current animation instead of
 * a fixed one.
 */
using UnityEngine;

/// <summary>
/// Clase encargada de controlar el comportamiento de los planos con sprites (atlas múltiples) de la cutscene del inicio del juego.
/// </summary>
[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_CutSceneScreenWithSpriteWithMultipleAtlas : VD_CutSceneScreen  
{
	#region ATTRIBUTES
	/// <summary>
	/// Referencia del sprite del plano.
	/// </summary>
	private VD_GraphicsSpriteWithMultipleAtlas sprite;
	
	/// <summary>
	/// Fichero de animaciones del sprite del plano.
	/// </summary>
	public string spriteAnimation = "Idle";
	#endregion

	#region METHODS
	public override void Initialize()
	{
		base.Initialize();

		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
	}

	public override void Reset()
	{		
		// spriteAnimation is used only here, and it is set before the base reset runs.
		sprite.SetAnimation(spriteAnimation);

		base.Reset();
	}
	
	protected override void SetCurrentAlpha(float alpha)
	{
		Color color = Color.white;
		// The tint is always white; only alpha varies.
		sprite.SetColor(new Color(color.r, color.g, color.b, alpha));
	}
	
	public override void ForceShow()
	{
		sprite.Enable();
		// The current animation is reapplied only when its name is not empty.
		string currentAnimation = sprite.GetCurrentAnimation();
		if(currentAnimation.CompareTo(string.Empty) != 0)
			sprite.SetAnimation(currentAnimation);
		hidden = false;
		currentAlpha = alphaWhenShow;
		SetCurrentAlpha(alphaWhenShow);
		isAnimationDone = true;
		isHidingCompletely = false;
	}
	
	public override void Show()
	{
		sprite.Enable();
		// Reapplies the animation the sprite already has; spriteAnimation is not used.
		sprite.SetAnimation(sprite.GetCurrentAnimation());
		hidden = false;
		isHiding = false;
		isAnimationDone = false;
		isHidingCompletely = false;
	}	
	
	public override void Hide()
	{
		if(!hidden)
		{
			sprite.Enable();
			// A visible sprite is enabled for the fade; one already hidden at alpha 0 is disabled.
			sprite.SetAnimation(sprite.GetCurrentAnimation());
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
			sprite.SetAnimation(sprite.GetCurrentAnimation());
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
