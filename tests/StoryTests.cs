using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The story jobs: tutorials and the Baby Born, cut scenes and their skip, the end of the story, challenge mode
/// and the Internet language; in levels and cut-scene scenes built with TestLevel (StoryScenes.cs).
/// </summary>
public class StoryTests
{
	// D11: the story cut scene and its five subclasses show the lines of the scene's text pack one after
	// another, each with its voice, then load their next level (the challenge unlock scene: the level select).
	[Fact]
	public void TheStoryCutScenesShowTheirLinesWithTheirVoicesAndLoadTheNextLevel()
	{
		HostGame.Start();
		TestLevel.CreateProfile(101);
		StoryScenes.RegisterVoices();
		StoryScenes.NextLevel().Register();
		List<string> lines = new List<string>(StoryScenes.Lines);

		Type[] tellingLines = new Type[] { typeof(VD_CutSceneStoryTelling), typeof(VD_CutSceneCredits), typeof(VD_CutSceneEndDemo), typeof(VD_CutSceneUnlockInternetLanguage) };
		foreach (Type type in tellingLines)
		{
			StoryScenes.Scene(type, StoryScenes.Next).Register();
			List<string> voiced = new List<string>();
			List<string> shown = StoryScenes.Play(voiced);
			Assert.Equal(lines, shown);
			Assert.Equal(shown, voiced);
			Assert.Equal(StoryScenes.Next, Application.loadedLevelName);
			Assert.Equal(GameState.Playing, VD_MenuManager.Instance.GetGameState());
		}

		StoryScenes.Scene(typeof(VD_CutSceneUnlockChallengeMode), null).Register();
		Assert.Equal(3, StoryScenes.Play(new List<string>()).Count);
		Assert.Equal("SelectLevel", Application.loadedLevelName);
		Assert.Equal(GameState.SelectLevelMenuWorld01, VD_MenuManager.Instance.GetGameState());

		// The end of challenge mode has steps of its own (the worlds fade out one by one) and no lines.
		StoryScenes.Scene(typeof(VD_CutSceneEndGameChallenge), StoryScenes.Next).Register();
		Assert.Empty(StoryScenes.Play(new List<string>()));
		Assert.Equal(StoryScenes.Next, Application.loadedLevelName);
		Assert.Empty(Engine.Exceptions);
	}

	// D11: the skip button is offered from the second showing of the credits on, and it cuts them short.
	[Fact]
	public void TheCreditsOfferTheirSkipButtonOnceSeenAndItSkipsThem()
	{
		HostGame.Start();
		TestLevel.CreateProfile(101);
		StoryScenes.RegisterVoices();
		StoryScenes.NextLevel().Register();
		StoryScenes.Scene(typeof(VD_CutSceneCredits), StoryScenes.Next).Register();

		VD_GameWorldManager.Instance.LoadLevel(StoryScenes.Name, true);
		Program.Settle();
		Assert.False(VD_HudManager.Instance.HasHudElement("HudSkipCutScene"));
		Assert.Equal(StoryScenes.Lines.Length, StoryScenes.PlayLoaded(new List<string>()).Count);
		Assert.True(VD_GameWorldManager.Instance.EventHappened(GameEvent.HasSeenCredits));

		VD_GameWorldManager.Instance.LoadLevel(StoryScenes.Name, true);
		while (StoryScenes.ShownLine() == null) Program.Step();
		Assert.Contains(VD_HudManager.Instance.GetHudElement("HudSkipCutScene"), Program.ShownElements());
		Program.TouchElement("HudSkipCutScene");
		List<string> shown = StoryScenes.PlayLoaded(new List<string>());
		Assert.DoesNotContain(StoryScenes.Lines[1], shown);
		Assert.Equal(StoryScenes.Next, Application.loadedLevelName);
		Assert.False(VD_HudManager.Instance.HasHudElement("HudSkipCutScene"));
		Assert.Empty(Engine.Exceptions);
	}

	// D12: clearing the last story level (profile level 600) clears the game: challenge mode, the achievement
	// and the old songs are unlocked; the credits say so, and the challenge unlock scene leads to the level
	// select, where the challenge button switches itself on the first time.
	[Fact]
	public void BeatingTheStoryUnlocksChallengeModeTheAchievementAndTheOldSongs()
	{
		TestLevel last = new TestLevel();
		last.name = "World05-LevelVoid";
		last.levelNumber = 508;
		last.nextLevel = StoryScenes.Name;
		last.nextLevelNumber = 600;
		last.changeLevelAt = new Vector3(-60f, -105f, 0f);
		last.Floor(8);
		HostGame.Start();
		last.Register();
		StoryScenes.Scene(typeof(VD_CutSceneCredits), "UnlockChallengeMode").Register();
		StoryScenes.Scene(typeof(VD_CutSceneUnlockChallengeMode), null, "UnlockChallengeMode").Register();
		TestLevel.CreateProfile(508);
		last.LoadFromGame();
		Assert.False(VD_GameWorldManager.Instance.EventHappened(GameEvent.GameCleared));

		TestLevel.Hold("HudSlider", 0.9f, 60);
		while (Application.loadedLevelName == last.name) Program.Step();
		VD_GameWorldManager game = VD_GameWorldManager.Instance;
		Assert.True(game.EventHappened(GameEvent.GameCleared));
		Assert.True(game.EventHappened(GameEvent.UnlockedChallengeMode));
		Assert.True(game.EventHappened(GameEvent.UnlockAchievement_BEAT_STORY));
		Assert.True(VD_ProfileManager.Instance.GetUnlockedOldSongs());

		bool labelShown = false;
		while (Application.loadedLevelName != "SelectLevel")
		{
			Program.Step();
			labelShown |= VD_HudManager.Instance.HasHudElement("UnlockChallengeLabel");
		}
		Assert.True(labelShown);
		Program.Settle();
		Program.Frames(120);
		Assert.True(game.IsChallengeModeActivated());
		Assert.True(game.EventHappened(GameEvent.AutoActivateChallengeModeAnimationDone));
		Assert.Contains(VD_HudManager.Instance.GetHudElement("Challenge-Background"), Program.ShownElements());

		Program.Run("touch SelectLevelBackToMainMenu1");
		Program.Run("touch SettingsButton");
		Assert.Contains(VD_HudManager.Instance.GetHudElement("OldSongs"), Program.ShownElements());
		Assert.Empty(Engine.Exceptions);
	}

	// E1: the challenge button of the level select switches challenge mode; a level started from the select
	// then plays as a challenge level, and once cleared it is marked on its button (and the select works on).
	[Fact]
	public void TheChallengeButtonSwitchesTheModeAndClearedChallengeLevelsAreMarked()
	{
		string folder = HostGame.Start();
		TestLevel.CreateProfile(102);
		VD_GameWorldManager.Instance.SetGameEventHappened(GameEvent.UnlockedChallengeMode);
		VD_GameWorldManager.Instance.SetGameEventHappened(GameEvent.AutoActivateChallengeModeAnimationDone);
		VD_ProfileManager.Instance.SaveIfNeeded();
		HostGame.Start(folder);
		TestLevel level = new TestLevel();
		level.name = "World01-Level01";
		level.changeLevelAt = new Vector3(-60f, -105f, 0f);
		level.Floor(8);
		level.Register();
		Program.Run("touch PlayGameButton");
		Assert.Equal(GameState.SelectLevelMenuWorld01, VD_MenuManager.Instance.GetGameState());
		Assert.False(VD_GameWorldManager.Instance.IsChallengeModeActivated());

		Program.Run("touch ChallengeModeButton");
		Assert.True(VD_GameWorldManager.Instance.IsChallengeModeActivated());
		Assert.Contains(VD_HudManager.Instance.GetHudElement("Challenge-Background"), Program.ShownElements());
		Assert.Equal("NormalNormal", StoryScenes.LevelMark("World01-Level01"));

		Program.Run("touch World01-Level01");
		TestLevel.StepUntilStanding(300);
		Assert.Equal("World01-Level01", Application.loadedLevelName);
		Assert.Equal(LevelFlags.Challenge, VD_GameWorldManager.Instance.GetCurrentLevelFlags());
		TestLevel.Hold("HudSlider", 0.9f, 60);
		Program.Settle();
		Program.Frames(60);

		Assert.Equal(GameState.SelectLevelMenuWorld01, VD_MenuManager.Instance.GetGameState());
		Assert.True(VD_ProfileManager.Instance.HasClearedLevelInChallengeMode(101));
		Assert.False(VD_ProfileManager.Instance.HasClearedLevelInChallengeMode(102));
		Assert.Equal("CompleteSelectChallenge", StoryScenes.LevelMark("World01-Level01"));
		Assert.Equal("NormalNormal", StoryScenes.LevelMark("World01-Level02"));

		Program.Run("touch ChallengeModeButton");
		Assert.False(VD_GameWorldManager.Instance.IsChallengeModeActivated());
		Assert.Empty(Engine.Exceptions);
	}

	// E2: clearing the last challenge level with all the others cleared in challenge mode clears challenge mode:
	// the Internet language is unlocked, the main menu switches to it once, and the language menu offers it.
	[Fact]
	public void ClearingChallengeModeUnlocksTheInternetLanguage()
	{
		TestLevel last = new TestLevel();
		last.name = "World05-LevelVoid";
		last.levelNumber = 508;
		last.nextLevel = "Menu";
		last.nextLevelNumber = 600;
		last.changeLevelAt = new Vector3(-60f, -105f, 0f);
		last.Floor(8);
		HostGame.Start();
		last.Register();
		TestLevel.CreateProfile(508);
		VD_GameWorldManager game = VD_GameWorldManager.Instance;
		game.SetGameEventHappened(GameEvent.AutoActivateChallengeModeAnimationDone);
		foreach (int levelNumber in game.levelNumbers)
		{
			if (levelNumber != 508) VD_ProfileManager.Instance.SetClearedLevelInChallengeMode(levelNumber);
		}
		game.SetChallengeModeActivated(true);
		last.LoadFromGame();
		Assert.False(VD_TextManager.Instance.HasUnlockedInternetLanguage());

		TestLevel.Hold("HudSlider", 0.9f, 60);
		Program.Settle();
		Assert.True(game.EventHappened(GameEvent.GameClearedInChallengeMode));
		Assert.True(game.EventHappened(GameEvent.UnlockedInternetLanguage));
		Assert.True(VD_TextManager.Instance.HasUnlockedInternetLanguage());
		Assert.Equal(GameState.MainMenu, VD_MenuManager.Instance.GetGameState());
		Assert.Equal(Language.Internet, VD_TextManager.Instance.GetSelectedLanguage());

		Program.Run("touch SettingsButton");
		Program.Run("touch SelectLanguageButton");
		Assert.Contains(VD_HudManager.Instance.GetHudElement("LanguageButtonInternet"), Program.ShownElements());
		Program.Run("touch LanguageButtonEnglish");
		Assert.Equal(Language.English, VD_TextManager.Instance.GetSelectedLanguage());
		Assert.Empty(Engine.Exceptions);
	}
}
