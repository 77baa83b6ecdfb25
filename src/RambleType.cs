/// <summary>
/// Nine ramble kinds; Long, the first member, is the default value 0.
/// </summary>
public enum RambleType
{
	Long,
	Piston,
	Connect,
	Crash,
	Fire,
	Rocks,
	Lighting,
	Custodiss,
	Rocks2
}
