// Stand-in for the Unity engine (not the engine's code): the player loop, the scene manager and the
// object registry, driven by the host or a test. Control API (not Unity API):
//
//   Engine.Step()                 one frame: Time advances (deltaTime = frameTime * Time.timeScale), the
//                                 input queued with Input.Set* becomes current, then for enabled behaviours
//                                 of active objects: Start (once, before the first Update), Update,
//                                 coroutines due, animations, LateUpdate, OnMouseUp, OnGUI; then the
//                                 Destroy calls of the frame, then a pending scene load.
//   Engine.Step(int frames)       that many frames.
//   Engine.frameTime              seconds of one frame (default 1/30).
//   Engine.Exceptions             every exception thrown by a script callback (also written to stderr);
//                                 the loop goes on after one.
//   Engine.RegisterScene(name, build)   a scene for Application.LoadLevel/LoadLevelAsync(name): at the
//                                 frame's end every root not marked DontDestroyOnLoad is destroyed, build()
//                                 runs (Awake of what it creates runs after it returns, in creation
//                                 order), Application.loadedLevelName/loadedLevel (the registration index)
//                                 are set, then OnLevelWasLoaded(level) runs on every behaviour. An
//                                 unregistered name loads an empty scene and logs it. Call
//                                 Application.LoadLevel(name) then Step() to open the first scene.
//   Engine.BuildPrefab(build)     runs build() in asset mode and returns the GameObject it returns: asset
//                                 objects are never updated, found or awoken; Object.Instantiate of one puts
//                                 a copy in the scene.
//   Engine.RegisterResource(path, obj)  what Resources.Load(path) returns first.
//   Engine.resourcesFolder        text files for Resources.Load (default <app dir>/Resources), tried with
//                                 .xml, .txt, .bytes, .json; returned as TextAsset.
//   Engine.resourceFallback       Func<string, Object> asked when nothing else matches (else null).
//   Engine.OpenedUrls             the URLs given to Application.OpenURL, in order.
//   Engine.QuitRequested / Engine.Quitting   set / raised by Application.Quit (after OnApplicationQuit and
//                                 PlayerPrefs.Save); the host decides to stop.
//   Engine.Pause(bool paused)     the app goes to / comes back from the background: OnApplicationPause and
//                                 OnApplicationFocus(!paused) on every awoken behaviour of the scene.
//   Engine.Reset()                destroys everything (DontDestroyOnLoad objects and assets too), clears
//                                 scenes, registered resources and resourceFallback, time (and frameTime),
//                                 input, screen, quality level, GUI, keyboard, URLs, quit flag and Quitting
//                                 handlers, exceptions, and drops the PlayerPrefs cache (re-read from its
//                                 file). resourcesFolder is kept.
//   Input.Set*, GUI.Press, GUI.drawnButtons, TouchScreenKeyboard.current: see those files.
//   Outside a frame, objects are made as a script would: Awake runs when a component is added to an
//   active object. Message methods (Awake, Start, Update, ...) are found by name, public or private,
//   most-derived type first; OnLevelWasLoaded/OnApplicationPause/OnApplicationFocus may omit their
//   parameter. An IEnumerator Start runs as a coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		public static float frameTime = 1f / 30f;
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;
		public static event Action Quitting;
		public static string resourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		public static Func<string, Object> resourceFallback;

		internal static int buildingAssets;
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();

		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Animation> animations = new List<Animation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static int deferringAwake;
		static readonly List<MonoBehaviour> deferredAwake = new List<MonoBehaviour>();
		static string pendingScene;
		static AsyncOperation pendingOperation;
		static readonly List<Component> mousePressed = new List<Component>();

		#region Control
		public static void Step()
		{
			Time.Advance(frameTime);
			Input.NextFrame();

			MonoBehaviour[] snapshot = behaviours.ToArray();
			foreach (MonoBehaviour mb in snapshot)
			{
				if (Runs(mb) && !mb.started)
				{
					mb.started = true;
					Messages.Call(mb, "Start", null);
				}
			}
			foreach (MonoBehaviour mb in snapshot)
				if (Runs(mb) && mb.started) Messages.Call(mb, "Update", null);
			foreach (Coroutine c in coroutines.ToArray()) StepCoroutine(c);
			coroutines.RemoveAll(c => c.finished);
			foreach (Animation a in animations.ToArray())
				if (!a.destroyed && a.enabled && a.gameObject.activeInHierarchy) a.Advance(Time.deltaTime);
			foreach (MonoBehaviour mb in snapshot)
				if (Runs(mb) && mb.started) Messages.Call(mb, "LateUpdate", null);
			AudioSource.AdvanceAll(frameTime);
			MouseMessages(snapshot);
			GUI.BeginFrame();
			foreach (MonoBehaviour mb in snapshot)
				if (Runs(mb) && mb.started) Messages.Call(mb, "OnGUI", null);
			GUI.EndFrame();

			while (destroyQueue.Count > 0)
			{
				Object[] queued = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queued) DestroyNow(o);
			}
			Compact();
			if (pendingScene != null) LoadPendingScene();
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = build;
		}

		public static void RegisterResource(string path, Object obj) { resources[path] = obj; }

		public static GameObject BuildPrefab(Func<GameObject> build)
		{
			buildingAssets++;
			try
			{
				return build();
			}
			finally
			{
				buildingAssets--;
			}
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || !mb.awoken || !mb.gameObject.activeInHierarchy) continue;
				Messages.Call(mb, "OnApplicationPause", paused);
				Messages.Call(mb, "OnApplicationFocus", !paused);
			}
		}

		public static void Reset()
		{
			foreach (GameObject go in gameObjects.ToArray()) MarkDestroyed(go);
			gameObjects.Clear();
			behaviours.Clear();
			animations.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			deferredAwake.Clear();
			deferringAwake = 0;
			buildingAssets = 0;
			mousePressed.Clear();
			scenes.Clear();
			sceneOrder.Clear();
			pendingScene = null;
			pendingOperation = null;
			resources.Clear();
			resourceFallback = null;
			Exceptions.Clear();
			OpenedUrls.Clear();
			QuitRequested = false;
			Quitting = null;
			frameTime = 1f / 30f;
			Application.ResetState();
			QualitySettings.ResetState();
			Time.ResetState();
			Input.ResetState();
			Screen.ResetState();
			GUI.ResetState();
			TouchScreenKeyboard.current = null;
			AudioSource.ResetState();
			PlayerPrefs.DropCache();
		}
		#endregion

		#region Reporting
		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
		}
		#endregion

		#region Registry
		internal static void Register(GameObject go) { gameObjects.Add(go); }

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
			else if (c is Animation) animations.Add((Animation)c);
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.isAsset) return;
			if (deferringAwake > 0) deferredAwake.Add(mb);
			else TryAwake(mb);
		}

		static void TryAwake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed || mb.isAsset || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			Messages.Call(mb, "Awake", null);
		}

		// Objects created inside run() get their Awake after it returns, in creation order.
		internal static void DeferAwake(Action run)
		{
			deferringAwake++;
			try
			{
				run();
			}
			finally
			{
				deferringAwake--;
			}
			if (deferringAwake == 0)
			{
				MonoBehaviour[] toWake = deferredAwake.ToArray();
				deferredAwake.Clear();
				foreach (MonoBehaviour mb in toWake) TryAwake(mb);
			}
		}

		internal static void ActiveChanged(GameObject go)
		{
			if (go.isAsset || go.destroyed) return;
			bool active = go.activeInHierarchy;
			List<GameObject> tree = new List<GameObject>();
			CollectTree(go, tree);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					if (active)
					{
						if (deferringAwake > 0) { if (!mb.awoken) deferredAwake.Add(mb); }
						else TryAwake(mb);
					}
					else StopCoroutines(mb, null);
				}
			}
		}

		internal static void CollectTree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.transform.children) CollectTree(child.owner, into);
		}

		static bool Runs(MonoBehaviour mb)
		{
			return mb.awoken && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		static void Compact()
		{
			gameObjects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			animations.RemoveAll(o => o.destroyed);
		}

		internal static GameObject FindGameObject(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in gameObjects)
			{
				if (go.destroyed || go.isAsset || go.name != path[0] || !go.activeInHierarchy) continue;
				if (path.Length == 1) return go;
				Transform t = go.transform.Find(string.Join("/", path, 1, path.Length - 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		internal static List<Object> FindSceneObjects(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in gameObjects)
			{
				if (go.destroyed || go.isAsset || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found;
		}
		#endregion

		#region Destroy
		internal static void QueueDestroy(Object obj)
		{
			if (obj) destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				if (c is Transform) go = c.gameObject;
				else if (c != null)
				{
					c.destroyed = true;
					if (c.owner != null) c.owner.components.Remove(c);
					if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
					return;
				}
				else
				{
					obj.destroyed = true;
					return;
				}
			}
			go.transform.SetParentRaw(null);
			MarkDestroyed(go);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
			}
			foreach (Transform child in go.transform.children.ToArray()) MarkDestroyed(child.owner);
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.methodName = methodName;
			if (routine == null || owner.destroyed) { c.finished = true; return c; }
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.finished = true;
				return c;
			}
			c.stack.Push(routine);
			coroutines.Add(c);
			c.Advance();
			return c;
		}

		static void StepCoroutine(Coroutine c)
		{
			if (c.finished || c.lastStepFrame == Time.frameCount) return;
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.finished = true;
			else if (c.Ready()) c.Advance();
			// What waited for it goes on in the same frame.
			if (c.finished)
				foreach (Coroutine waiting in coroutines.ToArray())
					if (waiting.waitingFor == c) StepCoroutine(waiting);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)owner && (methodName == null || c.methodName == methodName)) c.finished = true;
		}
		#endregion

		#region Scenes
		internal static AsyncOperation RequestScene(string name)
		{
			pendingScene = name;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		static void LoadPendingScene()
		{
			string name = pendingScene;
			AsyncOperation operation = pendingOperation;
			pendingScene = null;
			pendingOperation = null;

			foreach (GameObject go in gameObjects.ToArray())
				if (!go.destroyed && !go.isAsset && go.transform.parentTransform == null && !go.dontDestroyOnLoad) DestroyNow(go);
			Compact();

			Action build;
			if (!scenes.TryGetValue(name, out build))
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			else
			{
				DeferAwake(delegate
				{
					try
					{
						build();
					}
					catch (Exception e)
					{
						Report(e);
					}
				});
			}
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneOrder.IndexOf(name);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnLevelWasLoaded", Application.loadedLevel);
			operation.Finish();
		}
		#endregion

		#region Mouse messages
		// OnMouseUp for the object (with a Collider) under the mouse when button 0 went down.
		static void MouseMessages(MonoBehaviour[] snapshot)
		{
			if (Input.GetMouseButtonDown(0))
			{
				mousePressed.Clear();
				foreach (MonoBehaviour mb in snapshot)
					if (Runs(mb) && Messages.Find(mb.GetType(), "OnMouseUp") != null && UnderMouse(mb.gameObject)) mousePressed.Add(mb);
			}
			if (Input.GetMouseButtonUp(0))
			{
				Component[] pressed = mousePressed.ToArray();
				mousePressed.Clear();
				foreach (Component c in pressed)
					if (Runs((MonoBehaviour)c)) Messages.Call((MonoBehaviour)c, "OnMouseUp", null);
			}
		}

		static bool UnderMouse(GameObject go)
		{
			if (go.GetComponent<Collider>() == null) return false;
			Renderer r = go.GetComponent<Renderer>();
			Bounds b = r != null ? r.bounds : new Bounds(go.transform.position, go.transform.lossyScale);
			foreach (Object o in FindSceneObjects(typeof(Camera)))
			{
				Camera cam = (Camera)o;
				if (!cam.enabled) continue;
				Vector3 p = cam.ScreenToWorldPoint(Input.mousePosition);
				if (p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y) return true;
			}
			return false;
		}
		#endregion

		#region Quit
		internal static void Quit()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.awoken) Messages.Call(mb, "OnApplicationQuit", null);
			PlayerPrefs.Save();
			QuitRequested = true;
			if (Quitting != null) Quitting();
		}
		#endregion
	}
}
