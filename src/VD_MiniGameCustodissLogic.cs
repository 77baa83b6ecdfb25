/*
 * Runs the minigame. Update steps through INTRO, PLAY and END, and PLAY keys fire the arms and
 * head while counting attempts. Kills reported through SetKillTarget end the round once no targets
 * remain. FinishRound scores the round, then AppearNewRoundTimer closes the steel shutters and
 * reveals the results one by one until the button or Enter sets mGenerateNewRound, and
 * DisappearNewRoundTimer opens the shutters again. PlayGameState picks up that flag on the next
 * frame and resets the per-round counters and the 31-second timer. SetKillFriend stops play and
 * sends the game to END.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class VD_MiniGameCustodissLogic : VD_MiniGameController 
{
	private VD_LogicCustodissHeadCustodiss mPlayer;
	private VD_LogicCustodissArmCustodiss mCustodiesArm1;
	private VD_LogicCustodissArmCustodiss mCustodiesArm2;
	private VD_MiniGameCustodissObjectManager mObjectManager;
	
	/// <summary>
	/// Requests a fresh round. PlayGameState clears it after setting up the round, and the results
	/// screen keeps looping while it is false.
	/// </summary>
	private bool mGenerateNewRound;
	/// <summary>
	/// Targets still alive this round; each SetKillTarget lowers it, and reaching zero ends the
	/// round.
	/// </summary>
	private int mTargetCount;
	
	/// <summary>
	/// Blocks repeat object-manager calls for 0.5 seconds after a ground hit.
	/// </summary>
	private bool mJump;
	
	/// <summary>
	/// Counts up on every PlayGameState call and is zeroed when a round is set up; the time counter
	/// shows it.
	/// </summary>
	private float mTotalTimeRound;
	private float mTimerIntro;
	/// <summary>
	/// Countdown that starts at 31; it stops once it drops below 0 or once the round is won.
	/// </summary>
	private float mTimerRound;
	
	VD_HudRoundCounter mRoundCounter;
	VD_HudRoundsCounter mRoundsCounter;
	/// <summary>
	/// True while a round is live; it gates both the countdown and the attack keys, so presses
	/// between rounds aren't counted.
	/// </summary>
	bool mUpdateRoundTimer;
	
	int mPuntuacionRonda;
	
	float mAccuracy;
	int mTryKill;
	int mSuccessKill;
	
	GameObject mRecountQuad;
	
	GameObject mUpSteelBlind;
	GameObject mDownSteelBlind;
	
	/// <summary>
	/// These public fields are serialized and set in the Unity Inspector, and FinishRound combines
	/// them into the round score.
	/// </summary>
	public int mPuntuacionPorTarget;
	public int mPuntuacionPorRonda;
	public int mPuntuacionPorTimer;
	public float mPuntuacionPorAccuracy;
	
	/// <summary>
	/// Passed once to the object manager in Initialize, so they must hold their values before
	/// Initialize runs.
	/// </summary>
	public float mMinVelocity;
	public float mSumRandomVelocity;
	
	VD_HudRoundsCounter mRecountBetween;
	
	GameObject mTotalCounterLogo;
	GameObject mTotalCounter;
	
	/// <summary>
	/// True until the intro has started opening the shutters.
	/// </summary>
	bool mFirstTime;
	
	VD_ShakeCamera mShakeCamera;
	
	VD_LogicTutorialCrawlaggar tutorial1;
	VD_LogicTutorialCrawlaggar tutorial2;
	VD_LogicTutorialCrawlaggar tutorial3;
	
	public override void Initialize()
	{
		base.Initialize();

		// Scene objects are found by name; any missing name leaves a null reference that fails on
		// first use.
		mPlayer = GameObject.Find("CustodissMinigame").GetComponent<VD_LogicCustodissHeadCustodiss>();
		mCustodiesArm1 = GameObject.Find("CustodissMinigame").transform.FindChild("Arm Left").transform.FindChild("Arm Left Top").GetComponent<VD_LogicCustodissArmCustodiss>();
		mCustodiesArm2 = GameObject.Find("CustodissMinigame").transform.FindChild("Arm Right").transform.FindChild("Arm Right Top").GetComponent<VD_LogicCustodissArmCustodiss>();
		
		mRoundCounter = GameObject.Find("RoundCounter").GetComponent<VD_HudRoundCounter>();
		mRoundsCounter = GameObject.Find("RoundsCounter").GetComponent<VD_HudRoundsCounter>();
		
		
		mUpSteelBlind = GameObject.Find("SteelBlindUp");
		// The shutters and recount quad stay hidden until a round ends.
		mUpSteelBlind.renderer.enabled = false;
		mDownSteelBlind = GameObject.Find("SteelBlindDown");
		mDownSteelBlind.renderer.enabled = false;
		
		mRecountQuad = GameObject.Find("RecountQuad");
		mRecountQuad.renderer.enabled = false;
		
		tutorial1 = GameObject.Find("TutorialMinigameDown").GetComponent<VD_LogicTutorialCrawlaggar>();
		tutorial2 = GameObject.Find("TutorialMinigameLeft").GetComponent<VD_LogicTutorialCrawlaggar>();
		tutorial3 = GameObject.Find("TutorialMinigameRight").GetComponent<VD_LogicTutorialCrawlaggar>();
		
		mRecountBetween = GameObject.Find("RoundsBetweenRoundCounter").GetComponent<VD_HudRoundsCounter>();
		
		mTotalCounterLogo = GameObject.Find("TotalCounterLogo");
		mTotalCounter = GameObject.Find("TotalCounter");
		
		mObjectManager = FindObjectOfType(typeof(VD_MiniGameCustodissObjectManager)) as VD_MiniGameCustodissObjectManager;
		mObjectManager.Initialize(mMinVelocity , mSumRandomVelocity);
		
		mShakeCamera = FindObjectOfType(typeof(VD_ShakeCamera)) as VD_ShakeCamera;
	}
	
	public override void Reset() 
	{
		base.Reset();
		
		mTimerIntro = 0;
		mJump = false;
		mGenerateNewRound = true;
		mTargetCount = 0;
		// Starting at 31 means (int)30.98 shows 30 after the first frame.
		mTimerRound = 31;
		mUpdateRoundTimer = true;
		mMinigameName = "Custodiss";
		mPuntuacionRonda = 0;
		mSuccessKill = 0;
		mTryKill = 0;
		mAccuracy = 0;
		mFirstTime = true;
		
		// Clears HUD left from an earlier run, then sets the shutters closed so the intro can open
		// them.
		RemoveHudElements();
		InitSteelDoors();
		
		mBrushManager.ChangeMouseVisible(false);
		
		// Update runs the game states only after this is set.
		mInit = true;
	}
	
	public override void ProcessKeyboardInput()
	{
		switch(mGameState)
		{
			
		case TGameStates.INTRO:
			
			break;
			
		case TGameStates.PLAY:
			
			// Each press counts as an attempt before the attack, hit or miss; A and D in the same
			// frame count 2.
			if (mUpdateRoundTimer)
			{
				if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
				{
					mTryKill ++;
					mCustodiesArm1.Attack();
				}
				if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
				{
					mTryKill ++;
					mCustodiesArm2.Attack();
				}
				if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.Space))
				{
					mTryKill ++;
					mPlayer.Attack();
				}
			}
			
			break;
			
		case TGameStates.END:
			
			break;
		}
		
		// Escape is checked in every state, not only PLAY.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			mBrushManager.ChangeMouseVisible(true);
			menuManager.OnESCAction ();
		}
	}
	
	public override void ProcessMouseInput()
	{
		
	}
	
	public void SetKillTarget()
	{
		mTargetCount --;
		mSuccessKill ++;
		
		// Reaching zero freezes the countdown and input, and FinishRound runs one second later.
		if (mTargetCount <= 0)
		{
			mUpdateRoundTimer = false;
			StartCoroutine(FinishRound());
		}
	}
	
	IEnumerator FinishRound()
	{
		yield return new WaitForSeconds(1.0f);
		
		// If SetKillFriend stopped play during the delay, the round isn't scored and no results
		// appear.
		if (mPlaying)
		{
			// Example: 8 targets × 10 = 80, + 50 per round, + 300/(int)12.7 = 300/12 = 25, + 100 ×
			// 8/10 accuracy = 80, which gives 235.
			mPuntuacionRonda += mObjectManager.GetTargetCount() * mPuntuacionPorTarget;
			mPuntuacionRonda += mPuntuacionPorRonda;

			// The guard keeps integer division off zero when less than one second, or a negative
			// time, remains.
			if (mTimerRound >= 1.0f)
			{
				mPuntuacionRonda += (int)(mPuntuacionPorTimer / (int)mTimerRound);
			}
			
			mAccuracy = (float)mSuccessKill / (float)mTryKill;
			mPuntuacionRonda += (int)(mPuntuacionPorAccuracy * mAccuracy);
			
			StartCoroutine(AppearNewRoundTimer());
		}
	}
	
	IEnumerator AppearNewRoundTimer()
	{
		yield return new WaitForSeconds(1.0f);
		mRecountQuad.renderer.enabled = true;
		mHudManager.AddHudElement("RoundsBetweenRoundCounter");
		mRecountBetween.SetPreText("Round: ");
		mRecountBetween.UpdateText();
		
		// The shutters start at ±275 and close toward ±95 at 200 units per second, taking about
		// 0.9 seconds.
		mUpSteelBlind.transform.position = new Vector3(0.0f,275.0f,-8.0f);
		mUpSteelBlind.renderer.enabled = true;
		mDownSteelBlind.transform.position = new Vector3(0.0f,-275.0f,-8.0f);
		mDownSteelBlind.renderer.enabled = true;
		
		// transform.position returns a copy, so local vectors are moved and written back each
		// frame.
		Vector3 lPosUp = mUpSteelBlind.transform.position;
		Vector3 lPosDown = mDownSteelBlind.transform.position;
		
		// Only the upper shutter is tested, and the overshoot from the last step is snapped back
		// after the loop.
		while (mUpSteelBlind.transform.position.y > 95)
		{
			lPosUp.y -=  200 * Time.deltaTime;
			lPosDown.y += 200 * Time.deltaTime;
			
			mUpSteelBlind.transform.position = lPosUp;
			mDownSteelBlind.transform.position = lPosDown;
			
			mRecountBetween.UpdateText();
			
			yield return null;
		}

		if(mGameWorldManager.PlayFx("Piston", this.gameObject))
		{
			mGameWorldManager.ActivateRamble(RambleType.Piston , true , true , 0.0f);
		}
		
		lPosUp.y = 95;
		lPosDown.y = -95;
		
		mUpSteelBlind.transform.position = lPosUp;
		mDownSteelBlind.transform.position = lPosDown;
		
		// The object manager's round reset runs while the shutters are closed.
		mObjectManager.ResetRound();
		
		yield return new WaitForSeconds(0.5f);
		mHudManager.AddHudElement("KillsLogo");
		mHudManager.AddHudElement("KillsCounter");
		mGameWorldManager.PlayFx("Flower_grab2", this.gameObject);
		yield return new WaitForSeconds(0.5f);
		mHudManager.AddHudElement("TimeCounterLogo");
		mHudManager.AddHudElement("TimeCounter");
		mGameWorldManager.PlayFx("Flower_grab2", this.gameObject);
		yield return new WaitForSeconds(0.5f);
		mHudManager.AddHudElement("AccuracyLogo");
		mHudManager.AddHudElement("AccuracyCounter");
		mGameWorldManager.PlayFx("Flower_grab2", this.gameObject);
		yield return new WaitForSeconds(0.5f);
		// Both start at zero scale and grow by 2.5 per second, so they reach full size in about
		// 0.4 seconds.
		mTotalCounterLogo.transform.localScale = Vector3.zero;
		mTotalCounter.transform.localScale = Vector3.zero;
		Vector3 lNewScale = Vector3.zero;
		
		mHudManager.AddHudElement("TotalCounterLogo");
		mHudManager.AddHudElement("TotalCounter");
		
		while (mTotalCounter.transform.localScale.x < 1.0f)
		{
			float lConst = 2.5f * Time.deltaTime;
			
			lNewScale.x += lConst;
			lNewScale.y += lConst;
			lNewScale.z += lConst;
			
			mTotalCounterLogo.transform.localScale = lNewScale;
			mTotalCounter.transform.localScale = lNewScale;
			
			yield return null;
		}
		// Snaps the last step's overshoot back to exactly 1.
		mTotalCounterLogo.transform.localScale = new Vector3(1,1,1);
		mTotalCounter.transform.localScale = new Vector3(1,1,1);
		
		mGameWorldManager.PlayFx("Thunder", this.gameObject);
		
		mHudManager.AddHudElement("ButtonNextRound");
	
		// The total pulses between 0.8 and 1.2 at 0.5 per second while it waits.
		bool lAumenta = true;

		// Ends when the flag is set by StartNewRound from the button, or by Enter below; both
		// paths submit the round score once. PlayGameState may set the new round up (and clear the
		// flag) before this resumes in the same frame: the round timer running again ends it too.
		while (!mGenerateNewRound && !mUpdateRoundTimer)
		{
			float lConst = 0.5f * Time.deltaTime;
			
			if (lAumenta)
			{
				if (lNewScale.x > 1.2f ) lAumenta = false;
				else
				{
					lNewScale.x += lConst;
					lNewScale.y += lConst;
					lNewScale.z += lConst;
				}
			}
			else
			{
				if (lNewScale.x < 0.8f) lAumenta = true;
				else
				{
					lNewScale.x -= lConst;
					lNewScale.y -= lConst;
					lNewScale.z -= lConst;
				}
			}
			
			mTotalCounter.transform.localScale = lNewScale;
			
			
			if (Input.GetKeyDown(KeyCode.Return))
			{
				mGenerateNewRound = true;
				SetPuntuation(mPuntuacionRonda);
				break;
			}
			
			yield return null;
		}
		// Restores normal scale, since the pulse may have stopped anywhere between 0.8 and 1.2.
		mTotalCounterLogo.transform.localScale = new Vector3(1,1,1);
		mTotalCounter.transform.localScale = new Vector3(1,1,1);
		
		mHudManager.RemoveHudElement("RoundsBetweenRoundCounter");
		mHudManager.RemoveHudElement("KillsLogo");
		mHudManager.RemoveHudElement("KillsCounter");
		mHudManager.RemoveHudElement("AccuracyLogo");
		mHudManager.RemoveHudElement("AccuracyCounter");
		mHudManager.RemoveHudElement("TimeCounterLogo");
		mHudManager.RemoveHudElement("TimeCounter");
		mHudManager.RemoveHudElement("TotalCounterLogo");
		mHudManager.RemoveHudElement("TotalCounter");
		mHudManager.RemoveHudElement("ButtonNextRound");
		
		mRecountQuad.renderer.enabled = false;
		
		StartCoroutine(DisappearNewRoundTimer());
	}
	
	IEnumerator DisappearNewRoundTimer()
	{
		// Starts from the same closed positions as InitSteelDoors and opens at 200 units per
		// second until the upper shutter passes 275, then hides both.
		mUpSteelBlind.transform.position = new Vector3(0.0f,97.0f,-8.0f);
		mUpSteelBlind.renderer.enabled = true;
		mDownSteelBlind.transform.position = new Vector3(0.0f,-90.0f,-8.0f);
		mDownSteelBlind.renderer.enabled = true;
		
		Vector3 lPosUp = mUpSteelBlind.transform.position;
		Vector3 lPosDown = mDownSteelBlind.transform.position;
		
		while (mUpSteelBlind.transform.position.y < 275)
		{
			lPosUp.y +=  200 * Time.deltaTime;
			lPosDown.y -= 200 * Time.deltaTime;
			
			mUpSteelBlind.transform.position = lPosUp;
			mDownSteelBlind.transform.position = lPosDown;
			
			yield return null;
		}
		
		mUpSteelBlind.renderer.enabled = false;
		mDownSteelBlind.renderer.enabled = false;
	}
	
	void InitSteelDoors()
	{
		mUpSteelBlind.transform.position = new Vector3(0.0f,97.0f,-8.0f);
		mUpSteelBlind.renderer.enabled = true;
		mDownSteelBlind.transform.position = new Vector3(0.0f,-90.0f,-8.0f);
		mDownSteelBlind.renderer.enabled = true;
	}
	
	public void StartNewRound()
	{
		// The score is submitted on leaving the results screen, and the round itself is set up on
		// the next PlayGameState.
		mGenerateNewRound = true;
		SetPuntuation(mPuntuacionRonda);
	}
	
	public void SetKillFriend()
	{
		// Update's PLAY branch sees this, removes the round HUD, spawns the finish menu and moves
		// to END.
		mPlaying = false;
	}
	
	public void SetPicarEnSuelo()
	{
		// The object-manager call and its 0.5-second reset run at most once per window, while the
		// camera shakes on every call, including repeats from the head's kill frame.
		if ( !mJump )
		{
			mJump = true;
			StartCoroutine(ResetJump());
			mObjectManager.HacerSaltarObjetos();
		}
		
		mShakeCamera.ShakeCamera();
	}
	
	IEnumerator ResetJump()
	{
		yield return new WaitForSeconds(0.5f);
		mJump = false;
	}
	
	public int GetKillsInRound()
	{
		return mSuccessKill;
	}
	
	public float GetTimerCount()
	{
		return mTotalTimeRound;
	}
	
	public float GetAccuracyRound()
	{
		return mAccuracy;
	}
	
	public float GetRoundTimer()
	{
		return mTimerRound;
	}
	
	public int GetPointsInRound()
	{
		return mPuntuacionRonda;
	}
	
	void Update () 
	{
		if (!IsInitialized())
		{
			return;
		}
		
		if ((mInit)&&(!menuManager.IsPauseGameState(menuManager.GetGameState())))
		{
			switch(mGameState)
			{
			case TGameStates.INTRO:
				// The intro lasts 5 seconds of unpaused play, and IntroGameState opens the
				// shutters at the 3-second mark.
				if (mTimerIntro < 5.0f)
				{
					IntroGameState();
				}
				else
				{
					// This runs only once, because the state switches to PLAY right after.
					mTotalTimeRound = 0;
					mHudManager.AddHudElement("Puntuaciones");
					mHudManager.AddHudElement("RoundCounter");
					mHudManager.AddHudElement("RoundsCounter");
					mHudManager.AddHudElement("TimeRoundLogo");
					mRoundsCounter.SetPreText("Round: ");
					mRoundCounter.UpdateText();
					StartCoroutine(DisappearLogo());
					
					tutorial1.FadeIn();
					tutorial2.FadeIn();
					tutorial3.FadeIn();
					
					mGameState = TGameStates.PLAY;
				}
				break;
			case TGameStates.PLAY:
				if (mPlaying)
				{
					PlayGameState();
				}
				else
				{
					// Reached when mPlaying is false, such as after SetKillFriend.
					mHudManager.RemoveHudElement("RoundCounter");
					mHudManager.RemoveHudElement("RoundsCounter");
					mHudManager.RemoveHudElement("TimeRoundLogo");
					StartCoroutine(SpawnFinishMenu());
					mGameState = TGameStates.END;
				}
				break;
			case TGameStates.END:
				EndGameState();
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
		
		if (mFirstTime)
		{
			if (mTimerIntro > 3)
			{
				StartCoroutine(DisappearNewRoundTimer());
				mFirstTime = false;
			}
		}
		
		AppearLogo();
	}
	
	public void PlayGameState()
	{
		mTotalTimeRound += Time.deltaTime;
		
		// On the frame a round is set up, neither the countdown nor the object manager updates.
		if (mGenerateNewRound)
		{
			mTimerRound = 31f;
			mObjectManager.UpdateRound();
			mTargetCount = mObjectManager.GetTargetCount();
			mGenerateNewRound = false;
			mUpdateRoundTimer = true;
			mRoundCount ++;
			mPuntuacionRonda = 0;
			mSuccessKill = 0;
			mTryKill = 0;
			mAccuracy = 0;
			
			mTotalTimeRound = 0;
		}
		else
		{
			// The timer can stop slightly below zero, because the check happens before the
			// subtraction.
			if (mUpdateRoundTimer && mTimerRound >= 0)
			{
				mTimerRound -= Time.deltaTime;
				mRoundsCounter.UpdateText();
			}
			
			mObjectManager.UpdateManager();
		}
		mRoundCounter.UpdateText();
	}
	
	public void EndGameState()
	{
		
	}
	
	public override void EndLevel()
	{
		base.EndLevel();
		RemoveHudElements();
		mBrushManager.ChangeMouseVisible(true);
	}
	
	/// <summary>
	/// Removes every HUD element the minigame adds and hides the shutters and recount quad; both
	/// Reset and EndLevel use it.
	/// </summary>
	void RemoveHudElements()
	{
		mHudManager.RemoveHudElement("RoundCounter");
		mHudManager.RemoveHudElement("RoundsCounter");
		mHudManager.RemoveHudElement("TimeRoundLogo");
		mHudManager.RemoveHudElement("RoundsBetweenRoundCounter");
		mHudManager.RemoveHudElement("KillsLogo");
		mHudManager.RemoveHudElement("KillsCounter");
		mHudManager.RemoveHudElement("AccuracyLogo");
		mHudManager.RemoveHudElement("AccuracyCounter");
		mHudManager.RemoveHudElement("TimeCounterLogo");
		mHudManager.RemoveHudElement("TimeCounter");
		mHudManager.RemoveHudElement("TotalCounterLogo");
		mHudManager.RemoveHudElement("TotalCounter");
		mHudManager.RemoveHudElement("ButtonNextRound");
		
		mUpSteelBlind.renderer.enabled = false;
		mDownSteelBlind.renderer.enabled = false;
		
		mRecountQuad.renderer.enabled = false;
	}
}
