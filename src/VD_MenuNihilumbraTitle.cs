/*
 * Animates a title HUD element every frame. The blend percentage bounces between minAlpha and
 * maxAlpha, the "_AlphaBlendTex" texture offset scrolls horizontally and wraps, and, while scaling
 * is on, the size pulses between initialScale and initialScale times (1 + relativeScaling). Update
 * drives the effects only after initialization, and Reset restarts the cycle from its low point.
 */
using UnityEngine;

public class VD_MenuNihilumbraTitle : VD_HudElementTexturedWOScale {
	public bool scaling = true;
	public float scalingSpeed = 1.0f;
	float currentScaling = 0.0f;
	public float relativeScaling = 0.05f;
	bool scalingUp = false;
	public float minRelativeScalingAmountPerFrame = 0.05f;

	bool isAlphaUp = false;
	float currentA;
	public float minAlpha = 0.6f;
	public float maxAlpha = 0.8f;
	public float alphaSpeed;

	float currentOffset = 0;
	public float offsetDisplacementSpeed = 1.0f;

	public override void Update()	{
		if (!isInitialized) return;

		base.Update();

		UpdateEffects();
	}

	public override void Initialize() {
		base.Initialize();
		
		// Scaling is relative to the transform's scale at Initialize, so any scale set before this
		// call becomes the pulse's base size.
		initialScale = this.transform.localScale;
	}

	public override void Reset() {
		base.Reset();

		currentScaling = 0;
		currentA = minAlpha;
		isAlphaUp = true;
		scalingUp = true;

		// Pushes the restarted values to the material and transform at once instead of waiting for
		// the next Update.
		UpdateEffects();
	}

	protected void UpdateEffects() {
		// Handle alpha up/down
		if (!isAlphaUp) {
			currentA -= Time.deltaTime * alphaSpeed;
			if (currentA < minAlpha) {
				currentA = minAlpha;
				isAlphaUp = true;
			}
		} else {
			currentA += Time.deltaTime * alphaSpeed;
			if (currentA > maxAlpha) {
				currentA = maxAlpha;
				isAlphaUp = false;
			}
		}
		renderer.material.SetTextureOffset("_AlphaBlendTex", new Vector2(currentOffset, 0));
		renderer.material.SetFloat("_BlendPercentage", currentA);
		currentOffset = currentOffset + Time.deltaTime * offsetDisplacementSpeed;
		// Keeps the offset in [0, 1): for example, 0.98 plus a 0.05 step becomes 1.03 and then
		// 0.03.
		if (currentOffset >= 1) {
			currentOffset--;	
		}

		// Scaling up/down
		if (scaling) {
			// With relativeScaling 0.05, a currentScaling of 1 gives 1.05 times the initial scale,
			// and 0 gives exactly the initial scale.
			this.transform.localScale = currentScaling * relativeScaling * initialScale + initialScale;

			// Peaks at 1 when currentScaling is 0.5 and falls to 0 at either end. The next line
			// maps this to 0.5..1, so the pulse moves fastest mid-swing and at half speed at the
			// ends.
			float multiplier = 1.0f - Mathf.Abs(0.5f - currentScaling) * 2;
			multiplier = multiplier * 0.5f + 0.5f;

			// The floor only takes effect when minRelativeScalingAmountPerFrame is above 0.5,
			// because the eased multiplier never drops below 0.5.
			float currentRelativeScalingUp = Mathf.Max(Time.deltaTime * scalingSpeed * multiplier, Time.deltaTime * scalingSpeed * minRelativeScalingAmountPerFrame);

			if (scalingUp) {
				currentScaling += currentRelativeScalingUp;
				if (currentScaling >= 1) {
					scalingUp = false;
					currentScaling = 1;
				}
			} else {
				currentScaling -= currentRelativeScalingUp;
				if (currentScaling <= 0) {
					scalingUp = true;
					currentScaling = 0;
				}
			}
		}
	}
}
