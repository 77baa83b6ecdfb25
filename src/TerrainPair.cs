/*
 * Two terrains that the level says must not be joined, even when their quads touch: the physics
 * manager skips the connection between them (no walking, painting or electricity across).
 */
using UnityEngine;

public class TerrainPair {
	
	public VD_Terrain terrainPairA;
	public VD_Terrain terrainPairB;
	
	public TerrainPair() {
		
	}
	
	/// <summary>
	/// True for the pair in either order.
	/// </summary>
	public bool IsTerrainPair(VD_Terrain terrain1, VD_Terrain terrain2) {
		return (terrainPairA==terrain1 && terrainPairB==terrain2) || (terrainPairA==terrain2 && terrainPairB==terrain1);
	}
}
