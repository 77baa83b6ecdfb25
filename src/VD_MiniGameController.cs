/*
 * Holds a minigame's score, medal thresholds and shared manager references, and plays the
 * end-of-game trophy sequence. Reset returns it to the intro state, hides the trophy and adds a
 * transparent title logo. The scoring methods change mPuntuation and refresh the score text.
 * SpawnFinishMenu saves a new record, then SpawnTrophy starts TrophyAnimation, which grows a bar
 * through the bronze, silver and gold ranges. Alongside it run MakeFlash and MakeMedalFlash, which
 * poll mMakeFlash and mMakeFlashMedal every frame to fire the flag animations.
 */
using UnityEngine;
using System.Collections;

public class VD_MiniGameController : VD_Manager
{
	public static VD_MiniGameController Instance;
	
	protected VD_MenuManager menuManager;
	protected VD_HudManager mHudManager;
	protected VD_HudPuntuationMinigame mPuntuacion;
	protected VD_ProfileManager	mProfileManager;
	protected VD_GameWorldManager mGameWorldManager;
	protected VD_BrushManager mBrushManager;
	protected VD_InputManager inputManager;
	
	/// <summary>
	/// These flag animations are ticked by this controller through UpdateOutside. The first flashes
	/// each time a medal range fills, and the second flashes once the final trophy appears.
	/// </summary>
	private VD_LogicTrophyAnimation mTrophyAnimationFlash;
	private VD_LogicTrophyAnimation mTrophyAnimationMedal;
	
	protected bool mInit = false;
	
	protected int mPuntuation = 0;
	/// <summary>
	/// Multiplier used by both SetPuntuation overloads; Reset sets it to 1.
	/// </summary>
	protected int mMultiplicadorPuntos;		
	
	protected bool mIntro;	
	protected bool mPlaying;
	
	/// <summary>
	/// Raw score thresholds; TrophyAnimation uses silver minus bronze and gold minus silver as the
	/// lengths of its second and third bar ranges.
	/// </summary>
	public float mGoldMedalPoints;				//Puntos oro
	public float mSilverMedalPoints;			//Puntos plata
	public float mBronzeMedalPoints;			//Puntos bronce
	
	protected string mMinigameName;				//Para guardar en perfil resultados
	
	//AnimationTrophy
	private GameObject mAnimationTrophy;
	
	public Mesh AnimationBronce;
	public Mesh AnimationPlata;
	public Mesh AnimationOro;
	
	private GameObject mTrophy;
	public Mesh TrophyBronce;
	public Mesh TrophyPlata;
	public Mesh TrophyOro;
	
	/// <summary>
	/// Resting position of the bar; its Y plus 42.5 times the bar's Y scale gives the bar's height
	/// while it grows.
	/// </summary>
	private Vector3 mInitialPosTrophyAnimation;
	
	private bool mMakeFlash = false;
	private bool mMakeFlashMedal = false;
	
	private bool isInitialized = false;
	
	/// <summary>
	/// MakeMedalFlash moves the medal flag back here each time it starts.
	/// </summary>
	private Vector3 mFlagMedalAnimationOriginalPosition;
	
	//Paused
	protected VD_HudElement mLogo;
	protected VD_HudLoading mHudLoading;
	protected VD_HudBackgroundTextureMinigame mHudFlash;
	/// <summary>
	/// When true, TrophyAnimation runs its loops without flashing or yielding, MakeMedalFlash stops
	/// itself, and ShowTrophy is allowed to show the bar and trophy.
	/// </summary>
	private bool mFinishMedalAnimations=false;
	/// <summary>
	/// Set by SpawnFinishMenu and read by SpawnFinish to decide whether to add the new-record
	/// label.
	/// </summary>
	private bool mNewRecord;
	
	protected int mRoundCount;
	
	/// <summary>
	/// Score units per second at which the bar fills in TrophyAnimation.
	/// </summary>
	public float mSpawnTrophyVelocity;
	
	protected enum TGameStates
	{
		INTRO,
		PLAY,
		END
	};
	protected TGameStates mGameState;
	
	void Awake()
	{
		Instance = this;
	}
	
	// Use this for initialization
	public override void Initialize ()
	{
		menuManager = VD_MenuManager.Instance;
		mHudManager = VD_HudManager.Instance;
		mGameWorldManager = VD_GameWorldManager.Instance;
		// The score HUD must be an object named Puntuaciones carrying VD_HudPuntuationMinigame;
		// otherwise Find returns null and this line throws.
		mPuntuacion = GameObject.Find("Puntuaciones").GetComponent<VD_HudPuntuationMinigame>();
		mProfileManager = VD_ProfileManager.Instance;
		mBrushManager = VD_BrushManager.Instance;
		inputManager = VD_InputManager.Instance;
		
		//AnimationTrophy
		mAnimationTrophy = GameObject.Find("FlagMiddle");
		
		mTrophy = GameObject.Find("Trophy");
		
		// Captured before any animation moves the bar, so that Reset and the growth formula share
		// a fixed base.
		mInitialPosTrophyAnimation = mAnimationTrophy.transform.position;
		
		mTrophyAnimationFlash = GameObject.Find("FlagAnimation").GetComponent<VD_LogicTrophyAnimation>();
		
		mTrophyAnimationMedal = GameObject.Find("FlagMedalAnimation").GetComponent<VD_LogicTrophyAnimation>();
		mFlagMedalAnimationOriginalPosition = mTrophyAnimationMedal.transform.position;
		
		menuManager.InitializeMinigameController();
		
		isInitialized = true;
	}
	
	public bool IsInitialized()
	{
		return isInitialized;
	}
	
	public string GetMiniGameName()
	{
		return mMinigameName;
	}
	
	public virtual void Reset()
	{
		// HideTrophy sets mFinishMedalAnimations to true and cancels both flags; the flag is
		// cleared further down, so these two steps must stay in this order.
		HideTrophy();

		// Stopping by name only affects coroutines started by name, as SpawnTrophy starts them.
		StopCoroutine("TrophyAnimation");
		StopCoroutine("MakeFlash");
		StopCoroutine("MakeMedalFlash");
		
		mPuntuation = 0;
		mMultiplicadorPuntos = 1;
		
		mGameState = TGameStates.INTRO; 

		mAnimationTrophy.transform.position = mInitialPosTrophyAnimation; 
		
		mIntro = true;	
		mPlaying = true;
		
		mMakeFlash = false;
		mMakeFlashMedal = false;
		
		//Paused
		mHudManager.RemoveHudElement("Puntuaciones");
		mHudManager.AddHudElement("MinigameTitle");
		mLogo = mHudManager.GetHudElement("MinigameTitle");
		// The title logo starts fully transparent, and AppearLogo fades it in.
		Color lColor;
		lColor = mLogo.renderer.material.color;
		lColor.a = 0;
		mLogo.GetComponent<Renderer>().material.color = lColor;
		
		mFinishMedalAnimations = false;
		
		mRoundCount = 0;
		mInit=false;
	}
	
	public virtual void ProcessKeyboardInput()
	{
	}
	
	public virtual void ProcessMouseInput()
	{
	}
	
	public override bool IsMinigameController()
	{
		return true;
	}
	
	public void FinishMinigame()
	{
		mPlaying = false;
	}
	
	public void SetPuntuationWithoutMultiplier(int aAmount)
	{
		mPuntuation += aAmount;
		
		mPuntuacion.UpdateText();
	}
	
	public void SetPuntuation()
	{
		mPuntuation += mMultiplicadorPuntos;
		
		mPuntuacion.UpdateText();
	}
	
	public void SetPuntuation(int aAmount)
	{
		// For example, with a multiplier of 2, SetPuntuation(5) adds 10.
		mPuntuation += aAmount * mMultiplicadorPuntos;
		
		mPuntuacion.UpdateText();
	}
	
	public void SetPenalization(int aAmount)
	{
		if(mPlaying)
		{
			// Clamps at zero: a score of 3 with a penalty of 5 becomes 0, not -2. Penalties are
			// ignored once FinishMinigame has cleared mPlaying.
			if(mPuntuation-aAmount < 0)
				mPuntuation = 0;
			else
				mPuntuation -= aAmount;
			
			mPuntuacion.UpdateText();
		}
	}
	
	/// <summary>
	/// Sets the score outright, with no multiplier and no clamp.
	/// </summary>
	public void ForcePuntuation(int aPoints)
	{
		mPuntuation = aPoints;
		
		mPuntuacion.UpdateText();
	}
	
	public float GetPuntuation()
	{
		return (float)mPuntuation;
	}
	
	
	protected virtual void FinishMenuStart()
	{
	}
	
	/// <summary>
	/// Waits 2.5 seconds, lets a subclass react through FinishMenuStart, then writes to the profile
	/// and starts the trophy sequence.
	/// </summary>
	protected IEnumerator SpawnFinishMenu()
	{
		yield return new WaitForSeconds(2.5f);
		
		FinishMenuStart();
		
		//Guardar en perfil puntuaciones
		mNewRecord = mPuntuation > mProfileManager.GetMinigamePoints(mMinigameName);
		if(mNewRecord)
		{
			mProfileManager.SetMinigamePoints(mMinigameName,mPuntuation);
			if(mPuntuation >= mGoldMedalPoints)
				mProfileManager.SetMinigameTrophy(mMinigameName,"oro");
			else if(mPuntuation >= mSilverMedalPoints)
				mProfileManager.SetMinigameTrophy(mMinigameName,"plata");
			else if(mPuntuation >= mBronzeMedalPoints)
				mProfileManager.SetMinigameTrophy(mMinigameName,"bronce");
			else
				mProfileManager.SetMinigameTrophy(mMinigameName,"A");
			
			mProfileManager.SaveGame();
		}
		
		//Trofeo y puntuaciones:
		SpawnTrophy();
		
		menuManager.SetGameState(GameState.MinigameFinish);
	}
	
	public void SpawnTrophy()
	{
		// These coroutines are started by name so that Reset can stop them with
		// StopCoroutine(string).
		StartCoroutine("MakeFlash");
		StartCoroutine("MakeMedalFlash");
		
		StartCoroutine("TrophyAnimation");
	}
	
	/// <summary>
	/// Each frame, consumes any flash request and ticks the flash flag's logic. It loops until
	/// TrophyAnimation or Reset stops it.
	/// </summary>
	protected IEnumerator MakeFlash()
	{
		while(true)
		{
			if(mMakeFlash)
			{
				mTrophyAnimationFlash.Flash();
	        	mMakeFlash = false;
				mGameWorldManager.PlayFx("Flower_grab2", this.gameObject);
			}
			
			mTrophyAnimationFlash.UpdateOutside();
			
			yield return null;
		}
	}
	
	/// <summary>
	/// When a medal flash is requested, this flashes once, plays the effect and schedules its own
	/// stop three seconds later. If HideTrophy has set mFinishMedalAnimations, it stops at once
	/// instead.
	/// </summary>
	protected IEnumerator MakeMedalFlash()
	{
		mTrophyAnimationMedal.transform.position = mFlagMedalAnimationOriginalPosition;
		
		while(true)
		{
			if(mMakeFlashMedal)
			{
				mTrophyAnimationMedal.Flash();
				StartCoroutine(StopMedalFlash(3.0f));
				mGameWorldManager.PlayFx("Thunder", this.gameObject);
	        	mMakeFlashMedal = false;
			}
			
			if(mFinishMedalAnimations)
				StartCoroutine(StopMedalFlash(0.0f));
			else
				mTrophyAnimationMedal.UpdateOutside();
			
			yield return null;
		}
	}
	
	protected IEnumerator StopMedalFlash(float aTime)
	{
		yield return new WaitForSeconds(aTime);
		StopCoroutine("MakeMedalFlash");
	}
	
	/// <summary>
	/// Grows the bar in up to three stages. The bronze stage fills from 0 to mBronzeMedalPoints,
	/// and the silver and gold stages each fill their own range length. Each filled range triggers
	/// a flash, a one-second pause, the next bar mesh and the matching trophy mesh.
	/// </summary>
	protected IEnumerator TrophyAnimation()
	{
		mAnimationTrophy.GetComponent<MeshFilter>().mesh = AnimationBronce;
		Vector3 lScale = mAnimationTrophy.transform.localScale;
		lScale.y = 0.0f;
		mAnimationTrophy.transform.localScale = lScale;
		mAnimationTrophy.renderer.enabled = true;
		
		// With bronze 100, silver 250 and gold 400, both ranges are 150 long. A score of 300 fills
		// bronze and silver, then the gold stage stops when the running total reaches 300, at a
		// third of its height, so the trophy stays silver.
		float lPuntuacionRangoB = (float)(mSilverMedalPoints - mBronzeMedalPoints);
		float lPuntuacionRangoC = (float)(mGoldMedalPoints - mSilverMedalPoints);
		float lPuntuacionActual = 0.0f;
		
		bool lFinish = false;
		
		bool lTrophy = false;
		
		bool lAnimation = false;
		
		Vector3 lCurrentPos = mAnimationTrophy.transform.position;
		
		//Bronce
		while(!lFinish)
		{
			//Incrementa la puntuacion hasta llegar a la maxima del rango
			if(lPuntuacionActual < mBronzeMedalPoints)
				lPuntuacionActual += mSpawnTrophyVelocity * Time.deltaTime;
					
			//En caso de ser menor que la de bronce la actual rectificar y parar
			if(lPuntuacionActual > mPuntuation)
			{
				lPuntuacionActual = mPuntuation;
				lFinish = true;
			}
			
			//En caso de alcanzarse la max puntuacion del rango de bronce
			if(lPuntuacionActual >= mBronzeMedalPoints)
			{
				lPuntuacionActual = (float)mBronzeMedalPoints;
				lAnimation = true;
			}
			
			// A zero threshold would divide by zero, so the bar stays flat instead.
			if(mBronzeMedalPoints == 0)
				lScale.y = 0.0f;
			else
				lScale.y = lPuntuacionActual / (float)mBronzeMedalPoints;
			
			mAnimationTrophy.transform.localScale = lScale;
			
			
			// The bar rises with its scale: at scale 0.5 it sits 21.25 units above its resting Y,
			// and at full scale 42.5 units above it.
			lCurrentPos.y = mInitialPosTrophyAnimation.y + 42.5f*lScale.y;
			
			mAnimationTrophy.transform.position = lCurrentPos;
			
			if(lAnimation)
			{
				// When HideTrophy has cut the sequence short, the flash and the one-second wait
				// are skipped and the meshes change at once.
				if(!mFinishMedalAnimations)
				{
	        		mMakeFlash = true;
					yield return new WaitForSeconds(1.0f);
				}
				
				mAnimationTrophy.GetComponent<MeshFilter>().mesh = AnimationPlata;
				mTrophy.GetComponent<MeshFilter>().mesh = TrophyBronce;
				lTrophy = true;
				lFinish = true;
			}
			// With no yields, each loop finishes within one frame once mFinishMedalAnimations is
			// set.
			if(!mFinishMedalAnimations)
				yield return null;
		}
		
		if(mPuntuation >= mBronzeMedalPoints)
		{
			//Plata
			float lPuntuation = 0.0f;
			lFinish = false;
			lAnimation = false;
			
			lScale.y = 0.0f;
			mAnimationTrophy.transform.localScale = lScale;
			
			while(!lFinish)
			{
				//Incrementa la puntuacion hasta llegar a la maxima del rango
				if(lPuntuation < lPuntuacionRangoB)
				{
					// lPuntuacionActual keeps the overall score reached, for the stop check, while
					// lPuntuation measures progress within this range, for the bar's scale.
					lPuntuacionActual += mSpawnTrophyVelocity * Time.deltaTime;
					lPuntuation += mSpawnTrophyVelocity * Time.deltaTime;
				}
					
				//En caso de ser menor que la de plata la actual rectificar y parar
				if(lPuntuacionActual > mPuntuation)
				{
					lPuntuacionActual = mPuntuation;
					lFinish = true;
				}
				
				//En caso de alcanzarse la max puntuacion del rango de plata
				if(lPuntuation >= lPuntuacionRangoB)
				{
					lPuntuation = (float)lPuntuacionRangoB;
					lAnimation = true;
				}
				
				if(lPuntuacionRangoB == 0)
					lScale.y = 0.0f;
				else
					lScale.y = lPuntuation / (float)lPuntuacionRangoB;
				
				mAnimationTrophy.transform.localScale = lScale;
				
				lCurrentPos.y = mInitialPosTrophyAnimation.y + 42.5f*lScale.y;
				
				mAnimationTrophy.transform.position = lCurrentPos;
				
				if(lAnimation)
				{
					if(!mFinishMedalAnimations)
					{
		        		mMakeFlash = true;
						yield return new WaitForSeconds(1.0f);
					}
					
					mAnimationTrophy.GetComponent<MeshFilter>().mesh = AnimationOro;
					mTrophy.GetComponent<MeshFilter>().mesh = TrophyPlata;
					
					lTrophy = true;
					lFinish = true;
				}
				if(!mFinishMedalAnimations)
					yield return null;
			}
			
			if(mPuntuation >= mSilverMedalPoints)
			{
				//Oro
				lPuntuation = 0.0f;
				lFinish = false;
				lAnimation = false;
				
				lScale.y = 0.0f;
				mAnimationTrophy.transform.localScale = lScale;
				
				while(!lFinish)
				{
					//Incrementa la puntuacion hasta llegar a la maxima del rango
					if(lPuntuation < lPuntuacionRangoC)
					{
						lPuntuacionActual += mSpawnTrophyVelocity * Time.deltaTime;
						lPuntuation += mSpawnTrophyVelocity * Time.deltaTime;
					}
						
					//En caso de ser menor que la de oro la actual rectificar y parar
					if(lPuntuacionActual > mPuntuation)
					{
						lPuntuacionActual = mPuntuation;
						lFinish = true;
					}
					
					//En caso de alcanzarse la max puntuacion del rango de oro
					if(lPuntuation >= lPuntuacionRangoC)
					{
						lPuntuation = (float)lPuntuacionRangoC;
						lAnimation = true;
					}
					
					if(lPuntuacionRangoC == 0)
						lScale.y = 0.0f;
					else
						lScale.y = lPuntuation / (float)lPuntuacionRangoC;
					
					mAnimationTrophy.transform.localScale = lScale;
					
					lCurrentPos.y = mInitialPosTrophyAnimation.y + 42.5f*lScale.y;
					
					mAnimationTrophy.transform.position = lCurrentPos;
					
					if(lAnimation)
					{
						if(!mFinishMedalAnimations)
						{
			        		mMakeFlash = true;
							yield return new WaitForSeconds(1.0f);
						}
						
						mTrophy.GetComponent<MeshFilter>().mesh = TrophyOro;
						
						lTrophy = true;
						lFinish = true;
					}
					if(!mFinishMedalAnimations)
						yield return null;
				}
			}
		}
		
		// The medal flag flashes and the trophy appears only when at least the bronze range filled
		// and the sequence was not cut short.
		if(!mFinishMedalAnimations && lTrophy)
		{
			mMakeFlashMedal = true;
			mTrophy.renderer.enabled = true;
		}
		
		// Only MakeFlash is stopped here; MakeMedalFlash keeps running so it can pick up
		// mMakeFlashMedal and then stop itself.
		StopCoroutine("MakeFlash");
		
		yield return null;
	}
	
	public void ShowTrophy()
	{
		// Does nothing while mFinishMedalAnimations is false, as it is after Reset and during a
		// running sequence.
		if(mFinishMedalAnimations)
		{
			mAnimationTrophy.renderer.enabled = true;
			mTrophy.renderer.enabled = true;
		}
	}
	
	public void HideTrophy()
	{
		mTrophyAnimationMedal.CancelFlash();
		mTrophyAnimationFlash.CancelFlash();
		
		mFinishMedalAnimations = true;
		mAnimationTrophy.renderer.enabled = false;
		mTrophy.renderer.enabled = false;
	}
	
	public void SpawnFinish()
	{
		if(!mPlaying)
		{
			// Acts only after FinishMinigame has cleared mPlaying. It shows the cursor, removes
			// the score HUD and adds the record label when SpawnFinishMenu found a new record.
			mBrushManager.ChangeMouseVisible(true);
			mHudManager.RemoveHudElement("Puntuaciones");
			if(mNewRecord)
			{
				mHudManager.AddHudElement("NewRecordLabel");
			}
		}
	}
	
	protected void AppearLogo()
	{
		Color lColor;
		lColor = mLogo.renderer.material.color;
		if(lColor.a < 1.0f)
		{
			// Alpha rises by 0.3 per second of frame time, so a full fade-in takes about 3.3
			// seconds of repeated calls.
			lColor.a += 0.3f*Time.deltaTime;
			mLogo.GetComponent<Renderer>().material.color = lColor;
		}
	}
	
	protected IEnumerator DisappearLogo()
	{
		Color lColor;
		lColor = mLogo.renderer.material.color;	
		// Fades out at the same rate, one step per frame, then removes the title from the HUD.
		while(lColor.a > 0.0f)
		{
			lColor.a -= 0.3f*Time.deltaTime;
			mLogo.renderer.material.color = lColor;
			
			yield return null;
		}
		
		mHudManager.RemoveHudElement("MinigameTitle");
	}
	
	/// <summary>
	/// mHudLoading and mHudFlash are not assigned in this class, so a subclass has to set them
	/// before starting these coroutines.
	/// </summary>
	protected IEnumerator HideHudLoading(float aTime)
	{
		yield return new WaitForSeconds(aTime);
		mHudLoading.Hide();
	}
	
	protected IEnumerator HideHudFlash(float aTime)
	{
		yield return new WaitForSeconds(aTime);
		mHudFlash.Hide();
	}
	
	public int GetRoundCount()
	{
		return mRoundCount;
	}
	
	public virtual void EndLevel()
	{
		// Removes both HUD elements that Reset and play may have added.
		mHudManager.RemoveHudElement("Puntuaciones");	
		mHudManager.RemoveHudElement("MinigameTitle");
	}
}
