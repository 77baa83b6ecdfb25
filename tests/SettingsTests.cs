/*
 * These tests start the game with a profile, or inside a level, and change settings through touch
 * commands and raw touch input. They then check the managers, the HUD texts, the audio sources
 * playing and the decrypted save elements. StartWithProfile prepares the menu, and PlayLevel
 * prepares play, which reaches the settings through the pause menu. Saved only sees a change after
 * Flush or another step that writes the files. HostGame.Start(folder) then shows whether the value
 * is restored. DragAndHold and PlayingSource cover the sliders, which need touch phases spread
 * over frames, and the sounds they affect.
 */
using System.Xml;
using UnityEngine;
using Xunit;

// Settings from the start with typed commands: the language, the volumes, the controls, the old
// and new soundtrack and the display options, from the main menu and the pause menu; each saved in the profile
// and meta files when the game flushes them (read back by a second start with the same persistent-data folder).
public class SettingsTests
{
	#region Helpers
	// A start with a profile made through the menus (it has reached the first world), then a second start that
	// selects it: the main menu.
	static string StartWithProfile()
	{
		string folder = HostGame.Start();
		TestLevel.CreateProfile(101);
		// The second start's return value is ignored, and the first start's folder is returned,
		// since both starts run on it.
		HostGame.Start(folder);
		return folder;
	}

	// Back to the main menu, then Play: the level select scene loads, and the scene change writes what is
	// pending (VD_ProfileManager.SaveIfNeeded).
	static void Flush()
	{
		Program.Run("touch SettingsBackToMainMenu");
		Program.Run("touch PlayGameButton");
		// The assertion confirms the scene change happened. Without it nothing would be written,
		// and Saved would read older values.
		Assert.Equal("SelectLevel", Application.loadedLevelName);
	}

	static GameState State()
	{
		return VD_MenuManager.Instance.GetGameState();
	}

	static TextMesh Text(string element)
	{
		return GameObject.Find(element).transform.FindChild("AssociatedText").GetComponent<TextMesh>();
	}

	static bool Shown(string element)
	{
		// A missing element is looked up as null instead of being passed to GetHudElement, so
		// asking about it does not throw.
		return Program.ShownElements().Contains(VD_HudManager.Instance.HasHudElement(element) ? VD_HudManager.Instance.GetHudElement(element) : null);
	}

	// An element of a profile or meta file of the folder, decrypted as the profile manager reads it.
	static string Saved(string folder, string file, string element)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(System.IO.Path.Combine(folder, file));
		XmlDocument inner = new XmlDocument();
		// The decrypted text is a run of sibling elements and needs the <r> root to parse. A
		// missing element gives null and makes InnerText throw.
		inner.LoadXml("<r>" + VD_ProfileManager.Instance.Decrypt(doc.DocumentElement.InnerText) + "</r>");
		return inner.DocumentElement[element].InnerText;
	}

	// Presses a sliding bar at one place of its width, moves to another and holds there.
	static void DragAndHold(string bar, float from, float to)
	{
		Vector2 start = TestLevel.ScreenPoint(bar, from, 0.5f);
		Vector2 end = TestLevel.ScreenPoint(bar, to, 0.5f);
		// Each touch phase is handled by its own Step. Since no Ended phase is sent, the finger is
		// still down when the method returns.
		Input.SetTouches(new UnityEngine.Touch(0, start, TouchPhase.Began));
		Program.Step();
		Input.SetTouches(new UnityEngine.Touch(0, end, TouchPhase.Moved, end - start));
		Program.Step();
	}

	static AudioSource PlayingSource(string clip)
	{
		foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
		{
			// This returns the first source found playing that clip, or null if none is. Checking
			// the clip for null first keeps clip-less sources from throwing.
			if (source.isPlaying && source.clip != null && source.clip.name == clip) return source;
		}
		return null;
	}

	// A level in play with a floor, its profile on two-finger controls.
	static void PlayLevel()
	{
		TestLevel level = new TestLevel();
		level.Floor(8);
		level.Start();
	}
	#endregion

	#region Jobs
	[Fact]
	public void ChoosingALanguageInTheSettingsChangesTextsAndFontAndIsSavedInProfileAndMeta()
	{
		string folder = StartWithProfile();

		Program.Run("touch SettingsButton");
		Program.Run("touch SelectLanguageButton");
		Assert.Equal(GameState.SelectLanguage, State());
		Program.Run("touch LanguageButtonRussian");

		Assert.Equal(GameState.SettingsMenu, State());
		Assert.Equal(Language.Russian, VD_TextManager.Instance.GetSelectedLanguage());
		// Texts, character size and the private font prefab, read through reflection, all switch
		// together when the language is chosen.
		Assert.Equal("Language [ru]", Text("SelectLanguageButton").text);
		Assert.Equal("Controls [ru]", Text("ControlsLabel").text);
		Assert.Equal(VD_TextManager.Instance.fontSizeFactorRussian, Text("SelectLanguageButton").characterSize);
		Assert.Equal("FontResourcesRussian", ((UnityEngine.Object)typeof(VD_TextManager).GetField("fontResourcesPrefab", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(VD_TextManager.Instance)).name);
		Flush();
		// The choice is saved twice: in the profile's language element and in the meta file's
		// defaultlanguage.
		Assert.Equal("Russian", Saved(folder, "00savegame.xml", "language"));
		Assert.Equal("Russian", Saved(folder, "0metaprofiledata.xml", "defaultlanguage"));

		// After a restart on the same folder, the main menu comes up already in Russian.
		HostGame.Start(folder);
		Assert.Equal(Language.Russian, VD_TextManager.Instance.GetSelectedLanguage());
		Assert.Equal("Settings [ru]", Text("SettingsButton").text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ChoosingALanguageInThePauseSettingsGoesBackToThePauseSettingsInIt()
	{
		PlayLevel();

		Program.Run("touch HudPause");
		Program.Run("touch HudPauseSettingsMenu");
		Program.Run("touch SelectLanguageButton");
		// Coming from the pause menu uses the pause variant of the selector, which returns to the
		// pause settings rather than the main settings.
		Assert.Equal(GameState.SelectLanguagePause, State());
		Program.Run("touch LanguageButtonGerman");

		Assert.Equal(GameState.PauseSettingsMenu, State());
		Assert.Equal(Language.German, VD_TextManager.Instance.GetSelectedLanguage());
		Assert.Equal("Back [de]", Text("PauseSettingsBackToPauseMainMenu").text);
		Program.Run("touch PauseSettingsBackToPauseMainMenu");
		// The pause main menu's texts follow the new language as well.
		Assert.Equal("Resume [de]", Text("HudPauseResumeGame").text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DraggingTheSlidersSetsTheVolumesOfTheAudioManagerAndItsSourcesAndTheyAreSaved()
	{
		string folder = StartWithProfile();
		Program.Run("touch SettingsButton");
		VD_AudioManager audio = VD_AudioManager.Instance;

		// The bar's ends (margin 0.2 of its width) are 0 and 1: 0.35 of the width is 0.25, 0.65 is 0.75.
		DragAndHold("SettingsHudSlidingBarSFX", 0.9f, 0.35f);
		Assert.Equal(0.25f, audio.GetFXVolume(), 3);
		// A Born_Paint source that is already playing takes the new FX volume.
		Assert.Equal(0.25f, PlayingSource("Born_Paint").volume, 3);
		Program.Frames(2);
		DragAndHold("SettingsHudSlidingBarVoice", 0.1f, 0.65f);
		Assert.Equal(0.75f, audio.GetVoiceVolume(), 3);
		// Moving the voice bar leaves a Menu-voice source playing.
		Assert.NotNull(PlayingSource("Menu-voice"));
		Program.Frames(2);
		float songBefore = PlayingSource("MenuHD").volume;
		DragAndHold("SettingsHudSlidingBarMusic", 0.5f, 0.1f);
		// 0.1 lies inside the left margin, so the value is held at the bar's low end, exactly 0.
		Assert.Equal(0f, audio.GetSongVolume());
		// The manager's value changes at once, but the playing song's source is only checked after
		// one more Step.
		Program.Step();
		Assert.Equal(0f, PlayingSource("MenuHD").volume);
		Assert.True(songBefore > 0f);
		Program.Frames(2);

		Flush();
		// The volume is stored as text with a '.' separator, so it is parsed with the invariant
		// culture.
		Assert.Equal(0.25f, float.Parse(Saved(folder, "00savegame.xml", "fxvolume"), System.Globalization.CultureInfo.InvariantCulture), 3);
		HostGame.Start(folder);
		Assert.Equal(0.25f, VD_AudioManager.Instance.GetFXVolume(), 3);
		Assert.Equal(0.75f, VD_AudioManager.Instance.GetVoiceVolume(), 3);
		Assert.Equal(0f, VD_AudioManager.Instance.GetSongVolume());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ChoosingControlsInThePauseSettingsChangesThePlayHudAndIsSaved()
	{
		PlayLevel();
		// PlayLevel returns no folder, so the tests read it from Application.persistentDataPath.
		string folder = Application.persistentDataPath;
		// Two-finger controls show both the slider and the jump button.
		Assert.True(Shown("HudSlider") && Shown("HudJump"));

		Program.Run("touch HudPause");
		Program.Run("touch HudPauseSettingsMenu");
		Program.Run("touch ControlsButtonAccelerometerWithJump");
		Assert.Equal(HudMode.AccelerometerWithJump, VD_HudManager.Instance.GetHudMode());
		Program.Run("touch PauseSettingsBackToPauseMainMenu");
		Program.Run("touch HudPauseResumeGame");
		Assert.Equal(GameState.Playing, State());
		Assert.True(Shown("HudJump"));
		// AccelerometerWithJump keeps only the jump button, and plain Accelerometer shows neither
		// of them.
		Assert.False(Shown("HudSlider"));

		Program.Run("touch HudPause");
		Program.Run("touch HudPauseSettingsMenu");
		Program.Run("touch ControlsButtonAccelerometer");
		Program.Run("touch PauseSettingsBackToPauseMainMenu");
		Program.Run("touch HudPauseResumeGame");
		Assert.False(Shown("HudJump") || Shown("HudSlider"));

		Program.Run("touch HudPause");
		Program.Run("touch HudPauseBackToMainMenu");
		// Confirming the return to the main menu writes the profile, so no Flush is needed before
		// Saved.
		Program.Run("touch ConfirmBackToMainMenuYes");
		Assert.Equal("Accelerometer", Saved(folder, "00savegame.xml", "hudmode"));
		HostGame.Start(folder);
		Assert.Equal(HudMode.Accelerometer, VD_HudManager.Instance.GetHudMode());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OnceUnlockedTheOldSoundtrackRestartsTheSongFromTheOldSongsAndIsSaved()
	{
		string folder = StartWithProfile();
		Program.Run("touch SettingsButton");
		// Before the game is cleared, the OldSongs element does not exist at all, rather than only
		// being hidden.
		Assert.False(VD_HudManager.Instance.HasHudElement("OldSongs"));
		Program.Run("touch SettingsBackToMainMenu");

		// What clearing the game does.
		VD_GameWorldManager.Instance.SetGameEventHappened(GameEvent.GameCleared);
		// The settings menu is opened again, so it is built after the event has been set.
		Program.Run("touch SettingsButton");
		Assert.True(Shown("OldSongs") && Shown("NewSongs"));
		Assert.NotNull(PlayingSource("MenuHD"));
		Program.Run("touch OldSongs");

		Assert.False(VD_ProfileManager.Instance.GetNewSongs());
		Assert.NotNull(PlayingSource("Menu"));
		Assert.Null(PlayingSource("MenuHD"));
		Flush();
		Assert.Equal("False", Saved(folder, "00savegame.xml", "newsongs"));
		// The profile keeps the song choice in newsongs, while the meta file records the unlock in
		// unlockedOldSongs.
		Assert.Equal("True", Saved(folder, "0metaprofiledata.xml", "unlockedOldSongs"));

		HostGame.Start(folder);
		// The restart plays the old menu song because newsongs is False.
		Assert.NotNull(PlayingSource("Menu"));
		Program.Run("touch SettingsButton");
		Program.Run("touch NewSongs");
		Assert.NotNull(PlayingSource("MenuHD"));
		Assert.Null(PlayingSource("Menu"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheDisplayOptionsStepThroughTheResolutionsApplyOneAndSaveIt()
	{
		string folder = StartWithProfile();
		Resolution[] resolutions = Screen.resolutions;
		// The game starts at the last entry of Screen.resolutions.
		Assert.Equal(resolutions[resolutions.Length - 1].width, Screen.width);

		Program.Run("touch SettingsButton");
		Program.Run("touch QualitySettingsButton");
		Assert.Equal(GameState.QualityOptions, State());
		// Stepping right from the last entry wraps around to index 0.
		Program.Run("touch SelectResolutionRight");
		Assert.Equal(resolutions[0].width + " x " + resolutions[0].height, Text("DisplayLabel").text);
		Program.Run("touch SelectResolutionLeft");
		Program.Run("touch SelectResolutionLeft");
		// Two steps left go from index 0 to the last entry, then to the one before it. The screen
		// keeps its size until ApplyResolution is touched.
		Resolution chosen = resolutions[resolutions.Length - 2];
		Assert.Equal(chosen.width + " x " + chosen.height, Text("DisplayLabel").text);
		Assert.Equal(resolutions[resolutions.Length - 1].width, Screen.width);
		Program.Run("touch ApplyResolution");
		Assert.Equal(chosen.width, Screen.width);
		Assert.Equal(chosen.height, Screen.height);

		// The toggles keep what a touch made them.
		VD_HDSettings hd = VD_HDSettings.Instance;
		Assert.False(hd.IsOn());
		Program.Run("touch HDTextures");
		// Five frames pass after HD is turned on, and it stays on. The second touch turns it off
		// again.
		Program.Frames(5);
		Assert.True(hd.IsOn());
		Program.Run("touch HDTextures");
		Assert.False(hd.IsOn());

		// Camera, HUD and input follow: the buttons are touched where the new screen shows them.
		Program.Run("touch QualitySettingsBackToSettings");
		Assert.Equal(GameState.SettingsMenu, State());
		Flush();
		// The width is saved as an integer string.
		Assert.Equal(chosen.width.ToString(), Saved(folder, "00savegame.xml", "width"));
		HostGame.Start(folder);
		Assert.Equal(chosen.width, Screen.width);
		Assert.Empty(Engine.Exceptions);
	}
	#endregion

	#region Rules
	[Fact]
	public void TheInternetLanguageIsOfferedOnlyOnceUnlocked()
	{
		StartWithProfile();
		Program.Run("touch SettingsButton");
		Program.Run("touch SelectLanguageButton");
		Assert.False(VD_HudManager.Instance.HasHudElement("LanguageButtonInternet"));
		Program.Run("touch LanguageSelectorBackToSettings");

		// The event is set directly, and the selector is reopened so it is built with the new
		// button.
		VD_GameWorldManager.Instance.SetGameEventHappened(GameEvent.UnlockedInternetLanguage);
		Program.Run("touch SelectLanguageButton");
		Assert.True(Shown("LanguageButtonInternet"));
		Program.Run("touch LanguageButtonInternet");
		Assert.Equal(Language.Internet, VD_TextManager.Instance.GetSelectedLanguage());
		Assert.Equal("Language [net]", Text("SelectLanguageButton").text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheLevelAfterTheBenchmarkLevelKeepsTheScreenSizeAndItsTouches()
	{
		TestLevel benchmark = new TestLevel();
		benchmark.name = "World00-Level01";
		benchmark.Floor(8);
		benchmark.Start();
		// A second level is registered and then loaded from within the game, after the level named
		// World00-Level01.
		TestLevel next = new TestLevel();
		next.Floor(8);
		next.Register();
		next.LoadFromGame();

		// The screen keeps 1920 x 1080, and touching HudPause still reaches the pause menu on the
		// new level.
		Assert.Equal(1920, Screen.width);
		Assert.Equal(1080, Screen.height);
		Program.Run("touch HudPause");
		Assert.Equal(GameState.PauseMainMenu, State());
		Assert.Empty(Engine.Exceptions);
	}
	#endregion
}
