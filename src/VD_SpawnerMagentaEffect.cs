/*
 * Fog spawner variant that places each fog only on terrain cells whose colour is
 * NonTraspasableNonPaintable. The terrain under the spawner is looked up once in Initialize and
 * reused for every probe.
 */
using UnityEngine;

public class VD_SpawnerMagentaEffect : VD_MovingFoggySpawner
{
	private VD_Terrain terrain;
	private VD_PhysicsManager physicsManager;
	public float maxFindIterations = 40;

	public override void Initialize()
	{
		base.Initialize ();

		physicsManager = VD_PhysicsManager.Instance;
		Vector2 terrainPosition = Vector2.zero;
		terrain = physicsManager.CalculateCurrentTerrain(transform.position,null,ref terrainPosition);
	}

	private Vector3 GetNextSearchPosition(Vector3 currentPosition)
	{
		float randomWidth = Random.value-0.5f;
		float randomHeight = Random.value-0.5f;
		return new Vector3(transform.position.x+(randomWidth*spawnRangeWidth), transform.position.y+(randomHeight*spawnRangeHeight), transform.position.z+zDisplacement);
	}

	protected override Vector3 CalculateSpawnPosition ()
	{
		Vector2 terrainPosition = Vector2.zero;
		bool found = false;
		int numIterations = 0;

		Vector3 position = base.CalculateSpawnPosition();

		// Tries up to maxFindIterations random points in the spawn range; with 40, that is 40
		// probes. If none hits the colour, the fog spawns at the target node's position.
		while(!found && numIterations<maxFindIterations)
		{
			physicsManager.CalculateCurrentTerrain(position,terrain,ref terrainPosition);
			// CalculateCurrentTerrain fills terrainPosition, which is cast to int cell coordinates
			// for the colour lookup.
			if(terrain.GetColor((int)terrainPosition.x,(int)terrainPosition.y)==TerrainColor.NonTraspasableNonPaintable)
			{
				found = true;
			}
			else
			{
				position = GetNextSearchPosition(position);
			}
			
			numIterations++;
		}

		if(found)
		{
			return position;
		}
		else
		{
			return movingToNode.transform.position;
		}
	}
}
