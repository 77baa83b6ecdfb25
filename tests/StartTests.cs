/*
 * Starts the game through the host and checks the first screen it settles on. The game must raise
 * no engine exceptions and load the Menu level in the main-menu state with no loading screen. It
 * must register and show all five main-menu buttons, label the play button "Play", and select a
 * profile that is empty or corrupted.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void TheLoaderStartsTheGameAndTheMainMenuComesUp()
	{
		HostGame.Start();

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
		Assert.False(VD_MenuManager.Instance.IsLoadingScreenActive());
		List<string> shown = new List<string>();
		// Collects the shown elements by name, since registering a button with the HUD manager
		// does not mean it is on screen.
		foreach (VD_HudElement element in Program.ShownElements()) shown.Add(element.name);
		foreach (string button in new string[] { "PlayGameButton", "SettingsButton", "AchievementsButton", "ArtgalleryButton", "ShareButton" })
		{
			Assert.True(VD_HudManager.Instance.HasHudElement(button), button);
			Assert.Contains(button, shown);
		}
		Assert.Equal("Play", VD_HudManager.Instance.GetHudElement("PlayGameButton").transform.FindChild("AssociatedText").GetComponent<TextMesh>().text);
		Assert.True(VD_ProfileManager.Instance.SelectedProfileIsEmptyOrCorrupted());
	}
}
