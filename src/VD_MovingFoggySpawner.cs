/*
 * Spawns drifting fog objects around its position and steps them through a fade cycle using shared
 * materials. Every timeBetweenSpawns seconds it takes a VD_MovingFoggy from a pool. It reuses one
 * in the Disactivated state before creating a new one, up to maxFogsAtOnce. Over each
 * alphaCycleTime, the fade-in alpha of every material rises from 0 towards 1 while the fade-out
 * alpha falls. At the end of each cycle every fog is pushed one step: Idle fogs get FadeIn, FadeIn
 * fogs StartMoving, WaitingToFadeOut fogs FadeOut and FadeOut fogs Disactivate. Initialize builds
 * the pool, the target node and the material table, so it must run before updating.
 */
using System.Collections.Generic;
using UnityEngine;

public class VD_MovingFoggySpawner : VD_Logic
{
	/// <summary>
	/// First VD_Node found among the children; GetMoveDirection measures fog directions against it.
	/// </summary>
	protected VD_Node movingToNode;
	protected float currentTimeSinceLastSpawn;

	public GameObject[] movingFoggyPrefabs;
	public float moveSpeed = 0.1f;
	public bool expanding;

	public float spawnRangeHeight = 100.0f;
	public float spawnRangeWidth = 100.0f;
	public float timeBetweenSpawns = 0.3f;
	public float foggyObjectsLifeTime = 5.0f;

	public int maxFogsAtOnce = 10;
	protected List<VD_MovingFoggy> spawnedFogs;

	public float alphaCycleTime = 1.5f;
	protected float currentAlphaCycleTime = 0.0f;
	/// <summary>
	/// Keyed by each prefab's shared material, so prefabs that share a material share one
	/// MovingFoggyMaterial entry.
	/// </summary>
	protected Dictionary<Material,MovingFoggyMaterial> fogMaterials;

	/// <summary>
	/// Depth offset that steps further negative with each spawn, so new fogs get distinct depths.
	/// </summary>
	protected float zDisplacement = 0.0f;

	public override void Initialize()
	{
		base.Initialize ();

		spawnedFogs = new List<VD_MovingFoggy>();
		movingToNode = GetComponentInChildren<VD_Node>();

		InitMaterials ();
	}

	private void InitMaterials()
	{
		fogMaterials = new Dictionary<Material, MovingFoggyMaterial>();

		Material mat;
		for(int i = 0; i < movingFoggyPrefabs.Length; ++i)
		{
			mat = movingFoggyPrefabs[i].GetComponent<MeshRenderer>().sharedMaterial;
			if(!fogMaterials.ContainsKey(mat))
			{
				fogMaterials.Add(mat,new MovingFoggyMaterial(mat));
			}
		}
	}

	public override void Reset()
	{
		base.Reset();
		currentTimeSinceLastSpawn = 0;
		currentAlphaCycleTime = 0;

		zDisplacement = 0;
	}

	/// <summary>
	/// Unit direction in the xy plane between the given position and the node. It points away from
	/// the node when expanding and towards it otherwise. Example: position (10,0) and node (0,0)
	/// give (1,0) when expanding and (-1,0) otherwise. Equal positions normalize to the zero
	/// vector.
	/// </summary>
	public Vector3 GetMoveDirection(Vector3 currentPosition)
	{
		Vector3 own = new Vector3(currentPosition.x,currentPosition.y,0) ;
		Vector3 target = new Vector3(movingToNode.transform.position.x,movingToNode.transform.position.y,0);
	
		Vector3 direction = own - target;
		direction.Normalize();

		if(!expanding)
		{
			direction = -direction;
		}
		
		return direction;
	}

	private int GetRandomMovingFoggyPrefabPosition()
	{
		// Random.value can be exactly 1, which would give an index equal to Length; the check
		// pulls it back. For example, 1 × 3 gives 3, which becomes 2.
		int pos = (int)(Random.value*movingFoggyPrefabs.Length);
		if(pos==movingFoggyPrefabs.Length)
		{
			pos--;
		}
		return pos;
	}

	private VD_MovingFoggy FindEmptyAntenaRaySlotOrCreateNewOne()
	{
		for(int i = 0; i < spawnedFogs.Count; ++i)
		{
			if(spawnedFogs[i].GetCurrentState()==LogicState.Disactivated)
			{
				// A reused fog is Reset before it is handed back.
				spawnedFogs[i].Reset();
				return spawnedFogs[i];
			}
		}

		if(spawnedFogs.Count<maxFogsAtOnce)
		{
			int movingFoggyPrefabPos = GetRandomMovingFoggyPrefabPosition();
			GameObject containerMovingFoggy = gameWorldManager.CreateGameObject(movingFoggyPrefabs[movingFoggyPrefabPos],transform.position,transform.rotation);
			VD_MovingFoggy movingFoggy = containerMovingFoggy.GetComponent<VD_MovingFoggy>();
			spawnedFogs.Add(movingFoggy);
			movingFoggy.SetSpawner(this);

			return movingFoggy;
		}

		// Null when every pooled fog is busy and the pool is full; the spawn is then skipped.
		return null;
	}

	private void SpawnMovingFoggy()
	{
		VD_MovingFoggy movingFoggy = FindEmptyAntenaRaySlotOrCreateNewOne();
		if(movingFoggy)
		{
			// Each spawn moves 0.00001 further back. After about 100000 spawns the offset passes
			// -1 and wraps to 0, and all existing fogs move +1 in z so they keep their depth
			// relative to new spawns.
			zDisplacement -= 0.00001f;
			if(zDisplacement<-1.0f)
			{
				zDisplacement = 0;
				for(int i = 0; i < spawnedFogs.Count; ++i)
				{
					spawnedFogs[i].transform.position = new Vector3(spawnedFogs[i].transform.position.x,spawnedFogs[i].transform.position.y,spawnedFogs[i].transform.position.z+1);
				}
			}

			Vector3 initPosition = CalculateSpawnPosition();
			movingFoggy.transform.position = initPosition;
			movingFoggy.SetLifeTime(foggyObjectsLifeTime);
		}
	}

	protected virtual Vector3 CalculateSpawnPosition()
	{
		// Offsets are uniform within half the range either side; a width of 100 gives x within ±50
		// of the spawner.
		float randomWidth = Random.value-0.5f;
		float randomHeight = Random.value-0.5f;

		return new Vector3(transform.position.x+(randomWidth*spawnRangeWidth), transform.position.y+(randomHeight*spawnRangeHeight), transform.position.z+zDisplacement);
	}

	protected override LogicState UpdateState()
	{
		currentTimeSinceLastSpawn += Time.deltaTime;
		if(currentTimeSinceLastSpawn>timeBetweenSpawns)
		{
			// Resetting to zero drops any overshoot, so intervals are slightly longer than
			// timeBetweenSpawns.
			currentTimeSinceLastSpawn = 0;
			SpawnMovingFoggy();
		}

		UpdateMaterials();

		return currentState;
	}

	private void UpdateStates()
	{
		for(int i = 0; i < spawnedFogs.Count; ++i)
		{
			switch(spawnedFogs[i].GetCurrentState())
			{
			case LogicState.WaitingToFadeOut:
				spawnedFogs[i].FadeOut();
				break;
			case LogicState.Idle:
				spawnedFogs[i].FadeIn();
				break;
			case LogicState.FadeIn:
				spawnedFogs[i].StartMoving();
				break;
			case LogicState.FadeOut:
				spawnedFogs[i].Disactivate();
				break;
			}
		}
	}

	protected virtual void UpdateMaterials()
	{
		// perc is read before deltaTime is added, so it runs from 0 up to just under 1 across a
		// cycle.
		float perc = currentAlphaCycleTime/alphaCycleTime;
		UpdateMaterialsAlpha(perc);
		currentAlphaCycleTime += Time.deltaTime;

		if(currentAlphaCycleTime>alphaCycleTime)
		{
			// Subtracting instead of zeroing carries the overshoot into the next cycle, so cycles
			// stay aligned with time.
			currentAlphaCycleTime -= alphaCycleTime;
			UpdateStates();
		}
	}

	private void UpdateMaterialsAlpha(float perc)
	{
		foreach(KeyValuePair<Material,MovingFoggyMaterial> pair in fogMaterials)
		{
			SetMaterialAlpha(pair.Value.GetFadeIn(),perc);
			// The fade-in and fade-out alphas always sum to 1.
			SetMaterialAlpha(pair.Value.GetFadeOut(),1-perc);
		}
	}

	private void SetMaterialAlpha(Material mat, float alpha)
	{
		// The rgb is forced to white; only the alpha carries the fade.
		mat.SetColor("_Color", new Color(1,1,1,alpha));
	}
}
