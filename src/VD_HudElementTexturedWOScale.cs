/*
 * Keeps the transform's own scale and rotation, because SetScale and SetRotation do nothing.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class VD_HudElementTexturedWOScale : VD_HudHideByMoving
{
    #region move_methods
    protected override void SetScale()
    {
    }

    protected override void SetRotation()
    {
    }
    #endregion
}
