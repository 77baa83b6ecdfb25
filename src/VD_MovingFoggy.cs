/*
 * A fog puff run as a state machine. The callers FadeIn, StartMoving, FadeOut and Disactivate only
 * raise flags. UpdateState checks the flag that belongs to the current state and returns the next
 * state, and ChangeState clears that flag and shows or hides the renderer. The usual order is
 * Idle, FadeIn, Moving, WaitingToFadeOut once the lifetime runs out, FadeOut, then Disactivated,
 * with the puff pulsing and spinning in every state but Idle and Disactivated.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class VD_MovingFoggy : VD_Logic
{
    private VD_MovingFoggySpawner spawner;
    private Mesh mesh;

    public bool rotating = true;
    public bool rotatingLeft = true;
    public bool scaling = true;
    public float scalingSpeed = 1.0f;
    public float rotationSpeed;
    public float relativeScaling = 0.05f;
    public float minRelativeScalingAmountPerFrame = 0.05f;
    
    private float currentRotation;
    private float currentScaling;
    private bool scalingUp;

    /// <summary>
    /// Set in Initialize before base.Initialize. UpdateEffects rebuilds the scale from it every
    /// frame, so growth never compounds.
    /// </summary>
    private Vector3 initialScale;

    private float lifeTimeLeft;
    
    /// <summary>
    /// One-shot requests, all cleared by Reset. All but startMoving are also cleared by ChangeState
    /// on entering the state they request.
    /// </summary>
    private bool fadeIn, fadeOut, startMoving, disactivate;
        
    public override void Initialize()
    {
        initialScale = transform.localScale;

        base.Initialize();
    }

    public void SetLifeTime(float lifeTime)
    {
        lifeTimeLeft = lifeTime;
    }

    public void SetSpawner(VD_MovingFoggySpawner movingFoggySpawner)
    {
        spawner = movingFoggySpawner;
    }

    public override void Reset()
    {
        base.Reset();

        currentScaling = 0f;
        currentRotation = 0;
        scalingUp = true;
        // When scaling is on, this sets the puff straight back to initialScale, since
        // currentScaling is 0.
        UpdateEffects();

        fadeIn = false;
        fadeOut = false;
        startMoving = false;
        disactivate = false;
    }
    
    private bool CheckLifeTime()
    {
        lifeTimeLeft -= Time.deltaTime;
        return (lifeTimeLeft > 0f);
    }

    private void UpdatePosition()
    {
        // Needs SetSpawner first. The spawner gives a direction for the current position, which is
        // scaled by its moveSpeed and deltaTime.
        transform.position = transform.position + Time.deltaTime*spawner.GetMoveDirection(transform.position)*spawner.moveSpeed;
    }

    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            case LogicState.Moving:
                UpdatePosition();
                UpdateEffects();
                // Expiry does not fade the puff by itself; it waits in WaitingToFadeOut until
                // FadeOut is called.
                if (!CheckLifeTime()) return LogicState.WaitingToFadeOut;
                break;
            case LogicState.Disactivated:
                break;
            case LogicState.Idle:
                if (fadeIn) return LogicState.FadeIn;
                break;
            case LogicState.FadeIn:
                UpdateEffects();
                if (startMoving) return LogicState.Moving;
                break;
            case LogicState.WaitingToFadeOut:
                UpdateEffects();
                if (fadeOut) return LogicState.FadeOut;
                break;
            case LogicState.FadeOut:
                UpdateEffects();
                if (disactivate) return LogicState.Disactivated;
                break;
            default:
                break;
        }
        
        return currentState;
    } 
    
    public void SetHideMaterial()
    {
    }
    
    public void SetShowMaterial()
    {
    }

    public void SetNormalMaterial()
    {
    }
    
    public void FadeOut()
    {
        fadeOut = true;
    }

    public void FadeIn()
    {
        fadeIn = true;
    }
    
    public void StartMoving()
    {
        startMoving = true;
    }

    public void Disactivate()
    {
        disactivate = true;
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Idle:
                renderer.enabled = false;

                if (rotating)
                {
                    // Every entry into Idle picks a random spin around z, with y turned 180
                    // degrees.
                    Quaternion randomRot = Quaternion.Euler(new Vector3(0f, 180f, Random.value*360f));
                    transform.rotation = randomRot;
                }
                break;
            case LogicState.Disactivated:
                disactivate = false;
                renderer.enabled = false;
                break;
            case LogicState.Moving:
                break;
            case LogicState.FadeIn:
                renderer.enabled = true;
                fadeIn = false;
                break;
            case LogicState.WaitingToFadeOut:
                break;
            case LogicState.FadeOut:
                fadeOut = false;
                break;
            default:
                break;
        }

        base.ChangeState(newState);
    }

    private void UpdateEffects()
    {
        // Scaling
        if (scaling)
        {
            // Scale runs from initialScale up to (1 + relativeScaling) times it; with 0.05 that is
            // at most 5% larger.
            transform.localScale = currentScaling*relativeScaling*initialScale + initialScale;

            // perc is 1 at currentScaling 0.5 and 0.5 at either end, so the pulse slows near its
            // extremes. With scalingSpeed 1, one sweep from 0 to 1 takes about 1.4 seconds.
            float perc = 1.0f - Mathf.Abs(0.5f - currentScaling)*2f;
            perc = perc*0.5f + 0.5f;

            float addScaleAmount = Mathf.Max(Time.deltaTime*scalingSpeed*perc, Time.deltaTime*scalingSpeed*minRelativeScalingAmountPerFrame);

            if (scalingUp)
            {
                currentScaling += addScaleAmount;

                if (currentScaling >= 1)
                {
                    scalingUp = false;
                    currentScaling = 1f;
                }
            }
            else
            {
                currentScaling -= addScaleAmount;

                if (currentScaling <= 0)
                {
                    scalingUp = true;
                    currentScaling = 0f;
                }
            }
        }

        // Rotation

        if (rotating)
        {
            if (rotatingLeft)
            {
                // An angle for this frame, not a running total.
                currentRotation = Time.deltaTime * rotationSpeed;
            }
            else
            {
                currentRotation = -Time.deltaTime * rotationSpeed;
            }
            transform.RotateAround(new Vector3(0f,0f,1f), currentRotation);
        }
    }
}
