/*
 * These tests drive the game through text commands passed to Program.Run, such as "touch
 * <element>", "type <text>" or "touch x y". HostGame.Start returns the persistent-data folder, and
 * HostGame.Start(folder) starts again on files already written. After each step the tests check
 * the menu state, the manager singletons, the text shown on HUD elements and the save files. Each
 * profile slot has two save copies: 10savegame.xml and 11savegame.xml hold slot 1. The helpers
 * decrypt and re-encrypt a file's root text, so tests can read it or write damaged versions.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

// Profiles and saved progress, driven by typed commands from the start; then the rules the
// profile files rest on: encryption, the backup copy, the mandatory elements.
public class ProfileTests
{
	#region Jobs
	[Fact]
	public void NewGameAsksTheNameThenTheControlsCreatesTheProfileAndLoadsTheFirstLevel()
	{
		// The folder is kept so the save files written by this run can be read at the end.
		string folder = HostGame.Start();

		// With no profile yet, Play opens the first-time name entry and its on-screen keyboard
		// instead of starting a level.
		Program.Run("touch PlayGameButton");
		Assert.Equal(GameState.KeyboardInputProfileNameFirstTime, VD_MenuManager.Instance.GetGameState());
		Assert.True(TouchScreenKeyboard.current.active);
		// Typing the name commits it, and the flow moves on to the first-time controls choice.
		Program.Run("type Anna");
		Assert.Equal(GameState.SelectControlsFirstTime, VD_MenuManager.Instance.GetGameState());
		Program.Run("touch ControlsButtonTwoFingersFirstTime");
		Program.Run("touch ConfirmSelectControlsFirstTime");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("World00-Level01", Application.loadedLevelName);
		// Both copies of slot 0 must hold the same name and HUD mode, so either one can stand in
		// for the other.
		foreach (string copy in new string[] { "00savegame.xml", "01savegame.xml" })
		{
			string profile = ReadProfileFile(folder, copy);
			Assert.Contains("<name>Anna</name>", profile);
			Assert.Contains("<hudmode>TwoFingers</hudmode>", profile);
		}
	}

	[Fact]
	public void AProfileIsCreatedInAnotherEmptySlotFromTheProfileMenu()
	{
		// The helper starts the game a second time, so slot 0 is read back from disk rather than
		// kept in memory from its creation.
		string folder = StartWithAFirstProfile("Anna");

		Program.Run("touch SelectProfileButton");
		// Touching an empty slot asks for a name using the non-first-time state, and skips the
		// controls choice.
		Program.Run("touch Profile1");
		Assert.Equal(GameState.KeyboardInputProfileName, VD_MenuManager.Instance.GetGameState());
		Program.Run("type Bob");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
		Assert.Equal(1, VD_ProfileManager.Instance.GetSelectedProfileNumber());
		Assert.Equal("Bob", ShownText("SelectProfileButton"));
		Assert.Contains("<name>Bob</name>", ReadProfileFile(folder, "10savegame.xml"));
		Assert.Contains("<name>Bob</name>", ReadProfileFile(folder, "11savegame.xml"));
		// Creating slot 1 leaves slot 0's file untouched.
		Assert.Contains("<name>Anna</name>", ReadProfileFile(folder, "00savegame.xml"));
	}

	[Fact]
	public void SelectingAnotherProfileAppliesItsSettingsAndProgressAndRecordsTheChoice()
	{
		string folder = StartWithAFirstProfile("Anna");
		Program.Run("touch SelectProfileButton");
		Program.Run("touch Profile1");
		Program.Run("type Bob");
		Program.Run("touch SettingsButton");
		Program.Run("touch ControlsButtonAccelerometerWithJump");
		// This touches the music bar 0.2 of its width left of centre. The next assertion only
		// checks that Bob's volume moved away from 0.5, the value Anna keeps.
		Program.Run("touch " + PointLeftOfCentre("SettingsHudSlidingBarMusic", 0.2f));
		Program.Run("touch SelectLanguageButton");
		Program.Run("touch LanguageButtonFrench");
		Program.Run("touch LanguageSelectorBackToSettings");
		Program.Run("touch SettingsBackToMainMenu");
		// Bob's settings now differ from Anna's in controls, music volume and language.
		float bobSongVolume = VD_AudioManager.Instance.GetSongVolume();
		Assert.NotEqual(0.5f, bobSongVolume);

		Program.Run("touch SelectProfileButton");
		Program.Run("touch Profile0");

		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
		Assert.Equal(0, VD_ProfileManager.Instance.GetSelectedProfileNumber());
		Assert.Equal(Language.English, VD_TextManager.Instance.GetSelectedLanguage());
		Assert.Equal(HudMode.TwoFingers, VD_HudManager.Instance.GetHudMode());
		Assert.Equal(0.5f, VD_AudioManager.Instance.GetSongVolume());
		// StartedGame is tracked per profile. Anna went through the new-game flow and has it,
		// while Bob was made from the profile menu and lacks it.
		Assert.True(VD_ProfileManager.Instance.EventHappened(GameEvent.StartedGame));
		// The meta file also has two copies, and both record the selected slot.
		Assert.Contains("<selectedprofile>0</selectedprofile>", ReadProfileFile(folder, "0metaprofiledata.xml"));
		Assert.Contains("<selectedprofile>0</selectedprofile>", ReadProfileFile(folder, "1metaprofiledata.xml"));

		Program.Run("touch SelectProfileButton");
		Program.Run("touch Profile1");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(Language.French, VD_TextManager.Instance.GetSelectedLanguage());
		Assert.Equal(HudMode.AccelerometerWithJump, VD_HudManager.Instance.GetHudMode());
		Assert.Equal(bobSongVolume, VD_AudioManager.Instance.GetSongVolume());
		Assert.False(VD_ProfileManager.Instance.EventHappened(GameEvent.StartedGame));
	}

	[Fact]
	public void DeletingAProfileThroughItsConfirmationRemovesBothFilesAndEmptiesTheSlot()
	{
		string folder = StartWithAFirstProfile("Anna");
		Program.Run("touch SelectProfileButton");
		Program.Run("touch Profile1");
		Program.Run("type Bob");

		// In delete mode, touching a slot asks for confirmation instead of selecting that slot.
		Program.Run("touch SelectProfileButton");
		Program.Run("touch DeleteProfileButton");
		Program.Run("touch Profile1");
		Assert.Equal(GameState.DeleteProfileConfirmation, VD_MenuManager.Instance.GetGameState());
		Assert.Equal("Bob", ShownText("ProfileToConfirmDelete"));
		Program.Run("touch DeleteProfileYes");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(GameState.SelectProfileMenu, VD_MenuManager.Instance.GetGameState());
		Assert.False(File.Exists(Path.Combine(folder, "10savegame.xml")));
		Assert.False(File.Exists(Path.Combine(folder, "11savegame.xml")));
		Assert.Equal("Empty", ShownText("Profile1"));
		Assert.Equal("Anna", ShownText("Profile0"));
		// Bob was selected after he was created, and deleting his slot leaves slot 0 selected.
		Assert.Equal(0, VD_ProfileManager.Instance.GetSelectedProfileNumber());
	}

	[Fact]
	public void ProgressSurvivesARestart()
	{
		string folder = HostGame.Start();
		Program.Run("touch PlayGameButton");
		Program.Run("type Anna");
		Program.Run("touch ControlsButtonTwoFingersFirstTime");
		Program.Run("touch ConfirmSelectControlsFirstTime");

		// Starting again on the same folder means everything asserted below was read from the
		// files.
		HostGame.Start(folder);

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
		Assert.Equal("Anna", ShownText("SelectProfileButton"));
		Assert.False(VD_ProfileManager.Instance.SelectedProfileIsEmptyOrCorrupted());
		Assert.True(VD_ProfileManager.Instance.EventHappened(GameEvent.StartedGame));
		Assert.Equal(HudMode.TwoFingers, VD_HudManager.Instance.GetHudMode());
	}

	[Fact]
	public void TheUnlockEverythingNameOpensAllWorldsAndTheChallengeMode()
	{
		HostGame.Start();
		Program.Run("touch PlayGameButton");
		// unlockAllLevelsCode is typed as the name. Confirming without picking any controls then
		// opens the level select at world 05 instead of the first level.
		Program.Run("type " + VD_ProfileManager.Instance.unlockAllLevelsCode);
		Program.Run("touch ConfirmSelectControlsFirstTime");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("SelectLevel", Application.loadedLevelName);
		Assert.Equal(GameState.SelectLevelMenuWorld05, VD_MenuManager.Instance.GetGameState());
		Assert.Equal(600, VD_ProfileManager.Instance.GetSelectedProfileLevel());
		Assert.True(VD_HudManager.Instance.GetHudElement("World05-LevelVoid").isTouchable);
		Assert.Contains(VD_HudManager.Instance.GetHudElement("ChallengeModeButton"), Program.ShownElements());
	}
	#endregion

	#region Rules
	[Fact]
	public void AnEmptyNameCreatesNoProfileAndALongNameIsCutToTheLimit()
	{
		string folder = HostGame.Start();
		Program.Run("touch PlayGameButton");
		// A bare "type" gives an empty name, so no profile and no file are made, and the menu
		// returns to the main menu.
		Program.Run("type");

		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
		Assert.True(VD_ProfileManager.Instance.SelectedProfileIsEmptyOrCorrupted());
		Assert.False(File.Exists(Path.Combine(folder, "00savegame.xml")));

		Program.Run("touch PlayGameButton");
		// The typed name has 21 characters, and only its first 15, "Annabella Maria", are kept.
		Program.Run("type Annabella Maria Smith");

		Assert.Equal("Annabella Maria", VD_ProfileManager.Instance.GetCurrentProfileName());
	}

	[Fact]
	public void TheCheatNameIsAPlainNameWhenCheatsAreNotAllowed()
	{
		HostGame.Start();
		// With cheats off before the name is typed, the code becomes an ordinary name: level 0,
		// and IsLEscum reports false.
		VD_GameWorldManager.Instance.allowCheats = false;
		Program.Run("touch PlayGameButton");
		Program.Run("type " + VD_ProfileManager.Instance.unlockAllLevelsCode);

		Assert.Equal(0, VD_ProfileManager.Instance.GetSelectedProfileLevel());
		Assert.False(VD_ProfileManager.Instance.IsLEscum());
	}

	[Fact]
	public void TheFilesHoldTheirXmlEncryptedAndAPlainFileIsReadAsIs()
	{
		string folder = StartWithAFirstProfile("Anna");
		VD_ProfileManager profileManager = VD_ProfileManager.Instance;
		XmlDocument file = new XmlDocument();
		file.Load(Path.Combine(folder, "00savegame.xml"));

		// The root holds a single child node, the encrypted text, so the name cannot be read in
		// plain form.
		Assert.Equal(1, file.DocumentElement.ChildNodes.Count);
		Assert.DoesNotContain("Anna", file.DocumentElement.InnerText);
		string inner = profileManager.Decrypt(file.DocumentElement.InnerText);
		Assert.Contains("<name>Anna</name>", inner);
		// Encrypting the decrypted text gives back exactly the file's text, so the two methods
		// round-trip.
		Assert.Equal(file.DocumentElement.InnerText, profileManager.Encrypt(inner));

		// Slot 1's first copy is written as plain, unencrypted XML, and the profile menu still
		// reads its name from it.
		File.WriteAllText(Path.Combine(folder, "10savegame.xml"), "<profile>" + inner.Replace("<name>Anna</name>", "<name>Plain</name>") + "</profile>");
		Program.Run("touch SelectProfileButton");

		Assert.Equal("Plain", ShownText("Profile1"));
	}

	[Fact]
	public void ADamagedFirstCopyFallsBackToTheBackupCopy()
	{
		string folder = StartWithAFirstProfile("Anna");
		string inner = ReadProfileFile(folder, "00savegame.xml");
		// Copy 00 loses its level element and is renamed. Showing "Anna" proves the name came from
		// copy 01, and the profile is not marked corrupted.
		WriteProfileFile(folder, "00savegame.xml", Without(inner, "level").Replace("<name>Anna</name>", "<name>Damaged</name>"));

		HostGame.Start(folder);

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("Anna", VD_ProfileManager.Instance.GetProfileName(0));
		Assert.False(VD_ProfileManager.Instance.IsProfileCorrupted(0));
		Assert.True(VD_ProfileManager.Instance.EventHappened(GameEvent.StartedGame));

		// A number that doesn't read as one damages the copy as well.
		WriteProfileFile(folder, "00savegame.xml", System.Text.RegularExpressions.Regex.Replace(inner, "<level>[^<]*</level>", "<level>x</level>"));
		HostGame.Start(folder);

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("Anna", VD_ProfileManager.Instance.GetProfileName(0));
		Assert.False(VD_ProfileManager.Instance.IsProfileCorrupted(0));
	}

	[Fact]
	public void AProfileMissingAMandatoryElementIsShownAsCorrupted()
	{
		string folder = StartWithAFirstProfile("Anna");
		string inner = ReadProfileFile(folder, "00savegame.xml");
		// Each of these elements, removed in turn from both copies of slot 1, must make the slot
		// corrupted. The element name is passed as the failure message.
		string[] mandatory = { "name", "language", "newsongs", "hudmode", "fxvolume", "voicevolume", "songvolume", "mouse_sensibility",
			"level", "lastlevelplayed", "challengemodeactivated", "timeplayed", "selectedbrushmanagercolor" };
		foreach (string element in mandatory)
		{
			WriteProfileFile(folder, "10savegame.xml", Without(inner, element));
			WriteProfileFile(folder, "11savegame.xml", Without(inner, element));
			Program.Run("touch SelectProfileButton");
			Assert.True(VD_ProfileManager.Instance.IsProfileCorrupted(1), element);
			Assert.Equal("ERROR: CORRUPTED FILE", ShownText("Profile1"));
			// Leaving the menu means the next SelectProfileButton touch reads the rewritten files
			// again.
			Program.Run("touch SelectProfileBackToMainMenu");
		}

		// width is not mandatory: without it slot 1 stays valid and shows slot 0's name, because
		// its content was copied from slot 0.
		WriteProfileFile(folder, "10savegame.xml", Without(inner, "width"));
		WriteProfileFile(folder, "11savegame.xml", Without(inner, "width"));
		Program.Run("touch SelectProfileButton");

		Assert.Empty(Engine.Exceptions);
		Assert.False(VD_ProfileManager.Instance.IsProfileCorrupted(1));
		Assert.Equal("Anna", ShownText("Profile1"));
	}
	#endregion

	#region Helpers
	// A first profile made by the new-game chain, then a second start that reads it: the main menu with it.
	static string StartWithAFirstProfile(string name)
	{
		string folder = HostGame.Start();
		Program.Run("touch PlayGameButton");
		Program.Run("type " + name);
		Program.Run("touch ControlsButtonTwoFingersFirstTime");
		Program.Run("touch ConfirmSelectControlsFirstTime");
		// The folder returned is the one from the second start, on which the rest of each test
		// runs.
		return HostGame.Start(folder);
	}

	static string ShownText(string element)
	{
		// The label is the TextMesh of the element's child "AssociatedText". A missing element or
		// child makes this throw instead of returning text.
		return GameObject.Find(element).transform.FindChild("AssociatedText").GetComponent<TextMesh>().text;
	}

	// The root's inner XML, decrypted by the game's own key.
	static string ReadProfileFile(string folder, string file)
	{
		XmlDocument document = new XmlDocument();
		document.Load(Path.Combine(folder, file));
		// The root's inner text is the ciphertext. Decrypting it gives the profile's child
		// elements without the enclosing root.
		return VD_ProfileManager.Instance.Decrypt(document.DocumentElement.InnerText);
	}

	static void WriteProfileFile(string folder, string file, string inner)
	{
		// The file gets an XML declaration and a profile root around the encrypted text, the shape
		// ReadProfileFile reads back.
		File.WriteAllText(Path.Combine(folder, file), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<profile>" + VD_ProfileManager.Instance.Encrypt(inner) + "</profile>\n");
	}

	static string Without(string inner, string element)
	{
		XmlDocument document = new XmlDocument();
		// The decrypted text is a run of sibling elements, so it needs a root before it can be
		// parsed. Only the first child with the given name is removed.
		document.LoadXml("<profile>" + inner + "</profile>");
		document.DocumentElement.RemoveChild(document.DocumentElement[element]);
		return document.DocumentElement.InnerXml;
	}

	// A point of the screen inside a HUD element, left of its centre by a part of its width, as "x y".
	static string PointLeftOfCentre(string name, float part)
	{
		VD_HudElement element = VD_HudManager.Instance.GetHudElement(name);
		// Reflection reads the element's private quad and calls Program's private static
		// HudToScreen, which turns a HUD-space point into a screen point.
		VD_Quad quad = (VD_Quad)typeof(VD_HudElement).GetField("quad", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(element);
		Vector2 point = (Vector2)typeof(Program).GetMethod("HudToScreen", BindingFlags.NonPublic | BindingFlags.Static)
			.Invoke(null, new object[] { quad.center - new Vector3(quad.width * part, 0f, 0f) });
		// The invariant culture keeps a '.' decimal separator, so a comma locale cannot split a
		// coordinate inside the "x y" text.
		return point.x.ToString(CultureInfo.InvariantCulture) + " " + point.y.ToString(CultureInfo.InvariantCulture);
	}
	#endregion
}
