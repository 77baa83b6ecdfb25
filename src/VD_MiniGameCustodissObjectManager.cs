/*
 * Pools ten target creatures and ten friend creatures, hidden at an off-screen spawn point. Each
 * round it shows a growing number of them at random x positions and walks them left or right.
 * Initialize must run before Reset, ResetRound or UpdateRound, because those use the lists it
 * creates. A round runs as UpdateRound to place the creatures, then UpdateManager every frame to
 * flip their direction on timers and at the ±200 edges, and HacerSaltarObjetos to make every
 * visible creature stop and jump. mJump is shared between jumping and steering: while it is set,
 * UpdateManager does nothing, and the ResetSalto coroutine clears it once the tracked creature
 * lands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VD_MiniGameCustodissObjectManager : VD_Logic 
{
	private VD_GameWorldManager mWorldManager;
	/// <summary>
	/// Creatures active in the current round, each with its steering timer. UpdateRound fills the
	/// list and ResetRound empties it.
	/// </summary>
	private List<TObjectGen> mObjectList;
	public GameObject mTargetObjective;
	private List<TCreaturesStruct> mTargetList;
	public GameObject mFriendObjetive;
	private List<TCreaturesStruct> mFriendList;
	private Vector3 mRespawnPositionFriend = new Vector3(500, -70, -6.7f);
	private Vector3 mRespawnPositionTarget = new Vector3(500, -70, -5.0f);
	private int mRound;
	/// <summary>
	/// Set while a jump is in progress. It blocks both steering in UpdateManager and a second jump
	/// until ResetSalto clears it.
	/// </summary>
	private bool mJump;

	private float mMinVelocity;
	private float mSumRandomVelocity;

	private int mBornRound;
	private int mCrawlaggarRound;

	/// <summary>
	/// Per-creature steering state: mCurrentTimer counts up to mTimerChangeDirection, and when it
	/// passes that value a direction flip is rolled.
	/// </summary>
	private struct TObjectGen
	{
		public GameObject mObject;
		public float mTimerChangeDirection;
		public float mCurrentTimer;
		public MoveDirection mDirection;
		public Renderer mRenderer;
		public VD_PhysicsCharacter mPhysics;

		public TObjectGen (GameObject aObject, float aTimerChange, MoveDirection aDirection, Renderer aRenderer, VD_PhysicsCharacter aPhysics)
		{
			mObject = aObject;
			mTimerChangeDirection = aTimerChange;
			mDirection = aDirection;
			mCurrentTimer = 0.0f;
			mRenderer = aRenderer;
			mPhysics = aPhysics;
		}
	}

	private struct TCreaturesStruct
	{
		public GameObject mObject;
		public Renderer mRenderer;
		public VD_PhysicsCharacter mPhysics;

		public TCreaturesStruct (GameObject aObject, Renderer aRenderer, VD_PhysicsCharacter aPhysics)
		{
			mObject = aObject;
			mRenderer = aRenderer;
			mPhysics = aPhysics;
		}
	}

	public void Initialize(float aMinVelocity, float aRandomSumVelocity)
	{
		mMinVelocity = aMinVelocity;
		mSumRandomVelocity = aRandomSumVelocity;
		mWorldManager = VD_GameWorldManager.Instance;
		mObjectList = new List<TObjectGen>();


		mTargetList = new List<TCreaturesStruct>();
		mFriendList = new List<TCreaturesStruct>();
		// Every pooled creature is created up front with its renderer off, so later rounds only
		// reposition objects and toggle their visibility instead of instantiating them.
		for(int lCont1=0;lCont1<10;lCont1++)
		{
			GameObject lGameObject = mWorldManager.CreateGameObject(mTargetObjective, mRespawnPositionTarget, Quaternion.identity);
			lGameObject.GetComponentInChildren<Renderer>().enabled = false;
			mTargetList.Add(new TCreaturesStruct(lGameObject, lGameObject.GetComponentInChildren<Renderer>(), lGameObject.GetComponentInChildren<VD_PhysicsCharacter>()));
		}
		
		for(int lCont1=0;lCont1<10;lCont1++)
		{
			GameObject lGameObject = mWorldManager.CreateGameObject(mFriendObjetive, mRespawnPositionFriend, Quaternion.identity);
			lGameObject.GetComponentInChildren<Renderer>().enabled = false;
			mFriendList.Add(new TCreaturesStruct(lGameObject, lGameObject.GetComponentInChildren<Renderer>(), lGameObject.GetComponentInChildren<VD_PhysicsCharacter>()));
		}
	}

	public override void Reset()
	{
		base.Reset();
		mJump = false;
		mRound = 0;
		mBornRound = 0;
		mCrawlaggarRound = 0;
		for(int lCont=0;lCont<mTargetList.Count;++lCont)
		{
			mTargetList[lCont].mRenderer.enabled = false;
		}
		for(int lCont=0;lCont<mFriendList.Count;++lCont)
		{
			mFriendList[lCont].mRenderer.enabled = false;
		}
	}

	public void ResetRound()
	{
		// Hides and resets every creature used this round. The pools keep their objects, so the
		// next UpdateRound can reuse them.
		for(int lCont=0;lCont<mObjectList.Count;++lCont)
		{
			mObjectList[lCont].mRenderer.enabled = false;
			mObjectList[lCont].mObject.GetComponent<VD_Logic>().Reset();
			mObjectList[lCont].mPhysics.Reset();

		}
		mObjectList.Clear();
	}

	public void UpdateRound()
	{
		// Targets grow by one every round, while friends grow every second round. Rounds 1, 2, 3
		// and 4 show 1/0, 2/1, 3/1 and 4/2 targets/friends. Both loops take creatures from the
		// start of their ten-object pool.
		mRound++;
		mBornRound++;
		if(mRound % 2 == 0)
			mCrawlaggarRound++;

		for(int lCont=0; lCont<mBornRound;lCont++)
		{
			Vector3 lPosition = mRespawnPositionTarget;
			// Random.value lies in [0,1], so x ranges from -220 to 240.
			lPosition.x = Random.value*460.0f-220.0f; 
			mTargetList[lCont].mPhysics.SetIgnoreObjectsCollisions(true);
			mTargetList[lCont].mRenderer.enabled = true;
			mTargetList[lCont].mPhysics.SetPositionWithoutDetectingCollisions(lPosition);
			MoveDirection lDirection = MoveDirection.Left;
			if(Random.value < 0.5f)
				lDirection = MoveDirection.Right;
			mTargetList[lCont].mPhysics.maxVelocityDefault.x = mMinVelocity + Random.value * mSumRandomVelocity;
			mTargetList[lCont].mPhysics.SetNextMovement(lDirection);
			// The direction-change period shrinks as rounds go up. In round 2 a target waits 10/2
			// plus up to 6 seconds, so between 5 and 11. Friends below use 6/round plus up to 3.
			mObjectList.Add(new TObjectGen(mTargetList[lCont].mObject, 10.0f/mRound + Random.value*6.0f, lDirection,mTargetList[lCont].mRenderer,mTargetList[lCont].mPhysics));
		}

		for(int lCont=0; lCont<mCrawlaggarRound;lCont++)
		{
			Vector3 lPosition = mRespawnPositionFriend;
			lPosition.x = Random.value*460.0f-220.0f; 
			mFriendList[lCont].mPhysics.SetIgnoreObjectsCollisions(true);
			mFriendList[lCont].mRenderer.enabled = true;
			mFriendList[lCont].mPhysics.SetPositionWithoutDetectingCollisions(lPosition);
			MoveDirection lDirection = MoveDirection.Left;
			if(Random.value < 0.5f)
				lDirection = MoveDirection.Right;
			mFriendList[lCont].mPhysics.maxVelocityDefault.x = mMinVelocity + Random.value * mSumRandomVelocity;
			mFriendList[lCont].mPhysics.SetNextMovement(lDirection);
			mObjectList.Add(new TObjectGen(mFriendList[lCont].mObject, 6.0f/mRound + Random.value*3.0f, lDirection,mFriendList[lCont].mRenderer,mFriendList[lCont].mPhysics));
			
		}
	}

	public int GetTargetCount()
	{
		return mBornRound;
	}

	public void UpdateManager()
	{
		float lDeltatime = Time .deltaTime;

		if(!mJump)
		{
			for(int lCont=0;lCont<mObjectList.Count;++lCont)
			{
				if(mObjectList[lCont].mRenderer.enabled)
				{
					// The list holds structs, so the element is copied, edited and written back by
					// the assignment below. A field of mObjectList[lCont] cannot be changed in
					// place.
					TObjectGen lObjGen = mObjectList[lCont];
					// When the timer expires it restarts, and the direction flips with a 70%
					// chance. Otherwise the creature keeps walking the same way for another
					// period.
					if(lObjGen.mCurrentTimer > lObjGen.mTimerChangeDirection)
					{
						lObjGen.mCurrentTimer = 0.0f;
						if(lObjGen.mDirection == MoveDirection.Right)
						{
							if(Random.value < 0.7f)
								lObjGen.mDirection = MoveDirection.Left;
						}
						else
						{
							if(Random.value < 0.7f)
								lObjGen.mDirection = MoveDirection.Right;
						}
					}
					else
						lObjGen.mCurrentTimer += lDeltatime;

					// The edge checks run after the random flip and override it, so a creature
					// past x -200 or 200 always turns back toward the middle.
					if(mObjectList[lCont].mPhysics.transform.position.x < -200.0f)
					{
						lObjGen.mDirection = MoveDirection.Right;
					}

					if(mObjectList[lCont].mPhysics.transform.position.x > 200.0f)
					{
						lObjGen.mDirection = MoveDirection.Left;
					}

					mObjectList[lCont] = lObjGen;

					mObjectList[lCont].mPhysics.SetNextMovement(lObjGen.mDirection);
				}
			}
		}
	}

	public void HacerSaltarObjetos()
	{
		if(!mJump)
		{
			mJump = true;
			Vector3 lVelocity;
			int lSaltador=0;
			// Each visible creature loses its horizontal speed and is told to stop before jumping,
			// so it jumps in place.
			for(int lCont=0;lCont<mObjectList.Count;++lCont)
			{
				if(mObjectList[lCont].mRenderer.enabled)
				{
					lVelocity = mObjectList[lCont].mPhysics.GetVelocity();
					lVelocity.x = 0.0f;
					mObjectList[lCont].mPhysics.SetVelocity(lVelocity);
					mObjectList[lCont].mPhysics.SetNextMovement(MoveDirection.Stop);
					mObjectList[lCont].mPhysics.Jump();
					if(mObjectList[lCont].mObject.GetComponentInChildren<VD_LogicBornCustodiss>())
						mObjectList[lCont].mObject.GetComponentInChildren<VD_LogicBornCustodiss>().Jump();
					// Ends up as the index of the last visible creature, whose landing counts as
					// the end of the jump for all of them. It stays 0 if no creature is visible.
					lSaltador = lCont;
				}
			}
			StartCoroutine(ResetSalto(lSaltador));
		}
	}

	IEnumerator ResetSalto(int aIndex)
	{
		// The short wait lets the creature leave the ground first. Polling IsGrounded straight
		// away would end the jump at once.
		yield return new WaitForSeconds(0.1f);
		if(aIndex < mObjectList.Count && mObjectList[aIndex].mObject)
		{
			// Polls once per frame until the tracked creature is grounded or ResetRound empties
			// the list.
			while(aIndex < mObjectList.Count && !mObjectList[aIndex].mPhysics.IsGrounded())
			{
				yield return null;
			}
		}
		mJump = false;
	}
}
