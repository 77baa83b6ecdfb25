/*
 * Level-exit trigger that, once activated, starts the end-of-level sequence, waits for the loading
 * overlay and an ad check, records progress and rewards, and loads the next scene. DoChangeLevel
 * sets hasBeenActivated and either runs DoEndLevelStuff at once or, when the camera is in void
 * mode, sets waitingToVoidEatScreen so LateUpdate runs it once the void has covered the screen, or
 * at once if waitVoidToEatScreenAtEndLevel is off. LateUpdate then polls each frame until the
 * loading HUD is opaque and ads report ready, clears the flag so rewards and loading run once, and
 * picks the destination. The optional light pulses its alpha each LateUpdate from a colour
 * computed in Initialize.
 */
using System;
using UnityEngine;

public class VD_LogicChangeLevel : VD_LogicBornTrigger {

    // ------------------------------------------

    public static VD_LogicChangeLevel Instance;

    // ------------------------------------------

    public string levelName;
    public int levelNumber;
    public bool changeSongAfterThisLevel;
    
    /// <summary>
    /// Kept out of Unity serialization; set by DoChangeLevel and cleared by Reset,
    /// CancelChangeLevel and LateUpdate once the level load starts.
    /// </summary>
    [NonSerializedAttribute]
    public bool hasBeenActivated;

    private VD_HudLoading hudLoading;

    private VD_ProfileManager profileManager;

    private VD_MenuManager menuManager;

    private VD_AudioManager audioManager;

    private VD_TextManager textManager;

    public GameObject changeLevelLight;

    private Material lightMaterial;
    public float lightAlphaAmount = 0.3f;
    public float lightAlphaSpeed = 0.3f;
    public float changeLevelLightZ = -9f;
    private Color initColor;
    
    public LoadingColor loadingColor;
    
    public ChangeLevelType changeLevelType = ChangeLevelType.Fall;
    
    public float colorMultiplier = 1f;
    
    public GameEvent[] gameEventstoAddWhenLevelIsCleared;
    
    public Achievements[] achievementsToUnlockNormalWhenLevelIsCleared;
    
    public UnlockedArtGallery[] extrasUnlockedEventstoAddWhenLevelIsCleared;

    public UnlockedMinigames[] minigameToUnlock;
    
    public UnlockedArtGallery[] challengeExtrasUnlockedEventsToAddWhenLevelIsCleared;

	public ExtrasUnviewedMinigameEvents[] extrasUnviewedMinigameEventsToAddWhenLevelIsCleared;

	public ExtrasUnviewedArtGalleryEvents[] extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared;

	public ExtrasUnviewedArtGalleryEvents[] challengeExtrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared;

    public SettingsUnviewedElements[] settingsUnviewedElements;

    public bool waitVoidToEatScreenAtEndLevel = true;
    /// <summary>
    /// True from activation in void mode until DoEndLevelStuff runs; while true, IsLoadingLevel
    /// reports false.
    /// </summary>
    private bool waitingToVoidEatScreen;

    private VD_AddsManager adsManager;

    // ------------------------------------------

    void Awake() {
        Instance = this;
    }

    public override void Initialize() {
        base.Initialize();

        audioManager = VD_AudioManager.Instance;
        profileManager = VD_ProfileManager.Instance;
        textManager = VD_TextManager.Instance;
        menuManager = VD_MenuManager.Instance;
        hudLoading = VD_HudLoading.Instance;

        adsManager = VD_AddsManager.Instance;

        hasBeenActivated = false;

        lightMaterial = null;
        if(changeLevelLight != null) {
            lightMaterial = changeLevelLight.renderer.material;
            // Forces the light to the configured depth changeLevelLightZ, keeping its x and y.
            changeLevelLight.transform.position = new Vector3(changeLevelLight.transform.position.x, changeLevelLight.transform.position.y, changeLevelLightZ);
        }
        if(lightMaterial != null) {
            initColor = lightMaterial.GetColor("_Color");
            // Blends each RGB channel toward white by 1-colorMultiplier and keeps alpha. For
            // example, with colorMultiplier 0.5 a red of 0.2 becomes 0.2*0.5+0.5 = 0.6; a
            // multiplier of 1 keeps the material colour and 0 gives white.
            initColor = new Color(initColor.r*colorMultiplier + (1f-colorMultiplier), initColor.g*colorMultiplier + (1f-colorMultiplier), initColor.b*colorMultiplier + (1f-colorMultiplier), initColor.a);
        }
    }

    public override void Reset() {
        hasBeenActivated = false;
        waitingToVoidEatScreen = false;
        base.Reset();
    }

    public void CancelChangeLevel() {
        // Only the activation flag is cleared; the loading HUD, waitingToVoidEatScreen and Born's
        // state are left as they are, and LateUpdate stops advancing the load.
        hasBeenActivated = false;
    }

    private void DoEndLevelStuff() {
        hudLoading.Show(true, true);
        hudLoading.SetColor(loadingColor);

        // The song fades out only when this level changes song or challenge mode is on; effect
        // sounds always fade.
        if(changeSongAfterThisLevel || gameWorldManager.IsChallengeModeActivated()) {
            gameWorldManager.FadeOutSong();
        }

        audioManager.FadeOutAllFxSounds();

        waitingToVoidEatScreen = false;
    }

    public override void OnActivated() {
        DoChangeLevel();
    }

    private void DoChangeLevel() {
        // Outside challenge mode, finishing a level with the Internet language selected grants
        // SECRET_LANGUAGE.
        if(textManager.GetSelectedLanguage() == Language.Internet && !gameWorldManager.IsChallengeModeActivated()) {
            Achievements achievement = Achievements.SECRET_LANGUAGE;
            gameWorldManager.SetAchievement(achievement);
        }

        if(gameCamera.GetCameraMode() == CameraMode.CameraVoid) {
            // In void mode the loading overlay is deferred to LateUpdate, and the camera chase
            // speed is set to Born's maximum walk speed.
            waitingToVoidEatScreen = true;
            gameCamera.SetChaseSpeedEqualToBornMaxWalkSpeed(true);
        } else {
            DoEndLevelStuff();
        }
        
        // AdvanceRight walks Born right with dying disabled, Fall only disables dying, Teleport
        // plays the teleport disappearance, and any other value changes nothing on Born.
        switch(changeLevelType) {
        case ChangeLevelType.AdvanceRight:
            gameWorldManager.GetBorn().SetAutoMove(true, MoveDirection.Right);
            gameWorldManager.GetBorn().SetEnableDie(false);
            break;
        case ChangeLevelType.Fall:
            gameWorldManager.GetBorn().SetEnableDie(false);
            break;
        case ChangeLevelType.Teleport:
            gameWorldManager.GetBorn().DoTeleportDisappear(false);
            break;
        }
        
        hasBeenActivated = true;

        // The ad request starts at activation; LateUpdate later holds the level load until
        // CheckForAdsReady returns true.
        adsManager.StartRequestingAd();
    }

    public bool IsLoadingLevel() {
        // False during the void wait, so it turns true only once the loading overlay has been
        // shown.
        return hasBeenActivated && !waitingToVoidEatScreen;
    }

    public void ForceChangeLevel() {
        DoChangeLevel();
        // Running DoEndLevelStuff here also clears waitingToVoidEatScreen, so in void mode the
        // overlay appears at once and LateUpdate does not wait for the void.
        DoEndLevelStuff();
    }

    public override void LateUpdate() {
        base.LateUpdate();

        if(hasBeenActivated && waitingToVoidEatScreen) {
            // Returns right after showing the overlay, so the opaque check below runs on a later
            // frame at the earliest.
            if(gameCamera.VoidFinishedEatScreen() || !waitVoidToEatScreenAtEndLevel) {
                waitingToVoidEatScreen = false;
                DoEndLevelStuff();
                UpdateLight();
                return;
            }
        }

        if(hasBeenActivated && hudLoading.IsOpaque()) {
            if(!adsManager.CheckForAdsReady()) {
                // Leaving hasBeenActivated set makes this check repeat every frame until ads are
                // ready.
                return;
            }

            // Cleared before granting rewards and loading, so this block runs once per activation.
            hasBeenActivated = false;

            // Añade los eventos del juego despues de acabar el nivel
            for(int i=0;i<gameEventstoAddWhenLevelIsCleared.Length;i++) {
                gameWorldManager.SetGameEventHappened(gameEventstoAddWhenLevelIsCleared[i]);
            }

            // Desbloquea logros del juego despues de acabar el nivel (solo si no está en el modo challenge)
            if(!gameWorldManager.IsChallengeModeActivated()) {
                for(int i=0;i<achievementsToUnlockNormalWhenLevelIsCleared.Length;i++) {
                    gameWorldManager.SetAchievement(achievementsToUnlockNormalWhenLevelIsCleared[i]);
                }
            }

            // Unviewed minigame markers are added only if at least one unlock call returned true;
            // the same flag is then reset and reused for the art gallery unlocks.
            bool newMinigameHappened = false;
            for(int i=0;i<minigameToUnlock.Length;i++) {
                if(gameWorldManager.SetUnlockedMinigameHappened(minigameToUnlock[i])) {
                    newMinigameHappened = true;
                }
			}
            if(newMinigameHappened) {
				for(int i=0;i<extrasUnviewedMinigameEventsToAddWhenLevelIsCleared.Length;i++) {
					gameWorldManager.SetUnviewedMinigame(extrasUnviewedMinigameEventsToAddWhenLevelIsCleared[i]);
				}
			}

            newMinigameHappened = false;
			for(int i=0;i<extrasUnlockedEventstoAddWhenLevelIsCleared.Length;i++) {
				if(gameWorldManager.SetUnlockedArtGalleryHappened(extrasUnlockedEventstoAddWhenLevelIsCleared[i])) {
                    newMinigameHappened = true;
                }
			}
			if(newMinigameHappened) {
				for(int i=0;i<extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared.Length;i++) {
					gameWorldManager.SetUnviewedArtGallery(extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared[i]);
				}
			}

            if(gameWorldManager.IsChallengeModeActivated()) {
                // The challenge clear animation plays only when the profile manager returns true
                // for this level number.
                if(profileManager.SetClearedLevelInChallengeMode(gameWorldManager.GetLevelNumber())) {
                    gameWorldManager.DoClearedLevelInChallengeModeAnimation(gameWorldManager.GetLevelNumber());
                }

				newMinigameHappened = false;
				for(int i=0;i<challengeExtrasUnlockedEventsToAddWhenLevelIsCleared.Length;i++) {
					if(gameWorldManager.SetUnlockedArtGalleryHappened(challengeExtrasUnlockedEventsToAddWhenLevelIsCleared[i])) {
                        newMinigameHappened = true;
                    }
				}
				if(newMinigameHappened) {
					for(int i=0;i<challengeExtrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared.Length;i++) {
						gameWorldManager.SetUnviewedArtGallery(challengeExtrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared[i]);
					}
				}
            }


            // Destination order: the end-demo cutscene if the demo ended at levelNumber; otherwise
            // the profile level is saved and challenge mode on a level that is neither tutorial
            // nor last returns to SelectLevel, while every other case loads levelName.
            if(gameWorldManager.CheckIfDemoEnded(levelNumber)) {
                gameWorldManager.LoadLevel(gameWorldManager.endDemoCutSceneLevel, true);
            } else {
                profileManager.UpdateSelectedProfileLevel(levelNumber, !gameWorldManager.IsChallengeModeActivated());

                if(gameWorldManager.IsChallengeModeActivated() && !gameWorldManager.IsTutorialLevel() && !gameWorldManager.IsLastLevel()) {
                    gameWorldManager.LoadLevel("SelectLevel", true, menuManager.GetDefaultSelectLevelState());
                } else {
                    gameWorldManager.LoadLevel(levelName, changeSongAfterThisLevel);
                }
            }
        }

        UpdateLight();
    }

    private void UpdateLight() {
        if(lightMaterial != null) {
            // Alpha is a*(1-k) + a*k*sin(Time.time*speed), where k is lightAlphaAmount. With a 1
            // and k 0.3 it swings between 0.4 and 1.0. It runs every LateUpdate whether or not the
            // trigger has been activated.
            lightMaterial.SetColor("_Color", new Color(initColor.r, initColor.g, initColor.b, initColor.a*(1f-lightAlphaAmount) + initColor.a*lightAlphaAmount*Mathf.Sin(Time.time*lightAlphaSpeed)));
        }
    }
}
