/*
 * A results label that picks its text key from the minigame score before the base class uses it.
 */
using UnityEngine;

public class VD_HudScoreLabel : VD_HudText
{
    private VD_MiniGameController miniGameController;

    public VD_HudScoreLabel()
        : base()
    { }

    public override void Initialize()
    {
        base.Initialize();
        miniGameController = VD_MiniGameController.Instance;
    }

    public override void OnAddedToHudManager()
    {
        // textID must be set before base.OnAddedToHudManager. Reaching the threshold exactly
        // counts as success: with 100 bronze points, a score of 100 shows congratulations.
        if (miniGameController.GetPuntuation() >= miniGameController.mBronzeMedalPoints)
        {
            textID = "congratulations";
        }
        else
        {
            textID = "trymore";
        }

        base.OnAddedToHudManager();
    }
}
