/*
 * A textured element scaled by relativeScale times hudSize, ignoring fixedScale and
 * forceBasicGameSize, with z set to 1.
 */
using UnityEngine;

public class VD_HudElementTexturedTileable : VD_HudElementTextured
{
    #region move_methods
    protected override void SetScale()
    {
        Vector3 scale = transform.localScale;
        scale.x = relativeScale.x * hudManager.hudSize.x;
        scale.y = relativeScale.y * hudManager.hudSize.y;
        scale.z = 1;
        transform.localScale = scale;
    }
    #endregion
}
