/*
 * A piston that, once its openers report open, moves along one axis until the terrain sampled by
 * its physics body is no longer White, then plays "FxPiston" and stops in Idle. Activated lasts
 * only one update: it runs the update hook, checks the openers, and moves on to PushDown, while
 * Disactivated waits for open. Reset returns the piston to the position saved in Initialize.
 * ApplyObjectEffect sends "KillIt" with Dying.Smashed to objects the piston hits.
 */
using UnityEngine;

public class VD_PistonTrap : VD_LogicActivableByTriggers {
	
	public bool killingPiston;
	
	public float zPosition = -4.9f;
	
	public float TimePush = 1;
	public float TimeReturning = 3;
	
	VD_Physics phys;
	
	bool returning;
	
	public float distance = 1280f;
	
	public bool horizontal;
	Vector3 InitPos;
	
	public override void Initialize() {
		
		// z is forced to zPosition before the start position is saved, so Reset also restores that
		// depth.
		transform.position = new Vector3(transform.position.x, transform.position.y, zPosition);
		
		InitPos = transform.position;
		phys = GetComponent(typeof(VD_Physics)) as VD_Physics;
		
		base.Initialize();
	}
	
	
	protected override LogicState UpdateState () {
		switch(currentState) {
			case LogicState.PushDown: 
			// Horizontal pistons move left at 1 unit per second, and vertical ones move down at 20
			// units per second.
			if (horizontal) {
				transform.position = new Vector3(transform.position.x - Time.deltaTime,transform.position.y, transform.position.z);
			}
			else {
				transform.position = new Vector3(transform.position.x,transform.position.y - Time.deltaTime * 20, transform.position.z);
			}
			
			// HasArrivedToLimit samples the terrain at phys's current pixel, and any color other
			// than White ends the push. A missing or unread terrain reports White, so the piston
			// keeps moving.
			TerrainColor tCol = HasArrivedToLimit(phys.GetCurrentTerrainPixel(), phys.GetHeight());
			if (tCol != TerrainColor.White) {
				gameWorldManager.PlayFx("FxPiston", GetFxGameObject());
				return LogicState.Idle;
			}
			break;
			
			case LogicState.Idle:
			break;
			
			// Activated returns PushDown in the same update, so motion begins on the following
			// frame.
			case LogicState.Activated: 
			if (!open) {
				return(LogicState.Disactivated);
			}
			OnUpdateActivated();
			CheckOpeners();
			return LogicState.PushDown;
			
			case LogicState.Disactivated:
			if (open) {
				return(LogicState.Activated);
			}
			CheckOpeners();
			break;
			
			default:
			break;
		}
		
		return currentState;
	}
	
	/// <summary>
	/// The state fields are set directly here instead of going through base.ChangeState.
	/// </summary>
	protected override void ChangeState(LogicState newState) {
		
		switch(newState) {
			case LogicState.Activated: OnActivated(); break;
			case LogicState.Disactivated: OnDisactivated(); break;
			
			case LogicState.PushDown:
			break;
			
			case LogicState.Idle:
			break;
			default: 
			Debug.Log("ERROR " + name + " State " + newState + "not recognized!"); 
			break;
		}
		
		this.newState = newState;
		
		currentState = newState;
	}
	
	public override void Pause() {
		base.Pause ();
	}
	
	public override void Unpause() {
		base.Unpause();
	}
	
	
	/// <summary>
	/// For horizontal pistons it samples the left edge at y plus half the height, in terrain
	/// pixels, after the reader corrects both coordinates. For example, pixel x 500, width 64 and
	/// factor 0.5 give leftX = 500 − 16 = 484. Vertical pistons sample the center pixel.
	/// </summary>
	TerrainColor HasArrivedToLimit(Vector2 oldTerrainPixel, float deltaHeight) {
		
		Vector2 newTerrainPixel;
		
		newTerrainPixel = phys.GetCurrentTerrainPixel();
		
		VD_Terrain terrain = phys.GetCurrentTerrain();
		if (terrain != null && terrain.IsReaded()) {
			if (horizontal == true) {
				int leftX = (int)newTerrainPixel.x - 
					(int)(phys.GetWidth() * 0.5f * terrain.worldToTerrainPixelFactor.x);
				int Y = (int)newTerrainPixel.y +  
					(int)(phys.GetHeight() * 0.5f * terrain.worldToTerrainPixelFactor.y);
				int correctedX = terrain.terrainReader.CorrectX(leftX);
				int correctedY = terrain.terrainReader.CorrectY(Y);
				return terrain.terrainReader.GetTerrainColor(correctedX,correctedY);
			}
			else {
				return terrain.terrainReader.GetTerrainColor(
					(int)newTerrainPixel.x,
					(int)newTerrainPixel.y);
			}
		}
		return TerrainColor.White;
	}
	
	public override void Reset()
	{
		base.Reset ();
		transform.position = InitPos;
	}
	
	
	
	public void ApplyObjectEffect(VD_Collision o) {
		
		// A killing piston kills whatever touches it, regardless of direction.
		if (killingPiston) {
			VD_Logic x= o.otherObject.GetComponent(typeof(VD_Logic)) as VD_Logic;
			x.SendMessageUpwards("KillIt",Dying.Smashed,SendMessageOptions.DontRequireReceiver);
		}
		// Otherwise a kill needs the object to be pinned: already collided on the struck side
		// (Floor for a vertical piston, Left or Right for a horizontal one) or stuck to a
		// non-floor surface.
		if (!killingPiston && !returning) {
			
			if (horizontal == false) {
				if (o.direction == Direction.Floor && (o.otherObject.collisionInfo.Floor.HasCollided() || o.otherObject.IsStickedNotFloor())) {
					VD_Logic x=o.otherObject.GetComponent(typeof(VD_Logic)) as VD_Logic;
					x.SendMessageUpwards("KillIt",Dying.Smashed,SendMessageOptions.DontRequireReceiver);
				}
			}
			else if (o.direction == Direction.Left && (o.otherObject.collisionInfo.Left.HasCollided() || o.otherObject.IsStickedNotFloor())) {
				VD_Logic x=o.otherObject.GetComponent(typeof(VD_Logic)) as VD_Logic;
				x.SendMessageUpwards("KillIt",Dying.Smashed,SendMessageOptions.DontRequireReceiver);
			}
			else if (o.direction == Direction.Right && (o.otherObject.collisionInfo.Right.HasCollided() || o.otherObject.IsStickedNotFloor())) {
				VD_Logic x=o.otherObject.GetComponent(typeof(VD_Logic)) as VD_Logic;
				x.SendMessageUpwards("KillIt",Dying.Smashed,SendMessageOptions.DontRequireReceiver);
				
			}
		}
	}
}
