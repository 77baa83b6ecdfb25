/*
 * Scene-side audio settings that pass playback, volume and gamepad calls to a
 * VD_AudioSourceHandler given through SetHandler.
 */
using UnityEngine;


public class VD_AudioComponent : MonoBehaviour
{

	public string clipName;
	public bool isLoop = false;
	public AudioType audioType;

	private VD_AudioSourceHandler mHandler = null;

	public VD_AudioComponent()
	{
	}

	public void SetHandler(VD_AudioSourceHandler aHandler)
	{	
		mHandler = aHandler;
	}

	/// <summary>
	/// Calls ClearAudioComponent on the handler before dropping the reference. Does nothing when no
	/// handler is set.
	/// </summary>
	public void ReleaseHandler()
	{
		if(HasHandler())
		{
			mHandler.ClearAudioComponent();
			mHandler = null;
		}
	}

	public bool HasHandler()
	{
		return mHandler != null;
	}
	
	/// <summary>
	/// These calls use mHandler directly, so a handler must be set first; HasHandler reports
	/// whether one is.
	/// </summary>
	public void Play()
	{
		mHandler.Play();
	}

	public void Pause()
	{
		mHandler.Pause();
	}

	public void Stop()
	{
		mHandler.Stop();
	}

	public void SetPosition(float aPosition)
	{
		mHandler.SetPosition(aPosition);
	}

	public float GetVolume()
	{
		return mHandler.GetVolume();
	}

	public void SetVolume(float aVolume)
	{
		mHandler.SetVolume(aVolume);
	}

	public void AssignToGamePad()
	{
		mHandler.AssignToGamePad();
	}

	public void UnassignFromGamePad()
	{
		mHandler.UnassignFromGamePad();
	}

	public bool IsPlaying()
	{
		return mHandler.IsPlaying();
	}
}
