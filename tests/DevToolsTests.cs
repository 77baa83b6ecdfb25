/*
 * Drives a hosted game through simulated commands, keys, mouse clicks and GUI button presses, then
 * checks the resulting state on the singleton managers, `Screen`, `PlayerPrefs`, `Time` and
 * `Engine.Exceptions`. Most tests begin with `StartLevel`, which starts one test level and
 * registers a second one to move on to. Each action is followed by `Program.Step` or
 * `Program.Settle` before anything is asserted. The one test that runs with debugging off builds
 * its level by hand, because `debugging` has to be cleared before that level loads.
 */
using System;
using UnityEngine;
using Xunit;

// The developer tools of the code, on while VD_GameWorldManager.debugging and isBeta keep their
// defaults: the debug buttons in play (god mode, the debug panel on HudChangeLevel), the keyboard shortcuts of
// VD_InputManager.ProcessKeyboardPC, the beta overlay and the OnGUI tools TestResolutions and VD_PauseOnlyGUI held
// by a test-built level (tests/TestLevel.cs); then the branches they rest on.
public class DevToolsTests
{
	#region Helpers
	/// <summary>
	/// Each assertion reads game state through this singleton rather than keeping a reference to
	/// it.
	/// </summary>
	static VD_GameWorldManager World()
	{
		return VD_GameWorldManager.Instance;
	}

	// A level with a floor and the change-level trigger; the level it leads to (TestLevelNext, 102) is registered.
	static TestLevel StartLevel(Action<TestLevel> addObjects = null)
	{
		TestLevel level = new TestLevel();
		level.Floor(8);
		// This is assigned before `Start`, so the hook is in place when `Start` builds the level.
		level.addObjects = addObjects;
		level.Start();
		TestLevel next = new TestLevel();
		next.name = "TestLevelNext";
		next.levelNumber = 102;
		// The second level leads nowhere further.
		next.nextLevel = null;
		next.Floor(8);
		next.Register();
		return level;
	}

	// Tab held while the digits are typed, then released.
	static void TeleportKeys(string digits)
	{
		Input.SetKey(KeyCode.Tab, true);
		// One frame passes with Tab held before any digit is pressed.
		Program.Step();
		// Each character becomes a key name such as `Alpha1`. A character that is not a digit
		// makes `Enum.Parse` throw.
		foreach (char digit in digits) Program.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), "Alpha" + digit));
		Input.SetKey(KeyCode.Tab, false);
		Program.Settle();
	}

	static string Overlay()
	{
		// The overlay text comes from the `TextMesh` on the child named `AssociatedText`.
		return VD_HudBetaDebug.Instance.transform.FindChild("AssociatedText").GetComponent<TextMesh>().text;
	}

	static Texture2D Named(string name)
	{
		// Only the texture's name is checked.
		Texture2D texture = new Texture2D(4, 4);
		texture.name = name;
		return texture;
	}

	// The scene objects of the OnGUI tools; the pause GUI's buttons are its textures (named Quit, Resume, Reset).
	static void AddGuiTools(TestLevel l)
	{
		l.Add("TestResolutions", typeof(TestResolutions));
		GameObject pause = l.Add("PauseOnlyGUI", typeof(VD_PauseOnlyGUI), typeof(Collider));
		// The collider is scaled up to 100 by 100 so that the centre-screen click in the pause
		// test can land on it.
		pause.transform.localScale = new Vector3(100f, 100f, 1f);
		VD_PauseOnlyGUI gui = pause.GetComponent<VD_PauseOnlyGUI>();
		gui.PauseTexture = Named("Pause");
		gui.QuitTexture = Named("Quit");
		gui.ResumeTexture = Named("Resume");
		gui.ResetTexture = Named("Reset");
	}

	static void Press(string button)
	{
		GUI.Press(button);
		// One step lets the pressed button be handled before the test goes on.
		Program.Step();
	}
	#endregion

	#region Jobs
	[Fact]
	public void TheDebugButtonsInPlayToggleGodModeAndSkipToTheNextLevel()
	{
		StartLevel();
		float speed = TestLevel.Born().GetBornPhysics().maxVelocityDefault.x;

		Program.Run("touch HudGodMode");
		Assert.True(World().IsGodModeActivated());
		// God mode triples the default maximum speed, compared to three decimal places.
		Assert.Equal(speed * 3f, TestLevel.Born().GetBornPhysics().maxVelocityDefault.x, 3);
		Program.Run("touch HudGodMode");
		Assert.False(World().IsGodModeActivated());
		Assert.Equal(speed, TestLevel.Born().GetBornPhysics().maxVelocityDefault.x, 3);

		Program.Run("touch HudChangeLevel");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("TestLevelNext", Application.loadedLevelName);
		Assert.Equal(GameState.Playing, VD_MenuManager.Instance.GetGameState());
		Assert.Equal(102, World().GetLevelNumber());
		// The profile's selected level follows the level skip as well.
		Assert.Equal(102, VD_ProfileManager.Instance.GetSelectedProfileLevel());
	}

	[Fact]
	public void TheDeveloperKeysSetQualityTeleportToggleGodModeCycleTheLanguageSkipTheLevelAndSwitchTheMode()
	{
		StartLevel();
		int quality = QualitySettings.GetQualityLevel();

		Program.Run("key P");
		Program.Run("key P");
		Program.Run("key O");
		// P is pressed twice and O once, so the quality level ends one above where it started: P
		// raises it by one and O lowers it by one.
		Assert.Equal(quality + 1, QualitySettings.GetQualityLevel());
		TeleportKeys("1");
		Assert.Equal(1, World().GetCurrentScreenNumber());
		// Teleporting with Tab also switches god mode on, so the Alpha7 press that follows turns
		// it off.
		Assert.True(World().IsGodModeActivated());
		Program.Run("key Alpha7");
		Assert.False(World().IsGodModeActivated());
		Program.Run("key T");
		Assert.Equal(Language.French, VD_TextManager.Instance.GetSelectedLanguage());
		Program.Run("key Alpha8");
		Assert.Equal("TestLevelNext", Application.loadedLevelName);
		// The Born is captured before Alpha9 to show that switching mode reloads the same level
		// with a new Born.
		VD_LogicBorn born = TestLevel.Born();
		Program.Run("key Alpha9");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("TestLevelNext", Application.loadedLevelName);
		Assert.NotSame(born, TestLevel.Born());
		Assert.Equal(GameState.Playing, VD_MenuManager.Instance.GetGameState());
		Assert.True(World().IsChallengeModeActivated());
		Assert.Equal(LevelFlags.Challenge, World().debuggingLevelFlags);
	}

	[Fact]
	public void TheBetaOverlayShowsLevelScreenAndFrameRateAndTheGuiToolsDrawButtonsThatWork()
	{
		StartLevel(AddGuiTools);

		// The FPS values show 30 frames per second, which is 33.333 ms per frame. RAM varies, so
		// only the prefix is compared.
		Assert.StartsWith("TestLevel - Screen 0 - (1920x1080)\nFPS: 30.0 - Avg: 30.0 - Avg ms  : 033.333 - RAM: ", Overlay());
		Assert.Equal(new string[] { "-", "+", "Set to : 1920x1080", "Set to : NATIVE", "Quit", "Resume", "Reset" }, GUI.drawnButtons.ToArray());
		Press("-");
		// One press of "-" takes a tenth of the native size off, giving 1920x1080 minus 192x108,
		// which is 1728x972.
		Press("Set to : 1728x972");
		// An extra step lets the new resolution reach `Screen` and the overlay.
		Program.Step();
		Assert.Equal(1728, Screen.width);
		Assert.Equal(972, Screen.height);
		Assert.Contains("(1728x972)", Overlay());
		Press("Set to : NATIVE");
		Assert.Equal(1920, Screen.width);

		Press("Reset");
		Program.Settle();

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
	}
	#endregion

	#region Rules
	[Fact]
	public void TheModeKeySwitchesBackToNormalAndTabAloneTeleportsToTheNextScreenRoundTheLevel()
	{
		StartLevel();

		// With no digits, Tab alone moves to the next screen. On this level's two screens that
		// goes 0 to 1 and then back to 0.
		TeleportKeys("");
		Assert.Equal(1, World().GetCurrentScreenNumber());
		TeleportKeys("");
		Assert.Equal(0, World().GetCurrentScreenNumber());
		Program.Run("key Alpha9");
		// The second press of the mode key turns challenge mode back off without leaving the
		// level.
		Program.Run("key Alpha9");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal("TestLevel", Application.loadedLevelName);
		Assert.False(World().IsChallengeModeActivated());
		Assert.Equal(LevelFlags.Normal, World().debuggingLevelFlags);
	}

	[Fact]
	public void TheLanguageKeyGoesFromGermanToTheInternetLanguageAndUnlocksIt()
	{
		StartLevel();
		Assert.False(World().EventHappened(GameEvent.UnlockedInternetLanguage));

		Program.Run("key T");
		// The language order runs English, French, German, then Internet.
		Program.Run("key T");
		Assert.Equal(Language.German, VD_TextManager.Instance.GetSelectedLanguage());
		Program.Run("key T");

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(Language.Internet, VD_TextManager.Instance.GetSelectedLanguage());
		Assert.True(World().EventHappened(GameEvent.UnlockedInternetLanguage));
	}

	[Fact]
	public void WithDebuggingOffPlayHasNoDebugButtonsAndTheDeveloperKeysDoNothing()
	{
		HostGame.Start();
		TestLevel level = new TestLevel();
		level.Floor(8);
		level.Register();
		TestLevel.CreateProfile();
		// This is cleared after the profile exists but before the level loads, so the debug HUD is
		// never built.
		World().debugging = false;
		level.LoadFromGame();
		int quality = QualitySettings.GetQualityLevel();

		Program.Run("key P");
		Program.Run("key Alpha7");
		Program.Run("key Alpha9");
		Program.Run("key T");

		Assert.Empty(Engine.Exceptions);
		Assert.False(VD_HudManager.Instance.HasHudElement("HudGodMode"));
		Assert.False(VD_HudManager.Instance.HasHudElement("HudChangeLevel"));
		Assert.Equal(quality, QualitySettings.GetQualityLevel());
		Assert.False(World().IsGodModeActivated());
		Assert.False(World().IsChallengeModeActivated());
		Assert.Equal(Language.English, VD_TextManager.Instance.GetSelectedLanguage());
	}

	[Fact]
	public void TheResolutionButtonsStopAtATenthAndAtTheNativeSize()
	{
		StartLevel(AddGuiTools);

		// Nine presses reach 192x108, one tenth of 1920x1080. The tenth press leaves the size
		// there.
		for (int i = 0; i < 10; i++) Press("-");
		Assert.Contains("Set to : 192x108", GUI.drawnButtons);
		// Ten presses of "+" climb back to the native size and do not go past it.
		for (int i = 0; i < 10; i++) Press("+");

		Assert.Empty(Engine.Exceptions);
		Assert.Contains("Set to : 1920x1080", GUI.drawnButtons);
	}

	[Fact]
	public void AClickPausesThePauseGuiQuitDeletesThePrefsAndQuitsAndResumeHidesIt()
	{
		StartLevel(AddGuiTools);
		Vector2 centre = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		Input.SetMousePosition(centre);
		// The mouse button is pressed and released on separate steps.
		Input.SetMouseButton(0, true);
		Program.Step();
		Input.SetMouseButton(0, false);
		Program.Step();
		Assert.Equal(0f, Time.timeScale);
		// A key is stored first so the test can see that Quit deletes all preferences.
		PlayerPrefs.SetInt("Kept", 1);

		Press("Quit");
		Assert.True(Engine.QuitRequested);
		Assert.False(PlayerPrefs.HasKey("Kept"));
		Press("Resume");
		// A further step runs another GUI pass, in which the Resume button is no longer drawn.
		Program.Step();

		Assert.Empty(Engine.Exceptions);
		Assert.Equal(1f, Time.timeScale);
		Assert.DoesNotContain("Resume", GUI.drawnButtons);
	}
	#endregion
}
