/*
 * Drives the main orthographic camera: it sizes the projection to the screen, eases between screen
 * positions, follows the void sprite and animates zooms. UpdateCamera runs each frame and
 * dispatches on the current CameraMode. Initialize has to run first, because it fetches the world,
 * brush and input managers and sets initialZoomScale, the baseline for every zoom target.
 * SetCameraTransition records a start point, a timestamp and a reset pause total, and the
 * per-frame interpolation eases from them. ZoomIn and ZoomOut switch to zoom modes that
 * UpdateZoomScale advances until ZoomOut hands over to its chosen mode.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
public class VD_GameCamera : VD_Manager
{
    /// <summary>
    /// Set in Awake. The HUD and paintings cameras read their projection from this single instance.
    /// </summary>
    public static VD_GameCamera Instance;
    /// <summary>
    /// Initialize, the zoom updates, MoveCamera and ForceCameraPos all pin the camera to this Z.
    /// </summary>
    public float cameraZ = -12f;
    /// <summary>
    /// The void sprite and wall prefabs are created at this Z.
    /// </summary>
    public float voidZ = -9.5f;
    public float transitionBetweenScreensTime = 0.5f; // seconds
    // perc is a measure of the smoothness between the lower bound of the acceleration (perc=0) and the upper bound (perc=1)
    public float smoothPerc = 0.5f; // between 0 and 1
    /// <summary>
    /// Speed cap used by MoveCamera. At 50 and a 0.02 s frame, each call moves at most 1 unit.
    /// </summary>
    public float maxDisplacementPerSecond = 50f;
    public float scrollRelativeZero = -5f;
    /// <summary>
    /// Written to Application.targetFrameRate during Initialize.
    /// </summary>
    public int Android_TargetFrameRate = 60;

    // For smaller intervals between updates
    public float transitionBetweenScreensTimeMenuMode = 0.6f;    // seconds
    /// <summary>
    /// SetTransitionInfo clamps the menu transition time to this value.
    /// </summary>
    public float maxTransitionBetweenScreensTimeMenuMode = 10f;

    private bool targetLock = false;

    /// <summary>
    /// The camera position when the current move began. Interpolation blends from here to
    /// targetCamPos.
    /// </summary>
    private Vector3 initTransitionPosition;
    private Vector3 targetCamPos; // cameras position
    /// <summary>
    /// Time.time when the current move began. Elapsed move time is Time.time minus this minus
    /// timePaused.
    /// </summary>
    private float timestamp; // measure time for time transitions
    [System.NonSerialized]
	protected VD_Terrain terrain1, terrain2;
    [System.NonSerialized]
    public bool isTransitioning = false;

    private VD_GameWorldManager gameWorldManager;
    private VD_InputManager inputManager;

    private CameraMode cameraMode;
    private VD_LogicVoidWall voidWall;
    private VD_LogicVoidSprite voidSprite1;

    public VD_Device defaultDevice;
    private VD_Device currentDevice;

    private float backGroundScrollFactor;

    /// <summary>
    /// UpdateCamera adds Time.deltaTime here on frames where the world reports paused, and both
    /// interpolators subtract the total from elapsed time.
    /// </summary>
    private float timePaused; // lo agregue porque cuando el juego se pausa me interesa mover la camara a su nueva posicion, pero "transitionBetweenScreensTime" es en tiempo real, y no me sirve. Por eso lo uso para calcular este tiempo virtual.

    /// <summary>
    /// The orthographic size set by CalculateOrthographicProjection. ZoomIn scales from it, and
    /// ZoomOut returns to it.
    /// </summary>
    private float initialZoomScale;
    private float targetZoomScale;
    private float currentZoomScale;
    private float zoomSpeed;
    private Vector3 targetZoomCenter;
    private Vector3 zoomInitialCenter;
    /// <summary>
    /// The size gap when the zoom started. UpdateZoomScale divides the remaining gap by it to get a
    /// 0..1 weight for the camera center.
    /// </summary>
    private float zoomInitialDifference;
    /// <summary>
    /// The mode ChangeCameraMode switches to once a zoom-out reaches its target size.
    /// </summary>
    private CameraMode cameraModeAfterZoomOut;

    /// <summary>
    /// Becomes true on the first real landscape reading. After that, FaceUp and FaceDown no longer
    /// force LandscapeLeft.
    /// </summary>
    private bool hasSetLandscape = false;

    private VD_BrushManager mBrushManager;
    
    /// <summary>
    /// Eased weight of the start position during a move: 1 when the move begins, 0 on arrival.
    /// </summary>
    private float percTransition = 0f;

    //Toggles TV mode on all cameras, used for the brush
    private bool tvDisplayActivated;
    
    private int originalTVCullingMask;
    
    private Vector3 initialVoidSpritePosition;
    private Vector3 initialVoidWallPosition;

    private void Awake()
    {
        VD_GameCamera.Instance = this;
    }

    public VD_Device GetDevice()
    {
        VD_Device device = defaultDevice;
        // The defaultDevice value is always replaced, so the result is AndroidTablet or Android
        // depending on IsTablet.
        if (IsTablet() == true)
        {
            device = VD_Device.AndroidTablet;
        }
        else
        {
            device = VD_Device.Android;
        }

        return device;
    }

    private bool IsTablet()
    {
        // Screen height in inches, e.g. 1200 px at 320 dpi is 3.75 (tablet) and 720 px at 320 dpi
        // is 2.25 (phone). If dpi is reported as 0, the float division yields infinity and the
        // device counts as a tablet.
        float screenPhysicalDimension = Screen.height / Screen.dpi;
        if (screenPhysicalDimension < 3.1)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public void SetNoTVMode(bool activated)
    {
    }

    private void SetScreenOrientation()
    {
        // Follows the device only between the two landscape orientations and ignores portrait
        // readings. Until a landscape reading has been seen, a device lying flat falls back to
        // LandscapeLeft.
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            hasSetLandscape = true;
        }
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
            hasSetLandscape = true;
        }
        else if (!hasSetLandscape)
        {
            if (Input.deviceOrientation == DeviceOrientation.FaceDown || Input.deviceOrientation == DeviceOrientation.FaceUp)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
        }
        
    }

    public Orientation GetOrientation()
    {
        return Orientation.Left;
    }


    private void SetScreenSettings()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// Pausing, resuming and focus changes all re-run the orientation check, so the screen matches
    /// how the device is held on return.
    /// </summary>
    public void OnApplicationPause()
    {
        SetScreenOrientation();
    }

    public void OnApplicationFocus()
    {
        SetScreenOrientation();
    }

    private void SetTargetApplicationFramerate()
    {
        Application.targetFrameRate = Android_TargetFrameRate;
    }

    public override void Initialize()
    {
        gameWorldManager = VD_GameWorldManager.Instance;
        mBrushManager = VD_BrushManager.Instance;
        // Force initial position
        Screen.autorotateToPortrait = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = false;
        // Passes the inspector menu transition time through the clamp in SetTransitionInfo.
        this.SetTransitionInfo(TransitionInfo.Complete, this.transitionBetweenScreensTimeMenuMode);
        base.Initialize();
        this.SetTargetApplicationFramerate();
        this.SetScreenOrientation();
        this.SetScreenSettings();
        // Only Z is forced; X and Y keep their scene placement.
        transform.position = new Vector3(transform.position.x, transform.position.y, cameraZ);
        
        // Must come before InitializeCameraMode, which sets the view to the initialZoomScale
        // computed here.
        CalculateOrthographicProjection();
        
        inputManager = VD_InputManager.Instance;
        
        this.InitializeCameraMode();
    }

    public void UpdateResolution()
    {
        // Also refreshes initialZoomScale, so zoom targets set after a resolution change use the
        // new baseline.
        this.CalculateOrthographicProjection();
    }

    private void SetZoomScale(float zoomScale)
    {
        camera.orthographicSize = zoomScale;
    }

    private void ForceZoomScale(float zoomScale)
    {
        // Jumps straight to the size. Target, current and camera size all agree afterwards, so
        // UpdateZoomScale has no size left to step.
        targetZoomScale = zoomScale;
        currentZoomScale = (targetZoomScale);
        SetZoomScale(targetZoomScale);
    }

    private void UpdateZoomScale()
    {
        // Steps the size toward the target at zoomSpeed units per second and snaps on arrival, so
        // it never overshoots. For example, going from 5 to 3 at speed 4 with 0.1 s frames takes
        // five steps of 0.4.
        if (currentZoomScale < targetZoomScale)
        {
            currentZoomScale += Time.deltaTime * zoomSpeed;
            if (currentZoomScale >= targetZoomScale)
            {
                currentZoomScale = targetZoomScale;
            }
            SetZoomScale(currentZoomScale);
        }
        else
        {
            if (currentZoomScale > targetZoomScale)
            {
                currentZoomScale -= Time.deltaTime * zoomSpeed;
                if (currentZoomScale <= targetZoomScale)
                {
                    currentZoomScale = targetZoomScale;
                }
                SetZoomScale(currentZoomScale);
            }
        }

        float absolute = 1;

        // Zoom-in uses the share of the gap already covered, and zoom-out uses the share still
        // left. With a 2-unit starting gap and 0.5 remaining, the weights are 0.75 and 0.25. A
        // zero starting gap keeps the weight at 1, which leaves the camera on targetZoomCenter.
        if (zoomInitialDifference != 0)
        {
            if (cameraMode == CameraMode.ZoomIn)
            {
                absolute = 1 - Mathf.Abs(currentZoomScale - targetZoomScale) / zoomInitialDifference;
            }
            else if (cameraMode == CameraMode.ZoomOut)
            {
                absolute = Mathf.Abs(currentZoomScale - targetZoomScale) / zoomInitialDifference;
            }
        }




        // Zoom-in moves the camera from zoomInitialCenter toward targetZoomCenter, and zoom-out
        // moves it back the other way as the gap closes.
        transform.position = absolute * targetZoomCenter + (1 - absolute) * zoomInitialCenter;
        // Re-pins Z, because blending the two centers also blends their Z values.
        transform.position = new Vector3(transform.position.x, transform.position.y, cameraZ);

        // Exact equality holds here because the stepping above snaps currentZoomScale onto the
        // target.
        if (cameraMode == CameraMode.ZoomOut && currentZoomScale == targetZoomScale)
        {
            ChangeCameraMode(cameraModeAfterZoomOut, false);
        }
    }

    public void Pause()
    {
        // The pause total is cleared only when no move is running. An unfinished move keeps the
        // pause time it has already collected.
        if (!isTransitioning)
            timePaused = 0;
    }

    public void Unpause()
    {
    }

    public void Reset()
    {
        if (gameWorldManager == null)
            gameWorldManager = VD_GameWorldManager.Instance;

        isTransitioning = false;
        percTransition = 0f;
        // Removes or recreates void objects to match the current mode after a running move has
        // been cancelled.
        CreateStuffForCameraMode();
    }

    public void ZoomIn(Vector3 center, float zoomScale, float zoomSpeed)
    {
        targetZoomCenter = center;
        // zoomScale multiplies the unzoomed size. For example, 0.5 with an initial size of 6 gives
        // a target of 3.
        targetZoomScale = zoomScale * initialZoomScale;
        this.zoomSpeed = zoomSpeed;

        // In normal mode the zoom starts from the pending screen target, and in void mode from the
        // live position. From any other mode, the previous start center and gap stay in place.
        switch (cameraMode)
        {
            case CameraMode.CameraNormal:
                zoomInitialCenter = targetCamPos;
                zoomInitialDifference = Mathf.Abs(currentZoomScale - targetZoomScale);
                break;
            case CameraMode.CameraVoid:
                zoomInitialCenter = this.transform.position;
                zoomInitialDifference = Mathf.Abs(currentZoomScale - targetZoomScale);
                break;
        }

        ChangeCameraMode(CameraMode.ZoomIn, false);
    }

    public void ZoomOut(CameraMode nextCameraMode)
    {
        cameraModeAfterZoomOut = nextCameraMode;
        targetZoomScale = initialZoomScale;

        // Only normal and void modes pick a new end center. Called during a zoom-in, it keeps the
        // zoom-in center, so the camera travels from that center back to where the zoom-in began.
        switch (cameraMode)
        {
            case CameraMode.CameraNormal:
                targetZoomCenter = targetCamPos;
                break;
            case CameraMode.CameraVoid:
                targetZoomCenter = voidSprite1.GetNextCameraPosition();
                break;
        }

        ChangeCameraMode(CameraMode.ZoomOut, false);
    }

    public void LateReset()
    {
        // In void mode, snaps to the sprite's camera position and updates the sprite and the wall;
        // every other mode does nothing.
        switch (cameraMode)
        {
            case CameraMode.CameraNormal:
                break;
            case CameraMode.CameraVoid:
                this.transform.position = voidSprite1.GetNextCameraPosition();
                voidSprite1.UpdatePosition();
                voidWall.UpdatePosition();
                break;
        }
    }

    public float GetBackGroundScrollFactor()
    {
        return backGroundScrollFactor;
    }

    public void SetBackGroundScrollFactor(float factor)
    {
        backGroundScrollFactor = factor;
    }

    private void InterpolateCam()
    {
        Vector3 p1 = this.transform.position;
        // Unity's Vector3 comparison uses a small tolerance. Once the weight reaches 0, the blend
        // equals targetCamPos exactly, so the next call ends the move.
        isTransitioning = (targetCamPos != p1);
        if (isTransitioning)
        {
            // important for interpolating
            percTransition = 1 - (Time.time - timestamp - timePaused) / transitionBetweenScreensTime;
            // The linear weight falls from 1 to 0 over transitionBetweenScreensTime of unpaused
            // time and is clamped at 0. For example, 0.25 s into a 0.5 s move gives 0.5, which the
            // smoothPerc 0.5 curve turns into 0.375.
            if (percTransition < 0)
                percTransition = 0;

            // interpolate position
            percTransition = percTransition * (1 - smoothPerc) + smoothPerc * (percTransition*percTransition);
            // Blends X and Y only. At a weight of 0.375, the camera sits 37.5% at the start and
            // 62.5% at the target, and Z is left unchanged.
            this.transform.position = new Vector3 (percTransition * initTransitionPosition.x + (1 - percTransition) * targetCamPos.x,
                                                      percTransition * initTransitionPosition.y + (1 - percTransition) * targetCamPos.y,
                                                   	  this.transform.position.z);
        }
    }

    public float GetTransitionPerc()
    {
        // Returns 0 once a move is forced or reset. It also reads 0 when the last move ended
        // naturally, since the clamp reaches 0 before arrival.
        return percTransition;
    }

    /// <summary>
    /// Uses the same easing as InterpolateCam, timed by the menu transition time. UpdateCamera
    /// calls this only while isTransitioning is true, so the else branch that shows the mouse
    /// cursor again runs on the call that first finds the camera on target.
    /// </summary>
    private void InterpolateCamMenuMode()
    {
        Vector3 p1 = this.transform.position;
        isTransitioning = (targetCamPos != p1);
        if (isTransitioning)
        {
            // important for interpolating
            percTransition = 1 - (Time.time - timestamp - timePaused) / transitionBetweenScreensTimeMenuMode;
            if (percTransition < 0)
                percTransition = 0;

            // interpolate position
            percTransition = percTransition * (1 - smoothPerc) + smoothPerc * (percTransition*percTransition);
            this.transform.position = new Vector3 (percTransition * initTransitionPosition.x + (1 - percTransition) * targetCamPos.x,
                                                  percTransition * initTransitionPosition.y + (1 - percTransition) * targetCamPos.y,
                                                  this.transform.position.z);
        }
        else
        {
            // When the camera arrives into position the mouse is enabled again
            mBrushManager.ChangeMouseVisible(true);
        }
    }

    public void SetTransitionInfo(TransitionInfo info, float transitionTime)
    {
        this.transitionBetweenScreensTimeMenuMode = transitionTime;

        // For example, 12 with a max of 10 becomes 10.
        if (transitionBetweenScreensTimeMenuMode > maxTransitionBetweenScreensTimeMenuMode)
        {
            transitionBetweenScreensTimeMenuMode = maxTransitionBetweenScreensTimeMenuMode;
        }
    }

    public bool IsTransitioning()
    {
        return isTransitioning;
    }

    public Vector3 GetTargetCameraPosition()
    {
        return targetCamPos;
    }

    private void CalculateOrthographicProjection()
    {
        // Compares the screen's height/width ratio with the base resolution's ratio, allowing 0.01
        // of slack. For a 1600x900 base (0.5625), a 4:3 screen (0.75) is taller. It keeps the base
        // width, so a base width of 16 gives size 16*0.75*0.5 = 6.
        float aspect = (float)Screen.height / (float)Screen.width;
        if (aspect > VD_ConfigurationManager.GetInstance().GetBasicGameResolution().y / VD_ConfigurationManager.GetInstance().GetBasicGameResolution().x + 0.01f)
        {
            this.camera.orthographicSize = VD_ConfigurationManager.GetInstance().GetBasicGameSize().x * ((float)Screen.height / (float)Screen.width) * 0.5f;
            // Child objects named Paintings and Background, when present, are scaled to the full
            // visible width and height.
            if (transform.FindChild("Paintings") != null)
            {
                Vector3 localScale = transform.FindChild("Paintings").transform.localScale;
                localScale.x = VD_ConfigurationManager.GetInstance().GetBasicGameSize().x;
                localScale.y = VD_ConfigurationManager.GetInstance().GetBasicGameSize().x * Screen.height / Screen.width;
                transform.FindChild("Paintings").transform.localScale = localScale;
            }
            if (transform.FindChild("Background") != null)
            {
                Vector3 localScale = transform.FindChild("Background").transform.localScale;
                localScale.x = VD_ConfigurationManager.GetInstance().GetBasicGameSize().x;
                localScale.y = VD_ConfigurationManager.GetInstance().GetBasicGameSize().x * Screen.height / Screen.width;
                transform.FindChild("Background").transform.localScale = localScale;
            }
        }
        else
        {
            // Screens no taller than the base ratio keep the base height, so the size is half of
            // it and the children's width follows the screen ratio.
            this.camera.orthographicSize = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y * 0.5f;
            if (transform.FindChild("Paintings") != null)
            {
                Vector3 localScale = transform.FindChild("Paintings").transform.localScale;
                localScale.x = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y * Screen.width / Screen.height;
                localScale.y = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y;
                transform.FindChild("Paintings").transform.localScale = localScale;
            }
            if (transform.FindChild("Background") != null)
            {
                Vector3 localScale = transform.FindChild("Background").transform.localScale;
                localScale.x = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y * Screen.width / Screen.height;
                localScale.y = VD_ConfigurationManager.GetInstance().GetBasicGameSize().y;
                transform.FindChild("Background").transform.localScale = localScale;
            }
        }
        // Stores the final size as the unzoomed baseline that ZoomIn and ZoomOut measure against.
        initialZoomScale = (camera.orthographicSize);
    }

    public float GetOrthographicSize()
    {
        return camera.orthographicSize;
    }

    public void ChangeTargetCamPos(Vector3 p)
    {
        // Keeps the start point and timestamp, so a running move bends toward the new point on its
        // existing schedule. While no move is running the camera stays put, because UpdateCamera
        // interpolates only when isTransitioning is true.
        targetCamPos = new Vector3(p.x, p.y, this.transform.position.z);
    }

    public void SetCameraTransition(Vector3 p)
    {
        targetCamPos = new Vector3(p.x, p.y, this.transform.position.z);
        // Starts a move from the current position, timed from now.
        timestamp = Time.time;
        isTransitioning = true;
        percTransition = 1;
        initTransitionPosition = this.transform.position;
        if (cameraMode == CameraMode.CameraMenu)
        {
            // In menu mode the mouse stays hidden until InterpolateCamMenuMode sees the camera
            // arrive.
            mBrushManager.ChangeMouseVisible(false);
        }
        // Clears the pause total so pauses from earlier moves are not subtracted from this one.
        timePaused = 0;
        
    }

    public void MoveCamera(Vector3 p)
    {
        // Fixes the displacement speed
        p = new Vector3(p.x, p.y, cameraZ);
        Vector3 distance = p - transform.position;
        if (distance == Vector3.zero)
        {
            return;
        }
        // Snaps onto the point when it is within one frame's allowance; otherwise it steps toward
        // it at the capped speed.
        if (distance.magnitude <= maxDisplacementPerSecond * Time.deltaTime)
        {
            transform.position = new Vector3(p.x, p.y, cameraZ);
        }
        else
        {
            distance.Normalize();
            transform.position += distance * maxDisplacementPerSecond * Time.deltaTime;
        }
    }

    public void ForceCameraPos(Vector3 p)
    {
        // Teleports and cancels any running move, so UpdateCamera stops interpolating.
        transform.position = new Vector3(p.x, p.y, cameraZ);
        isTransitioning = false;
        percTransition = 0;
    }

    public void ChangeCameraMode(CameraMode cam, bool createStuffForCameraMode)
    {
        cameraMode = cam;
        // When requested, void objects are created or removed for the new mode before input is
        // touched.
        if (createStuffForCameraMode)
            CreateStuffForCameraMode();

        // These managers are fetched here if Initialize has not run yet.
        if (inputManager == null)
        {
            inputManager = VD_InputManager.Instance;
        }
        if (mBrushManager == null)
        {
            mBrushManager = VD_BrushManager.Instance;
        }
        // Normal and void modes snap back to the unzoomed size and enable input. The zoom modes
        // disable input until ZoomOut's mode change enables it again, and menu mode changes
        // neither.
        switch (cameraMode)
        {
            case CameraMode.CameraNormal:
                ForceZoomScale(initialZoomScale);
                inputManager.EnableControl();
                break;
            case CameraMode.CameraVoid:
                ForceZoomScale(initialZoomScale);
                inputManager.EnableControl();
                break;
            case CameraMode.ZoomIn:
                inputManager.DisableControl();
                break;
            case CameraMode.ZoomOut:
                inputManager.DisableControl();
                break;
        }
    }

    private void InitializeCameraMode()
    {
        cameraMode = CameraMode.CameraNormal;
        ForceZoomScale(initialZoomScale);
    }

    private void CreateStuffForCameraMode()
    {
        // Menu and zoom modes leave the void objects as they are.
        switch (cameraMode)
        {
            case CameraMode.CameraNormal:
                this.DestroyVoidObjects();
                break;
            case CameraMode.CameraVoid:
                this.CreateVoidObjects();
                break;
        }
    }

    public void InitializeLevel()
    {
        // Picks up a void sprite and wall already placed in the loaded scene; each reference is
        // null if none exists.
        voidSprite1 = (VD_LogicVoidSprite)FindObjectOfType(typeof(VD_LogicVoidSprite));

        if (voidSprite1 != null)
        {
            initialVoidSpritePosition = voidSprite1.transform.position;
        }

        voidWall = (VD_LogicVoidWall)FindObjectOfType(typeof(VD_LogicVoidWall));

        if (voidWall != null)
        {
            initialVoidWallPosition = voidWall.transform.position;
        }
    }

    private void CreateVoidObjects()
    {
        // Uses the cached references first, then scene instances, and instantiates the prefabs
        // only as a last resort. Nothing happens before gameWorldManager is set.
        if (gameWorldManager != null)
        {
            if (voidSprite1 == null)
            {
                voidSprite1 = (VD_LogicVoidSprite)FindObjectOfType(typeof(VD_LogicVoidSprite));
                if (voidSprite1 == null)
                {
                    GameObject temp1 = gameWorldManager.CreateGameObject(Resources.Load("VoidSprite"), new Vector3(0, 0, voidZ), Quaternion.identity);
                    voidSprite1 = temp1.GetComponent<VD_LogicVoidSprite>();
                    // Only a newly created sprite is centered on the void screen.
                    voidSprite1.SetVoidScreenCenter();
                }
            }
            if (voidWall == null)
            {
                voidWall = (VD_LogicVoidWall)FindObjectOfType(typeof(VD_LogicVoidWall));
                if (voidWall == null)
                {
                    GameObject temp1 = gameWorldManager.CreateGameObject(Resources.Load("VoidWall"), new Vector3(0, 0, voidZ), Quaternion.identity);
                    voidWall = temp1.GetComponent<VD_LogicVoidWall>();
                }
            }
        }
    }

    public void ResetVoidSpriteToPositionX(float x)
    {
        if (voidSprite1 != null)
        {
            voidSprite1.ResetToPositionX(x);
        }
    }

    public bool VoidFinishedEatScreen()
    {
        if (voidSprite1 != null)
        {
            return voidSprite1.GetCurrentState() == LogicState.VoidEatScreenEnded;
        }
        // With no void sprite, this reports the screen as already eaten.
        return true;
    }

    public void SetChaseSpeedEqualToBornMaxWalkSpeed(bool activated)
    {
        if (voidSprite1 != null)
        {
            voidSprite1.SetChaseSpeedEqualToBornMaxWalkSpeed(activated);
        }
    }

    public void DestroyVoidObjects()
    {
        if (gameWorldManager != null)
        {
            if (voidWall != null)
            {
                // Objects flagged as destroyable are destroyed, and the others are reset to their
                // initial state for reuse.
                if (voidWall.isDestroyable == true)
                {
                    gameWorldManager.DestroyGameObject(voidWall.gameObject, false);
                }
                else
                {
                    voidWall.ResetToInitialState();
                }
            }

            if (voidSprite1 != null)
            {
                if (voidSprite1.isDestroyable == true)
                {
                    gameWorldManager.DestroyGameObject(voidSprite1.gameObject, false);
                }
                else
                {
                    voidSprite1.ResetToInitialState();
                }
            }
        }
    }
    
    public CameraMode GetCameraMode()
    {
        return cameraMode;
    }
    
    public void UpdateCamera()
    {
        if (gameWorldManager != null)
        {
            if (gameWorldManager.IsPaused())
            {
                // Feeds the pause total that the interpolators subtract from elapsed move time.
                timePaused += Time.deltaTime;
            }
        }

        // Checks the orientation every frame, in addition to the pause and focus callbacks.
        SetScreenOrientation();

        switch (cameraMode)
        {
            case CameraMode.CameraMenu:
                if (isTransitioning)
                {
                    InterpolateCamMenuMode();
                }
		        break;
	        case CameraMode.CameraNormal:
                if (isTransitioning)
                {
                    InterpolateCam();
                }
                break;
            case CameraMode.CameraVoid:
				// Void mode follows the sprite every frame and needs voidSprite1 to be set by
				// InitializeLevel or CreateVoidObjects.
				transform.position = voidSprite1.GetNextCameraPosition();
                break;
            case CameraMode.ZoomIn:
                UpdateZoomScale();
                break;
            case CameraMode.ZoomOut:
                UpdateZoomScale();
                break;
        }
    }


    public void UpdateCameraElementsResolution()
    {
        switch (cameraMode)
        {
            case CameraMode.CameraMenu:
                break;
            case CameraMode.CameraNormal:
                break;
            case CameraMode.CameraVoid:
                // Only void mode has elements to refresh. The sprite is laid out again, the camera
                // is snapped back to it, and the sprite is paused again when the world is paused.
                voidSprite1.UpdateResolution();
                this.transform.position = voidSprite1.GetNextCameraPosition();
                
                if (gameWorldManager.IsPaused())
                {
                    voidSprite1.SendMessage("Pause");
                }
                break;
            case CameraMode.ZoomIn:
                break;
            case CameraMode.ZoomOut:
                break;
        }
    }
}
