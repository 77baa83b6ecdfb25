/*
 * MoveToPosition stores a target that the next Move applies after the base step; Reset sets it to
 * the current position.
 */
using UnityEngine;
using VD_Math;

public class VD_PhysicsSolidMovable : VD_Physics {
	Vector3 nextPosition;

	public VD_PhysicsSolidMovable () {}

	public override void Reset () {
		base.Reset ();
		nextPosition = transform.position;
	}

	public void MoveToPosition (Vector3 position) {
		nextPosition = position;
	}

	public override void Move () {
		base.Move ();

		transform.position = nextPosition;
	}
}
