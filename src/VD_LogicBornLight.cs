/*
 * Drives a HUD darkness overlay whose lit focus point follows Born, or stays at screen centre, and
 * shows or hides it with a size transition. Initialize uses a darkness component found among this
 * object's children and registers it with the HUD manager, or falls back to the shared darkness
 * instance; EndLevel removes only the child one from the HUD. Each state update moves the focus to
 * Born's normalized screen position, and the first update after a Reset forces the darkness to be
 * shown. SetHidden passes darknessSize and darknessSizeHidden as start and end sizes for
 * non-forced calls in both directions, while forced calls pass the final size twice.
 */
using UnityEngine;

public class VD_LogicBornLight : VD_Logic {

    // -------------------------------------------

    public static VD_LogicBornLight Instance;

    // -------------------------------------------

    private VD_HudFocusPointDarkness darkness;

    private VD_GameCamera gameCamera;

    private VD_HudManager hudManager;
    
    /// <summary>
    /// True only when the darkness came from a child and was added to the HUD by this object, so
    /// the shared instance is never removed here.
    /// </summary>
    private bool hasToRemoveAfterEndLevel;

    public float darknessSize = 1500f;
    public float darknessSizeHidden = 10000f;
    public float transitionSpeed = 1f;
    public bool moveWithBorn = true;
    public bool doTorchEffect = true;

    /// <summary>
    /// Set by Reset so the next UpdateState forces the darkness to be shown.
    /// </summary>
    private bool firstFrame;
    
    // -------------------------------------------

    void Awake() {
        Instance = this;
    }
    
    public override void Initialize() {
        base.Initialize();

        gameCamera = VD_GameCamera.Instance;

        hudManager = VD_HudManager.Instance;

        darkness = GetComponentInChildren<VD_HudFocusPointDarkness>() as VD_HudFocusPointDarkness;

        if(darkness == null) {
            hasToRemoveAfterEndLevel = false;
            darkness = VD_HudFocusPointDarkness.Instance;
        } else {
            hasToRemoveAfterEndLevel = true;
            hudManager.AddHudElement(darkness.name);
        }
    }

    public override void Reset() {
        base.Reset();

        firstFrame = true;
    }

    private Vector2 CalculateScreenPos(Vector3 worldPos) {
        worldPos = gameCamera.camera.WorldToScreenPoint(worldPos);
        // Subtracts the black border and divides by the usable screen size, giving 0 to 1 from the
        // bottom-left. For example, screen x 1060 with a border of 100 and a width of 1920 gives
        // (1060-100)/1920 = 0.5.
        return new Vector2((worldPos.x-VD_ConfigurationManager.GetInstance().GetBlackBorderX())/VD_ConfigurationManager.GetInstance().GetScreenWidth(), (worldPos.y-VD_ConfigurationManager.GetInstance().GetBlackBorderY())/VD_ConfigurationManager.GetInstance().GetScreenHeight());
    }

    public void SetHidden(bool hide, bool force) {
        float aSize = 0;
        float bSize = 0;

        // Acts only on a change of state, so hiding an already hidden darkness, or showing a
        // visible one, does nothing.
        if(hide && !darkness.IsHidden()) {
            if(force == false) {
                // Forced hide below passes darknessSizeHidden twice, so there is no size change to
                // animate.
                aSize = darknessSize;
                bSize = darknessSizeHidden;
            } else {
                aSize = darknessSizeHidden;
                bSize = darknessSizeHidden;
            }
            
            if(moveWithBorn) {
                // The Vector2 is widened to a Vector3 with z 0, and only x and y are passed on.
                Vector3 aPos = CalculateScreenPos(gameWorldManager.GetBornPosition());
                darkness.SetFocusPoint(DarknessType.FullDarkness, new Vector2(aPos.x, aPos.y), 0.3f, HudAlignment.BottomLeft, transitionSpeed, true, new Vector3(aSize, aSize, 1f), new Vector3(bSize, bSize, 1f), 1f, doTorchEffect);
            } else {
                darkness.SetFocusPoint(DarknessType.FullDarkness, new Vector2(0.5f, 0.5f), 0.3f, HudAlignment.BottomLeft, transitionSpeed, true, new Vector3(aSize, aSize, 1f), new Vector3(bSize, bSize, 1f), 1f, doTorchEffect);
            }
            darkness.Hide();
        } else if(!hide && darkness.IsHidden()) {
            // Forced show below passes darknessSize twice, the size UpdateState's first-frame call
            // relies on.
            if(force == false) {
                aSize = darknessSize;
                bSize = darknessSizeHidden;
            } else {
                aSize = darknessSize;
                bSize = darknessSize;
            }
            
            if(moveWithBorn) {
                Vector3 aPos = CalculateScreenPos(gameWorldManager.GetBornPosition());
                darkness.SetFocusPoint(DarknessType.FullDarkness, new Vector2(aPos.x, aPos.y), 0.3f, HudAlignment.BottomLeft, transitionSpeed, true, new Vector3(aSize, aSize, 1f), new Vector3(bSize, bSize, 1f), 1f, doTorchEffect);
            } else {
                darkness.SetFocusPoint(DarknessType.FullDarkness, new Vector2(0.5f, 0.5f), 0.3f, HudAlignment.BottomLeft, transitionSpeed, true, new Vector3(aSize, aSize, 1f), new Vector3(bSize, bSize, 1f), 1f, doTorchEffect);
            }
            darkness.Show();
        }
    }

    protected override LogicState UpdateState() {
        // Computed every update even when moveWithBorn is off and the fixed centre 0.5, 0.5 is
        // used instead.
        Vector3 aPos = CalculateScreenPos(gameWorldManager.GetBornPosition());
        if(moveWithBorn) {
            darkness.UpdateFocusPosition(new Vector2(aPos.x, aPos.y));
        } else {
            darkness.UpdateFocusPosition(new Vector2(0.5f, 0.5f));
        }

        if(firstFrame) {
            firstFrame = false;
            // Forced show, so after a reset the darkness appears at darknessSize straight away if
            // it was hidden.
            SetHidden(false, true);
        }

        return base.UpdateState();
    }

    private Vector3 CalculateScreenBornPosition() {
        Vector3 aScreenPos = gameCamera.camera.WorldToScreenPoint(gameWorldManager.GetBornPosition());
        aScreenPos = new Vector2(aScreenPos.x/VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth(), aScreenPos.y/VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight());
        return aScreenPos;
    }

    public void EndLevel() {
        // ForceHide applies to either darkness, but only a child darkness is also unregistered
        // from the HUD by name.
        darkness.ForceHide();
        if(hasToRemoveAfterEndLevel) {
            hudManager.RemoveHudElement(darkness.name);
        }
    }


}
