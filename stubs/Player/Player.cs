// The engine's player stand-in. It registers the scenes, prefabs and skins, loads the splash
// scene, paces frames to the clock and takes typed commands on standard input.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace ButterflyPlayer
{
	public static class Player
	{
		const string Help = "commands: frames N, hold KEY, release KEY, press KEY, type TEXT, mouse X Y, click X Y, screen, scene, pause, quit";
		static readonly Stopwatch gClock = Stopwatch.StartNew();
		static TimeSpan gNextFrame;

		/// <summary>Registers every scene and resource and points the game at the servers.</summary>
		public static void Setup(string photon, string web)
		{
			// photon: HOST:PORT of the Photon server stand-in; web: HOST:PORT of the web backend,
			// reached as an HTTP proxy so the game's URLs stay as they are
			Titles.Register();
			Prefabs.Register();
			Levels.Register();
			MUSScript.pServer = photon;
			WWW.proxy = web;
		}

		public static int Main(string[] args)
		{
			string vPhoton = "127.0.0.1:5055", vWeb = "127.0.0.1:8080";
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--photon" && i + 1 < args.Length) vPhoton = args[++i];
				else if (args[i] == "--web" && i + 1 < args.Length) vWeb = args[++i];
				else { Console.Error.WriteLine("usage: Player [--photon HOST:PORT] [--web HOST:PORT]"); return 2; }
			}
			Setup(vPhoton, vWeb);
			EngineHost.LoadScene("splash");
			string vLine;
			while (!Application.quitRequested && (vLine = Console.ReadLine()) != null && vLine.Trim() != "quit")
			{
				try { Run(vLine.Trim()); }
				catch (FormatException) { Console.WriteLine(Help); }
				catch (IndexOutOfRangeException) { Console.WriteLine(Help); }
			}
			EngineHost.Quit();
			Console.Out.Flush();
			// the peer's threads must not keep the process alive
			Environment.Exit(0);
			return 0;
		}

		static void Run(string nLine)
		{
			if (nLine == "") return;
			string[] vWords = nLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string vRest = nLine.Substring(vWords[0].Length).TrimStart();
			switch (vWords[0])
			{
				case "frames":
					for (int n = int.Parse(vWords[1]); n > 0 && !Application.quitRequested; n--) Frame();
					break;
				case "hold": SetKey(vRest, true); break;
				case "release": SetKey(vRest, false); break;
				case "press": Press(Key(vRest), Typed(vRest)); break;
				case "type":
					foreach (char c in vRest) Press(EngineHost.KeyFromName(c.ToString()), c);
					break;
				case "mouse": EngineHost.SetMouse(float.Parse(vWords[1]), float.Parse(vWords[2])); break;
				case "click":
					EngineHost.SetMouse(float.Parse(vWords[1]), float.Parse(vWords[2]));
					Press(KeyCode.Mouse0, '\0');
					break;
				case "screen":
					foreach (GuiItem vItem in EngineHost.ScreenItems()) Console.WriteLine(vItem);
					break;
				case "scene":
					foreach (GameObject vObject in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
					{
						Vector3 vPos = vObject.transform.position;
						Console.WriteLine("{0} [{1}] ({2:0.##}, {3:0.##}, {4:0.##})", vObject.name, vObject.tag, vPos.x, vPos.y, vPos.z);
					}
					break;
				case "pause": EngineHost.Pause(true); break;
				default: Console.WriteLine(Help); break;
			}
		}

		static KeyCode Key(string nName)
		{
			KeyCode vKey = EngineHost.KeyFromName(nName);
			if (vKey == KeyCode.None) throw new FormatException();
			return vKey;
		}

		static void SetKey(string nName, bool nHeld) { EngineHost.SetKey(Key(nName), nHeld); }

		/// <summary>The character a pressed key types: a letter, digit, space or Return, else none.</summary>
		static char Typed(string nName)
		{
			if (nName.Length == 1 && char.IsLetterOrDigit(nName[0])) return nName[0];
			KeyCode vKey = Key(nName);
			if (vKey >= KeyCode.Alpha0 && vKey <= KeyCode.Alpha9 || vKey == KeyCode.Space) return (char)vKey;
			return vKey == KeyCode.Return ? '\n' : '\0';
		}

		/// <summary>Holds the key for one frame (typing the character), then releases it for one.</summary>
		static void Press(KeyCode nKey, char nTyped)
		{
			if (nKey != KeyCode.None) EngineHost.SetKey(nKey, true);
			if (nTyped != '\0') EngineHost.Type(nTyped);
			Frame();
			if (nKey != KeyCode.None) EngineHost.SetKey(nKey, false);
			Frame();
		}

		/// <summary>One frame, not before 20 ms after the last one began, so game time keeps step with the clock.</summary>
		static void Frame()
		{
			TimeSpan vWait = gNextFrame - gClock.Elapsed;
			if (vWait > TimeSpan.Zero) Thread.Sleep((int)Math.Ceiling(vWait.TotalMilliseconds)); // whole ms, rounded up
			gNextFrame = gClock.Elapsed + TimeSpan.FromMilliseconds(20);
			EngineHost.Step();
		}
	}
}
