/*
 * A minigame launch button in the extras menu. When it is added to the HUD it decides from game
 * world events whether the minigame is locked. If the minigame is open, the button shows a
 * new-content badge and the trophy the profile has earned. Reset then applies the locked or normal
 * mesh and touchability from that decision. Touching or selecting the button tells the shared
 * arcade preview and score label which game to show. A completed press fades to black and clears
 * the unviewed marker. Update then loads LevelToLoad, updates colour events and saves once the
 * screen is opaque.
 */
using UnityEngine;

public class VD_HudButtonLoadLevelMinigame : VD_HudButton 
{
	VD_GameWorldManager		gameWorldManager;
	VD_HudLoading 			hudLoading;
	protected VD_ProfileManager mProfileManager;

	public string LevelToLoad;
	public string ArcadeName;

	VD_HudButtonArcadeExtras mArcadeTexture;
	VD_HudPuntuationExtras mPuntuationLabel;
	bool mActivated			= 	false;
	
	GameObject mTrophy;
	public Mesh TrophyBronce;
	public Mesh TrophyPlata;
	public Mesh TrophyOro;
	
	public UnlockedMinigames MinigameEventToUnlock;
	public Mesh LockedMesh;
	bool mLocked;
	
	public ExtrasUnviewedMinigameEvents UnviewedMinigameEventToClear;
	GameObject mNewContent;
	
	public override void Initialize()
	{
		hudLoading			=	VD_HudLoading.Instance;
		gameWorldManager	=	VD_GameWorldManager.Instance;
		mArcadeTexture = VD_HudButtonArcadeExtras.Instance;
		mPuntuationLabel = VD_HudPuntuationExtras.Instance;
		mProfileManager = VD_ProfileManager.Instance;
		
		// The scene must contain an object named LevelToLoad followed by Trophy, and the button a
		// child named NewContent; GameObject.Find returns null otherwise and the next line throws.
		mTrophy = GameObject.Find(LevelToLoad + "Trophy");
		mTrophy.renderer.enabled = false;
		
		mNewContent = transform.FindChild("NewContent").gameObject;
		
		base.Initialize();
	}
	
	
	
	public override void Reset() 
	{ 
		base.Reset();
		
		mActivated = false;

		// mLocked comes from the last OnAddedToHudManager; a locked button shows LockedMesh and
		// cannot be touched.
		if(mLocked)
		{
			meshFilter.sharedMesh		=	LockedMesh;
			if(meshFilter.sharedMesh != null)
			{
				meshDimensions				=	CalculateMeshDimensions();
				RecalculateHudQuad();
			}
			isTouchable = false;
		}
		else
		{
			meshFilter.sharedMesh		=	normalMesh;

			if(meshFilter.sharedMesh != null)
			{
				meshDimensions				=	CalculateMeshDimensions();
				RecalculateHudQuad();
			}
			isTouchable = true;
		}
	}
	
	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();
		
		mLocked = false;
		// Locked until the matching unlock event has happened; locked buttons skip the badge and
		// trophy setup below.
		if(!gameWorldManager.UnlockedMinigameHappened(MinigameEventToUnlock))
		{
			mLocked = true;
		}
		else
		{
			// The badge shows only while the unviewed event is still recorded; a press removes
			// that event.
			if(gameWorldManager.UnviewedMinigameHappened(UnviewedMinigameEventToClear))
			{
				mNewContent.renderer.enabled = true;
			}
			else
			{
				mNewContent.renderer.enabled = false;
			}
			
			PutTrophy();
		}
	}
	
	public override void OnRemovedFromHudManager()
	{
		base.OnRemovedFromHudManager();

		// Only open buttons set up a trophy, so only they hide it here.
		if(!mLocked)
		{
			ResetTrophy();
		}
		
		mNewContent.renderer.enabled = false;
	}
	
	/// <summary>
	/// Acts only on a change of state. A new touch shows touchedMesh and points the shared arcade
	/// preview and score label at this game. Release returns to selectedMesh or normalMesh,
	/// depending on selection.
	/// </summary>
	public override	void	SetTouched(bool touched)
	{
		if(touched)
		{
			if(!isTouched)
			{
				meshFilter.sharedMesh 	=	touchedMesh;
				mArcadeTexture.SetArcadeGame(ArcadeName);
				mPuntuationLabel.SetMinigame(ArcadeName);
			
				if(touchedMesh!=null)
				{
					meshDimensions	= CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		else
		{
			if(isTouched)
			{
				if(isSelected)
				{
					meshFilter.sharedMesh 	=	selectedMesh;
					mArcadeTexture.SetArcadeGame(ArcadeName);
					mPuntuationLabel.SetMinigame(ArcadeName);
				}
				else
				{
					meshFilter.sharedMesh 	=	normalMesh;
				}
				if(meshFilter.sharedMesh!=null)
				{
					meshDimensions	= CalculateMeshDimensions();
					RecalculateHudQuad();
				}
			}
		}
		isTouched = touched;
	}
	
	/// <summary>
	/// Visuals change only while not touched, but isSelected is stored either way, so a later
	/// release picks the right mesh.
	/// </summary>
	public override	void	SetSelected(bool selected)
	{
		if(!isTouched)
		{
			if(selected)
			{
				if(!isSelected)
				{
					meshFilter.sharedMesh 	=	selectedMesh;
					mArcadeTexture.SetArcadeGame(ArcadeName);
					mPuntuationLabel.SetMinigame(ArcadeName);
				
					if(selectedMesh!=null)
					{
						meshDimensions	= CalculateMeshDimensions();
						RecalculateHudQuad();
					}
				}
			}
			else
			{
				if(isSelected)
				{
					meshFilter.sharedMesh 	=	normalMesh;
					
					
					if(normalMesh!=null)
					{
						meshDimensions	= CalculateMeshDimensions();
						RecalculateHudQuad();
					}
				}
			}
		}
		isSelected = selected;
	}
	
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		
		if(isElementPressUpAndFingerReleased())
		{
			// Clears the unviewed marker right away, so the badge is gone the next time the button
			// is added.
			gameWorldManager.RemoveUnviewedMinigameHappened(UnviewedMinigameEventToClear);

			hudLoading.SetColor(LoadingColor.Black);
			hudLoading.Show(true, true);
			
			mActivated = true;
			
			gameWorldManager.FadeOutSong();
		}
	}
	
	public override	void Update()
	{
		if(!IsInitialized())
		{
			return;
		}
		
		base.Update();
		
		// Loads once, since the flag is cleared before LoadLevel is called.
		if(mActivated && hudLoading.IsOpaque())
		{
			mActivated = false;
			
			gameWorldManager.LoadLevel(LevelToLoad, true);
			mProfileManager.CheckColorEventsClearedLevelsAndGetColors();


			mProfileManager.SaveGame();
		}
	}
	
	/// <summary>
	/// Shows the trophy mesh for bronce, plata or oro; any other value from the profile leaves the
	/// trophy hidden as set in Initialize.
	/// </summary>
	void PutTrophy()
	{
		string mTropheeWon = mProfileManager.GetMinigameTrophy(LevelToLoad);
		
		switch(mTropheeWon)
		{
			case "bronce":
				mTrophy.GetComponent<MeshFilter>().mesh = TrophyBronce;
				mTrophy.renderer.enabled = true;
			break;
			
			case "plata":
				mTrophy.GetComponent<MeshFilter>().mesh = TrophyPlata;
				mTrophy.renderer.enabled = true;
			break;
			
			case "oro":
				mTrophy.GetComponent<MeshFilter>().mesh = TrophyOro;
				mTrophy.renderer.enabled = true;
			break;
		}
	}
	
	void ResetTrophy()
	{
		mTrophy.renderer.enabled = false;
	}
}
