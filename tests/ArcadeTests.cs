using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The two minigame scenes as a scene would hold them, built from the game's classes: a TestLevel (its loader
/// in the Minigame state, one screen with a floor, the starting checkpoint) plus the minigame's logic, its
/// objects and the HUD elements its code finds or adds by name (score, title, tutorials, trophy flags, the
/// finish screen, the pause menu and their confirmations). Both register under the minigame's name, the scene
/// an arcade button loads. Sprites get short animations with the names the code plays.
/// </summary>
public static class MinigameScenes
{
#region Building
	// Cells of the host's HUD grid for the minigame HUD (past the persistent HUD, on the screen).
	const int firstCell = 300;
	static int nextCell;

	public static TestLevel Level(string name, Action<TestLevel> addObjects)
	{
		TestLevel level = new TestLevel();
		level.name = name;
		level.levelNumber = 0;
		level.screens = 1;
		level.startingGameState = GameState.Minigame;
		level.nextLevel = null;
		level.Floor(8);
		level.respawn = new Vector3(0f, TestLevel.TopOfRow(7), 0f);
		level.addObjects = delegate(TestLevel l)
		{
			nextCell = firstCell;
			addObjects(l);
			AddMinigameHud(l);
		};
		return level;
	}

	/// <summary>A scene object with its components, their fields left as the engine's serializer leaves them.</summary>
	public static GameObject Add(TestLevel level, string name, Transform parent, params Type[] components)
	{
		GameObject go = level.Add(name, parent, components);
		MethodInfo fill = typeof(Program).GetMethod("FillSerialized", BindingFlags.NonPublic | BindingFlags.Static);
		foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>()) fill.Invoke(null, new object[] { behaviour, go, 0 });
		return go;
	}

	public static GameObject Drawn(TestLevel level, string name, Transform parent, params Type[] components)
	{
		List<Type> all = new List<Type>(components);
		all.Add(typeof(MeshFilter));
		all.Add(typeof(MeshRenderer));
		return Add(level, name, parent, all.ToArray());
	}

	/// <summary>A HUD element laid out on the host's grid; a text element gets its AssociatedText.</summary>
	public static T Hud<T>(TestLevel level, string name, string textID = null) where T : VD_HudElement
	{
		GameObject go = Drawn(level, name, null, typeof(T));
		T element = go.GetComponent<T>();
		if (element is VD_HudText || element is VD_HudButtonWithText)
		{
			Add(level, "AssociatedText", go.transform, typeof(TextMesh), typeof(MeshRenderer));
			if (textID != null)
			{
				typeof(T).GetField("useCustomTextPack").SetValue(element, true);
				typeof(T).GetField("textPackID").SetValue(element, "Menu");
				typeof(T).GetField("textID").SetValue(element, textID);
			}
		}
		typeof(Program).GetMethod("LayOut", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { element, nextCell++ });
		return element;
	}

	public static void MenuButton(TestLevel level, string name, string textID, GameState state)
	{
		Hud<VD_HudMenuButtonWithText>(level, name, textID).gameStateWhenPressed = state;
	}

	public static VD_GraphicsSpriteWithMultipleAtlas Sprite(TestLevel level, string name, Transform parent, params string[] animations)
	{
		return Animate(Drawn(level, name, parent, typeof(VD_GraphicsSpriteWithMultipleAtlas)), animations);
	}

	/// <summary>The sprite of an object: one blank atlas of 4 x 4 cells and these animations.</summary>
	public static VD_GraphicsSpriteWithMultipleAtlas Animate(GameObject go, params string[] animations)
	{
		VD_GraphicsSpriteWithMultipleAtlas sprite = go.GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
		sprite.atlases = new Texture[] { new Texture2D(32, 32) };
		sprite.columns = 4;
		sprite.rows = 4;
		sprite.animations = Animations(animations);
		return sprite;
	}

	/// <summary>Animations "Name" or "Name:frames" (15 frames a second, not looping).</summary>
	public static VD_GraphicsSprite.TSpriteAnimation[] Animations(params string[] names)
	{
		VD_GraphicsSprite.TSpriteAnimation[] animations = new VD_GraphicsSprite.TSpriteAnimation[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			string[] parts = names[i].Split(':');
			animations[i] = new VD_GraphicsSprite.TSpriteAnimation();
			animations[i].name = parts[0];
			animations[i].numFrames = parts.Length > 1 ? int.Parse(parts[1]) : 4;
		}
		return animations;
	}

	// What every minigame's code finds or adds: its score, title, trophy flags, finish screen and pause menu.
	static void AddMinigameHud(TestLevel l)
	{
		Hud<VD_HudPuntuationMinigame>(l, "Puntuaciones");
		Hud<VD_HudElementTextured>(l, "MinigameTitle");
		Drawn(l, "FlagMiddle", null);
		Drawn(l, "Trophy", null);
		foreach (string flag in new string[] { "FlagAnimation", "FlagMedalAnimation" })
		{
			VD_GraphicsSprite sprite = Drawn(l, flag, null, typeof(VD_LogicTrophyAnimation), typeof(VD_GraphicsSprite)).GetComponent<VD_GraphicsSprite>();
			sprite.animations = Animations("Flash");
		}

		// The finish screen: retry at once, or back to the arcade after a confirmation.
		Hud<VD_HudBackgroundTexture>(l, "BackgroundFinish").isTouchable = false;
		Hud<VD_HudBackgroundTexture>(l, "BackgroundEndMinigame").isTouchable = false;
		Hud<VD_HudElementTextured>(l, "FlagBack");
		Hud<VD_HudElementTextured>(l, "FlagTop");
		Hud<VD_HudText>(l, "GameOverLabel", "gameover");
		Hud<VD_HudPuntuationMinigame>(l, "FinalScore");
		Hud<VD_HudScoreLabel>(l, "ScoreLabel", "trymore");
		Hud<VD_HudText>(l, "NewRecordLabel", "newrecord");
		Hud<VD_HudButtonResetLevelMinigame>(l, "ResetLevel");
		MenuButton(l, "BackToMainMenu", "backtomainmenu", GameState.ConfirmMinigameBackToMainMenu);
		Hud<VD_HudElementTextured>(l, "ConfirmMinigameBackToMainMenuIcon");
		Hud<VD_HudText>(l, "ConfirmMinigameBackToMainMenuLabel", "confirmbacktomainmenu");
		MenuButton(l, "ConfirmMinigameBackToMainMenuNo", "no", GameState.MinigameFinish);
		Hud<VD_HudButtonFinishMainMenuMinigame>(l, "ConfirmMinigameBackToMainMenuYes").levelName = "Menu";

		// The pause menu (its settings are the HUD's own) and its confirmations.
		Hud<VD_HudButtonPauseResumeGame>(l, "HudPauseMinigameResumeGame", "resume");
		MenuButton(l, "HudPauseMinigameResetLevel", "resetlevel", GameState.ConfirmPauseMinigameResetLevel);
		MenuButton(l, "HudPauseMinigameBackToMainMenu", "backtomainmenu", GameState.ConfirmPauseMinigameBackToMainMenu);
		MenuButton(l, "HudPauseMinigameSettingsMenu", "settings", GameState.PauseMinigameSettingsMenu);
		MenuButton(l, "SettingsBack", "back", GameState.MinigamePause);
		Hud<VD_HudElementTextured>(l, "ConfirmPauseMinigameResetLevelIcon");
		Hud<VD_HudText>(l, "ConfirmPauseMinigameResetLevelLabel", "confirmresetlevel");
		MenuButton(l, "ConfirmPauseMinigameResetLevelNo", "no", GameState.MinigamePause);
		Hud<VD_HudButtonResetLevelMinigame>(l, "ConfirmPauseMinigameResetLevelYes");
		Hud<VD_HudElementTextured>(l, "ConfirmPauseMinigameBackToMainMenuIcon");
		Hud<VD_HudText>(l, "ConfirmPauseMinigameBackToMainMenuLabel", "confirmbacktomainmenu");
		MenuButton(l, "ConfirmPauseMinigameBackToMainMenuNo", "no", GameState.MinigamePause);
		Hud<VD_HudButtonFinishMainMenuMinigame>(l, "ConfirmPauseMinigameBackToMainMenuYes").levelName = "Menu";
	}

	static void Medals(VD_MiniGameController logic, float bronze, float silver, float gold)
	{
		logic.mBronzeMedalPoints = bronze;
		logic.mSilverMedalPoints = silver;
		logic.mGoldMedalPoints = gold;
		logic.mSpawnTrophyVelocity = 1000f;
	}
#endregion

#region Crawlaggar
	public const float CrawlaggarX = -150f;

	/// <summary>
	/// Crawlaggar: the runner at CrawlaggarX on the floor; six screens 120 wide scroll left under it at
	/// 240 a second, each with a box (10 points when bitten), spikes behind it and a coin (5 points) at the
	/// floor; every third screen spawned shows its coin only. Medals at 10, 30 and 60 points.
	/// </summary>
	public static TestLevel Crawlaggar()
	{
		return Level("Crawlaggar", delegate(TestLevel l)
		{
			float floor = TestLevel.TopOfRow(7);
			VD_MiniGameCrawlaggarLogic logic = Add(l, "MinigameLogic", null, typeof(VD_MiniGameCrawlaggarLogic)).GetComponent<VD_MiniGameCrawlaggarLogic>();
			logic.Velocity = 240f;
			logic.TimerChangeDifficulty = 100f;
			logic.PointsBox = 10;
			logic.PointsCoin = 5;
			logic.CoinSequenceFrequency = 3;
			Medals(logic, 10f, 30f, 60f);

			GameObject player = Add(l, "PlayerCrawlaggar", null, typeof(VD_LogicPlayerCrawlaggar), typeof(VD_PhysicsCharacter));
			player.GetComponent<VD_Logic>().initialState = LogicState.Walk;
			player.transform.position = new Vector3(CrawlaggarX, floor, 0f);
			Sprite(l, "CrawlaggarSprite", player.transform, "Chase", "Walk", "IceChase", "AttackMinigame:12", "DieMorphed");

			GameObject screens = Add(l, "ScreensManager", null, typeof(VD_MiniGameCrawLaggarScreensManager));
			VD_MiniGameCrawLaggarScreensManager manager = screens.GetComponent<VD_MiniGameCrawLaggarScreensManager>();
			manager.screenWidth = 120f;
			manager.leftLimit = -300f;
			for (int i = 0; i < 6; i++)
			{
				GameObject screen = Add(l, "CrawlaggarScreen" + i, screens.transform);
				screen.transform.position = new Vector3(i * 120f, 0f, 0f);

				GameObject box = Drawn(l, "Box", screen.transform, typeof(VD_LogicBoxCrawlaggar), typeof(VD_PhysicsSolidMovable), typeof(VD_GraphicsSprite));
				// Its bottom a little under the runner's, so that the physics checks it first: the box sees the hit.
				box.transform.localPosition = new Vector3(0f, floor - 2f, 0f);
				box.GetComponent<VD_PhysicsSolidMovable>().width = 20f;
				box.GetComponent<VD_PhysicsSolidMovable>().height = 20f;
				box.GetComponent<VD_GraphicsSprite>().animations = Animations("Idle", "Crash");

				GameObject spikes = Drawn(l, "Spikes", screen.transform, typeof(VD_LogicSpikesCrawlaggar));
				spikes.transform.localPosition = new Vector3(40f, floor + 5f, 0f);
				spikes.GetComponent<VD_PhysicsTrigger>().width = 10f;
				spikes.GetComponent<VD_PhysicsTrigger>().height = 10f;

				GameObject coin = Drawn(l, "Coin", screen.transform, typeof(VD_LogicCoinCrawlaggar));
				coin.transform.localPosition = new Vector3(-30f, floor + 15f, 0f);
				coin.GetComponent<VD_PhysicsTrigger>().width = 10f;
				coin.GetComponent<VD_PhysicsTrigger>().height = 30f;
				Drawn(l, "CoinSprite", coin.transform, typeof(VD_GraphicsSprite)).GetComponent<VD_GraphicsSprite>().animations = Animations("Idle", "Glow");
			}

			GameObject voidSprite = Drawn(l, "VoidCrawlaggar", null, typeof(VD_LogicVoidSpriteCrawlaggar));
			Animate(voidSprite, "Chase");
			Drawn(l, "VoidBackgroundMagentaFront", voidSprite.transform, typeof(VD_MagentaBackgroundMoving));
			Add(l, "VoidKillTrigger", voidSprite.transform, typeof(VD_PhysicsTrigger), typeof(VD_Logic));

			Drawn(l, "TutorialMinigameEat", null, typeof(VD_LogicTutorialCrawlaggar));
			Drawn(l, "TutorialMinigameJump", null, typeof(VD_LogicTutorialCrawlaggar));
		});
	}

#region Custodiss
	/// <summary>
	/// Custodiss: the machine's head over the whole floor (its attack smashes every creature standing on
	/// the floor), its two arms and eye; the object manager's pools of targets (Born) and friends
	/// (Crawlaggar), asset prefabs as the scene's fields point at; the round HUD, the results counters and
	/// the steel shutters. A round scores 10 a target, 50, 300 / seconds left and 100 x accuracy.
	/// </summary>
	public static TestLevel Custodiss()
	{
		return Level("Custodiss", delegate(TestLevel l)
		{
			float floor = TestLevel.TopOfRow(7);
			VD_MiniGameCustodissLogic logic = Add(l, "MinigameLogic", null, typeof(VD_MiniGameCustodissLogic)).GetComponent<VD_MiniGameCustodissLogic>();
			logic.mPuntuacionPorTarget = 10;
			logic.mPuntuacionPorRonda = 50;
			logic.mPuntuacionPorTimer = 300;
			logic.mPuntuacionPorAccuracy = 100f;
			logic.mMinVelocity = 20f;
			logic.mSumRandomVelocity = 10f;
			Medals(logic, 100f, 500f, 1000f);

			GameObject head = Drawn(l, "CustodissMinigame", null, typeof(VD_LogicCustodissHeadCustodiss));
			head.transform.position = new Vector3(0f, floor, 0f);
			Animate(head, "Alert", "AttackStart:8", "AttackEnd");
			head.GetComponent<VD_Logic>().initialState = LogicState.Alert;
			head.GetComponent<VD_PhysicsTrigger>().width = TestLevel.ScreenWidth;
			head.GetComponent<VD_PhysicsTrigger>().height = 40f;
			foreach (string side in new string[] { "Left", "Right" })
			{
				GameObject arm = Add(l, "Arm " + side, head.transform);
				GameObject top = Drawn(l, "Arm " + side + " Top", arm.transform, typeof(VD_LogicCustodissArmCustodiss));
				top.transform.position = new Vector3(side == "Left" ? -120f : 120f, floor, 0f);
				// The reach: a trigger on a child of the arm, which hears what it meets.
				VD_PhysicsTriggerCustodiss reach = Add(l, "Reach", top.transform, typeof(VD_PhysicsTriggerCustodiss)).GetComponent<VD_PhysicsTriggerCustodiss>();
				reach.transform.localPosition = Vector3.zero;
				reach.width = 120f;
				reach.height = 40f;
				top.GetComponent<VD_LogicCustodissArmCustodiss>().isRightArm = side == "Right";
				Animate(top, "Alert", "AttackStart:20", "AttackEnd").atlases = new Texture[] { new Texture2D(32, 32), new Texture2D(32, 32) };
				top.GetComponent<VD_Logic>().initialState = LogicState.Alert;
			}
			Drawn(l, "Eye", head.transform, typeof(VD_LogicCustodissEyeCustodiss)).transform.position = new Vector3(0f, 60f, 0f);

			VD_MiniGameCustodissObjectManager objects = Add(l, "ObjectManager", null, typeof(VD_MiniGameCustodissObjectManager)).GetComponent<VD_MiniGameCustodissObjectManager>();
			objects.mTargetObjective = Engine.BuildPrefab(delegate
			{
				GameObject born = Add(l, "BornCustodiss", null, typeof(VD_LogicBornCustodiss));
				Animate(Drawn(l, "BornAura", born.transform, typeof(VD_LogicBornAura), typeof(VD_GraphicsSpriteWithMultipleAtlas)), "Idle");
				Add(l, "BornPhysics", born.transform, typeof(VD_PhysicsCharacter));
				Sprite(l, "BornSprite", born.transform, "Idle", "Walk");
				return born;
			});
			objects.mFriendObjetive = Engine.BuildPrefab(delegate
			{
				GameObject crawlaggar = Add(l, "CrawlaggarCustodiss", null, typeof(VD_LogicCrawlaggarCustodiss));
				crawlaggar.GetComponent<VD_Logic>().initialState = LogicState.Walk;
				Add(l, "CrawlaggarPhysics", crawlaggar.transform, typeof(VD_PhysicsCharacter));
				Sprite(l, "CrawlaggarSprite", crawlaggar.transform, "Walk");
				return crawlaggar;
			});

			Add(l, "ShakeCamera", null, typeof(VD_ShakeCamera), typeof(VD_Logic));
			Drawn(l, "SteelBlindUp", null);
			Drawn(l, "SteelBlindDown", null);
			Drawn(l, "RecountQuad", null);
			foreach (string tutorial in new string[] { "TutorialMinigameDown", "TutorialMinigameLeft", "TutorialMinigameRight" }) Drawn(l, tutorial, null, typeof(VD_LogicTutorialCrawlaggar));

			Hud<VD_HudRoundCounter>(l, "RoundCounter");
			Hud<VD_HudRoundsCounter>(l, "RoundsCounter");
			Hud<VD_HudElementTextured>(l, "TimeRoundLogo");
			Hud<VD_HudRoundsCounter>(l, "RoundsBetweenRoundCounter");
			Hud<VD_HudElementTextured>(l, "KillsLogo");
			Hud<VD_HudKillCounter>(l, "KillsCounter");
			Hud<VD_HudElementTextured>(l, "TimeCounterLogo");
			Hud<VD_HudTimeCounter>(l, "TimeCounter");
			Hud<VD_HudElementTextured>(l, "AccuracyLogo");
			Hud<VD_HudAccuracyCounter>(l, "AccuracyCounter");
			Hud<VD_HudElementTextured>(l, "TotalCounterLogo");
			Hud<VD_HudPointsInRound>(l, "TotalCounter");
			Hud<VD_HudButtonNextRound>(l, "ButtonNextRound");
		});
	}
#endregion
#endregion
}

public class ArcadeTests
{
#region Helpers
	/// <summary>
	/// The game started with a profile (made through the menus) that has these minigames unlocked and new, as
	/// clearing their levels leaves it, then started again: the main menu with that profile. The two minigame
	/// scenes are registered.
	/// </summary>
	static void StartWithMinigames(params int[] minigames)
	{
		HostGame.Start();
		TestLevel.CreateProfile();
		foreach (int minigame in minigames)
		{
			VD_GameWorldManager.Instance.SetUnlockedMinigameHappened((UnlockedMinigames)minigame);
			VD_GameWorldManager.Instance.SetUnviewedMinigame((ExtrasUnviewedMinigameEvents)(minigame - 1));
		}
		VD_ProfileManager.Instance.SaveIfNeeded();
		Restart();
	}

	// A new start of the game on the same persistent data; the minigame scenes registered again.
	static void Restart()
	{
		Program.Start();
		Program.Settle();
		MinigameScenes.Crawlaggar().Register();
		MinigameScenes.Custodiss().Register();
	}

	/// <summary>Opens a minigame from the main menu through the arcade, and waits for its intro to end.</summary>
	static void OpenFromArcade(string minigame)
	{
		Program.Run("touch ArcadeButton");
		Program.Run("touch " + minigame);
		StepUntil(delegate { return VD_HudManager.Instance.HasHudElement("Puntuaciones"); }, 400);
	}

	static bool StepUntil(Func<bool> done, int maxFrames, Action everyFrame = null)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
		{
			if (everyFrame != null) everyFrame();
			Program.Step();
		}
		return done();
	}

	static GameState State()
	{
		return VD_MenuManager.Instance.GetGameState();
	}

	static string Text(string element)
	{
		return VD_HudManager.Instance.GetHudElement(element).transform.FindChild("AssociatedText").GetComponent<TextMesh>().text;
	}

	static int Score()
	{
		return (int)VD_MiniGameController.Instance.GetPuntuation();
	}

	// Plays until the runner dies: bites (Down) each box that comes near while asked to.
	static void PlayCrawlaggarUntilTheEnd(Func<bool> bite)
	{
		Assert.True(StepUntil(delegate { return State() == GameState.MinigameFinish; }, 1500, delegate
		{
			if (!bite() || VD_LogicPlayerCrawlaggar.Instance.GetCurrentState() == LogicState.Attack) return;
			foreach (VD_LogicBoxCrawlaggar box in UnityEngine.Object.FindObjectsOfType(typeof(VD_LogicBoxCrawlaggar)))
			{
				float distance = box.transform.position.x - MinigameScenes.CrawlaggarX;
				if (box.renderer.enabled && distance > 0f && distance < 60f) Program.PressKey(KeyCode.DownArrow);
			}
		}));
	}
#endregion

	[Fact]
	public void TheArcadeShowsTheUnlockedMinigamesWithTheirRecordsAndTrophiesAndOpensOne()
	{
		StartWithMinigames(1, 5);
		VD_ProfileManager.Instance.SetMinigamePoints("Custodiss", 1234);
		VD_ProfileManager.Instance.SetMinigameTrophy("Custodiss", "plata");
		VD_HudButtonLoadLevelMinigame custodiss = GameObject.Find("Custodiss").GetComponent<VD_HudButtonLoadLevelMinigame>();
		custodiss.TrophyPlata = new Mesh();

		Program.Run("touch ArcadeButton");

		Assert.Equal(GameState.ExtrasMenu, State());
		List<string> shown = new List<string>();
		foreach (VD_HudElement element in Program.ShownElements()) shown.Add(element.name);
		foreach (string name in new string[] { "Crawlaggar", "Vaccumore", "Shyphonith", "Klimeth", "Custodiss", "ArcadeMachine", "RecordPoints", "ExtrasBackToMainMenu" }) Assert.Contains(name, shown);
		Assert.True(VD_HudManager.Instance.GetHudElement("Crawlaggar").isTouchable);
		Assert.False(VD_HudManager.Instance.GetHudElement("Vaccumore").isTouchable);
		Assert.True(GameObject.Find("Crawlaggar").transform.FindChild("NewContent").renderer.enabled);
		Assert.False(GameObject.Find("CrawlaggarTrophy").renderer.enabled);
		Assert.True(GameObject.Find("CustodissTrophy").renderer.enabled);
		Assert.Same(custodiss.TrophyPlata, GameObject.Find("CustodissTrophy").GetComponent<MeshFilter>().sharedMesh);
		Assert.Equal("0", Text("RecordPoints"));

		// A locked minigame takes no touch; an unlocked one shows its record when pressed and opens when released.
		Program.Run("touch Vaccumore");
		Assert.Equal(GameState.ExtrasMenu, State());
		Input.SetTouches(new UnityEngine.Touch(0, TestLevel.ScreenPoint("Custodiss", 0.5f, 0.5f), TouchPhase.Began));
		Program.Step();
		Assert.Equal("1.234", Text("RecordPoints"));
		Program.Settle();

		Assert.Equal("Custodiss", Application.loadedLevelName);
		Assert.Equal(GameState.Minigame, State());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WithoutAnUnlockedMinigameTheArcadeStaysClosed()
	{
		StartWithMinigames();

		Assert.False(VD_HudManager.Instance.GetHudElement("ArcadeButton").isTouchable);
		Program.Run("touch ArcadeButton");

		Assert.Equal(GameState.MainMenu, State());
	}

	[Fact]
	public void CrawlaggarIsPlayedWithTheKeysAndItsBestScoreAndTrophyAreSaved()
	{
		StartWithMinigames(1);
		OpenFromArcade("Crawlaggar");
		Assert.False(VD_GameWorldManager.Instance.UnviewedMinigameHappened(ExtrasUnviewedMinigameEvents.HasUnViewedMinigame1));
		VD_PhysicsCharacter runner = VD_LogicPlayerCrawlaggar.Instance.GetComponent<VD_PhysicsCharacter>();
		float floor = runner.transform.position.y;

		float top = floor;
		Program.PressKey(KeyCode.Space);
		StepUntil(delegate { return false; }, 20, delegate { top = Mathf.Max(top, runner.transform.position.y); });
		Assert.True(top > floor + 10f, "jumped to " + top);
		Assert.Equal(floor, runner.transform.position.y);

		// Bite until a box has been bitten (10 points), then let the next box run into the Crawlaggar.
		PlayCrawlaggarUntilTheEnd(delegate { return Score() < 10; });

		int score = Score();
		Assert.True(score >= 10);
		Assert.Equal(score.ToString(), Text("FinalScore"));
		Assert.True(VD_HudManager.Instance.HasHudElement("NewRecordLabel"));
		Assert.Equal(score, VD_ProfileManager.Instance.GetMinigamePoints("Crawlaggar"));
		Assert.Equal("bronce", VD_ProfileManager.Instance.GetMinigameTrophy("Crawlaggar"));
		Assert.Empty(Engine.Exceptions);

		// Back in the arcade (the profile is written on the way), the record and the trophy are shown, and kept.
		Program.Run("touch BackToMainMenu");
		Program.Run("touch ConfirmMinigameBackToMainMenuYes");
		Assert.Equal(score.ToString(), Text("RecordPoints"));
		Assert.True(GameObject.Find("CrawlaggarTrophy").renderer.enabled);
		Restart();
		Assert.Equal(score, VD_ProfileManager.Instance.GetMinigamePoints("Crawlaggar"));
		Assert.Equal("bronce", VD_ProfileManager.Instance.GetMinigameTrophy("Crawlaggar"));
	}

	[Fact]
	public void AGameUnderTheRecordKeepsTheRecordAndItsTrophy()
	{
		StartWithMinigames(1);
		VD_ProfileManager.Instance.SetMinigamePoints("Crawlaggar", 500);
		VD_ProfileManager.Instance.SetMinigameTrophy("Crawlaggar", "oro");
		OpenFromArcade("Crawlaggar");

		PlayCrawlaggarUntilTheEnd(delegate { return false; });

		Assert.Equal(0, Score());
		Assert.Equal("Try more", Text("ScoreLabel"));
		Assert.False(VD_HudManager.Instance.HasHudElement("NewRecordLabel"));
		Assert.Equal(500, VD_ProfileManager.Instance.GetMinigamePoints("Crawlaggar"));
		Assert.Equal("oro", VD_ProfileManager.Instance.GetMinigameTrophy("Crawlaggar"));

		// A medal score under the record is no new record either.
		Program.Run("touch ResetLevel");
		StepUntil(delegate { return VD_HudManager.Instance.HasHudElement("Puntuaciones"); }, 400);
		PlayCrawlaggarUntilTheEnd(delegate { return Score() < 10; });
		Assert.Equal(10, Score());
		Assert.False(VD_HudManager.Instance.HasHudElement("NewRecordLabel"));
	}

	[Fact]
	public void CustodissPlaysRoundsWithTheirCounterAndScoreAndSavesTheBest()
	{
		StartWithMinigames(5);
		OpenFromArcade("Custodiss");
		Program.Frames(2);
		Assert.Equal("Round: 1", Text("RoundsCounter"));

		// The head smashes what stands on the floor: round 1 has one target and no friend.
		int frame = 0;
		Assert.True(StepUntil(delegate { return VD_HudManager.Instance.HasHudElement("ButtonNextRound"); }, 900, delegate
		{
			if (frame++ % 30 == 0) Program.PressKey(KeyCode.S);
		}));
		Assert.Equal("1", Text("KillsCounter"));
		Assert.Equal("100%", Text("AccuracyCounter"));
		int roundScore = int.Parse(Text("TotalCounter"));
		Assert.True(roundScore > 60);
		Assert.Equal(0, Score());

		Program.Run("touch ButtonNextRound");

		Assert.False(VD_HudManager.Instance.HasHudElement("ButtonNextRound"));
		Assert.Equal("Round: 2", Text("RoundsCounter"));
		Assert.Equal(roundScore, Score());
		Assert.Equal(roundScore.ToString(), Text("Puntuaciones"));

		// Round 2 has a friend among the targets: smashing it ends the game.
		frame = 0;
		Assert.True(StepUntil(delegate { return State() == GameState.MinigameFinish; }, 900, delegate
		{
			if (frame++ % 30 == 0) Program.PressKey(KeyCode.DownArrow);
		}));
		Assert.Equal(roundScore, Score());
		Assert.Equal(roundScore, VD_ProfileManager.Instance.GetMinigamePoints("Custodiss"));
		Assert.Equal("bronce", VD_ProfileManager.Instance.GetMinigameTrophy("Custodiss"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ACustodissArmStrikeSmashesTheTargetUnderItsReachAndScoresIt()
	{
		StartWithMinigames(5);
		OpenFromArcade("Custodiss");
		Transform target = null;

		// The target of round 1 walks under an arm's reach (x -120 or 120): that arm strikes.
		Assert.True(StepUntil(delegate
		{
			foreach (VD_LogicBornCustodiss born in UnityEngine.Object.FindObjectsOfType(typeof(VD_LogicBornCustodiss)))
				if (born.GetComponentInChildren<Renderer>().enabled) target = born.GetComponentInChildren<VD_PhysicsCharacter>().transform;
			return target != null && Mathf.Abs(Mathf.Abs(target.position.x) - 120f) < 15f;
		}, 900));
		Program.PressKey(target.position.x < 0f ? KeyCode.A : KeyCode.D);

		Assert.True(StepUntil(delegate { return VD_HudManager.Instance.HasHudElement("ButtonNextRound"); }, 300));
		Assert.Equal("1", Text("KillsCounter"));
		Assert.Equal("100%", Text("AccuracyCounter"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AMinigamePausesResumesRetriesAndGoesBackToTheArcade()
	{
		StartWithMinigames(1);
		OpenFromArcade("Crawlaggar");

		Program.PressKey(KeyCode.Escape);
		Program.Settle();
		Assert.Equal(GameState.MinigamePause, State());
		Assert.True(VD_GameWorldManager.Instance.IsPaused());
		Program.Run("touch HudPauseMinigameResumeGame");
		Assert.Equal(GameState.Minigame, State());

		// Retry from the pause menu, after its confirmation: the minigame starts over with its intro.
		PlayCrawlaggarUntilTheEnd(delegate { return Score() < 10; });
		Program.Run("touch ResetLevel");
		Assert.Equal(GameState.Minigame, State());
		Assert.Equal(0, Score());
		Assert.True(VD_HudManager.Instance.HasHudElement("MinigameTitle"));
		StepUntil(delegate { return VD_HudManager.Instance.HasHudElement("Puntuaciones"); }, 400);
		Program.PressKey(KeyCode.Escape);
		Program.Run("touch HudPauseMinigameResetLevel");
		Assert.Equal(GameState.ConfirmPauseMinigameResetLevel, State());
		Program.Run("touch ConfirmPauseMinigameResetLevelYes");
		Assert.Equal(GameState.Minigame, State());
		Assert.True(VD_HudManager.Instance.HasHudElement("MinigameTitle"));

		// Game over, then back to the arcade after the confirmation.
		StepUntil(delegate { return VD_HudManager.Instance.HasHudElement("Puntuaciones"); }, 400);
		PlayCrawlaggarUntilTheEnd(delegate { return false; });
		Program.Run("touch BackToMainMenu");
		Assert.Equal(GameState.ConfirmMinigameBackToMainMenu, State());
		Program.Run("touch ConfirmMinigameBackToMainMenuYes");

		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(GameState.ExtrasMenu, State());
		Assert.True(VD_HudManager.Instance.HasHudElement("Crawlaggar"));
		Assert.Equal(10, VD_ProfileManager.Instance.GetMinigamePoints("Crawlaggar"));
		Assert.Empty(Engine.Exceptions);
	}
}
