// The prefabs and sounds that GameScript.ResetAll loads, built in code.
using UnityEngine;

namespace ButterflyPlayer
{
	public static class Prefabs
	{
		public static void Register() { }
	}
}
