/*
 * A single cloud owned by a VD_StoryTellingCloudSpawner. It switches between Moving and Idle
 * according to isMoving, and ends in Disactivated when Disactivate is called or its lifetime runs
 * out while it is moving. In both live states it breathes its scale between initialScale and (1 +
 * relativeScaling) times that, and spins about z. ChangeState shows or hides the renderer per
 * state and gives a random z rotation on entering Idle.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class VD_StoryTellingCloud : VD_Logic
{
	private VD_StoryTellingCloudSpawner spawner;
	private Mesh mesh;

	public bool rotating = true;
	public float rotationSpeed;
	private float currentRotation;
	public bool rotatingLeft = true;

	public bool scaling = true;
	public float scalingSpeed = 1.0f;
	public float relativeScaling = .05f;
	private float currentScaling;
	private bool scalingUp;
	public float minRelativeScalingAmountPerFrame = 0.05f;
	private Vector3 initialScale;

	/// <summary>
	/// Counts down on every live frame, but expiry only ends the cloud while isMoving is set.
	/// </summary>
	private float lifeTimeLeft;
	private bool disactivate = false;

	private bool isMoving = false;
	private float moveSpeed;

	public override void Initialize()
	{
		SetInitialScale(transform.localScale);
		base.Initialize();
	}

	public void SetLifeTime(float lifeTime)
	{
		this.lifeTimeLeft = lifeTime;
	}

	public void SetInitialScale(Vector3 scale)
	{
		initialScale = scale;
	}
	
	public void SetMoveSpeed(float speed)
	{
		moveSpeed = speed;
	}

	public void SetSpawner(VD_StoryTellingCloudSpawner movingFoggySpawner)
	{
		this.spawner = movingFoggySpawner;
		// Copies the spawner's current moving flag when the cloud is attached.
		this.isMoving = spawner.GetCloudsMoving();
	}

	public override void Reset()
	{
		base.Reset();

		currentScaling = 0;
		currentRotation = 0;
		scalingUp = true;
		// With currentScaling at 0, this restores initialScale and applies one rotation step.
		UpdateEffects();

		disactivate = false;

		if(spawner!=null)
		{
			isMoving = spawner.GetCloudsMoving();
		}
		else
		{
			isMoving = true;
		}
	}

	private  bool CheckLifeTime()
	{
		lifeTimeLeft -= Time.deltaTime;
		// While stopped, this returns true even after the time is used up. The cloud ends on the
		// first check after moving resumes.
		return lifeTimeLeft>0 || !isMoving;
	}

	private void UpdatePosition()
	{
		// Example: direction (0,1,0), speed 2 and a 0.02 s frame move the cloud 0.04 up.
		transform.position += Time.deltaTime*spawner.GetMoveDirection()*moveSpeed;
	}

	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Moving:
			{
				UpdatePosition();
				UpdateEffects();
				
				if(!CheckLifeTime() ||disactivate)
				{
					return LogicState.Disactivated;
				}
				else if(!isMoving)
				{
					return LogicState.Idle;
				}
			}
			break;
		case LogicState.Idle:
			{
				UpdateEffects();

				if(!CheckLifeTime() ||disactivate)
				{
					return LogicState.Disactivated;
				}
				else if(isMoving)
				{
					return LogicState.Moving;
				}
			}
			break;
		case LogicState.Disactivated:
		default:
			break;
		}

		return currentState;
	}

	public void SetMoving(bool moving)
	{
		this.isMoving = moving;
	}

	public void Disactivate()
	{
		disactivate = true;
		renderer.enabled = false;
	}

	protected override void ChangeState (LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Idle:
			{
				renderer.enabled = true;
				if(rotating)
				{
					// Turns 180 degrees about y and sets a random z angle.
					Quaternion rotation = Quaternion.Euler(new Vector3(0, 180, Random.value*360));
					transform.rotation = rotation;
				}
				break;
			}
		case LogicState.Disactivated:
			{
				renderer.enabled = false;
				break;
			}
		case LogicState.Moving:
			{
				renderer.enabled = true;
				break;
			}
		default:
			{
				break;
			}
		}
		base.ChangeState (newState);
	}

	private void UpdateEffects()
	{
		if(scaling)
		{
			// Example: initialScale 1, relativeScaling 0.05 and currentScaling 0.5 give a scale of
			// 1.025.
			transform.localScale = currentScaling*relativeScaling*initialScale + initialScale;

			// dif is 1 at the middle of the sweep and 0 at its ends, remapped to 0.5..1, so
			// scaling slows near the ends. Because dif is at least 0.5, the floor only matters
			// when minRelativeScalingAmountPerFrame exceeds 0.5.
			float dif = 1.0f - Mathf.Abs(0.5f - currentScaling)*2;
			dif = dif*0.5f + 0.5f;
			float scalingDisplacement = Mathf.Max(Time.deltaTime*scalingSpeed*dif, Time.deltaTime*scalingSpeed*minRelativeScalingAmountPerFrame);

			if(scalingUp)
			{
				currentScaling += scalingDisplacement;

				if(currentScaling>=1.0f)
				{
					scalingUp = false;
					currentScaling = 1.0f;
				}
			}
			else
			{
				currentScaling -= scalingDisplacement;
				
				if(currentScaling<=0)
				{
					scalingUp = true;
					currentScaling = 0;
				}
			}
		}

		if(rotating)
		{
			if(rotatingLeft)
			{
				// This is a per-frame angle, not an accumulated one.
				currentRotation = Time.deltaTime * rotationSpeed;
			}
			else
			{
				currentRotation = -Time.deltaTime * rotationSpeed;
			}
			transform.RotateAround(new Vector3(0,0,1), currentRotation);
		}
	}
}
