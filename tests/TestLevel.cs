using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A small level built by a test from the game's own classes, as a level scene would hold them, and loaded in a
/// started game the way the game loads a level. (PlayTests.cs uses it throughout.)
///
/// Build:
///   TestLevel level = new TestLevel();        // "TestLevel", number 101, Playing, CameraNormal, 2 screens
///   level.name = "World02-Level02"; level.levelNumber = 202; level.screens = 3; ...
///                                             // the scene's VD_LevelLoader: name, number, starting state, camera
///                                             // mode, Born type, song, temperature, tutorial flag
///   level.Floor(8);                           // a solid floor, rows 0..7, under every screen
///   level.Fill(0, 70, 8, 75, 40, TestLevel.Solid);  // a rectangle of screen 0's collision texture, in pixels
/// Each screen is one VD_Screen and one VD_Terrain (with its VD_TerrainPainter): a quad of ScreenWidth x
/// ScreenHeight (480 x 270) world units whose texture is PixelsX x PixelsY (128 x 72) pixels of 3.75 units;
/// pixel (0,0) is the bottom left. Screen i is centred at (i * ScreenWidth, 0). A new texture is all Empty.
/// Colours: Solid (black: solid, paintable), Empty (white: air), Unpaintable (magenta: solid, takes no paint),
/// PaintOnly (cyan: air that takes paint, the paint having no physics effect).
/// World(screen, px, py) is the world centre of a pixel; TopOfRow(py) the world y of a row's top edge (where
/// feet stand on a floor ending at that row); PixelWidth/PixelHeight its size.
/// The scene also holds the starting checkpoint (VD_LogicCheckPoint with its VD_PhysicsTrigger, VD_TerrainPainter
/// and the children it looks up: RespawnPosition, CheckPointInsider...) at respawn (world, the Born's feet),
/// and the change-level trigger (VD_LogicChangeLevel, 40 x 60 units, its bottom centre at changeLevelAt) that
/// loads nextLevel / nextLevelNumber (nextLevel null: no trigger). After a build: loader, terrains, checkPoint,
/// changeLevel. More checkpoints: AddCheckPoint(name, position, false) inside addObjects.
///
/// Add objects (creatures, flowers, generators...):
///   level.addObjects = delegate(TestLevel l) {
///       GameObject go = l.Add("Fillior", typeof(VD_LogicFillior));
///       go.transform.position = TestLevel.World(0, 60, 8);  // set fields here: Awake runs after the build
///       l.Add("Child", go.transform, typeof(MeshFilter), typeof(MeshRenderer));
///   };
///   It runs inside the scene's build, after the terrain, screens, checkpoint and trigger are made. Add makes a
///   scene object with the components (and what their [RequireComponent] names); one that has a MeshFilter or
///   a Renderer gets a blank quad and material. The game initializes the level's VD_Logic objects itself when
///   the level starts. Assets the host built: TestLevel.Asset("prefab:GameCamera"), Resources.Load("Born").
///
/// Load and step:
///   level.Start();        // HostGame.Start, a profile made through the menus (name "Test"; profileLevel and
///                         // controls choose its progress and controls), the level loaded as a level button
///                         // loads it (gameWorldManager.LoadLevel), frames until the Born stands (IsStanding).
///   level.Start(false);   // the same, but it returns on the first frame of Playing (to watch the start).
///   or, in a started game that has a profile: level.Register(); ...; level.LoadFromGame();
///   TestLevel.CreateProfile(203) makes such a profile (saved: HostGame.Start(folder) reads it back).
///   TestLevel.Born() is the Born (GetBornPhysics(): position, velocity, collisionInfo...).
///   Frames: Program.Step() / Frames(n) / Settle() / Run("touch HudPause"). Touches held on a HUD element:
///   TestLevel.Hold("HudSlider", 0.8f, 30) (right part of the slider, 30 frames); ScreenPoint(element, x, y) for
///   Input.SetTouches; keys with Input.SetKey or Program.Run("key Space"); tilt with Input.SetAcceleration.
/// </summary>
public class TestLevel
{
#region Properties
	public const float ScreenWidth = 480f;
	public const float ScreenHeight = 270f;
	public const int PixelsX = 128;
	public const int PixelsY = 72;
	public static readonly Color Solid = Color.black;
	public static readonly Color Empty = Color.white;
	public static readonly Color Unpaintable = Color.magenta;
	public static readonly Color PaintOnly = Color.cyan;

	// The VD_LevelLoader of the scene.
	public string name = "TestLevel";
	public int levelNumber = 101;
	public GameState startingGameState = GameState.Playing;
	public CameraMode cameraMode = CameraMode.CameraNormal;
	public BornType bornType = BornType.Born;
	public string song = "Void";
	public LevelTemperature levelTemperature = LevelTemperature.Normal;
	public bool isTutorialLevel;

	public int screens = 2;
	// The Born's feet at the start (world).
	public Vector3 respawn = new Vector3(-180f, -90f, 0f);
	// The change-level trigger (world, its bottom centre) and the level it loads; null: none.
	public Vector3 changeLevelAt = new Vector3(ScreenWidth + 200f, -100f, 0f);
	public string nextLevel = "TestLevelNext";
	public int nextLevelNumber = 102;
	public Action<TestLevel> addObjects;
	// The profile Start makes: the level it has reached (0: none; 103 gives blue and the eraser, see
	// VD_ProfileManager.UpdateSelectedProfileLevel) and its controls (TwoFingers, Accelerometer, AccelerometerWithJump).
	public int profileLevel;
	public string controls = "TwoFingers";

	// What the last build made.
	public VD_LevelLoader loader;
	public List<VD_Terrain> terrains = new List<VD_Terrain>();
	public VD_LogicCheckPoint checkPoint;
	public VD_LogicChangeLevel changeLevel;

	readonly List<Color[]> pixels = new List<Color[]>();
#endregion

#region Drawing
	Color[] Pixels(int screen)
	{
		while (pixels.Count <= screen)
		{
			Color[] blank = new Color[PixelsX * PixelsY];
			for (int i = 0; i < blank.Length; i++) blank[i] = Empty;
			pixels.Add(blank);
		}
		return pixels[screen];
	}

	/// <summary>Paints the rectangle x0..x1, y0..y1 (pixels, inclusive) of a screen's collision texture.</summary>
	public void Fill(int screen, int x0, int y0, int x1, int y1, Color color)
	{
		Color[] p = Pixels(screen);
		for (int y = Math.Max(0, y0); y <= Math.Min(PixelsY - 1, y1); y++)
			for (int x = Math.Max(0, x0); x <= Math.Min(PixelsX - 1, x1); x++) p[x + y * PixelsX] = color;
	}

	/// <summary>A solid floor, rows 0..rows-1, under every screen.</summary>
	public void Floor(int rows)
	{
		for (int s = 0; s < screens; s++) Fill(s, 0, 0, PixelsX - 1, rows - 1, Solid);
	}

	public static float PixelWidth { get { return ScreenWidth / PixelsX; } }
	public static float PixelHeight { get { return ScreenHeight / PixelsY; } }

	/// <summary>World position of the centre of a pixel of a screen.</summary>
	public static Vector3 World(int screen, float px, float py)
	{
		return new Vector3(screen * ScreenWidth - ScreenWidth * 0.5f + (px + 0.5f) * PixelWidth, -ScreenHeight * 0.5f + (py + 0.5f) * PixelHeight, 0f);
	}

	/// <summary>World y of the top edge of pixel row py (where feet stand on a floor ending at that row).</summary>
	public static float TopOfRow(int py)
	{
		return -ScreenHeight * 0.5f + (py + 1) * PixelHeight;
	}
#endregion

#region Scene
	/// <summary>Registers the scene under name (a fresh engine forgets it: register after HostGame.Start).</summary>
	public void Register()
	{
		Engine.RegisterScene(name, Build);
	}

	/// <summary>An asset the host built from host/Objects.tsv ("prefab:GameCamera", "resource:Born"...).</summary>
	public static GameObject Asset(string where)
	{
		Dictionary<string, GameObject> assets = (Dictionary<string, GameObject>)typeof(Program).GetField("assets", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		return assets[where];
	}

	/// <summary>A scene object with these components (a drawn one gets a blank quad and material).</summary>
	public GameObject Add(string objectName, params Type[] components)
	{
		return Add(objectName, null, components);
	}

	public GameObject Add(string objectName, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(objectName);
		if (parent != null) go.transform.parent = parent;
		foreach (Type type in components)
		{
			if (go.GetComponent(type) == null) go.AddComponent(type);
		}
		if (go.GetComponent<MeshFilter>() != null && go.GetComponent<MeshFilter>().sharedMesh == null) go.GetComponent<MeshFilter>().sharedMesh = Program.BlankQuad();
		if (go.GetComponent<Renderer>() != null && go.renderer.sharedMaterial == null) go.renderer.sharedMaterial = Program.BlankMaterial();
		return go;
	}

	void Build()
	{
		terrains.Clear();

		GameObject loaderObject = Add("LevelLoader", typeof(VD_LevelLoader));
		loader = loaderObject.GetComponent<VD_LevelLoader>();
		foreach (FieldInfo field in typeof(VD_LevelLoader).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (!field.Name.EndsWith("Prefab")) continue;
			string prefab = field.Name.Substring(0, field.Name.Length - "Prefab".Length);
			prefab = char.ToUpper(prefab[0]) + prefab.Substring(1);
			if (prefab == "Born" || prefab == "BabyBorn") field.SetValue(loader, Asset("resource:" + prefab));
			else if (prefab != "DebugPanel") field.SetValue(loader, Asset("prefab:" + prefab));
		}
		loader.startingGameState = startingGameState;
		loader.cameraMode = cameraMode;
		loader.bornType = bornType;
		loader.bornTypeChallenge = bornType;
		loader.bornTypeAfterTutorial = bornType;
		loader.levelNumber = levelNumber;
		loader.isTutorialLevel = isTutorialLevel;
		loader.song = song;
		loader.levelTemperature = levelTemperature;
		loader.levelDisabledTerrainConnectionsA = new VD_Terrain[0];
		loader.levelDisabledTerrainConnectionsB = new VD_Terrain[0];

		for (int s = 0; s < screens; s++)
		{
			GameObject screen = Add("Screen" + s, typeof(VD_Screen));
			screen.transform.position = new Vector3(s * ScreenWidth, 0f, 0f);

			GameObject terrainObject = Add("Terrain" + s, typeof(VD_Terrain), typeof(VD_TerrainPainter));
			terrainObject.transform.position = new Vector3(s * ScreenWidth, 0f, 0f);
			terrainObject.transform.localScale = new Vector3(ScreenWidth, ScreenHeight, 1f);
			Texture2D texture = new Texture2D(PixelsX, PixelsY);
			texture.name = "Terrain" + s;
			texture.SetPixels(Pixels(s));
			texture.Apply();
			terrainObject.renderer.sharedMaterial.mainTexture = texture;
			terrains.Add(terrainObject.GetComponent<VD_Terrain>());
		}

		checkPoint = AddCheckPoint("StartCheckPoint", respawn, true);

		if (nextLevel != null)
		{
			GameObject trigger = Add("ChangeLevel", typeof(VD_LogicChangeLevel));
			trigger.transform.position = changeLevelAt;
			changeLevel = trigger.GetComponent<VD_LogicChangeLevel>();
			changeLevel.levelName = nextLevel;
			changeLevel.levelNumber = nextLevelNumber;
			// A trigger waits disactivated (VD_LogicTrigger changes state only from Activated or Disactivated).
			changeLevel.initialState = LogicState.Disactivated;
			// What the level end sets and unlocks (events, achievements, gallery...): empty lists unless a test fills them.
			foreach (FieldInfo field in typeof(VD_LogicChangeLevel).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (field.FieldType.IsArray) field.SetValue(changeLevel, Array.CreateInstance(field.FieldType.GetElementType(), 0));
			}
			VD_PhysicsTrigger physics = trigger.GetComponent<VD_PhysicsTrigger>();
			physics.width = 40f;
			physics.height = 60f;
		}

		if (addObjects != null) addObjects(this);
	}

	/// <summary>A checkpoint as a scene holds one: the trigger, its painter and its named children.</summary>
	public VD_LogicCheckPoint AddCheckPoint(string objectName, Vector3 position, bool starting)
	{
		GameObject go = Add(objectName, typeof(VD_LogicCheckPoint), typeof(VD_TerrainPainter));
		go.transform.position = position;
		Add("CheckPointInsider", go.transform, typeof(AnimatedUV), typeof(MeshRenderer)).transform.localPosition = Vector3.zero;
		Add("CheckPointStars", go.transform, typeof(VD_GraphicsSprite), typeof(MeshRenderer)).transform.localPosition = Vector3.zero;
		Add("CheckPointFugunas", go.transform, typeof(MeshFilter), typeof(MeshRenderer)).transform.localPosition = Vector3.zero;
		Add("RespawnPosition", go.transform).transform.localPosition = Vector3.zero;
		Add("RamaBack", go.transform, typeof(MeshFilter), typeof(MeshRenderer)).transform.localPosition = Vector3.zero;
		Add("RamaFront", go.transform, typeof(MeshFilter), typeof(MeshRenderer)).transform.localPosition = Vector3.zero;
		VD_LogicCheckPoint logic = go.GetComponent<VD_LogicCheckPoint>();
		logic.startingCheckPoint = starting;
		return logic;
	}
#endregion

#region Loading
	/// <summary>
	/// Starts the game, makes a profile through the menus and loads this level: the Born stands on its floor
	/// when it returns (when the level has one under respawn).
	/// </summary>
	public void Start(bool untilStanding = true)
	{
		HostGame.Start();
		Register();
		CreateProfile(profileLevel, controls);
		LoadFromGame(untilStanding);
	}

	/// <summary>
	/// A profile named Test with the given controls, made from the main menu as a player makes the first one
	/// (the menu stays on the controls page); given a level, the profile has reached it (as if the levels before
	/// were cleared: the events UpdateSelectedProfileLevel sets) and is saved.
	/// </summary>
	public static void CreateProfile(int level = 0, string controls = "TwoFingers")
	{
		Program.Run("touch PlayGameButton");
		Program.Run("type Test");
		Program.Run("touch ControlsButton" + controls + "FirstTime");
		if (level > 0) VD_ProfileManager.Instance.UpdateSelectedProfileLevel(level, true);
		VD_ProfileManager.Instance.SaveGame();
		VD_ProfileManager.Instance.SaveIfNeeded();
	}

	/// <summary>
	/// Loads the level as a level button does (gameWorldManager.LoadLevel) and steps until the screen settles and
	/// the Born stands; or, untilStanding false, only until the level plays (the first frame of Playing).
	/// </summary>
	public void LoadFromGame(bool untilStanding = true)
	{
		VD_GameWorldManager.Instance.LoadLevel(name, true);
		if (!untilStanding)
		{
			for (int i = 0; i < 300 && !(Application.loadedLevelName == name && VD_MenuManager.Instance.GetGameState() == GameState.Playing); i++) Program.Step();
			return;
		}
		Program.Settle();
		StepUntilStanding(300);
	}

	/// <summary>Frames until the Born stands on a floor (at most maxFrames); true when it does.</summary>
	public static bool StepUntilStanding(int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (IsStanding()) return true;
			Program.Step();
		}
		return IsStanding();
	}

	/// <summary>A point of the screen (pixels) at a relative place of a HUD element's touch quad (0,0 bottom left).</summary>
	public static Vector2 ScreenPoint(string element, float relativeX, float relativeY)
	{
		VD_HudElement hudElement = VD_HudManager.Instance.GetHudElement(element);
		VD_Quad quad = (VD_Quad)typeof(VD_HudElement).GetField("quad", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hudElement);
		Vector3 hud = new Vector3(quad.leftBound + quad.width * relativeX, quad.bottomBound + quad.height * relativeY, 0f);
		return (Vector2)typeof(Program).GetMethod("HudToScreen", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { hud });
	}

	/// <summary>Holds a finger on a HUD element (at relativeX of its width, mid height) for frames, then lifts it.</summary>
	public static void Hold(string element, float relativeX, int frames, int finger = 0)
	{
		Vector2 point = ScreenPoint(element, relativeX, 0.5f);
		for (int i = 0; i < frames; i++)
		{
			Input.SetTouches(new UnityEngine.Touch(finger, point, i == 0 ? TouchPhase.Began : TouchPhase.Stationary));
			Program.Step();
		}
		Program.Step();
	}

	public static VD_LogicBorn Born()
	{
		return VD_GameWorldManager.Instance.GetBorn();
	}

	public static bool IsStanding()
	{
		VD_LogicBorn born = Born();
		return born != null && born.GetBornPhysics().IsGrounded() && born.GetBornPhysics().collisionInfo.Floor.collisionWithTerrain.hasCollided;
	}
#endregion
}
