// Stand-in of the Unity engine's immediate-mode GUI: each call is recorded for the frame (kind,
// rect on screen, text or texture name) so the host can print the screen; buttons, sliders and
// text areas answer the frame's Event.current.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
		public string name = "";
		public GUIStyle(string name) { this.name = name; }
		/// <summary>
		/// A string becomes a fresh style that holds only that name; Unity instead looks the name
		/// up among the current skin's styles.
		/// </summary>
		public static implicit operator GUIStyle(string name) { return new GUIStyle(name); }
	}

	public class GUISkin : Object { }

	/// <summary>One thing GUI drew in a frame, with its rect on the screen.</summary>
	public struct GuiItem
	{
		public string kind; public Rect rect; public string text;
		public override string ToString() { return string.Format("{0} ({1:0},{2:0},{3:0},{4:0}) {5}", kind, rect.x, rect.y, rect.width, rect.height, text == null ? null : text.Replace("\n", "\\n")); }
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static bool enabled = true;
		static GUISkin gSkin;
		public static GUISkin skin { get { return gSkin ?? (gSkin = new GUISkin { name = "default" }); } set { gSkin = value; } }
		public delegate void WindowFunction(int id);

		internal static List<GuiItem> gItems = new List<GuiItem>(), gLast = new List<GuiItem>();
		static readonly Stack<Vector2> gOffsets = new Stack<Vector2>();
		static Vector2 gOffset;
		static string gNextName, gFocus;

		internal static void Reset() { gItems.Clear(); gLast.Clear(); gOffsets.Clear(); gOffset = Vector2.zero; gFocus = null; gSkin = null; color = Color.white; enabled = true; }

		internal static void BeginFrame()
		{
			gItems = new List<GuiItem>(); gOffsets.Clear(); gOffset = Vector2.zero;
			Event e = new Event { mousePosition = new Vector2(Input.gMouse.x, Screen.height - Input.gMouse.y) };
			if (Input.GetKeyDown(KeyCode.Mouse0)) e.type = EventType.MouseDown;
			else if (Input.GetKeyUp(KeyCode.Mouse0)) e.type = EventType.MouseUp;
			else if (Input.gTyped != '\0') { e.type = EventType.KeyDown; e.character = Input.gTyped; e.keyCode = Input.KeyFromName(Input.gTyped.ToString()); }
			else if (Input.GetKeyDown(KeyCode.Backspace)) { e.type = EventType.KeyDown; e.keyCode = KeyCode.Backspace; }
			else e.type = EventType.Repaint;
			Event.current = e;
		}
		internal static void EndFrame() { gLast = gItems; }
		internal static List<GuiItem> LastFrame { get { return gLast; } }

		static void Record(string kind, Rect r, string text)
		{
			gItems.Add(new GuiItem { kind = kind, rect = new Rect(r.x + gOffset.x, r.y + gOffset.y, r.width, r.height), text = text });
		}
		static string Name(Texture t) { return t == null ? "(none)" : "[" + t.name + "]"; }
		static bool MouseIn(Rect r) { return Event.current != null && r.Contains(Event.current.mousePosition); }
		static bool Clicked(Rect r) { return enabled && Event.current != null && Event.current.type == EventType.MouseUp && MouseIn(r); }
		static bool Held(Rect r) { return enabled && Input.GetKey(KeyCode.Mouse0) && MouseIn(r); }
		// a group (scroll view, window) moves the origin of rects and of the event's mouse position
		static void Push(Vector2 by) { gOffsets.Push(gOffset); Move(by); }
		static void Pop() { if (gOffsets.Count > 0) Move(gOffsets.Pop() - gOffset); }
		static void Move(Vector2 by) { gOffset += by; if (Event.current != null) Event.current.mousePosition -= by; }

		public static void Label(Rect r, string text) { Record("label", r, text); }
		/// <summary>
		/// The style is ignored in this stub, while Unity draws the label with it.
		/// </summary>
		public static void Label(Rect r, string text, GUIStyle style) { Record("label", r, text); }
		public static void Box(Rect r, string text) { Record("box", r, text); }
		public static void DrawTexture(Rect r, Texture image) { Record("texture", r, Name(image)); }

		public static bool Button(Rect r, string text) { Record("button", r, text); return Clicked(r); }
		public static bool Button(Rect r, Texture image) { Record("button", r, Name(image)); return Clicked(r); }
		public static bool RepeatButton(Rect r, string text, GUIStyle style) { Record("repeatbutton", r, text); return Held(r); }
		public static bool RepeatButton(Rect r, Texture image) { Record("repeatbutton", r, Name(image)); return Held(r); }

		public static void SetNextControlName(string name) { gNextName = name; }
		public static void FocusControl(string name) { gFocus = name; }

		public static string TextArea(Rect r, string text)
		{
			string name = gNextName; gNextName = null;
			Event e = Event.current;
			if (enabled && e != null && e.type == EventType.KeyDown && (gFocus == null || gFocus == name))
			{
				if (e.keyCode == KeyCode.Backspace || e.character == '\b') { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
				else if (e.character == '\r' || e.character == '\n') text += "\n";
				else if (e.character != '\0') text += e.character;
				e.Use();
			}
			Record("textarea", r, text);
			return text;
		}

		public static float HorizontalSlider(Rect r, float value, float left, float right)
		{
			if (Held(r) && r.width > 0) value = left + (right - left) * Mathf.Clamp01((Event.current.mousePosition.x - r.x) / r.width);
			Record("slider", r, value.ToString("0.###"));
			return value;
		}

		/// <summary>
		/// The scroll position comes back as given and the view rect goes unused, so nothing
		/// scrolls here, unlike Unity, which returns the position the user scrolled to.
		/// </summary>
		public static Vector2 BeginScrollView(Rect r, Vector2 scroll, Rect view, bool alwaysH, bool alwaysV)
		{
			Record("scrollview", r, "");
			Push(new Vector2(r.x - scroll.x, r.y - scroll.y));
			return scroll;
		}
		public static void EndScrollView() { Pop(); }

		public static Rect Window(int id, Rect r, WindowFunction func, string title)
		{
			Record("window", r, title);
			Push(new Vector2(r.x, r.y));
			func(id);
			Pop();
			return r;
		}
		/// <summary>
		/// An empty body in this stub: a window never moves, whereas Unity lets the user drag the
		/// window by this rect.
		/// </summary>
		public static void DragWindow(Rect r) { }
	}
}
