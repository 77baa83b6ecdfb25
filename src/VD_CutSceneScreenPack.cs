/*
 * Groups the cutscene planes on this object's direct children so they can be shown or hidden
 * together. Initialize collects them once into an array, and each public method forwards the same
 * call to every collected plane in child order. The array is created only in Initialize, so those
 * methods need Initialize to have run first.
 */
using UnityEngine;

/// <summary>
/// Clase encargada de controlar el comportamiento del conjunto de planos de pantalla de la cutscene del inicio del juego.
/// </summary>
public class VD_CutSceneScreenPack : VD_Logic 
{
	#region ATTRIBUTES
	private VD_CutSceneScreen[] cutSceneScreens;
	#endregion

	#region METHODS
	public override void Initialize()
	{
		base.Initialize();

		int i;
		VD_CutSceneScreen css;

		int numberOfCutSceneScreens = 0;
		// The first pass counts matching children so the array is sized exactly, and the second
		// fills it. Only direct children are checked; GetComponent also matches subclasses such as
		// the sprite and void planes.
		for(i = 0; i < transform.GetChildCount(); i++)
		{
			if(transform.GetChild(i).GetComponent<VD_CutSceneScreen>() != null)
				numberOfCutSceneScreens++;
		}
		cutSceneScreens = new VD_CutSceneScreen[numberOfCutSceneScreens];

		int j = 0;
		// j counts filled slots apart from i, so children without a plane leave no gaps.
		for(i = 0; i < transform.GetChildCount(); i++)
		{
			css = transform.GetChild(i).GetComponent<VD_CutSceneScreen>();
			if(css != null)
			{
				cutSceneScreens[j] = css;
				j++;
			}
		}
	}

	/// <summary>
	/// Muestra los planos que componen la cutscene, forzando la animación y seteando la variables de los planos como si se hubiera terminado la animación.
	/// </summary>
	public void ForceShow()
	{
		// With no matching children the array is empty and these methods do nothing.
		for(int i = 0; i < cutSceneScreens.Length; i++)
			cutSceneScreens[i].ForceShow();
	}

	/// <summary>
	/// Muestra los planos que componen la cutscene.
	/// </summary>
	public void Show()
	{
		for(int i = 0; i < cutSceneScreens.Length; i++)
			cutSceneScreens[i].Show();
	}

	/// <summary>
	/// Esconde los planos que componen la cutscene.
	/// </summary>
	public void Hide()
	{
		for(int i = 0; i < cutSceneScreens.Length; i++)
			cutSceneScreens[i].Hide();
	}

	/// <summary>
	/// Esconde completamente los planos que componen la cutscene.
	/// </summary>
	public void HideCompletely()
	{
		for(int i = 0; i < cutSceneScreens.Length; i++)
			cutSceneScreens[i].HideCompletely();
	}
	
	/// <summary>
	/// Esconde completamente los planos que componen la cutscene, forzando la animación y seteando las variables de los planos como si se hubiera terminado la animación.
	/// </summary>
	public void ForceHideCompletely()
	{
		for(int i = 0; i < cutSceneScreens.Length; i++)
			cutSceneScreens[i].ForceHideCompletely();
	}
	
	/// <summary>
	/// Esconde los planos que componen la cutscene, forzando la animación y seteando las variables de los planos como si se hubiera terminado la animación.
	/// </summary>
	public void ForceHide()
	{
		for(int i = 0; i < cutSceneScreens.Length; i++)
			cutSceneScreens[i].ForceHide();
	}
	#endregion
}
