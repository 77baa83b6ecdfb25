/*
 * A textured element whose SetScale stretches x and y to the configured game size and keeps z.
 */
using UnityEngine;

public class VD_HudElementTexturedFitScreen : VD_HudElementTextured
{
    #region move_methods
    protected override void SetScale()
    {
        transform.localScale = new Vector3(VD_ConfigurationManager.GetInstance().GetGameSize().x, VD_ConfigurationManager.GetInstance().GetGameSize().y, transform.localScale.z);
    }
    #endregion
}
