/*
 * Wraps one AudioSource as a reusable playback slot that the audio source manager hands to audio
 * components. The manager calls InitializeHandler once, SetAudioComponent then loads the
 * component's clip through the manager's GetClip, and ClearAudioComponent drops the clip so
 * IsEmpty reports the slot free again. Volume reads and writes are gated by the game world
 * manager's disableSoundVolumeModifications flag, reached through the manager.
 */
using UnityEngine;

public class VD_AudioSourceHandler : MonoBehaviour
{
	private AudioSource mAudioSource;
    private VD_GameWorldManager mGameWorldManager;
    private VD_AudioSourceManager mAudioSourceManager;
    private VD_AudioComponent mAudioComponent;
    private bool isInitialized = false;
    private string levelWhenAssigned;


    /// <summary>
    /// Only the first call has an effect. The manager reference must be stored before
    /// ClearAudioComponent runs, because ClearAudioComponent reads the volume flag through it.
    /// </summary>
    public void InitializeHandler(VD_GameWorldManager aGameWorldManager, VD_AudioSourceManager aAudioSourceManager)
    {
        if (!isInitialized)
        {
            isInitialized = true;

            mAudioSource = GetComponent<AudioSource>();
            mGameWorldManager = aGameWorldManager;
            mAudioSourceManager = aAudioSourceManager;
            ClearAudioComponent();
        }
    }

	/// <summary>
	/// Stops the old playback before swapping in the new clip. It also records the loaded level
	/// name, which GetLevelWhenAssigned reports later.
	/// </summary>
	public void SetAudioComponent(VD_AudioComponent aAudioComponent)
    {
        mAudioComponent = aAudioComponent;

        mAudioSource.Stop();
        mAudioSource.clip = mAudioSourceManager.GetClip(mAudioComponent.clipName, mAudioComponent.audioType);
        mAudioSource.loop = mAudioComponent.isLoop;
        levelWhenAssigned = Application.loadedLevelName;
    }

    public bool IsEmpty()
    {
        // Emptiness depends only on the clip. The manager's first-fit search reuses any handler
        // for which this returns true.
        return this.mAudioSource == null || this.mAudioSource.clip == null;
    }

    // When we finish the playback of a clip this handler returns to being empty
    public void ClearAudioComponent()
    {
        mAudioComponent = null;
        
        mAudioSource.Stop();
		if (!mAudioSourceManager.mGameWorldManager.disableSoundVolumeModifications)
		{
			this.mAudioSource.volume = 0;
		}
        mAudioSource.clip = null;
    }

    /// <summary>
    /// Valid only while a component is assigned, because clearing sets it to null;
    /// ClearAllAssignedClipsOfType checks IsEmpty before calling this.
    /// </summary>
    public AudioType GetAudioType()
    {
        return mAudioComponent.audioType;
    }

	public void Play()
	{
		mAudioSource.Play();		
	}

	public void Pause()
	{
		mAudioSource.Pause();
	}

	public void Stop()
	{
		mAudioSource.Stop();		
	}

	public void SetPosition(float aPosition)
	{
		mAudioSource.time = aPosition;
	}

	public void SetVolume(float aVolume)
	{
		if (!mAudioSourceManager.mGameWorldManager.disableSoundVolumeModifications)
		{
			mAudioSource.volume = aVolume;
		}
	}

	public float GetVolume()
    {
		// When volume changes are disabled, this returns a fixed 1 whatever the source's real
		// volume is.
		if (!mAudioSourceManager.mGameWorldManager.disableSoundVolumeModifications)
		{
        	return mAudioSource.volume;
		}
		else
		{
			return 1;
		}
	}

	public string GetClipName()
	{
		return mAudioSource.clip.name;
	}

    public string GetAudioComponentName()
    {
        return mAudioComponent.gameObject.name;
    }

    public string GetLevelWhenAssigned()
    {
        return levelWhenAssigned;
    }

    public bool IsPlaying()
    {
        return mAudioSource.isPlaying;
    }

    public void AssignToGamePad()
    {
    }

    public void UnassignFromGamePad()
    {
    }
}
