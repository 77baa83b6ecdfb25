/*
 * Keeps a movable solid wall just past the right edge of the game view while the camera is in void
 * mode, and turns its physics off once the void sprite reports the end screen.
 */
using UnityEngine;

[RequireComponent(typeof(VD_PhysicsSolidMovable))]
public class VD_LogicVoidWall : VD_Logic
{
	protected VD_PhysicsSolidMovable	physics;
	private VD_GameCamera				gameCamera;
	private VD_LogicVoidSprite			voidSprite = null;
	
	private Vector3						initialPosition;
	
	public bool							isDestroyable = true;
	
	/// <summary>
	/// Initializations System.
	/// </summary>
	
	public override void Initialize ()
	{
		base.Initialize ();

		gameCamera = VD_GameCamera.Instance;
		// UpdatePosition reads this object, so a VD_LogicVoidSprite must exist when Initialize
		// runs.
		this.voidSprite = FindObjectOfType(typeof(VD_LogicVoidSprite)) as VD_LogicVoidSprite;
		this.physics = this.GetComponent<VD_PhysicsSolidMovable>();
		this.initialPosition = this.transform.position;
	}
	
	/// <summary>
	/// Reset Methods.
	/// </summary>
	
	public override void Reset ()
	{
		// Physics is turned back on only in void mode.
		if(gameCamera.GetCameraMode() == CameraMode.CameraVoid)
		{
			this.physics.Enable();
		}

		base.Reset ();	
	}
	
	public void ResetToInitialState()
	{
		base.Reset();
		this.transform.position = this.initialPosition;
	}
	
	/// <summary>
	/// State Methods.
	/// </summary>
	
	protected override LogicState UpdateState ()
	{
		if(gameCamera.GetCameraMode() == CameraMode.CameraVoid)
		{
			this.UpdatePosition();
		}

		return currentState;
	}
	
	public void UpdatePosition()
	{
		Vector3 pos;
		pos.y = gameCamera.transform.position.y;
		pos.z = this.transform.position.z;
		// Wall x = camera x + half the game width + half the wall's own width; camera x 0, game
		// width 1280 and width 64 give 672.
		pos.x = gameCamera.transform.position.x + VD_ConfigurationManager.GetInstance().GetGameSize().x * 0.5f + this.physics.quad.width * 0.5f;
		
		this.transform.position = pos;
		
		this.physics.MoveToPosition(pos);
		this.physics.Move();
		this.physics.UpdateControlVars();
		
		if(this.voidSprite.HasArrivedToEndScreen() &&
		   this.physics.IsEnabled())
		{
			physics.Disable();
		}
	}
}
