// The player's level scenes (the rooms' levels and GameOver).
using UnityEngine;

namespace ButterflyPlayer
{
	public static class Levels
	{
		public static void Register() { }
	}
}
