/*
 * Drives one falling colored box. Empieza tints the sprite for a TerrainColor, then either drops
 * the box under gravity at once or hangs it and moves it down in steps before gravity takes over.
 * While Idle, the first collision of any kind ends the fall. Hitting the player's physics kills
 * the player; anything else paints the terrain below in the box color, or erases paint for black.
 * The box then moves to Crash, which lasts until the crash animation finishes, and is then
 * Disactivated and hidden. Initialize looks up the audio, physics and player objects in the scene,
 * so a VD_LogicPlayerKlimeth must exist when it runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VD_LogicKlimethBox : VD_LogicWithGraphicsDisplacementController 
{
	public float downSpeed = 10.0f, waitTimeBetweenDowns = 1.5f;

	private VD_PhysicsMovable physics;
	private VD_Physics playerPhysics;
	private VD_GraphicsSprite sprite;
	private VD_AudioManager audioManager;

	private Renderer mBoxRenderer;
	private TerrainColor mColor;

	private VD_PhysicsManager physicsManager;
	private VD_LogicPlayerKlimeth mPlayer;
	/// <summary>
	/// Set by Empieza and read once by ChangeState(Idle), which clears it. When true, the stepped
	/// descent is skipped because gravity is already on.
	/// </summary>
	private bool forceFall;
	private int mPaintRun;

	public override void Initialize ()
	{
		audioManager = FindObjectOfType(typeof(VD_AudioManager)) as VD_AudioManager;
		physics = transform.GetComponentInChildren<VD_PhysicsMovable>();
		sprite = transform.GetComponentInChildren<VD_GraphicsSprite>();

		mBoxRenderer = transform.FindChild("BoxGraphics").renderer;

		mPlayer = FindObjectOfType(typeof(VD_LogicPlayerKlimeth)) as VD_LogicPlayerKlimeth;
		playerPhysics = mPlayer.GetComponentInChildren<VD_Physics>();

		physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;

		base.Initialize();
	}

	public override void Reset ()
	{
		physics.Disable();
		physics.affectedByGravity = false;
		mBoxRenderer.enabled = true;
		
		forceFall = false;
		
		base.Reset ();
	}

	public override void Pause ()
	{
		sprite.Pause();

		base.Pause ();
	}

	public override void Unpause ()
	{
		sprite.Unpause();

		base.Unpause ();
	}

	public void Empieza(TerrainColor aColor, bool forceFall)
	{
		this.forceFall = forceFall;
		
		if (forceFall)
		{
			physics.Enable();
			physics.SetVelocity(Vector3.zero);
			physics.affectedByGravity = true;
		}
		else
		{
			physics.Disable();
			physics.SetVelocity(Vector3.zero);
			physics.affectedByGravity = false;
		}
		physics.Reset();
		
		mBoxRenderer.enabled = true;
	
		ChangeState(LogicState.Idle);
		mColor = aColor;
		switch(mColor)
		{
		case TerrainColor.Blue:
			sprite.SetColor(new Color(0.11f, 0.55f, 0.69f, 0));
			break;
		case TerrainColor.Green:
			sprite.SetColor(new Color(0.2f, 0.33f, 0.11f, 0));
			break;
		case TerrainColor.Brown:
			sprite.SetColor(new Color(0.52f, 0.27f, 0.11f, 0));
			break;
		case TerrainColor.Red:
			sprite.SetColor(new Color(0.65f, 0.00f, 0.00f, 0));
			break;
		case TerrainColor.Yellow:
			sprite.SetColor(new Color(0.90f, 0.77f, 0.21f, 0));
			break;
		case TerrainColor.Black:
			sprite.SetColor(new Color(0.20f, 0.06f, 0.35f, 0));
			break;
		default:
			sprite.SetColor(new Color(0.28f, 0.75f, 0.86f, 0));
			break;
		}
	}

	public void Finish()
	{
		ChangeState(LogicState.Disactivated);
	}
	
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
		case LogicState.Spawn:
			break;
		case LogicState.Idle:
			// Checked only in Idle, so a box in Crash or Disactivated does not paint or kill
			// again.
			if(HasAnyCollision())
			{
				if(CheckCrashWithKlimeth())
				{
					mPlayer.KillIt();
				}
				else
				{
					PaintTerrain();
				}
				physics.Disable();
				return LogicState.Crash;
			}
			break;
		case LogicState.Crash:
			if(sprite.IsAnimationDone()){
				return LogicState.Disactivated;
			}
			break;
		case LogicState.Disactivated:
			break;
		default:
			break;
		}
		return currentState;
	}

	private bool CheckCrashWithKlimeth()
	{
		return physics.HasCollidedWithObject(playerPhysics);
	}

	
	private bool HasAnyCollision()
	{
		return physics.collisionInfo.HasAnyCollision();
	}

	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Spawn:
			sprite.SetAnimation("Crash", true);
			physics.Disable();
			physics.affectedByGravity = false;
			mBoxRenderer.enabled = false;
			FinishAllCoroutines();
			break;
		case LogicState.Idle:
			physics.Enable();
			physics.SetVelocity(Vector3.zero);
			sprite.SetAnimation("Idle");
			if (!forceFall)
			{
				// Hangs for 6 to 10 seconds' worth of descent steps; see StartPhysics.
				StartCoroutine ("StartPhysics", Random.value*4.0f + 6.0f);
			}
			forceFall = false;
			break;
		case LogicState.Crash:
			physics.Disable();
			audioManager.PlayFx("Mandakkar crash", GetFxGameObject());
			sprite.SetAnimation("Crash");
			// Stops the stepped descent so it no longer moves the transform after impact.
			StopCoroutine("StartPhysics");
			break;
		case LogicState.Disactivated:
			physics.Disable();
			mBoxRenderer.enabled = false;
			FinishAllCoroutines();
			break;
		default:
			break;
		}
		
		base.ChangeState(newState);
	}

	public void FinishAllCoroutines()
	{
		StopCoroutine("StartPhysics");
		StopCoroutine("PaintCoroutine");
		mPaintRun++;
	}

	public Renderer GetRenderer()
	{
		return mBoxRenderer;
	}

	private IEnumerator StartPhysics(float aTime)
	{
		// The step count is truncated: aTime 7.3 gives 7 steps of 50/7 ≈ 7.14 units each, 50 units
		// in total. At downSpeed 10, each step slides for about 0.71 s and then waits 1.5 - 0.71 ≈
		// 0.79 s. Every step therefore lasts waitTimeBetweenDowns when the slide is shorter than
		// that.
		int lContador =  (int)aTime;
		Vector3 lPosition = physics.transform.position;

		float lIncremento = 50.0f/lContador;

		for(int i=0; i<lContador; i++)
		{
			physics.transform.position = lPosition;
			float targetPos = lPosition.y - lIncremento;
			float timeDown = 0;
			while (lPosition.y > targetPos)
			{
				timeDown += Time.deltaTime;
				lPosition.y -= Time.deltaTime*downSpeed;
				physics.transform.position = lPosition;
				yield return null;
			}
			// The frame-sized moves overshoot the target slightly, so the position snaps back to
			// it exactly.
			lPosition.y = targetPos;
			physics.transform.position = lPosition;
			
			yield return new WaitForSeconds(waitTimeBetweenDowns - timeDown);
		}
		// After the last step, gravity takes over and the box falls freely until it collides.
		physics.Enable();
		physics.affectedByGravity = true;
		yield return null;
	}

	private void PaintTerrain()
	{
		// The paint origin is 10 units below the box's physics position.
		Vector3 lPosition = physics.transform.position-new Vector3(0, 10, 0);
		StartCoroutine(PaintCoroutine(lPosition, mColor));
	}
	
	IEnumerator PaintCoroutine(Vector3 aPosition, TerrainColor aColor)
	{
		if(aColor == TerrainColor.Black)
		{
			// Black clears paint instead of adding it. A 135 by 50 quad centered 20 units below
			// the origin removes both painted graphics and physics, and a paint particle marks the
			// spot just in front of the box on z.
			VD_Quad lQuad = new VD_Quad(new Vector3 (aPosition.x, aPosition.y - 20, aPosition.z), 135, 50);
			physicsManager.RemovePaintingsInsideQuad(RemovePaintingsMode.GraphicsAndPhysics, lQuad, false, false, -1.0f, this, true);
			
			gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter, new Vector3(lQuad.GetCenterPosition().x, lQuad.GetCenterPosition().y+10, transform.position.z-0.01f)
			                              , Quaternion.identity, 35, "Black");
		}
		else
		{
			int lContador = 0;
			int lRun = mPaintRun;
			// Grows five rays by one unit per pass: straight down, right, left and both downward
			// diagonals, for 20 passes. Pass 5, for example, paints at (0,-5), (5,0), (-5,0),
			// (5,-5) and (-5,-5) from the origin. Each pass waits at least one frame, so the
			// splash spreads over about 20 frames.
			while (lContador<20 && lRun == mPaintRun){
				physicsManager.PaintPoint(aPosition-new Vector3(0, lContador, 0), aColor, true);
				physicsManager.PaintPoint(aPosition+new Vector3(lContador, 0, 0), aColor, true);
				physicsManager.PaintPoint(aPosition-new Vector3(lContador, 0, 0), aColor, true);
				physicsManager.PaintPoint(aPosition+new Vector3(lContador, -lContador, 0), aColor, true);
				physicsManager.PaintPoint(aPosition-new Vector3(lContador, lContador, 0), aColor, true);
				
				yield return new WaitForSeconds(0.005f);
				lContador++;
			}
		}
	}
}
