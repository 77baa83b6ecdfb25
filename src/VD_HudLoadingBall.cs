/*
 * Shows a spinning, tintable, textured HUD element placed at a screen corner or at the camera
 * centre. Each rotation pass advances currentRotation by rotationSpeed times the frame time, keeps
 * it within one turn, and spins the transform about the z axis by that angle. SetRotation does
 * this on top of the base orientation, and UpdateJustRotation does it on its own. SetPosition
 * anchors the mesh to the HUD camera and the bordered game area. Sync mirrors colour and rotation
 * from another element, and Awake publishes the most recently awakened instance through Instance.
 */
using UnityEngine;

public class VD_HudLoadingBall : VD_HudElementTextured
{
    public static VD_HudLoadingBall Instance;
    public float rotationSpeed;
    /// <summary>
    /// Accumulated spin angle, held between 0 and 2π (one full turn) by the wrap step in both
    /// rotation methods.
    /// </summary>
    private float currentRotation;

    public override void Reset()
    {
        base.Reset();
        // The ball is hidden and its angle zeroed, so a reset ball stays out of view until shown
        // and then spins from zero.
        this.ForceHide();
        this.currentRotation = 0f;
        this.transform.RotateAround(new Vector3(0f, 0f, 1f), this.currentRotation);
    }

    public void SetColor(Color color)
    {
        this.renderer.material.SetColor("_Color", color);
    }

    public void UpdateJustRotation()
    {
        // While the renderer is hidden, the angle is frozen rather than advanced.
        if (!this.renderer.enabled)
        {
            return;
        }
        // Orientation is rebuilt from identity on every call, 180° about y plus zRotation about z.
        // Because of this, the spin added below replaces the previous frame's spin instead of
        // stacking on it.
        this.transform.rotation = Quaternion.identity;
        this.transform.Rotate(new Vector3(0f, 180f, this.zRotation));
        // For example, a rotationSpeed of 3 at a frame time of 0.02 adds 0.06 this frame.
        this.currentRotation += Time.deltaTime * this.rotationSpeed;
        // Exactly one turn is removed or added, so the angle stays in range only while one frame's
        // step is under 2π. A negative rotationSpeed reaches the lower branch instead.
        if (this.currentRotation >= 6.28318548f)
        {
            this.currentRotation -= 6.28318548f;
        }
        else if (this.currentRotation <= 0f)
        {
            this.currentRotation += 6.28318548f;
        }
        this.transform.RotateAround(new Vector3(0f, 0f, 1f), this.currentRotation);
    }

    protected override void SetRotation()
    {
        // The base orientation is set first and the spin is applied on top of it.
        base.SetRotation();
        if (!this.renderer.enabled)
        {
            return;
        }
        this.currentRotation += Time.deltaTime * this.rotationSpeed;
        if (this.currentRotation >= 6.28318548f)
        {
            this.currentRotation -= 6.28318548f;
        }
        else if (this.currentRotation <= 0f)
        {
            this.currentRotation += 6.28318548f;
        }
        this.transform.RotateAround(new Vector3(0f, 0f, 1f), this.currentRotation);
    }

    protected override void SetPosition()
    {
        Vector3 position = this.transform.position;
        // The position starts at the HUD camera's centre. Each corner branch moves by half the
        // bordered game size minus half the mesh, so the mesh edge meets that corner, then moves
        // inward by the offsets. For example, TopLeft with mesh width 2, bordered width 20 and
        // positionOffsetX 1 gives x += 1 − 10 + 1 = −8.
        position = this.hudManager.GetHudCamera().transform.position;
        if (this.alignment == HudAlignment.TopLeft)
        {
            position.x += (this.meshDimensions.x * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x) + this.positionOffsetX;
            position.y += (-this.meshDimensions.y * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y) - this.positionOffsetY;
        }
        else if (this.alignment == HudAlignment.TopRight)
        {
            position.x += (-this.meshDimensions.x * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x) - this.positionOffsetX;
            position.y += (-this.meshDimensions.y * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y) - this.positionOffsetY;
        }
        else if (this.alignment == HudAlignment.BottomLeft)
        {
            position.x += (this.meshDimensions.x * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x) + this.positionOffsetX;
            position.y += (this.meshDimensions.y * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y) + this.positionOffsetY;
        }
        else if (this.alignment == HudAlignment.BottomRight)
        {
            position.x += (-this.meshDimensions.x * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x) - this.positionOffsetX;
            position.y += (this.meshDimensions.y * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y) + this.positionOffsetY;
        }
        else if (this.alignment == HudAlignment.Center)
        {
        }
        // Depth is set absolutely, not relative to the camera: hudZposition plus zOrder.
        position.z = this.hudManager.hudZposition + (float)this.zOrder;
        position += this.relativeElementPosition;
        // The attach-to-screen adjustment is applied last, after the relative offset.
        position = this.AddAttachToScreenOffset(position);
        this.transform.position = position;
    }

    public override void Sync(VD_HudElement hudElementToSyncFrom)
    {
        base.Sync(hudElementToSyncFrom);
        // The renderer's world rotation is copied along with the colour. currentRotation itself is
        // not copied.
        this.renderer.material.SetColor("_Color", hudElementToSyncFrom.renderer.material.GetColor("_Color"));
        this.renderer.transform.rotation = hudElementToSyncFrom.renderer.transform.rotation;
    }
    
    void Awake()
    {
        Instance = this;
    }
}
