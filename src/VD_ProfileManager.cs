/*
 * Keeps a fixed number of player save slots in memory, stores each slot as an XML file written in
 * two copies, and applies the chosen slot's settings to the text, HUD, audio, input, menu, brush
 * and screen managers. Initialize builds the slots, loads every file, reads the shared metadata
 * file (selected slot, default language, unlock flags) and then selects a usable slot. Gameplay
 * code calls the setters, which change the selected profile and usually only mark it for saving;
 * SaveIfNeeded later writes the pending profile and the metadata. When EncryptData is set, each
 * file is first written as plain XML and then rewritten with its root's content AES-encrypted as
 * Base64 text, and reading reverses this when DecryptData is set. After loads and level updates,
 * the class derives color, challenge-mode and achievement events from the stored progress.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the profile array and the index of the selected slot. Most public members act on that
/// slot, and the overloads that take a slot number act on any slot. The deferred-save state
/// (doSaveGame, profileToSave, hasToSaveMetaprofileData) is shared between the setters and
/// SaveIfNeeded.
/// </summary>
public class VD_ProfileManager : VD_Manager
{
    /// <summary>
    /// Set in Awake, so other scripts can reach the manager before Initialize has run, but profile
    /// data is only usable after Initialize.
    /// </summary>
    public static VD_ProfileManager Instance;
    /// <summary>
    /// Read once in Initialize to size the profile array; changing it later does not affect the
    /// slots already built.
    /// </summary>
    public int numProfiles = 5;
    /// <summary>
    /// Index into profiles. It is set from the metadata file, by selection and by deletion, and
    /// every member without a slot argument reads it.
    /// </summary>
    private int selectedProfile;
    public int maxProfileNameCharacters = 15;
    /// <summary>
    /// A profile created with exactly this name while gameWorldManager.allowCheats is on starts at
    /// level 600 and counts as the cheat profile in IsLEscum.
    /// </summary>
    public string unlockAllLevelsCode = "L'ESCUM!";
    /// <summary>
    /// Shared across all slots and saved in the metadata file rather than in any one profile.
    /// </summary>
    private bool unlockedOldSongs = false;
    /// <summary>
    /// Base folder for every save file, ending with a slash; SetPath builds it during Initialize,
    /// so file paths are only valid after that call.
    /// </summary>
    private string profilesPath;
    private long minimumSpace;
    private VD_Profile[] profiles;
    private VD_TextManager textManager;
    private VD_HudManager hudManager;
    private VD_AudioManager audioManager;
    private VD_GameWorldManager gameWorldManager;
    private VD_BrushManager brushManager;
    private VD_MenuManager menuManager;
    private VD_InputManager inputmanager;
    public bool hasCreatedMetaprofileData;
    public bool hasSelectedDefaultLanguage;
    /// <summary>
    /// Language read from the metadata file. CreateProfile falls back to it when the selected
    /// language is the internet one but that language is not unlocked.
    /// </summary>
    private Language defaultLanguge;
    private bool doFlushQuota;
    /// <summary>
    /// Set by SaveGame and cleared by SaveForReal. Only one slot can be pending at a time, and it
    /// is held in profileToSave.
    /// </summary>
    private bool doSaveGame;
    /// <summary>
    /// Set by SaveMetaProfileData() and cleared once both metadata copies are written.
    /// </summary>
    private bool hasToSaveMetaprofileData;
    /// <summary>
    /// Last slot passed to SaveGame. A second call with another slot before SaveIfNeeded replaces
    /// it, so only the newer slot gets written.
    /// </summary>
    private int profileToSave;
    /// <summary>
    /// When true, files pass through DecryptXML before parsing. A file whose root still has several
    /// child nodes is returned unchanged, so plain files stay readable.
    /// </summary>
    public bool DecryptData = true;
    /// <summary>
    /// When true, WriteProfile and SaveMetaProfileData rewrite each freshly written file in
    /// encrypted form.
    /// </summary>
    public bool EncryptData = true;

    void Awake()
    {
        // Registers the singleton. Initialize reads the other managers' Instance fields the same
        // way, so it relies on their Awake having run first.
        Instance = this;
    }

    public void SetUnlockedOldSongs()
    {
        unlockedOldSongs = true;
    }

    public bool GetUnlockedOldSongs()
    {
        return unlockedOldSongs;
    }

    void SetPath()
    {
        // Both branches yield persistentDataPath plus a slash, so on every platform the save files
        // land in Unity's per-user data folder.
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer)
        {
            profilesPath = Application.persistentDataPath + "/";
        }
        else
        {
            profilesPath = Application.persistentDataPath + "/";
        }
    }

    public override void Initialize()
    {
        // Base setup runs first, then the flags are cleared so that a repeated Initialize starts
        // with no pending saves.
        base.Initialize();
        this.hasCreatedMetaprofileData = false;
        this.hasSelectedDefaultLanguage = false;
        doSaveGame = false;
        doFlushQuota = false;
        hasToSaveMetaprofileData = false;
        // Manager references are cached here, so every later call depends on Initialize having
        // run.
        textManager = VD_TextManager.Instance;
        hudManager = VD_HudManager.Instance;
        audioManager = VD_AudioManager.Instance;
        brushManager = VD_BrushManager.Instance;
        gameWorldManager = VD_GameWorldManager.Instance;
        menuManager = VD_MenuManager.Instance;
        inputmanager = VD_InputManager.Instance;
        SetPath();
        // Every slot is created and initialized before any load, because Reset calls
        // HasSeenInternetLanguage, which scans the whole array.
        profiles = new VD_Profile[numProfiles];
        for (int i = 0; i < profiles.Length; i++)
        {
            profiles[i] = new VD_Profile();
            profiles[i].Initialize();
        }
        // Each slot is reset and then filled from disk. Because HasSeenInternetLanguage scans all
        // slots, slots loaded earlier can change the reset defaults of later ones. The load result
        // is not used here; corruption is kept in the profile's isCorrupted flag.
        for (int profileNumber = 0; profileNumber < profiles.Length; profileNumber++)
        {
            profiles[profileNumber].Reset(brushManager.defaultBrushColor, HasSeenInternetLanguage());
            LoadProfile(profileNumber, true);
        }
        // Must follow the loads, since choosing a slot depends on each profile's isEmpty and
        // isCorrupted flags.
        InitSelectedProfile();
    }

    private void InitSelectedProfile()
    {
        // Zero is the default for when the metadata gives no selected slot; LoadMetaProfileData
        // overwrites it when it reads one.
        selectedProfile = 0;
        LoadMetaProfileData();
        // If the remembered slot cannot be used, the first usable slot is taken. If none exists,
        // the first empty slot is reset and selected, or slot 0 when every slot holds data.
        // Example with five slots where 0 is corrupted, 1 is empty and 2 is valid: slot 2 is
        // chosen. With 0 corrupted and 1 to 4 empty: slot 1 is reset and chosen.
        if (profiles[selectedProfile].isEmpty || profiles[selectedProfile].isCorrupted)
        {
            if (SelectNonEmptyNorCorruptedProfile() == false)
            {
                int profileSlot = FindEmptySlotOrReturnFirstSlot();
                profiles[profileSlot].Reset(brushManager.defaultBrushColor, HasSeenInternetLanguage());
                selectedProfile = profileSlot;
            }
        }
        // Applies the slot's settings to the managers without writing the metadata again.
        SetSelectedProfile(selectedProfile, false);
    }

    /// <summary>
    /// True when any non-empty slot has the TriedInternetLanguage event. Reset receives this so a
    /// fresh profile can inherit the flag. Returns false when every slot is empty.
    /// </summary>
    bool HasSeenInternetLanguage()
    {
        for (int i = 0; i < profiles.Length; i++)
            if (!profiles[i].isEmpty && profiles[i].EventHappened(GameEvent.TriedInternetLanguage))
                return true;
        return false;
    }

    /// <summary>
    /// Returns the lowest empty index. When every slot holds data, slot 0 is returned and the
    /// caller overwrites it.
    /// </summary>
    private int FindEmptySlotOrReturnFirstSlot()
    {
        for (int i = 0; i < profiles.Length; i++)
        {
            if (profiles[i].isEmpty)
                return i;
        }
        return 0;
    }

    /// <summary>
    /// Scans from slot 0 and stops at the first slot that is neither empty nor corrupted. It
    /// selects that slot and writes both metadata copies at once rather than deferring them. The
    /// local profileNotFound becomes true when a slot is found, and that value is returned. When no
    /// slot qualifies, the selected index is left unchanged.
    /// </summary>
    private bool SelectNonEmptyNorCorruptedProfile()
    {
        int i;
        bool profileNotFound = false;
        for (i = 0; i < profiles.Length && profileNotFound == false; i++)
        {
            if (!profiles[i].isEmpty && !profiles[i].isCorrupted)
            {
                profileNotFound = true;
                selectedProfile = i;
                SaveMetaProfileData(0);
                SaveMetaProfileData(1);
            }
        }
        return profileNotFound;
    }
    
	/// <summary>
	/// Grants achievements from the selected profile's level and from events as reported by
	/// gameWorldManager; it never revokes one. Level thresholds follow the chapter-times-100
	/// numbering. Example: level 305 grants YOU_ARE_BORN, CHAPTER_1_NORMAL and CHAPTER_2_NORMAL.
	/// </summary>
	void CheckForAchievements(){
		// Needs all five color events. The eraser color is not part of this check.
		if (
			gameWorldManager.EventHappened (GameEvent.GetRedColor) &&
			gameWorldManager.EventHappened (GameEvent.GetBlueColor) &&
			gameWorldManager.EventHappened (GameEvent.GetYellowColor) &&
			gameWorldManager.EventHappened (GameEvent.GetGreenColor) &&
			gameWorldManager.EventHappened (GameEvent.GetBrownColor) 
		) {
			gameWorldManager.SetAchievement(Achievements.MASTER_OF_COLORS);
		}

		if (gameWorldManager.EventHappened (GameEvent.GameCleared)) {
			gameWorldManager.SetAchievement (Achievements.BEAT_STORY);
		}

		if (gameWorldManager.EventHappened (GameEvent.GameClearedInChallengeMode)) {
			gameWorldManager.SetAchievement (Achievements.BEAT_VOID);
		}

        if (GetSelectedProfileLevel() >= 100)
        {
            gameWorldManager.SetAchievement(Achievements.YOU_ARE_BORN);
        }

		if (GetSelectedProfileLevel () >= 200) {
			gameWorldManager.SetAchievement (Achievements.CHAPTER_1_NORMAL);
		}
		if (GetSelectedProfileLevel () >= 300) {
			gameWorldManager.SetAchievement (Achievements.CHAPTER_2_NORMAL);
		}
		if (GetSelectedProfileLevel () >= 400) {
			gameWorldManager.SetAchievement (Achievements.CHAPTER_3_NORMAL);
		}
		if (GetSelectedProfileLevel () >= 500) {
			gameWorldManager.SetAchievement (Achievements.CHAPTER_4_NORMAL);
		}
		// Reaching level 600 also counts as beating the story, even without the GameCleared event.
		if (GetSelectedProfileLevel () >= 600) {
			gameWorldManager.SetAchievement (Achievements.CHAPTER_5_NORMAL);
			gameWorldManager.SetAchievement (Achievements.BEAT_STORY);
		}
        // Each chapter's challenge-mode achievement needs every listed level cleared in challenge
        // mode. Chapter 1 lists nine levels and the others list eight.
        int[] levels;
		bool cleared = true;
        levels = new int[] { 101, 102, 103, 104, 105, 106, 107, 108, 109 };
		// The loop body is empty and the check runs in the increment clause. The first pass only
		// tests the bounds; each later step stores whether levels[i] is cleared and advances,
		// stopping at the first uncleared level. Example: if 101 and 102 are cleared but 103 is
		// not, cleared becomes false after 103 is checked and the loop ends with i at 3. If all
		// levels are cleared, cleared is still true after the last check.
		for (int i = 0; i < levels.Length && cleared; cleared = HasClearedLevelInChallengeMode (levels [i]), i++);
		if (cleared) {
			gameWorldManager.SetAchievement (Achievements.CHAPTER_1_VOID);
        }
		cleared = true;
        levels = new int[] { 201, 202, 203, 204, 205, 206, 207, 208 };
        for (int i = 0; i < levels.Length && cleared; cleared = HasClearedLevelInChallengeMode(levels[i]), i++) ;
        if (cleared)
        {
            gameWorldManager.SetAchievement(Achievements.CHAPTER_2_VOID);
        }
        cleared = true;
        levels = new int[] { 301, 302, 303, 304, 305, 306, 307, 308 };
        for (int i = 0; i < levels.Length && cleared; cleared = HasClearedLevelInChallengeMode(levels[i]), i++) ;
        if (cleared)
        {
            gameWorldManager.SetAchievement(Achievements.CHAPTER_3_VOID);
        }
        cleared = true;
        levels = new int[] { 401, 402, 403, 404, 405, 406, 407, 408 };
        for (int i = 0; i < levels.Length && cleared; cleared = HasClearedLevelInChallengeMode(levels[i]), i++) ;
        if (cleared)
        {
            gameWorldManager.SetAchievement(Achievements.CHAPTER_4_VOID);
        }
        cleared = true;
        levels = new int[] { 501, 502, 503, 504, 505, 506, 507, 508 };
        for (int i = 0; i < levels.Length && cleared; cleared = HasClearedLevelInChallengeMode(levels[i]), i++) ;
        if (cleared)
        {
            gameWorldManager.SetAchievement(Achievements.CHAPTER_5_VOID);
        }
        // BEAT_VOID can also come from all five chapter challenge achievements, recorded as
        // UnlockAchievement events, even when GameClearedInChallengeMode is absent.
        if (gameWorldManager.EventHappened(GameEvent.UnlockAchievement_CHAPTER_1_VOID) && 
            gameWorldManager.EventHappened(GameEvent.UnlockAchievement_CHAPTER_2_VOID) && 
            gameWorldManager.EventHappened(GameEvent.UnlockAchievement_CHAPTER_3_VOID) && 
            gameWorldManager.EventHappened(GameEvent.UnlockAchievement_CHAPTER_4_VOID) && 
            gameWorldManager.EventHappened(GameEvent.UnlockAchievement_CHAPTER_5_VOID)) 
        {
			gameWorldManager.SetAchievement(Achievements.BEAT_VOID);
		}
	}

    /// <summary>
    /// Walks every level number except the last and stops at the first one not cleared in challenge
    /// mode. If all of them are cleared, ii ends on the last index, so the last level decides
    /// GameClearedInChallengeMode. Example with levels {101,102,103}: clearing 101 and 102 raises
    /// ClearedAllLevelsInChallengeModeExceptLast, and clearing 103 as well raises
    /// GameClearedInChallengeMode.
    /// </summary>
    void CheckClearedInChallengeModeGameEvents()
    {
        bool allClear = true;
        int ii = 0;
        for (; ii < gameWorldManager.levelNumbers.Length - 1 && allClear; allClear = HasClearedLevelInChallengeMode(gameWorldManager.levelNumbers[ii]), ii++) { }
        if (allClear)
        {
            gameWorldManager.SetGameEventHappened(GameEvent.ClearedAllLevelsInChallengeModeExceptLast);
            if (HasClearedLevelInChallengeMode(gameWorldManager.levelNumbers[ii]))
            {
                gameWorldManager.SetGameEventHappened(GameEvent.GameClearedInChallengeMode);
            }
        }
    }

    /// <summary>
    /// Only a newly recorded clear (the profile returns true) runs the event check and schedules a
    /// save. Repeating an already cleared level returns false and does nothing else.
    /// </summary>
    public bool SetClearedLevelInChallengeMode(int level)
    {
        if (profiles[selectedProfile].SetClearedLevelInChallengeMode(level))
        {
            CheckClearedInChallengeModeGameEvents();
            SaveGame(selectedProfile);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Works on any slot; the overload below reads the selected slot.
    /// </summary>
    public bool HasClearedLevelInChallengeMode(int profileNumber, int levelNumber)
    {
        return profiles[profileNumber].HasClearedLevelInChallengeMode(levelNumber);
    }
    
    public bool HasClearedLevelInChallengeMode(int levelNumber)
    {
        return profiles[selectedProfile].HasClearedLevelInChallengeMode(levelNumber);
    }

    public bool EventHappened(GameEvent e)
    {
        return profiles[selectedProfile].EventHappened(e);
    }
    
    /// <summary>
    /// The slot-indexed queries and removals do not schedule saves; only the setters do.
    /// </summary>
    public bool EventHappened(int profileNumber, GameEvent e)
    {
        return profiles[profileNumber].EventHappened(e);
    }
    
    public bool RemoveEventHappened(GameEvent e)
    {
        return RemoveEventHappened(selectedProfile, e);
    }

    /// <summary>
    /// The removal changes memory only and reaches disk with the next save of that slot.
    /// </summary>
    public bool RemoveEventHappened(int profileNumber, GameEvent e)
    {
        return profiles[profileNumber].RemoveEventHappened(e);
    }

    public bool SetGameEventHappened(GameEvent e)
    {
        return SetGameEventHappened(selectedProfile, e);
    }

    /// <summary>
    /// Schedules a save only when the profile reports a change, so setting an event that is already
    /// present writes nothing.
    /// </summary>
    public bool SetGameEventHappened(int profileNumber, GameEvent e)
    {
        if (profiles[profileNumber].SetGameEventHappened(e))
        {
            SaveGame(profileNumber);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The unlocked, unviewed and settings helpers below all act on the selected slot. Their
    /// setters schedule a save when something changes, while most of the remove methods only change
    /// memory.
    /// </summary>
    public bool UnlockedMinigameHappened(UnlockedMinigames e)
    {
        return profiles[selectedProfile].UnlockedMinigameHappened(e);
    }

    public bool SetUnlockedMinigameHappened(UnlockedMinigames e)
    {
        if (profiles[selectedProfile].SetUnlockedMinigameHappened(e))
        {
            SaveGame(selectedProfile);
            return true;
        }
        return false;
    }

    public bool RemoveUnlockedMinigameHappened(UnlockedMinigames e)
    {
        return profiles[selectedProfile].RemoveUnlockedMinigameHappened(e);
    }
    
    public int GetUnlockedMinigameCount()
    {
        return profiles[selectedProfile].GetUnlockedMinigameCount();
    }
    
    public bool UnlockedArtGalleryHappened(UnlockedArtGallery e)
    {
        return profiles[selectedProfile].UnlockedArtGalleryHappened(e);
    }

    public bool SetUnlockedArtGalleryHappened(UnlockedArtGallery e)
    {
        if (profiles[selectedProfile].SetUnlockedArtGalleryHappened(e))
        {
            SaveGame(selectedProfile);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Unlike most of the other remove methods, this one schedules a save when an entry was
    /// removed.
    /// </summary>
    public bool RemoveUnlockedArtGalleryHappened(UnlockedArtGallery e)
    {
        if (profiles[selectedProfile].RemoveUnlockedArtGalleryHappened(e))
        {
            SaveGame(selectedProfile);
            return true;
        }
        return false;
    }
    
    public int GetUnlockedArtGalleryCount()
    {
        return profiles[selectedProfile].GetUnlockedArtGalleryCount();
    }

    public bool UnviewedMinigameHappened(ExtrasUnviewedMinigameEvents e)
    {
        return profiles[selectedProfile].UnviewedMinigameHappened(e);
    }
    
    public bool SetUnviewedMinigame(ExtrasUnviewedMinigameEvents e)
    {
        if (profiles[selectedProfile].SetUnviewedMinigame(e))
        {
            SaveGame(selectedProfile);
            return true;
        }
        return false;
    }
    
    public bool RemoveUnviewedMinigameHappened(ExtrasUnviewedMinigameEvents e)
    {
        return profiles[selectedProfile].RemoveUnviewedMinigame(e);
    }
    
    public int GetUnviewedMinigameCount()
    {
        return profiles[selectedProfile].GetUnviewedMinigameCount();
    }
    
    public bool UnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents e)
    {
        return profiles[selectedProfile].UnviewedArtGalleryHappened(e);
    }
    
    public bool SetUnviewedArtGallery(ExtrasUnviewedArtGalleryEvents e)
    {
        if (profiles[selectedProfile].SetUnviewedArtGallery(e))
        {
            SaveGame(selectedProfile);
            return true;
        }
        return false;
    }
    
    public bool RemoveUnviewedArtGalleryHappened(ExtrasUnviewedArtGalleryEvents e)
    {
        return profiles[selectedProfile].RemoveUnviewedArtGallery(e);
    }
    
    public int GetUnviewedArtGalleryCount()
    {
        return profiles[selectedProfile].GetUnviewedArtGalleryCount();
    }
    
    public bool UnviewedSettingsHappened(SettingsUnviewedElements e)
    {
        return profiles[selectedProfile].UnviewedSettingsHappened(e);
    }
    
    public bool SetUnviewedSettings(SettingsUnviewedElements e)
    {
        if (profiles[selectedProfile].SetUnviewedSettings(e))
        {
            SaveGame(selectedProfile);
            return true;
        }
        return false;
    }
    
    public bool RemoveUnviewedSettings(SettingsUnviewedElements e)
    {
        return profiles[selectedProfile].RemoveUnviewedSettings(e);
    }
    
    /// <summary>
    /// Adds one extra unviewed entry when the internet language has been unlocked but this profile
    /// has not tried it. Example: two stored unviewed settings plus that condition give 3.
    /// </summary>
    public int GetUnviewedSettingsCount()
    {
        if (!profiles[selectedProfile].EventHappened(GameEvent.TriedInternetLanguage) &&
            textManager.HasUnlockedInternetLanguage())
        {
            return profiles[selectedProfile].GetUnviewedSettingsCount() + 1;
        }
        return profiles[selectedProfile].GetUnviewedSettingsCount();
    }
    
    /// <summary>
    /// Resets every other slot in memory only; their files stay on disk. HasSeenInternetLanguage is
    /// evaluated for each reset, so slots reset earlier no longer count for later ones.
    /// </summary>
    public void UnloadAllProfilesExceptSelected()
    {
        for (int i = 0; i < profiles.Length; i++)
        {
            if (selectedProfile != i)
            {
                profiles[i].Reset(brushManager.defaultBrushColor, HasSeenInternetLanguage());
            }
        }
    }

    /// <summary>
    /// Entry point for the selected slot; the slot-indexed overload also runs after each profile
    /// file is loaded.
    /// </summary>
    public void CheckColorEventsClearedLevelsAndGetColors()
    {
        CheckColorEventsClearedLevelsAndGetColors(this.selectedProfile);
    }

    /// <summary>
    /// Removes any color gained without the matching tutorial clear. For each color whose
    /// ClearedLevelWith...Tutorial event is missing, the Get...Color event is removed; if this is
    /// the selected slot and the brush uses that color, the brush returns to the default color. The
    /// blue tutorial also guards the eraser color, and its brush check uses TerrainColor.Black.
    /// These removals do not schedule a save.
    /// </summary>
    void CheckColorEventsClearedLevelsAndGetColors(int profileSlot)
    {
        if (EventHappened(profileSlot, GameEvent.ClearedLevelWithBlueTutorial) == false)
        {
            RemoveEventHappened(profileSlot, GameEvent.GetBlueColor);
            RemoveEventHappened(profileSlot, GameEvent.GetEraserColor);
            if (selectedProfile == profileSlot && brushManager.GetSelectedBrushTerrainColor() == TerrainColor.Black)
            {
                brushManager.SetSelectedBrushColor(brushManager.defaultBrushColor);
            }
        }
        if (EventHappened(profileSlot, GameEvent.ClearedLevelWithGreenTutorial) == false)
        {
            RemoveEventHappened(profileSlot, GameEvent.GetGreenColor);
            if (selectedProfile == profileSlot && brushManager.GetSelectedBrushTerrainColor() == TerrainColor.Green)
            {
                brushManager.SetSelectedBrushColor(brushManager.defaultBrushColor);
            }
        }
        if (EventHappened(profileSlot, GameEvent.ClearedLevelWithBrownTutorial) == false)
        {
            RemoveEventHappened(profileSlot, GameEvent.GetBrownColor);
            if (selectedProfile == profileSlot && brushManager.GetSelectedBrushTerrainColor() == TerrainColor.Brown)
            {
                brushManager.SetSelectedBrushColor(brushManager.defaultBrushColor);
            }
        }
        if (EventHappened(profileSlot, GameEvent.ClearedLevelWithRedTutorial) == false)
        {
            RemoveEventHappened(profileSlot, GameEvent.GetRedColor);
            if (selectedProfile == profileSlot && brushManager.GetSelectedBrushTerrainColor() == TerrainColor.Red)
            {
                brushManager.SetSelectedBrushColor(brushManager.defaultBrushColor);
            }
        }
        if (EventHappened(profileSlot, GameEvent.ClearedLevelWithYellowTutorial) == false)
        {
            RemoveEventHappened(profileSlot, GameEvent.GetYellowColor);
            if (selectedProfile == profileSlot && brushManager.GetSelectedBrushTerrainColor() == TerrainColor.Yellow)
            {
                brushManager.SetSelectedBrushColor(brushManager.defaultBrushColor);
            }
        }
        if (EventHappened(profileSlot, GameEvent.ClearedLevelWithEraserTutorial) == false)
        {
            RemoveEventHappened(profileSlot, GameEvent.HasDoneEraserTutorial);
        }
        // Runs whichever slot was checked, so the brush manager's added palette colors are cleared
        // even when an unselected slot is loaded.
        brushManager.ResetAddedPaletteColors();
    }

    public void Reset()
    {

    }

    /// <summary>
    /// Reads the flags set during loading: a slot whose file was missing is empty, and one whose
    /// file was bad or incomplete is corrupted.
    /// </summary>
    public bool SelectedProfileIsEmptyOrCorrupted()
    {
        return (profiles[selectedProfile].isEmpty || profiles[selectedProfile].isCorrupted);
    }

    public bool AllProfilesAreEmptyOrCorrupted()
    {
        bool allProfilesAreEmptyOrCorrupted = true;
        int i;
        // Uses the same empty-body loop as CheckForAchievements and stops at the first usable
        // slot, so the result is true only when every slot is empty or corrupted.
        for (i = 0; i < profiles.Length && allProfilesAreEmptyOrCorrupted; allProfilesAreEmptyOrCorrupted = (profiles[i].isEmpty || profiles[i].isCorrupted), i++) ;
        return allProfilesAreEmptyOrCorrupted;
    }

    public bool IsProfileEmpty(int profileSlot)
    {
        return profiles[profileSlot].isEmpty;
    }

    public bool IsProfileCorrupted(int profileSlot)
    {
        return profiles[profileSlot].isCorrupted;
    }

    public int GetSelectedProfileNumber()
    {
        return selectedProfile;
    }

    public string GetProfileName(int profileSlot)
    {
        return profiles[profileSlot].name;
    }

    /// <summary>
    /// Each slot has two copies. The file name is the slot digits, then the copy number, then
    /// savegame.xml. Example: slot 2, copy 1 gives 21savegame.xml under profilesPath.
    /// </summary>
    protected string GetProfileFile(int profileSlot, int fileCopyNumber)
    {
        return profilesPath + profileSlot.ToString() + fileCopyNumber.ToString() + "savegame.xml";
    }

    /// <summary>
    /// Metadata is shared by all slots, so only the copy number prefixes the name, giving for
    /// example 0metaprofiledata.xml.
    /// </summary>
    protected string GetProfileMetaDataFile(int fileCopyNumber)
    {
        return profilesPath + fileCopyNumber.ToString() + "metaprofiledata.xml";
    }

    public string GetCurrentProfileName()
    {
        return GetProfileName(selectedProfile);
    }

    /// <summary>
    /// Writes pending saves first so the previous slot's data is on disk before the selection
    /// changes. For a non-empty slot, it pushes the stored language, HUD mode, challenge flag, play
    /// time, volumes, mouse speed, last level, brush color and screen size into their managers. An
    /// empty slot only gets default screen settings. Challenge events and achievements are then
    /// derived again for the new slot.
    /// </summary>
    public void SetSelectedProfile(int profileSlot, bool saveProfileMetadata)
    {
        this.SaveIfNeeded();
        selectedProfile = profileSlot;
        if (profiles[selectedProfile].isEmpty == false)
        {
            textManager.SetSelectedLanguage(profiles[profileSlot].selectedLanguage);
            hudManager.SetHudMode(profiles[profileSlot].hudMode);
            gameWorldManager.SetChallengeModeActivated(profiles[profileSlot].challengeModeActivated);
            gameWorldManager.SetTimePlayed(profiles[profileSlot].timePlayed);
            audioManager.SetVoiceVolume(profiles[profileSlot].voiceVolume);
            audioManager.SetFXVolume(profiles[profileSlot].fxVolume);
            audioManager.SetSongVolume(profiles[profileSlot].songVolume);
            audioManager.SetNewSongs(profiles[profileSlot].newSongs);
            inputmanager.SetMouseSpeed(profiles[profileSlot].mouseSensibility);
            menuManager.SetCurrentLevelNumber(profiles[profileSlot].lastLevelPlayed);
            brushManager.SetSelectedBrushColor(profiles[profileSlot].selectedBrushManagerColor);
            if (saveProfileMetadata)
            {
                // Written immediately, not deferred, with selectedProfile already pointing at the
                // new slot.
                SaveMetaProfileDataForReal();
            }
            // The stored width and height are floats and are truncated to ints for the
            // configuration manager.
            VD_ConfigurationManager.GetInstance().Initialize((int)profiles[profileSlot].lWidth, (int)profiles[profileSlot].lHeight, profiles[profileSlot].lFullscreen);
        }
        else
        {
            VD_ConfigurationManager.GetInstance().SetDefaults();
        }
        CheckClearedInChallengeModeGameEvents();
        CheckForAchievements();
    }

    /// <summary>
    /// Tries copy 0 and falls back to copy 1 only when copy 0 is judged corrupted. A missing copy 0
    /// is not corrupted, so the slot is marked empty without reading copy 1. Returns the corruption
    /// flag of the last copy read, so true means the slot could not be loaded cleanly.
    /// </summary>
    public bool LoadProfile(int profileSlot, bool aInitializeScreen)
    {
        bool corruptedFile;
        bool returnValue = LoadProfile(profileSlot, 0, out corruptedFile, aInitializeScreen);
        if (corruptedFile)
        {
            // Copy 1 is loaded into the same slot, and its result replaces the first one.
            returnValue = LoadProfile(profileSlot, 1, out corruptedFile, aInitializeScreen);
        }
        return returnValue;
    }

    /// <summary>
    /// Parses one copy element by element. Each known element must be followed by a text node, or
    /// the file is flagged corrupted; unknown elements are ignored. After reading, the file also
    /// counts as corrupted unless all thirteen required fields were found. Screen size, fullscreen
    /// and minigame scores are optional. The corruption flag is returned and also stored in the
    /// profile.
    /// </summary>
    private bool LoadProfile(int profileSlot, int fileCopyNumber, out bool corruptedFile, bool aInitializeScreen)
    {
        string current = GetProfileFile(profileSlot, fileCopyNumber);

        corruptedFile = false;
        if (IsMemoryFull())
            return true;

        bool nameHasBeenProcessed = false;
        bool languageHasBeenProcessed = false;
        bool lastColorHasBeenProcessed = false;
        bool newsongsHasBeenProcessed = false;
        bool hudModeHasBeenProcessed = false;
        bool fxVolumeHasBeenProcessed = false;
        bool voiceVolumeHasBeenProcessed = false;
        bool songVolumeHasBeenProcessed = false;
        bool mouseSensibilityHasBeenProcessed = false;
        bool levelHasBeenProcessed = false;
        bool lastLevelPlayedHasBeenProcessed = false;
        bool challengeModeActivatedHasBeenProcessed = false;
        bool timePlayedHasBeenProcessed = false;

        // Checked once and used again at the end, where a missing file never counts as corrupted.
        bool fileExists = (File.Exists(current));

        if (fileExists)
        {
            XmlTextReader reader;
            // With decryption on, the whole file is decrypted into an in-memory string; DecryptXML
            // returns plaintext files unchanged.
            if (DecryptData)
            {
                reader = new XmlTextReader(new StringReader(DecryptXML(current)));
            }
            else
            {
                reader = new XmlTextReader(current);
            }
            // Turns off resolution of external resources such as DTDs while the file is parsed.
            reader.XmlResolver = null;

            // The slot is reset before parsing, so fields absent from the file keep Reset's
            // defaults instead of values from an earlier load.
            profiles[profileSlot].Reset(brushManager.defaultBrushColor, HasSeenInternetLanguage());
            try
            {
            // Once an element is matched, a single Read moves to its content. An element without
            // text, such as an empty one, yields a non-text node and flags the file as corrupted.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("name") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].name = reader.Value;
                        // A name is what marks the slot as holding a profile. A file without one
                        // stays empty and is also flagged corrupted by the final check.
                        profiles[profileSlot].isEmpty = false;
                        nameHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("event") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        // StringToEvent throws ArgumentException on an unknown event name; the
                        // handler below catches it and marks the file corrupted.
                        profiles[profileSlot].SetGameEventHappened(StringToEvent(reader.Value));
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("unlocked_minigame") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        UnlockedMinigames e = (UnlockedMinigames)Enum.Parse(typeof(UnlockedMinigames), reader.Value);
                        profiles[profileSlot].SetUnlockedMinigameHappened(e);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("unlocked_artgallery") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        UnlockedArtGallery e = (UnlockedArtGallery)Enum.Parse(typeof(UnlockedArtGallery), reader.Value);
                        profiles[profileSlot].SetUnlockedArtGalleryHappened(e);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("unviewed_minigame") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        ExtrasUnviewedMinigameEvents e = (ExtrasUnviewedMinigameEvents)Enum.Parse(typeof(ExtrasUnviewedMinigameEvents), reader.Value);
                        profiles[profileSlot].SetUnviewedMinigame(e);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("unviewed_artgallery") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        ExtrasUnviewedArtGalleryEvents e = (ExtrasUnviewedArtGalleryEvents)Enum.Parse(typeof(ExtrasUnviewedArtGalleryEvents), reader.Value);
                        profiles[profileSlot].SetUnviewedArtGallery(e);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("unviewed_settings") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        SettingsUnviewedElements e = (SettingsUnviewedElements)Enum.Parse(typeof(SettingsUnviewedElements), reader.Value);
                        profiles[profileSlot].SetUnviewedSettings(e);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("challengelevelcleared") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        // Level numbers must parse as int. Bad text raises FormatException or
                        // OverflowException, and both are caught below.
                        profiles[profileSlot].SetClearedLevelInChallengeMode(int.Parse(reader.Value));
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("language") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].selectedLanguage = StringToLanguage(reader.Value);
                        languageHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("newsongs") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].newSongs = bool.Parse(reader.Value);
                        newsongsHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("hudmode") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].hudMode = StringToHudMode(reader.Value);
                        hudModeHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("fxvolume") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].fxVolume = float.Parse(reader.Value);
                        fxVolumeHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("voicevolume") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].voiceVolume = float.Parse(reader.Value);
                        voiceVolumeHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("songvolume") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].songVolume = float.Parse(reader.Value);
                        songVolumeHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("mouse_sensibility") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].mouseSensibility = float.Parse(reader.Value);
                        mouseSensibilityHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("level") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        // level holds the highest level reached, while lastLevelPlayed is the
                        // level the menu resumes at.
                        profiles[profileSlot].level = int.Parse(reader.Value);
                        levelHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("lastlevelplayed") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].lastLevelPlayed = int.Parse(reader.Value);
                        lastLevelPlayedHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("width") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        // Width, height and fullscreen are not required fields, so a file without
                        // them still loads with Reset's values.
                        profiles[profileSlot].lWidth = float.Parse(reader.Value);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("height") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].lHeight = float.Parse(reader.Value);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("fullscreen") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].lFullscreen = bool.Parse(reader.Value);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("challengemodeactivated") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].challengeModeActivated = bool.Parse(reader.Value);
                        challengeModeActivatedHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("timeplayed") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].timePlayed = float.Parse(reader.Value);
                        timePlayedHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("selectedbrushmanagercolor") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].selectedBrushManagerColor = StringToTerrainColor(reader.Value);
                        lastColorHasBeenProcessed = true;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("crawlaggar") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        // Minigame scores and trophies are optional too, and the trophy text is
                        // stored exactly as read.
                        profiles[profileSlot].CrawlaggarPoints = int.Parse(reader.Value);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("crawlaggarTrophy") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].CrawlaggarTrophy = reader.Value;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("vaccumore") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].VaccumorePoints = int.Parse(reader.Value);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("vaccumoreTrophy") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].VaccumoreTrophy = reader.Value;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("shyphonith") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].ShyphonithPoints = int.Parse(reader.Value);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("shyphonithTrophy") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].ShyphonithTrophy = reader.Value;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("klimeth") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].KlimethPoints = int.Parse(reader.Value);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("klimethTrophy") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].KlimethTrophy = reader.Value;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("custodiss") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].CustodissPoints = int.Parse(reader.Value);
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name.CompareTo("custodissTrophy") == 0)
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        profiles[profileSlot].CustodissTrophy = reader.Value;
                    }
                    else
                    {
                        corruptedFile = true;
                    }
                }
            }
            }
            catch (FormatException) { corruptedFile = true; }
            catch (OverflowException) { corruptedFile = true; }
            catch (ArgumentException) { corruptedFile = true; }
            // Parsing stops at the first caught exception. Fields read before it stay in the
            // profile, and the file is flagged corrupted. The reader is closed on both paths.
            reader.Close();
            // Runs after every load of an existing file and removes colors whose tutorials are not
            // recorded for this slot.
            CheckColorEventsClearedLevelsAndGetColors(profileSlot);
        }
        else
        {
            // A missing file leaves the slot empty under the name EMPTY.
            profiles[profileSlot].name = "EMPTY";
            profiles[profileSlot].isEmpty = true;
        }
        // Missing required fields count only against an existing file. Example: a file with every
        // field except timeplayed is flagged corrupted, while a slot with no file is simply empty.
        corruptedFile = (corruptedFile || (fileExists && !(nameHasBeenProcessed && languageHasBeenProcessed && newsongsHasBeenProcessed && hudModeHasBeenProcessed && fxVolumeHasBeenProcessed && voiceVolumeHasBeenProcessed && songVolumeHasBeenProcessed && mouseSensibilityHasBeenProcessed && levelHasBeenProcessed && lastLevelPlayedHasBeenProcessed && challengeModeActivatedHasBeenProcessed && timePlayedHasBeenProcessed && lastColorHasBeenProcessed)));
        if (corruptedFile)
        {
            profiles[profileSlot].isCorrupted = true;
            // The profile's isCorrupted flag is what InitSelectedProfile and the slot queries
            // check later.
            Debug.Log(" ERROR FILE " + profileSlot + " CORRUPTED - filename : " + current);
        }
        return corruptedFile;
    }

    /// <summary>
    /// Returns the level the profile resumes at, which can be lower than the highest level reached
    /// that GetSelectedProfileLevel returns.
    /// </summary>
    public int GetSelectedProfileLastLevelPlayed()
    {
        return profiles[selectedProfile].lastLevelPlayed;
    }
    
    public int GetSelectedProfileLevel()
    {
        return profiles[selectedProfile].level;
    }

    public int GetProfileLevel(int profileSlot)
    {
        return profiles[profileSlot].level;
    }

    /// <summary>
    /// Minigame names are matched exactly and are case-sensitive. Any other name yields 0 here and
    /// an empty string from GetMinigameTrophy.
    /// </summary>
    public int GetMinigamePoints(string aMinigame)
    {
        switch(aMinigame)
        {
            case "Crawlaggar":
                return profiles[selectedProfile].CrawlaggarPoints;
            case "Vaccumore":
                return profiles[selectedProfile].VaccumorePoints;
            case "Shyphonith":
                return profiles[selectedProfile].ShyphonithPoints;
            case "Klimeth":
                return profiles[selectedProfile].KlimethPoints;
            case "Custodiss":
                return profiles[selectedProfile].CustodissPoints;
            default:
                return 0;
        }
    }

    public string GetMinigameTrophy(string aMinigame)
    {
        switch(aMinigame)
        {
            case "Crawlaggar":
                return profiles[selectedProfile].CrawlaggarTrophy;
            case "Vaccumore":
                return profiles[selectedProfile].VaccumoreTrophy;
            case "Shyphonith":
                return profiles[selectedProfile].ShyphonithTrophy;
            case "Klimeth":
                return profiles[selectedProfile].KlimethTrophy;
            case "Custodiss":
                return profiles[selectedProfile].CustodissTrophy;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Unknown names are ignored, and neither setter schedules a save; the values reach disk with
    /// the next save of the selected slot.
    /// </summary>
    public void SetMinigamePoints(string aMinigame, int aPoints)
    {
        switch(aMinigame)
        {
            case "Crawlaggar":
                profiles[selectedProfile].CrawlaggarPoints = aPoints;
                break;
            case "Vaccumore":
                profiles[selectedProfile].VaccumorePoints = aPoints;
                break;
            case "Shyphonith":
                profiles[selectedProfile].ShyphonithPoints = aPoints;
                break;
            case "Klimeth":
                profiles[selectedProfile].KlimethPoints = aPoints;
                break;
            case "Custodiss":
                profiles[selectedProfile].CustodissPoints = aPoints;
                break;
        }
    }

    public void SetMinigameTrophy(string aMinigame, string aTrophy)
    {
        switch(aMinigame)
        {
            case "Crawlaggar":
                profiles[selectedProfile].CrawlaggarTrophy = aTrophy;
                break;
            case "Vaccumore":
                profiles[selectedProfile].VaccumoreTrophy = aTrophy;
                break;
            case "Shyphonith":
                profiles[selectedProfile].ShyphonithTrophy = aTrophy;
                break;
            case "Klimeth":
                profiles[selectedProfile].KlimethTrophy = aTrophy;
                break;
            case "Custodiss":
                profiles[selectedProfile].CustodissTrophy = aTrophy;
                break;
        }
    }

    public bool IsMemoryFull()
    {
        return false;
    }

    /// <summary>
    /// Performs the deferred writes. It writes the profile recorded by the last SaveGame and then
    /// both metadata copies, each only when its flag is set.
    /// </summary>
    public void SaveIfNeeded()
    {
        if (doSaveGame)
        {
            SaveForReal();
        }
        if (hasToSaveMetaprofileData)
        {
            SaveMetaProfileDataForReal();
        }
    }

    public bool GetNewSongs()
    {
        return profiles[selectedProfile].newSongs;
    }

    /// <summary>
    /// Changes memory only; no save is scheduled.
    /// </summary>
    public void SetNewSongs(bool aNewSongs)
    {
        profiles[selectedProfile].newSongs = aNewSongs;
    }
    
    /// <summary>
    /// Records progress for the selected slot. level only rises: replaying 102 after reaching 305
    /// keeps 305. lastLevelPlayed follows the argument when asked. Events are granted from the
    /// argument level, not the stored maximum.
    /// </summary>
    public void UpdateSelectedProfileLevel(int level, bool updateLastLevelPlayed)
    {
        if (updateLastLevelPlayed)
        {
            profiles[selectedProfile].lastLevelPlayed = level;
        }
        if (level > profiles[selectedProfile].level)
        {
            profiles[selectedProfile].level = level;
        }
        // Mirrors the text manager's unlock into a game event, which is set only on the first
        // update after unlocking.
        if (textManager.HasUnlockedInternetLanguage() && !gameWorldManager.EventHappened(GameEvent.UnlockedInternetLanguage))
        {
            gameWorldManager.SetGameEventHappened(GameEvent.UnlockedInternetLanguage);
        }
        // In challenge mode, or when debugging with the Challenge level flag, every tutorial and
        // color event is granted at once, together with UnlockedChallengeMode and GameCleared.
        if ((gameWorldManager.IsChallengeModeActivated() ||
            (gameWorldManager.debugging && (gameWorldManager.debuggingLevelFlags == LevelFlags.Challenge))))
        {
            gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithBabyBornTransform);
            gameWorldManager.SetGameEventHappened(GameEvent.GetBlueColor);
            gameWorldManager.SetGameEventHappened(GameEvent.GetEraserColor);
            gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithBlueTutorial);
            gameWorldManager.SetGameEventHappened(GameEvent.HasDoneEraserTutorial);
            gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithEraserTutorial);
            gameWorldManager.SetGameEventHappened(GameEvent.GetGreenColor);
            gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithGreenTutorial);
            gameWorldManager.SetGameEventHappened(GameEvent.GetBrownColor);
            gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithBrownTutorial);
            gameWorldManager.SetGameEventHappened(GameEvent.GetRedColor);
            gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithRedTutorial);
            gameWorldManager.SetGameEventHappened(GameEvent.GetYellowColor);
            gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithYellowTutorial);
            gameWorldManager.SetGameEventHappened(GameEvent.UnlockedChallengeMode);
            gameWorldManager.SetGameEventHappened(GameEvent.GameCleared);
        }
        else
        {
            // Story mode grants events by level thresholds. Example: level 305 grants the
            // baby-born, blue, eraser, green and brown events and the chapter 1 and 2
            // achievements, but not red, which needs 403.
            if (level >= 103)
            {
                gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithBabyBornTransform); //Avoid pause menu at level 103 tutorial
            }
            if (level >= 103)
            {
                // Each color event comes with the tutorial-cleared event that
                // CheckColorEventsClearedLevelsAndGetColors requires, so a later load keeps the
                // color.
                gameWorldManager.SetGameEventHappened(GameEvent.GetBlueColor);
                gameWorldManager.SetGameEventHappened(GameEvent.GetEraserColor); 
                gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithBlueTutorial);
            }
            if (level >= 104)
            {
                gameWorldManager.SetGameEventHappened(GameEvent.HasDoneEraserTutorial);
                gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithEraserTutorial);
            }
            if (level >= 200)
            {
				// Chapter achievements are also granted here, at each multiple of 100, using the
				// same thresholds as CheckForAchievements.
				gameWorldManager.SetAchievement (Achievements.CHAPTER_1_NORMAL);
            }
            if (level >= 203)
            {
                gameWorldManager.SetGameEventHappened(GameEvent.GetGreenColor);
                gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithGreenTutorial);
            }
            if (level >= 300)
            {
				gameWorldManager.SetAchievement (Achievements.CHAPTER_2_NORMAL);
            }
            if (level >= 303)
            {
                gameWorldManager.SetGameEventHappened(GameEvent.GetBrownColor);
                gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithBrownTutorial);
            }
            if (level >= 400)
            {
                gameWorldManager.SetAchievement (Achievements.CHAPTER_3_NORMAL);
            }
            if (level >= 403)
            {
                gameWorldManager.SetGameEventHappened(GameEvent.GetRedColor);
                gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithRedTutorial);
            }
            if (level >= 500)
            {
				gameWorldManager.SetAchievement (Achievements.CHAPTER_4_NORMAL);
            }
            if (level >= 503)
            {
                gameWorldManager.SetGameEventHappened(GameEvent.GetYellowColor);
                gameWorldManager.SetGameEventHappened(GameEvent.ClearedLevelWithYellowTutorial);
            }
            if (level >= 600)
            {
				gameWorldManager.SetAchievement (Achievements.CHAPTER_5_NORMAL);
                gameWorldManager.SetGameEventHappened(GameEvent.GameCleared);
            }
        }
        // The current challenge flag and brush color are copied into the profile before the save
        // is scheduled; SaveForReal copies the remaining settings.
        profiles[selectedProfile].challengeModeActivated = gameWorldManager.IsChallengeModeActivated();
        profiles[selectedProfile].selectedBrushManagerColor = brushManager.GetSelectedBrushTerrainColor();
        CheckForAchievements();
        // Only schedules the write; SaveIfNeeded performs it.
        SaveGame();
    }

    /// <summary>
    /// These four parsers map a stored name to its enum value. An unknown name throws
    /// ArgumentException, which the load loops catch as corruption.
    /// </summary>
    public Language StringToLanguage(string languageString)
    {
        return (Language)Enum.Parse(typeof(Language), languageString);
    }

    public GameEvent StringToEvent(string eventString)
    {
        return (GameEvent)Enum.Parse(typeof(GameEvent), eventString);
    }

    public HudMode StringToHudMode(string hudModeString)
    {
        return (HudMode)Enum.Parse(typeof(HudMode), hudModeString);
    }

    public TerrainColor StringToTerrainColor(string terrainColorString)
    {
        return (TerrainColor)Enum.Parse(typeof(TerrainColor), terrainColorString);
    }

    /// <summary>
    /// True only when the selected profile's name compares equal to unlockAllLevelsCode and cheats
    /// are allowed.
    /// </summary>
    public bool IsLEscum()
    {
        return (profiles[selectedProfile].name.CompareTo(unlockAllLevelsCode) == 0 && gameWorldManager.allowCheats);
    }

    /// <summary>
    /// Builds a profile in the given slot from the current manager settings and writes both copies
    /// immediately, then selects it and writes the metadata. Reset discards whatever data the slot
    /// held before.
    /// </summary>
    public void CreateProfile(string newName, int profileSlot)
    {
        // A language that is not unlocked is not kept; it falls back to the language read from the
        // metadata before being copied into the profile.
        if (textManager.GetSelectedLanguage() == Language.Internet && !textManager.HasUnlockedInternetLanguage())
        {
            textManager.SetSelectedLanguage(defaultLanguge);
        }
        profiles[profileSlot].Reset(brushManager.defaultBrushColor, HasSeenInternetLanguage());
        if (newName.CompareTo(unlockAllLevelsCode) == 0 && gameWorldManager.allowCheats)
        {
            profiles[profileSlot].name = newName;
            profiles[profileSlot].hudMode = hudManager.GetHudMode();
            profiles[profileSlot].selectedLanguage = textManager.GetSelectedLanguage();
            // The cheat name starts at level 600, which the level checks treat as every chapter
            // cleared, while play resumes at level 101.
            profiles[profileSlot].level = 600;
            profiles[profileSlot].lastLevelPlayed = 101;
            profiles[profileSlot].challengeModeActivated = false;
        }
        else
        {
            profiles[profileSlot].name = newName;
            profiles[profileSlot].hudMode = hudManager.GetHudMode();
            profiles[profileSlot].selectedLanguage = textManager.GetSelectedLanguage();
            profiles[profileSlot].level = 0;
            profiles[profileSlot].lastLevelPlayed = 0;
            profiles[profileSlot].challengeModeActivated = false;
            profiles[profileSlot].timePlayed = 0;
        }
        profiles[profileSlot].voiceVolume = audioManager.GetVoiceVolume();
        profiles[profileSlot].fxVolume = audioManager.GetFXVolume();
        profiles[profileSlot].songVolume = audioManager.GetSongVolume();
        profiles[profileSlot].mouseSensibility = inputmanager.GetMouseSpeed();
        // Must be cleared before SetSelectedProfile, which applies settings only for a non-empty
        // slot.
        profiles[profileSlot].isEmpty = false;
        VD_ConfigurationManager screen = VD_ConfigurationManager.GetInstance();
        profiles[profileSlot].lWidth = screen.GetScreenWidth();
        profiles[profileSlot].lHeight = screen.GetScreenHeight();
        profiles[profileSlot].lFullscreen = screen.GetFullscreen();

        WriteProfile(profileSlot, 0);
        WriteProfile(profileSlot, 1);
        // Passing true writes the metadata immediately so the new selection survives a restart.
        SetSelectedProfile(profileSlot, true);

        // Checked after selection, because IsLEscum reads the selected slot.
        if (this.IsLEscum())
        {
            this.gameWorldManager.SetGameEventHappened(GameEvent.UnlockedInternetLanguage);
        }
    }

    /// <summary>
    /// Writes one copy as indented UTF-8 XML under a profile root, with the body produced by the
    /// profile itself, then encrypts the file in place if enabled. IO errors are logged and
    /// swallowed, so a failed copy leaves the other copy as the fallback.
    /// </summary>
    private void WriteProfile(int profileSlot, int fileCopyNumber)
    {
        try
        {
            if (!IsMemoryFull())
            {
                XmlTextWriter writer = new XmlTextWriter(GetProfileFile(profileSlot, fileCopyNumber), new System.Text.UTF8Encoding());
                try
                {
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteStartElement("profile");
                    profiles[profileSlot].SaveProfileStuff(writer, gameWorldManager);
                    writer.WriteEndElement();
                    writer.WriteWhitespace("\n");
                    writer.WriteEndDocument();
                }
                finally
                {
                    // Closed before EncryptXML, which reloads the same file from disk.
                    writer.Close();
                }
                if (this.EncryptData)
                {
                    EncryptXML(GetProfileFile(profileSlot, fileCopyNumber));
                }
                // Do flush
                doFlushQuota = true;
            }
        }
        catch (IOException exIO)
        {
            Debug.Log("ERROR Archivo : " + fileCopyNumber + " - " + exIO.ToString());
        }
    }

    /// <summary>
    /// Clears the slot in memory, removes both copies, then moves the selection to the first usable
    /// slot and writes the metadata when one is found. If none remains, the first empty slot is
    /// selected, which can be the deleted one. The menu is then told the resulting slot.
    /// File.Delete does not throw when a copy is already missing.
    /// </summary>
    public void DeleteProfile(int profileSlot)
    {
        try
        {
            profiles[profileSlot].Reset(brushManager.defaultBrushColor, HasSeenInternetLanguage());
            File.Delete(GetProfileFile(profileSlot, 0));
            File.Delete(GetProfileFile(profileSlot, 1));

            // Runs even when the deleted slot was not the selected one, so the selection moves to
            // the lowest usable slot.
            SelectNonEmptyNorCorruptedProfile();

            if (AllProfilesAreEmptyOrCorrupted())
                selectedProfile = FindEmptySlotOrReturnFirstSlot();

            menuManager.SetCurrentInputProfileSlot(selectedProfile);

            // Do flush
            doFlushQuota = true;

        }
        catch (IOException exIO)
        {
            Debug.Log("ERROR Archivo : " + profileSlot + " - " + exIO.ToString());
        }
    }

    public List<string> GetAllProfilesId()
    {
        return new List<string>();
    }
    
    /// <summary>
    /// Both overloads only record the slot and set the flag; nothing is written until SaveIfNeeded.
    /// </summary>
    public void SaveGame()
    {
        SaveGame(selectedProfile);
    }

    public void SaveGame(int profileSlot)
    {
        doSaveGame = true;
        profileToSave = profileSlot;
    }

    /// <summary>
    /// Copies the live settings from the managers into the pending profile, then writes both
    /// copies. An empty slot is skipped, but the flag is still cleared, so that request is dropped.
    /// </summary>
    private void SaveForReal()
    {
        if (!IsProfileEmpty(profileToSave))
        {
            profiles[profileToSave].selectedLanguage = textManager.GetSelectedLanguage();
            profiles[profileToSave].hudMode = hudManager.GetHudMode();
            profiles[profileToSave].voiceVolume = audioManager.GetVoiceVolume();
            profiles[profileToSave].fxVolume = audioManager.GetFXVolume();
            profiles[profileToSave].songVolume = audioManager.GetSongVolume();
            profiles[profileToSave].mouseSensibility = inputmanager.GetMouseSpeed();
            profiles[profileToSave].timePlayed = gameWorldManager.GetTimePlayed();
            VD_ConfigurationManager screen = VD_ConfigurationManager.GetInstance();
            profiles[profileToSave].lWidth = screen.GetScreenWidth();
            profiles[profileToSave].lHeight = screen.GetScreenHeight();
            profiles[profileToSave].lFullscreen = screen.GetFullscreen();
            WriteProfile(profileToSave, 0);
            WriteProfile(profileToSave, 1);
        }
        doSaveGame = false;
    }

    /// <summary>
    /// Deferred version of SaveMetaProfileDataForReal.
    /// </summary>
    public void SaveMetaProfileData()
    {
        hasToSaveMetaprofileData = true;
    }

    private void SaveMetaProfileDataForReal()
    {
        SaveMetaProfileData(0);
        SaveMetaProfileData(1);
        hasToSaveMetaprofileData = false;
    }

    /// <summary>
    /// Writes one metadata copy with six elements. selectedprofile is written before
    /// unlockedOldSongs, and the loader depends on that order because the unlockedOldSongs handler
    /// writes into profiles[selectedProfile]. The default language is whichever language is
    /// selected at the time of writing.
    /// </summary>
    public void SaveMetaProfileData(int fileCopyNumber)
    {
        try
        {
            if (!IsMemoryFull())
            {
                XmlTextWriter writer = new XmlTextWriter(GetProfileMetaDataFile(fileCopyNumber), new System.Text.UTF8Encoding());
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("metaprofiledata");
                writer.WriteElementString("selectedprofile", selectedProfile.ToString());
                writer.WriteElementString("defaultlanguage", textManager.GetSelectedLanguage().ToString());
                writer.WriteElementString("haspromptedrateapplication", gameWorldManager.GetHasPromptedRateApplication().ToString());
                writer.WriteElementString("unlockedinternetlanguage", textManager.HasUnlockedInternetLanguage().ToString());
                writer.WriteElementString("unlockedOldSongs", unlockedOldSongs.ToString());
                writer.WriteElementString("hasselecteddefaultlanguage", hasSelectedDefaultLanguage.ToString());
                writer.WriteEndElement();
                writer.WriteWhitespace("\n");
                writer.WriteEndDocument();
                writer.Close();
                if (this.EncryptData)
                {
                    EncryptXML(GetProfileMetaDataFile(fileCopyNumber));
                }
                // Do flush
                doFlushQuota = true;
            }
        }
        catch (IOException exIO)
        {
            Debug.Log("ERROR Archivo : " + fileCopyNumber + " - " + exIO.ToString());
        }
    }

    /// <summary>
    /// Reads copy 0 and falls back to copy 1 only if copy 0 is corrupted. Values are applied to the
    /// managers as they are read, so a corrupted copy 0 may already have changed some settings
    /// before copy 1 overrides them.
    /// </summary>
    public void LoadMetaProfileData()
    {
        bool corruptedFile;

        LoadMetaProfileData(0, out corruptedFile);
        if (corruptedFile)
        {
            LoadMetaProfileData(1, out corruptedFile);
        }
    }

    /// <summary>
    /// A missing file is not corrupted: both copies are written from the current state and
    /// hasCreatedMetaprofileData is set, which also overwrites any existing copy 1. An existing
    /// file is corrupted if an element lacks text, a value fails to parse, or any of the six
    /// elements is absent.
    /// </summary>
    public void LoadMetaProfileData(int fileCopyNumber, out bool corruptedFile)
    {
        corruptedFile = false;
        bool selectedProfileSet = false;
        bool defaultLanguageSet = false;
        bool hasPromptedRateApplicationSet = false;
        bool unlockedInternetLanguageSet = false;
        bool hasSelectedDefaultLanguageSet = false;
        bool unlockedOldSongsSet = false;

        if (IsMemoryFull())
            return;

        string current = GetProfileMetaDataFile(fileCopyNumber);

        if (File.Exists(current))
        {
            XmlTextReader reader;
            if (DecryptData)
            {
                reader = new XmlTextReader(new StringReader(DecryptXML(current)));
            }
            else
            {
                reader = new XmlTextReader(current);
            }
            reader.XmlResolver = null;

            try
            {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name.CompareTo("selectedprofile") == 0)
                    {
                        reader.Read();
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            // Replaces the slot set in InitSelectedProfile, which then checks
                            // whether this slot is usable.
                            selectedProfile = int.Parse(reader.Value);
                            selectedProfileSet = true;
                        }
                        else
                        {
                            corruptedFile = true;
                        }
                    }
                    else if (reader.Name.CompareTo("defaultlanguage") == 0)
                    {
                        reader.Read();
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            textManager.SetSelectedLanguage(StringToLanguage(reader.Value));
                            // Read back from the text manager after setting, so defaultLanguge
                            // holds whatever language the text manager actually accepted.
                            defaultLanguge = textManager.GetSelectedLanguage();
                            defaultLanguageSet = true;
                        }
                        else
                        {
                            corruptedFile = true;
                        }
                    }
                    else if (reader.Name.CompareTo("haspromptedrateapplication") == 0)
                    {
                        reader.Read();
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            gameWorldManager.SetHasPromptedRateApplication(bool.Parse(reader.Value));
                            hasPromptedRateApplicationSet = true;
                        }
                        else
                        {
                            corruptedFile = true;
                        }
                    }
                    else if (reader.Name.CompareTo("hasselecteddefaultlanguage") == 0)
                    {
                        reader.Read();
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            hasSelectedDefaultLanguage = bool.Parse(reader.Value);
                            hasSelectedDefaultLanguageSet = true;
                        }
                        else
                        {
                            corruptedFile = true;
                        }
                    }
                    else if (reader.Name.CompareTo("unlockedinternetlanguage") == 0)
                    {
                        reader.Read();
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            textManager.SetHasUnlockedInternetLanguage(bool.Parse(reader.Value));
                            unlockedInternetLanguageSet = true;
                        }
                        else
                        {
                            corruptedFile = true;
                        }
                    }
                    else if (reader.Name.CompareTo("unlockedOldSongs") == 0)
                    {
                        reader.Read();
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            unlockedOldSongsSet = true;
                            unlockedOldSongs = bool.Parse(reader.Value);
                            // When old songs are not unlocked, the newSongs flag of the profile in
                            // selectedProfile at that moment is forced on.
                            if (!unlockedOldSongs)
                            {
                                profiles[selectedProfile].newSongs = true;
                            }
                        }
                        else
                        {
                            corruptedFile = true;
                        }
                    }
                }
            }
            }
            catch (FormatException) { corruptedFile = true; }
            catch (OverflowException) { corruptedFile = true; }
            catch (ArgumentException) { corruptedFile = true; }
            reader.Close();
            // Example: a file with all elements except hasselecteddefaultlanguage counts as
            // corrupted and triggers the fallback to copy 1.
            corruptedFile = (corruptedFile || !(selectedProfileSet && defaultLanguageSet && hasPromptedRateApplicationSet && unlockedInternetLanguageSet && unlockedOldSongsSet && hasSelectedDefaultLanguageSet));
        }
        else
        {
            this.SaveMetaProfileData(0);
            this.SaveMetaProfileData(1);
            // Marks that no metadata copy could be read, so the files were created from the
            // current state.
            hasCreatedMetaprofileData = true;
        }
    }

    /// <summary>
    /// Returns the root element as XML text. An encrypted file has a root with at most one child,
    /// its Base64 ciphertext; that text is decrypted and parsed back in as the root's children. A
    /// root with several children is returned as read. The XML declaration is not part of the
    /// result.
    /// </summary>
    private string DecryptXML(string aFileName)
    {
        //Loading the XML with regular XmlDocument object.
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        doc.XmlResolver = null;
        doc.Load(aFileName);
        //Getting document element object 
        System.Xml.XmlElement docEle = doc.DocumentElement;
        //Checking if the document is encrypted: encrypted content is a single text node
        if (docEle.ChildNodes.Count <= 1)
        {
            //Getting text part of element node. 
            string decryptedString = Decrypt(docEle.InnerText);
            //Replacing text part with decrypted value
            docEle.InnerXml = decryptedString;
        }
        return docEle.OuterXml;
    }


    /// <summary>
    /// Encrypts a freshly written file in place. A root with more than one child is taken as
    /// plaintext: its inner XML is encrypted, replaced by a single text node, and the file is
    /// saved. A root with zero or one child is left untouched, which matches the test in
    /// DecryptXML.
    /// </summary>
    private void EncryptXML(string aFileName)
    {
        //Loading the XML with regular XmlDocument object.
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        doc.XmlResolver = null;
        doc.Load(aFileName);
        //Getting document element object 
        System.Xml.XmlElement docEle = doc.DocumentElement;
        //Checking if encryption is already done for this document only first time it will be false
        if (docEle.ChildNodes.Count > 1)
        {
            //Getting inner XML of element 
            String stringToEncrypt = docEle.InnerXml;
            //Encrypting string 
            string encrypted = Encrypt(stringToEncrypt);
            //Removing all child nodes from element
            docEle.RemoveAll();
            //Setting inner text of element which is encrypted
            docEle.InnerText = encrypted;
            doc.Save(aFileName);
        }
    }

    /// <summary>
    /// Uses the built-in key string. Decrypt uses the same string, so the two must change together
    /// or existing saves can no longer be read.
    /// </summary>
    public string Encrypt(string toEncrypt)
    {
        return Encrypt(toEncrypt, "ENCRYPTION_KEY_PLACEHOLDER_32B!!");
    }

    /// <summary>
    /// The key's UTF-8 bytes become the AES key, so their count must be a valid AES key size of 16,
    /// 24 or 32 bytes. ECB mode needs no IV, so nothing but the key is required to decrypt. PKCS7
    /// padding rounds up to the next whole 16-byte block: 20 bytes of text become 32 bytes, shown
    /// as 44 Base64 characters.
    /// </summary>
    public string Encrypt(string toEncrypt, string encryptionKey)
    {
        byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(encryptionKey);
        byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toEncrypt);
        //AES cryptography classes
        System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
        rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
        //Gives back encrypted bytes
        System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateEncryptor();
        //Encrypting bytes 
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        //Converting bytes into readable string.
        return Convert.ToBase64String(resultArray, 0, resultArray.Length); ;

    }

    public string Decrypt(string toDecrypt)
    {
        return Decrypt(toDecrypt, "ENCRYPTION_KEY_PLACEHOLDER_32B!!");
    }

    /// <summary>
    /// Reverses Encrypt: Base64 decode, AES-ECB decrypt with the PKCS7 padding removed, then UTF-8
    /// decode. Input that is not valid Base64 raises FormatException from Convert.FromBase64String.
    /// </summary>
    public string Decrypt(string toDecrypt, string decryptionKey)
    {
        byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(decryptionKey);
        byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);
        //AES cryptography classes
        System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
        rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
        //Gives back buffer if decrypted
        System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateDecryptor();
        //Decrypting bytes 
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0,toEncryptArray.Length);
        //Converting bytes in human readable string 
        return System.Text.Encoding.UTF8.GetString(resultArray);
    }
}
