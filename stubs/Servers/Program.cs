// Stand-ins of the game's servers in one console program: the Photon server (TCP) and the web
// backend for butterfly.php (HTTP), both on loopback. Runs until ended (Ctrl+C).
// Options: --photon PORT (default 5055), --web PORT (default 8080).
using System;
using System.Threading;

namespace ButterflyServers
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int vPhotonPort = 5055, vWebPort = 8080;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--photon") vPhotonPort = int.Parse(args[i + 1]);
				if (args[i] == "--web") vWebPort = int.Parse(args[i + 1]);
			}
			PhotonServer vPhoton = new PhotonServer();
			vPhoton.Start(vPhotonPort);
			Console.WriteLine("photon server on 127.0.0.1:" + vPhoton.Port);
			WebBackend vWeb = new WebBackend();
			vWeb.Start(vWebPort);
			Console.WriteLine("web backend on 127.0.0.1:" + vWeb.Port);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
