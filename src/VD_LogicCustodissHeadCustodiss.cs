/*
 * Drives the machine's head as a small state machine. Attack only raises a flag, and UpdateState
 * turns it into Alert → AttackStart → AttackEnd → Alert, waiting for the eye to centre and for
 * each sprite animation to finish. ChangeState applies each state's side effects: it shows or
 * hides the eye, picks the animation, switches the attack trigger, plays the piston effect and
 * puts both arms on alert. During AttackStart the kill frame reports a ground hit to the minigame
 * logic, and the trigger smashes grounded bodies inside a frame window. Initialize must run first,
 * since every other method uses the references it finds.
 */
using UnityEngine;

[RequireComponent(typeof(VD_PhysicsTrigger))]
[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicCustodissHeadCustodiss : VD_Logic 
{
	/// <summary>
	/// Frame of the AttackStart animation at which the ground hit is reported to the minigame
	/// logic.
	/// </summary>
	private const int killObjectFrame = 5;
	/// <summary>
	/// Inclusive frame window of AttackStart in which grounded bodies touching the trigger are
	/// smashed; frames 4, 5 and 6 qualify.
	/// </summary>
	private const int killVariationFrameMin = 4;
	private const int killVariationFrameMax = 6;
	
	private VD_MiniGameCustodissLogic mGameLogic;
	/// <summary>
	/// Found by child path in Initialize; a renamed child leaves a null reference that fails when
	/// entering Alert.
	/// </summary>
	private VD_LogicCustodissArmCustodiss custodiesArm1;
	private VD_LogicCustodissArmCustodiss custodiesArm2;
	private VD_LogicCustodissEyeCustodiss custodiesEye;
	private VD_PhysicsTrigger attackTrigger;
	private VD_GraphicsSpriteWithMultipleAtlas sprite;
	
	/// <summary>
	/// Set by Attack and cleared on entering Alert, so a request stays pending until the eye
	/// reaches centre.
	/// </summary>
	private bool isAttacking;
	public float zPosition = -4.55f;
	
	public override void Initialize()
	{
		custodiesArm1 = transform.FindChild("Arm Left").transform.FindChild("Arm Left Top").GetComponent<VD_LogicCustodissArmCustodiss>();
		custodiesArm2 = transform.FindChild("Arm Right").transform.FindChild("Arm Right Top").GetComponent<VD_LogicCustodissArmCustodiss>();
		custodiesEye = transform.FindChild("Eye").GetComponent<VD_LogicCustodissEyeCustodiss>();
		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		// Puts the head sprite at zPosition depth and keeps its x and y.
		sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
		attackTrigger = GetComponent<VD_PhysicsTrigger>();
		mGameLogic = FindObjectOfType(typeof(VD_MiniGameCustodissLogic)) as VD_MiniGameCustodissLogic;
		base.Initialize(); 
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
	}
	
	public void Attack()
	{
		if ((currentState != LogicState.AttackStart)||(currentState != LogicState.AttackEnd))
		{
			isAttacking = true;
		}
	}
	
	protected override LogicState UpdateState() 
	{
		switch (currentState) 
		{
		case LogicState.Alert:
			if (isAttacking)
			{
				// Called every tick while a request waits, so the attack may start several frames
				// after the key press.
				custodiesEye.ReturnToCenter();
				if (custodiesEye.IsAtCenter())
					return LogicState.AttackStart;
			}
			break;
			
		case LogicState.AttackStart:
			// Holds for every tick that frame 5 is shown, so SetPicarEnSuelo can run more than
			// once per attack.
			if (sprite.GetCurrentFrame() == killObjectFrame)
			{
				mGameLogic.SetPicarEnSuelo();
			}
			
			if (sprite.IsAnimationDone())
				return LogicState.AttackEnd;
			break;
			
		case LogicState.AttackEnd:
			if (sprite.IsAnimationDone())
				return LogicState.Alert;
			break;
			
		default:
			break;
		}
		
		return currentState;
	}
	protected override void ChangeState(LogicState newState) 
	{
		switch (newState) 
		{
		case LogicState.Alert:
			custodiesEye.Show();
			custodiesEye.SetFree();
			// Clearing the flag here discards any Attack call made during AttackStart or
			// AttackEnd, so presses mid-attack don't chain a second smash.
			isAttacking = false;
			sprite.SetAnimation("Alert");
			attackTrigger.Enable();
			custodiesArm1.SetAlert(true);
			custodiesArm2.SetAlert(true);
			break;
			
		case LogicState.AttackStart:
			custodiesEye.Hide();
			sprite.SetAnimation("AttackStart");
			// Rumble starts only when the piston effect actually played.
			if(gameWorldManager.PlayFx("Piston", GetFxGameObject()))
			{
				gameWorldManager.ActivateRamble(RambleType.Piston , true , true , 3.1f);
			}
			attackTrigger.Enable();
			break;
			
		case LogicState.AttackEnd:
			custodiesEye.Hide();
			sprite.SetAnimation("AttackEnd");
			// The trigger is off for the recovery animation, so nothing is smashed after the
			// strike.
			attackTrigger.Disable();
			break;
			
		default:
			break;			
		}
		
		base.ChangeState(newState);
	}
	
	protected void PhysicsTriggerEnter(VD_Physics col) 
	{
		
	}
	
	protected void PhysicsTriggerStay(VD_Physics col) 
	{
		// A body must be on the ground, the head in AttackStart and the frame within 4 to 6;
		// airborne bodies escape.
		if (!col.IsOnAir() && currentState == LogicState.AttackStart && sprite.GetCurrentFrame() >= killVariationFrameMin && sprite.GetCurrentFrame() <= killVariationFrameMax)
		{
			// Stay can fire on several physics ticks, so KillIt with Dying.Smashed may reach the
			// same object more than once.
			col.SendMessageUpwards("KillIt" , Dying.Smashed);
		}
	}
}
