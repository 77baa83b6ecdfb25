/*
 * Sizes a textured HUD element by its mesh bounds instead of its scale. Positioning and the click
 * quad use meshDimensions, and the renderer is on only while the element is added to the hud
 * manager and shown. Sync also copies renderer visibility, mesh and material from the source
 * element.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class VD_HudElementTextured : VD_HudElement
{
    /// <summary>
    /// Computed once in Initialize; zero on both axes when there is no shared mesh.
    /// </summary>
    protected Vector2 meshDimensions;
    public bool fixedScale = true;

    #region init_methods
    public override void Initialize()
    {
        // Has to happen before base.Initialize, whose CalculateTransforms calls SetPosition and
        // SetClickQuad, which read these dimensions. The renderer stays off until
        // OnAddedToHudManager.
        meshDimensions = CalculateMeshDimensions();
        renderer.enabled = false;
        base.Initialize();
    }
    #endregion

    #region move_methods
    /// <summary>
    /// Pinning scale to one makes the rendered size equal the mesh bounds that placement assumes;
    /// otherwise the scale is left untouched.
    /// </summary>
    protected override void SetScale()
    {
        if (fixedScale)
            transform.localScale = Vector3.one;
    }

    public override void OnAddedToHudManager()
    {
        renderer.enabled = true;
    }

    public override void OnRemovedFromHudManager()
    {
        renderer.enabled = false;
    }

    /// <summary>
    /// Same anchoring as the base version, but uses the mesh size instead of localScale.
    /// </summary>
    protected override void SetPosition()
    {
        Vector3 position = transform.position;
        position = hudManager.GetHudCamera().transform.position;

        switch (alignment)
        {
            case HudAlignment.TopLeft:
                position.x += meshDimensions.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
                position.y += -meshDimensions.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
                break;
            case HudAlignment.TopRight:
                position.x += -meshDimensions.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
                position.y += -meshDimensions.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
                break;
            case HudAlignment.BottomLeft:
                position.x += meshDimensions.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
                position.y += meshDimensions.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
                break;
            case HudAlignment.BottomRight:
                position.x += -meshDimensions.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
                position.y += meshDimensions.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
                break;
            case HudAlignment.Center:
                break;
            default:
                break;
        }

        position.z = hudManager.hudZposition + zOrder;

        position += relativeElementPosition;

        position = AddAttachToScreenOffset(position);

        transform.position = position;
    }

    /// <summary>
    /// Unlike the base version, this adds no offset for screenToAttach, and the size comes from the
    /// mesh plus the margins.
    /// </summary>
    protected override void SetClickQuad()
    {
        Vector3 centerQuadPosition = transform.position - hudManager.GetHudCamera().transform.position;

        centerQuadPosition.z = hudManager.hudZposition + zOrder;

        centerQuadPosition.x += hudManager.halfHudSize.x;
        centerQuadPosition.y += hudManager.halfHudSize.y;

        centerQuadPosition.x += (clickQuadOffsetLeft * 0.5f);
        centerQuadPosition.y += (clickQuadOffsetTop * 0.5f);

        centerQuadPosition.x -= (clickQuadOffsetRight * 0.5f);
        centerQuadPosition.y -= (clickQuadOffsetBottom * 0.5f);

        quad = new VD_Quad(centerQuadPosition, meshDimensions.x + clickQuadOffsetLeft + clickQuadOffsetRight, meshDimensions.y + clickQuadOffsetBottom + clickQuadOffsetTop);
    }

    /// <summary>
    /// Example: bounds from -0.5 to 0.5 on x give a width of 1 in mesh-local units.
    /// </summary>
    protected virtual Vector2 CalculateMeshDimensions()
    {
        Vector2 meshDimensions = Vector2.zero;
        Mesh controlMesh = GetComponent<MeshFilter>().sharedMesh;

        if (controlMesh != null)
        {
            meshDimensions.x = Mathf.Abs(controlMesh.bounds.min.x - controlMesh.bounds.max.x);
            meshDimensions.y = Mathf.Abs(controlMesh.bounds.min.y - controlMesh.bounds.max.y);
        }

        return meshDimensions;
    }

    public override void Show()
    {
        renderer.enabled = true;
        base.Show();
    }

    public override void Hide()
    {
        renderer.enabled = false;
        base.Hide();
    }

    public override void Sync(VD_HudElement hudElementToSyncFrom)
    {
        base.Sync(hudElementToSyncFrom);
        renderer.enabled = hudElementToSyncFrom.renderer.enabled;
        GetComponent<MeshFilter>().sharedMesh = hudElementToSyncFrom.GetComponent<MeshFilter>().sharedMesh;
        renderer.sharedMaterial = hudElementToSyncFrom.renderer.sharedMaterial;
    }
    #endregion
}
