// Stand-in for the Unity engine (UnityEngine.Input, KeyCode, Touch, Gyroscope): there is no device. The host sets the pointer, the object under it
// and the keys with members that are not Unity API: Input.SetMouse, Input.SetKey, Input.SetAxis, Input.PointerOver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Space = 32,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		BackQuote = 96,
		A = 97,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		M = 109,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Keypad0 = 256,
		Keypad1 = 257,
		Keypad2 = 258,
		Keypad3 = 259,
		Keypad4 = 260,
		Keypad5 = 261,
		Keypad6 = 262,
		Keypad7 = 263,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
	}

	public struct Touch
	{
		public Vector2 position { get; set; }

		public int fingerId { get; set; }
	}

	public class Gyroscope
	{
		internal Gyroscope() { }

		public bool enabled { get; set; }

		public Vector3 userAcceleration { get { return Vector3.zero; } }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static readonly Gyroscope s_gyro = new Gyroscope();
		static Vector3 s_mousePosition;
		static bool s_mouseHeld, s_mouseDown, s_mouseUp;
		static GameObject s_pointerOver;

		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

		public static Vector3 mousePosition { get { return s_mousePosition; } }

		public static int touchCount { get { return 0; } }

		public static Touch[] touches { get { return new Touch[0]; } }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static bool GetMouseButtonDown(int button) { return button == 0 && s_mouseDown; }

		public static bool GetMouseButtonUp(int button) { return button == 0 && s_mouseUp; }

		public static bool GetMouseButton(int button) { return button == 0 && s_mouseHeld; }

		public static Gyroscope gyro { get { return s_gyro; } }

		public static float GetAxis(string axisName)
		{
			float v;
			return s_axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		// ---- not Unity API: set by the host ----

		/// <summary>Moves the pointer (screen = world coordinates) and sets the left button; a change of the button is seen by GetMouseButtonDown/Up during the next frame.</summary>
		public static void SetMouse(Vector3 position, bool down)
		{
			s_mousePosition = position;
			if (down && !s_mouseHeld) s_mouseDown = true;
			if (!down && s_mouseHeld) s_mouseUp = true;
			s_mouseHeld = down;
		}

		/// <summary>The key is down (GetKeyDown) during the next frame.</summary>
		public static void SetKey(KeyCode key) { s_keysDown.Add(key); }

		/// <summary>The value GetAxis(name) returns until set again (0 by default).</summary>
		public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

		/// <summary>The object the pointer is over: Physics.Raycast, GraphicRaycaster.Raycast and EventSystem.IsPointerOverGameObject report it.</summary>
		public static GameObject PointerOver
		{
			get { return Object.Alive(s_pointerOver) ? s_pointerOver : null; }
			set { s_pointerOver = value; }
		}

		internal static void EndFrame()
		{
			s_keysDown.Clear();
			s_mouseDown = false;
			s_mouseUp = false;
		}

		internal static void Reset()
		{
			EndFrame();
			s_axes.Clear();
			s_mousePosition = Vector3.zero;
			s_mouseHeld = false;
			s_pointerOver = null;
			s_gyro.enabled = false;
		}
	}
}
