/*
 * Makes the element's width follow the game size. The starting x scale is stored as a fraction of
 * the basic game size and later multiplied by the current game size, with y and z fixed at 1.
 */
using UnityEngine;

public class VD_HudElementTexturesLineAlpha : VD_HudElementTextured 
{
    private Vector3 initialLocalScaleUnit;

    #region init_methods
    public override void Initialize()
    {
        // Must run before base.Initialize, which calls SetScale. Example: scale.x 8 with basic
        // width 16 stores 0.5; a game width of 20 then gives 0.5*20*1.01 = 10.1.
        initialLocalScaleUnit = new Vector3(transform.localScale.x / VD_ConfigurationManager.GetInstance().GetBasicGameSize().x, transform.localScale.y / VD_ConfigurationManager.GetInstance().GetBasicGameSize().y, transform.localScale.z);
        base.Initialize();
    }
    #endregion

    #region move_methods
    protected override void SetScale()
    {
        if (fixedScale)
            transform.localScale = new Vector3(initialLocalScaleUnit.x * VD_ConfigurationManager.GetInstance().GetGameSize().x * 1.01f, 1, 1);
    }
    #endregion
}
