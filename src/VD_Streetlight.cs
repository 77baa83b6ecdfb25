/*
 * Flickers this object's material by random-walking the _Color alpha by up to ±0.2 per update and
 * clamping it to between 0.5 and 1.
 */
using UnityEngine;

public class VD_Streetlight : VD_Logic
{
	private Color proofColor;
	public float timeBetweenRays = 10.0f;
	private bool changing = true;

	public override void Initialize()
	{
		// renderer.material gives this renderer its own material instance, so the flicker does not
		// reach other objects sharing the asset.
		proofColor = renderer.material.GetColor("_Color");
		base.Initialize();
	}

	public override void Reset()
	{
		base.Reset();
	}

	protected override LogicState UpdateState()
	{
		if(changing)
		{
			proofColor.a = proofColor.a + Random.Range(-0.2f,0.2f);
			if(proofColor.a>1)
			{
				proofColor.a = 1;
			}
			if(proofColor.a<=0.5f)
			{
				proofColor.a = 0.5f;
			}
			renderer.material.SetColor("_Color", proofColor);
		}

		return currentState;
	}
}
