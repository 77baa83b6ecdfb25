/*
 * Base for the game's managers: Initialize clears canStartUpdating, StartUpdating sets it, and
 * CanStartUpdating reports it.
 */
using UnityEngine;

public class VD_Manager : MonoBehaviour {
	
	protected bool canStartUpdating = false;
	
	public virtual void Initialize() {
		canStartUpdating = false;
	}
	
	public virtual void StartUpdating() {
		canStartUpdating = true;
	}
	
	public bool CanStartUpdating() {
		return canStartUpdating;
	}
	
	public virtual bool IsMinigameController () {
		return false;
	}
	
}
