/*
 * Places a HUD element relative to the HUD camera using an alignment corner, offsets and the HUD
 * size from the hud manager, and keeps a rectangular click quad for hit-testing touches.
 * Initialize stores the starting transform and the manager singletons, then calls
 * CalculateTransforms. That method turns a raw position into relativeElementPosition and rebuilds
 * scale, rotation, position and click quad in that order. Input code calls DoClick to set
 * isActivated, UpdateActivations to turn it into press-down and press-up edges against
 * wasActivated, and PrepareForNextRead to roll the state forward. While the element is added to
 * the hud manager, LateUpdate re-anchors it to the camera each frame and pushes its state to a
 * synced copy.
 */
using UnityEngine;

public class VD_HudElement : MonoBehaviour
{
    /// <summary>
    /// When false, Lock does nothing, so the element never becomes locked through it.
    /// </summary>
    public bool locksFingerWhenTouched = true;
    public bool isTouchable = true;
    public Color debugLinesColor = Color.green;
    /// <summary>
    /// When false, DoClick(int) returns false before touching any state; the point-based DoClick
    /// does not read this flag.
    /// </summary>
    public bool AllowPressEnter = true;

    protected VD_Quad quad;
    protected VD_HudManager hudManager;
    protected VD_InputManager inputManager;
    protected VD_GameWorldManager gwm;
    /// <summary>
    /// Position of the last touch inside the click quad, as written by VD_Quad.IsPointInsideQuad;
    /// Reset sets it back to zero.
    /// </summary>
    protected Vector2 relativeClickPosition;

    /// <summary>
    /// When set, position and click quad are shifted by the offset of this screen's quad center
    /// from the HUD camera.
    /// </summary>
    public VD_Screen screenToAttach;

    /// <summary>
    /// Offset from the anchored corner, already multiplied by the HUD size; SetPosition adds it
    /// after anchoring.
    /// </summary>
    protected Vector3 relativeElementPosition;
    /// <summary>
    /// Scale captured by CalculateTransforms; SetScale multiplies it by the HUD size.
    /// </summary>
    protected Vector3 relativeScale;

    /// <summary>
    /// isActivated is set by clicks during the current read. wasActivated holds the previous read's
    /// value, and the two press flags are the edges derived from both.
    /// </summary>
    protected bool isActivated;
    private bool isPressUp;
    private bool isPressDown;
    protected bool wasActivated;

    /// <summary>
    /// While locked, clicks from any touch id other than lockedTouchId are rejected unless
    /// canProcessMultipleTouches is true.
    /// </summary>
    protected bool locked;
    protected int lockedTouchId;
    [System.NonSerialized]
    public int[] allowedFingerIds = new int[] { 0, 1, 2, 3, 4 };

    [System.NonSerialized]
    public int lastTouchId;

    /// <summary>
    /// Starts false, so clicks are ignored and every isElement query returns false until Enable
    /// runs; Reset calls Enable when the element is added.
    /// </summary>
    private bool my_enabled;
    protected bool hidden;

    public float positionOffsetX;
    public float positionOffsetY;

    /// <summary>
    /// Each margin grows the click quad by its full amount and moves the center by half of it, so
    /// one edge stays put and the opposite edge moves. Example: top 0.2 on a height of 1 gives
    /// height 1.2 with the center 0.1 higher, leaving the bottom edge where it was.
    /// </summary>
    public float clickQuadOffsetLeft;
    public float clickQuadOffsetRight;
    public float clickQuadOffsetTop;
    public float clickQuadOffsetBottom;

    public bool isCopy = false;

    /// <summary>
    /// Added to hudManager.hudZposition for both the transform's z and the click quad's z.
    /// </summary>
    public float zOrder = 0;
    public HudAlignment alignment = HudAlignment.TopLeft;

    /// <summary>
    /// Chooses basicHudSize over hudSize when scaling position and scale.
    /// </summary>
    public bool forceBasicGameSize = true;	
	
	/// <summary>
	/// Reset and LateUpdate do nothing while this is false.
	/// </summary>
	public bool isAddedToHudManager = false;
    [System.NonSerialized]
    public bool isInitialized;

    public int priority = 0;
    private bool canControl;

    public bool canProcessMultipleTouches = false;

    private bool untouchableTemp = false;
	
    /// <summary>
    /// Captured by Initialize and RecalculateInitialTransform; RecalculateTransforms replays them.
    /// </summary>
    protected Vector3 initialScale;
    protected Vector3 initialPosition;

    public float zRotation;

    /// <summary>
    /// When any of the up, down, left or right links is set, an accepted click also asks the hud
    /// manager to focus this element.
    /// </summary>
    public VD_HudElement mUpHudElement;
    public VD_HudElement mDownHudElement;
    public VD_HudElement mDownAuxHudElement;
    public VD_HudElement mLeftHudElement;
    public VD_HudElement mRightHudElement;
    public VD_HudElement mRightAuxHudElement;
    public VD_HudElement mLeftIntroElement;
    public VD_HudElement mRightIntroElement;

    public bool setMouseClickedState = false;
    /// <summary>
    /// DoSync pushes this element's state to syncedHudElement; hudElementSyncedFrom is the
    /// back-link held by the copy.
    /// </summary>
    private VD_HudElement syncedHudElement;
    private VD_HudElement hudElementSyncedFrom;

    #region auxiliar_methods
    public VD_HudElement GetHudElementSyncedFrom()
    {
        return hudElementSyncedFrom;
    }

    private void SetSyncedHudElementSyncedFrom(VD_HudElement hudElementToSyncFrom)
    {
        hudElementSyncedFrom = hudElementToSyncFrom;
    }

    private void SetSyncedHudElement(VD_HudElement hudElementToSync)
    {
        syncedHudElement = hudElementToSync;
    }

    private VD_HudElement GetHudElementToSync()
    {
        return syncedHudElement;
    }

    public void Lock(int id)
    {
        if (locksFingerWhenTouched)
        {
            locked = true;
            lockedTouchId = id;
        }
    }

    public Color GetDebugLinesColor()
    {
        return debugLinesColor;
    }

    /// <summary>
    /// Only clears the flag; lockedTouchId keeps its value but is not consulted while unlocked.
    /// </summary>
    public void Release()
    {
        locked = false;
    }

	public virtual void SetHudMode(HudMode mode){
	}

    public void SetUntouchableTemporarily(bool untouchable)
    {
        untouchableTemp = untouchable;
    }

    public bool IsUntouchableTemporarily()
    {
        return untouchableTemp;
    }
    #endregion

    #region init_methods

    /// <summary>
    /// The initial transform must be stored before CalculateTransforms changes it. hudManager must
    /// also be set before that call, because it reads the HUD sizes and the camera.
    /// </summary>
    public virtual void Initialize()
    {
        initialScale = transform.localScale;
        initialPosition = transform.position;

        // Elements already on OnlyTV, HudTV or HudGamepad keep their layer; any other layer is
        // replaced with Hud.
        if (gameObject.layer != LayerMask.NameToLayer("OnlyTV") && gameObject.layer != LayerMask.NameToLayer("HudTV") && gameObject.layer != LayerMask.NameToLayer("HudGamepad"))
            gameObject.layer = LayerMask.NameToLayer("Hud");

        gwm = VD_GameWorldManager.Instance;

        Transform associatedText = transform.FindChild("AssociatedText");
        if (associatedText != null)
            associatedText.gameObject.layer = LayerMask.NameToLayer("Hud");

        hudManager = VD_HudManager.Instance;
        inputManager = VD_InputManager.Instance;

        CalculateTransforms(transform.localScale, transform.position);

        canControl = inputManager.CanControl();
        untouchableTemp = false;

        if (alignment != HudAlignment.Center)
        {
        }

        isInitialized = true;
    }

    public bool IsInitialized()
    {
        return isInitialized;
    }

    public Vector3 GetInitialPosition()
    {
        return initialPosition;
    }

    public Vector3 GetInitialScale()
    {
        return initialScale;
    }

    /// <summary>
    /// Makes the current transform the new starting state, so later RecalculateTransforms calls
    /// replay from here.
    /// </summary>
    public void RecalculateInitialTransform()
    {
        initialScale = transform.localScale;
        initialPosition = transform.position;

        CalculateTransforms(transform.localScale, transform.position);
    }

    /// <summary>
    /// The y value is negated for the top alignments and x for the right alignments, then both are
    /// multiplied by the chosen HUD size, and z is dropped. Example: TopLeft with p=(0.1,0.2) and
    /// basicHudSize (16,9) gives (1.6,-1.8).
    /// </summary>
    public void CalculateTransforms(Vector3 scale, Vector3 p)
    {
        relativeScale = scale;
        relativeElementPosition = new Vector3(p.x, p.y, 0);

        switch (alignment)
        {
            case HudAlignment.TopLeft:
                relativeElementPosition.y = -relativeElementPosition.y;
                break;
            case HudAlignment.TopRight:
                relativeElementPosition.y = -relativeElementPosition.y;
                relativeElementPosition.x = -relativeElementPosition.x;
                break;
            case HudAlignment.BottomLeft:
                break;
            case HudAlignment.BottomRight:
                relativeElementPosition.x = -relativeElementPosition.x;
                break;
            case HudAlignment.Center:
                break;
            default:
                break;
        }

        if (forceBasicGameSize)
        {
            relativeElementPosition.x = relativeElementPosition.x * hudManager.basicHudSize.x;
            relativeElementPosition.y = relativeElementPosition.y * hudManager.basicHudSize.y;
        }
        else
        {
            relativeElementPosition.x = relativeElementPosition.x * hudManager.hudSize.x;
            relativeElementPosition.y = relativeElementPosition.y * hudManager.hudSize.y;
        }

        RecalculateHudQuad();
    }

    public virtual void OnAddedToHudManager()
    {
    }

    public virtual void OnRemovedFromHudManager()
    {
    }
    #endregion

    public void DoSync()
    {
        if (syncedHudElement != null)
            syncedHudElement.Sync(this);
    }

    public virtual void OnTryToMoveFocus() 
    {
    }

    public virtual void OnFocus()
    {
    }

    public virtual void OnUnfocus()
    {
    }

    #region move_element_methods
    public virtual void SetCanControl(bool can)
    {
        canControl = can;
    }

    public bool CanControl()
    {
        return canControl;
    }

    /// <summary>
    /// Has no effect until the element has been added to the hud manager.
    /// </summary>
    public virtual void Reset()
    {
        if (isAddedToHudManager)
        {
            isActivated = false;
            isPressUp = false;
            isPressDown = false;
            wasActivated = false;
            lastTouchId = -1;
            canControl = true;
            Release();
            Enable();
            Show();
            relativeClickPosition = Vector2.zero;
            untouchableTemp = false;
        }
    }

    /// <summary>
    /// Scale must come first, because SetPosition uses localScale for its half-size anchoring and
    /// SetClickQuad uses both localScale and the final position.
    /// </summary>
    protected void RecalculateHudQuad()
    {
        SetScale();
        SetRotation();
        SetPosition();
        SetClickQuad();
    }

    /// <summary>
    /// The quad center is the camera-relative position shifted by half the HUD size, so the origin
    /// sits at a HUD corner. Example: an element exactly at the camera position gets center
    /// (halfHudSize.x, halfHudSize.y).
    /// </summary>
    protected virtual void SetClickQuad()
    {
        Vector3 centerQuadPosition = transform.position - hudManager.GetHudCamera().transform.position;
        if (screenToAttach != null)
            centerQuadPosition = AddAttachToScreenOffset(transform.position - hudManager.GetHudCamera().transform.position);

        centerQuadPosition.z = hudManager.hudZposition + zOrder;

        centerQuadPosition.x += hudManager.halfHudSize.x;
        centerQuadPosition.y += hudManager.halfHudSize.y;

        centerQuadPosition.x += (clickQuadOffsetLeft * 0.5f);
        centerQuadPosition.y += (clickQuadOffsetTop * 0.5f);

        centerQuadPosition.x -= (clickQuadOffsetRight * 0.5f);
        centerQuadPosition.y -= (clickQuadOffsetBottom * 0.5f);

        // The quad's size is the transform scale plus the margins on each axis.
        quad = new VD_Quad(centerQuadPosition, transform.localScale.x + clickQuadOffsetLeft + clickQuadOffsetRight, transform.localScale.y + clickQuadOffsetBottom + clickQuadOffsetTop);
    }

    protected virtual void SetScale()
    {
        Vector3 scale = transform.localScale;

        if (forceBasicGameSize)
        {
            scale.x = relativeScale.x * hudManager.basicHudSize.x;
            scale.y = relativeScale.y * hudManager.basicHudSize.y;
        }
        else
        {
            scale.x = relativeScale.x * hudManager.hudSize.x;
            scale.y = relativeScale.y * hudManager.hudSize.y;
        }

        // Depth scale is pinned to 1 regardless of relativeScale.
        scale.z = 1;

        transform.localScale = scale;
    }

    protected virtual void SetRotation()
    {
        transform.rotation = hudManager.GetHudCamera().transform.rotation;
        // Copies the camera rotation, then turns 180 degrees about y and zRotation about z.
        transform.Rotate(new Vector3(0, 180, zRotation));
    }

    /// <summary>
    /// Starts from the camera position and moves the element so that its edge meets the aligned HUD
    /// edge, then applies the offsets. Example TopLeft: halfHudSize.x 8, scale.x 2, positionOffsetX
    /// 0.5 gives x += 1 - 8 + 0.5 = -6.5, which puts the left edge at -7.5. Center adds nothing at
    /// this step.
    /// </summary>
    protected virtual void SetPosition()
    {
        Vector3 position = transform.position;
        position = hudManager.GetHudCamera().transform.position;

        switch (alignment)
        {
            case HudAlignment.TopLeft:
                position.x += transform.localScale.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
                position.y += -transform.localScale.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
                break;
            case HudAlignment.TopRight:
                position.x += -transform.localScale.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
                position.y += -transform.localScale.y * 0.5f + hudManager.halfHudSize.y - positionOffsetY;
                break;
            case HudAlignment.BottomLeft:
                position.x += transform.localScale.x * 0.5f - hudManager.halfHudSize.x + positionOffsetX;
                position.y += transform.localScale.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
                break;
            case HudAlignment.BottomRight:
                position.x += -transform.localScale.x * 0.5f + hudManager.halfHudSize.x - positionOffsetX;
                position.y += transform.localScale.y * 0.5f - hudManager.halfHudSize.y + positionOffsetY;
                break;
            case HudAlignment.Center:
                break;
            default:
                break;
        }

        position.z = hudManager.hudZposition + zOrder;

        position += relativeElementPosition;

        position = AddAttachToScreenOffset(position);

        transform.position = position;
    }

    /// <summary>
    /// Adds the attached screen's quad center minus the camera's x and y; z is unchanged, and the
    /// position is returned as-is when no screen is attached.
    /// </summary>
    protected Vector3 AddAttachToScreenOffset(Vector3 currentPosition)
    {
        if (screenToAttach != null)
        {
            Vector3 screenToAttachPosition = new Vector3(screenToAttach.quad.center.x - hudManager.GetHudCamera().transform.position.x, screenToAttach.quad.center.y - hudManager.GetHudCamera().transform.position.y, 0);
            currentPosition += screenToAttachPosition;
        }

        return currentPosition;
    }

    /// <summary>
    /// Rebuilds from the transform stored by Initialize or RecalculateInitialTransform.
    /// </summary>
    public virtual void RecalculateTransforms()
    {
        CalculateTransforms(initialScale, initialPosition);
        RecalculateHudQuad();
    }

    public virtual void Update()
    {
    }

    public virtual void ForceSelectedClickMesh(bool aForce)
    { 
    }

    public virtual void DoLeftIntroAction()
    {
    }

    public virtual void DoRightIntroAction()
    {
    }

    public virtual void OnActivateNavigation()
    { 
    }

    public virtual void OnDeactivateNavigation()
    { 
    }

    /// <summary>
    /// Re-anchors to the camera every frame. The click quad is measured relative to the camera, so
    /// it is rebuilt here only when attached to a screen, whose center can move.
    /// </summary>
    public virtual void LateUpdate()
    {
        if (isAddedToHudManager)
        {
            SetPosition();
            SetRotation();

            if (screenToAttach != null)
                SetClickQuad();

            DoSync();
        }
    }
    #endregion
    #region logic_methods
    /// <summary>
    /// Example: wasActivated true and isActivated false make isPressUp true for this read only.
    /// </summary>
    public void UpdateActivations()
    {
        isPressUp = !isActivated && wasActivated;
        isPressDown = isActivated && !wasActivated;
    }

    /// <summary>
    /// Clears isActivated, so an element stays active in the next read only if it is clicked again;
    /// the edges must be read before this call.
    /// </summary>
    public void PrepareForNextRead()
    {
        isPressUp = false;
        isPressDown = false;
        wasActivated = isActivated;
        isActivated = false;
    }

    /// <summary>
    /// Activates without a hit test. It returns true only on the change from inactive to active; a
    /// second accepted click in the same read returns false but still updates lastTouchId.
    /// </summary>
    public bool DoClick(int clickId)
    {
        bool activatedChanged = false;

        if (!AllowPressEnter)
            return false;

        if (my_enabled)
        {
            if (!locked || clickId == lockedTouchId || canProcessMultipleTouches)
            {
                if (!isActivated)
                {
                    isActivated = true;
                    activatedChanged = true;
                    if (mUpHudElement != null || mDownHudElement != null || mLeftHudElement != null || mRightHudElement != null)
                        hudManager.SetFocus(this);
                }
                lastTouchId = clickId;
            }
            else
                lastTouchId = -1;
        }
        else
        {
            lastTouchId = -1;
        }
        return activatedChanged;
    }

    protected virtual void DoOnClickEvents(float x, float y)
    {
    }

    /// <summary>
    /// Hit-tests without changing state; it reports no click whenever the element is locked, even
    /// for the locked touch id.
    /// </summary>
    public bool CheckIfItWouldClick(float x, float y, int clickId)
    {
        Vector2 posRelative = Vector2.zero;
        bool isClicked = false;

        if (my_enabled && !locked)
        {
            isClicked = quad.IsPointInsideQuad(new Vector2(x, y), ref posRelative);
        }
        return isClicked;
    }

    /// <summary>
    /// Returns whether the point lies inside the click quad. relativeClickPosition is overwritten
    /// on every accepted touch, hit or miss. DoOnClickEvents runs on a hit or when the element was
    /// active last read, so subclasses keep receiving a touch that has left the quad.
    /// </summary>
    public virtual bool DoClick(float x, float y, int clickId)
    {
        Vector2 posRelative = Vector2.zero;
        bool isClicked = false;

        if (my_enabled)
        {
            if (!locked || clickId == lockedTouchId || canProcessMultipleTouches)
            {
                isClicked = quad.IsPointInsideQuad(new Vector2(x, y), ref posRelative);

                if (isClicked && !isActivated)
                {
                    isActivated = true;
                }

                if (isClicked)
                {
                    lastTouchId = clickId;
                    if (mUpHudElement != null || mDownHudElement != null || mLeftHudElement != null || mRightHudElement != null)
                        hudManager.SetFocus(this);
                }

                relativeClickPosition = posRelative;

                if (isClicked || wasActivated)
                {
                    DoOnClickEvents(x, y);
                }
            }
            else
                lastTouchId = -1;
        }
        else
        {
            lastTouchId = -1;
        }
        return isClicked;
    }

    /// <summary>
    /// Copies the source's activation and touch data, then recomputes the edges against this
    /// element's own wasActivated.
    /// </summary>
    public virtual void Sync(VD_HudElement hudElementToSyncFrom)
    {
        isActivated = hudElementToSyncFrom.isActivated;
        lastTouchId = hudElementToSyncFrom.lastTouchId;
        relativeClickPosition = hudElementToSyncFrom.relativeClickPosition;
        UpdateActivations();
    }

    public virtual void OnInitializeLevel()
    {
    }

    /// <summary>
    /// Sets isCopy to true and isInitialized to false around the creation call, then restores both.
    /// The copy is renamed with a TV suffix and marked as a copy. The original goes to the gamepad
    /// layer and the copy to the TV layer, and DoSync then feeds this element's state to the copy.
    /// </summary>
    private void CloneAndSync()
    {
        if (!isCopy)
        {
            isCopy = true;
            bool inialized = isInitialized;
            isInitialized = false;
            Object hudElementGod = (Object)this.gameObject;
            VD_HudElement copyElement = gwm.CreateGameObject(hudElementGod, initialPosition, transform.rotation, isAddedToHudManager).GetComponent<VD_HudElement>();
            isCopy = false;
            isInitialized = inialized;
            copyElement.name = this.name + "TV";

            // if the hud is supouse to be persistant, make him persistant from the start
            if (gwm.IsPersistent(gameObject))
                DontDestroyOnLoad(copyElement);

            SetSyncedHudElement(copyElement);
            copyElement.SetSyncedHudElementSyncedFrom(this);
            copyElement.isCopy = true;
            hudManager.SetToHudGamepadLayer(gameObject);
            hudManager.SetToHudTVLayer(copyElement.gameObject);
        }
    }
    #endregion

    #region logic_methods
    public bool isElementActivated()
    {
        return my_enabled && isActivated;
    }

    public bool isElementPressUp()
    {
        return my_enabled && isPressUp;
    }

    public bool isElementPressDown()
    {
        return my_enabled && isPressDown;
    }

    /// <summary>
    /// True on the press-up read only if the input manager no longer reports the last accepted
    /// touch id.
    /// </summary>
    public bool isElementPressUpAndFingerReleased()
    {
        return isElementPressUp() && !inputManager.HasTouch(lastTouchId);
    }

    public bool IsEnabled()
    {
        return my_enabled;
    }

    public virtual void Enable()
    {
        my_enabled = true;
    }

    public virtual void Disable()
    {
        my_enabled = false;
    }

    public virtual void Show()
    {
        hidden = false;
    }

    public virtual void Hide()
    {
        hidden = true;
    }

    /// <summary>
    /// Here it only calls Hide; subclasses may override it separately.
    /// </summary>
    public virtual void ForceHide()
    {
        Hide();
    }

    public bool IsHidden()
    {
        return hidden;
    }

    public virtual void ApplyHudElementEffects()
    {
    }
    #endregion
}
