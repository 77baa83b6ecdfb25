/*
 * Drives the void hazard of camera-void mode through a state machine and scrolls the camera along
 * the screen centers sorted by x. InitVoid lets the Disactivated state move to Idle. VoidStart
 * then slides the sprite in by raising currentPositionOffset from -spriteSizeX up to
 * initialPositionOffset, VoidStartToChase ramps the camera speed, Chase holds it, and
 * VoidEatScreen pushes the offset out to the game width. GetNextCameraPosition moves the camera
 * toward the current screen center and steps on to the next one; past the last center it sets
 * endLevel, which is one of the triggers for eating the screen. UpdatePosition and
 * UpdateKillTriggerPosition place the sprite and its kill trigger relative to the camera.
 */
using UnityEngine;

[RequireComponent (typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicVoidSprite : VD_Logic
{
	/// <summary>
	/// Variables.
	/// </summary>

	private VD_GraphicsSpriteWithMultipleAtlas		sprite;
	private VD_PhysicsTrigger						physicsTrigger;
	private VD_LogicChangeLevel[]					changeLevels;

	public float								displacement = 50;

	public float								voidCameraSpeed = 50;
	public float								startVoidSpeed = 70;
	public float								voidStartToChaseSpeed = 40;
	public float								voidChangeToEatScreenSpeed = 30;
	public float								voidEatScreenSpeed = 150;
	public float								voidPhysicsXOffset = 20;

	public float								zPosition = -9.5f;
	
	private Vector3								voidMoveDirection;
	/// <summary>
	/// Index into VD_ScreenManager.screenCentersSortedByX of the center the camera is heading for;
	/// GetNextCameraPosition may push it to Count for one step before clamping it back to Count -
	/// 1.
	/// </summary>
	private int									currentVoidMoveScreenCenter;
	private float								currentVoidCameraSpeed = 0;
	private Vector3								targetCamPos;
	private float								spriteSizeX;
	/// <summary>
	/// Horizontal shift added to the sprite by UpdatePosition: -spriteSizeX is where the start
	/// slide begins, initialPositionOffset is the resting chase place, and it grows up to the game
	/// width while eating the screen.
	/// </summary>
	private float								currentPositionOffset = 0;
	private bool								initVoid = false;
	
	public float								initialPositionOffset;
	
	private bool								hasDoneVoidStart = false;
	private VD_MagentaBackgroundMoving			magentaBackground1;

	private bool								bornSpeedModeActivated = false;

	private bool								forceEatScreen = false;

	private bool								isPaused = false;

	public bool									isDestroyable = true;

	/// <summary>
	/// UpdateState skips any frame whose Time.deltaTime exceeds this, so one long frame cannot make
	/// offsets or speeds jump.
	/// </summary>
	public float								maxUpdateTime = 0.2f;
	
	private Vector3								initialPosition;
	
	private bool								endLevel = false;
	
	/// <summary>
	/// Reset Methods.
	/// </summary>

	public void ResetToInitialState()
	{
		// Returns to the stored initialPosition and clears the start and born-speed flags, so the
		// next Idle goes through VoidStart again; forceEatScreen, initVoid and endLevel are left
		// as they are.
		base.Reset();
		this.transform.position = this.initialPosition;
		this.hasDoneVoidStart = false;
		this.bornSpeedModeActivated = false;
	}

	public override void Reset()
	{
		base.Reset();
		forceEatScreen = false;
		
		// The camera is moved back to the checkpoint respawn x only in void mode; once the start
		// slide has been done, the sprite is placed with offset 0.
		if(VD_GameCamera.Instance.GetCameraMode() == CameraMode.CameraVoid)
		{
			ResetToPositionX(gameWorldManager.GetCurrentCheckPointRespawnPosition().x);
			
			if(hasDoneVoidStart)
			{
				this.currentPositionOffset = 0;
				this.UpdatePosition();
			}
		}
		
		// Keeps the magenta background 0.05 below the sprite's zPosition in depth.
		this.magentaBackground1.transform.position = new Vector3(this.magentaBackground1.transform.position.x, this.magentaBackground1.transform.position.y, this.zPosition - 0.05f);

		this.SetChaseSpeedEqualToBornMaxWalkSpeed(false);
		// Clearing initVoid makes a Disactivated void wait for another InitVoid call.
		this.initVoid = false;
		
		this.UpdateResolution();
		this.endLevel = false;
	}
	
	/// <summary>
	/// Resolution Methods.
	/// </summary>
	
	public void UpdateResolution()
	{
		VD_GameCamera gameCamera = VD_GameCamera.Instance;
		this.SetSpriteSize();
		
		// The current position becomes the new initialPosition, which ResetToInitialState later
		// restores.
		this.initialPosition = this.transform.position;
		
		// Half of the extra width of the real game size over the basic size; a game width of 1280
		// and a basic width of 1024 give (1280 - 1024) * 0.5 = 128.
		this.initialPositionOffset =  (VD_ConfigurationManager.GetInstance().GetGameSize().x - VD_ConfigurationManager.GetInstance().GetBasicGameSize().x) * 0.5f;
		
		// Moves the camera one step; in VoidStartToChase or Chase this also advances it and may
		// change the target center.
		VD_GameCamera.Instance.transform.position = this.GetNextCameraPosition();
		Vector3 center = VD_ScreenManager.Instance.CalculateScreenByPosition( gameCamera.transform.position, true ).GetCameraCenter();
		
		// On the first center the camera snaps to that screen's center y and is kept no further
		// left than its center x.
		if ( this.currentVoidMoveScreenCenter == 0 )
		{
			gameCamera.ForceCameraPos( new Vector3( Mathf.Max( gameCamera.transform.position.x, center.x ), center.y, gameCamera.cameraZ ) );
		}

		// Restores the offset for the current state after the resolution change: before the start
		// slide it goes back to -spriteSizeX, in VoidStart it is capped at the new
		// initialPositionOffset, and the eat-screen states keep their running value.
		switch(currentState)
		{
			case LogicState.Disactivated:
				currentPositionOffset = -spriteSizeX;
				break;
			case LogicState.Idle:
				if(!hasDoneVoidStart)
				{
					currentPositionOffset = -spriteSizeX;
				}
				else
				{
					currentPositionOffset = initialPositionOffset;
				}
				break;
			case LogicState.VoidStart:
				if(currentPositionOffset >= initialPositionOffset)
				{
					currentPositionOffset = initialPositionOffset;
				}
				break;
			case LogicState.VoidStartToChase:
				currentPositionOffset = initialPositionOffset;
				break;
			case LogicState.Chase:
				currentPositionOffset =  initialPositionOffset;
				break;
			case LogicState.VoidEatScreen:
				break;
			case LogicState.VoidEatScreenEnded:
				break;
			default:
				break;
		}

		// Re-aims at the current center because the camera was moved above.
		if(gameCamera.GetCameraMode() == CameraMode.CameraVoid)
		{
			SetVoidMoveDirection(VD_ScreenManager.Instance.screenCentersSortedByX[currentVoidMoveScreenCenter]);
			this.UpdatePosition();
		}
	}

	/// <summary>
	/// Initializations System.
	/// </summary>
	
	public override void Initialize()
	{
		base.Initialize();
		hasDoneVoidStart = false;
		
		physicsTrigger = GetComponentInChildren<VD_PhysicsTrigger>();
		sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		
		this.sprite.transform.position = new Vector3(this.sprite.transform.position.x, this.sprite.transform.position.y, this.zPosition);

		// The child must be named VoidBackgroundMagentaFront; Reset later moves it in depth.
		this.magentaBackground1 = this.transform.FindChild("VoidBackgroundMagentaFront").GetComponent<VD_MagentaBackgroundMoving>();
		
		// The VD_LogicChangeLevel objects that exist now are cached for IsLoadingLevel; objects
		// created later are not seen.
		object[] obj = FindObjectsOfType(typeof(VD_LogicChangeLevel));
		this.changeLevels = new VD_LogicChangeLevel[obj.Length];
		
		int i = 0;
		foreach(object o in obj)
		{
			this.changeLevels[i] = (VD_LogicChangeLevel)o;
			
			i++;
		}
		
		this.currentVoidMoveScreenCenter = 0;
		
		this.SetSpriteSize();
	}

	private void SetSpriteSize()
	{
		// Each child with a PackedSprite has its draw offset set to -screenWidthFactorInPixels
		// plus half its width, e.g. a factor of 640 and a width of 512 give -640 + 256 = -384;
		// with several such children, the last one's width ends up in spriteSizeX.
		for(int i = 0; i < this.transform.GetChildCount(); i++)
		{
			PackedSprite sprite = this.transform.GetChild(i).GetComponent<PackedSprite>();
			if(sprite != null)
			{
				sprite.offset.x = -VD_ScreenManager.Instance.screenWidthFactorInPixels + sprite.width * 0.5f;
				this.spriteSizeX = sprite.width;
			}
		}
	}

	/// <summary>
	/// When true, Chase ramps the camera speed up to the born's default maximum x velocity instead
	/// of settling at voidCameraSpeed.
	/// </summary>
	public void SetChaseSpeedEqualToBornMaxWalkSpeed(bool activated)
	{
		this.bornSpeedModeActivated = activated;
	}

	private bool IsLoadingLevel()
	{
		// True if any cached change-level object is loading; with none cached it is false.
		for(int i = 0; i < this.changeLevels.Length; i++)
		{
			if(this.changeLevels[i].IsLoadingLevel())
			{
				return true;
			}
		}

		return false;
	}

	public bool HasArrivedToEndScreen()
	{
		return this.endLevel;
	}

	/// <summary>
	/// Aims voidMoveDirection from the camera toward p in x and y only and normalizes it; if the
	/// camera already sits on p, Unity's Normalize leaves a zero vector.
	/// </summary>
	private void SetVoidMoveDirection(Vector3 p)
	{
		VD_GameCamera gameCamera = VD_GameCamera.Instance;
		targetCamPos = p;
		voidMoveDirection.x = p.x - gameCamera.transform.position.x;
		voidMoveDirection.y = p.y - gameCamera.transform.position.y;
		voidMoveDirection.z = 0;
		
		voidMoveDirection.Normalize();
	}
	
	public void SetVoidScreenCenter()
	{
		this.currentVoidMoveScreenCenter = Mathf.Min(CalculateCurrentVoidScreenCenter(), VD_ScreenManager.Instance.screenCentersSortedByX.Count - 1);
	}
	
	/// <summary>
	/// Returns the first index whose center x is at or to the right of the camera x; e.g. centers
	/// at 0, 1024 and 2048 with the camera at 1500 give 2, and a camera past 2048 gives Count,
	/// which SetVoidScreenCenter clamps to 2.
	/// </summary>
	private int CalculateCurrentVoidScreenCenter()
	{
		VD_GameCamera gameCamera = VD_GameCamera.Instance;
		int screen = VD_ScreenManager.Instance.screenCentersSortedByX.Count;
		bool found = false;
		for(int i = 0; i < VD_ScreenManager.Instance.screenCentersSortedByX.Count && !found; i++)
		{
			if(VD_ScreenManager.Instance.screenCentersSortedByX[i].x >= gameCamera.transform.position.x)
			{
				found = true;
				screen = i;
			}
		}
		
		return screen;
	}
	
	public Vector3 GetNextCameraPosition()
	{
		VD_GameCamera gameCamera = VD_GameCamera.Instance;
		Vector3 cameraPos = VD_GameCamera.Instance.transform.position;
		
		// With canUpdate false the camera position is returned unchanged.
		if(this.canUpdate)
		{
			cameraPos = VD_GameCamera.Instance.transform.position;
			if(currentVoidMoveScreenCenter < VD_ScreenManager.Instance.screenCentersSortedByX.Count)
			{
				if(currentState == LogicState.VoidStartToChase || currentState == LogicState.Chase)
				{
					// The camera moves only in VoidStartToChase and Chase, by deltaTime * speed
					// along the unit direction.
					cameraPos += Time.deltaTime * voidMoveDirection * currentVoidCameraSpeed;
				}
				
				// The target counts as reached when the camera sits exactly on it or has passed it
				// along any axis it was moving on; the test uses the camera position from before
				// this frame's step.
				if((gameCamera.transform.position.y == targetCamPos.y && gameCamera.transform.position.x == targetCamPos.x) ||
					(voidMoveDirection.y > 0 && gameCamera.transform.position.y > targetCamPos.y) ||
				   	(voidMoveDirection.y < 0 && gameCamera.transform.position.y < targetCamPos.y) ||
				   	(voidMoveDirection.x > 0 && gameCamera.transform.position.x > targetCamPos.x) ||
				    (voidMoveDirection.x < 0 && gameCamera.transform.position.x < targetCamPos.x))
				{
		
					currentVoidMoveScreenCenter++;
					if(currentVoidMoveScreenCenter < VD_ScreenManager.Instance.screenCentersSortedByX.Count)
					{
						SetVoidMoveDirection(VD_ScreenManager.Instance.screenCentersSortedByX[currentVoidMoveScreenCenter]);
					}
					else
					{
						// Past the last center the index is held on it and endLevel is set, which
						// ChangeToVoidEatScreenState treats as a reason to eat the screen.
						this.currentVoidMoveScreenCenter = VD_ScreenManager.Instance.screenCentersSortedByX.Count - 1;
						this.endLevel = true;
					}
				}
			}
		}
		
		return cameraPos;
	}
	
	/// <summary>
	/// Only the target chase speed changes; in Chase a lower current speed jumps to it at once and
	/// a higher one decays toward it.
	/// </summary>
	public void SetSpeed(float newSpeed)
	{
		voidCameraSpeed = newSpeed;
	}
	
	/// <summary>
	/// Calls Initialize first when needed, so this can be the first call on the object.
	/// </summary>
	public void ResetToPositionX(float x)
	{
		if(!this.IsInitialized())
		{
			this.Initialize();
		}
		
		VD_GameCamera gameCamera = VD_GameCamera.Instance;
		
		// The camera is put at x on the sprite's own y before the center is chosen, because both
		// that choice and the direction use the camera position.
		gameCamera.ForceCameraPos( new Vector3( x, this.transform.position.y, gameCamera.cameraZ ) );
		
		this.SetVoidScreenCenter();
		
		this.SetVoidMoveDirection(VD_ScreenManager.Instance.screenCentersSortedByX[currentVoidMoveScreenCenter]);
		
		sprite.Initialize();
		sprite.SetAnimation("Idle");
		
		this.UpdatePosition();
		this.UpdateKillTriggerPosition();

		// Afterwards the camera y snaps to the center of the screen holding it, and on the first
		// center x is kept no further left than that center.
		Vector3 center = VD_ScreenManager.Instance.CalculateScreenByPosition( gameCamera.transform.position, true ).GetCameraCenter();
		
		if ( this.currentVoidMoveScreenCenter == 0 )
		{
			gameCamera.ForceCameraPos( new Vector3( Mathf.Max( VD_GameCamera.Instance.transform.position.x, center.x ), center.y, gameCamera.cameraZ ) );
		}
		else
		{
			gameCamera.ForceCameraPos( new Vector3( gameCamera.transform.position.x, center.y, gameCamera.cameraZ ) );
		}
	}
	
	public void UpdatePosition()
	{
		VD_GameCamera gameCamera = VD_GameCamera.Instance;
		
		Vector3 newPosition;
		newPosition.y = gameCamera.transform.position.y;
		newPosition.z = this.transform.position.z;
		// Sprite x = camera x + basic width - half the game width, then the offset is added;
		// camera x 0, basic width 1024, game width 1280 and offset 128 give 0 + 1024 - 640 + 128 =
		// 512.
		newPosition.x = gameCamera.transform.position.x + VD_ConfigurationManager.GetInstance().GetBasicGameSize().x - VD_ConfigurationManager.GetInstance().GetGameSize().x * 0.5f;
		
		this.transform.position = newPosition;
		this.transform.position = new Vector3(this.transform.position.x + this.currentPositionOffset, this.transform.position.y, this.transform.position.z);
	}
	
	/// <summary>
	/// One-shot request; entering VoidEatScreen clears it.
	/// </summary>
	public void ForceEatScreen()
	{
		this.forceEatScreen = true;
	}
	
	/// <summary>
	/// Any one of these starts eating the screen: no born, a born that is dying, falling to death
	/// or deactivated, the end screen reached, a forced request, or a level load in progress.
	/// </summary>
	protected virtual bool ChangeToVoidEatScreenState()
	{
		return gameWorldManager.GetBorn() == null ||
			   gameWorldManager.GetBorn().GetCurrentState() == LogicState.Die ||
				gameWorldManager.GetBorn().GetCurrentState() == LogicState.DieByFalling ||
				gameWorldManager.GetBorn().GetCurrentState() == LogicState.Disactivated ||
				this.HasArrivedToEndScreen() ||
				this.forceEatScreen ||
				this.IsLoadingLevel();
	}
	
	private void UpdateKillTriggerPosition()
	{
		// The trigger goes 1.5 screen-width factors to the left of the sprite plus
		// voidPhysicsXOffset; sprite x 512, factor 640 and offset 20 give 512 - 960 + 20 = -428.
		this.physicsTrigger.MoveToPosition(new Vector3(this.transform.position.x - VD_ScreenManager.Instance.screenWidthFactorInPixels * 1.5f + this.voidPhysicsXOffset, this.transform.position.y, this.transform.position.z));
		this.physicsTrigger.Move();
		this.physicsTrigger.UpdateControlVars();
	}

	public void InitVoid()
	{
		this.initVoid = true;
	}
	
	/// <summary>
	/// State Methods
	/// </summary>
	
	protected override LogicState UpdateState()
	{
		VD_GameCamera gameCamera = VD_GameCamera.Instance;
		// Outside void mode the state never changes here.
		if(gameCamera.GetCameraMode() == CameraMode.CameraVoid)
		{
			if(Time.deltaTime <= maxUpdateTime)
			{
				this.UpdateKillTriggerPosition();

				switch(currentState)
				{
					case LogicState.Disactivated:
						if(initVoid)
						{
							return LogicState.Idle;
						}
						break;
					case LogicState.Idle:
						// After a reset that follows a finished start slide, Idle skips VoidStart
						// and goes straight to the chase ramp at the resting offset.
						if(!hasDoneVoidStart)
						{
							this.UpdatePosition();

							return LogicState.VoidStart;
						}
						else
						{
							currentPositionOffset = initialPositionOffset;
							this.UpdatePosition();
							return LogicState.VoidStartToChase;
						}
					case LogicState.VoidStart:
						this.UpdatePosition();
						
						// The offset grows at startVoidSpeed; with spriteSizeX 512,
						// initialPositionOffset 128 and speed 70, the slide from -512 to 128 takes
						// about 9.1 seconds.
						currentPositionOffset += Time.deltaTime * startVoidSpeed;
						
						if(ChangeToVoidEatScreenState())
						{
							return LogicState.VoidEatScreen;
						}
						else if(currentPositionOffset >= initialPositionOffset)
						{
							currentPositionOffset = initialPositionOffset;
							
							return LogicState.VoidStartToChase;	
						}
						break;
					case LogicState.VoidStartToChase:
						this.UpdatePosition();
						
						// Camera speed ramps up from 0 at voidStartToChaseSpeed; with the defaults
						// of 40 and 50, Chase is reached after 1.25 seconds.
						currentVoidCameraSpeed += Time.deltaTime * voidStartToChaseSpeed;
									
						if(currentVoidCameraSpeed >= voidCameraSpeed)
						{
							currentVoidCameraSpeed = voidCameraSpeed;
							return LogicState.Chase;
						}

						if(ChangeToVoidEatScreenState())
						{
							return LogicState.VoidEatScreen;
						}
						
						break;
					case LogicState.Chase:
						// Born-speed mode divides by Time.timeScale so the ramp keeps its
						// real-time rate when time is slowed, skips the ramp while time is
						// stopped, and caps at the born's default maximum x velocity.
						if(bornSpeedModeActivated)
						{
							if(Time.timeScale != 0)
							{
								currentVoidCameraSpeed += Time.deltaTime * voidStartToChaseSpeed * (1.0f / Time.timeScale);
							}

							if(currentVoidCameraSpeed >= gameWorldManager.GetBorn().GetBornPhysics().maxVelocityDefault.x)
							{
								currentVoidCameraSpeed = gameWorldManager.GetBorn().GetBornPhysics().maxVelocityDefault.x;
							}
						}
						else
						{
							// Otherwise the speed decays at the same rate back down to
							// voidCameraSpeed and is held there.
							currentVoidCameraSpeed -= Time.deltaTime * voidStartToChaseSpeed;
							
							if(currentVoidCameraSpeed <= voidCameraSpeed)
							{
								currentVoidCameraSpeed = voidCameraSpeed;
							}
						}

						this.UpdatePosition();

						if(ChangeToVoidEatScreenState())
						{
							return LogicState.VoidEatScreen;
						}
						break;
					case LogicState.VoidEatScreen:
						this.UpdatePosition();
						
						// Speed ramps at voidChangeToEatScreenSpeed up to voidEatScreenSpeed while
						// the offset grows by it; reaching the game width ends the state.
						currentVoidCameraSpeed += Time.deltaTime * voidChangeToEatScreenSpeed;
						if(currentVoidCameraSpeed >= voidEatScreenSpeed)
						{
							currentVoidCameraSpeed = voidEatScreenSpeed;
						}
						
						currentPositionOffset += Time.deltaTime * currentVoidCameraSpeed;
						
						if(currentPositionOffset >= VD_ConfigurationManager.GetInstance().GetGameSize().x)
						{
							currentPositionOffset = VD_ConfigurationManager.GetInstance().GetGameSize().x;
							return LogicState.VoidEatScreenEnded;
						}
						break;
					case LogicState.VoidEatScreenEnded:
						break;
					default:
						break;
				}
			}
		}
		return currentState;	
	}

	protected override void ChangeState(LogicState newState)
	{
		// Entry actions: Idle and VoidStart put the offset back at the slide start and zero the
		// speed, VoidStart also marks the slide as done, VoidStartToChase zeroes the speed for its
		// ramp, and Chase sets the resting offset and full chase speed.
		switch(newState)
		{
			case LogicState.Disactivated:
				this.currentPositionOffset = -spriteSizeX;
				break;
			case LogicState.Idle:
				this.currentPositionOffset = -spriteSizeX;
				this.currentVoidCameraSpeed = 0;
				break;
			case LogicState.VoidStart:
				this.hasDoneVoidStart = true;
				this.currentPositionOffset = -spriteSizeX;
				this.currentVoidCameraSpeed = 0;
				break;
			case LogicState.VoidStartToChase:
				this.currentVoidCameraSpeed = 0;
				break;
			case LogicState.Chase:
				this.currentPositionOffset = initialPositionOffset;
				this.currentVoidCameraSpeed = voidCameraSpeed;
				break;
			case LogicState.VoidEatScreen:
				this.forceEatScreen = false;
				break;
			case LogicState.VoidEatScreenEnded:
				break;
			default:
				break;
		}

		base.ChangeState(newState);
	}
}
