/*
 * Launcher that fires pooled coconuts in the direction of its z rotation on a timer, with shorter
 * intervals while its fire checker sees fire paint. Idle counts down to Spawn, Spawn returns to
 * Idle when the shoot animation ends, and a lost energy connection parks it in Disconnected with
 * the sprite paused. Coconuts are made once at startup and reused when disabled; the list grows
 * only when all of them are in flight.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(VD_GraphicsSprite))]
[RequireComponent(typeof(VD_Physics))]
public class VD_CocoRain : VD_Logic
{
	//Variables que el hijo debe configurar:	
	//-------------------------------------
	public VD_Physics physics;
	public float timeBetweenCocos = 1;
	public float timeBetweenCocosOnFire = 0.33f;
	public float cocosLaunchPower = 100;
	public int preCreatedCoconuts = 5;
	
	public List<VD_Coconut> launchedCocos;	
	//---------------------------------------
	
	VD_GraphicsSprite sprite;
	VD_ColorChecker fireChecker;
	VD_EnergyReciever energyReciever;
	public VD_EnergyReciever energyRecieverOverride;
	UnityEngine.Object coconutPrefab;
	
	//Variables que el hijo NO debe configurar:
	//------------------------------------------
	float timeBetweenCocosNow;
	Vector3 cocosLaunchVelocity;
	
	bool isBurning;
	
	public float zPosition = -7.1f;
	public float timeRandomizerPerc = 0.1f;
	
	public Vector2 coconutStartDisplacement = Vector2.zero;
	//------------------------------------------
	
	
	public override void Initialize()
	{
		// The coconut prefab is loaded from Resources under the name Coconut; the child
		// FireChecker must exist, because it is looked up by name.
		coconutPrefab = Resources.Load("Coconut");
		physics  = (VD_Physics)this.GetComponent(typeof(VD_Physics));
		sprite  = (VD_GraphicsSprite)this.GetComponent(typeof(VD_GraphicsSprite));
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		// An assigned energyRecieverOverride takes priority; otherwise the first receiver among
		// the children is used, and if there is none the launcher counts as always connected.
		if(energyRecieverOverride == null)
		{
			energyReciever = this.GetComponentInChildren<VD_EnergyReciever>();
		}
		else
		{
			energyReciever = energyRecieverOverride;
		}
		fireChecker = (VD_ColorChecker)this.transform.FindChild("FireChecker").GetComponent(typeof(VD_ColorChecker));
		
		CalculateCocosLaunchVelocity();
		
		launchedCocos	= new List<VD_Coconut>();
		
		base.Initialize();
		
		//precreate cocos to avoid cpu spikes
		for(int i = 0 ; i < preCreatedCoconuts ; i++)
		{
			// Coconuts are created up front so the first shots do not cost a spawn.
			CreateCoconut();
		}		
	}
	
	private VD_Coconut CreateCoconut()
	{
		// New coconuts are turned 180° about y; reuse in Spawn applies the same rotation.
		GameObject newGO = gameWorldManager.CreateGameObject(coconutPrefab, transform.position, Quaternion.Euler(new Vector3(0f, 180f, 0f)));
		VD_Coconut newCoco = newGO.GetComponent<VD_Coconut>();
		launchedCocos.Add(newCoco);
		return newCoco;
	}
	
	private void CalculateCocosLaunchVelocity()
	{
		Vector3 axis;
		float angle;
		// ToAngleAxis returns degrees, and multiplying by axis.z turns the angle into a signed
		// rotation about z. Angle 0 gives direction (0,-1), straight down, so a power of 100 gives
		// a velocity of (0,-100); 90° gives (100,0).
		transform.rotation.ToAngleAxis(out angle, out axis);
		angle *= axis.z;
		
		Vector3 direction = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), -Mathf.Cos(angle * Mathf.Deg2Rad), 0);
		
		cocosLaunchVelocity = direction * cocosLaunchPower;
	}	
	
	public bool CheckConnected()
	{
		if(energyReciever != null)
		{
			bool isConnected = energyReciever.IsConnected();
			return isConnected;
		}
		else
		{
			return true;
		}
	}
	
	public void CheckBurning()
	{
		bool wasBurning = isBurning;
		fireChecker.StartChecking();
		isBurning = fireChecker.IsPaintedOfRightColor();
		
		// During Spawn the animation is left alone so the shoot clip can finish. On catching fire
		// the timer is only shortened, never lengthened: 0.8 s left becomes 0.33 s.
		if (currentState != LogicState.Spawn)
		{
			if (isBurning && !wasBurning) 
			{
				sprite.SetAnimation("IdleFire");
				if (timeBetweenCocosNow > timeBetweenCocosOnFire) timeBetweenCocosNow = timeBetweenCocosOnFire;
			}
			else if (!isBurning && wasBurning) sprite.SetAnimation("Idle");
		}
	}
	
	
	public override void Reset()
	{
		isBurning = false;
		// Every pooled coconut is disabled, so all of them are free again after a reset.
		for(int i = 0; i < launchedCocos.Count ; i++)
		{
			launchedCocos[i].Disable();
		}
		base.Reset();
	}
	
	public override void Pause()
	{
		sprite.Pause();
		base.Pause();
	}
	
	public override void Unpause()
	{
		sprite.Unpause();
		base.Unpause();
	}
	
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
			case(LogicState.Idle):			
				CheckConnected();
				// The timer runs before the connection and fire checks, so a shot due this frame
				// still fires if the launcher has just caught fire.
				timeBetweenCocosNow -= Time.deltaTime;
				
						
				if(!CheckConnected()) return LogicState.Disconnected;
				
				CheckBurning();
			
				if(timeBetweenCocosNow <= 0) return LogicState.Spawn;
				break;

			case(LogicState.Spawn):
				if(sprite.IsAnimationDone()) return LogicState.Idle;
				break;

			case(LogicState.Disconnected):
				// While disconnected, fire is still checked and the sprite is kept paused, but
				// only while the physics body is awake.
				if(!physics.IsSleeping()) 
				{
					CheckBurning();
					sprite.Pause();
				}
				if(CheckConnected())
				{
					sprite.Unpause();
					return LogicState.Idle;
				}
				break;

			default:
				break;
		}
		return currentState;
	}
	
	/// <summary>
	/// Returns the first coconut in the Disactivated state, or null when all are in use, so Spawn
	/// creates a new one.
	/// </summary>
	private VD_Coconut FindEmptyCoconutSlot()
	{
		for(int i = 0; i < launchedCocos.Count; i ++)
		{
			if(launchedCocos[i].GetCurrentState() == LogicState.Disactivated)
			{
				return launchedCocos[i];
			}
		}
		return null;
	}
	
	
	protected override void ChangeState(LogicState newState)
	{		
		switch(newState)
		{
			case(LogicState.Idle):
				if(!isBurning)
				{
					// The interval is jittered upward by up to timeRandomizerPerc: 1 s with 0.1
					// gives 1.0 to 1.1 s, and on fire 0.33 s gives 0.33 to 0.363 s.
					timeBetweenCocosNow = timeBetweenCocos + timeBetweenCocos * timeRandomizerPerc * UnityEngine.Random.value;
					sprite.SetAnimation("Idle");
				}
				else
				{
					timeBetweenCocosNow = timeBetweenCocosOnFire + timeBetweenCocosOnFire * timeRandomizerPerc * UnityEngine.Random.value;
					sprite.SetAnimation("IdleFire");
				}
				break;
			
			case(LogicState.Spawn):				
				// No coconut is fired while the launcher's physics is asleep or
				// IsOnNotReadedTerrain is true, but the shoot animation still plays.
				if (!physics.IsSleeping() && !physics.IsOnNotReadedTerrain())
				{
					VD_Coconut coco = FindEmptyCoconutSlot();
					if(coco == null)
					{
						coco = CreateCoconut();
					}
					else
					{
						coco.Reset();
						coco.GetPhysics().Reset();
						coco.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
					}
					// The coconut is placed at the launcher plus coconutStartDisplacement and 0.05
					// further along z, without collision tests. Then it copies the launcher's
					// auto-sleep setting and burning state, is activated, and gets the launch
					// velocity.
					coco.GetPhysics().SetPositionWithoutDetectingCollisions (
						new Vector3(transform.position.x + coconutStartDisplacement.x, transform.position.y + coconutStartDisplacement.y, 
						            transform.position.z + 0.05f));
					coco.GetPhysics().disableAutoSleeping = physics.disableAutoSleeping;
					coco.SetBurning(isBurning);
					coco.ActivateCoconut();
					coco.GetPhysics().SetVelocity(cocosLaunchVelocity);
					// The shared per-frame flag lets only one launcher play the shot sound in a
					// frame.
					if(!gameWorldManager.GetPlayedCocorainShotThisFrame())
					{
						gameWorldManager.PlayFx("Cocorain shoot", GetFxGameObject());
						gameWorldManager.SetPlayedCocorainShotThisFrame(true);
					}
				}
				if (!isBurning) sprite.SetAnimation("Shoot");
				else sprite.SetAnimation("ShootFire");
				break;
			
			case(LogicState.Disconnected):
				if(!isBurning)
				{
					// On disconnect the timer is reset to the full interval with no jitter, and
					// the sprite is paused until the connection returns.
					timeBetweenCocosNow = timeBetweenCocos;
					sprite.SetAnimation("Idle");
				}
				else
				{
					timeBetweenCocosNow = timeBetweenCocosOnFire;
					sprite.SetAnimation("IdleFire");
				}
				sprite.Pause();
				break;

			default:
				break;
		}
		
		base.ChangeState(newState);
	}
}
