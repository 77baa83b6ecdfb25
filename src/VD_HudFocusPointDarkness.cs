/*
 * Darkens the screen around a focus point with a central textured quad plus four child side quads,
 * and animates the whole group's scale between a min and a max vector. SetFocusPoint picks the
 * materials, alpha, scales, speed and position. Show then starts at the max scale when
 * initialTransition is set, or at the min scale otherwise, and each unpaused LateUpdate shrinks
 * toward the min scale. Hide reverses this, growing back to the max scale, after which the
 * renderers are switched off; a torch option makes the shown quad pulse a little above the min
 * scale.
 */
using UnityEngine;

public class VD_HudFocusPointDarkness : VD_HudElementTextured 
{
	public static VD_HudFocusPointDarkness Instance;
	private Vector3 focusPoint;
	private Vector2 currentRelativePosition;
	private float transitionSpeed = 1.0f;
	private bool isHiding;
	/// <summary>
	/// Transition position from 0 to 1: UpdateScale maps 0 to minScale and 1 to maxScale, so 0 is
	/// fully shown and 1 is fully hidden.
	/// </summary>
	private float currentScale;
	private Vector3 minScale;
	private Vector3 maxScale;
	/// <summary>
	/// When true, Show starts at 1 so the darkness visibly closes in; when false the group appears
	/// already at minScale.
	/// </summary>
	private bool initialTransition;
	public Material fullDarknessMaterial;
	public Material translucidMaterial;
	public Material sidesFullDarknessMaterial;
	public Material sidesTranslucidMaterial;
	private Material sidesMaterial;
	private GameObject sides1;
	private GameObject sides2;
	private GameObject sides3;
	private GameObject sides4;
	private VD_GameWorldManager gameWorldManager;
	private bool TorchEffect;
	
	private void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		transitionSpeed = 1.0f;
		initialTransition = false;
		currentRelativePosition = Vector2.zero;
		// Keeps the group invisible until Show; every child is expected to have a renderer.
		DisableAllRenderers();
		gameWorldManager = VD_GameWorldManager.Instance;
		// The four side quads must exist as children with these names: Transform.FindChild returns
		// null otherwise and the .gameObject access throws. Initialize must also run before
		// SetFocusPoint, which writes their materials.
		sides1 = transform.FindChild("BlackQuad1").gameObject;
		sides2 = transform.FindChild("BlackQuad2").gameObject;
		sides3 = transform.FindChild("BlackQuad3").gameObject;
		sides4 = transform.FindChild("BlackQuad4").gameObject;

		base.Initialize();
	}
	
	public override void RecalculateTransforms ()
	{
		CalculateTransforms(Vector3.one , new Vector3(currentRelativePosition.x , currentRelativePosition.y , 0.0f));
		RecalculateHudQuad();
		// UpdateFocusPosition also reapplies the current transition scale after positioning.
		UpdateFocusPosition(currentRelativePosition);
	}
	
	public void SetFocusPoint(DarknessType type , Vector2 relativePosition , float zDisplacement, HudAlignment a, float speed, bool initialTransition, Vector3 minScale, Vector3 maxScale, float alpha, bool DoTorchEffect)
	{
		switch (type) 
		{
		case DarknessType.FullDarkness:
			renderer.material = fullDarknessMaterial;
			sides1.renderer.material = sidesFullDarknessMaterial;
			sides2.renderer.material = sidesFullDarknessMaterial;
			sides3.renderer.material = sidesFullDarknessMaterial;
			sides4.renderer.material = sidesFullDarknessMaterial;
			sidesMaterial = sidesFullDarknessMaterial;
			break;
		case DarknessType.Translucid:
			renderer.material = translucidMaterial;
			sides1.renderer.material = sidesTranslucidMaterial;
			sides2.renderer.material = sidesTranslucidMaterial;
			sides3.renderer.material = sidesTranslucidMaterial;
			sides4.renderer.material = sidesTranslucidMaterial;
			sidesMaterial = sidesTranslucidMaterial;
			break;
		default:
			renderer.material = fullDarknessMaterial;
			sides1.renderer.material = sidesFullDarknessMaterial;
			sides2.renderer.material = sidesFullDarknessMaterial;
			sides3.renderer.material = sidesFullDarknessMaterial;
			sides4.renderer.material = sidesFullDarknessMaterial;
			sidesMaterial = sidesFullDarknessMaterial;
			break;
		}
		// The new alpha is combined with the central material's RGB and written to both the
		// central and the side material, so the sides take the centre's tint.
		Color color = renderer.material.GetColor("_Color");
		renderer.material.SetColor("_Color" , new Color(color.r , color.g , color.b , alpha));
		sidesMaterial.SetColor("_Color" , new Color(color.r , color.g , color.b , alpha));
		this.maxScale = maxScale;
		this.minScale = minScale;
		transitionSpeed = speed;
		this.initialTransition = initialTransition;
		alignment = a;
		zOrder = zDisplacement;
		currentRelativePosition = relativePosition;
		// Positions the element straight away but makes nothing visible; Show must follow.
		CalculateTransforms(Vector3.one , new Vector3(relativePosition.x , relativePosition.y , 0.0f));
		TorchEffect = DoTorchEffect;
	}
	
	public void UpdateFocusPosition(Vector2 relativePosition)
	{
		currentRelativePosition = relativePosition;
		CalculateTransforms(Vector3.one , new Vector3(relativePosition.x , relativePosition.y , 0.0f));
		UpdateScale(currentScale);
	}
	
	public override void OnInitializeLevel ()
	{
		base.OnInitializeLevel ();
		ForceHide();
	}
	
	public override void Reset ()
	{
		base.Reset ();
		ForceHide();
	}

	public bool HasFinishedShowing()
	{
		// True once the shrink toward minScale has reached 0.
		return currentScale == 0.0f;
	}

	private void EnableAllRenderers()
	{
		renderer.enabled = true;
		for (int i=0; i<transform.childCount; ++i) {
			transform.GetChild(i).renderer.enabled = true;
		}
	}

	private void DisableAllRenderers()
	{
		renderer.enabled = false;
		for (int i=0; i<transform.childCount; ++i) {
			transform.GetChild(i).renderer.enabled = false;
		}
	}
	
	public override void Show ()
	{
		if (initialTransition) currentScale = 1.0f;
		else currentScale = 0.0f;

		isHiding = false;
		hidden = false;
		EnableAllRenderers();
		UpdateScale(currentScale);
	}
	
	public override void Hide ()
	{
		isHiding = true;
	}

	private void UpdateScale(float s)
	{
		// Component-wise lerp: with minScale (1,1,1), maxScale (5,5,1) and s 0.25, the scale is
		// (2,2,1).
		transform.localScale = minScale + (maxScale-minScale) * s;
	}
	
	public override void ForceHide ()
	{
		hidden = true;
		// Parks the group at maxScale, the fully hidden end of the transition.
		currentScale = 1.0f;
		UpdateScale(currentScale);
		DisableAllRenderers();
	}
	
	public override void LateUpdate()
	{
		if (isAddedToHudManager && !gameWorldManager.IsPaused())
		{
			// Hiding: grow toward 1 at transitionSpeed per second, so with speed 2 the full trip
			// takes 0.5 s. An overshoot is clamped to 1 and the element is disabled.
			if (!hidden  && isHiding && currentScale != 1.0f)
			{
				currentScale += transitionSpeed * Time.deltaTime;
				if(currentScale > 1.0f)
				{
					currentScale = 1.0f;
					Disable();
				}
				UpdateScale(currentScale);
			}
			else if (!hidden && !isHiding && currentScale != 0.0f)
			{
				currentScale -= transitionSpeed * Time.deltaTime;
				if (currentScale < 0.0f)
				{
					currentScale = 0.0f;
				}
				UpdateScale(currentScale);
			}
			else if(TorchEffect && !hidden && !isHiding)
			{
				// The factor swings between 1.0 and 1.4 as the sine goes from -1 to 1, with a
				// period of about 4.2 s. It replaces the lerped scale with a multiple of minScale
				// and runs only after the shrink has finished.
				float additionalScale = (Mathf.Sin(Time.time * 1.5f) + 1) * 0.2f + 1;
				transform.localScale = minScale * additionalScale;
			}

			// Ends a hide, reached from the hiding branch above. A Show that starts at 1 isn't
			// caught here, because with a nonzero step the shrink branch has already moved it
			// below 1 in this frame.
			if (currentScale == 1.0f)
			{
				hidden = true;
				DisableAllRenderers();
			}
		}
		base.LateUpdate ();
	}
}
