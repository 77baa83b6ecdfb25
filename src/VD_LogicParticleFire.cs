/*
 * Extends the particle with a three-phase cycle: a start animation, then the looping
 * particleAnimation, then an end animation, returning to Disactivated between runs. StartParticle
 * enters the start phase directly. The loop moves to the end phase only after
 * FinishParticlePerformingAnimation, while FinishParticle goes straight to Disactivated from the
 * start, loop or end phase. ChangeState writes the state fields itself instead of calling the base
 * version, so the base entry effects, such as the fx-enabled check and the scale restore, do not
 * run.
 */
using UnityEngine;

public class VD_LogicParticleFire : VD_LogicParticle
{
	public string animationStart = "Start";
	public string animationEnd = "End";
	/// <summary>
	/// Raised by FinishParticlePerformingAnimation; cleared on entering the end phase and by Reset.
	/// </summary>
	private bool finishParticlePerformingAnimation;

    public override void Reset()
    {
        base.Reset();
        finishParticlePerformingAnimation = false;
    }

	public void FinishParticlePerformingAnimation()
	{
		finishParticlePerformingAnimation = true;
	}

	public override void StartParticle()
	{
		startParticle = true;
		ChangeState(LogicState.PerformingAnimationStart);
	}

	protected override LogicState UpdateState ()
	{
		transform.RotateAround(new Vector3(0,0,1), Time.deltaTime * rotationSpeed);
		switch (currentState)
		{
		case LogicState.PerformingAnimationStart:
				if (finishParticle)
					return LogicState.Disactivated;
				else
				if (sprite.IsAnimationDone())
					return LogicState.PerformingAnimation;
			break;
			
		case LogicState.PerformingAnimation:
				if (finishParticle)
					return LogicState.Disactivated;
				else 
				if (finishParticlePerformingAnimation)
					return LogicState.PerformingAnimationEnd;
			break;
			
		case LogicState.PerformingAnimationEnd:
			// A new start during the end animation restarts the cycle without passing through
			// Disactivated.
			if (startParticle)
				return LogicState.PerformingAnimationStart;
			else
			if (sprite.IsAnimationDone() || finishParticle)
				return LogicState.Disactivated;
			break;
			
		case LogicState.Disactivated:
			if (startParticle)
				return LogicState.PerformingAnimationStart;
			break;
		}
		return currentState;
	}
	
	protected override void ChangeState (LogicState newState)
	{
		switch(newState)
		{
		case LogicState.PerformingAnimationStart: 
			PlayAudioWhenCreated();
			renderer.enabled = true;
			sprite.SetAnimation(animationStart, isLookingRight);
			// Consumes the start request on entry, unlike the base class, which clears it on
			// deactivation.
			startParticle = false;
			break;

		case LogicState.PerformingAnimation:
			renderer.enabled = true;
			sprite.SetAnimation(particleAnimation, isLookingRight);
			// The loop begins at a random frame.
			sprite.SetRandomFrame();
			break;
		case LogicState.PerformingAnimationEnd:
			finishParticlePerformingAnimation = false;
			renderer.enabled = true;
			sprite.SetAnimation(animationEnd, isLookingRight);
			break;
		case LogicState.Disactivated: 
			StopAudioIfLoop();
			isLookingRight = true;
			renderer.enabled = false;
			break;		
		}
		
		this.newState = newState;
		this.currentState = newState;
	}
}
