// Stand-in for the sprite library's frame data (SpriteManager): only named as a type by the scripts.
public class CSpriteFrame
{
}
