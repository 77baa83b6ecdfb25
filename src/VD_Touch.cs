/// <summary>
/// Touch sample with position and finger id; hasTouch is false in a default instance.
/// </summary>
public struct VD_Touch
{
	public bool hasTouch;

	public float x;

	public float y;

	public int fingerId;
}
