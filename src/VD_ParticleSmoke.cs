/*
 * Animates numberOfParticles smoke sprites rising from the object's position. Initialize creates
 * them hidden, each with a fixed random direction, and Reset scatters their offsets while keeping
 * them hidden. UpdateState does no movement; a caller must invoke UpdateByParent or
 * MoveAllParticles each frame. When the object is more than maxUpdateDistance in x from the born
 * position, the sprites are hidden. When it comes back in range, they are rescattered and shown.
 */
using UnityEngine;

public class VD_ParticleSmoke : VD_Logic
{
	/// <summary>
	/// Per-particle velocity from CalculateDir, fixed after Initialize.
	/// </summary>
	private Vector3[] currentDirection;
	/// <summary>
	/// Per-particle offset from the object's position; it returns to zero once it climbs above
	/// heightKill.
	/// </summary>
	private Vector3[] currentDisplacement;
	public GameObject prefabParticles;
	private GameObject[] particles;
	public int numberOfParticles;
	public GameObject parent;
	public float dev = 1.5f;
	public int heightKill = 50;
	
	public float maxUpdateDistance = 1000.0f;
	private bool wasTooFarLastFrame = false;
	public Transform particleParent = null;
	
	private VD_Profiler profiler;
	
	public override void Initialize()
	{
		base.Initialize();
		
		profiler = VD_Profiler.Instance;
		
		currentDirection = new Vector3[numberOfParticles];
		currentDisplacement = new Vector3[numberOfParticles];
		particles = new GameObject[numberOfParticles];
		
		GameObject cursor;
		// Sprite scale is the object's local x and y times 32, with z kept at 1.
		Vector3 scale = new Vector3(transform.localScale.x*32,transform.localScale.y*32,1);
		for(int i = 0; i < numberOfParticles; ++i)
		{
			cursor = gameWorldManager.CreateGameObject(prefabParticles,transform.position,Quaternion.Euler(new Vector3(0,180,0)));
			if(particleParent!=null)
			{
				cursor.transform.parent = particleParent;
			}
			particles[i] = cursor;
			currentDirection[i] = CalculateDir();
			currentDisplacement[i] = Vector3.zero;
			cursor.transform.localScale = scale;
			
			cursor.renderer.enabled = false;
		}
	}
	
	public override void Reset ()
	{
		base.Reset();
		// Marking the object as far makes the next in-range MoveAllParticles rescatter and show
		// the sprites instead of moving them.
		wasTooFarLastFrame = true;
		
		CalculateRandomInitPos(false);
	}
	
	protected void CalculateRandomInitPos(bool rendererEnabled)
	{
		for(int i = 0; i < numberOfParticles; ++i)
		{
			// Both arguments of the y Range are ints, so the integer overload is used and y is a
			// whole number from 0 to heightKill - 1.
			currentDisplacement[i] = new Vector3(Random.Range(-dev,dev),Random.Range(0,heightKill),0);
			
			particles[i].renderer.enabled = rendererEnabled;
		}
	}
	
	public void MoveAllParticles(float time)
	{
		// Frames longer than 0.1 s move nothing.
		if(!IsInitialized() || Time.deltaTime>0.1f)
		{
			return;
		}
		
		if(Mathf.Abs(transform.position.x-gameWorldManager.GetBornPosition().x)>maxUpdateDistance)
		{
			// Renderers are hidden only on the first far frame, not on every far frame.
			if(!wasTooFarLastFrame)
			{
				for(int i = 0; i < numberOfParticles; ++i)
				{
					particles[i].renderer.enabled = false;
				}
			}
			wasTooFarLastFrame = true;
			return;
		}
		else
		{
			if(wasTooFarLastFrame)
			{
				wasTooFarLastFrame = false;
				CalculateRandomInitPos(true);
			}
			else
			{
				// Example: a direction y of 7.5 with time 0.02 moves a particle 7.5 × 0.04 = 0.3
				// units up.
				float t = time*2;
				for(int i = 0; i < numberOfParticles; ++i)
				{
					currentDisplacement[i] = new Vector3(currentDisplacement[i].x+currentDirection[i].x*t,currentDisplacement[i].y+currentDirection[i].y*t,0);
					
					if(currentDisplacement[i].y>heightKill)
					{
						// Recycled to the object's origin after rising past heightKill.
						currentDisplacement[i]=Vector3.zero;
					}
					particles[i].transform.position = new Vector3(transform.position.x+currentDisplacement[i].x,transform.position.y+currentDisplacement[i].y,transform.position.z);
				}
			}
		}
	}
		
	protected override LogicState UpdateState()
	{
		return currentState;
	}
	
	public void UpdateByParent()
	{
		MoveAllParticles(Time.deltaTime);
	}
	
	protected Vector3 CalculateDir()
	{
		Vector3 dir;
		dir.x = Random.Range(-dev,dev);
		// Upward speed is 5 to 10 and sideways speed is within ±dev, before the doubling in
		// MoveAllParticles.
		dir.y = Random.Range(5f,10f);
		dir.z = 0;
		
		return dir;
	}
}
