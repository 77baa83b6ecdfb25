/*
 * Scrolls the screens of the Crawlaggar minigame toward the left under the running Crawlaggar,
 * which stays at its x. The screens are this object's direct children, laid one after another,
 * each screenWidth wide, holding boxes, spikes and coins. A screen whose centre passes leftLimit
 * is moved after the rightmost one and filled again: while obstacles are being spawned, every
 * n-th screen (n being the coin sequence frequency, 0 for none) shows only its coins and the
 * others only their boxes and spikes; otherwise it comes back empty. The speed grows by
 * velocityIncrement each time the difficulty timer runs out while spawning. VD_MiniGameCrawlaggarLogic drives it: Initialize once,
 * InitializeValues on each reset, SetSpawnObstacles, and UpdateScreenManager every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_MiniGameCrawLaggarScreensManager : MonoBehaviour
{
	#region ATTRIBUTES
	public float screenWidth = 480.0f;
	public float leftLimit = -480.0f;
	public float velocityIncrement = 10.0f;

	private VD_GameWorldManager mGameWorldManager;
	private Transform[] mScreens;
	private Vector3[] mInitialPositions;
	/// <summary>
	/// The solid physics (boxes, coin and spike triggers) under each screen.
	/// </summary>
	private List<VD_PhysicsSolidMovable>[] mScreensPhysics;

	private float mVelocity;
	private float mTimerChangeDifficulty;
	private float mCurrentTimer;
	private int mCoinSequenceFrequency;
	private int mSpawnedScreens;
	private bool mSpawnObstacles;
	/// <summary>
	/// Set by InitializeValues: the screens go back to their places, empty, on the next update,
	/// once every object of the level has been reset.
	/// </summary>
	private bool mHasToResetScreens;
	#endregion

	#region INITIALIZATION
	public void Initialize()
	{
		mGameWorldManager = VD_GameWorldManager.Instance;

		mScreens = new Transform[transform.childCount];
		mInitialPositions = new Vector3[transform.childCount];
		mScreensPhysics = new List<VD_PhysicsSolidMovable>[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			mScreens[i] = transform.GetChild(i);
			mInitialPositions[i] = mScreens[i].position;
			mScreensPhysics[i] = new List<VD_PhysicsSolidMovable>();
			AddSolidPhysics(mScreens[i], mScreensPhysics[i]);
		}
	}

	public void InitializeValues(float aVelocity, float aTimerChangeDifficulty, int aCoinSequenceFrequency)
	{
		mVelocity = aVelocity;
		mTimerChangeDifficulty = aTimerChangeDifficulty;
		mCoinSequenceFrequency = aCoinSequenceFrequency;
		mCurrentTimer = 0.0f;
		mSpawnedScreens = 0;
		mHasToResetScreens = true;
	}

	private void ResetScreens()
	{
		for (int i = 0; i < mScreens.Length; i++)
		{
			MoveScreen(i, mInitialPositions[i] - mScreens[i].position);
			FillScreen(mScreens[i], false, false);
		}
	}
	#endregion

	#region METHODS
	public void SetSpawnObstacles(bool aSpawnObstacles)
	{
		mSpawnObstacles = aSpawnObstacles;
	}

	public void UpdateScreenManager()
	{
		if (mHasToResetScreens)
		{
			ResetScreens();
			mHasToResetScreens = false;
		}

		if (mSpawnObstacles)
		{
			mCurrentTimer += Time.deltaTime;
			if (mCurrentTimer >= mTimerChangeDifficulty)
			{
				mCurrentTimer = 0.0f;
				mVelocity += velocityIncrement;
			}
		}

		Vector3 lDisplacement = new Vector3(-mVelocity * Time.deltaTime, 0, 0);
		for (int i = 0; i < mScreens.Length; i++)
		{
			MoveScreen(i, lDisplacement);
		}

		for (int i = 0; i < mScreens.Length; i++)
		{
			if (mScreens[i].position.x < leftLimit)
			{
				MoveScreen(i, new Vector3(GetRightmostScreenX() + screenWidth - mScreens[i].position.x, 0, 0));
				SpawnScreen(mScreens[i]);
			}
		}
	}

	private float GetRightmostScreenX()
	{
		float lRightmost = mScreens[0].position.x;
		for (int i = 1; i < mScreens.Length; i++)
		{
			if (mScreens[i].position.x > lRightmost)
			{
				lRightmost = mScreens[i].position.x;
			}
		}
		return lRightmost;
	}

	/// <summary>
	/// Moves a screen and tells its solid obstacles (boxes, coin and spike triggers) where they are
	/// now, since their physics puts them back where it last placed them.
	/// </summary>
	private void MoveScreen(int aScreen, Vector3 aDisplacement)
	{
		mScreens[aScreen].position += aDisplacement;
		for (int i = 0; i < mScreensPhysics[aScreen].Count; i++)
		{
			mScreensPhysics[aScreen][i].MoveToPosition(mScreensPhysics[aScreen][i].transform.position);
		}
	}

	private void SpawnScreen(Transform aScreen)
	{
		if (!mSpawnObstacles)
		{
			FillScreen(aScreen, false, false);
			return;
		}

		mSpawnedScreens++;
		bool lCoins = mCoinSequenceFrequency > 0 && mSpawnedScreens % mCoinSequenceFrequency == 0;
		FillScreen(aScreen, !lCoins, lCoins);
	}

	/// <summary>
	/// Resets every obstacle under aTransform and shows it, with its physics on, or hides it, with
	/// its physics off: boxes and spikes by aObstacles, coins by aCoins.
	/// </summary>
	private void FillScreen(Transform aTransform, bool aObstacles, bool aCoins)
	{
		VD_LogicBoxCrawlaggar lBox = aTransform.GetComponent<VD_LogicBoxCrawlaggar>();
		VD_LogicSpikesCrawlaggar lSpikes = aTransform.GetComponent<VD_LogicSpikesCrawlaggar>();
		VD_LogicCoinCrawlaggar lCoin = aTransform.GetComponent<VD_LogicCoinCrawlaggar>();

		if (lBox != null)
		{
			mGameWorldManager.SendMessageReset(lBox.gameObject);
			if (aObstacles)
			{
				lBox.EnablePhysics();
			}
			else
			{
				lBox.DisablePhysics();
			}
			SetRenderersEnabled(aTransform, aObstacles);
		}
		else if (lSpikes != null)
		{
			SetTriggerEnabled(lSpikes, aObstacles);
		}
		else if (lCoin != null)
		{
			SetTriggerEnabled(lCoin, aCoins);
		}
		else
		{
			for (int i = 0; i < aTransform.childCount; i++)
			{
				FillScreen(aTransform.GetChild(i), aObstacles, aCoins);
			}
		}
	}

	private void SetTriggerEnabled(VD_LogicTrigger aTrigger, bool aEnabled)
	{
		mGameWorldManager.SendMessageReset(aTrigger.gameObject);
		VD_PhysicsTrigger lPhysics = aTrigger.GetComponent<VD_PhysicsTrigger>();
		if (aEnabled)
		{
			lPhysics.Enable();
		}
		else
		{
			lPhysics.Disable();
		}
		SetRenderersEnabled(aTrigger.transform, aEnabled);
	}

	private void SetRenderersEnabled(Transform aTransform, bool aEnabled)
	{
		if (aTransform.renderer != null)
		{
			aTransform.renderer.enabled = aEnabled;
		}
		for (int i = 0; i < aTransform.childCount; i++)
		{
			SetRenderersEnabled(aTransform.GetChild(i), aEnabled);
		}
	}

	private void AddSolidPhysics(Transform aTransform, List<VD_PhysicsSolidMovable> aPhysics)
	{
		VD_PhysicsSolidMovable lPhysics = aTransform.GetComponent<VD_PhysicsSolidMovable>();
		if (lPhysics != null)
		{
			aPhysics.Add(lPhysics);
		}
		for (int i = 0; i < aTransform.childCount; i++)
		{
			AddSolidPhysics(aTransform.GetChild(i), aPhysics);
		}
	}
	#endregion
}
