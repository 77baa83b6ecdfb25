using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Cut-scene scenes for the story tests, built with TestLevel as a story scene holds them: a level loader that
/// starts in CutSceneStoryTelling, the cut scene object (a VD_CutSceneStoryTelling class) with its text display
/// child and the menu backgrounds its fields name. The scene's texts are the pack TestStoryTelling of
/// src/Resources/textdata.xml; their voice prefabs (Voices/TestStoryTelling/TestStoryTelling-lineNN-PREFAB)
/// are registered by RegisterVoices.
/// </summary>
public static class StoryScenes
{
	public const string Name = "TestStoryTelling";
	public const string Next = "TestLevelNext";
	// The English texts of the pack, in order.
	public static readonly string[] Lines = new string[] { "In the beginning there was the void.", "Then came the colours.", "And the void came back." };

	/// <summary>The voice prefabs of the pack's texts (after HostGame.Start: a fresh engine forgets them).</summary>
	public static void RegisterVoices()
	{
		for (int i = 1; i <= Lines.Length; i++)
		{
			string clip = Name + "-line0" + i;
			GameObject prefab = Engine.BuildPrefab(delegate
			{
				GameObject go = new GameObject(clip + "-PREFAB");
				go.AddComponent<VD_Voice>();
				VD_AudioComponent audio = go.AddComponent<VD_AudioComponent>();
				audio.clipName = clip;
				audio.audioType = AudioType.Voice;
				return go;
			});
			Engine.RegisterResource("Voices/" + Name + "/" + clip + "-PREFAB", prefab);
		}
	}

	/// <summary>
	/// The cut-scene scene (name: Name, or another, whose pack then has no texts) with a cut scene of the class,
	/// loading next at its end (nextLevel), or unlockScene when it is the credits' first showing after an unlock
	/// (their challengeModeUnlockedLevel and internetLanguageUnlockedLevel; default: next).
	/// </summary>
	public static TestLevel Scene(Type cutSceneType, string next, string sceneName = Name, string unlockScene = null)
	{
		TestLevel scene = new TestLevel();
		scene.name = sceneName;
		scene.startingGameState = GameState.CutSceneStoryTelling;
		scene.nextLevel = null;
		scene.addObjects = delegate(TestLevel l)
		{
			GameObject cut = l.Add("CutScene", cutSceneType);
			foreach (FieldInfo field in cutSceneType.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (field.FieldType == typeof(VD_MenuBackground)) field.SetValue(cut.GetComponent(cutSceneType), l.Add(field.Name, typeof(VD_MenuBackground), typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<VD_MenuBackground>());
				else if (field.FieldType.IsArray) field.SetValue(cut.GetComponent(cutSceneType), Array.CreateInstance(field.FieldType.GetElementType(), 0));
				else if (field.Name == "nextLevel") field.SetValue(cut.GetComponent(cutSceneType), next);
				else if (field.Name.EndsWith("UnlockedLevel")) field.SetValue(cut.GetComponent(cutSceneType), unlockScene ?? next);
			}
			l.Add("StoryTellingTextDisplay1", cut.transform, typeof(VD_StoryTellingTextDisplay));
			// The labels the credits show once when something was unlocked.
			foreach (string label in new string[] { "UnlockChallengeLabel", "UnlockInternetLabel" })
			{
				GameObject go = l.Add(label, typeof(VD_HudText));
				l.Add("AssociatedText", go.transform, typeof(TextMesh), typeof(MeshRenderer));
				go.GetComponent<VD_HudText>().doNotLoadText = true;
			}
		};
		return scene;
	}

	/// <summary>A level to go on to, with a floor.</summary>
	public static TestLevel NextLevel()
	{
		TestLevel next = new TestLevel();
		next.name = Next;
		next.nextLevel = null;
		next.Floor(8);
		return next;
	}

	/// <summary>
	/// Loads the cut-scene scene (as the game loads a level) and plays it until another scene is loaded and
	/// settled; returns the lines shown, in order, and adds to voiced those shown while a voice played.
	/// </summary>
	public static List<string> Play(List<string> voiced, string sceneName = Name)
	{
		VD_GameWorldManager.Instance.LoadLevel(sceneName, true);
		return PlayLoaded(voiced, sceneName);
	}

	/// <summary>Plays a cut-scene scene that is being loaded, as Play.</summary>
	public static List<string> PlayLoaded(List<string> voiced, string sceneName = Name)
	{
		List<string> shown = new List<string>();
		bool entered = false;
		for (int frame = 0; frame < 3000; frame++)
		{
			Program.Step();
			if (Application.loadedLevelName == sceneName) entered = true;
			else if (entered) break;
			string line = ShownLine();
			if (line == null) continue;
			if (shown.Count == 0 || shown[shown.Count - 1] != line) shown.Add(line);
			if (VD_AudioManager.Instance.IsVoicePlaying() && !voiced.Contains(line)) voiced.Add(line);
		}
		Program.Settle();
		return shown;
	}

	/// <summary>The line the story text display shows (its line breaks taken out), or null.</summary>
	public static string ShownLine()
	{
		VD_StoryTellingTextDisplay display = UnityEngine.Object.FindObjectOfType(typeof(VD_StoryTellingTextDisplay)) as VD_StoryTellingTextDisplay;
		if (display == null || display.renderer.material.color.a <= 0f) return null;
		string text = display.GetComponent<TextMesh>().text;
		return string.IsNullOrEmpty(text) ? null : text.Replace("\n", string.Empty);
	}

	/// <summary>The animation of a level button's marker on the level select (its challenge-mode state).</summary>
	public static string LevelMark(string levelButton)
	{
		return GameObject.Find(levelButton).transform.FindChild("AnimatedSelectLevelButton").GetComponent<VD_GraphicsSprite>().GetCurrentAnimation();
	}

	// The wall of the tutorial level (pixels 100..103 of screen 0, 6 rows over the floor) and its left edge.
	public static readonly float WallX = TestLevel.World(0, 100, 0).x - TestLevel.PixelWidth * 0.5f;

	/// <summary>
	/// The first level as its scene holds the tutorials: the Baby Born, the intro cut scene (a trigger at the
	/// start, its black quad and start text), the move tutorial around the start (enabled by the intro) and the
	/// jump tutorial before a wall that only a jump gets over.
	/// </summary>
	public static TestLevel TutorialLevel()
	{
		TestLevel level = new TestLevel();
		level.name = "World00-Level01";
		level.levelNumber = 1;
		level.bornType = BornType.BabyBorn;
		level.nextLevel = null;
		level.Floor(8);
		level.Fill(0, 100, 8, 103, 13, TestLevel.Solid);
		level.addObjects = delegate(TestLevel l)
		{
			Trigger(l.Add("IntroCutScene", typeof(VD_CutSceneW00L01GameStart)), l.respawn, 100f, 100f);
			l.Add("BlackQuad", typeof(MeshFilter), typeof(MeshRenderer));
			GameObject text = l.Add("TextSystemStartGameText", typeof(VD_TextDisplay));
			l.Add("Text", text.transform, typeof(TextMesh), typeof(MeshRenderer));
			foreach (string trigger in new string[] { "EnableTrigger", "DisableTrigger", "ShowTextTrigger" })
			{
				Trigger(l.Add(trigger, text.transform, typeof(VD_LogicBornTrigger)), new Vector3(0f, 1000f, 0f), 10f, 10f);
			}
			GameObject move = Trigger(l.Add("TutorialMove", typeof(VD_LogicTutorialMove)), l.respawn, 80f, 80f);
			move.GetComponent<VD_LogicTutorialMove>().defaultEnabled = false;
			l.Add("AccelerometerSprite", move.transform, typeof(VD_GraphicsSprite), typeof(MeshFilter), typeof(MeshRenderer));
			GameObject jump = Trigger(l.Add("TutorialJump", typeof(VD_LogicTutorialJump)), new Vector3(WallX - 50f, TestLevel.TopOfRow(7), 0f), 100f, 80f);
			l.Add("AccelerometerSprite", jump.transform, typeof(VD_GraphicsSprite), typeof(MeshFilter), typeof(MeshRenderer));
		};
		return level;
	}

	/// <summary>
	/// A level before the blue colour is known, with the colour tutorial: its trigger ahead of the start, the
	/// guide particles (their painting spawner and two nodes along the floor, a colour checker between them)
	/// and its arrows (a HUD element of the scene, ArrowDown the one the steps point with).
	/// </summary>
	public static TestLevel ColourTutorialLevel()
	{
		TestLevel level = new TestLevel();
		level.levelNumber = 102;
		level.nextLevel = null;
		level.Floor(8);
		level.addObjects = delegate(TestLevel l)
		{
			GameObject tutorial = l.Add("ColorTutorial", typeof(VD_LogicTutorialColor));
			VD_LogicTutorialColor logic = tutorial.GetComponent<VD_LogicTutorialColor>();
			logic.tutorialColor = TerrainColor.Blue;
			logic.tutorialEvent = GameEvent.GetBlueColor;
			logic.enabledArrowAtStep1 = logic.enabledArrowAtStep2 = logic.enabledArrowAtStep3 = "ArrowDown";
			Trigger(l.Add("ColorTutorialTrigger", tutorial.transform, typeof(VD_LogicBornTrigger)), new Vector3(-60f, TestLevel.TopOfRow(7), 0f), 40f, 60f);

			GameObject particles = l.Add("TutorialParticles", tutorial.transform, typeof(VD_TutorialParticles));
			VD_TutorialParticles guide = particles.GetComponent<VD_TutorialParticles>();
			guide.nodes = new List<VD_Node>();
			for (int i = 0; i < 2; i++)
			{
				GameObject node = l.Add("Node" + i, particles.transform, typeof(VD_Node));
				node.transform.position = TestLevel.World(0, ColourNodes[i], 7);
				guide.nodes.Add(node.GetComponent<VD_Node>());
			}
			l.Add("ColorChecker", particles.transform, typeof(VD_ColorChecker)).transform.position = TestLevel.World(0, (ColourNodes[0] + ColourNodes[1]) / 2, 7);
			guide.prefabSpawner = Engine.BuildPrefab(delegate
			{
				GameObject spawner = new GameObject("TutorialSpawner");
				spawner.AddComponent<VD_Creator>();
				spawner.AddComponent<VD_TerrainPainter>();
				return spawner;
			});
			guide.currentDirection = new List<Vector3>();
			guide.particles = new List<VD_Creator>();

			GameObject arrows = l.Add("TutorialArrows", tutorial.transform, typeof(VD_HudTutorialArrow));
			arrows.GetComponent<VD_HudTutorialArrow>().isTouchable = false;
			l.Add("ArrowDown", arrows.transform, typeof(MeshFilter), typeof(MeshRenderer));
			l.Add("ArrowLeft", arrows.transform, typeof(MeshFilter), typeof(MeshRenderer));
		};
		return level;
	}

	// The floor pixels (screen 0) of the colour tutorial's guide nodes.
	public static readonly int[] ColourNodes = new int[] { 60, 80 };

	// A physics trigger of a scene: its box (from its bottom centre); a logic trigger waits disactivated.
	static GameObject Trigger(GameObject go, Vector3 position, float width, float height)
	{
		go.transform.position = position;
		go.GetComponent<VD_PhysicsTrigger>().width = width;
		go.GetComponent<VD_PhysicsTrigger>().height = height;
		if (go.GetComponent<VD_LogicTrigger>() != null) go.GetComponent<VD_LogicTrigger>().initialState = LogicState.Disactivated;
		return go;
	}

	public static VD_CutSceneW00L01GameStart Intro()
	{
		return (VD_CutSceneW00L01GameStart)UnityEngine.Object.FindObjectOfType(typeof(VD_CutSceneW00L01GameStart));
	}

	public static bool Shown(string element)
	{
		return Program.ShownElements().Exists(delegate(VD_HudElement e) { return e.name == element; });
	}

	/// <summary>Holds the slider right (finger 0) and presses the jump button (finger 1) at the start.</summary>
	public static void HoldWithJump(int frames)
	{
		Vector2 slider = TestLevel.ScreenPoint("HudSlider", 0.9f, 0.5f);
		Vector2 jump = TestLevel.ScreenPoint("HudJump", 0.5f, 0.5f);
		for (int i = 0; i < frames; i++)
		{
			UnityEngine.Touch right = new UnityEngine.Touch(0, slider, TouchPhase.Stationary);
			if (i < 10) Input.SetTouches(right, new UnityEngine.Touch(1, jump, i == 0 ? TouchPhase.Began : TouchPhase.Stationary));
			else Input.SetTouches(right);
			Program.Step();
		}
		Program.Step();
	}

	/// <summary>Tilts the device to the right (landscape left) for frames; shaken, it jerks once at the start.</summary>
	public static void Tilt(int frames, bool shake)
	{
		for (int i = 0; i < frames; i++)
		{
			Input.SetAcceleration(new Vector3(0.5f, -0.5f, shake && i == 1 ? -0.6f : 0f));
			Program.Step();
		}
		Input.SetAcceleration(Vector3.zero);
		Program.Step();
	}

	/// <summary>Marks a scene object as one the level leaves out when played with this flag.</summary>
	public static void DisabledIn(GameObject go, LevelFlags flag)
	{
		VD_GameObjectLevelFlags flags = go.AddComponent<VD_GameObjectLevelFlags>();
		flags.disabledLevelFlags = new LevelFlags[] { flag };
		flags.disabledUnlessEventHappened = new GameEvent[0];
		flags.disabledIfEventHappened = new GameEvent[0];
	}
}
