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
	/// The cut-scene scene (name: Name, or another, whose pack then has no texts) with a cut scene of the class;
	/// every level it can load next (nextLevel, the unlock scenes of the credits) is next.
	/// </summary>
	public static TestLevel Scene(Type cutSceneType, string next, string sceneName = Name)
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
				else if (field.FieldType == typeof(string) && field.Name.EndsWith("Level")) field.SetValue(cut.GetComponent(cutSceneType), next);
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
}
