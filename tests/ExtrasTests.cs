/*
 * These tests play the game from its start through typed commands (Program.Run) and stepped frames
 * (Program.Step, Frames, Settle). A TestLevel's change-level trigger is given achievements or art
 * gallery unlocks, and WalkIntoTheLevelEnd carries the Born into it and on to the "Menu" level.
 * The tests then read the main menu's HUD and the saved profile. The shared helpers find a HUD
 * element by name. They read its text from the TextMesh of its "AssociatedText" child, its mesh
 * from its MeshFilter and its new marker from whether the "NewContent" child's renderer is
 * enabled.
 */
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

// Achievements and the art gallery, from the start with typed commands: unlocked at the end of a
// test-built level (its change-level trigger, as a scene sets it), then seen in the main menu's screens.
public class ExtrasTests
{
	#region Jobs
	[Fact]
	public void AnAchievementUnlockedAtALevelEndShowsItsPopupOnceAndIsSavedAsItsEvent()
	{
		// The trigger clears the level with one achievement; the popup is waited out first, so any
		// popup seen after the walk comes from the level end.
		TestLevel level = LevelThatUnlocks(delegate(VD_LogicChangeLevel end) { end.achievementsToUnlockNormalWhenLevelIsCleared = new Achievements[] { Achievements.AGAINST_THE_CURRENT }; });
		level.Start();
		WaitForNoPopup();

		WalkIntoTheLevelEnd();

		// The popup is checked before Settle, while it is still on screen.
		Assert.True(PopupShown());
		Program.Settle();
		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
		Assert.Contains("<event>UnlockAchievement_AGAINST_THE_CURRENT</event>", ReadProfileFile("00savegame.xml"));
		WaitForNoPopup();

		// The same level is cleared a second time with the achievement already held, and this time
		// no popup may appear.
		level.LoadFromGame();
		WaitForNoPopup();
		WalkIntoTheLevelEnd();
		Program.Settle();

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
		Assert.False(PopupShown());
	}

	[Fact]
	public void TheAchievementsScreenShowsUnlockedAndLockedAchievementsPageByPage()
	{
		// HostGame.Start returns the data folder; passing it back at 44 restarts the game on that
		// folder, so the menu is built from the profile saved in between.
		string folder = HostGame.Start();
		Program.Run("touch PlayGameButton");
		Program.Run("type " + VD_ProfileManager.Instance.unlockAllLevelsCode);
		Program.Run("touch ConfirmSelectControlsFirstTime");
		HostGame.Start(folder);

		Program.Run("touch AchievementsButton");
		VD_HudAchievementsManager screen = VD_HudAchievementsManager.Instance;
		Assert.Equal(GameState.Achievements, VD_MenuManager.Instance.GetGameState());
		Assert.Equal("Chapter 1 normal", ShownText("AchievementSlot1_Title"));
		Assert.Same(screen.unlocked_CHAPTER_1_NORMAL, MeshOf("AchievementSlot1_Icon"));
		Assert.Same(screen.selectedPage, MeshOf("Page1"));
		// The second page starts with Chapter 5 normal, which is unlocked, while Chapter 1 void in
		// slot 2 is still locked and gets the locked icon and background.
		Program.Run("touch NextPageButton");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("Chapter 5 normal", ShownText("AchievementSlot1_Title"));
		Assert.Same(screen.unlocked_CHAPTER_5_NORMAL, MeshOf("AchievementSlot1_Icon"));
		Assert.Same(screen.unLockedAchievementBackground, MeshOf("AchievementSlot1_Background"));
		Assert.Equal("Chapter 1 void", ShownText("AchievementSlot2_Title"));
		Assert.Same(screen.locked_CHAPTER_1_VOID, MeshOf("AchievementSlot2_Icon"));
		Assert.Same(screen.lockedAchievementBackground, MeshOf("AchievementSlot2_Background"));
		Assert.Same(screen.selectedPage, MeshOf("Page2"));
		Assert.Same(screen.unselectedPage, MeshOf("Page1"));
	}

	[Fact]
	public void TheArtGalleryShowsTheUnlockedImagesPageByPageLowAndHighAndMarksThemNewUntilViewed()
	{
		// The cleared level leaves image 3 of page 2 unlocked and unviewed, so the main menu's
		// gallery button carries the new marker.
		StartWithAnUnlockedImageOfPage1();
		Assert.Contains(Shown("ArtgalleryButton"), Program.ShownElements());
		Assert.True(NewMarkerShown("ArtgalleryButton"));

		Program.Run("touch ArtgalleryButton");
		Assert.Equal(GameState.ArtGallery, VD_MenuManager.Instance.GetGameState());
		Assert.Equal("Locked picture", ShownText("Page0Image2"));
		Program.Run("touch NextPageButton");
		// The new page opens on its first unlocked image.
		Assert.Same(VD_HudButtonArtGalleryLowResolution.Instance.GalleryPage1[2].LowResImage, MeshOf("ImageLow"));
		Assert.Equal("Picture 3 of page 2", ShownText("Page1Image2"));
		Assert.Equal("Locked picture", ShownText("Page1Image1"));
		Assert.True(NewMarkerShown("Page1Image2"));
		// Back a page and on again: the previous-page button, pressed as it went away, comes back untouched.
		VD_HudButton previous = (VD_HudButton)Shown("PreviousPageButton");
		// A fresh mesh stands in as the touched look, so the check at 86 can tell a button left
		// pressed from one showing its normalMesh again.
		previous.touchedMesh = new Mesh();
		Program.Run("touch PreviousPageButton");
		Program.Run("touch NextPageButton");
		Assert.Same(previous.normalMesh, MeshOf("PreviousPageButton"));
		Program.Run("touch Page1Image2");
		VD_HudButtonArtGalleryLowResolution images = VD_HudButtonArtGalleryLowResolution.Instance;
		Assert.Contains(Shown("ImageHigh"), Program.ShownElements());
		Assert.Same(images.GalleryPage1[2].HighResImage, MeshOf("ImageHigh"));
		// Touching the high-resolution image goes back to the low-resolution view, and the image
		// counts as viewed, so its new marker is gone.
		Program.Run("touch ImageHigh");
		Assert.Same(images.GalleryPage1[2].LowResImage, MeshOf("ImageLow"));
		Assert.False(NewMarkerShown("Page1Image2"));
		Program.Run("touch ExtrasBackToMainMenu");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
		Assert.False(NewMarkerShown("ArtgalleryButton"));
		// The profile keeps the unlock but has no unviewed entries left, which is why the gallery
		// button lost its marker.
		string profile = ReadProfileFile("00savegame.xml");
		Assert.Contains("<unlocked_artgallery>HasUnlockedPage1Image02</unlocked_artgallery>", profile);
		Assert.DoesNotContain("<unviewed_artgallery>", profile);
	}
	#endregion

	#region Rules
	[Fact]
	public void AchievementsUnlockedTogetherShowTheirPopupsOneAfterTheOther()
	{
		TestLevel level = LevelThatUnlocks(delegate(VD_LogicChangeLevel end) { end.achievementsToUnlockNormalWhenLevelIsCleared = new Achievements[] { Achievements.AGAINST_THE_CURRENT, Achievements.CAROM_SHOT }; });
		level.Start();
		WaitForNoPopup();

		WalkIntoTheLevelEnd();
		VD_HudAchievementUnlocked popup = VD_HudAchievementUnlocked.Instance;
		// One popup's life is its time on screen plus its fade, at 1 / diasappearSpeed seconds.
		// With timeUntilDisappear 3 and speed 2 that gives 3.5 s. After 1.5 lives (5.25 s) the
		// second popup must be showing. After 2.5 lives (8.75 s) both are gone.
		float shown = popup.timeUntilDisappear + 1f / popup.diasappearSpeed;
		Program.Frames((int)(shown * 1.5f / Engine.frameTime));
		Assert.True(PopupShown());
		Program.Frames((int)(shown / Engine.frameTime));

		Assert.Empty(Engine.Exceptions);
		Assert.False(PopupShown());
		Assert.True(VD_GameWorldManager.Instance.EventHappened(GameEvent.UnlockAchievement_CAROM_SHOT));
	}

	[Fact]
	public void InADemoBuildTheArtGalleryStaysClosed()
	{
		string folder = StartWithAnUnlockedImageOfPage1();
		// Game output is thrown away during the restart that follows.
		Program.output = TextWriter.Null;
		Program.Start();
		// A demo build's game world manager prefab has isDemo set (as a table row's field would set it).
		TestLevel.Asset("prefab:GameWorldManager").GetComponent<VD_GameWorldManager>().isDemo = true;
		Program.Settle();
		Assert.True(VD_GameWorldManager.Instance.isDemo);
		// The one image unlocked by the cleared level is still counted, so only the demo flag can
		// keep the gallery closed.
		Assert.Equal(1, VD_GameWorldManager.Instance.GetUnlockedArtGalleryCount());

		Program.Run("touch ArtgalleryButton");

		Assert.Empty(Engine.Exceptions);
		// Touching the button loads no other level and leaves the state in the main menu.
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
		Assert.False(NewMarkerShown("ArtgalleryButton"));
	}
	#endregion

	#region Helpers
	// A level whose change-level trigger stands a few steps right of the start and loads the main menu.
	static TestLevel LevelThatUnlocks(System.Action<VD_LogicChangeLevel> unlocks)
	{
		// The trigger stands 100 units right of the respawn, on the top of the 8-row floor (row
		// 7). It loads "Menu" rather than another test level.
		TestLevel level = new TestLevel();
		level.Floor(8);
		level.changeLevelAt = new Vector3(level.respawn.x + 100f, TestLevel.TopOfRow(7), 0f);
		level.nextLevel = "Menu";
		// TestLevel runs addObjects with itself, and the delegate hands its change-level trigger
		// to the caller to fill in.
		level.addObjects = delegate(TestLevel l) { unlocks(l.changeLevel); };
		return level;
	}

	// Clears the level that unlocks image 3 of page 2 (marked unviewed): back in the main menu with it.
	static string StartWithAnUnlockedImageOfPage1()
	{
		TestLevel level = LevelThatUnlocks(delegate(VD_LogicChangeLevel end)
		{
			end.extrasUnlockedEventstoAddWhenLevelIsCleared = new UnlockedArtGallery[] { UnlockedArtGallery.HasUnlockedPage1Image02 };
			end.extrasUnviewedArtGalleryEventsToAddWhenLevelIsCleared = new ExtrasUnviewedArtGalleryEvents[] { ExtrasUnviewedArtGalleryEvents.HasUnViewedPage1Image02 };
		});
		level.Start();
		WalkIntoTheLevelEnd();
		Program.Settle();
		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
		// This is the same data folder that ReadProfileFile reads, returned so a test can restart
		// the game on it.
		return System.Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
	}

	// Holds the right half of the slider until the Born reaches the trigger and the level end starts.
	static void WalkIntoTheLevelEnd()
	{
		// Each pass holds the slider at 90% of its width, to the right, for up to 300 passes. The
		// loop stops as soon as the trigger reports it was activated. After that, up to 300 frames
		// are stepped until the "Menu" level is loaded.
		for (int i = 0; i < 300 && !VD_LogicChangeLevel.Instance.hasBeenActivated; i++) TestLevel.Hold("HudSlider", 0.9f, 1);
		Assert.True(VD_LogicChangeLevel.Instance.hasBeenActivated);
		for (int i = 0; i < 300 && Application.loadedLevelName != "Menu"; i++) Program.Step();
	}

	static void WaitForNoPopup()
	{
		// The popup gets up to 600 frames to go away.
		for (int i = 0; i < 600 && PopupShown(); i++) Program.Step();
		Assert.False(PopupShown());
	}

	static bool PopupShown()
	{
		return Program.ShownElements().Contains(VD_HudAchievementUnlocked.Instance);
	}

	static VD_HudElement Shown(string element)
	{
		return VD_HudManager.Instance.GetHudElement(element);
	}

	static string ShownText(string element)
	{
		// FindChild returns null when there is no "AssociatedText" child, so an element without
		// one fails here.
		return Shown(element).transform.FindChild("AssociatedText").GetComponent<TextMesh>().text;
	}

	static Mesh MeshOf(string element)
	{
		return Shown(element).GetComponent<MeshFilter>().sharedMesh;
	}

	static bool NewMarkerShown(string element)
	{
		return Shown(element).transform.FindChild("NewContent").renderer.enabled;
	}

	static string ReadProfileFile(string file)
	{
		XmlDocument document = new XmlDocument();
		// The save file is XML whose root text is encrypted; VD_ProfileManager decrypts it, so the
		// tests can search the plain profile for event tags.
		document.Load(Path.Combine(System.Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), file));
		return VD_ProfileManager.Instance.Decrypt(document.DocumentElement.InnerText);
	}
	#endregion
}
