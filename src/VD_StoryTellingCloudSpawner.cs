/*
 * Keeps a pool of up to maxFogsAtOnce VD_StoryTellingCloud objects, all created and placed by
 * Initialize. While both cloudsMoving and isSpawning are set, it respawns one at randomized
 * intervals around timeBetweenSpawns. Each spawn gets a random speed around moveSpeed, and that
 * speed sets the cloud's depth layer and lifetime; a separate random sets its size. Clouds read
 * moveDirection and the moving flag from the spawner. SetCloudsMoving pushes the flag to every
 * cloud, and LateReset or DisactivateAllClouds hides them all.
 */
using System.Collections.Generic;
using UnityEngine;

public class VD_StoryTellingCloudSpawner : VD_Logic
{
	private float timeForNextSpawn;
	protected float currentTimeSinceLastSpawn;

	public GameObject[] movingFoggyPrefabs;
	public Vector3 moveDirection = Vector3.up;
	public float moveSpeed = 0.1f;
	public bool expanding;

	public float spawnRangeHeight = 100.0f;
	public float spawnRangeWidth = 100.0f;
	public float timeBetweenSpawns = 0.3f;
	public float foggyObjectsLifeTime = 5.0f;
	public float spawnTimeRandomizePerc = 0.2f;
	public float baseSize = 0.5f;
	public float sizeRandomizePerc = 0.3f;
	public float speedRandomizePerc = 0.5f;
	public float zSpace = 0.5f;
	public float bornZFactor = -0.4f;

	public int maxFogsAtOnce = 10;
	protected List<VD_StoryTellingCloud> spawnedFogs;

	protected float zDisplacement = 0.0f;

	private bool cloudsMoving = false;
	private bool isSpawning = false;

	public override void Initialize()
	{
		base.Initialize ();
		
		spawnedFogs = new List<VD_StoryTellingCloud>();
		// The spawner takes the born position's z, so cloud depths are offsets from it.
		transform.position = new Vector3(transform.position.x, transform.position.y, gameWorldManager.GetBornPosition().z);
		for(int i=0; i<maxFogsAtOnce; i++)
		{
			SpawnMovingFoggy();
		}
	}
	
	public override void Reset()
	{
		base.Reset();

		isSpawning = true;
		// The interval is the base plus or minus half of spawnTimeRandomizePerc; with 0.3 and 0.2
		// it falls between 0.27 and 0.33.
		timeForNextSpawn = timeBetweenSpawns + timeBetweenSpawns*spawnTimeRandomizePerc*(-0.5f+Random.value);
		currentTimeSinceLastSpawn = 0;
		zDisplacement = 0;
		cloudsMoving = true;
	}

	public void LateReset()
	{
		DisactivateAllClouds();
	}
	
	public Vector3 GetMoveDirection()
	{
		return moveDirection;
	}
	
	private int GetRandomMovingFoggyPrefabPosition()
	{
		int pos = (int)(Random.value*movingFoggyPrefabs.Length);
		if(pos==movingFoggyPrefabs.Length)
		{
			pos--;
		}
		return pos;
	}
	
	private VD_StoryTellingCloud FindEmptySlotOrCreateNewOne()
	{
		for(int i = 0; i < spawnedFogs.Count; ++i)
		{
			if(spawnedFogs[i].GetCurrentState()==LogicState.Disactivated)
			{
				spawnedFogs[i].Reset();
				return spawnedFogs[i];
			}
		}
		
		if(spawnedFogs.Count<maxFogsAtOnce)
		{
			int movingFoggyPrefabPos = GetRandomMovingFoggyPrefabPosition();
			GameObject containerMovingFoggy = gameWorldManager.CreateGameObject(movingFoggyPrefabs[movingFoggyPrefabPos],transform.position,transform.rotation);
			VD_StoryTellingCloud movingFoggy = containerMovingFoggy.GetComponent<VD_StoryTellingCloud>();
			spawnedFogs.Add(movingFoggy);
			movingFoggy.SetSpawner(this);
			
			return movingFoggy;
		}
		
		return null;
	}
	
	private void SpawnMovingFoggy()
	{
		VD_StoryTellingCloud movingFoggy = FindEmptySlotOrCreateNewOne();
		if(movingFoggy!=null)
		{
			// relSpeed is moveSpeed × (1 ± speedRandomizePerc / 2); with 0.1 and 0.5 it falls
			// between 0.075 and 0.125.
			float relSpeed = moveSpeed + moveSpeed*speedRandomizePerc*(0.5f-Random.value);
			float speedMultiplier;
			if (moveSpeed != 0) {
				// Dividing by the largest possible speed (0.125 in that example) gives a
				// speedMultiplier from 0.6 to 1.
				speedMultiplier = relSpeed / (moveSpeed + moveSpeed * speedRandomizePerc * (0.5f));				
			} else {
				speedMultiplier = 0;
			}
			// With the defaults, a multiplier of 1 gives 0.5 - 1 = -0.5, below -0.4, so z = -1 +
			// 0.5 × (-0.5) = -1.25. A multiplier of 0.6 gives -0.1, so z = 1 + 0.5 × (-0.1) =
			// 0.95.
			if(0.5f-speedMultiplier < bornZFactor)
			{
				zDisplacement = -1.0f + zSpace*(0.5f - speedMultiplier);
			}
			else
			{
				zDisplacement = 1.0f + zSpace*(0.5f - speedMultiplier);
			}
			
			Vector3 initPosition = CalculateSpawnPosition();
			// Stays 1 when moveSpeed is zero, which avoids dividing by zero.
			float inverseRelSpeed = 1;
			if (speedMultiplier != 0) {
				inverseRelSpeed = 1/speedMultiplier;
			}
			movingFoggy.transform.position = initPosition;
			// Lifetime is the base times (1 + 1 / multiplier), so slower clouds live longer. With
			// a base of 5, a multiplier of 1 gives 10 and a multiplier of 0.6 gives about 13.3.
			movingFoggy.SetLifeTime(foggyObjectsLifeTime + (foggyObjectsLifeTime * inverseRelSpeed));
			movingFoggy.SetMoveSpeed(relSpeed);
			movingFoggy.SetMoving(cloudsMoving);
			// With the defaults, size ranges from 0.425 to 0.575 in x and y, with z kept at 1.
			float cloudRelSize = baseSize + baseSize*sizeRandomizePerc*(0.5f-Random.value);
			movingFoggy.SetInitialScale(new Vector3(cloudRelSize, cloudRelSize, 1));
		}
	}
	
	protected virtual Vector3 CalculateSpawnPosition()
	{
		float randomWidth = Random.value-0.5f;
		float randomHeight = Random.value-0.5f;
		
		return new Vector3(transform.position.x+(randomWidth*spawnRangeWidth), transform.position.y+(randomHeight*spawnRangeHeight), transform.position.z+zDisplacement);
	}

	public bool GetCloudsMoving()
	{
		return cloudsMoving;
	}

	public void SetCloudsMoving(bool moving)
	{
		cloudsMoving = moving;
		for(int i=0; i<spawnedFogs.Count; i++)
		{
			spawnedFogs[i].SetMoving(moving);
		}
	}

	public void SetSpawningClouds(bool spawning)
	{
		isSpawning = spawning;
	}

	public void DisactivateAllClouds()
	{
		for(int i=0; i<spawnedFogs.Count; i++)
		{
			spawnedFogs[i].Disactivate();
		}
	}

	protected override LogicState UpdateState()
	{
		if(cloudsMoving && isSpawning)
		{
			currentTimeSinceLastSpawn += Time.deltaTime;
			if(currentTimeSinceLastSpawn>timeForNextSpawn)
			{
				timeForNextSpawn = timeBetweenSpawns + timeBetweenSpawns*spawnTimeRandomizePerc*(-0.5f+Random.value);
				// Resetting to zero drops the overshoot. If the pool is full with no deactivated
				// cloud, SpawnMovingFoggy does nothing.
				currentTimeSinceLastSpawn = 0;
				SpawnMovingFoggy();
			}
		}

		return currentState;
	}
}
