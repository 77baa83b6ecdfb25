/*
 * Story-telling cutscene that starts itself on Reset with the Born disabled and ends on a black
 * loading screen.
 */
using UnityEngine;

public class VD_CutSceneUnlockInternetLanguage : VD_CutSceneStoryTelling
{
    public override void Reset()
    {
        base.Reset();
        gameWorldManager.SetBornEnabled(false);
        StartCutScene();
    }

    protected override void ShowHudLoading()
    {
        hudLoading.SetColor(LoadingColor.Black);
        hudLoading.Show(true, true);
    }
}
