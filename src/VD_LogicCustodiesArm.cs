/*
 * Drives one arm of a larger enemy as a state machine whose inputs are flags. Alert, stun and
 * sleep phase are pushed in from outside through SetAlert, SetStunt and SetSleep, while
 * isAttacking is raised by contacts on the arm's own trigger. Each update, UpdateState picks the
 * next state from the current one and these flags. ChangeState then plays the matching animation,
 * passing isRightArm with every name, and enables or disables the attack trigger. An attack runs
 * AttackStart, RecuperationFromAttack, AttackEnd and then Stunt, and contacts during AttackStart
 * kill the touched object depending on the animation frame and whether it is airborne.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
[RequireComponent(typeof(VD_PhysicsTrigger))]
public class VD_LogicCustodiesArm : VD_Logic
{
	VD_GraphicsSpriteWithMultipleAtlas sprite;
	VD_PhysicsTrigger attackTrigger;
	bool isAlert = false;
	bool isStunt = false;
	bool isSleep = false;
	/// <summary>
	/// Chooses between the SleepInhale and SleepExhale phases; it only matters while isSleep is
	/// true.
	/// </summary>
	bool isSleepInhale = false;
	bool isAttacking = false;
	public bool isRightArm = false;
	/// <summary>
	/// Seconds the arm stays in RecuperationFromAttack before AttackEnd, counted down through
	/// currentRecuperationTime.
	/// </summary>
	float recuperationTime = 5.0f;
	float currentRecuperationTime;
	/// <summary>
	/// Makes the piston sound play once per attack; it is cleared on entering AttackStart and on
	/// Reset.
	/// </summary>
	bool playedSound = false;
	/// <summary>
	/// Depth forced onto the sprite in Initialize.
	/// </summary>
	float zPosition = -4.6f;
	VD_GameCamera gameCamera;
	VD_ScreenManager screenManager;

	/// <summary>
	/// During AttackStart a grounded object is killed only once the frame number exceeds this
	/// value, so with 8 the kill starts at frame 9.
	/// </summary>
	public int killObjectFrame = 8;
	/// <summary>
	/// Inclusive frame window, 5 to 14 by default, in which an airborne object is killed during
	/// AttackStart.
	/// </summary>
	public int killFrameOnAirMin = 5;
	public int killFrameOnAirMax = 14;

	public override void Initialize ()
	{
		sprite = GetComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas)) as VD_GraphicsSpriteWithMultipleAtlas;
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		attackTrigger = GetComponent<VD_PhysicsTrigger>();
		gameCamera = VD_GameCamera.Instance;
		screenManager = VD_ScreenManager.Instance;
		base.Initialize ();
	}

	/// <summary>
	/// True when the camera is in CameraVoid mode, or when the attack trigger lies inside the
	/// screen quad computed from the Born position, so contacts only count while the Born is on
	/// this arm's screen.
	/// </summary>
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
		// Clears every input flag and sets the sleep phase back to inhale, the same values the
		// waking head sends.
		SetAlert(false);
		SetStunt(false);
		SetSleep(false, true);
		isAttacking = false;
		base.Reset ();
		playedSound = false;
	}

	public void SetAlert(bool alert){
		isAlert = alert;
	}
	public void SetStunt(bool stunt){
		isStunt = stunt;
	}
	public void SetSleep(bool sleep, bool sleepInhale){
		isSleep = sleep;
		isSleepInhale = sleepInhale;
	}

	protected override LogicState UpdateState ()
	{
		// Checks inside each case run top to bottom and the first match returns, so a stun
		// overrides every other flag in the states that test it.
		switch (currentState) {
		case LogicState.Idle:
			if (isStunt) { return LogicState.Stunt; }
			if (isSleep && isSleepInhale) { return LogicState.SleepInhale; }
			if (isSleep && !isSleepInhale) { return LogicState.SleepExhale; }
			if (isAttacking) { return LogicState.AttackStart; }
			if (isAlert) { return LogicState.IdleToAlert; }
			break;
		case LogicState.IdleToAlert:
			if (isStunt) { return LogicState.Stunt; }
			if (isAttacking) { return LogicState.AttackStart; }
			if (sprite.IsAnimationDone()) { return LogicState.Alert; }
			break;
		case LogicState.AlertToIdle:
			if (isStunt) { return LogicState.Stunt; }
			if (isAttacking) { return LogicState.AttackStart; }
			if (sprite.IsAnimationDone()) { return LogicState.Idle; }
			break;
		case LogicState.SleepInhale:
			if (isStunt) { return LogicState.Stunt; }
			if (!isSleep) { return LogicState.Wake; }
			if (isSleep && !isSleepInhale) { return LogicState.SleepExhale; }
			break;
		case LogicState.SleepExhale:
			if (isStunt) { return LogicState.Stunt; }
			if (!isSleep) { return LogicState.Wake; }
			if (isSleep && isSleepInhale) { return LogicState.SleepInhale; }
			break;
		case LogicState.Alert:
			if (isStunt) { return LogicState.Stunt; }
			// Alert heads back toward Idle only when neither alert nor sleep is set; a sleep
			// request instead jumps straight into the matching sleep phase.
			if (!isAlert && !isSleep) { return LogicState.AlertToIdle; }
			if (isSleep && isSleepInhale) { return LogicState.SleepInhale; }
			if (isSleep && !isSleepInhale) { return LogicState.SleepExhale; }
			if (isAttacking) { return LogicState.AttackStart; }
			break;
		case LogicState.Wake:
			if (isStunt) { return LogicState.Stunt; }
			if (isSleep && isSleepInhale) { return LogicState.SleepInhale; }
			if (isSleep && !isSleepInhale) { return LogicState.SleepExhale; }
			if (isAttacking) { return LogicState.AttackStart; }
			if (sprite.IsAnimationDone()) { return LogicState.IdleToAlert; }
			break;
		case LogicState.AttackStart:

			// The piston sound and rumble fire once, on the first update past frame 7 of the
			// attack animation; the rumble starts only if PlayFx reports success.
			if(sprite.GetCurrentFrame() > 7 && !playedSound)
			{
				playedSound = true;
				if(gameWorldManager.PlayFx("Piston", GetFxGameObject())){
					gameWorldManager.ActivateRamble(RambleType.Custodiss, true, true, 0.1f);
				}
			}
			
			if(sprite.IsAnimationDone())
				return LogicState.RecuperationFromAttack;

			break;
		case LogicState.RecuperationFromAttack:
		
			// The timer was loaded with recuperationTime on entry; at 60 updates per second, 5 s
			// takes about 300 updates before AttackEnd.
			currentRecuperationTime -= Time.deltaTime;
			if (currentRecuperationTime <= 0.0f) {
					return LogicState.AttackEnd;
			}			
			break;
		case LogicState.AttackEnd:
			// Every finished attack ends in Stunt; if no stun flag is set, the Stunt case sends
			// the arm to Alert on the next update.
			if (sprite.IsAnimationDone()) { return LogicState.Stunt; }			
			break;
		case LogicState.Stunt:
			if (!isStunt) { return LogicState.Alert; }
			if (isSleep && isSleepInhale) { return LogicState.SleepInhale; }
			if (isSleep && !isSleepInhale) { return LogicState.SleepExhale; }
			break;
		}

		return currentState;
	}

	/// <summary>
	/// Applies the entry effects of a state before handing it to base.ChangeState; the attack
	/// trigger is enabled only in Alert, Idle, Wake and AttackStart.
	/// </summary>
	protected override void ChangeState (LogicState newState)
	{
		switch (newState) {
		case LogicState.SleepInhale:
			sprite.SetAnimation("SleepInhale", isRightArm);
			attackTrigger.Disable();
			break;
		case LogicState.SleepExhale:
			sprite.SetAnimation("SleepExhale", isRightArm);
			attackTrigger.Disable();
			break;
		case LogicState.Alert:
			isAttacking = false;
			sprite.SetAnimation("Alert", isRightArm);
			attackTrigger.Enable();
			break;
		case LogicState.Idle:
			isAttacking = false;
			sprite.SetAnimation("Idle", isRightArm);
			attackTrigger.Enable();
			break;
		case LogicState.IdleToAlert:
			isAttacking = false;
			sprite.SetAnimation("IdleToAlert", isRightArm);
			attackTrigger.Disable();
			break;
		case LogicState.AlertToIdle:
			isAttacking = false;
			sprite.SetAnimation("AlertToIdle", isRightArm);
			attackTrigger.Disable();
			break;
		case LogicState.Wake:
			isAttacking = false;
			sprite.SetAnimation("Wake", isRightArm);
			attackTrigger.Enable();
			break;
		case LogicState.AttackStart:
			currentRecuperationTime = 0.0f;
			sprite.SetAnimation("AttackStart", isRightArm);
			playedSound = false;
			attackTrigger.Enable();
			break;
		case LogicState.RecuperationFromAttack:
			currentRecuperationTime = recuperationTime;

			sprite.SetAnimation("RecuperationFromAttack", isRightArm);
			attackTrigger.Disable();
			break;
		case LogicState.AttackEnd:
			sprite.SetAnimation("AttackEnd", isRightArm);			
			attackTrigger.Disable();
			break;
		case LogicState.Stunt:
			if (isStunt == false)
				currentRecuperationTime = recuperationTime;
			sprite.SetAnimation("Stunt", isRightArm);
			attackTrigger.Disable();
			// Clearing the flag means a new contact must raise it again before another attack can
			// start.
			isAttacking = false;
			break;
		}
		base.ChangeState (newState);
	}

////////////////// COLLISIONS /////////////////
	
	protected void PhysicsTriggerEnter(VD_Physics col)
	{
		// Any contact while the Born is on this arm's screen requests an attack, which UpdateState
		// acts on from Idle, IdleToAlert, AlertToIdle, Alert or Wake.
		if(BornInsideScreen()) isAttacking = true;
	}
	
	protected void PhysicsTriggerStay(VD_Physics col)
	{	
		if(BornInsideScreen()){
			isAttacking = true;
			// Kills happen only during AttackStart. A grounded object is smashed after
			// killObjectFrame, while an airborne one dies normally only inside the
			// killFrameOnAirMin to killFrameOnAirMax window; at frame 6, for example, an airborne
			// object dies but a grounded one does not.
			if(!col.IsOnAir() && currentState == LogicState.AttackStart && sprite.GetCurrentFrame() > killObjectFrame){
				col.SendMessageUpwards("KillIt", Dying.Smashed);
			}
			else if(col.IsOnAir() && currentState == LogicState.AttackStart && sprite.GetCurrentFrame() <= killFrameOnAirMax && sprite.GetCurrentFrame() >= killFrameOnAirMin){
				col.SendMessageUpwards("KillIt", Dying.Normal);
			}

		}
	}
}
