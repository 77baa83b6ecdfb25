/*
 * A textured element whose SetPosition does nothing, so placement never moves its transform.
 */
using UnityEngine;

public class VD_HudElementTextureMovable : VD_HudElementTextured
{
    protected override void SetPosition()
    {
    }
}
