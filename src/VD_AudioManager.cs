/*
 * Controls sound effects, voices and one background song in a single scene-level manager that
 * UpdateAudio advances frame by frame. Components are registered into the Fx and Voice
 * dictionaries under a key made of the clip name plus the source GameObject's instance ID, and
 * every play, stop, pause and fade call looks them up by that key. Many requests only move a
 * component into a list: fade-in, fade-out, the voice play queue, or the on-screen or off-screen
 * loop lists. UpdateAudio then steps those lists using Time.deltaTime. Initialize must run before
 * anything else, because it creates every collection and fetches the camera, screen and world
 * managers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VD_AudioManager : VD_Manager
{
    /// <summary>
    /// Assigned in Awake, so it refers to the last instance that woke.
    /// </summary>
    public static VD_AudioManager Instance = null;

    /// <summary>
    /// Passed to VD_AudioSourceManager.Initialize as the size of its handler pool.
    /// </summary>
    public int initialNumOfHandlers = 75;

    // Noises from objects, thunders, characters...
    private Dictionary<string, VD_AudioComponent> Fx = null;
    /// <summary>
    /// Fx paused by PauseAllFxSounds; UnpauseAllFxSounds plays them again and empties the list.
    /// </summary>
    private List<VD_AudioComponent> pausedSounds = null;
    /// <summary>
    /// UpdateAudio raises each member's volume until it reaches the current Fx target, then drops
    /// it from the list.
    /// </summary>
    private List<VD_AudioComponent> fadeInFx = null;
    /// <summary>
    /// UpdateAudio lowers each member's volume and stops the member once it reaches 0.
    /// </summary>
    private List<VD_AudioComponent> fadeOutFx = null;
    /// <summary>
    /// Members are skipped by PauseAllFxSounds, StopAllFxSounds, FadeOutAllFxSounds and by the
    /// per-frame Fx volume refresh.
    /// </summary>
    private List<VD_AudioComponent> preventFromPausingFx = null; // Ex: Fx created by Quad
    /// <summary>
    /// When false, PlayFx and PlayVoice return at once without playing anything.
    /// </summary>
    private bool isPlayFxEnabled = true;
    /// <summary>
    /// Song fade rates, in volume units per second; at 0.2 a fade-in from 0 to 0.35 takes 1.75
    /// seconds.
    /// </summary>
    public float fadeOutSongSpeed = 0.3f;
    public float fadeInSongSpeed = 0.2f;
    /// <summary>
    /// Copied into the working volumes by Initialize unless mute is set.
    /// </summary>
    public float defaultFxVolume = 0.5f;
    public float defaultSongVolume = 0.5f;
    public float defaultVoicesVolume = 0.5f;
    /// <summary>
    /// Working volumes; the setters clamp them to the range 0 to 1.
    /// </summary>
    private float fxVolume = 0.5f;
    private float songVolume = 0.5f;
    private float voiceVolume = 0.5f;
    /// <summary>
    /// Read only in Initialize, where it zeroes all three working volumes.
    /// </summary>
    public bool mute = false;

    /// <summary>
    /// When true, PlaySong appends "HD" to the requested name, and currentSongName then holds that
    /// suffixed name.
    /// </summary>
    private bool mNewSongs = true;
    private VD_GameCamera   cam;
    private VD_ScreenManager screenM;
    private VD_GameWorldManager gameWorldManager;
    /// <summary>
    /// Multiplied into the working volume; with the defaults the song plays at 0.5 * 0.7 = 0.35.
    /// </summary>
    public float fxVolumeModifier = 1.0f;
    public float songVolumeModifier = 0.7f;
    public float voiceVolumeModifier = 0.7f;
    public float fadeInFxSpeed = 0.1f;
    public float fadeOutFxSpeed = 0.1f;
    public float fadeInVoiceSpeed = 0.1f;
    public float fadeOutVoiceSpeed = 0.1f;
    /// <summary>
    /// Fades and the voice ducking factor only advance in frames whose deltaTime is at or below
    /// this value; a longer frame skips every fade step for that frame.
    /// </summary>
    public float maxTimeToUpdateFades = 0.1f;

    private VD_AudioSourceManager audioSourceManager;

    // Music player
    private string currentSongName;
    /// <summary>
    /// The single active song component; it is normally also stored in loadedSongs.
    /// </summary>
    private VD_AudioComponent Song = null;
    /// <summary>
    /// Volume tracked by the song fade-out, starting from the song's volume when FadeOutSong was
    /// called.
    /// </summary>
    private float fadingOutSongVolume = 0.0f;
    private bool fadingOutSong = false;
    /// <summary>
    /// Volume tracked by the song fade-in; UpdateAudio clears fadingInSong when it reaches the
    /// target.
    /// </summary>
    private float fadingInSongVolume = 0.0f;
    private bool fadingInSong = false;

    /// <summary>
    /// When true, AssignToCurrentTVMode routes components to the gamepad.
    /// </summary>
    private bool noTvModeActivated = false;

    // Voices
    private Dictionary<string, VD_AudioComponent> Voice = null;
    private List<VD_AudioComponent> pausedVoice = null;
    private List<VD_AudioComponent> fadeInVoice = null;
    private List<VD_AudioComponent> fadeOutVoice = null;
    /// <summary>
    /// Voice keys that AboutToPlayAVoice fades out (when playing) or drops from the queue (when
    /// waiting) the next time a voice is requested.
    /// </summary>
    private List<string> voicesToFadeOutWhenAnotherIsPlayed = null;
    private List<VD_AudioComponent> preventFromPausingVoice = null; // Ex: Voice created by Quad
    /// <summary>
    /// FIFO queue of voice keys; UpdateAudio starts the head entry once currentVoice is idle.
    /// </summary>
    private List<string> voicePlayList = null;
    /// <summary>
    /// Last voice started from the queue; IsVoicePlaying and the Fx ducking read it.
    /// </summary>
    private VD_AudioComponent currentVoice = null;
    /// <summary>
    /// Keyed by the song name as used when it was loaded, so it holds the "HD" suffix where that
    /// applied.
    /// </summary>
    private Dictionary<string, VD_AudioComponent> loadedSongs = null;
    /// <summary>
    /// Loops requested while out of view; UpdateAudio starts each one once its source comes into
    /// view and moves it to insideScreenLoopsFxPlaying.
    /// </summary>
    private List<AudioComponentWithGameObject> outOfScreenLoopsFxPlaying = null;
    /// <summary>
    /// Loops playing in view; UpdateAudio fades each one out once its source leaves view and moves
    /// it back to outOfScreenLoopsFxPlaying.
    /// </summary>
    private List<AudioComponentWithGameObject> insideScreenLoopsFxPlaying = null;

    /// <summary>
    /// Set by the pause calls; fxPaused halts the Fx volume updates and voicePaused halts the voice
    /// queue and voice fades in UpdateAudio.
    /// </summary>
    private bool fxPaused = false;
	private bool songPaused = false;

    private bool voicePaused = false;
    /// <summary>
    /// Ducking factor applied to Fx volume; UpdateAudio moves it between minPlayingVoiceFXFactor
    /// while a queued voice plays and 1.0 otherwise.
    /// </summary>
    private float playingVoiceFXFactor = 1.0f;
    public float minPlayingVoiceFXFactor = 0.5f;

    /// <summary>
    /// Scratch list that lets RemoveUnusedLoadedSongs collect keys first and remove them
    /// afterwards, since loadedSongs cannot be changed while it is enumerated.
    /// </summary>
    private List<string> songsToRemove;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so rnd falls in [0, randomSize); the
    /// Fx entry at that enumeration position is played, and nothing plays if rnd is at or beyond
    /// Fx.Count.
    /// </summary>
    public void PlayRandomSound(int randomSize)
    {
        int rnd = UnityEngine.Random.Range(0, randomSize);

        int i = 0;
        foreach(KeyValuePair<string, VD_AudioComponent> entry in Fx)
        {
            // i is incremented before the test, so i - 1 is the zero-based position and the first
            // entry matches rnd 0.
            i++;
            if (i - 1 == rnd)
            {
                entry.Value.Play();
            }
        }
    }

    public bool IsPlayFXEnabled()
    {
        return isPlayFxEnabled;
    }

    public void EnablePlayFX()
    {
        isPlayFxEnabled = true;
    }

    public void DisablePlayFX()
    {
        isPlayFxEnabled = false;
    }

    public bool OldSongs()
    {
        return !mNewSongs;
    }

    /// <summary>
    /// Only acts when the mode actually changes; with a song known, it replays that song so it
    /// switches to the variant for the new mode.
    /// </summary>
    public void SetNewSongs(bool aNewSongs)
    {
        if (mNewSongs != aNewSongs)
        {
            mNewSongs = aNewSongs;
            if (currentSongName != string.Empty)
            {
                string nineName = currentSongName;
                // Removes the last two characters to get the plain name, e.g. "ForestHD" becomes
                // "Forest"; PlaySong then adds "HD" back if the new mode asks for it.
                if (nineName.Contains("HD"))
                {
                    nineName = nineName.Substring(0, nineName.Length - 2);
                }
                PlaySong(nineName, true);
            }
        }
    }

    /// <summary>
    /// Reapplies routing to every registered Fx and Voice and to the song, so a mode switch affects
    /// sounds that are already playing.
    /// </summary>
    public void SetNoTVMode(bool activated)
    { 
        noTvModeActivated = activated;

        foreach(KeyValuePair<string, VD_AudioComponent> entry in Fx)
        {
            if (entry.Value != null)
            {
                AssignToCurrentTVMode(entry.Value);
            }
        }

        foreach (KeyValuePair<string, VD_AudioComponent> entry in Voice)
        {
            if (entry.Value != null)
            {
                AssignToCurrentTVMode(entry.Value);
            }
        }

        AssignToCurrentTVMode(Song);
    }

    /// <summary>
    /// Null is ignored. The four palette clips on a GameObject named "PaletteGamepadSounds" always
    /// go to the gamepad whatever the mode; every other component follows noTvModeActivated.
    /// </summary>
    private void AssignToCurrentTVMode(VD_AudioComponent audioComponent)
    {
        if (audioComponent != null)
        {
            // Palette sounds are always assigned to gamepad
            if (audioComponent.clipName == "Open_colors" || audioComponent.clipName == "Close_colors" || audioComponent.clipName == "Borrar" || audioComponent.clipName == "Born_Paint")
            {
                if (audioComponent.name == "PaletteGamepadSounds")
                {
                    audioComponent.AssignToGamePad();
                    return;
                }
            }

            if (noTvModeActivated)
            {
                audioComponent.AssignToGamePad();
            }
            else
            {
                audioComponent.UnassignFromGamePad();
            }
        }
    }
	
	/// <summary>
	/// In new-songs mode, names of at least three characters lose their last two characters, e.g.
	/// "CaveHD" returns "Cave"; otherwise the stored name is returned unchanged.
	/// </summary>
	public string GetSongName()
	{
        if (mNewSongs && currentSongName.Length >= 3)
        {
            return currentSongName.Substring(0, currentSongName.Length - 2);
        }
        else
        {
            return currentSongName;
        }
	}

    /// <summary>
    /// Looks only in loadedSongs; on a miss it returns null and sets audioComponent to null.
    /// </summary>
    private UnityEngine.Object FindSongPrefab(string songName, out VD_AudioComponent audioComponent)
    {
        if (loadedSongs.ContainsKey(songName))
        {
            audioComponent = loadedSongs[songName];
            return loadedSongs[songName].gameObject;
        }

        audioComponent = null;
        return null;
    }

    /// <summary>
    /// Loads and instantiates "Song" + songName once, keeps it across scene loads and caches it; it
    /// does not play the song or assign a handler. The name is used exactly as passed, with no
    /// suffix added.
    /// </summary>
    public void PreloadSong(string songName)
    {
        // Song already preloaded
        VD_AudioComponent audioComponent;
        UnityEngine.Object tempObject = FindSongPrefab(songName, out audioComponent);

        if (tempObject == null)
        {
            tempObject = Resources.Load("Song" + songName);
            if (tempObject != null)
            {
                UnityEngine.Object tmp = UnityEngine.Object.Instantiate(tempObject,
                                                                        UnityEngine.Vector3.zero, Quaternion.identity);
                UnityEngine.GameObject tmpGO = (UnityEngine.GameObject)tmp;
                audioComponent = tmpGO.GetComponent<VD_AudioComponent>();

                UnityEngine.Object.DontDestroyOnLoad(tmp);

                if (!loadedSongs.ContainsKey(songName))
                {
                    loadedSongs[songName] = audioComponent;
                }
            }
        }
    }

    /// <summary>
    /// Has three paths: an empty name stops the song; a new name, or no song yet, swaps to the
    /// requested song; the current name fades the current song back in. In new-songs mode, "Forest"
    /// becomes the key "ForestHD" and the resource "SongForestHD".
    /// </summary>
    public void PlaySong(string songName, bool destroyOlderSong)
    {
        string oriSongName = songName;

        if(mNewSongs)
        {
            songName += "HD";
        }

		// Tested against the name as passed, so an empty request is not turned into "HD" and then
		// treated as a song.
		if(oriSongName.CompareTo(string.Empty)==0)
		{
            if (Song != null)
            {
                Song.Stop();
            }
		}
		else if(Song==null || currentSongName.CompareTo(songName)!=0)
		{
            UnityEngine.Object tempObject = null;
            UnityEngine.Object tmp = null;

            if (Song != null)
            {
                Song.Stop();
            }

            // Overwrites Song through the out parameter, with the cached component or with null.
            tmp = FindSongPrefab(songName, out Song);
			
			// Stored before loading, so currentSongName changes even when the resource is missing.
			currentSongName = songName;
			
			// Song not loaded from Resources, load it
			if(tmp == null)
			{
				tempObject = Resources.Load("Song" + songName);
				if(tempObject != null)
				{
                    tmp = UnityEngine.Object.Instantiate(tempObject,
                                                         UnityEngine.Vector3.zero, Quaternion.identity);
				}

                // Preloads the other variant, the plain name in new-songs mode or the HD name
                // otherwise, so a later SetNewSongs can find it in loadedSongs.
                if (mNewSongs)
                {
                    PreloadSong(oriSongName);
                }
                else
                {
                    PreloadSong(songName + "HD");
                }

                if (tmp != null)
                {
                    UnityEngine.GameObject tmpGO = (UnityEngine.GameObject)tmp;
                    Song = tmpGO.GetComponent<VD_AudioComponent>();
                }
			}
			
			// Song retrieved from Resources, then play it
			if(tmp != null)
			{
                // A handler is assigned each time a song is swapped in, whether it came from the
                // cache or was just loaded.
                audioSourceManager.AssignAudioSourceHandler(Song);

				UnityEngine.Object.DontDestroyOnLoad(tmp);
                if (!loadedSongs.ContainsKey(songName))
                {
                    loadedSongs[songName] = Song;
                }
				// Starting at volume 0 and calling FadeInSong lets UpdateAudio ramp the song up to
				// songVolume * songVolumeModifier.
				Song.Play();
				Song.SetVolume(0.0f);
				FadeInSong();
			}
			
			// Cancels any fade-out still running on the previous song.
			fadingOutSong = false;
		}
        else if (currentSongName.CompareTo(songName) == 0)
        {
            // Same song requested again: nothing is reloaded; FadeInSong starts it at 0 if it
            // stopped, or ramps it up from its current volume.
            currentSongName = songName;
            UnityEngine.Object.DontDestroyOnLoad(Song);
            FadeInSong();
        }
    }

    /// <summary>
    /// Restarts from the beginning with a fade-in; does nothing when no song is set.
    /// </summary>
    public void RestartSong()
    {
        if (Song != null)
        {
            Song.Stop();
            Song.Play();
            Song.SetVolume(0.0f);
            FadeInSong();
        }
    }

    public void SetSongPosition(float timePosition)
    {
        // Requires Song to be set.
        Song.SetPosition(timePosition);
    }

    public void PauseSong()
    {
        // Requires Song to be set; songPaused is not changed here.
        Song.Pause();
    }

    public void UnpauseSong(bool fadeIn)
    {
        // With fadeIn the song resumes silent and UpdateAudio ramps it up; without it the song
        // keeps its previous volume.
        Song.Play();

        if (fadeIn)
        {
            Song.SetVolume(0.0f);
            FadeInSong();
        }
    }

    // Use this method specifically before loading a level
    public void InitializeLevelVoices()
    {
        // Empties all voice state, then offers every VD_AudioComponent in the scene to AddVoice,
        // which keeps only those whose GameObject carries VD_Voice.
        Voice.Clear();
        fadeInVoice.Clear();
        fadeOutVoice.Clear();
        voicesToFadeOutWhenAnotherIsPlayed.Clear();
        voicePlayList.Clear();
        preventFromPausingVoice.Clear();
        pausedVoice.Clear();

        System.Object[] voiceObjects = UnityEngine.Object.FindObjectsOfType(typeof(VD_AudioComponent));
        VD_AudioComponent audioComponent;
        for (int i = 0; i < voiceObjects.Length; i++)
        {
            audioComponent = (VD_AudioComponent)voiceObjects[i];
            AddVoice(audioComponent);
        }
    }

    // Use this method specifically before loading a level
    public void InitializeLevelFx()
    {
        // Empties all Fx state, including both loop lists, then offers every scene
        // VD_AudioComponent to AddFx, which keeps only components of type Fx.
        Fx.Clear();
        fadeInFx.Clear();
        fadeOutFx.Clear();
        outOfScreenLoopsFxPlaying.Clear();
        insideScreenLoopsFxPlaying.Clear();
        preventFromPausingFx.Clear();
        pausedSounds.Clear();

        System.Object[] fxObjects = UnityEngine.Object.FindObjectsOfType(typeof(VD_AudioComponent));
        VD_AudioComponent audioComponent;
        for (int i = 0; i < fxObjects.Length; i++)
        {
            audioComponent = (VD_AudioComponent)fxObjects[i];
            AddFx(audioComponent);
        }
    }

    public void AddGameObjectVoice(UnityEngine.GameObject go)
    {
        // GetComponents looks only at this GameObject, not its children.
        VD_AudioComponent[] audioComponents = go.GetComponents<VD_AudioComponent>();
        foreach (VD_AudioComponent audioComponent in audioComponents)
        {
            AddVoice(audioComponent);
        }
    }

    public void RemoveGameObjectVoice(UnityEngine.GameObject go)
    {
        // Removal computes the same key as registration, so the GameObject must still be the one
        // the voices were added under.
        VD_AudioComponent[] audioComponents = go.GetComponents<VD_AudioComponent>();
        foreach (VD_AudioComponent audioComponent in audioComponents)
        {
            RemoveVoice(audioComponent);
        }
    }

    public void AddGameObjectFx(UnityEngine.GameObject go)
    {
        // Same as AddGameObjectVoice but for Fx; components that are not of type Fx are ignored by
        // AddFx.
        VD_AudioComponent[] audioComponents = go.GetComponents<VD_AudioComponent>();
        foreach (VD_AudioComponent audioComponent in audioComponents)
        {
            AddFx(audioComponent);
        }
    }

    public void RemoveGameObjectFx(UnityEngine.GameObject go)
    {
        // Logic pieces are removed under their separate Fx GameObject key, as AddFx registered
        // them.
        VD_AudioComponent[] audioComponents = go.GetComponents<VD_AudioComponent>();
        foreach (VD_AudioComponent audioComponent in audioComponents)
        {
            RemoveFx(audioComponent);
        }
    }

    /// <summary>
    /// A component counts as a voice when its GameObject has a VD_Voice component.
    /// </summary>
    private bool IsVoice(VD_AudioComponent audioComponent)
    {
        return audioComponent.gameObject.GetComponent<VD_Voice>() != null;
    }

    /// <summary>
    /// Matches by clip name against the current song; false while no song is set.
    /// </summary>
    private bool IsSong(VD_AudioComponent audioComponent)
    {
        if (Song != null)
        {
            return audioComponent.clipName.CompareTo(Song.clipName) == 0;
        }

        return false;
    }

    /// <summary>
    /// Only the first component for a given clip and GameObject is registered; later duplicates are
    /// ignored and get no handler or routing.
    /// </summary>
    private void AddVoice(VD_AudioComponent audioComponent)
    {
        if (IsVoice(audioComponent))
        {
            string voicename = GetVoiceName(audioComponent.clipName, audioComponent.gameObject);

            if (!Voice.ContainsKey(voicename))
            {
                Voice.Add(voicename, audioComponent);
                audioSourceManager.AssignAudioSourceHandler(audioComponent);
                AssignToCurrentTVMode(audioComponent);
            }
        }
    }

    /// <summary>
    /// Releases the handler and removes the key from the dictionary, both voice fade lists, the
    /// pending fade-out list and the queue.
    /// </summary>
    private void RemoveVoice(VD_AudioComponent audioComponent)
    {
        if (IsVoice(audioComponent))
        {
            audioComponent.ReleaseHandler();

            Voice.Remove(GetVoiceName(audioComponent.clipName, audioComponent.gameObject));
            fadeInVoice.Remove(audioComponent);
            fadeOutVoice.Remove(audioComponent);
            voicesToFadeOutWhenAnotherIsPlayed.Remove(GetVoiceName(audioComponent.clipName, audioComponent.gameObject));
            voicePlayList.Remove(GetVoiceName(audioComponent.clipName, audioComponent.gameObject));
        }
    }

    /// <summary>
    /// Components of any other audioType are ignored. Logic pieces are keyed by
    /// logic.GetFxGameObject() rather than their own GameObject, so PlayFx and StopFx callers must
    /// pass that object. Other components are skipped when their clip matches the current song or
    /// they are voices.
    /// </summary>
    private void AddFx(VD_AudioComponent audioComponent)
    {
        if (audioComponent.audioType == AudioType.Fx)
        {
            VD_Logic logic = audioComponent.GetComponent<VD_Logic>();
            string fxname;

            if (logic != null)
            {
                // If it is a logic piece, add the fx under its separated gameobject
                fxname = GetFxName(audioComponent.clipName, logic.GetFxGameObject());
                if (!Fx.ContainsKey(fxname))
                {
                    Fx.Add(fxname, audioComponent);
                    audioSourceManager.AssignAudioSourceHandler(audioComponent);
                    AssignToCurrentTVMode(audioComponent);
                }
            }
            else
            {
                if (!IsSong(audioComponent) && !IsVoice(audioComponent))
                {
                    fxname = GetFxName(audioComponent.clipName, audioComponent.gameObject);
                    // If it isn't a song or voice, add the clip to the fx system
                    if (!Fx.ContainsKey(fxname))
                    {
                        Fx.Add(fxname, audioComponent);
                        audioSourceManager.AssignAudioSourceHandler(audioComponent);
                        AssignToCurrentTVMode(audioComponent);
                    }
                }
            }
        }
    }

    private void RemoveFx(VD_AudioComponent audioComponent)
    {
        // There is no audioType check here; the key is rebuilt the same way as in AddFx so the
        // matching entry is removed.
        VD_Logic logic = audioComponent.GetComponent<VD_Logic>();
        if (logic != null)
        {
            Fx.Remove(GetFxName(audioComponent.clipName, logic.GetFxGameObject()));
            audioComponent.ReleaseHandler();
        }
        else
        {
            if (!IsSong(audioComponent))
            {
                Fx.Remove(GetFxName(audioComponent.clipName, audioComponent.gameObject));
                audioComponent.ReleaseHandler();
            }
        }
    }

    private string GetFxName(string fxname, UnityEngine.GameObject gameObjectWhereFxComesFrom)
    {
        // Appends the instance ID to the clip name, e.g. "Thunder" on an object with ID -1234
        // gives "Thunder-1234"; Unity instance IDs can be negative.
        return fxname + gameObjectWhereFxComesFrom.GetInstanceID().ToString();
    }

    private string GetVoiceName(string voicename, UnityEngine.GameObject gameObjectWhereVoiceComesFrom)
    {
        // Uses the same key format as GetFxName, so both kinds of key can be built by either
        // helper.
        return voicename + gameObjectWhereVoiceComesFrom.GetInstanceID().ToString();
    }
	
	// Gets if a fx computed at the end of turn should be played because it is near the screen in which camera will be
	private bool IsAtCameraScreen(UnityEngine.GameObject gameObjectWhereFxComesFrom)
	{
        // A missing source object or current screen counts as not visible.
        if (gameObjectWhereFxComesFrom == null || screenM.GetCurrentScreen() == null)
		{
			return false;
		}
		
		// While the camera moves between screens, a source on either the current or the previous
		// screen counts as visible.
		if(cam.IsTransitioning())
		{
			return IsOnSameScreen(screenM.GetCurrentScreen(), gameObjectWhereFxComesFrom.transform.position) || 
					IsOnSameScreen(screenM.GetLastScreen(), gameObjectWhereFxComesFrom.transform.position);
		}
		else
		{
			return IsOnSameScreen(screenM.GetCurrentScreen(), gameObjectWhereFxComesFrom.transform.position);
		}
	}

    /// <summary>
    /// True when the position lies in the screen's quad widened by its added sides, or when the
    /// screen computed for that position has the same id.
    /// </summary>
    private bool IsOnSameScreen(VD_Screen screen, UnityEngine.Vector3 position)
    {
        return (screen.quadWithAddedSides.IsPointInsideQuad(position) ||
                screenM.CalculateScreenByPosition(position, true).id == screen.id);
    }
	
	// Gets if a fx computed at the end of turn should be played because it is near position of camera
	private bool IsCloseToCamera(UnityEngine.GameObject gameObjectWhereFxComesFrom)
	{
        // Only the horizontal distance matters: with screenWidthFactorInPixels at 1000, sources
        // within 700 units of the camera's x count as close.
        if (gameObjectWhereFxComesFrom != null)
		{
			return UnityEngine.Mathf.Abs(gameObjectWhereFxComesFrom.transform.position.x - cam.transform.position.x) <= screenM.screenWidthFactorInPixels * 0.7f;
		}
		else
		{
			return false;
		}
	}

    // Voice related methods

    public bool IsVoiceInQueue(string voicename, UnityEngine.GameObject gameObjectWhereVoiceComesFrom)
    {
        // The key has the same format as a voice key, so the queue can be searched with it.
        string name = GetFxName(voicename, gameObjectWhereVoiceComesFrom);
        return voicePlayList.Contains(name);
    }

    public bool IsVoicePlaying(string voicename, UnityEngine.GameObject gameObjectWhereVoiceComesFrom)
    {
        // Reports the registered component's own state; a voice that is only queued returns false.
        string name = GetFxName(voicename, gameObjectWhereVoiceComesFrom);
        if (Voice.ContainsKey(name) && Voice[name] != null)
        {
            return Voice[name].IsPlaying();
        }
        return false;
    }

    // Fx related methods

    public bool IsFxPlaying(string fxname, UnityEngine.GameObject gameObjectWhereFxComesFrom)
    {
        string name = GetFxName(fxname, gameObjectWhereFxComesFrom);
        if (Fx.ContainsKey(name) && Fx[name] != null)
        {
            // A loop parked off-screen also counts as playing, so callers do not re-request a
            // deferred loop.
            return Fx[name].IsPlaying() || OutOfScreenFxContains(name);
        }
        return false;
    }

    public void PreventVoiceFromPausing(string voicename, UnityEngine.GameObject gameObjectWhereVoiceComesFrom)
    {
        // Marks a registered voice so that the pause, stop-all and fade-all calls leave it alone;
        // unknown keys are ignored.
        string name = GetVoiceName(voicename, gameObjectWhereVoiceComesFrom);
        if (Voice.ContainsKey(name) && Voice[name] != null)
        {
            if (!preventFromPausingVoice.Contains(Voice[name]))
            {
                preventFromPausingVoice.Add(Voice[name]);
            }
        }
    }

    public void PreventFxFromPausing(string fxname, UnityEngine.GameObject gameObjectWhereFxComesFrom)
    {
        // Marks a registered Fx so that the pause, stop-all, fade-all and per-frame volume refresh
        // calls leave it alone.
        string name = GetFxName(fxname, gameObjectWhereFxComesFrom);
        if (Fx.ContainsKey(name) && Fx[name] != null)
        {
            if (!preventFromPausingFx.Contains(Fx[name]))
            {
                preventFromPausingFx.Add(Fx[name]);
            }
        }
    }

    public void PlayVoice(string voicename, UnityEngine.GameObject gameObjectWhereVoiceComesFrom)
    {
        // Uses the voice queue by default, so the voice waits for the current one to finish.
        PlayVoice(voicename, gameObjectWhereVoiceComesFrom, false);
    }

    /// <summary>
    /// For each flagged key, a playing voice is moved into fadeOutVoice and a waiting one has its
    /// first queue entry removed; the flags are then cleared. Voice[key] is indexed directly, so
    /// every flagged key must still be registered, which RemoveVoice ensures by removing it from
    /// this list too.
    /// </summary>
    public void AboutToPlayAVoice()
    {
        // The voice list should be played in order, and each sentence will start playing when the previous one finishes.
        if (voicesToFadeOutWhenAnotherIsPlayed.Count > 0)
        {
            for (int i = 0; i < voicesToFadeOutWhenAnotherIsPlayed.Count; i++)
            {
                // Check if the sentence to fade out is currently being played
                // Add it to the list of sentences to fade out, and remove it from the list of sentences to fade in
                if (Voice[voicesToFadeOutWhenAnotherIsPlayed[i]].IsPlaying())
                {
                    fadeOutVoice.Add(Voice[voicesToFadeOutWhenAnotherIsPlayed[i]]);
                    fadeInVoice.Remove(Voice[voicesToFadeOutWhenAnotherIsPlayed[i]]);
                }
                else // Check if the sentence to fade out is in the voice play list so that it removes it to avoid unexpected sounds
                {
                    bool voicefound = false;
                    // Stops at the first matching entry, so a key queued twice loses only one
                    // entry here.
                    for (int j = 0; j < voicePlayList.Count && voicefound == false; j++)
                    {
                        if (voicePlayList[j].CompareTo(voicesToFadeOutWhenAnotherIsPlayed[i]) == 0)
                        {
                            voicePlayList.RemoveAt(j);
                            voicefound = true;
                        }
                    }
                }
            }

            voicesToFadeOutWhenAnotherIsPlayed.Clear();
        }
    }
    
    /// <summary>
    /// With ignoreVoiceList the voice starts at once at full voice volume without becoming
    /// currentVoice, so it does not duck Fx; otherwise its key is queued once. A voice that is
    /// already playing is not restarted.
    /// </summary>
    public void PlayVoice(string voicename, UnityEngine.GameObject gameObjectWhereVoiceComesFrom, bool ignoreVoiceList)
    {
        if (gameWorldManager.IsLoadingAnotherLevel() || !isPlayFxEnabled)
		{
			return;
		}
		
        string name = GetVoiceName(voicename, gameObjectWhereVoiceComesFrom);

        if (Voice.ContainsKey(name) && Voice[name] != null)
        {
            if (Voice.ContainsKey(name) && Voice[name] != null)
            {
                // If it was about to fade out because a new voice sound should be played, cancel it
                if (fadeOutVoice.Contains(Voice[name]))
                {
                    fadeOutVoice.Remove(Voice[name]);
                    fadeInVoice.Add(Voice[name]);
                }

                // Flagged voices are handled before this voice is started or queued.
                AboutToPlayAVoice();

                if (!Voice[name].IsPlaying())
                {
                    if (ignoreVoiceList)
                    {
                        Voice[name].Play();
                        Voice[name].SetVolume(voiceVolume * voiceVolumeModifier);
                    }
                    else
                    {
                        if (!voicePlayList.Contains(name))
                        {
                            voicePlayList.Add(name);
                        }
                    }
                }
            }
        }
    }

    public bool PlayFx(string fxname, UnityEngine.GameObject gameObjectWhereFxComesFrom)
    {
        // Applies position checks and no fade-in.
        return PlayFx(fxname, gameObjectWhereFxComesFrom, false, false);
    }

    public bool PlayFx(string fxname, UnityEngine.GameObject gameObjectWhereFxComesFrom, bool ignorePosition)
    {
        return PlayFx(fxname, gameObjectWhereFxComesFrom, ignorePosition, false);
    }

    /// <summary>
    /// Returns true only when the source was close enough, or ignorePosition was set, and
    /// PlayFxIfIsClose ran; an unknown key or a deferred loop returns false.
    /// </summary>
    public bool PlayFx(string fxname, UnityEngine.GameObject gameObjectWhereFxComesFrom, bool ignorePosition, bool fadeIn)
    {
        // Special case
        if (noTvModeActivated)
        {
            // In no-TV mode the palette clips from "PaletteGamepadSounds" are not played here and
            // the call returns false.
            if (fxname == "Open_colors" || fxname == "Close_colors" || fxname == "Borrar" || fxname == "Born_Paint")
            {
                if (gameObjectWhereFxComesFrom.name == "PaletteGamepadSounds")
                {
                    return false;
                }
            }
        }

        if (gameWorldManager.IsLoadingAnotherLevel() || !isPlayFxEnabled)
        {
            return false;
        }
    
		bool isLoop;
		bool fxPlayed = false;
        string name = GetFxName(fxname, gameObjectWhereFxComesFrom);

        if (isPlayFxEnabled && Fx.ContainsKey(name) && Fx[name] != null)
        {
            isLoop = Fx[name].isLoop;
			// A loop already waiting off-screen is not requested again; UpdateAudio will start it.
			if(!isLoop || !OutOfScreenFxContains(name))
			{
                fxPlayed = PlayFxIfIsClose(name, fxname, gameObjectWhereFxComesFrom, ignorePosition, fadeIn);
				
				if(!fxPlayed)
				{
					// Mark loop to be played for the next camera translation
					if(isLoop)
					{
                        AudioComponentWithGameObject audioComponent;
                        audioComponent = new AudioComponentWithGameObject();
                        audioComponent.gameObjectWhereFxComesFrom = gameObjectWhereFxComesFrom;
                        audioComponent.fadeInFx = fadeIn;
                        audioComponent.fxName = fxname;
						audioComponent.name = name;
						
						if(!outOfScreenLoopsFxPlaying.Contains(audioComponent))
						{
							outOfScreenLoopsFxPlaying.Add(audioComponent);
						}
					}
				}
				else
				{
					// On-screen loops are tracked so UpdateAudio can fade them out when they leave
					// view; loops played with ignorePosition are not tracked and keep playing
					// wherever the camera goes.
					if(isLoop && !ignorePosition)
					{
                        AudioComponentWithGameObject audioComponent;
                        audioComponent = new AudioComponentWithGameObject();
                        audioComponent.gameObjectWhereFxComesFrom = gameObjectWhereFxComesFrom;
                        audioComponent.fadeInFx = fadeIn;
                        audioComponent.fxName = fxname;
                        audioComponent.name = name;
						if(!insideScreenLoopsFxPlaying.Contains(audioComponent))
						{
							insideScreenLoopsFxPlaying.Add(audioComponent);
						}
					}
				}
			}
        }

        return fxPlayed;
    }
	
	/// <summary>
	/// Linear search of the parked loops by key; stops at the first match.
	/// </summary>
	private bool OutOfScreenFxContains(string name)
	{
        bool found = false;

        for (int i = 0; i < outOfScreenLoopsFxPlaying.Count && found == false; i++)
        {
            found = (outOfScreenLoopsFxPlaying[i].name.CompareTo(name) == 0);
        }

        return found;
    }

    /// <summary>
    /// Returns true when ignorePosition is set or the camera mode is neither CameraNormal nor
    /// CameraVoid; otherwise the screen test or the distance test decides.
    /// </summary>
    private bool IsFxClose(UnityEngine.GameObject gameObjectWhereFxComesFrom, bool ignorePosition)
    {
        bool isClose = true;

        if (!ignorePosition)
        {
            if (cam.GetCameraMode() == CameraMode.CameraNormal)
            {
                isClose = IsAtCameraScreen(gameObjectWhereFxComesFrom);
            }
            else if (cam.GetCameraMode() == CameraMode.CameraVoid)
            {
                isClose = IsCloseToCamera(gameObjectWhereFxComesFrom);
            }
        }

        return isClose;
    }

    /// <summary>
    /// Returns the closeness result even when nothing was started, e.g. for a loop already playing.
    /// A pending fade-out is cancelled, with a hard stop unless fading in; then the sound plays
    /// when idle or when it was fading out.
    /// </summary>
    private bool PlayFxIfIsClose(string name, string fxname, UnityEngine.GameObject gameObjectWhereFxComesFrom, bool ignorePosition, bool fadeIn)
    {
        bool fxRepeated = false;
        bool fxPlayed = IsFxClose(gameObjectWhereFxComesFrom, ignorePosition);
        

        if (fxPlayed && Fx.ContainsKey(name) && Fx[name] != null)
        {
            if (fadeOutFx.Contains(Fx[name]))
            {
                if (!fadeIn)
                {
                    Fx[name].Stop();
                }

                fadeOutFx.Remove(Fx[name]);
                fxRepeated = true;
            }

            // Non-loops are stopped first so a repeat request starts them again from the
            // beginning.
            if (!Fx[name].isLoop)
            {
                Fx[name].Stop();
            }

            if (!Fx[name].IsPlaying() || fxRepeated)
            {
                Fx[name].Play();

                // When reversing a fade-out, the volume is left as is so the fade-in continues
                // from there; otherwise it starts from 0.
                if (fadeIn)
                {
                    if (!fxRepeated)
                    {
                        Fx[name].SetVolume(0.0f);
                    }

                    // Removing before adding keeps a single entry in fadeInFx.
                    fadeInFx.Remove(Fx[name]);
                    fadeInFx.Add(Fx[name]);

                    fadeOutFx.Remove(Fx[name]);
                }
                else
                {
                    // Applies the ducked volume directly, e.g. 0.5 * 0.5 * 1.0 = 0.25 while a
                    // voice has the factor at its minimum.
                    Fx[name].SetVolume(fxVolume * playingVoiceFXFactor * fxVolumeModifier);
                }
            }
        }

        return fxPlayed;
    }

    // Should stop all Fx identifed by its sound name

    public void StopVoice(string voicename, UnityEngine.GameObject gameObjectWhereVoiceComesFrom)
    {
        // Stops immediately, without a fade.
        StopVoice(voicename, gameObjectWhereVoiceComesFrom, false);
    }

    /// <summary>
    /// A playing voice that is not already fading out is dropped from the pending fade-out list and
    /// then faded or stopped. Otherwise every queue entry with this key is removed.
    /// </summary>
    public void StopVoice(string voicename, UnityEngine.GameObject gameObjectWhereVoiceComesFrom, bool fadeOut)
    {
        string name = GetVoiceName(voicename, gameObjectWhereVoiceComesFrom);

        // If the voice we want to stop has already started playing, just stop it, and remove it from fade out list
        if (Voice.ContainsKey(name) && Voice[name] != null && Voice[name].IsPlaying() && !fadeOutVoice.Contains(Voice[name]))
        {
            voicesToFadeOutWhenAnotherIsPlayed.Remove(name);
                
            if (fadeOut)
            {
                fadeOutVoice.Add(Voice[name]);
                fadeInVoice.Remove(Voice[name]);
            }
            else
            {
                Voice[name].Stop();
            }
        }
        else // If it is in the play list, so that a sentence starts to play after the previous has finished, remove it from the list
        {
            for (int i = 0; i < voicePlayList.Count; i++)
            {
                if (voicePlayList[i].CompareTo(name) == 0)
                {
                    voicePlayList.RemoveAt(i);
                    // Stepping back compensates for RemoveAt shifting the next entry into index i.
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Flags a voice only while it is playing or queued, and only when it is neither flagged
    /// already nor fading out.
    /// </summary>
    public void FadeOutWhenAnotherVoiceIsPlayed(string voicename, UnityEngine.GameObject gameObjectWhereVoiceComesFrom)
    {
        string name = GetVoiceName(voicename, gameObjectWhereVoiceComesFrom);

        if (Voice.ContainsKey(name) && Voice[name] != null)
        {
            if (Voice[name].IsPlaying() || voicePlayList.Contains(name))
            {
                if (!voicesToFadeOutWhenAnotherIsPlayed.Contains(name) && !fadeOutVoice.Contains(Voice[name]))
                {
                    voicesToFadeOutWhenAnotherIsPlayed.Add(name);
                }
            }
        }
    }

    public void StopFx(string fxname, UnityEngine.GameObject gameObjectWhereFxComesFrom)
    {
        // Stops immediately and drops the loop from both loop lists.
        StopFx(fxname, gameObjectWhereFxComesFrom, false);
    }

    /// <summary>
    /// When the loop lists are kept because fadeOut is set, UpdateAudio moves the entry between
    /// them itself after its own fadeOut call.
    /// </summary>
    public void StopFx(string fxname, UnityEngine.GameObject gameObjectWhereFxComesFrom, bool fadeOut)
    {
        string name = GetFxName(fxname, gameObjectWhereFxComesFrom);

        if (Fx.ContainsKey(name) && Fx[name] != null && Fx[name].IsPlaying() && !fadeOutFx.Contains(Fx[name]))
        {
            if (fadeOut)
            {
                fadeOutFx.Add(Fx[name]);
                fadeInFx.Remove(Fx[name]);
            }
            else
            {
                Fx[name].Stop();
            }
        }

        if (!fadeOut)
        {
            // If fade out is enable, we will leave the fx sound to be checked again
            // If we remove it to play it at the next camera translation, it will need to play again anyway
            for (int i = 0; i < outOfScreenLoopsFxPlaying.Count; i++)
            {
                if (outOfScreenLoopsFxPlaying[i].name.CompareTo(name) == 0)
                {
                    outOfScreenLoopsFxPlaying.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < insideScreenLoopsFxPlaying.Count; i++)
            {
                if (insideScreenLoopsFxPlaying[i].name.CompareTo(name) == 0)
                {
                    insideScreenLoopsFxPlaying.RemoveAt(i);
                    i--;
                }
            }
        }
    }
	
	/// <summary>
	/// Every collection used by the other methods is created here, so nothing else may run first.
	/// Volumes come from the defaults, or are 0 when mute is set.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

        audioSourceManager = new VD_AudioSourceManager();
        gameWorldManager = VD_GameWorldManager.Instance;
        audioSourceManager.Initialize(VD_TextManager.Instance, this, gameWorldManager, initialNumOfHandlers);

        currentSongName = string.Empty;
        // With Song still null this only clears the song fade flags.
        StopSong();

        songsToRemove = new List<string>();

        Fx = new Dictionary<string, VD_AudioComponent>();
        pausedSounds = new List<VD_AudioComponent>();
        fadeInFx = new List<VD_AudioComponent>();
        fadeOutFx = new List<VD_AudioComponent>();
        preventFromPausingFx = new List<VD_AudioComponent>();

        Voice = new Dictionary<string, VD_AudioComponent>();
        pausedVoice = new List<VD_AudioComponent>();
        fadeInVoice = new List<VD_AudioComponent>();
        fadeOutVoice = new List<VD_AudioComponent>();
        voicesToFadeOutWhenAnotherIsPlayed = new List<string>();
        preventFromPausingVoice = new List<VD_AudioComponent>();
        voicePlayList = new List<string>();

        loadedSongs = new Dictionary<string, VD_AudioComponent>();
        outOfScreenLoopsFxPlaying = new List<AudioComponentWithGameObject>();
        insideScreenLoopsFxPlaying = new List<AudioComponentWithGameObject>();

        cam = VD_GameCamera.Instance;
        screenM = VD_ScreenManager.Instance;
		
		fadingOutSong = false;
		fadingInSong = false;
		
        playingVoiceFXFactor = 1.0f;

        if (mute)
        {
            fxVolume = 0.0f;
            songVolume = 0.0f;
            voiceVolume = 0.0f;
        }
        else
        {
            fxVolume = defaultFxVolume;
            songVolume = defaultSongVolume;
            voiceVolume = defaultVoicesVolume;
        }
    }

	/// <summary>
	/// Re-enables playback, stops all Fx and voices except protected ones, and clears the pause
	/// flags without resuming anything; the song is not touched.
	/// </summary>
	public void Reset()
	{
		EnablePlayFX();
		StopAllVoiceAndFx();
        fxPaused = false;
        voicePaused = false;
        songPaused = false;
    }
	
    /// <summary>
    /// songPaused is only set when a song exists.
    /// </summary>
    public void Pause()
    {
        PauseAllFxSounds();
        PauseAllVoiceSounds();

        if (Song != null)
        {
            Song.Pause();
			songPaused = true;
        }
    }

    /// <summary>
    /// The song resumes through FadeInSong, which starts it at 0 when it isn't playing and ramps it
    /// up.
    /// </summary>
    public void Unpause()
    {
        UnpauseAllFxSounds();
        UnpauseAllVoiceSounds();

        if (Song != null)
        {
            FadeInSong();
			songPaused = false;
        }
    }

	public bool IsSongPaused()
	{
		return songPaused;
	}

	public void StopAllVoiceAndFx()
	{
		StopAllVoiceSounds();
		StopAllFxSounds();
	}

    public void EndLevel()
    {
        // The song survives level changes unless the world manager forces silence between loads.
        if (gameWorldManager.forceNoSoundsBetweenLoads == true && Song != null)
        {
            Song.Stop();
        }
 
        // Runs before the dictionaries are cleared, because the stop calls walk them.
        StopAllVoiceAndFx();
        Voice.Clear();
        Fx.Clear();
        pausedSounds.Clear();
        pausedVoice.Clear();
        fadeInFx.Clear();
        fadeInVoice.Clear();
        fadeOutFx.Clear();
        fadeOutVoice.Clear();
        insideScreenLoopsFxPlaying.Clear();
        outOfScreenLoopsFxPlaying.Clear();
        voicesToFadeOutWhenAnotherIsPlayed.Clear();
        preventFromPausingFx.Clear();
        preventFromPausingVoice.Clear();
        // Keeps only the current song's two variants loaded.
        RemoveUnusedLoadedSongs();
        // Releases the pooled handlers held by Fx and voice clips; song handlers are left alone.
        audioSourceManager.ClearAllAssignedClipsOfType(AudioType.Fx);
        audioSourceManager.ClearAllAssignedClipsOfType(AudioType.Voice);
    }

    /// <summary>
    /// Destroys every cached song except the plain and HD variants of the current one; e.g. in
    /// new-songs mode with currentSongName "ForestHD", both "Forest" and "ForestHD" stay. Entries
    /// whose object was destroyed compare equal to null under Unity's == and are dropped too.
    /// </summary>
    private void RemoveUnusedLoadedSongs()
    {
        string currentSong = string.Empty;
        string currentSongHD = string.Empty;
        songsToRemove.Clear();

        // With no current song both names stay empty, so every entry with a non-empty key is
        // removed.
        if (currentSongName != string.Empty)
        {
            if (mNewSongs)
            {
                currentSong = currentSongName.Substring(0, currentSongName.Length - 2);
                currentSongHD = currentSongName;
            }
            else
            {
                currentSong = currentSongName;
                currentSongHD = currentSongName + "HD";
            }
        }

        // Init list of songs to clear
        foreach (KeyValuePair<string, VD_AudioComponent> entry in loadedSongs)
        {
            if (entry.Value == null || (entry.Key.CompareTo(currentSong) != 0 && entry.Key.CompareTo(currentSongHD) != 0))
            {
                songsToRemove.Add(entry.Key);
            }
        }

        for (int i = 0; i < songsToRemove.Count; i++)
        {
            // The handler is released before the GameObject is destroyed.
            VD_AudioComponent audioComponent = loadedSongs[songsToRemove[i]];
            if (audioComponent != null)
            {
                audioComponent.ReleaseHandler();
            }

            loadedSongs.Remove(songsToRemove[i]);

            if (audioComponent != null)
            {
                UnityEngine.Object.DestroyImmediate(audioComponent.gameObject);
            }
        }
    }

	/// <summary>
	/// Returns at once until canStartUpdating is set. In order, each frame it moves loops in and
	/// out of view, steps the song fades, advances the voice queue and voice fades, updates the
	/// ducking factor, and then refreshes and fades Fx volumes.
	/// </summary>
	public void UpdateAudio()
	{
        if (!canStartUpdating)
        {
            return;
        }

        // Play loops if camera returns to the screen where their Quads are placed
        if (!gameWorldManager.IsLoadingAnotherLevel())
        {
            for (int i = 0; i < outOfScreenLoopsFxPlaying.Count; i++)
            {
                // Closeness is rechecked each frame; a loop that starts is moved to the in-view
                // list and i steps back to account for the removal.
                if (PlayFxIfIsClose(outOfScreenLoopsFxPlaying[i].name, outOfScreenLoopsFxPlaying[i].fxName, outOfScreenLoopsFxPlaying[i].gameObjectWhereFxComesFrom, false, outOfScreenLoopsFxPlaying[i].fadeInFx))
                {
                    insideScreenLoopsFxPlaying.Add(outOfScreenLoopsFxPlaying[i]);
                    outOfScreenLoopsFxPlaying.RemoveAt(i);
                    i--;
                }
            }

            // If a loop is playing and player left the screen where this quad is placed, stop it and play it when player returns
            for (int i = 0; i < insideScreenLoopsFxPlaying.Count; i++)
            {
                if (!IsFxClose(insideScreenLoopsFxPlaying[i].gameObjectWhereFxComesFrom, false))
                {
                    // Fades the loop out while keeping the lists untouched inside StopFx; this
                    // loop moves the entry to the parked list itself.
                    StopFx(insideScreenLoopsFxPlaying[i].fxName, insideScreenLoopsFxPlaying[i].gameObjectWhereFxComesFrom, true);
                    outOfScreenLoopsFxPlaying.Add(insideScreenLoopsFxPlaying[i]);
                    insideScreenLoopsFxPlaying.RemoveAt(i);
                    i--;
                }
            }
        }

        // TIME IN SECONDS where it is accepted to fade out / fade in volumes, depending on alive times of this device
        // This block fixes that on devices with CPU issues, bursts are heard on camera translations or level load
        // We prevent that fading songs due to so much delta time, we slow down the fade of song volumes to sound better
        if (Time.deltaTime <= maxTimeToUpdateFades)
        {
            // Fadeout song
            if ((fadingOutSong) && (Song != null) && (Song.IsPlaying()) )
            {
                // The song is paused rather than stopped at 0, so a later fade-in resumes it.
                fadingOutSongVolume -= (Time.deltaTime * fadeOutSongSpeed);
                Song.SetVolume(fadingOutSongVolume);

                if (Song.GetVolume() <= 0.0f)
                {
                    Song.SetVolume(0.0f);
                    Song.Pause();
                    fadingOutSong = false;
                }
            }

            /////////////////////////////////////////////////////////////////////////////////////////

            // Fadein song
            if ((fadingInSong) && (Song != null))
            {
                // Ramps toward songVolume * songVolumeModifier; at the defaults, with deltaTime
                // 0.02, each frame adds 0.004 and reaching 0.35 takes about 88 frames.
                fadingInSongVolume += (Time.deltaTime * fadeInSongSpeed);
                Song.SetVolume(fadingInSongVolume);

                if (Song.GetVolume() >= songVolume * songVolumeModifier)
                {
                    fadingInSong = false;
                    Song.SetVolume(songVolume * songVolumeModifier);
                }
            }

            /////////////////////////////////////////////////////////////////
            if (!voicePaused && !gameWorldManager.IsLoadingAnotherLevel())
            {
                // After voice played ends, stop current voice reference to be used for next voice
                if(currentVoice == null || (!currentVoice.IsPlaying()) )
                {
                    // The queue only advances when currentVoice is missing or finished; voices
                    // started with ignoreVoiceList do not hold it back.
                    if (voicePlayList.Count > 0)
                    {
                        currentVoice = Voice[voicePlayList[0]];
                        Voice[voicePlayList[0]].Play();
                        Voice[voicePlayList[0]].SetVolume(voiceVolume * voiceVolumeModifier);
                        voicePlayList.RemoveAt(0);
                    }
                }

                for (int i = 0; i < fadeInVoice.Count; i++ )
                {
                    // Fades toward voiceVolume * voiceVolumeModifier, then pins the volume there
                    // and drops the voice from the list.
                    fadeInVoice[i].SetVolume(fadeInVoice[i].GetVolume() + Time.deltaTime * fadeInVoiceSpeed);
                    if (fadeInVoice[i].GetVolume() >= voiceVolume * voiceVolumeModifier)
                    {
                        fadeInVoice[i].SetVolume(voiceVolume * voiceVolumeModifier);
                        fadeInVoice.RemoveAt(i);
                        i--;
                    }
                }

                for (int i = 0; i < fadeOutVoice.Count; i++)
                {
                    // Voices that reach 0 are stopped and dropped from the list.
                    fadeOutVoice[i].SetVolume(fadeOutVoice[i].GetVolume() - Time.deltaTime * fadeOutVoiceSpeed);
                    if (fadeOutVoice[i].GetVolume() <= 0.0f)
                    {
                        fadeOutVoice[i].SetVolume(0.0f);
                        fadeOutVoice[i].Stop();
                        fadeOutVoice.RemoveAt(i);
                        i--;
                    }
                }
            }

            if (!gameWorldManager.IsLoadingAnotherLevel())
            {
                ///////////////////////////////////////////
                if (IsVoicePlaying())
                {
                    // Ducks Fx while a queued voice plays; at 0.1 per second the factor falls from
                    // 1.0 to 0.5 in 5 seconds, then recovers at fadeInVoiceSpeed once the voice
                    // ends.
                    playingVoiceFXFactor -= (Time.deltaTime * fadeOutVoiceSpeed);

                    if (playingVoiceFXFactor < minPlayingVoiceFXFactor)
                    {
                        playingVoiceFXFactor = minPlayingVoiceFXFactor;
                    }
                }
                else
                {
                    playingVoiceFXFactor += (Time.deltaTime * fadeInVoiceSpeed);

                    if (playingVoiceFXFactor > 1.0f)
                    {
                        playingVoiceFXFactor = 1.0f;
                    }
                }
            }


            if (!gameWorldManager.IsLoadingAnotherLevel() && !fxPaused)
            {
                // Update current played sound Volumes
                foreach (KeyValuePair<string, VD_AudioComponent> entry in Fx)
                {
                    // Playing Fx that are neither protected nor fading get the current ducked
                    // volume, so the ducking takes effect gradually.
                    if (entry.Value != null && entry.Value.IsPlaying() && !preventFromPausingFx.Contains(entry.Value) && !fadeOutFx.Contains(entry.Value) && !fadeInFx.Contains(entry.Value))
                    {
                        entry.Value.SetVolume(fxVolume * playingVoiceFXFactor * fxVolumeModifier);
                    }
                }

                // Fadein Fx
                for (int i = 0; i < fadeInFx.Count; i++)
                {
                    fadeInFx[i].SetVolume(fadeInFx[i].GetVolume() + Time.deltaTime * fadeInFxSpeed);
                    // The target includes the ducking factor, which may change while the fade
                    // runs.
                    if (fadeInFx[i].GetVolume() >= fxVolume * playingVoiceFXFactor * fxVolumeModifier)
                    {
                        fadeInFx[i].SetVolume(fxVolume * playingVoiceFXFactor * fxVolumeModifier);
                        fadeInFx.RemoveAt(i);
                        i--;
                    }
                }

                // Fadeout Fx
                for (int i = 0; i < fadeOutFx.Count; i++)
                {
                    fadeOutFx[i].SetVolume(fadeOutFx[i].GetVolume() - Time.deltaTime * fadeOutFxSpeed);
                    // Fx that reach 0 are stopped and dropped from the list.
                    if (fadeOutFx[i].GetVolume() <= 0.0f)
                    {
                        fadeOutFx[i].SetVolume(0.0f);
                        fadeOutFx[i].Stop();
                        fadeOutFx.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
	}
	
	public bool IsVoicePlaying()
	{
		// Only a voice started from the queue counts, and a pause makes this false even while the
		// clip is in the playing state.
		return !voicePaused && currentVoice != null && currentVoice.IsPlaying();
	}

	public float GetFXVolume()
	{
		return fxVolume;
	}
	
	public float GetSongVolume()
	{
		return songVolume;
	}

    public float GetVoiceVolume()
    {
        return voiceVolume;
    }
    
	/// <summary>
	/// Clamps to [0, 1] and pushes the ducked volume to every registered Fx, playing or not.
	/// </summary>
	public void SetFXVolume(float volume)
	{
		fxVolume = volume;
		if(fxVolume < 0.0f)
		{
			fxVolume = 0.0f;
		}
		
		if(fxVolume > 1.0f)
		{
			fxVolume = 1.0f;
		}

        foreach (KeyValuePair<string, VD_AudioComponent> entry in Fx)
        {
            if (entry.Value != null)
            {
                entry.Value.SetVolume(fxVolume * playingVoiceFXFactor * fxVolumeModifier);
            }
        }
	}

	/// <summary>
	/// Clamps to [0, 1] and pushes voiceVolume * voiceVolumeModifier to every registered voice.
	/// </summary>
	public void SetVoiceVolume(float volume)
	{
		voiceVolume = volume;
		if(voiceVolume < 0.0f)
		{
            voiceVolume = 0.0f;
		}

        if (voiceVolume > 1.0f)
		{
            voiceVolume = 1.0f;
		}

        foreach (KeyValuePair<string, VD_AudioComponent> entry in Voice)
        {
            if (entry.Value != null)
            {
                entry.Value.SetVolume(voiceVolume * voiceVolumeModifier);
            }
        }
	}
	
	////////////////////////////////////////////////
	/// Voice Related methods
	////////////////////////////////////////////////
	
	public void FadeOutAllVoiceSounds()
	{
        // Fades out every playing voice that is not protected or already fading, and removes it
        // from fadeInVoice so the two fades don't fight.
        foreach (KeyValuePair<string, VD_AudioComponent> entry in Voice)
        {
            if (entry.Value != null && entry.Value.IsPlaying() && !preventFromPausingVoice.Contains(entry.Value) && !fadeOutVoice.Contains(entry.Value))
            {
                fadeOutVoice.Add(entry.Value);
                fadeInVoice.Remove(entry.Value);
            }
        }
	}

	/// <summary>
	/// Protected voices keep playing; the ducking factor returns to 1 immediately.
	/// </summary>
	private void StopAllVoiceSounds()
	{
        foreach (KeyValuePair<string, VD_AudioComponent> entry in Voice)
        {
            if (entry.Value != null && !preventFromPausingVoice.Contains(entry.Value))
            {
                entry.Value.SetVolume(0.0f);
                entry.Value.Stop();
            }
        }

        pausedVoice.Clear();
        fadeOutVoice.Clear();
        fadeInVoice.Clear();
        playingVoiceFXFactor = 1.0f;
    }

	public void PauseAllVoiceSounds()
	{
		// The flag is set first so UpdateAudio stops advancing the queue and the voice fades.
		voicePaused = true;
        pausedVoice.Clear();

        foreach (KeyValuePair<string, VD_AudioComponent> entry in Voice)
        {
            if (entry.Value != null && entry.Value.IsPlaying() && !preventFromPausingVoice.Contains(entry.Value))
            {
                entry.Value.Pause();
                pausedVoice.Add(entry.Value);
            }
        }
	}
  
	public void UnpauseAllVoiceSounds()
	{
        // Only voices paused by PauseAllVoiceSounds are resumed.
        voicePaused = false;

		for(int i = 0; i < pausedVoice.Count; i++)
		{
            if (pausedVoice[i] != null)
            {
                pausedVoice[i].Play();
            }
		}

        pausedVoice.Clear();
    }
	
	////////////////////////////////////////////////
	/// Fx Related methods
	////////////////////////////////////////////////
	
	public void FadeOutAllFxSounds()
	{
        // Fades out every playing Fx that is not protected or already fading.
        foreach (KeyValuePair<string, VD_AudioComponent> entry in Fx)
        {
            if (entry.Value != null && entry.Value.IsPlaying() && !preventFromPausingFx.Contains(entry.Value) && !fadeOutFx.Contains(entry.Value))
            {
                fadeOutFx.Add(entry.Value);
                fadeInFx.Remove(entry.Value);
            }
        }
	}

    /// <summary>
    /// Protected Fx keep playing; both loop lists are emptied so parked loops are not restarted
    /// later.
    /// </summary>
    private void StopAllFxSounds()
	{
        foreach (KeyValuePair<string, VD_AudioComponent> entry in Fx)
        {
            if (entry.Value != null && !preventFromPausingFx.Contains(entry.Value))
            {
                entry.Value.SetVolume(0.0f);
                entry.Value.Stop();
            }
        }

        pausedSounds.Clear();
		fadeOutFx.Clear();
        fadeInFx.Clear();
        outOfScreenLoopsFxPlaying.Clear();
        insideScreenLoopsFxPlaying.Clear();
	}
	
	public void PauseAllFxSounds()
	{
		// The flag is set first so UpdateAudio's Fx volume refresh and Fx fades pause too.
		fxPaused = true;
        pausedSounds.Clear();

        foreach (KeyValuePair<string, VD_AudioComponent> entry in Fx)
        {
            if (entry.Value != null && entry.Value.IsPlaying() && !preventFromPausingFx.Contains(entry.Value))
            {
                entry.Value.Pause();
                pausedSounds.Add(entry.Value);
            }
        }
    }
	
	public void UnpauseAllFxSounds()
	{
        // Only Fx paused by PauseAllFxSounds are resumed.
        fxPaused = false;
        for (int i = 0; i < pausedSounds.Count; i++)
        {
            if (pausedSounds[i] != null)
            {
                pausedSounds[i].Play();
            }
        }

        pausedSounds.Clear();
	}
	
	////////////////////////////////
	/// Song related methods
	////////////////////////////////
	
	public void SetSongVolume(float volume)
	{
		// Clamps to [0, 1]. The volume is applied at once only when no song fade is running; a
		// running fade-in reads the new target each frame.
		songVolume = volume;
		if(volume < 0.0f)
		{
			songVolume = 0.0f;
		}
		
		if(volume > 1.0f)
		{
			songVolume = 1.0f;
		}
		
		if(Song != null && !fadingInSong && !fadingOutSong)
		{
			Song.SetVolume(songVolume * songVolumeModifier);
		}
	}
	
	/// <summary>
	/// A fade-out already running is left as is; otherwise the fade starts from the song's current
	/// volume, or from songVolume when no song is set, and any fade-in is cancelled.
	/// </summary>
	public void FadeOutSong()
	{
		if(!fadingOutSong)
		{
			if(Song != null)
			{
				fadingOutSongVolume = Song.GetVolume();
			}
			else
			{
				fadingOutSongVolume = songVolume;
			}
			fadingOutSong = true;
			fadingInSong = false;
		}
	}
	
	/// <summary>
	/// Starts the song at full song volume without a fade; a song that is already playing is left
	/// alone.
	/// </summary>
	public void PlayCurrentSong()
	{
		if(Song != null)
		{
			if(!Song.IsPlaying())
			{
				Song.Play();
				Song.SetVolume(songVolume * songVolumeModifier);
			}
		}
	}

	/// <summary>
	/// Requires Song to be set. A stopped song is started at 0; a playing one ramps up from its
	/// current volume.
	/// </summary>
	public void FadeInSong()
	{
        if (Song != null && (!Song.IsPlaying()))
        {
            Song.Play();
            Song.SetVolume(0.0f);
        }

        fadingInSongVolume = Song.GetVolume();
        fadingInSong = true;
        fadingOutSong = false;
	}
	
	/// <summary>
	/// Clears both fade flags, so UpdateAudio leaves the song alone afterwards.
	/// </summary>
	public void StopSong()
	{
		if(Song != null)
		{
			Song.Stop();
		}

        if (fadingOutSong && Song != null)
        {
            Song.SetVolume(0.0f);
        }

        fadingOutSong = false;
        fadingInSong = false;
	}
}
