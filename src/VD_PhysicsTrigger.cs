/*
 * Tracks which physics bodies overlap this trigger and sends Enter, Stay and Exit messages both to
 * each body and to this object. NotifyOverlaping marks a body present, sending Enter then Stay the
 * first time and Stay afterwards. LateUpdate then drops destroyed bodies, sends Exit for any body
 * not marked since the previous LateUpdate, and clears the marks. Initialize must run before any
 * other member, since it creates the two lists.
 */
using UnityEngine;
using System.Collections.Generic;
using VD_Math;


public class VD_PhysicsTrigger : VD_PhysicsSolidMovable {
	[System.NonSerialized]
	public	List<VD_Physics>		insideTriggerObjects;
			/// <summary>
			/// Same length and order as insideTriggerObjects; each add or remove changes both at
			/// the same index.
			/// </summary>
			List<bool>				stillInsideTrigger;
	public	bool					coverCompletelyToTrigger = false;
			bool					isPaused;
			bool					isInitialized;

	public VD_PhysicsTrigger () {}

	public override void Initialize () {
		isInitialized = true;
		canActivateTriggers = false;
		insideTriggerObjects = new List<VD_Physics>();
		stillInsideTrigger = new List<bool>();
		base.Initialize ();
	}

	public override bool HasToCheckCollisions () {
		return true;
	}

	public override bool IsTrigger () {
		return true;
	}

	public void Pause () {
		isPaused = true;
	}

	public void Unpause () {
		isPaused = false;
	}

	public override void Reset () {
		base.Reset ();
		insideTriggerObjects.Clear();
		stillInsideTrigger.Clear();
	}

	public List<VD_Physics> GetInsideTriggerObjects () {
		return insideTriggerObjects;
	}

	public override Color GetDebugLinesColor () {
		return new Color (0.2f, 0.6f, 0.8f);
	}

	public override void Disable () {
		base.Disable ();

		// Bounded by the flag list, which matches the object list in length; each remaining body
		// gets Exit before both lists are cleared.
		for (int i = 0; i < stillInsideTrigger.Count; i++) {
			insideTriggerObjects[i].SendMessage ("PhysicsTriggerExit", this, SendMessageOptions.DontRequireReceiver);
			this.SendMessage ("PhysicsTriggerExit", insideTriggerObjects[i], SendMessageOptions.DontRequireReceiver);
		}

		insideTriggerObjects.Clear();
		stillInsideTrigger.Clear();
	}

	public override void Enable () {
		base.Enable ();
	}

	public override void LateUpdate () {
		if (!isInitialized) return;
		if (!isPaused) {
			int i = 0;

			// Remove items that have been destroyed
			for (i = 0; i < insideTriggerObjects.Count; i++) {
				// Unity's == reports destroyed objects as null; stepping i back rechecks the item
				// that shifted into this slot.
				if (insideTriggerObjects[i] == null) {
					insideTriggerObjects.RemoveAt (i);
					stillInsideTrigger.RemoveAt (i);
					i--;
				}
			}

			for (i = 0; i < stillInsideTrigger.Count; i++) {
				// No overlap was reported since the last pass, so the body has left.
				if (!stillInsideTrigger[i]) {
					insideTriggerObjects[i].SendMessage ("PhysicsTriggerExit", this, SendMessageOptions.DontRequireReceiver);
					this.SendMessage ("PhysicsTriggerExit", insideTriggerObjects[i], SendMessageOptions.DontRequireReceiver);
					stillInsideTrigger.RemoveAt (i);
					insideTriggerObjects.RemoveAt (i);
					i--;
				}
				else {
					// Clearing the mark means the body must be reported again before the next
					// LateUpdate to stay inside.
					stillInsideTrigger[i] = false;
				}
			}
		}

		base.LateUpdate ();
	}

	public override void NotifyOverlaping (VD_Physics overlappingObject) {
		int objectIndex = -1;

		if (coverCompletelyToTrigger) {
			// With full cover required, a partial overlap counts as no overlap, so a body half
			// outside gets Exit on the next LateUpdate.
			if (!quad.CompleteOverlaps (overlappingObject.quad, transform.position, overlappingObject.transform.position)) {
				return;
			}
		}

		for (int i = 0 ; i < insideTriggerObjects.Count && objectIndex == -1 ; i++) {
			if (insideTriggerObjects[i].GetInstanceID() == overlappingObject.GetInstanceID()) {
				objectIndex = i;
			}
		}

		if (objectIndex != -1) {
			overlappingObject.SendMessage ("PhysicsTriggerStay", this, SendMessageOptions.DontRequireReceiver);
			this.SendMessage ("PhysicsTriggerStay", overlappingObject, SendMessageOptions.DontRequireReceiver);
			stillInsideTrigger[objectIndex] = true;
		}
		else {
			insideTriggerObjects.Add (overlappingObject);
			stillInsideTrigger.Add (true);

			overlappingObject.SendMessage ("PhysicsTriggerEnter", this, SendMessageOptions.DontRequireReceiver);
			this.SendMessage ("PhysicsTriggerEnter", overlappingObject, SendMessageOptions.DontRequireReceiver);
			overlappingObject.SendMessage ("PhysicsTriggerStay", this, SendMessageOptions.DontRequireReceiver);
			this.SendMessage ("PhysicsTriggerStay", overlappingObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public bool IsInsideTrigger (VD_Physics p) {
		return insideTriggerObjects.Contains (p);
	}
}
