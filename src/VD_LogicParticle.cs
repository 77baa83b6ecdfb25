/*
 * Drives a sprite-based particle through a two-state cycle, Disactivated and PerformingAnimation.
 * StartParticle and FinishParticle set flags and call ChangeState directly. UpdateState runs each
 * tick: it spins and drifts the transform, and it returns Disactivated once the sprite reports its
 * animation done or a finish was requested. ChangeState applies the side effects of entering a
 * state, then hands the state to the base class: on entry it plays the creation sound, shows the
 * renderer and starts the animation, and on exit it hides the renderer and restores the scale.
 * Initialize must run first, because it looks up the sprite and the optional audio component and
 * captures the scale and rotation that later calls restore.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSprite))]
public class VD_LogicParticle : VD_Logic {
	#region Editor variables
	/// <summary>
	/// Animation name started on the sprite each time the particle enters PerformingAnimation.
	/// </summary>
	public string particleAnimation;
	public float maxScale;
	public float minScale;
	#endregion
	
	#region Private variables
	/// <summary>
	/// Set by FinishParticle and cleared only by Reset, so until a reset every later run ends on
	/// the first update in PerformingAnimation.
	/// </summary>
	protected bool finishParticle;
	/// <summary>
	/// Facing passed to every SetAnimation call; entering Disactivated sets it back to true.
	/// </summary>
	protected bool isLookingRight;
	#endregion
	
	#region Variables defined in script
	/// <summary>
	/// Local scale captured in Initialize; Reset and every deactivation restore it.
	/// </summary>
	public Vector3 initScale;
	protected VD_GraphicsSprite sprite;
	/// <summary>
	/// Raised by StartParticle; UpdateState leaves Disactivated while it is set, and entering
	/// Disactivated clears it.
	/// </summary>
	protected bool startParticle;
	public Quaternion initRot;
	/// <summary>
	/// Spin about the z axis applied each update, scaled by frame time; set by AutoRotate and
	/// zeroed by Reset.
	/// </summary>
	protected float rotationSpeed;
	#endregion
	
	#region Variables defined in children classes
    protected VD_AudioComponent audioPlayedWhenCreated;
    /// <summary>
    /// Drift applied in PerformingAnimation as deltaTime * movingSpeed * movingDirection, e.g.
    /// speed 2 along (1,0,0) over a 0.5 s frame moves 1 unit on x.
    /// </summary>
    protected Vector3 movingDirection;
    protected float movingSpeed;
    /// <summary>
    /// Only stored and reported through the three methods below; Reset leaves it unchanged.
    /// </summary>
    private bool persistent;
	#endregion

    public void MakePersistent()
    {
        persistent = true;
    }

    public void MakeNonPersistent()
    {
        persistent = false;
    }

    public bool IsPersistent()
    {
        return persistent;
    }
	
	#region Initialization
	public override void Initialize()
	{
		initScale = transform.localScale;
		audioPlayedWhenCreated = GetComponent<VD_AudioComponent>();
		sprite = GetComponent<VD_GraphicsSprite>();
		base.Initialize();
		initRot = transform.localRotation;
        // Movement starts at zero, so the particle stays in place until SetMoving is called.
        SetMoving(Vector3.zero, 0);
	}
	
	public virtual void InitializeLevel()
	{
	}
	
	public virtual void EndLevel()
	{
	}

    public void SetMoving(Vector3 direction, float speed)
    {
        movingDirection = direction;
        movingSpeed = speed;
    }
	#endregion
	#region Update
	protected override LogicState UpdateState ()
	{
		// Spin runs in every state, including Disactivated, so a hidden particle keeps turning
		// while rotationSpeed is non-zero.
		transform.RotateAround(new Vector3(0,0,1), Time.deltaTime * rotationSpeed);
		switch (currentState)
		{
		case LogicState.PerformingAnimation: 
                transform.position = transform.position + (Time.deltaTime * movingSpeed * movingDirection);
				// Ends on whichever happens first: the sprite finishing its animation or a finish
				// request.
				if (sprite.IsAnimationDone() || finishParticle)
					return LogicState.Disactivated;
			break;
		
		case LogicState.Disactivated:
			if (startParticle)
				return LogicState.PerformingAnimation;
			break;
		}
		return currentState;
	}
	
	public void SetLookingRight(bool lookingRight)
	{
		isLookingRight = lookingRight;
		// Re-applies the current animation with the new facing only when its name is non-empty;
		// otherwise the flag is just stored for later SetAnimation calls.
		if (sprite.GetCurrentAnimation().CompareTo("") != 0)
			sprite.SetAnimation(sprite.GetCurrentAnimation(), isLookingRight);
	}
	
	public void SetAnimation(string particleAnimation)
	{
		sprite.SetAnimation(particleAnimation, isLookingRight);
	}

    public void SetRandomFrame()
    {
        sprite.SetRandomFrame();
    }

    public bool IsActive()
    {
        // A pending start counts as active even while the state is still Disactivated.
        return startParticle || currentState != LogicState.Disactivated;
    }
	
	/// <summary>
	/// Switches state at once instead of waiting for UpdateState.
	/// </summary>
	public virtual void StartParticle()
	{
		startParticle = true;
		ChangeState(LogicState.PerformingAnimation);
	}
	
	public void FinishParticle()
	{
		finishParticle = true;
		ChangeState(LogicState.Disactivated);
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
	#endregion
	
	#region Reset
	public override void Reset ()
	{
		// Restores sprite size, scale and rotation, stops spin and drift, and stops the creation
		// sound before the base reset.
		sprite.ResetToDefaultDimensions();
		transform.localScale = initScale;
		finishParticle = false;
		transform.localRotation = initRot;
		rotationSpeed = 0;
        SetMoving(Vector3.zero, 0);

        if (audioPlayedWhenCreated != null)
            gameWorldManager.StopFx(audioPlayedWhenCreated.clipName, GetFxGameObject());
		
		base.Reset ();
	}
	#endregion
	
	#region Utils
	protected void PlayAudioWhenCreated()
	{
		// Particles without an audio component play nothing.
		if (audioPlayedWhenCreated != null)
		{
            gameWorldManager.StopFx(audioPlayedWhenCreated.clipName, GetFxGameObject()); // Detiene audios si se estan reproduciendo de otras particulas
            gameWorldManager.PlayFx(audioPlayedWhenCreated.clipName, GetFxGameObject());
		}
	}

    public void StopAudio()
    {
        gameWorldManager.StopFx(audioPlayedWhenCreated.clipName, GetFxGameObject());
    }
	
	protected void StopAudioIfLoop()
	{
        // Only looping clips are cut on deactivation; one-shot creation sounds are left to finish.
        if (audioPlayedWhenCreated != null && audioPlayedWhenCreated.isLoop)
            gameWorldManager.StopFx(audioPlayedWhenCreated.clipName, GetFxGameObject());
	}
    #endregion
    #region State change
    protected override void ChangeState (LogicState newState)
	{

		switch(newState)
		{
		case LogicState.PerformingAnimation: 
			// The creation sound depends on the fx switch, but the renderer and animation start
			// regardless.
			if(gameWorldManager.IsPlayFXEnabled())
			{
				PlayAudioWhenCreated();	
			}
					
			renderer.enabled = true;
				sprite.StopAnimation();
				sprite.SetAnimation(particleAnimation, isLookingRight);
			break;
				
		case LogicState.Disactivated: 
			StopAudioIfLoop();
			startParticle = false;
			isLookingRight = true;
			renderer.enabled = false;
            transform.localScale = initScale;
			break;		
		}
		
		base.ChangeState(newState);
	}
	#endregion

    public void AutoRotate(float rotateSpeed)
    {
        rotationSpeed = rotateSpeed;
    }
}
