/*
 * Tracks which physics objects are inside the trigger using two parallel lists: the objects
 * themselves and a flag per object saying it was reported overlapping since the last LateUpdate.
 * NotifyOverlaping runs for each overlap. It sends enter and stay messages for a new object, or
 * stay for a known one, and sets that object's flag. LateUpdate then drops destroyed objects,
 * sends exit for every object whose flag is still false, and clears the remaining flags for the
 * next round of reports. Disable sends exit for everything inside and empties both lists.
 */
using UnityEngine;
using System.Collections.Generic;

// This class is used to have trigger behaviour from custom trigger area.
// The script checks wich VD_Physics objects are still present inside the trigger area,
// and which ones have come out.
// After that, it sends the corresponding message to both the VD_Physics object and the trigger owner.

/* In order to receive the events sent, you need to have implemented the messages:
 * 		In the VD_Physics object:
 * 			- PhysicsTriggerEnter(VD_Physics trigger)
 * 			- PhysicsTriggerStay(VD_Physics trigger)
 * 			- PhysicsTriggerExit(VD_Physics trigger)
 * 		In the trigger owner:
 * 			- PhysicsTriggerEnter(VD_Physics enteringObject)
 * 			- PhysicsTriggerStay(VD_Physics touchingObject)
 * 			- PhysicsTriggerExit(VD_Physics leavingObject)
 */
 
public class VD_PhysicsTriggerCustodiss : VD_PhysicsSolidMovable
{
	[System.NonSerialized] public List<VD_Physics> insideTriggerObjects;
	/// <summary>
	/// Same length and order as insideTriggerObjects. Every add and remove touches both lists at
	/// the same index.
	/// </summary>
	private List<bool> stillInsideTrigger;
	/// <summary>
	/// When set, an object counts only while the trigger quad covers it fully. A partly overlapping
	/// object gets no stay message, so it is exited at the next LateUpdate.
	/// </summary>
	public bool coverCompletelyToTrigger = false;

	/// <summary>
	/// While paused, LateUpdate sends no exits and keeps all flags, but NotifyOverlaping still
	/// records entries.
	/// </summary>
	private bool isPaused = false;

	public override void Initialize ()
	{
		// Not active triggers with this class.
		canActivateTriggers = false;

		// Create the list.
		insideTriggerObjects = new List<VD_Physics>();
		stillInsideTrigger = new List<bool>();

		base.Initialize();
	}

	public override bool HasToCheckCollisions()
	{
		return true;
	}

	public override bool IsTrigger()
	{
		return true;
	}

	public void Pause()
	{
		isPaused = true;
	}

	public void Unpause()
	{
		isPaused = false;
	}

	public override void Reset ()
	{
		base.Reset ();

		insideTriggerObjects.Clear();
		stillInsideTrigger.Clear();
	}

	public List<VD_Physics> GetInsideTriggerObjects()
	{
		return insideTriggerObjects;
	}

	public override Color GetDebugLinesColor()
	{
		return new Color(0.2f,0.6f,0.8f);
	}

	public override void Disable()
	{
		base.Disable();

		for(int i=0; i<stillInsideTrigger.Count; i++)
		{
			insideTriggerObjects[i].SendMessage("PhysicsTriggerExit", this, SendMessageOptions.DontRequireReceiver);
			transform.parent.gameObject.SendMessage("PhysicsTriggerExit", insideTriggerObjects[i], SendMessageOptions.DontRequireReceiver);
		}
		insideTriggerObjects.Clear();
		stillInsideTrigger.Clear();
	}

	public override void Enable()
	{
		base.Enable();
	}

	public override void LateUpdate ()
	{
		// Remove the destroyed objects from the list.
		// Then send the exit messages for the objects that are no longer inside the trigger area.
		if(!isPaused)
		{
			int i=0;
			for(i=0; i<insideTriggerObjects.Count; i++)
			{
				// Destroyed objects compare equal to null and are removed without messages. The
				// i-- keeps the next element from being skipped after RemoveAt shifts the list.
				if(insideTriggerObjects[i] == null)
				{
					insideTriggerObjects.RemoveAt(i);
					stillInsideTrigger.RemoveAt(i);
					i--;
				}
			}

			for(i=0; i<stillInsideTrigger.Count; i++)
			{
				if(!stillInsideTrigger[i])
				{
					insideTriggerObjects[i].SendMessage("PhysicsTriggerExit", this, SendMessageOptions.DontRequireReceiver);
					transform.parent.gameObject.SendMessage("PhysicsTriggerExit", insideTriggerObjects[i], SendMessageOptions.DontRequireReceiver);

					stillInsideTrigger.RemoveAt(i);
					insideTriggerObjects.RemoveAt(i);
					i--;
				}
				else
				{
					// Cleared so the object must be reported again before the next LateUpdate to
					// stay inside.
					stillInsideTrigger[i] = false;
				}
			}
		}

		base.LateUpdate ();
	}

	public override void NotifyOverlaping(VD_Physics overlappingObject)
	{
		int index = -1;

		// This is for triggers that need to cover complete the overlapping object.
		if(coverCompletelyToTrigger && !quad.CompleteOverlaps(overlappingObject.quad, transform.position, overlappingObject.transform.position))
		{
			return;
		}

		// Check in the list if the object has already entered in the area.
		for(int i=0; i<insideTriggerObjects.Count && index==-1; i++)
		{
			// Objects are matched by instance ID, so a repeated report of the same object updates
			// its flag instead of adding a duplicate.
			if(insideTriggerObjects[i].GetInstanceID() == overlappingObject.GetInstanceID())
			{
				index = i;
			}
		}

		// If the object has already entered the trigger area.
		if(index != -1)
		{
			overlappingObject.SendMessage("PhysicsTriggerStay",this, SendMessageOptions.DontRequireReceiver);
			transform.parent.gameObject.SendMessage("PhysicsTriggerStay", overlappingObject, SendMessageOptions.DontRequireReceiver);

			stillInsideTrigger[index] = true;
		}
		else
		{
			// If not, add it to the list and send the messages for entering and staying in the trigger.

			insideTriggerObjects.Add(overlappingObject);
			stillInsideTrigger.Add(true);

			// A new object gets enter followed by stay in the same call, sent both to the object
			// and to this trigger's parent.
			overlappingObject.SendMessage("PhysicsTriggerEnter",this, SendMessageOptions.DontRequireReceiver);
			transform.parent.gameObject.SendMessage("PhysicsTriggerEnter", overlappingObject, SendMessageOptions.DontRequireReceiver);

			overlappingObject.SendMessage("PhysicsTriggerStay",this, SendMessageOptions.DontRequireReceiver);
			transform.parent.gameObject.SendMessage("PhysicsTriggerStay", overlappingObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public bool IsInsideTrigger(VD_Physics p)
	{
		return insideTriggerObjects.Contains(p);
	}
}
