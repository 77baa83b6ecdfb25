/*
 * Page button: on the frame it is pressed down, it asks the achievements manager, taken from
 * Instance in Initialize, to show pageToSet.
 */
using UnityEngine;

public class VD_HudAchievementsChangePage : VD_HudButton
{
    private VD_HudAchievementsManager achievementsManager;
    public int pageToSet = 1;

    public override void Initialize()
    {
        base.Initialize();
        achievementsManager = VD_HudAchievementsManager.Instance;
    }

    public override void ApplyHudElementEffects()
    {
        base.ApplyHudElementEffects();

        if (isElementPressDown())
        {
            achievementsManager.SetPage(pageToSet);
        }
    }
}
