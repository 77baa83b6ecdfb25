using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The story jobs: tutorials and the Baby Born, cut scenes and their skip, the end of the story, challenge mode
/// and the Internet language; in levels and cut-scene scenes built with TestLevel (StoryScenes.cs).
/// </summary>
public class StoryTests
{
	// D9, D11: the first level's intro (its lights, then the start text) keeps the controls away; when it ends
	// the move tutorial shows the slider, the pause button and a light on the slider, and ends when the Born
	// has walked out of it; the jump tutorial then shows the jump button and its light at a wall, and ends when
	// the Born has jumped over it. The Born of the first level is the Baby Born.
	[Fact]
	public void TheIntroHandsOverToTheMoveAndJumpTutorialsThatEndWhenThePlayerDoesWhatTheyAsk()
	{
		TestLevel level = StoryScenes.TutorialLevel();
		level.Start();
		VD_LogicTutorialMove move = VD_LogicTutorialMove.Instance;
		VD_LogicTutorialJump jump = (VD_LogicTutorialJump)UnityEngine.Object.FindObjectOfType(typeof(VD_LogicTutorialJump));
		Assert.NotEqual(LogicState.Idle, StoryScenes.Intro().GetCurrentState());
		Assert.NotEqual(LogicState.Step10, StoryScenes.Intro().GetCurrentState());
		Assert.False(StoryScenes.Shown("HudSlider") || StoryScenes.Shown("HudPause") || StoryScenes.Shown("HudJump"));

		while (StoryScenes.Intro().GetCurrentState() != LogicState.Step10) Program.Step();
		Program.Frames(30);
		Assert.True(move.HasBeenActivated());
		Assert.True(StoryScenes.Shown("HudSlider") && StoryScenes.Shown("HudPause") && StoryScenes.Shown("HudSpark"));
		Assert.False(StoryScenes.Shown("HudJump"));

		TestLevel.Hold("HudSlider", 0.9f, 90);
		Assert.True(move.HasBeenDisActivated());
		Assert.True(jump.HasBeenActivated());
		Assert.False(jump.HasBeenDisActivated());
		Assert.True(StoryScenes.Shown("HudJump") && StoryScenes.Shown("HudSpark"));
		Assert.True(TestLevel.Born().GetBornPhysics().transform.position.x < StoryScenes.WallX);

		StoryScenes.HoldWithJump(60);
		Assert.True(TestLevel.Born().GetBornPhysics().transform.position.x > StoryScenes.WallX);
		Assert.True(jump.HasBeenDisActivated());
		Program.Frames(30);
		Assert.False(StoryScenes.Shown("HudSpark"));
		Assert.True(StoryScenes.Shown("HudJump"));
		Assert.True(TestLevel.Born() is VD_BabyBorn);
		Assert.Empty(Engine.Exceptions);
	}

	// D9, C3: with the tilt controls the same tutorials show the tilt hints (the sprite's move and jump
	// animations) instead of the buttons; each hint fades away when the player has tilted, or shaken, past it.
	[Fact]
	public void WithTheTiltControlsTheTutorialsShowTheTiltHints()
	{
		TestLevel level = StoryScenes.TutorialLevel();
		HostGame.Start();
		level.Register();
		TestLevel.CreateProfile();
		VD_HudManager.Instance.SetHudMode(HudMode.Accelerometer);
		level.LoadFromGame();
		while (StoryScenes.Intro().GetCurrentState() != LogicState.Step10) Program.Step();
		Program.Frames(30);
		VD_GraphicsSprite moveHint = VD_LogicTutorialMove.Instance.GetComponentInChildren<VD_GraphicsSprite>();
		VD_GraphicsSprite jumpHint = ((VD_LogicTutorialJump)UnityEngine.Object.FindObjectOfType(typeof(VD_LogicTutorialJump))).GetComponentInChildren<VD_GraphicsSprite>();
		Assert.True(moveHint.renderer.enabled);
		Assert.Equal("MoveTutorial", moveHint.GetCurrentAnimation());
		Assert.False(jumpHint.renderer.enabled);
		Assert.False(StoryScenes.Shown("HudSlider") || StoryScenes.Shown("HudJump"));
		Assert.True(StoryScenes.Shown("HudPause"));

		StoryScenes.Tilt(90, false);
		Assert.True(VD_LogicTutorialMove.Instance.HasBeenDisActivated());
		Assert.False(moveHint.renderer.enabled);
		Assert.True(jumpHint.renderer.enabled);
		Assert.Equal("JumpTutorial", jumpHint.GetCurrentAnimation());

		StoryScenes.Tilt(60, true);
		Assert.True(TestLevel.Born().GetBornPhysics().transform.position.x > StoryScenes.WallX);
		Program.Frames(60);
		Assert.False(jumpHint.renderer.enabled);
		Assert.Empty(Engine.Exceptions);
	}

	// D9, D4: the colour tutorial darkens the screen around the palette with its light and arrows, then
	// around the new colour's ball, then around the guide particles, each step waiting for the player to do
	// it: open the palette, take the colour, paint where the particles go; then its arrows go.
	[Fact]
	public void TheColourTutorialPointsAtThePaletteTheColourAndTheGuideUntilThePlayerPaintsIt()
	{
		TestLevel level = StoryScenes.ColourTutorialLevel();
		level.Start();
		VD_LogicTutorialColor tutorial = (VD_LogicTutorialColor)UnityEngine.Object.FindObjectOfType(typeof(VD_LogicTutorialColor));
		Transform arrows = tutorial.transform.FindChild("TutorialArrows");
		Assert.False(StoryScenes.Shown("HudPalette"));

		TestLevel.Hold("HudSlider", 0.9f, 30);
		Program.Frames(90);
		Assert.Equal(LogicState.Step01, tutorial.GetCurrentState());
		Assert.True(VD_GameWorldManager.Instance.EventHappened(GameEvent.GetBlueColor));
		Assert.True(StoryScenes.Shown("HudPalette") && StoryScenes.Shown("HudSpark") && StoryScenes.Shown("HudFocusPointDarkness") && StoryScenes.Shown("TutorialArrows"));
		Assert.True(arrows.FindChild("ArrowDown").renderer.enabled);
		Assert.False(arrows.FindChild("ArrowLeft").renderer.enabled);
		Program.Frames(60);
		Assert.Equal(LogicState.Step01, tutorial.GetCurrentState());

		Program.Run("touch HudPalette");
		Assert.Equal(LogicState.Step04, tutorial.GetCurrentState());
		Assert.True(StoryScenes.Shown("HudBlue") && StoryScenes.Shown("HudSpark") && StoryScenes.Shown("TutorialArrows"));

		Program.Run("touch HudBlue");
		Assert.Equal(TerrainColor.Blue, VD_BrushManager.Instance.GetSelectedBrushTerrainColor());
		Assert.Equal(LogicState.Step07, tutorial.GetCurrentState());
		Assert.False(StoryScenes.Shown("HudSpark"));
		Assert.True(StoryScenes.Shown("HudFocusPointDarkness") && StoryScenes.Shown("TutorialArrows"));

		Camera camera = VD_GameCamera.Instance.camera;
		Program.Drag(camera.WorldToScreenPoint(TestLevel.World(0, StoryScenes.ColourNodes[0] - 5, 7)), camera.WorldToScreenPoint(TestLevel.World(0, StoryScenes.ColourNodes[1] + 5, 7)));
		Program.Frames(60);
		Assert.Equal(LogicState.Step09, tutorial.GetCurrentState());
		Assert.False(StoryScenes.Shown("TutorialArrows") || StoryScenes.Shown("HudFocusPointDarkness"));
		Assert.Empty(Engine.Exceptions);
	}

	// D9: the Baby Born of the first levels is the Born from level 103 on: clearing level 102 into 103 sets
	// the transform event, and the next level makes the Born where its scene asks for the Baby Born.
	[Fact]
	public void TheBabyBornIsTheBornOnceLevel103IsReached()
	{
		TestLevel before = new TestLevel();
		before.name = "World01-Level02";
		before.levelNumber = 102;
		before.bornType = BornType.BabyBorn;
		before.nextLevel = "World01-Level03";
		before.nextLevelNumber = 103;
		before.changeLevelAt = new Vector3(-60f, -105f, 0f);
		before.Floor(8);
		TestLevel after = new TestLevel();
		after.name = "World01-Level03";
		after.levelNumber = 103;
		after.bornType = BornType.BabyBorn;
		after.nextLevel = null;
		after.Floor(8);
		HostGame.Start();
		before.Register();
		after.Register();
		TestLevel.CreateProfile(102);
		before.LoadFromGame();
		Assert.True(TestLevel.Born() is VD_BabyBorn);

		TestLevel.Hold("HudSlider", 0.9f, 60);
		Program.Settle();
		TestLevel.StepUntilStanding(300);
		Assert.Equal("World01-Level03", Application.loadedLevelName);
		Assert.True(VD_GameWorldManager.Instance.EventHappened(GameEvent.ClearedLevelWithBabyBornTransform));
		Assert.False(TestLevel.Born() is VD_BabyBorn);
		Assert.Equal(BornType.Born, VD_GameWorldManager.Instance.GetBornType());
		Assert.Empty(Engine.Exceptions);
	}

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
		Assert.Equal(lines, StoryScenes.Play(new List<string>()));
		Assert.Equal("SelectLevel", Application.loadedLevelName);
		Assert.Equal(GameState.SelectLevelMenuWorld01, VD_MenuManager.Instance.GetGameState());

		// The end of challenge mode has steps of its own (the worlds fade out one by one) and no lines.
		StoryScenes.Scene(typeof(VD_CutSceneEndGameChallenge), StoryScenes.Next).Register();
		Assert.Empty(StoryScenes.Play(new List<string>()));
		Assert.Equal(StoryScenes.Next, Application.loadedLevelName);
		Assert.Empty(Engine.Exceptions);
	}

	// D11: at the end of a world the cut scene takes the controls, lets the void eat the screen, gives the
	// chapter's achievement, tells the next world's line (Menu pack) and loads the next world.
	[Fact]
	public void TheEndOfAWorldLetsTheVoidEatTheScreenTellsTheNextWorldAndLoadsIt()
	{
		TestLevel level = new TestLevel();
		level.levelNumber = 108;
		level.nextLevel = null;
		level.Floor(8);
		level.addObjects = delegate(TestLevel l)
		{
			GameObject cut = l.Add("EndWorld", typeof(VD_CutSceneStoryTellingEndWorld));
			cut.transform.position = new Vector3(-60f, TestLevel.TopOfRow(7), 0f);
			cut.GetComponent<VD_PhysicsTrigger>().width = 40f;
			cut.GetComponent<VD_PhysicsTrigger>().height = 60f;
			VD_CutSceneStoryTellingEndWorld endWorld = cut.GetComponent<VD_CutSceneStoryTellingEndWorld>();
			endWorld.textId = "world02";
			endWorld.nextLevel = StoryScenes.Next;
			endWorld.songToPlayWhenStartingNewWorld = "Void";
			endWorld.UnlocksAchievement = true;
			endWorld.achievementsNormalModeToUnlock = Achievements.CHAPTER_1_NORMAL;
			endWorld.hideSpeedNormal = endWorld.showSpeedNormal = 1f;
			l.Add("StoryTellingTextDisplay1", cut.transform, typeof(VD_StoryTellingTextDisplay));
		};
		HostGame.Start();
		level.Register();
		StoryScenes.NextLevel().Register();
		TestLevel.CreateProfile(108);
		level.LoadFromGame();

		TestLevel.Hold("HudSlider", 0.9f, 30);
		Assert.Equal(CameraMode.CameraVoid, VD_GameWorldManager.Instance.GetCameraMode());
		List<string> shown = StoryScenes.PlayLoaded(new List<string>(), level.name);
		Assert.Equal(new string[] { "World 2" }, shown);
		Assert.True(VD_GameWorldManager.Instance.EventHappened(GameEvent.UnlockAchievement_CHAPTER_1_NORMAL));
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
		StoryScenes.Scene(typeof(VD_CutSceneCredits), "Menu", StoryScenes.Name, "UnlockChallengeMode").Register();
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
		level.addObjects = delegate(TestLevel l)
		{
			// What a level holds only in one of the modes.
			StoryScenes.DisabledIn(l.Add("NormalOnly"), LevelFlags.Challenge);
			StoryScenes.DisabledIn(l.Add("ChallengeOnly"), LevelFlags.Normal);
		};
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
		Assert.NotNull(GameObject.Find("ChallengeOnly"));
		Assert.Null(GameObject.Find("NormalOnly"));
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
		Assert.Empty(Engine.Exceptions);
	}
}
