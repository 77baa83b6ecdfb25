using System;
using System.Collections.Generic;
using System.IO;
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
			FieldInfo custom = typeof(T).GetField("useCustomTextPack");
			if (textID != null)
			{
				custom.SetValue(element, true);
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
		VD_GraphicsSpriteWithMultipleAtlas sprite = Drawn(level, name, parent, typeof(VD_GraphicsSpriteWithMultipleAtlas)).GetComponent<VD_GraphicsSpriteWithMultipleAtlas>();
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
		Hud<VD_HudMenuMinigameButton>(l, "BackToMainMenu").gameStateWhenPressed = GameState.ConfirmMinigameBackToMainMenu;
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
				box.transform.localPosition = new Vector3(0f, floor, 0f);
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
			voidSprite.GetComponent<VD_GraphicsSpriteWithMultipleAtlas>().atlases = new Texture[] { new Texture2D(32, 32) };
			voidSprite.GetComponent<VD_GraphicsSpriteWithMultipleAtlas>().animations = Animations("Chase");
			Drawn(l, "VoidBackgroundMagentaFront", voidSprite.transform, typeof(VD_MagentaBackgroundMoving));
			Add(l, "VoidKillTrigger", voidSprite.transform, typeof(VD_PhysicsTrigger), typeof(VD_Logic));

			Drawn(l, "TutorialMinigameEat", null, typeof(VD_LogicTutorialCrawlaggar));
			Drawn(l, "TutorialMinigameJump", null, typeof(VD_LogicTutorialCrawlaggar));
		});
	}
#endregion
}

public class ArcadeTests
{
	[Fact]
	public void Scratch()
	{
		StringWriter log = new StringWriter();
		HostGame.Start();
		TestLevel level = MinigameScenes.Crawlaggar();
		level.Register();
		TestLevel.CreateProfile();
		Program.output = log;
		VD_GameWorldManager.Instance.LoadLevel("Crawlaggar", true);
		Program.Settle();
		Program.Run("state");
		for (int i = 0; i < 40; i++)
		{
			if (i > 8 && i < 25) Program.PressKey(KeyCode.S);
			VD_PhysicsCharacter p = VD_LogicPlayerCrawlaggar.Instance.GetComponentInChildren<VD_PhysicsCharacter>();
			for (int f = 0; f < 10; f++)
			{
				Program.Step();
				foreach (VD_LogicBoxCrawlaggar b in UnityEngine.Object.FindObjectsOfType(typeof(VD_LogicBoxCrawlaggar)))
				{
					VD_PhysicsSolidMovable bp = b.GetComponent<VD_PhysicsSolidMovable>();
					VD_PhysicsCharacter pc = VD_LogicPlayerCrawlaggar.Instance.GetComponent<VD_PhysicsCharacter>();
					System.Collections.IDictionary dict = (System.Collections.IDictionary)typeof(VD_PhysicsManager).GetField("canCollisionDictonary", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(VD_PhysicsManager.Instance);
					int maxKey = (int)typeof(VD_PhysicsManager).GetField("maxKey", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(VD_PhysicsManager.Instance);
					System.Collections.IList enabledList = (System.Collections.IList)typeof(VD_PhysicsManager).GetField("enabledPhysicsObjects", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(VD_PhysicsManager.Instance);
					if (Mathf.Abs(b.transform.position.x + 150f) < 40f && b.renderer.enabled) log.WriteLine(" inlist " + enabledList.Contains(bp) + " count " + enabledList.Count + " overlap " + bp.quad.Overlaps(pc.quad, 0f, 0f, bp.transform.position, pc.transform.position) + " ptype " + pc.GetType() + " boxistrigger " + bp.IsTrigger() + " hascheck " + bp.HasToCheckCollisions());
					if (Mathf.Abs(b.transform.position.x + 150f) < 40f && b.renderer.enabled) log.WriteLine(" player en " + pc.IsEnabled() + " id " + pc.id + " ign " + pc.ignoreObjectCollisions + " q " + pc.quad.leftBound + "," + pc.quad.rightBound + "," + pc.quad.bottomBound + "," + pc.quad.topBound + " can " + dict[bp.id * maxKey + pc.id] + " layer " + pc.collisionLayer + " thisframe " + pc.enabledThisFrame + bp.enabledThisFrame + " pcoll " + pc.collisionInfo.HasCollisionsWithObjects() + " plast " + pc.GetLastPosition() + " ppos " + pc.transform.position + " vel " + pc.GetVelocity());
					if (Mathf.Abs(b.transform.position.x + 150f) < 40f) log.WriteLine(" box " + b.transform.position + " last " + bp.GetLastPosition() + " r " + b.renderer.enabled + " " + b.GetCurrentState() + " en " + bp.IsEnabled() + " ign " + bp.ignoreObjectCollisions + " id " + bp.id + " q " + bp.quad.leftBound + "," + bp.quad.rightBound + "," + bp.quad.bottomBound + "," + bp.quad.topBound + " coll " + bp.collisionInfo.HasCollisionsWithObjects() + " reading " + bp.IsOnReadedTerrain() + bp.IsNotOnTerrain());
				}
			}
			log.WriteLine("t " + Time.time + " state " + VD_MenuManager.Instance.GetGameState() + " pts " + VD_MiniGameController.Instance.GetPuntuation() + " player " + p.transform.position + " grounded " + p.IsGrounded() + " logic " + VD_LogicPlayerCrawlaggar.Instance.GetCurrentState());
		}
		Program.Run("state");
		foreach (Exception e in Engine.Exceptions) log.WriteLine(e.ToString());
		File.WriteAllText("/tmp/arcade-scratch.txt", log.ToString());
	}
}
