/*
 * Drives a level-select button. When it is added to the HUD, it reads profile progress, demo
 * limits and challenge-mode events to choose its mesh, text colour, touchability, child sprite
 * animation and dark overlay. Touch and selection switch between touched and normal looks. A
 * finished press fades in the black loading screen, and Update loads the level once that screen is
 * opaque. Update also runs timed sequences that block input and the HUD: the challenge clear
 * animation, the switch to the world five menu that can follow it, and the unlock of level 508,
 * chained through flags on the game world manager.
 */
using UnityEngine;

public class VD_HudButtonLoadLevel : VD_HudButtonWithText
{
	/// <summary>
	/// Scene name handed to gameWorldManager.LoadLevel once the loading screen is opaque.
	/// </summary>
	public string	levelName;
	public bool		toStoryTelling;
	public string	storyTellingTextPackID;
	public string	levelAfterStoryTelling;
	/// <summary>
	/// The hundreds digit picks the world (305 is world 3); the button is open only when the
	/// profile's selected level is at least this value.
	/// </summary>
	public int		levelNumber;
	
	VD_HudLoading hudLoading;
	VD_MenuManager menuManager;
	VD_GameWorldManager gameWorldManager;
	VD_ProfileManager profileManager;

	/// <summary>
	/// Looked up only when AnimatedButtonMap is set, so every use checks it for null first.
	/// </summary>
	VD_HudButtonLoadLevelAnimations mAnimatedButton;
	public bool AnimatedButtonMap;
	
	public Mesh touchedMeshNormalMode;
	public Mesh normalMeshNormalMode;
	
	public Mesh touchedMeshChallengeMode;
	public Mesh normalMeshChallengeMode;
	
	public Mesh unclearedMesh;
	
	public Font NormalFontStandard;

    /// <summary>
    /// Resting mesh chosen by SetLevelState and applied at its end.
    /// </summary>
    protected Mesh nonTouchedMesh;

	/// <summary>
	/// Set on a completed press; Update clears it when it starts the load, so the load is requested
	/// once.
	/// </summary>
	bool hasBeenActivated 				= 	false;
	public bool changeSongAfterStoryTelling;

	bool doChangeToWorldFiveSelect;
	/// <summary>
	/// One timer shared by the unlock sequence and the world five delay; each resets it to zero
	/// when it starts.
	/// </summary>
	float currentTimeBetweenAnimations;
	public float timeToWaitBetweenAnimationsChangeWorld5 = 3.0f;

	public bool changeTextColorWhenPressed = false;
	
	/// <summary>
	/// While true, SetTouched and SetSelected return at once, so input cannot change the look
	/// mid-animation.
	/// </summary>
	bool doClearLevelAnimation;
	public float rotationSpeedForParticles = 1.0f;
	public float rotationVariation = 0.2f;
	/// <summary>
	/// Also used as the delay of the level 508 unlock sequence in Update.
	/// </summary>
	public float timeBeforeClearAnimation = 0.6f;
	bool clearLevelAnimationStarted;
	
	GameObject mMagentaDark;
	float currentTimeBeforeClearAnimation;
	/// <summary>
	/// Captured in Initialize so the clear animation can lift zOrder and put it back afterwards.
	/// </summary>
	float initialZOrder;

	bool doUnlockAnimation;
	
	public override void Initialize()
	{
		this.hudLoading = VD_HudLoading.Instance;
		this.profileManager = VD_ProfileManager.Instance;
		this.menuManager = VD_MenuManager.Instance;
		this.gameWorldManager = VD_GameWorldManager.Instance;
		
		// Read before base.Initialize runs, so it holds the zOrder the button had before
		// initialisation.
		initialZOrder = zOrder;
		
		if(AnimatedButtonMap)
		{
			// When AnimatedButtonMap is set, the child AnimatedSelectLevelButton must exist with
			// the animation component, or this line throws.
			mAnimatedButton = transform.FindChild("AnimatedSelectLevelButton").GetComponent<VD_HudButtonLoadLevelAnimations>();
		}

		if(transform.FindChild("Button_MagentaDark"))
		{
			mMagentaDark = transform.FindChild("Button_MagentaDark").gameObject;
			// The overlay starts hidden; SetLevelState and the animation steps decide when it
			// shows.
			mMagentaDark.renderer.enabled = false;
		}

		base.Initialize();
	}



	/// <summary>
	/// Maps levelNumber to the select menu of its world by lower bounds, e.g. 250 gives World02 and
	/// 99 gives MainMenu.
	/// </summary>
	GameState GetLoadLevelGameState()
	{
		if(levelNumber>=500)
		{
			return GameState.SelectLevelMenuWorld05;
		}
		else if(levelNumber>=400)
		{
			return GameState.SelectLevelMenuWorld04;
		}
		else if(levelNumber>=300)
		{
			return GameState.SelectLevelMenuWorld03;
		}
		else if(levelNumber>=200)
		{
			return GameState.SelectLevelMenuWorld02;
		}
		else if(levelNumber>=100)
		{
			return GameState.SelectLevelMenuWorld01;
		}
		else
		{
			return GameState.MainMenu;
		}
	}
	
	
	/// <summary>
	/// Outside demo mode returns false. In demo mode it returns false only when some demo level
	/// shares this button's world, e.g. levelNumber 305 and demo level 302 (302/100 is 3).
	/// Otherwise, including levelNumber 100 or less, it returns true.
	/// </summary>
	bool AllLockedWorld()
	{
		if(!gameWorldManager.isDemo)
		{
			return false;
		}
		else if(levelNumber>500)
		{
			for(int i=0;i<gameWorldManager.demoLevels.Length;i++)
			{
				if(gameWorldManager.demoLevels[i]/100==5)
				{
					return false;
				}
			}
		}
		else if(levelNumber>400)
		{
			for(int i=0;i<gameWorldManager.demoLevels.Length;i++)
			{
				if(gameWorldManager.demoLevels[i]/100==4)
				{
					return false;
				}
			}
		}
		else if(levelNumber>300)
		{
			for(int i=0;i<gameWorldManager.demoLevels.Length;i++)
			{
				if(gameWorldManager.demoLevels[i]/100==3)
				{
					return false;
				}
			}
		}
		else if(levelNumber>200)
		{
			for(int i=0;i<gameWorldManager.demoLevels.Length;i++)
			{
				if(gameWorldManager.demoLevels[i]/100==2)
				{
					return false;
				}
			}
		}
		else if(levelNumber>100)
		{
			for(int i=0;i<gameWorldManager.demoLevels.Length;i++)
			{
				if(gameWorldManager.demoLevels[i]/100==1)
				{
					return false;
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Picks the HUD element for this world's level page. For worlds 2 to 4, lastDirection Left
	/// prefers the next world's element and any other direction prefers the previous one, each
	/// falling back to the other when the hudManager lacks it. For example, 450 with Left gives
	/// World04-World05Levels if present. Levels of 100 or less give an empty string.
	/// </summary>
	string GetSelectLevelWorld(THudDirections lastDirection)
	{
		if(levelNumber>500)
		{
			return "World05-World04Levels";
		}
		else if(levelNumber>400)
		{
			if(lastDirection == THudDirections.Left)
			{
				if(hudManager.HasHudElement("World04-World05Levels"))
					return "World04-World05Levels";
				else
					return "World04-World03Levels";
			}
			else
			{
				if(hudManager.HasHudElement("World04-World03Levels"))
					return "World04-World03Levels";
				else
					return "World04-World05Levels";
			}
		}
		else if(levelNumber>300)
		{
			if(lastDirection == THudDirections.Left)
			{
				if(hudManager.HasHudElement("World03-World04Levels"))
					return "World03-World04Levels";
				else
					return "World03-World02Levels";
			}
			else
			{
				if(hudManager.HasHudElement("World03-World02Levels"))
					return "World03-World02Levels";
				else
					return "World03-World04Levels";
			}
		}
		else if(levelNumber>200)
		{
			if(lastDirection == THudDirections.Left)
			{
				if(hudManager.HasHudElement("World02-World03Levels"))
					return "World02-World03Levels";
				else
					return "World02-World01Levels";
			}
			else
			{
				if(hudManager.HasHudElement("World02-World01Levels"))
					return "World02-World01Levels";
				else
					return "World02-World03Levels";
			}
		}
		else if(levelNumber>100)
		{
			return "World01-World02Levels";
		}
		else
		{
			return string.Empty;
		}
	}
	
	protected override void ChangeToCurrentLanguageFont()
	{
		// Uses NormalFontStandard and the English size factor whatever the current language, so
		// the text looks the same in every language.
		textMesh.font = this.NormalFontStandard;
		textMesh.renderer.material = textMesh.font.material;
		// The vertical text offset is divided by the same factor, so a larger character size pulls
		// the text closer to its anchor.
		textMesh.characterSize = textManager.GetLanguageSizeFactor(Language.English);
		
		textMesh.transform.localPosition =	new Vector3(
													textMesh.transform.localPosition.x,
													initialTextDisplacement*1.0f / textManager.GetLanguageSizeFactor(Language.English),
													textMesh.transform.localPosition.z);
														
		
		// Keeps the active colour if the language changes while the button is held.
		if(isTouched)
		{
			textMesh.renderer.material.color = colorWhenActive;
		}
		else
		{
			textMesh.renderer.material.color = this.textColor;
		}
	}
	
	protected override void SetInitialMeshAndDimensions()
	{
		if(normalMeshNormalMode != null)
		{
			meshFilter.sharedMesh = normalMeshNormalMode;
		}
		else
		{
			// Without a normal mesh the button itself is drawn invisible, though its text and
			// children are not touched here.
			this.renderer.enabled = false;
		}
	}

	public override void OnRemovedFromHudManager()
	{
		base.OnRemovedFromHudManager();

		// Hides the child sprite and overlay so nothing stays drawn after the button leaves the
		// HUD.
		if(mAnimatedButton)
		{
			mAnimatedButton.DisableAnimation();
		}

		if(mMagentaDark)
		{
			mMagentaDark.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Chooses the resting look and touchability from progress, then assigns nonTouchedMesh to the
	/// mesh filter. It also resets the animation flags, so the sequences in Update start only when
	/// this call sets them again.
	/// </summary>
	void SetLevelState()
	{
		doChangeToWorldFiveSelect = false;

        doClearLevelAnimation = false;
        clearLevelAnimationStarted = false;

		doUnlockAnimation = false;
		
		bool doTheMagicColorChangingWorldFiveThing = 	gameWorldManager.EventHappened(GameEvent.ClearedAllLevelsInChallengeModeExceptLast) &&
														!gameWorldManager.EventHappened(GameEvent.GameClearedInChallengeMode) &&
														!gameWorldManager.HasToDoUnclockLastLevelAnimation();
		
		// A level is open once the profile's selected level has reached it.
		if(profileManager.GetSelectedProfileLevel()>=this.levelNumber)
		{
			// In demo mode only levels listed as demo levels are open; other reached levels fall
			// through to the grey locked look below.
			if(!gameWorldManager.isDemo || gameWorldManager.IsDemoLevel(this.levelNumber))
			{
				textMesh.renderer.material.color 	=	this.textColor;
				isTouchable							=	true;
				
				
				if(gameWorldManager.IsChallengeModeActivated())
				{
                    if (profileManager.HasClearedLevelInChallengeMode(levelNumber))
                    {
                        // A pending clear animation freezes input, the HUD and the mouse until
                        // Update has played ClearLevel and handed control back.
                        if (gameWorldManager.HasToDoClearedInChallengeModeAnimation(levelNumber))
                        {
                            nonTouchedMesh					=	normalMeshNormalMode;
                            
                            doClearLevelAnimation 			= true;
                            currentTimeBeforeClearAnimation = 0.0f; 
                            
                            inputManager.SetInputEnabled(false);
                            hudManager.SetHudBlocked(true);
                            
							gameWorldManager.SetMouseVisible(false);
							
							textMesh.renderer.material.color = textColor;
			                meshFilter.sharedMesh							=	normalMeshNormalMode;

							if(mAnimatedButton)
							{
								mAnimatedButton.ChangeAnimation("TouchedNormal");
							}

							if(mMagentaDark)
							{
								mMagentaDark.renderer.enabled = true;
							}
                        }
						else
						{
							// Cleared earlier with no pending animation: the button shows the
							// completed challenge loop and no overlay.
							nonTouchedMesh					=	normalMeshNormalMode;

							if(mAnimatedButton)
							{
								mAnimatedButton.ChangeAnimation("CompleteNormalChallenge");
							}

							if(mMagentaDark)
							{
								mMagentaDark.renderer.enabled = false;
							}
						}
                    }
                    else
                    {
						// Level 508 is the last challenge level and, when not yet cleared, has its
						// own three-way rule below.
						if(levelNumber==508)
						{
							if(profileManager.HasClearedLevelInChallengeMode(levelNumber))
							{
								nonTouchedMesh					=	normalMeshNormalMode;

								if(mAnimatedButton)
								{
									mAnimatedButton.ChangeAnimation("CompleteNormalChallenge");
								}

								if(mMagentaDark)
								{
									mMagentaDark.renderer.enabled = false;
								}
							}
							else if(gameWorldManager.HasToDoUnclockLastLevelAnimation())
							{
								// The unlock animation is pending: show the level as locked and
								// block input. Update then plays the unlock after
								// timeBeforeClearAnimation and opens the button.
								nonTouchedMesh = unclearedMesh;

								if(mAnimatedButton)
								{
									mAnimatedButton.ChangeAnimation("Uncleared");
								}

								if(mMagentaDark)
								{
									mMagentaDark.renderer.enabled = false;
								}

								isTouchable = false;

								inputManager.SetInputEnabled(false);
								hudManager.SetHudBlocked(true);
								
								gameWorldManager.SetMouseVisible(false);

								doUnlockAnimation = true;
								currentTimeBetweenAnimations = 0.0f;
							}
							else if(gameWorldManager.EventHappened(GameEvent.ClearedAllLevelsInChallengeModeExceptLast) &&
							!gameWorldManager.IsDoingClearedLevelInChallengeModeAnimation())
							{
								// All other challenge levels are cleared and no clear animation is
								// running, so 508 shows as open with the overlay.
								nonTouchedMesh					=	normalMeshNormalMode;

								if(mAnimatedButton)
								{
									mAnimatedButton.ChangeAnimation("NormalNormal");
								}

								if(mMagentaDark)
								{
									mMagentaDark.renderer.enabled = true;
								}
							}
							else
							{
								// Otherwise 508 stays locked and untouchable in challenge mode.
								nonTouchedMesh					=	unclearedMesh;

								if(mMagentaDark)
								{
									mMagentaDark.renderer.enabled = false;
								}

								if(mAnimatedButton)
								{
									mAnimatedButton.ChangeAnimation("Uncleared");
								}

								isTouchable = false;
							}
						}
						else
						{
							// Any other uncleared challenge level is open and marked with the dark
							// overlay.
							nonTouchedMesh					=	normalMeshNormalMode;

							if(mAnimatedButton)
							{
								mAnimatedButton.ChangeAnimation("NormalNormal");
							}


							if(mMagentaDark)
							{
								mMagentaDark.renderer.enabled = true;
							}
						}
                    }
				}
                else
                {
                    // Outside challenge mode an open level shows the plain normal loop and no
                    // overlay.
                    nonTouchedMesh					=	normalMeshNormalMode;

					if(mAnimatedButton)
					{
						mAnimatedButton.ChangeAnimation("NormalNormal");
					}

					if(mMagentaDark)
					{
						mMagentaDark.renderer.enabled = false;
					}
                }
			}
			else
			{
				// Reached but excluded from the demo: grey text, uncleared mesh, untouchable.
				textMesh.renderer.material.color 	=	Color.gray;
				isTouchable							=	false;
				nonTouchedMesh						=	unclearedMesh;

				if(mAnimatedButton)
				{
					mAnimatedButton.ChangeAnimation("Uncleared");
				}

				if(mMagentaDark)
				{
					mMagentaDark.renderer.enabled = false;
				}
			}
		}
		else
		{
			// Not yet reached by the profile: same locked look as the demo case.
			textMesh.renderer.material.color 	=	Color.gray;
			isTouchable							=	false;
			nonTouchedMesh						=	unclearedMesh;

			if(mAnimatedButton)
			{
				mAnimatedButton.ChangeAnimation("Uncleared");
			}

			if(mMagentaDark)
			{
				mMagentaDark.renderer.enabled = false;
			}
		}

        // Applied once here so that every branch above only has to set nonTouchedMesh.
        meshFilter.sharedMesh							=	this.nonTouchedMesh;
	}

	public override void OnAddedToHudManager()
	{
		base.OnAddedToHudManager();
		
		// Runs after the base call so progress is re-read every time the button is shown.
		SetLevelState();
	}

	/// <summary>
	/// Acts only on a change of state, because isTouched is compared before it is overwritten at
	/// the end. A cleared challenge level uses the CompleteSelectChallenge loop; other levels use
	/// TouchedNormal.
	/// </summary>
	public override	void	SetTouched(bool touched)
	{
		if(doClearLevelAnimation)
		{
			return;
		}
		if(touched)
		{
			if(!isTouched)
			{
				if(gameWorldManager.IsChallengeModeActivated())
				{
                    if (profileManager.HasClearedLevelInChallengeMode(levelNumber))
                    {
						if(mAnimatedButton)
						{
							mAnimatedButton.ChangeAnimation("CompleteSelectChallenge");
						}
                    }
					else
					{
						if(mAnimatedButton)
						{
							mAnimatedButton.ChangeAnimation("TouchedNormal");
						}
					}
				}
				else
				{
					if(mAnimatedButton)
					{
						mAnimatedButton.ChangeAnimation("TouchedNormal");
					}
				}
				
				// Dimensions and the HUD quad are recomputed only when the mesh is not null, since
				// a null mesh has no bounds.
				meshFilter.sharedMesh = touchedMeshNormalMode;
				if(meshFilter.sharedMesh)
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
				if(!isSelected)
				{
					if(gameWorldManager.IsChallengeModeActivated())
					{
                        if (profileManager.HasClearedLevelInChallengeMode(levelNumber))
                        {
							if(mAnimatedButton)
							{
								mAnimatedButton.ChangeAnimation("CompleteNormalChallenge");
							}
                        }
						else
						{
							if(mAnimatedButton)
							{
								mAnimatedButton.ChangeAnimation("NormalNormal");
							}
						}
					}
					else
					{
						if(mAnimatedButton)
						{
							mAnimatedButton.ChangeAnimation("NormalNormal");
						}
					}

                    meshFilter.sharedMesh = normalMeshNormalMode;
                    if(meshFilter.sharedMesh)
                    {
                        meshDimensions	= CalculateMeshDimensions();
                        RecalculateHudQuad();
                    }
				}
				else
				{
                    meshFilter.sharedMesh = normalMeshNormalMode;
                    if(meshFilter.sharedMesh)
                    {
                        meshDimensions	= CalculateMeshDimensions();
                        RecalculateHudQuad();
                    }
				}
			}
		}

		// Text colour changes only if this option is on; on release it returns to textColor
		// whether or not the button is selected.
		if(changeTextColorWhenPressed)
		{
			if(touched)
			{
				if(!isTouched)
				{
	                textMesh.renderer.material.color  = colorWhenActive;
				}
			}
			else
			{
				if(isTouched)
				{
					if(isSelected)
					{
                        textMesh.renderer.material.color  = textColor;
					}
					else
					{
                        textMesh.renderer.material.color  = textColor;
					}
				}
			}
		}
		// Stored last so the checks above compare against the previous state.
		isTouched = touched;
	}
	
	/// <summary>
	/// Skipped during the clear animation and for untouchable buttons; in those cases isSelected is
	/// not updated. While touched, the look is left to SetTouched, but the new selection is still
	/// stored.
	/// </summary>
	public override	void	SetSelected(bool selected)
	{
		if(doClearLevelAnimation)
		{
			return;
		}
		if(isTouchable)
		{
			if(!isTouched)
			{
				if(selected)
				{
					if(!isSelected)
					{
						if(gameWorldManager.IsChallengeModeActivated())
						{
                            if (profileManager.HasClearedLevelInChallengeMode(levelNumber))
                            {
								if(mAnimatedButton)
								{
									mAnimatedButton.ChangeAnimation("CompleteSelectChallenge");
								}
                            }
							else
							{
								if(mAnimatedButton)
								{
									mAnimatedButton.ChangeAnimation("TouchedNormal");
								}
							}
						}
						else
						{
							if(mAnimatedButton)
							{
								mAnimatedButton.ChangeAnimation("TouchedNormal");
							}
						}
                        meshFilter.sharedMesh = normalMeshNormalMode;
                        if(meshFilter.sharedMesh)
                        {
                            meshDimensions	= CalculateMeshDimensions();
                            RecalculateHudQuad();
                        }

                        textMesh.renderer.material.color  = textColor;
					}
				}
				else
				{
					if(isSelected)
					{
						if(gameWorldManager.IsChallengeModeActivated())
						{
                            if (profileManager.HasClearedLevelInChallengeMode(levelNumber))
                            {
								if(mAnimatedButton)
								{
									mAnimatedButton.ChangeAnimation("CompleteNormalChallenge");
								}
                            }
							else
							{
								if(mAnimatedButton)
								{
									mAnimatedButton.ChangeAnimation("NormalNormal");
								}
							}
						}
						else
						{
							if(mAnimatedButton)
							{
								mAnimatedButton.ChangeAnimation("NormalNormal");
							}
						}

                        meshFilter.sharedMesh = normalMeshNormalMode;
                        if(meshFilter.sharedMesh)
                        {
                            meshDimensions	= CalculateMeshDimensions();
                            RecalculateHudQuad();
                        }
                        
						textMesh.renderer.material.color  = textColor;
					}
				}
			}
			// Updated only inside the isTouchable branch, so a locked button never becomes
			// selected.
			isSelected = selected;
		}
	}
	
	public override void ApplyHudElementEffects()
	{
		base.ApplyHudElementEffects();
		
		// A completed press fades to black and fades out the song; the load itself waits in Update
		// until the screen is opaque.
		if(isElementPressUpAndFingerReleased())
		{
                	hudLoading.SetColor(LoadingColor.Black);
                    hudLoading.Show(true, true);
                    
					hasBeenActivated = true;
					
					gameWorldManager.FadeOutSong();
		}
	}
	
	/// <summary>
	/// The order matters: finishing the clear animation, then starting it, then the base update,
	/// the pending load, the unlock sequence and the world five switch.
	/// </summary>
	public override	void Update()
	{
        if (doClearLevelAnimation)
        {
			// Re-hidden every frame during the clear animation, so nothing else can show the mouse
			// in between.
			gameWorldManager.SetMouseVisible(false);
        }

		if(mAnimatedButton)
		{
			if(mAnimatedButton.IsAnimationDone())
			{
				// clearLevelAnimationStarted ensures this does not fire on the TouchedNormal loop
				// that was running before ClearLevel began.
				if(doClearLevelAnimation && clearLevelAnimationStarted)
				{
					clearLevelAnimationStarted = false;
					// Cleared before SetSelected, which returns early while doClearLevelAnimation
					// is true.
					doClearLevelAnimation = false;
					
					this.SetSelected(true);

					if(mAnimatedButton)
					{
						// Passing false keeps the random-frame step off so the loop starts
						// cleanly.
						mAnimatedButton.ChangeAnimation("CompleteSelectChallenge",false);
					}
					
					// Undoes the 0.1 shift applied when ClearLevel started.
					zOrder = initialZOrder;
					
					
					// If only the last level remains, input stays blocked and the world five
					// switch is scheduled instead of handing control back.
					if(gameWorldManager.EventHappened(GameEvent.ClearedAllLevelsInChallengeModeExceptLast))
					{
						doChangeToWorldFiveSelect		 =	true;
						currentTimeBetweenAnimations	=	0.0f;
					}
					else
					{
						inputManager.ResetMousePosition();
						inputManager.SetInputEnabled(true);
						hudManager.SetHudBlocked(false);
						
						gameWorldManager.SetMouseVisible(true);
					}
				}
			}
		}
		
		
		// The delay counts only while the loading screen is hidden, so time spent fading in from
		// the level does not count.
		if(doClearLevelAnimation && hudLoading.IsHidden())
		{
			currentTimeBeforeClearAnimation += Time.deltaTime;
		}
		
		// With the default 0.6 seconds, ClearLevel starts on the first hidden frame at which the
		// accumulated time reaches 0.6.
		if(doClearLevelAnimation && hudLoading.IsHidden() && !clearLevelAnimationStarted && currentTimeBeforeClearAnimation>=timeBeforeClearAnimation)
		{
			clearLevelAnimationStarted = true;
			
			if(mAnimatedButton)
			{
				mAnimatedButton.ChangeAnimation("ClearLevel",false);
				// Moves the button 0.1 off its initial zOrder while the larger 120-unit ClearLevel
				// sprite plays.
				zOrder = initialZOrder - 0.1f;
				
		        textMesh.renderer.material.color = textColor;
				meshFilter.sharedMesh = normalMeshNormalMode;
			}

			if(mMagentaDark)
			{
				mMagentaDark.renderer.enabled = false;
			}
			
			// Tells the game world manager this level's clear animation has been shown, so later
			// SetLevelState calls take the plain completed branch.
			gameWorldManager.DoneClearedLevelInChallengeModeAnimation();
			
			gameWorldManager.PlayFx("Flower_grab2", this.gameObject);
			
			currentTimeBetweenAnimations = 0.0f;
		}
		base.Update();
		
		// Waits for the fade started in ApplyHudElementEffects to finish covering the screen.
		if(hasBeenActivated && hudLoading.IsOpaque())
		{
			hasBeenActivated = false;
			
			
			// Records this level on the profile before the load is requested.
			profileManager.UpdateSelectedProfileLevel(levelNumber,true);
			
			gameWorldManager.LoadLevel(levelName, true);
		}

		// Input and the HUD are re-blocked every frame until the delay ends.
		if(doUnlockAnimation)
		{
			inputManager.SetInputEnabled(false);
			hudManager.SetHudBlocked(true);
			
			gameWorldManager.SetMouseVisible(false);
			currentTimeBetweenAnimations += Time.deltaTime;
			// Reuses timeBeforeClearAnimation, so the unlock appears 0.6 seconds after it starts
			// by default.
			if(currentTimeBetweenAnimations>=timeBeforeClearAnimation)
			{
                nonTouchedMesh = unclearedMesh;
				
				if(mAnimatedButton)
				{
					mAnimatedButton.ChangeAnimation("NormalNormal");
				}

				if(mMagentaDark)
				{
					mMagentaDark.renderer.enabled = true;
				}
				
				gameWorldManager.PlayFx("Flower_grab2", this.gameObject);
				
				doUnlockAnimation = false;
				
				isTouchable = true;
				
				// Moves HUD focus onto the newly opened level 508 button by its object name.
				hudManager.SetFocus(this.name);
				
				// Clearing the flag keeps 508 from replaying the unlock the next time
				// SetLevelState runs.
				gameWorldManager.SetHasToDoUnclockLastLevelAnimation(false);
				
				inputManager.ResetMousePosition();
				inputManager.SetInputEnabled(true);
				hudManager.SetHudBlocked(false);
				
				gameWorldManager.SetMouseVisible(true);
			}
		}
		// Waits timeToWaitBetweenAnimationsChangeWorld5 seconds (3 by default) after the last
		// clear before leaving this menu.
		if(doChangeToWorldFiveSelect)
		{
			currentTimeBetweenAnimations += Time.deltaTime;
			if(currentTimeBetweenAnimations>=timeToWaitBetweenAnimationsChangeWorld5)
			{
				doChangeToWorldFiveSelect = false;
				// This is the flag SetLevelState checks for level 508 to begin the unlock
				// sequence.
				gameWorldManager.SetHasToDoUnclockLastLevelAnimation(true);
				// Reloads the state when already on the world five menu, since setting the same
				// state again may not rebuild it.
				if(menuManager.GetGameState() != GameState.SelectLevelMenuWorld05)
				{
					menuManager.SetGameState(GameState.SelectLevelMenuWorld05);
				}
				else
				{
					menuManager.ReloadState();
				}
				
				// Focus is cleared and input left disabled; the level 508 unlock sequence is what
				// re-enables it.
				hudManager.SetFocus(string.Empty);
				
				inputManager.ResetMousePosition();
				inputManager.SetInputEnabled(false);
				hudManager.SetHudBlocked(true);
				
				gameWorldManager.SetMouseVisible(false);
				
			}
		}
		
		// Called every frame, whatever state the button is in.
		gameWorldManager.SetHasDoneLastChallengeModeLevelAnimation();
	}
}
