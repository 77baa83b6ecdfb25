/*
 * Keeps the base placement and click handling but gives ApplyHudElementEffects an empty body.
 */
using UnityEngine;

public class VD_HudElementMoveCharacter : VD_HudElement 
{
    #region init_methods
    public override void Initialize()
    {
        base.Initialize();
    }

    public override void ApplyHudElementEffects()
    {
    }
    #endregion
}
