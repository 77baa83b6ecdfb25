/*
 * Plays the closing story sequence as a chain of numbered states. UpdateState decides each frame
 * whether the current step is finished, and ChangeState runs the entry actions of the step being
 * entered before passing the state to the base class. Most steps wait on currentElapsedTime, which
 * every entry resets to zero and every unfinished update grows by Time.deltaTime. Others wait for
 * the camera's void animation or the loading overlay to report done, and the skip flag ends any
 * step early. The early steps cycle five screen packs with one narrative line each, later steps
 * animate the void panels, light spark, music and effects, and Step45 restores input and loads
 * nextLevel.
 */
using UnityEngine;

/// <summary>
/// Builds on VD_CutScene and uses its currentState, skip, inputManager, gameWorldManager and
/// CutSceneStarted. Initialize must run before the first update, because every manager, display and
/// button reference used by the steps is filled there.
/// </summary>
public class VD_CutSceneEndGame : VD_CutScene
{
  private TerrainColor oldAuraColor;

  /// <summary>
  /// Manager references copied from their Instance properties in Initialize; the state methods use
  /// these fields rather than looking the singletons up again.
  /// </summary>
  private VD_TextManager textManager;
  private VD_HudLoading hudLoading;
  private VD_GameCamera gameCamera;
  private VD_ScreenManager screenManager;
  private VD_AudioManager audioManager;
  private VD_HudFocusPointLightSpark lightSpark;

  /// <summary>
  /// Six text boxes found by child name. Steps 02 to 18 write on the first, steps 21 to 28 on the
  /// second, and the closing steps use the third to sixth.
  /// </summary>
  private VD_StoryTellingTextDisplay textDisplay1;
  private VD_StoryTellingTextDisplay textDisplay2;
  private VD_StoryTellingTextDisplay textDisplay3;
  private VD_StoryTellingTextDisplay textDisplay4;
  private VD_StoryTellingTextDisplay textDisplay5;
  private VD_StoryTellingTextDisplay textDisplay6;

  /// <summary>
  /// Id of the text pack loaded on entering Idle; SetNextText reads its entries by index from zero
  /// upward.
  /// </summary>
  public string storyTellingTextPackId;
  /// <summary>
  /// Passed with changeSongBeforeLoadingNextLevel to LoadLevel when Step45 is entered.
  /// </summary>
  public string nextLevel;
  public bool changeSongBeforeLoadingNextLevel = true;

  /// <summary>
  /// Thresholds in seconds, compared with currentElapsedTime by the timed steps. Step18, Step19 and
  /// Step30 also need a second condition before their threshold counts.
  /// </summary>
  private float elapsedTimeStep00 = 2.0f;
  private float elapsedTimeStep01 = 0.8f;
  private float elapsedTimeStep04 = 2.0f;
  private float elapsedTimeStep05 = 0.8f;
  private float elapsedTimeStep08 = 2.0f;
  private float elapsedTimeStep09 = 0.8f;
  private float elapsedTimeStep12 = 2.0f;
  private float elapsedTimeStep13 = 0.8f;
  private float elapsedTimeStep16 = 2.0f;
  private float elapsedTimeStep17 = 0.8f;
  private float elapsedTimeStep18 = 5.0f;
  private float elapsedTimeStep19 = 3.0f;
  private float elapsedTimeStep20 = 4.0f;
  private float elapsedTimeStep21 = 4.0f;
  private float elapsedTimeStep22 = 2.0f;
  private float elapsedTimeStep23 = 8.0f;
  private float elapsedTimeStep24 = 9.0f;
  private float elapsedTimeStep25 = 1.0f;
  private float elapsedTimeStep26 = 3.0f;
  private float elapsedTimeStep27 = 4.0f;
  private float elapsedTimeStep28 = 0.1f;
  /// <summary>
  /// Has no initializer and so is zero: Step29 passes its check on its first update and moves on
  /// one frame after entry.
  /// </summary>
  private float elapsedTimeStep29;
  private float elapsedTimeStep30 = 3.0f;
  private float elapsedTimeStep31 = 3.7f;
  private float elapsedTimeStep33 = 4.7f;
  private float elapsedTimeStep34 = 1.5f;
  private float elapsedTimeStep35 = 6.0f;
  private float elapsedTimeStep37 = 5.0f;
  private float elapsedTimeStep38 = 1.0f;
  private float elapsedTimeStep39 = 4.0f;
  private float elapsedTimeStep40 = 1.0f;
  private float elapsedTimeStep41 = 5.0f;
  private float elapsedTimeStep42 = 2.0f;
  private float elapsedTimeStep43 = 12.0f;
  private float elapsedTimeStep44 = 1.0f;
  private float elapsedTimeStep45;


  /// <summary>
  /// Seconds spent in the current step. Each entry sets it to zero, and an update adds
  /// Time.deltaTime only when the step does not advance.
  /// </summary>
  private float currentElapsedTime;
  /// <summary>
  /// Index of the next text in the pack. Idle sets it to zero and each SetNextText call uses it and
  /// then adds one.
  /// </summary>
  private int currentTextInTextPack;

  /// <summary>
  /// Show and hide speeds for the text boxes; SetNormalSpeed copies the normal pair onto a box
  /// before each Show.
  /// </summary>
  public float hideSpeedSkip;
	public float showSpeedSkip;
	public float hideSpeedNormal;
	public float showSpeedNormal;

  private VD_HudSkipCutScene skipCutSceneButton;
  /// <summary>
  /// Scene panels addressed by fixed index from 0 to 15, so the array must hold at least 16 entries
  /// or those steps throw IndexOutOfRangeException.
  /// </summary>
  public VD_CutSceneScreenPack[] cutSceneScreenPacks;

  /// <summary>
  /// Units per second that Step21 moves panel 8 to the left, until its x reaches centerX.
  /// </summary>
  public float moveBornToCenterVoidSpeed = 1.0f;
  public float centerX = 10.0f;

  /// <summary>
  /// Set by Step24 so the song pause and wind stop run once, even though the step's check is true
  /// on many frames; only Initialize clears it.
  /// </summary>
  private bool stoppedWind;

  /// <summary>
  /// Caches the singletons and child components, places the skip button and preloads two songs. A
  /// missing child name makes FindChild return null and the GetComponent call after it throw.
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
    lightSpark = VD_HudFocusPointLightSpark.Instance;

    textDisplay1 = transform.FindChild("StoryTellingTextDisplay1").GetComponent<VD_StoryTellingTextDisplay>();
    textDisplay2 = transform.FindChild("StoryTellingTextDisplay2").GetComponent<VD_StoryTellingTextDisplay>();
    textDisplay3 = transform.FindChild("StoryTellingTextDisplay3").GetComponent<VD_StoryTellingTextDisplay>();
    textDisplay4 = transform.FindChild("StoryTellingTextDisplay4").GetComponent<VD_StoryTellingTextDisplay>();
    textDisplay5 = transform.FindChild("StoryTellingTextDisplay5").GetComponent<VD_StoryTellingTextDisplay>();
    textDisplay6 = transform.FindChild("StoryTellingTextDisplay6").GetComponent<VD_StoryTellingTextDisplay>();

    skipCutSceneButton = transform.FindChild("HudSkipCutScene").GetComponent<VD_HudSkipCutScene>();

    this.stoppedWind = false;
    // Cancels this object's own local offset so the button sits 0.1 units in from this object's
    // origin. For example, a local position of (3, 2) gives the button a local position of (-2.9,
    // -1.9).
    skipCutSceneButton.transform.localPosition = new Vector3(-transform.localPosition.x + 0.1f, -transform.localPosition.y + 0.1f, 0);

    audioManager.PreloadSong("Void");
    audioManager.PreloadSong("VoidHD");

  }

  private void SetSkipSpeed(VD_StoryTellingTextDisplay textDisplay)
  {
    textDisplay.SetHideSpeed(this.hideSpeedSkip);
    textDisplay.SetShowSpeed(this.showSpeedSkip);
  }

  /// <summary>
  /// Gives the box its normal speeds. Every step that shows text calls this right before Show, so
  /// the new speeds apply to that appearance.
  /// </summary>
  private void SetNormalSpeed(VD_StoryTellingTextDisplay textDisplay)
  {
    textDisplay.SetHideSpeed(this.hideSpeedNormal);
    textDisplay.SetShowSpeed(this.showSpeedNormal);
  }

  /// <summary>
  /// Returns the state the sequence should be in after this frame. When a step's condition holds,
  /// the next state is returned at once without adding time; otherwise time is added and
  /// currentState is returned. Setting skip ends the current step on its next update whatever it
  /// waits for.
  /// </summary>
  protected override LogicState UpdateState()
  {
    switch (currentState)
    {
		case LogicState.Idle:
			// Nothing advances until the base class reports the cut scene started; Idle's entry
			// actions have already hidden the panels and taken input away.
			if (CutSceneStarted())
			{
				return LogicState.Step00;
			}
			break;

    // First of the timed steps: with a 2.0 threshold, the update that first sees at least 2.0
    // accumulated seconds returns Step01, and every earlier update adds its frame time.
    case LogicState.Step00:
      if ((currentElapsedTime >= elapsedTimeStep00) || skip)
      {
        return LogicState.Step01;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step01:
      if ((currentElapsedTime >= elapsedTimeStep01) || skip)
      {
        return LogicState.Step02;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step02:
      // Waits on the camera rather than the clock; time still accumulates here but is not read.
      if (gameCamera.VoidFinishedEatScreen() || skip)
      {
        return LogicState.Step03;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step03:
      // Waits until the loading overlay shown on entering Step03 is fully opaque, so the pack swap
      // in Step04 happens behind it.
      if (hudLoading.IsOpaque() || skip)
      {
        return LogicState.Step04;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    // Steps 04 to 07, 08 to 11 and 12 to 15 repeat the 00 to 03 cycle with the same thresholds,
    // each showing the next panel and text line.
    case LogicState.Step04:
      if ((currentElapsedTime >= elapsedTimeStep04) || skip)
      {
        return LogicState.Step05; 
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step05:
      if ((currentElapsedTime >= elapsedTimeStep05) || skip)
      {
        return LogicState.Step06;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step06:
      if (gameCamera.VoidFinishedEatScreen() || skip)
      {
        return LogicState.Step07;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step07:
      if (hudLoading.IsOpaque() || skip)
      {
        return LogicState.Step08;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step08:
      if ((currentElapsedTime >= elapsedTimeStep08) || skip)
      {
        return LogicState.Step09; 
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step09:
      if ((currentElapsedTime >= elapsedTimeStep09) || skip)
      {
        return LogicState.Step10;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step10:
      if (gameCamera.VoidFinishedEatScreen() || skip)
      {
        return LogicState.Step11;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step11:
      if (hudLoading.IsOpaque() || skip)
      {
        return LogicState.Step12;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step12:
      if ((currentElapsedTime >= elapsedTimeStep12) || skip)
      {
        return LogicState.Step13; 
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step13:
      if ((currentElapsedTime >= elapsedTimeStep13) || skip)
      {
        return LogicState.Step14;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step14:
      if (gameCamera.VoidFinishedEatScreen() || skip)
      {
        return LogicState.Step15;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step15:
      if (hudLoading.IsOpaque() || skip)
      {
        return LogicState.Step16;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step16:
      if ((currentElapsedTime >= elapsedTimeStep16) || skip)
      {
        return LogicState.Step17; 
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step17:
      if ((currentElapsedTime >= elapsedTimeStep17) || skip)
      {
        return LogicState.Step18;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step18:
      // The last text of the opening cycle needs both the camera's void animation to finish and at
      // least 5 seconds to pass before moving on.
      if ((gameCamera.VoidFinishedEatScreen() && (currentElapsedTime >= elapsedTimeStep18)) || skip)
      {
        return LogicState.Step19;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step19:
      // Needs an opaque overlay and 3 seconds, giving the song fade started on entering Step19
      // time to run.
      if ((hudLoading.IsOpaque() && (currentElapsedTime >= elapsedTimeStep19)) || skip)
      {
        return LogicState.Step20;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step20:
      if ((currentElapsedTime >= elapsedTimeStep20) || skip)
      {
        return LogicState.Step21;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step21:

      // Moves panel 8 left by this frame's distance and clamps it at centerX. For example, with
      // speed 1.0, centerX 10 and a start at x = 12, it reaches 10 after 2 seconds and stays
      // there.
      Vector3 newPosition = new Vector3(cutSceneScreenPacks[8].transform.position.x - (Time.deltaTime * this.moveBornToCenterVoidSpeed), cutSceneScreenPacks[8].transform.position.y, cutSceneScreenPacks[8].transform.position.z);
      if (newPosition.x < this.centerX)
      {
        newPosition = new Vector3(centerX, newPosition.y, newPosition.z);
      }
      cutSceneScreenPacks[8].transform.position = newPosition;

      // Ends only when 4 seconds have passed and the panel has reached centerX, so a slow movement
      // lengthens the step beyond its threshold.
      if ((currentElapsedTime >= elapsedTimeStep21 && cutSceneScreenPacks[8].transform.position.x <= this.centerX) || skip)
      {
        // A skip can end the step while the panel is still moving, so its x is set to centerX
        // here.
        cutSceneScreenPacks[8].transform.position = new Vector3(this.centerX, cutSceneScreenPacks[8].transform.position.y, cutSceneScreenPacks[8].transform.position.z);
        return LogicState.Step22;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step22:
      if ((currentElapsedTime >= elapsedTimeStep22) || skip)
      {
        return LogicState.Step23;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step23:
      if ((currentElapsedTime >= elapsedTimeStep23) || skip)
      {
        return LogicState.Step24;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step24:

      // Part way through the 9-second step, at 0.2 × 9 = 1.8 seconds, the song pauses and the
      // looping wind effect stops.
      if (currentElapsedTime >= elapsedTimeStep24 * 0.2f && !this.stoppedWind)
      {
        this.stoppedWind = true;
        audioManager.PauseSong();
        audioManager.StopFx("Viento_continuo", gameObject, true);
      }

      if ((currentElapsedTime >= elapsedTimeStep24) || skip)
      {
        return LogicState.Step25;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step25:
      if ((currentElapsedTime >= elapsedTimeStep25) || skip)
      {
        return LogicState.Step26;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step26:
      if ((currentElapsedTime >= elapsedTimeStep26) || skip)
      {
        return LogicState.Step27;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step27:
      if ((currentElapsedTime >= elapsedTimeStep27) || skip)
      {
        return LogicState.Step28;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step28:
      if ((currentElapsedTime >= elapsedTimeStep28) || skip)
      {
        return LogicState.Step29;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step29:
      if ((currentElapsedTime >= elapsedTimeStep29) || skip)
      {
        return LogicState.Step30;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step30:
      // Waits for the white overlay from Step30 to become opaque and for 3 seconds to pass.
      if ((hudLoading.IsOpaque() && (currentElapsedTime >= elapsedTimeStep30)) || skip)
      {
        return LogicState.Step31;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step31:
      if ((currentElapsedTime >= elapsedTimeStep31) || skip)
      {
        return LogicState.Step32;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step32:
      if ((currentElapsedTime >= elapsedTimeStep33) || skip)
      {
        return LogicState.Step33;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step33:
      if ((currentElapsedTime >= elapsedTimeStep33) || skip)
      {
        return LogicState.Step34;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step34:
      if ((currentElapsedTime >= elapsedTimeStep34) || skip)
      {
        return LogicState.Step35;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step35:
      if ((currentElapsedTime >= elapsedTimeStep35) || skip)
      {
        return LogicState.Step36;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step36:
      // Waits for the black overlay shown on entering Step36 to cover the screen before the
      // closing panel appears.
      if (hudLoading.IsOpaque() || skip)
      {
        return LogicState.Step37;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step37:
      if ((currentElapsedTime >= elapsedTimeStep37) || skip)
      {
        return LogicState.Step38;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step38:
      if ((currentElapsedTime >= elapsedTimeStep38) || skip)
      {
        return LogicState.Step39;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step39:
      if ((currentElapsedTime >= elapsedTimeStep39) || skip)
      {
        return LogicState.Step40;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step40:
      if ((currentElapsedTime >= elapsedTimeStep40) || skip)
      {
        return LogicState.Step41;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step41:
      if ((currentElapsedTime >= elapsedTimeStep41) || skip)
      {
        return LogicState.Step42;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step42:
      if ((currentElapsedTime >= elapsedTimeStep42) || skip)
      {
        return LogicState.Step43;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step43:
      if ((currentElapsedTime >= elapsedTimeStep43) || skip)
      {
        return LogicState.Step44;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step44:
      if ((currentElapsedTime >= elapsedTimeStep44) || skip)
      {
        return LogicState.Step45;
      }
      else
      {
        currentElapsedTime += Time.deltaTime;
      }
      break;

    case LogicState.Step45:
      // Final state: no case returns a later one. Entering Step45 already loaded the next level,
      // so this only counts time.
      currentElapsedTime += Time.deltaTime;
      break;

    }

    // Reached by every case that did not return early, including Idle before the start, and keeps
    // the current state.
    return currentState;
  }

  /// <summary>
  /// Fetches entry currentTextInTextPack from the pack and advances the index, so texts come out in
  /// the order the steps call this. Fourteen calls run from Step02 to Step43, using indices 0 to
  /// 13, and skipping a step still runs its entry and still uses its index.
  /// </summary>
  private void SetNextText(VD_StoryTellingTextDisplay textDisplay)
  {
    textDisplay.SetText(textManager.GetText(this.storyTellingTextPackId, currentTextInTextPack));
    currentTextInTextPack++;
  }

  /// <summary>
  /// Calls ForceHide on every panel in the array; steps that switch to a new set of panels call
  /// this first.
  /// </summary>
  private void HideAllScreenPacks()
  {
    for (int i = 0; i < this.cutSceneScreenPacks.Length; i++)
    {
      this.cutSceneScreenPacks[i].ForceHide();
    }
  }

  /// <summary>
  /// Puts the camera back into void mode and moves the void sprite to the camera x of the screen
  /// holding the born position. The normal mode is set first, so each call goes through the same
  /// pair of mode changes whatever mode was active.
  /// </summary>
  private void ResetVoid()
  {
    gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);
    gameWorldManager.SetCameraMode(CameraMode.CameraVoid, true);
    gameCamera.ResetVoidSpriteToPositionX(screenManager.CalculateScreenByPosition(gameWorldManager.GetBornPosition(), true).CalculateCamPos().x);
  }

  /// <summary>
  /// Runs the entry actions of newState, then always hands it to base.ChangeState. Each step clears
  /// skip, so a skip request ends only the step that was current when it was set.
  /// </summary>
  protected override void ChangeState(LogicState newState)
  {
    switch(newState)
    {
    case LogicState.Idle:
      // Sets up the start: panels hidden, text index back to zero with the pack loaded, input off,
      // and panels 0 and 5 shown.
      HideAllScreenPacks();

      currentTextInTextPack = 0;
      textManager.LoadTextPack(storyTellingTextPackId);

			// The born object may be absent; when present it is disabled and its aura set to black
			// for the sequence.
			if (gameWorldManager.GetBorn() != null)
			{
				gameWorldManager.SetBornEnabled(false);
				gameWorldManager.GetBorn().GetAura().SetColor(TerrainColor.Black);
			}

      inputManager.DisableControl();
      cutSceneScreenPacks[0].ForceShow();
      cutSceneScreenPacks[5].ForceShow();
      this.skip = false;

      this.lightSpark.ForceHide();
      break;
    case LogicState.Step00:
      currentElapsedTime = 0.0f;
      this.skip = false;
      break;
    case LogicState.Step01:
      // ResetVoid runs here so the void effect starts fresh for the 0.8-second step before the
      // text appears.
      currentElapsedTime = 0.0f;
      this.skip = false;

      this.ResetVoid();
      break;
    case LogicState.Step02:
      // Shows the next text line while the camera's void effect runs; Step02 waits for that
      // effect.
      currentElapsedTime = 0.0f;

      this.skip = false;
      SetNextText(textDisplay1);
      this.SetNormalSpeed(textDisplay1);
      textDisplay1.Show();
      break;
    case LogicState.Step03:
      currentElapsedTime = 0.0f;

      this.skip = false;
      // Starts covering the screen; Step03 waits until the overlay is opaque.
      hudLoading.Show(false, false);
      break;
    case LogicState.Step04:
      // Swaps panel 0 for panel 1 behind the opaque overlay, returns the camera to normal mode,
      // and removes overlay and text to reveal the new panel.
      currentElapsedTime = 0.0f;
      this.skip = false;
      cutSceneScreenPacks[0].ForceHide();
      cutSceneScreenPacks[1].ForceShow();

      gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);

      hudLoading.Hide();
      textDisplay1.Hide();
      break;
    case LogicState.Step05:
      currentElapsedTime = 0.0f;
      this.skip = false;

      this.ResetVoid();
      break;
    case LogicState.Step06:
      currentElapsedTime = 0.0f;

      this.skip = false;
      SetNextText(textDisplay1);
      this.SetNormalSpeed(textDisplay1);
      textDisplay1.Show();
      break;
    case LogicState.Step07:
      currentElapsedTime = 0.0f;

      this.skip = false;
      hudLoading.Show(false, false);
      break;
    case LogicState.Step08:
      currentElapsedTime = 0.0f;
      this.skip = false;
      cutSceneScreenPacks[1].ForceHide();
      cutSceneScreenPacks[2].ForceShow();

      gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);

      hudLoading.Hide();
      textDisplay1.Hide();
      break;
    case LogicState.Step09:
      currentElapsedTime = 0.0f;
      this.skip = false;
      this.ResetVoid();
      break;
    case LogicState.Step10:
      currentElapsedTime = 0.0f;

      this.skip = false;
      SetNextText(textDisplay1);
      this.SetNormalSpeed(textDisplay1);
      textDisplay1.Show();
      break;
    case LogicState.Step11:
      currentElapsedTime = 0.0f;

      this.skip = false;
      hudLoading.Show(false, false);
      break;
    case LogicState.Step12:
      currentElapsedTime = 0.0f;
      this.skip = false;
      cutSceneScreenPacks[2].ForceHide();
      cutSceneScreenPacks[3].ForceShow();

      gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);

      hudLoading.Hide();
      textDisplay1.Hide();
      break;
    case LogicState.Step13:
      currentElapsedTime = 0.0f;
      this.skip = false;
      this.ResetVoid();
      break;
    case LogicState.Step14:
      currentElapsedTime = 0.0f;

      this.skip = false;
      SetNextText(textDisplay1);
      this.SetNormalSpeed(textDisplay1);
      textDisplay1.Show();
      break;
    case LogicState.Step15:
      currentElapsedTime = 0.0f;

      this.skip = false;
      hudLoading.Show(false, false);
      break;
    case LogicState.Step16:
      currentElapsedTime = 0.0f;
      this.skip = false;
      cutSceneScreenPacks[3].ForceHide();
      cutSceneScreenPacks[4].ForceShow();

      gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);

      hudLoading.Hide();
      textDisplay1.Hide();
      break;
    case LogicState.Step17:
      currentElapsedTime = 0.0f;
      this.skip = false;
      this.ResetVoid();
      break;
    case LogicState.Step18:
      currentElapsedTime = 0.0f;

      this.skip = false;
      SetNextText(textDisplay1);
      this.SetNormalSpeed(textDisplay1);
      textDisplay1.Show();
      break;
    case LogicState.Step19:
      // The chapter achievement is granted only when challenge mode is off, and at most once per
      // pass through Step19.
      if (!gameWorldManager.IsChallengeModeActivated())
      {
        Achievements achievement = Achievements.CHAPTER_5_NORMAL;
        gameWorldManager.SetAchievement(achievement);
      }

      currentElapsedTime = 0.0f;
      this.skip = false;
      audioManager.FadeOutSong();
      hudLoading.Show(false, false);
      // Panel 5 has been visible since Idle; here it uses Hide rather than ForceHide, while the
      // song fades out behind the overlay.
      cutSceneScreenPacks[5].Hide();
      textDisplay1.Hide();
      break;
    case LogicState.Step20:
      // Clears every earlier panel and sets up the void scene: panels 6, 7 and 8, the idle
      // animation on panel 8, and the looping wind effect.
      textDisplay1.Hide();
      HideAllScreenPacks();
      currentElapsedTime = 0.0f;
      this.skip = false;


      gameWorldManager.SetCameraMode(CameraMode.CameraNormal, true);

      cutSceneScreenPacks[7].ForceShow();
      cutSceneScreenPacks[8].ForceShow();

      cutSceneScreenPacks[8].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().SetAnimation("Idle", true);

      cutSceneScreenPacks[6].ForceShow();

      audioManager.PlayFx("Viento_continuo", gameObject, true, true);
      hudLoading.Hide();

      // The left void parts are placed at 0.8 at once and then given 0.65 as a target, so they
      // start at 0.8 and move inward from there.
      cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.8f);
      cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().ForceToTargetDistance();
      cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.8f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().ForceToTargetDistance();

      cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.65f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.65f);

      // The right parts get a target of 1.0 without being forced, so they move from wherever they
      // are.
      cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1.0f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1.0f);

      break;
    case LogicState.Step21:
      currentElapsedTime = 0.0f;

      this.skip = false;
      SetNextText(textDisplay2);
      this.SetNormalSpeed(textDisplay2);
      textDisplay2.Show();
      break;
    case LogicState.Step22:
      currentElapsedTime = 0.0f;

      this.skip = false;

      // Brings the right void parts in to 0.6 while the left ones stay at their 0.65 target.
      cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.6f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.6f);
      break;
    case LogicState.Step23:
      currentElapsedTime = 0.0f;
      this.skip = false;

      // Starts the song at 58.85 seconds; Step24 pauses it again after 1.8 seconds.
      audioManager.PlaySong("Void", false);
      audioManager.SetSongPosition(58.85f);
      audioManager.UnpauseSong(true);


      // All four void parts close in to the same distance of 0.235.
      cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.235f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.235f);
      cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.235f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.235f);

      textDisplay2.Hide();
      break;
    case LogicState.Step24:
      currentElapsedTime = 0.0f;
      this.skip = false;
      // Plays a single gust and replaces panel 7 with panel 15.
      audioManager.PlayFx("Viento_rafaga", gameObject);
      cutSceneScreenPacks[7].ForceHide();
      cutSceneScreenPacks[15].ForceShow();
      break;
    case LogicState.Step25:

      // The Fire rumble starts only when PlayFx returns true.
      if (audioManager.PlayFx("Born_Salto", this.gameObject, true))
      {
        gameWorldManager.ActivateRamble(RambleType.Fire, true, true, 0.0f);
      }

      currentElapsedTime = 0.0f;
      this.skip = false;
      // Puts panel 8 at x = 0 and starts its LightStart animation; it is paused straight away and
      // held until Step26 unpauses it.
      cutSceneScreenPacks[8].transform.position = new Vector3(0, 0, cutSceneScreenPacks[8].transform.position.z);
      cutSceneScreenPacks[8].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().SetAnimation("LightStart", true);


      cutSceneScreenPacks[8].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().Pause();
      cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.35f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.35f);
      cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.35f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.35f);
      break;
    case LogicState.Step26:
      currentElapsedTime = 0.0f;
      this.skip = false;
      // Resumes panel 8's animation, held since Step25, and shows the next text in the second box.
      cutSceneScreenPacks[8].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().Unpause();
      SetNextText(textDisplay2);
      this.SetNormalSpeed(textDisplay2);
      textDisplay2.Show();
      break;
    case LogicState.Step27:

      // The Crash rumble starts only when PlayFx returns true.
      if (audioManager.PlayFx("Born_Salto", this.gameObject, true))
      {
        gameWorldManager.ActivateRamble(RambleType.Crash, true, true, 0.0f);
      }

      currentElapsedTime = 0.0f;
      this.skip = false;
      cutSceneScreenPacks[8].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().SetAnimation("Light", true);
      // Slows the void parts to 0.15 of their speed while they move back out to 0.39; Step28 sets
      // the factor back to 1.0.
      cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(0.15f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(0.15f);
      cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(0.15f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(0.15f);

      cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.39f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.39f);
      cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.39f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(0.39f);

      break;
    case LogicState.Step28:
      currentElapsedTime = 0.0f;
      this.skip = false;
      textDisplay2.Hide();

      // The struct is filled field by field without a constructor, so all six fields must be set
      // before it is passed on.
      VD_HudLightSparkElementParameters element2Parameters;
      element2Parameters.rotationSpeed = 10.0f;
      element2Parameters.baseScale = 10.0f;
      element2Parameters.scalingTransitionSpeedShow = 2000.0f;
      element2Parameters.scalingTransitionSpeedHide = 2000.0f;
      element2Parameters.autoScalingSpeed = 25.0f;
      element2Parameters.autoScalingAmount = 0.1f;

      // Shows the spark at the screen centre at scale 10.
      lightSpark.SetFocusPoint(Vector2.zero, 0, HudAlignment.Center, element2Parameters);
      lightSpark.Show();

      // Sets the focus point again with scale 3000 and shows the spark again at the same centre.
      element2Parameters.baseScale = 3000.0f;
      lightSpark.SetFocusPoint(Vector2.zero, 0, HudAlignment.Center, element2Parameters);
      lightSpark.Show();

      audioManager.PlayFx("Teleport", gameObject, true);

      // The Long rumble starts only when PlayFx returns true; this effect is stopped again on
      // entering Step31.
      if (audioManager.PlayFx("Flower_grab", gameObject, true))
      {
        gameWorldManager.ActivateRamble(RambleType.Long, true, true, 0.0f);
      }

      // Restores normal speed and sends all void parts out to 1.0.
      cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(1.0f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(1.0f);
      cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(1.0f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetSpeedRelativeFactor(1.0f);

      cutSceneScreenPacks[6].transform.FindChild("VoidBL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1.0f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTL").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1.0f);
      cutSceneScreenPacks[6].transform.FindChild("VoidBR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1.0f);
      cutSceneScreenPacks[6].transform.FindChild("VoidTR").GetComponent<VD_CutSceneScreenVoid>().SetTargetDistanceToScreenCenter(1.0f);
      break;
    case LogicState.Step29:
      currentElapsedTime = 0.0f;
      this.skip = false;
      break;
    case LogicState.Step30:
      currentElapsedTime = 0.0f;
      this.skip = false;

      // A white overlay covers the screen while the song, paused since Step24, resumes from 30.05
      // seconds with a fade in.
      hudLoading.SetColor(LoadingColor.White);
      hudLoading.Show(false, false);

      audioManager.SetSongPosition(30.05f);
      audioManager.FadeInSong();
      audioManager.UnpauseSong(true);
      break;
    case LogicState.Step31:
      currentElapsedTime = 0.0f;
      this.skip = false;

      // Behind the white overlay, every panel goes and panels 10 and 11 take their place before
      // the overlay and spark are removed.
      HideAllScreenPacks();

      audioManager.StopFx("Flower_grab", gameObject, true); 
      
      hudLoading.Hide();
      lightSpark.ForceHide();

      cutSceneScreenPacks[10].ForceShow();
      cutSceneScreenPacks[11].ForceShow();

      cutSceneScreenPacks[11].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().SetAnimation("Light", true);

      SetNextText(textDisplay3);
      this.SetNormalSpeed(textDisplay3);
      textDisplay3.Show();
      break;
    case LogicState.Step32:
      // Replaces the third box's text with the next line in the fourth box.
      currentElapsedTime = 0.0f;
      this.skip = false;

      textDisplay3.Hide();

      SetNextText(textDisplay4);
      this.SetNormalSpeed(textDisplay4);
      textDisplay4.Show();
      break;
    case LogicState.Step33:
      
      audioManager.PlayFx("Flower_grab2", gameObject, true);

      // Shows panel 12 with Show, not ForceShow, together with its sound effect.
      cutSceneScreenPacks[12].Show();

      currentElapsedTime = 0.0f;
      this.skip = false;
      break;
    case LogicState.Step34:
      currentElapsedTime = 0.0f;
      this.skip = false;

      textDisplay4.Hide();
      break;
    // Shows the next line in the fourth box, which Step34 had hidden.
    case LogicState.Step35:
      currentElapsedTime = 0.0f;
      this.skip = false;

      SetNextText(textDisplay4);
      this.SetNormalSpeed(textDisplay4);
      textDisplay4.Show();
      break;
    case LogicState.Step36:
      currentElapsedTime = 0.0f;
      this.skip = false;

      textDisplay4.Hide();

      // Switches the overlay back to black and shows it with its default arguments while the song
      // fades out.
      hudLoading.SetColor(LoadingColor.Black);
      hudLoading.Show();

      audioManager.FadeOutSong();
      break;
    case LogicState.Step37:
      currentElapsedTime = 0.0f;
      this.skip = false;

      // Shows the closing panel 9 once the overlay is opaque. Steps 37 to 42 then show and hide
      // three texts in the fifth box, and Step40 hides panel 9.
      HideAllScreenPacks();
      cutSceneScreenPacks[9].Show();

      SetNextText(textDisplay5);
      this.SetNormalSpeed(textDisplay5);
      textDisplay5.Show();
      break;
    case LogicState.Step38:
      currentElapsedTime = 0.0f;
      this.skip = false;

      textDisplay5.Hide();
      break;
    case LogicState.Step39:
      currentElapsedTime = 0.0f;
      this.skip = false;

      SetNextText(textDisplay5);
      this.SetNormalSpeed(textDisplay5);
      textDisplay5.Show();
      break;
    case LogicState.Step40:
      currentElapsedTime = 0.0f;
      this.skip = false;

      textDisplay5.Hide();
      cutSceneScreenPacks[9].Hide();
      break;
    case LogicState.Step41:
      currentElapsedTime = 0.0f;
      this.skip = false;

      SetNextText(textDisplay5);
      this.SetNormalSpeed(textDisplay5);
      textDisplay5.Show();
      break;
    case LogicState.Step42:
      currentElapsedTime = 0.0f;
      this.skip = false;

      textDisplay5.Hide();
      break;
    case LogicState.Step43:
      currentElapsedTime = 0.0f;
      this.skip = false;

      // The last text goes in the sixth box, with the wind loop and panels 13 and 14.
      SetNextText(textDisplay6);
      this.SetNormalSpeed(textDisplay6);
      textDisplay6.Show();

      audioManager.PlayFx("Viento_continuo", gameObject, true, true);

      cutSceneScreenPacks[13].Show();
      cutSceneScreenPacks[13].GetComponentInChildren<VD_GraphicsSpriteWithMultipleAtlas>().SetAnimation("Final", true);
      cutSceneScreenPacks[14].Show();
      break;
    case LogicState.Step44:
      currentElapsedTime = 0.0f;
      this.skip = false;
      textDisplay6.Hide();
      cutSceneScreenPacks[13].Hide();

      // The song position depends on OldSongs: 7.3 seconds when it returns true, otherwise 0. The
      // song is then paused and a fade in is set up.
      if (audioManager.OldSongs())
      {
        audioManager.SetSongPosition(7.3f);
      }
      else
      {
        audioManager.SetSongPosition(0.0f);
      }

      audioManager.PauseSong();
      audioManager.FadeInSong();

      // Stops the wind loop started on entering Step43.
      audioManager.StopFx("Viento_continuo", gameObject, true);

      break;
    case LogicState.Step45:
      // Returns input to the player and starts loading the next level, making this the last step
      // that acts.
      currentElapsedTime = 0.0f;
      this.skip = false;
      inputManager.EnableControl();
      LoadLevelAfterStoryTelling();
      break;
    }

    // Called for every state, after the entry actions above have run.
    base.ChangeState(newState);
  }

  /// <summary>
  /// Loads nextLevel, passing changeSongBeforeLoadingNextLevel. It is virtual, so a derived class
  /// can change what happens once the sequence ends.
  /// </summary>
  protected virtual void LoadLevelAfterStoryTelling()
  {
    gameWorldManager.LoadLevel(this.nextLevel, this.changeSongBeforeLoadingNextLevel);
  }
}
