using UnityEngine;

public class VD_Piston : VD_Logic
{
	/// <summary>
	/// Variables
	/// </summary>
	
	private float			timestopTotTop = 0;
	private float			timestopTotBottom = 0;
	public float TimestopTop = 0;
	public float TimestopBottom = 0.5f; //Time the piston will stop before returning back
	//The idea is that the piston will not stick around that long if the piston will not kill.
	public float						distance = 1280; //Distance the piston travels
	public float						spd = 2; //Speed the piston will travel at
	public bool							killingPiston = false;
	public float						pistonTime = 5;
	public float zPosition = -4.9f;
	
	[System.NonSerialized]
	public bool							stoppedTop = true; //Tells if the piston is in a stopped state
	
	private VD_Physics					phys;
	private bool						stoppedBot = false;
	private bool						returning = false;
	private Vector3						InitPos; //Holds the initial position
	public bool							horizontal = false;
	public bool							pistonSynchro = false; //As an array of piston, you want of the piston to not do as the others
	private float						currPistonTime; //For animation purpurse to force a piston to expand and return at a certain time
	
	private bool						firstFrame = true;
	
	public bool							isManaged = false;
	private bool						timeToMove = false;
	public VD_Node						nodeStop = null; //In some cases wherer the piston is not a prefab
	
	private VD_GraphicsSprite			dust1 = null;
	private VD_GraphicsSprite			dust2 = null;
	private Vector3						d1, d2;

	private VD_LogicTrigger				killTrigger = null;
	private VD_PhysicsTrigger			killTriggerPhysics = null;
	
	/// <summary>
	/// Init System.
	/// </summary>
	
	public override void Initialize ()
	{
		this.killTrigger = this.GetComponentInChildren<VD_LogicTrigger>();
		this.killTriggerPhysics = this.GetComponentInChildren<VD_PhysicsTrigger>();

		if(transform.parent.FindChild("Dust1") != null)
		{
			dust1 = transform.parent.FindChild("Dust1").GetComponent<VD_GraphicsSprite>();
			d1 = (transform.parent.FindChild("Dust1")).transform.position;
			
			if(nodeStop != null && !horizontal)
			{
				d1 = new Vector3(d1.x, nodeStop.transform.position.y+18, d1.z);
				transform.parent.FindChild("Dust1").transform.position = d1;
			}
			else if(nodeStop != null)
			{
				d1 = new Vector3(nodeStop.transform.position.x+18, d1.y, d1.z);
				transform.parent.FindChild("Dust1").transform.position = d1;
			}
		}
		
		if(transform.parent.FindChild("Dust2") != null)
		{
			dust2 = transform.parent.FindChild("Dust2").GetComponent<VD_GraphicsSprite>();
			d2 = (transform.parent.FindChild("Dust2")).transform.position;
			
			if(nodeStop != null && !horizontal)
			{
				d2 = new Vector3(d2.x, nodeStop.transform.position.y+18, d2.z);
				transform.parent.FindChild("Dust2").transform.position = d2;
			}
			else if(nodeStop != null)
			{
				d2 = new Vector3(nodeStop.transform.position.x+18, d2.y, d2.z);
				transform.parent.FindChild("Dust2").transform.position = d2;
			}
		}
		
		if(horizontal)
		{
			dust1 = null;
			dust2 = null;
		}

		this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.zPosition);
		this.InitPos = this.transform.position; //Gets the position where the pistons started
		phys = GetComponent(typeof(VD_Physics)) as VD_Physics; //Gets its own physics
		timestopTotBottom = TimestopBottom;
		timestopTotTop = TimestopTop;
		currPistonTime = pistonTime;
		
		
		base.Initialize();
		
		//In case the piston is not using a prefab
		if(nodeStop != null)
		{
			if(horizontal)
				distance = Mathf.Abs(transform.position.x - nodeStop.transform.position.x - phys.GetWidth() / 2f);
			else
				distance = Mathf.Abs(nodeStop.transform.position.y - transform.position.y - phys.GetHeight());
			
		}
	}
	
	/// <summary>
	/// Update of the Logic Update.
	/// </summary>
	/// <returns>
	/// Returns new State.
	/// </returns>
	
	protected override LogicState UpdateState ()
	{
		if(!horizontal)
		{
			if(this.killTrigger.IsActivated())
			{
				for(int i = 0; i < this.killTrigger.GetObjectsInsideTrigger().Count; i++)
				{
					this.killTrigger.GetObjectsInsideTrigger()[i].SendMessageUpwards("KillIt", Dying.Smashed, SendMessageOptions.DontRequireReceiver);
				}
			}
			
			this.killTriggerPhysics.MoveToPosition(this.transform.position);
		}
		
		if(firstFrame) //Needed to get postion at first frame instead of initialization since the node might be moved after Init
		{
			firstFrame = false;
			if(nodeStop != null)
			{
				if(horizontal)
					distance = Mathf.Abs(nodeStop.transform.position.x - (transform.position.x - phys.GetWidth() / 2f));
				else
					distance = Mathf.Abs(nodeStop.transform.position.y - (transform.position.y - phys.GetHeight() / 2f));
				
			}
		}
		
		switch(currentState)
		{
			case LogicState.PushUp:
				currPistonTime -= Time.deltaTime;
				
				if(horizontal)
				{
					transform.position = new Vector3( transform.position.x + distance * Time.deltaTime, transform.position.y, transform.position.z);
					if(transform.position.x > InitPos.x)
					{
						transform.position = new Vector3( InitPos.x, transform.position.y, transform.position.z);
						stoppedTop = true;
						stoppedBot = false;
						
						return LogicState.Idle;
					}
				}
				else
				{
					transform.position = new Vector3( transform.position.x, transform.position.y + distance * Time.deltaTime, transform.position.z);
					if(transform.position.y > InitPos.y)
					{
						transform.position = new Vector3( transform.position.x, InitPos.y, transform.position.z);
						stoppedTop = true;
						stoppedBot = false;
						
						return LogicState.Idle;
					}	
				}
				
				break;
			case LogicState.PushDown:
				currPistonTime -= Time.deltaTime;
				
				if(horizontal)
				{
					transform.position = new Vector3( transform.position.x - distance * Time.deltaTime, transform.position.y, transform.position.z);
					if(transform.position.x < InitPos.x - distance)
					{
						transform.position = new Vector3( InitPos.x - distance, transform.position.y, transform.position.z);
						stoppedTop = false;
						stoppedBot = true;
						
						if(dust1 != null && dust2 != null)
						{
							dust1.renderer.enabled = true;
							dust2.renderer.enabled = true;
							dust1.SetAnimation("smoke");
							dust2.SetAnimation("smoke", false);
						}
						
						if(gameWorldManager.PlayFx("Piston", this.GetFxGameObject()))
						{
							gameWorldManager.ActivateRamble(RambleType.Piston, true, true, 0.1f);
						}

						return LogicState.Idle;
					}
				}
				else
				{
					transform.position = new Vector3( transform.position.x, transform.position.y - distance * Time.deltaTime * spd, transform.position.z);
					if(transform.position.y < InitPos.y - distance)
					{
						transform.position = new Vector3( transform.position.x, InitPos.y - distance, transform.position.z);
						stoppedTop = false;
						stoppedBot = true;
						
						if(dust1 != null && dust2 != null)
						{
							dust1.renderer.enabled = true;
							dust2.renderer.enabled = true;
							dust1.SetAnimation("smoke");
							dust2.SetAnimation("smoke", false);
						}
						
						if(gameWorldManager.PlayFx("Piston", this.GetFxGameObject()))
						{
							gameWorldManager.ActivateRamble(RambleType.Piston, true, true, 0.1f);
						}

						return LogicState.Idle;
					}
				}
				
				break;
			case LogicState.Idle:
				currPistonTime -= Time.deltaTime;
				//Just wait if it stopped	
				if(!isManaged) //Manages its own time
				{
					if(stoppedBot)
					{
						timestopTotBottom -= Time.deltaTime;
						
						if(timestopTotBottom <= 0)
						{
							timestopTotBottom = TimestopBottom;
							if(returning)
							{
								returning = false;
								return LogicState.PushDown;
							}
							else
							{
								returning = true;
								return LogicState.PushUp;	
							}
						}
					}
					if(stoppedTop)
					{
						timestopTotTop -= Time.deltaTime;
						
						if(timestopTotTop <= 0 && currPistonTime <= 0)
						{
							currPistonTime = pistonTime;
							timestopTotTop = TimestopTop;
							if(returning)
							{
								returning = false;
								return LogicState.PushDown;
							}
							else
							{
								returning = true;
								return LogicState.PushUp;	
							}
						}
					}
				}
				else //The manager decides to move it {Pulse}
				{
					if(stoppedBot)
					{
						timestopTotBottom -= Time.deltaTime;
						
						if(timestopTotBottom <= 0)
						{
							timestopTotBottom = TimestopBottom;
							if(returning)
							{
								returning = false;
								return LogicState.PushDown;
							}
							else
							{
								returning = true;
								return LogicState.PushUp;	
							}
						}
					}
					if(stoppedTop && timeToMove)
					{
						timeToMove = false;
						if(returning)
						{
							returning = false;
							return LogicState.PushDown;
						}
						else
						{
							returning = true;
							return LogicState.PushUp;	
						}
					}
				}
				
				timeToMove = false;
				break;
			case LogicState.StickedLoop: //Needed when the piston is working outside a node
				TerrainColor col = HasArrivedToLimit( phys.GetCurrentTerrainPixel(), phys.GetHeight() );
				if(col != TerrainColor.Brown)
				{
					if(col != TerrainColor.Black)
					{
						stoppedTop = false;
						stoppedBot = true;
						return LogicState.Idle;
					}
				}
		
				break;
			
			default:
				break;
		}
		
		return currentState;
	}
	
	/// <summary>
	/// Change of state sub-function
	/// </summary>
	
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
			case LogicState.PushUp:
				break;
			case LogicState.PushDown:
				break;
			case LogicState.Idle:
				break;
			case LogicState.StickedLoop:
				break;
			default:
				break;
		}

		base.ChangeState (newState);
	}

	/// <summary>
	/// Pause EXT.
	/// </summary>
	public override void Pause ()
	{
		base.Pause ();
	}

	/// <summary>
	/// Unpause EXT.
	/// </summary>
	public override void Unpause ()
	{
		base.Unpause ();
	}
	
	/// <summary>
	/// Has Arrived To Limit Check.
	/// </summary>
	
	private TerrainColor HasArrivedToLimit(Vector2 oldTerrainPixel, float deltaHeight)
	{
		Vector2 terrainPixel = phys.GetCurrentTerrainPixel();
		
		VD_Terrain currentTerrain = phys.GetCurrentTerrain();
		
		TerrainColor currentColor = TerrainColor.White;
		
		if(currentTerrain != null && currentTerrain.IsReaded())
		{	
			if(horizontal)
			{
				int index = (int)(terrainPixel.x) - ((int)((phys.GetWidth() * 0.5f) * currentTerrain.worldToTerrainPixelFactor.x));
				int index2 = (int)(terrainPixel.y) + ((int)((phys.GetHeight() * 0.5f) * currentTerrain.worldToTerrainPixelFactor.y));
				currentColor = currentTerrain.terrainReader.GetTerrainColor(currentTerrain.terrainReader.CorrectX(index),currentTerrain.terrainReader.CorrectY(index2));
			}
			else
			{
				currentColor = currentTerrain.terrainReader.GetTerrainColor((int)(terrainPixel.x), (int)(terrainPixel.y));
			}
		}
		
		return currentColor;
	}
	
	/// <summary>
	/// Reset this instance.
	/// </summary>
	public override void Reset()
	{
		base.Reset ();
		
		transform.position = InitPos;
	}
	
	/// <summary>
	/// Applies the object effect.
	/// </summary>
	public void ApplyObjectEffect(VD_Collision o)
	{
		if(killingPiston)
		{
			VD_Logic logic = o.otherObject.GetComponent(typeof(VD_Logic)) as VD_Logic;
			if(!horizontal)
				logic.SendMessageUpwards("KillIt", Dying.Smashed, SendMessageOptions.DontRequireReceiver);
			else
				logic.SendMessageUpwards("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);

		}
		
		if(!killingPiston && !returning)
		{
			if(!horizontal)
			{
				if(o.direction == Direction.Floor) //Its comming from under as its going up
				{
					if(o.otherObject.collisionInfo.Floor.HasCollided() || o.otherObject.IsStickedNotFloor())
					{
						VD_Logic logic = o.otherObject.GetComponent(typeof(VD_Logic)) as VD_Logic;
						logic.SendMessageUpwards("KillIt", Dying.Smashed, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			else
			{
				if( (o.direction == Direction.Left && (o.otherObject.collisionInfo.Left.HasCollided() || o.otherObject.IsStickedNotFloor())) || //Coming from the left
				    (o.direction == Direction.Right && (o.otherObject.collisionInfo.Right.HasCollided()|| o.otherObject.IsStickedNotFloor())) ) //Coming from right
				{
					VD_Logic logic = o.otherObject.GetComponent(typeof(VD_Logic)) as VD_Logic;
					logic.SendMessageUpwards("KillIt", Dying.Normal, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	/// <summary>
	/// Pulse EXT, if player is close and they are not returning.
	/// </summary>
	public void Pulse()
	{
		if(stoppedTop)
			timeToMove = true;
	}
}
