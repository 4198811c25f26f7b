// Shared test helpers: a fresh engine with the player's own scenes and prefabs, frames, output and
// GUI clicks.
using System;
using System.IO;
using System.Linq;
using ButterflyPlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestHost
{
	/// <summary>Resets the engine, registers the player's scenes and resources, points the prefs at
	/// a new file, and collects the printed lines.</summary>
	public static StringWriter Fresh(string photon = "127.0.0.1:5055", string web = "127.0.0.1:8080")
	{
		EngineHost.Reset();
		StringWriter output = new StringWriter();
		EngineHost.Output = output;
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "butterfly-tests-" + Guid.NewGuid().ToString("N") + ".txt");
		Player.Setup(photon, web);
		return output;
	}

	public static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Step(); }

	/// <summary>The first GUI item of the last frame whose text contains the given text.</summary>
	public static GuiItem Item(string text)
	{
		return EngineHost.ScreenItems().First(i => i.text != null && i.text.Contains(text));
	}

	/// <summary>Presses Mouse0 at the centre of the named item for a frame, then releases it.</summary>
	public static void Click(string text)
	{
		Rect r = Item(text).rect;
		EngineHost.SetMouse(r.x + r.width / 2, r.y + r.height / 2);
		EngineHost.SetKey(KeyCode.Mouse0, true); EngineHost.Step();
		EngineHost.SetKey(KeyCode.Mouse0, false); EngineHost.Step();
	}
}
