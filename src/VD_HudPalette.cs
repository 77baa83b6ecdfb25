/*
 * Each frame Update syncs the chosen colour with the brush, steps the fold state machine once and
 * then sets the scale, while ApplyHudElementEffects turns touches into Fold or Unfold. Fold and
 * Unfold only pick the next state from the current one; ChangeState runs the entry work of the new
 * state and UpdateState waits for each animation to finish before moving on. The fold animations
 * share currentScale, which ScalePalette drives to 0 or 1 and UpdateScale multiplies by
 * normalScale before adding the auto-scaling pulse. Initialize must run before
 * OnAddedToHudManager, because the balls it finds are what the hud manager receives.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * The colour palette shown in play. At rest (Idle) the palette is folded and the paint bar beside it
 * shows the paint left of the chosen colour. Touching it (or Hide) unfolds it: the folded palette
 * shrinks away, the unfolded one grows in, then the balls of the colours it holds grow one by one.
 * Touching a ball chooses that colour and folds it back (Show does the same without choosing):
 * balls shrink, the unfolded palette shrinks, the folded one grows back and the paint bar moves back
 * in. IsAnimationDone is true in the two resting states, Idle and ChoosingColor. The colours held come
 * from the colour events of the profile (GetBlueColor... GetEraserColor) and from GetNewColor.
 * The balls (HudBlue, HudRed, HudGreen, HudYellow, HudBrown, HudBlack), the paint bar
 * (VD_HudColorBarCounter) and the fast-access and reset-level buttons come and go with it.
 */
public class VD_HudPalette : VD_HudElementTextured
{
	/// <summary>
	/// Set in Awake so that the fast-access and reset-level buttons can read it in their own
	/// Initialize.
	/// </summary>
	public static VD_HudPalette Instance;

	public Mesh foldedMesh;
	public Mesh unfoldedMesh;

	public float normalScale = 1.0f;
	public float paletteScaleSpeed = 8.0f;		//palette scale units per second while folding/unfolding
	public float showColorsGrowSpeed = 6.0f;	//ball scale units per second while growing
	public float hideColorsGrowSpeed = 8.0f;	//ball scale units per second while shrinking
	public float maxBallRandomWaitTime = 0.15f;	//balls wait a random time up to this before growing
	public float autoFoldTime = 4.0f;			//seconds before an unfolded palette folds by itself

	[System.NonSerialized]
	public TerrainColor choosenColor = TerrainColor.Blue;
	/// <summary>
	/// Colour chosen before the current one. SetChoosenColor only stores a previous colour that is
	/// not Black, so lastColor is never Black, and the fast-access button can use it to return from
	/// the eraser.
	/// </summary>
	private TerrainColor lastColor = TerrainColor.Blue;

	/// <summary>
	/// AddOwnedColors adds owned colours in this order. Balls are matched by their color field in
	/// GetColorBall, not by index, so this order need not match colorBallNames.
	/// </summary>
	private static readonly TerrainColor[] paletteColorsOrder = new TerrainColor[] { TerrainColor.Blue, TerrainColor.Green, TerrainColor.Brown, TerrainColor.Red, TerrainColor.Yellow, TerrainColor.Black };
	private static readonly string[] colorBallNames = new string[] { "HudBlue", "HudRed", "HudGreen", "HudYellow", "HudBrown", "HudBlack" };

	/// <summary>
	/// Colours whose balls the palette shows. Both GetNewColor and AddOwnedColors check Contains
	/// before adding, so no colour appears twice. Each colour needs a ball with that color, because
	/// the callers use GetColorBall's result without checking it.
	/// </summary>
	private List<TerrainColor> paletteColors = new List<TerrainColor>();
	private List<VD_HudColor> colorBalls;

	private PaletteState paletteState = PaletteState.Idle;
	/// <summary>
	/// Fraction of normalScale given to the palette body, from 0 to 1. ScalePalette moves it and
	/// UpdateScale applies it.
	/// </summary>
	private float currentScale = 1.0f;
	private float elapsedTimeChoosingColor;
	private bool autoFoldEnabled;
	private bool noMorePaintingsShown;

	/// <summary>
	/// Pulse added on top of the fold scale: currentAutoScalingScale swings between 0 and 1 and is
	/// multiplied by autoScalingFactor.
	/// </summary>
	private bool autoScaling;
	private float autoScalingFactor;
	private float autoScalingSpeed;
	private float targetAutoScalingScale;
	private float currentAutoScalingScale;

	private VD_BrushManager brushManager;
	private VD_PhysicsManager physicsManager;
	private VD_AudioManager audioManager;
	private VD_HudPaletteFastAccess fastAccess;
	private VD_HudPaletteResetLevel resetLevel;

	void Awake()
	{
		Instance = this;
	}

	#region init_methods
	public override void Initialize()
	{
		brushManager = VD_BrushManager.Instance;
		physicsManager = VD_PhysicsManager.Instance;
		audioManager = VD_AudioManager.Instance;
		fastAccess = VD_HudPaletteFastAccess.Instance;
		resetLevel = VD_HudPaletteResetLevel.Instance;

		colorBalls = new List<VD_HudColor>();
		for (int i = 0; i < colorBallNames.Length; i++)
		{
			colorBalls.Add(GameObject.Find(colorBallNames[i]).GetComponent(typeof(VD_HudColor)) as VD_HudColor);
		}

		// The palette starts folded, which matches Idle, the initial value of paletteState.
		GetComponent<MeshFilter>().sharedMesh = foldedMesh;

		base.Initialize();
	}

	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();

		// Colours the brush manager owns at this moment are listed before any ball can be shown.
		AddOwnedColors();

		// Balls, bar and buttons join the hud manager by name together with the palette, and
		// OnRemovedFromHudManager takes the same set away.
		for (int i = 0; i < colorBalls.Count; i++)
		{
			hudManager.AddHudElement(colorBalls[i].name);
		}
		hudManager.AddHudElement(VD_HudColorBarCounter.Instance.name);
		//the bar keeps its enabled state through resets (VD_HudColorBar.Reset): it comes enabled with the palette
		VD_HudColorBarCounter.Instance.Enable();
		hudManager.AddHudElement(fastAccess.name);
		hudManager.AddHudElement(resetLevel.name);
	}

	public override void OnRemovedFromHudManager()
	{
		for (int i = 0; i < colorBalls.Count; i++)
		{
			hudManager.RemoveHudElement(colorBalls[i].name);
		}
		hudManager.RemoveHudElement(VD_HudColorBarCounter.Instance.name);
		hudManager.RemoveHudElement(fastAccess.name);
		hudManager.RemoveHudElement(resetLevel.name);

		base.OnRemovedFromHudManager();
	}

	public override void Reset()
	{
		base.Reset();

		// A palette outside the hud manager is left as it is. One inside it drops the pulse and
		// returns to Idle at once, with no animation.
		if (isAddedToHudManager)
		{
			autoScaling = false;
			currentAutoScalingScale = 0.0f;
			ForceIdle();
		}
	}
	#endregion

	#region colors_methods
	public TerrainColor GetCurrentColor()
	{
		return choosenColor;
	}

	public TerrainColor GetLastColor()
	{
		return lastColor;
	}

	/// <summary>
	/// The colour is added only once. If the balls are showing, its ball grows in at once;
	/// otherwise it appears the next time ShowColorBalls runs.
	/// </summary>
	public void GetNewColor(TerrainColor color)
	{
		if (!paletteColors.Contains(color))
		{
			paletteColors.Add(color);

			if (paletteState == PaletteState.ShowColors || paletteState == PaletteState.ChoosingColor)
			{
				GetColorBall(color).Enable();
				GetColorBall(color).SetTargetScale(normalScale);
			}
		}
	}

	/// <summary>
	/// Drops colours added through GetNewColor that the brush manager does not own.
	/// </summary>
	public void ResetAddedPaletteColors()
	{
		paletteColors.Clear();
		AddOwnedColors();
	}

	//Colours whose event happened in the profile
	void AddOwnedColors()
	{
		for (int i = 0; i < paletteColorsOrder.Length; i++)
		{
			if (VD_BrushManager.Instance.HasBrushColor(paletteColorsOrder[i]) && !paletteColors.Contains(paletteColorsOrder[i]))
			{
				paletteColors.Add(paletteColorsOrder[i]);
			}
		}
	}

	/// <summary>
	/// Changes colour without going through the palette. It folds the palette only if the balls are
	/// out; a palette that is folding or unfolding keeps its animation.
	/// </summary>
	public void ActivateFastAccess(TerrainColor color)
	{
		SelectColor(color);
		physicsManager.FastAccessChangeColor(color);

		if (paletteState == PaletteState.ShowColors || paletteState == PaletteState.ChoosingColor)
		{
			Fold();
		}
	}

	void SelectColor(TerrainColor color)
	{
		brushManager.SetSelectedBrushColor(color);
		SetChoosenColor(color);
	}

	/// <summary>
	/// Example: choosing Black while Blue is chosen sets lastColor to Blue. Then choosing Red
	/// leaves lastColor as Blue, because the colour being replaced is Black. Choosing the same
	/// colour again leaves lastColor as it is.
	/// </summary>
	void SetChoosenColor(TerrainColor color)
	{
		if (choosenColor != TerrainColor.Black && choosenColor != color)
		{
			lastColor = choosenColor;
		}
		choosenColor = color;

		VD_HudColorBarCounter.Instance.SetTextureCounter(choosenColor, noMorePaintingsShown, true);
	}

	//The brush colour can also be set by the tutorials, the profile or a level reset
	void SyncChoosenColorWithBrush()
	{
		// Runs every frame before UpdateState, so the bar always shows the brush's colour.
		if (brushManager.GetSelectedBrushTerrainColor() != choosenColor)
		{
			SetChoosenColor(brushManager.GetSelectedBrushTerrainColor());
		}
	}

	public void SetRemainingPainting(float percRemainingPainting)
	{
		VD_HudColorBarCounter.Instance.SetRemainingPainting(choosenColor, percRemainingPainting);
	}

	public void ShowNoMorePaintingsLeft(bool show, bool forceUpdate)
	{
		noMorePaintingsShown = show;
		VD_HudColorBarCounter.Instance.SetTextureCounter(choosenColor, show, forceUpdate);
	}

	/// <summary>
	/// Linear search over the six balls. Returns null for a colour that has no ball.
	/// </summary>
	VD_HudColor GetColorBall(TerrainColor color)
	{
		for (int i = 0; i < colorBalls.Count; i++)
		{
			if (colorBalls[i].color == color)
			{
				return colorBalls[i];
			}
		}
		return null;
	}

	void ShowColorBalls()
	{
		for (int i = 0; i < paletteColors.Count; i++)
		{
			GetColorBall(paletteColors[i]).Enable();
			GetColorBall(paletteColors[i]).SetTargetScale(normalScale);
		}
	}

	void HideColorBalls()
	{
		for (int i = 0; i < paletteColors.Count; i++)
		{
			GetColorBall(paletteColors[i]).SetTargetScale(0.0f);
		}
	}

	/// <summary>
	/// Acts on every ball, not only the listed colours, and snaps them to 0 instead of letting them
	/// shrink.
	/// </summary>
	void DisableColorBalls()
	{
		for (int i = 0; i < colorBalls.Count; i++)
		{
			colorBalls[i].ForceScale(0.0f);
			colorBalls[i].Disable();
		}
	}

	/// <summary>
	/// Only balls of listed colours are checked. With no colours listed it returns true at once.
	/// </summary>
	bool HaveColorBallsFinishedChangingScale()
	{
		for (int i = 0; i < paletteColors.Count; i++)
		{
			if (!GetColorBall(paletteColors[i]).HasFinishedChangingScale())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The shrink speed applies only during HideColors; every other state gets the grow speed.
	/// </summary>
	public float GetCurrentGrowSpeed()
	{
		if (paletteState == PaletteState.HideColors)
		{
			return hideColorsGrowSpeed;
		}
		return showColorsGrowSpeed;
	}
	#endregion

	#region fold_methods
	public PaletteState GetPaletteState()
	{
		return paletteState;
	}

	public bool IsAnimationDone()
	{
		return paletteState == PaletteState.Idle || paletteState == PaletteState.ChoosingColor;
	}

	//Unfolds the palette
	public override void Hide()
	{
		Unfold();
	}

	//Folds the palette
	public override void Show()
	{
		Fold();
	}

	public void ForceOpenPalette()
	{
		Unfold();
	}

	public void AutoFoldPalette()
	{
		Fold();
	}

	public void SetEnableAutoFoldPalette(bool enable)
	{
		autoFoldEnabled = enable;
		elapsedTimeChoosingColor = 0.0f;
	}

	//With animation the folded palette grows in as if it were new, without it the palette is at rest at once
	public void SetShowFoldedPaletteState(bool withAnimation)
	{
		if (withAnimation)
		{
			SetPaletteMesh(foldedMesh);
			currentScale = 0.0f;
			DisableColorBalls();
			VD_HudColorBarCounter.Instance.ForceHide();
			ChangeState(PaletteState.ShowPaletteFolded);
		}
		else
		{
			ForceIdle();
		}
	}

	/// <summary>
	/// A palette with no colours never unfolds. Halfway through a fold it reverses:
	/// HidePaletteUnfolded grows back to ShowPaletteUnfolded and HideColors grows the balls back.
	/// States already unfolding or showing the balls are left alone.
	/// </summary>
	void Unfold()
	{
		if (paletteColors.Count == 0)
		{
			return;
		}

		switch (paletteState)
		{
			case PaletteState.Idle:
			case PaletteState.MovingToIdle:
			case PaletteState.ShowPaletteFolded:
				ChangeState(PaletteState.HidePaletteFolded);
				break;
			case PaletteState.HidePaletteUnfolded:
				ChangeState(PaletteState.ShowPaletteUnfolded);
				break;
			case PaletteState.HideColors:
				ChangeState(PaletteState.ShowColors);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// In HidePaletteFolded the folded mesh is still on, so the palette only grows back. Idle,
	/// MovingToIdle, ShowPaletteFolded and HidePaletteUnfolded are already folding or folded and
	/// are left alone.
	/// </summary>
	void Fold()
	{
		switch (paletteState)
		{
			case PaletteState.HidePaletteFolded:
				ChangeState(PaletteState.ShowPaletteFolded);
				break;
			case PaletteState.ShowPaletteUnfolded:
				ChangeState(PaletteState.HidePaletteUnfolded);
				break;
			case PaletteState.ShowColors:
			case PaletteState.ChoosingColor:
				ChangeState(PaletteState.HideColors);
				break;
			default:
				break;
		}
	}

	void ForceIdle()
	{
		SetPaletteMesh(foldedMesh);
		currentScale = 1.0f;
		DisableColorBalls();
		VD_HudColorBarCounter.Instance.ForceShow();
		ChangeState(PaletteState.Idle);
	}

	/// <summary>
	/// Recomputes meshDimensions and the hud quad from the new mesh, because the folded and
	/// unfolded meshes differ in size.
	/// </summary>
	void SetPaletteMesh(Mesh mesh)
	{
		GetComponent<MeshFilter>().sharedMesh = mesh;
		meshDimensions = CalculateMeshDimensions();
		RecalculateHudQuad();
	}

	/// <summary>
	/// Runs the entry work of the new state, then records it. Entering ChoosingColor restarts the
	/// auto-fold timer.
	/// </summary>
	void ChangeState(PaletteState newState)
	{
		switch (newState)
		{
			case PaletteState.HidePaletteFolded:
				VD_HudColorBarCounter.Instance.Hide();
				break;
			case PaletteState.ShowColors:
				ShowColorBalls();
				break;
			case PaletteState.ChoosingColor:
				elapsedTimeChoosingColor = 0.0f;
				break;
			case PaletteState.HideColors:
				HideColorBalls();
				break;
			case PaletteState.HidePaletteUnfolded:
				DisableColorBalls();
				break;
			case PaletteState.MovingToIdle:
				VD_HudColorBarCounter.Instance.Show();
				break;
			default:
				break;
		}

		paletteState = newState;
	}

	/// <summary>
	/// Takes at most one state step per frame. Example: with paletteScaleSpeed 8, each scale phase
	/// from 1 to 0 or back takes 0.125 s, so a full fold spends about 0.25 s on the palette body
	/// plus the ball and bar animations.
	/// </summary>
	void UpdateState()
	{
		switch (paletteState)
		{
			case PaletteState.HidePaletteFolded:
				if (ScalePalette(0.0f))
				{
					SetPaletteMesh(unfoldedMesh);
					ChangeState(PaletteState.ShowPaletteUnfolded);
				}
				break;
			case PaletteState.ShowPaletteUnfolded:
				if (ScalePalette(1.0f))
				{
					ChangeState(PaletteState.ShowColors);
				}
				break;
			case PaletteState.ShowColors:
				if (HaveColorBallsFinishedChangingScale())
				{
					ChangeState(PaletteState.ChoosingColor);
				}
				break;
			case PaletteState.ChoosingColor:
				if (autoFoldEnabled)
				{
					elapsedTimeChoosingColor += Time.deltaTime;
					if (elapsedTimeChoosingColor >= autoFoldTime)
					{
						// Goes through Fold, so ChoosingColor moves to HideColors as it would on a
						// touch.
						Fold();
					}
				}
				break;
			case PaletteState.HideColors:
				if (HaveColorBallsFinishedChangingScale())
				{
					ChangeState(PaletteState.HidePaletteUnfolded);
				}
				break;
			case PaletteState.HidePaletteUnfolded:
				if (ScalePalette(0.0f))
				{
					SetPaletteMesh(foldedMesh);
					ChangeState(PaletteState.ShowPaletteFolded);
				}
				break;
			case PaletteState.ShowPaletteFolded:
				if (ScalePalette(1.0f))
				{
					ChangeState(PaletteState.MovingToIdle);
				}
				break;
			case PaletteState.MovingToIdle:
				if (VD_HudColorBarCounter.Instance.IsAnimationDone())
				{
					ChangeState(PaletteState.Idle);
				}
				break;
			default:
				break;
		}
	}

	//Moves the palette scale towards target, returns true when reached
	bool ScalePalette(float target)
	{
		// The value is clamped to the target, so the exact comparison in the return is reached.
		// Example: at 0.9 with speed 8 and a 0.016 s frame, 0.9 + 0.128 is clamped to 1.0.
		if (currentScale < target)
		{
			currentScale = Mathf.Min(currentScale + paletteScaleSpeed * Time.deltaTime, target);
		}
		else if (currentScale > target)
		{
			currentScale = Mathf.Max(currentScale - paletteScaleSpeed * Time.deltaTime, target);
		}
		return currentScale == target;
	}
	#endregion

	#region auto_scaling_methods
	/// <summary>
	/// The pulse restarts from 0, rising, only when it was off. Calling again while it is on just
	/// changes its factor and speed. The bar receives the same values.
	/// </summary>
	public void SetAutoScaling(float autoScalingFactor, float autoScalingSpeed)
	{
		if (!autoScaling)
		{
			targetAutoScalingScale = 1.0f;
			currentAutoScalingScale = 0.0f;
		}

		autoScaling = true;

		this.autoScalingFactor = autoScalingFactor;
		this.autoScalingSpeed = autoScalingSpeed;

		VD_HudColorBarCounter.Instance.SetAutoScaling(autoScalingFactor, autoScalingSpeed);
	}

	public void DisableAutoScaling()
	{
		autoScaling = false;
		currentAutoScalingScale = 0.0f;

		VD_HudColorBarCounter.Instance.DisableAutoScaling();
	}

	/// <summary>
	/// Triangle wave. Example: with speed 2 the pulse rises from 0 to 1 in 0.5 s, snaps to 1, then
	/// falls back to 0. With normalScale 1, currentScale 1, pulse 0.5 and factor 0.2 the scale is
	/// 1.1.
	/// </summary>
	void UpdateScale()
	{
		if (autoScaling)
		{
			if (targetAutoScalingScale >= currentAutoScalingScale)
			{
				currentAutoScalingScale += Time.deltaTime * autoScalingSpeed;
				if (currentAutoScalingScale >= targetAutoScalingScale)
				{
					currentAutoScalingScale = 1.0f;
					targetAutoScalingScale = 0.0f;
				}
			}
			else
			{
				currentAutoScalingScale -= Time.deltaTime * autoScalingSpeed;
				if (currentAutoScalingScale <= targetAutoScalingScale)
				{
					currentAutoScalingScale = 0.0f;
					targetAutoScalingScale = 1.0f;
				}
			}
		}

		transform.localScale = Vector3.one * (normalScale * currentScale + currentAutoScalingScale * autoScalingFactor);
	}
	#endregion

	#region update_methods
	public override void ApplyHudElementEffects()
	{
		// Balls are checked before the palette body, and the return keeps one release from also
		// counting as a touch on the palette.
		if (paletteState == PaletteState.ShowColors || paletteState == PaletteState.ChoosingColor)
		{
			for (int i = 0; i < colorBalls.Count; i++)
			{
				if (colorBalls[i].isElementPressUpAndFingerReleased())
				{
					SelectColor(colorBalls[i].color);
					audioManager.PlayFx("Close_colors", gameObject);
					Fold();
					return;
				}
			}
		}

		// A touch on the palette body acts only in the two resting states; touches during an
		// animation are ignored.
		if (isElementPressUpAndFingerReleased())
		{
			if (paletteState == PaletteState.Idle)
			{
				audioManager.PlayFx("Open_colors", gameObject);
				Unfold();
			}
			else if (paletteState == PaletteState.ChoosingColor)
			{
				audioManager.PlayFx("Close_colors", gameObject);
				Fold();
			}
		}
	}

	public override void Update()
	{
		// Order matters: the colour is synced before the state steps, and the scale is set last
		// from the scale that step left.
		if (isAddedToHudManager)
		{
			SyncChoosenColorWithBrush();
			UpdateState();
			UpdateScale();
		}

		base.Update();
	}
	#endregion
}
