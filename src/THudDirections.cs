/// <summary>
/// Five directions; Up is 0, so a default value reads as Up, not Undefined.
/// </summary>
public enum THudDirections
{
	Up,
	Down,
	Left,
	Right,
	Undefined
}
