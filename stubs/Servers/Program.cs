// Stand-ins of the game's servers in one console program: the Photon server (TCP) and the web
// backend for butterfly.php (HTTP), both on loopback.
using System;

namespace ButterflyServers
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			return 0;
		}
	}
}
