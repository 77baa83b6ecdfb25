/*
 * Stores one player profile's settings, progress, scores, and sets of unlocked and unviewed items,
 * and writes them out as XML elements. Initialize must run before Reset or any list method,
 * because the lists are null until it does. Each list works as a set: the Set methods add only
 * when the item is missing and return true if they added it, the Remove methods return true only
 * when the item was there, the Happened methods test membership, and the Count methods give its
 * size. SaveProfileStuff writes the scalar fields, then screen settings, then one repeated element
 * per list entry, then scores.
 */
using System.Collections.Generic;

public class VD_Profile
{
	public string name = "EMPTY";
	public Language selectedLanguage;
	public bool isEmpty = true;
	public bool newSongs = true;
	public int level = 0;
	public int lastLevelPlayed = 0;
	public HudMode hudMode;
	public float fxVolume;
	public float songVolume;
	public float voiceVolume;
	public float mouseSensibility;
    public bool isCorrupted = false;
	public bool challengeModeActivated = false;
	public float timePlayed = 0f;
	public TerrainColor selectedBrushManagerColor;

	//Score
    public int CrawlaggarPoints;
    /// <summary>
    /// Reset sets each trophy string to "A", and SaveProfileStuff writes these strings as they are.
    /// </summary>
    public string CrawlaggarTrophy;

    public int VaccumorePoints;
    public string VaccumoreTrophy;

    public int ShyphonithPoints;
    public string ShyphonithTrophy;
	
    public int KlimethPoints;
    public string KlimethTrophy;

    public int CustodissPoints;
    public string CustodissTrophy;

	// Reward events
	private List<GameEvent> happenedEvents;
	/// <summary>
	/// Holds level numbers. SetClearedLevelInChallengeMode keeps each number at most once.
	/// </summary>
	private List<int> clearedLevelsInChallengeMode;

	private List<UnlockedArtGallery> mUnlockedArtGallery;
	private List<UnlockedMinigames>  mUnlockedMinigames; 

	private List<ExtrasUnviewedMinigameEvents> mExtrasUnviewedMinigame;
	private List<ExtrasUnviewedArtGalleryEvents> mExtrasUnviewedArtGallery;

	// windowed settings
	public float lWidth;
	public float lHeight;
	public bool lFullscreen;
	
	private List<SettingsUnviewedElements> mSettingsUnviewedElements;

	public void Initialize()
	{
		// Calling Initialize again swaps in fresh empty lists and drops everything recorded so
		// far.
		happenedEvents = new List<GameEvent>();
		clearedLevelsInChallengeMode = new List<int>();

		mUnlockedArtGallery = new List<UnlockedArtGallery>();
		mUnlockedMinigames = new List<UnlockedMinigames>();

		mExtrasUnviewedMinigame = new List<ExtrasUnviewedMinigameEvents>();
		mExtrasUnviewedArtGallery = new List<ExtrasUnviewedArtGalleryEvents>();

		mSettingsUnviewedElements = new List<SettingsUnviewedElements>();

    }

	/// <summary>
	/// Reset leaves selectedLanguage, hudMode and the three volume fields unchanged; only the
	/// fields assigned below are restored.
	/// </summary>
	public void Reset(TerrainColor defaultBrush, bool hasSeenInternetLanguage)
	{
		happenedEvents.Clear();
		clearedLevelsInChallengeMode.Clear();

		mUnlockedArtGallery.Clear();
		mUnlockedMinigames.Clear();

		mExtrasUnviewedMinigame.Clear();
		mExtrasUnviewedArtGallery.Clear();

		mSettingsUnviewedElements.Clear();

		name = "";
		level = 0;
		lastLevelPlayed = 0;
		timePlayed = 0;
		newSongs = true;
		isEmpty = true;
		// Sensitivity is reset to 0.5 instead of 0.
		mouseSensibility = 0.5f;
		isCorrupted = false;
		selectedBrushManagerColor = defaultBrush;
        CrawlaggarPoints = 0;
        CrawlaggarTrophy = "A";

        VaccumorePoints = 0;
        VaccumoreTrophy = "A";

        ShyphonithPoints = 0;
        ShyphonithTrophy = "A";

        KlimethPoints = 0;
        KlimethTrophy = "A";

        CustodissPoints = 0;
        CustodissTrophy = "A";

		// These capture the screen resolution at the moment Reset runs.
		lWidth = UnityEngine.Screen.width;
		lHeight = UnityEngine.Screen.height;
		challengeModeActivated = false;
		lFullscreen = true;
		
		// This runs after the lists are cleared, so a reset profile can start with exactly one
		// recorded event.
		if (hasSeenInternetLanguage) SetGameEventHappened(GameEvent.TriedInternetLanguage);
	}
	
	/// <summary>
	/// Calling this with 3 twice returns true and then false, and 3 is stored only once.
	/// </summary>
	public bool SetClearedLevelInChallengeMode(int level) {
		if (!clearedLevelsInChallengeMode.Contains(level)) {
			clearedLevelsInChallengeMode.Add(level);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns true only the first time an event is recorded, which lets callers react to a first
	/// occurrence.
	/// </summary>
	public bool SetGameEventHappened(GameEvent e) {
		if (!happenedEvents.Contains(e)) {
			happenedEvents.Add(e);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The Set methods never add duplicates, so this single Remove fully clears the event.
	/// </summary>
	public bool RemoveEventHappened(GameEvent e) {
		if (happenedEvents.Contains(e)) {
			happenedEvents.Remove(e);
			return true;
		}
		return false;
	}

	public bool EventHappened(GameEvent e) {
		return happenedEvents.Contains(e);
	}

	/// <summary>
	/// Uses the same add-if-missing rule as events, applied to unlocked minigames.
	/// </summary>
	public bool SetUnlockedMinigameHappened(UnlockedMinigames e)
	{
		if (!mUnlockedMinigames.Contains(e)) {
			mUnlockedMinigames.Add(e);
			return true;
		}
		return false;
	}
	
	public bool RemoveUnlockedMinigameHappened(UnlockedMinigames e)
	{
		if (mUnlockedMinigames.Contains(e)) {
			mUnlockedMinigames.Remove(e);
			return true;
		}
		return false;
	}
	
	public bool UnlockedMinigameHappened(UnlockedMinigames e)
	{
		return mUnlockedMinigames.Contains(e);
	}

	/// <summary>
	/// Because duplicates are rejected, this equals the number of distinct minigames unlocked.
	/// </summary>
	public int GetUnlockedMinigameCount()
	{
		return mUnlockedMinigames.Count;
	}

	/// <summary>
	/// Uses the same add-if-missing rule, applied to unlocked art gallery entries.
	/// </summary>
	public bool SetUnlockedArtGalleryHappened(UnlockedArtGallery e)
	{
		if (!mUnlockedArtGallery.Contains(e)) {
			mUnlockedArtGallery.Add(e);
			return true;
		}
		return false;
	}
	
	public bool RemoveUnlockedArtGalleryHappened(UnlockedArtGallery e)
	{
		if (mUnlockedArtGallery.Contains(e)) {
			mUnlockedArtGallery.Remove(e);
			return true;
		}
		return false;
	}
	
	public bool UnlockedArtGalleryHappened(UnlockedArtGallery e)
	{
		return mUnlockedArtGallery.Contains(e);
	}

	public int GetUnlockedArtGalleryCount()
	{
		return mUnlockedArtGallery.Count;
	}


	/// <summary>
	/// Marks a minigame entry as unviewed. RemoveUnviewedMinigame clears the mark again.
	/// </summary>
	public bool SetUnviewedMinigame(ExtrasUnviewedMinigameEvents e)
	{
		if (!mExtrasUnviewedMinigame.Contains(e)) {
			mExtrasUnviewedMinigame.Add(e);
			return true;
		}
		return false;
	}
	
	public bool RemoveUnviewedMinigame(ExtrasUnviewedMinigameEvents e)
	{
		if (mExtrasUnviewedMinigame.Contains(e)) {
			mExtrasUnviewedMinigame.Remove(e);
			return true;
		}
		return false;
	}
	
	public bool UnviewedMinigameHappened(ExtrasUnviewedMinigameEvents e)
	{
		return mExtrasUnviewedMinigame.Contains(e);
	}

	public int GetUnviewedMinigameCount()
	{
		return mExtrasUnviewedMinigame.Count;
	}

	/// <summary>
	/// Marks an art gallery entry as unviewed. RemoveUnviewedArtGallery clears the mark again.
	/// </summary>
	public bool SetUnviewedArtGallery(ExtrasUnviewedArtGalleryEvents e)
	{
		if (!mExtrasUnviewedArtGallery.Contains(e)) {
			mExtrasUnviewedArtGallery.Add(e);
			return true;
		}
		return false;
	}
	
	public bool RemoveUnviewedArtGallery(ExtrasUnviewedArtGalleryEvents e)
	{
		if (mExtrasUnviewedArtGallery.Contains(e)) {
			mExtrasUnviewedArtGallery.Remove(e);
			return true;
		}
		return false;
	}
	
	public bool UnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents e)
	{
		return mExtrasUnviewedArtGallery.Contains(e);
	}

	public int GetUnviewedArtGalleryCount()
	{
		return mExtrasUnviewedArtGallery.Count;
	}

	/// <summary>
	/// Marks a settings element as unviewed. RemoveUnviewedSettings clears the mark again.
	/// </summary>
	public bool SetUnviewedSettings(SettingsUnviewedElements e)
	{
		if (!mSettingsUnviewedElements.Contains(e)) {
			mSettingsUnviewedElements.Add(e);
			return true;
		}
		return false;
	}
	
	public bool RemoveUnviewedSettings(SettingsUnviewedElements e)
	{
		if (mSettingsUnviewedElements.Contains(e)) {
			mSettingsUnviewedElements.Remove(e);
			return true;
		}
		return false;
	}
	
	public bool UnviewedSettingsHappened(SettingsUnviewedElements e)
	{
		return mSettingsUnviewedElements.Contains(e);
	}

	public int GetUnviewedSettingsCount()
	{
		return mSettingsUnviewedElements.Count;
	}

	/// <summary>
	/// Only tests whether the level is present and never changes the list.
	/// </summary>
	public bool HasClearedLevelInChallengeMode(int level) {
		return clearedLevelsInChallengeMode.Contains(level);
	}
	
	/// <summary>
	/// Writes child elements only, so opening and closing any enclosing element is up to the
	/// caller. Every value is written as text through ToString.
	/// </summary>
	public void SaveProfileStuff(System.Xml.XmlTextWriter xmlWriter ,VD_GameWorldManager gameWorldManager)	
	{
		xmlWriter.WriteElementString("name", name);
		xmlWriter.WriteElementString("language", selectedLanguage.ToString());	
		xmlWriter.WriteElementString("newsongs", newSongs.ToString());
		xmlWriter.WriteElementString("hudmode", hudMode.ToString());
		xmlWriter.WriteElementString("songvolume", songVolume.ToString());
		xmlWriter.WriteElementString("mouse_sensibility", mouseSensibility.ToString());
		xmlWriter.WriteElementString("fxvolume", fxVolume.ToString());
		xmlWriter.WriteElementString("voicevolume", voiceVolume.ToString());						
		xmlWriter.WriteElementString("level", level.ToString());
		xmlWriter.WriteElementString("lastlevelplayed", lastLevelPlayed.ToString()); 
		xmlWriter.WriteElementString("challengemodeactivated", challengeModeActivated.ToString());
		xmlWriter.WriteElementString("timeplayed", timePlayed.ToString());
		xmlWriter.WriteElementString("selectedbrushmanagercolor", selectedBrushManagerColor.ToString());

		// Screen settings are read from the configuration manager's current state when the save
		// happens.
		VD_ConfigurationManager instance = VD_ConfigurationManager.GetInstance();
		
		xmlWriter.WriteElementString("width", instance.GetScreenWidth().ToString() );
		xmlWriter.WriteElementString("height", instance.GetScreenHeight().ToString() );
		xmlWriter.WriteElementString("fullscreen", instance.GetFullscreen().ToString() );	
		
		// Store events and their stats
		for (int j = 0; j < happenedEvents.Count; j++) {
			xmlWriter.WriteElementString("event", happenedEvents[j].ToString());	
		}
		
		for (int j = 0; j < clearedLevelsInChallengeMode.Count; j++) {
			xmlWriter.WriteElementString("challengelevelcleared", clearedLevelsInChallengeMode[j].ToString());	
		}

		for (int j = 0; j < mUnlockedMinigames.Count; j++) {
			xmlWriter.WriteElementString("unlocked_minigame", mUnlockedMinigames[j].ToString());	
		}

		for (int j = 0; j < mUnlockedArtGallery.Count; j++) {
			xmlWriter.WriteElementString("unlocked_artgallery", mUnlockedArtGallery[j].ToString());	
		}

		for (int j = 0; j < mExtrasUnviewedMinigame.Count; j++) {
			xmlWriter.WriteElementString("unviewed_minigame", mExtrasUnviewedMinigame[j].ToString());	
		}

		for (int j = 0; j < mExtrasUnviewedArtGallery.Count; j++) {
			xmlWriter.WriteElementString("unviewed_artgallery", mExtrasUnviewedArtGallery[j].ToString());	
		}

		for (int j = 0; j < mSettingsUnviewedElements.Count; j++) {
			xmlWriter.WriteElementString("unviewed_settings", mSettingsUnviewedElements[j].ToString());	
		}

        // Each creature's points are written together with its trophy string, after all the list
        // elements.
        xmlWriter.WriteElementString("crawlaggar", CrawlaggarPoints.ToString());
        xmlWriter.WriteElementString("crawlaggarTrophy", CrawlaggarTrophy);

        xmlWriter.WriteElementString("vaccumore", VaccumorePoints.ToString());
        xmlWriter.WriteElementString("vaccumoreTrophy", VaccumoreTrophy);

        xmlWriter.WriteElementString("shyphonith", ShyphonithPoints.ToString());
        xmlWriter.WriteElementString("shyphonithTrophy", ShyphonithTrophy);
		
        xmlWriter.WriteElementString("klimeth", KlimethPoints.ToString());
        xmlWriter.WriteElementString("klimethTrophy", KlimethTrophy);

        xmlWriter.WriteElementString("custodiss", CustodissPoints.ToString());
        xmlWriter.WriteElementString("custodissTrophy", CustodissTrophy);
	}

	
}
