/*
 * Runs the Crawlaggar minigame through the INTRO, PLAY and END stages. Initialize finds the player
 * singleton, the intro objects, the screens manager, the void sprite and two tutorials. Reset sets
 * the difficulty values and starts a coroutine that starts the void after 5 seconds. Update plays
 * the intro for 5 seconds of accumulated time, then hides the intro, starts obstacles after 2 more
 * seconds and shows the tutorials. It moves to END once mPlaying is false, and keyboard input
 * drives jump, attack and the escape menu.
 */
using UnityEngine;
using System.Collections;

public class VD_MiniGameCrawlaggarLogic : VD_MiniGameController 
{
	VD_LogicPlayerCrawlaggar mCrawlaggarLogic;
	VD_MiniGameCrawLaggarScreensManager mScreensManager;
	VD_LogicIntroCrawlaggar[] mCrawlaggarIntro;
	VD_LogicVoidSpriteCrawlaggar mVoid;

	VD_LogicTutorialCrawlaggar tutorial1;
	VD_LogicTutorialCrawlaggar tutorial2;

	/// <summary>
	/// Only grows while the game is in INTRO and not paused.
	/// </summary>
	float mTimerIntro;

	public float Velocity;
	public float TimerChangeDifficulty;
	public int PointsBox;
	public int PointsCoin;
	public int CoinSequenceFrequency;

	public VD_MiniGameCrawlaggarLogic()
	{
	}

	public override void Initialize()
	{
		base.Initialize();
		mCrawlaggarLogic = VD_LogicPlayerCrawlaggar.Instance;
		mCrawlaggarLogic.InitializeCrawlaggar(PointsBox, PointsCoin);
		mCrawlaggarIntro = FindObjectsOfType(typeof(VD_LogicIntroCrawlaggar)) as VD_LogicIntroCrawlaggar[];
		mScreensManager = FindObjectOfType(typeof(VD_MiniGameCrawLaggarScreensManager)) as VD_MiniGameCrawLaggarScreensManager;
		mVoid = FindObjectOfType(typeof(VD_LogicVoidSpriteCrawlaggar)) as VD_LogicVoidSpriteCrawlaggar;

		tutorial1 = GameObject.Find("TutorialMinigameEat").GetComponent<VD_LogicTutorialCrawlaggar>();
		tutorial2 = GameObject.Find("TutorialMinigameJump").GetComponent<VD_LogicTutorialCrawlaggar>();
		mScreensManager.Initialize();
	}

	public override void Reset()
	{
		base.Reset();
		mScreensManager.InitializeValues(Velocity, TimerChangeDifficulty, CoinSequenceFrequency);
		StartCoroutine(SpawnVoid());

		// Set after base.Reset, so this name is the one in effect.
		mMinigameName = "Crawlaggar";

		mTimerIntro = 0f;

		mScreensManager.SetSpawnObstacles(false);
		foreach(VD_LogicIntroCrawlaggar it in mCrawlaggarIntro)
		{
			it.SetDisappear(false);
		}

		mBrushManager.ChangeMouseVisible(false);

		// Set last; Update does nothing until Reset has run.
		mInit = true;
	}

	IEnumerator SpawnVoid()
	{
		// WaitForSeconds uses scaled game time.
		yield return new WaitForSeconds(5f);
		mVoid.InitVoid();
	}

	public override void ProcessKeyboardInput()
	{
		if(mGameState != TGameStates.END)
		{
			// Space, Up arrow or W jump; either Control key, Down arrow or S attack. No input is
			// handled once the game is in END.
			if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
			{
				mCrawlaggarLogic.Jump();
			}

			if(Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.RightControl))
			{
				mCrawlaggarLogic.Attack();
			}

			if(Input.GetKeyDown(KeyCode.Escape))
			{
				//We force the mouse visible.
				mBrushManager.ChangeMouseVisible(true);
				menuManager.OnESCAction();
			}

		}
	}

	public override void ProcessMouseInput()
	{

	}

	void Update ()
	{
		if(!IsInitialized())
		{
			return;
		}

		// The stage machine is frozen while the menu reports a pause state.
		if(mInit && !menuManager.IsPauseGameState(menuManager.GetGameState()))
		{
			switch(mGameState)
			{
			case TGameStates.INTRO:
				// Stays in INTRO until 5 seconds have built up; for example, at 0.02 s per frame
				// that is about 250 updates.
				if(mTimerIntro < 5f)
				{
					IntroGameState();
				}
				else
				{
					mPuntuation = 0;
					mHudManager.AddHudElement("Puntuaciones");
					StartCoroutine(DisappearLogo());
					foreach(VD_LogicIntroCrawlaggar it in mCrawlaggarIntro)
					{
						it.SetDisappear(true);
					}
					StartCoroutine(SpawnObstacles());
					
					// The switch to PLAY makes this setup run only once.
					mGameState = TGameStates.PLAY;
					tutorial1.FadeIn();
					tutorial2.FadeIn();
				}
				break;
			case TGameStates.PLAY:
				if(mPlaying)
				{
					PlayGameState();
				}
				else
				{
					// When play stops, spawning is turned off and the finish menu coroutine
					// starts, and the move to END prevents repeats.
					mScreensManager.SetSpawnObstacles(false);
					StartCoroutine(SpawnFinishMenu());
					mGameState = TGameStates.END;
				}
				break;
			case TGameStates.END:
				EndGameState();
				break;
			default:
				break;
			}
		}
	}

	public void Unpause()
	{
		mBrushManager.ChangeMouseVisible(false);
	}

	public void IntroGameState()
	{
		mTimerIntro += Time.deltaTime;
		AppearLogo();
		mScreensManager.UpdateScreenManager();
	}

	public void PlayGameState ()
	{
		mScreensManager.UpdateScreenManager();
	}

	public void EndGameState()
	{

	}

	IEnumerator SpawnObstacles()
	{
		// Obstacles start 2 seconds after play begins.
		yield return new WaitForSeconds(2f);
		mScreensManager.SetSpawnObstacles(true);
	}

	public override void EndLevel()
	{
		base.EndLevel();
		// The mouse is shown again after the base end-of-level handling.
		mBrushManager.ChangeMouseVisible(true);
	}
}
