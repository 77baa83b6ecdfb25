/*
 * Drives a pair of light-spark sub-elements, hudLight and spark, as one focus marker. It registers
 * and unregisters them with the HUD manager alongside itself, places both at one point and
 * forwards show and hide calls to them. Each unpaused frame until ForceHide, LateUpdate takes the
 * color read from hudLight's shared material and writes it back into both shared materials with a
 * new alpha. That alpha is a random flicker, a fade to zero when supressAlpha is set, or a slow
 * pulse after finishedCutscene.
 */
using UnityEngine;

public class VD_HudFocusPointLightSpark : VD_HudElement 
{
	public static VD_HudFocusPointLightSpark Instance;
	private Vector3 focusPoint;
	public VD_HudLightSparkElement hudLight;
	public VD_HudLightSparkElement spark;
	/// <summary>
	/// Direction of the post-cutscene pulse; it flips at 0.5 and at 1.0.
	/// </summary>
	public bool alphaGrowingDown = true;
	public bool supressAlpha;
	public bool finishedCutscene;
	/// <summary>
	/// Only ForceHide sets this, and while it's true LateUpdate leaves both colors alone. Hide
	/// clears it, so the alpha animation keeps running during the fade-out.
	/// </summary>
	private bool isCompletelyHidden;
	private VD_GameWorldManager gameWorldManager;
	
	private void Awake()
	{
		Instance = this;
	}

	public override void Initialize()
	{
		base.Initialize();
		gameWorldManager = VD_GameWorldManager.Instance;
	}
	
	public override void Reset ()
	{
		base.Reset();
		ForceHide();
		supressAlpha = false;
	}
	
	public override void OnAddedToHudManager ()
	{
		hudManager.AddHudElement("HudLight");
		hudManager.AddHudElement("HudSpark");
		base.OnAddedToHudManager ();
	}
	
	public override void OnRemovedFromHudManager ()
	{
		hudManager.RemoveHudElement("HudLight");
		hudManager.RemoveHudElement("HudSpark");
		base.OnRemovedFromHudManager ();
	}
	
	public void SetFocusPoint(Vector2 relativePosition , float zDisplacement , HudAlignment alignment, VD_HudLightSparkElementParameters sparkParameters)
	{
		// Both sub-elements get the same parameters.
		SetFocusPoint(relativePosition , zDisplacement , alignment , sparkParameters , sparkParameters);
	}
	
	public void SetFocusPoint(Vector2 relativePosition , float zDisplacement , HudAlignment alignment, VD_HudLightSparkElementParameters sparkParameters , VD_HudLightSparkElementParameters lightParameters)
	{
		hudLight.alignment = alignment;
		spark.alignment = alignment;
		zOrder = zDisplacement;
		hudLight.zOrder = zDisplacement;
		// Offset by 0.01 so the spark and the light never sit at the same depth.
		spark.zOrder = zDisplacement - 0.01f;
		
		// Each element is placed at the point, given unit scale and re-based with
		// RecalculateInitialTransform before its transforms are computed; parameters are applied
		// last.
		hudLight.transform.position = new Vector3(relativePosition.x , relativePosition.y , 0.0f);
		hudLight.transform.localScale = Vector3.one;
		hudLight.RecalculateInitialTransform();
		hudLight.RecalculateTransforms();
		
		spark.transform.position = new Vector3(relativePosition.x , relativePosition.y , 0.0f);
		spark.transform.localScale = Vector3.one;
		spark.RecalculateInitialTransform();
		spark.RecalculateTransforms();
		hudLight.SetParameters(lightParameters);
		spark.SetParameters(sparkParameters);
	}
	
	public void UpdateFocusPosition(Vector2 relativePosition)
	{
		// Moves both elements to the new point; their parameters stay as set.
		hudLight.CalculateTransforms(Vector3.one , new Vector3(relativePosition.x , relativePosition.y , 0.0f));
		spark.CalculateTransforms(Vector3.one , new Vector3(relativePosition.x , relativePosition.y , 0.0f));
	}
	
	public override void OnInitializeLevel ()
	{
		base.OnInitializeLevel ();
		ForceHide();
	}
	
	//@Override
	public override void Show ()
	{
		hudLight.Show();
		spark.Show();
		isCompletelyHidden = false;
	}
	
	//@Override
	public override void Hide ()
	{
		hudLight.Hide();
		spark.Hide();
		isCompletelyHidden = false;
	}
	
	//@Override
	public override void ForceHide ()
	{
		hudLight.ForceHide();
		spark.ForceHide();
		isCompletelyHidden = true;
	}

	public void ForceShow()
	{
		hudLight.ForceShow();
		spark.ForceShow ();
		isCompletelyHidden = false;
	}

	//@Override
	public override void LateUpdate()
	{
		if (isAddedToHudManager && !gameWorldManager.IsPaused() && !isCompletelyHidden)
		{
			if (!finishedCutscene)
			{
				// Alpha is read from hudLight and written to both, so the spark follows the
				// light's color.
				Color auxColor = hudLight.renderer.sharedMaterial.GetColor("_Color");
				if (!supressAlpha)
				{
					// A random walk of up to ±0.3 per frame, clamped to [0.7, 1.0], gives the
					// flicker.
					auxColor.a += Random.Range(-0.3f, 0.3f);
					if (auxColor.a < 0.7f) auxColor.a = 0.7f;
					if (auxColor.a > 1.0f) auxColor.a = 1.0f;
				}
				else
				{
					// Fades at 0.85 per second: from 1.0 it reaches 0 in about 1.2 s and stays
					// there.
					auxColor.a -= Time.deltaTime * 0.85f;
					if (auxColor.a < 0.0f) auxColor.a = 0.0f;
				}

				// Writing to sharedMaterials changes the material for every renderer that uses it.
				hudLight.renderer.sharedMaterials[0].SetColor("_Color", auxColor);
				spark.renderer.sharedMaterials[0].SetColor("_Color", auxColor);
			}
			else
			{
				Color auxColor = hudLight.renderer.sharedMaterial.GetColor("_Color");
				if (alphaGrowingDown)
				{
					// The pulse moves 0.25 per second down to 0.5 and back up to 1.0, so each
					// half-cycle lasts 2 s.
					auxColor.a -= Time.deltaTime * 0.25f;
					if (auxColor.a < 0.5f)
					{
						auxColor.a = 0.5f;
						alphaGrowingDown = false;
					}
				}
				else
				{
					auxColor.a += Time.deltaTime * 0.25f;
					if (auxColor.a > 1.0f)
					{
						auxColor.a = 1.0f;
						alphaGrowingDown = true;
					}
				}
				
				hudLight.renderer.sharedMaterials[0].SetColor("_Color", auxColor);
				spark.renderer.sharedMaterials[0].SetColor("_Color", auxColor);
			}
		}
		
		base.LateUpdate ();
	}
}
