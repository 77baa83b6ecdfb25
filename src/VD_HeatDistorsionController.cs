/*
 * Fades the strength of the camera-attached heat-distortion material in and out, driven by the
 * activated and deactivated update hooks of its base class. The strength ramps at appearSpeed per
 * second between 0 and the value the material held at Initialize. Reset starts it full or empty,
 * depending on whether the current checkpoint respawn point lies inside this object's trigger
 * quad.
 */
using UnityEngine;

public class VD_HeatDistorsionController : VD_LogicBornTrigger
{
	public float appearSpeed = 1;
	
	private HeatDistortion_ChaseCamera heat;
	private float initStrength;
	private float currentStrength;
	private VD_PhysicsTrigger physics;
	
	public override void Initialize()
	{
		base.Initialize();
		heat = HeatDistortion_ChaseCamera.Instance;
		initStrength = heat.renderer.material.GetFloat("strength");
		physics = GetComponent<VD_PhysicsTrigger>();
	}
	
	public override void Reset()
	{
		base.Reset();
		// The respawn position is made relative to the trigger's transform before the quad test.
		if(!physics.quad.IsPointInsideQuad(gameWorldManager.GetCurrentCheckPointRespawnPosition() - physics.transform.position))
		{
			currentStrength = 0;
		}
		else
		{
			currentStrength = initStrength;
		}
		heat.renderer.material.SetFloat("strength", currentStrength);
	}
	public override void OnUpdateActivated ()
	{
		base.OnUpdateActivated ();
		// With appearSpeed 1 and an initial strength of 0.5, full strength is reached about 0.5 s
		// after activation.
		currentStrength += Time.deltaTime * appearSpeed;
		if(currentStrength > initStrength)
		{
			currentStrength = initStrength;
		}
		heat.renderer.material.SetFloat("strength", currentStrength);
	}
	
	public override void OnUpdateDisactivated ()
	{
		base.OnUpdateDisactivated ();
		currentStrength -= Time.deltaTime * appearSpeed;
		if(currentStrength < 0)
		{
			currentStrength = 0;
		}
		heat.renderer.material.SetFloat("strength", currentStrength);
	}
	
	
}
