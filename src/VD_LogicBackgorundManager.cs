/*
 * Tracks the scene's VD_LogicBackgorund objects and routes paint strokes to them. InitializeLevel
 * collects them and must run before the other methods. CheckBackgorunds finds, for a stroke's
 * colour and quad, the first active background of that colour that should absorb it, gives it a
 * removing quad and stops there. RemovePossiblePaintings clears paint already inside a newly
 * entered screen for the backgrounds on it. UpdateBackgorunds runs each frame to roll the
 * activation flag into the last-frame flag.
 */
using UnityEngine;

public class VD_LogicBackgorundManager  {

    VD_LogicBackgorund[] levelBackgorunds;

    VD_BrushManager brushManager;
    VD_PhysicsManager physicsManager;


    VD_GameCamera gameCamera;
    VD_ScreenManager screenManager;

    /// <summary>
    /// Set by CheckBackgorunds and cleared by Reset, or by UpdateBackgorunds after the brush
    /// touches something paintable.
    /// </summary>
    bool hasActivatedBackGorund = false;
    bool hasActivatedBackGorundLastFrame = false;

    public void Initialize (VD_BrushManager bm, VD_GameWorldManager gwm, VD_PhysicsManager pm,
                            VD_GameCamera gc, VD_ScreenManager sm)
    {
        brushManager = bm;
        physicsManager = pm;

        gameCamera = gc;
        screenManager = sm;
    }

    public void InitializeLevel ()
    {
        // Unity's FindObjectsOfType returns only active objects, so backgrounds that are disabled
        // at this point are not tracked.
        Object[] backgorundObjects = Object.FindObjectsOfType(typeof(VD_LogicBackgorund));
        levelBackgorunds = new VD_LogicBackgorund[backgorundObjects.Length];
        int levelBackgorundsIndex = 0;
        foreach (Object backgorundObject in backgorundObjects)
        {
            levelBackgorunds[levelBackgorundsIndex] = (VD_LogicBackgorund)backgorundObject;
            levelBackgorundsIndex++;
        }
    }

    public void Reset ()
    {
        hasActivatedBackGorundLastFrame = false;
        hasActivatedBackGorund = false;
    }

	public void RemovePossiblePaintings (VD_Screen newScreen)
	{
        for (int i = 0; i < levelBackgorunds.Length; i++)
        {
            if (levelBackgorunds[i].screen.id == newScreen.id)
            {
                VD_Quad quadToTestOverlapAgainst = levelBackgorunds[i].screen.quadWithAddedSides;
                // Screens with relativeWidth above 1 are tested against their plain quad instead
                // of the padded one.
                if (levelBackgorunds[i].screen.relativeWidth > 1.0f)
                {
                    quadToTestOverlapAgainst = levelBackgorunds[i].screen.quad;
                }
                
                physicsManager.RemovePaintingsInsideQuad(RemovePaintingsMode.GraphicsAndPhysics,quadToTestOverlapAgainst, true, true, -1.0f, levelBackgorunds[i], false, true, levelBackgorunds[i].color);
            }
        }
	} // RemovePossiblePaintings

    public bool CheckBackgorunds (TerrainColor paintingColor, VD_Quad paintQuad)
    {
        int backgorundIndex;
        bool hasActivatedBackgorund = false;
        // The loop stops after the first activation, so at most one background gets a quad per
        // call.
        for (backgorundIndex = 0; backgorundIndex < levelBackgorunds.Length && ! hasActivatedBackgorund; backgorundIndex++)
        {
            if (levelBackgorunds[backgorundIndex].GetCurrentState() != LogicState.Disactivated)
            {
                if (levelBackgorunds[backgorundIndex].color == paintingColor)
                {
                    // This reduces to: the background is off the current screen, or its padded
                    // quad misses the paint quad. When it sits on the current screen and overlaps
                    // the paint, both filters below are skipped and it absorbs the paint at once.
                    if ((levelBackgorunds[backgorundIndex].screen != screenManager.GetCurrentScreen() &&
                        !gameCamera.IsTransitioning() &&
                        gameCamera.GetCameraMode() != CameraMode.CameraVoid) || (levelBackgorunds[backgorundIndex].screen != screenManager.GetCurrentScreen() || !levelBackgorunds[backgorundIndex].screen.quadWithAddedSides.Overlaps(paintQuad)))
                    {
                        // This is false only when the background is off the current screen, its
                        // padded quad overlaps the paint, and either the paint misses the current
                        // screen's padded quad or the camera is transitioning away from the
                        // background's screen. That case also absorbs the paint directly.
                        if (levelBackgorunds[backgorundIndex].screen == screenManager.GetCurrentScreen() || (screenManager.GetCurrentScreen().quadWithAddedSides.Overlaps(paintQuad) && (!gameCamera.IsTransitioning() || levelBackgorunds[backgorundIndex].screen != screenManager.GetLastScreen())) || !levelBackgorunds[backgorundIndex].screen.quadWithAddedSides.Overlaps(paintQuad))
                        {
                            // Outside void mode, the background is skipped unless its screen has
                            // relativeWidth above 1, its plain quad overlaps the paint, and its id
                            // matches the current screen. In void mode this filter does not apply.
                            if (gameCamera.GetCameraMode() != CameraMode.CameraVoid && (!(levelBackgorunds[backgorundIndex].screen.relativeWidth > 1.0f) || !levelBackgorunds[backgorundIndex].screen.quad.Overlaps(paintQuad) || levelBackgorunds[backgorundIndex].screen.id != screenManager.GetCurrentScreen().id) )
                            {
                                continue;
                            }
                            // The distance limit is the configured game width. With width 40,
                            // paint centred 45 units from the erase node is ignored.
                            if (!(Vector3.Distance(paintQuad.center, levelBackgorunds[backgorundIndex].removePaintNode.transform.position) < VD_ConfigurationManager.GetInstance().GetGameSize().x))
                            {
                                continue;
                            }
                        }
                    }

                    // The quad takes the selected brush's colour, not paintingColor.
                    levelBackgorunds[backgorundIndex].AddRemovingQuad(paintQuad.center, brushManager.GetSelectedBrushTerrainColor());
                    hasActivatedBackgorund = true;
                    hasActivatedBackGorund = true;
                }
            }
        }

        return hasActivatedBackgorund;
    } // CheckBachgorunds

    public bool HasActivatedBackGorundsLastFrame ()
    {
        return hasActivatedBackGorundLastFrame;
    }

    public void UpdateBackgorunds ()
    {
        // The flag is copied before it is cleared, so HasActivatedBackGorundsLastFrame reports
        // activations made since the previous update.
        hasActivatedBackGorundLastFrame = hasActivatedBackGorund;

        if (brushManager.HasTouchedPaintableLastFrame())
        {
            hasActivatedBackGorund = false;
        }
    }
}
