// Stand-ins of the game's servers in one console program: the Photon server (TCP) and the web
// backend for butterfly.php (HTTP), both on loopback.
using System;

namespace ButterflyServers
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			WebBackend vWeb = new WebBackend();
			vWeb.Start(8080);
			Console.WriteLine("web backend on 127.0.0.1:" + vWeb.Port);
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			return 0;
		}
	}
}
