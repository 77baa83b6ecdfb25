// The start: does the engine player's part. It builds what the engine's scenes and
// prefabs give the code from the table Objects.tsv, starts the loader scene, runs frames as the engine does
// and prints what the screen shows whenever it changes. Typed commands, one a line, stand in for the
// touchscreen and the keys (see help). Tests start the game with the same Start and drive it with Run
// (tests/HostGame.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Program
{
#region Properties
	public const string StartingScene = "Loader";

	// Frames a command waits at most for the screen to settle, and the quiet frames that mean it has.
	public static int maxSettleFrames = 900;
	public static int quietFrames = 10;
	public static TextWriter output = Console.Out;

	// The HUD is 480 units wide (VD_ConfigurationManager.GetBasicGameSize); each element gets a cell.
	const float hudWidth = 480f;
	const float hudCellSize = 16f;

	const string help = "commands: touch <name> | touch <x> <y> | drag <x1> <y1> <x2> <y2> | type <text> | key <KeyCode> | dialog <button> | frames <n> | state | quit";

	class Row
	{
		public string where;
		public string path;
		public Type[] types;
		public string fields;
		public int hudCell = -1;
	}

	static Texture2D blankTexture;
	static Font blankFont;
	static Dictionary<string, AudioClip> blankClips;
	static Dictionary<string, GameObject> assets;
	// Objects named after a class ('*' rows) are shown under the row's name without the '*'.
	static Dictionary<string, string> shownNames;
	static Vector2 hudSize;
	static string lastScreen;
	static int printedUrls;
#endregion

#region Start
	public static int Main(string[] args)
	{
		Start();
		Settle();
		string line;
		while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
		{
			Run(line);
		}
		if (Engine.QuitRequested) output.WriteLine("quit");
		return 0;
	}

	/// <summary>
	/// A fresh start of the game, as a new process: the engine is emptied, and so is the game's one static
	/// cache of managers (VD_ConfigurationManager's instance), the open plug-in dialog and the plug-ins' listeners
	/// and queued answers;
	/// the table is built (prefabs and resources now, scenes when they load) and the loader scene is asked for.
	/// The persistent data go to $UNITY_PERSISTENT_DATA_PATH (read by the engine stand-in).
	/// </summary>
	public static void Start()
	{
		Engine.Reset();
		typeof(VD_ConfigurationManager).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		EtceteraAndroid.alertTitle = null;
		EtceteraAndroid.alertMessage = null;
		EtceteraAndroid.alertButtons = null;
		foreach (Type plugin in new Type[] { typeof(GoogleIABManager), typeof(AdMobAndroidManager), typeof(EtceteraAndroidManager) })
		{
			foreach (FieldInfo field in plugin.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			{
				if (typeof(Delegate).IsAssignableFrom(field.FieldType)) field.SetValue(null, null);
				else if (field.FieldType == typeof(List<Action>)) field.SetValue(null, new List<Action>());
			}
		}
		lastScreen = string.Empty;
		printedUrls = 0;
		shownNames = new Dictionary<string, string>();

		CreateBlankArt();
		Engine.resourceFallback = BlankClip;

		List<Row> rows = ReadTable(Path.Combine(AppContext.BaseDirectory, "Objects.tsv"));
		Dictionary<string, List<Row>> containers = new Dictionary<string, List<Row>>();
		List<string> order = new List<string>();
		foreach (Row row in rows)
		{
			if (!containers.ContainsKey(row.where))
			{
				containers[row.where] = new List<Row>();
				order.Add(row.where);
			}
			containers[row.where].Add(row);
		}

		// Prefabs and resources first (all of them before any field points at one), then the scenes.
		assets = new Dictionary<string, GameObject>();
		Dictionary<string, Dictionary<string, GameObject>> built = new Dictionary<string, Dictionary<string, GameObject>>();
		foreach (string where in order)
		{
			if (where.StartsWith("scene:")) continue;
			List<Row> containerRows = containers[where];
			Dictionary<string, GameObject> objects = null;
			Engine.BuildPrefab(delegate { objects = Create(containerRows); return objects[containerRows[0].path]; });
			built[where] = objects;
			assets[where] = objects[containerRows[0].path];
			if (where.StartsWith("resource:")) Engine.RegisterResource(where.Substring("resource:".Length), assets[where]);
		}
		hudSize = new Vector2(hudWidth, hudWidth * BasicResolution().y / BasicResolution().x);
		foreach (string where in built.Keys) Fill(containers[where], built[where]);
		// A demo build (VD_DEMO_BUILD=1) differs from the full one in its game world manager prefab: isDemo is set.
		if (Environment.GetEnvironmentVariable("VD_DEMO_BUILD") == "1") assets["prefab:GameWorldManager"].GetComponent<VD_GameWorldManager>().isDemo = true;
		foreach (string where in order)
		{
			if (!where.StartsWith("scene:")) continue;
			List<Row> sceneRows = containers[where];
			Engine.RegisterScene(where.Substring("scene:".Length), delegate { Fill(sceneRows, Create(sceneRows)); });
		}

		Application.LoadLevel(StartingScene);
	}

	static Vector2 BasicResolution()
	{
		return assets["prefab:ScreenManager"].GetComponent<VD_ScreenManager>().gameResolution;
	}
#endregion

#region Table
	static List<Row> ReadTable(string file)
	{
		List<Row> rows = new List<Row>();
		Dictionary<string, Row> byPath = new Dictionary<string, Row>();
		int hudCells = 0;
		foreach (string line in File.ReadAllLines(file))
		{
			if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
			string[] columns = line.Split('\t');
			Row row = new Row();
			row.where = columns[0];
			row.path = columns[1];
			row.fields = columns.Length > 3 ? columns[3] : string.Empty;
			List<Type> types = new List<Type>();
			if (columns[2] != "-")
			{
				foreach (string className in columns[2].Split('+')) types.Add(FindType(className, row));
			}
			row.types = types.ToArray();

			// A HUD element whose parent is not one gets the next cell of the grid, unless its row places it.
			int slash = row.path.LastIndexOf('/');
			Row parent = slash < 0 ? null : byPath[row.where + ":" + row.path.Substring(0, slash)];
			if (IsHudElement(row) && (parent == null || !IsHudElement(parent)) && !row.fields.Contains("positionOffsetX=")) row.hudCell = hudCells++;

			byPath[row.where + ":" + row.path] = row;
			rows.Add(row);
		}
		return rows;
	}

	static bool IsHudElement(Row row)
	{
		foreach (Type type in row.types)
		{
			if (typeof(VD_HudElement).IsAssignableFrom(type)) return true;
		}
		return false;
	}

	// A class of the game or of the engine; a '*' matches the rest of the one game class that fits, and
	// replaces the '*' of the row's path.
	static Type FindType(string className, Row row)
	{
		if (className.Contains("*"))
		{
			string[] parts = className.Split('*');
			Type found = null;
			foreach (Type type in typeof(VD_Manager).Assembly.GetTypes())
			{
				if (type.Name.Length > parts[0].Length + parts[1].Length && type.Name.StartsWith(parts[0]) && type.Name.EndsWith(parts[1])) found = type;
			}
			string path = row.path.Replace("*", found.Name.Substring(parts[0].Length, found.Name.Length - parts[0].Length - parts[1].Length));
			shownNames[path.Substring(path.LastIndexOf('/') + 1)] = row.path.Substring(row.path.LastIndexOf('/') + 1).Replace("*", string.Empty);
			row.path = path;
			return found;
		}
		Type gameType = typeof(VD_Manager).Assembly.GetType(className);
		return gameType != null ? gameType : typeof(GameObject).Assembly.GetType("UnityEngine." + className, true);
	}
#endregion

#region Building
	static void CreateBlankArt()
	{
		blankTexture = new Texture2D(32, 32);
		blankTexture.name = "Blank";
		blankFont = new Font();
		blankFont.material = BlankMaterial();
		blankClips = new Dictionary<string, AudioClip>();
	}

	// Each object has its own quad and material (the code changes them on some). A mesh field of an object that
	// draws nothing gets a quad named after the field, so that the screen shows which one an element was given.
	public static Mesh BlankQuad(string name = "BlankQuad")
	{
		Mesh quad = new Mesh();
		quad.name = name;
		quad.vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
		quad.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
		quad.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		return quad;
	}

	public static Material BlankMaterial()
	{
		Material material = new Material();
		material.name = "Blank";
		material.mainTexture = blankTexture;
		return material;
	}

	// Missing sounds are blank clips (Music/<clip> and voice clips; voice prefabs are only the registered ones).
	static UnityEngine.Object BlankClip(string path)
	{
		if (!path.StartsWith("Music/") && !(path.StartsWith("Voices") && !path.EndsWith("-PREFAB"))) return null;
		if (!blankClips.ContainsKey(path)) blankClips[path] = new AudioClip(path.Substring(path.LastIndexOf('/') + 1), 1f);
		return blankClips[path];
	}

	static Dictionary<string, GameObject> Create(List<Row> rows)
	{
		Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
		foreach (Row row in rows)
		{
			int slash = row.path.LastIndexOf('/');
			GameObject go = new GameObject(row.path.Substring(slash + 1));
			if (slash >= 0) go.transform.parent = objects[row.path.Substring(0, slash)].transform;
			foreach (Type type in row.types)
			{
				if (go.GetComponent(type) == null) go.AddComponent(type);
			}
			if (Draws(row))
			{
				if (go.GetComponent<MeshFilter>() == null) go.AddComponent<MeshFilter>();
				if (go.GetComponent<Renderer>() == null) go.AddComponent<MeshRenderer>();
			}
			objects[row.path] = go;
		}
		return objects;
	}

	// Objects made only of behaviours that draw nothing themselves carry no art: managers, loaders, screens,
	// cameras, sounds, font and brush sets, and HUD elements that are neither textured nor sprites (a text
	// draws through its AssociatedText child).
	static readonly Type[] nonDrawing = new Type[] { typeof(VD_Manager), typeof(VD_GameLoader), typeof(VD_LevelLoader), typeof(VD_Screen),
		typeof(Camera), typeof(VD_PaintingsCamera), typeof(AudioSource), typeof(VD_AudioComponent), typeof(VD_AudioSourceHandler),
		typeof(VD_FontResources), typeof(VD_LevelBrushes) };

	static bool Draws(Row row)
	{
		if (row.types.Length == 0) return true;
		foreach (Type type in row.types)
		{
			bool drawsNothing = typeof(VD_HudElement).IsAssignableFrom(type) && !typeof(VD_HudElementTextured).IsAssignableFrom(type)
				&& !typeof(VD_HudSprite).IsAssignableFrom(type) && !typeof(VD_HudSpriteWithMultipleAtlas).IsAssignableFrom(type);
			foreach (Type nonDrawingType in nonDrawing) drawsNothing |= nonDrawingType.IsAssignableFrom(type);
			if (!drawsNothing) return true;
		}
		return false;
	}

	static void Fill(List<Row> rows, Dictionary<string, GameObject> objects)
	{
		foreach (Row row in rows)
		{
			GameObject go = objects[row.path];
			if (go.GetComponent<MeshFilter>() != null && go.GetComponent<MeshFilter>().sharedMesh == null) go.GetComponent<MeshFilter>().sharedMesh = BlankQuad();
			if (go.renderer != null && go.renderer.sharedMaterial == null) go.renderer.sharedMaterial = BlankMaterial();
			foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>()) FillSerialized(behaviour, go, 0);
			foreach (string field in row.fields.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int equals = field.IndexOf('=');
				SetMember(go, field.Substring(0, equals), field.Substring(equals + 1), objects);
			}
			if (row.hudCell >= 0) LayOut(go.GetComponent<VD_HudElement>(), row.hudCell);
		}
	}

	// What the engine's serializer leaves in a field nobody set: empty text and arrays, new serializable
	// objects; and the blank art for meshes, materials, textures, fonts and clips (go: null for an object
	// that is no component).
	static void FillSerialized(object target, GameObject go, int depth)
	{
		for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || field.GetValue(target) != null) continue;
				Type fieldType = field.FieldType;
				object value = null;
				if (fieldType == typeof(string)) value = string.Empty;
				else if (fieldType.IsArray) value = Array.CreateInstance(fieldType.GetElementType(), 0);
				else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(fieldType);
				else if (fieldType == typeof(Mesh)) value = go != null && go.GetComponent<MeshFilter>() != null ? go.GetComponent<MeshFilter>().sharedMesh : BlankQuad(field.Name);
				else if (fieldType == typeof(Material)) value = go != null && go.renderer != null ? go.renderer.sharedMaterial : BlankMaterial();
				else if (fieldType.IsAssignableFrom(typeof(Texture2D))) value = fieldType == typeof(UnityEngine.Object) ? null : blankTexture;
				else if (fieldType == typeof(Font)) value = blankFont;
				else if (fieldType == typeof(AudioClip)) value = BlankClip("Music/" + field.Name);
				else if (fieldType.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(fieldType) && fieldType.IsDefined(typeof(SerializableAttribute), false)
					&& fieldType.GetConstructor(Type.EmptyTypes) != null && depth < 3)
				{
					value = Activator.CreateInstance(fieldType);
					FillSerialized(value, go, depth + 1);
				}
				if (value != null) field.SetValue(target, value);
			}
		}
	}

	static void SetMember(GameObject go, string name, string text, Dictionary<string, GameObject> objects)
	{
		foreach (Component component in go.GetComponents<Component>())
		{
			for (Type type = component.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					field.SetValue(component, Parse(text, field.FieldType, objects));
					return;
				}
				PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null && property.CanWrite)
				{
					property.SetValue(component, Parse(text, property.PropertyType, objects), null);
					return;
				}
			}
		}
		throw new ArgumentException(go.name + " has no field " + name);
	}

	static object Parse(string text, Type type, Dictionary<string, GameObject> objects)
	{
		if (type.IsArray)
		{
			string[] items = text.Length == 0 ? new string[0] : text.Split(',');
			Array array = Array.CreateInstance(type.GetElementType(), items.Length);
			for (int i = 0; i < items.Length; i++) array.SetValue(Parse(items[i], type.GetElementType(), objects), i);
			return array;
		}
		if (text == "blank" && type.IsAssignableFrom(typeof(Texture2D))) return blankTexture;
		// An opaque white texture of its own (a brush shape that covers its whole box).
		if (text == "white" && type.IsAssignableFrom(typeof(Texture2D)))
		{
			Texture2D white = new Texture2D(32, 32);
			white.name = "White";
			Color[] colors = new Color[32 * 32];
			for (int i = 0; i < colors.Length; i++) colors[i] = Color.white;
			white.SetPixels(colors);
			return white;
		}
		// An object of a serializable class set in the inspector (e.g. an array item): its fields as the serializer leaves them.
		if (text == "{}")
		{
			object item = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			FillSerialized(item, null, 1);
			return item;
		}
		if (text.StartsWith("@"))
		{
			string reference = text.Substring(1);
			GameObject go = assets.ContainsKey(reference) ? assets[reference] : objects[reference];
			if (type == typeof(GameObject) || type == typeof(UnityEngine.Object)) return go;
			return go.GetComponent(type);
		}
		if (type.IsEnum) return Enum.Parse(type, text);
		if (type == typeof(string)) return text;
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	// Gives a HUD element one cell of the grid: its top left corner from the HUD's top left, and a unit size
	// (textured elements take the size of their mesh; texts the size of their text).
	static void LayOut(VD_HudElement element, int cell)
	{
		int columns = (int)((hudSize.x - hudCellSize) / hudCellSize);
		element.positionOffsetX = hudCellSize * 0.5f + hudCellSize * (cell % columns);
		element.positionOffsetY = hudCellSize * 0.5f + hudCellSize * (cell / columns);
		if (element is VD_HudText || element is VD_HudElementTextured) element.transform.localScale = Vector3.one;
		else element.transform.localScale = new Vector3(1f / hudSize.x, 1f / hudSize.y, 1f);
	}
#endregion

#region Frames
	/// <summary>One frame; prints the screen if it changed, the URLs opened and the review prompts asked.</summary>
	public static void Step()
	{
		Engine.Step();
		string screen = Describe(false);
		if (screen != lastScreen)
		{
			lastScreen = screen;
			output.Write(screen);
		}
		while (printedUrls < Engine.OpenedUrls.Count)
		{
			output.WriteLine("url opened: " + Engine.OpenedUrls[printedUrls++]);
		}
		// The plug-in's review prompt is asked, then left to the store app: printed once a request.
		if (EtceteraAndroid.reviewTitle != null)
		{
			output.WriteLine("review asked: \"" + EtceteraAndroid.reviewTitle + "\" \"" + EtceteraAndroid.reviewMessage + "\"");
			EtceteraAndroid.reviewTitle = null;
		}
	}

	public static void Frames(int frames)
	{
		for (int i = 0; i < frames && !Engine.QuitRequested; i++) Step();
	}

	/// <summary>Runs frames until nothing loads and the screen has not changed for a while.</summary>
	public static int Settle()
	{
		int frames = 0;
		int quiet = 0;
		while (frames < maxSettleFrames && quiet < quietFrames && !Engine.QuitRequested)
		{
			string before = lastScreen;
			Step();
			frames++;
			quiet = IsBusy() || lastScreen != before ? 0 : quiet + 1;
		}
		return frames;
	}

	static bool IsBusy()
	{
		VD_MenuManager menuManager = VD_MenuManager.Instance;
		if (menuManager == null || !menuManager.CanStartUpdating()) return true;
		GameState state = menuManager.GetGameState();
		if (state == GameState.NotInitialized || state == GameState.LoadingMenuMode || state == GameState.LoadingPlayMode
			|| state == GameState.LoadingCutSceneStoryTelling || state == GameState.LoadingNextLevel || menuManager.IsLoadingScreenActive()) return true;
		// The loading screen fading out, with its ball and stars.
		foreach (VD_HudElement element in ShownElements())
		{
			if (element is VD_HudLoading || element is VD_HudLoadingBall || element is VD_HudLoadingStars) return true;
		}
		return false;
	}
#endregion

#region Screen
	/// <summary>
	/// What the screen shows: the game state and scene, the HUD elements shown (with their texts), the
	/// selected profile and language, an open dialog or keyboard; with details, the volumes too.
	/// </summary>
	public static string Describe(bool details)
	{
		StringBuilder text = new StringBuilder();
		VD_MenuManager menuManager = VD_MenuManager.Instance;
		text.AppendLine("== " + (menuManager != null ? menuManager.GetGameState().ToString() : "Starting") + " (scene " + Application.loadedLevelName + ")");
		foreach (VD_HudElement element in ShownElements())
		{
			string shownText = ElementText(element);
			text.AppendLine("  " + ShownName(element.name) + ElementMarks(element) + (shownText.Length > 0 ? "  \"" + shownText.Replace("\n", "/") + "\"" : string.Empty));
		}
		VD_ProfileManager profileManager = VD_ProfileManager.Instance;
		if (profileManager != null && profileManager.CanStartUpdating())
		{
			int slot = profileManager.GetSelectedProfileNumber();
			text.AppendLine("  profile: " + slot + " " + (profileManager.SelectedProfileIsEmptyOrCorrupted() ? "(empty)" : "\"" + profileManager.GetCurrentProfileName() + "\""));
		}
		if (VD_TextManager.Instance != null && VD_TextManager.Instance.CanStartUpdating()) text.AppendLine("  language: " + VD_TextManager.Instance.GetSelectedLanguage());
		if (details && VD_AudioManager.Instance != null)
		{
			VD_AudioManager audioManager = VD_AudioManager.Instance;
			text.AppendLine("  volumes: fx " + audioManager.GetFXVolume() + ", song " + audioManager.GetSongVolume() + ", voice " + audioManager.GetVoiceVolume());
		}
		if (EtceteraAndroid.alertButtons != null)
		{
			text.AppendLine("  dialog: \"" + EtceteraAndroid.alertTitle + "\" \"" + EtceteraAndroid.alertMessage + "\" buttons: " + string.Join(", ", EtceteraAndroid.alertButtons));
		}
		TouchScreenKeyboard keyboard = TouchScreenKeyboard.current;
		if (keyboard != null && keyboard.active && !keyboard.done) text.AppendLine("  keyboard: \"" + keyboard.text + "\"");
		return text.ToString();
	}

	/// <summary>
	/// The HUD elements added to the HUD manager that draw something (their renderer, or their children's that
	/// are not HUD elements: a text draws when it is not empty), in the order they were made.
	/// </summary>
	public static List<VD_HudElement> ShownElements()
	{
		List<VD_HudElement> shown = new List<VD_HudElement>();
		foreach (UnityEngine.Object found in UnityEngine.Object.FindObjectsOfType(typeof(VD_HudElement)))
		{
			VD_HudElement element = (VD_HudElement)found;
			if (element.isAddedToHudManager && IsDrawn(element)) shown.Add(element);
		}
		return shown;
	}

	static string ShownName(string name)
	{
		return shownNames.ContainsKey(name) ? shownNames[name] : name;
	}

	static bool IsDrawn(VD_HudElement element)
	{
		return DrawsAnything(element.transform);
	}

	// Its renderer or one of its children's that are not HUD elements themselves.
	static bool DrawsAnything(Transform t)
	{
		TextMesh textMesh = t.GetComponent<TextMesh>();
		if (t.renderer != null && t.renderer.enabled && (textMesh == null || !string.IsNullOrEmpty(textMesh.text))) return true;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.GetComponent<VD_HudElement>() == null && DrawsAnything(child)) return true;
		}
		return false;
	}

	static TextMesh TextMeshOf(VD_HudElement element)
	{
		Transform text = element.transform.FindChild("AssociatedText");
		return text != null ? text.GetComponent<TextMesh>() : null;
	}

	// What else tells it apart: the mesh it was given from a field (blank quads named after the field), and
	// its "new content" marker.
	static string ElementMarks(VD_HudElement element)
	{
		string marks = string.Empty;
		MeshFilter filter = element.GetComponent<MeshFilter>();
		if (filter != null && filter.sharedMesh != null && !string.IsNullOrEmpty(filter.sharedMesh.name) && filter.sharedMesh.name != "BlankQuad") marks += " [" + filter.sharedMesh.name + "]";
		Transform newContent = element.transform.FindChild("NewContent");
		if (newContent != null && newContent.renderer != null && newContent.renderer.enabled) marks += " (new)";
		return marks;
	}

	// The text it shows; the beta overlay's frame rate and memory change every frame and are left out.
	static string ElementText(VD_HudElement element)
	{
		if (element is VD_HudBetaDebug) return "(frame rate and memory)";
		TextMesh textMesh = TextMeshOf(element);
		return textMesh != null && textMesh.renderer.enabled && textMesh.text != null ? textMesh.text : string.Empty;
	}
#endregion

#region Commands
	/// <summary>One typed command (see help), then the frames it takes for the screen to settle.</summary>
	public static void Run(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string rest = line.Trim().Substring(words[0].Length).Trim();
		switch (words[0])
		{
			case "touch":
				if (words.Length == 3) TouchAt(ParseFloat(words[1]), ParseFloat(words[2]));
				else TouchElement(rest);
				break;
			case "drag":
				Drag(new Vector2(ParseFloat(words[1]), ParseFloat(words[2])), new Vector2(ParseFloat(words[3]), ParseFloat(words[4])));
				break;
			case "type":
				TypeText(rest);
				break;
			case "key":
				PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
				break;
			case "dialog":
				if (EtceteraAndroid.alertButtons == null) output.WriteLine("no dialog is open");
				else if (Array.IndexOf(EtceteraAndroid.alertButtons, rest) < 0) output.WriteLine("the dialog has no button " + rest + "; its buttons: " + string.Join(", ", EtceteraAndroid.alertButtons));
				else EtceteraAndroid.PressAlertButton(rest);
				break;
			case "frames":
				Frames(int.Parse(rest));
				return;
			case "state":
				output.Write(Describe(true));
				return;
			case "quit":
				Application.Quit();
				break;
			default:
				output.WriteLine(help);
				return;
		}
		Settle();
	}

	static float ParseFloat(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>Press and release at the centre of a HUD element (of its touch quad).</summary>
	public static void TouchElement(string name)
	{
		foreach (KeyValuePair<string, string> shown in shownNames)
		{
			if (shown.Value == name) name = shown.Key;
		}
		GameObject go = GameObject.Find(name);
		VD_HudElement element = go != null ? go.GetComponent<VD_HudElement>() : null;
		if (element == null || !element.IsInitialized())
		{
			output.WriteLine("no HUD element " + name + " on the screen");
			return;
		}
		VD_Quad quad = (VD_Quad)typeof(VD_HudElement).GetField("quad", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(element);
		Vector2 point = HudToScreen(quad.center);
		TouchAt(point.x, point.y);
	}

	/// <summary>Press and release at a point of the screen (pixels from the bottom left).</summary>
	public static void TouchAt(float x, float y)
	{
		Input.SetTouches(new UnityEngine.Touch(0, new Vector2(x, y), TouchPhase.Began));
		Step();
		Step();
	}

	/// <summary>Press at one point, move to the other over a few frames and release there.</summary>
	public static void Drag(Vector2 from, Vector2 to)
	{
		const int moves = 10;
		Input.SetTouches(new UnityEngine.Touch(0, from, TouchPhase.Began));
		Step();
		for (int i = 1; i <= moves; i++)
		{
			Vector2 at = from + (to - from) * ((float)i / moves);
			Input.SetTouches(new UnityEngine.Touch(0, at, TouchPhase.Moved, (to - from) / moves));
			Step();
		}
		Step();
	}

	/// <summary>Types into the on-screen keyboard and finishes it.</summary>
	public static void TypeText(string text)
	{
		TouchScreenKeyboard keyboard = TouchScreenKeyboard.current;
		if (keyboard == null || keyboard.done)
		{
			output.WriteLine("no keyboard is open");
			return;
		}
		keyboard.Type(text);
		Step();
		keyboard.Submit();
	}

	/// <summary>Press and release a key.</summary>
	public static void PressKey(KeyCode key)
	{
		Input.SetKey(key, true);
		Step();
		Input.SetKey(key, false);
		Step();
	}

	// Inverse of VD_HudManager.ScreenToHudClickX/Y: HUD units from the bottom left to screen pixels.
	static Vector2 HudToScreen(Vector3 hud)
	{
		float size = VD_HudManager.Instance.GetHudCamera().orthographicSize;
		Vector2 bordersSize = VD_ConfigurationManager.GetInstance().GetGamePlusBordersSize();
		Vector2 gameSize = VD_ConfigurationManager.GetInstance().GetGameSize();
		float aspect = (float)UnityEngine.Screen.width / UnityEngine.Screen.height;
		return new Vector2((hud.x + (bordersSize.x - gameSize.x) * 0.5f) * UnityEngine.Screen.width / (size * 2f * aspect),
			(hud.y + (bordersSize.y - gameSize.y) * 0.5f) * UnityEngine.Screen.height / (size * 2f));
	}
#endregion
}
