// Stand-in of the Unity engine's Input, KeyCode, Touch and Event; the host sets what is held,
// typed and where the mouse is through EngineHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift,
		Mouse0 = 323, Mouse1
	}

	public struct Touch { public Vector2 position; }

	public static class Input
	{
		internal static HashSet<KeyCode> gHeld = new HashSet<KeyCode>(), gDown = new HashSet<KeyCode>(), gUp = new HashSet<KeyCode>();
		static HashSet<KeyCode> gPrevious = new HashSet<KeyCode>();
		internal static Dictionary<string, float> gAxes = new Dictionary<string, float>();
		internal static char gTyped;
		internal static Vector3 gMouse, gMouseLast, gMouseDelta;
		internal static Touch[] gTouches = new Touch[0];

		internal static void Reset() { gHeld.Clear(); gDown.Clear(); gUp.Clear(); gPrevious.Clear(); gAxes.Clear(); gTyped = '\0'; gTouches = new Touch[0]; gMouse = gMouseLast = gMouseDelta = Vector3.zero; }
		internal static void BeginFrame()
		{
			gMouseDelta = gMouse - gMouseLast; gMouseLast = gMouse;
			gDown = new HashSet<KeyCode>(gHeld); gDown.ExceptWith(gPrevious);
			gUp = new HashSet<KeyCode>(gPrevious); gUp.ExceptWith(gHeld);
		}
		internal static void EndFrame() { gPrevious = new HashSet<KeyCode>(gHeld); gTyped = '\0'; }

		internal static KeyCode KeyFromName(string name)
		{
			switch (name)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "space": return KeyCode.Space;
				case "return": case "enter": return KeyCode.Return;
				case "escape": return KeyCode.Escape;
				case "tab": return KeyCode.Tab;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case " ": return KeyCode.Space;
				case "\n": case "\r": return KeyCode.Return;
				case "\b": return KeyCode.Backspace;
			}
			if (name.Length == 1 && char.IsLetter(name[0])) return (KeyCode)char.ToLowerInvariant(name[0]);
			if (name.Length == 1 && char.IsDigit(name[0])) return (KeyCode)name[0];
			KeyCode k;
			return Enum.TryParse(name, true, out k) && Enum.IsDefined(k) && !char.IsDigit(name[0]) ? k : KeyCode.None;
		}

		public static bool GetKey(KeyCode k) { return gHeld.Contains(k); }
		/// <summary>
		/// A name this stub does not know gives KeyCode.None and so false, unlike Unity, which
		/// throws for an unknown key name.
		/// </summary>
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(KeyCode k) { return gDown.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return gUp.Contains(k); }
		public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonUp(int b) { return GetKeyUp(KeyCode.Mouse0 + b); }

		public static float GetAxisRaw(string axis)
		{
			float v;
			if (gAxes.TryGetValue(axis, out v)) return v;
			if (axis == "Horizontal") return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1 : 0);
			if (axis == "Vertical") return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1 : 0);
			// the mouse axes are its movement since the last frame, a tenth per pixel
			if (axis == "Mouse X") return gMouseDelta.x * 0.1f;
			if (axis == "Mouse Y") return gMouseDelta.y * 0.1f;
			// An axis that is neither set by the host nor named above reads 0 in this stub; Unity
			// throws for an axis it does not know.
			return 0;
		}
		/// <summary>
		/// Gives the raw value with no smoothing, while Unity's GetAxis eases keyboard axes toward
		/// their target over several frames.
		/// </summary>
		public static float GetAxis(string axis) { return GetAxisRaw(axis); }

		/// <summary>Bottom-left origin, as the engine gives it.</summary>
		public static Vector3 mousePosition { get { return gMouse; } }
		public static Touch[] touches { get { return gTouches; } }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, Repaint = 7, Used = 12 }

	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type;
		public char character;
		public KeyCode keyCode;
		/// <summary>Top-left origin, in the current GUI group's coordinates.</summary>
		public Vector2 mousePosition;
		public void Use() { type = EventType.Used; }
	}
}
