/*
 * A background sprite that absorbs paint. When painting of its colour is reported through
 * AddRemovingQuad, its terrain painter draws a removing quad tied to the erase node. Initialize
 * must run first: it finds that node, sets the sprite's depth, resolves the node's screen, tints
 * the sprite and configures the painter. Each UpdateState applies pending quads and advances the
 * paintings, then cycles Idle, IdleToRemovePaintings, RemovePaintings, RemovePaintingsToIdle and
 * back to Idle, with the transition states waiting for their animation to end.
 */
using UnityEngine;

[RequireComponent (typeof(VD_GraphicsSprite))]
public class VD_LogicBackgorund : VD_Logic {

    public VD_Node removePaintNode;
    VD_GraphicsSprite sprite;

    [System.NonSerialized]
    public VD_Screen screen;
    public TerrainColor color;

    protected VD_TerrainPainter terrainPainter;
    /// <summary>
    /// Only AddRemovingQuad sets this, and nothing here clears it, so once any quad has been added,
    /// every later update calls ApplyChanges.
    /// </summary>
    bool modifiedRemovingQuads = false;

    public float zPosition = -4.5f;

    VD_BrushManager brushManager;

    public float removingPaintingsRadium = 5.0f;

    VD_GameCamera gameCamera;

    public override void Initialize ()
    {
        base.Initialize();

        removePaintNode = GetComponentInChildren<VD_Node>();
        sprite = GetComponent<VD_GraphicsSprite>();
        // Only the z coordinate changes; x and y stay where the sprite was placed.
        sprite.transform.position = new Vector3(sprite.transform.position.x, sprite.transform.position.y, zPosition);
        
        gameCamera = VD_GameCamera.Instance;

        brushManager = VD_BrushManager.Instance;
        // The screen is chosen from the erase node's position, not the sprite's. The manager
        // compares this screen with the current one.
        screen = VD_ScreenManager.Instance.CalculateScreenByPosition(removePaintNode.transform.position, true);
        // The tint comes from the born aura colour looked up for this background's TerrainColor.
        sprite.SetColor(gameWorldManager.GetBornAuraColor(color));

        terrainPainter = GetComponent<VD_TerrainPainter>();
        // The removal speed comes from the brush manager, and the radius comes from
        // removingPaintingsRadium.
        terrainPainter.InitializeTerrainPainter(brushManager, null, VD_PhysicsManager.Instance,
                                                brushManager.removingSpeed,
                                                removingPaintingsRadium, false, 0.0f);

    }

    public override void AddRemovingQuad (Vector2 position, TerrainColor removingQuadColor)
    {
        base.AddRemovingQuad(position, removingQuadColor);

        modifiedRemovingQuads = true;

        // The quad is drawn at the reported x and y with a fixed z of -5.6, parented to the erase
        // node's transform.
        terrainPainter.PaintRemovingQuad(removingQuadColor, true, new Vector3(position.x, position.y, -5.6f), removePaintNode.transform);
        
        
    }

    public override void Reset ()
    {
        base.Reset();

        // Reset discards all paintings and shows a random sprite frame.
        terrainPainter.DeletePaintings();

        sprite.SetRandomFrame();
    }

    public Transform GetErasePoint ()
    {
        return removePaintNode.transform;
    }

    protected override LogicState UpdateState()
    {
        UpdateTerrainPainter();

        if (gameCamera.GetCameraMode() == CameraMode.CameraVoid)
        {
            // The threshold is the camera x minus half the configured game width, which is the
            // left edge of the view. With camera x 100 and width 40, the background deactivates
            // once its node's x drops below 80. This check comes before the switch, so it
            // overrides any other transition in void mode.
            if (removePaintNode.transform.position.x < gameCamera.transform.position.x - VD_ConfigurationManager.GetInstance().GetGameSize().x * 0.5F)
            {
                return LogicState.Disactivated;
            }
        }

        switch (currentState)
        {
            case LogicState.Idle :
                // Any painting present starts the entry animation.
                if (! terrainPainter.IsEmpty())
                {
                    return LogicState.IdleToRemovePaintings;
                }
                break;
            case LogicState.RemovePaintings :
                if (terrainPainter.IsEmpty())
                {
                    return LogicState.RemovePaintingsToIdle;
                }
                break;
            case LogicState.RemovePaintingsToIdle :
                if (sprite.IsAnimationDone())
                {
                    return LogicState.Idle;
                }
                break;
            case LogicState.IdleToRemovePaintings :
                if (sprite.IsAnimationDone())
                {
                    return LogicState.RemovePaintings;
                }
                break;
            case LogicState.Disactivated :
                break;
            default: 
                Debug.Log("ERROR " + gameObject.name + " State not recognized! " + currentState);
                break;
        }
        return currentState;
    } // updateState

    void UpdateTerrainPainter ()
    {
        if (modifiedRemovingQuads)
        {
            terrainPainter.ApplyChanges();
        }

        terrainPainter.UpdatePaintings();
    }

    protected override void ChangeState (LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Idle :
                gameWorldManager.StopFx("Bagorunth", GetFxGameObject());

                sprite.SetAnimation("Idle");
                break;
            case LogicState.RemovePaintings :
                sprite.SetAnimation("RemovePaintings");
                break;
            case LogicState.RemovePaintingsToIdle :
                gameWorldManager.StopFx("Bagorunth", GetFxGameObject(), true);

                sprite.SetAnimation("RemovePaintingsToIdle");
                break;
            case LogicState.IdleToRemovePaintings :
                gameWorldManager.PlayFx("Bagorunth", GetFxGameObject(), false, false);

                // The entry state reuses the RemovePaintingsToIdle animation, with both extra
                // flags set to true.
                sprite.SetAnimation("RemovePaintingsToIdle", true, true);
                break;
            case LogicState.Disactivated :
                break;
            default :
                break;
        }

        // The state is stored directly here; base.ChangeState is not called.
        currentState = newState;
    } // ChangeState
}
