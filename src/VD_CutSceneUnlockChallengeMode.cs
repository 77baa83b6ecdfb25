/*
 * Story-telling cutscene that unlocks challenge mode. Reset disables the Born, starts the cutscene
 * at once and gives the menu backgrounds fixed visibility; when the story ends, the select-level
 * menu for world 01 loads behind a black loading screen. Initialize collects every
 * VD_ChallengeWorldWithVoid in the scene, and LateReset uses that array to switch all their
 * particles to BlackIdle, so LateReset needs Initialize to have run.
 */
using UnityEngine;

public class VD_CutSceneUnlockChallengeMode : VD_CutSceneStoryTelling
{
    private VD_ChallengeWorldWithVoid[] worldsWithVoid;
    public VD_MenuBackground worldsWithVoidGeneral;
    public VD_MenuBackground worldsWithVoidOnlyNormal;
    public VD_MenuBackground worldsWithVoid01;
    public VD_MenuBackground worldsWithVoid02;
    public VD_MenuBackground worldsWithVoid03;
    public VD_MenuBackground worldsWithVoid04;
    public VD_MenuBackground worldsWithVoid05;
    public VD_MenuBackground challengeBackground;

    public override void Initialize()
    {
        base.Initialize();
        // FindObjectsOfType returns only active loaded objects, and the results are cast one by
        // one into the typed array.
        Object[] objects = FindObjectsOfType(typeof(VD_ChallengeWorldWithVoid));
        worldsWithVoid = new VD_ChallengeWorldWithVoid[objects.Length];
        int index = 0;
        foreach (Object o in objects)
        {
            worldsWithVoid[index] = (VD_ChallengeWorldWithVoid) o;
            ++index;
        }
    }

    public override void Reset()
    {
        base.Reset();
        gameWorldManager.SetBornEnabled(false);
        StartCutScene();

        worldsWithVoidGeneral.SetVisible();
        worldsWithVoidGeneral.SetAllAlphaPerc(1f);

        // Only this background is hidden with alpha 0; the other seven are made visible at full
        // alpha.
        worldsWithVoidOnlyNormal.SetInvisible();
        worldsWithVoidOnlyNormal.SetAllAlphaPerc(0.0f);

        worldsWithVoid01.SetVisible();
        worldsWithVoid01.SetAllAlphaPerc(1f);

        worldsWithVoid02.SetVisible();
        worldsWithVoid02.SetAllAlphaPerc(1f);

        worldsWithVoid03.SetVisible();
        worldsWithVoid03.SetAllAlphaPerc(1f);

        worldsWithVoid04.SetVisible();
        worldsWithVoid04.SetAllAlphaPerc(1f);

        worldsWithVoid05.SetVisible();
        worldsWithVoid05.SetAllAlphaPerc(1f);

        challengeBackground.SetVisible();
        challengeBackground.SetAllAlphaPerc(1f);

    }

    public void LateReset()
    {
        for(int i = 0 ; i < worldsWithVoid.Length ; ++i)
        {
            worldsWithVoid[i].ActivateAllParticles("BlackIdle");
        }
    }

    protected override void LoadLevelAfterStoryTelling()
    {
        gameWorldManager.LoadLevel("SelectLevel", true, GameState.SelectLevelMenuWorld01);
    }

    protected override void ShowHudLoading()
    {
        hudLoading.SetColor(LoadingColor.Black);
        hudLoading.Show(true, true);
    }
}
