/*
 * Runs one arm of the Custodiss boss through the loop Alert, AttackStart, AttackEnd and back to
 * Alert. Attack only stores a request, which UpdateState acts on once the arm is in Alert. During
 * the attack animation a child trigger kills grounded bodies on frames 14 to 16 and tells the
 * minigame logic on frame 15. A piston sound, and a rumble if that sound played, mark the end of
 * the strike.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicCustodissArmCustodiss : VD_Logic 
{
	private VD_MiniGameCustodissLogic mGameLogic;

	VD_GraphicsSpriteWithMultipleAtlas sprite;
	private VD_PhysicsTriggerCustodiss attackTrigger;

	/// <summary>
	/// Depth applied to the sprite in Initialize.
	/// </summary>
	private float zPosition = -4.6f;
	private bool isAttacking;

	public bool isRightArm;
	
	/// <summary>
	/// Frame numbers of the AttackStart animation: 15 notifies the minigame, and 14 to 16 inclusive
	/// is the kill window.
	/// </summary>
	private const int killObjectFrame = 15;
	private const int killVariationFrameMin = 14;
	private const int killVariationFrameMax = 16;
	
	public VD_LogicCustodissArmCustodiss()
    {
    }
    
	public override void Initialize()
    {
        sprite = GetComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas)) as VD_GraphicsSpriteWithMultipleAtlas;
        sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
        attackTrigger = GetComponentInChildren<VD_PhysicsTriggerCustodiss>();
       	mGameLogic = FindObjectOfType(typeof(VD_MiniGameCustodissLogic)) as VD_MiniGameCustodissLogic;

        base.Initialize();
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
	
	public override void Reset ()
	{
		SetAlert(false);
		isAttacking = false;
		base.Reset();
	}
	
	public void SetAlert(bool alert)
	{
	}
	
	/// <summary>
	/// Ignored while an attack is already in progress. The request is used only when UpdateState
	/// runs in Alert.
	/// </summary>
	public void Attack()
	{
		if (currentState != LogicState.AttackStart && currentState != LogicState.AttackEnd)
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
        			return LogicState.AttackStart;
        		}
        		break;
        	case LogicState.AttackStart:
        		// Checked on every update, so if the animation stays on frame 15 for several
        		// updates, SetPicarEnSuelo is called each time.
        		if (sprite.GetCurrentFrame() == killObjectFrame)
        		{
					mGameLogic.SetPicarEnSuelo();
				}
        		if (sprite.IsAnimationDone())
        		{ 
        			// The rumble starts only when PlayFx reports that the sound played.
        			if(gameWorldManager.PlayFx("Piston", GetFxGameObject()))
        			{
						gameWorldManager.ActivateRamble(RambleType.Piston,true,true,2.5f);        			
        			}
        			
        			return LogicState.AttackEnd;
        		}
        		break;
        	case LogicState.AttackEnd:
        		if (sprite.IsAnimationDone())
        		{
					return LogicState.Alert;
				}
        		break;
        }
        	
        return currentState;
	}

    ///<summary>
    ///ChangeState. Cambiar el estado del finite automaton.
    ///</summary>
    protected override void ChangeState(LogicState newState)
    {
        switch(newState)
        {
        case LogicState.Alert:
			// The request flag is cleared on entering Alert, so each call to Attack produces one
			// strike.
			isAttacking = false;
        	sprite.SetAnimation("Alert", isRightArm);
        	attackTrigger.Enable();
        	break;
        case LogicState.AttackStart:
			sprite.SetAnimation("AttackStart", isRightArm);
        	attackTrigger.Enable();
        	break;
        case LogicState.AttackEnd:
 			sprite.SetAnimation("AttackEnd", isRightArm);
       		// The trigger is off while the arm is retracting, so AttackEnd cannot kill.
       		attackTrigger.Disable();
        	break;
        }
        
        base.ChangeState(newState);
    }

	protected void PhysicsTriggerEnter(VD_Physics col)
	{
	}
	
	/// <summary>
	/// Sends KillIt with Smashed up the hierarchy to bodies that are not in the air, only during
	/// AttackStart frames 14 to 16. The receiver can still ignore the message.
	/// </summary>
	protected void PhysicsTriggerStay(VD_Physics col)
	{
		if(!col.IsOnAir() && currentState == LogicState.AttackStart && sprite.GetCurrentFrame() >= killVariationFrameMin  && sprite.GetCurrentFrame() <= killVariationFrameMax)
		{
			col.SendMessageUpwards("KillIt", Dying.Smashed);
		}
	}
}
