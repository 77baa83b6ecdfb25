/*
 * Plays the end-of-challenge cutscene as a timed state machine. Idle waits for the cutscene to
 * start, Step01 to Step05 fade the five world backgrounds out one after another, and Step06
 * cross-fades from the challenge background to the normal worlds. Step07 to Step09 wait and show a
 * white loading screen, and Step10 loads the next level. UpdateState runs each frame, adds
 * Time.deltaTime to currentElapsedTime and returns the next state once the step's duration has
 * passed or skip is set. ChangeState does each step's one-off work on entry and resets the timer
 * and skip. With the durations from Initialize, the loading screen is requested after 3 + 5 × 1 +
 * 2 + 8 = 18 seconds unless steps are skipped.
 */
using UnityEngine;

/// <summary>
/// Clase encargada de controlar el comportamiento de la cutscene del final del reto.
/// </summary>
public class VD_CutSceneEndGameChallenge : VD_CutSceneStoryTelling 
{
	#region ATTRIBUTES		
	/// <summary>
	/// Referencia a todos los fondos de los mundos y void.
	/// </summary>
	public VD_MenuBackground worldsWithVoidGeneral;

	/// <summary>
	/// Referencia a todos los fondos de los mundos normales.
	/// </summary>
	public VD_MenuBackground worldsWithVoidOnlyNormal;

	/// <summary>
	/// Referencia a los fondos del mundo 01 con void alrededor.
	/// </summary>
	public VD_MenuBackground worldsWithVoid01;
	
	/// <summary>
	/// Referencia a los fondos del mundo 02 con void alrededor.
	/// </summary>
	public VD_MenuBackground worldsWithVoid02;
	
	/// <summary>
	/// Referencia a los fondos del mundo 03 con void alrededor.
	/// </summary>
	public VD_MenuBackground worldsWithVoid03;
	
	/// <summary>
	/// Referencia a los fondos del mundo 04 con void alrededor.
	/// </summary>
	public VD_MenuBackground worldsWithVoid04;
	
	/// <summary>
	/// Referencia a los fondos del mundo 05 con void alrededor.
	/// </summary>
	public VD_MenuBackground worldsWithVoid05;

	/// <summary>
	/// Referencia a los fondos del reto.
	/// </summary>
	public VD_MenuBackground challengeBackground;

	/// <summary>
	/// Alpha applied to the background faded in the current step; it keeps its last value when a
	/// step's duration is zero, because the division is then skipped.
	/// </summary>
	private float currentBackgroundAlpha;
	private VD_AudioManager audioManager;
	#endregion

	#region METHODS
	/// <summary>
	/// Inicialización de variables.
	/// </summary>
	public override void Initialize()
	{
		audioManager = VD_AudioManager.Instance;

		base.Initialize();
		// Step durations in seconds, compared against the summed Time.deltaTime; Step08 is zero,
		// so it passes on the first frame after entry, and Step09 waits on the loading screen
		// instead of its duration.
		elapsedTimeStep00 = 3f;
		elapsedTimeStep01 = 1f;
		elapsedTimeStep02 = 1f;
		elapsedTimeStep03 = 1f;
		elapsedTimeStep04 = 1f;
		elapsedTimeStep05 = 1f;
		elapsedTimeStep06 = 2f;
		elapsedTimeStep07 = 8f;
		elapsedTimeStep08 = 0f;
		elapsedTimeStep09 = 0f;
	}
	
	/// <summary>
	/// Reinicia los parámetros necesarios para inicializar la cutscene del final del reto.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		// Spawning stays disabled and the cutscene is started; the Idle case moves on to Step00
		// once CutSceneStarted reports true.
		gameWorldManager.SetBornEnabled(false);
		StartCutScene();
	}
	
	/// <summary>
	/// Actualiza el estado lógico de la cutscene.
	/// </summary>
	/// <returns>Nuevo estado de la cutscene.</returns>
	protected override LogicState UpdateState()
	{
		// Each case either returns the state to move to or breaks, so that currentState is
		// returned and the step continues.
		switch(currentState)
		{
		case LogicState.Idle:
			if(CutSceneStarted())
				return LogicState.Step00;
			break;
		case LogicState.Step00:
			if(currentElapsedTime >= elapsedTimeStep00 || skip)
			{
				return LogicState.Step01;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step01:
			if(elapsedTimeStep01 != 0f)
			{
				// Linear fade-out: with a 1-second step, elapsed 0 gives alpha 1 and elapsed 0.25
				// gives 0.75; the zero check avoids dividing by zero.
				currentBackgroundAlpha = 1f - (currentElapsedTime / elapsedTimeStep01);
			}
			worldsWithVoid01.SetAllAlphaPerc(currentBackgroundAlpha);

			// ChangeState clears skip on every entry, so one skip request advances a single step,
			// not the whole cutscene.
			if(currentElapsedTime >= elapsedTimeStep01 || skip)
			{
				return LogicState.Step02;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step02:
			if(elapsedTimeStep02 != 0f)
			{
				currentBackgroundAlpha = 1f - (currentElapsedTime / elapsedTimeStep02);
			}
			worldsWithVoid02.SetAllAlphaPerc(currentBackgroundAlpha);

			if(currentElapsedTime >= elapsedTimeStep02 || skip)
			{
				return LogicState.Step03;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step03:
			if(elapsedTimeStep03 != 0f)
			{
				currentBackgroundAlpha = 1f - (currentElapsedTime / elapsedTimeStep03);
			}
			worldsWithVoid03.SetAllAlphaPerc(currentBackgroundAlpha);
			
			if(currentElapsedTime >= elapsedTimeStep03 || skip)
			{
				return LogicState.Step04;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step04:
			if(elapsedTimeStep04 != 0f)
			{
				currentBackgroundAlpha = 1f - (currentElapsedTime / elapsedTimeStep04);
			}
			worldsWithVoid04.SetAllAlphaPerc(currentBackgroundAlpha);

			if(currentElapsedTime >= elapsedTimeStep04 || skip)
			{
				return LogicState.Step05;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step05:
			if(elapsedTimeStep05 != 0f)
			{
				currentBackgroundAlpha = 1f - (currentElapsedTime / elapsedTimeStep05);
			}
			worldsWithVoid05.SetAllAlphaPerc(currentBackgroundAlpha);

			if(currentElapsedTime >= elapsedTimeStep05 || skip)
			{
				return LogicState.Step06;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step06:
			if(elapsedTimeStep06 != 0f)
			{
				// Unlike the earlier steps this alpha rises, from 0 to 1 over 2 seconds.
				currentBackgroundAlpha = currentElapsedTime / elapsedTimeStep06;
			}
			worldsWithVoidOnlyNormal.SetAllAlphaPerc(currentBackgroundAlpha);
			// Cross-fade: at elapsed 1 second both backgrounds sit at 0.5, the normal worlds
			// rising while the challenge background falls.
			challengeBackground.SetAllAlphaPerc(1f - currentBackgroundAlpha);
			
			if(currentElapsedTime >= elapsedTimeStep06 || skip)
			{
				return LogicState.Step07;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step07:
			if(currentElapsedTime >= elapsedTimeStep07 || skip)
			{
				return LogicState.Step08;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step08:
			if(currentElapsedTime >= elapsedTimeStep08 || skip)
			{
				return LogicState.Step09;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step09:
			// Step09 ignores its duration and waits until the loading screen shown on entry is
			// opaque, so Step10, which loads the level, starts only then or on skip.
			if(hudLoading.IsOpaque() || skip)
			{
				return LogicState.Step10;
			}
			else
			{
				currentElapsedTime += Time.deltaTime;
			}
			break;
		case LogicState.Step10:
			// Step10 is final: no case moves the cutscene out of it.
			break;
		
		}
		return currentState;
	}

	/// <summary>
	/// Modifica el estado actual de la cutscene del final del reto.
	/// </summary>
	/// <param name="newState">Nuevo estado a establecer.</param>
	protected override void ChangeState(LogicState newState)
	{
		switch(newState)
		{
		case LogicState.Idle:
			// Entering Idle restores the starting look: every per-world background and the
			// challenge background visible and opaque, and the normal-worlds layer hidden at alpha
			// 0 until Step06 reveals it.
			currentTextInTextPack = 0;
			currentElapsedTime = 0f;
			skip = false;
			gameWorldManager.SetBornEnabled(false);
			inputManager.DisableControl();
			worldsWithVoidGeneral.SetVisible();
			worldsWithVoidGeneral.SetAllAlphaPerc(1f);
			worldsWithVoidOnlyNormal.SetInvisible();
			worldsWithVoidOnlyNormal.SetAllAlphaPerc(0f);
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
			break;
		case LogicState.Step00:
			currentElapsedTime = 0f;
			skip = false;
			break;
		case LogicState.Step01:
			currentElapsedTime = 0f;
			skip = false;
			// The sound starts as the first world fade begins and is attached to the world-01
			// background's fx object.
			audioManager.PlayFx("Viento_rafaga", worldsWithVoid01.GetFxGameObject(), true);
			break;
		case LogicState.Step02:
			currentElapsedTime = 0f;
			skip = false;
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
			currentElapsedTime = 0f;
			skip = false;
			break;
		case LogicState.Step06:
			// The normal-worlds layer is made visible at alpha 0 just before its fade-in, so it
			// does not appear at full opacity.
			worldsWithVoidOnlyNormal.SetVisible();
			worldsWithVoidOnlyNormal.SetAllAlphaPerc(0f);
			currentElapsedTime = 0f;
			skip = false;
			break;
		case LogicState.Step07:
			audioManager.PlayFx("Flower_grab2", worldsWithVoidOnlyNormal.GetFxGameObject(), true);
			currentElapsedTime = 0f;
			skip = false;
			break;
		case LogicState.Step08:
			currentElapsedTime = 0f;
			skip = false;
			break;
		case LogicState.Step09:
			currentElapsedTime = 0f;
			skip = false;
			
			// This white loading screen is what Step09 polls through hudLoading.IsOpaque.
			hudLoading.SetColor(LoadingColor.White);
			hudLoading.Show();
			
			if(changeSongBeforeLoadingNextLevel)
				gameWorldManager.FadeOutSong();
			break;
		case LogicState.Step10:
			currentElapsedTime = 0f;
			skip = false;
			// Control disabled in Idle is given back just before the next level is loaded.
			inputManager.EnableControl();
			LoadLevelAfterStoryTelling();
			break;
		}
		// Both fields take the entered state, so UpdateState works on it from the next frame.
		this.newState = newState;
		currentState = newState;
	}
	#endregion
}
