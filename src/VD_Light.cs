/*
 * Flickering light. In both Activated and Disactivated it swaps between a pair of meshes every
 * timeBetweenChanges seconds, and the public on flag moves it between the two states.
 */
using UnityEngine;

public class VD_Light : VD_Logic 
{
	public Mesh lightOn1;
	public Mesh lightOn2;
	public Mesh lightOff1;
	public Mesh lightOff2;
	
	public float timeBetweenChanges = 0.5f;
	float currentTime;
	public bool on;
	
	bool pass1 = true;
	
	MeshFilter meshFilter;
	
	public override void Initialize()
	{
		meshFilter = GetComponent<MeshFilter>();
		
		base.Initialize();
	}
	
	public override void Reset()
	{
		// Gives a start delay of 0 to 0.49 seconds, so lights do not swap meshes in step. The int
		// overload of Random.Range excludes 50, and a roll of 37 becomes 0.37.
		float random = Random.Range(0,50);
		random *= 0.01f;
		
		currentTime = random;
		on = false;
		
		base.Reset();
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
			case LogicState.Activated:
				// Checked before the timer, so a change of on switches state on the next update
				// without waiting for the flicker interval.
				if(!on)
				{
					return LogicState.Disactivated;
				}
				currentTime = currentTime - Time.deltaTime;
				if(currentTime <= 0.0f)
				{
					currentTime = timeBetweenChanges;
					
					if(pass1)
					{
						pass1 = false;
						meshFilter.mesh = lightOn2;
					}
					else
					{
						pass1 = true;
						meshFilter.mesh = lightOn1;
					}
				}
			break;
			case LogicState.Disactivated:
				if(on)
				{
					return LogicState.Activated;
				}
				currentTime = currentTime - Time.deltaTime;
				if(currentTime <= 0.0f)
				{
					currentTime = timeBetweenChanges;
					
					if(pass1)
					{
						pass1 = false;
						meshFilter.mesh = lightOff2;
					}
					else
					{
						pass1 = true;
						meshFilter.mesh = lightOff1;
					}
				}
			break;
		}
		
		return currentState;
	}

	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
			case LogicState.Activated:
				meshFilter.mesh = lightOn1;
			break;
			case LogicState.Disactivated:
				meshFilter.mesh = lightOff1;
			break;
		}
		
		base.ChangeState(newState);
	}
}
