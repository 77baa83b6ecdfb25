// Stand-in for the Unity engine (not the engine's code): the immediate-mode GUI used in OnGUI. It draws
// nothing; it records the buttons drawn and answers the presses the host or a test queued:
//   GUI.Press(label)     the next OnGUI pass returns true (once) for a button with that label (a texture
//                        button's label is its texture's name).
//   GUI.drawnButtons     the labels of the buttons drawn in the last OnGUI pass, in order.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
		public int fontSize;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; }
	}

	public class GUISkin
	{
		readonly GUIStyle buttonStyle = new GUIStyle();

		public GUIStyle button { get { return buttonStyle; } }
	}

	public static class GUI
	{
		static GUISkin currentSkin = new GUISkin();
		static readonly List<string> queuedPresses = new List<string>();
		static readonly List<string> presses = new List<string>();
		static readonly List<string> drawing = new List<string>();

		public static readonly List<string> drawnButtons = new List<string>();

		public static GUISkin skin
		{
			get { return currentSkin; }
			set { currentSkin = value; }
		}

		public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(text ?? ""); }

		public static bool Button(Rect position, Texture image) { return Clicked(image != null ? image.name : ""); }

		public static void DrawTexture(Rect position, Texture image) { }

		public static void Press(string label) { queuedPresses.Add(label); }

		static bool Clicked(string label)
		{
			drawing.Add(label);
			return presses.Remove(label);
		}

		internal static void BeginFrame()
		{
			presses.Clear();
			presses.AddRange(queuedPresses);
			queuedPresses.Clear();
			drawing.Clear();
		}

		internal static void EndFrame()
		{
			drawnButtons.Clear();
			drawnButtons.AddRange(drawing);
		}

		internal static void ResetState()
		{
			currentSkin = new GUISkin();
			queuedPresses.Clear();
			presses.Clear();
			drawing.Clear();
			drawnButtons.Clear();
		}
	}
}
