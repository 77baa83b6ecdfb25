/*
 * Keeps the registry of active HUD elements, keyed by GameObject name and also held in a list
 * ordered by descending priority, and drives them each frame. Touches arrive in screen pixels, are
 * converted to HUD units and offered to elements in priority order until one accepts.
 * ApplyHudElementEffects then counts the activated elements and applies their effects, and
 * PrepareForNextRead clears per-frame state. Re-sorting is deferred through a flag set on every
 * add or remove and acted on at the next click, effect pass or Reset. Initialize must run first
 * because it creates the collections that every other method uses.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_HudManager : VD_Manager
{
	public static VD_HudManager Instance;
	
    public float hudZposition = 10f;
    public float DefaultHideElapsedTime = 0.15f;
    public HudMode defaultHudMode = HudMode.Accelerometer;
    public float iPadHudFactor = 0.3f;
    /// <summary>
    /// The list and the dictionary hold the same registered elements. The list sets the hit-test
    /// order, and the dictionary gives lookup by GameObject name.
    /// </summary>
    private List<VD_HudElement> hudElements;
    private Dictionary<string, VD_HudElement> hudElementsDictionary;
    private VD_GameCamera hudCamera;
    [System.NonSerialized]
    public Vector2 hudSize;
    [System.NonSerialized]
    public Vector2 halfHudSize;
    [System.NonSerialized]
    public Vector2 basicHudSize;
    /// <summary>
    /// This count only grows in ApplyHudElementEffects and only returns to zero in
    /// PrepareForNextRead.
    /// </summary>
    private int numClickElementsThisFrame;
    private List<int> tochesReleasedThisFrame;
    private HudMode selectedHudMode;
    private bool hasToSortHudElements;
    private bool blockHud;
    private VD_HudElement mCurrentHudElement;
    private bool DeactivateNavigation;
    private THudDirections mLastDirection;
    private bool mKeyboardMovement;
    private string mLastFocus;

    public override void Initialize()
    {
        base.Initialize();
        this.hudCamera = VD_GameCamera.Instance;
        // The HUD area is the game size padded by 0.5 units on each axis, and it serves as the
        // clamp range for converted clicks.
        this.hudSize.y = VD_ConfigurationManager.GetInstance().GetGameSize().y + 0.5f;
        this.hudSize.x = VD_ConfigurationManager.GetInstance().GetGameSize().x + 0.5f;
        this.basicHudSize = VD_ConfigurationManager.GetInstance().GetBasicGameSize();
        this.halfHudSize = this.hudSize * 0.5f;
        this.hudElements = new List<VD_HudElement>();
        // The collections must exist before SetHudMode below, because it queries the dictionary.
        this.hudElementsDictionary = new Dictionary<string, VD_HudElement>();
        this.blockHud = false;
        this.SetHudMode(this.defaultHudMode);
        this.mCurrentHudElement = null;
        this.DeactivateNavigation = false;
    }

    public void UpdateResolution()
    {
        this.hudSize.y = VD_ConfigurationManager.GetInstance().GetGameSize().y + 0.5f;
        this.hudSize.x = VD_ConfigurationManager.GetInstance().GetGameSize().x + 0.5f;
        this.halfHudSize = this.hudSize * 0.5f;
        this.basicHudSize = VD_ConfigurationManager.GetInstance().GetBasicGameSize();
        // Every initialized element in the scene recalculates its transforms, not only the
        // registered ones.
        object[] array = Object.FindObjectsOfType(typeof(VD_HudElement));
        for (int i = 0; i < array.Length; i++)
        {
            object obj = array[i];
            VD_HudElement hudElement = (VD_HudElement)obj;
            if (hudElement.isInitialized)
            {
                hudElement.RecalculateTransforms();
            }
        }
    }

    public VD_Device GetDevice()
    {
        return this.hudCamera.GetDevice();
    }

    public HudMode GetHudMode()
    {
        return this.selectedHudMode;
    }

    public void SetHudMode(HudMode mode)
    {
        this.selectedHudMode = mode;
        // Re-registering the jump and slider elements passes the new mode to them through
        // AddHudElement's SetHudMode, Reset and DoSync.
        if (this.HasHudElement("HudJump"))
        {
            this.RemoveHudElement("HudJump");
            this.AddHudElement("HudJump");
        }
        if (this.HasHudElement("HudSlider"))
        {
            this.RemoveHudElement("HudSlider");
            this.AddHudElement("HudSlider");
        }
    }

    public void AddHudElement(string name)
    {
        // A duplicate name is ignored, so an element is registered at most once.
        if (this.hudElementsDictionary.ContainsKey(name))
        {
            return;
        }
        // A GameObject with this name must exist in the scene; when Find returns null, the
        // GetComponent call throws.
        VD_HudElement hudElement = GameObject.Find(name).GetComponent(typeof(VD_HudElement)) as VD_HudElement;
        if (hudElement != null)
        {
            // Initialization happens at most once per element; the mode is applied before Reset
            // and DoSync run.
            if (!hudElement.isInitialized)
            {
                hudElement.Initialize();
            }
            hudElement.SetHudMode(this.selectedHudMode);
            hudElement.OnAddedToHudManager();
            hudElement.isAddedToHudManager = true;
            hudElement.enabled = true;
            this.hudElements.Add(hudElement);
            this.hudElementsDictionary.Add(name, hudElement);
            // The new element is not hit-tested in priority order until the deferred sort runs.
            this.hasToSortHudElements = true;
            hudElement.Reset();
            hudElement.DoSync();
        }
    }

    public void SortHudElements()
    {
        this.hudElements.Sort(delegate(VD_HudElement e1, VD_HudElement e2)
        {
            // The list is sorted ascending and then reversed, so the highest priority is tested
            // first. List.Sort is not stable, so elements with equal priority can come out in any
            // order.
            return e1.priority.CompareTo(e2.priority);
        });
        this.hudElements.Reverse();
    }

    public void RemoveHudElement(string name)
    {
        if (this.hudElementsDictionary.ContainsKey(name))
        {
            // An entry whose element was destroyed is still removed, but it receives no callbacks.
            if (this.hudElementsDictionary[name] != null)
            {
                this.hudElementsDictionary[name].OnRemovedFromHudManager();
                this.hudElementsDictionary[name].DoSync();
                this.hudElementsDictionary[name].isAddedToHudManager = false;
            }
            this.hudElements.Remove(this.hudElementsDictionary[name]);
            this.hudElementsDictionary.Remove(name);
            this.hasToSortHudElements = true;
        }
    }

    public bool HasHudElement(string element)
    {
        return this.hudElementsDictionary.ContainsKey(element);
    }

    public VD_HudElement GetHudElement(string element)
    {
        // An unknown name throws KeyNotFoundException, so callers check HasHudElement first.
        return this.hudElementsDictionary[element];
    }

    public void ClearAllHudElements()
    {
    }

    public void Reset()
    {
        this.SortHudElements();
        this.hasToSortHudElements = false;
        this.PrepareForNextRead();
        object[] array = Object.FindObjectsOfType(typeof(VD_HudElement));
        for (int i = 0; i < array.Length; i++)
        {
            object obj = array[i];
            VD_HudElement hudElement = (VD_HudElement)obj;
            // Scene elements are matched by GameObject name; any element not registered is marked
            // as not added and has its component disabled.
            if (!this.hudElementsDictionary.ContainsKey(hudElement.name))
            {
                hudElement.isAddedToHudManager = false;
                hudElement.enabled = false;
            }
        }
        // Re-applying the current mode re-registers the jump and slider elements. Keyboard and
        // focus state are cleared afterwards.
        this.SetHudMode(this.selectedHudMode);
        this.mKeyboardMovement = false;
        this.mLastFocus = string.Empty;
    }

    public Camera GetHudCamera()
    {
        return this.hudCamera.GetComponent<Camera>();
    }

    public void PrepareForNextRead()
    {
        for (int i = 0; i < this.hudElements.Count; i++)
        {
            this.hudElements[i].PrepareForNextRead();
        }
        this.numClickElementsThisFrame = 0;
    }

    public float ScreenToHudClickX(float x)
    {
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        // Pixels are converted to units: orthographicSize × 2 is the view height, times the aspect
        // ratio gives the view width, and dividing by the screen width gives units per pixel. For
        // example, 1024×768 at size 6 gives a width of 16, so x = 512 becomes 8. The left border,
        // half of (bordered − game width), is then removed and the result is clamped to the HUD
        // width.
        x *= this.GetHudCamera().orthographicSize * 2f * aspectRatio / (float)Screen.width;
        x -= (VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x - VD_ConfigurationManager.GetInstance().GetGameSize().x) * 0.5f;
        if (x < 0f)
        {
            x = 0f;
        }
        else if (x > this.hudSize.x)
        {
            x = this.hudSize.x;
        }
        return x;
    }

    public float ScreenToHudClickY(float y)
    {
        // This is the same as the X conversion, but the view height needs no aspect ratio. The
        // result is clamped to [0, hudSize.y].
        y *= this.GetHudCamera().orthographicSize * 2f / (float)Screen.height;
        y -= (VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y - VD_ConfigurationManager.GetInstance().GetGameSize().y) * 0.5f;
        if (y < 0f)
        {
            y = 0f;
        }
        else if (y > this.hudSize.y)
        {
            y = this.hudSize.y;
        }
        return y;
    }

    public float HudToScreenClickX(float x)
    {
        // The left border is added back, the result is divided by the bordered width to get a
        // fraction, and that fraction is scaled by the configured screen width. For example, x =
        // 7, bordered 18, game 16 and screen 1024 gives (7 + 1) / 18 × 1024 ≈ 455.
        x = (x + (VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x - VD_ConfigurationManager.GetInstance().GetGameSize().x) * 0.5f) / VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().x;
        x *= (float)VD_ConfigurationManager.GetInstance().GetScreenWidth();
        return x;
    }

    public float HudToScreenClickY(float y)
    {
        // This is the vertical counterpart, using bordered height and configured screen height.
        y = (y + (VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y - VD_ConfigurationManager.GetInstance().GetGameSize().y) * 0.5f) / VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize().y;
        y *= (float)VD_ConfigurationManager.GetInstance().GetScreenHeight();
        return y;
    }

    public bool DoClick(float x, float y, int clickId, ref VD_HudElement hudElementTouched)
    {
        bool result = false;
        // While the HUD is blocked, the method returns false and leaves hudElementTouched
        // unchanged.
        if (!this.blockHud)
        {
            x = this.ScreenToHudClickX(x);
            y = this.ScreenToHudClickY(y);
            if (this.hasToSortHudElements)
            {
                this.hasToSortHudElements = false;
                this.SortHudElements();
            }
            for (int i = 0; i < this.hudElements.Count; i++)
            {
                if (!result)
                {
                    // The first element in priority order that passes every check and accepts the
                    // click wins, so a higher-priority element shadows the ones below it.
                    if (this.hudElements[i].CanControl() && this.hudElements[i].isTouchable && !this.hudElements[i].IsUntouchableTemporarily() && this.hudElements[i].DoClick(x, y, clickId))
                    {
                        hudElementTouched = this.hudElements[i];
                        if (hudElementTouched.locksFingerWhenTouched)
                        {
                            // The touch id is locked to this element when the element asks for it.
                            hudElementTouched.Lock(clickId);
                        }
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }

    public bool CheckIfItWouldClick(float x, float y, int clickId, ref VD_HudElement hudElementTouched)
    {
        bool result = false;
        if (!this.blockHud)
        {
            x = this.ScreenToHudClickX(x);
            y = this.ScreenToHudClickY(y);
            if (this.hasToSortHudElements)
            {
                this.hasToSortHudElements = false;
                this.SortHudElements();
            }
            for (int i = 0; i < this.hudElements.Count; i++)
            {
                if (!result)
                {
                    // No click is performed here. Once a hit is found, later iterations are
                    // skipped.
                    result = (this.hudElements[i].CanControl() && this.hudElements[i].isTouchable && !this.hudElements[i].IsUntouchableTemporarily() && this.hudElements[i].CheckIfItWouldClick(x, y, clickId));
                    // Callers must check the return value: when nothing would be clicked, the ref
                    // still ends up holding the last element tested.
                    hudElementTouched = this.hudElements[i];
                }
            }
        }
        return result;
    }

    public bool DoClick(int clickId, VD_HudElement hudElementToClick)
    {
        // Blocking, touchability and priority checks are all bypassed; the given element is
        // clicked directly.
        return hudElementToClick.DoClick(clickId);
    }

    public void SetHudBlocked(bool blocked)
    {
        this.blockHud = blocked;
    }

    public int GetNumberOfClickedElements()
    {
        return this.numClickElementsThisFrame;
    }

    public void ApplyHudElementEffects()
    {
        for (int i = 0; i < this.hudElements.Count; i++)
        {
            // Activations are counted before any effects are applied. Calling this twice without
            // PrepareForNextRead counts them twice.
            if (this.hudElements[i].isElementActivated())
            {
                this.numClickElementsThisFrame++;
            }
        }
        for (int i = 0; i < this.hudElements.Count; i++)
        {
            this.hudElements[i].ApplyHudElementEffects();
        }
        // A sort requested by an effect during this pass is applied here, before the next click.
        if (this.hasToSortHudElements)
        {
            this.hasToSortHudElements = false;
            this.SortHudElements();
        }
    }

    public void InitializeLevel()
    {
        object[] array = Object.FindObjectsOfType(typeof(VD_HudElement));
        for (int i = 0; i < array.Length; i++)
        {
            object obj = array[i];
            VD_HudElement hudElement = (VD_HudElement)obj;
            // Every element in the scene is initialized, but only registered elements receive
            // OnInitializeLevel.
            if (!hudElement.isInitialized)
            {
                hudElement.Initialize();
            }
        }
        for (int i = 0; i < this.hudElements.Count; i++)
        {
            this.hudElements[i].OnInitializeLevel();
        }
    }

    public void SetToHudTVLayer(GameObject h)
    {
        // A GameObject on the OnlyTV layer is left as it is, and so is its whole subtree, because
        // the recursion stops there.
        if (h.layer != LayerMask.NameToLayer("OnlyTV"))
        {
            h.layer = LayerMask.NameToLayer("HudTV");
            for (int i = 0; i < h.transform.childCount; i++)
            {
                this.SetToHudTVLayer(h.transform.GetChild(i).gameObject);
            }
        }
    }

    public void SetToHudGamepadLayer(GameObject h)
    {
        if (h.layer != LayerMask.NameToLayer("OnlyTV"))
        {
            h.layer = LayerMask.NameToLayer("HudGamepad");
            for (int i = 0; i < h.transform.childCount; i++)
            {
                this.SetToHudGamepadLayer(h.transform.GetChild(i).gameObject);
            }
        }
    }

    public void UpdateActivations()
    {
        for (int i = 0; i < this.hudElements.Count; i++)
        {
            this.hudElements[i].UpdateActivations();
        }
    }

    public void ForceHideAllHud()
    {
        for (int i = 0; i < this.hudElements.Count; i++)
        {
            // Only renderers of registered elements are toggled; component enablement and
            // registration stay unchanged.
            this.hudElements[i].renderer.enabled = false;
        }
    }

    public void ForceShowAllHud()
    {
        for (int i = 0; i < this.hudElements.Count; i++)
        {
            this.hudElements[i].renderer.enabled = true;
        }
    }

    public void SetFocus(VD_HudElement aHudElement)
    {
    }

    public void SetSelected(VD_HudElement aHudElement)
    {
    }

    public void SetFocus(string aHudElementName)
    {
    }

    public string GetLastFocus()
    {
        return this.mLastFocus;
    }

    public void SetKeyboardPressed()
    {
        this.mKeyboardMovement = true;
    }

    public bool GetKeyboardPressed(bool resetKeyboardPressed)
    {
        if (this.mKeyboardMovement)
        {
            // Passing true clears the flag after this read, so a second call returns false.
            // Passing false leaves it set.
            this.mKeyboardMovement = !resetKeyboardPressed;
            return true;
        }
        return false;
    }

    public void InvalidateKeyboardPressed()
    {
        this.mKeyboardMovement = false;
    }

    public void MoveFocus(THudDirections aDirection)
    {
    }

    public THudDirections GetLastDirectionMove()
    {
        return this.mLastDirection;
    }

    public THudDirections GetInverseMovement()
    {
        switch (this.mLastDirection)
        {
            case THudDirections.Up:
                return THudDirections.Down;
            case THudDirections.Down:
                return THudDirections.Up;
            case THudDirections.Left:
                return THudDirections.Right;
            case THudDirections.Right:
                return THudDirections.Left;
        }
        // Any direction other than the four handled ones maps to Left.
        return THudDirections.Left;
    }

    public bool IsHudElementUpNull()
    {
        // A current focus element must be set before this is called.
        return !this.mCurrentHudElement.mUpHudElement;
    }

    public void InvalidateDeactivateNavigation()
    {
        this.DeactivateNavigation = false;
    }

    public VD_HudElement GetFocusElement()
    {
        return this.mCurrentHudElement;
    }

    public void ActivateFocusedElement()
    {
        if (!this.mCurrentHudElement)
        {
            return;
        }
        // The method acts as a toggle. A deactivated navigation is restored and the selected click
        // mesh released. Otherwise click id 2 is tried, and if the element refuses the click,
        // navigation is deactivated and the selected mesh forced on.
        if (this.DeactivateNavigation)
        {
            this.DeactivateNavigation = false;
            this.mCurrentHudElement.OnActivateNavigation();
            this.mCurrentHudElement.ForceSelectedClickMesh(false);
        }
        else if (!this.mCurrentHudElement.DoClick(2))
        {
            this.DeactivateNavigation = true;
            this.mCurrentHudElement.OnDeactivateNavigation();
            this.mCurrentHudElement.ForceSelectedClickMesh(true);
        }
    }
    
    void Awake()
    {
        // Instance refers to whichever manager ran Awake last.
        Instance = this;
    }
}
