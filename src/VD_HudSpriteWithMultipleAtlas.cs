/*
 * Same corner placement and click-rectangle maths as VD_HudSprite, but drawn by
 * VD_GraphicsSpriteWithMultipleAtlas. It also hands over from an intro animation to an idle one:
 * while the element is on the HUD, Update switches to idleAnimation once initialAnimation has
 * finished. Adding or removing the element only enables or disables the sprite and sets no
 * animation, so whichever animation the sprite holds keeps playing.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_HudSpriteWithMultipleAtlas : VD_HudElement
{
	protected VD_GraphicsSpriteWithMultipleAtlas sprite;

	/// <summary>
	/// These names are matched against the sprite's current animation with string CompareTo, which
	/// must return 0.
	/// </summary>
	public string initialAnimation	= "Intro";
	public string idleAnimation		= "Idle";

	public override void Initialize()
	{
		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.Initialize();

		renderer.enabled = false;

		base.Initialize();
	}

	protected override void SetRotation()
	{
		transform.rotation = hudManager.GetHudCamera().transform.rotation;
		transform.Rotate(Vector3.zero);
	}

	protected override void SetScale()
	{
		transform.localScale = Vector3.one;
	}

	public override void OnAddedToHudManager ()
	{
		sprite.Enable();
	}

	public override void OnRemovedFromHudManager()
	{
		sprite.Disable();
	}

	/// <summary>
	/// BottomRight example: sprite 40 by 20, halfHudSize (160, 240), offsets (10, 5) gives x =
	/// camera + 130 and y = camera - 225, so the bottom edge sits 5 units above the HUD's bottom at
	/// -240.
	/// </summary>
	protected override void SetPosition()
	{
		Vector3 pos = transform.position;
		pos = hudManager.GetHudCamera().transform.position;
	
		switch (alignment)
		{

		case HudAlignment.TopLeft:
			pos.x +=  sprite.GetWidth() * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
			pos.y += -sprite.GetHeight()* 0.5f + hudManager.halfHudSize.y - positionOffsetY;
			break;

		case HudAlignment.TopRight:
			pos.x += -sprite.GetWidth() * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
			pos.y += -sprite.GetHeight()* 0.5f + hudManager.halfHudSize.y - positionOffsetY;
			break;

		case HudAlignment.BottomLeft:
			pos.x += sprite.GetWidth() * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
			pos.y += sprite.GetHeight()* 0.5f - hudManager.halfHudSize.y + positionOffsetY;
			break;

		case HudAlignment.BottomRight:
			pos.x += -sprite.GetWidth()* 0.5f + hudManager.halfHudSize.x - positionOffsetX;
			pos.y +=  sprite.GetHeight()* 0.5f - hudManager.halfHudSize.y + positionOffsetY;
			break;

		case HudAlignment.Center:
			break;

		default:
			break;
		}		

		pos.z = hudManager.hudZposition + zOrder;
		pos += relativeElementPosition;

		transform.position = pos;
	}

	/// <summary>
	/// For the BottomRight example, line.x = 130 + 160 = 290, measured from the HUD's left edge;
	/// the quad uses the sprite size plus the click offsets.
	/// </summary>
	protected override void SetClickQuad ()
	{
		Vector3 line = transform.position - hudManager.GetHudCamera().transform.position;
		line.z = hudManager.hudZposition + zOrder;

		line.x += hudManager.halfHudSize.x;
		line.y += hudManager.halfHudSize.y;

		line.x += clickQuadOffsetLeft * 0.5f;
		line.y += clickQuadOffsetTop * 0.5f;

		line.x -= clickQuadOffsetRight * 0.5f;
		line.y -= clickQuadOffsetBottom * 0.5f;

		quad = new VD_Quad(line, sprite.GetWidth() + clickQuadOffsetLeft + clickQuadOffsetRight, sprite.GetHeight() + clickQuadOffsetBottom + clickQuadOffsetTop);
	}

	public override void Show()
	{
		sprite.Enable();
		base.Show();
	}

	public override void Hide()
	{
		// Unlike VD_HudSprite.Hide there is no null check, so this requires Initialize to have
		// run.
		sprite.Disable();
		base.Hide();
	}

	public override void Update()
	{
		base.Update();

		if (isAddedToHudManager)
		{
			// The animation is checked for completion before its name; once idle is playing the
			// name no longer matches, so idle is set only once per intro.
			if (sprite.IsAnimationDone() &&
				sprite.GetCurrentAnimation().CompareTo(initialAnimation) == 0)
			{
				sprite.SetAnimation(idleAnimation);
			}
		}
	}
}
