/*
 * Trigger that, when activated, applies a configured set of changes to Born, the camera, time
 * scale, music and a list of GameObjects, and undoes some of them on Reset. With activateOnlyOnce
 * set, hasBeenActivated limits the effects to one activation between resets. Switching the camera
 * into void mode records the song that was playing and the current checkpoint, so a later Reset
 * can restore that song unless the reset lands on a different checkpoint. Reset puts time scale
 * back to 1 every time, but restores the song, GameObjects and flag only when
 * onlyReactivateIfResetIsStartingCheckpoint is off or the current checkpoint is the starting one.
 */
using UnityEngine;

public class VD_LogicBornAutomaticActionsTrigger : VD_LogicBornTrigger {

    // ------------------------------------------------

    private bool hasBeenActivated;

    // ------------------------------------------------

    public bool activateOnlyOnce = true;

    public bool onlyReactivateIfResetIsStartingCheckpoint = true;

    public bool ignoreTerrainCollisions;

    public bool ignoreObjectCollisions;

    public bool activateAutoMove;
    public MoveDirection autoMoveDirection;

    public bool disactivateAutoMove;

    public bool doLookAnimation;

    public bool changeCameraMode;
    public CameraMode cameraMode;
    public bool setChaseSpeedEqualToBornMaxWalkSpeed;
    private VD_AudioManager audioManager;

    public bool nextLandIsCrash = true;

    public bool changeTimeScale;
    public float timeScale = 1f;

    public bool manageGOsDeactivations;
    public GameObject[] gosToDeactivate;

    private string songBeforeTrigger;

    /// <summary>
    /// True when the checkpoint at reset time differs from the one recorded on entering void mode;
    /// the void song then keeps playing.
    /// </summary>
    private bool hasTouchedCheckPointAfterChangedSong;
    private VD_LogicCheckPoint checkPointWhenActivated;

    // ------------------------------------------------

    public override void Initialize() {
        base.Initialize();

        audioManager = VD_AudioManager.Instance;

        // Initial fallback song; it is replaced by the song playing at the moment this trigger
        // switches into void mode.
        songBeforeTrigger = audioManager.GetSongName();

        hasTouchedCheckPointAfterChangedSong = false;
        checkPointWhenActivated = null;
    }

    public override void Reset() {
        // Done before the checkpoint test, so a changeTimeScale effect never survives a reset.
        Time.timeScale = 1f;
        if(!onlyReactivateIfResetIsStartingCheckpoint || gameWorldManager.IsCurrentCheckPointStartingCheckPoint()) {
            // For example, with onlyReactivateIfResetIsStartingCheckpoint off, activating at
            // checkpoint A and then resetting at checkpoint B gives true, so the earlier song is
            // not restored; resetting at A gives false and it is.
            hasTouchedCheckPointAfterChangedSong = (checkPointWhenActivated != null && checkPointWhenActivated.GetInstanceID()!=gameWorldManager.GetCurrentCheckPoint().GetInstanceID());

            if(hasBeenActivated && !hasTouchedCheckPointAfterChangedSong) {
                audioManager.PlaySong(songBeforeTrigger, false);
            }
            if(manageGOsDeactivations) {
                for(int i=0;i<gosToDeactivate.Length;i++) {
                    // Reverses the deactivation done in OnActivated, so every listed object is
                    // active again for the next activation.
                    gosToDeactivate[i].SetActive(true);
                }
            }

            hasBeenActivated = false;
        }

        base.Reset();
    }

    public void LateReset() {
        if(changeCameraMode) {
            if(cameraMode == CameraMode.CameraVoid) {
                audioManager.PreloadSong("Void");
                audioManager.PreloadSong("VoidHD");
            }
        }
    }

    public override void OnActivated() {
        if(!hasBeenActivated || !activateOnlyOnce) {
            // The facing direction comes from the current checkpoint's startLookingRightAfterReset
            // and is forced before the next landing is flagged as a crash.
            if(nextLandIsCrash) {
                if(gameWorldManager.GetCurrentCheckPoint().startLookingRightAfterReset) {
                    gameWorldManager.GetBorn().ForceDirection(MoveDirection.Right);
                } else {
                    gameWorldManager.GetBorn().ForceDirection(MoveDirection.Left);
                }
                gameWorldManager.GetBorn().NextLandIsCrash();
            }

            if(doLookAnimation) {
                gameWorldManager.GetBorn().DoLookAnimation();
            }

            // God mode forces object collisions to be ignored whatever ignoreObjectCollisions
            // says.
            gameWorldManager.GetBorn().SetIgnoreObjectCollisions(ignoreObjectCollisions || gameWorldManager.IsGodModeActivated());
            gameWorldManager.GetBorn().SetIgnoreTerrainCollisions(ignoreTerrainCollisions);
            if(activateAutoMove) {
                gameWorldManager.GetBorn().SetAutoMove(true, autoMoveDirection);
            }
            // Runs after the activate branch, so if both flags are set, auto-move ends up off.
            if(disactivateAutoMove) {
                gameWorldManager.GetBorn().SetAutoMove(false, MoveDirection.Stop);
            }
            // The mode is changed only on a real transition, so the song switch and the checkpoint
            // record below do not repeat when the camera is already in void mode.
            if(changeCameraMode && gameCamera.GetCameraMode() != cameraMode) {
                gameCamera.ChangeCameraMode(cameraMode, true);

                if(cameraMode == CameraMode.CameraVoid) {
                    // The void sprite is aligned to the x of the camera position of the screen
                    // that contains Born.
                    float voidScreenPosX = screenManager.CalculateScreenByPosition(gameWorldManager.GetBornPosition(), true).CalculateCamPos().x;
                    gameCamera.ResetVoidSpriteToPositionX(voidScreenPosX);
                    songBeforeTrigger = audioManager.GetSongName();
                    audioManager.PlaySong("Void", false);
                    checkPointWhenActivated = gameWorldManager.GetCurrentCheckPoint();
                }
            }
            // Applied whenever the camera is in void mode, even if this trigger did not switch it.
            if(gameCamera.GetCameraMode() == CameraMode.CameraVoid) {
                gameCamera.SetChaseSpeedEqualToBornMaxWalkSpeed(setChaseSpeedEqualToBornMaxWalkSpeed);
            }
            if(changeTimeScale) {
                Time.timeScale = timeScale;
            }

            if(manageGOsDeactivations) {
                for(int i=0;i<gosToDeactivate.Length;i++) {
                    gosToDeactivate[i].SetActive(false);
                }
            }
            

            hasBeenActivated = true;
        }
    }
}
