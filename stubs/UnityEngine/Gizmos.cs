// Stand-in of the Unity engine's Gizmos: each call is recorded, for the host that draws gizmos.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color = Color.white;
		internal static List<string> gCalls = new List<string>();
		static void Record(string what) { gCalls.Add(what + " " + color); }
		public static void DrawLine(Vector3 a, Vector3 b) { Record("line " + a + " " + b); }
		public static void DrawWireSphere(Vector3 c, float r) { Record("wiresphere " + c + " " + r); }
		public static void DrawWireCube(Vector3 c, Vector3 s) { Record("wirecube " + c + " " + s); }
	}
}
