/*
 * Fades an aura's shader colour toward a target colour over time and writes the result to its own
 * first material and to the first material of each direct child. SetColor only picks a new target
 * from the game world manager, and UpdateLogic moves each of the four channels toward it by at
 * most Time.deltaTime*changeColorSpeed per update, clamping so no channel overshoots.
 * ForceToTargetColor skips the fade and applies the target at once. Initialize must run before
 * SetColor, because it caches gameWorldManager, and Awake stores this object in the static
 * Instance, so the last one awakened is the one kept.
 */
using UnityEngine;

[RequireComponent(typeof(VD_GraphicsSpriteWithMultipleAtlas))]
public class VD_LogicBornAura : VD_Logic {

    // -------------------------------------------

    public static VD_LogicBornAura Instance;

    // -------------------------------------------

    private VD_GraphicsSpriteWithMultipleAtlas sprite;
    /// <summary>
    /// The colour last pushed to the materials; as a Color struct it starts as all zeros
    /// (transparent black) until it is moved or forced.
    /// </summary>
    private Color currentColor;
    private Color targetColor;

    // -------------------------------------------

    public float changeColorSpeed = 1f;

    public Vector3 auraDisplacement = Vector3.zero;

    // -------------------------------------------


    // -------------------------------------------

    void Awake() {
        Instance = this;
    }

    private void SetAuraColor(Color c) {
        // Only materials[0] of this renderer and of each direct child is written; grandchildren
        // are not reached by this loop.
        renderer.materials[0].SetColor("_Color", c);
        for(int i=0;i<transform.GetChildCount();i++) {
            transform.GetChild(i).renderer.materials[0].SetColor("_Color", c);
        }
    }

    public Color GetAuraColor() {
        return currentColor;
    }

    public void SetAuraBurningColor(Color c) {
        // Written directly with no fade, and kept apart from currentColor, so GetAuraColor and
        // UpdateLogic never see this value.
        renderer.materials[0].SetColor("_BurningColor", c);
        for(int i=0;i<transform.GetChildCount();i++) {
            transform.GetChild(i).renderer.materials[0].SetColor("_BurningColor", c);
        }
    }

    public override void Initialize() {
        sprite = GetComponent<VD_GraphicsSpriteWithMultipleAtlas>() as VD_GraphicsSpriteWithMultipleAtlas;
        gameWorldManager = VD_GameWorldManager.Instance;

        base.Initialize();
    }

    public override void Pause() {
        sprite.Pause();

        base.Pause();
    }

    public override void Unpause() {
        sprite.Unpause();

        base.Unpause();
    }

    public void SetColor(TerrainColor color) {
        // Only the target changes here; the visible colour follows over later UpdateLogic calls
        // unless ForceToTargetColor is called.
        targetColor = gameWorldManager.GetBornAuraColor(color);
    }

    public void ForceToTargetColor() {
        currentColor = targetColor;
        SetAuraColor(currentColor);
    }

    public override void UpdateLogic() {
        base.UpdateLogic();

        // Snapshot taken so the material writes at the end happen only when some channel actually
        // moved.
        Color initColor = currentColor;

        // Each channel steps on its own at the same rate, so a channel with a smaller gap finishes
        // first. For example, with changeColorSpeed 1 and deltaTime 0.016, red going from 0.2 to
        // 0.8 rises 0.016 per update and reaches 0.8 in about 38 updates, the last step clamped to
        // the target.
        if(currentColor.r > targetColor.r) {
            currentColor = new Color(currentColor.r - Time.deltaTime*changeColorSpeed, currentColor.g, currentColor.b, currentColor.a);
            if(currentColor.r < targetColor.r) {
                currentColor.r = targetColor.r;
            }
        } else if(currentColor.r < targetColor.r) {
            currentColor = new Color(currentColor.r + Time.deltaTime*changeColorSpeed, currentColor.g, currentColor.b, currentColor.a);
            if(currentColor.r > targetColor.r) {
                currentColor.r = targetColor.r;
            }
        }

        if(currentColor.g > targetColor.g) {
            currentColor = new Color(currentColor.r, currentColor.g - Time.deltaTime*changeColorSpeed, currentColor.b, currentColor.a);
            if(currentColor.g < targetColor.g) {
                currentColor.g = targetColor.g;
            }
        } else if(currentColor.g < targetColor.g) {
            currentColor = new Color(currentColor.r, currentColor.g + Time.deltaTime*changeColorSpeed, currentColor.b, currentColor.a);
            if(currentColor.g > targetColor.g) {
                currentColor.g = targetColor.g;
            }
        }

        if(currentColor.b > targetColor.b) {
            currentColor = new Color(currentColor.r, currentColor.g, currentColor.b - Time.deltaTime*changeColorSpeed, currentColor.a);
            if(currentColor.b < targetColor.b) {
                currentColor.b = targetColor.b;
            }
        } else if(currentColor.b < targetColor.b) {
            currentColor = new Color(currentColor.r, currentColor.g, currentColor.b + Time.deltaTime*changeColorSpeed, currentColor.a);
            if(currentColor.b > targetColor.b) {
                currentColor.b = targetColor.b;
            }
        }

        if(currentColor.a > targetColor.a) {
            currentColor = new Color(currentColor.r, currentColor.g, currentColor.b, currentColor.a - Time.deltaTime*changeColorSpeed);
            if(currentColor.a < targetColor.a) {
                currentColor.a = targetColor.a;
            }
        } else if(currentColor.a < targetColor.a) {
            currentColor = new Color(currentColor.r, currentColor.g, currentColor.b, currentColor.a + Time.deltaTime*changeColorSpeed);
            if(currentColor.a > targetColor.a) {
                currentColor.a = targetColor.a;
            }
        }

        // Once every channel equals its target, the aura stops writing to the materials each
        // frame.
        if(currentColor != initColor) {
            SetAuraColor(currentColor);
        }
    }
}
