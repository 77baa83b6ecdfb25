/*
 * Leaves a paint trail behind a moving object. At most once per spawnTime seconds, when the object
 * has moved in x or y since the previous frame, it does one of two things: for the five paintable
 * colours it stamps a quad through the attached VD_TerrainPainter, and for any other colour it
 * spawns a black paint particle. Initialize must run first, because it builds the blending
 * materials handed to the painter and records the starting position. Setting startDisabling fades
 * the selected colour's material out over time. Enable deletes the paintings and restores the
 * starting alpha.
 */
using UnityEngine;

public class VD_Creator : VD_Logic
{
	/// <summary>
	/// Countdown in seconds to the next stamp; Reset and each stamp set it back to spawnTime.
	/// </summary>
	private float totSpawnTime;
	public float spawnTime = 0.05f;
	public GameObject paintHint;
	public TerrainColor tc = TerrainColor.Blue;
	protected VD_TerrainPainter terrainPainter;
	/// <summary>
	/// Position at the end of the previous UpdateState, compared with the current one to detect
	/// movement.
	/// </summary>
	private Vector3 old;
	/// <summary>
	/// No stamp is made while the object sits exactly at this position.
	/// </summary>
	public Vector3 initPos;

	/// <summary>
	/// Per-colour copies of the brush materials: mat11 Red, mat22 Blue, mat33 Brown, mat44 Yellow,
	/// mat55 Green. Each is switched to the blending shader in Initialize.
	/// </summary>
	private Material mat11;
	private Material mat22;
	private Material mat33;
	private Material mat44;
	private Material mat55;

	public bool startDisabling;
	public float decreaseFactor = 0.4f;
	/// <summary>
	/// Accumulated fade while disabling; it grows by deltaTime times decreaseFactor each frame and
	/// is clamped at 1 after the alpha is written.
	/// </summary>
	private float decreasedAmount;
	public float initialAlpha = 0.3f;
	public float paintingsZDisplacement = -2.0f;

	private VD_BrushManager brushManager;

	public override void Initialize()
	{
		terrainPainter = GetComponent<VD_TerrainPainter>();
		brushManager = VD_BrushManager.Instance;

		// new Material copies the brush material, so the later shader and colour changes leave the
		// brush manager's materials untouched.
		mat11 = new Material(brushManager.GetBrushFromColor(TerrainColor.Red).GetMaterial());
		mat22 = new Material(brushManager.GetBrushFromColor(TerrainColor.Blue).GetMaterial());
		mat33 = new Material(brushManager.GetBrushFromColor(TerrainColor.Brown).GetMaterial());
		mat44 = new Material(brushManager.GetBrushFromColor(TerrainColor.Yellow).GetMaterial());
		mat55 = new Material(brushManager.GetBrushFromColor(TerrainColor.Green).GetMaterial());

		Shader blendingShader = Shader.Find("BurnableBlending");
		mat11.shader = blendingShader;
		mat22.shader = blendingShader;
		mat33.shader = blendingShader;
		mat44.shader = blendingShader;
		mat55.shader = blendingShader;

		// _Color starts fully transparent; visibility is then driven through the alpha of
		// _MultiplyColor in SetColorToAllMaterials.
		mat11.SetColor("_Color", new Color(0,0,0,0));
		mat22.SetColor("_Color", new Color(0,0,0,0));
		mat33.SetColor("_Color", new Color(0,0,0,0));
		mat44.SetColor("_Color", new Color(0,0,0,0));
		mat55.SetColor("_Color", new Color(0,0,0,0));

		terrainPainter.InitializeTerrainPainter(brushManager, null, VD_PhysicsManager.Instance, brushManager.removingSpeed, brushManager.removingDistance, true, paintingsZDisplacement, paintHint, mat11, mat22, mat33, mat44, mat55);

		// Seeding old with the current position means the first update sees no movement and paints
		// nothing.
		old = transform.position;
		base.Initialize();
	}

	public override void Reset()
	{
		totSpawnTime = spawnTime;
		base.Reset();
	}

	protected override LogicState UpdateState()
	{
		if(gameObject.active)
		{
			// The timer runs down on every active frame, even when the object is still. At 30 fps
			// (0.033 s per frame) a spawnTime of 0.05 drops below zero on the second frame, and
			// the next moved frame stamps.
			totSpawnTime = totSpawnTime - Time.deltaTime;
			if(totSpawnTime<0)
			{
				// Only x and y are compared, so motion purely along z never paints.
				if(transform.position.x!=old.x || transform.position.y!=old.y)
				{
					if(initPos!=transform.position && !startDisabling)
					{
						// The five paintable colours go to the terrain painter; any other value
						// takes the particle branch.
						if(tc==TerrainColor.Blue || tc==TerrainColor.Brown || tc==TerrainColor.Green || tc==TerrainColor.Red || tc==TerrainColor.Yellow)
						{
							terrainPainter.PaintQuad(tc, true, transform.position);
							totSpawnTime = spawnTime;
							terrainPainter.ApplyChanges();
						}
						else
						{
							totSpawnTime = spawnTime;
							// Particle size lies between brushParticleSize minus
							// brushParticlesSizeRandomization and brushParticleSize itself.
							float size = brushManager.brushParticleSize - Random.value*brushManager.brushParticlesSizeRandomization;
							Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, Random.value*360));
							// Depth is the current brush z plus paintingsZDisplacement.
							gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter, new Vector3(transform.position.x, transform.position.y, brushManager.GetCurrentBrushZ(false)+paintingsZDisplacement), rotation, size, "Black");
						}
					}
				}
			}

			// Pins the material alpha at initialAlpha on every active frame until fading starts.
			if(!startDisabling)
			{
				SetColorToAllMaterials(initialAlpha);
			}
		}

		// Painter updates and position tracking run even when the object is inactive.
		terrainPainter.UpdatePaintings();
		old = transform.position;

		if(startDisabling)
		{
			// Example: with decreaseFactor 0.4 and initialAlpha 0.3, the written alpha reaches
			// zero after 0.3 / 0.4 = 0.75 s.
			decreasedAmount = decreasedAmount + Time.deltaTime*decreaseFactor;
			SetColorToAllMaterials(initialAlpha - decreasedAmount);
			if(decreasedAmount>=1)
			{
				decreasedAmount = 1;
			}
		}

		return currentState;
	}

	/// <summary>
	/// Only the material that matches tc is changed. Its _MultiplyColor keeps its rgb and gets the
	/// new alpha; other colours fall to default and change nothing.
	/// </summary>
	private void SetColorToAllMaterials(float alpha)
	{
		Color color = Color.white;
		switch(tc)
		{
		case TerrainColor.Blue:
			color = mat22.GetColor("_MultiplyColor");
			mat22.SetColor("_MultiplyColor", new Color(color.r, color.g, color.b, alpha));
			break;
		case TerrainColor.Brown:
			color = mat33.GetColor("_MultiplyColor");
			mat33.SetColor("_MultiplyColor", new Color(color.r, color.g, color.b, alpha));
			break;
		case TerrainColor.Yellow:
			color = mat44.GetColor("_MultiplyColor");
			mat44.SetColor("_MultiplyColor", new Color(color.r, color.g, color.b, alpha));
			break;
		case TerrainColor.Red:
			color = mat11.GetColor("_MultiplyColor");
			mat11.SetColor("_MultiplyColor", new Color(color.r, color.g, color.b, alpha));
			break;
		case TerrainColor.Green:
			color = mat55.GetColor("_MultiplyColor");
			mat55.SetColor("_MultiplyColor", new Color(color.r, color.g, color.b, alpha));
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Undoes disabling: clears the stamped paint, restores initialAlpha and zeroes the fade.
	/// </summary>
	public void Enable()
	{
		DeletePaintings();
		SetColorToAllMaterials(initialAlpha);
		decreasedAmount = 0;
		startDisabling = false;
	}

	public void DeletePaintings()
	{
		terrainPainter.DeletePaintings();
	}
}
