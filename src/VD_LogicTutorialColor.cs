/*
 * Runs a color tutorial as a state machine. UpdateState polls each frame and returns the next
 * LogicState. ChangeState runs the entry actions for that state and then hands it to the base
 * class. Idle waits for the child trigger, and the timed states count currentElapsedTime, which
 * most entries reset to zero. Step01 waits for the player to open the palette, Step04 for the
 * brush to take the tutorial color, and Step07 for the tutorial particles to be painted correctly.
 * Focus elements (light spark, darkness, arrows) are placed with the normalized coordinates from
 * CalculateScreenPos. Pause and Unpause take the arrows and the gamepad HUD element off and put
 * them back.
 */
using UnityEngine;

public class VD_LogicTutorialColor : VD_Logic
{
	private VD_HudManager hudManager;
	private VD_HudFocusPointLightSpark hudFocusLightSpark;
	private VD_HudFocusPointDarkness hudFocusDarkness;
	private VD_BrushManager brushManager;
	private VD_HudColor hudColor;
	private VD_GameCamera gameCamera;
	private VD_InputManager inputManager;
	private VD_HudPalette hudPalette;
	private VD_MenuManager menuManager;
	private VD_TutorialParticles tutorialParticles;
	
	public Mesh TutorialMouseIdle;
	public Mesh TutorialMouseClickLeft;
	public Mesh TutorialMouseClickRight;
	private string mTutorialMouseClick;
	public float mouseDisplacementSpeed = 0.7f;
	public float mTutorialMouseZPosition = -11.0f;
	private VD_LogicBornTrigger tutorialTrigger;
	public GameEvent tutorialEvent;
	public VD_TextDisplay textToActivateWhenDone;
	private bool tutorialColorSelected;
	
	/// <summary>
	/// Picks the HUD color object that Initialize looks up. It is also the brush color that Step04
	/// waits for and the color given to the Born's aura in Step00.
	/// </summary>
	public TerrainColor tutorialColor = TerrainColor.Blue;
	public float wakeTime = 1.5f;
	public float firstDarknessSpeed = 0.3f;
	public float darknessSpeed = 0.3f;
	public float colorScalingSpeed = 1.0f;
	public float colorScalingAmount = 0.5f;
	public bool setTutorialColorBeforeFirstStep = false;
	
	/// <summary>
	/// These step delays start at zero and nothing here changes them. Each timed step is entered
	/// with currentElapsedTime reset to 0, so the check 0 &gt;= 0 passes and the step moves on
	/// during its first update.
	/// </summary>
	private float elapsedTimeStep00 = 0.0f;
	private float elapsedTimeStep02 = 0.0f;
	private float elapsedTimeStep05 = 0.0f;
	private float elapsedTimeStep06 = 0.0f;
	private float elapsedTimeStep08 = 0.0f;
    /// <summary>
    /// Shared timer for the waiting states. ChangeState sets it to zero on entering Wake and most
    /// steps. UpdateState advances it by Time.deltaTime only while a wait has not finished.
    /// </summary>
    private float currentElapsedTime = 0.0f;

	// Esto es para que se pueda hacer el tutorial en cualquier momento del nivel
	public bool skipFirst = false;
	public bool skipSecond = false;
	public bool skipThird = false;
	/// <summary>
	/// When true, Idle moves to Wake each time the trigger fires, even if tutorialEvent has already
	/// been recorded. When false, the tutorial runs only until the event is set.
	/// </summary>
	public bool triggerAlways = true;
	public float clickTime = 1.0f;
	public Vector2 mouseTargetPositionForSecondStep = new Vector2(-220.0f, -90.0f);
	public float timeBetweenTabAndMouse = 1.0f;
	public string enabledArrowAtStep1;
	public string enabledArrowAtStep2;
	public string enabledArrowAtStep3;
	/// <summary>
	/// When true, Step04 advances without checking the brush color. If skipSecond is also set,
	/// Step04's entry opens fast access with the currently selected brush color.
	/// </summary>
	public bool UseMouseLeft = false;
	public bool UseMouseRight = false;
	public bool UseWiiGamepad = false;
	
	private bool wasVisibleBeforePause;
	/// <summary>
	/// AddArrows sets this flag and RemoveArrows clears it. Pause keeps its value so that Unpause
	/// can add the arrows back.
	/// </summary>
	private bool arrowsWereAddedBeforePause;
	private Vector3 paletteStartAnimationPos;
	private bool showMouse = false;
	private bool hideMouse = false;
	private bool showTab = false;
	private bool hideTab = false;
	private float elapsedTimeAuxForTabMouse = 0.0f;
	
	private VD_HudTutorialArrow tutorialArrows;
	
	/// <summary>
	/// Compares Unity instance IDs, so the result is true only when p sits on the same GameObject
	/// as the Born's physics.
	/// </summary>
	protected bool IsBorn(VD_Physics p)
	{
		return p.gameObject.GetInstanceID() == gameWorldManager.GetBorn().GetBornPhysics().gameObject.GetInstanceID();
	}

	protected bool CheckTutorialTrigger()
	{
		return tutorialTrigger.IsActivated();
	}
	
	/// <summary>
	/// Every reference gathered here is dereferenced later by UpdateState and ChangeState, so this
	/// must run first. The tutorial trigger, particles and arrows must exist as child components.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		gameCamera = VD_GameCamera.Instance;
		
		tutorialTrigger = GetComponentInChildren<VD_LogicBornTrigger>();
		
		// Each case looks up a scene object by name with GameObject.Find, so the matching Hud
		// object must be present. A color with no case here leaves hudColor unassigned.
		switch(tutorialColor)
		{
			case TerrainColor.Blue:
				hudColor = GameObject.Find("HudBlue").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
			break;
			
			case TerrainColor.Red:
				hudColor = GameObject.Find("HudRed").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
			break;
			
			case TerrainColor.Black:
				hudColor = GameObject.Find("HudBlack").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
			break;
			
			case TerrainColor.Brown:
				hudColor = GameObject.Find("HudBrown").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
			break;
			
			case TerrainColor.Green:
				hudColor = GameObject.Find("HudGreen").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
			break;
			
			case TerrainColor.Yellow:
				hudColor = GameObject.Find("HudYellow").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
			break;
		}
		
		inputManager = VD_InputManager.Instance;
		hudManager = VD_HudManager.Instance;
		brushManager = VD_BrushManager.Instance;
		gameCamera = VD_GameCamera.Instance;
		hudPalette = VD_HudPalette.Instance;
		menuManager = VD_MenuManager.Instance;
		
		hudFocusDarkness = hudManager.GetHudElement("HudFocusPointDarkness") as VD_HudFocusPointDarkness;
		hudFocusLightSpark = hudManager.GetHudElement("HudFocusPointLightSpark") as VD_HudFocusPointLightSpark;
		
		tutorialParticles = GetComponentInChildren<VD_TutorialParticles>();
		
		tutorialArrows = GetComponentInChildren<VD_HudTutorialArrow>();
		
		wasVisibleBeforePause = false;
		
		// Takes the gamepad hint off the HUD from the start; later states only remove it again.
		hudManager.RemoveHudElement("WiiUPad");
	}
	
	public override void Unpause()
	{
		base.Unpause();
		
		if(wasVisibleBeforePause && UseWiiGamepad)
		{
			hudManager.AddHudElement("WiiUPad");
		}
		
		if(arrowsWereAddedBeforePause)
		{
			AddArrows();
		}
	}
	
	public override void Pause()
	{
		base.Pause();
		
		hudManager.RemoveHudElement("WiiUPad");
		
		// RemoveArrows clears arrowsWereAddedBeforePause, so the value is saved first and written
		// back afterwards.
		bool arrowsAdded = arrowsWereAddedBeforePause;
		RemoveArrows();
		arrowsWereAddedBeforePause = arrowsAdded;
	}
	
	/// <summary>
	/// Returning currentState means no transition for this frame; returning any other state is the
	/// request to move on.
	/// </summary>
	protected override LogicState UpdateState()
	{
		switch(currentState)
		{
			case LogicState.Idle:
				if (CheckTutorialTrigger ()) 
				{
					if(!gameWorldManager.EventHappened(tutorialEvent) || triggerAlways)
					{
						return LogicState.Wake;
					}
				}
				break;
		
			case LogicState.Wake:
				// The check runs before the increment. With wakeTime 1.5 at 60 frames per second,
				// the timer reaches 1.5 after about 90 updates, and the following update returns
				// Step00.
				if( currentElapsedTime >= wakeTime )
				{
					return LogicState.Step00;
				}
                currentElapsedTime += Time.deltaTime;
				break;
				
			case LogicState.Step00:				
				if( currentElapsedTime >= elapsedTimeStep00 )
				{
					return LogicState.Step01;
				}
                currentElapsedTime += Time.deltaTime;
				break;
				
			case LogicState.Step01:
				// The position is recomputed every frame so that the spark, darkness and arrows
				// follow the palette if it moves on screen.
				Vector2 pos = CalculateScreenPos(hudPalette.transform.position);
						
				hudFocusLightSpark.UpdateFocusPosition(pos);
				hudFocusDarkness.UpdateFocusPosition(pos);
				tutorialArrows.UpdateFocusPosition(pos);
			
				// Advances once the palette is in any state other than Idle, ShowPaletteFolded or
				// MovingToIdle, meaning the player has started opening it, or at once when
				// skipFirst is set.
				if((hudPalette.GetPaletteState() != PaletteState.Idle &&
				    hudPalette.GetPaletteState() != PaletteState.ShowPaletteFolded &&
				    hudPalette.GetPaletteState() != PaletteState.MovingToIdle) ||
				   skipFirst)
				{
					return LogicState.Step02;
				}
				break;
				
			case LogicState.Step02:				
				if( currentElapsedTime >= elapsedTimeStep02 )
				{
					return LogicState.Step03;
				}
                currentElapsedTime += Time.deltaTime;
				break;
				
			// Step03 does its work in ChangeState and passes straight on to Step04 after a single
			// update.
			case LogicState.Step03:
				return LogicState.Step04;
				
			case LogicState.Step04:
				Vector2 pos2 = CalculateScreenPos(hudColor.transform.position);
						
				hudFocusLightSpark.UpdateFocusPosition(pos2);
				hudFocusDarkness.UpdateFocusPosition(pos2);
				tutorialArrows.UpdateFocusPosition(pos2);
			
				// Both conditions must hold: the selected brush has the tutorial color, and the
				// palette is back in one of the listed closed or closing states. When that
				// happens, palette and color control are taken away so the color cannot be changed
				// during the painting step.
				if((brushManager.GetSelectedBrushTerrainColor() == tutorialColor &&
				    (hudPalette.GetPaletteState() == PaletteState.Idle ||
					 hudPalette.GetPaletteState() == PaletteState.HideColors ||
					 hudPalette.GetPaletteState() == PaletteState.HidePaletteUnfolded ||
					 hudPalette.GetPaletteState() == PaletteState.ShowPaletteFolded ||
					 hudPalette.GetPaletteState() == PaletteState.MovingToIdle)) ||
					(UseMouseRight))
				{
					hudPalette.SetCanControl(false);
					hudColor.SetCanControl(false);
					return LogicState.Step05;
				}
				break;
				
			case LogicState.Step05:
				if( currentElapsedTime >= elapsedTimeStep05 )
				{
					return LogicState.Step06;
				}
                currentElapsedTime += Time.deltaTime;
				break;
				
			case LogicState.Step06:		
				if( currentElapsedTime >= elapsedTimeStep06 )
				{
					return LogicState.Step07;
				}
                currentElapsedTime += Time.deltaTime;
				break;
				
			case LogicState.Step07:
				// Only the darkness and the arrows follow the particle center here. The light
				// spark was force-hidden on entering Step05 when skipSecond is false.
				Vector2 pos3 = CalculateScreenPos(tutorialParticles.GetCenterNodesPosition());
						
				hudFocusDarkness.UpdateFocusPosition(pos3);
				tutorialArrows.UpdateFocusPosition(pos3);
			
				if(tutorialParticles.IsPaintedOfRightColor() || skipThird)
				{
					return LogicState.Step08;
				}
				
				
				Vector3 tutorialPos = tutorialParticles.GetCurrentCreator() - gameCamera.transform.position;
				tutorialPos.y += -40.0f;
			break;
	
			// Step08 and Step09 both keep the particles visible only while the target is not
			// painted correctly. Step09 never returns another state, so the machine rests there.
			case LogicState.Step08:
				if( currentElapsedTime >= elapsedTimeStep08 )
				{
					return LogicState.Step09;
				}
                currentElapsedTime += Time.deltaTime;
				
				CheckTutorialParticles();
				break;
				
			case LogicState.Step09:
				CheckTutorialParticles();
			break;
			
			default:
			break;
		}
		
		return currentState;
	}
	
	/// <summary>
	/// Hides the particles once the target has the right color and shows them again if it stops
	/// matching.
	/// </summary>
	private void CheckTutorialParticles()
	{    
		if(tutorialParticles.IsPaintedOfRightColor())
		{
			tutorialParticles.Hide();
		}
		else
		{
			tutorialParticles.Show();
		}
	}
		
	/// <summary>
	/// The arrows are added to the HUD but force-hidden at once. The step entries make them visible
	/// later with Show.
	/// </summary>
	private void AddArrows()
	{
		hudManager.AddHudElement(tutorialArrows.name);
		tutorialArrows.ForceHide();
		arrowsWereAddedBeforePause = true;
	}
	
	private void RemoveArrows()
	{
		tutorialArrows.ForceHide();  
		hudManager.RemoveHudElement(tutorialArrows.name);
		
		arrowsWereAddedBeforePause = false; 
	}

	/// <summary>
	/// The entry actions run before base.ChangeState. While they run, currentState still holds the
	/// previous state.
	/// </summary>
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
			// Returning to Idle clears every tutorial visual and leaves the arrows registered but
			// hidden, ready for the next trigger.
			case LogicState.Idle:
				tutorialParticles.Hide();
	
				hudFocusLightSpark.ForceHide();
				hudFocusDarkness.ForceHide();
	
				AddArrows();
	
				if(UseWiiGamepad)
				{
					hudManager.RemoveHudElement("WiiUPad");
				}
				break;
		
			case LogicState.Wake:
				currentElapsedTime = 0.0f;
				break;
				
			case LogicState.Step00:
				currentElapsedTime = 0.0f;
				
				
				// For Black the event is not recorded here. Step08 records it once the painting is
				// done.
				if(tutorialColor != TerrainColor.Black)
					gameWorldManager.SetGameEventHappened(tutorialEvent);
				
				hudPalette.GetNewColor(tutorialColor);
				
				// Preselects the tutorial color only when the palette step is not skipped. For
				// Blue it also forces the white particle, which Step05's entry switches off again.
				if(!skipFirst && setTutorialColorBeforeFirstStep)
				{
					if(tutorialColor == TerrainColor.Blue)
					{
						brushManager.ForceWhiteParticle(true);
					}
					brushManager.SetSelectedBrushColor(tutorialColor);
				}
				
				// The mouse position is reset only when the palette is not already on the HUD.
				if (!hudPalette.isAddedToHudManager)
				{
					inputManager.ResetMousePosition();
				}
				
				hudManager.AddHudElement("HudTerrainPainter");
				hudManager.AddHudElement("HudPalette");
				menuManager.SetDoNotAddPalette(false);
				
				// The only case that skips this call is when skipFirst and skipSecond are both set
				// and the palette is already Idle.
				if(!skipFirst || !skipSecond || hudPalette.GetPaletteState() != PaletteState.Idle)
				{
					hudPalette.SetShowFoldedPaletteState(!skipFirst);
				}
				gameWorldManager.GetBorn().GetAura().SetColor(tutorialColor);
				gameWorldManager.GetBorn().GetAura().ForceToTargetColor();
				// Stops the Born and disables general input. Afterwards only the palette, the
				// color HUD, the left mouse button and Tab are allowed.
				gameWorldManager.GetBorn().Stop();
				inputManager.DisableControl();
				hudPalette.SetCanControl(true);
				hudColor.SetCanControl(true);
				inputManager.SetCanControlMouseLeft(true);
				inputManager.SetCanControlMouseRight(false);
				inputManager.SetCanControlTab(true);
				
				hudManager.RemoveHudElement("WiiUPad");
				
				break;
			
			case LogicState.Step01:
				currentElapsedTime = 0.0f;
				
				// With skipFirst, Step01 advances on its first update. When the color step is not
				// skipped either, the palette is opened here so that Step04 starts with it open.
				if(skipFirst)
				{
					if(!skipSecond)
					{
						hudPalette.ForceOpenPalette();
					}
				}
				else
				{
					hideMouse = false;
					showMouse = false;
					
					showTab = true;
					hideTab = false;
					
					elapsedTimeAuxForTabMouse = 0.0f;
				
					Vector2 pos = CalculateScreenPos(hudPalette.transform.position);
					VD_HudLightSparkElementParameters lightSparkParams;
					hudPalette.SetAutoScaling(colorScalingAmount, colorScalingSpeed);
					// These offsets are fractions of the playable area. On a 1280x720 area they
					// move the focus 76.8 pixels right and 14.4 pixels up from the palette.
					pos.x += 0.06f;
					pos.y += 0.02f;
					lightSparkParams.rotationSpeed = 1.0f;
					lightSparkParams.baseScale = 400.0f;
					lightSparkParams.scalingTransitionSpeedShow = 0.5f;
					lightSparkParams.scalingTransitionSpeedHide = 0.5f;
					lightSparkParams.autoScalingSpeed = 0.5f;
					lightSparkParams.autoScalingAmount = 0.15f;
					
					hudFocusLightSpark.SetFocusPoint(pos, 0.5f, HudAlignment.BottomLeft, lightSparkParams);
					hudFocusLightSpark.ForceHide();
					hudFocusLightSpark.Show();
					
					// firstDarknessSpeed is used only for this first focus; the later steps use
					// darknessSpeed.
					hudFocusDarkness.SetFocusPoint(DarknessType.FullDarkness, pos, -0.001f,
												HudAlignment.BottomLeft, firstDarknessSpeed, true,
												new Vector3(1100, 1100, 1), new Vector3(10000, 10000, 1),
												0.75f, false);
					hudFocusDarkness.ForceHide();
					hudFocusDarkness.Show();
					
					tutorialArrows.SetFocusPoint(pos, -0.0015f, 
												HudAlignment.BottomLeft, 0.0f, 
												70.0f, 1.0f,
				                                enabledArrowAtStep1);
					tutorialArrows.ForceHide();
					tutorialArrows.Show();
				}
			break;
				
			case LogicState.Step02:
				currentElapsedTime = 0.0f;
				
				// Tab is allowed only while the palette step is active.
				inputManager.SetCanControlTab(false);
				
				if(!skipFirst)
				{
					hudPalette.DisableAutoScaling();
					
					hudFocusDarkness.Hide();
					hudFocusLightSpark.ForceHide();
					tutorialArrows.ForceHide();
				}
				
			break;
			
			case LogicState.Step03:
				currentElapsedTime = 0.0f;
				if(!skipSecond)
				{
					Vector2 pos = CalculateScreenPos(hudColor.transform.position);
					VD_HudLightSparkElementParameters lightSparkParams;
					lightSparkParams.rotationSpeed = 1.0f;
					lightSparkParams.baseScale = 400.0f;
					lightSparkParams.scalingTransitionSpeedShow = 0.5f;
					lightSparkParams.scalingTransitionSpeedHide = 0.5f;
					lightSparkParams.autoScalingSpeed = 0.5f;
					lightSparkParams.autoScalingAmount = 0.15f;
					
					hudFocusLightSpark.SetFocusPoint(pos, 0.5f, HudAlignment.BottomLeft, lightSparkParams);
					hudFocusLightSpark.ForceHide();
					hudFocusLightSpark.Show();
	
					hudFocusDarkness.SetFocusPoint(DarknessType.FullDarkness, pos, -0.001f,
												HudAlignment.BottomLeft, darknessSpeed, true,
												new Vector3(1100, 1100, 1), new Vector3(10000, 10000, 1),
												0.75f, false);
					hudFocusDarkness.ForceHide();
					hudFocusDarkness.Show();
	
					tutorialArrows.SetFocusPoint(pos, -0.0015f, 
												HudAlignment.BottomLeft, 0.0f, 
												70.0f, 1.0f,
				                                enabledArrowAtStep2);
					tutorialArrows.ForceHide();
					tutorialArrows.Show();
						
					hudColor.SetAutoScaling(colorScalingAmount, colorScalingSpeed);
				}
			
			break;
				
			case LogicState.Step04:
				// When the color step is skipped, fast access opens with the tutorial color. With
				// UseMouseRight it opens with the brush color already selected.
				if(skipSecond)
				{
					if(!UseMouseRight)
					{
						hudPalette.ActivateFastAccess(tutorialColor);
					}
					else
					{
						hudPalette.ActivateFastAccess(brushManager.GetSelectedBrushTerrainColor());
					}
				}
			break;
				
			case LogicState.Step05:
				currentElapsedTime = 0.0f;
				if(!skipSecond)
				{
					hudColor.DisableAutoScaling();
					
					hudFocusDarkness.Hide();
					hudFocusLightSpark.ForceHide();
					tutorialArrows.ForceHide();
				}
				
				// Undoes the ForceWhiteParticle(true) that Step00 sets for Blue.
				if(tutorialColor == TerrainColor.Blue)
				{
					brushManager.ForceWhiteParticle(false);
				}
			break;
				
			case LogicState.Step06:
				currentElapsedTime = 0.0f;
			break;
			
			case LogicState.Step07:
				currentElapsedTime = 0.0f;
				if(!skipThird)
				{
					Vector2 pos = CalculateScreenPos(tutorialParticles.GetCenterNodesPosition());
	
					hudFocusDarkness.SetFocusPoint(DarknessType.FullDarkness, pos, -0.001f,
												HudAlignment.BottomLeft, darknessSpeed, true,
												new Vector3(1200, 1200, 1), new Vector3(10000, 10000, 1),
												0.75f, false);
					hudFocusDarkness.ForceHide();
					hudFocusDarkness.Show();
	
					tutorialArrows.SetFocusPoint(pos, -0.0015f, 
												HudAlignment.BottomLeft, 0.0f, 
												70.0f, 1.0f,
				                                enabledArrowAtStep3);
					tutorialArrows.ForceHide();
					tutorialArrows.Show();
					// General input is disabled again when the painting step is shown. The terrain
					// painter and the left mouse button are then re-enabled so that painting is
					// the only action.
					inputManager.DisableControl();
				}
	
				hudManager.GetHudElement("HudTerrainPainter").SetCanControl(true);
				inputManager.SetCanControlMouseLeft(true);
				
				CheckTutorialParticles();
				break;
				
			case LogicState.Step08:
				currentElapsedTime = 0.0f;
				
				// Control goes back to the player here, and tutorialEvent is recorded if it has
				// not been already.
				inputManager.EnableControl();
				if(UseWiiGamepad)
				{
					hudManager.RemoveHudElement("WiiUPad");
				}
				
				if(!gameWorldManager.EventHappened(tutorialEvent))
					gameWorldManager.SetGameEventHappened(tutorialEvent);
				
				if(!skipThird)
				{
					hudFocusDarkness.Hide();
					tutorialArrows.ForceHide();
				}
			break;
			
			case LogicState.Step09:
				currentElapsedTime = 0.0f;
				RemoveArrows();
				
				// The follow-up text is optional and may be left unassigned.
				if(textToActivateWhenDone != null)
				{
					textToActivateWhenDone.ActivateTextEnabler();
				}
				
				if(UseWiiGamepad)
				{
					hudManager.RemoveHudElement("WiiUPad");
				}
				break;
			
			default:
			break;
		}	
		
		base.ChangeState(newState);
	}

	/// <summary>
	/// Converts a world point to screen pixels and then to a 0..1 position inside the area without
	/// black borders. For example, with a left border of 160 and a playable width of 960, a point
	/// at x = 640 maps to (640 − 160) / 960 = 0.5.
	/// </summary>
	private Vector2 CalculateScreenPos(Vector3 worldPos)
	{
		worldPos = gameCamera.camera.WorldToScreenPoint(worldPos);
		
		return new Vector2((worldPos.x - VD_ConfigurationManager.GetInstance().GetBlackBorderX()) / VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth(), 
						   (worldPos.y - VD_ConfigurationManager.GetInstance().GetBlackBorderY()) / VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight());
	}
}
