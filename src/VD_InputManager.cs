using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VD_InputManager : VD_Manager
{
	private const float mTimeConstant = 0.15f;
	
	public static VD_InputManager Instance;
    protected VD_PhysicsManager physicsManager;
    protected VD_HudManager hudManager;
    protected VD_MenuManager menuManager;
    protected VD_GameWorldManager gameWorldManager;
    protected VD_TextManager textManager;
    protected VD_MiniGameController minigameController;

    private VD_AudioManager audioManager;

	private string screenBuffer;
    private float mTime;

    public int maxTouches = 5;
	
	[System.NonSerialized]
	public VD_Touch[] touches;
	
	public VD_Touch[] lastTouches;
	
	private Dictionary<int, VD_HudElement> reservedFingerId;

	private bool inputKeyboardModeActive;
	private string inputKeyboardBuffer;

    private Vector3 lastAccelerometerInput;

    public float cursorZ = -10.19f;
	
	public float minDisplacementForScrollWithAccelerometer = 0.02f;
    public float scrollWithAccelerometerMoveFactorX = 50;
	public float scrollWithAccelerometerMoveFactorY = 10;
    public float scrollWithAccelerometerZFactor = 3;
    public float maxFingerMovementDistancePerFrame = 120;

	public float bornMoveSensibilityIPad = 0.09f;
	public float bornMoveSensibilityIPhone = 0.14f;
	
	public float bornJumpAccelerationSensibilityIPad = 0.5f;
	public float bornJumpAccelerationSensibilityIPhone = 0.3f;
	
	public float cancelBounceAccelerationSensibilityIPad = 0.5f;
	public float cancelBounceAccelerationSensibilityIPhone = 0.3f;

    private Vector3 mousePositionSinceLastMouseFocus;
	
	private VD_HudPause hudPause;
	private VD_HudJump hudJump;
	private VD_HudTerrainPainter terrainPainter;
	private VD_HudPalette hudPalette;
	private VD_HudSlider hudSlider;

    private VD_HudColor hudBlue;
    private VD_HudColor hudRed;
    private VD_HudColor hudGreen;
    private VD_HudColor hudYellow;
    private VD_HudColor hudEraser;
    private VD_HudColor hudBrown;

    private VD_HudPaletteFastAccess hudPaletteFastAccess;
    private VD_HudPaletteResetLevel hudPaletteResetLevel;
	private VD_BrushManager brushManager;
	private VD_GameCamera gameCamera;

	private bool canControlTab = false;
	private bool canControl = false;

    private Vector3 lastInsideControlLimitsAcceleration;
	
	private bool acelerometarHasCancelledJump;
	
	private bool disableAllHudButtons = false;
	
	private bool inputEnabled = false;
	
    private bool mPulsado;
    private bool canControlMouseLeft;
    private bool canControlMouseRight;
    private Vector3 screenMousePosition;
    private Vector3 worldMousePosition;
    private Vector3 lastWorldMousePosition;

    public float mouseSpeedFactor = 0.05f;

    private float cancelBounceTimePressed;
    public float cancelBounceTimePressedTotal = 0.5f;

	private bool screenBufferActive;

    private ControlModes currentControlMode;
    private uint currentChannel;
    private float mouseSpeed = 0.5f;
    private float mTimer = 0;

    void Awake()
    {
        Instance = this;
    }

    public bool CanControl()
    {
        return canControl;
    }
	
	public void SetCanControlTab(bool aCanControlTab)
	{
		canControlTab = aCanControlTab;
	}
	
	public void EnableControl()
	{
		hudPause.SetCanControl(true);
		hudJump.SetCanControl(true);
		terrainPainter.SetCanControl(true);
		hudPalette.SetCanControl(true);
		hudSlider.SetCanControl(true);
        hudBlue.SetCanControl(true);
        hudRed.SetCanControl(true);
        hudGreen.SetCanControl(true);
        hudYellow.SetCanControl(true);
        hudEraser.SetCanControl(true);
        hudBrown.SetCanControl(true);
        hudPaletteFastAccess.SetCanControl(true);
        hudPaletteResetLevel.SetCanControl(true);
        hudPalette.SetEnableAutoFoldPalette(true);

        canControlMouseLeft = true;
        canControlMouseRight = true;

		canControlTab = true;

        if (!canControl)
        {
            SetInputToInitialState(false);
        }

		canControl = true;
	}
	
	public void DisableControl()
	{
		hudPause.SetCanControl(false);
		hudJump.SetCanControl(false);
		terrainPainter.SetCanControl(false);
		hudPalette.SetCanControl(false);
		hudSlider.SetCanControl(false);
        hudBlue.SetCanControl(false);
        hudRed.SetCanControl(false);
        hudGreen.SetCanControl(false);
        hudYellow.SetCanControl(false);
        hudEraser.SetCanControl(false);
        hudBrown.SetCanControl(false);
        hudPaletteFastAccess.SetCanControl(false);
        hudPaletteResetLevel.SetCanControl(false);
        hudPalette.SetEnableAutoFoldPalette(false);

		canControlTab = false;

        if (canControl)
        {
            SetInputToInitialState(false);
        }

		canControl = false;
		
		cancelBounceTimePressed = 0;
	}
	
	public void SetInputEnabled(bool inputEnabled)
	{
		this.inputEnabled = inputEnabled;
	}
	
	public void InitializeLevel()
	{
        minigameController = VD_MiniGameController.Instance;
        if (minigameController)
        {
            minigameController.Initialize();
        }

        if (Application.loadedLevelName == "Menu")
        {
            EtceteraAndroidManager.ReInitialize();

            EtceteraAndroidManager.alertButtonClickedEvent -= OnClickPopUpQuit;
            EtceteraAndroidManager.alertButtonClickedEvent += OnClickPopUpQuit;
        }
	}

    public override void Initialize()
    {
        base.Initialize();

		touches = new VD_Touch[maxTouches];
		lastTouches = new VD_Touch[maxTouches];

		reservedFingerId = new Dictionary<int, VD_HudElement>();

        physicsManager = VD_PhysicsManager.Instance;
        gameWorldManager = VD_GameWorldManager.Instance;
        hudManager = VD_HudManager.Instance;
        menuManager = VD_MenuManager.Instance;
        textManager = VD_TextManager.Instance;
        brushManager = VD_BrushManager.Instance;
        hudPause = VD_HudPause.Instance;
        hudJump = VD_HudJump.Instance;
        terrainPainter = VD_HudTerrainPainter.Instance;
        hudPalette = VD_HudPalette.Instance;
        hudSlider = VD_HudSlider.Instance;
        hudBlue = GameObject.Find("HudBlue").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
        hudRed = GameObject.Find("HudRed").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
        hudGreen = GameObject.Find("HudGreen").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
        hudYellow = GameObject.Find("HudYellow").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
        hudEraser = GameObject.Find("HudBlack").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
        hudBrown = GameObject.Find("HudBrown").GetComponent(typeof(VD_HudColor)) as VD_HudColor;
        hudPaletteFastAccess = VD_HudPaletteFastAccess.Instance;
        hudPaletteResetLevel = VD_HudPaletteResetLevel.Instance;
        audioManager = VD_AudioManager.Instance;
        gameCamera = VD_GameCamera.Instance;
        mTime = 0;
		mPulsado = false;

        for (int i = 0; i < touches.Length; i++)
        {
            touches[i].hasTouch = false;
            touches[i].fingerId = -1;
        }
    }

    public bool HasTouch(int fingerId)
    {
        bool has = false;
        for (int i = 0; i < touches.Length && !has; i++)
        {
            has = touches[i].hasTouch && touches[i].fingerId == fingerId;
        }
        return has;
    }

    public void SetKeyboardInputBuffer(string text)
    {
		inputKeyboardBuffer = text;
    }

    public string GetKeyboardInputBuffer()
    {
        return inputKeyboardBuffer;
    }

	public void ResetInputKeyboardBuffer()
	{
		inputKeyboardBuffer = string.Empty;
	}

    public void SetInputKeyboardModeActive(bool active)
    {
        inputKeyboardModeActive = active;
    }

    public bool IsInpuKeyboardModeActive()
    {
        return inputKeyboardModeActive;
    }

    public void SetCanControlMouseLeft(bool can)
    {
        canControlMouseLeft = can;
    }

    public void SetCanControlMouseRight(bool can)
    {
        canControlMouseRight = can;
    }

    public bool GetCanControlLeft()
    {
        return canControlMouseLeft;
    }
    public bool GetCanControlRight()
    {
        return canControlMouseRight;
    }
    public void Reset()
	{
		SetInputEnabled(true);
		EnableControl();
		SetInputToInitialState(true);

        mTimer = 0;
	}
	
	private void SetInputToInitialState(bool resetMouse)
	{
		inputKeyboardModeActive = false;
		screenBufferActive = false;

        ResetInputKeyboardBuffer();
        
		if (resetMouse)
        {
			ResetMousePosition();
		}
		
		ResetInputVars();
		
		reservedFingerId.Clear();
		
		lastAccelerometerInput = Input.acceleration;

        cancelBounceTimePressed = 0;
	}

    private void ResetInputVars()
    {
		hudManager.PrepareForNextRead();
		
		for (int j = 0; j < touches.Length; j++)
        {
			lastTouches[j].hasTouch = touches[j].hasTouch;
			lastTouches[j].fingerId = touches[j].fingerId;
			lastTouches[j].x = touches[j].x;
			lastTouches[j].y = touches[j].y;
        }

        for (int i = 0; i < touches.Length; i++)
        {
            touches[i].hasTouch = false;
            touches[i].fingerId = -1;
        }

        lastInsideControlLimitsAcceleration = Input.acceleration;
    }
	
	private bool IsOverMaximumFingerDistance(int finger)
	{
		int current = FindTouchSlot(touches, finger);
		int last = FindTouchSlot(lastTouches, finger);
		return current >= 0 && last >= 0
				&& Vector2.Distance( new Vector2(touches[current].x, touches[current].y), new Vector2(lastTouches[last].x, lastTouches[last].y)) > maxFingerMovementDistancePerFrame;
	}

	private int FindTouchSlot(VD_Touch[] list, int fingerId)
	{
		for (int i = 0; i < list.Length; i++)
		{
			if (list[i].hasTouch && list[i].fingerId == fingerId)
			{
				return i;
			}
		}
		return -1;
	}
	
	private void UpdateReservedFingerIds()
	{
		bool stillOneFingerDown;
        List<int> toRemove = new List<int>();
        foreach (KeyValuePair<int, VD_HudElement> entry in reservedFingerId)
		{
			stillOneFingerDown = HasTouch(entry.Key) && !IsOverMaximumFingerDistance(entry.Key);
			if (!stillOneFingerDown)
			{
				entry.Value.Release();
                toRemove.Add(entry.Key);
			}
		}

        for (int i = 0; i < toRemove.Count; i++)
        {
            reservedFingerId.Remove(toRemove[i]);
        }
	}

    public void SetMousePosition(Vector3 screenPosition)
    {
        screenMousePosition = screenPosition;
        UpdateMousePosition();
    }
    public Vector3 GetScreenMousePosition()
    {
        return screenMousePosition;
    }
    public Vector3 GetWorldMousePosition()
    {
        return worldMousePosition;
    }
    public Vector3 GetLastWorldMousePosition()
    {
        return lastWorldMousePosition;
    }

    public void UpdateResolution()
    {
        ResetMousePosition();
	}

	public void ResetMousePosition()
	{
		screenMousePosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
		UpdateMousePosition();
		brushManager.UpdateMouse();
	}

	public float GetMouseSpeed()
    {
        return mouseSpeed;
    }
    
    public void SetMouseSpeed(float aValue)
    {
        mouseSpeed = aValue;
        if (mouseSpeed < 0.1f)
        {
            mouseSpeed = 0.1f;
        }
        if (mouseSpeed > 1)
        {
            mouseSpeed = 1;
        }
    }

	private void CallInputFunctions()
	{
		VD_HudElement hudElement = null;

        for (int a = 0; a < touches.Length; a++)
        {
			if (touches[a].hasTouch)
            {
                if (reservedFingerId.ContainsKey(touches[a].fingerId))
                {
                    reservedFingerId[touches[a].fingerId].DoClick(hudManager.ScreenToHudClickX(touches[a].x), hudManager.ScreenToHudClickY(touches[a].y), touches[a].fingerId);
                }
                else if (hudManager.DoClick(touches[a].x, touches[a].y, touches[a].fingerId, ref hudElement) && hudElement.locksFingerWhenTouched)
                {
					hudElement.Lock(touches[a].fingerId);
					reservedFingerId.Add(touches[a].fingerId, hudElement);
                }
            }
        }
		
		hudManager.UpdateActivations();
        hudManager.ApplyHudElementEffects();
	}

    public bool AllControllersDisconnected()
    {
        return false;
	}

    public ControlModes GetCurrentControlMode()
    {
        return currentControlMode;
    }

	public void UpdateInput()
    {
        if (!canStartUpdating)
        {
            return;
        }

		if (!menuManager.IsLoadingScreenActive() && inputEnabled)
        {
			ProcessInput();
			
			UpdateReservedFingerIds();

            if (menuManager.GetGameState() == GameState.Minigame)
            {
                if (minigameController != null)
                {
                    minigameController.ProcessKeyboardInput();
                }
            }
            else
            {
                ProcessKeyboardInputMainGame();
            }

			CallInputFunctions();
		}
		
		ResetInputVars();
	}
	
	private void ProcessInput()
	{
		ReadInputTouch();
        ProcessAccelerometerInput();
        ProcessSoftKeys();
	}

    public void ProcessKeyboardInputMainGame()
    {
        mTime += Time.deltaTime;
        ProcessKeyboardPC();
    }
	
	private void UpdateMousePosition()
	{
        float minXCamera;
        float maxXCamera;
        float minYCamera;
        float maxYCamera;

        if (!gameWorldManager.hideCursor)
        {
            screenMousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);

            minXCamera = (Screen.width - VD_ConfigurationManager.GetInstance().GetScreenWidth()) * (0.5f);
            maxXCamera = (Screen.width - VD_ConfigurationManager.GetInstance().GetScreenWidth()) * (0.5f) + VD_ConfigurationManager.GetInstance().GetScreenWidth();

            minYCamera = (Screen.height - VD_ConfigurationManager.GetInstance().GetScreenHeight()) * (0.5f);
            maxYCamera = (Screen.height - VD_ConfigurationManager.GetInstance().GetScreenHeight()) * (0.5f) + VD_ConfigurationManager.GetInstance().GetScreenHeight();

            if (screenMousePosition.x < minXCamera)
            {
                screenMousePosition.x = minXCamera;
            }
            else if (screenMousePosition.x > maxXCamera)
            {
                screenMousePosition.x = maxXCamera;
            }

            if (screenMousePosition.y < minYCamera)
            {
                screenMousePosition.y = minYCamera;
            }
            else if (screenMousePosition.y > maxYCamera)
            {
                screenMousePosition.y = maxYCamera;
            }
        }
        else
        {
            screenMousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        }

        lastWorldMousePosition = worldMousePosition;

        worldMousePosition.x = gameCamera.transform.position.x + hudManager.ScreenToHudClickX(screenMousePosition.x) - hudManager.halfHudSize.x;
        worldMousePosition.y = gameCamera.transform.position.y + hudManager.ScreenToHudClickY(screenMousePosition.y) - hudManager.halfHudSize.y;
        worldMousePosition.z = cursorZ;

        minXCamera = gameCamera.transform.position.x - VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x * (0.497f);
        maxXCamera = gameCamera.transform.position.x + VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x * (0.497f);
        minYCamera = gameCamera.transform.position.y - VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y * (0.497f);
        maxYCamera = gameCamera.transform.position.y + VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y * (0.497f);
        
        if (worldMousePosition.x < minXCamera)
        {
            worldMousePosition.x = minXCamera;
        }
        else if (worldMousePosition.x > maxXCamera)
        {
            worldMousePosition.x = maxXCamera;
        }

        if (worldMousePosition.y < minYCamera)
        {
            worldMousePosition.y = minYCamera;
        }
        else if (worldMousePosition.y > maxYCamera)
        {
            worldMousePosition.y = maxYCamera;
        }
	}
	

	public bool HasTouchedSkipButton()
	{
        return false;
	}
	
	private Vector2 CalculateScreenPos(VD_HudElement hudElement)
	{
		Vector3 res;
		if(hudElement != null)
		{
			res = gameCamera.camera.WorldToScreenPoint(hudElement.transform.position);
		}
		else
		{
			res = Vector3.zero;
		}
		
		return new Vector2(res.x, res.y);
	}
	
	private VD_HudElement GetHudElementOrNull(string name)
	{
		if(hudManager.HasHudElement(name))
		{
			return hudManager.GetHudElement(name);
		}
		return null;
	}
	
	private void DoJump(Vector3 hudJumpPos, ref VD_HudElement touchedElement)
	{
		if(hudManager.GetHudMode() == HudMode.Accelerometer)
		{
			gameWorldManager.GetBorn().Jump();
		}
		else
		{
			hudManager.DoClick(hudJumpPos.x, hudJumpPos.y, 1, ref touchedElement);
		}
	}

    public void ActivateRamble(RambleType ramble, bool gamepadIf2players, bool controller2, float timeToPlay)
    {
    }

    private void ProcessKeyboardPC()
    {
        if (menuManager.IsPlayingGameState())
        {
            if (canControl)
            {
                if (gameWorldManager.GetBorn() != null)
                {
                    VD_HudElement hudSliderElement = null;
                    VD_HudElement hudJumpElement = null;
                    VD_HudElement hudPauseElement = null;
                    VD_HudElement hudGodModeElement = null;
                    VD_HudElement hudChangeLevelElement = null;

                    hudSliderElement = GetHudElementOrNull("HudSlider");
                    hudJumpElement = GetHudElementOrNull("HudJump");
                    hudPauseElement = GetHudElementOrNull("HudPause");
                    hudGodModeElement = GetHudElementOrNull("HudGodMode");
                    hudChangeLevelElement = GetHudElementOrNull("HudChangeLevel");

                    VD_HudElement tempHudElement = null;

                    Vector2 hudSliderPos = CalculateScreenPos(hudSliderElement);
                    Vector2 hudJumpPos = CalculateScreenPos(hudJumpElement);
                    Vector2 hudPausePos = CalculateScreenPos(hudPauseElement);
                    Vector2 hudGodModePos = CalculateScreenPos(hudGodModeElement);
                    Vector2 hudChangeLevelPos = CalculateScreenPos(hudChangeLevelElement);

                    if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
                    {
                        if (hudManager.GetHudMode() == HudMode.Accelerometer || hudManager.GetHudMode() == HudMode.AccelerometerWithJump)
                        {
                            gameWorldManager.GetBorn().Move(MoveDirection.Left);
                        }
                        else
                        {
                            hudManager.DoClick(hudSliderPos.x - Screen.width * 0.07f, hudSliderPos.y, 0, ref tempHudElement);
                        }
                    }

                    if (Input.GetKey(KeyCode.Escape))
                    {
                        hudManager.DoClick(hudPausePos.x, hudPausePos.y, 0, ref tempHudElement);
                    }

                    if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
                    {
                        if (hudManager.GetHudMode() == HudMode.Accelerometer || hudManager.GetHudMode() == HudMode.AccelerometerWithJump)
                        {
                            gameWorldManager.GetBorn().Move(MoveDirection.Right);
                        }
                        else
                        {
                            hudManager.DoClick(hudSliderPos.x + Screen.width * 0.07f, hudSliderPos.y, 0, ref tempHudElement);
                        }
                    }

                    if (
                         Input.GetKey(KeyCode.Space) ||
                         Input.GetKey(KeyCode.W) ||
                         Input.GetKey(KeyCode.S) ||
                         Input.GetKey(KeyCode.UpArrow) ||
                         Input.GetKey(KeyCode.DownArrow)
                         )
                    {
                        cancelBounceTimePressed += Time.deltaTime;
                        if (cancelBounceTimePressed >= cancelBounceTimePressedTotal)
                        {
                            cancelBounceTimePressed = cancelBounceTimePressedTotal;
                            if (hudManager.GetHudMode() == HudMode.Accelerometer)
                            {
                                gameWorldManager.GetBorn().CancelBounce();
                            }
                            else
                            {
                                hudManager.DoClick(hudJumpPos.x, hudJumpPos.y, 1, ref tempHudElement);
                            }
                        }
                        if (gameWorldManager.IsGodModeActivated())
                        {
                            DoJump(hudJumpPos, ref tempHudElement);
                        }
                    }
                    else
                    {
                        cancelBounceTimePressed = 0;
                    }

                    if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
                    {
                        DoJump(hudJumpPos, ref tempHudElement);
                    }

                    if (gameWorldManager.GetBorn().GetBornPhysics().isStickedToTop)
                    {
                        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
                        {
                            DoJump(hudJumpPos, ref tempHudElement);
                        }
                    }
                    if (gameWorldManager.GetBorn().GetBornPhysics().isStickedToRight)
                    {
                        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
                        {
                            DoJump(hudJumpPos, ref tempHudElement);
                        }
                    }
                    if (gameWorldManager.GetBorn().GetBornPhysics().isStickedToLeft)
                    {
                        if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
                        {
                            DoJump(hudJumpPos, ref tempHudElement);
                        }
                    }

                    if (!screenBufferActive)
                    {
                        if (gameWorldManager.EventHappened(GameEvent.GetBlueColor))
                        {
                            if (Input.GetKeyDown(KeyCode.Alpha1))
                            {
                                StartCoroutine(ShowPaletteCoroutine(TerrainColor.Blue));
                            }
                        }
                        if (gameWorldManager.EventHappened(GameEvent.GetGreenColor))
                        {
                            if (Input.GetKeyDown(KeyCode.Alpha2))
                            {
                                StartCoroutine(ShowPaletteCoroutine(TerrainColor.Green));
                            }
                        }
                        if (gameWorldManager.EventHappened(GameEvent.GetBrownColor))
                        {
                            if (Input.GetKeyDown(KeyCode.Alpha3))
                            {
                                StartCoroutine(ShowPaletteCoroutine(TerrainColor.Brown));
                            }
                        }
                        if (gameWorldManager.EventHappened(GameEvent.GetRedColor))
                        {
                            if (Input.GetKeyDown(KeyCode.Alpha4))
                            {
                                StartCoroutine(ShowPaletteCoroutine(TerrainColor.Red));
                            }
                        }
                        if (gameWorldManager.EventHappened(GameEvent.GetYellowColor))
                        {
                            if (Input.GetKeyDown(KeyCode.Alpha5))
                            {
                                StartCoroutine(ShowPaletteCoroutine(TerrainColor.Yellow));
                            }
                        }
                    }
                    if (Input.GetKeyDown(KeyCode.E))
                    {
                        TerrainColor c = TerrainColor.Black;
                        if (hudPalette.GetCurrentColor() == TerrainColor.Black) c = hudPalette.GetLastColor();
                        StartCoroutine(ShowPaletteCoroutine(c));
                    }

                    if (gameWorldManager.debugging)
                    {
                        if (Input.GetKeyDown(KeyCode.P))
                        {
                            QualitySettings.IncreaseLevel(true);
                        }
                        if (Input.GetKeyDown(KeyCode.O))
                        {
                            QualitySettings.DecreaseLevel(true);
                        }

                        if (Input.GetKeyUp(KeyCode.Tab))
                        {
							gameWorldManager.SetGodMode(true);
                            if (screenBuffer == string.Empty)
                            {
								gameWorldManager.TeleportToNextScreen();
                            }
                            else
                            {
                                int screenId = int.Parse(screenBuffer);
				gameWorldManager.TeleportToScreen(screenId);
                            }
                            screenBufferActive = false;
                        }
                        else if (Input.GetKeyDown(KeyCode.Tab))
                        {
                            screenBuffer = string.Empty;
                            screenBufferActive = true;
                        }

                        if (screenBufferActive)
                        {
                            if (Input.GetKeyDown(KeyCode.Alpha0))
                            {
                                screenBuffer += "0";
                            }
                            else if (Input.GetKeyDown(KeyCode.Alpha1))
                            {
                                screenBuffer += "1";
                            }
                            else if (Input.GetKeyDown(KeyCode.Alpha2))
                            {
                                screenBuffer += "2";
                            }
                            else if (Input.GetKeyDown(KeyCode.Alpha3))
                            {
                                screenBuffer += "3";
                            }
                            else if (Input.GetKeyDown(KeyCode.Alpha4))
                            {
                                screenBuffer += "4";
                            }
                            else if (Input.GetKeyDown(KeyCode.Alpha5))
                            {
                                screenBuffer += "5";
                            }
                            else if (Input.GetKeyDown(KeyCode.Alpha6))
                            {
                                screenBuffer += "6";
                            }
                            else if (Input.GetKeyDown(KeyCode.Alpha7))
                            {
                                screenBuffer += "7";
                            }
                            else if (Input.GetKeyDown(KeyCode.Alpha8))
                            {
                                screenBuffer += "8";
                            }
                            else if (Input.GetKeyDown(KeyCode.Alpha9))
                            {
                                screenBuffer += "9";
                            }
                        }
                        else
                        {
                            if (Input.GetKeyDown(KeyCode.Alpha7))
                            {
                                hudManager.DoClick(hudGodModePos.x, hudGodModePos.y, 1, ref tempHudElement);
                            }
                            if (Input.GetKeyDown(KeyCode.Alpha8))
                            {
                                hudManager.DoClick(hudChangeLevelPos.x, hudChangeLevelPos.y, 1, ref tempHudElement);
                            }

                            if (Input.GetKeyDown(KeyCode.Alpha9))
                            {
                                gameWorldManager.ActivateChangeMode();
                            }
                        }
                    }
                }
            }
        }

        if (gameWorldManager.debugging)
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                switch (textManager.GetSelectedLanguage())
                {
                    case Language.Spanish:
                        textManager.SetSelectedLanguage(Language.Catalan);
                        break;
                    case Language.Russian:
                        textManager.SetSelectedLanguage(Language.English);
                        break;
                    case Language.Catalan:
                        textManager.SetSelectedLanguage(Language.Russian);
                        break;
                    case Language.English:
                        textManager.SetSelectedLanguage(Language.French);
                        break;
                    case Language.French:
                        textManager.SetSelectedLanguage(Language.German);
                        break;
                    case Language.German:
						gameWorldManager.SetGameEventHappened(GameEvent.UnlockedInternetLanguage);
                        textManager.SetSelectedLanguage(Language.Internet);
                        break;
                    case Language.Internet:
                        textManager.SetSelectedLanguage(Language.Italian);
                        break;
                    case Language.Korean:
                        textManager.SetSelectedLanguage(Language.Chinese);
                        break;
                    case Language.Italian:
                        textManager.SetSelectedLanguage(Language.Korean);
                        break;
                    case Language.Chinese:
                        textManager.SetSelectedLanguage(Language.Japanese);
                        break;
                    case Language.Japanese:
                        textManager.SetSelectedLanguage(Language.Polish);
                        break;
                    case Language.Polish:
                        textManager.SetSelectedLanguage(Language.Galician);
                        break;
                    case Language.Galician:
                        textManager.SetSelectedLanguage(Language.Spanish);
                        break;
                    default:
                        textManager.SetSelectedLanguage(Language.Error);
                        break;
                }

                // Para refrescar todos los textos
                object[] objects = Object.FindObjectsOfType(typeof(VD_TextDisplay));

                foreach (var item in objects)
                {
                    VD_TextDisplay td = (VD_TextDisplay)item;
                    td.SetText();
                }

            }
        }

        if (inputKeyboardModeActive)
        {
            if (Input.GetKey(KeyCode.Backspace))
            {
                if (mTime > mTimeConstant)
                {
                    if (inputKeyboardBuffer.Length > 0)
                    {
                        inputKeyboardBuffer = inputKeyboardBuffer.Remove(inputKeyboardBuffer.Length - 1);
                    }
                    mTime = 0;
                }                
            }
            else if (Input.GetKeyDown(KeyCode.Return))
            {
                if (inputKeyboardBuffer.Length > 0)
                {
                    inputKeyboardModeActive = false;
                }
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                inputKeyboardBuffer = string.Empty;
                inputKeyboardModeActive = false;
            }
            else if (Input.inputString != string.Empty)
            {
                inputKeyboardBuffer += Input.inputString;
            }
        }
    }

    IEnumerator ShowPaletteCoroutine(TerrainColor aNewColor)
    {
        if (hudPalette.isAddedToHudManager)
        {
            if (hudPalette.GetPaletteState() == PaletteState.Idle)
            {
                audioManager.PlayFx("Open_colors", hudPalette.gameObject);
                hudPalette.Hide();

                while (!hudPalette.IsAnimationDone())
                {
                    yield return 0;
                }
                hudPalette.ActivateFastAccess(aNewColor);
                hudPalette.Show();

                while (!hudPalette.IsAnimationDone())
                {
                    yield return 0;
                }
                audioManager.PlayFx("Close_colors", hudPalette.gameObject);
            }
            else
            {
                if (hudPalette.GetPaletteState() == PaletteState.ChoosingColor)
                {
                    switch (aNewColor)
                    {
                        case TerrainColor.Blue: hudManager.GetHudElement("HudBlue").DoClick(2); break;
                        case TerrainColor.Green: hudManager.GetHudElement("HudGreen").DoClick(2); break;
                        case TerrainColor.Brown: hudManager.GetHudElement("HudBrown").DoClick(2); break;
                        case TerrainColor.Red: hudManager.GetHudElement("HudRed").DoClick(2); break;
                        case TerrainColor.Yellow: hudManager.GetHudElement("HudYellow").DoClick(2); break;
                        case TerrainColor.Black: hudManager.GetHudElement("HudBlack").DoClick(2); break;
                        default: break;
                    }
                }
                yield return 0;
            }
        }    
    }

    public Vector3 GetLastAccelerometerInput()
    {
        return lastAccelerometerInput;
    }
	
	public void ProcessAccelerometerInput()
	{
		lastAccelerometerInput = Input.acceleration;
		if (menuManager.IsPlayingGameState())
		{
			if((hudManager.GetHudMode() == HudMode.Accelerometer) || (hudManager.GetHudMode() == HudMode.AccelerometerWithJump))
			{
				if (canControl)
                {
                    if (gameWorldManager.GetBorn() != null)
                    {
                        //keep this at the top!
                        if (IsInsideControlLimits())
                        {
                            float bornMoveSensibility;
                            if (hudManager.GetDevice() == VD_Device.IPad)
                            {
                                bornMoveSensibility = bornMoveSensibilityIPad;
                            }
                            else
                            {
                                bornMoveSensibility = bornMoveSensibilityIPhone;
                            }
                            if (gameWorldManager.GetOrientation() == Orientation.Left)
                            {
                                if (Input.acceleration.x < -bornMoveSensibility)
                                {
                                    if (Input.acceleration.x > -1)
                                    {
                                        gameWorldManager.GetBorn().Move(MoveDirection.Left);
                                    }
                                    else
                                    {
                                        gameWorldManager.GetBorn().Move(MoveDirection.Stop);
                                    }
                                }
                                else if (Input.acceleration.x > bornMoveSensibility)
                                {
                                    if (Input.acceleration.x < 1)
                                    {
                                        gameWorldManager.GetBorn().Move(MoveDirection.Right);
                                    }
                                    else
                                    {
                                        gameWorldManager.GetBorn().Move(MoveDirection.Stop);
                                    }
                                }
                                else
                                {
                                    gameWorldManager.GetBorn().Move(MoveDirection.Stop);
                                }
                            }
                            else
                            {
                                if (Input.acceleration.x < -bornMoveSensibility)
                                {
                                    if (Input.acceleration.x > -1)
                                    {
                                        gameWorldManager.GetBorn().Move(MoveDirection.Right);
                                    }
                                    else
                                    {
                                        gameWorldManager.GetBorn().Move(MoveDirection.Stop);
                                    }
                                }
                                else if (Input.acceleration.x > bornMoveSensibility)
                                {
                                    if (Input.acceleration.x < 1)
                                    {
                                        gameWorldManager.GetBorn().Move(MoveDirection.Left);
                                    }
                                    else
                                    {
                                        gameWorldManager.GetBorn().Move(MoveDirection.Stop);
                                    }
                                }
                                else
                                {
                                    gameWorldManager.GetBorn().Move(MoveDirection.Stop);
                                }
                            }
                            float bornJumpAccelerationSensibility;
                            if (hudManager.GetDevice() == VD_Device.IPad)
                            {
                                bornJumpAccelerationSensibility = bornJumpAccelerationSensibilityIPad;
                            }
                            else
                            {
                                bornJumpAccelerationSensibility = bornJumpAccelerationSensibilityIPhone;
                            }
                            if (hudManager.GetHudMode() == HudMode.Accelerometer)
                            {
                                float cancelBounceAccelerationSensibility;
                                if (hudManager.GetDevice() == VD_Device.IPad)
                                {
                                    cancelBounceAccelerationSensibility = cancelBounceAccelerationSensibilityIPad;
                                }
                                else
                                {
                                    cancelBounceAccelerationSensibility = cancelBounceAccelerationSensibilityIPhone;
                                }
                                if ((Mathf.Abs(lastInsideControlLimitsAcceleration.z - Input.acceleration.z) > bornJumpAccelerationSensibility))
                                {
                                    gameWorldManager.GetBorn().Jump();
                                }
                                if ((Mathf.Abs(lastInsideControlLimitsAcceleration.z - Input.acceleration.z) > cancelBounceAccelerationSensibility))
                                {
                                    acelerometarHasCancelledJump = true;
                                }

                                if (acelerometarHasCancelledJump)
                                {
                                    gameWorldManager.GetBorn().CancelBounce();
                                }
                                if (gameWorldManager.GetBorn().AcelerometerCanResetCancelJump())
                                {
                                    acelerometarHasCancelledJump = false;
                                }
                            }
                            lastInsideControlLimitsAcceleration = Input.acceleration;
                        }
                        else
                        {
                            gameWorldManager.GetBorn().Move(MoveDirection.Stop);
                        }
                    }
				}
			}
		}
	}
	
	private bool IsInsideControlLimits()
    {
        if (gameWorldManager.GetOrientation() == Orientation.Left)
        {
            return Input.acceleration.y < 0.0f;
        }
        else //Invertido
        {
            return Input.acceleration.y > 0.0f;
        }
	}

    void UpdateMouseFocus()
    {
        VD_HudElement hudElementSelected = null;
        if (menuManager.GetGameState() != GameState.Playing)
        {
            if (mousePositionSinceLastMouseFocus.x != GetScreenMousePosition().x
                    || mousePositionSinceLastMouseFocus.y != GetScreenMousePosition().y)
            {
                if (hudManager.CheckIfItWouldClick(GetScreenMousePosition().x, GetScreenMousePosition().y, 3, ref hudElementSelected))
                {
                    if (hudElementSelected.mUpHudElement != null
                        || hudElementSelected.mDownHudElement != null
                        || hudElementSelected.mLeftHudElement != null
                        || hudElementSelected.mRightHudElement != null)
                    {
                        hudManager.InvalidateKeyboardPressed();
                        hudManager.SetFocus(hudElementSelected);
                    }
                }
                mousePositionSinceLastMouseFocus = GetScreenMousePosition();
            }
        }
    }

    void ReadInputTouch()
	{
        int touchCount = Input.touchCount;
		
        for(int i = 0; i < touchCount && i < touches.Length; i++)
        {
            UnityEngine.Touch touchData = Input.GetTouch(i);
			
			int fingerId = touchData.fingerId;
			
			touches[i].hasTouch = true;
            touches[i].x = touchData.position.x;
            touches[i].y = touchData.position.y;
			touches[i].fingerId = fingerId;
        }
	}

	void ProcessSoftKeys()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			switch(menuManager.GetGameState())
			{
                case GameState.EndDemoScreen:
                    break;
				case GameState.SelectLanguage:
					break;
				case GameState.MainMenu:
                    EtceteraAndroid.setAlertDialogTheme(4);
                    EtceteraAndroid.showAlert("Exit game", "Do you really want to quit?", "No!", "Quit");
					break;
				case GameState.Achievements:
					#if UNITY_ANDROID
					hudManager.GetHudElement("AchievementsBackToMainMenu").DoClick(0);
					#endif
					break;
				case GameState.Playing:
					#if UNITY_ANDROID
					hudManager.GetHudElement("HudPause").DoClick(0);
					#endif
					break;
				case GameState.PauseMainMenu:
					#if UNITY_ANDROID
					hudManager.GetHudElement("HudPauseResumeGame").DoClick(0);
					#endif
					break;
				case GameState.PauseSettingsMenu:
					#if UNITY_ANDROID
                    hudManager.GetHudElement("PauseSettingsBackToPauseMainMenu").DoClick(0);
					#endif
					break;
                case GameState.SelectLanguagePause:
					#if UNITY_ANDROID
                    hudManager.GetHudElement("LanguageSelectorBackToPauseSettings").DoClick(0);
					#endif
					break;
				case GameState.SettingsMenu:
					#if UNITY_ANDROID
					hudManager.GetHudElement("SettingsBackToMainMenu").DoClick(0);
					#endif
					break;
				case GameState.SelectLevelMenuWorld01:
					#if UNITY_ANDROID
					hudManager.GetHudElement("SelectLevelBackToMainMenu1").DoClick(0);
					#endif
					break;
				case GameState.SelectLevelMenuWorld02:
					#if UNITY_ANDROID
					hudManager.GetHudElement("SelectLevelBackToMainMenu2").DoClick(0);
					#endif
					break;
				case GameState.SelectLevelMenuWorld03:
					#if UNITY_ANDROID
					hudManager.GetHudElement("SelectLevelBackToMainMenu3").DoClick(0);
					#endif
					break;
				case GameState.SelectLevelMenuWorld04:
					#if UNITY_ANDROID
					hudManager.GetHudElement("SelectLevelBackToMainMenu4").DoClick(0);
					#endif
					break;
				case GameState.SelectLevelMenuWorld05:
					#if UNITY_ANDROID
					hudManager.GetHudElement("SelectLevelBackToMainMenu5").DoClick(0);
					#endif
					break;

				case GameState.SelectProfileMenu:
					#if UNITY_ANDROID
					hudManager.GetHudElement("SelectProfileBackToMainMenu").DoClick(0);
					#endif
					break;
				case GameState.ExtrasMenu:
					#if UNITY_ANDROID
					hudManager.GetHudElement("ExtrasBackToMainMenu").DoClick(0);
					#endif
					break;
				case GameState.ArtGallery:
					#if UNITY_ANDROID
					hudManager.GetHudElement("ExtrasBackToMainMenu").DoClick(0);
					#endif
					break;

				case GameState.QualityOptions:
					#if UNITY_ANDROID
					hudManager.GetHudElement("QualitySettingsBackToSettings").DoClick(0);
					#endif
					break;

				case GameState.PauseQualityOptions:
					#if UNITY_ANDROID
					hudManager.GetHudElement("PauseQualityOptionsBackToPauseSettings").DoClick(0);
					#endif
					break;

					default: break;
			}
		}
	}

    public void OnClickPopUpQuit(string button)
    {
        if (button == "Quit")
        {
            Application.Quit();
        }
    }
    
}
