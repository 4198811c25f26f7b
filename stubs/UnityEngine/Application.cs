// Stand-in of the Unity engine's Application, Time, Debug, PlayerPrefs, Resources, Screen,
// QualitySettings and RenderSettings.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Engine statics held in memory, except PlayerPrefs, which rereads and rewrites its file of
	/// escaped key=value lines on every call; LoadLevel, Quit and the printing calls only hand work
	/// to EngineHost or the host.
	/// </summary>
	public enum RuntimePlatform { WindowsPlayer, WindowsEditor, Android }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static string absoluteURL = "";
		public static bool runInBackground;
		/// <summary>Set by Quit; the host reads it.</summary>
		public static bool quitRequested;
		public static void LoadLevel(string name) { EngineHost.RequestLevel(name); }
		public static void OpenURL(string url) { EngineHost.Print("[open] " + url); }
		public static void ExternalEval(string script)
		{
			if (script.Length > 200) script = script.Substring(0, 200) + "... (" + script.Length + " characters)";
			EngineHost.Print("[eval] " + script);
		}
		public static void Quit() { quitRequested = true; }
	}

	public static class Time
	{
		/// <summary>
		/// deltaTime is a fixed 0.02 s per frame, and timeScale scales neither it nor time, unlike
		/// Unity, where deltaTime is the measured frame time times timeScale.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		internal static float fixedDeltaTime { get { return 0.02f; } }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1;
		internal static void Advance() { frameCount++; time = frameCount * deltaTime; }
		internal static void Reset() { frameCount = 0; time = 0; timeScale = 1; }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Print("[log] " + message); }
	}

	public static class PlayerPrefs
	{
		/// <summary>The file the preferences live in; the host may point it elsewhere.</summary>
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "butterfly", "playerprefs.txt");
		static Dictionary<string, string> Read()
		{
			Dictionary<string, string> d = new Dictionary<string, string>();
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
				{
					int i = line.IndexOf('=');
					if (i > 0) d[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
				}
			return d;
		}
		static void Write(Dictionary<string, string> d)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			List<string> lines = new List<string>();
			foreach (var p in d) lines.Add(Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value));
			File.WriteAllLines(path, lines);
		}
		public static bool HasKey(string key) { return Read().ContainsKey(key); }
		public static string GetString(string key) { string v; return Read().TryGetValue(key, out v) ? v : ""; }
		public static void SetString(string key, string value) { var d = Read(); d[key] = value; Write(d); }
	}

	public static class Resources
	{
		public static Object Load(string path) { return EngineHost.LoadResource(path); }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
	}

	public static class QualitySettings
	{
		static int gLevel = 3;		// of the six levels, 0 to 5
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
		/// <summary>For the host: puts the level back.</summary>
		public static void SetQualityLevel(int index) { gLevel = Mathf.Clamp(index, 0, 5); }
		public static int GetQualityLevel() { return gLevel; }
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
		public static bool fog;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f);
		public static float fogDensity = 0.01f;
	}
}
