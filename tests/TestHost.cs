// Shared test helpers: a fresh engine with the player's own scenes and prefabs, frames, output,
// keys and GUI clicks, the splash and the name entry, the game in a level, objects a host makes,
// waypoints, and other players' events and peers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using ButterflyPlayer;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;
using Hashtable = System.Collections.Hashtable;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestHost
{
	/// <summary>Resets the engine, registers the player's scenes and resources, points the prefs at
	/// a new file, and collects the printed lines. The servers default to a loopback port nothing
	/// listens on.</summary>
	public static StringWriter Fresh(string photon = null, string web = null)
	{
		EngineHost.Reset();
		StringWriter output = new StringWriter();
		EngineHost.Output = output;
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "butterfly-tests-" + Guid.NewGuid().ToString("N") + ".txt");
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		string unused = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		Player.Setup(photon ?? unused, web ?? unused);
		// MUSScript's send interval is static and counts from an earlier test's clock
		typeof(MUSScript).GetField("lastSend", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
		return output;
	}

	public static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Step(); }

	/// <summary>Starts as the player does: the splash scene, which goes on to the titles.</summary>
	public static void Splash() { EngineHost.LoadScene("splash"); Frames(3); }

	/// <summary>Presses a key for a frame, typing its character if any, then releases it for a frame.</summary>
	public static void Press(KeyCode key, char typed = '\0')
	{
		EngineHost.SetKey(key, true); EngineHost.Type(typed); EngineHost.Step();
		EngineHost.SetKey(key, false); EngineHost.Step();
	}

	public static void Type(string text) { foreach (char c in text) Press(EngineHost.KeyFromName(c.ToString()), c); }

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

	/// <summary>Runs frames (and the other player's peer) until the condition holds, 5 s at most.</summary>
	public static void Until(Func<bool> condition, RemotePeer other = null)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(clock.ElapsedMilliseconds < 5000, "timed out");
			EngineHost.Step();
			if (other != null) other.pPeer.Service();
			System.Threading.Thread.Sleep(2);
		}
	}

	/// <summary>From the splash: PLAY, the name typed, Return, until the room list shows.</summary>
	public static void EnterName(string name, RemotePeer other = null)
	{
		Splash();
		Click("PLAY");
		Type(name + "\n");
		Until(() => EngineHost.ScreenItems().Any(i => i.text != null && i.text.StartsWith("Old Sycamore1")), other);
	}

	/// <summary>The game started in a level as a room join does (gLevel, "Start game"), with a
	/// peer connected to no server.</summary>
	public static void InLevel(string level)
	{
		Splash();
		MUSScript.SetupMUS();
		GameScript.gLevel = level;
		GameScript.gState = "Start game";
		Frames(3);
	}

	/// <summary>A new object at the given place, or a prefab template.</summary>
	public static GameObject Make(string name, Vector3 at, Transform parent = null, bool template = false)
	{
		EngineHost.BuildingTemplates = template;
		GameObject g = new GameObject(name);
		EngineHost.BuildingTemplates = false;
		g.transform.parent = parent;
		g.transform.position = at;
		return g;
	}

	public static T Add<T>(string name, Vector3 at, Transform parent = null, bool template = false) where T : Component
	{
		return Make(name, at, parent, template).AddComponent<T>();
	}

	/// <summary>Waypoints at the given places with only the given one-way links (pairs of
	/// indices), measured as the editor measures them before a scene is saved.</summary>
	public static WayPoint[] Waypoints(Vector3[] places, params int[] links)
	{
		WayPoint[] w = places.Select((p, i) => Add<WayPoint>("WayPoint" + i, p)).ToArray();
		foreach (WayPoint p in w) p.pAllowed = new WayPoint[0];
		for (int i = 0; i < links.Length; i += 2) WayPoint.ConnectWayPoint(w[links[i]], w[links[i + 1]]);
		EngineHost.DrawGizmos(null);
		return w;
	}

	/// <summary>An event from another actor, as the peer delivers it to MUSScript.</summary>
	public static void Event(byte code, int sender, Hashtable data)
	{
		EventData e = new EventData { Code = code };
		e[254] = sender;
		e[245] = data;
		MUSScript.gMUS.OnEvent(e);
	}

	/// <summary>A position update (WHERE) as another player's game sends it.</summary>
	public static Hashtable Where(string name, Vector3 pos, string type)
	{
		Hashtable h = MUSScript.QuatToHash(MUSScript.VecToHash(new Hashtable(), pos, "pos"), Quaternion.identity, "rot");
		h.Add("name", name); h.Add("age", "100"); h.Add("upv", "0"); h.Add("anim", "idle"); h.Add("type", type);
		return h;
	}

	/// <summary>Another player outside the game: a raw peer that keeps what reaches it.</summary>
	public class RemotePeer : IPhotonPeerListener
	{
		public LiteLobbyPeer pPeer;
		public int pNumber;
		public List<EventData> pEvents = new List<EventData>();
		public RemotePeer() { pPeer = new LiteLobbyPeer(this); }
		public void DebugReturn(DebugLevel level, string message) { }
		public void OnOperationResponse(OperationResponse r) { if (r.OperationCode == 255) pNumber = (int)r[254]; }
		public void OnStatusChanged(StatusCode s) { }
		public void OnEvent(EventData e) { pEvents.Add(e); }

		/// <summary>Joins the lobby, then the room if one is named.</summary>
		public void Join(int port, string room)
		{
			pPeer.Connect("127.0.0.1:" + port, "LiteLobby");
			Until(() => pPeer.OpJoin(MUSScript.LobbyForGame), this);
			Until(() => pNumber > 0, this);
			if (room == null) return;
			pNumber = 0;
			pPeer.OpJoinFromLobby(room, MUSScript.LobbyForGame, null, false);
			Until(() => pNumber > 0, this);
		}
	}
}
