/// <summary>
/// Three transition stages, valued FirstHalf 0, SecondHalf 1, Complete 2.
/// </summary>
public enum TransitionInfo
{
	FirstHalf,
	SecondHalf,
	Complete
}
