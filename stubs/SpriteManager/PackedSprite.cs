// Stand-in for the sprite library's packed sprite (SpriteManager): a sprite component with its
// size and offset, and the animation that was asked for. It draws nothing.
using UnityEngine;

public class PackedSprite : MonoBehaviour
{
	public float width;
	public float height;
	public Vector3 offset;
	public string playingAnimation;

	public void PlayAnim(string name)
	{
		playingAnimation = name;
	}
}
