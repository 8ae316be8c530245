// Stand-in for the Unity engine (UnityEngine), which cannot run here: input, screen, time, the
// touch-screen keyboard and the clipboard. UnityHost feeds the input; "down" and "up" states, the
// wheel and inputString last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None,
		Backspace,
		Tab,
		Return,
		Delete,
		UpArrow,
		DownArrow,
		RightArrow,
		LeftArrow,
		Insert,
		Home,
		End,
	}

	public static class Input
	{
		internal static Vector3 mouse;
		internal static readonly bool[] buttonHeld = new bool[3];
		internal static readonly bool[] buttonDown = new bool[3];
		internal static readonly bool[] buttonUp = new bool[3];
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static string typed = "";
		internal static float wheel;

		public static Vector3 mousePosition { get { return mouse; } }
		public static string inputString { get { return typed; } }

		public static bool GetMouseButton(int button) { return buttonHeld[button] || buttonDown[button]; }
		public static bool GetMouseButtonDown(int button) { return buttonDown[button]; }
		public static bool GetMouseButtonUp(int button) { return buttonUp[button]; }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key) || keysDown.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static float GetAxis(string axisName)
		{
			return axisName == "Mouse ScrollWheel" ? wheel : 0;
		}

		internal static void EndFrame()
		{
			for (int i = 0; i < buttonDown.Length; i++)
			{
				buttonDown[i] = false;
				buttonUp[i] = false;
			}
			keysDown.Clear();
			typed = "";
			wheel = 0;
		}

		internal static void Clear()
		{
			EndFrame();
			keysHeld.Clear();
			for (int i = 0; i < buttonHeld.Length; i++)
			{
				buttonHeld[i] = false;
			}
			mouse = Vector3.zero;
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 1f / 60;
	}

	public static class GUIUtility
	{
		/// <summary>
		/// The clipboard, kept in memory.
		/// </summary>
		public static string systemCopyBuffer { get; set; } = "";
	}

	public enum TouchScreenKeyboardType
	{
		Default,
		EmailAddress,
	}

	/// <summary>
	/// The device's own keyboard. This machine has none unless the host says so; the host reaches
	/// the one open now through UnityHost.
	/// </summary>
	public class TouchScreenKeyboard
	{
		public enum Status
		{
			Visible,
			Done,
			Canceled,
			LostFocus,
		}

		public static bool isSupported { get; internal set; }
		public static bool hideInput { get; set; }

		// the keyboard opened last
		internal static TouchScreenKeyboard opened;

		public string text = "";
		public bool active = true;
		public Status status = Status.Visible;

		// what Open was given, for the host to read
		public TouchScreenKeyboardType type { get; private set; }
		public bool secure { get; private set; }
		public string placeholder { get; private set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			TouchScreenKeyboard keyboard = new TouchScreenKeyboard();
			keyboard.text = text;
			keyboard.type = keyboardType;
			keyboard.secure = secure;
			keyboard.placeholder = textPlaceholder;
			opened = keyboard;
			return keyboard;
		}
	}
}
