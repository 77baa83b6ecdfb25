/*
 * Drives a HUD element's position from a world game object. On each Reset and
 * ApplyHudElementEffects, the object's position is converted into relativeElementPosition and the
 * click quad is rebuilt. SetScale is empty, so the transform keeps its own scale.
 */
using UnityEngine;

public class VD_HudElementFollowGameObject : VD_HudElement
{
    /// <summary>
    /// While null, FollowGameObject does nothing.
    /// </summary>
    public GameObject gameobjectToControl;

    #region init_methods
    public override void Reset()
    {
        base.Reset();
        FollowGameObject();
    }
    #endregion

    #region move_methods
    protected override void SetScale()
    {
    }

    public override void ApplyHudElementEffects()
    {
        base.ApplyHudElementEffects();
        FollowGameObject();
    }

    /// <summary>
    /// Updates only relativeElementPosition and the click quad; the transform itself moves at the
    /// next SetPosition, such as in LateUpdate.
    /// </summary>
    protected virtual void FollowGameObject()
    {
        if (gameobjectToControl != null)
        {
            relativeElementPosition = GetHudPositionFromGameObject();
            SetClickQuad();
        }
    }

    /// <summary>
    /// Measures the object from the camera shifted by half the HUD size, the same corner origin the
    /// click quad uses, then removes the alignment anchoring and offsets. Example Center: an object
    /// at the camera position gives (0,0), centering the element on it.
    /// </summary>
    protected Vector3 GetHudPositionFromGameObject()
    {
        Vector2 newRelativePosition = new Vector2(gameobjectToControl.transform.position.x - hudManager.GetHudCamera().transform.position.x + hudManager.halfHudSize.x, gameobjectToControl.transform.position.y - hudManager.GetHudCamera().transform.position.y + hudManager.halfHudSize.y);

        switch (alignment)
        {
            case HudAlignment.TopLeft:
                newRelativePosition.x = newRelativePosition.x - positionOffsetX - clickQuadOffsetLeft - transform.localScale.x * 0.5f;
                newRelativePosition.y = newRelativePosition.y + positionOffsetY + clickQuadOffsetTop - hudManager.hudSize.y + transform.localScale.y * 0.5f;
                break;
            case HudAlignment.TopRight:
                newRelativePosition.x = newRelativePosition.x + positionOffsetX + clickQuadOffsetRight - hudManager.hudSize.x + transform.localScale.x * 0.5f;
                newRelativePosition.y = newRelativePosition.y + positionOffsetY + clickQuadOffsetTop - hudManager.hudSize.y + transform.localScale.y * 0.5f;
                break;
            case HudAlignment.BottomLeft:
                newRelativePosition.x = newRelativePosition.x - positionOffsetX - clickQuadOffsetLeft - transform.localScale.x * 0.5f;
                newRelativePosition.y = newRelativePosition.y - positionOffsetY - clickQuadOffsetBottom - transform.localScale.y * 0.5f;
                break;
            case HudAlignment.BottomRight:
                newRelativePosition.x = newRelativePosition.x + positionOffsetX + clickQuadOffsetRight - hudManager.hudSize.x + transform.localScale.x * 0.5f;
                newRelativePosition.y = newRelativePosition.y - positionOffsetY - clickQuadOffsetBottom - transform.localScale.y * 0.5f;
                break;
            case HudAlignment.Center:
                newRelativePosition.x = newRelativePosition.x - hudManager.halfHudSize.x;
                newRelativePosition.y = newRelativePosition.y - hudManager.halfHudSize.y;
                break;
            default:
                break;
        }

        return newRelativePosition;
    }
    #endregion
}
