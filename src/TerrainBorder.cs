/// <summary>
/// Nine border kinds valued 0 to 8; NoBorder is the default value.
/// </summary>
public enum TerrainBorder
{
	NoBorder,
	Border,
	TerrainEnd,
	TerrainEndBorder,
	NoPhysicsEffectNoBorder,
	NoPhysicsEffectBorder,
	NoPhysicsEffectTerrainEnd,
	NoPhysicsEffectTerrainEndBorder,
	Terrain
}
