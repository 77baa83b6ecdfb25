/*
 * Story-telling cutscene for the credits. It scrolls background textures, shows the skip prompt
 * only to players who have seen the credits before, and shows each unlock notice only once. After
 * the story it records the credits as seen and loads one of three levels, sending the player to
 * the unlock scene for the current mode if that scene has not been shown yet.
 */
using UnityEngine;

public class VD_CutSceneCredits : VD_CutSceneStoryTelling {

    public MeshRenderer[] backgroundRenderers;
    public string challengeModeUnlockedLevel;
    public string internetLanguageUnlockedLevel;
    public float moveBackgroundSpeed = 1;


    public override void Initialize()
    {
        base.Initialize();
    }

    public override void Reset()
    {
        base.Reset();
        SetBackgroundsRotating(false);
        // The skip prompt appears only once HasSeenCredits is recorded, which happens when this
        // scene finishes.
        if (gameWorldManager.EventHappened(GameEvent.HasSeenCredits))
        {
            hudManager.AddHudElement("HudSkipCutScene");
        }
        else
        {
            hudManager.RemoveHudElement("HudSkipCutScene");
        }
    }

    protected override void StartStep02()
    {
        base.StartStep02();
        // Each label is shown only once: its has-shown event is set the first time, so later runs
        // skip it.
        if (gameWorldManager.EventHappened(GameEvent.UnlockedChallengeMode)
            && !gameWorldManager.EventHappened(GameEvent.HasShownUnlockedChallengeModeLabel))
        {
            gameWorldManager.SetGameEventHappened(GameEvent.HasShownUnlockedChallengeModeLabel);
            hudManager.AddHudElement("UnlockChallengeLabel");
        }

        if (gameWorldManager.EventHappened(GameEvent.UnlockedInternetLanguage)
            && !gameWorldManager.EventHappened(GameEvent.HasShownUnlockedInternetLanguageLabel))
        {
            gameWorldManager.SetGameEventHappened(GameEvent.HasShownUnlockedInternetLanguageLabel);
            hudManager.AddHudElement("UnlockInternetLabel");
        }

        if (gameWorldManager.EventHappened(GameEvent.HasSeenCredits))
        {
            hudManager.AddHudElement("HudSkipCutScene");
        }
        else
        {
            hudManager.RemoveHudElement("HudSkipCutScene");
        }
    }

    protected override void StartStep03()
    {
        base.StartStep03();
        // Both labels are removed whether or not step two added them.
        hudManager.RemoveHudElement("UnlockChallengeLabel");
        hudManager.RemoveHudElement("UnlockInternetLabel");
    }


    private void MoveBackgroundMaterial()
    {
        for (int i = 0; i < backgroundRenderers.Length; i++)
        {
            // The offset moves down by moveBackgroundSpeed per second, e.g. 0.5 after half a
            // second at speed 1.
            backgroundRenderers[i].material.mainTextureOffset = new Vector2(backgroundRenderers[i].material.mainTextureOffset.x,
                                                                    backgroundRenderers[i].material.mainTextureOffset.y - Time.deltaTime * moveBackgroundSpeed);
            if (backgroundRenderers[i].material.mainTextureOffset.y <= -1)
            {
                backgroundRenderers[i].material.mainTextureOffset = new Vector2(backgroundRenderers[i].material.mainTextureOffset.x,
                                                                    backgroundRenderers[i].material.mainTextureOffset.y + 1);
            }
        }
    }

    public override void Update()
    {
        // No scrolling happens until Initialize has run.
        if (!IsInitialized())
        {
            return;
        }
        base.Update();
        MoveBackgroundMaterial();
    }

    private void SetBackgroundsRotating(bool rotating)
    {
        for (int i = 0; i < backgroundRenderers.Length; i++)
        {
            AnimatedUV aup = backgroundRenderers[i].GetComponent<AnimatedUV>();
            // Renderers without AnimatedUV are skipped.
            if (aup != null) aup.ROTATINGX = rotating;
        }
    }

    protected override void LoadLevelAfterStoryTelling()
    {
        hudManager.RemoveHudElement("HudSkipCutScene");
        // Set before choosing the level, so the next run offers the skip prompt.
        gameWorldManager.SetGameEventHappened(GameEvent.HasSeenCredits);

        // With challenge mode active, the internet-language scene is shown once; without it, the
        // challenge-mode scene is shown once. Each event is set before loading, so each detour
        // happens only a single time, and after that nextLevel is used.
        if (gameWorldManager.IsChallengeModeActivated()
            && !gameWorldManager.EventHappened(GameEvent.HasDoneUnlockedInternetLanguageCutScene))
        {
            gameWorldManager.SetGameEventHappened(GameEvent.HasDoneUnlockedInternetLanguageCutScene);
            gameWorldManager.LoadLevel(internetLanguageUnlockedLevel, changeSongBeforeLoadingNextLevel);
        }
        else if (!gameWorldManager.IsChallengeModeActivated()
            && !gameWorldManager.EventHappened(GameEvent.HasDoneUnlockedChallengeModeCutScene))
        {
            gameWorldManager.SetGameEventHappened(GameEvent.HasDoneUnlockedChallengeModeCutScene);
            gameWorldManager.LoadLevel(challengeModeUnlockedLevel, changeSongBeforeLoadingNextLevel);
        }
        else
        {
            gameWorldManager.LoadLevel(nextLevel, changeSongBeforeLoadingNextLevel);
        }
    }
}
