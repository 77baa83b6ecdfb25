// Stand-in for the Unity engine (not the engine's code): Input (touches, keys, mouse, accelerometer,
// device orientation, typed text), Touch, TouchPhase, KeyCode, DeviceOrientation and the on-screen
// TouchScreenKeyboard.
//
// The host or a test sets the input for the next frame (it becomes current at the next Engine.Step):
//   Input.SetTouches(params Touch[])        the touches of the next frame only (none afterwards);
//                                           new Touch(fingerId, position, phase[, deltaPosition]).
//   Input.SetKey(KeyCode, bool held)        held from the next frame until released; GetKeyDown/GetKeyUp
//                                           are true on the frame the held state changes.
//   Input.SetMouseButton(int, bool held)    the same for mouse buttons (GetMouseButtonDown/Up).
//   Input.SetMousePosition(Vector3)         screen pixels, origin bottom-left; kept.
//   Input.SetAcceleration(Vector3)          kept (default (0, 0, -1): lying flat, screen up).
//   Input.SetDeviceOrientation(DeviceOrientation)  kept (default LandscapeLeft).
//   Input.SetInputString(string)            the characters typed during the next frame only.
// TouchScreenKeyboard.current is the last keyboard opened; on it the host calls Type(text), Submit()
// (done) or Cancel() (done and wasCanceled).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		FaceUp = 5,
		FaceDown = 6
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		D = 100,
		E = 101,
		I = 105,
		O = 111,
		P = 112,
		S = 115,
		T = 116,
		W = 119,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightControl = 305,
		LeftControl = 306,
		Joystick1Button2 = 352,
		Joystick1Button3 = 353
	}

	public struct Touch
	{
		readonly int id;
		readonly Vector2 pos;
		readonly Vector2 delta;
		readonly TouchPhase touchPhase;

		public Touch(int fingerId, Vector2 position, TouchPhase phase) : this(fingerId, position, phase, Vector2.zero) { }

		public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition)
		{
			id = fingerId;
			pos = position;
			touchPhase = phase;
			delta = deltaPosition;
		}

		public int fingerId { get { return id; } }
		public Vector2 position { get { return pos; } }
		public Vector2 deltaPosition { get { return delta; } }
		public TouchPhase phase { get { return touchPhase; } }
	}

	public static class Input
	{
		static Touch[] touches = new Touch[0];
		static Touch[] queuedTouches;
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> queuedHeld = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3];
		static readonly bool[] buttonsBefore = new bool[3];
		static readonly bool[] queuedButtons = new bool[3];
		static Vector3 mouse;
		static Vector3 queuedMouse;
		static Vector3 accel;
		static Vector3 queuedAccel;
		static DeviceOrientation orientation;
		static DeviceOrientation queuedOrientation;
		static string typed = "";
		static string queuedTyped = "";

		static Input() { ResetState(); }

		#region Read by the scripts
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && heldBefore.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !buttonsBefore[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && buttonsBefore[button]; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static Vector3 acceleration { get { return accel; } }
		public static DeviceOrientation deviceOrientation { get { return orientation; } }
		public static string inputString { get { return typed; } }
		#endregion

		#region Set by the host or a test (for the next frame)
		public static void SetTouches(params Touch[] next) { queuedTouches = next; }

		public static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld) queuedHeld.Add(key);
			else queuedHeld.Remove(key);
		}

		public static void SetMouseButton(int button, bool isHeld) { queuedButtons[button] = isHeld; }
		public static void SetMousePosition(Vector3 position) { queuedMouse = position; }
		public static void SetAcceleration(Vector3 value) { queuedAccel = value; }
		public static void SetDeviceOrientation(DeviceOrientation value) { queuedOrientation = value; }
		public static void SetInputString(string value) { queuedTyped = value ?? ""; }
		#endregion

		internal static void NextFrame()
		{
			touches = queuedTouches ?? new Touch[0];
			queuedTouches = null;
			heldBefore.Clear();
			heldBefore.UnionWith(held);
			held.Clear();
			held.UnionWith(queuedHeld);
			for (int i = 0; i < buttons.Length; i++)
			{
				buttonsBefore[i] = buttons[i];
				buttons[i] = queuedButtons[i];
			}
			mouse = queuedMouse;
			accel = queuedAccel;
			orientation = queuedOrientation;
			typed = queuedTyped;
			queuedTyped = "";
		}

		internal static void ResetState()
		{
			touches = new Touch[0];
			queuedTouches = null;
			held.Clear();
			heldBefore.Clear();
			queuedHeld.Clear();
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i] = false;
				buttonsBefore[i] = false;
				queuedButtons[i] = false;
			}
			mouse = queuedMouse = Vector3.zero;
			accel = queuedAccel = new Vector3(0, 0, -1);
			orientation = queuedOrientation = DeviceOrientation.LandscapeLeft;
			typed = queuedTyped = "";
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0
	}

	public class TouchScreenKeyboard
	{
		// The last keyboard opened (for the host or a test to type into).
		public static TouchScreenKeyboard current;

		string content;
		bool shown = true;
		bool isDone;
		bool canceled;
		readonly string placeholder;

		TouchScreenKeyboard(string text, string textPlaceholder)
		{
			content = text ?? "";
			placeholder = textPlaceholder;
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			current = new TouchScreenKeyboard(text, textPlaceholder);
			return current;
		}

		public string text
		{
			get { return content; }
			set { content = value ?? ""; }
		}

		public bool active
		{
			get { return shown; }
			set { shown = value; }
		}

		public bool done { get { return isDone; } }
		public bool wasCanceled { get { return canceled; } }
		public string placeholderText { get { return placeholder; } }

		#region Host side
		public void Type(string characters)
		{
			if (!isDone) content += characters;
		}

		public void Submit()
		{
			isDone = true;
			shown = false;
		}

		public void Cancel()
		{
			isDone = true;
			canceled = true;
			shown = false;
		}
		#endregion
	}
}
