// The start: the engine's player stand-in. It registers the scenes, prefabs and skins, loads the
// splash scene, paces frames to the clock and takes typed commands on standard input.
using System;
using UnityEngine;

namespace ButterflyPlayer
{
	public static class Player
	{
		/// <summary>Registers every scene and resource and points the game at the servers.</summary>
		public static void Setup(string photon, string web)
		{
			Titles.Register();
			Prefabs.Register();
			Levels.Register();
			WWW.proxy = web;
		}

		public static int Main(string[] args)
		{
			Setup("127.0.0.1:5055", "127.0.0.1:8080");
			EngineHost.LoadScene("splash");
			return 0;
		}
	}
}
