/*
 * Extends the fading text with a custom shader material that blends in a scrolling alpha texture
 * and adds a gentle pulsing scale. UpdateEffects is called by every fade step and drives blend,
 * scroll and scale together, so their animation advances only when something calls it. Scaling a
 * TextMesh moves its edges around the anchor, so the position is shifted each time to keep the
 * text where it started. SetText measures the mesh size that this correction uses.
 */
using UnityEngine;

public class VD_TextDisplayWithEffects : VD_TextDisplay {

	/// <summary>
	/// The material must offer _Color, _BlendPercentage, _MainTex and an _AlphaBlendTex texture.
	/// </summary>
	public Material textMaterial;
	/// <summary>
	/// Scroll speeds of the alpha texture, chosen by alpha: the appearing speed at 0 and the idle
	/// speed at 1.
	/// </summary>
	public float offsetDisplacementSpeedIdle = 0.5f;
	public float offsetDisplacementSpeedAppearing = 0.5f;
	
	public bool scaling = true;
	public float scalingSpeed = 1.0f;
    /// <summary>
    /// Largest growth as a fraction of the initial scale; 0.05 means up to 5% larger.
    /// </summary>
    public float relativeScaling = 0.05f;
    /// <summary>
    /// Lower bound on the scaling step as a fraction of scalingSpeed per second; it only matters if
    /// set above 0.5, the smallest value the easing factor takes.
    /// </summary>
    public float minRelativeScalingAmountPerFrame = 0.05f;

    public float maxBlendingFactor = 0.8f;

    /// <summary>
    /// Depth the text is placed at in Initialize; the base class only moves texts below -9, so -5.6
    /// is kept.
    /// </summary>
    public float textDisplayZ = -5.6f;

    private float currentOffset;
    private float currentOffsetDisplacementSpeed;
    private float currentScaling;
    private bool scalingUp;
    private Vector3 initialScale;
    private Vector3 initialPosition;
    private Vector2 meshDimensions;

    public override void Initialize()
    {
        // textManager is needed by UpdateFontMaterial before base.Initialize would look it up.
        textManager = VD_TextManager.Instance;
        textMesh = transform.FindChild("Text").GetComponent(typeof(TextMesh)) as TextMesh;
        UpdateFontMaterial();
        textMesh.transform.position = new Vector3(textMesh.transform.position.x, textMesh.transform.position.y, textDisplayZ);
        // Scale and position are taken after the z change and form the rest pose the pulse works
        // from.
        initialScale = textMesh.transform.localScale;
        initialPosition = textMesh.transform.position;

        base.Initialize();
    }

    protected override void UpdateFontMaterial()
    {
        if (fontMaterialInstance != null)
        {
            Destroy(fontMaterialInstance);
        }
        textMesh.renderer.material = textMaterial;
        fontMaterialInstance = textMesh.renderer.material;
        fontMaterialInstance.SetTexture("_MainTex", textManager.GetSelectedLanguageFontTexture());
    }

    public override void Reset()
    {
        base.Reset();
        currentOffset = 0;
        currentScaling = 0;
        // Restarts the pulse from the initial scale, growing.
        scalingUp = true;
        UpdateEffects();
    }
	
	protected override void UpdateEffects()
    {
        col.a = currentA;
		textMesh.renderer.material.SetColor("_Color", col);
        // Blend follows alpha squared with a cap: alpha 0.5 gives 0.25, and alpha 1 gives the cap
        // of 0.8.
        textMesh.renderer.material.SetFloat("_BlendPercentage", Mathf.Min(maxBlendingFactor, currentA * currentA));
        if (currentA <= 1)
        {
            // At alpha 0.5 the scroll speed is halfway between the appearing and idle speeds.
            currentOffsetDisplacementSpeed = Mathf.Lerp(offsetDisplacementSpeedAppearing, offsetDisplacementSpeedIdle, currentA);
        }
        textMesh.renderer.material.SetTextureOffset("_AlphaBlendTex", new Vector2(currentOffset, 0));
        // The offset advances one frame's step on each call, so the calls from SetText and Reset
        // add extra steps; it wraps to stay in [0,1).
        currentOffset += Time.deltaTime * currentOffsetDisplacementSpeed;
        if (currentOffset >= 1)
        {
            currentOffset -= 1;
        }

        if (scaling)
        {
            textMesh.transform.localScale = currentScaling * relativeScaling * initialScale + initialScale;
            // f is 1 at the middle of the swing and 0 at either end, then remapped to 0.5..1. With
            // scalingSpeed 1 at 60 fps, the step is about 0.017 mid-swing and 0.008 at the ends.
            float f = 1.0f - Mathf.Abs(0.5f - currentScaling) * 2;
            f = f * 0.5f + 0.5f; // So that border of trajectory has more velocity, it starts to move faster before arriving the border and doesn't remains there so much...
            float amountPerFrame = Mathf.Max(Time.deltaTime * scalingSpeed * f, Time.deltaTime * scalingSpeed * minRelativeScalingAmountPerFrame);
            if (scalingUp)
            {
                currentScaling += amountPerFrame;
                if (currentScaling >= 1)
                {
                    scalingUp = false;
                    currentScaling = 1;
                }
            }
            else
            {
                currentScaling -= amountPerFrame;
                if (currentScaling <= 0)
                {
                    scalingUp = true;
                    currentScaling = 0;
                }
            }
            UpdatePositionDueToAnchorScaling(currentScaling);
        }
    }

    // Scaling from the textMesh.transform makes the anchor be different
    // But the position is the same. We need to update the position manually according to the anchor type
    private void UpdatePositionDueToAnchorScaling(float percScaling)
    {
        // Half the added width and height: with relativeScaling 0.05, a 10-unit-wide mesh at full
        // scale grows by 0.5, so the anchor moves 0.25 outward. This stays zero until SetText has
        // measured the mesh.
        Vector2 meshDimensionsScaledToBeAdded = new Vector2(percScaling * relativeScaling * meshDimensions.x * 0.5f, 
            percScaling * relativeScaling * meshDimensions.y * 0.5f);
        switch (textMesh.anchor)
        {
            case TextAnchor.LowerCenter:
                textMesh.transform.position = new Vector3(initialPosition.x, initialPosition.y - meshDimensionsScaledToBeAdded.y,
                    initialPosition.z);
                break;
            case TextAnchor.LowerLeft:
                textMesh.transform.position = new Vector3(initialPosition.x - meshDimensionsScaledToBeAdded.x, initialPosition.y - meshDimensionsScaledToBeAdded.y,
                    initialPosition.z);
                break;
            case TextAnchor.LowerRight:
                textMesh.transform.position = new Vector3(initialPosition.x + meshDimensionsScaledToBeAdded.x, initialPosition.y - meshDimensionsScaledToBeAdded.y,
                    initialPosition.z);
                break;
            case TextAnchor.MiddleCenter:
                // A centered anchor already grows evenly on all sides, so no shift is needed.
                break;
            case TextAnchor.MiddleLeft:
                textMesh.transform.position = new Vector3(initialPosition.x - meshDimensionsScaledToBeAdded.x, initialPosition.y,
                    initialPosition.z);
                break;
            case TextAnchor.MiddleRight:
                textMesh.transform.position = new Vector3(initialPosition.x + meshDimensionsScaledToBeAdded.x, initialPosition.y,
                    initialPosition.z);
                break;
            case TextAnchor.UpperCenter:
                textMesh.transform.position = new Vector3(initialPosition.x, initialPosition.y + meshDimensionsScaledToBeAdded.y,
                    initialPosition.z);
                break;
            case TextAnchor.UpperLeft:
                textMesh.transform.position = new Vector3(initialPosition.x - meshDimensionsScaledToBeAdded.x, initialPosition.y + meshDimensionsScaledToBeAdded.y,
                    initialPosition.z);
                break;
            case TextAnchor.UpperRight:
                textMesh.transform.position = new Vector3(initialPosition.x + meshDimensionsScaledToBeAdded.x, initialPosition.y + meshDimensionsScaledToBeAdded.y,
                    initialPosition.z);
                break;
            default:
                break;
        }
    }

    public override string SetText()
    {
        string txt = base.SetText();
        // HACK!!! ---> We update the font material because tex coords are different and well delete the TextMeshFont MATERIAL.
        UpdateFontMaterial();
        //HACK!! --> END

        meshDimensions = Vector2.zero;
        // World-space size of the rendered text at its current scale, used by the anchor
        // correction.
        meshDimensions.x = Mathf.Abs(textMesh.renderer.bounds.min.x - textMesh.renderer.bounds.max.x);
        meshDimensions.y = Mathf.Abs(textMesh.renderer.bounds.min.y - textMesh.renderer.bounds.max.y);

        UpdateEffects();

        return txt;
    }
}
