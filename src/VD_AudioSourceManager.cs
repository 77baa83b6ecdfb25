/*
 * Keeps a pool of audio source handlers parented under the audio manager and lends a free one to
 * each audio component that asks. Initialize builds the starting pool. AssignAudioSourceHandler
 * reuses the first empty handler, or grows the pool by one, and then links the handler and the
 * component both ways. GetClip turns a clip name and type into a Resources path, and the clear
 * methods empty handlers so the next assignment can reuse them.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_AudioSourceManager
{
	private List<VD_AudioSourceHandler> mAudioSourceHandlerList;
	public VD_GameWorldManager mGameWorldManager;
	private VD_AudioManager mAudioManager;
	private VD_TextManager mTextManager;
	
	public void Initialize(VD_TextManager aTextManager, VD_AudioManager aAudioManager, VD_GameWorldManager aGameWorldManager, int aInitialNumOfHandlers)
	{
		mAudioSourceHandlerList = new List<VD_AudioSourceHandler>();
		mGameWorldManager = aGameWorldManager;
        mAudioManager = aAudioManager;
        mTextManager = aTextManager;

		for (int i=0 ; i<aInitialNumOfHandlers ; i++)
			CreateNewHandler();
	}

	/// <summary>
	/// Non-voice clips load from Music/ with spaces turned into underscores, e.g. "Main Theme"
	/// becomes Music/Main_Theme. Voice clips load from the selected language's voices folder plus a
	/// subfolder taken from the name. The method returns null when Resources finds no AudioClip at
	/// the path.
	/// </summary>
	public AudioClip GetClip(string aClipName, AudioType audioType)
	{
		string lAudioFilePath;
		if (audioType != AudioType.Voice)
		{
			lAudioFilePath = "Music/"+aClipName;
			lAudioFilePath = lAudioFilePath.Replace(' ', '_');
		}
		else
		{
			lAudioFilePath = mTextManager.GetSelectedLanguageVoicesFolder()+GetVoiceFolder(aClipName)+"/"+aClipName;
		}
		AudioClip lAudioClip = Resources.Load(lAudioFilePath) as AudioClip;
		return lAudioClip;
	}

    /// <summary>
    /// Joins every dash-separated part except the last, e.g. "ab-cd-01" becomes "ab-cd-". It then
    /// drops the trailing dash to give "ab-cd". For the Japanese version with Japanese selected, it
    /// also drops the first three characters, giving "cd". The name must contain at least one dash,
    /// or the Substring length goes negative.
    /// </summary>
    private string GetVoiceFolder(string aClipName)
    {
        string[] clipNameParts = aClipName.Split('-');

        string folder = string.Empty;
        for(int i=0; i<clipNameParts.Length-1; i++)
        {
            folder += clipNameParts[i] + "-";
        }

        if (mTextManager.GetSelectedLanguage() == Language.Japanese && mGameWorldManager.isJapaneseVersion)
        {
            folder = folder.Substring(3, folder.Length - 4);
        }
        else
        {
            folder = folder.Substring(0, folder.Length - 1);
        }

        return folder;

    }

	//---------------- EXTERNAL USE, OTHER MANAGERS USE THIS METHODS ----------------
	// Use this method to create a new handler

	private VD_AudioSourceHandler CreateNewHandler()
	{
		// Instantiates the AudioSourceHandler prefab at the origin, adds it to the pool,
		// initializes it with this manager and parents it under the audio manager. The prefab
		// needs a VD_AudioSourceHandler, and that handler reads an AudioSource from the same
		// object.
		GameObject lTemp = mGameWorldManager.CreateGameObject(Resources.Load("AudioSourceHandler"), new Vector3(0, 0, 0), Quaternion.identity);
		mAudioSourceHandlerList.Add(lTemp.GetComponent<VD_AudioSourceHandler>());
		mAudioSourceHandlerList[mAudioSourceHandlerList.Count-1].InitializeHandler(mGameWorldManager, this);
		mAudioSourceHandlerList[mAudioSourceHandlerList.Count-1].transform.parent = mAudioManager.transform;
		
		return mAudioSourceHandlerList[mAudioSourceHandlerList.Count-1];
	}
	
	// Use this method whenever you need to use a handler on your object.
	// this method returns an empty handler for you to use.

	public VD_AudioSourceHandler AssignAudioSourceHandler(VD_AudioComponent aAudioComponent)
	{
		// First fit: the lowest-index empty handler is reused, so the pool grows only when every
		// handler holds a clip.
		for (int i=0 ; i<mAudioSourceHandlerList.Count ; i++)
		{
			if (mAudioSourceHandlerList[i].IsEmpty())
			{
				AssignAudioHandler(aAudioComponent, mAudioSourceHandlerList[i]);
				return mAudioSourceHandlerList[i];
			}
		}
		VD_AudioSourceHandler lNewHandler = CreateNewHandler();
		AssignAudioHandler(aAudioComponent, lNewHandler);
		return lNewHandler;
	}

    private void AssignAudioHandler(VD_AudioComponent aAudioComponent, VD_AudioSourceHandler aAudioSourceHandler)
    {
        // The handler loads the clip first, then the component stores the handler, so each side
        // can reach the other.
        aAudioSourceHandler.SetAudioComponent(aAudioComponent);
        aAudioComponent.SetHandler(aAudioSourceHandler);
    }
	
	public void ClearAllAssignedClips()
	{
		for (int i=0 ; i<mAudioSourceHandlerList.Count ; i++)
		{
			mAudioSourceHandlerList[i].ClearAudioComponent();
		}
	}
	
	public void ClearAllAssignedClipsOfType(AudioType aAudioType)
	{
		for (int i=0 ; i<mAudioSourceHandlerList.Count ; i++)
		{
			// The IsEmpty test comes first because GetAudioType reads the assigned component,
			// which a cleared handler no longer has.
			if (!mAudioSourceHandlerList[i].IsEmpty() && mAudioSourceHandlerList[i].GetAudioType() == aAudioType)
			{
				mAudioSourceHandlerList[i].ClearAudioComponent();
			}
		}
	}
}
