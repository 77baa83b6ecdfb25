/*
 * Tests the demo and full builds, purchases, ads, sharing and quitting by starting the game
 * through HostGame.Start and driving it with Program.Run commands such as touch, dialog, key and
 * quit. Each test then checks the game state, the shown HUD elements, the alert text and the
 * opened URLs. The helpers set environment variables only around a start and clear them in finally
 * blocks, so the next test starts a full build. Store answers are raised by invoking the billing
 * plug-in's private static event handlers that belong to the current purchase manager. Restart
 * reuses the folder a start returned to check what was saved.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Demo build, buying the full version, ads, sharing and links, quitting, from the start.
/// A demo build is started as the host starts one: VD_DEMO_BUILD=1 sets isDemo on the game world manager
/// prefab (its demoLevels, 101–103, are in host/Objects.tsv). The billing stand-in answers unpaid; only a
/// test makes the store report a purchase, by raising the plug-in's event itself.
/// </summary>
public class StoreTests
{
#region Helpers
	/// <summary>
	/// The finally block clears VD_DEMO_BUILD even if the start throws. The returned string is the
	/// persistent data folder, which tests hand to Restart.
	/// </summary>
	static string StartDemo()
	{
		Environment.SetEnvironmentVariable("VD_DEMO_BUILD", "1");
		try
		{
			return HostGame.Start();
		}
		finally
		{
			Environment.SetEnvironmentVariable("VD_DEMO_BUILD", null);
		}
	}

	// The next start of the same build on the same device (its persistent data kept).
	static void Restart(string folder, bool demo)
	{
		// Pointing UNITY_PERSISTENT_DATA_PATH at the earlier folder makes this start read the
		// earlier start's saved data. Passing null as the value removes VD_DEMO_BUILD, so a
		// restart with demo false builds the full game.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		Environment.SetEnvironmentVariable("VD_DEMO_BUILD", demo ? "1" : null);
		try
		{
			Program.Start();
			Program.Settle();
		}
		finally
		{
			Environment.SetEnvironmentVariable("VD_DEMO_BUILD", null);
		}
	}

	/// <summary>
	/// Checks what is on screen, unlike HudManager.HasHudElement, which only says the element
	/// exists; the purchase test uses both.
	/// </summary>
	static bool Shown(string name)
	{
		foreach (VD_HudElement element in Program.ShownElements())
		{
			if (element.name == name) return true;
		}
		return false;
	}

	static GameState State()
	{
		return VD_MenuManager.Instance.GetGameState();
	}

	// A store answer, as only a test may make it: the billing plug-in's event raised to this start's purchase
	// manager.
	static void StoreAnswers(string eventName, params object[] arguments)
	{
		// GetValue(null) reads the static delegate field by name. At least one handler must be
		// subscribed to it, or the result is null and GetInvocationList cannot be called.
		Delegate handlers = (Delegate)typeof(GoogleIABManager).GetField(eventName, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		foreach (Delegate handler in handlers.GetInvocationList())
		{
			// The event is static, so managers from earlier starts may still be subscribed; only
			// the current instance's handlers are invoked. DynamicInvoke passes the arguments as
			// the event's parameters, so they must match its signature: one GooglePurchase for
			// purchaseSucceededEvent, or a purchase list and a SKU list for
			// queryInventorySucceededEvent.
			if (handler.Target == (object)VD_InAppPurchaseManager.Instance) handler.DynamicInvoke(arguments);
		}
		Program.Settle();
	}

	static GooglePurchase Purchase(string productId)
	{
		// Only productId and the Purchased state are set; every other field keeps its default.
		GooglePurchase purchase = new GooglePurchase();
		purchase.productId = productId;
		purchase.purchaseState = GooglePurchase.GooglePurchaseState.Purchased;
		return purchase;
	}

	// The player asks to buy from the main menu; the unpaid store answers and its error dialog is closed.
	static void TryToBuyFromMainMenu()
	{
		// The unpaid store's error alert has to be closed before a test raises the store's answer.
		Program.Run("touch FullVersionButton");
		Program.Run("touch PurchaseFullButton");
		Program.Run("dialog Close");
	}

	// A level that ends as soon as the Born stands in it: its change-level trigger is where the Born is born.
	static TestLevel ShortLevel(string name, int number, string nextLevel, int nextLevelNumber)
	{
		TestLevel level = new TestLevel();
		level.name = name;
		level.levelNumber = number;
		level.nextLevel = nextLevel;
		level.nextLevelNumber = nextLevelNumber;
		level.Floor(8);
		level.changeLevelAt = new Vector3(level.respawn.x, TestLevel.TopOfRow(7), 0f);
		level.Register();
		return level;
	}

	// A profile that has reached the level, then the level played to its end.
	static void PlayToItsEnd(TestLevel level)
	{
		// The profile is created at the level's own number, so the game treats the level as
		// reached before loading it.
		TestLevel.CreateProfile(level.levelNumber);
		level.LoadFromGame();
		Program.Settle();
	}
#endregion

#region Demo build
	[Fact]
	public void ADemoBuildShowsTheFullVersionButtonAndKeepsTheArtGalleryAndArcadeClosed()
	{
		StartDemo();
		// Art and a minigame the player has unlocked stay closed in the demo.
		VD_GameWorldManager.Instance.SetUnlockedArtGalleryHappened(UnlockedArtGallery.HasUnlockedPage0Image00);
		VD_GameWorldManager.Instance.SetUnlockedMinigameHappened(UnlockedMinigames.HasUnlockedMinigame1);
		// Going to settings and back redraws the main menu after the unlocks were set.
		Program.Run("touch SettingsButton");
		Program.Run("touch SettingsBackToMainMenu");

		Assert.True(VD_GameWorldManager.Instance.isDemo);
		Assert.True(Shown("FullVersionButton"));
		// Touching either closed button must leave the game on the Menu level in the main-menu
		// state.
		Program.Run("touch ArtgalleryButton");
		Program.Run("touch ArcadeButton");
		Assert.Equal(GameState.MainMenu, State());
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFullBuildHasNoFullVersionButton()
	{
		HostGame.Start();

		Assert.False(VD_GameWorldManager.Instance.isDemo);
		Assert.False(VD_HudManager.Instance.HasHudElement("FullVersionButton"));
	}

	[Fact]
	public void ADemoBuildOpensOnlyItsDemoLevels()
	{
		StartDemo();
		// A player who has reached level 108, back on the main menu.
		TestLevel.CreateProfile(108);
		// Reloading the menu after creating the profile makes the level select read the reached
		// level, 108.
		VD_GameWorldManager.Instance.LoadLevel("Menu", true, GameState.MainMenu);
		Program.Settle();
		Program.Run("touch PlayGameButton");
		Assert.Equal(GameState.SelectLevelMenuWorld01, State());

		foreach (int level in new int[] { 101, 102, 103 })
		{
			// Builds the button name from the level number: 101 gives "World01-Level01" and 103
			// gives "World01-Level03". The padding "0" holds only for levels 101 to 109.
			Assert.True(VD_HudManager.Instance.GetHudElement("World01-Level0" + (level - 100)).isTouchable, "level " + level);
		}
		Assert.False(VD_HudManager.Instance.GetHudElement("World01-Level04").isTouchable);
		Assert.False(VD_HudManager.Instance.GetHudElement("World01-Level08").isTouchable);
		// Touching a closed button must keep the level select as it is.
		Program.Run("touch World01-Level04");
		Assert.Equal("SelectLevel", Application.loadedLevelName);
		Assert.Equal(GameState.SelectLevelMenuWorld01, State());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheEndOfTheLastDemoLevelPlaysTheEndOfDemoScene()
	{
		StartDemo();
		// Level 103 is the last demo level, so its end loads the end-of-demo scene instead of
		// level 104, and the profile stays at 103.
		PlayToItsEnd(ShortLevel("TestLevel", 103, "World01-Level04", 104));

		Assert.Equal("EndDemoCutScene", Application.loadedLevelName);
		Assert.Equal(GameState.EndDemoScreen, State());
		Assert.True(Shown("FullVersionButton"));
		Assert.True(Shown("NoThanksButton"));
		Assert.Equal(103, VD_ProfileManager.Instance.GetSelectedProfileLevel());
		Program.Run("touch NoThanksButton");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(GameState.MainMenu, State());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFullBuildGoesOnFromTheLastDemoLevel()
	{
		HostGame.Start();
		ShortLevel("World01-Level04", 104, null, 0);
		// The same end of level 103 in a full build loads the registered level 104 and moves the
		// profile on to it.
		PlayToItsEnd(ShortLevel("TestLevel", 103, "World01-Level04", 104));

		Assert.Equal("World01-Level04", Application.loadedLevelName);
		Assert.Equal(104, VD_ProfileManager.Instance.GetSelectedProfileLevel());
	}
#endregion

#region Buying the full version
	[Fact]
	public void BuyingFromTheMainMenuFailsAtTheUnpaidStoreAndTheGameStaysADemo()
	{
		StartDemo();
		Program.Run("touch FullVersionButton");
		Program.Run("touch PurchaseFullButton");

		// The unpaid store answers the purchase request with an alert titled "Error".
		Assert.Equal("Error", EtceteraAndroid.alertTitle);
		Assert.Contains("err05", EtceteraAndroid.alertMessage);
		Program.Run("dialog Close");
		Assert.True(VD_GameWorldManager.Instance.isDemo);
		Assert.False(VD_InAppPurchaseManager.Instance.HasPurchasedFullApplication());
		Program.Run("touch PurchaseFullBackToMainMenu");
		Assert.True(Shown("FullVersionButton"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APurchaseTheStoreReportsMakesTheGameFullAndTheNextStartRemembersIt()
	{
		string folder = StartDemo();
		TryToBuyFromMainMenu();
		// Passes as a reported purchase of the product "fullversion".
		StoreAnswers("purchaseSucceededEvent", Purchase("fullversion"));

		Assert.Equal("Purchased!", EtceteraAndroid.alertTitle);
		Assert.False(VD_GameWorldManager.Instance.isDemo);
		Assert.False(VD_HudManager.Instance.HasHudElement("FullVersionButton"));

		// Restarting as a demo build shows that the saved purchase overrides the demo flag.
		Restart(folder, true);
		Assert.False(VD_GameWorldManager.Instance.isDemo);
		Assert.True(VD_InAppPurchaseManager.Instance.HasPurchasedFullApplication());
		Assert.False(Shown("FullVersionButton"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APurchaseOnTheEndOfDemoScreenGoesOnToTheMainMenuOfTheFullGame()
	{
		StartDemo();
		PlayToItsEnd(ShortLevel("TestLevel", 103, "World01-Level04", 104));
		Program.Run("touch FullVersionButton");
		// Closes the unpaid store's error alert before the purchase is reported.
		Program.Run("dialog Close");
		StoreAnswers("purchaseSucceededEvent", Purchase("fullversion"));

		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(GameState.MainMenu, State());
		Assert.False(VD_GameWorldManager.Instance.isDemo);
		Assert.False(Shown("FullVersionButton"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnEarlierPurchaseInTheStoresInventoryIsRestored()
	{
		StartDemo();
		TryToBuyFromMainMenu();
		// A "fullversion" purchase listed in the store's inventory counts as bought, the same as a
		// purchase just made.
		StoreAnswers("queryInventorySucceededEvent", new System.Collections.Generic.List<GooglePurchase> { Purchase("fullversion") }, new System.Collections.Generic.List<GoogleSkuInfo>());

		Assert.False(VD_GameWorldManager.Instance.isDemo);
		Assert.True(VD_InAppPurchaseManager.Instance.HasPurchasedFullApplication());
	}

	[Fact]
	public void AnotherProductBoughtLeavesADemo()
	{
		StartDemo();
		TryToBuyFromMainMenu();
		// A purchase of any other product raises an err06 alert and keeps the demo.
		StoreAnswers("purchaseSucceededEvent", Purchase("anotherproduct"));

		Assert.Contains("err06", EtceteraAndroid.alertMessage);
		Assert.True(VD_GameWorldManager.Instance.isDemo);
	}
#endregion

#region Ads
	[Fact]
	public void InTheDemoNoAdAnswersAndTheLevelChangeGoesOn()
	{
		StartDemo();
		ShortLevel("TestLevelNext", 102, null, 0);
		StringWriter printed = new StringWriter();
		// Output is captured before the level is played so the review prompt's printed line can be
		// found.
		Program.output = printed;
		PlayToItsEnd(ShortLevel("TestLevel", 101, "TestLevelNext", 102));

		Assert.Equal("TestLevelNext", Application.loadedLevelName);
		Assert.Equal(GameState.Playing, State());
		Assert.Equal(102, VD_ProfileManager.Instance.GetSelectedProfileLevel());
		// The failed ad is followed by the review prompt, 4 seconds later.
		Program.Frames(150);
		Assert.Contains("review asked", printed.ToString());
		// However many levels were loaded, the ad's answer reaches the ads manager once.
		Delegate handlers = (Delegate)typeof(AdMobAndroidManager).GetField("interstitialFailedToReceiveAdEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// Two levels were loaded, but exactly one handler must be subscribed to the static
		// ad-failure event.
		Assert.Single(handlers.GetInvocationList());
		Assert.Empty(Engine.Exceptions);
	}
#endregion

#region Share, rate, links
	[Fact]
	public void TheShareButtonsOpenTheirPagesAndTheRatePromptAsksOnce()
	{
		HostGame.Start();
		// The first start has already marked the rate prompt as asked.
		Assert.True(VD_GameWorldManager.Instance.GetHasPromptedRateApplication());
		StringWriter printed = new StringWriter();
		Program.output = printed;
		Program.Run("touch ShareButton");
		Program.Run("touch RateApplicationButton");
		Program.Run("touch FacebookButton");
		Program.Run("touch TwitterButton");

		// Of the four touches, only the rate, Facebook and Twitter buttons are checked against the
		// opened URLs, in that order.
		Assert.Equal(3, Engine.OpenedUrls.Count);
		Assert.StartsWith("market://details?id=", Engine.OpenedUrls[0]);
		Assert.Contains("facebook.com", Engine.OpenedUrls[1]);
		Assert.Contains("twitter.com", Engine.OpenedUrls[2]);
		// Each opened URL is also printed with the prefix "url opened: ".
		Assert.Contains("url opened: " + Engine.OpenedUrls[2], printed.ToString());
		// Back on the main menu, the prompt does not ask again.
		Program.Run("touch SettingsButton");
		Program.Run("touch SettingsBackToMainMenu");
		Assert.Equal(GameState.MainMenu, State());
		Assert.DoesNotContain("review asked", printed.ToString());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheNextStartDoesNotAskToRateOnceTheMarkIsSaved()
	{
		string folder = HostGame.Start();
		TestLevel.CreateProfile();
		StringWriter printed = new StringWriter();
		// Output is captured only after the first start, so only the restart's output is checked.
		Program.output = printed;

		Restart(folder, false);
		Assert.Equal(GameState.MainMenu, State());
		Assert.DoesNotContain("review asked", printed.ToString());
	}

	[Fact]
	public void AQuitFromTheMainMenuOfTheFirstStartKeepsTheRateMark()
	{
		string folder = HostGame.Start();
		// The restart asks no review, so quitting the first start's main menu did not lose the
		// saved mark.
		Program.Run("quit");
		StringWriter printed = new StringWriter();
		Program.output = printed;

		Restart(folder, false);
		Assert.Equal(GameState.MainMenu, State());
		Assert.DoesNotContain("review asked", printed.ToString());
	}
#endregion

#region Quit
	[Fact]
	public void TheBackKeyOnTheMainMenuAsksAndQuitEndsTheProgram()
	{
		HostGame.Start();
		Program.Run("key Escape");
		Assert.Equal("Exit game", EtceteraAndroid.alertTitle);
		// "No!" closes the exit alert, keeps the main menu and requests no quit; "Quit" in the
		// second alert requests it.
		Program.Run("dialog No!");
		Assert.False(Engine.QuitRequested);
		Assert.Equal(GameState.MainMenu, State());

		Program.Run("key Escape");
		Program.Run("dialog Quit");
		Assert.True(Engine.QuitRequested);
		Assert.Empty(Engine.Exceptions);
	}
#endregion
}
