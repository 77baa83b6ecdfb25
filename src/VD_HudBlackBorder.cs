/*
 * Puts a textured border on the HudBorder layer and positions it from the HUD camera rather than
 * from its own last position. Each corner alignment places the element half its scale inside the
 * matching edge of the HUD half-size, with the offsets applied toward the centre. Center and
 * unknown alignments stay on the camera position.
 */
using UnityEngine;

public class VD_HudBlackBorder : VD_HudElementTextured
{
    // ------------------------------
    // PUBLIC METHODS
    // ------------------------------

    public override void Initialize()
    {
        base.Initialize();
        gameObject.layer = LayerMask.NameToLayer("HudBorder");
    }
    
	protected override void SetPosition()
	{
		Vector3 lPosition = this.transform.position;
		lPosition = hudManager.GetHudCamera().transform.position;

		switch (alignment)
		{
			case HudAlignment.TopLeft:
				// Example: scale x 2, half HUD width 10 and offset 0 put the centre at camera x -
				// 9, so the border's left edge meets the HUD's left edge.
				lPosition.x +=   transform.localScale.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
				lPosition.y += - transform.localScale.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
				break;
			
			case HudAlignment.TopRight:
				lPosition.x += - transform.localScale.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
				lPosition.y += - transform.localScale.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
				break;

			case HudAlignment.BottomLeft:
				lPosition.x +=   transform.localScale.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
				lPosition.y +=   transform.localScale.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
				break;
			
			case HudAlignment.BottomRight:
				lPosition.x += - transform.localScale.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
				lPosition.y +=   transform.localScale.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
				break;

			case HudAlignment.Center:
				break;
			
			default:
				break;
		}
		
		// Depth is the HUD plane plus zOrder and replaces the camera's z. The relative and
		// attach-to-screen offsets are added after it.
		lPosition.z = hudManager.hudZposition + zOrder;
		
		lPosition += relativeElementPosition;
		lPosition = AddAttachToScreenOffset(lPosition);

		transform.position = lPosition;
	}
}
