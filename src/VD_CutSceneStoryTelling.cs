/*
 * Base of the story-telling cut scenes: the texts of the level's text pack (loaded with the level,
 * VD_TextManager pack named after the scene) are shown one after another on the child
 * VD_StoryTellingTextDisplay, which plays each text's voice as it appears. After an opening pause,
 * each line is shown (Step01) until it has been on screen for elapsedTimeStep01 and its voice has
 * ended, then hidden (Step02) for elapsedTimeStep02; after the last line comes a closing pause
 * (Step03), the loading screen (Step04, ShowHudLoading, with the song faded out if the next level
 * changes it) and, once it is opaque, the next level (Step05, LoadLevelAfterStoryTelling). Skip
 * hides the current line at the skip speeds, fades its voice out and goes to the closing steps.
 * Subclasses may replace the whole sequence (UpdateState/ChangeState) and use the step durations,
 * the timer and the managers kept here.
 */
using UnityEngine;

public class VD_CutSceneStoryTelling : VD_CutScene
{
	#region ATTRIBUTES
	protected VD_HudManager hudManager;
	protected VD_HudLoading hudLoading;
	private VD_TextManager textManager;
	private VD_AudioManager audioManager;

	/// <summary>
	/// First VD_StoryTellingTextDisplay among this object's children.
	/// </summary>
	private VD_StoryTellingTextDisplay textDisplay;

	public string nextLevel;
	public bool changeSongBeforeLoadingNextLevel = true;

	public float hideSpeedSkip = 3.0f;
	public float showSpeedSkip = 3.0f;
	public float hideSpeedNormal = 1.0f;
	public float showSpeedNormal = 1.0f;

	/// <summary>
	/// Seconds each step waits: 00 opening pause, 01 least time a line stays shown, 02 time to hide
	/// a line, 03 closing pause. The others are left to subclasses with longer sequences.
	/// </summary>
	protected float elapsedTimeStep00 = 2.0f;
	protected float elapsedTimeStep01 = 4.0f;
	protected float elapsedTimeStep02 = 1.5f;
	protected float elapsedTimeStep03 = 2.0f;
	protected float elapsedTimeStep04;
	protected float elapsedTimeStep05;
	protected float elapsedTimeStep06;
	protected float elapsedTimeStep07;
	protected float elapsedTimeStep08;
	protected float elapsedTimeStep09;

	/// <summary>
	/// Seconds spent in the current step; each step entry sets it to zero.
	/// </summary>
	protected float currentElapsedTime;
	/// <summary>
	/// Index in the text pack of the next line to show.
	/// </summary>
	protected int currentTextInTextPack;

	private string textPackId;
	private VD_Text currentText;
	#endregion

	#region INITIALIZATION
	public override void Initialize()
	{
		base.Initialize();

		textManager = VD_TextManager.Instance;
		hudManager = VD_HudManager.Instance;
		hudLoading = VD_HudLoading.Instance;
		audioManager = VD_AudioManager.Instance;

		textDisplay = GetComponentInChildren<VD_StoryTellingTextDisplay>();
		textPackId = Application.loadedLevelName;
	}
	#endregion

	#region METHODS
	private void SetSkipSpeed()
	{
		textDisplay.SetHideSpeed(hideSpeedSkip);
		textDisplay.SetShowSpeed(showSpeedSkip);
	}

	private void SetNormalSpeed()
	{
		textDisplay.SetHideSpeed(hideSpeedNormal);
		textDisplay.SetShowSpeed(showSpeedNormal);
	}

	private bool HasMoreTexts()
	{
		return currentTextInTextPack < textManager.GetNumberOfTextInPack(textPackId);
	}

	private void ShowNextText()
	{
		currentText = textManager.GetText(textPackId, currentTextInTextPack);
		currentTextInTextPack++;
		textDisplay.SetText(currentText);
		SetNormalSpeed();
		textDisplay.Show();
	}

	/// <summary>
	/// True while the voice of the line shown is playing or waiting to play.
	/// </summary>
	private bool IsTextVoicePlaying()
	{
		VD_AudioComponent voice = currentText.GetVoice();
		if (voice == null)
		{
			return false;
		}
		return audioManager.IsVoicePlaying(voice.clipName, voice.gameObject) || audioManager.IsVoiceInQueue(voice.clipName, voice.gameObject);
	}

	private void SkipText()
	{
		textDisplay.FadeOutVoice();
		SetSkipSpeed();
		textDisplay.Hide();
	}

	protected virtual void StartStep02()
	{
		textDisplay.Hide();
	}

	protected virtual void StartStep03()
	{
	}

	protected virtual void ShowHudLoading()
	{
		hudLoading.SetColor(LoadingColor.White);
		hudLoading.Show();
	}

	protected virtual void LoadLevelAfterStoryTelling()
	{
		gameWorldManager.LoadLevel(nextLevel, changeSongBeforeLoadingNextLevel);
	}
	#endregion

	#region LOGIC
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
				if (skip)
				{
					return LogicState.Step03;
				}
				if (currentElapsedTime >= elapsedTimeStep00)
				{
					if (HasMoreTexts())
					{
						return LogicState.Step01;
					}
					return LogicState.Step03;
				}
				currentElapsedTime += Time.deltaTime;
				break;
			case LogicState.Step01:
				if (skip)
				{
					SkipText();
					return LogicState.Step03;
				}
				if (currentElapsedTime >= elapsedTimeStep01 && !IsTextVoicePlaying())
				{
					return LogicState.Step02;
				}
				currentElapsedTime += Time.deltaTime;
				break;
			case LogicState.Step02:
				if (skip)
				{
					SkipText();
					return LogicState.Step03;
				}
				if (currentElapsedTime >= elapsedTimeStep02)
				{
					if (HasMoreTexts())
					{
						return LogicState.Step01;
					}
					return LogicState.Step03;
				}
				currentElapsedTime += Time.deltaTime;
				break;
			case LogicState.Step03:
				if (currentElapsedTime >= elapsedTimeStep03 || skip)
				{
					return LogicState.Step04;
				}
				currentElapsedTime += Time.deltaTime;
				break;
			case LogicState.Step04:
				if (hudLoading.IsOpaque())
				{
					return LogicState.Step05;
				}
				currentElapsedTime += Time.deltaTime;
				break;
			case LogicState.Step05:
				break;
			default:
				break;
		}
		return currentState;
	}

	protected override void ChangeState(LogicState newState)
	{
		switch (newState)
		{
			case LogicState.Idle:
				currentTextInTextPack = 0;
				currentElapsedTime = 0.0f;
				skip = false;
				gameWorldManager.SetBornEnabled(false);
				inputManager.DisableControl();
				textDisplay.ForceHide();
				break;
			case LogicState.Step00:
				currentElapsedTime = 0.0f;
				break;
			case LogicState.Step01:
				currentElapsedTime = 0.0f;
				ShowNextText();
				break;
			case LogicState.Step02:
				currentElapsedTime = 0.0f;
				StartStep02();
				break;
			case LogicState.Step03:
				// skip is kept, so a skip cuts the closing pause short too.
				currentElapsedTime = 0.0f;
				StartStep03();
				break;
			case LogicState.Step04:
				currentElapsedTime = 0.0f;
				skip = false;
				ShowHudLoading();
				if (changeSongBeforeLoadingNextLevel)
				{
					gameWorldManager.FadeOutSong();
				}
				break;
			case LogicState.Step05:
				currentElapsedTime = 0.0f;
				inputManager.EnableControl();
				LoadLevelAfterStoryTelling();
				break;
		}

		base.ChangeState(newState);
	}
	#endregion
}
