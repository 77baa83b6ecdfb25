/*
 * Fog spawner that adds a _Blend value on top of the base alpha cycle. The value ping-pongs
 * between 0 and 1 at blendingSpeed per second. It is written to the fade-in, fade-out and moving
 * material of every entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class VD_SpawnerWithTextureTransition : VD_MovingFoggySpawner
{
	private float currentBlending;
	private bool blendingUp;

	public float blendingSpeed = 1.0f;
	public float minRelativeBlendingAmountPerFrame = 0.02f;

	public override void Reset()
	{
		base.Reset();
		currentBlending = 0;
		blendingUp = true;
	}

	protected override void UpdateMaterials()
	{
		base.UpdateMaterials();
		
		// Example: blendingSpeed 1 sweeps from 0 to 1 in one second, so a full round trip takes
		// two.
		float displacement = Time.deltaTime*blendingSpeed;
		if(blendingUp)
		{
			currentBlending += displacement;
			if(currentBlending>=1)
			{
				blendingUp = false;
				currentBlending = 1;
			}
		}
		else
		{
			currentBlending -= displacement;
			if(currentBlending<=0)
			{
				blendingUp = true;
				currentBlending = 0;
			}
		}

		UpdateMaterialsBlending(currentBlending);
	}

	private void UpdateMaterialsBlending(float perc)
	{
		foreach(KeyValuePair<Material,MovingFoggyMaterial> pair in fogMaterials)
		{
			// Writes the currentBlending field; the perc argument carries the same value.
			pair.Value.GetFadeIn().SetFloat("_Blend", currentBlending);
			pair.Value.GetFadeOut().SetFloat("_Blend", currentBlending);
			pair.Value.GetMoving().SetFloat("_Blend", currentBlending);
		}
	}
}
