/*
 * Runs the main body of the enemy as a state machine and relays its state to two arm components
 * and an eye component, found among its children by name. Three child triggers steer it:
 * AwakeTrigger wakes it from the inhale/exhale sleep loop, AlertTrigger moves it between Idle and
 * Alert, and SleepTrigger holds off falling asleep. Its own attack trigger raises isAttacking.
 * ChangeState forwards sleep, alert and stun flags to both arms and shows the eye only in Alert,
 * where the eye follows the Born. Before leaving Alert or dozing off, the head asks the eye to
 * return to center and waits until IsAtCenter reports it.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
[RequireComponent(typeof(VD_PhysicsTrigger))]
public class VD_LogicCustodiesHead : VD_Logic
{
	VD_LogicCustodiesArm custodiesArm1;
	VD_LogicCustodiesArm custodiesArm2;
	VD_LogicCustodiesEye custodiesEye;
	
	VD_LogicTrigger alertTrigger;
	VD_LogicTrigger	awakeTrigger;
	VD_LogicTrigger sleepTrigger;
	VD_PhysicsTrigger attackTrigger;
	
	VD_GraphicsSpriteWithMultipleAtlas sprite;
	float currentStuntTime;
	
	public float stuntTime = 2.0f;
	public bool isSleepingCustodies = false;
	public float fallAsleepTime = 5.0f;
	/// <summary>
	/// Time spent in Idle without SleepTrigger active; it is reset to zero whenever SleepTrigger is
	/// active.
	/// </summary>
	float currentFallAsleepTime;
	public float timeBetweenInhale = 1.2f;
	public float timeBetweenExhale = 1.5f;
	bool isAttacking = false;
	/// <summary>
	/// Shared timer for both sleep phases, zeroed on entering either one.
	/// </summary>
	float currentTimeBetweenInhaleAndExhale;
	public float zPosition = -4.55f;
	VD_GameCamera gameCamera;
	VD_ScreenManager screenManager;
	
	public override void Initialize ()
	{
		custodiesArm1 = (((Transform)transform.FindChild("Arm Left")).transform.FindChild("Arm Left Top")).GetComponent<VD_LogicCustodiesArm>();
		custodiesArm2 = (((Transform)transform.FindChild("Arm Right")).transform.FindChild("Arm Right Top")).GetComponent<VD_LogicCustodiesArm>();
		custodiesEye = (((Transform)transform.FindChild("Eye")).GetComponent<VD_LogicCustodiesEye>());
		alertTrigger = ((Transform)transform.FindChild("AlertTrigger")).GetComponent<VD_LogicTrigger>();
		awakeTrigger = ((Transform)transform.FindChild("AwakeTrigger")).GetComponent<VD_LogicTrigger>();
		sleepTrigger = ((Transform)transform.FindChild("SleepTrigger")).GetComponent<VD_LogicTrigger>();
		
		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		attackTrigger = GetComponent<VD_PhysicsTrigger>();
		// Sleeping variants start in the sleep loop; initialState is set before base.Initialize
		// runs.
		if (isSleepingCustodies)
		{
			initialState = LogicState.SleepInhale;
		}
		gameCamera = VD_GameCamera.Instance;
		screenManager = VD_ScreenManager.Instance;
		
		base.Initialize ();
	}
	
	
	protected bool BornInsideScreen(){
		return (gameCamera.GetCameraMode() == CameraMode.CameraVoid || screenManager.CalculateScreenByPosition(gameWorldManager.GetBornPosition(), true).quad.IsPointInsideQuad(attackTrigger.transform.position));
	}
	
	public override void Pause ()
	{
		sprite.Pause();
		base.Pause();
	}
	public override void Unpause ()
	{
		sprite.Unpause();
		base.Unpause();
	}
	public override void Reset ()
	{
		isAttacking = false;
		base.Reset();
		gameWorldManager.StopFx("Custodiss_stunt", GetFxGameObject());
	}
	
	void PlayStuntSound(){
		if(!gameWorldManager.IsFxPlaying("Custodiss_stunt", GetFxGameObject())){
			gameWorldManager.PlayFx("Custodiss_stunt", GetFxGameObject());
		}
	}
	
	protected override LogicState UpdateState ()
	{
		switch (currentState)
		{
		case LogicState.SleepInhale:
			// A phase ends only when its animation has finished and its minimum time has passed:
			// 1.2 s for inhale and 1.5 s for exhale by default.
			currentTimeBetweenInhaleAndExhale += Time.deltaTime;
			if (awakeTrigger.IsActivated())
			{
				return LogicState.Wake;
			}
			if (sprite.IsAnimationDone() && currentTimeBetweenInhaleAndExhale >= timeBetweenInhale)
			{
				return LogicState.SleepExhale;
			}
			break;
		case LogicState.SleepExhale:
			currentTimeBetweenInhaleAndExhale += Time.deltaTime;
			if (awakeTrigger.IsActivated())
			{
				return LogicState.Wake;
			}
			if (sprite.IsAnimationDone() && currentTimeBetweenInhaleAndExhale >= timeBetweenExhale)
			{
				return LogicState.SleepInhale;
			}
			break;
		case LogicState.Alert:
			// Losing the alert trigger leads back to Idle, except while the Born is in Die, when
			// the head stays in Alert.
			if(!alertTrigger.IsActivated() && gameWorldManager.GetBorn().GetCurrentState() != LogicState.Die){
				custodiesEye.ReturnToCenter();
				if (custodiesEye.IsAtCenter())
				{
					return LogicState.Idle;
				}
			}
			// An attack from Alert waits for the eye to be centered; the eye only enters Center on
			// a later update, so AttackStart begins at least one update after the request.
			if(isAttacking){
				custodiesEye.ReturnToCenter();
				if (custodiesEye.IsAtCenter())
				{
					return LogicState.AttackStart;
				}
			}
			break;
		case LogicState.Idle:
			// From Idle the attack starts at once, ahead of the sleep and alert checks.
			if (isAttacking)
			{
				return LogicState.AttackStart;
			}
			if (isSleepingCustodies && !sleepTrigger.IsActivated())
			{
				currentFallAsleepTime += Time.deltaTime;
				// With fallAsleepTime 5, for example, five seconds of Idle outside SleepTrigger
				// start eye centering, and sleep begins once the eye reports Center.
				if (currentFallAsleepTime >= fallAsleepTime)
				{
					custodiesEye.ReturnToCenter();
					if (custodiesEye.IsAtCenter())
					{
						return LogicState.SleepInhale;
					}
				}
			}
			else if (isSleepingCustodies && sleepTrigger.IsActivated())
			{
				currentFallAsleepTime = 0.0f;
			}
			if (alertTrigger.IsActivated())
			{
				return LogicState.Alert;
			}
			break;
		case LogicState.Wake:
			if (isAttacking)
			{
				return LogicState.AttackStart;
			}
			if (sprite.IsAnimationDone())
			{
				return LogicState.Alert;
			}
			break;
		case LogicState.AttackStart:
			if (sprite.IsAnimationDone())
			{
				return LogicState.AttackEnd;
			}
			break;
		case LogicState.AttackEnd:
			if (sprite.IsAnimationDone())
			{
				return LogicState.Stunt;
			}
			break;
		case LogicState.Stunt:
			// Restarts the stun sound whenever it is not playing, for as long as the stun lasts;
			// entering Alert or calling Reset stops it.
			PlayStuntSound();
			currentStuntTime += Time.deltaTime;
			if (currentStuntTime >= stuntTime)
			{
				return LogicState.Alert;
			}
			break;
		default:
			Debug.Log("ERROR " + name + " State not recognized! " + currentState);
			break;
		}
		return currentState;
	}
	
	protected override void ChangeState (LogicState newState)
	{
		switch (newState)
		{
		case LogicState.SleepInhale:
			currentTimeBetweenInhaleAndExhale = 0.0f;
			custodiesEye.Hide();
			sprite.SetAnimation("SleepInhale");
			gameWorldManager.PlayFx("Custodiss_inhale", GetFxGameObject());
			attackTrigger.Disable();
			// The arms copy the breathing phase so their sleep animations stay in step with the
			// head.
			custodiesArm1.SetSleep(true, true);
			custodiesArm2.SetSleep(true, true);
			break;
		case LogicState.SleepExhale:
			currentTimeBetweenInhaleAndExhale = 0.0f;
			custodiesEye.Hide();
			sprite.SetAnimation("SleepExhale");
			gameWorldManager.PlayFx("Custodiss_exhale", GetFxGameObject());
			attackTrigger.Disable();
			custodiesArm1.SetSleep(true, false);
			custodiesArm2.SetSleep(true, false);
			break;
		case LogicState.Idle:
			isAttacking = false;
			custodiesEye.Hide();
			sprite.SetAnimation("Idle");
			attackTrigger.Enable();
			custodiesArm1.SetAlert(false);
			custodiesArm2.SetAlert(false);
			break;
		case LogicState.Alert:
			gameWorldManager.StopFx("Custodiss_stunt", GetFxGameObject());
			custodiesEye.Show();
			// Releasing the eye sends it back to Idle, where it follows the Born again.
			custodiesEye.SetFree();
			isAttacking = false;				
			sprite.SetAnimation("Alert");
			attackTrigger.Enable();
			custodiesArm1.SetAlert(true);
			custodiesArm2.SetAlert(true);
			custodiesArm1.SetStunt(false);
			custodiesArm2.SetStunt(false);
			break;
		case LogicState.Wake:
			custodiesEye.Hide();
			isAttacking = false;
			sprite.SetAnimation("Wake");
			attackTrigger.Enable();
			custodiesArm1.SetSleep(false, true);
			custodiesArm2.SetSleep(false, true);
			break;
		case LogicState.AttackStart:
			custodiesEye.Hide();
			sprite.SetAnimation("AttackStart");
			// Unlike the arms, the head plays the piston sound and rumble as soon as the attack
			// begins.
			if( gameWorldManager.PlayFx("Piston", GetFxGameObject()) ) {
				gameWorldManager.ActivateRamble(RambleType.Custodiss, true, true, 0.2f);
			}
			attackTrigger.Enable();
			break;
		case LogicState.AttackEnd:
			custodiesEye.Hide();
			sprite.SetAnimation("AttackEnd");
			attackTrigger.Disable();
			break;
		case LogicState.Stunt:
			isAttacking = false;
			custodiesEye.Hide();
			sprite.SetAnimation("Stunt");
			currentStuntTime = 0.0f;
			// Arms that are not mid-attack switch to Stunt on their next update and stay there
			// until Alert clears the flag.
			custodiesArm1.SetStunt(true);
			custodiesArm2.SetStunt(true);
			break;
		}
		base.ChangeState (newState);
	}
	
	////////////////// COLLISIONS /////////////////
	
	protected void PhysicsTriggerEnter(VD_Physics col)
	{
		if(BornInsideScreen()) isAttacking = true;
	}
	
	protected void PhysicsTriggerStay(VD_Physics col)
	{	
		if(BornInsideScreen()){
			isAttacking = true;
			// Unlike the arms, the head smashes any contact during AttackStart, whatever the
			// animation frame and whether or not the object is airborne.
			if(currentState == LogicState.AttackStart){
				col.SendMessageUpwards("KillIt", Dying.Smashed);
			}
		}
	}
}
