/*
 * Stores one text entry's per-language strings and voice audio components, and returns the ones
 * for the language the text manager has selected. Initialize must run first, since it creates both
 * dictionaries and stores the managers that lookups and unloading use. Unloading stops a voice's
 * clip, releases its handler and destroys its game object through the world manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_Text
{
    public string id;
    public Dictionary<Language, string> translation;
    public Dictionary<Language, VD_AudioComponent> voice;
    public int maxSize;

    private VD_TextManager textManager;
    private VD_GameWorldManager gameWorldManager;

    public VD_Text() { }

    public void Initialize(string id, VD_TextManager tm, VD_GameWorldManager am)
    {
        this.id = id;
        this.textManager = tm;
        this.gameWorldManager = am;

        translation = new Dictionary<Language, string>();
        voice = new Dictionary<Language, VD_AudioComponent>();
    }

    public void SetTranslation(Language language, string text)
    {
        translation[language] = text;
    }

    public void SetVoice(Language language, VD_AudioComponent voiceAudioSource)
    {
        voice[language] = voiceAudioSource;
    }

    public string GetText()
    {
        // Returns the literal "Text error" when no translation exists for the selected language.
        if (translation.ContainsKey(textManager.GetSelectedLanguage()))
        {
            return translation[textManager.GetSelectedLanguage()];
        }
        return "Text error";
    }

    /// <summary>
    /// Null entries are skipped by the private overload. The dictionary is cleared only after the
    /// loop, because removing keys during the foreach would invalidate the enumerator.
    /// </summary>
    public void UnloadAllVoices()
    {
        foreach(KeyValuePair<Language,VD_AudioComponent> pair in voice)
        {
            UnloadVoice(pair.Value);
        }
        voice.Clear();
    }

    public void UnloadVoice(Language language)
    {
        if (voice.ContainsKey(language) && voice[language] != null)
        {
            UnloadVoice(voice[language]);
            voice.Remove(language);
        }
    }

    private void UnloadVoice(VD_AudioComponent ac)
    {
        if (ac == null)
            return;
        GameObject go = ac.gameObject;
        if (ac != null)
        {
            gameWorldManager.StopVoice(ac.clipName, ac.gameObject);
        }
        ac.ReleaseHandler();
        gameWorldManager.DestroyGameObject(go, true);
    }

    public VD_AudioComponent GetVoice()
    {
        // Returns null when no voice is stored for the selected language.
        if (voice.ContainsKey(textManager.GetSelectedLanguage()))
        {
            return voice[textManager.GetSelectedLanguage()];
        }
        return null;
    }

}
