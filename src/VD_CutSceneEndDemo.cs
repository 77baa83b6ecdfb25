/*
 * Story-telling cutscene for the end of the demo. It scrolls background textures the same way the
 * credits scene does and offers the skip prompt only if the credits have been seen. When the story
 * ends it removes the prompt and always loads nextLevel, without recording any game event.
 */
using UnityEngine;

public class VD_CutSceneEndDemo : VD_CutSceneStoryTelling {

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
        // Reads the HasSeenCredits event that the credits scene sets; this scene never sets it.
        if (gameWorldManager.EventHappened(GameEvent.HasSeenCredits))
        {
            hudManager.AddHudElement("HudSkipCutScene");
        }
        else
        {
            hudManager.RemoveHudElement("HudSkipCutScene");
        }
    }

    private void MoveBackgroundMaterial()
    {
        for (int i = 0; i < backgroundRenderers.Length; i++)
        {
            // The offset drops by moveBackgroundSpeed per second; at speed 1 and 60 fps that is
            // about 0.017 per frame.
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
            // Renderers without AnimatedUV are left alone.
            if (aup != null) aup.ROTATINGX = rotating;
        }
    }

    protected override void LoadLevelAfterStoryTelling()
    {
        hudManager.RemoveHudElement("HudSkipCutScene");

        gameWorldManager.LoadLevel(nextLevel, changeSongBeforeLoadingNextLevel);
    }
}
