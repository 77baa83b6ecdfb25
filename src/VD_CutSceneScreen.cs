/*
 * Base behaviour for a cutscene plane that fades between a shown alpha and a hidden alpha. Show,
 * Hide and HideCompletely only set flags and enable rendering. UpdateLogic then moves currentAlpha
 * each frame at showSpeed or hideSpeed and, once it passes the target, calls ForceShow, ForceHide
 * or ForceHideCompletely to snap to the end state and mark the animation done. The Force methods
 * can also be called directly to skip the fade, and subclasses override them and SetCurrentAlpha
 * to drive a sprite instead of the renderer.
 */
using UnityEngine;

/// <summary>
/// Clase padre de las pantallas de la cutscene del inicio del juego.
/// </summary>
public class VD_CutSceneScreen : VD_Logic 
{
	#region ATTRIBUTES
	/// <summary>
	/// Alpha actual del plano.
	/// </summary>
	protected float currentAlpha;
	
	/// <summary>
	/// Alpha final para cuando el plano se encuentre escondido.
	/// </summary>
	public float alphaWhenHidden;
	
	/// <summary>
	/// Alpha final para cuando el plano se encuentre visible.
	/// </summary>
	public float alphaWhenShow = 1f;
	
	/// <summary>
	/// Velocidad a la que se escondera el plano.
	/// </summary>
	public float hideSpeed = 1.5f;
	
	/// <summary>
	/// Velocidad a la que se mostrará el plano.
	/// </summary>
	public float showSpeed = 2.5f;
	
	/// <summary>
	/// Indica si se usaran materiales compartidos con el resto de planos o no.
	/// </summary>
	public bool useSharedMaterial = true;
	
	/// <summary>
	/// Indica si se termino la animación de mostrar o esconder.
	/// </summary>
	protected bool isAnimationDone;
	
	/// <summary>
	/// Indica si se esta esconde el plano o no.
	/// </summary>
	protected bool isHiding;
	
	/// <summary>
	/// Indica si se esta esconde completamente el plano o no.
	/// </summary>
	protected bool isHidingCompletely;
	
	/// <summary>
	/// Indica si el plano esta escondido o no.
	/// </summary>
	protected bool hidden;
	#endregion
	
	#region METHODS
	/// <summary>
	/// Indica si la animación de mostrar o esconder el plano a terminado o no.
	/// </summary>
	/// <returns>True si la animación a terminado y false si no.</returns>
	public bool IsAnimationDone()
	{
		return isAnimationDone;
	}
	
	/// <summary>
	/// Setea las variable necesarias para esconder el plano.
	/// </summary>
	public void PreReset()
	{
		// Snaps to the hidden alpha with no fade.
		ForceHide();
	}
		
	/// <summary>
	/// Cambia el alpha del plano.
	/// </summary>
	/// <param name="alpha">El nuevo alpha del plano.</param>
	protected virtual void SetCurrentAlpha(float alpha)
	{
		// With useSharedMaterial the colour goes to the shared material, so every renderer using
		// it changes alpha together; otherwise Unity's per-renderer material instance is used and
		// only this plane changes. RGB is kept and only alpha replaced.
		Color color;
		if(useSharedMaterial)
		{
			color = renderer.sharedMaterial.GetColor("_Color");
			renderer.sharedMaterial.SetColor("_Color", new Color(color.r, color.g, color.b, alpha));
		}
		else
		{
			color = renderer.material.GetColor("_Color");
			renderer.material.SetColor("_Color", new Color(color.r, color.g, color.b, alpha));
		}
	}
	
	/// <summary>
	/// Muestra el plano, forzando la animación y seteando la variables del plano como si se hubiera terminado la animación.
	/// </summary>
	public virtual void ForceShow()
	{
		renderer.enabled = true;
		hidden = false;
		currentAlpha = alphaWhenShow;
		SetCurrentAlpha(alphaWhenShow);
		isAnimationDone = true;
		isHidingCompletely = false;
	}
	
	/// <summary>
	/// Muestra el plano.
	/// </summary>
	public virtual void Show()
	{
		renderer.enabled = true;
		hidden = false;
		isHiding = false;
		isAnimationDone = false;
		isHidingCompletely = false;
	}
	
	/// <summary>
	/// Esconde el plano.
	/// </summary>
	public virtual void Hide()
	{
		// A visible plane keeps rendering while it fades; a plane already hidden at alpha 0 stays
		// disabled, and because hidden remains true, UpdateLogic does not animate it.
		if(!hidden)
			renderer.enabled = true;
		else if(hidden && currentAlpha == 0f)
			renderer.enabled = false;
		
		isAnimationDone = hidden;
		isHiding = true;
		isHidingCompletely = false;
	}
	
	/// <summary>
	/// Esconde el plano completamente.
	/// </summary>
	public virtual void HideCompletely()
	{
		if(!hidden)
			renderer.enabled = true;
		else if(hidden && currentAlpha == 0f)
			renderer.enabled = false;
		
		isAnimationDone = hidden && currentAlpha == 0f;
		isHiding = false;
		isHidingCompletely = true;
	}
	
	/// <summary>
	/// Esconde completamente el plano, forzando la animación y seteando la variables del plano como si se hubiera terminado la animación.
	/// </summary>
	public virtual void ForceHideCompletely()
	{
		hidden = true;
		currentAlpha = 0f;
		SetCurrentAlpha(0f);
		isAnimationDone = true;
		isHiding = false;
		isHidingCompletely = true;
		if(currentAlpha == 0f)
			renderer.enabled = false;
	}
	
	/// <summary>
	/// Esconde el plano, forzando la animación y seteando la variables del plano como si se hubiera terminado la animación.
	/// </summary>
	public virtual void ForceHide()
	{
		hidden = true;
		currentAlpha = alphaWhenHidden;
		SetCurrentAlpha(alphaWhenHidden);
		isAnimationDone = true;
		isHiding = false;
		isHidingCompletely = false;
		// The renderer is turned off only when the hidden alpha is exactly 0; a nonzero
		// alphaWhenHidden keeps the plane drawn faintly.
		if(currentAlpha == 0f)
			renderer.enabled = false;
	}
	
	public bool IsHidingCompletely()
	{
		return isHidingCompletely;
	}

	public override void UpdateLogic()
	{
		base.UpdateLogic();
		
		// Only the complete hide runs while hidden is true, taking a plane hidden at a nonzero alpha
		// to 0. At the default hideSpeed of 1.5, a fade from alpha 1 to 0 takes about 0.67 seconds,
		// after which ForceHide sets hidden and stops further updates.
		if(isHiding && !hidden && currentAlpha != alphaWhenHidden)
		{
			currentAlpha -= hideSpeed * Time.deltaTime;
			if(currentAlpha < alphaWhenHidden)
				ForceHide();
			SetCurrentAlpha(currentAlpha);
		}
		else if(!isHiding && !isHidingCompletely && !hidden && currentAlpha != alphaWhenShow)
		{
			// At the default showSpeed of 2.5, a fade from 0 to 1 takes 0.4 seconds, and then
			// ForceShow clamps the value to alphaWhenShow.
			currentAlpha += showSpeed * Time.deltaTime;
			if(currentAlpha > alphaWhenShow)
				ForceShow();
			SetCurrentAlpha(currentAlpha);
		}
		else if(isHidingCompletely && currentAlpha != 0f)
		{
			currentAlpha -= hideSpeed * Time.deltaTime;
			if(currentAlpha < 0f)
				ForceHideCompletely();
			SetCurrentAlpha(currentAlpha);
		}
	}
	#endregion
}
