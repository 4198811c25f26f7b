// Stand-ins of the game's servers in one console program: the Photon server (TCP) and the web
// backend for butterfly.php (HTTP), both on loopback. Runs until ended (Ctrl+C).
// Options: --photon PORT (default 5055).
using System;
using System.Threading;

namespace ButterflyServers
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int vPhotonPort = 5055;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--photon") vPhotonPort = int.Parse(args[i + 1]);
			}
			PhotonServer vPhoton = new PhotonServer();
			vPhoton.Start(vPhotonPort);
			Console.WriteLine("photon server on 127.0.0.1:" + vPhoton.Port);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
