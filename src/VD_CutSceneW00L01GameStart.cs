/*
 * Plays the opening of the first level. Behind a black quad, three white light sparks are shown
 * and hidden in turn at the Born's screen position, and then a very large round bursts out with a
 * checkpoint sound. The black quad then comes off while a darkness focus opens at the same point.
 * Finally the start text appears, and the player gets control and the move tutorial. UpdateState
 * only times the steps from currentElapsedTime, and ChangeState runs each step's actions on entry.
 * The Born's screen position is taken once on Step00 entry and reused by every later focus point.
 */
using UnityEngine;

public class VD_CutSceneW00L01GameStart : VD_CutScene
{
    private VD_HudFocusPointDarkness hudFocusDarkness;
    private VD_HudFocusPointLightSpark hudFocusLightSpark;

    private VD_GameCamera gameCamera;
    private VD_HudManager hudManager;
    private VD_AudioManager audioManager;
    private VD_LogicTutorialMove tutorialMove;

    private MeshRenderer blackQuad;

    private VD_TextDisplay textSystemStartGame;

    /// <summary>
    /// Seconds spent in Step00 to Step09, 11.5 s in all: the sparks are shown for 1.5, 1.3 and 1.5
    /// s with 0.1 s gaps, and Step09 leaves 3.7 s for the start text before control is given.
    /// </summary>
    private float elapsedTimeStep00 = 1f;
    private float elapsedTimeStep01 = 1.5f;
    private float elapsedTimeStep02 = 0.1f;
    private float elapsedTimeStep03 = 1.3f;
    private float elapsedTimeStep04 = 0.1f;
    private float elapsedTimeStep05 = 1.5f;
    private float elapsedTimeStep06 = 0.3f;
    private float elapsedTimeStep07 = 1f;
    private float elapsedTimeStep08 = 1f;
    private float elapsedTimeStep09 = 3.7f;

    private float currentElapsedTime;
    /// <summary>
    /// Born position in 0..1 fractions of the screen inside the black borders, set by
    /// CalculateScreenPos on Step00 entry.
    /// </summary>
    private Vector2 screenBornPosition;

    #region VD_CutScene Members

    /// <summary>
    /// Caches managers and HUD elements. The as casts give null if a HUD element has another type,
    /// and a missing BlackQuad or TextSystemStartGameText object makes GetComponent throw.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        hudManager = VD_HudManager.Instance;
        gameCamera = VD_GameCamera.Instance;
        audioManager = VD_AudioManager.Instance;
        hudFocusDarkness = hudManager.GetHudElement("HudFocusPointDarkness") as VD_HudFocusPointDarkness;
        hudFocusLightSpark = hudManager.GetHudElement("HudFocusPointLightSpark") as VD_HudFocusPointLightSpark;

        blackQuad = GameObject.Find("BlackQuad").GetComponent(typeof(MeshRenderer)) as MeshRenderer;
        textSystemStartGame = GameObject.Find("TextSystemStartGameText").GetComponent(typeof(VD_TextDisplay)) as VD_TextDisplay;

        tutorialMove = VD_LogicTutorialMove.Instance;
    }

    /// <summary>
    /// Besides the base reset, the audio manager restarts the song each time the cutscene is reset.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        audioManager.RestartSong();
    }

    /// <summary>
    /// Pure timing: each step from Step00 to Step09 adds Time.deltaTime on every update until
    /// currentElapsedTime reaches its duration, and Step10 is never left.
    /// </summary>
    protected override LogicState UpdateState()
    {
        switch (currentState)
        {
            case LogicState.Idle:
                if (CutSceneStarted())
                {
                    return LogicState.Step00;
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
                if (currentElapsedTime >= elapsedTimeStep01)
                {
                    return LogicState.Step02;
                }
                else
                {
                    currentElapsedTime += Time.deltaTime;
                }

                break;

            case LogicState.Step02:
                if (currentElapsedTime >= elapsedTimeStep02)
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
                if (currentElapsedTime >= elapsedTimeStep05)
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

            case LogicState.Step10:

                break;

            default:
                break;
        }

        return currentState;
    }

    /// <summary>
    /// Converts a world point to pixels with the game camera, removes the black border and divides
    /// by the inner size; with a border of 80 px and an inner width of 1760 px, pixel x 960 gives
    /// (960 - 80) / 1760 = 0.5. Points over the borders give values below 0 or above 1, and depth
    /// is dropped.
    /// </summary>
    private Vector2 CalculateScreenPos(Vector3 worldPos)
    {
        worldPos = gameCamera.camera.WorldToScreenPoint(worldPos);

        return new Vector2(
            (worldPos.x - VD_ConfigurationManager.GetInstance().GetBlackBorderX()) / 
            VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersWidth(),
            (worldPos.y - VD_ConfigurationManager.GetInstance().GetBlackBorderY()) / 
            VD_ConfigurationManager.GetInstance().GetScreenWithoutBordersHeight()
        );
    }

    protected override void ChangeState(LogicState newState)
    {
        switch (newState)
        {
            case LogicState.Idle:
                // The black quad is turned on in Idle and Step00 and only turned off in Step07.
                blackQuad.enabled = true;
                break;

            case LogicState.Step00:
                currentElapsedTime = 0f;
                blackQuad.enabled = true;
                // Computed once here, so later focus points do not follow the Born if it moves
                // during the cutscene.
                screenBornPosition = CalculateScreenPos(gameWorldManager.GetBornPosition());
                break;

            case LogicState.Step01:
                currentElapsedTime = 0f;

                // Declared without new, so C# requires every field to be set before the struct is
                // passed; a field added to the struct type must be set in all four parameter
                // blocks.
                VD_HudLightSparkElementParameters littleWhiteRound;
                littleWhiteRound.rotationSpeed = 50f;
                littleWhiteRound.baseScale = 100f;
                littleWhiteRound.scalingTransitionSpeedShow = 700f;
                littleWhiteRound.scalingTransitionSpeedHide = 800f;
                littleWhiteRound.autoScalingSpeed = 25f;
                littleWhiteRound.autoScalingAmount = 0.1f;
                hudFocusLightSpark.SetFocusPoint(screenBornPosition, 0.1f, HudAlignment.BottomLeft, littleWhiteRound);
                // ForceHide before Show makes each spark begin its show from the hidden state,
                // whatever state the previous spark was in.
                hudFocusLightSpark.ForceHide();
                hudFocusLightSpark.Show();
                // Cleared here for the spark sequence and set back to true on Step08 entry.
                hudFocusLightSpark.finishedCutscene = false;
                break;

            case LogicState.Step02:
                currentElapsedTime = 0f;
                // Step02 and Step04 only hide the spark, leaving a 0.1 s gap before the next one.
                hudFocusLightSpark.Hide();
                break;

            case LogicState.Step03:
                currentElapsedTime = 0f;

                VD_HudLightSparkElementParameters mediumWhiteRound;
                mediumWhiteRound.rotationSpeed = 40f;
                mediumWhiteRound.baseScale = 60f;
                mediumWhiteRound.scalingTransitionSpeedShow = 500f;
                mediumWhiteRound.scalingTransitionSpeedHide = 600f;
                mediumWhiteRound.autoScalingSpeed = 25f;
                mediumWhiteRound.autoScalingAmount = 0.2f;
                hudFocusLightSpark.SetFocusPoint(screenBornPosition, 0.1f, HudAlignment.BottomLeft, mediumWhiteRound);
                hudFocusLightSpark.ForceHide();
                hudFocusLightSpark.Show();
                break;

            case LogicState.Step04:
                currentElapsedTime = 0f;
                hudFocusLightSpark.Hide();
                break;

            case LogicState.Step05:
                currentElapsedTime = 0f;
                
                VD_HudLightSparkElementParameters bigWhiteRound;
                bigWhiteRound.rotationSpeed = 35f;
                bigWhiteRound.baseScale = 35f;
                bigWhiteRound.scalingTransitionSpeedShow = 500f;
                bigWhiteRound.scalingTransitionSpeedHide = 700f;
                bigWhiteRound.autoScalingSpeed = 25f;
                bigWhiteRound.autoScalingAmount = 0.2f;
                hudFocusLightSpark.SetFocusPoint(screenBornPosition, 0.1f, HudAlignment.BottomLeft, bigWhiteRound);
                hudFocusLightSpark.ForceHide();
                hudFocusLightSpark.Show();
                break;

            case LogicState.Step06:
                currentElapsedTime = 0f;
                
                // The last round uses a base scale of 6000 with transition speeds of 15000, and it
                // is shown at once with ForceShow instead of Show while supressAlpha stays set
                // until Step08.
                VD_HudLightSparkElementParameters blackRound;
                blackRound.rotationSpeed = 35f;
                blackRound.baseScale = 6000f;
                blackRound.scalingTransitionSpeedShow = 15000f;
                blackRound.scalingTransitionSpeedHide = 15000f;
                blackRound.autoScalingSpeed = 25f;
                blackRound.autoScalingAmount = 0.2f;
                hudFocusLightSpark.SetFocusPoint(screenBornPosition, 0.1f, HudAlignment.BottomLeft, blackRound);
                hudFocusLightSpark.ForceShow();
                hudFocusLightSpark.supressAlpha = true;
                // The lighting rumble starts only when PlayFx reports that the checkpoint sound
                // was played.
                if (gameWorldManager.PlayFx("Checkpoint", gameObject, true))
                {
                    gameWorldManager.ActivateRamble(RambleType.Lighting, true, true, 0f);
                }
                break;

            case LogicState.Step07:
                currentElapsedTime = 0f;
                // The black quad comes off here while the darkness focus opens at the Born's
                // screen position with scale vectors of 800 and 20000.
                blackQuad.enabled = false;
                hudFocusLightSpark.supressAlpha = true;
                hudFocusDarkness.SetFocusPoint(
                    DarknessType.FullDarkness,
                    screenBornPosition,
                    0.2f,
                    HudAlignment.BottomLeft,
                    1f,
                    false,
                    new Vector3(800f, 800f, 1f),
                    new Vector3(20000f, 20000f,1f),
                    1f, false
                );
                hudFocusDarkness.Show();
                break;

            case LogicState.Step08:

                currentElapsedTime = 0f;

                // Ends the burst: alpha suppression is lifted, finishedCutscene is set and the
                // spark is forced hidden.
                hudFocusLightSpark.supressAlpha = false;
                hudFocusLightSpark.finishedCutscene = true;
                hudFocusLightSpark.ForceHide();
                break;

            case LogicState.Step09:
                currentElapsedTime = 0f;
                // The spark is reset, the darkness focus is hidden and the start text is enabled,
                // which then has the 3.7 s of Step09.
                hudFocusLightSpark.Reset();
                hudFocusDarkness.Hide();
                textSystemStartGame.ActivateTextEnabler();
                break;

            case LogicState.Step10:
                // GetBorn() is used without a null check here, so the level must have a Born when
                // the cutscene ends; the move tutorial is enabled at the same moment.
                EndCutScene();
                tutorialMove.Enable();
                gameWorldManager.GetBorn().SetCanControl(true);
                break;

            default:
                break;
        }

        base.ChangeState(newState);
    }
    #endregion
}
