/*
 * On each Update after initialization, sets the shared material colour of every direct child
 * MeshRenderer to black at alphaToGive; Reset picks a random frame on the sprite.
 */
using UnityEngine;

public class VD_ApplyMaterialChanges : VD_Logic 
{
	private VD_GraphicsSpriteWithMultipleAtlas sprite;

	public float alphaToGive = 0.5f;

	public override void Initialize()
	{
		base.Initialize();

		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
	}

	public override void Reset()
	{
		base.Reset();

		sprite.SetRandomFrame();
	}

	public override void Update()
	{
		if (!IsInitialized())
		{
			return;
		}
		base.Update();

		// Apply the alpha to the material of every child with a mesh renderer.
		for (int i = 0; i < transform.GetChildCount(); i++)
		{
			MeshRenderer m = transform.GetChild(i).GetComponent<MeshRenderer>();
			if (m != null)
			{
				// Writing to sharedMaterial changes the material for every renderer that uses it,
				// not only these children.
				m.sharedMaterial.SetColor("_Color", new Color(0, 0, 0, alphaToGive));
			}
		}
	}
}
