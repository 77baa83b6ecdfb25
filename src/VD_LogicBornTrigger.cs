/*
 * A trigger that counts only the born's own physics body. Initialize adds ten collision layers to
 * the physics component's doNotCollisionWith list before the base setup runs. When
 * activateOnlyWhenBorn is set, activation also requires the camera to be in void mode or
 * positioned inside the screen that contains this trigger.
 */
using System;
using UnityEngine;

public class VD_LogicBornTrigger : VD_LogicTrigger {
	public bool activateOnlyWhenBorn;
	protected VD_ScreenManager screenManager;
	protected VD_GameCamera gameCamera;
	
	public override void Initialize() {
		screenManager = VD_ScreenManager.Instance;
		gameCamera = VD_GameCamera.Instance;
		
		VD_Physics phys = GetComponent<VD_Physics>();
		phys.doNotCollisionWith.Add(CollisionLayer.WalkingEnemy);
		phys.doNotCollisionWith.Add(CollisionLayer.Static);
		phys.doNotCollisionWith.Add(CollisionLayer.Coconut);
		phys.doNotCollisionWith.Add(CollisionLayer.Fillior);
		phys.doNotCollisionWith.Add(CollisionLayer.Mandakkar);
		phys.doNotCollisionWith.Add(CollisionLayer.ProbeShot);
		phys.doNotCollisionWith.Add(CollisionLayer.AntenaRay);
		phys.doNotCollisionWith.Add(CollisionLayer.Standard);
		phys.doNotCollisionWith.Add(CollisionLayer.Vaccumore);
		phys.doNotCollisionWith.Add(CollisionLayer.Void);
		base.Initialize();
	}
	
	protected override bool CanActivateTrigger(VD_Physics p)
	{
		// The check compares instance IDs, so no other physics body is ever recorded.
		return p.gameObject.GetInstanceID() == gameWorldManager.GetBorn().GetBornPhysics().gameObject.GetInstanceID();
	}
	
	protected bool BornInsideScreen() {
		return gameCamera.GetCameraMode() == CameraMode.CameraVoid || screenManager.CalculateScreenByPosition(transform.position, true).quad.IsPointInsideQuad(gameCamera.transform.position);
	}
	
	/// <summary>
	/// A null list, which is the case before Initialize, reads as not activated. BornInsideScreen
	/// is evaluated first, so the screen lookup runs even when activateOnlyWhenBorn is false, but
	/// its result is then ignored.
	/// </summary>
	public override bool IsActivated () {
		if (objectsThatActivatedTrigger != null) {
			return objectsThatActivatedTrigger.Count > 0 && (BornInsideScreen() || !activateOnlyWhenBorn);		
		}
		
		return false;
	}
}
