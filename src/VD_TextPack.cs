/*
 * Holds one pack's texts keyed by TextID, creating a VD_Text the first time an ID gets a size or a
 * translation. Initialize must run before any other call, since it creates the dictionary and
 * keeps the managers passed to each new VD_Text. Voices are loaded per language from Resources
 * prefabs, using names shaped by VD_TextManager's folder and prefix helpers, and each voice is
 * attached to its text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VD_TextPack {
	
	public string	textPackID;
    private Dictionary<string, VD_Text> 	text;
	private VD_TextManager textManager;
	private VD_GameWorldManager gameWorldManager;
	
	
	
    public VD_TextPack () {
	}
	
    public void Initialize (string id, VD_TextManager tm, VD_GameWorldManager am) {
      textPackID = id;
      text = new Dictionary<string, VD_Text>();
      textManager = tm;
      gameWorldManager = am;
    }
    

    
    
	public void SetTextMaxSize (string textId, int maxSize) {
		// Creates the entry on first sight, so maxSize can arrive before any translation.
		if (!text.ContainsKey(textId)) {
			text[textId] = new VD_Text();
			text[textId].Initialize(textId, textManager, gameWorldManager);
		}
		
		text[textId].maxSize = maxSize;
	}
	
	public int GetNumberOfTextsInPack () {
		return text.Count;
	}
	
	public int GetTextMaxSize (string textId) {
		// Throws for an unknown ID, unlike GetText, which returns null.
		return text[textId].maxSize;
	}
	
	public void SetText (string textId, Language language, string t) {
		if (!text.ContainsKey(textId)) {
			text[textId] = new VD_Text();
			text[textId].Initialize(textId, textManager, gameWorldManager);
		}

		text[textId].SetTranslation(language, t);
	}
	
	private void LoadVoice (string textId, Language language) {
		
		UnityEngine.Object voicePrefab = null;
		UnityEngine.Object voice       = null;
		
		voicePrefab = Resources.Load(GetVoicePrefabName(textPackID, textId, language));
		// Missing prefabs are skipped, so a text without a recorded voice simply has none.
		if (voicePrefab != null) {
			voice = gameWorldManager.CreateGameObject(voicePrefab, Vector3.zero, Quaternion.identity);
			if (voice != null) {
				GameObject voiceGameObject = (GameObject) voice;
				VD_AudioComponent audio = voiceGameObject.GetComponent<VD_AudioComponent>();
				text[textId].SetVoice(language, audio);
				UnityEngine.Object.DontDestroyOnLoad(voiceGameObject);
			}
		}
	}
	
	public void UnloadVoices () {
	    
	    foreach(KeyValuePair<string, VD_Text> textEntry in text)
	        textEntry.Value.UnloadAllVoices();
	}
	
	public void UnloadVoices (Language language) {
		
	    foreach(KeyValuePair<string, VD_Text> textEntry in text)
	        textEntry.Value.UnloadVoice(language);

	}
	
	public void LoadVoices (Language language) {
		
		foreach(KeyValuePair<string, VD_Text> textEntry in text)
			LoadVoice(textEntry.Key, language);
	}
	
	private string GetVoicePrefabName(string textPackID, string textId, Language language) {
		
		switch (language) {
		case Language.Internet: return "ERROR";
		default: 
			// For example, folder Voices/, pack Menu and text Start give
			// Voices/Menu/Menu-Start-PREFAB; folder and prefix follow the selected language, not
			// the language argument.
			return textManager.GetSelectedLanguageVoicesFolder() + textPackID + "/" + textManager.GetSelectedLanguageVoicesPrefix() + textPackID + "-" + textId + "-PREFAB";
		}		
	}
	
	public VD_Text GetText (string textId) {
		if (text.ContainsKey(textId))
			return text[textId];
		else {
			Debug.Log("TextManager - Text " + textId + " not found at text pack " + textPackID);
			return null;
		}
	}

	public VD_Text GetText (int textIndex) {

		// Walks the dictionary in enumeration order, which Dictionary does not promise matches
		// insertion order; an index out of range gives null.
		int i = 0;
		foreach (KeyValuePair<string, VD_Text> entry in text) {
			if (i == textIndex) return entry.Value;
			i++;
		}
		
		return null;
	}

	
}
