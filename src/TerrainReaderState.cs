/// <summary>
/// Nine reader states; the default value 0 is ReadingTexture, not Empty or OK.
/// </summary>
public enum TerrainReaderState
{
	ReadingTexture,
	CalculatingBorders,
	CalculatingTerrainEnds,
	GeneratePhysics,
	CalculatingAngles,
	Repainting,
	OK,
	Empty,
	CopyOriginalTerrain
}
