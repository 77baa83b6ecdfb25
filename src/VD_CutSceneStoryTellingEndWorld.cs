/*
 * Closes a world as a timed sequence. After a pause the camera's void eats the screen while a wind
 * gust plays, the loading screen comes up, the story text is shown and then hidden as the next
 * world's song starts, and the next level loads. UpdateState only decides when to leave the
 * current step, using currentElapsedTime, skip and the camera and loading-screen checks.
 * ChangeState runs each step's actions once on entry. With showOnlyText the sequence starts at
 * Step03 and skips the camera and wind steps.
 */
using UnityEngine;

public class VD_CutSceneStoryTellingEndWorld : VD_CutScene
{
    private TerrainColor oldAuraColor;
    private VD_TextManager textManager;
    private VD_HudLoading hudLoading;
    private VD_GameCamera gameCamera;
    private VD_ScreenManager screenManager;
    private VD_AudioManager audioManager;
    /// <summary>
    /// Child object named StoryTellingTextDisplay1 under this cutscene; its text, speed and z
    /// position are set on entering Idle.
    /// </summary>
    private VD_StoryTellingTextDisplay textDisplay1;

    /// <summary>
    /// Key looked up in the Menu text group when Idle is entered.
    /// </summary>
    public string textId;
    public string nextLevel;

    /// <summary>
    /// Seconds each timed step waits against currentElapsedTime: for example Step06 keeps the text
    /// on screen for 6 s, and Step05 waits at least 3 s and also for an opaque loading screen.
    /// </summary>
    private float elapsedTimeStep00 = 3f;
    /// <summary>
    /// Left at 0, like the Step04, Step08 and Step09 values, so these steps end on their first
    /// update because 0 &gt;= 0.
    /// </summary>
    private float elapsedTimeStep03;
    private float elapsedTimeStep04;
    private float elapsedTimeStep05 = 3f;
    private float elapsedTimeStep06 = 6f;
    private float elapsedTimeStep07 = 1f;
    private float elapsedTimeStep08;
    private float elapsedTimeStep09;

    /// <summary>
    /// One timer for all steps: each step entry sets it to 0 and waiting steps add Time.deltaTime,
    /// so a step's wait never includes time from earlier steps.
    /// </summary>
    private float currentElapsedTime;

    public float hideSpeedSkip;
    public float showSpeedSkip;
    public float hideSpeedNormal;
    public float showSpeedNormal;
    
    public bool showOnlyText;
    public string songToPlayWhenStartingNewWorld;
    /// <summary>
    /// Checked on Step02 entry, where the achievement is granted only outside challenge mode.
    /// </summary>
    public bool UnlocksAchievement;
    public Achievements achievementsNormalModeToUnlock;

    #region VD_CutScene Members

    /// <summary>
    /// Caches the manager singletons and the text display. FindChild returns null for a missing
    /// child, so the display must exist under this object or GetComponent throws.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        inputManager = VD_InputManager.Instance;
        textManager = VD_TextManager.Instance;
        gameCamera = VD_GameCamera.Instance;
        screenManager = VD_ScreenManager.Instance;
        audioManager = VD_AudioManager.Instance;
        hudLoading = VD_HudLoading.Instance;

        textDisplay1 = transform.FindChild("StoryTellingTextDisplay1").GetComponent<VD_StoryTellingTextDisplay>();
        
    }

    private void SetSkipSpeed(VD_StoryTellingTextDisplay textDisplay)
    {
        textDisplay.SetHideSpeed(hideSpeedSkip);
        textDisplay.SetShowSpeed(showSpeedSkip);
    }

    private void SetNormalSpeed(VD_StoryTellingTextDisplay textDisplay)
    {
        textDisplay.SetHideSpeed(hideSpeedNormal);
        textDisplay.SetShowSpeed(showSpeedNormal);
    }
    
    
    /// <summary>
    /// Called on each update: returning currentState stays in the step, and each waiting branch
    /// adds frame time until its own condition holds.
    /// </summary>
    protected override LogicState UpdateState()
    {
        switch (currentState)
        {

            case LogicState.Idle:
                if (CutSceneStarted())
                {
                    if (showOnlyText)
                    {
                        // The text-only path never passes Step02, where the loading screen is
                        // waited on, so the screen is shown and forced up here before jumping to
                        // Step03.
                        hudLoading.Show(true, false);
                        hudLoading.ForceShow();
                        return LogicState.Step03;
                    }
                    else
                    {
                        return LogicState.Step00;
                    }
                }
                break;

            case LogicState.Step00:
                if (currentElapsedTime >= elapsedTimeStep00)
                {
                    return LogicState.Step01;
                }
                else
                {
                    currentElapsedTime += Time.deltaTime;
                }

                break;

            case LogicState.Step01:
                // Leaves once the camera's void has covered the screen or skip is set; the time
                // added here plays no part in the exit.
                if (gameCamera.VoidFinishedEatScreen() || skip)
                {
                    return LogicState.Step02;
                }
                else
                {
                    currentElapsedTime += Time.deltaTime;
                }

                break;

            case LogicState.Step02:
                // Waits for the loading screen shown on Step02 entry to become opaque, or for
                // skip.
                if (hudLoading.IsOpaque() || skip)
                {
                    return LogicState.Step03;
                }
                else
                {
                    currentElapsedTime += Time.deltaTime;
                }

                break;

            case LogicState.Step03:
                if (currentElapsedTime >= elapsedTimeStep03)
                {
                    return LogicState.Step04;
                }
                else
                {
                    currentElapsedTime += Time.deltaTime;
                }

                break;

            case LogicState.Step04:
                if (currentElapsedTime >= elapsedTimeStep04)
                {
                    return LogicState.Step05;
                }
                else
                {
                    currentElapsedTime += Time.deltaTime;
                }

                break;

            case LogicState.Step05:
                // Both conditions must hold, so even an already opaque loading screen still waits
                // the full 3 s.
                if (hudLoading.IsOpaque() && currentElapsedTime >= elapsedTimeStep05)
                {
                    return LogicState.Step06;
                }
                else
                {
                    currentElapsedTime += Time.deltaTime;
                }

                break;

            case LogicState.Step06:
                if (currentElapsedTime >= elapsedTimeStep06)
                {
                    return LogicState.Step07;
                }
                else
                {
                    currentElapsedTime += Time.deltaTime;
                }

                break;

            case LogicState.Step07:
                if (currentElapsedTime >= elapsedTimeStep07)
                {
                    return LogicState.Step08;
                }
                else
                {
                    currentElapsedTime += Time.deltaTime;
                }

                break;

            case LogicState.Step08:
                if (currentElapsedTime >= elapsedTimeStep08)
                {
                    return LogicState.Step09;
                }
                else
                {
                    currentElapsedTime += Time.deltaTime;
                }

                break;

            case LogicState.Step09:
                if (currentElapsedTime >= elapsedTimeStep09)
                {
                    return LogicState.Step10;
                }
                else
                {
                    currentElapsedTime += Time.deltaTime;
                }

                break;

            // Final step: no branch leaves it once the level load has been started.
            case LogicState.Step10:
                break;

            default:
                break;
        }

        return currentState;
    }

    /// <summary>
    /// Runs the actions of the step being entered, then passes the new state to the base class;
    /// most steps also clear currentElapsedTime and skip so every wait starts from zero.
    /// </summary>
    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Idle:
                // The Born is disabled and its aura turned black only when one exists; input stays
                // disabled until Step10.
                if (gameWorldManager.GetBorn() != null)
                {
                    gameWorldManager.SetBornEnabled(false);
                    gameWorldManager.GetBorn().GetAura().SetColor(TerrainColor.Black);
                }
                inputManager.DisableControl();

                textDisplay1.SetText(textManager.GetText("Menu", textId));
                SetNormalSpeed(textDisplay1);
                // Keeps x and y but sets z to the loading screen's z minus 0.05, so the text and
                // the loading screen keep a fixed depth order.
                textDisplay1.transform.position = new Vector3(textDisplay1.transform.position.x, textDisplay1.transform.position.y, hudLoading.transform.position.z - 0.05f);
                
                skip = false;
                break;

            case LogicState.Step00:
                currentElapsedTime = 0f;
                skip = false;
                break;

            case LogicState.Step01:
                currentElapsedTime = 0f;
                skip = false;
                gameWorldManager.SetCameraMode(CameraMode.CameraVoid, true);
                // The void sprite restarts at the camera x of the screen that contains the world
                // origin.
                gameCamera.ResetVoidSpriteToPositionX(screenManager.CalculateScreenByPosition(Vector3.zero, true).CalculateCamPos().x);
                audioManager.FadeOutSong();
                // The wind gust started here is stopped by name and object on Step02 entry.
                audioManager.PlayFx("Viento_rafaga", gameObject, true, true);
                break;

            case LogicState.Step02:
                audioManager.StopFx("Viento_rafaga", gameObject, true);
                if (UnlocksAchievement)
                {
                    if (!gameWorldManager.IsChallengeModeActivated())
                    {
                        gameWorldManager.SetAchievement(achievementsNormalModeToUnlock);
                    }
                }
                
                
                currentElapsedTime = 0f;
                skip = false;
                hudLoading.Show(true, false);
                break;

            case LogicState.Step03:

                currentElapsedTime = 0f;
                skip = false;
                break;

            case LogicState.Step04:
                currentElapsedTime = 0f;
                skip = false;
                break;

            case LogicState.Step05:
                hudLoading.Show();
                currentElapsedTime = 0f;
                skip = false;
                break;

            case LogicState.Step06:
                // The story text appears here and stays for the 6 s of Step06 before Step07 hides
                // it.
                textDisplay1.Show();
                currentElapsedTime = 0f;
                skip = false;
                break;

            case LogicState.Step07:
                currentElapsedTime = 0f;
                skip = false;
                // The next world's song starts as the text hides; Step07 then waits 1 s.
                audioManager.PlaySong(songToPlayWhenStartingNewWorld, true);
                textDisplay1.Hide();
                break;

            case LogicState.Step08:
                currentElapsedTime = 0f;
                skip = false;
                break;

            case LogicState.Step09:
                currentElapsedTime = 0f;
                skip = false;
                break;

            case LogicState.Step10:
                currentElapsedTime = 0f;
                skip = false;
                // Control is given back before the next level is loaded with the loading screen
                // shown.
                inputManager.EnableControl();
                gameWorldManager.LoadLevel(nextLevel, false);
                hudLoading.Show(true, true);
                break;

            default:
                break;
        }

        base.ChangeState(newState);
    }

    #endregion
}
