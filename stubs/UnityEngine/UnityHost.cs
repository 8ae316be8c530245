// Stand-in for the Unity engine (UnityEngine), which cannot run here: the host side, which plays
// the engine's part. It steps frames and feeds the pointer, the keys, the device keyboard and the
// screen.
using System;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	public static class UnityHost
	{
		/// <summary>
		/// Runs one frame: Start for new behaviours, Update, coroutines, LateUpdate.
		/// </summary>
		public static void Step()
		{
			Scene.StepFrame();
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Scene.StepFrame();
			}
		}

		/// <summary>
		/// Steps frames until done() holds or realSeconds have passed; a network reply takes real
		/// time, so each frame sleeps a millisecond. Returns done().
		/// </summary>
		public static bool StepUntil(Func<bool> done, float realSeconds = 20)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done() && watch.Elapsed.TotalSeconds < realSeconds)
			{
				Scene.StepFrame();
				Thread.Sleep(1);
			}
			return done();
		}

		public static void MoveMouse(float x, float y)
		{
			Input.mouse = new Vector3(x, y, 0);
		}

		public static void PressMouse()
		{
			Input.buttonHeld[0] = true;
			Input.buttonDown[0] = true;
		}

		public static void ReleaseMouse()
		{
			Input.buttonHeld[0] = false;
			Input.buttonUp[0] = true;
		}

		/// <summary>
		/// Down for the next frame. As in Unity, Backspace and Return also reach inputString.
		/// </summary>
		public static void PressKey(KeyCode key)
		{
			Input.keysDown.Add(key);
			if (key == KeyCode.Backspace)
			{
				Input.typed += "\b";
			}
			else if (key == KeyCode.Return)
			{
				Input.typed += "\n";
			}
		}

		public static void HoldKey(KeyCode key, bool held)
		{
			if (held)
			{
				Input.keysHeld.Add(key);
			}
			else
			{
				Input.keysHeld.Remove(key);
			}
		}

		public static void TypeText(string text)
		{
			Input.typed += text;
		}

		public static void TurnWheel(float amount)
		{
			Input.wheel += amount;
		}

		public static void SetScreenSize(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void SetPlatform(RuntimePlatform platform)
		{
			Application.platform = platform;
		}

		public static void SetTouchScreenKeyboardSupported(bool supported)
		{
			TouchScreenKeyboard.isSupported = supported;
		}

		/// <summary>
		/// The device keyboard that is open now, or null.
		/// </summary>
		public static TouchScreenKeyboard TouchKeyboard
		{
			get
			{
				TouchScreenKeyboard keyboard = TouchScreenKeyboard.opened;
				return keyboard != null && keyboard.active ? keyboard : null;
			}
		}

		/// <summary>
		/// Types on the open device keyboard: its text grows as a device's would.
		/// </summary>
		public static void TypeOnTouchKeyboard(string text)
		{
			TouchKeyboard.text += text;
		}

		/// <summary>
		/// Ends the open device keyboard with Done, or with Cancel.
		/// </summary>
		public static void CloseTouchKeyboard(bool done)
		{
			TouchScreenKeyboard keyboard = TouchKeyboard;
			keyboard.status = done ? TouchScreenKeyboard.Status.Done : TouchScreenKeyboard.Status.Canceled;
			keyboard.active = false;
		}

		/// <summary>
		/// Destroys every object and clears time and input, for a new scene.
		/// </summary>
		public static void Reset()
		{
			Scene.Clear();
			Input.Clear();
			TouchScreenKeyboard.opened = null;
			Time.time = 0;
		}
	}
}
