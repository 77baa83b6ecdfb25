// Stand-in for the sprite library's sprite base (SpriteManager): only named as a type by the scripts.
public class SpriteRoot
{
}
