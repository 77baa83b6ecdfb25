/*
 * Shows a tintable HUD sprite at a screen corner or at the HUD camera's centre. SetPosition uses
 * the same corner anchoring as the loading ball, but takes its size from the sprite's width and
 * height and adds no attach-to-screen offset. Sync copies the colour from another element, and
 * Awake publishes the last awakened instance through Instance.
 */
using UnityEngine;

public class VD_HudLoadingStars : VD_HudSprite
{
    public static VD_HudLoadingStars Instance;
    public void SetColor(Color color)
    {
        // The tint is written to the material's _Color property, the same property that Sync reads
        // from the source element.
        this.renderer.material.SetColor("_Color", color);
    }

    protected override void SetPosition()
    {
        Vector3 position = this.transform.position;
        // The position starts at the camera centre and moves by half the bordered game size minus
        // half the sprite, then inward by the offsets. For example, BottomRight with sprite height
        // 4, bordered height 12 and positionOffsetY 0.5 gives y += 2 − 6 + 0.5 = −3.5.
        position = this.hudManager.GetHudCamera().transform.position;
        if (this.alignment == HudAlignment.TopLeft)
        {
            position.x += (this.sprite.GetWidth() * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x) + this.positionOffsetX;
            position.y += (-this.sprite.GetHeight() * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y) - this.positionOffsetY;
        }
        else if (this.alignment == HudAlignment.TopRight)
        {
            position.x += (-this.sprite.GetWidth() * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x) - this.positionOffsetX;
            position.y += (-this.sprite.GetHeight() * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y) - this.positionOffsetY;
        }
        else if (this.alignment == HudAlignment.BottomLeft)
        {
            position.x += (this.sprite.GetWidth() * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x) + this.positionOffsetX;
            position.y += (this.sprite.GetHeight() * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y) + this.positionOffsetY;
        }
        else if (this.alignment == HudAlignment.BottomRight)
        {
            position.x += (-this.sprite.GetWidth() * 0.5f + 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x) - this.positionOffsetX;
            position.y += (this.sprite.GetHeight() * 0.5f - 0.5f * VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y) + this.positionOffsetY;
        }
        else if (this.alignment == HudAlignment.Center)
        {
        }
        // Depth is set absolutely as hudZposition plus zOrder, not taken from the camera.
        position.z = this.hudManager.hudZposition + (float)this.zOrder;
        position += this.relativeElementPosition;
        // The final position is the anchored point plus relativeElementPosition, with no
        // attach-to-screen step.
        this.transform.position = position;
    }

    public override void Sync(VD_HudElement hudElementToSyncFrom)
    {
        base.Sync(hudElementToSyncFrom);
        // Beyond the base sync, only the colour is copied.
        this.renderer.material.SetColor("_Color", hudElementToSyncFrom.renderer.material.GetColor("_Color"));
    }
    
    void Awake()
    {
        Instance = this;
    }
}
