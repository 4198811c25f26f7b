// The player's splash and titles scenes and the GUI skins.
using UnityEngine;

namespace ButterflyPlayer
{
	public static class Titles
	{
		public static void Register() { }
	}
}
