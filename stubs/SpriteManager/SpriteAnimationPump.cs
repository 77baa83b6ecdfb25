// Stand-in for the sprite library's animation pump (SpriteManager): the one object that steps the
// library's sprite animations; here it only registers itself.
using UnityEngine;

public class SpriteAnimationPump : MonoBehaviour
{
	public static SpriteAnimationPump instance;

	void Awake()
	{
		instance = this;
	}
}
