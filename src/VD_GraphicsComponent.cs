/*
 * Base of the graphic side of an object: its sprite or its animated material. It keeps whether it
 * was initialized and whether it is paused, and shows or hides the object's renderer. Logic objects
 * drive it: they initialize it, show and hide it, and pause it with the game.
 */
using UnityEngine;

public class VD_GraphicsComponent : MonoBehaviour
{
	#region ATTRIBUTES
	protected bool isInitialized;

	private bool isPaused;
	#endregion

	#region METHODS
	public virtual void Initialize()
	{
		isPaused = false;
		isInitialized = true;
	}

	public virtual void Reset()
	{
		Unpause();
	}

	/// <summary>
	/// Shows the object's renderer.
	/// </summary>
	public virtual void Enable()
	{
		renderer.enabled = true;
	}

	/// <summary>
	/// Hides the object's renderer.
	/// </summary>
	public virtual void Disable()
	{
		renderer.enabled = false;
	}

	public virtual void Pause()
	{
		isPaused = true;
	}

	public virtual void Unpause()
	{
		isPaused = false;
	}

	public bool IsPaused()
	{
		return isPaused;
	}
	#endregion
}
